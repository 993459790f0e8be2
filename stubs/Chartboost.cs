// Stand-in for the Chartboost SDK: interstitials and rewarded videos fill when online and show nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class Chartboost : MonoBehaviour
	{
		private static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>();
		private static readonly HashSet<CBLocation> rewardedVideos = new HashSet<CBLocation>();

		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		public static bool hasInterstitial(CBLocation location)
		{
			return interstitials.Contains(location);
		}

		/// <summary>Fills a frame later when online; otherwise reports a load failure a frame later.</summary>
		public static void cacheInterstitial(CBLocation location)
		{
			if (Application.internetReachability != NetworkReachability.NotReachable) Engine.Post(() => interstitials.Add(location));
			else Engine.Post(() => FailInterstitial(location, CBImpressionError.InternetUnavailable));
		}

		/// <summary>Uses up the fill; opens a frame later and is dismissed the frame after that.</summary>
		public static void showInterstitial(CBLocation location)
		{
			if (!interstitials.Remove(location))
			{
				Engine.Post(() => FailInterstitial(location, CBImpressionError.NoAdFound));
				return;
			}
			Engine.Post(() => Engine.Post(() =>
			{
				if (didDismissInterstitial != null) didDismissInterstitial(location);
			}));
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return rewardedVideos.Contains(location);
		}

		/// <summary>Fills a frame later when online.</summary>
		public static void cacheRewardedVideo(CBLocation location)
		{
			if (Application.internetReachability != NetworkReachability.NotReachable) Engine.Post(() => rewardedVideos.Add(location));
		}

		/// <summary>Uses up the fill; displays a frame later, then completes and closes the frame after.</summary>
		public static void showRewardedVideo(CBLocation location)
		{
			if (!rewardedVideos.Remove(location)) return;
			Engine.Post(() =>
			{
				if (didDisplayRewardedVideo != null) didDisplayRewardedVideo(location);
				Engine.Post(() =>
				{
					if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 0);
					if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
				});
			});
		}

		private static void FailInterstitial(CBLocation location, CBImpressionError error)
		{
			if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, error);
		}
	}

	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		private readonly string mName;

		private CBLocation(string name)
		{
			mName = name;
		}

		public override string ToString()
		{
			return mName;
		}
	}

	public enum CBImpressionError
	{
		Internal,
		InternetUnavailable,
		NoAdFound
	}
}
