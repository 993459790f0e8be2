/*
 * Wraps the Soomla store for the game. A single instance is created on first access and hooks the
 * store events in its constructor. A four-value state field serializes initialization, restore and
 * purchase so only one runs at a time. Each public call moves the state away from Idle and pushes
 * a popup layer, and the matching event handler removes that layer, shows the result and returns
 * to Idle. Items are granted in the purchase-success handler, which also runs for restored items.
 */
using System;
using System.Xml.Serialization;
using peldador.Utils;
using UnityEngine;

public class PurchaseManager
{
	/// <summary>
	/// Set only by the store-initialized event and never cleared, so once setup succeeds Initialize
	/// never runs it again.
	/// </summary>
	private bool mInitialized;

	/// <summary>
	/// Starts at Idle, the enum's first value; operations check it before starting, and handlers
	/// ignore events that don't match it.
	/// </summary>
	private PurchaseManager.ePurchaseStates mCurrentState;

	public event EventHandler<EventArgs> UnibillerReady;

	/// <summary>
	/// Raised only for the campaign unlock product, with the campaign it unlocked, after both a
	/// live purchase and a restore.
	/// </summary>
	public event Action<Enums.InitialLevelNumberOfCampaign> CampaignPurchased;

	public static PurchaseManager Instance
	{
		get;
		private set;
	}

	static PurchaseManager()
	{
		PurchaseManager.Instance = new PurchaseManager();
	}

	public PurchaseManager()
	{
		// The two hosts for the store's event components persist across scene loads, since the
		// handlers below stay subscribed for the singleton's lifetime.
		GameObject gameObject = new GameObject("CoreEvents", new Type[]
		{
			typeof(global::Soomla.CoreEvents)
		});
		GameObject gameObject2 = new GameObject("StoreEvents", new Type[]
		{
			typeof(global::Soomla.Store.StoreEvents)
		});
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		UnityEngine.Object.DontDestroyOnLoad(gameObject2);
		// Subscriptions are made once here and, as the instance is a static singleton, they are
		// never removed.
		global::Soomla.Store.StoreEvents.OnSoomlaStoreInitialized += this.HandleUnibillerReady;
		global::Soomla.Store.StoreEvents.OnItemPurchased += this.HandlePurchaseSuccessful;
		global::Soomla.Store.StoreEvents.OnUnexpectedStoreError += this.HandleSoomlaStoreError;
		global::Soomla.Store.StoreEvents.OnMarketPurchaseCancelled += this.HandlePurchaseFailed;
		global::Soomla.Store.StoreEvents.OnRestoreTransactionsFinished += this.HandleTransactionsRestored;
	}

	public void Initialize()
	{
		// A second call while initializing, or after success, does nothing; after an init error
		// the state is back at Idle, so a call here retries.
		if (this.mCurrentState == PurchaseManager.ePurchaseStates.Idle && !this.mInitialized)
		{
			this.mCurrentState = PurchaseManager.ePurchaseStates.Initializing;
			global::Soomla.Store.SoomlaStore.Initialize(new global::PurchaseManager.SoomlaPurchases());
		}
	}

	private void HandleUnibillerReady()
	{
		// UnibillerReady handlers run before the state returns to Idle, so a purchase or restore
		// started from inside one sees Initializing and takes the connection-error branch.
		this.mInitialized = true;
		if (this.UnibillerReady != null)
		{
			this.UnibillerReady(this, EventArgs.Empty);
		}
		this.mCurrentState = PurchaseManager.ePurchaseStates.Idle;
	}

	private void HandleSoomlaStoreError(int error)
	{
		// An error during init returns to Idle so a later Initialize can retry. Other errors outside
		// a purchase are ignored, so a store error during a restore leaves the state at Restoring
		// until restore-finished arrives.
		if (this.mCurrentState == PurchaseManager.ePurchaseStates.Purchasing)
		{
			this.FechaModalCompra("PURCHASE FAILED");
		}
		else if (this.mCurrentState == PurchaseManager.ePurchaseStates.Initializing)
		{
			this.mCurrentState = PurchaseManager.ePurchaseStates.Idle;
		}
	}

