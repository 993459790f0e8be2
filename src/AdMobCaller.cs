using UnityEngine;

public class AdMobCaller : MonoBehaviour
{
	/// <summary>
	/// To be taken serious timeout should never exceed 60 seconds (whats considered ANR)
	/// </summary>
	const float REFRESH_TIMER = 30f;
	const float TIMEOUT = 15.0f;
	bool _recentInterstitialEvent = false;

	bool mIsInitialized = false;

	bool mWasAdCreated = false;

	float mElapsed = 0.0f;
	float mElapsedRefresh = 0.0f;
	bool mAlreadyTriedToCreate = false;
    AdMobBannerType mBannerType;
    AdMobAdPosition mAdPosition;

	AdMobAdPlacement mAndroidAdPlacement;
	
	AdMobAndroidAd mAndroidAd;

	public static AdMobCaller Instance
	{
		get;
		private set;
	}
	bool RecentInterstitialEvent
	{
		get
		{
			bool temp = _recentInterstitialEvent;
			_recentInterstitialEvent = false;
			return temp;

		}
		set
		{
			_recentInterstitialEvent = value;
		}
	}


	static AdMobCaller()
	{
		var go = new GameObject( "AdMobCaller" );
		Instance = go.AddComponent<AdMobCaller>();
	}


	void Awake()
	{
		DontDestroyOnLoad( this );

		// listen to the events
		AdMobAndroidManager.receivedAdEvent += HandleDidReceiveAd;
		AdMobAndroidManager.failedToReceiveAdEvent += HandleDidNotReceiveAd;
		ChartboostAndroidManager.didShowInterstitialEvent += HandleDidShowInterstitialEvent;
		ChartboostAndroidManager.didShowMoreAppsEvent += HandleDidShowMoreAppsEvent;
	}


	#region AdMob Event Listeners

	void HandleDidShowInterstitialEvent( object o )
	{
		RecentInterstitialEvent = true;
	}

	void HandleDidShowMoreAppsEvent()
	{
		RecentInterstitialEvent = true;
	}

	void HandleDidReceiveAd()
	{
		mWasAdCreated = true;
	}


	void HandleDidNotReceiveAd( string error )
	{

	}

	#endregion

    public void Initialize(string publisherId_ios, string publisherId_android, bool testMode = false)
	
	{
		if( !mIsInitialized )
		{
			mIsInitialized = true;
            #if UNITY_ANDROID
            AdMobAndroid.init( publisherId_android );
            #endif
		}
    }
    public void CreateBanner(AdMobBannerType bannerType, AdMobAdPosition adPosition, AdMobAndroidAd androidAd, AdMobAdPlacement androidAdPlacement)
	{
		AdMobAndroid.createBanner(androidAd, androidAdPlacement);
        mAndroidAd = androidAd;
        mAndroidAdPlacement = androidAdPlacement;
        mAlreadyTriedToCreate = true;
        mElapsed = 0;
    }
    void Update()
	{
        if(!mWasAdCreated && mAlreadyTriedToCreate)
        {
            mElapsed += Time.deltaTime;
          
            if (mElapsed >= TIMEOUT)
            {
                mElapsed = 0;
                CreateBanner(mBannerType, mAdPosition, mAndroidAd, mAndroidAdPlacement);
            }
           
        }
        if (mWasAdCreated)
        {
            mElapsedRefresh += Time.deltaTime;
            
            if (mElapsedRefresh > REFRESH_TIMER)
            {
                mElapsedRefresh = 0;
            }
           
        }
    }
    public void SetTestDevices(string[] devices)
	{
		AdMobAndroid.setTestDevices( devices );

	}


	void OnApplicationPause( bool pause )
	{
		if( pause == false )
		{
			if( !RecentInterstitialEvent )
            {

                mElapsed = 0;
                CreateBanner(mBannerType,mAdPosition, mAndroidAd, mAndroidAdPlacement);
            }
		}
	}
}
