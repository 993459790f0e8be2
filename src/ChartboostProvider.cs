/*
 * Wraps Chartboost's static API at the default location for interstitials and rewarded videos,
 * turning SDK callbacks into the boolean callback and video events the mediator expects. A failed
 * load (false) or a dismissal (true) completes the one stored callback and clears it, so only the
 * first of those answers is delivered.
 */
using ChartboostSDK;
using System;
using UnityEngine;

public class ChartboostProvider : IAdProvider, IInterstitialProvider, IVideoProvider
{
    private static readonly CBLocation DEFAULT_LOCATION = CBLocation.Default;

    private Action<bool> mShowCallback;

    public event EventHandler<EventArgs> VideoStarted;
    public event EventHandler<EventArgs> VideoFinished;
    public event EventHandler<EventArgs> VideoResult;

    public ChartboostProvider()
    {
        // Creates the Chartboost component on its own GameObject; each instance of this class adds
        // its own handlers to the static SDK events.
        new GameObject("ChartboostGameobject").AddComponent<Chartboost>();
        Chartboost.didFailToLoadInterstitial += HandleDidFailToLoadInterstitialEvent;
        Chartboost.didDismissInterstitial += HandleDidDismissnterstitialEvent;

        Chartboost.didDisplayRewardedVideo += HandleDidDisplayRewardedVideo;
        Chartboost.didCloseRewardedVideo += HandleDidCloseRewardedVideo;
        Chartboost.didCompleteRewardedVideo += HandleDidCompleteRewardedVideo;
    }

    private void HandleDidFailToLoadInterstitialEvent(CBLocation location, CBImpressionError error)
    {
        if (mShowCallback != null)
        {
            mShowCallback.Invoke(false);
            mShowCallback = null;
        }
    }

    private void HandleDidDismissnterstitialEvent(CBLocation location)
    {
        if (mShowCallback != null)
        {
            mShowCallback.Invoke(true);
            mShowCallback = null;
        }
    }

    public bool IsInterstitialCached()
    {
        return Chartboost.hasInterstitial(DEFAULT_LOCATION);
    }

    public void CacheInterstitial()
    {
        if (!IsInterstitialCached())
        {
            Chartboost.cacheInterstitial(DEFAULT_LOCATION);
        }
    }

    public void ShowInterstitial(Action<bool> callback)
    {
        // With no cached interstitial, the show fails at once instead of asking Chartboost.
        if (IsInterstitialCached())
        {
            mShowCallback = callback;
            Chartboost.showInterstitial(DEFAULT_LOCATION);
        }
        else
        {
            callback.Invoke(false);
        }
    }

    public bool IsVideoCached()
    {
        return Chartboost.hasRewardedVideo(DEFAULT_LOCATION);
    }

    public void CacheVideo()
    {
        if (!IsVideoCached())
        {
            Chartboost.cacheRewardedVideo(DEFAULT_LOCATION);
        }
    }

    public void ShowVideo()
    {
        if (IsVideoCached())
        {
            Chartboost.showRewardedVideo(DEFAULT_LOCATION);
        }
    }

    private void HandleDidDisplayRewardedVideo(CBLocation obj)
    {
        if (VideoStarted != null)
        {
            VideoStarted(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Closing raises VideoFinished whether or not the video completed; completion is reported
    /// separately below.
    /// </summary>
    private void HandleDidCloseRewardedVideo(CBLocation obj)
    {
        if (VideoFinished != null)
        {
            VideoFinished(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Completion always reports success; the reward amount argument is not used.
    /// </summary>
    private void HandleDidCompleteRewardedVideo(CBLocation arg1, int arg2)
    {
        if (VideoResult != null)
        {
            VideoResult(this, new AdsMediator.VideoResultEventArgs(true));
        }
    }

    public int GetInterstitialPriority()
    {
        return 1;
    }

    public int GetVideoPriority()
    {
        return 3;
    }
}
