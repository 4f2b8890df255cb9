/*
 * Tracks how far each inventory's storage has been upgraded and derives capacities, used space and
 * upgrade costs from the storage tuning data. Levels are kept in two PersistentData sets, one for
 * the home world and one for a visited world, and GetPersistentData picks between them by whether
 * the player is at home, unless the caller forces the home world. Initialize must run first so
 * that each tuned inventory has a level entry, because capacity and cost read levels through the
 * dictionary indexer, which throws on a missing key. Used space is cached until
 * Notify_ResourcesChanged, the resource lists per inventory are cached until Notify_LevelUp, and
 * only home-world levels are written to the restore code.
 */
using System;
using System.Collections.Generic;

using Google.Protobuf;

namespace RALREVAN.WB
{
    public class StorageCapacityManager : GameComponent
    {
        static StorageCapacityManager s_instance;

        private PersistentData m_pData_HomeWorld = new PersistentData();
        /// <summary>
        /// Holds the levels of the world being visited, kept apart so that upgrades and restores
        /// made while visiting change this set and not the home set.
        /// </summary>
        private PersistentData m_pData_Visitee = new PersistentData();

        /// <summary>
        /// One used-space cache per world; Notify_ResourcesChanged clears both together.
        /// </summary>
        private Dictionary<int, int> m_dct_iInventoryID_to_iUsedSpace = new Dictionary<int, int>(RALREVAN.Util.ValueComparers.s_IntCompare);
        private Dictionary<int, int> m_dct_iInventoryID_to_iUsedSpace_Visitee = new Dictionary<int, int>(RALREVAN.Util.ValueComparers.s_IntCompare);
        /// <summary>
        /// Maps an inventory ID to the resource codes stored in it; RefreshResourceSpecs builds it
        /// when it is first needed, and Notify_LevelUp clears it.
        /// </summary>
        private Dictionary<int, List<string>> m_dct_iInventoryID_to_lst_strResourceCode = new Dictionary< int, List<string> >(RALREVAN.Util.ValueComparers.s_IntCompare);

        public StorageCapacityManager() { s_instance = this; }
        public static StorageCapacityManager Get { get { return s_instance; } }
        ~StorageCapacityManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        public void Initialize() {
            if(JSONData.Get.Tuning_WB.Storage != null)
            {
                foreach(System.Collections.Generic.KeyValuePair<string, JSON_Tuning_WB.Tuning_Storage> pEntry in JSONData.Get.Tuning_WB.Storage)
                {
                    // Every tuned inventory starts at level 0 in both worlds; a second call would
                    // throw on Add because the keys already exist.
                    m_pData_HomeWorld.m_dct_iInventoryID_to_iLevel.Add(RALREVAN.Util.Math.ConvertToInt(pEntry.Key), 0);
                    m_pData_Visitee.m_dct_iInventoryID_to_iLevel.Add(RALREVAN.Util.Math.ConvertToInt(pEntry.Key), 0);
                }
            }
        }

		public void WriteToRestoreCode(IMessage pMessage, int iMode) {
            switch(iMode) {
                // Only the full mode writes, and only home-world levels are saved, as parallel
                // key and value lists.
                case (int)RestoreCodeMode.Full:
                {
                    ResourcesContextData pContext = pMessage as ResourcesContextData;
                    StorageCapacityManagerData pData = new StorageCapacityManagerData();
                    // Keys and values go into two parallel lists in the same order, which
                    // ReadFromRestoreCode pairs back up by index.
                    foreach(KeyValuePair<int, int> pLevelEntry in m_pData_HomeWorld.m_dct_iInventoryID_to_iLevel) {
                        pData.InventoryIDToLevelKeys.Add(pLevelEntry.Key);
                        pData.InventoryIDToLevelValues.Add(pLevelEntry.Value);
                    }
                    // Stored as serialized bytes inside the resources context message.
                    pContext.StorageCapacityManagerData = pData.ToByteString();
                } break;
            }
        }

