/*
 * Builds order slots from a configuration table, links each slot to one upgradeable building, and
 * keeps those links current as the world changes. Initialize must run first: it creates the type
 * specs and their empty slot lists, which every later lookup indexes without checking.
 * InitializeForWorld, level-ups and building notifications all call UpdateOrderTypes.
 * UpdateOrderTypes tops up each type's slots to its current available amount and assigns a
 * building to any slot that has none or has lost its building. Two structures must stay in sync:
 * the per-type slot lists and the reverse index from building instance id to slot. Any change to
 * either one requests a save of the Misc context.
 */
using System.Collections.Generic;

using Google.Protobuf;

using RALREVAN.Util;

using UnityEngine;

namespace RALREVAN.WB
{
    /// <summary>
    /// Works as a singleton reached through Get. The constructor publishes the newest instance, so
    /// whichever instance was constructed last is the one Get returns.
    /// </summary>
    public class BuildingOrderManager : GameComponent
    {
        /// <summary>
        /// Holds one spec per type id. It is filled only by Initialize and survives Shutdown.
        /// </summary>
        Dictionary<string, BuildingOrderTypeSpec> m_dct_strTypeID_to_pSpec = new Dictionary<string, BuildingOrderTypeSpec>();
        /// <summary>
        /// Holds the live slots for each type id, with the same keys as the spec map. Shutdown
        /// empties the lists but keeps the keys, so later indexing by type id still works.
        /// </summary>
        Dictionary<string, List<BuildingOrderType>> m_dct_strTypeID_to_lst_pOrderTypes = new Dictionary<string, List<BuildingOrderType>>();
        /// <summary>
        /// Reverse index from building instance id to slot. Because Dictionary.Add throws on a
        /// duplicate key, a building can be linked to at most one slot at a time.
        /// </summary>
        Dictionary<int, BuildingOrderType> m_dct_iBuildingInstanceID_to_pOrderType = new Dictionary<int, BuildingOrderType>(ValueComparers.s_IntCompare);
        /// <summary>
        /// Ordered ascending by priority number, which sets the order UpdateOrderTypes serves the
        /// types in. A second type with an equal priority makes the Add in Initialize throw.
        /// </summary>
        SortedDictionary<int, string> m_sdct_iPriority_to_strTypeID = new SortedDictionary<int, string>();

        /// <summary>
        /// Starts true, so the world notifications do nothing until InitializeForWorld clears it.
        /// </summary>
        private bool m_bShutdown = true;

        public static BuildingOrderManager Get { get { return s_instance; } }

        static BuildingOrderManager s_instance = null;
        public BuildingOrderManager()
        {
            s_instance = this;
        }

        ~BuildingOrderManager()
        {
            // Clears the static only if it still points at this instance, so a newer instance
            // stays reachable.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Reads the "Default" table row by row. A row with a Type ID starts a new spec. Every row,
        /// including that one, adds its level and amount data to the most recent spec. Rows before
        /// the first Type ID are ignored, and a repeated Type ID throws.
        /// </summary>
        public virtual void Initialize(Dictionary<string, List<Dictionary<string, string>>> csvProperties)
        {
            var lst_pProperties = csvProperties["Default"];

            BuildingOrderTypeSpec pTypeSpec = null;
            for (int p = 0; p < lst_pProperties.Count; ++p)
            {
                var dct_propertiesThisRow = lst_pProperties[p];

                string strTypeID = dct_propertiesThisRow.GetString_Optional("Type ID");
                if (!string.IsNullOrEmpty(strTypeID))
                {
                    pTypeSpec = new BuildingOrderTypeSpec(dct_propertiesThisRow);
                    m_dct_strTypeID_to_pSpec.Add(strTypeID, pTypeSpec);

                    m_dct_strTypeID_to_lst_pOrderTypes.Add(strTypeID, new List<BuildingOrderType>());

                    int iPriority = dct_propertiesThisRow.GetInt("Priority");
                    m_sdct_iPriority_to_strTypeID.Add(iPriority, strTypeID);
                }

                if (pTypeSpec != null)
                {
                    pTypeSpec.AddLevelAndAmountDataFromRow(dct_propertiesThisRow);
                }
            }
        }

        public void InitializeForWorld()
        {
            // The flag is cleared before the update so that notifications fired during it are
            // handled.
            m_bShutdown = false;
            UpdateOrderTypes();
        }

        public void Shutdown()
        {
            m_bShutdown = true;
            foreach (var kvp in m_dct_strTypeID_to_lst_pOrderTypes)
            {
                kvp.Value.Clear();
            }
            m_dct_iBuildingInstanceID_to_pOrderType.Clear();
        }

        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // In Lean mode nothing is written, and the Misc message's field keeps whatever it held
            // before.
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }

