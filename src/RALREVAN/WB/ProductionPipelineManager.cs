using Google.Protobuf;
using RALREVAN.Util;
using System;
using System.Collections.Generic;
using System.IO;

namespace RALREVAN.WB
{
    public class ProductionPipelineManager : GameComponent
    {
        public SortedDictionary<int, List<ProductionGoodSpec>> GoodsByEstimatedTotalProductionTime { get { return m_dct_iEstimatedTotalProductionTime_to_lst_pGoods; } }

        public JSON_Tuning Tuning { get { return m_jTuning; } }

        public ProductionPipelineManager()
        {
            // Singleton.
            s_instance = this;
        }
        static ProductionPipelineManager()
        {
        }

        public static ProductionPipelineManager Get
        {
            get
            {
                // Singleton.
                return s_instance;
            }
        }

        ~ProductionPipelineManager()
        {
            // Singleton.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #region GameComponent.

        public virtual void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_data)
        {
            if (dct_lst_data == null)
            {
                return;
            }

            m_iMinimumLevelOfGoods = int.MaxValue;

            // Parse the production structures first, so that goods can be sorted into their structure upon creation.
            ProductionStructureSpec pProductionStructureSpec = null;
            HashSet<string> uniqueProductionGoodIDs = new HashSet<string>();
            int previousLevel = -1;
            if (dct_lst_data.ContainsKey("Default"))
            {
                int iRow = 0;
                foreach (Dictionary<string, string> properties in dct_lst_data["Default"])
                {
                    string strProductionStructureID = properties.GetString_Optional("Production Structure ID");
                    if (!string.IsNullOrEmpty(strProductionStructureID))
                    {
                        pProductionStructureSpec = new ProductionStructureSpec(properties);
                        m_dct_strProductionStructureID_to_pProductionStructureSpec.Add(pProductionStructureSpec.ProductionStructureID, pProductionStructureSpec);
                        previousLevel = -1;
                    }
                    else
                    {
                        ProductionGoodSpec goodSpec = new ProductionGoodSpec(properties, pProductionStructureSpec.ProductionStructureID, iRow);
                        previousLevel = goodSpec.LevelRequired;
                        uniqueProductionGoodIDs.Add(goodSpec.ID);

                        m_dct_strProductionGoodID_to_pProductionGoodSpec.Add(goodSpec.ID, goodSpec);
                        m_dct_strProductionGoodInventoryType_to_lst_pProductionGoodSpecs.TryGetValueOrInsertAndReturnNew(goodSpec.InventoryID).Add(goodSpec);

                        pProductionStructureSpec.AddGood(goodSpec);

                        m_iMinimumLevelOfGoods = System.Math.Min(m_iMinimumLevelOfGoods, goodSpec.LevelRequired);
                        m_set_strProductionCategories.Add(goodSpec.Category);

                        var vfxContexts = new string[] { JSONData.Get.Tuning_WB.ProductionPipeline.CategoryVFXContexts.TryGetValueOrReturnDefault(goodSpec.Category) };
                        ResourceSpecManager.Get.RegisterResource(goodSpec.ID, goodSpec.TextKey_Name, goodSpec.TextKey_Description, goodSpec.InventoryID, goodSpec.MarketID,
                            goodSpec.DefaultMarketValue, goodSpec.MaxMarketValue, goodSpec.LevelRequired, goodSpec.AlternateCost, "ProductionGood",
                            JSONData.Get.Tuning_WB.DooberCreationPriority.ProductionPriority, -1, vfxContexts);

                        // Register common asset types.
                        if (string.IsNullOrEmpty(ResourceSpecManager.Get.GetAsset(goodSpec.ID, "Default")))
                        {
                            List<string> assetTypes = ResourceSpecManager.Get.GetAllAssetTypesForResourceCode("GoodTemplate");
                            foreach (var assetType in assetTypes)
                            {
                                if (string.IsNullOrEmpty(ResourceSpecManager.Get.GetAsset(goodSpec.ID, assetType)))
                                {
                                    var genericAssetPath = ResourceSpecManager.Get.GetAsset("GoodTemplate", assetType);
                                    ResourceSpecManager.Get.RegisterAsset(genericAssetPath.Replace("<GoodTemplate>", goodSpec.ID), goodSpec.ID, assetType);
                                }
                            }
                        }

                        m_dct_iLevel_to_lst_strProductionGoodsUnlocked.TryGetValueOrInsertAndReturnNew(goodSpec.LevelRequired).Add(goodSpec.ID);
                    }
                    ++iRow;
                }
            }

            Dictionary<string, ProductionSingleSlotSpec> dct_SS_Specs = new Dictionary<string, ProductionSingleSlotSpec>();
            if (dct_lst_data.ContainsKey("Single Slot Production Contexts"))
            {
                foreach (Dictionary<string, string> properties in dct_lst_data["Single Slot Production Contexts"])
                {
                    ProductionSingleSlotSpec pSingleSlotSpec = new ProductionSingleSlotSpec(properties);
                    dct_SS_Specs.Add(pSingleSlotSpec.ContextID, pSingleSlotSpec);
                }
            }

            Dictionary<string, ProductionQueueSpec> dct_Q_Specs = new Dictionary<string, ProductionQueueSpec>();
            if (dct_lst_data.ContainsKey("Queue Production Contexts"))
            {
                foreach (Dictionary<string, string> properties in dct_lst_data["Queue Production Contexts"])
                {
                    ProductionQueueSpec pQueueSpec = new ProductionQueueSpec(properties);
                    dct_Q_Specs.Add(pQueueSpec.ContextID, pQueueSpec);
                }
            }

            if (dct_lst_data.ContainsKey("Harvest Amount Contexts"))
            {
                foreach (Dictionary<string, string> properties in dct_lst_data["Harvest Amount Contexts"])
                {
                    int iLevel = properties.GetInt("Level");
                    foreach (var kvp in properties)
                    {
                        if (kvp.Key != "Level")
                        {
                            m_dct_strHarvestContext_to_lst_iLevel_and_iAmount.TryGetValueOrInsertAndReturnNew(kvp.Key).Add(iLevel, int.Parse(kvp.Value));
                        }
                    }
                }
            }

            // Now that goods have been created and sorted into structures, update the structures accordingly.
            foreach (var kvp in m_dct_strProductionStructureID_to_pProductionStructureSpec)
            {
                string strSingleSlotProductionContext = kvp.Value.SingleSlotProductionContext;
                string strQueueProductionContext = kvp.Value.QueueProductionContext;
                if (!string.IsNullOrEmpty(strSingleSlotProductionContext))
                {
                    kvp.Value.SetSingleSlotProductionSpec(dct_SS_Specs[strSingleSlotProductionContext]);
                }
                else if (!string.IsNullOrEmpty(strQueueProductionContext))
                {
                    kvp.Value.SetQueueProductionSpec(dct_Q_Specs[strQueueProductionContext]);
                }
            }
        }

