// Stand-in for Unity Ads (UnityEngine.Advertisements): a zone is ready while the network is,
// Show plays it and the result comes on a later frame, as the real SDK's does.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		private static bool sShowing;

		public static bool IsReady(string zoneId) => !sShowing && Application.internetReachability != NetworkReachability.NotReachable;

		public static void Show(string zoneId, ShowOptions options)
		{
			sShowing = true;
			Engine.Post(() =>
			{
				sShowing = false;
				options.resultCallback?.Invoke(ShowResult.Finished);
			});
		}
	}
}
