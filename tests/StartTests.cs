/*
 * Starts the game and checks the fresh state: the Menu scene with MenuHUD on top, the full yellow
 * video count, levels 1 and 21 unlocked, level 2 locked, the menu music clip, and no errors.
 */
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
}
