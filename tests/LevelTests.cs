/*
 * End-to-end gameplay tests that run levels through simulated drags, direct unit kills and timed
 * waits, then check the HUD, score, saved level states, end screens, popups, ads, purchases, the
 * complete-trajectory feature and audio. Helpers build on one another: Kill underlies Win and
 * Lose, ShootAt (from GameTest) underlies ShootPlane and WinByShots, and Until steps frames until
 * a condition holds. Every test runs in its own fresh context and data folder, so level unlocks,
 * counters and purchases start from defaults.
 */
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
	private const Soldier.Faction Ally = Soldier.Faction.Ally, Enemy = Soldier.Faction.Enemy;

	/// <summary>
	/// The effects source keeps the last clip it was given, so its name identifies the most recent
	/// sound effect.
	/// </summary>
	private static string Fx => SoundFxManager.Instance.GetComponent<AudioSource>().clip.name;
	private static AudioSource Music => SoundManager.Instance.GetComponent<AudioSource>();
	private static string Scene => Application.loadedLevelName;
	private static string Label(string name) => Driver.Find(name).GetComponent<tk2dTextMesh>().text;
	private static bool Shown(string name) => Driver.Find(name).GetComponent<Renderer>().enabled;
	private static int Stars => new[] { "Stars1", "Stars2", "Stars3" }.Count(Shown);
	/// <summary>
	/// Alive enumerates the soldiers held by the SoldierProvider service. Units drop out of it once
	/// destroyed, which the tank checks below depend on.
	/// </summary>
	private static IEnumerable<Soldier> Alive => ServiceManager.Instance.Get<SoldierProvider>();

	private static void Load(string scene)
	{
		Util.LoadScene(scene);
		// Ten frames let the new scene's objects start before the test looks at them.
		Driver.Frames(10);
	}

	/// <summary>Blows up one side's units as a shell does (the tank takes two hits).</summary>
	private static void Kill(Soldier.Faction side, bool vehiclesOnly = false)
	{
		// ToArray snapshots the list, because exploding units leave Alive while the loop runs.
		// With vehiclesOnly, units whose exact type is Soldier are skipped, so only subclasses
		// such as Tank are hit.
		foreach (Soldier s in Alive.Where(s => s.Type == side && !(vehiclesOnly && s.GetType() == typeof(Soldier))).ToArray())
		{
			s.Explode(s.transform.position, 0.5f);
			if (s is Tank) s.Explode(s.transform.position, 0.5f);
		}
	}

	private static void Win()
	{
		Kill(Enemy);
		// Three seconds is enough for the end screen to appear after the deciding deaths, which
		// LevelEndsAfterAnyDecidingDeathOrAfterTheLastShot narrows to between 2.4 and 2.6 s.
		Driver.Wait(3f);
	}

	private static void Lose()
	{
		Kill(Ally);
		Driver.Wait(3f);
	}

	/// <summary>Shells that land far left, hitting nothing.</summary>
	private static void Miss(int shots)
	{
		for (int i = 0; i < shots; i++)
		{
			// Each shot is followed by three seconds, enough for it to land before the next drag.
			Driver.Aim(-8f, 4f);
			Driver.Wait(3f);
		}
	}

	/// <summary>Once the airplane is mid-patrol, aims where it will be when the shell comes down,
	/// about 84 frames later.</summary>
	private static void ShootPlane()
	{
		Transform plane = Find<Airplane>().transform;
		// Waits up to 3000 frames for the plane to pass x = 4. It then measures one frame of
		// motion and extrapolates 84 frames ahead, with a higher top of 4.5.
		Assert.True(Until(() => Mathf.Abs(plane.position.x - 4f) < 0.05f));
		Vector3 from = plane.position;
		Driver.Frames(1);
		Vector3 at = plane.position + (plane.position - from) * 84f;
		ShootAt(at.x, at.y, 4.5f);
	}

	/// <summary>
	/// The shot sequence that DragsAimAndFireShellsThatBlowUpUnitsAndScore uses on Level 1: the
	/// helicopter, the foot soldiers, two hits on the tank, then the plane.
	/// </summary>
	private static void WinByShots()
	{
		ShootAt(0.5f, 1.5f);
		Driver.Wait(4f);
		ShootAt(2f, -0.5f);
		Driver.Wait(4f);
		ShootAt(5f, -0.1f);
		Driver.Wait(4f);
		ShootAt(5f, -0.1f);
		Driver.Wait(4f);
		ShootPlane();
		Driver.Wait(6f);
	}

	private static bool Until(System.Func<bool> done)
	{
		// The final check is returned so that callers can assert on a timeout instead of looping
		// forever.
		for (int i = 0; i < 3000 && !done(); i++) Driver.Frames(1);
		return done();
	}

	/// <summary>Once the shell bursts, the hit unit falls and then detonates where it lands.</summary>
	private static void AssertFallsAndBlowsUpOnLanding(Transform unit)
	{
		// The shell is gone once it bursts. The unit must drop more than 0.5 within 25 frames, be
		// destroyed within 4 s, and leave an explosion below y = 0 within 0.5 of where it was last
		// seen.
		Assert.True(Until(() => Find<Projectile>() == null));
		float y = unit.position.y;
		Driver.Frames(25);
		Assert.True(unit.position.y < y - 0.5f);
		float x = unit.position.x;
		Driver.Wait(4f);
		Assert.True(unit == null);
		Assert.Contains(Engine.SceneObjects, o => o.name == "Explosion(Clone)" && o.transform.position.y < 0f && Mathf.Abs(o.transform.position.x - x) < 0.5f);
	}

	private static void AssertHud(float allies, bool star1, bool star2, bool star3)
	{
		Assert.Equal(allies, Driver.Find("BarraVerde").GetComponent<SquadBar>().Percentage);
		// The enemy bar is always checked as the complement of the ally bar.
		Assert.Equal(100f - allies, Driver.Find("BarraVermelha").GetComponent<SquadBar>().Percentage);
		Assert.Equal(new[] { star1, star2, star3 }, new[] { Shown("Star1"), Shown("Star2"), Shown("Star3") });
	}

	[Fact]
	public void DragsAimAndFireShellsThatBlowUpUnitsAndScore()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		Assert.Equal("5", Label("NumBombas"));
		Transform heli = Find<Helicopter>().transform, plane = Find<Airplane>().transform;
		List<float> heliX = new List<float>(), planeX = new List<float>();
		// Over 400 frames the helicopter patrols x from 0 to 1, and the plane patrols from about
		// 3.45 to 4.55.
		for (int i = 0; i < 400; i++)
		{
			Driver.Frames(1);
			heliX.Add(heli.position.x);
			planeX.Add(plane.position.x);
		}
		Assert.Equal(0f, heliX.Min(), 2);
		Assert.Equal(1f, heliX.Max(), 2);
		Assert.InRange(planeX.Min(), 3.4f, 3.5f);
		Assert.InRange(planeX.Max(), 4.5f, 4.6f);

		Camera camera = Camera.main;
		Transform cannon = Driver.Find("Cannon").transform;
		// Dragging from the cannon toward the left tilts it right. The preview line ends at its
		// highest point.
		Engine.Touch(camera.WorldToScreenPoint(cannon.position), TouchPhase.Began);
		Engine.Step();
		Engine.Touch(camera.WorldToScreenPoint(new Vector3(-4f, 2.5f, 0f)), TouchPhase.Moved);
		Engine.Step();
		LineRenderer line = Find<LineRenderer>();
		Vector3[] path = line.positions;
		Assert.True(line.enabled);
		Assert.True(cannon.up.x > 0.3f);
		Assert.Equal(path.Max(p => p.y), path.Last().y);
		Assert.True(path.Last().y > path[0].y + 1f);
		// Moving the drag to (-3, -3) and releasing there hides the line without firing.
		Vector3 down = camera.WorldToScreenPoint(new Vector3(-3f, -3f, 0f));
		Engine.Touch(down, TouchPhase.Moved);
		Engine.Step();
		Engine.Touch(down, TouchPhase.Ended);
		Driver.Frames(10);
		Assert.False(line.enabled);
		Assert.Null(Find<Projectile>());

		ScoreManager score = Find<ScoreManager>();
		Assert.Equal(0, score.Score);
		// Before any shot the ally bar reads 37.5% with all three stars visible.
		AssertHud(37.5f, true, true, true);
		ShootAt(0.5f, 1.5f);
		Projectile shell = Find<Projectile>();
		// The default shell radius is 0.9, and its horizontal launch speed matches
		// AimParabolaComponent.VX. Points rise from 40 for the helicopter to 120, then 200 after
		// the tank, then 240 after the plane.
		Assert.Equal(0.9f, shell.Radius);
		Assert.Equal(AimParabolaComponent.VX, shell.GetComponent<Rigidbody>().velocity.x, 3);
		Assert.Equal("4", Label("NumBombas"));
		Assert.Equal("shot", Fx);
		AssertFallsAndBlowsUpOnLanding(heli);
		Assert.Equal(40, score.Score);

		ShootAt(2f, -0.5f);
		Driver.Wait(4f);
		Assert.DoesNotContain(Alive, s => s.name.StartsWith("Enemy"));
		Assert.Equal(120, score.Score);
		AssertHud(75f, false, true, true);

		Tank tank = Find<Tank>();
		ShootAt(5f, -0.1f);
		Driver.Wait(4f);
		Assert.Contains(tank, Alive);
		// The tank survives the first hit and is gone after the second.
		ShootAt(5f, -0.1f);
		Driver.Wait(4f);
		Assert.DoesNotContain(tank, Alive);
		Assert.Equal(200, score.Score);
		AssertHud(87.5f, false, false, true);

		ShootPlane();
		AssertFallsAndBlowsUpOnLanding(plane);
		Assert.Equal(240, score.Score);
		Assert.Equal("0", Label("NumBombas"));

		// Caught by a blast without the shell touching it, the helicopter stops patrolling and falls.
		Load("Level1");
		heli = Find<Helicopter>().transform;
		Vector3 start = heli.position;
		// Calling Explode directly, without a shell, is enough to stop the patrol: x holds within
		// 0.001 while y drops.
		heli.GetComponent<Helicopter>().Explode(start, 0.5f);
		Driver.Frames(25);
		Assert.Equal(start.x, heli.position.x, 3);
		Assert.True(heli.position.y < start.y - 0.5f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DragEndingOnTheCannonFiresNothing()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		// A drag ending at (-6, 0) leaves the cannon pointing straight up and uses no shell.
		Driver.Aim(-6f, 0f);
		Assert.Equal(Vector3.up, Driver.Find("Cannon").transform.up);
		Assert.Null(Find<Projectile>());
		Assert.Equal("5", Label("NumBombas"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WinSavesStarsAndUnlocksNextAndLossEndsTheLevel()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		Assert.Equal("LEVEL 1", Label("LevelLabel"));
		// A win gives the victory sound and three stars, saves them, and unlocks level 2 without
		// stars.
		WinByShots();
		Assert.Equal("EndLevel", Top);
		Assert.Equal("victory", Fx);
		Assert.Equal(3, Stars);
		Assert.Equal(Enums.LevelStates.Unlocked_ThreeStars, SaveSystem.GetLevelState(1));
		Assert.Equal(Enums.LevelStates.Unlocked_NoStars, SaveSystem.GetLevelState(2));
		Tap("ButtonNext");
		Assert.Equal("Level2", Scene);
		Assert.Equal("LEVEL 2", Label("LevelLabel"));
		// Level 2 opens with its tutorial popup, which ButtonOk closes.
		Tap("ButtonOk");

		// Missing with all five shells loses the level with no stars. Level 3 stays locked, and
		// ButtonNext does nothing on a lost end screen.
		Miss(5);
		Driver.Wait(2f);
		Assert.Equal("EndLevel", Top);
		Assert.Equal(0, Stars);
		Assert.Equal(Enums.LevelStates.Unlocked_NoStars, SaveSystem.GetLevelState(2));
		Assert.Equal(Enums.LevelStates.Locked, SaveSystem.GetLevelState(3));
		Tap("ButtonNext");
		Assert.Equal("EndLevel", Top);
		Tap("ButtonRetry");
		Assert.Equal("Level2", Scene);
		Assert.Equal("5", Label("NumBombas"));
		Tap("ButtonOk");
		Lose();
		Tap("ButtonHud");
		Assert.Equal("Menu", Scene);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LastLevelOfACampaignLeadsToTheMenuAndLevel39UnlocksLevel40()
	{
		if (RanInFreshContext()) return;
		PlayLevel(39);
		Win();
		// Button2 closes the two-button popup shown over this end screen. Winning level 39 unlocks
		// level 40.
		Tap("Button2");
		Assert.Equal(Enums.LevelStates.Unlocked_NoStars, SaveSystem.GetLevelState(40));
		Tap("ButtonNext");
		Assert.Equal("Level40", Scene);
		Win();
		// Levels 40 and 20 end their campaigns, so ButtonNext goes to the menu.
		Tap("ButtonNext");
		Assert.Equal("Menu", Scene);
		Load("Level20");
		Win();
		// ButtonNo closes the campaign offer shown while the yellow campaign is still locked.
		Tap("ButtonNo");
		Tap("ButtonNext");
		Assert.Equal("Menu", Scene);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void StarsFollowTheAlliesLost()
	{
		if (RanInFreshContext()) return;
		StartGame();
		// Each tuple gives a level, the x of a shot into the player's own side (0 for none), and
		// the stars expected. A small shell kills one or two allies, and the remaining ally count
		// equals the stars shown and saved.
		foreach (var (level, x, stars) in new[] { (5, 0f, 3), (6, -8.2f, 2), (7, -7.95f, 1) })
		{
			Load("Level" + level);
			if (x != 0f)
			{
				Tap("ButtonSize1");
				ShootAt(x, -0.5f);
				Driver.Wait(4f);
			}
			Win();
			Assert.Equal(stars, Alive.Count(s => s.Type == Ally));
			Assert.Equal(stars, Stars);
			// The star count cast to LevelStates is the saved state, so 3 reads as three stars.
			Assert.Equal((Enums.LevelStates)stars, SaveSystem.GetLevelState(level));
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LevelEndsAfterAnyDecidingDeathOrAfterTheLastShot()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		Kill(Ally);
		// The end screen appears between 2.4 and 2.6 s after the last ally dies.
		Driver.Wait(2.4f);
		Assert.Equal("HUD", Top);
		Driver.Wait(0.2f);
		Assert.Equal("EndLevel", Top);
		Assert.Equal(0, Stars);

		Load("Level1");
		// After four misses, only vehicles are killed, leaving foot soldiers and one shell, so
		// play goes on. That last shot clears the soldiers and wins with three stars.
		Miss(4);
		Kill(Enemy, true);
		Driver.Wait(3f);
		Assert.Equal("HUD", Top);
		ShootAt(2f, -0.5f);
		Driver.Wait(4.5f);
		Assert.Equal("EndLevel", Top);
		Assert.Equal(3, Stars);

		// Every enemy down but the allies below one star: a loss, before or after the last shot.
		Load("Level1");
		Kill(Ally);
		Kill(Enemy);
		Driver.Wait(3f);
		Assert.Equal("EndLevel", Top);
		Assert.Equal(0, Stars);
		Load("Level1");
		Miss(4);
		// The last shell is in flight when both sides are wiped out. After it lands, the result is
		// still a loss with the defeat sound.
		Driver.Aim(-8f, 4f);
		Kill(Ally);
		Kill(Enemy);
		Driver.Wait(6f);
		Assert.Equal("EndLevel", Top);
		Assert.Equal("defeat", Fx);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HudPausesRestartsAndPicksTheShellSize()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		Tap("ButtonPause");
		Assert.Equal("Pause", Top);
		// Pausing sets timeScale to 0. The sound button mutes music and effects together, and
		// unmuting restarts the regular game music.
		Assert.Equal(0f, Time.timeScale);
		Tap("ButtonSound");
		Assert.True(SoundManager.Instance.Muted && SoundFxManager.Instance.Muted);
		Assert.False(Music.isPlaying);
		Tap("ButtonSound");
		Assert.False(SoundManager.Instance.Muted || SoundFxManager.Instance.Muted);
		Assert.True(Music.isPlaying);
		Assert.Equal("game-regular", Music.clip.name);
		Tap("ButtonPlay");
		Assert.Equal("HUD", Top);
		Assert.Equal(1f, Time.timeScale);
		// Back opens the pause layer from the HUD, and a second Back closes it with time running
		// again.
		Driver.Back();
		Assert.Equal("Pause", Top);
		Driver.Back();
		Assert.Equal("HUD", Top);
		Assert.Equal(1f, Time.timeScale);

		BlankButton[] blanks = Find<HUD>().GetComponentsInChildren<BlankButton>();
		foreach (int size in new[] { 1, 2 })
		{
			Tap("ButtonSize" + size);
			// The blank over the selected size button is hidden, and the third blank is always
			// shown. Size 1 fires a 0.4 shell and size 2 a 0.6 shell.
			Assert.Equal(new[] { size != 1, size != 2, true }, blanks.Select(b => b.GetComponent<Renderer>().enabled));
			Driver.Aim(-8f, 4f);
			Assert.Equal(size == 1 ? 0.4f : 0.6f, Find<Projectile>().Radius);
			Driver.Wait(3f);
		}
		// Restart reloads the level with five shells and counts one session loss. Leaving through
		// the pause menu restores timeScale to 1.
		Tap("ButtonRestart");
		Assert.Equal("Level1", Scene);
		Assert.Equal("5", Label("NumBombas"));
		Assert.Equal(1, EndLevel.mSessionLossesCurrentValue);
		Tap("ButtonPause");
		Tap("ButtonHud");
		Assert.Equal("Menu", Scene);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TutorialPopupShowsInItsLevelUntilWon()
	{
		if (RanInFreshContext()) return;
		PlayLevel(2);
		// The tank tutorial shows on every load of level 2 until the level is won. Back can close
		// it, and level 4 shows the airplane tutorial instead.
		Assert.Equal("TutorialPopup", Top);
		Assert.NotNull(Driver.Find("TankTutorial"));
		Tap("ButtonOk");
		Assert.Equal("HUD", Top);
		Load("Level2");
		Assert.Equal("TutorialPopup", Top);
		Driver.Back();
		Assert.Equal("HUD", Top);
		Win();
		Driver.Back();
		Assert.Equal("Menu", Scene);
		Load("Level2");
		Assert.Equal("HUD", Top);
		Load("Level4");
		Assert.NotNull(Driver.Find("AirplaneTutorial"));
		Assert.Null(Driver.Find("TankTutorial"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LossShowsAnInterstitialOnlyAfterTheCooldown()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		// Fifteen seconds pass before the loss, so an interstitial shows behind a black loading
		// layer before the end screen.
		Driver.Wait(15f);
		Miss(5);
		Assert.True(Until(() => Top == "PreLoadingBlackAlpha"));
		Assert.True(Until(() => Top == "EndLevel"));
		Assert.True(AdsMediator.Instance.JustInteractedWithInterstitial);
		Tap("ButtonRetry");
		// An immediate second loss shows no interstitial even though one is available, so the flag
		// reads false.
		Lose();
		Assert.Equal("EndLevel", Top);
		Assert.False(AdsMediator.Instance.JustInteractedWithInterstitial);
		Assert.True(AdsMediator.Instance.IsInterstitialAvailable());
		Assert.Empty(Engine.Errors);
	}

	private static int LoseUntilOffered()
	{
		// Reloads level 1 and loses until the trajectory offer's cancel button appears, giving up
		// after 12 losses.
		int losses = 0;
		do
		{
			Load("Level1");
			Lose();
			losses++;
		}
		while (Driver.Find("BtnCancel") == null && losses < 12);
		return losses;
	}

	[Fact]
	public void RepeatedLossesOfferTheCompleteTrajectory()
	{
		if (RanInFreshContext()) return;
		StartGame();
		// The first offer comes after 3 losses and the next after 5 more. Buying without payment
		// fails and leaves the trajectory off.
		Assert.Equal(3, LoseUntilOffered());
		Assert.Equal("5", Label("FreeTrajectories"));
		Tap("BtnCancel");
		Assert.Equal("EndLevel", Top);
		Assert.Equal(5, LoseUntilOffered());
		Tap("BtnActivateForever");
		Assert.Contains("PURCHASE FAILED", Texts);
		Tap("ButtonOk");
		Assert.Equal("EndLevel", Top);
		Assert.False(CompleteProjectileTrajectory.Active);
		LoseUntilOffered();
		// The video choice needs a cached video. It turns the trajectory on, leaves
		// RemainingFreeTrajectories at 6 and resets the session-loss target to 3.
		Assert.True(Until(() => AdsMediator.Instance.IsVideoAvailable()));
		Tap("BtnActivateForMatches");
		Assert.Equal("EndLevel", Top);
		Assert.True(CompleteProjectileTrajectory.Active);
		Assert.Equal(6, PlayerPrefs.GetInt("RemainingFreeTrajectories"));
		Assert.Equal(3, EndLevel.mSessionLossesCurrentTarget);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RestartsAndLossesCountUntilAWin()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		// Each restart counts as both a session loss and a level loss.
		Tap("ButtonRestart");
		Tap("ButtonRestart");
		Tap("ButtonRestart");
		Assert.Equal(3, EndLevel.mSessionLossesCurrentValue);
		Assert.Equal(3, EndLevel.mLevelLossesCurrentValue);
		LayerManager.Instance.AddLayerOnTop((GameObject)Resources.Load("ActivateCompleteTrajectory"), true);
		Tap("BtnActivateForThisLevel");
		Assert.Equal(0, EndLevel.mLevelLossesCurrentValue);
		Tap("ButtonRestart");
		// With the trajectory active for this level, this restart and loss leave the session count
		// at 3 and the level count at 0, and no offer appears.
		Lose();
		Assert.True(CompleteProjectileTrajectory.Active);
		Assert.Equal(3, EndLevel.mSessionLossesCurrentValue);
		Assert.Equal(0, EndLevel.mLevelLossesCurrentValue);
		Assert.Null(Driver.Find("BtnCancel"));

		Load("Menu");
		// Going to the menu turns the per-level trajectory off. The next loss brings the offer
		// again, with the session count at 0 and a target of 5.
		Assert.False(CompleteProjectileTrajectory.Active);
		Load("Level1");
		Lose();
		Assert.NotNull(Driver.Find("BtnCancel"));
		Assert.Equal(0, EndLevel.mSessionLossesCurrentValue);
		Assert.Equal(5, EndLevel.mSessionLossesCurrentTarget);
		Tap("BtnCancel");
		Tap("ButtonRetry");
		Tap("ButtonRestart");
		// A win clears both counts and sets the level target to 3. Moving to the next level sets
		// the session target to 4.
		Win();
		Assert.Equal(0, EndLevel.mSessionLossesCurrentValue);
		Assert.Equal(0, EndLevel.mLevelLossesCurrentValue);
		Assert.Equal(3, EndLevel.mLevelLossesCurrentTarget);
		Tap("ButtonNext");
		Assert.Equal(4, EndLevel.mSessionLossesCurrentTarget);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CompleteTrajectoryTriesRunOutOnLeavingLevelsUnlessBought()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		// Free video tries keep the trajectory on through six menu-and-level round trips and are
		// used up after that.
		CompleteProjectileTrajectory.ActivateFreeLimitedVideoTries();
		for (int i = 0; i < 6; i++)
		{
			Assert.True(CompleteProjectileTrajectory.Active);
			Load("Menu");
			Load("Level1");
		}
		Assert.False(CompleteProjectileTrajectory.Active);
		// Once the product is marked paid, buying it keeps the trajectory on across eight more
		// level loads.
		SoomlaStore.TestMarkPaid(PurchaseManager.SoomlaPurchases.COMPLETE_TRAJECTORY_ID);
		PurchaseManager.Instance.PurchaseProduct(PurchaseManager.SoomlaPurchases.COMPLETE_TRAJECTORY_ID);
		Driver.Frames(10);
		for (int i = 0; i < 8; i++) Load("Level1");
		Assert.True(CompleteProjectileTrajectory.Active);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CompleteTrajectoryDrawsTheWholePath()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		CompleteProjectileTrajectory.ActivateForever();
		// With the complete trajectory, the preview line runs past its peak and ends more than 1
		// below it.
		Driver.Aim(-4f, 1f);
		Vector3[] path = Find<LineRenderer>().positions;
		Assert.True(path.Last().y < path.Max(p => p.y) - 1f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ReviewPromptOnListedLevelsOnlyOnce()
	{
		if (RanInFreshContext()) return;
		PlayLevel(16);
		// Level 16 asks for a review the first time only. Level 11 still asks after Button2 was
		// used on 16. After Button1 opens one URL, level 31 does not ask.
		WinByShots();
		Assert.Equal("PopUp2BtnBehaviour", Top);
		Assert.Contains(Texts, t => t.Contains("REVIEW IT AND HELP US!"));
		Tap("Button2");
		Assert.Equal("EndLevel", Top);
		Load("Level16");
		Win();
		Assert.Equal("EndLevel", Top);
		Load("Level11");
		Win();
		Tap("Button1");
		Assert.StartsWith("http://services.example/redirectme.php?appAlias=", Assert.Single(Engine.OpenedUrls));
		Assert.Equal("EndLevel", Top);
		Load("Level31");
		Win();
		Assert.Equal("EndLevel", Top);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void YellowCampaignAdAfterListedWinsWhileLocked()
	{
		if (RanInFreshContext()) return;
		PlayLevel(13);
		// While the yellow campaign is locked, the offer follows both a loss and a win on level
		// 13, starting with 5 videos needed.
		Lose();
		Assert.Equal("PropagandaPacoteFases", Top);
		Tap("ButtonNo");
		Tap("ButtonRetry");
		WinByShots();
		Assert.Equal("PropagandaPacoteFases", Top);
		Assert.Equal("5", Label("VideosLeft"));
		Tap("ButtonNo");
		Assert.Equal("EndLevel", Top);
		Load("Level18");
		Win();
		Tap("ButtonBuy");
		// A failed purchase returns to the offer. Each watched video lowers the count, and with
		// the counter forced to 1, one more video unlocks the campaign.
		Assert.Contains("PURCHASE FAILED", Texts);
		Tap("ButtonOk");
		Assert.Equal("PropagandaPacoteFases", Top);
		Assert.True(Until(() => AdsMediator.Instance.IsVideoAvailable()));
		Tap("ButtonWatch");
		Assert.Equal("4", Label("VideosLeft"));
		PlayerPrefs.SetInt("VideosToUnlockYellowCampaign", 1);
		Assert.True(Until(() => AdsMediator.Instance.IsVideoAvailable()));
		Tap("ButtonWatch");
		Assert.True(CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow));
		Assert.Equal("EndLevel", Top);
		Load("Level20");
		Win();
		Assert.Equal("EndLevel", Top);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RemoveAdsOnTheEndScreenGoesToTheStore()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		// With no network the end screen has no remove-ads button. A failed purchase leaves ads
		// on, while a paid one disables them and removes the button.
		Engine.NetworkReachable = false;
		Lose();
		Assert.Null(Driver.Find("ButtonRemoveAds"));
		Engine.NetworkReachable = true;
		Tap("ButtonRetry");
		Lose();
		Tap("ButtonRemoveAds");
		Assert.Contains("PURCHASE FAILED", Texts);
		Tap("ButtonOk");
		Assert.False(AdActivationManager.Instance.AdsDisabled);
		SoomlaStore.TestMarkPaid(PurchaseManager.SoomlaPurchases.REMOVE_ADS_ID);
		Tap("ButtonRemoveAds");
		Assert.Contains("PURCHASE SUCCESSFUL", Texts);
		Assert.True(AdActivationManager.Instance.AdsDisabled);
		Tap("ButtonOk");
		Tap("ButtonRetry");
		Lose();
		Assert.Null(Driver.Find("ButtonRemoveAds"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MusicFollowsTheCampaignAndEffectsFollowThePlay()
	{
		if (RanInFreshContext()) return;
		StartGame();
		// The menu plays its own clip and buttons play a click. Campaign levels choose their
		// music: level 21 plays the yellow track and level 1 the regular one.
		Assert.Equal("menu", Music.clip.name);
		Tap("ButtonPlay");
		Assert.Equal("button", Fx);
		Load("Level21");
		Assert.Equal("game-yellow", Music.clip.name);
		Load("Level1");
		Assert.Equal("game-regular", Music.clip.name);
		Assert.True(Music.isPlaying);
		Driver.Aim(-8f, 4f);
		// Firing plays the shot sound, and the landing three seconds later plays an explosion. The
		// loss after four more misses plays the defeat sound.
		Assert.Equal("shot", Fx);
		Driver.Wait(3f);
		Assert.Equal("explosion", Fx);
		Miss(4);
		Driver.Wait(2f);
		Assert.Equal("EndLevel", Top);
		Assert.Equal("defeat", Fx);
		Assert.Empty(Engine.Errors);
	}
}
