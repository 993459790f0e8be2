/*
 * Wraps an AdMob interstitial and a bottom smart banner behind the provider interfaces.
 * CacheInterstitial loads the interstitial only when none is loaded. ShowInterstitial shows it
 * only if it is loaded; otherwise it calls back false at once. While a shown ad is open,
 * Time.timeScale is 0, and closing it calls back true and restores 1. The banner is requested on
 * each ShowBanner, and the load event shows it only while that request is still pending, which
 * lets HideBanner cancel a load.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

public class AdMobProvider : IAdProvider, IBannerProvider, IInterstitialProvider
{
    private InterstitialAd mInterstitial;
    private BannerView mBanner;
    private bool mIsBannerShown;
    private bool mWaitingBannerLoadedEvent;

    /// <summary>
    /// Non-null only between ShowInterstitial and the close event. Both handlers check it, so open
    /// or close events for ads not shown through ShowInterstitial leave time and callbacks
    /// untouched.
    /// </summary>
    private Action<bool> mShowCallback;

    public AdMobProvider(string interstitialAdUnitId, string bannerAdUnitId)
    {
        this.mInterstitial = new InterstitialAd(interstitialAdUnitId);
        this.mInterstitial.OnAdClosed += this.HandleInterstitialClosed;
        this.mInterstitial.OnAdOpening += this.HandleInterstitialOpened;
        this.mBanner = new BannerView(bannerAdUnitId, AdSize.SmartBanner, AdPosition.Bottom);
        this.mBanner.OnAdLoaded += this.HandleBannerLoaded;
    }

    private void HandleInterstitialOpened(object sender, EventArgs e)
    {
        if (this.mShowCallback != null)
        {
            Time.timeScale = 0;
        }
    }

    private void HandleInterstitialClosed(object sender, EventArgs e)
    {
        if (this.mShowCallback != null)
        {
            this.mShowCallback(true);
            // Cleared after the call so a repeated close event cannot invoke the callback twice.
            this.mShowCallback = null;
            Time.timeScale = 1;
        }
    }

    public bool IsInterstitialCached()
    {
        return this.mInterstitial.IsLoaded();
    }

    public void CacheInterstitial()
    {
        if (!this.mInterstitial.IsLoaded())
        {
            var request = new AdRequest.Builder().Build();
            this.mInterstitial.LoadAd(request);
        }
    }
    public void ShowInterstitial(Action<bool> callback)
    {
        if (this.IsInterstitialCached())
        {
            this.mShowCallback = callback;
            this.mInterstitial.Show();
        }
        else
        {
            callback(false);
        }
    }
    public void ShowBanner()
    {
        var request = new AdRequest.Builder().Build();
        // Set before LoadAd so that HandleBannerLoaded treats the next loaded event as the answer
        // to this request and shows the banner.
        this.mWaitingBannerLoadedEvent = true;
        this.mBanner.LoadAd(request);
    }

    private void HandleBannerLoaded(object sender, EventArgs e)
    {
        if (this.mWaitingBannerLoadedEvent)
        {
            this.mWaitingBannerLoadedEvent = false;
            Debug.Log("AdMob Banner Loaded");
            // A banner hidden by HideBanner stays hidden through later loads until shown again.
            this.mBanner.Show();
            this.mIsBannerShown = true;
        }
    }

    public bool IsBannerShown()
    {
        return this.mIsBannerShown;
    }

    public void HideBanner()
    {
        // A banner that is still loading is hidden too, so its load finishing does not show it.
        if (this.IsBannerShown() || this.mWaitingBannerLoadedEvent)
        {
            this.mWaitingBannerLoadedEvent = false;
            this.mBanner.Hide();
            this.mIsBannerShown = false;
        }
    }

    public int GetBannerPriority()
    {
        // The priorities are constants, 1 for banners and 3 for interstitials, and nothing in this
        // class reads them.
        return 1;
    }

    public int GetInterstitialPriority()
    {
        return 3;
    }
}
