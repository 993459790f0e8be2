// Stand-in for the AppLovin Unity SDK: ads fill when online and report back by SendMessage to the listener.
using UnityEngine;

public static class AppLovin
{
	private static string listenerName;
	private static bool interstitialReady;
	private static bool rewardedReady;

	public static void SetSdkKey(string sdkKey) { }

	public static void InitializeSdk() { }

	/// <summary>Events go to every live GameObject with this name, as "onAppLovinEventReceived".</summary>
	public static void SetUnityAdListener(string gameObjectName)
	{
		listenerName = gameObjectName;
	}

	public static bool HasPreloadedInterstitial()
	{
		return interstitialReady;
	}

	public static void PreloadInterstitial()
	{
		if (IsOnline()) Engine.Post(() => interstitialReady = true);
	}

	/// <summary>Uses up the fill; displayed a frame later and hidden the frame after that.</summary>
	public static void ShowInterstitial()
	{
		if (!interstitialReady) return;
		interstitialReady = false;
		Engine.Post(() =>
		{
			Send("DISPLAYEDINTER");
			Engine.Post(() => Send("HIDDENINTER"));
		});
	}

	public static bool IsIncentInterstitialReady()
	{
		return rewardedReady;
	}

	public static void LoadRewardedInterstitial()
	{
		if (IsOnline()) Engine.Post(() => rewardedReady = true);
	}

	/// <summary>Uses up the fill; the video begins a frame later, then is approved and stops the frame after.</summary>
	public static void ShowRewardedInterstitial()
	{
		if (!rewardedReady) return;
		rewardedReady = false;
		Engine.Post(() =>
		{
			Send("VIDEOBEGAN");
			Engine.Post(() =>
			{
				Send("REWARDAPPROVED");
				Send("VIDEOSTOPPED");
			});
		});
	}

	/// <summary>Shows the banner; reports it displayed a frame later when online.</summary>
	public static void ShowAd(float x, float y)
	{
		if (IsOnline()) Engine.Post(() => Send("DISPLAYEDBANNER"));
	}

	public static void HideAd() { }

	private static bool IsOnline()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	private static void Send(string eventName)
	{
		if (listenerName == null) return;
		foreach (Object found in Object.FindObjectsOfType(typeof(GameObject)))
		{
			GameObject gameObject = found as GameObject;
			if (gameObject != null && gameObject.name == listenerName) gameObject.SendMessage("onAppLovinEventReceived", eventName);
		}
	}
}
