using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.Util;

namespace RALREVAN.WB
{
    /// <summary>
    /// Builds random orders of goods whose combined estimated production time is close to a target.
    /// Only goods unlocked at the player's level, or at the minimum goods level if that is higher,
    /// are used.
    /// </summary>
    public class ProductionGoodRequirementSpawner
    {
        public class ItemGroup
        {
            public int Time = 0;
            public int Count = 0; 

            public ItemGroup(int iTime, int iCount)
            {
                Time = iTime;
                Count = iCount;
            }
        }

        public ProductionGoodRequirementSpawner(Dictionary<string, ProductionGoodSpec> dct_strProductionGoodID_to_pProductionGoodSpec, int iMinimumLevelOfGoods)
        {
            m_dct_strProductionGoodID_to_pProductionGoodSpec = dct_strProductionGoodID_to_pProductionGoodSpec;
            m_iMinimumLevelOfGoods = iMinimumLevelOfGoods;

            // With no goods, construction stops early and the order method returns null.
            if (m_dct_strProductionGoodID_to_pProductionGoodSpec.Count == 0)
            {
                return;
            }

            Dictionary<string, List<string>> dct_strProductionStructureID_to_lst_strProductionGoodID = new Dictionary<string, List<string>>();
            foreach(var kvp in m_dct_strProductionGoodID_to_pProductionGoodSpec)
            {
                List<string> lst_strProductionGoodID = dct_strProductionStructureID_to_lst_strProductionGoodID.TryGetValueOrInsertAndReturnNew(kvp.Value.ProductionStructureID);
                lst_strProductionGoodID.Add(kvp.Key);
                // Goods that share a structure share the same list instance, so later adds show up
                // in every entry. A duplicate good key throws.
                m_dct_strProductionGoodID_to_lst_strAllProductionGoodIDsFromSameProductionStructure.Add(kvp.Key, lst_strProductionGoodID);
            }
            dct_strProductionStructureID_to_lst_strProductionGoodID.Clear();
        }

