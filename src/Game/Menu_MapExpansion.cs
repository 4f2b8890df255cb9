/*
 * Supplies analytics for map expansion purchases. Each override first records the last action with
 * a context string, then fills in and logs an analytics event.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
    public class Menu_MapExpansion:RALREVAN.WB.Menu_MapExpansion
    {
        static private Menu_MapExpansion s_instance = null;

		public Menu_MapExpansion()
		{
			s_instance = this;
		}
		
		static public Menu_MapExpansion Get
		{
			get
			{
				return s_instance;
			}
		}
		
		~Menu_MapExpansion()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

        protected override void LogEvent_PurchasedExpansionResource(ResourceCollection pCost, string strResource)
		{
			ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec( strResource );
			// The "<NAME>" placeholder is replaced with the resource's unique code.
			AnalyticDataManager.Get.AssignLastActionData( "PurchasedExpansionResource", "Resource:<NAME>".Replace("<NAME>", pResourceSpec.UniqueResourceCode));

	        AnalyticsManager.HardCurrencySpend pData = new AnalyticsManager.HardCurrencySpend();
	        pData.Amount_Left = ResourceManager.Get.GetResourceCount("hc");
	        // The cost holds a positive count, so negating it logs the spend as a negative amount.
	        // A cost of 50 "hc" logs -50.
	        pData.Currency_Amount = -pCost.GetResourceCount("hc");
	        pData.Currency_Name = ResourceSpecManager.Get.GetResourceSpec("hc").UniqueResourceCode;
	        // The contexts are read after the last-action assignment made above.
	        pData.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
	        pData.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
            AnalyticsManager.Get.LogEvent_HardCurrencySpend(pData);
		}
		
		protected override void LogEvent_ExpandedLand( int iExpansionID, long lAlternateCostSpent )
		{
            AnalyticDataManager.Get.AssignLastActionData( "ExpandedLand", "ExpansionID:<VALUE>".Replace( "<VALUE>", iExpansionID.ToString() ) );

            AnalyticsManager.Land_Expansion_Purchased pData = new AnalyticsManager.Land_Expansion_Purchased();
            pData.Expansion_ID = iExpansionID;
            // The lifetime count is the action tracker's tally for "ExpandLand".
            pData.Num_Lifetime_Expansions = ActionTracker.Get.GetNumberOfTimesActionHasOccurred( "ExpandLand", false );
            pData.Spent_To_Complete = lAlternateCostSpent;
            AnalyticsManager.Get.LogEvent_LandExpansionPurchased(pData);
		}
    }
}
