/*
 * Adds a static accessor to the most recently constructed instance and, during global parameter
 * setup, stores three per-player weight contexts under fixed keys after the base setup runs.
 */
using UnityEngine;

namespace Game
{
    public class EconomyManager : RALREVAN.WB.EconomyManager
    {
        static EconomyManager s_instance = null;
        public EconomyManager()
        {
            s_instance = this;
        }
        ~EconomyManager()
        {
            // Clears the static reference only if no newer instance has replaced it in the
            // meantime.
            if (ReferenceEquals(s_instance, this))
                s_instance = null;
        }

        public static EconomyManager Get
        {
            get
            {
                return s_instance;
            }
        }

        public override void InitializeGlobalParameters()
        {
            // PerPlayerDataManager.Get must already be non-null here, or the three property reads
            // below throw.
            base.InitializeGlobalParameters();

            // inject data for when the player save has been retrieved ...
            // ... from server/SANDBOX and such.
            SetGlobalParameter("DEPOTUPGRADEITEMS",PerPlayerDataManager.Get.DepotUpgradeItemWeightContext);
            SetGlobalParameter("WAREHOUSEUPGRADEITEMS",PerPlayerDataManager.Get.WarehouseUpgradeItemWeightContext);
            SetGlobalParameter("LANDEXPANSIONITEMS",PerPlayerDataManager.Get.LandExpansionItemWeightContext);
        }
    }
}