        /// <summary>
        /// Identifies all unlocked production goods in the game as of the desired level. Then adds up the combined
        /// total of all production time that would result from creating all possible resources. This returns a
        /// mapping from combined production time to the collection of all unlocked resources that would provide 
        /// that amount of time.
        /// * dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods
        /// </summary>
        public ResourceCollection GetCollectionOfGoodsForEstimatedTotalProductionTime(
            int iEstimatedTotalProductionTime, 
            int iUserLevel,
            string[] ary_strAllowedCategories,
            int iNumMaxItems,
            int iNumMaxDifferentItems
        )
        {
            if( m_dct_strProductionGoodID_to_pProductionGoodSpec.Count == 0 )
            {
                return null;
            }

            // The unlocked-goods cache is rebuilt only when the level changes.
            if (m_iCachedLevel != iUserLevel)
            {
                CacheData(iUserLevel);
            }

            // IMPORTANT: EstimatedTotalProductionTimeInSeconds is going to be way off for anything w/multiple goods, since we assume all investment goes to producing only one of the good!

            // Removing seconds resolution because it is unclear what value this has:
            // it doesn't require a time other than '4 hours' and '4 hours' hardly needs
            // second accuracy. It does contribute to floating errors, though.
            iEstimatedTotalProductionTime = iEstimatedTotalProductionTime / 60;

            // these are times in minutes
            Dictionary<int, int> dct_iTimeInMinutesFromAvailableProductionGoods_to_iCount = new Dictionary<int, int>(ValueComparers.s_IntCompare);
            // A random count from 1 to iNumMaxItems is passed to the distributor as its forced
            // low-time count.
            int iForcedLowTimeCountInMinutes = Math.GetRandomValueInRange(1, iNumMaxItems);

            CurrencyDistributor pCurrencyDistributor;
            if (ary_strAllowedCategories == null || ary_strAllowedCategories.Length == 0)
            {
                pCurrencyDistributor = m_pGoodDistributor;
            }
            else
            {
                List<int> lst_iTimeInMinutesFromAvailableProductionGoods = new List<int>();
                foreach (var kvp in m_dct_strProductionGoodID_to_pProductionGoodSpec)
                {
                    // The category path builds its distributor on every call, using the same level
                    // rule as CacheData. Duplicate minute values are only added once.
                    if (kvp.Value.IsUnlockedForLevel(System.Math.Max(m_iCachedLevel, m_iMinimumLevelOfGoods)) &&
                        ary_strAllowedCategories.Contains(kvp.Value.Category) &&
                        kvp.Value.Disabled == false &&
                        kvp.Value.EstimatedTotalProductionTimeInSeconds > 0)
                    {
                        int iTime = kvp.Value.EstimatedTotalProductionTimeInSeconds / 60;
                        if (!lst_iTimeInMinutesFromAvailableProductionGoods.Contains(iTime))
                        {
                            lst_iTimeInMinutesFromAvailableProductionGoods.Add(iTime);
                        }
                    }
                }

                pCurrencyDistributor = new CurrencyDistributor(lst_iTimeInMinutesFromAvailableProductionGoods.ToArray());
            }

            // Get the approximate goods
            bool bGoodsApproximated = pCurrencyDistributor.GetDenominationCounts_Approximate(
                out dct_iTimeInMinutesFromAvailableProductionGoods_to_iCount,
                iNumMaxDifferentItems,
                iEstimatedTotalProductionTime,
                iForcedLowTimeCountInMinutes
            );

            // couldn't identify the correct mix of goods (deficiency in existing resource spec file):
            if (!bGoodsApproximated)
            {
                ResourceCollection pResourceCollection = new ResourceCollection();

                List<int> lst_iSortedTimes = new List<int>(m_dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods.Keys);
                lst_iSortedTimes.Sort();

                ProductionGoodSpec pGoodSpec = m_dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods[lst_iSortedTimes[0]][0];
                // Order counts are negative because the order takes goods away from the player.
                pResourceCollection.SetResourceCount(pGoodSpec.ID, -1);

                return pResourceCollection;
            }

            // structure representing the original grouping of available goods.
            List<ItemGroup> lst_pItemGroup = new List<ItemGroup>();
            Dictionary<int, int> dct_iTimeInMinutes_to_iNumGroupsAdded = new Dictionary<int, int>(ValueComparers.s_IntCompare);
            foreach( var kvp in dct_iTimeInMinutesFromAvailableProductionGoods_to_iCount )
            {
                lst_pItemGroup.Add(new ItemGroup(kvp.Key, kvp.Value));
                dct_iTimeInMinutes_to_iNumGroupsAdded.Add(kvp.Key, 1);
            }

            // A mapping of all possible production goods to their equivalent. Usually this is m_dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods,
            // but is replaced something different if a filter list is provided.
            Dictionary<int, List<ProductionGoodSpec>> dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods;
            // The good pools must use the same category filter as the distributor. Otherwise a
            // chosen time could have no matching goods.
            if (ary_strAllowedCategories == null || ary_strAllowedCategories.Length == 0)
            {
                dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods = m_dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods;
            }
            else
            {
                dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods = new Dictionary<int, List<ProductionGoodSpec>>(ValueComparers.s_IntCompare);
                foreach (var kvp in m_dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods)
                {
                    List<ProductionGoodSpec> lst_pProductionGoods = new List<ProductionGoodSpec>();
                    foreach (ProductionGoodSpec pSpec in kvp.Value)
                    {
                        if (ary_strAllowedCategories.Contains(pSpec.Category) &&
                            pSpec.Disabled == false)
                        {
                            lst_pProductionGoods.Add(pSpec);
                        }
                    }
                    if (lst_pProductionGoods.Count > 0)
                    {
                        dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods.Add(kvp.Key, lst_pProductionGoods);
                    }
                }
            }

            // NOTE: `dct_iTimeInMinutes_to_iNumGroupsAdded` is a count of how many times that time appears in lst_pItemGroup

            
            while (lst_pItemGroup.Count < iNumMaxDifferentItems)
            {
                List<ItemGroup> lst_pItemIndicesThatCanBeSplit = new List<ItemGroup>();

                // N.B. counts are valid if they have more than one item in them, and
                // if we have resources of that production time that have yet to be added
                for (int i = 0; i < lst_pItemGroup.Count; ++i)
                {
                    // A group can be split only when it has at least 2 units and its time bucket
                    // still has a good not yet assigned. This way each group can get its own good.
                    if (lst_pItemGroup[i].Count > 1 && 
                        dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods[lst_pItemGroup[i].Time].Count > dct_iTimeInMinutes_to_iNumGroupsAdded[lst_pItemGroup[i].Time] )
                    {
                        lst_pItemIndicesThatCanBeSplit.Add(lst_pItemGroup[i]);
                    }
                }

                // IMPORTANT: we may not always have enough goods in _some_ time groups, meaning we can't even use the different time that we wanted, in which case there's nothing to split

                if( lst_pItemIndicesThatCanBeSplit.Count == 0 || Math.CoinFlip() == false )
                {
                    break;
                }

                int iIndexToSplit = Math.GetRandomValueInRange(0, lst_pItemIndicesThatCanBeSplit.Count - 1);
                ItemGroup pGroupToSplit = lst_pItemIndicesThatCanBeSplit[iIndexToSplit];
                // Splitting leaves the group's total unchanged. For example, a count of 5 with a
                // move of 2 leaves groups of 2 and 3.
                int iAmountToMove = Math.GetRandomValueInRange(1, pGroupToSplit.Count - 1);

                lst_pItemGroup.Add(new ItemGroup(pGroupToSplit.Time, pGroupToSplit.Count - iAmountToMove));

                pGroupToSplit.Count = iAmountToMove;
                dct_iTimeInMinutes_to_iNumGroupsAdded[pGroupToSplit.Time]++;
            }

            // Make a copy of the time->product info so we don't accidentally clear our base data. We need to remove the
            // selected items after each use to make sure each resource appears only once.
            Dictionary<int, List<ProductionGoodSpec>> dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods_Copy = new Dictionary<int, List<ProductionGoodSpec>>(ValueComparers.s_IntCompare);
            // The lists are copied so that the RemoveAt calls below do not change the cached
            // pools.
            foreach (var kvp in dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods)
            {
                dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods_Copy.Add(kvp.Key, new List<ProductionGoodSpec>(kvp.Value));
            }
            
            // select the correct individual good for each item group
            ResourceCollection pResourceCollection_Result = new ResourceCollection();
            foreach (ItemGroup pItemGroup in lst_pItemGroup)
            {
                // randomly select from the pool of possible goods
                int iIndex = Math.GetRandomValueInRange(0, dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods_Copy[pItemGroup.Time].Count - 1);
                ProductionGoodSpec pGoodSpec = dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods_Copy[pItemGroup.Time][iIndex];

                // subtract that thing from the user hand
                pResourceCollection_Result.SetResourceCount(pGoodSpec.ID, -pItemGroup.Count);

                // remove that item from the pool of possibilities so that we lessen the chance of receiving the same item twice
                dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods_Copy[pItemGroup.Time].RemoveAt(iIndex);
            }

            return pResourceCollection_Result;
        }

