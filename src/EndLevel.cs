/*
 * Drives the end-of-level screen. Start reads the result from GameManager and shows or hides the
 * star and Next sprites. It saves progress, logs an analytics event, then picks an interstitial
 * ad, a trajectory-purchase layer or a campaign promotion, and wires the buttons. The static loss
 * counters survive scene loads and are shared with HUD, which raises them on restart. The session
 * counter and its target decide when the purchase layer appears, and the Next button lowers that
 * target again.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

public class EndLevel : IInputReceivable
{
    private const string RETRY_NAME = "ButtonRetry";
    private const string HUD_NAME = "ButtonHud";
    private const string NEXT_NAME = "ButtonNext";
    private const string MORE_GAMES_NAME = "ButtonMoreGames";

    public GameObject ShowMoreAppsGameObject;
    public GameObject DisableAdsGameobject;
    /// <summary>
    /// Static, so losses keep adding up across Retry and restart reloads until reset by a success
    /// or by showing the purchase layer.
    /// </summary>
    public static int mSessionLossesCurrentValue = 0;
    /// <summary>
    /// Starts at 3. Each purchase-layer showing raises it by 2, capped at 9 (3 → 5 → 7 → 9 → 9),
    /// and each Next lowers it by 1, down to 3.
    /// </summary>
    public static int mSessionLossesCurrentTarget = 3;
    public static int _levelLossesCurrentTarget = 3;
    public static int mLevelLossesCurrentValue = 0;

    /// <summary>
    /// The setter clamps into 3..10, so the decrement on success never takes the target below 3.
    /// </summary>
    public static int mLevelLossesCurrentTarget
    {
        get
        {
            return _levelLossesCurrentTarget;
        }
        set
        {
            _levelLossesCurrentTarget = Mathf.Clamp(value, 3, 10);
        }
    }

    void Start()
    {
        // The ad-removal button is hidden when ads are already off, the device is offline, or it
        // runs on the WP8 player.
        if (AdActivationManager.Instance.AdsDisabled || Application.internetReachability == NetworkReachability.NotReachable || Application.platform == RuntimePlatform.WP8Player)
        {
            DisableAdsGameobject.SetActive(false);
        }

        ShowMoreAppsGameObject.SetActive(false);

        GameManager gameManager = ServiceManager.Instance.Get<GameManager>();

        if (gameManager.IsLevelSucessful)
        {
            mLevelLossesCurrentValue = 0;
            mLevelLossesCurrentTarget--;

            // On success the NextDisabled overlay goes fully transparent (alpha 0). On failure it
            // is set to half alpha and the real Next renderer is turned off.
            transform.Find("NextDisabled").GetComponentInChildren<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);

            int starsCount = 0;
            // Thresholds are tested from highest down and the first match wins. With thresholds
            // 30/60/90 and 70% allies, the result is 2 stars and only Stars3 is hidden. Below the
            // one-star threshold, no progress is saved and no star is hidden.
            if (gameManager.AlliesPercentage >= gameManager.ThreeStarsPercentage)
            {
                starsCount = 3;
                gameManager.SaveProgress(3);
            }
            else if (gameManager.AlliesPercentage >= gameManager.TwoStarsPercentage)
            {
                starsCount = 2;
                gameManager.SaveProgress(2);
                transform.Find("Stars3").GetComponent<Renderer>().enabled = false;
            }
            else if (gameManager.AlliesPercentage >= gameManager.OneStarPercentage)
            {
                starsCount = 1;
                gameManager.SaveProgress(1);
                transform.Find("Stars3").GetComponent<Renderer>().enabled = false;
                transform.Find("Stars2").GetComponent<Renderer>().enabled = false;
            }

            // The rate prompt takes precedence; the campaign promotion is tried only when the rate
            // popup does not open.
            if (!ReviewManager.TryOpenRatePopUp())
            {
                TryShowYellowCampaignAdvertising();
            }
            LogLevelFinishedEvent("LevelEnd_Success", starsCount);
            mSessionLossesCurrentValue = 0;
        }
        else
        {
            LogLevelFinishedEvent("LevelEnd_Fail", 0);
            transform.Find("Stars3").GetComponent<Renderer>().enabled = false;
            transform.Find("Stars2").GetComponent<Renderer>().enabled = false;
            transform.Find("Stars1").GetComponent<Renderer>().enabled = false;
            transform.Find("NextDisabled").GetComponentInChildren<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.5f);
            transform.Find(NEXT_NAME).GetComponentInChildren<tk2dBaseSprite>().GetComponent<Renderer>().enabled = false;

            // Losses are not counted while CompleteProjectileTrajectory is active.
            if (!CompleteProjectileTrajectory.Active)
            {
                mSessionLossesCurrentValue++;
            }

            // The interstitial is tried first. The black alpha layer stays on top until the ad's
            // callback removes it, whatever the result.
            if (!AdActivationManager.Instance.AdsDisabled && AdsMediator.Instance.IsInterstitialAvailable() && AdsMediator.Instance.ReadyToShowInterstitial)
            {
                LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PreLoadingBlackAlpha, true);
                AdsMediator.Instance.ShowInterstitial((resultado, provider) =>
                {
                    LayerManager.Instance.RemoveTopLayer();
                });
            }
            else if (!CompleteProjectileTrajectory.Active && mSessionLossesCurrentValue >= mSessionLossesCurrentTarget && Application.internetReachability != NetworkReachability.NotReachable)
            {
                // Reached when no interstitial was shown, the counter has met its target and the
                // device is online. For example, with target 3, the third uncounted-trajectory
                // loss shows the layer, resets the counter and moves the target to 5.
                mSessionLossesCurrentValue = 0;
                mSessionLossesCurrentTarget = Mathf.Min(mSessionLossesCurrentTarget + 2, 9);

                // Devices judged too old get the non-video purchase layer.
                if (StartScene.IsDeviceTooOld())
                {
                    LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.BuyCompleteTrajectory, true);
                }
                else
                {
                    LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.BuyCompleteTrajectoryVideo, true);
                }
            }
            else
            {
                TryShowYellowCampaignAdvertising();
            }
        }

        // For every button here the first callback is empty and the second carries the action.
        RegisterButtonAction(RETRY_NAME, (gameobject) =>
        {
        }, (gameobject) =>
        {
            // Retry reloads the scene that is currently loaded.
            Util.LoadScene(Application.loadedLevelName);
        });

        RegisterButtonAction(HUD_NAME, (gameobject) =>
        {
        }, (gameobject) =>
        {
            GoBackToMainMenu();
        });

        RegisterButtonAction(NEXT_NAME, (gameobject) =>
        {
        }, (gameobject) =>
        {
            // Next does nothing unless allies reached the one-star threshold; gameManager is the
            // instance captured when Start ran.
            if (gameManager.AlliesPercentage >= gameManager.OneStarPercentage)
            {
                int numero_da_fase = Util.GetNumeroFase();
                // Any level number divisible by 20 returns to the menu. For example, 20 goes to
                // "Menu" and 7 goes to "Level8".
                if (numero_da_fase % 20 == 0)
                {
                    Util.LoadScene("Menu");
                }
                else
                {
                    Util.LoadScene("Level" + (numero_da_fase + 1));
                }

                // Each advance eases the session target back by 1, never below 3.
                mSessionLossesCurrentTarget = Mathf.Max(mSessionLossesCurrentTarget - 1, 3);
            }
        });

        // Registered with empty callbacks, so pressing it has no effect.
        RegisterButtonAction(MORE_GAMES_NAME, (gameobject) =>
        {
        }, (gameobject) =>
        {
        });

        RegisterButtonAction(DisableAdsGameobject.name, (gameobject) =>
        {
        }, (gameobject) =>
        {
            // Starts the purchase of the ad-removal product.
            PurchaseManager.Instance.PurchaseProduct("br.com.teltemex.toywars.removeads");
        });
    }

    /// <summary>
    /// Pads the level number to two digits (7 becomes "07", 12 stays "12") and sends it with the
    /// star count as string parameters.
    /// </summary>
    private void LogLevelFinishedEvent(string eventTitle, int starCount)
    {
        int numeroFase = Util.GetNumeroFase();
        string nomeFase = numeroFase.ToString();
        if (numeroFase <= 9)
        {
            nomeFase = "0" + nomeFase;
        }
        string log = eventTitle;
        Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add ("Level", nomeFase);
		parameters.Add ("StarCount", starCount.ToString ());
		FlurryMultiplatformWrapper.LogEventWithParameters(log, parameters, false);
    }

    private void GoBackToMainMenu()
    {
        Util.LoadScene("Menu");
    }

    private void TryShowYellowCampaignAdvertising()
    {
        PropagandaFasesManager.TryToShow(Enums.InitialLevelNumberOfCampaign.Yellow);
    }

    /// <summary>
    /// Back goes to the menu, and returning true marks the event as handled.
    /// </summary>
    public override bool ExecuteAndBlockBackButtonEvent()
    {
        GoBackToMainMenu();
        return true;
    }
}