		public void ReadFromRestoreCode(IMessage pMessage, int iMode) {
            // Lean mode reads nothing.
            if(iMode == (int)RestoreCodeMode.Lean) {
                return;
            }

            ResourcesContextData pContext = pMessage as ResourcesContextData;
            StorageCapacityManagerData pData = new StorageCapacityManagerData();
            pData.MergeFrom(pContext.StorageCapacityManagerData);
            // Keys and values are paired by index; the indexer assignment adds any ID that is
            // missing from the map.
            for(int i = 0; i < pData.InventoryIDToLevelKeys.Count; ++i) {
                int iInventoryID = pData.InventoryIDToLevelKeys[i];
                int iLevel = pData.InventoryIDToLevelValues[i];
                CheckID(iInventoryID);
                // Written into the current world's set, which is the visitee set when the player
                // is not at home.
                GetPersistentData().m_dct_iInventoryID_to_iLevel[iInventoryID] = iLevel;
            }
        }

        public void Notify_ResourcesChanged()
        {
            // Both caches are dropped, so the next GetCurrentUsedSpace recounts from the resource
            // collection.
            m_dct_iInventoryID_to_iUsedSpace.Clear();
            m_dct_iInventoryID_to_iUsedSpace_Visitee.Clear();
        }
        public void Notify_LevelUp()
        {
            // Forces RefreshResourceSpecs on the next used-space query, so resources unlocked at
            // the new xp level are included.
            m_dct_iInventoryID_to_lst_strResourceCode.Clear();
        }

        public int GetMaxCapacity(int iInventoryID, bool bAlwaysHomeWorld=false)
        {
            CheckID(iInventoryID);

            JSON_Tuning_WB.Tuning_Storage pTuning = JSONData.Get.Tuning_WB.Storage[iInventoryID.ToString()];
            int iMaxCapacity = pTuning.InitialCapacity;

            // For example, InitialCapacity 50, an increase of 25 and level 2 give 50 + 2 × 25 =
            // 100.
            iMaxCapacity += (GetPersistentData(bAlwaysHomeWorld).m_dct_iInventoryID_to_iLevel[iInventoryID] * pTuning.CapacityIncreaseWithEachUpgrade);

            return iMaxCapacity;
        }

		/// <summary>
		/// Cached per inventory until Notify_ResourcesChanged. Home-world and visitee values are
		/// cached separately, chosen the same way as the persistent data.
		/// </summary>
		public int GetCurrentUsedSpace( int iInventoryID, bool bAlwaysHomeWorld = false ) {
            // Choosing the cache by the returned set keeps it in step with whichever world
            // GetPersistentData picks.
            Dictionary<int, int> dct_iUsedSpace = (GetPersistentData(bAlwaysHomeWorld) == m_pData_Visitee) ? m_dct_iInventoryID_to_iUsedSpace_Visitee : m_dct_iInventoryID_to_iUsedSpace;
            {
                int iUsedSpace;
                if(dct_iUsedSpace.TryGetValue(iInventoryID, out iUsedSpace)) {
                    return iUsedSpace;
                }
            }

            // An empty map means the lists were cleared or have not been built yet.
            if(m_dct_iInventoryID_to_lst_strResourceCode.Count == 0) {
                RefreshResourceSpecs();
            }

            long iTotalUsedSpace = 0;
            List<string> lst_strResourceCodes = m_dct_iInventoryID_to_lst_strResourceCode.TryGetValueOrReturnDefault(iInventoryID);
            if(lst_strResourceCodes != null) {
                ResourceCollection pCollection = ResourceManager.Get.GetFullResourceCollection(bAlwaysHomeWorld);
                foreach(string strResourceCode in lst_strResourceCodes) {
                    // Summed in a long across every resource code mapped to this inventory.
                    iTotalUsedSpace += pCollection.GetResourceCount(strResourceCode);
                }
            }

            int iUsedSpace_NoOverflows = (int)iTotalUsedSpace;

            // Cached even when the inventory has no mapped codes, in which case the stored value
            // is 0.
            dct_iUsedSpace[iInventoryID] = iUsedSpace_NoOverflows;

            return iUsedSpace_NoOverflows;
        }

