/*
 * Stores per-campaign unlock flags in PlayerPrefs. Each key is 'HasCampaign' followed by the enum
 * name. A missing key reads as 0, meaning locked.
 */
using UnityEngine;

public static class CampaignActivationManager
{
	private const string CAMPAIGN_NAME_PREFIX = "HasCampaign{0}";

	public static bool IsUnlocked(Enums.InitialLevelNumberOfCampaign campaign)
	{
		return PlayerPrefs.GetInt(GetUnlockedCampaignName(campaign),0) == 1;
	}

	public static void Unlock(Enums.InitialLevelNumberOfCampaign campaign)
	{
		PlayerPrefs.SetInt(GetUnlockedCampaignName(campaign),1);
	}

	private static string GetUnlockedCampaignName(Enums.InitialLevelNumberOfCampaign campaign)
	{
		return string.Format(CAMPAIGN_NAME_PREFIX,campaign);
	}
}
