/*
 * A popup that offers a campaign for purchase or, for the Yellow campaign, unlocks it after enough
 * videos are watched. Setting CampaignToAdvertise picks the store product id and fills the price
 * labels. Awake wires the buttons and subscribes to video and purchase events from the ads and
 * purchase singletons, and OnDestroy undoes those subscriptions. Each successful video lowers a
 * PlayerPrefs counter and unlocks the campaign once it reaches zero. The popup removes its own
 * layer when the campaign is unlocked or purchased, and on No or the back button.
 */
using System.Collections.Generic;
using UnityEngine;

public class PropagandaPacoteFases : IInputReceivable
{
    [SerializeField]
    private GameObject _botaoNo;

    [SerializeField]
    private GameObject _botaoBuy;

    [SerializeField]
    private GameObject _botaoWatch;

    [SerializeField]
    private tk2dTextMesh _labelPreco;

    [SerializeField]
    private tk2dTextMesh _oldLabelPreco;

    [SerializeField]
    private tk2dTextMesh _remainingVideosQuantityLabel;

    [SerializeField]
    private GameObject _oldBotaoBuy;

    [SerializeField]
    private GameObject _watchVideoGroup;
    /// <summary>
    /// Store product id for the advertised campaign; null unless CampaignToAdvertise was set to
    /// Yellow.
    /// </summary>
    private string mInAppId;
    private Enums.InitialLevelNumberOfCampaign _mCampaignToAdvertise;
    public Enums.InitialLevelNumberOfCampaign CampaignToAdvertise
    {
        get
        {
            return this._mCampaignToAdvertise;
        }
        set
        {
            this._mCampaignToAdvertise = value;
            // Reset first, so a campaign without a case keeps no id left over from an earlier
            // value.
            this.mInAppId = null;
            switch (value)
            {
                case Enums.InitialLevelNumberOfCampaign.Yellow:
                    this.mInAppId = "br.com.teltemex.toywars.yellowcampaign";
                    break;
            }
            // Prices are looked up only on a device with a connection; in the editor or offline,
            // both price labels are cleared.
            if (Application.internetReachability != NetworkReachability.NotReachable && !Application.isEditor)
            {
                string text;
                PurchaseManager.Instance.TryGetProductPrice(this.mInAppId, out text);
                tk2dTextMesh oldLabelPreco = this._oldLabelPreco;
                // The same upper-cased price goes to both the current and the old price label.
                string text2 = text.ToUpperInvariant();
                this._labelPreco.text = text2;
                oldLabelPreco.text = text2;
                return;
            }
            tk2dTextMesh oldLabelPreco2 = this._oldLabelPreco;
            string text3 = string.Empty;
            this._labelPreco.text = text3;
            oldLabelPreco2.text = text3;
        }
    }
    private void Awake()
    {
        AdsMediator.Instance.VideoResult += new System.EventHandler<AdsMediator.VideoResultEventArgs>(this.HandleVideoResult);
        AdsMediator.Instance.VideoStarted += new System.EventHandler<System.EventArgs>(this.HandleVideoStarted);
        PurchaseManager.Instance.CampaignPurchased += new System.Action<Enums.InitialLevelNumberOfCampaign>(this.HandleCampaignPurchased);
        // Connectivity is checked only once, here, so the watch-video group does not appear or
        // disappear if the connection changes later.
        this._watchVideoGroup.SetActive(Application.internetReachability != NetworkReachability.NotReachable);
        // The old buy button is hidden but is still registered below with the same purchase action
        // as the current one.
        this._oldBotaoBuy.SetActive(false);
        // Videos still needed for the Yellow campaign; PlayerPrefs returns 0 when the key has
        // never been set.
        this._remainingVideosQuantityLabel.text = PlayerPrefs.GetInt("VideosToUnlockYellowCampaign").ToString();
        // The second delegate holds each button's action; the first is empty for all four buttons.
        base.RegisterButtonAction(this._botaoNo.name, delegate (GameObject gameobject)
        {
        }, delegate (GameObject gameobject)
        {
            this.Fechar();
        });
        base.RegisterButtonAction(this._botaoWatch.name, delegate (GameObject gameobject)
        {
        }, delegate (GameObject gameobject)
        {
            // Logged before any check, so it records whether a video was ready at the click,
            // offline clicks included.
            FlurryMultiplatformWrapper.LogEventWithParameters("ClickedToWatchVideo", new Dictionary<string, string>
            {
                {
                    "WasVideoAvailable",
                    AdsMediator.Instance.IsVideoAvailable().ToString()
                }
            }, false);
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true).GetComponent<PopUpBehaviour>().Activate("NO CONNECTION.", "OK", 0f, null);
                return;
            }
            if (AdsMediator.Instance.IsVideoAvailable())
            {
                // Overlay shown while the video loads; HandleVideoStarted removes it by removing
                // whatever layer is on top.
                LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PreLoadingBlackAlpha, true);
                AdsMediator.Instance.ShowVideo();
                return;
            }
            LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true).GetComponent<PopUpBehaviour>().Activate("NO VIDEOS AVAILABLE.\nTRY AGAIN LATER.", "OK", 0f, null);
        });
        // Shared by the current and old buy buttons. mInAppId is read at click time, so it follows
        // the latest CampaignToAdvertise.
        System.Action buyCampaignAction = delegate ()
        {
            PurchaseManager.Instance.PurchaseProduct(this.mInAppId);
        };
        base.RegisterButtonAction(this._botaoBuy.name, delegate (GameObject gameobject)
        {
        }, delegate (GameObject gameobject)
        {
            buyCampaignAction();
        });
        base.RegisterButtonAction(this._oldBotaoBuy.name, delegate (GameObject gameobject)
        {
        }, delegate (GameObject gameobject)
        {
            buyCampaignAction();
        });
    }
    private void HandleVideoStarted(object sender, System.EventArgs e)
    {
        LayerManager.Instance.RemoveTopLayer();
    }
    private void HandleVideoResult(object sender, AdsMediator.VideoResultEventArgs e)
    {
        if (e.Success)
        {
            FlurryMultiplatformWrapper.LogEventWithParameters("WatchedVideo", new Dictionary<string, string>
            {
                {
                    "From",
                    "CampaignAdvertisement_" + Application.loadedLevelName
                },
                {
                    "Provider",
                    sender.ToString()
                }
            }, false);
            int @int = PlayerPrefs.GetInt("VideosToUnlockYellowCampaign");
            // The counter never goes below zero. With 3 left, a successful video leaves 2; with 1
            // left, it reaches 0 and the campaign unlocks.
            if (@int > 0)
            {
                @int--;
                PlayerPrefs.SetInt("VideosToUnlockYellowCampaign", @int);
            }
            // This also unlocks when the counter was already 0, as long as the campaign is still
            // locked.
            if (@int <= 0 && !CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow))
            {
                CampaignActivationManager.Unlock(Enums.InitialLevelNumberOfCampaign.Yellow);
            }
        }
        // Runs on every result, failed videos included: the popup closes whenever the campaign is
        // unlocked and otherwise refreshes the remaining count.
        if (CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow))
        {
            this.Fechar();
            return;
        }
        int int2 = PlayerPrefs.GetInt("VideosToUnlockYellowCampaign");
        this._remainingVideosQuantityLabel.text = int2.ToString();
    }
    private void HandleCampaignPurchased(Enums.InitialLevelNumberOfCampaign obj)
    {
        FlurryMultiplatformWrapper.LogEventWithParameters("CampaignPurchased_GoldenArmy", new Dictionary<string, string>
        {
            {
                "From",
                "CampaignAdvertisement_" + Application.loadedLevelName
            }
        }, false);
        // Closes only for a purchase of the advertised campaign, although the analytics event
        // above is logged for any purchase.
        if (obj == this.CampaignToAdvertise)
        {
            this.Fechar();
        }
    }
    private void OnDestroy()
    {
        // Matches the Awake subscriptions so the singletons stop calling a destroyed popup.
        AdsMediator.Instance.VideoResult -= new System.EventHandler<AdsMediator.VideoResultEventArgs>(this.HandleVideoResult);
        AdsMediator.Instance.VideoStarted -= new System.EventHandler<System.EventArgs>(this.HandleVideoStarted);
        PurchaseManager.Instance.CampaignPurchased -= new System.Action<Enums.InitialLevelNumberOfCampaign>(this.HandleCampaignPurchased);
    }
    public override bool ExecuteAndBlockBackButtonEvent()
    {
        this.Fechar();
        // Returning true consumes the back button press after closing.
        return true;
    }
    private void Fechar()
    {
        LayerManager.Instance.RemoveLayer(base.gameObject);
    }
}
