/*
 * Drives the game's menus through simulated taps and back-key presses, then checks which layer
 * tops the input stack, which popup texts are shown, what PlayerPrefs and save states hold, and
 * that Engine.Errors stays empty. Every test returns at once when RanInFreshContext is true;
 * otherwise it reaches the menu through StartGame or OpenLevelSelect. Store and network conditions
 * are set through SoomlaStore.TestMarkPaid and Engine.NetworkReachable. Helpers turn level badges,
 * popup texts and the level-select background into plain values the assertions can compare.
 */
using System;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Tests that mark all three paid before StartGame expect purchases and restores of them to
	/// succeed.
	/// </summary>
	private static readonly string[] AllProducts = { PurchaseManager.SoomlaPurchases.GOLDEN_ARMY_ID, PurchaseManager.SoomlaPurchases.REMOVE_ADS_ID, PurchaseManager.SoomlaPurchases.COMPLETE_TRAJECTORY_ID };
	/// <summary>
	/// PlayerPrefs key counting videos still needed for yellow; from a fresh start, one watched
	/// video leaves 4.
	/// </summary>
	private const string Videos = "VideosToUnlockYellowCampaign";

	[Fact]
	public void MainMenuPlayOpensCampaignsAndBackAsksToQuit()
	{
		if (RanInFreshContext()) return;
		StartGame();
		Tap("ButtonPlay");
		Assert.Equal("MenuSelectCampaign", Top);
		Tap("ButtonBack");
		// Back from campaign selection leaves only the main menu under MenuManager, with no popup
		// above it.
		Assert.Equal(new[] { "MenuManager", "MenuHUD" }, Driver.InputStack());
		// Driver.Back acts as the device back key; on the main menu it opens the two-button quit
		// confirmation.
		Driver.Back();
		Assert.Equal("PopUp2BtnBehaviour", Top);
		Assert.Contains("ARE YOU SURE YOU\nWANT TO QUIT THE GAME?", Texts);
		// Button2 closes the confirmation without quitting; only Button1 sets
		// Engine.QuitRequested.
		Tap("Button2");
		Assert.Equal("MenuHUD", Top);
		Assert.False(Engine.QuitRequested);
		Driver.Back();
		Tap("Button1");
		Assert.True(Engine.QuitRequested);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RestorePurchasesShowsRestoringThenTheResult()
	{
		if (RanInFreshContext()) return;
		StartGame();
		// TapNow returns before the store answers, so the in-progress popup can be seen; ten
		// frames later the result has replaced it.
		TapNow("ButtonRestore");
		Assert.Contains("RESTORING...", Texts);
		Driver.Frames(10);
		Assert.DoesNotContain("RESTORING...", Texts);
		Assert.Contains("RESTORATION SUCCESSFUL", Texts);
		Tap("ButtonOk");
		Assert.Equal(new[] { "MenuManager", "MenuHUD" }, Driver.InputStack());
		// The network going before the store answers fails the restore.
		TapNow("ButtonRestore");
		Engine.NetworkReachable = false;
		Driver.Frames(10);
		Assert.Contains("RESTORATION FAILED", Texts);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CampaignSelectionOpensRegularAndOffersTheLockedYellowCampaign()
	{
		if (RanInFreshContext()) return;
		StartGame();
		string layerAtVideoStart = null;
		// Records the top layer at the moment a video starts, to check that a loading overlay
		// covers the menu during playback.
		AdsMediator.Instance.VideoStarted += (s, e) => layerAtVideoStart = Top;
		Tap("ButtonPlay");
		// While yellow is locked its collider is off, so tapping it leaves campaign selection on
		// top.
		Assert.False(Driver.Find("PlayYellow").GetComponent<Collider>().enabled);
		Tap("PlayYellow");
		Assert.Equal("MenuSelectCampaign", Top);

		// Nothing is marked paid here, so the purchase ends in PURCHASE FAILED once the store
		// answers.
		TapNow("ButtonBuy");
		Assert.Contains("PURCHASING...", Texts);
		Driver.Frames(10);
		Assert.Contains("PURCHASE FAILED", Texts);
		Tap("ButtonOk");

		Tap("ButtonWatchVideo");
		Assert.Equal("PreLoadingBlackAlpha", layerAtVideoStart);
		Assert.Equal("MenuSelectCampaign", Top);
		Assert.Equal(4, PlayerPrefs.GetInt(Videos));
		Assert.Equal("4", Driver.Find("VideosLeft").GetComponent<tk2dTextMesh>().text);
		Assert.False(CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow));

		// Offline, the video and buy buttons each show a connection popup, with slightly different
		// texts, and neither changes the counter.
		Engine.NetworkReachable = false;
		Tap("ButtonWatchVideo");
		Assert.Contains("NO CONNECTION.", Texts);
		Tap("ButtonOk");
		Tap("ButtonBuy");
		Assert.Contains("NO CONNECTION", Texts);
		Tap("ButtonOk");
		Assert.Equal(4, PlayerPrefs.GetInt(Videos));

		Tap("ButtonBack");
		Assert.Equal("MenuHUD", Top);
		Tap("ButtonPlay");
		Tap("PlayRegular");
		Assert.Equal("LevelSelect", Top);
		// The regular campaign uses sprite 18 of RedBackgrounds and its first badge is level 1
		// with no stars.
		AssertBackground("RedBackgrounds", 18);
		Assert.Equal("1:0Stars", Badges()[0]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void VideoCounterStopsAtZeroAndUnlocksYellow()
	{
		if (RanInFreshContext()) return;
		StartGame();
		// Two passes: the first takes the counter from 1 to 0 and unlocks yellow; the second
		// starts at 0 with yellow relocked.
		PlayerPrefs.SetInt(Videos, 1);
		for (int i = 0; i < 2; i++)
		{
			Tap("ButtonPlay");
			Tap("ButtonWatchVideo");
			Assert.Equal(0, PlayerPrefs.GetInt(Videos));
			Assert.True(CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow));
			// An unlock by video goes straight to LevelSelect, which replaces MenuHUD under
			// MenuManager.
			Assert.Equal(new[] { "MenuManager", "LevelSelect" }, Driver.InputStack());
			AssertBackground("YellowBackgrounds", 9);
			Assert.Equal("21:0Stars", Badges()[0]);
			// Locked again with the counter at zero: the next video must not take it below zero.
			PlayerPrefs.SetInt("HasCampaignYellow", 0);
			Tap("ButtonBack");
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LevelSelectShowsBadgesTurnsPagesAndLoadsTheTappedLevel()
	{
		if (RanInFreshContext()) return;
		OpenLevelSelect();
		// Level 12 is unlocked after the screen is open; the page-two badges read after ButtonNext
		// reflect it.
		SaveSystem.SetLevelState(12, Enums.LevelStates.Unlocked_NoStars);
		// Page one shows level 1 at 0Stars, and Enumerable.Range(2, 9) yields levels 2 to 10, all
		// locked.
		Assert.Equal(new[] { "1:0Stars" }.Concat(Enumerable.Range(2, 9).Select(n => n + ":Lock")), Badges());
		Tap("ButtonNext");
		Assert.Equal("11:Lock", Badges()[0]);
		Assert.Equal("12:0Stars", Badges()[1]);
		Assert.Equal("20:Lock", Badges()[9]);
		// Page two (levels 11 to 20) has neither ButtonNext nor ButtonBack; ButtonPrev is the only
		// way back.
		Assert.Null(Driver.Find("ButtonNext"));
		Assert.Null(Driver.Find("ButtonBack"));
		Tap("ButtonPrev");
		Assert.Equal("1:0Stars", Badges()[0]);
		Assert.Null(Driver.Find("ButtonPrev"));
		Tap("ButtonBack");
		Assert.Equal("MenuHUD", Top);

		Tap("ButtonPlay");
		Tap("PlayRegular");
		Tap("ButtonNext");
		// Level2 is the second badge on page two, so the scene loaded is Level12.
		Tap("Level2");
		Assert.Equal("Level12", Application.loadedLevelName);
		Assert.Equal("HUD", Top);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LevelOneGoesThroughTheTutorialScene()
	{
		if (RanInFreshContext()) return;
		OpenLevelSelect();
		// Level 1 first loads the Tutorial scene; its ButtonPlay then loads Level1 with the HUD.
		Tap("Level1");
		Assert.Equal("Tutorial", Application.loadedLevelName);
		Assert.Equal("Tutorial", Top);
		Tap("ButtonPlay");
		Assert.Equal("Level1", Application.loadedLevelName);
		Assert.Equal("HUD", Top);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BadgesFollowSavedStatesAndCampaignPages()
	{
		if (RanInFreshContext()) return;
		StartGame();
		SaveSystem.SetLevelState(2, Enums.LevelStates.Unlocked_OneStar);
		SaveSystem.SetLevelState(3, Enums.LevelStates.Unlocked_TwoStars);
		SaveSystem.SetLevelState(4, Enums.LevelStates.Unlocked_ThreeStars);
		// Level 40 belongs to yellow and appears as the tenth badge on yellow's second page, which
		// holds 31 to 40.
		SaveSystem.SetLevelState(40, Enums.LevelStates.Unlocked_ThreeStars);
		CampaignActivationManager.Unlock(Enums.InitialLevelNumberOfCampaign.Yellow);
		Tap("ButtonPlay");
		Tap("PlayRegular");
		// OneStar, TwoStars and ThreeStars map to the 1Stars, 2Stars and 3Stars parts; level 5 was
		// never saved and shows Lock.
		Assert.Equal(new[] { "1:0Stars", "2:1Stars", "3:2Stars", "4:3Stars", "5:Lock" }, Badges().Take(5));
		Tap("ButtonBack");
		Tap("ButtonPlay");
		Assert.True(Driver.Find("PlayYellow").GetComponent<Collider>().enabled);
		// Once yellow is unlocked, its collider is enabled and the watch-video offer is gone.
		Assert.Null(Driver.Find("ButtonWatchVideo"));
		Tap("PlayYellow");
		AssertBackground("YellowBackgrounds", 9);
		// Level 21 opens unlocked without any saved state, while 22 stays locked.
		Assert.Equal(new[] { "21:0Stars", "22:Lock" }, Badges().Take(2));
		Tap("ButtonNext");
		Assert.Equal(new[] { "31:Lock", "40:3Stars" }, new[] { Badges()[0], Badges()[9] });
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BackKeyStepsBackThroughMenuScreensAndPopups()
	{
		if (RanInFreshContext()) return;
		OpenLevelSelect();
		Tap("ButtonNext");
		// From page two, the first back only returns to page one; the next back leaves
		// LevelSelect.
		Driver.Back();
		Assert.Equal("LevelSelect", Top);
		Assert.Equal("1:0Stars", Badges()[0]);
		Driver.Back();
		Assert.Equal(new[] { "MenuManager", "MenuHUD" }, Driver.InputStack());
		Tap("ButtonPlay");
		Engine.NetworkReachable = false;
		Tap("ButtonWatchVideo");
		Assert.Equal("PopUpBehaviour", Top);
		// Back closes just the connection popup and leaves campaign selection on top.
		Driver.Back();
		Assert.Equal("MenuSelectCampaign", Top);
		Driver.Back();
		Assert.Equal(new[] { "MenuManager", "MenuHUD" }, Driver.InputStack());
		// The first back opens the quit confirmation and the second closes it, so the main menu
		// remains and nothing quits.
		Driver.Back();
		Driver.Back();
		Assert.Equal(new[] { "MenuManager", "MenuHUD" }, Driver.InputStack());
		Assert.False(Engine.QuitRequested);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SecondStoreRequestWhileOneIsInFlightShowsConnectionError()
	{
		if (RanInFreshContext()) return;
		StartGame();
		// While a restore is pending, a further purchase or restore adds a CONNECTION ERROR popup
		// instead of a second request.
		PurchaseManager.Instance.RestorePurchases();
		PurchaseManager.Instance.PurchaseProduct(PurchaseManager.SoomlaPurchases.GOLDEN_ARMY_ID);
		Assert.Equal(new[] { "RESTORING...", "CONNECTION ERROR" }, Popups());
		PurchaseManager.Instance.RestorePurchases();
		Assert.Equal(new[] { "RESTORING...", "CONNECTION ERROR", "CONNECTION ERROR" }, Popups());
		// Two frames let the pending restore answer, and its result popup is the last one read.
		Driver.Frames(2);
		Assert.Equal("RESTORATION SUCCESSFUL", Popups().Last());

		PurchaseManager.Instance.PurchaseProduct(PurchaseManager.SoomlaPurchases.COMPLETE_TRAJECTORY_ID);
		PurchaseManager.Instance.RestorePurchases();
		// Popups still holds the earlier restore popups, so only the last two are compared.
		Assert.Equal(new[] { "PURCHASING...", "CONNECTION ERROR" }, Popups().Skip(Popups().Length - 2));
		Driver.Frames(2);
		Assert.Equal("PURCHASE FAILED", Popups().Last());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RestoredPurchasesGrantTheirEntitlements()
	{
		if (RanInFreshContext()) return;
		foreach (string p in AllProducts) SoomlaStore.TestMarkPaid(p);
		StartGame();
		// The one-second wait makes the banner appear, so hiding it on restore is a visible
		// change.
		Driver.Wait(1f);
		Assert.True(AdsMediator.Instance.IsBannerShown());
		Tap("ButtonRestore");
		Assert.Contains("RESTORATION SUCCESSFUL", Texts);
		// One successful restore applies all three products: ads off with the banner hidden, the
		// full trajectory active, and yellow unlocked.
		Assert.True(AdActivationManager.Instance.AdsDisabled);
		Assert.False(AdsMediator.Instance.IsBannerShown());
		Assert.True(CompleteProjectileTrajectory.Active);
		Assert.True(CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow));
		Tap("ButtonOk");
		Tap("ButtonPlay");
		Tap("PlayYellow");
		Assert.Equal("21:0Stars", Badges()[0]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PaidPurchasesUnlockYellowRemoveAdsAndBuyTheTrajectory()
	{
		if (RanInFreshContext()) return;
		foreach (string p in AllProducts) SoomlaStore.TestMarkPaid(p);
		StartGame();
		Tap("ButtonPlay");
		// With the yellow product paid, ButtonBuy unlocks yellow and opens its level select
		// directly.
		Tap("ButtonBuy");
		Assert.True(CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow));
		Assert.Equal("LevelSelect", Top);
		Assert.Equal("21:0Stars", Badges()[0]);

		Tap("Level1");
		Lose();
		Assert.True(AdsMediator.Instance.IsBannerShown());
		Tap("ButtonRemoveAds");
		Assert.Contains("PURCHASE SUCCESSFUL", Texts);
		Assert.True(AdActivationManager.Instance.AdsDisabled);
		Assert.False(AdsMediator.Instance.IsBannerShown());
		Tap("ButtonOk");
		Tap("ButtonRetry");
		Lose();
		Tap("ButtonRetry");
		// Thirty seconds make an interstitial available and ready, so the next loss is where one
		// could appear.
		Driver.Wait(30f);
		Assert.True(AdsMediator.Instance.IsInterstitialAvailable() && AdsMediator.Instance.ReadyToShowInterstitial);
		Lose();
		// A shown interstitial would come before the trajectory offer and restart its cooldown.
		Assert.True(AdsMediator.Instance.ReadyToShowInterstitial);
		// On this third loss, the trajectory offer is the top layer.
		Assert.Equal("BuyCompleteTrajectory", Top);
		Assert.False(CompleteProjectileTrajectory.Active);
		Tap("BtnActivateForever");
		Assert.Contains("PURCHASE SUCCESSFUL", Texts);
		Assert.True(CompleteProjectileTrajectory.Active);
		Assert.Empty(Engine.Errors);
	}

	/// <summary>A tap that stops right after the release, before the store answers.</summary>
	private static void TapNow(string name)
	{
		// Press and release use the same screen point, the projected centre of the collider's
		// bounds.
		Vector2 point = Camera.main.WorldToScreenPoint(Driver.Find(name).GetComponent<Collider>().bounds.center);
		Engine.Touch(point, TouchPhase.Began);
		// One Engine.Step after each phase delivers the touch; later frames are left to the
		// caller.
		Engine.Step();
		Engine.Touch(point, TouchPhase.Ended);
		Engine.Step();
	}

	/// <summary>Each level badge as "number:shown part".</summary>
	private static string[] Badges() => Enumerable.Range(1, 10).Select(i =>
	{
		// Badges are named Level1 to Level10 on every page, and the label gives the real number;
		// Level2 on page two reads 12.
		Transform badge = Driver.Find("Level" + i).transform;
		string[] parts = { "Lock", "3Stars", "2Stars", "1Stars", "0Stars" };
		// Active parts are joined with '+', so a badge showing both Lock and 0Stars would read
		// "Lock+0Stars" and fail single-part checks.
		return badge.GetComponentInChildren<tk2dTextMesh>().text + ":" + string.Join("+", parts.Where(p => badge.Find(p).gameObject.activeSelf));
	}).ToArray();

	/// <summary>
	/// Collects the description text of each PopUpBehaviour that FindObjectsOfType finds in the
	/// scene.
	/// </summary>
	private static string[] Popups() => UnityEngine.Object.FindObjectsOfType(typeof(PopUpBehaviour)).Cast<PopUpBehaviour>()
		.Select(p => p.DescriptionTextObj.GetComponent<tk2dTextMesh>().text).ToArray();

	private static void AssertBackground(string collection, int sprite)
	{
		// Compares the collection name and sprite index of the Background sprite under
		// LevelSelect.
		tk2dBaseSprite background = Find<LevelSelect>().transform.Find("Background").GetComponent<tk2dBaseSprite>();
		Assert.Equal(collection, background.Collection.name);
		Assert.Equal(sprite, background.spriteId);
	}

	/// <summary>A shell on the own allies: all three die and the level is lost.</summary>
	private static void Lose()
	{
		// Fires the shell, waits five seconds, then requires EndLevel on the input stack.
		ShootAt(-7.7f, -1.75f);
		Driver.Wait(5f);
		Assert.Contains("EndLevel", Driver.InputStack());
	}
}
