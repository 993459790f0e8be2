/*
 * Keeps level states in an in-memory array loaded from PlayerPrefs and writes each change straight
 * back, so Load must run before any get or set. Level numbers are 1-based, while the stored key
 * uses the 0-based index, so level 1 is saved under index 0.
 */
using UnityEngine;

public static class SaveSystem
{
	private const string LEVEL_STATE_KEY_FORMAT = "State_of_Level_{0}";

	private static bool sIsLoaded;
	
	private static int sNumberOfLevels;
	
	private static Enums.LevelStates[] sLevelsStates = null;

	public static void Load(int numberOfLevels)
	{
		sIsLoaded = true;
		sNumberOfLevels = numberOfLevels;
		sLevelsStates = new Enums.LevelStates[sNumberOfLevels];

		for (int i = 0; i < sNumberOfLevels; i++)
		{
			// Levels with no stored key start Locked.
			sLevelsStates[i] = (Enums.LevelStates)PlayerPrefs.GetInt(GetLevelStateKey(i), (int)Enums.LevelStates.Locked);
		}
	}

	public static Enums.LevelStates GetLevelState(int levelNumber)
	{
		return sLevelsStates[levelNumber - 1];
	}

	public static void SetLevelState(int levelNumber, Enums.LevelStates levelState)
	{
		int internalLevelIndex = levelNumber - 1;

		// A state is replaced only by a greater enum value, or by any value when the current one
		// is Locked, so StartScene's forced unlocks can't replace a greater state.
		if (levelState > sLevelsStates[internalLevelIndex] ||
			sLevelsStates[internalLevelIndex] == Enums.LevelStates.Locked)
		{
			sLevelsStates[internalLevelIndex] = levelState;
		}

		// Written even when unchanged, so the key exists after any call.
		PlayerPrefs.SetInt(GetLevelStateKey(internalLevelIndex), (int)sLevelsStates[internalLevelIndex]);
	}

	private static string GetLevelStateKey(int levelNumber)
	{
		return string.Format(LEVEL_STATE_KEY_FORMAT, levelNumber);
	}
}
