/*
 * Stores a viewed flag per tutorial type in PlayerPrefs, with the key built from the enum value's
 * name; a tutorial counts as viewed only when its stored value is 1.
 */
using UnityEngine;

public static class TutorialActivationManager
{
	private const string NEEDS_TO_SHOW_TUTORIAL_PREFIX = "IsTutorialViewed{0}";

	public static bool IsViewed(Enums.TipoTutorial tipoTutorial)
	{
		return PlayerPrefs.GetInt(GetTutorialName(tipoTutorial), 0) == 1;
	}

	public static void View(Enums.TipoTutorial tipoTutorial)
	{
		PlayerPrefs.SetInt(GetTutorialName(tipoTutorial), 1);
	}

	private static string GetTutorialName(Enums.TipoTutorial tipoTutorial)
	{
		return string.Format(NEEDS_TO_SHOW_TUTORIAL_PREFIX, tipoTutorial);
	}
}