        public void Initialize_PostEconomy(Dictionary<string, List<Dictionary<string, string>>> dct_lst_data)
        {
            SortedDictionary<int, string> sortedItemsForDebug = new SortedDictionary<int, string>();
            foreach (var kvp in m_dct_strProductionGoodID_to_pProductionGoodSpec)
            {
                if (!kvp.Value.HasEstimatedTotalProductionTimeBeenSet())
                {
                    SetEstimatedTotalProductionTime(kvp.Value);
                }

                sortedItemsForDebug.Add(kvp.Value.RowForDebug, kvp.Key);
            }

            m_jTuning = new JSON_Tuning(dct_lst_data["Tuning"][0]);

            m_pProductionGoodRequirementSpawner = new ProductionGoodRequirementSpawner(m_dct_strProductionGoodID_to_pProductionGoodSpec, m_iMinimumLevelOfGoods);

#if !UNITY_IIOS
            if (DebugOptions.Get.OutputAlternateCosts)
            {
                Directory.CreateDirectory("../Staging/TuningOutput");
                StreamWriter sw = new StreamWriter("../Staging/TuningOutput/ProductionGoodAlternateCosts.csv");
                sw.WriteLine("Production Good ID,Alternate Cost");
                int currentRow = 0;
                foreach (var item in sortedItemsForDebug)
                {
                    for (; currentRow < item.Key; ++currentRow)
                    {
                        sw.WriteLine(",");
                    }
                    sw.WriteLine(item.Value + "," + GetProductionGoodSpec(item.Value).GetComputedAlternateCost().ToString().Substring(1));
                    ++currentRow;
                }
                sw.Close();
            }
#endif // !UNITY_IIOS
        }