            var pMiscData = pMessage as MiscContextData;

            var pManagerData = new BuildingOrderManagerData();
            foreach (var kvp in m_dct_strTypeID_to_lst_pOrderTypes)
            {
                for (int j = 0; j < kvp.Value.Count; ++j)
                {
                    // Each slot serializes itself. Slots are written grouped by type id, in the
                    // dictionary's enumeration order.
                    var pData = kvp.Value[j].WriteData(iMode);
                    pManagerData.BuildingOrderTypes.Add(pData);
                }
            }

            pMiscData.BuildingOrderManagerData = pManagerData.ToByteString();
        }

        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }

            MiscContextData pMiscData = pMessage as MiscContextData;

            BuildingOrderManagerData pManagerData = new BuildingOrderManagerData();
            pManagerData.MergeFrom(pMiscData.BuildingOrderManagerData);

            for (int j = 0; j < pManagerData.BuildingOrderTypes.Count; ++j)
            {
                var pOrderType = CreateOrderType(pManagerData.BuildingOrderTypes[j]);

                // Appends to the existing lists without clearing them, so it expects empty lists,
                // as after Initialize or Shutdown. The spec's type id must also exist in the
                // table.
                m_dct_strTypeID_to_lst_pOrderTypes[pOrderType.Spec.TypeID].Add(pOrderType);
                // Only slots with a building enter the reverse index. Unassigned slots are given
                // one by the next UpdateOrderTypes.
                if (pOrderType.HasBuildingSet())
                {
                    m_dct_iBuildingInstanceID_to_pOrderType.Add(pOrderType.BuildingInstanceID, pOrderType);
                }
            }
        }

        /// <summary>
        /// A level-up can raise each spec's available amount, so the slots are recounted.
        /// </summary>
        public void Notify_LevelUp()
        {
            UpdateOrderTypes();
        }

        public void Notify_WorldObjectAdded(BuildingObject pBuildingObject)
        {
            if (m_bShutdown)
            {
                return;
            }

            // Buildings that cannot upgrade can never hold an order, so adding one changes
            // nothing.
            if (pBuildingObject.CanUpgrade())
            {
                UpdateOrderTypes();
            }
        }

        public void Notify_WorldObjectRemoved(BuildingObject pBuildingObject)
        {
            if (m_bShutdown)
            {
                return;
            }

            if (pBuildingObject.CanUpgrade())
            {
                BuildingOrderType pType;
                // The slot is unlinked before UpdateOrderTypes runs, so that pass sees it as
                // unassigned and looks for a replacement building.
                if (m_dct_iBuildingInstanceID_to_pOrderType.TryGetValue(pBuildingObject.UniqueInstanceID, out pType))
                {
                    pType.ClearBuildingSet();
                    m_dct_iBuildingInstanceID_to_pOrderType.Remove(pBuildingObject.UniqueInstanceID);
                    RequestSave();
                }

                UpdateOrderTypes();
            }
        }

        public void Notify_WorldObjectChangedState(BuildingObject pBuildingObject)
        {
            if (m_bShutdown)
            {
                return;
            }

            if (pBuildingObject.CanUpgrade())
            {
                UpdateOrderTypes();
            }
        }

        public void Notify_OrderFulfilled(BuildingObject pBuilding)
        {
            // The indexer throws if this building holds no order.
            var pOrderType = m_dct_iBuildingInstanceID_to_pOrderType[pBuilding.UniqueInstanceID];
            // Either the fulfilled order moves to another building, or the same building gets a
            // freshly rolled cost and reward.
            if (pOrderType.ShouldFindNewBuilding())
            {
                UpdateBuildingForOrderType(pOrderType);
            }
            else
            {
                pBuilding.SetNewUpgradeCostAndReward();
            }
        }

        public BuildingOrderTypeSpec GetSpec(string strTypeID)
        {
            return m_dct_strTypeID_to_pSpec.TryGetValueOrReturnDefault(strTypeID);
        }

        public List<BuildingObject> GetAvailableUpgradeableBuildings()
        {
            List<BuildingObject> lst_pBuildings = new List<BuildingObject>();
            foreach (var pBuildingObject in GetListOfPossiblyUpgradeableBuildings())
            {
                // A building is offered only if it can upgrade and is not already linked to a
                // slot.
                if (pBuildingObject.CanUpgrade() && !m_dct_iBuildingInstanceID_to_pOrderType.ContainsKey(pBuildingObject.UniqueInstanceID))
                {
                    lst_pBuildings.Add(pBuildingObject);
                }
            }
            return lst_pBuildings;
        }

        public List<BuildingObject> GetAllUpgradeableBuildings()
        {
            List<BuildingObject> lst_pBuildings = new List<BuildingObject>();
            foreach (var pBuildingObject in GetListOfPossiblyUpgradeableBuildings())
            {
                if (pBuildingObject.CanUpgrade())
                {
                    lst_pBuildings.Add(pBuildingObject);
                }
            }
            return lst_pBuildings;
        }

        public bool IsBuildingAvailable(BuildingObject pBuilding)
        {
            return !m_dct_iBuildingInstanceID_to_pOrderType.ContainsKey(pBuilding.UniqueInstanceID);
        }

        /// <summary>
        /// Returns null rather than an empty list when no building qualifies. The break after the
        /// first match keeps each building listed at most once, even if several of its resources
        /// exceed the user's level.
        /// </summary>
        public virtual List<BuildingObject> GetBuildingsWithInvalidOrders(int iUserLevel)
        {
            List<BuildingObject> lst_pBuildings = null;
            foreach (var pBuildingObject in GetListOfPossiblyUpgradeableBuildings())
            {
                if (!pBuildingObject.CanUpgrade())
                {
                    continue;
                }

                ResourceCollection pResourceRequirement = pBuildingObject.GetResourceRequirementForUpgrade();
                if (pResourceRequirement == null)
                {
                    continue;
                }

                foreach (string strResourceCode in pResourceRequirement.GetResourceCodes())
                {
                    if (ResourceSpecManager.Get.GetResourceSpec(strResourceCode).ItemLevel > iUserLevel)
                    {
                        if (lst_pBuildings == null)
                        {
                            lst_pBuildings = new List<BuildingObject>();
                        }
                        lst_pBuildings.Add(pBuildingObject);
                        break;
                    }
                }
            }
            return lst_pBuildings;
        }

        public void HandleBuildingsWithInvalidOrders(List<BuildingObject> lst)
        {
            // The list must not be null, as GetBuildingsWithInvalidOrders can return.
            foreach (var pBuilding in lst)
            {
                pBuilding.SetNewUpgradeCostAndReward();
                pBuilding.RushUpgradeRequest();
            }
        }

        /// <summary>
        /// Adds a slot outside the normal count check and links it to the given building. The spec
        /// indexer throws for an unknown id. The extra slot counts toward the spec's amount later,
        /// so UpdateOrderTypes adds that many fewer.
        /// </summary>
        public void UnlockOrderTypeEarly(string strID, string strWorldObjectID, int iInstanceID)
        {
            var pOrderType = AddNewOrderType(m_dct_strTypeID_to_pSpec[strID]);
            UpdateBuildingForOrderType(pOrderType, strWorldObjectID, iInstanceID);
        }

        #region Template Methods

        /// <summary>
        /// These overridable factory and source methods let a subclass swap the building list and
        /// the slot type.
        /// </summary>
        protected virtual List<BuildingObject> GetListOfPossiblyUpgradeableBuildings()
        {
            return WorldObjectOrganizer.Get.Buildings;
        }

        protected virtual BuildingOrderType CreateOrderType(BuildingOrderTypeSpec pSpec)
        {
            return new BuildingOrderType(pSpec);
        }

        protected virtual BuildingOrderType CreateOrderType(BuildingOrderTypeData pData)
        {
            return new BuildingOrderType(pData);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Recomputes every spec's available amount, even outside the home world. Only in the home
        /// world does it go on to add slots and assign buildings. Slots are never removed here, so
        /// each list only grows.
        /// </summary>
        void UpdateOrderTypes()
        {
            // Calculate current amount available
            foreach (var kvp in m_dct_strTypeID_to_pSpec)
            {
                kvp.Value.UpdateCurrentAmountAvailable();
            }
            // Add new orders
            if (!GameLogic.Get.IsInHomeWorld())
            {
                return;
            }
            foreach (var kvp in m_sdct_iPriority_to_strTypeID)
            {
                List<BuildingOrderType> lst_pOrderTypes = m_dct_strTypeID_to_lst_pOrderTypes[kvp.Value];
                int iNumOrders = lst_pOrderTypes.Count;
                BuildingOrderTypeSpec pSpec = m_dct_strTypeID_to_pSpec[kvp.Value];
                // Adds the shortfall. Example: with 1 existing slot and CurrentAmountAvailable 3,
                // the loop runs for counts 1 and 2, adding 2 slots.
                for (; iNumOrders < pSpec.CurrentAmountAvailable; ++iNumOrders)
                {
                    AddNewOrderType(pSpec);
                }

                // Check if existing order types should update buildings
                for (int o = 0; o < lst_pOrderTypes.Count; ++o)
                {
                    var pOrderType = lst_pOrderTypes[o];
                    if (!pOrderType.HasBuildingSet())
                    {
                        UpdateBuildingForOrderType(pOrderType);
                    }
                    else
                    {
                        var pBuilding = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(pOrderType.BuildingInstanceID) as BuildingObject;
                        // The stored building may be gone from the world, or may no longer be able
                        // to upgrade. Either way the slot is reassigned.
                        if (pBuilding == null || !pBuilding.CanUpgrade())
                        {
                            UpdateBuildingForOrderType(pOrderType);
                        }
                    }
                }
            }
        }

        BuildingOrderType AddNewOrderType(BuildingOrderTypeSpec pSpec)
        {
            var pType = CreateOrderType(pSpec);
            m_dct_strTypeID_to_lst_pOrderTypes[pSpec.TypeID].Add(pType);
            RequestSave();
            return pType;
        }

        /// <summary>
        /// The old link is removed first, so the reverse index holds no stale id. This also lets
        /// the Add below succeed if the same building is chosen again.
        /// </summary>
        void UpdateBuildingForOrderType(BuildingOrderType pOrderType, string strWorldObjectID_Override = null, int iInstanceID_Override = -1)
        {
            if (pOrderType.HasBuildingSet())
            {
                m_dct_iBuildingInstanceID_to_pOrderType.Remove(pOrderType.BuildingInstanceID);
            }

            BuildingObject pBuilding;
            // With an override, the building is looked up by world object id and instance; the
            // default instance is -1. Without one, the slot picks its own building.
            if (strWorldObjectID_Override != null)
            {
                pBuilding = WorldObjectOrganizer.Get.GetWorldObjectWithIDAndInstance(strWorldObjectID_Override, iInstanceID_Override) as BuildingObject;
            }
            else
            {
                pBuilding = pOrderType.FindBuilding();
            }

            // If no building is found, the slot is left unassigned and is retried on the next
            // UpdateOrderTypes.
            if (pBuilding != null)
            {
                pOrderType.SetBuilding(pBuilding.UniqueInstanceID);
                m_dct_iBuildingInstanceID_to_pOrderType.Add(pBuilding.UniqueInstanceID, pOrderType);
                pBuilding.SetNewUpgradeCostAndReward();
            }
            else
            {
                pOrderType.ClearBuildingSet();
            }
            RequestSave();
        }

        void RequestSave()
        {
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
        }

        #endregion
    }
}
