/*
 * Campaign choice screen. The Regular campaign can always be started, and the Yellow one opens
 * after a purchase or after enough rewarded videos. Awake subscribes to ad and purchase events,
 * sets visibility and labels from the unlock state, and registers every button; OnDestroy drops
 * the same subscriptions. The remaining video count is stored in PlayerPrefs under
 * VideosToUnlockYellowCampaign and drops by one for each successful video. Both unlock paths end
 * in StartCampaign, which swaps the top layer for the level select and hands it the campaign.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuSelectCampaign : IInputReceivable {
	//letra C do texto "Select campaign"
	private readonly Vector3 RIGHT_BUY_POSITION = new Vector3(0.2f, 0f, -0.01f);
	private readonly Vector3 CENTER_BUY_POSITION = new Vector3(0f, 0f, -0.01f);
	
	[SerializeField]
	private GameObject _playRegularCampaign = null;
	[SerializeField]
	private GameObject _playYellowCampaign = null;
	[SerializeField]
	private GameObject _botaoVoltar = null;
	[SerializeField]
	private GameObject _botaoComprar = null;
	[SerializeField]
	private tk2dTextMesh _quantityToWatch = null;
	[SerializeField]
	private GameObject _botaoWatchVideo = null;
	[SerializeField]
	private GameObject _watchVideoGroup = null;
	[SerializeField]
	private GameObject _oldButtonBuy = null;
	[SerializeField]
	private tk2dTextMesh _ticketPreco = null;
	[SerializeField]
	private tk2dTextMesh _oldTicketPreco = null;

	[SerializeField]
	private GameObject _botaoPlayYellowCampaign = null;
	
	[SerializeField] 
	private GameObject _menuPrincipal = null;
	[SerializeField]
	private GameObject _menuSelecaoFases = null;

	/// <summary>
	/// True when no pre-video loading overlay is waiting. The watch button sets it to false after
	/// pushing the overlay. Whichever of VideoStarted or VideoResult arrives first pops the overlay
	/// and resets the flag, so the second event does not remove another layer.
	/// </summary>
	bool mAlreadyRemovedPreVideoLoadingLayer = true;
	
	// Use this for initialization
	void Awake() {
		AdsMediator.Instance.VideoResult += HandleVideoResult;
		AdsMediator.Instance.VideoStarted += HandleVideoStarted;
		
		PurchaseManager.Instance.CampaignPurchased += CampaignPurchased;
		
		var yellowCollider = _playYellowCampaign.GetComponent<BoxCollider>();
		// The yellow play button's collider is enabled only once Yellow is unlocked, while the
		// watch-video group shows only while it is locked.
		yellowCollider.enabled = CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow);
		
		_watchVideoGroup.SetActive(!CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow));
		_oldButtonBuy.SetActive(false);

		_botaoPlayYellowCampaign.SetActive(CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow));
			
		// GetInt yields 0 if the key was never saved.
		_quantityToWatch.text = PlayerPrefs.GetInt("VideosToUnlockYellowCampaign").ToString();
			
		if (!CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow)) {
			string price = string.Empty;
			PurchaseManager.Instance.TryGetProductPrice("br.com.teltemex.toywars.yellowcampaign", out price);
			_ticketPreco.text = price.ToUpperInvariant();
		}
		
		RegisterButtonAction(_botaoWatchVideo.name, gameobject => {}, gameobject => {
			///FLURRY EVENT
			string eventName = "ClickedToWatchVideo";
			var dict = new System.Collections.Generic.Dictionary<string, string>();
			dict.Add("WasVideoAvailable", AdsMediator.Instance.IsVideoAvailable().ToString());
			FlurryMultiplatformWrapper.LogEventWithParameters(eventName, dict, withTimer:false);
			
			// The connection check comes before asking for a video. Only the available branch
			// pushes the overlay that the ad handlers later pop.
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				// no internet!
				LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true)
					.GetComponent<PopUpBehaviour>().Activate("NO CONNECTION.", "OK");
			} else if (AdsMediator.Instance.IsVideoAvailable()) {
				LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PreLoadingBlackAlpha, true);
				mAlreadyRemovedPreVideoLoadingLayer = false;
				AdsMediator.Instance.ShowVideo();
			}
			else {
				LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true)
					.GetComponent<PopUpBehaviour>().Activate("NO VIDEOS AVAILABLE.\nTRY AGAIN LATER.", "OK");
			}
		});
		
		// Shared by the buy button and the yellow play button while Yellow is locked.
		Action buyCampaignAction = () => {
			
			PurchaseManager.Instance.PurchaseProduct("br.com.teltemex.toywars.yellowcampaign");
		};
		
		
		RegisterButtonAction(_botaoComprar.name, (gameobject) => {}, (gameobject) => {
			buyCampaignAction.Invoke();
		});
		
		RegisterButtonAction(_playRegularCampaign.name, (gameobject) => {}, (gameobject) => {
			StartCampaign(Enums.InitialLevelNumberOfCampaign.Regular);
		});
		
		
		RegisterButtonAction(_playYellowCampaign.name, (gameobject) => {}, (gameobject) => {
			if (CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow)) {
				StartCampaign(Enums.InitialLevelNumberOfCampaign.Yellow);
			} else buyCampaignAction.Invoke();
		});
		
		RegisterButtonAction(_botaoVoltar.name, (gameobject) => {}, (gameobject) => {
			Voltar();
		});
	}
	
	void HandleVideoStarted(object sender, System.EventArgs e) {
		if (!mAlreadyRemovedPreVideoLoadingLayer) {
			mAlreadyRemovedPreVideoLoadingLayer = true;
			LayerManager.Instance.RemoveTopLayer();
		}
	}
	
	/// <summary>
	/// Example: with a stored count of 1, a successful video saves 0, unlocks Yellow, shows 0 and
	/// starts the campaign. A failed result only pops the overlay.
	/// </summary>
	void HandleVideoResult(object sender, AdsMediator.VideoResultEventArgs e) {
		if (!mAlreadyRemovedPreVideoLoadingLayer) {
			mAlreadyRemovedPreVideoLoadingLayer = true;
			LayerManager.Instance.RemoveTopLayer();
		}
		
		if (e.Success) {
			///FLURRY EVENT
			string eventName = "WatchedVideo";
			var dict = new System.Collections.Generic.Dictionary<string, string>();
			dict.Add("From", "SelectCampaignMenu");
			dict.Add("Provider", sender.ToString());
			FlurryMultiplatformWrapper.LogEventWithParameters(eventName, dict, withTimer:false);
			
			
			// unlock if watched
			var videosToUnlockYellowCampaign = PlayerPrefs.GetInt("VideosToUnlockYellowCampaign");
			// This guard keeps the stored count from going below 0.
			if (videosToUnlockYellowCampaign > 0) {
				videosToUnlockYellowCampaign--;
				PlayerPrefs.SetInt("VideosToUnlockYellowCampaign", videosToUnlockYellowCampaign);
			}
			
			if (videosToUnlockYellowCampaign <= 0 && !CampaignActivationManager.IsUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow)) {
				CampaignActivationManager.Unlock(Enums.InitialLevelNumberOfCampaign.Yellow);
			}
		}
		
		if (e.Success) {
			// Re-reads the saved count so the label matches what was persisted.
			var videosToUnlockYellowCampaign = PlayerPrefs.GetInt("VideosToUnlockYellowCampaign");
			_quantityToWatch.text = videosToUnlockYellowCampaign.ToString();
			
			// Any success with the count at 0 moves on to the level select, even if Yellow was
			// already unlocked.
			if (videosToUnlockYellowCampaign <= 0)
				CampaignUnlocked(Enums.InitialLevelNumberOfCampaign.Yellow);
		}
	}
	
	private void Voltar() {
		LayerManager.Instance.RemoveTopLayer();
		
		LayerManager.Instance.AddLayerOnTop(_menuPrincipal, true);
	}
	
	/// <summary>
	/// Logs the purchase event, then starts the purchased campaign the same way a video unlock
	/// does.
	/// </summary>
	void CampaignPurchased (Enums.InitialLevelNumberOfCampaign obj) {
		///FLURRY EVENT
		string eventName = "CampaignPurchased_GoldenArmy";
		var dict = new System.Collections.Generic.Dictionary<string, string>();
		dict.Add("From", "CampaignSelectionMenu");
		FlurryMultiplatformWrapper.LogEventWithParameters(eventName, dict, withTimer:false);
		
		CampaignUnlocked(obj);
	}
	
	void CampaignUnlocked (Enums.InitialLevelNumberOfCampaign obj) {
		// play start campaign
		StartCampaign(obj);
	}
	
	/// <summary>
	/// CampaignType is assigned right after the layer is added, before LevelSelect's Start reads
	/// it.
	/// </summary>
	private void StartCampaign(Enums.InitialLevelNumberOfCampaign initiallevelIndex) {
		LayerManager.Instance.RemoveTopLayer();
		var selectLevelObj = LayerManager.Instance.AddLayerOnTop(_menuSelecaoFases, true);
		
		var selectLevel = selectLevelObj.GetComponent<LevelSelect>();
		selectLevel.CampaignType = initiallevelIndex;
	}
	
	
	/// <summary>
	/// The back key acts like the back button and is always reported as handled.
	/// </summary>
	public override bool ExecuteAndBlockBackButtonEvent() {
		Voltar();
		
		return true;
	}

	/// <summary>
	/// Unsubscribes from the long-lived singletons so their events do not call handlers on this
	/// destroyed screen.
	/// </summary>
	void OnDestroy() {
		AdsMediator.Instance.VideoResult -= HandleVideoResult;
		AdsMediator.Instance.VideoStarted -= HandleVideoStarted;
		
		PurchaseManager.Instance.CampaignPurchased -= CampaignPurchased;
	}
}
