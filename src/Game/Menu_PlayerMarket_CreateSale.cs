/*
 * Logs an analytics hard-currency spend when the player buys an advertisement for a market sale.
 * The event's contexts are first stored through AnalyticDataManager and then read back into the
 * event.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
    public class Menu_PlayerMarket_CreateSale : RALREVAN.WB.Menu_PlayerMarket_CreateSale
    {
        /// <summary>
        /// Holds the most recently constructed instance, which the constructor sets and Get
        /// returns; the finalizer clears it only if no newer instance has replaced it.
        /// </summary>
        private static Menu_PlayerMarket_CreateSale s_instance;
        public Menu_PlayerMarket_CreateSale() { s_instance = this; }

		public static Menu_PlayerMarket_CreateSale Get
		{
			get
			{
				return s_instance;
			}
		}

		~Menu_PlayerMarket_CreateSale() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        protected override void LogEvent_AdPurchased(ResourceCollection pCost, string strResourceGivenAd)
        {
            AnalyticsManager.HardCurrencySpend pHardCurrencySpend = new AnalyticsManager.HardCurrencySpend();

            // Empty or null resource codes are logged as "NONE", so the secondary context never
            // ends in a bare colon.
            strResourceGivenAd = string.IsNullOrEmpty(strResourceGivenAd) ? "NONE" : strResourceGivenAd;

            AnalyticDataManager.Get.AssignLastActionData(
                "PurchasedAd",
                "SaleResource:<NAME>".Replace("<NAME>", strResourceGivenAd));

            // These read the values just assigned above, so AssignLastActionData must run first or
            // the event carries the previous action's contexts.
            pHardCurrencySpend.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
            pHardCurrencySpend.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;

            ResourceSpec pHardCurrencySpec = ResourceSpecManager.Get.GetResourceSpec("hc");

            pHardCurrencySpend.Currency_Name = pHardCurrencySpec.UniqueResourceCode;
            // The cost is logged as a negative spend, e.g. an ad costing 5 hc gives
            // Currency_Amount -5.
            pHardCurrencySpend.Currency_Amount = -pCost.GetResourceCount("hc");
            pHardCurrencySpend.Amount_Left = ResourceManager.Get.GetResourceCount("hc", true);

            AnalyticsManager.Get.LogEvent_HardCurrencySpend(pHardCurrencySpend);
        }
    }
}
