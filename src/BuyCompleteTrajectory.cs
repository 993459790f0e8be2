/*
 * Offers the full projectile trajectory in two ways: a rewarded video for a few free tries, or a
 * purchase. Start fills the try count and price into the text meshes, registers the button
 * handlers and subscribes to the ads mediator's video events. OnDestroy unsubscribes those events.
 * Choosing the video stacks a loading overlay, which HandleVideoStarted removes. HandleVideoResult
 * grants the tries only on success and closes the top layer either way. TriggerOptionChosenEvent
 * reports only the first option chosen on each instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyCompleteTrajectory : IInputReceivable
{
	[SerializeField]
	private tk2dTextMesh _textMeshFreeVideoTrajectory;

	[SerializeField]
	private tk2dTextMesh _textMeshTrajectoryPrice;

	private const string OPTION_CHOSEN_EVENT_NAME = "OfferedCompleteTrajectory";
	private const string OPTION_CHOSEN_PARAM_NAME = "ChosenOption";

	/// <summary>
	/// Set by the first TriggerOptionChosenEvent call, so later clicks on the same popup log no
	/// further option event.
	/// </summary>
	private bool mAlreadyTriggeredEvent = false;

	void Start ()
	{
		// When IsDeviceTooOld is true, the video button gets no handler and both text meshes keep
		// their '+' placeholders; only purchase and cancel are wired.
		if (!StartScene.IsDeviceTooOld())
		{
			// Every '+' in the label becomes the try count, for example '5'.
			_textMeshFreeVideoTrajectory.text = _textMeshFreeVideoTrajectory.text.Replace("+",CompleteProjectileTrajectory.VIDEO_FREE_TRAJECTORIES.ToString());

			//Set the product price;
			string price = string.Empty;
			PurchaseManager.Instance.TryGetProductPrice("br.com.teltemex.toywars.trajectory",out price);
			_textMeshTrajectoryPrice.text = _textMeshTrajectoryPrice.text.Replace("+",price);


			RegisterButtonAction("BtnActivateForMatches",delegate {
			},delegate {
				string eventName = "ClickedToWatchVideo";
				var parameters = new Dictionary<string,string>();
				parameters.Add("WasVideoAvailable",AdsMediator.Instance.IsVideoAvailable().ToString());
				FlurryMultiplatformWrapper.LogEventWithParameters(eventName,parameters,false);

				// The connection check comes before the availability check, so offline users get
				// the no-connection popup and no option event, though ClickedToWatchVideo is still
				// logged.
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp,true).GetComponent<PopUpBehaviour>().Activate("NO CONNECTION.","OK");
					return;
				}

				if (AdsMediator.Instance.IsVideoAvailable())
				{
					TriggerOptionChosenEvent("WatchedVideo");
					// This overlay is popped by HandleVideoStarted once playback begins.
					LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PreLoadingBlackAlpha,true);
					AdsMediator.Instance.ShowVideo();
				}
				else
				{
					TriggerOptionChosenEvent("TriedToWatchVideo");
					LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp,true).GetComponent<PopUpBehaviour>().Activate("NO VIDEOS AVAILABLE.\nTRY AGAIN LATER.","OK");
				}
			});
		}

		RegisterButtonAction("BtnActivateForever",delegate {
		},delegate {
			TriggerOptionChosenEvent("Purchased");
			LayerManager.Instance.RemoveTopLayer();
			PurchaseManager.Instance.PurchaseProduct("br.com.teltemex.toywars.trajectory");
		});

		RegisterButtonAction("BtnCancel",delegate {
		},delegate {
			TriggerOptionChosenEvent("Canceled");
			LayerManager.Instance.RemoveTopLayer();
		});

		// Subscribed in Start and removed in OnDestroy, so a destroyed popup stops receiving video
		// callbacks.
		AdsMediator.Instance.VideoResult += HandleVideoResult;
		AdsMediator.Instance.VideoStarted += HandleVideoStarted;
	}

	void TriggerOptionChosenEvent(string chosenOption)
	{
		if (!mAlreadyTriggeredEvent)
		{
			var parameters = new Dictionary<string,string>();
			parameters.Add(OPTION_CHOSEN_PARAM_NAME,chosenOption);
			FlurryMultiplatformWrapper.LogEventWithParameters(OPTION_CHOSEN_EVENT_NAME,parameters,false);
			mAlreadyTriggeredEvent = true;
		}
	}

	void HandleVideoStarted (object sender, System.EventArgs e)
	{
		LayerManager.Instance.RemoveTopLayer();
	}


	/// <summary>
	/// On success, grants the video tries and resets session losses to 0 of 3. RemoveTopLayer runs
	/// on both success and failure.
	/// </summary>
	void HandleVideoResult (object sender, AdsMediator.VideoResultEventArgs e)
	{
		if (e.Success)
		{
			string eventName = "WatchedVideo";
			var parameters = new Dictionary<string,string>();
			parameters.Add("From","TrajectoryAdvertisement_"+ Application.loadedLevelName);
			parameters.Add("Provider",sender.ToString());
			FlurryMultiplatformWrapper.LogEventWithParameters(eventName,parameters,false);
			CompleteProjectileTrajectory.ActivateFreeLimitedVideoTries();

			EndLevel.mSessionLossesCurrentValue = 0;
			EndLevel.mSessionLossesCurrentTarget = 3;
		}
		LayerManager.Instance.RemoveTopLayer();
	}

	/// <summary>
	/// The back button closes this popup and returns true, marking the event as handled.
	/// </summary>
	public override bool ExecuteAndBlockBackButtonEvent ()
	{
		LayerManager.Instance.RemoveTopLayer();
		return true;
	}

	void OnDestroy()
	{
		AdsMediator.Instance.VideoResult -= HandleVideoResult;
		AdsMediator.Instance.VideoStarted -= HandleVideoStarted;
	}
}
