/*
 * Builds building-upgrade requirement orders by drawing production goods from per-category-group
 * generators. Each generator groups the unlocked goods of its categories by production structure,
 * then draws first a structure and then a good from bucket objects, each given a history length to
 * avoid recent picks. GenerateOrder sizes each drawn good against a time target and storage
 * capacity, then tests the order against past orders through up to six rules, calling itself again
 * on failure for up to 50 tries. Level-up and validation calls add newly unlocked goods and drop
 * goods no longer unlocked; WriteData and the data constructors save and restore this state, and
 * state changes request a save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
    public class ProductionGoodRequirementSpawner_BuildingUpgrade
    {
        /// <summary>
        /// One generator per category-group key; GenerateOrder picks the generator by the key it is
        /// given, so that key must be one passed to a constructor.
        /// </summary>
        Dictionary<string, GoodGenerator> m_dct_strOrderCategoryGroupKey_to_pGoodGenerator = new Dictionary<string, GoodGenerator>();

        /// <summary>
        /// Fresh setup: each group's category list becomes a generator that queries the goods
        /// unlocked at iUserLevel. The input is itself a dictionary, so its keys are unique and Add
        /// cannot hit a duplicate.
        /// </summary>
        public ProductionGoodRequirementSpawner_BuildingUpgrade(Dictionary<string, string[]> dct_strOrderCategoryGroupKey_to_ary_strOrderCategories, int iUserLevel)
        {
            foreach (KeyValuePair<string, string[]> pPair in dct_strOrderCategoryGroupKey_to_ary_strOrderCategories)
            {
                m_dct_strOrderCategoryGroupKey_to_pGoodGenerator.Add(pPair.Key, new GoodGenerator(pPair.Value, iUserLevel));
            }
        }

        /// <summary>
        /// Restores from saved data. KeyOrderCategoryGroupKey and ValueGoodGenerators are parallel
        /// lists read by index, so ValueGoodGenerators needs at least as many entries as there are
        /// keys. WriteData fills both lists in the same order.
        /// </summary>
        public ProductionGoodRequirementSpawner_BuildingUpgrade(int iMode, ProductionGoodRequirementSpawner_BuildingUpgrade_WorldBuilderData pData)
        {
            m_dct_strOrderCategoryGroupKey_to_pGoodGenerator.Clear();

            int iCount = pData.KeyOrderCategoryGroupKey.Count;
            for (int i = 0; i < iCount; i++)
            {
                string strCategoryGroupKey = pData.KeyOrderCategoryGroupKey[i];
                GoodGenerator pGenerator = new GoodGenerator(iMode, pData.ValueGoodGenerators[i]);

                m_dct_strOrderCategoryGroupKey_to_pGoodGenerator.Add(strCategoryGroupKey, pGenerator);
            }
        }

        /// <summary>
        /// Two-level picker: m_pStructureBucket holds structure IDs, and each structure maps to a
        /// bucket of the goods made there. m_iNumUnlockedGoods counts the goods tracked across all
        /// good buckets; GenerateOrder uses it to cap draws and to switch on its rules.
        /// </summary>
        private class GoodGenerator
        {
            string[] m_ary_strOrderCategories;
            int m_iNumUnlockedGoods;
            ItemBucket<string> m_pStructureBucket;
            Dictionary<string, ItemBucket<string>> m_dct_strStructure_to_pGoodBucket = new Dictionary<string, ItemBucket<string>>();

            /// <summary>
            /// Keeps only goods unlocked at the level whose category is in the list, grouped by
            /// ProductionStructureID. Example: matching goods A and B made at S1 and C made at S2
            /// give structure bucket {S1, S2}, good buckets S1:{A, B} and S2:{C}, and a count of 3.
            /// </summary>
            public GoodGenerator(string[] ary_strOrderCategories, int iUserLevel)
            {
                m_ary_strOrderCategories = ary_strOrderCategories;

                m_iNumUnlockedGoods = 0;

                m_pStructureBucket = null;
                m_dct_strStructure_to_pGoodBucket = new Dictionary<string, ItemBucket<string>>();
                Dictionary<string, List<string>> dct_strStructure_to_lststrGoods = new Dictionary<string, List<string>>();

                List<string> lst_strUnlockedProductionGoods = ProductionPipelineManager.Get.GetAllUnlockedProductionGoodsForLevel(iUserLevel);

                foreach (string strProductionGoods in lst_strUnlockedProductionGoods)
                {
                    ProductionGoodSpec pSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strProductionGoods);

                    // Goods outside this generator's categories are neither bucketed nor counted.
                    if (ary_strOrderCategories.Contains(pSpec.Category))
                    {
                        string strProductionStructure = pSpec.ProductionStructureID;

                        // The code relies on this returning the structure's existing list, or a
                        // newly inserted one, so goods from the same structure gather in one list.
                        List<string> lst_strProductionGoods = dct_strStructure_to_lststrGoods.TryGetValueOrInsertAndReturnNew(strProductionStructure);

                        lst_strProductionGoods.Add(strProductionGoods);

                        m_iNumUnlockedGoods++;
                    }
                }

                // Sized by the number of distinct structures found; the good buckets below are
                // sized by each structure's good count.
                m_pStructureBucket = new ItemBucket<string>(dct_strStructure_to_lststrGoods.Count, 1);
                m_pStructureBucket.MaxHistoryBuffer = MAX_HISTORY_TO_AVOID_STRUCTURE;
                m_pStructureBucket.SetItems(new List<string>(dct_strStructure_to_lststrGoods.Keys));

                foreach (KeyValuePair<string, List<string>> pGoodsPair in dct_strStructure_to_lststrGoods)
                {
                    ItemBucket<string> pGoodBucket = new ItemBucket<string>(pGoodsPair.Value.Count, 1);

                    pGoodBucket.SetItems(pGoodsPair.Value);
                    pGoodBucket.MaxHistoryBuffer = MAX_HISTORY_TO_AVOID_GOOD;

                    m_dct_strStructure_to_pGoodBucket.Add(pGoodsPair.Key, pGoodBucket);
                }

                // Requests a save so the newly built buckets are stored. The data constructor
                // below rebuilds state and requests none.
                GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
            }

            /// <summary>
            /// Mirrors WriteData: categories are copied in order, the count is restored as saved,
            /// and the good buckets come from the parallel KeyGoodItemBucket and
            /// ValueGoodItemBucket lists read by index.
            /// </summary>
            public GoodGenerator(int iMode, GoodGenerator_WorldBuilderData pData)
            {
                int iNumOrderCategories = pData.OrderCategories.Count;

                m_ary_strOrderCategories = new string[iNumOrderCategories];
                for (int i = 0; i < iNumOrderCategories; i++)
                {
                    m_ary_strOrderCategories[i] = pData.OrderCategories[i];
                }

                m_iNumUnlockedGoods = pData.NumUnlockedGoods;

                m_pStructureBucket = new ItemBucket<string>(iMode, pData.StructureItemBucket);

                int iCount = pData.KeyGoodItemBucket.Count;
                for (int i = 0; i < iCount; i++)
                {
                    string strProductionStructure = pData.KeyGoodItemBucket[i];
                    ItemBucket<string> pGoodBucket = new ItemBucket<string>(iMode, pData.ValueGoodItemBucket[i]);

                    m_dct_strStructure_to_pGoodBucket.Add(strProductionStructure, pGoodBucket);
                }
            }

            /// <summary>
            /// History lengths: up to 3 recent structures and 1 recent good are avoided.
            /// GetBucketedGood clamps each to one less than the bucket's size.
            /// </summary>
            static int MAX_HISTORY_TO_AVOID_STRUCTURE = 3;
            static int MAX_HISTORY_TO_AVOID_GOOD = 1;
            /// <summary>
            /// Writes categories, the count, the structure bucket and each structure's good bucket
            /// as parallel key and value lists, in the shape the data constructor reads back.
            /// </summary>
            public GoodGenerator_WorldBuilderData WriteData(int iMode)
            {
                GoodGenerator_WorldBuilderData pData = new GoodGenerator_WorldBuilderData();

                foreach (string strOrderCategory in m_ary_strOrderCategories)
                {
                    pData.OrderCategories.Add(strOrderCategory);
                }

                pData.NumUnlockedGoods = m_iNumUnlockedGoods;

                pData.StructureItemBucket = m_pStructureBucket.WriteData(iMode);

                foreach (KeyValuePair<string, ItemBucket<string>> pPair in m_dct_strStructure_to_pGoodBucket)
                {
                    pData.KeyGoodItemBucket.Add(pPair.Key);
                    pData.ValueGoodItemBucket.Add(pPair.Value.WriteData(iMode));
                }

                return pData;
            }

            /// <summary>
            /// Level-up only adds goods; it does not drop goods that are no longer unlocked.
            /// </summary>
            public void Notify_LevelUp()
            {
                AddNewStructuresAndItems();
            }

            /// <summary>
            /// Removal runs before adding, so goods that stopped being unlocked are gone before
            /// newly unlocked ones are merged in.
            /// </summary>
            public void ValidateBucket()
            {
                RemoveInvalidStructuresAndItems();
                AddNewStructuresAndItems();
            }

            public int GetNumUnlockedGoods()
            {
                return m_iNumUnlockedGoods;
            }

            /// <summary>
            /// Draws a structure, then a good from that structure's bucket. Clamp example: with 2
            /// structures, Math.Min(3, 1) = 1, so only the last structure is avoided; with 1
            /// structure the limit is 0 and that structure can come back every time. If the good is
            /// already in the set, it draws again recursively. The set therefore must not already
            /// hold every tracked good. GenerateOrder draws at most GetNumUnlockedGoods times per
            /// order.
            /// </summary>
            public string GetBucketedGood(HashSet<string> set_strResourcesAlreadySelected)
            {
                int iNumStructures = m_pStructureBucket.GetNumIndices();
                int iMaxHistoryToAvoid_Structure = Math.Min(MAX_HISTORY_TO_AVOID_STRUCTURE, iNumStructures - 1);
                string strStructure = m_pStructureBucket.GetNextItem_Bucketed(iMaxHistoryToAvoid_Structure);

                // The indexer throws if the drawn structure has no good bucket, so the structure
                // bucket and this map must hold the same structure keys.
                ItemBucket<string> pGoodBucket = m_dct_strStructure_to_pGoodBucket[strStructure];
                int iNumGoods = pGoodBucket.GetNumIndices();
                int iMaxHistoryToAvoid_Good = Math.Min(MAX_HISTORY_TO_AVOID_GOOD, iNumGoods - 1);
                string strGood = pGoodBucket.GetNextItem_Bucketed(iMaxHistoryToAvoid_Good);

                // Requests a save after every draw, including draws the check below rejects.
                GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);

                if (set_strResourcesAlreadySelected.Contains(strGood))
                {
                    return GetBucketedGood(set_strResourcesAlreadySelected);
                }

                return strGood;
            }

            /// <summary>
            /// Checks every tracked good against all currently unlocked goods. This check is not
            /// filtered by level or category. A good that is not found is removed from its bucket,
            /// and a structure left with no goods is removed from both the map and the structure
            /// bucket.
            /// </summary>
            void RemoveInvalidStructuresAndItems()
            {
                bool bChanged_Structures = false;

                // A hash set makes each membership test below a single lookup rather than a scan
                // of the list.
                HashSet<string> set_strUnlockedProductionGoods = new HashSet<string>(ProductionPipelineManager.Get.GetAllUnlockedProductionGoods());

                List<string> lst_strInvalidStructures = null;
                foreach (KeyValuePair<string, ItemBucket<string>> pPair in m_dct_strStructure_to_pGoodBucket)
                {
                    List<string> lst_strGoodsInBucket = pPair.Value.GetItems();

                    List<string> lst_strInvalidItemsInBucket = null;
                    // Invalid goods are gathered first and removed after this loop, so the list
                    // being enumerated is not changed while it is walked.
                    foreach (string strGood in lst_strGoodsInBucket)
                    {
                        if (!set_strUnlockedProductionGoods.Contains(strGood))
                        {
                            lst_strInvalidItemsInBucket = lst_strInvalidItemsInBucket ?? new List<string>();
                            lst_strInvalidItemsInBucket.Add(strGood);
                        }
                    }

                    if (lst_strInvalidItemsInBucket != null)
                    {
                        foreach (string strGood in lst_strInvalidItemsInBucket)
                        {
                            pPair.Value.RemoveCountsForItem(strGood);
                            // Decremented once per removed good, so the count keeps matching the
                            // goods left in the buckets.
                            m_iNumUnlockedGoods--;
                        }

                        bChanged_Structures = true;
                    }

                    // Tested after removal, so this catches buckets emptied just now as well as
                    // ones that were already empty.
                    if (pPair.Value.GetItems().Count == 0)
                    {
                        lst_strInvalidStructures = lst_strInvalidStructures ?? new List<string>();
                        lst_strInvalidStructures.Add(pPair.Key);
                    }
                }

                // Structures are removed only after the outer loop, because removing dictionary
                // entries while enumerating it with foreach throws InvalidOperationException.
                if (lst_strInvalidStructures != null)
                {
                    foreach (string strStructure in lst_strInvalidStructures)
                    {
                        m_dct_strStructure_to_pGoodBucket.Remove(strStructure);
                        m_pStructureBucket.RemoveCountsForItem(strStructure);
                    }

                    bChanged_Structures = true;
                }

                if (bChanged_Structures)
                {
                    GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
                }
            }

            /// <summary>
            /// Merges in every unlocked good of this generator's categories that is not yet
            /// tracked. An unknown structure gets a slot in the structure bucket and a new one-good
            /// bucket; a known structure missing the good has the good added to its bucket. Goods
            /// already present are skipped. Example: a new good D at a new structure S3 adds S3 and
            /// the bucket S3:{D} and raises the count by 1.
            /// </summary>
            void AddNewStructuresAndItems()
            {
                bool bChanged_Structures = false;

                List<string> lst_strUnlockedProductionGoods = ProductionPipelineManager.Get.GetAllUnlockedProductionGoods();
                foreach (string strGood in lst_strUnlockedProductionGoods)
                {
                    ProductionGoodSpec pSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strGood);

                    if (m_ary_strOrderCategories.Contains(pSpec.Category))
                    {
                        string strProductionStructure = pSpec.ProductionStructureID;

                        ItemBucket<string> pGoodBucket;
                        if (!m_dct_strStructure_to_pGoodBucket.TryGetValue(strProductionStructure, out pGoodBucket))
                        {
                            // Counts the one good that goes into the new structure's bucket.
                            m_iNumUnlockedGoods++;
                            // The structure bucket grows by one slot before the new structure is
                            // added, as the good bucket does at the next branch.
                            m_pStructureBucket.AddIndex(1, false);
                            m_pStructureBucket.AddItem(strProductionStructure);

                            pGoodBucket = new ItemBucket<string>(1, 1);
                            pGoodBucket.MaxHistoryBuffer = MAX_HISTORY_TO_AVOID_GOOD;
                            pGoodBucket.AddItem(strGood);

                            m_dct_strStructure_to_pGoodBucket.Add(strProductionStructure, pGoodBucket);

                            bChanged_Structures = true;
                        }
                        else if (!pGoodBucket.GetItems().Contains(strGood))
                        {
                            // Counts the good added to an existing structure's bucket.
                            m_iNumUnlockedGoods++;

                            pGoodBucket = m_dct_strStructure_to_pGoodBucket.TryGetValueOrReturnDefault(strProductionStructure);
                            pGoodBucket.AddIndex(1, false);
                            pGoodBucket.AddItem(strGood);

                            bChanged_Structures = true;
                        }
                    }
                }

                // Requests a save only if something was added.
                if (bChanged_Structures)
                {
                    GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
                }
            }
        }

        /// <summary>
        /// Saves each generator paired with its key, in dictionary enumeration order, into the
        /// parallel lists the data constructor reads.
        /// </summary>
        public ProductionGoodRequirementSpawner_BuildingUpgrade_WorldBuilderData WriteData(int iMode)
        {
            ProductionGoodRequirementSpawner_BuildingUpgrade_WorldBuilderData pData = new ProductionGoodRequirementSpawner_BuildingUpgrade_WorldBuilderData();

            foreach (KeyValuePair<string, GoodGenerator> pPair in m_dct_strOrderCategoryGroupKey_to_pGoodGenerator)
            {
                pData.KeyOrderCategoryGroupKey.Add(pPair.Key);
                pData.ValueGoodGenerators.Add(pPair.Value.WriteData(iMode));
            }

            return pData;
        }

        /// <summary>
        /// Returns the order as a ResourceCollection holding negative counts. strDebugDescription
        /// gathers failure codes across retries. Each failed try recurses with iTryNumber + 1, and
        /// the 50th try stops retrying.
        /// </summary>
        public ResourceCollection GenerateOrder(int iTargetETPT_Order_Seconds,
                                                int iSoftCutoffETPT_Order_Seconds,
                                                string strCategoryGroupKey,
                                                string strOrderContext,
                                                ResourceOrderTracker pResourceOrderTracker,
                                                int iUniqueBuildingInstanceID,
                                                ref string strDebugDescription,
                                                int iTryNumber = 1)
        {
            // Integer division truncates: 150 seconds gives 2 minutes.
            int iTargetETPT_Order_Minutes = iTargetETPT_Order_Seconds / 60;

            GoodGenerator pGenerator = m_dct_strOrderCategoryGroupKey_to_pGoodGenerator.TryGetValueOrReturnDefault(strCategoryGroupKey);

            int iNumUnlockedGoods = pGenerator.GetNumUnlockedGoods();

            // The random unique-item count is capped at the tracked goods. For example, a draw of
            // 4 with 3 goods gives 3 picks, so GetBucketedGood can still find distinct goods.
            int iNumUniqueItems = Math.Min(ResourceOrderGenerationManager.Get.GetRandomNumUniqueItemsFromEstimatedTotalProductionTime(iTargetETPT_Order_Minutes),
                                           iNumUnlockedGoods);

            // Collects each picked good; GetBucketedGood rejects picks already in it, and rules 4
            // to 6 compare past orders against it.
            HashSet<string> set_strResourcesAlreadySelected = new HashSet<string>();
            ResourceCollection pOrder = new ResourceCollection();
            int iCurrentOrderMinutes = 0;
            for (int i = 0; i < iNumUniqueItems; i++)
            {
                string strProductionGood = pGenerator.GetBucketedGood(set_strResourcesAlreadySelected);
                set_strResourcesAlreadySelected.Add(strProductionGood);

                ProductionGoodSpec pSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strProductionGood);
                // Per-unit production time in whole minutes, truncated like the target.
                int iSingleETPT_Minutes = pSpec.EstimatedTotalProductionTimeInSeconds / 60;

                // The manager works out the time window for item i from the item count, the target
                // and the minutes already used.
                Range<int> pPortionRange = ResourceOrderGenerationManager.Get.GetMinAndMaxMinutesForPortion(iNumUniqueItems,
                                                                                                             i,
                                                                                                             iTargetETPT_Order_Minutes,
                                                                                                             iCurrentOrderMinutes);

                int iMinInOrder = pSpec.GetMinAllowedInOrder(strOrderContext);
                int iMaxInOrder = pSpec.GetRandomMaxAllowedInOrder(strOrderContext);

                int iStructureMaxCapacity = StorageCapacityManager.Get.GetMaxCapacity(pSpec.InventoryID, false);

                // Bounds from storage capacity. Example: capacity 100 with ratios 0.25 and 0.5
                // gives 25 to 50. A random value from that range then lowers the per-context
                // maximum if it is smaller.
                int iStructureMin = Mathf.FloorToInt(ResourceOrderGenerationManager.Get.GetLowMaxRatioOfStorageStructure() * iStructureMaxCapacity);
                int iStructureMax = Mathf.CeilToInt(ResourceOrderGenerationManager.Get.GetHighMaxRatioOfStorageStructure() * iStructureMaxCapacity);

                iMaxInOrder = Math.Min(iMaxInOrder, RALREVAN.Util.Math.GetRandomValueInRange(iStructureMin, iStructureMax));

                // Converts the window into unit counts. Example: window 30 to 50 minutes with 4
                // minutes per unit gives floor(7.5) = 7 from the window's Min and ceil(12.5) = 13
                // from its Max.
                int iMaxPortionOfTarget = Mathf.FloorToInt((float)pPortionRange.Min / (float)iSingleETPT_Minutes);
                int iMinPortionOfTarget = Mathf.CeilToInt((float)pPortionRange.Max / (float)iSingleETPT_Minutes);

                // Clamps both unit counts into the min and max allowed in the order. Example:
                // allowed 5 to 10 with 7 and 13 gives 7 to 10. If the allowed minimum exceeds the
                // maximum, for instance 8 and 6, the bounds become 6 and 8.
                int iMinValue = Math.Min(Math.Max(iMinInOrder, iMaxPortionOfTarget), iMaxInOrder);
                int iMaxValue = Math.Max(Math.Min(iMaxInOrder, iMinPortionOfTarget), iMinInOrder);
                // Collapses an inverted range to its lower end. For example, bounds 9 and 7 become
                // 9 and 9.
                if (iMaxValue < iMinValue)
                {
                    iMaxValue = iMinValue;
                }

                int iCurrentGoodCount = RALREVAN.Util.Math.GetRandomValueInRange(iMinValue, iMaxValue);
                pOrder.SetResourceCount(strProductionGood, -iCurrentGoodCount);

                // Example: 9 units at 4 minutes each add 36 minutes.
                iCurrentOrderMinutes += (iCurrentGoodCount * iSingleETPT_Minutes);

                // Stops adding goods early once the total reaches the cutoff fraction of the
                // target. For example, a target of 120 with ratio 0.9 stops at 108 minutes. The
                // next test converts minutes back to seconds for the soft cutoff.
                if (iCurrentOrderMinutes >= iTargetETPT_Order_Minutes * ResourceOrderGenerationManager.Get.GetETPTRatioCutoffToStopAddingGoodsToOrder())
                {
                    break;
                }
                else if ((iCurrentOrderMinutes * 60) >= iSoftCutoffETPT_Order_Seconds)
                {
                    break;
                }
            }

            // Each rule runs only while no earlier rule has failed and only once the tracked-good
            // count reaches that rule's threshold. The first rule to fail sets its number as the
            // failure code.
            int iFailureCode = 0;
            // Rule 1: the order fails once the drawn number of current building orders equal it
            // exactly. Because the count is raised before the compare, a drawn value of 0 never
            // triggers.
            if (iFailureCode == 0 && iNumUnlockedGoods >= ResourceOrderGenerationManager.Get.GetNumberOfGoodsAtWhichRuleActivates(1))
            {
                int iNumPastOrdersToCheck = ResourceOrderGenerationManager.Get.GetRandomValueForRule(1);

                int iNumSimilar = 0;
                foreach (KeyValuePair<int, ResourceCollection> pPair in pResourceOrderTracker.CurrentBuildingOrders)
                {
                    if (pOrder.IsEqual(pPair.Value))
                    {
                        iNumSimilar++;
                        if (iNumSimilar == iNumPastOrdersToCheck)
                        {
                            iFailureCode = 1;
                            break;
                        }
                    }
                }
            }
            // Rule 2: compares resource codes only and ignores amounts. The set built here holds
            // the new order's codes.
            if (iFailureCode == 0 && iNumUnlockedGoods >= ResourceOrderGenerationManager.Get.GetNumberOfGoodsAtWhichRuleActivates(2))
            {
                int iNumPastOrdersToCheck = ResourceOrderGenerationManager.Get.GetRandomValueForRule(2);

                int iNumSimilar = 0;
                foreach (KeyValuePair<int, HashSet<string>> pPair in pResourceOrderTracker.CurrentOrderResourceSets)
                {
                    HashSet<string> set_strResourcesInPreviousOrder = new HashSet<string>(pOrder.GetResourceCodes());
                    if (set_strResourcesInPreviousOrder.SetEquals(pPair.Value))
                    {
                        iNumSimilar++;
                        if (iNumSimilar == iNumPastOrdersToCheck)
                        {
                            iFailureCode = 2;
                            break;
                        }
                    }
                }
            }
            // Rule 3: fails if any single resource appears in the drawn number of current orders.
            // Example: with 2, a resource present in two current orders fails the order.
            if (iFailureCode == 0 && iNumUnlockedGoods >= ResourceOrderGenerationManager.Get.GetNumberOfGoodsAtWhichRuleActivates(3))
            {
                int iNumPastOrdersToCheck = ResourceOrderGenerationManager.Get.GetRandomValueForRule(3);

                foreach (string strResource in pOrder.GetResourceCodes())
                {
                    int iNumSimilar_Per_Resource = 0;
                    foreach (KeyValuePair<int, HashSet<string>> pPair in pResourceOrderTracker.CurrentOrderResourceSets)
                    {
                        if (pPair.Value.Contains(strResource))
                        {
                            iNumSimilar_Per_Resource++;
                            if (iNumSimilar_Per_Resource == iNumPastOrdersToCheck)
                            {
                                iFailureCode = 3;
                                break;
                            }
                        }
                    }

                    if (iFailureCode > 0)
                    {
                        break;
                    }
                }
            }
            // Rule 4: looks at recently removed orders world-wide and stops after the drawn number
            // of non-matching sets. Example: with 3, at most three sets are compared. A value of 0
            // or less never reaches 0 by decrementing, so the whole list is checked.
            if (iFailureCode == 0 && iNumUnlockedGoods >= ResourceOrderGenerationManager.Get.GetNumberOfGoodsAtWhichRuleActivates(4))
            {
                int iNumPastOrdersToCheck = ResourceOrderGenerationManager.Get.GetRandomValueForRule(4);
                LinkedList<HashSet<string>> linkedList_strResources = pResourceOrderTracker.GetRecentOrders_Removal_World();

                if (linkedList_strResources != null)
                {
                    foreach (HashSet<string> set_strResources in linkedList_strResources)
                    {
                        if (set_strResources.SetEquals(set_strResourcesAlreadySelected))
                        {
                            iFailureCode = 4;
                            break;
                        }
                        else
                        {
                            iNumPastOrdersToCheck--;
                            if (iNumPastOrdersToCheck == 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // Rule 5: the same walk over recently created orders world-wide.
            if (iFailureCode == 0 && iNumUnlockedGoods >= ResourceOrderGenerationManager.Get.GetNumberOfGoodsAtWhichRuleActivates(5))
            {
                int iNumPastOrdersToCheck = ResourceOrderGenerationManager.Get.GetRandomValueForRule(5);
                LinkedList<HashSet<string>> linkedList_strResources = pResourceOrderTracker.GetRecentOrders_Creation_World();

                if (linkedList_strResources != null)
                {
                    foreach (HashSet<string> set_strResources in linkedList_strResources)
                    {
                        if (set_strResources.SetEquals(set_strResourcesAlreadySelected))
                        {
                            iFailureCode = 5;
                            break;
                        }
                        else
                        {
                            iNumPastOrdersToCheck--;
                            if (iNumPastOrdersToCheck == 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // Rule 6: the same walk over orders recently created for this building instance.
            if (iFailureCode == 0 && iNumUnlockedGoods >= ResourceOrderGenerationManager.Get.GetNumberOfGoodsAtWhichRuleActivates(6))
            {
                int iNumPastOrdersToCheck = ResourceOrderGenerationManager.Get.GetRandomValueForRule(6);
                LinkedList<HashSet<string>> linkedList_strResources = pResourceOrderTracker.GetRecentOrders_Creation_Building(iUniqueBuildingInstanceID);

                if (linkedList_strResources != null)
                {
                    foreach (HashSet<string> set_strResources in linkedList_strResources)
                    {
                        if (set_strResources.SetEquals(set_strResourcesAlreadySelected))
                        {
                            iFailureCode = 6;
                            break;
                        }
                        else
                        {
                            iNumPastOrdersToCheck--;
                            if (iNumPastOrdersToCheck == 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // On the 50th failed try, it stops recursing and keeps one random resource from the
            // failed order, with that resource's count, picked from indices 0 to count - 1.
            if (iFailureCode > 0)
            {
                if (iTryNumber == 50)
                {
                    strDebugDescription = "Full Failure";

                    int iCount = pOrder.GetResourceCodes().Count;
                    int iChoice = RALREVAN.Util.Math.GetRandomValueInRange(0, iCount - 1);

                    string strNewChoice = new List<string>(pOrder.GetResourceCodes())[iChoice];
                    pOrder = new ResourceCollection(strNewChoice, pOrder.GetResourceCount(strNewChoice));
                }
                else
                {
                    // Failure codes build up across retries, for example "1,3,3".
                    if (strDebugDescription == null)
                    {
                        strDebugDescription = iFailureCode.ToString();
                    }
                    else
                    {
                        strDebugDescription += "," + iFailureCode.ToString();
                    }

                    // Each retry draws afresh from the buckets and moves their history on. The
                    // deepest call's order and description are passed back up unchanged, because
                    // this call's failure code skips the success branches below.
                    pOrder = GenerateOrder(iTargetETPT_Order_Seconds,
                                           iSoftCutoffETPT_Order_Seconds,
                                           strCategoryGroupKey,
                                           strOrderContext,
                                           pResourceOrderTracker,
                                           iUniqueBuildingInstanceID,
                                           ref strDebugDescription,
                                           iTryNumber + 1);
                }
            }
            else if (iTryNumber == 1)
            {
                strDebugDescription = "Success";
            }
            else
            {
                // Example: "Success after 3 passes (1,4)".
                strDebugDescription = "Success after " + iTryNumber.ToString() + " passes (" + strDebugDescription + ")";
            }

            // The description reaches the caller only when order-generation details are switched
            // on; otherwise it is cleared.
            if (!DebugCommandHandler.Get.ShowOrderGenerationDetails)
            {
                strDebugDescription = null;
            }

            return pOrder;
        }

        /// <summary>
        /// Forwards the level-up to every generator, which only adds newly unlocked goods.
        /// </summary>
        public void Notify_LevelUp()
        {
            foreach (KeyValuePair<string, GoodGenerator> pPair in m_dct_strOrderCategoryGroupKey_to_pGoodGenerator)
            {
                pPair.Value.Notify_LevelUp();
            }
        }

        /// <summary>
        /// Has every generator drop goods that are no longer unlocked and then add new ones.
        /// </summary>
        public void ValidateBucket()
        {
            foreach (KeyValuePair<string, GoodGenerator> pPair in m_dct_strOrderCategoryGroupKey_to_pGoodGenerator)
            {
                pPair.Value.ValidateBucket();
            }
        }
    }
}
