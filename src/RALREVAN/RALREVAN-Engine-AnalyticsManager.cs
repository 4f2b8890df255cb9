/*
 * Holds shared string constants for analytics: event names, parameter keys for purchase and device
 * details, and the product-type values reported with purchases.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using SimpleJSON;


namespace RALREVAN {
	/// <summary>
	/// Names of analytics events.
	/// </summary>
	public class AnalyticsEvents {
		
		public const string Session_Start = "SESSION_START";

		public const string MTXProductPurchased = "MTXProductPurchased";
	}

	/// <summary>
	/// Parameter names sent with events; the purchase keys are used with MTXProductPurchased.
	/// </summary>
	public class AnalyticsKeys {
	
		public const string MTXProductPurchased_ProductType = "ProductType";
		public const string MTXProductPurchased_Quantity = "Quantity";
		public const string MTXProductPurchased_Tier = "Tier";

		public const string MTXProductPurchased_Amount = "IAP_AMOUNT";
		public const string MTXProductPurchased_Count = "IAP_COUNT";

		public const string MTXProductPurchased_PrimaryContext = "PrimaryContext";
		public const string MTXProductPurchased_SecondaryContext = "SecondaryContext";

		public const string DEVICE_MODEL = "DEVICE_MODEL";
		public const string DEVICE_TYPE = "DEVICE_TYPE";

		public const string OS = "OS";
		public const string OS_VERSION = "OS_VERSION";

		public const string GRAPHICS_DEVICE_VERSION = "GRAPHICS_DEVICE_VERSION";

		public const string BUNDLE_ID = "BUNDLE_ID";

		public const string API_HOST = "API_HOST";
	}

	/// <summary>
	/// Allowed values for the MTXProductPurchased_ProductType key.
	/// </summary>
	public class AnalyticsValues {
		public const string MTXProductPurchased_ProductType_SoftCurrency = "SoftCurrency";
		public const string MTXProductPurchased_ProductType_HardCurrency = "HardCurrency";
		public const string MTXProductPurchased_ProductType_MediumCurrency = "MediumCurrency";
	}
	
}
