/// <summary>
/// Holds game-wide constants plus a one-shot scene-name handoff: SetSceneToLoad stores a name, and
/// GetSceneToLoad returns it once and then clears it.
/// </summary>
public static class Constantes
{
	/// <summary>
	/// DateTime ticks are 100 nanoseconds, so integer division by ten million gives whole seconds;
	/// for example, 25,000,000 ticks gives 2.
	/// </summary>
	public const long TICKS_TO_SECONDS_DIVISOR = 10000000;

	public const string ROOT_NAME = "Root";

	public const float DEFAULT_FORCE = 1.2f;

	public const float MASS = 0.5f;

	public const float LIFE_SPAN = 3.5f;

	public const float MINIMUM_Y_FORCE_EXPLOSION_TANK = 10f;

	public const float MAXIMUM_Y_FORCE_EXPLOSION_TANK = 50f;

	public const string BUTTON_NAME_FORMAT = "Level{0}";

	public const string LEVEL_NAME_FORMAT = "Level{0}";

	/// <summary>
	/// StartScene loads TOTAL_LEVEL_QUANTITY levels and unlocks levels 1 and 21, the first level of
	/// each 20-level block.
	/// </summary>
	public const int LEVEL_QUANTITY = 20;

	public const int TOTAL_LEVEL_QUANTITY = 40;

	public const int SESSION_LOSSES_INC = 2;

	public const int SESSION_LOSSES_DEC = 1;

	public const int SESSION_LOSSES_INITIAL_VALUE = 3;

	public const int SESSION_LOSSES_MAX_VALUE = 9;

	public const int LEVEL_LOSSES_TO_OFFER_TRAJECTORY_MIN_VALUE = 3;

	public const int LEVEL_LOSSES_TO_OFFER_TRAJECTORY_MAX_VALUE = 10;

	public const int LEVEL_LOSSES_TO_OFFER_TRAJECTORY_INC_ON_CANCEL = 2;

	public const int LEVEL_LOSSES_TO_OFFER_TRAJECTORY_DEC_ON_LEVEL_FINISHED = 1;

	public const int TOTAL_OVERALL_OFFERS_TO_OFFER_TRAJECTORY_FOREVER = 5;

	public const int TOTAL_CONSECUTIVE_OFFERS_TO_OFFER_TRAJECTORY_FOREVER = 3;

	public const int GOLDEN_ARMY_VIDEO_QTT_NEEDED_TO_UNLOCK = 5;

	/// <summary>
	/// StartScene writes GOLDEN_ARMY_VIDEO_QTT_NEEDED_TO_UNLOCK under this PlayerPrefs key when the
	/// key is absent.
	/// </summary>
	public const string GOLDEN_ARMY_PLAYERPREFS_KEY_VIDEOS_STILL_NEEDED_TO_BE_WATCHED = "VideosToUnlockYellowCampaign";

	//adcolony configs

	public static readonly string ADCOLONY_ANDROID_APP_ID = "YOUR_ADCOLONY_ANDROID_APP_ID";

	public static readonly string ADCOLONY_ANDROID_VIDEO_ZONE_ID = "YOUR_ADCOLONY_ANDROID_VIDEO_ZONE_ID";

	/// <summary>
	/// Never assigned, so it stays false and every GINGER ternary in the shown code takes its
	/// second branch.
	/// </summary>
	public static readonly bool GINGER;

	private static string SceneToLoad = string.Empty;

	public static void SetSceneToLoad(string name)
	{
		Constantes.SceneToLoad = name;
	}

	public static string GetSceneToLoad()
	{
		string sceneToLoad = Constantes.SceneToLoad;
		// Clearing the field after reading it makes the name one-shot, so a second call returns an
		// empty string.
		Constantes.SceneToLoad = string.Empty;
		return sceneToLoad;
	}
}
