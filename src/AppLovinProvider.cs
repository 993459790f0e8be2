/*
 * Adapts the AppLovin SDK to the interstitial, video and banner calls the mediator makes. The
 * constructor initializes the SDK and creates a named listener object that AppLovin is told to
 * report to; the listener's events drive this class. An interstitial show stores a callback that
 * the hidden event completes, and game time is paused from the displayed event until then. Banner
 * state is tracked locally: ShowBanner only marks a request, and the banner counts as shown once a
 * displayed event answers it.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class AppLovinProvider : IAdProvider, IInterstitialProvider, IVideoProvider
{
    public event EventHandler<EventArgs> VideoStarted;
    public event EventHandler<EventArgs> VideoFinished;
    public event EventHandler<EventArgs> VideoResult;

    private const string EVENT_LISTENER_OBJ_NAME = "AppLovinEventListener";

    private Action<bool> mShowInterstitialCallback;
    private bool mIsBannerShown;
    private bool mWaitingBannerDisplayedEvent;

    public AppLovinProvider(string sdkKey)
    {
        AppLovin.SetSdkKey(sdkKey);
        AppLovin.InitializeSdk();

        // The GameObject name passed to SetUnityAdListener below is the same constant, so the two
        // names must stay equal.
        AppLovinEventListener listener = new GameObject(EVENT_LISTENER_OBJ_NAME).AddComponent<AppLovinEventListener>();
        listener.BannerDisplayed += HandleBannerDisplayed;
        listener.InterstitialDisplayed += HandleInterstitialDisplayed;
        listener.InterstitialHidden += HandleInterstitialHidden;
        listener.VideoBegan += HandleVideoBegan;
        listener.VideoStopped += HandleVideoStopped;
        listener.RewardApproved += HandleRewardApproved;
        AppLovin.SetUnityAdListener(EVENT_LISTENER_OBJ_NAME);
    }

    private void HandleInterstitialDisplayed(object sender, EventArgs e)
    {
        Debug.Log("METHOD: " + new StackTrace().GetFrame(0).GetMethod());
        // Pauses time only for shows started through ShowInterstitial, because only those set the
        // callback.
        if (mShowInterstitialCallback != null)
        {
            Time.timeScale = 0;
        }
    }

    private void HandleInterstitialHidden(object sender, EventArgs e)
    {
        Debug.Log("METHOD: " + new StackTrace().GetFrame(0).GetMethod());
        // Reports success when the interstitial closes, clears the callback so a later hidden
        // event does nothing, and restores the time scale.
        if (mShowInterstitialCallback != null)
        {
            mShowInterstitialCallback.Invoke(true);
            mShowInterstitialCallback = null;
            Time.timeScale = 1;
        }
    }

    public bool IsInterstitialCached()
    {
        Debug.Log("METHOD: " + new StackTrace().GetFrame(0).GetMethod());

        return AppLovin.HasPreloadedInterstitial();
    }

    public void CacheInterstitial()
    {
        Debug.Log("METHOD: " + new StackTrace().GetFrame(0).GetMethod());

        if (!IsInterstitialCached())
        {
            AppLovin.PreloadInterstitial();
        }
    }

    public void ShowInterstitial(Action<bool> callback)
    {
        Debug.Log("METHOD: " + new StackTrace().GetFrame(0).GetMethod());

        // With nothing cached, the show fails at once with false and the SDK is not called.
        if (IsInterstitialCached())
        {
            mShowInterstitialCallback = callback;
            AppLovin.ShowInterstitial();
        }
        else
        {
            callback.Invoke(false);
        }
    }

    public bool IsVideoCached()
    {
        Debug.Log("METHOD: " + new StackTrace().GetFrame(0).GetMethod());

        return AppLovin.IsIncentInterstitialReady();
    }

    public void CacheVideo()
    {
        Debug.Log("METHOD: " + new StackTrace().GetFrame(0).GetMethod());

        if (!IsVideoCached())
        {
            AppLovin.LoadRewardedInterstitial();
        }
    }

    public void ShowVideo()
    {
        Debug.Log("METHOD: " + new StackTrace().GetFrame(0).GetMethod());

        // Does nothing when no rewarded ad is ready, and then no video event is raised.
        if (IsVideoCached())
        {
            AppLovin.ShowRewardedInterstitial();
        }
    }

    private void HandleVideoBegan(object sender, EventArgs e)
    {
        Debug.Log("METHOD: " + new StackTrace().GetFrame(0).GetMethod());
        if (VideoStarted != null)
        {
            VideoStarted(this, EventArgs.Empty);
        }
    }

    private void HandleVideoStopped(object sender, EventArgs e)
    {
        Debug.Log("METHOD: " + new StackTrace().GetFrame(0).GetMethod());
        if (VideoFinished != null)
        {
            VideoFinished(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// This is the only place this provider raises VideoResult, so its video results are always
    /// successes.
    /// </summary>
    private void HandleRewardApproved(object sender, EventArgs e)
    {
        Debug.Log("METHOD: " + new StackTrace().GetFrame(0).GetMethod());
        if (VideoResult != null)
        {
            VideoResult(this, new AdsMediator.VideoResultEventArgs(true));
        }
    }

    public void ShowBanner()
    {
        // Marks the request first, so HandleBannerDisplayed accepts the next displayed event.
        mWaitingBannerDisplayedEvent = true;
        AppLovin.ShowAd(-10000f, -50000f);
    }

    public bool IsBannerShown()
    {
        return mIsBannerShown;
    }

    private void HandleBannerDisplayed(object sender, EventArgs e)
    {
        // A displayed event with no pending request leaves the state unchanged.
        if (mWaitingBannerDisplayedEvent)
        {
            mIsBannerShown = true;
            mWaitingBannerDisplayedEvent = false;
        }
    }

    public void HideBanner()
    {
        // A banner still waiting for its displayed event is hidden too, so that event is ignored.
        if (IsBannerShown() || mWaitingBannerDisplayedEvent)
        {
            AppLovin.HideAd();
            mIsBannerShown = false;
            mWaitingBannerDisplayedEvent = false;
        }
    }

    public int GetInterstitialPriority()
    {
        return 2;
    }

    public int GetVideoPriority()
    {
        return 4;
    }
}
