/*
 * Exposes a Unity Ads placement as a video provider; caching is only the readiness check, and
 * results come from the show callback.
 */
using System;
using UnityEngine.Advertisements;

public class UnityAdsProvider : IAdProvider, IVideoProvider
{
    public event EventHandler<EventArgs> VideoStarted;
    public event EventHandler<EventArgs> VideoFinished;
    public event EventHandler<EventArgs> VideoResult;

    private string mVideoZoneId;

    public UnityAdsProvider(string appId, string videoZoneId, bool testMode = false)
    {
        mVideoZoneId = videoZoneId;
    }

    public bool IsVideoCached()
    {
        return Advertisement.IsReady(mVideoZoneId);
    }

    public void CacheVideo()
    {
        //nothing to do
    }

    public void ShowVideo()
    {
        if (IsVideoCached()) {
            ShowOptions showOptions = new ShowOptions();
            // Finished counts as success and any other result as failure; VideoFinished is raised
            // before VideoResult.
            showOptions.resultCallback = result =>
            {
                bool success = result == ShowResult.Finished;
                VideoFinished(this, EventArgs.Empty);
                VideoResult(this, new AdsMediator.VideoResultEventArgs(success));
            };
            Advertisement.Show(mVideoZoneId, showOptions);
            // VideoStarted is raised right after Show is called, not from an SDK callback.
            VideoStarted(this, EventArgs.Empty);
        }
    }

    public int GetVideoPriority()
    {
        return 1;
    }
}
