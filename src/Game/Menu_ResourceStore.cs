/*
 * Logs analytics for resource-store in-app purchases. Successful purchases and cheat purchases
 * produce events with the same fields, filled the same way from the product, the granted resource,
 * the A/B group list, the player's level and the net price.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.MTX;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
    public class Menu_ResourceStore : RALREVAN.WB.Menu_ResourceStore
    {
        private static Menu_ResourceStore s_instance;
        public Menu_ResourceStore() { s_instance = this; }

        public static Menu_ResourceStore Get
		{
			get
			{
				return s_instance;
			}
		}

		~Menu_ResourceStore() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        /// <summary>
        /// The event type is named by the resource spec's UniqueResourceCode, and the product's ID
        /// and title identify the store item.
        /// </summary>
        protected override void LogEvent_IAPSuccess(MTXProduct pProduct, string strResourceType, int iResourceQuantity, string strPrimaryContext, string strSecondaryContext)
        {
            ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec(strResourceType);

            AnalyticsManager.IAP_Success pIAPSuccess = new AnalyticsManager.IAP_Success();
            pIAPSuccess.IAP_ID = pProduct.ProductId;
            pIAPSuccess.AB_Test = InputFileManager.Get.ABGroupList;
            pIAPSuccess.Item_Amount = iResourceQuantity;
            // The earlier balance is computed by subtracting the granted quantity from the current
            // count. For example, a balance of 120 after a grant of 100 gives 20, which is right
            // only if the grant has already been credited.
            pIAPSuccess.Item_Previous_Amount = ResourceManager.Get.GetResourceCount(strResourceType, false) - iResourceQuantity;
            pIAPSuccess.ItemName = pProduct.Title;
            pIAPSuccess.ItemType = pResourceSpec.UniqueResourceCode;
            pIAPSuccess.PlayerLevel = RALREVAN.WB.LevelManager.Get.GetLevel("xp", true);
            pIAPSuccess.Primary_Context = strPrimaryContext;
            pIAPSuccess.Secondary_Context = strSecondaryContext;
            // Value is the product price in US cents as returned by
            // GetProductPriceInUSCents_PostCut.
            pIAPSuccess.Value = GetProductPriceInUSCents_PostCut(pProduct);
            AnalyticsManager.Get.LogEvent_IAPSuccess(pIAPSuccess);
        }

        /// <summary>
        /// Fills the same fields as LogEvent_IAPSuccess but sends them through the cheat event.
        /// </summary>
        protected override void LogEvent_IAPCheat(MTXProduct pProduct, string strResourceType, int iResourceQuantity, string strPrimaryContext, string strSecondaryContext)
        {
            ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec(strResourceType);

            AnalyticsManager.IAP_Cheat pIAPCheat = new AnalyticsManager.IAP_Cheat();
            pIAPCheat.IAP_ID = pProduct.ProductId;
            pIAPCheat.AB_Test = InputFileManager.Get.ABGroupList;
            pIAPCheat.Item_Amount = iResourceQuantity;
            pIAPCheat.Item_Previous_Amount = ResourceManager.Get.GetResourceCount(strResourceType, false) - iResourceQuantity;
            pIAPCheat.ItemName = pProduct.Title;
            pIAPCheat.ItemType = pResourceSpec.UniqueResourceCode;
            pIAPCheat.PlayerLevel = RALREVAN.WB.LevelManager.Get.GetLevel("xp", true);
            pIAPCheat.Primary_Context = strPrimaryContext;
            pIAPCheat.Secondary_Context = strSecondaryContext;
            pIAPCheat.Value = GetProductPriceInUSCents_PostCut(pProduct);
            AnalyticsManager.Get.LogEvent_IAPCheat(pIAPCheat);
        }
    }
}
