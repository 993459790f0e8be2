using System;

public interface IInterstitialProvider
{
	bool IsInterstitialCached();

	void CacheInterstitial();

	/// <summary>
	/// The callback gets whether the interstitial was shown.
	/// </summary>
	void ShowInterstitial(Action<bool> callback);

	int GetInterstitialPriority();
}
