/*
 * Stores an ads-disabled flag in PlayerPrefs, using one instance that the static constructor
 * creates. The flag starts at 0. DisableAds sets it to 1 once and hides the banner through
 * AdsMediator.
 */
using UnityEngine;

public class AdActivationManager
{
    private const string ADS_DISABLED_KEY = "AdsDisabled";

    static AdActivationManager()
    {
        Instance = new AdActivationManager();
    }

    public AdActivationManager()
    {
        if (!PlayerPrefs.HasKey(ADS_DISABLED_KEY))
        {
            PlayerPrefs.SetInt(ADS_DISABLED_KEY, 0);
        }
    }

    public static AdActivationManager Instance { get; private set; }

    public bool AdsDisabled
    {
        get
        {
            // Only the stored value 1 counts as disabled.
            return PlayerPrefs.GetInt(ADS_DISABLED_KEY) == 1;
        }
    }

    public void DisableAds()
    {
        if (!this.AdsDisabled)
        {
            PlayerPrefs.SetInt(ADS_DISABLED_KEY, 1);
            AdsMediator.Instance.HideBanner();
        }
    }
}
