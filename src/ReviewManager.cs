/*
 * Shows a review prompt at most once per listed level. TryOpenRatePopUp checks the current level
 * against the list, records that the level's prompt was seen, and opens a two-button popup unless
 * the player accepted before. Accepting opens the review page and sets a permanent flag, while
 * choosing later only logs the choice, so later listed levels still prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ReviewManager
{
	private const string REVIEW_URL_ADDRESS_FORMAT = "http://services.example/redirectme.php?appAlias={0}";
	
	private const string ALREADY_SAW_REVIEW_KEY_PREFIX = "AlreadySawReview_";
	
	private const string ALREADY_REVIEWED_KEY = "AlreadyReviewed";

	private static readonly string GAME_NAME = Constantes.GINGER ? "THE GAME" : "TOY WARS";
	
	private static readonly string APP_ALIAS = Constantes.GINGER ? "GINGERBREAD" : "TOY_WARS";

	private static readonly int[] mReviewLevels = { 11, 16, 31, 39 };

	public static bool TryOpenRatePopUp()
	{
		int currentLevel = Util.GetNumeroFase();

		if (mReviewLevels.Contains(currentLevel))
		{
			string are = currentLevel == 40 ? "DID YOU ENJOY " : "ARE YOU ENJOYING ";
			string review = are + GAME_NAME + "?\nREVIEW IT AND HELP US!   =)";
			string later = "LATER";
			
			// The seen check runs first and marks the level on its first call, so a level is
			// marked even when the prompt is then suppressed because the player already reviewed.
			if (!AlreadySawLevelReview(currentLevel) && !AlreadyReviewed())
			{
				GameObject popUp = LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp2BtnPremium, true);
				popUp.GetComponent<PopUp2BtnBehaviour>().Activate(
					review,
					"OK!",
					() => //YES
					{
						Application.OpenURL(String.Format(REVIEW_URL_ADDRESS_FORMAT, APP_ALIAS));
						// AlreadyReviewed tests only whether this key exists, so any stored value
						// stops all future prompts.
						PlayerPrefs.SetInt(ALREADY_REVIEWED_KEY, 1);
						FlurryMultiplatformWrapper.LogEventWithParameters(
							"ReviewAccepted",
							new Dictionary<string, string>
							{
								{ "Level", currentLevel.ToString() }
							}, 
							false);
					},
					later,
					() => //NO
					{
						FlurryMultiplatformWrapper.LogEventWithParameters(
						"ReviewRefused",
						new Dictionary<string, string>
						{
							{ "Level", currentLevel.ToString() }
						},
						false);
					});
				// True only when the popup was opened; every other path returns false.
				return true;
			}
		}
		return false;
	}

	private static bool AlreadySawLevelReview(int level)
	{
		// Checking also records the view, so the first call for a level returns false and every
		// later call returns true.
		if (!PlayerPrefs.HasKey(ALREADY_SAW_REVIEW_KEY_PREFIX + level))
		{
			PlayerPrefs.SetInt(ALREADY_SAW_REVIEW_KEY_PREFIX + level, 1);
			return false;
		}

		return true;
	}

	private static bool AlreadyReviewed()
	{
		if (!PlayerPrefs.HasKey(ALREADY_REVIEWED_KEY))
		{
			return false;
		}

		return true;
	}
}
