/*
 * Decides whether the full projectile trajectory is active. It combines a permanent flag and a
 * free-try counter kept in PlayerPrefs with an in-memory per-level flag. The static constructor
 * and each mutator here end by calling RefreshCacheValue, which recomputes Active and
 * ActiveForever from those values.
 */
using UnityEngine;

public class CompleteProjectileTrajectory  
{
	public const int VIDEO_FREE_TRAJECTORIES = 5;
	private static string KEY_NAME = "CompleteProjectileTrajectory";
	private static string KEY_NAME_REMAINING_FREE_TRAJECTORIES = "RemainingFreeTrajectories";

	public static bool Active { get; private set; }
	private static bool ActiveForever { get; set; }
	private static bool ActiveForLevel { get; set; }
	public static bool IsTrajectoryForeverOfferActivated { get; private set; }

	static CompleteProjectileTrajectory()
	{
		if (!PlayerPrefs.HasKey(KEY_NAME))
		{
			PlayerPrefs.SetInt(KEY_NAME,0);
		}

		if (!PlayerPrefs.HasKey(KEY_NAME_REMAINING_FREE_TRAJECTORIES))
		{
			PlayerPrefs.SetInt(KEY_NAME_REMAINING_FREE_TRAJECTORIES,0);
		}

		RefreshCacheValue();
	}

	public static void ActivateForever()
	{
		PlayerPrefs.SetInt(KEY_NAME, 1);
		RefreshCacheValue();
	}

	public static void ActivateFreeLimitedVideoTries()
	{
		// Stores 5 + 1 = 6 tries. Each DecLimitedTries call lowers the count by one, so this
		// source of activation ends after the sixth call.
		PlayerPrefs.SetInt(KEY_NAME_REMAINING_FREE_TRAJECTORIES, VIDEO_FREE_TRAJECTORIES + 1);
		RefreshCacheValue();
	}

	public static void SetActiveForLevel(bool value)
	{
		ActiveForLevel = value;
		RefreshCacheValue();
	}

	public static void DecLimitedTries()
	{
		if (!ActiveForever && Active)
		{
			int currentTries = PlayerPrefs.GetInt(KEY_NAME_REMAINING_FREE_TRAJECTORIES);
			PlayerPrefs.SetInt(KEY_NAME_REMAINING_FREE_TRAJECTORIES,currentTries - 1);
			RefreshCacheValue();
		}
	}

	private static void RefreshCacheValue()
	{
		Active = PlayerPrefs.GetInt(KEY_NAME) == 1 || 
			PlayerPrefs.GetInt(KEY_NAME_REMAINING_FREE_TRAJECTORIES) > 0 || 
			ActiveForLevel;

		ActiveForever = PlayerPrefs.GetInt(KEY_NAME) == 1;
	}
}
