/*
 * Singleton whose virtual notifications for cleared clearables, unlocked expansion zones, storage
 * upgrades, harvested production goods and created sales each do nothing here; a derived manager
 * overrides the ones it needs.
 */
namespace RALREVAN.WB
{
    public class MetricsManager : GameComponent
    {
        /// <summary>
        /// The newest instance becomes Get's result; the finalizer resets it only while it is still
        /// that instance.
        /// </summary>
        public MetricsManager()
        {
            s_instance = this;
        }

        static MetricsManager()
        {
        }

        public static RALREVAN.WB.MetricsManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~MetricsManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        virtual public void Notify_ClearedClearable(WorldObject pClearable, ResourceCollection pReward)
        {
        }

        virtual public void Notify_UnlockedExpansionZone(int iZoneID, ResourceCollection pReward)
        {
        }

        virtual public void Notify_UpgradedStorage(int iStorageID, int iNewStorageAmount)
        {
        }

        virtual public void Notify_HarvestedProductionGood(RALREVAN.WB.BuildingObject pBuildingObject, ResourceCollection pGoodAndBonusReward)
        {
        }

        virtual public void Notify_CreatedSale(string strResource, int iQuantity)
        {
        }

        private static RALREVAN.WB.MetricsManager s_instance = null;
    }
}
