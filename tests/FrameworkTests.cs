/*
 * Framework-level tests for the game's shared services: ad mediation timing and rotation, video
 * allowance slots, save import and clearing, the preferences file, the default save file, the
 * trajectory offer, the Util extension helpers, tuples, HUD widgets, layered input routing, touch
 * buttons, the service registry, delayed actions and level-state rules. Each test calls
 * RanInFreshContext first, so its body runs on freshly loaded assemblies with an empty data
 * folder. The tests drive frames and time through Driver and Engine. Most tests end by asserting
 * that Engine recorded no errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using peldador.Utils;
using UnityEngine;
using Xunit;
using static Enums.LevelStates;

public class FrameworkTests : GameTest
{
	private static AdsMediator Ads => AdsMediator.Instance;
	/// <summary>
	/// Music is the AudioSource on the SoundManager singleton, so the video callbacks below can
	/// record whether music was playing and which clip was loaded.
	/// </summary>
	private static AudioSource Music => SoundManager.Instance.GetComponent<AudioSource>();

	[Fact]
	public void AdsShowABannerCacheInterstitialsAndAllowFourVideosThatPauseTheGame()
	{
		// Outside the fresh load context, this call reruns the test inside one and returns true,
		// so the outer run stops here. Inside the fresh context it returns false and the body
		// runs.
		if (RanInFreshContext()) return;
		StartGame();
		// The banner is still hidden 0.7 s after start and shown by 1.0 s. The interstitial is not
		// cached at 6.6 s (0.7 + 0.3 + 5.6) and is cached by 7.0 s.
		Driver.Wait(0.7f);
		Assert.False(Ads.IsBannerShown());
		Driver.Wait(0.3f);
		Assert.True(Ads.IsBannerShown());
		Driver.Wait(5.6f);
		Assert.False(Ads.IsInterstitialAvailable());
		Driver.Wait(0.4f);
		Assert.True(Ads.IsInterstitialAvailable());
		var seen = new List<string>();
		Ads.VideoStarted += (s, e) => seen.Add("start " + Time.timeScale + Music.isPlaying);
		Ads.VideoFinished += (s, e) => seen.Add("end " + Time.timeScale + Music.isPlaying + Music.clip.name);
		// After the play button, five taps on the watch button yield four start/end pairs. Each
		// start sees timeScale 0 with music stopped, and each end sees timeScale 1 with the menu
		// clip playing again. The fifth tap shows the no-videos text.
		Tap("ButtonPlay");
		for (int i = 0; i < 5; i++) Tap("ButtonWatchVideo");
		Assert.Equal("1", Driver.Find("VideosLeft").GetComponent<tk2dTextMesh>().text);
		Assert.Equal(Enumerable.Repeat(new[] { "start 0False", "end 1Truemenu" }, 4).SelectMany(x => x), seen);
		Assert.Contains("NO VIDEOS AVAILABLE.\nTRY AGAIN LATER.", Texts);

		// A banner hidden while it still loads stays hidden.
		AdMobProvider admob = new AdMobProvider("i", "b");
		// Hiding the banner right after asking for it, then two frames, is enough to check that it
		// does not appear later.
		admob.ShowBanner();
		admob.HideBanner();
		Driver.Frames(2);
		Assert.False(admob.IsBannerShown());
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// A provider whose show always fails: it clears its cached flag, reports false at once, and
	/// counts every cache request so the test can see caching resume.
	/// </summary>
	private class FailingInterstitial : IAdProvider, IInterstitialProvider
	{
		public bool Cached = true;
		public int Caches;

		public bool IsInterstitialCached() => Cached;
		public void CacheInterstitial() => Caches++;
		public int GetInterstitialPriority() => 0;

		public void ShowInterstitial(Action<bool> callback)
		{
			Cached = false;
			callback(false);
		}
	}

	[Fact]
	public void InterstitialsRotateAfterEachShowAndVideosCacheAfterSeventeenSeconds()
	{
		if (RanInFreshContext()) return;
		GameTimeScheduler.Create();
		// The mediator gets three providers here; the 4f argument and the waits of just over four
		// seconds below go together. No video is available at 16.8 s, and one is by 17.2 s.
		Ads.Init(new List<IAdProvider> { new ChartboostProvider(), new AdMobProvider("i", "b"), new AppLovinProvider("k") }, false, 4f);
		Driver.Wait(16.8f);
		Assert.False(Ads.IsVideoAvailable());
		Driver.Wait(0.4f);
		Assert.True(Ads.IsVideoAvailable());
		var shown = new List<string>();
		for (int i = 0; i < 4; i++)
		{
			// Within each round, a second request is made while the first is in progress. That
			// second request reports false with no provider type, which is what the odd-indexed
			// entries checked below hold.
			Ads.ShowInterstitial((ok, type) => shown.Add(ok + " " + type?.Name));
			Driver.Frames(4);
			Assert.True(Ads.IsInterstitialAvailable());
			Ads.ShowInterstitial((ok, type) => shown.Add(ok + " " + type?.Name));
			Driver.Wait(4.1f);
		}
		Assert.Equal(new[] { "False ", "False ", "False ", "False " }, shown.Where((s, i) => i % 2 == 1));
		string[] types = shown.Where((s, i) => i % 2 == 0).ToArray();
		// The first three successful shows name three different provider types. The fourth repeats
		// the first, so the providers rotate in a cycle after each show.
		Assert.Equal(3, types.Take(3).Distinct().Count(s => s.StartsWith("True ") && s.Length > 5));
		Assert.Equal(types[0], types[3]);

		// A failed show ends the attempt and caching goes on.
		FailingInterstitial failing = new FailingInterstitial();
		Ads.Init(new List<IAdProvider> { failing }, false, 0f);
		// A failed show reports false with no type right away and leaves IsShowingInterstitial
		// false. Within 7.1 s the mediator asks the provider to cache again.
		Ads.ShowInterstitial((ok, type) => shown.Add(ok + " " + type?.Name));
		Assert.Equal("False ", shown.Last());
		Assert.False(Ads.IsShowingInterstitial);
		Driver.Wait(7.1f);
		Assert.NotEqual(0, failing.Caches);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AVideoStampsTheOldestOfFourSlotsAndNeedsASlotTenHoursOld()
	{
		if (RanInFreshContext()) return;
		StartGame();
		// Four PlayerPrefs slots hold the hour stamp of the last watched video. They are seeded
		// 10, 20, 9 and 20 hours ago.
		long now = Util.TicksToHours(DateTime.Now.Ticks);
		long[] ago = { 10, 20, 9, 20 };
		for (int i = 0; i < 4; i++) PlayerPrefs.SetString("HourStampVideoWatched" + i, (now - ago[i]).ToString());
		string Watch()
		{
			Assert.True(Ads.IsVideoAvailable());
			Ads.ShowVideo();
			Driver.Frames(3);
			// Each watch returns the slot ages as hours before now, so a freshly stamped slot
			// reads 0.
			return string.Join(",", Enumerable.Range(0, 4).Select(i => now - long.Parse(PlayerPrefs.GetString("HourStampVideoWatched" + i))));
		}
		// Worked trace: the first watch stamps slot 1 (age 20, the first of the two oldest), the
		// second stamps slot 3 (20), and the third stamps slot 0 (10). Only an age of 9 is left,
		// below ten hours, so no video is available.
		Assert.Equal("10,0,9,20", Watch());
		Assert.Equal("10,0,9,0", Watch());
		Assert.Equal("0,0,9,0", Watch());
		Assert.False(Ads.IsVideoAvailable());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void StartImportsTheOldSaveFileOnlyOnce()
	{
		if (RanInFreshContext()) return;
		// The old save file stores levelStates by zero-based index, which shows up as levels 1–3
		// in SaveSystem after import.
		GameData old = new GameData();
		old.levelStates[0] = Unlocked_ThreeStars;
		old.levelStates[1] = Unlocked_OneStar;
		old.levelStates[2] = Unlocked_NoStars;
		Serializador.SerializeGameDataToXML(old);
		StartGame();
		Assert.Equal(new[] { Unlocked_ThreeStars, Unlocked_OneStar, Unlocked_NoStars, Locked }, Enumerable.Range(1, 4).Select(SaveSystem.GetLevelState));
		// The import leaves AlreadyImportedFromOldSystem at 1. A second old save, which unlocks
		// index 3, is then ignored, and level 4 stays Locked.
		Assert.Equal(1, PlayerPrefs.GetInt("AlreadyImportedFromOldSystem"));
		old.levelStates[3] = Unlocked_TwoStars;
		Serializador.SerializeGameDataToXML(old);
		StartGame();
		Assert.Equal(Locked, SaveSystem.GetLevelState(4));
		Assert.Equal("MenuHUD", Top);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ClearDataWipesTheSavesAndRestartsToTheMenu()
	{
		if (RanInFreshContext()) return;
		// Seeds a level state, a yellow-campaign video count and the ads-disabled flag. Starting
		// from the ClearData scene then resets them: level 2 reads Locked, the count is back to 5,
		// and ads are enabled.
		PlayerPrefs.SetInt("State_of_Level_1", (int)Unlocked_TwoStars);
		PlayerPrefs.SetInt("VideosToUnlockYellowCampaign", 2);
		PlayerPrefs.SetInt("AdsDisabled", 1);
		StartGame("ClearData");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal("MenuHUD", Top);
		Assert.Equal(Locked, SaveSystem.GetLevelState(2));
		Assert.Equal(5, PlayerPrefs.GetInt("VideosToUnlockYellowCampaign"));
		Assert.False(AdActivationManager.Instance.AdsDisabled);
		Assert.Empty(Engine.Errors);
	}

	/// <summary>Where Preferences keeps its file: the Personal folder, which must be in the test's own data folder.</summary>
	private static string PreferencesFile
	{
		get
		{
			// RanInFreshContext points HOME at the per-test data folder and creates Documents in
			// it. This assertion stops the test if Personal resolves anywhere else.
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			Assert.True(folder.StartsWith(Application.persistentDataPath), "Personal folder '" + folder + "' is not in the test's data folder");
			return Path.Combine(folder, "Preferences.xml");
		}
	}

	[Fact]
	public void PreferencesFileIsCreatedWithSoundOnAndKeepsSavedChanges()
	{
		if (RanInFreshContext()) return;
		// No preferences file exists until GetInstance, which writes one with sound on. Save then
		// rewrites the file with the changed value.
		Assert.False(File.Exists(PreferencesFile));
		Preferences preferences = Preferences.GetInstance();
		Assert.True(preferences.SoundActivate);
		Assert.Contains("<SoundActivate>true</SoundActivate>", File.ReadAllText(PreferencesFile));
		preferences.SoundActivate = false;
		Preferences.Save();
		Assert.Contains("<SoundActivate>false</SoundActivate>", File.ReadAllText(PreferencesFile));
	}

	[Fact]
	public void PreferencesAreReadBackFromTheirFile()
	{
		if (RanInFreshContext()) return;
		// A hand-written file with sound off is what GetInstance reads, instead of the default.
		File.WriteAllText(PreferencesFile, "<?xml version=\"1.0\"?><Preferences><SoundActivate>false</SoundActivate></Preferences>");
		Assert.False(Preferences.GetInstance().SoundActivate);
	}

	[Fact]
	public void DataLoaderWritesADefaultSaveFileAndReadsItBack()
	{
		if (RanInFreshContext()) return;
		// Adding a DataLoader writes exactly one XML save. It has 40 levels, with only indices 0
		// and 20 unlocked without stars. A second DataLoader keeps an existing file instead of
		// replacing it.
		new GameObject("Loader").AddComponent<DataLoader>();
		Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.xml"));
		GameData data = Serializador.DeserializeGameDataFromXML();
		Assert.Equal(40, data.levelStates.Length);
		Assert.Equal(new[] { 0, 20 }, Enumerable.Range(0, 40).Where(i => data.levelStates[i] == Unlocked_NoStars));
		Assert.Equal(38, data.levelStates.Count(s => s == Locked));
		data.levelStates[7] = Unlocked_TwoStars;
		Serializador.SerializeGameDataToXML(data);
		new GameObject("Loader").AddComponent<DataLoader>();
		Assert.Equal(Unlocked_TwoStars, Serializador.DeserializeGameDataFromXML().levelStates[7]);
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// Pushes the trajectory offer as a blocking layer, gives it one frame to start, then taps one
	/// of its buttons.
	/// </summary>
	private static void Offer(string button)
	{
		LayerManager.Instance.AddLayerOnTop((GameObject)Resources.Load("ActivateCompleteTrajectory"), true);
		Driver.Frames(1);
		Tap(button);
	}

	[Fact]
	public void TrajectoryOfferActivatesForTheLevelOrForeverOrRaisesTheLossTarget()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		string below = Top;
		var targets = new List<int>();
		// Each cancel raises the level-loss target: 5, 7, 9, then 10 rather than 11. The offer
		// layer is removed, and the trajectory stays off.
		for (int i = 0; i < 4; i++)
		{
			Offer("BtnCancel");
			targets.Add(EndLevel.mLevelLossesCurrentTarget);
		}
		Assert.Equal(new[] { 5, 7, 9, 10 }, targets);
		Assert.Equal(below, Top);
		Assert.False(CompleteProjectileTrajectory.Active);
		EndLevel.mLevelLossesCurrentValue = 2;
		// Activating for this level sets the loss target to 3 and the loss count to 0. That
		// activation ends when another level loads, while the forever choice survives a trip to
		// the menu.
		Offer("BtnActivateForThisLevel");
		Assert.Equal(3, EndLevel.mLevelLossesCurrentTarget);
		Assert.Equal(0, EndLevel.mLevelLossesCurrentValue);
		Assert.True(CompleteProjectileTrajectory.Active);
		Assert.Equal(below, Top);
		Util.LoadScene("Level2");
		Driver.Frames(10);
		Assert.False(CompleteProjectileTrajectory.Active);
		Offer("BtnActivateForever");
		Util.LoadScene("Menu");
		Driver.Frames(10);
		Assert.True(CompleteProjectileTrajectory.Active);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void UtilComparesConvertsMergesAndFindsTypes()
	{
		if (RanInFreshContext()) return;
		// Between ignores the order of its bounds and excludes both ends: 5 lies in (10, 1), but 1
		// does not lie in (1, 10). Compare returns 0 within a tolerance, which the 1.0005 case
		// shows by default and the 0.5 argument shows when given.
		Assert.Equal(new[] { true, true, false, false, true, false }, new[] { 5.Between(1, 10), 5.Between(10, 1), 1.Between(1, 10), 11.Between(1, 10), 0.5f.Between(1f, 0f), 1f.Between(0f, 1f) });
		Assert.Equal(new[] { 0, 1, -1, 0 }, new[] { 1.0005f.Compare(1f), 2f.Compare(1f), 1f.Compare(2f), 1f.Compare(1.4f, 0.5f) });
		// The default Aproximate tolerance lies between 0.0009 and 0.002, so 1.0009 matches 1 and
		// 1.002 does not.
		Assert.Equal(new[] { true, false, true }, new[] { 1f.Aproximate(1.0009f), 1f.Aproximate(1.002f), 1f.Aproximate(1.4f, 0.5f) });
		Assert.Equal(new[] { 1, 2, 3 }, Util.Merge(new[] { 1 }, new[] { 2, 3 }));
		// Merge concatenates any number of arrays in order, and an empty array adds nothing.
		Assert.Equal(new[] { 1, 2, 3 }, Util.Merge(new[] { 1 }, new int[0], new[] { 2, 3 }));
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Util.Merge(new[] { 1 }, new[] { 2, 3 }, new[] { 4 }, new[] { 5 }));
		int count = 0;
		Util.Repeat(3, () => count++);
		// A negative count runs the action zero times, so the total stays 3.
		Util.Repeat(-1, () => count++);
		Assert.Equal(3, count);
		Assert.Equal(0, typeof(int).GetDefault());
		Assert.Null(typeof(string).GetDefault());
		Assert.Throws<ArgumentNullException>(() => ((Type)null).GetDefault());
		ValueType[] values = { 1, 2L, 3u, (byte)4, 1.5f, 2.5, 3.5m, 'c', true };
		// Integer types, byte and uint included, are numeric integers. float, double and decimal
		// are numeric floats, while char and bool are not numeric.
		Assert.Equal("NI NI NI NI NF NF NF - -", string.Join(" ", values.Select(v => v.IsNumeric() ? "N" + (v.IsInteger() ? "I" : "") + (v.IsFloat() ? "F" : "") : "-")));
		Assert.Equal(7, Util.Get(7));
		Assert.Equal(Locked, Util.Get<Enums.LevelStates>(4));
		// TicksToHours truncates, so 30.99 hours gives 30.
		Assert.Equal(30L, TimeSpan.FromHours(30.99).Ticks.TicksToHours());
		Assert.Equal(new[] { typeof(AimLineComponent), typeof(AimParabolaComponent) }, Util.GetSubclasses<AimComponent>(true).OrderBy(t => t.Name));
		Assert.Equal(new[] { typeof(AppLovinProvider), typeof(ChartboostProvider), typeof(UnityAdsProvider) }, Util.GetImplementing<IVideoProvider>(true).OrderBy(t => t.Name));
		// IInputReceivable is searched as a base class here; Probe below also derives from it and
		// overrides a member.
		Assert.Contains(typeof(HUD), Util.GetSubclasses<IInputReceivable>(false));
	}

	[Fact]
	public void TuplesAreEqualWhenAllTheirItemsAre()
	{
		if (RanInFreshContext()) return;
		var pair = Tuples.Create(1, "x");
		// Tuples compare by value through ==, != and Equals, and equal tuples share a hash code.
		// Equals against an object of another type is false.
		Assert.True(pair == Tuples.Create(1, "x") && pair.Equals((object)Tuples.Create(1, "x")));
		Assert.True(pair != Tuples.Create(2, "x") && pair != Tuples.Create(1, "y") && !pair.Equals("x"));
		Assert.Equal(pair.GetHashCode(), Tuples.Create(1, "x").GetHashCode());
		Assert.Contains(Tuples.Create(1, "x"), new[] { pair });
		Assert.True(Tuples.Create(1, 2, 3) == Tuples.Create(1, 2, 3) && Tuples.Create(1, 2, 3) != Tuples.Create(1, 2, 4));
		Assert.True(Tuples.Create(1, 2, 3, 4) == Tuples.Create(1, 2, 3, 4) && Tuples.Create(1, 2, 3, 4) != Tuples.Create(1, 2, 3, 5));
		Assert.Equal("1 2 3 4", string.Join(" ", Tuples.Create(1, 2, 3, 4) is var t ? new[] { t.Item1, t.Item2, t.Item3, t.Item4 } : null));
	}

	[Fact]
	public void HudBarsStarsAndAimLineFollowWhatTheyAreGiven()
	{
		if (RanInFreshContext()) return;
		// GetNumeroFase is -1 outside a level and the level number inside one.
		Assert.Equal(-1, Util.GetNumeroFase());
		PlayLevel(12);
		Assert.Equal(12, Util.GetNumeroFase());
		Find<HUD>().SetPercentage(75f, 40f);
		SquadBar ally = Driver.Find("BarraVerde").GetComponent<SquadBar>(), enemy = Driver.Find("BarraVermelha").GetComponent<SquadBar>();
		Assert.Equal(new[] { 75f, 40f }, new[] { ally.Percentage, enemy.Percentage });
		// Each bar is shifted by half its missing width. For the ally bar at 75%, (1.095312 -
		// 0.75) / 2 = 0.172656, so x ≈ -4.1727. For the enemy bar at 40%, the offset is 0.347656,
		// giving about 1.3477.
		Assert.Equal(-4f - (1.095312f - 0.75f) / 2f, ally.transform.position.x, 4);
		Assert.Equal(1f + (1.095312f - 0.4f) / 2f, enemy.transform.position.x, 4);
		Assert.Equal(new[] { false, true, true }, new[] { "Star1", "Star2", "Star3" }.Select(s => Driver.Find(s).GetComponent<Renderer>().enabled));
		Star star = Driver.Find("Star2").GetComponent<Star>();
		star.SetPosition(50f);
		Assert.Equal(0.025f, star.transform.position.x, 4);
		AimLineComponent aim = ScriptableObject.CreateInstance<AimLineComponent>();
		// The line starts at the first point moved by the third vector, (1, 2) + (0, 1) = (1, 3).
		// The one-argument Draw then moves only the end, to (5, 5).
		aim.Draw(new Vector3(1f, 2f, 0f), new Vector3(3f, 4f, 0f), Vector3.up);
		aim.Draw(new Vector3(5f, 5f, 0f));
		LineRenderer line = Driver.Find("AimLineComponent").GetComponent<LineRenderer>();
		Assert.Equal(new[] { new Vector3(1f, 3f, 0f), new Vector3(5f, 5f, 0f) }, line.positions);
		Assert.True(aim.Visible);
		aim.Visible = false;
		Assert.False(line.enabled);
		Assert.Empty(Engine.Errors);
	}

	/// <summary>An input receiver that logs its buttons and back events.</summary>
	public class Probe : IInputReceivable
	{
		/// <summary>
		/// The log is static and shared by every probe in a test. Each test runs in a fresh load
		/// context, so it starts empty.
		/// </summary>
		public static readonly List<string> Log = new List<string>();
		public string Id;

		public static Probe Make(string id, bool layer, bool blocks)
		{
			// A layer probe is built from a prefab and pushed through AddLayerOnTop. A plain probe
			// is a bare GameObject registered as an input receiver on top.
			Probe probe = layer
				? LayerManager.Instance.AddLayerOnTop(Engine.Prefab(id).AddComponent<Probe>().gameObject, blocks).GetComponent<Probe>()
				: new GameObject(id).AddComponent<Probe>();
			if (!layer) LayerManager.Instance.RegisterInputReceivableOnTop(probe, blocks);
			probe.Id = id;
			return probe;
		}

		public GameObject Button(string name, float x, float y)
		{
			GameObject button = new GameObject(name);
			button.transform.SetParent(transform, false);
			button.transform.localPosition = new Vector3(x, y, 0f);
			button.AddComponent<BoxCollider>();
			// Each button needs a BoxCollider to be hit. Its press action logs the name with "+",
			// and its release action logs it with "-".
			RegisterButtonAction(name, g => Log.Add(name + "+"), g => Log.Add(name + "-"));
			return button;
		}

		public override bool ExecuteAndBlockBackButtonEvent()
		{
			Log.Add(Id + " back");
			// The base result decides whether the back event stops at this receiver or passes on
			// to the ones below.
			return base.ExecuteAndBlockBackButtonEvent();
		}
	}

	[Fact]
	public void TouchesAndBackGoTopDownUntilAReceiverTakesThemOrBlocks()
	{
		if (RanInFreshContext()) return;
		StartGame();
		// Push order is B (layer), A (receiver), then C (blocking layer) on top. The tap on A and
		// the back press are both stopped at C, so only "C back" is logged.
		Probe b = Probe.Make("B", true, false), a = Probe.Make("A", false, false), c = Probe.Make("C", true, true);
		a.Button("ButtonA", 3f, 3f);
		b.Button("ButtonB", 3f, 3f);
		c.Button("ButtonC", -3f, 3f);
		Tap("ButtonA");
		Driver.Back();
		Assert.Equal(new[] { "C back" }, Probe.Log);
		LayerManager.Instance.RemoveTopLayer();
		Driver.Frames(1);
		Tap("ButtonA");
		// With A's collider off, the tap falls through to B. Back then passes A and B, neither of
		// which blocks, and reaches the menu, which opens a two-button popup.
		a.GetComponentInChildren<BoxCollider>().enabled = false;
		Tap("ButtonB");
		Driver.Back();
		Assert.Equal(new[] { "C back", "ButtonA+", "ButtonA-", "ButtonB+", "ButtonB-", "A back", "B back" }, Probe.Log);
		Assert.Equal("PopUp2BtnBehaviour", Top);
		Tap("Button2");
		LayerManager.Instance.RemoveTopLayer();
		Driver.Frames(1);
		Assert.Equal(new[] { "MenuManager", "MenuHUD", "Probe" }, Driver.InputStack());
		Util.LoadScene("Menu");
		Driver.Frames(10);
		Tap("ButtonPlay");
		// The private layer stack is read by reflection. Loading the menu must leave only the
		// menu's own entries, with no probe left over.
		IList stack = (IList)typeof(LayerManager).GetField("mStack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LayerManager.Instance);
		Assert.Equal(new[] { "MenuManager", "MenuSelectCampaign" }, Driver.InputStack());
		Assert.Equal(2, stack.Count);
		Assert.Empty(Engine.Errors);
	}

	private static void Touch(GameObject at, TouchPhase phase)
	{
		// Converts the object's world position to screen space, feeds one touch phase, then steps
		// a single frame.
		Engine.Touch(Camera.main.WorldToScreenPoint(at.transform.position), phase);
		Engine.Step();
	}

	[Fact]
	public void AButtonReleasesOnlyWhereItsTouchBeganAndOnlyWhenActiveWithACollider()
	{
		if (RanInFreshContext()) return;
		StartGame();
		Probe probe = Probe.Make("P", false, true);
		GameObject one = probe.Button("One", 3f, 3f), two = probe.Button("Two", -3f, 3f), none = new GameObject("None");
		// Trace of the log: the press on One logs "One+". The release on Two logs nothing, because
		// it began elsewhere. A press on None, which has no collider, then a release on One, also
		// log nothing. A full press, move and release on One logs "One+" and "One-". An inactive
		// One and a collider-less Two log nothing.
		Touch(one, TouchPhase.Began);
		Touch(two, TouchPhase.Ended);
		Touch(none, TouchPhase.Began);
		Touch(one, TouchPhase.Ended);
		Touch(one, TouchPhase.Began);
		Touch(one, TouchPhase.Moved);
		Touch(one, TouchPhase.Ended);
		one.SetActive(false);
		two.GetComponent<BoxCollider>().enabled = false;
		foreach (GameObject button in new[] { one, two })
		{
			Touch(button, TouchPhase.Began);
			Touch(button, TouchPhase.Ended);
		}
		Assert.Equal(new[] { "One+", "One+", "One-" }, Probe.Log);
		Assert.Empty(Engine.Errors);
	}

	private class Service : IServiceProvider
	{
	}

	[Fact]
	public void RemovingAServiceOnlyRemovesTheRegisteredInstance()
	{
		if (RanInFreshContext()) return;
		Service old = new Service(), current = new Service();
		// Both services share a type. Removing the old instance leaves the current one registered,
		// and once that is removed, TryGet gives false with null and Get gives null.
		ServiceManager.Instance.Add(old);
		ServiceManager.Instance.Add(current);
		ServiceManager.Instance.Remove(old);
		Assert.True(ServiceManager.Instance.TryGet(out Service found));
		Assert.Same(current, found);
		ServiceManager.Instance.Remove(current);
		Assert.False(ServiceManager.Instance.TryGet(out found));
		Assert.Null(found);
		Assert.Null(ServiceManager.Instance.Get<Service>());
	}

	[Fact]
	public void ActionsWaitGameTimeAndEndWithTheirOwner()
	{
		if (RanInFreshContext()) return;
		StartGame();
		var ran = new List<string>();
		// Three actions with a one-second delay: one free, one owned by MenuManager, and one
		// stopped at once.
		AsyncManager.ExecuteAction(null, 1f, () => ran.Add("free"));
		AsyncManager.ExecuteAction(Find<MenuManager>(), 1f, () => ran.Add("owned"));
		AsyncManager.Stop(AsyncManager.ExecuteAction(null, 1f, () => ran.Add("stopped")));
		// With timeScale at 0, two seconds pass without any action firing, so the delay counts
		// game time.
		Time.timeScale = 0f;
		Driver.Wait(2f);
		Assert.Empty(ran);
		Time.timeScale = 1f;
		// Reloading the menu destroys the owner, so only the free action fires, between 0.8 and
		// 1.2 s later.
		Util.LoadScene("Menu");
		Driver.Wait(0.8f);
		Assert.Empty(ran);
		Driver.Wait(0.4f);
		Assert.Equal(new[] { "free" }, ran);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LevelStatesOnlyGoUpAndAnythingReplacesLocked()
	{
		if (RanInFreshContext()) return;
		SaveSystem.Load(40);
		var states = new List<Enums.LevelStates>();
		// The level state takes TwoStars, ignores OneStar, rises to ThreeStars, then ignores
		// NoStars. After a reload, level 5 keeps ThreeStars and its neighbours stay Locked.
		foreach (var state in new[] { Unlocked_TwoStars, Unlocked_OneStar, Unlocked_ThreeStars, Unlocked_NoStars })
		{
			SaveSystem.SetLevelState(5, state);
			states.Add(SaveSystem.GetLevelState(5));
		}
		Assert.Equal(new[] { Unlocked_TwoStars, Unlocked_TwoStars, Unlocked_ThreeStars, Unlocked_ThreeStars }, states);
		SaveSystem.Load(40);
		Assert.Equal(new[] { Locked, Unlocked_ThreeStars, Locked }, new[] { 4, 5, 6 }.Select(SaveSystem.GetLevelState));
	}
}
