using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StartReachesTheMenuWithMusic()
	{
		if (RanInFreshContext()) return;
		StartGame();
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal("MenuHUD", Top);
		Assert.Equal(Constantes.GOLDEN_ARMY_VIDEO_QTT_NEEDED_TO_UNLOCK, PlayerPrefs.GetInt("VideosToUnlockYellowCampaign"));
		Assert.Equal(Enums.LevelStates.Unlocked_NoStars, SaveSystem.GetLevelState(1));
		Assert.Equal(Enums.LevelStates.Unlocked_NoStars, SaveSystem.GetLevelState(21));
		Assert.Equal(Enums.LevelStates.Locked, SaveSystem.GetLevelState(2));
		Assert.Equal("menu", SoundManager.Instance.GetComponent<AudioSource>().clip.name);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WinningAllEnemiesEndsTheLevelWithThreeStars()
	{
		if (RanInFreshContext()) return;
		PlayLevel(1);
		ShootAt(0.5f, 1.5f);
		Driver.Wait(4f);
		ShootAt(2f, -2f);
		Driver.Wait(4f);
		ShootAt(5f, -1.6f);
		Driver.Wait(4f);
		ShootAt(5f, -1.6f);
		Driver.Wait(4f);
		Airplane plane = Find<Airplane>();
		ShootAt(plane.transform.position.x, plane.transform.position.y, 4.5f);
		Driver.Wait(6f);
		Assert.Equal("EndLevel", Top);
		Assert.Equal(Enums.LevelStates.Unlocked_ThreeStars, SaveSystem.GetLevelState(1));
		Assert.Equal(Enums.LevelStates.Unlocked_NoStars, SaveSystem.GetLevelState(2));
		Assert.Empty(Engine.Errors);
	}
}
