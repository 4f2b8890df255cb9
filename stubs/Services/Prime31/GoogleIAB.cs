// Stands in for Prime31's Google Play billing plugin: a store that answers unpaid; only a test's own call hands in a purchase.
using System;
using System.Collections.Generic;
using StandIns;

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
		public string developerPayload;
		public string originalJson;
		public string signature;
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string title;
		public string description;
		public string price;
		public long priceAmountMicros;
		public string priceCurrencyCode;
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> lst_pPurchases, List<GoogleSkuInfo> lst_pSkus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(lst_pPurchases, lst_pSkus); }
		internal static void RaisePurchaseSucceeded(GooglePurchase pPurchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(pPurchase); }
		internal static void RaisePurchaseFailed(string strError, int iResponse) { if (purchaseFailedEvent != null) purchaseFailedEvent(strError, iResponse); }
		internal static void RaiseConsumePurchaseSucceeded(GooglePurchase pPurchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(pPurchase); }
		internal static void RaiseConsumePurchaseFailed(string strError) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(strError); }
	}

	/// <summary>
	/// The store knows no products and takes no payment: a purchase fails as not paid, the catalog
	/// is empty and nothing is owned, unless a test hands in products and purchases through the
	/// TestOnly_ methods. Answers come on a later frame through GoogleIABManager's events.
	/// </summary>
	public static class GoogleIAB
	{
		/// <summary>The response code of a purchase that was not paid.</summary>
		public const int c_iNotPaid = -1;

		private static readonly List<GoogleSkuInfo> s_lst_pSkus = new List<GoogleSkuInfo>();
		private static readonly HashSet<string> s_set_strPaidProductIds = new HashSet<string>();
		private static readonly List<GooglePurchase> s_lst_pOwned = new List<GooglePurchase>();

		public static void setAutoVerifySignatures(bool shouldVerify)
		{
			ServiceLog.Report("GoogleIAB", "auto verify signatures " + shouldVerify);
		}

		public static void init(string publicKey)
		{
			ServiceLog.Report("GoogleIAB", "init");
			P31Device.Answer(GoogleIABManager.RaiseBillingSupported);
		}

		/// <summary>
		/// Answers with the purchases owned and the products asked for that the store knows; null
		/// asks for the owned purchases only.
		/// </summary>
		public static void queryInventory(string[] skus)
		{
			ServiceLog.Report("GoogleIAB", "query inventory" + ((skus != null) ? " for " + string.Join(", ", skus) : string.Empty));
			List<GooglePurchase> lst_pPurchases = new List<GooglePurchase>(s_lst_pOwned);
			List<GoogleSkuInfo> lst_pSkus = new List<GoogleSkuInfo>();
			if (skus != null)
			{
				lst_pSkus = s_lst_pSkus.FindAll(pSku => Array.IndexOf(skus, pSku.productId) >= 0);
			}
			P31Device.Answer(() => GoogleIABManager.RaiseQueryInventorySucceeded(lst_pPurchases, lst_pSkus));
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			if (!s_set_strPaidProductIds.Remove(sku))
			{
				ServiceLog.Report("GoogleIAB", "purchase " + sku + ": not paid");
				P31Device.Answer(() => GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " was not paid", c_iNotPaid));
				return;
			}

			ServiceLog.Report("GoogleIAB", "purchase " + sku + ": paid");
			GooglePurchase pPurchase = new GooglePurchase();
			pPurchase.productId = sku;
			pPurchase.developerPayload = developerPayload;
			pPurchase.originalJson = "{\"productId\":" + System.Text.Json.JsonSerializer.Serialize(sku) + ",\"developerPayload\":" + System.Text.Json.JsonSerializer.Serialize(developerPayload) + "}";
			pPurchase.signature = string.Empty;
			s_lst_pOwned.Add(pPurchase);
			P31Device.Answer(() => GoogleIABManager.RaisePurchaseSucceeded(pPurchase));
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase pPurchase = s_lst_pOwned.Find(p => p.productId == sku);
			if (pPurchase == null)
			{
				ServiceLog.Report("GoogleIAB", "consume " + sku + ": not owned");
				P31Device.Answer(() => GoogleIABManager.RaiseConsumePurchaseFailed(sku + " is not owned"));
				return;
			}

			ServiceLog.Report("GoogleIAB", "consume " + sku);
			s_lst_pOwned.Remove(pPurchase);
			P31Device.Answer(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(pPurchase));
		}

		/// <summary>
		/// For tests only: puts a product on sale in the store.
		/// </summary>
		public static void TestOnly_AddProduct(GoogleSkuInfo pSku)
		{
			s_lst_pSkus.Add(pSku);
		}

		/// <summary>
		/// For tests only: the next purchase of this product is paid.
		/// </summary>
		public static void TestOnly_HandInPurchase(string strProductId)
		{
			s_set_strPaidProductIds.Add(strProductId);
		}
	}
}