		public int GetNextMaxCapacity( int iInventoryID ) {
            // Uses the current world's level with no home-world override; for example, capacity
            // 100 and an increase of 25 give 125.
            int iMaxCapacity = GetMaxCapacity( iInventoryID );
            iMaxCapacity += JSONData.Get.Tuning_WB.Storage[iInventoryID.ToString()].CapacityIncreaseWithEachUpgrade;
            return iMaxCapacity;
        }

        public ResourceCollection GetCostToUpgrade(int iInventoryID)
        {
            CheckID(iInventoryID);

            JSON_Tuning_WB.Tuning_Storage pTuning = JSONData.Get.Tuning_WB.Storage[iInventoryID.ToString()];

            ResourceCollection pCost = new ResourceCollection();

            int iCostPerResourceType = pTuning.AmountOfEachResourceNeededForFirstUpgrade;
            // For example, a first-upgrade amount of 10, an additional amount of 5 and level 2
            // give 10 + 2 × 5 = 20 of each required type.
            iCostPerResourceType += (GetPersistentData().m_dct_iInventoryID_to_iLevel[iInventoryID] * pTuning.AmountOfEachResourceNeededForEachAdditionalUpgrade);

            foreach(string strResourceType in pTuning.ResourceTypesRequiredForUpgrade) {
                // Stored negated, so each required type holds -20 in that example.
                pCost.SetResourceCount( strResourceType, -iCostPerResourceType);
            }

            return pCost;
        }

        public void Upgrade(int iInventoryID)
        {
            CheckID(iInventoryID);

            Dictionary<int, int> dct_iLevel = GetPersistentData().m_dct_iInventoryID_to_iLevel;
            // Raises the level in the current world's set, so while visiting it is the visitee
            // level that grows.
            ++dct_iLevel[iInventoryID];

            // Reports the capacity at the new level; bAlwaysHomeWorld is false, so it reads the
            // same set that was just changed.
            MetricsManager.Get.Notify_UpgradedStorage(iInventoryID, GetMaxCapacity(iInventoryID, false));

			// The action name carries the inventory ID, for example UpgradeInventory_3.
			EventHandler.Get.Notify_ActionOccurred("UpgradeInventory_" + iInventoryID, 1, false, false);

            // Requests a save of the resources context.
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Resources);
        }

        public int GetCurrentStorageLevel(int iInventoryID, bool bAlwaysHomeWorld=false)
        {
            return GetPersistentData(bAlwaysHomeWorld).m_dct_iInventoryID_to_iLevel.TryGetValueOrReturnDefault(iInventoryID);
        }

        private void CheckID(int iInventoryID)
        {
        }

        private PersistentData GetPersistentData(bool bAlwaysHomeWorld=false)
        {
            // Visiting another world with bAlwaysHomeWorld false returns the visitee set; at home,
            // or with the flag set, it returns the home set.
            return (!GameLogic.Get.IsInHomeWorld() && !bAlwaysHomeWorld) ? m_pData_Visitee : m_pData_HomeWorld;
        }

        private void RefreshResourceSpecs()
        {
            // Only resources whose ItemLevel is at or below the player's xp level are counted.
            int iCurrentLevel = LevelManager.Get.GetLevel("xp", false);

            m_dct_iInventoryID_to_lst_strResourceCode.Clear();
            int iNumSpecs = ResourceSpecManager.Get.GetNumResourceSpecs();
            for(int i = 0; i < iNumSpecs; ++i)
            {
                ResourceSpec pSpec = ResourceSpecManager.Get.GetResourceSpec(i);
                
                // Specs with a negative InventoryID belong to no inventory and are skipped.
                if(pSpec.InventoryID >= 0 && pSpec.ItemLevel <= iCurrentLevel)
                {
                    m_dct_iInventoryID_to_lst_strResourceCode.TryGetValueOrInsertAndReturnNew(pSpec.InventoryID).Add(pSpec.UniqueResourceCode);
                }
            }
        }

        /// <summary>
        /// One world's storage levels, keyed by inventory ID.
        /// </summary>
        class PersistentData {
            public Dictionary<int, int> m_dct_iInventoryID_to_iLevel = new Dictionary<int, int>(RALREVAN.Util.ValueComparers.s_IntCompare);

            public PersistentData() {}
        }
    }//end class
}//end namespace
