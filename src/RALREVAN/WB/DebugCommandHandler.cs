/*
 * Handles world-builder debug menu buttons and provides debug actions. These simulate rent-upgrade
 * order generation for a building and summarize its estimated total production time (ETPT), remove
 * clearables, unlock expansion zones and raise the player's level. Button presses arrive from
 * DebugMenuHandler menus as menu and button names. A name that maps to a submenu opens it;
 * anything else goes to the base handler as a command. Level-ups are driven in steps:
 * HandleLevelUp stores a target, and each Notify_LevelUp grants just enough xp for the next level
 * until the target is reached.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class DebugCommandHandler : RALREVAN.DebugCommandHandler
    {
        #region Singleton
        static DebugCommandHandler s_instance;
        public DebugCommandHandler()
        {
            s_instance = this;
        }
        public new static DebugCommandHandler Get
        {
            get
            {
                return s_instance;
            }
        }
        ~DebugCommandHandler()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion

        /// <summary>
        /// Nothing in this class assigns these flags; the setters are protected, so only this class
        /// or a subclass can change them.
        /// </summary>
        bool m_bQuickBuildingUpgrade;

        bool m_bShowOrderGenerationDetails;

        public bool QuickBuildingUpgrade
        {
            get
            {
                return m_bQuickBuildingUpgrade;
            }
            protected set
            {
                m_bQuickBuildingUpgrade = value;
            }
        }

        public bool ShowOrderGenerationDetails
        {
            get
            {
                return m_bShowOrderGenerationDetails;
            }
            protected set
            {
                m_bShowOrderGenerationDetails = value;
            }
        }

        public void ProcessCommand(string strMenu, string strButton)
        {
            // "Close" is reserved: it closes the given menu and reopens its parent instead of
            // being treated as a command.
            if (strButton == "Close")
            {
				DebugMenuHandler.Get.CloseDebugMenu(strMenu);
                return;
            }

            // Full names join menu and button with a dot, so "Cheats" and "Levels" give
            // "Cheats.Levels". A submenu with that name opens instead of a command being run.
            string strButtonFullName = strMenu + "." + strButton;
            if (DebugMenuHandler.Get.CreateDebugMenu(strButtonFullName))
            {
                return;
            }

            ProcessCommand(strButtonFullName);
        }

        public override bool ShouldHighlightButton(string strMenu, string strButton)
        {
            // No debug button is ever shown highlighted.
            return false;
        }

        public void LogOrdersForBuilding(int iNumOrders, int iUserLevel, string strBuildingID, int iBuildingLevel, bool bSummary)
        {
            var spec_Building = WorldObjectSpecManager.Get.GetBuildingSpec(strBuildingID);

            // This is the desired ETPT range, in seconds, for an order at this user level,
            // building and building level. Each simulated order targets a random value within it.
            var rng_Desired_EstimatedTotalProductionTimeSO = ResourceOrderGenerationManager.Get.GetETPTRangeOfOrder(
                iUserLevel, strBuildingID, iBuildingLevel);

            int iETPTOfAllOrders = 0;
            // Min starts at int.MaxValue and max at 0, so the first order sets both.
            int iMinETPTOfOrder = int.MaxValue;
            int iMaxETPTOfOrder = 0;
            var dct_OrderDetails_NumInstances = new SortedDictionary<string, int>();
            var dct_StructuresToProduceDetails_NumInstances = new SortedDictionary<string, int>();
            for (int i = 0; i < iNumOrders; i++)
            {
                int iETPTOfDesiredOrder = RALREVAN.Util.Math.GetRandomValueInRange(rng_Desired_EstimatedTotalProductionTimeSO.Min, rng_Desired_EstimatedTotalProductionTimeSO.Max);
                string strOrderLevelKey = null;
                // The categories and category group key come from the building's spec.
                // strOrderLevelKey is passed by ref, so the call may fill it in.
                var pOrder = ProductionPipelineManager.Get.GetCollectionOfGoodsForEstimatedTotalProductionTime_BuildingUpgrade(
                    iTargetETPT_Order_Seconds: iETPTOfDesiredOrder,
                    iSoftCutoffETPT_Order_Seconds: int.MaxValue,
                    iUserLevel: iUserLevel,
                    ary_strAllowedCategories: spec_Building.OrderCategories,
                    strCategoryGroupKey: spec_Building.OrderCategoryGroupKey,
                    strOrderContext: "Rent Upgrade",
                    iUniqueBuildingInstanceID: -1,
                    strDebugDescription: ref strOrderLevelKey,
                    bCommandLine: true);
                // Reports the order as generated with index -1, the same placeholder passed as
                // iUniqueBuildingInstanceID above.
                ProductionPipelineManager.Get.Notify_BuildingOrderGenerated(-1, pOrder);
                // Flips the sign of every count in the order after the notification and before its
                // details and ETPT are computed.
                pOrder.MultiplyResourceCountsByFactor(-1);

                int iETPTOfOrder;
                string strOrderDetails = GetOrderDetailsFromOrder(pOrder, out iETPTOfOrder);
                // Tallies how many simulated orders produced each identical details string; the
                // sorted dictionary keeps the keys in string order.
                dct_OrderDetails_NumInstances[strOrderDetails] = dct_OrderDetails_NumInstances.TryGetValueOrReturnDefault(strOrderDetails) + 1;

                string strStructureDetails = GetStructureDetailsFromOrder(pOrder);
                dct_StructuresToProduceDetails_NumInstances[strStructureDetails] = dct_StructuresToProduceDetails_NumInstances.TryGetValueOrReturnDefault(strStructureDetails) + 1;

                // Accumulates seconds; conversion to minutes happens only after the loop.
                iETPTOfAllOrders += iETPTOfOrder;
                iMinETPTOfOrder = System.Math.Min(iMinETPTOfOrder, iETPTOfOrder);
                iMaxETPTOfOrder = System.Math.Max(iMaxETPTOfOrder, iETPTOfOrder);
            }

            // Consolidate order details.
            if (!bSummary)
            {
                int iMaxCountDigits;
                // The tally is inverted to count → details so that, iterated in reverse, the most
                // frequent orders come first.
                var dctSorted_NumInstances_To_Details = ReverseContainer(dct_OrderDetails_NumInstances, out iMaxCountDigits);

                foreach (var kvp in dctSorted_NumInstances_To_Details.Reverse())
                {
                    foreach (string strDetails in kvp.Value)
                    {
                        string strCountFormat = "{0," + iMaxCountDigits.ToString() + "}";
                        float fPercentage = (100f * kvp.Key / iNumOrders);
                        string strDetailsRecord = string.Format(strCountFormat, kvp.Key) + "x (" + fPercentage.ToString("00.0") + "%) : ";
                    }
                }
            }

            // Output Estimated Total Production Time statistics.
            {
                // Integer division truncates twice: 10,000 seconds over 3 orders gives 3,333 per
                // order, then 55 minutes.
                int iAverageETPTOfOrder = iETPTOfAllOrders / iNumOrders / 60;

                int iMinDesiredETPTOfOrder_Min = rng_Desired_EstimatedTotalProductionTimeSO.Min / 60;
                int iMaxDesiredETPTOfOrder_Max = rng_Desired_EstimatedTotalProductionTimeSO.Max / 60;

                // Converted in place to minutes to match the desired range, which is also divided
                // by 60.
                iMinETPTOfOrder /= 60;
                iMaxETPTOfOrder /= 60;

                OutputETPTDetails("Min", iMinETPTOfOrder, iMinDesiredETPTOfOrder_Min, iMaxDesiredETPTOfOrder_Max);
                OutputETPTDetails("Max", iMaxETPTOfOrder, iMinDesiredETPTOfOrder_Min, iMaxDesiredETPTOfOrder_Max);
                OutputETPTDetails("Average", iAverageETPTOfOrder, iMinDesiredETPTOfOrder_Min, iMaxDesiredETPTOfOrder_Max);
            }

            // Consolidate structure details.
            if (!bSummary)
            {
                int iMaxCountDigits;
                var dctSorted_NumInstances_To_Details = ReverseContainer(dct_StructuresToProduceDetails_NumInstances, out iMaxCountDigits);

                foreach (var kvp in dctSorted_NumInstances_To_Details.Reverse())
                {
                    foreach (string strDetails in kvp.Value)
                    {
                        string strCountFormat = "{0," + iMaxCountDigits.ToString() + "}";
                        float fPercentage = (100f * kvp.Key / iNumOrders);
                        string strDetailsRecord = string.Format(strCountFormat, kvp.Key) + "x (" + fPercentage.ToString("00.0") + "%) : ";
                    }
                }
            }
        }

        SortedDictionary<int, List<string>> ReverseContainer(SortedDictionary<string, int> dct, out int iMaxCountDigits)
        {
            // First groups the details by count; SortedDictionary keeps the counts ascending.
            SortedDictionary<int, HashSet<string>> dctSorted_Details_NumInstances = new SortedDictionary<int, HashSet<string>>();
            foreach (var kvpDetails_NumInstances in dct)
                dctSorted_Details_NumInstances.TryGetValueOrInsertAndReturnNew(kvpDetails_NumInstances.Value).Add(kvpDetails_NumInstances.Key);

            SortedDictionary<int, List<string>> dctSorted_NumInstances_To_Details = new SortedDictionary<int, List<string>>();
            int iMaxCount = 0;
            foreach (var kvpCount_To_Details in dctSorted_Details_NumInstances)
            {
                List<string> lstSortedDetails = new List<string>(kvpCount_To_Details.Value);
                lstSortedDetails.Sort();
                dctSorted_NumInstances_To_Details.Add(kvpCount_To_Details.Key, lstSortedDetails);

                // Counts arrive in ascending order, so the last one assigned is the largest.
                iMaxCount = kvpCount_To_Details.Key;
            }

            // This is the number of digits in the largest count, used as the padding width for
            // counts. For example, counts {a: 3, b: 12, c: 3} become {3: [a, c], 12: [b]} with
            // width 2.
            iMaxCountDigits = iMaxCount.ToString().Length;

            return dctSorted_NumInstances_To_Details;
        }

        string GetOrderDetailsFromOrder(ResourceCollection pOrder, out int iETPTOfOrder)
        {
            iETPTOfOrder = 0;
            foreach (string strResourceCode in pOrder.GetResourceCodes())
            {
                var pGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strResourceCode);
                // Each good adds its per-unit ETPT times its count. Two units at 600 s plus one at
                // 1,800 s give 3,000 s, shown as "(50m) : " before the order text.
                iETPTOfOrder += (pGoodSpec.EstimatedTotalProductionTimeInSeconds * (int)pOrder.GetResourceCount(strResourceCode));
            }
            return "(" + (iETPTOfOrder / 60).ToString() + "m) : " + pOrder.ToString();
        }

        string GetStructureDetailsFromOrder(ResourceCollection pOrder)
        {
            string strResult = string.Empty;

            var dct_BuildingTypeLocalized_Count = new SortedDictionary<string, int>();
            foreach (string strResourceCode in pOrder.GetResourceCodes())
            {
                // Each resource code counts once toward its structure, whatever its quantity.
                // Names are localized from the tuning prefix plus the structure ID and kept
                // sorted.
                var pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strResourceCode);
                string strProductionStructureLocalized = (JSONData.Get.Tuning_WB.ProductionStructureNameTextKeyPrefix + pProductionGoodSpec.ProductionStructureID).LocalizeKey();
                dct_BuildingTypeLocalized_Count[strProductionStructureLocalized] = dct_BuildingTypeLocalized_Count.TryGetValueOrReturnDefault(strProductionStructureLocalized) + 1;
            }

            int iNumDistinctStructures = dct_BuildingTypeLocalized_Count.Count;
            int iNumStructuresEnumerated = 0;
            foreach (var kvp in dct_BuildingTypeLocalized_Count)
            {
                // Entries are joined as, for example, "2 x A, B": a count is shown only above 1,
                // and a comma follows every entry but the last.
                if (kvp.Value > 1)
                    strResult += kvp.Value.ToString() + " x " + kvp.Key;
                else
                    strResult += kvp.Key;

                if (iNumStructuresEnumerated < iNumDistinctStructures - 1)
                    strResult += ", ";

                iNumStructuresEnumerated++;
            }

            return strResult;
        }

        void OutputETPTDetails(string strType, int iETPTOfOrder, int iMinDesiredETPTOfOrder, int iMaxDesiredETPTOfOrder)
        {
            string strPercentileTargetDetail = string.Empty;
            // Classifies the value against the desired range in minutes. With a min of 40, a value
            // of 30 reads "75% of Min Target"; with a max of 60, a value of 90 reads "150% of Max
            // Target".
            if (iETPTOfOrder < iMinDesiredETPTOfOrder)
            {
                int iPercentileDetail = (int)(100f * iETPTOfOrder / iMinDesiredETPTOfOrder);
                strPercentileTargetDetail = iPercentileDetail.ToString() + "% of Min Target";
            }
            else if (iETPTOfOrder <= iMaxDesiredETPTOfOrder)
            {
                // Inside the range, GetInterpolatedValue maps the value from the min..max span
                // onto 0..100, and the result is rounded to the nearest integer.
                int iPercentileOfAverage = UnityEngine.Mathf.RoundToInt(RALREVAN.Util.Math.GetInterpolatedValue(0, 100,
                    iMinDesiredETPTOfOrder, iMaxDesiredETPTOfOrder, iETPTOfOrder));
                strPercentileTargetDetail = "Within range : " + iPercentileOfAverage.ToString() + " percentile";
            }
            else
            {
                strPercentileTargetDetail = ((int)(100f * iETPTOfOrder / iMaxDesiredETPTOfOrder)).ToString() + "% of Max Target";
            }
        }

        public void ClearAllClearables(bool bOnlyInUnlockedZones)
        {
            // Tools are deactivated before any object is removed from the world.
            ToolManager.Get.DeactivateActiveTools();

            // Works on a copy of the clearables list, so the loop is unaffected if destroying an
            // object changes the organizer's list.
            var lstBuildingObject_Clearables = new List<BuildingObject>(WorldObjectOrganizer.Get.Clearables);
            foreach (var pBuildingObject_Clearable in lstBuildingObject_Clearables)
            {
                if (bOnlyInUnlockedZones)
                {
                    // With the flag set, only clearables whose grid location lies in an unlocked
                    // zone are destroyed; otherwise every clearable is.
                    if (WorldMapExpansionManager.Get.IsZoneUnlocked(WorldMap.Get.GetZoneID(pBuildingObject_Clearable.GridLocation)))
                        WorldObjectManager.Get.DestroyWorldObject(pBuildingObject_Clearable);
                }
                else
                {
                    WorldObjectManager.Get.DestroyWorldObject(pBuildingObject_Clearable);
                }
            }
        }

        public void UnlockAllExpansionZones()
        {
            // If the expansion menu is showing, it is closed before any zone state changes.
            if (Menu_MapExpansion.Get.Showing)
                Menu_MapExpansion.Get.Close();

            var lstIDs = new List<int>(WorldMapExpansionManager.Get.AllZoneIDs);
            foreach (int iZoneID in lstIDs)
            {
                if (WorldMapExpansionManager.Get.IsZoneLocked(iZoneID))
                {
                    // Only locked zones with a non-null list of block locations get unlocked;
                    // other zones are skipped.
                    var lstBlockLocations = WorldMap.Get.GetBlockLocationsForLockableZoneID(iZoneID);
                    if (lstBlockLocations != null)
                    {
                        WorldMapExpansionManager.Get.UnlockZone(iZoneID);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the xp for one level at a time until the player reaches iTargetLevel; each
        /// level-up calls Notify_LevelUp, which gives the xp for the next one.
        /// </summary>
        public void HandleLevelUp(int iTargetLevel)
        {
            m_iDebugTargetLevel = iTargetLevel;
            GiveXPForNextDebugLevel();
        }

        /// <summary>
        /// Continues the chain started by HandleLevelUp by granting the next level's xp.
        /// </summary>
        public void Notify_LevelUp()
        {
            GiveXPForNextDebugLevel();
        }

        protected override void ProcessCommand(string strButtonFullName)
        {
            // Leaf button commands are handled entirely by the base handler.
            base.ProcessCommand(strButtonFullName);
        }

        private void GiveXPForNextDebugLevel()
        {
            // Reads the current xp level; once it reaches the stored target, nothing more is
            // granted, which ends the chain.
            int iLevel = LevelManager.Get.GetLevel("xp", true);
            if (iLevel >= m_iDebugTargetLevel)
                return;

            // The xp needed is the requirement for the next level minus the xp held: a requirement
            // of 500 with 420 held grants 80. If nothing is needed, no xp is added.
            long iXPNeeded = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(iLevel + 1, "xp") - ResourceManager.Get.GetResourceCount("xp");
            if (iXPNeeded > 0)
                ResourceManager.Get.AddResourceCount("xp", iXPNeeded);
        }

        /// <summary>
        /// Target level shared by HandleLevelUp and the later Notify_LevelUp calls; it stays 0
        /// until HandleLevelUp sets it.
        /// </summary>
        private int m_iDebugTargetLevel;
    }
}
