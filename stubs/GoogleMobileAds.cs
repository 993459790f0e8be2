// Stand-in for the Google Mobile Ads (AdMob) Unity plugin: ads fill when online and show nothing.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
		private bool mLoaded;

		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId) { }

		public bool IsLoaded()
		{
			return mLoaded;
		}

		/// <summary>Fills a frame later when the network is reachable.</summary>
		public void LoadAd(AdRequest request)
		{
			if (Application.internetReachability != NetworkReachability.NotReachable) Engine.Post(() => mLoaded = true);
		}

		/// <summary>Uses up the fill; opens a frame later and closes the frame after that.</summary>
		public void Show()
		{
			if (!mLoaded) return;
			mLoaded = false;
			Engine.Post(() =>
			{
				if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
				Engine.Post(() =>
				{
					if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
				});
			});
		}
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;

		public BannerView(string adUnitId, AdSize size, AdPosition position) { }

		/// <summary>Reports loaded a frame later when the network is reachable.</summary>
		public void LoadAd(AdRequest request)
		{
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				Engine.Post(() =>
				{
					if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
				});
			}
		}

		public void Show() { }

		public void Hide() { }
	}

	public class AdRequest
	{
		private AdRequest() { }

		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();

		private AdSize() { }
	}

	public enum AdPosition
	{
		Top,
		Bottom
	}
}
