public static class Enums
{
	/// <summary>
	/// The unlocked states follow their star count, since GameManager.SaveProgress casts 1 to 3 stars
	/// straight to this type; Locked sorts last, so SaveSystem lets anything replace it.
	/// </summary>
	public enum LevelStates
	{
		Unlocked_NoStars,
		Unlocked_OneStar,
		Unlocked_TwoStars,
		Unlocked_ThreeStars,
		Locked
	}

	/// <summary>
	/// Nenhum means no tutorial; TutorialPopup shows background value - 1 for the others.
	/// </summary>
	public enum TipoTutorial
	{
		Nenhum,
		Tanque,
		Helicoptero,
		Aviao
	}

	/// <summary>
	/// The first level of each 20-level campaign.
	/// </summary>
	public enum InitialLevelNumberOfCampaign
	{
		Regular = 1,
		Yellow = 21
	}
}