        public void Initialize_PostStartup()
        {
            if (m_pProductionGoodRequirementSpawner_BuildingUpgrade == null)
            {
                var dct_strCategoryKeysToAllowedStructureCategories = CreateDataForProductionGoodRequirementSpawner_BuildingUpgrade();

                m_pProductionGoodRequirementSpawner_BuildingUpgrade = new ProductionGoodRequirementSpawner_BuildingUpgrade(dct_strCategoryKeysToAllowedStructureCategories, LevelManager.Get.GetLevel("xp", false));
            }
            else
            {
                RefreshCurrentlyUnlockedGoods();
                m_pProductionGoodRequirementSpawner_BuildingUpgrade.ValidateBucket();
            }
        }
        
        public void Shutdown()
        {
            m_pResourceOrderTracker =null;
        }
        #endregion //GameComponent

        #region Public Events.

        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            if(iMode==1)
            {
                return;
            }

            MiscContextData pData = pMessage as MiscContextData;
            ProductionPipelineManager_WorldBuilderData singleRestoreData = new ProductionPipelineManager_WorldBuilderData();
            singleRestoreData.ProductionGoodRequirementSpawnerBuildingUpgrade = m_pProductionGoodRequirementSpawner_BuildingUpgrade.WriteData(iMode);

            if(m_pResourceOrderTracker!=null)
            {
                singleRestoreData.ResourceOrderTracker = m_pResourceOrderTracker.WriteData(iMode);
            }

            pData.ProductionPipelineManagerData = singleRestoreData.ToByteString();
        }

        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if(iMode==1)
            {
                return;
            }

            MiscContextData pData = pMessage as MiscContextData;
            ProductionPipelineManager_WorldBuilderData singleRestoreData = new ProductionPipelineManager_WorldBuilderData();
            singleRestoreData.MergeFrom(pData.ProductionPipelineManagerData);

