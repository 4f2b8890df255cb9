// Stands in for Prime31's Google Play billing plugin: a store that answers unpaid.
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
		internal static void RaisePurchaseFailed(string strError, int iResponse) { if (purchaseFailedEvent != null) purchaseFailedEvent(strError, iResponse); }
		internal static void RaiseConsumePurchaseFailed(string strError) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(strError); }
	}

	/// <summary>
	/// The store takes no payment: a purchase fails as not paid and nothing is owned; the catalog
	/// lists the products asked for, by their ids, with no price. Answers come on a later frame
	/// through GoogleIABManager's events.
	/// </summary>
	public static class GoogleIAB
	{
		/// <summary>The response code of a purchase that was not paid.</summary>
		public const int c_iNotPaid = -1;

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
		/// Answers that nothing is owned, and lists each product asked for under its id (a listing
		/// is no payment).
		/// </summary>
		public static void queryInventory(string[] skus)
		{
			ServiceLog.Report("GoogleIAB", "query inventory" + ((skus != null) ? " for " + string.Join(", ", skus) : string.Empty));
			List<GoogleSkuInfo> lst_pSkus = new List<GoogleSkuInfo>();
			foreach (string strSku in skus ?? new string[0])
				lst_pSkus.Add(new GoogleSkuInfo { productId = strSku, title = strSku, description = string.Empty, price = string.Empty, priceCurrencyCode = string.Empty });
			P31Device.Answer(() => GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), lst_pSkus));
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			ServiceLog.Report("GoogleIAB", "purchase " + sku + " (payload " + developerPayload + "): not paid");
			P31Device.Answer(() => GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " was not paid", c_iNotPaid));
		}

		public static void consumeProduct(string sku)
		{
			ServiceLog.Report("GoogleIAB", "consume " + sku + ": not owned");
			P31Device.Answer(() => GoogleIABManager.RaiseConsumePurchaseFailed(sku + " is not owned"));
		}
	}
}
