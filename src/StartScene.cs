/*
 * Runs the startup sequence once: it sets up the screen and random seed, seeds the video-unlock
 * counter, and configures ads, analytics and video pause hooks. It then loads and migrates saves,
 * starts store initialization and loads the menu scene. Save loading must come before the old-save
 * import and the forced unlocks, which both write through SaveSystem.
 */
using System;
using System.Collections.Generic;
using peldador.Utils;
using UnityEngine;

public class StartScene : MonoBehaviour
{
	private readonly string FLURRY_IOS_KEY = Constantes.GINGER ? "YOUR_FLURRY_IOS_KEY_ALT" : "YOUR_FLURRY_IOS_KEY";

	private readonly string FLURRY_WP8_KEY = Constantes.GINGER ? "YOUR_FLURRY_WP8_KEY_ALT" : "YOUR_FLURRY_WP8_KEY";

	private readonly string FLURRY_ANDROID_KEY = Constantes.GINGER ? "YOUR_FLURRY_ANDROID_KEY_ALT" : "YOUR_FLURRY_ANDROID_KEY";
	
	private readonly string FLURRY_AMAZON_KEY = string.Empty;

	private readonly string ADMOB_BANNER_ANDROID = Constantes.GINGER ? string.Empty : "YOUR_ADMOB_BANNER_ANDROID_UNIT_ID";

	private readonly string ADMOB_INTERSTITIAL_ANDROID = Constantes.GINGER ? string.Empty : "YOUR_ADMOB_INTERSTITIAL_ANDROID_UNIT_ID";

	private readonly string ADMOB_BANNER_IOS = Constantes.GINGER ? string.Empty : "YOUR_ADMOB_BANNER_IOS_UNIT_ID";

	private readonly string ADMOB_INTERSTITIAL_IOS = Constantes.GINGER ? string.Empty : "YOUR_ADMOB_INTERSTITIAL_IOS_UNIT_ID";

	public static bool IsDeviceTooOld()
	{
		return false;
	}

	private void Start()
	{
		DateTime now = DateTime.Now;
		// Casting the 64-bit tick count to int keeps only its low 32 bits, which still differ
		// between launches.
		UnityEngine.Random.seed = (int) now.Ticks;
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;

		GameTimeScheduler.Create();

		// Only a launch without the key sets the counter to 5, so videos already watched are not
		// reset later.
		if (!PlayerPrefs.HasKey("VideosToUnlockYellowCampaign")) {
			PlayerPrefs.SetInt ("VideosToUnlockYellowCampaign", Constantes.GOLDEN_ARMY_VIDEO_QTT_NEEDED_TO_UNLOCK);
		}

		var iOSAdProviders = new List<IAdProvider>
		{
			new ChartboostProvider(),
			new AdMobProvider(ADMOB_INTERSTITIAL_IOS, ADMOB_BANNER_IOS),
			new AppLovinProvider("YOUR_APPLOVIN_SDK_KEY")
		};

		if (!IsDeviceTooOld())
		{
			iOSAdProviders.Add(new UnityAdsProvider("YOUR_UNITY_ADS_IOS_GAME_ID", "rewardedVideoZone", false));
		}

		// Ads start enabled unless ad removal was bought, which this reads before the store is
		// initialized below.
		AdsMediator.Instance.Init(new List<IAdProvider>
		{
			new ChartboostProvider(),
			new AdMobProvider(ADMOB_INTERSTITIAL_ANDROID, ADMOB_BANNER_ANDROID),
			new AppLovinProvider("YOUR_APPLOVIN_SDK_KEY"),
			new UnityAdsProvider("YOUR_UNITY_ADS_ANDROID_GAME_ID", "rewardedVideoZone", false)
		}, !AdActivationManager.Instance.AdsDisabled, 60);

		AdsMediator.Instance.SetVideoActions(() =>
		{
			// While a video plays, game time is frozen and audio stopped; the second callback
			// restores time and picks music by scene name, with scenes named like
			// LEVEL_NAME_FORMAT getting game music.
			Time.timeScale = 0;
			SoundManager.Instance.StopAllAudio();
		}, () =>
		{
			Time.timeScale = 1;
			if (Application.loadedLevelName.StartsWith("Level"))
				SoundManager.Instance.PlayGameMusic();
			else
				SoundManager.Instance.PlayMenuMusic();
		}, result =>
		{
		});

		FlurryMultiplatformWrapper.StartSession(FLURRY_IOS_KEY, FLURRY_ANDROID_KEY, FLURRY_WP8_KEY, FLURRY_AMAZON_KEY);

		SaveSystem.Load(Constantes.TOTAL_LEVEL_QUANTITY);

		if (OldSaveImporter.NeedsToImport)
		{
			OldSaveImporter.Import();
		}

		// Levels 1 and 21 are forced open on every launch; since SetLevelState never replaces a
		// greater state, saved progress is kept.
		SaveSystem.SetLevelState(1, Enums.LevelStates.Unlocked_NoStars);
		SaveSystem.SetLevelState(21, Enums.LevelStates.Unlocked_NoStars);

		// The first access to Instance runs the static constructor, which creates the event hosts
		// and subscriptions before store setup starts.
		PurchaseManager.Instance.Initialize();

		//IMPEDE QUE O CELULAR ENTRE EM SLEEP
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		Util.LoadScene("Menu");
	}
}