	public void RestorePurchases()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			// When not ready, for example during a purchase or before store setup, a connection
			// error is shown and Initialize is retried; that retry does nothing unless the state
			// is Idle and the store was never initialized.
			if (this.mCurrentState == PurchaseManager.ePurchaseStates.Idle && this.mInitialized)
			{
				this.mCurrentState = PurchaseManager.ePurchaseStates.Restoring;
				// This progress popup is the top layer that HandleTransactionsRestored removes.
				LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true).GetComponent<PopUpBehaviour>().Activate("RESTORING...", string.Empty, 0f, null);
				global::Soomla.Store.SoomlaStore.RestoreTransactions();
			}
			else
			{
				LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true).GetComponent<PopUpBehaviour>().Activate("CONNECTION ERROR", "OK", 0f, null);
				this.Initialize();
			}
		}
		else
		{
			LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true).GetComponent<PopUpBehaviour>().Activate("NO CONNECTION", "OK", 0f, null);
		}
	}

	private void HandleTransactionsRestored(bool success)
	{
		// Restore results that arrive in any other state are ignored.
		if (this.mCurrentState == PurchaseManager.ePurchaseStates.Restoring)
		{
			// Replaces the progress popup with one reporting success or failure, then allows
			// further operations.
			LayerManager.Instance.RemoveTopLayer();
			LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true).GetComponent<PopUpBehaviour>().Activate("RESTORATION " + (success ? "SUCCESSFUL" : "FAILED"), "OK", 0f, null);
			this.mCurrentState = PurchaseManager.ePurchaseStates.Idle;
		}
	}

	public void PurchaseProduct(string productId)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			if (this.mCurrentState == PurchaseManager.ePurchaseStates.Idle && this.mInitialized)
			{
				// The state is set before the popup and the store call, so any purchase event
				// handled afterward finds Purchasing.
				this.mCurrentState = PurchaseManager.ePurchaseStates.Purchasing;
				this.AbreModalCompra();
				// The second argument comes back as the payload of the purchase event;
				// HandlePurchaseSuccessful receives it but does not read it.
				global::Soomla.Store.SoomlaStore.BuyMarketItem(productId, "Purchase complete: " + productId);
			}
			else
			{
				LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true).GetComponent<PopUpBehaviour>().Activate("CONNECTION ERROR", "OK", 0f, null);
				this.Initialize();
			}
		}
		else
		{
			LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true).GetComponent<PopUpBehaviour>().Activate("NO CONNECTION", "OK", 0f, null);
		}
	}

	public bool TryGetProductPrice(string productId, out string price)
	{
		// Before store initialization no lookup happens, and callers get false with an empty
		// string.
		if (this.mInitialized)
		{
			try
			{
				// Any exception from the lookup lands in the catch and reports no price, including
				// the null dereference when the purchase type isn't a market purchase.
				global::Soomla.Store.PurchasableVirtualItem purchasableVirtualItem = global::Soomla.Store.StoreInfo.GetItemByItemId(productId) as global::Soomla.Store.PurchasableVirtualItem;
				if (purchasableVirtualItem != null)
				{
					price = (purchasableVirtualItem.PurchaseType as global::Soomla.Store.PurchaseWithMarket).MarketItem.MarketPriceAndCurrency;
				}
				else
				{
					price = string.Empty;
					return false;
				}
			}
			catch
			{
				price = string.Empty;
				return false;
			}
			return true;
		}
		price = string.Empty;
		return false;
	}

	/// <summary>
	/// Pushes the progress popup that FechaModalCompra later removes, so these two calls must stay
	/// paired.
	/// </summary>
	private void AbreModalCompra()
	{
		LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true).GetComponent<PopUpBehaviour>().Activate("PURCHASING...", string.Empty, 0f, null);
	}

	private void FechaModalCompra(string text)
	{
		this.mCurrentState = PurchaseManager.ePurchaseStates.Idle;
		// Removes the top layer, which is expected to be the progress popup, then shows the
		// caller's result text with an OK button.
		LayerManager.Instance.RemoveTopLayer();
		LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp, true).GetComponent<PopUpBehaviour>().Activate(text, "OK", 0f, null);
	}

	private void HandlePurchaseFailed(global::Soomla.Store.PurchasableVirtualItem item)
	{
		if (this.mCurrentState == PurchaseManager.ePurchaseStates.Purchasing)
		{
			this.FechaModalCompra("PURCHASE FAILED");
		}
	}

	private void HandlePurchaseSuccessful(global::Soomla.Store.PurchasableVirtualItem item, string payload)
	{
		// Stays null unless the item is the campaign unlock, so CampaignPurchased fires only for
		// that product.
		Nullable<Enums.InitialLevelNumberOfCampaign> nullable = null;
		string iD = item.ID;

		// Items are granted in every state, restores included, but analytics events are logged
		// only for a live purchase; unknown IDs grant nothing.
		switch (iD) {
		case "br.com.teltemex.toywars.trajectory":
			CompleteProjectileTrajectory.ActivateForever ();
			if (this.mCurrentState == PurchaseManager.ePurchaseStates.Purchasing) {
				FlurryMultiplatformWrapper.LogEvent ("PurchasedTrajectory", false);
			}
			break;
		case "br.com.teltemex.toywars.removeads":
			AdActivationManager.Instance.DisableAds ();
			if (this.mCurrentState == PurchaseManager.ePurchaseStates.Purchasing) {
				FlurryMultiplatformWrapper.LogEvent ("PurchasedRemoveAds", false);
			}
			break;
		case "br.com.teltemex.toywars.yellowcampaign":
			CampaignActivationManager.Unlock (Enums.InitialLevelNumberOfCampaign.Yellow);
			nullable = new Nullable<Enums.InitialLevelNumberOfCampaign> (Enums.InitialLevelNumberOfCampaign.Yellow);
			if (this.mCurrentState == PurchaseManager.ePurchaseStates.Purchasing) {
				FlurryMultiplatformWrapper.LogEvent ("PurchasedYellowCampaign", false);
			}
			break;
		}

		// During a restore the state is Restoring, so the restore popup stays up until the
		// restore-finished event.
		if (this.mCurrentState == PurchaseManager.ePurchaseStates.Purchasing)
		{
			this.FechaModalCompra("PURCHASE SUCCESSFUL");
		}
		if (nullable.HasValue && this.CampaignPurchased != null)
		{
			this.CampaignPurchased(nullable.Value);
		}
	}

	private enum ePurchaseStates
	{
		Idle,
		Initializing,
		Restoring,
		Purchasing
	}

	/// <summary>
	/// The catalog passed to SoomlaStore.Initialize: three lifetime goods sold through the market,
	/// with no currencies, packs or categories.
	/// </summary>
	public class SoomlaPurchases : global::Soomla.Store.IStoreAssets
	{
		/// <summary>
		/// These IDs are the same strings HandlePurchaseSuccessful switches on, so changing one
		/// means changing the other.
		/// </summary>
		public const string REMOVE_ADS_ID = "br.com.teltemex.toywars.removeads";

		public const string GOLDEN_ARMY_ID = "br.com.teltemex.toywars.yellowcampaign";

		public const string COMPLETE_TRAJECTORY_ID = "br.com.teltemex.toywars.trajectory";

		/// <summary>
		/// Each good uses its product ID as its name, description, item ID and market product ID,
		/// with a price of 2.0.
		/// </summary>
		public static global::Soomla.Store.VirtualGood REMOVEADS = new global::Soomla.Store.LifetimeVG("br.com.teltemex.toywars.removeads", "br.com.teltemex.toywars.removeads", "br.com.teltemex.toywars.removeads", new global::Soomla.Store.PurchaseWithMarket("br.com.teltemex.toywars.removeads", 2.0));

		public static global::Soomla.Store.VirtualGood GOLDENARMY = new global::Soomla.Store.LifetimeVG("br.com.teltemex.toywars.yellowcampaign", "br.com.teltemex.toywars.yellowcampaign", "br.com.teltemex.toywars.yellowcampaign", new global::Soomla.Store.PurchaseWithMarket("br.com.teltemex.toywars.yellowcampaign", 2.0));

		public static global::Soomla.Store.VirtualGood TRAJECTORY = new global::Soomla.Store.LifetimeVG("br.com.teltemex.toywars.trajectory", "br.com.teltemex.toywars.trajectory", "br.com.teltemex.toywars.trajectory", new global::Soomla.Store.PurchaseWithMarket("br.com.teltemex.toywars.trajectory", 2.0));

		public int GetVersion()
		{
			return 0;
		}

		public global::Soomla.Store.VirtualCurrency[] GetCurrencies()
		{
			// The unused catalog sections return empty arrays rather than null.
			return new global::Soomla.Store.VirtualCurrency[0];
		}

		public global::Soomla.Store.VirtualCurrencyPack[] GetCurrencyPacks()
		{
			return new global::Soomla.Store.VirtualCurrencyPack[0];
		}

		public global::Soomla.Store.VirtualCategory[] GetCategories()
		{
			return new global::Soomla.Store.VirtualCategory[0];
		}

		public global::Soomla.Store.VirtualGood[] GetGoods()
		{
			// A new array is built on each call, so reordering the returned array doesn't affect
			// later calls, though the goods themselves are shared.
			return new global::Soomla.Store.VirtualGood[]
			{
				global::PurchaseManager.SoomlaPurchases.REMOVEADS,
				global::PurchaseManager.SoomlaPurchases.GOLDENARMY,
				global::PurchaseManager.SoomlaPurchases.TRAJECTORY
			};
		}
	}
}
