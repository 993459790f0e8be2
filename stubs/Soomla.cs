// Stand-in for the Soomla Store SDK (in-app billing): it answers unpaid; only a test's TestMarkPaid call makes a product paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Soomla
{
	public class CoreEvents : MonoBehaviour { }
}

namespace Soomla.Store
{
	public class StoreEvents : MonoBehaviour
	{
		public static event Action OnSoomlaStoreInitialized;
		public static event Action<PurchasableVirtualItem, string> OnItemPurchased;
		public static event Action<int> OnUnexpectedStoreError;
		public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static event Action<bool> OnRestoreTransactionsFinished;

		internal static void RaiseInitialized() { if (OnSoomlaStoreInitialized != null) OnSoomlaStoreInitialized(); }
		internal static void RaisePurchased(PurchasableVirtualItem item, string payload) { if (OnItemPurchased != null) OnItemPurchased(item, payload); }
		internal static void RaiseError(int code) { if (OnUnexpectedStoreError != null) OnUnexpectedStoreError(code); }
		internal static void RaiseCancelled(PurchasableVirtualItem item) { if (OnMarketPurchaseCancelled != null) OnMarketPurchaseCancelled(item); }
		internal static void RaiseRestoreFinished(bool success) { if (OnRestoreTransactionsFinished != null) OnRestoreTransactionsFinished(success); }
	}

	public static class SoomlaStore
	{
		private const int UNKNOWN_PRODUCT = 3;
		private static readonly HashSet<string> paidProducts = new HashSet<string>();

		/// <summary>Keeps the catalogue and reports ready a frame later.</summary>
		public static void Initialize(IStoreAssets assets)
		{
			StoreInfo.Goods = assets.GetGoods() ?? new VirtualGood[0];
			Engine.Post(StoreEvents.RaiseInitialized);
		}

		/// <summary>A frame later: purchased if the product is marked paid, else cancelled (unknown product: store error).</summary>
		public static void BuyMarketItem(string productId, string payload)
		{
			PurchasableVirtualItem item = StoreInfo.GetItemByProductId(productId);
			if (item == null) Engine.Post(() => StoreEvents.RaiseError(UNKNOWN_PRODUCT));
			else if (paidProducts.Contains(productId)) Engine.Post(() => StoreEvents.RaisePurchased(item, payload));
			else Engine.Post(() => StoreEvents.RaiseCancelled(item));
		}

		/// <summary>A frame later: reports each paid product as purchased, then the restore as
		/// finished, which fails if the network is gone by then.</summary>
		public static void RestoreTransactions()
		{
			Engine.Post(() =>
			{
				foreach (VirtualGood good in StoreInfo.Goods)
				{
					PurchaseWithMarket market = good.PurchaseType as PurchaseWithMarket;
					if (market != null && paidProducts.Contains(market.MarketItem.ProductId)) StoreEvents.RaisePurchased(good, "");
				}
				StoreEvents.RaiseRestoreFinished(Application.internetReachability != NetworkReachability.NotReachable);
			});
		}

		/// <summary>Only tests call this: marks a product as paid, as if the user had bought it.</summary>
		public static void TestMarkPaid(string productId)
		{
			paidProducts.Add(productId);
		}
	}

	public static class StoreInfo
	{
		internal static VirtualGood[] Goods = new VirtualGood[0];

		/// <summary>Returns null for an unknown id.</summary>
		public static VirtualItem GetItemByItemId(string itemId)
		{
			foreach (VirtualGood good in Goods)
			{
				if (good.ID == itemId) return good;
			}
			return null;
		}

		internal static PurchasableVirtualItem GetItemByProductId(string productId)
		{
			foreach (VirtualGood good in Goods)
			{
				PurchaseWithMarket market = good.PurchaseType as PurchaseWithMarket;
				if (market != null && market.MarketItem.ProductId == productId) return good;
			}
			return null;
		}
	}

	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualGood[] GetGoods();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public string ID;
		public string Name;
		public string Description;

		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ID = itemId;
		}
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) { }
	}

	/// <summary>A good bought once and kept forever.</summary>
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) { }
	}

	public abstract class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price)
		{
			MarketItem = new MarketItem(productId, price);
		}
	}

	public class MarketItem
	{
		public string ProductId;
		public double Price;
		public string MarketPriceAndCurrency;

		public MarketItem(string productId, double price)
		{
			ProductId = productId;
			Price = price;
			MarketPriceAndCurrency = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
		}
	}

	public class VirtualCurrency { }
	public class VirtualCurrencyPack { }
	public class VirtualCategory { }
}