            m_pProductionGoodRequirementSpawner_BuildingUpgrade = null;
            if (singleRestoreData.ProductionGoodRequirementSpawnerBuildingUpgrade != null)
            {
                m_pProductionGoodRequirementSpawner_BuildingUpgrade = new ProductionGoodRequirementSpawner_BuildingUpgrade(iMode, singleRestoreData.ProductionGoodRequirementSpawnerBuildingUpgrade);
            }
            if (singleRestoreData.ResourceOrderTracker != null)
            {
                Dictionary<int, ResourceCollection> dct_instanceIDsToCurrentResourceOrders = null;
                if (m_pResourceOrderTracker!=null)
                {
                    dct_instanceIDsToCurrentResourceOrders = m_pResourceOrderTracker.CurrentBuildingOrders;
                }

                m_pResourceOrderTracker = new ResourceOrderTracker(iMode, singleRestoreData.ResourceOrderTracker, dct_instanceIDsToCurrentResourceOrders);
            }
        }
        
        public ProductionStructureSpec GetProductionStructureSpec(string strProductionStructureID)
        {
            return m_dct_strProductionStructureID_to_pProductionStructureSpec.TryGetValueOrReturnDefault(strProductionStructureID);
        }

        public ProductionGoodSpec GetProductionGoodSpec(string strProductionGoodID)
        {
            return m_dct_strProductionGoodID_to_pProductionGoodSpec.TryGetValueOrReturnDefault(strProductionGoodID);
        }

        public List<ProductionGoodSpec> GetProductionGoodsForInventoryType(int iInventoryID)
        {
            return m_dct_strProductionGoodInventoryType_to_lst_pProductionGoodSpecs.TryGetValueOrReturnDefault(iInventoryID);
        }

        public void TrackResourceOrderForBuilding(int iUniqueBuildingInstanceID, ResourceCollection pResourceOrder)
        {
            m_pResourceOrderTracker = m_pResourceOrderTracker == null ? new ResourceOrderTracker() : m_pResourceOrderTracker;
            m_pResourceOrderTracker.SetResourceOrderForBuilding(iUniqueBuildingInstanceID, pResourceOrder);
        }
        public void UntrackResourceOrderForBuilding(int iUniqueBuildingInstanceID)
        {
            m_pResourceOrderTracker = m_pResourceOrderTracker == null ? new ResourceOrderTracker() : m_pResourceOrderTracker;
            m_pResourceOrderTracker.ClearResourceOrderForBuilding(iUniqueBuildingInstanceID);
        }
        public ResourceCollection GetCollectionOfGoodsForEstimatedTotalProductionTime_BuildingUpgrade(int iTargetETPT_Order_Seconds, int iSoftCutoffETPT_Order_Seconds, int iUserLevel, string[] ary_strAllowedCategories, 
            string strCategoryGroupKey, string strOrderContext, int iUniqueBuildingInstanceID, 
            ref string strDebugDescription, bool bCommandLine = false)
        {
            ProductionGoodRequirementSpawner_BuildingUpgrade pSpawnerToUse = m_pProductionGoodRequirementSpawner_BuildingUpgrade;

            if (bCommandLine)
            {
                if (m_pCommandLine_ProductionGoodRequirementSpawner_BuildingUpgrade == null || m_iCommandLine_UserLevelForProductionGoodRequirementSpawner_BuildingUpgrade != iUserLevel)
                {
                    var dct_strCategoryKeysToAllowedStructureCategories = CreateDataForProductionGoodRequirementSpawner_BuildingUpgrade();
                    m_pCommandLine_ProductionGoodRequirementSpawner_BuildingUpgrade = new ProductionGoodRequirementSpawner_BuildingUpgrade(dct_strCategoryKeysToAllowedStructureCategories, iUserLevel);
                }

                pSpawnerToUse = m_pCommandLine_ProductionGoodRequirementSpawner_BuildingUpgrade;
            }

            m_pResourceOrderTracker = m_pResourceOrderTracker == null ? new ResourceOrderTracker() : m_pResourceOrderTracker;
            var pReward = pSpawnerToUse.GenerateOrder(
                iTargetETPT_Order_Seconds, iSoftCutoffETPT_Order_Seconds, 
                strCategoryGroupKey, strOrderContext,
                m_pResourceOrderTracker, iUniqueBuildingInstanceID,
                ref strDebugDescription);

            return pReward;
        }

        public ResourceCollection GetCollectionOfGoodsForEstimatedTotalProductionTime(int iEstimatedTotalProductionTime, int iUserLevel, string[] ary_strAllowedCategories, int iNumMaxItems, int iNumMaxDifferentItems)
        {
            return m_pProductionGoodRequirementSpawner.GetCollectionOfGoodsForEstimatedTotalProductionTime(iEstimatedTotalProductionTime, iUserLevel, ary_strAllowedCategories, iNumMaxItems, iNumMaxDifferentItems);
        }

        public List<string> GetProductionGoodIDs()
        {
            List<string> lst_strProductionGoods = new List<string>(m_dct_strProductionGoodID_to_pProductionGoodSpec.Keys);
            lst_strProductionGoods.RemoveAll(x => GetProductionGoodSpec(x).Disabled);

            return lst_strProductionGoods;
        }

        public List<string> GetProductionGoodsUnlockedForLevel(int iUserLevel)
        {
            List<string> lst_strProductionGoods = m_dct_iLevel_to_lst_strProductionGoodsUnlocked.TryGetValueOrReturnDefault(iUserLevel);
            if (lst_strProductionGoods != null && lst_strProductionGoods.Count > 0)
            {
                List<string> lst_strCopyOfProductionGoods = new List<string>(lst_strProductionGoods); 
                lst_strCopyOfProductionGoods.RemoveAll(x => GetProductionGoodSpec(x).Disabled);

                return lst_strCopyOfProductionGoods;
            }
            return null;
        }

        public List<string> GetAllUnlockedProductionGoods()
        {
            if (m_lst_strAllUnlockedProductionGoods.Count == 0)
            {
                RefreshCurrentlyUnlockedGoods();
            }
            return m_lst_strAllUnlockedProductionGoods;
        }

        public List<string> GetAllUnlockedProductionGoodsForLevel(int iUserLevel)
        {
            List<string> lst_strAllUnlockedProductionGoodsForLevel = new List<string>();
            foreach (var kvp in m_dct_strProductionGoodID_to_pProductionGoodSpec)
            {
                if (kvp.Value.IsUnlockedForLevel(iUserLevel) && !kvp.Value.Disabled)
                {
                    lst_strAllUnlockedProductionGoodsForLevel.Add(kvp.Key);
                }
            }
            return lst_strAllUnlockedProductionGoodsForLevel;
        }

        public void Notify_LevelUp()
        {
            RefreshCurrentlyUnlockedGoods();
            m_pProductionGoodRequirementSpawner_BuildingUpgrade.Notify_LevelUp();
        }

        public string GetRandomProductionGood(string strCategory)
        {
            var lst_strAvailableProductionGoods = GetAllUnlockedProductionGoodsForCategory_SortedByProductionTime(strCategory);
            return lst_strAvailableProductionGoods.GetRandomMember();
        }

        public string GetRandomProductionGoodForDifficulty(ProductionGoodDifficulty eDifficulty, string strCategory)
        {
            var lst_strAvailableProductionGoods = GetAllUnlockedProductionGoodsForCategory_SortedByProductionTime(strCategory);
            Dictionary<ProductionGoodDifficulty, float> dct_eDifficulty_to_fWeight = new Dictionary<ProductionGoodDifficulty, float>();
            dct_eDifficulty_to_fWeight.Add(eDifficulty, 1.0f);
            return GetRandomProductionGood_FromSortedList(lst_strAvailableProductionGoods, dct_eDifficulty_to_fWeight);
        }

        public ResourceCollection GetRandomProductionGoodsForDifficulties(Dictionary<ProductionGoodDifficulty, float> dct_eDifficulty_to_fWeight, string strCategory, int iNumProductionGoods)
        {
            ResourceCollection pCollection = new ResourceCollection();
            var lst_strAvailableProductionGoods = GetAllUnlockedProductionGoodsForCategory_SortedByProductionTime(strCategory);
            for (int i = 0; i < iNumProductionGoods; ++i)
            {
                var strProductionGoodID = GetRandomProductionGood_FromSortedList(lst_strAvailableProductionGoods, dct_eDifficulty_to_fWeight);
                pCollection.AddResourceCount(strProductionGoodID, 1);
            }
            return pCollection;
        }

        public bool IsProductionCategory(string strCategory)
        {
            return m_set_strProductionCategories.Contains(strCategory);
        }

        virtual public bool IsProductionResourceUnlocked(string strProductionGoodID)
        {
            return GetProductionGoodSpec(strProductionGoodID).IsUnlocked();
        }

        public string GetMostTimeIntensiveProductionGood(string strCategory)
        {
            var lst_strAvailableProductionGoods = GetAllUnlockedProductionGoodsForCategory_SortedByProductionTime(strCategory);

            if (lst_strAvailableProductionGoods.Count == 0)
            {
                return null;
            }

            string strProductionGoodID = lst_strAvailableProductionGoods[lst_strAvailableProductionGoods.Count - 1];
            int iLastEstimatedProductionTime = GetProductionGoodSpec(strProductionGoodID).EstimatedTotalProductionTimeInSeconds;
            var lst_strAvailableProductionGoodsWhichMatchLastTimeEstimate = lst_strAvailableProductionGoods.FindAll(x => GetProductionGoodSpec(x).EstimatedTotalProductionTimeInSeconds == iLastEstimatedProductionTime);
            return lst_strAvailableProductionGoodsWhichMatchLastTimeEstimate.GetRandomMember();
        }

        public int GetEstimatedProductionTimeToGenerateResources(ResourceCollection pCollection)
        {
            int iProductionTime = 0;
            foreach (var strResourceCode in pCollection.GetResourceCodes())
            {
                int iNumItems = (int)pCollection.GetResourceCount(strResourceCode);
                int iProductionTimePerItem = GetProductionGoodSpec(strResourceCode).EstimatedTotalProductionTimeInSeconds;
                iProductionTime += iNumItems * iProductionTimePerItem;
            }
            return iProductionTime;
        }

        public int GetEstimatedProductionTimeToGenerateResource(string strResourceCode)
        {
            return GetProductionGoodSpec(strResourceCode).EstimatedTotalProductionTimeInSeconds;
        }

        public string GetProductionPresentationContext(string strProductionGoodID)
        {
            ProductionGoodSpec pProductionGoodSpec = m_dct_strProductionGoodID_to_pProductionGoodSpec.TryGetValueOrReturnDefault(strProductionGoodID);
            ProductionStructureSpec pProductionStructureSpec = m_dct_strProductionStructureID_to_pProductionStructureSpec.TryGetValueOrReturnDefault(pProductionGoodSpec.ProductionStructureID);

            string strContext;

            // The structure's presentation context takes precedence over the production good's.
            if (!string.IsNullOrEmpty(pProductionStructureSpec.ProductionPresentationContext))
            {
                strContext = pProductionStructureSpec.ProductionPresentationContext;
            }
            else
            {
                strContext = pProductionGoodSpec.ProductionPresentationContext;
            }

            return strContext;
        }

        public void Notify_BuildingOrderGenerated(int iUniqueBuildingInstanceID, ResourceCollection pOrder)
        {
            m_pResourceOrderTracker.Notify_BuildingOrderGenerated(iUniqueBuildingInstanceID, pOrder);
        }

        public void Notify_BuildingOrderRemoved(int iUniqueBuildingInstanceID, ResourceCollection pOrder)
        {
            m_pResourceOrderTracker.Notify_BuildingOrderRemoved(iUniqueBuildingInstanceID, pOrder);
        }

        public int GetAmountOfGoodCreatedForLevel(string strHarvestAmountContext, int iLevel)
        {
            var pHarvestContext = m_dct_strHarvestContext_to_lst_iLevel_and_iAmount[strHarvestAmountContext];
            int iIndex = pHarvestContext.Keys.GetLastIndexLessThanOrEqualToValueInSortedList_BinarySearch(iLevel);
            return pHarvestContext.Values[iIndex];
        }

        #endregion // Public Events.

        #region Protected Internals.

        virtual protected bool IsIngredientAValidNonGoodResource(string strResourceCode)
        {
            return strResourceCode == "sc" || strResourceCode == "hc";
        }

        #endregion // Protected Internals.

        #region Private Internals.

        private void SetEstimatedTotalProductionTime(ProductionGoodSpec pGoodSpec)
        {
            int iIngredientProductionTime = 0;
            ResourceCollection pTotalComputedAlternateCost = new ResourceCollection();
            if (pGoodSpec.Ingredients.Count > 0)
            {
                foreach (var kvp in pGoodSpec.Ingredients)
                {
                    ProductionGoodSpec pIngredientSpec = m_dct_strProductionGoodID_to_pProductionGoodSpec.TryGetValueOrReturnDefault(kvp.Key);
                    if (pIngredientSpec != null)
                    {
                        if (!pIngredientSpec.HasEstimatedTotalProductionTimeBeenSet())
                        {
                            SetEstimatedTotalProductionTime(pIngredientSpec);
                        }

                        iIngredientProductionTime += pIngredientSpec.EstimatedTotalProductionTimeInSeconds * kvp.Value;

                        ResourceCollection pComputedAlternateCost = new ResourceCollection(pIngredientSpec.GetComputedAlternateCost());
                        pComputedAlternateCost.MultiplyResourceCountsByFactor(kvp.Value, RoundType.CloserToZero);
                        pTotalComputedAlternateCost.AddResourceCollection(pComputedAlternateCost);
                    }
                }
                pTotalComputedAlternateCost.AddResourceCollection(pGoodSpec.GetHurryCost(pGoodSpec.ProductionTime));
            }
            else
            {
                // Production good has no ingredients, and is purely self sufficient.
                pTotalComputedAlternateCost = new ResourceCollection(pGoodSpec.AlternateCost);
            }

            pGoodSpec.SetComputedAlternateCost(pTotalComputedAlternateCost);
            pGoodSpec.SetEstimatedTotalProductionTime((int)(pGoodSpec.ProductionTime + iIngredientProductionTime * JSONData.Get.Tuning_WB.ProductionPipeline.EstimatedTotalProductionTimeMultiplier));

            m_dct_iEstimatedTotalProductionTime_to_lst_pGoods.TryGetValueOrInsertAndReturnNew(pGoodSpec.EstimatedTotalProductionTimeInSeconds).Add(pGoodSpec);
        }

        private void RefreshCurrentlyUnlockedGoods()
        {
            m_lst_strAllUnlockedProductionGoods.Clear();
            foreach (var kvp in m_dct_strProductionGoodID_to_pProductionGoodSpec)
            {
                if (kvp.Value.IsUnlocked() && !kvp.Value.Disabled)
                {
                    m_lst_strAllUnlockedProductionGoods.Add(kvp.Key);
                }
            }
        }

        private List<string> GetAllUnlockedProductionGoodsForCategory_SortedByProductionTime(string strCategory)
        {
            List<string> lst_strAvailableProductionGoods = new List<string>(GetAllUnlockedProductionGoods());
            if (!string.IsNullOrEmpty(strCategory))
            {
                lst_strAvailableProductionGoods.RemoveAll(x => GetProductionGoodSpec(x).Category != strCategory);
            }

            lst_strAvailableProductionGoods.Sort((x, y) => { return GetProductionGoodSpec(x).EstimatedTotalProductionTimeInSeconds.CompareTo(GetProductionGoodSpec(y).EstimatedTotalProductionTimeInSeconds); });
            return lst_strAvailableProductionGoods;
        }

        private string GetRandomProductionGood_FromSortedList(List<string> lst_strAvailableProductionGoods, Dictionary<ProductionGoodDifficulty, float> dct_eDifficulties_to_fWeight)
        {
            if (lst_strAvailableProductionGoods.Count == 0)
            {
                return null;
            }

            var eRandomDifficulty = RALREVAN.Util.Math.GetRandomKeyForWeights(dct_eDifficulties_to_fWeight);

            int iStart = 0;
            int iEnd = 0;

            switch (eRandomDifficulty)
            {
                case ProductionGoodDifficulty.Easy:
                    {
                        iStart = 0;
                        iEnd = (lst_strAvailableProductionGoods.Count / 3) - 1;
                    }
                    break;
                case ProductionGoodDifficulty.Medium:
                    {
                        iStart = lst_strAvailableProductionGoods.Count / 3;
                        iEnd = iStart * 2 - 1;
                    }
                    break;
                case ProductionGoodDifficulty.Hard:
                    {
                        iStart = (lst_strAvailableProductionGoods.Count / 3) * 2;
                        iEnd = lst_strAvailableProductionGoods.Count - 1;
                    }
                    break;
            }

            int iRandomIndex = RALREVAN.Util.Math.GetRandomValueInRange(iStart, iEnd);
            string strProductionGoodID = lst_strAvailableProductionGoods[iRandomIndex];

            return strProductionGoodID;
        }

        private Dictionary<string, string[]> CreateDataForProductionGoodRequirementSpawner_BuildingUpgrade()
        {
            Dictionary<string, string[]> dct_strCategoryKeysToAllowedStructureCategories = new Dictionary<string, string[]>();

            int iNumBuildings = WorldObjectSpecManager.Get.GetNumBuildingSpecs();
            for (int i = 0; i < iNumBuildings; ++i)
            {
                BuildingSpec buildingSpec = WorldObjectSpecManager.Get.GetBuildingSpec(i);
                if (!string.IsNullOrEmpty(buildingSpec.OrderCategoryGroupKey) && !dct_strCategoryKeysToAllowedStructureCategories.ContainsKey(buildingSpec.OrderCategoryGroupKey))
                {
                    dct_strCategoryKeysToAllowedStructureCategories.Add(buildingSpec.OrderCategoryGroupKey, buildingSpec.OrderCategories);
                }
            }
            return dct_strCategoryKeysToAllowedStructureCategories;
        }
        #endregion // Private internals.

        public class JSON_Tuning
        {
            public Dictionary<string, float> MaxSCVariance = new Dictionary<string, float>();

            public JSON_Tuning(Dictionary<string, string> properties)
            {
                foreach (var kvp in properties)
                {
                    if (kvp.Key.StartsWith("Max SC Variance"))
                    {
                        string strBetweenCharacters = RALREVAN.Util.Text.GetTextBetweenCharacters(kvp.Key, '(', ')');
                        MaxSCVariance.Add(strBetweenCharacters, float.Parse(kvp.Value));
                    }
                }
            }
        }

        #region Static members.
        private static ProductionPipelineManager s_instance;
        #endregion // Static members.

        #region Instance members.

        private Dictionary<string, ProductionStructureSpec> m_dct_strProductionStructureID_to_pProductionStructureSpec = new Dictionary<string, ProductionStructureSpec>();
        
        // The heart of the class, all available goods.
        private Dictionary<string, ProductionGoodSpec> m_dct_strProductionGoodID_to_pProductionGoodSpec = new Dictionary<string, ProductionGoodSpec>();
        private Dictionary<int, List<ProductionGoodSpec>> m_dct_strProductionGoodInventoryType_to_lst_pProductionGoodSpecs = new Dictionary<int, List<ProductionGoodSpec>>(ValueComparers.s_IntCompare);

        private ProductionGoodRequirementSpawner m_pProductionGoodRequirementSpawner;
        private ProductionGoodRequirementSpawner_BuildingUpgrade m_pProductionGoodRequirementSpawner_BuildingUpgrade;
        private ProductionGoodRequirementSpawner_BuildingUpgrade m_pCommandLine_ProductionGoodRequirementSpawner_BuildingUpgrade;
        private int m_iCommandLine_UserLevelForProductionGoodRequirementSpawner_BuildingUpgrade = -1;

        private Dictionary<string, SortedList<int, int>> m_dct_strHarvestContext_to_lst_iLevel_and_iAmount = new Dictionary<string, SortedList<int, int>>();
        
        // Sorted by estimated time.
        private SortedDictionary<int, List<ProductionGoodSpec>> m_dct_iEstimatedTotalProductionTime_to_lst_pGoods = new SortedDictionary<int, List<ProductionGoodSpec>>();

        private Dictionary<int, List<string>> m_dct_iLevel_to_lst_strProductionGoodsUnlocked = new Dictionary<int, List<string>>(ValueComparers.s_IntCompare);

        private List<string> m_lst_strAllUnlockedProductionGoods = new List<string>();

        private HashSet<string> m_set_strProductionCategories = new HashSet<string>();

        private int m_iMinimumLevelOfGoods;

        private ResourceOrderTracker m_pResourceOrderTracker;

        private JSON_Tuning m_jTuning;
        #endregion // Instance members.
    } //ProductionPipelineManager
} // RALREVAN.WB Namespace