        /// <summary>
        /// Groups goods by whole-minute production time. Goods with a time of 0 or less are
        /// skipped, so they never appear in orders.
        /// </summary>
        private void CacheData(int iUserLevel)
        {
            m_iCachedLevel = iUserLevel;
            m_dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods.Clear();

            List<int> lst_iTimeInMinutesFromAvailableProductionGoods = new List<int>();

            foreach (var kvp in m_dct_strProductionGoodID_to_pProductionGoodSpec)
            {
                if (kvp.Value.IsUnlockedForLevel(System.Math.Max(m_iCachedLevel, m_iMinimumLevelOfGoods)))
                {
                    ProductionGoodSpec pSpec = kvp.Value;
                    if (pSpec.EstimatedTotalProductionTimeInSeconds > 0)
                    {
                        int iTime = pSpec.EstimatedTotalProductionTimeInSeconds / 60;
                        if (!m_dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods.ContainsKey(iTime))
                        {
                            // Each minute value is added to the distributor only the first time a
                            // good with that time is seen.
                            lst_iTimeInMinutesFromAvailableProductionGoods.Add(iTime);
                        }

                        m_dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods.TryGetValueOrInsertAndReturnNew(iTime).Add(pSpec);
                    }
                }
            }

            m_pGoodDistributor = new CurrencyDistributor(lst_iTimeInMinutesFromAvailableProductionGoods.ToArray());
        }

        private Dictionary<string, ProductionGoodSpec> m_dct_strProductionGoodID_to_pProductionGoodSpec;
        private int m_iMinimumLevelOfGoods;

        private int m_iCachedLevel = -1;
        private Dictionary<int, List<ProductionGoodSpec>> m_dct_iEstimatedTotalProductionMinutes_to_lst_pUnlockedGoods = new Dictionary<int, List<ProductionGoodSpec>>(ValueComparers.s_IntCompare);
        private CurrencyDistributor m_pGoodDistributor;
        private Dictionary<string, List<string>> m_dct_strProductionGoodID_to_lst_strAllProductionGoodIDsFromSameProductionStructure = new Dictionary<string, List<string>>();
    }

}
