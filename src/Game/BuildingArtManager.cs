/*
 * Adds one behavior to the base art manager: logging a hard-currency spend when building art is
 * bought. The latest constructed instance is exposed through Get.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
    /// <summary>
    /// Custom BuildingArtManager for the game.
    /// </summary>
    public class BuildingArtManager : RALREVAN.WB.BuildingArtManager
    {
        private static BuildingArtManager s_instance;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BuildingArtManager() : base()
        {
            s_instance = this;
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static BuildingArtManager() { }

        /// <summary>
        /// Returns a reference to the singleton instance of this class.
        /// </summary>
        public static BuildingArtManager Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BuildingArtManager()
        {
            // Clears the static reference only if no newer instance has replaced it.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #region Protected Methods

        /// <summary>
        /// Records the purchase as the last action first, so the spend event built below picks up
        /// that action's contexts.
        /// </summary>
        protected override void LogEvent_PurchasedBuildingArt( ResourceCollection pCost, string strUniqueBuildingCode )
        {
            // The template's <NAME> is replaced by the building code, so a code "Cafe" becomes
            // "Building:Cafe".
            AnalyticDataManager.Get.AssignLastActionData( "PurchasedPaintJob", "Building:<NAME>".Replace( "<NAME>", strUniqueBuildingCode ) );

            AnalyticsManager.HardCurrencySpend pHCSpend = new AnalyticsManager.HardCurrencySpend();
            pHCSpend.Amount_Left = ResourceManager.Get.GetResourceCount( "hc", false );
            // Negated so that spending shows as a negative amount; a cost of 25 hc logs -25.
            pHCSpend.Currency_Amount = -pCost.GetResourceCount( "hc" );
            pHCSpend.Currency_Name = ResourceSpecManager.Get.GetResourceSpec( "hc" ).UniqueResourceCode;
            pHCSpend.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
            pHCSpend.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
            AnalyticsManager.Get.LogEvent_HardCurrencySpend( pHCSpend );
        }
        #endregion Protected Methods
    }
}
