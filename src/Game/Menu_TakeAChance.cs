/*
 * Extends the base take-a-chance menu: buying another scratch without enough currency opens the
 * resource store for the cost's resource, and spending on an extra scratch is logged as a
 * hard-currency spend event. Accepting a reward raises the "OpenChanceEnvelopes" action, and the
 * post-doober delay is reported as already done.
 */
using System;
using RALREVAN;
using RALREVAN.WB;

namespace Game
{
	public class Menu_TakeAChance : Dalvatia.Menu_TakeAChance
	{
		public static Menu_TakeAChance Get
		{
			get
			{
				return s_instance;
			}
		}

		public Menu_TakeAChance()
		{
			s_instance = this;
		}

		~Menu_TakeAChance()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		protected override void ShowResourceStore(ResourceCollection pScratchAgainCost)
		{
			// GetOnlyResource picks the cost's resource, so the store opens on that currency with
			// the "AdditionalChanceScratcher" context.
			RALREVAN.WB.Menu_ResourceStore.Get.Create(pScratchAgainCost.GetOnlyResource(), "AdditionalChanceScratcher", null, true);
		}

		protected override bool IsPostDooberDelayComplete()
		{
			// Returning true means the base never waits for a post-doober delay.
			return true;
		}

		protected override void LogEvent_PurchasedExtraScratch(ResourceCollection pCost)
		{
			// The last-action contexts are set first because the event copies them from
			// AnalyticDataManager a few lines later.
			AnalyticDataManager.Get.AssignLastActionData("PurchasedExtraScratch", "PurchasedExtraScratch");
			AnalyticsManager.HardCurrencySpend pEvent = default(AnalyticsManager.HardCurrencySpend);
			// Amount_Left is the "hc" balance read when the event is logged.
			pEvent.Amount_Left = ResourceManager.Get.GetResourceCount("hc", false);
			// The spend is logged as a negative amount: a cost of 50 "hc" is recorded as -50.
			pEvent.Currency_Amount = (long)(-pCost.GetResourceCount("hc"));
			pEvent.Currency_Name = ResourceSpecManager.Get.GetResourceSpec("hc").UniqueResourceCode;
			pEvent.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
			pEvent.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
			AnalyticsManager.Get.LogEvent_HardCurrencySpend(pEvent);
		}

		protected override void Notify_RewardAccepted()
		{
			EventHandler.Get.Notify_ActionOccurred("OpenChanceEnvelopes", 1L, false, false);
		}

		private static Menu_TakeAChance s_instance;
	}
}
