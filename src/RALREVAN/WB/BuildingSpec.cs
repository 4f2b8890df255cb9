/*
 * Reads every setting of a building type from its string property dictionary in one constructor
 * and exposes them read-only. The base spec is built first. Art configurations are then resolved
 * through WorldObjectSpecManager, with per-index overrides on low-end devices, and the remaining
 * values are parsed, including a nested BuildingResourceGenerationSpec. Lookup methods afterwards
 * derive values per level or index: clamped construction rewards, the upgrade time of the nearest
 * defined level, upgrade conditions re-evaluated by RefreshConditions, reward multipliers and a
 * sell price scaled from a purchase transaction. A non-empty production structure registers this
 * building's ID with the spec manager.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public class BuildingSpec : WorldObjectSpec
    {
        /// <summary>
        /// Fields marked properties are set once in the constructor and have no setters in this
        /// class.
        /// </summary>
        private bool m_bAllowedAsRandomSpawn;  //properties
        private bool m_bRelocatable; //properties
        private bool m_bSelectable; //properties
        private bool m_bShouldSpawnResidents; //properties
        private int m_iBuildTime;  //properties
        private int m_iMaxLevel;  //properties

        /// <summary>
        /// Upgrade times in seconds keyed by level; a level without its own entry uses the nearest
        /// lower key, as GetUpgradeTime shows.
        /// </summary>
        private Dictionary<int, int> m_dctUpgradeTimes;
        /// <summary>
        /// One condition tree per level key, with every tree re-evaluated in RefreshConditions.
        /// </summary>
        private Dictionary<int, ConditionTree> m_dctUpgradeConditions;

        /// <summary>
        /// Per-resource multipliers: GetRewardMultiplierForResource reads this one when bUpgrade is
        /// true and the sublevel one otherwise.
        /// </summary>
        private Dictionary<string, float> m_dct_strResource_to_fUpgradeRewardMultiplier;
        private Dictionary<string, float> m_dct_strResource_to_fSublevelRewardMultiplier;

        private string[] m_ary_strActionsOnPlace; //properties
        private string[] m_ary_strActionsOnBuildComplete; //properties
        private string m_strProductionStructure; //properties
        private string m_strLandmarkStructure; //properties
        private string m_strOrderBoardContext; //properties
        private string m_strTimedCargoShipmentPortContext; //properties
        private string m_strInteractiveDecorationStructure; //properties
        private int m_iStructureGrabberCategory; //properties
        /// <summary>
        /// Stays null when the Construction Reward key is absent, in which case
        /// GetConstructionReward returns null.
        /// </summary>
        private ResourceCollection[] m_ary_ConstructionRewards; //properties
        private BuildingResourceGenerationSpec m_pBuildingResourceGenerationSpec; //properties
        private float m_fBonusResourceChance;//properties
        private float m_fUpgradeStepsRating;//properties
        private float m_fMinOrderDifficultyRating;//properties
        private float m_fMaxOrderDifficultyRating;//properties
        private string[] m_ary_strOrderCategories;//properties
        /// <summary>
        /// Group key shared by buildings listing the same set of order categories.
        /// </summary>
        private string m_strOrderCategoryGroupKey;

        /// <summary>
        /// Filled in the constructor from the art config names; the first entry becomes the default
        /// art spec.
        /// </summary>
        private List<WorldObjectArtSpec> m_lst_pArtSpec;
        /// <summary>
        /// Cost and free flag per art config index, read by GetArtConfigCost and IsArtConfigFree.
        /// </summary>
        private Dictionary<int, ResourceCollection> m_dct_iArtConfigIndex_to_pCost;
        private Dictionary<int, bool> m_dct_iArtConfigIndex_to_bIsFree;
        private bool m_bCanCycleArt;
        private bool m_bCanStore; //properties
        private bool m_bCanSell; //properties
        /// <summary>
        /// Coefficients X, Y and Z of the sell price formula in GetSellPrice.
        /// </summary>
        private float m_fSellPricefactor_X; //properties
        private float m_fSellPricefactor_Y; //properties
        private float m_fSellPricefactor_Z; //properties

        private float m_fPercentBuildTimeRemovedOnAssist; //properties
        private float m_fPercentBuildTimeThresholdForAssist; //properties
        private ResourceCollection m_pConstructionAssistReward; //properties

        //Sounds
        private string m_strAnimationOnTouch;
        private string m_strAudioClipContextOnTouch;
        private string m_strAudioClipContextIdleProximity;


        /// <summary>
        /// The base constructor runs first, so UniqueWorldObjectID is already set when the
        /// production structure is registered at the end.
        /// </summary>
        public BuildingSpec(Dictionary<string, string> properties) : base(properties)
        {
            //Art configurations
            m_lst_pArtSpec = new List<WorldObjectArtSpec>();
            Dictionary<int, string> dctArtCfgIndexToArtCfgName = properties.GetDictionaryFromIntToString("Art Config Name", 0);
            Dictionary<int, string> dctArtCfgIndexToArtCfgNameLowEndDevice = null;
            // Override names are read only on low-end devices; elsewhere the dictionary stays null
            // and the default names are used.
            if (GameLogic.Get.IsLowEndDevice())
            {
                dctArtCfgIndexToArtCfgNameLowEndDevice = properties.GetDictionaryFromIntToString("Art Config Override Name For Low End Devices", 0);
            }
            WorldObjectSpecManager pSpecManager = WorldObjectSpecManager.Get;

            foreach (KeyValuePair<int, string> pair in dctArtCfgIndexToArtCfgName)
            {
                string artCfgName = pair.Value;
                if (dctArtCfgIndexToArtCfgNameLowEndDevice != null)
                {
                    string lowEndArtCfgName = dctArtCfgIndexToArtCfgNameLowEndDevice.TryGetValueOrReturnDefault(pair.Key);
                    // An index with no override, or an empty one, keeps its default name.
                    if (!string.IsNullOrEmpty(lowEndArtCfgName))
                    {
                        artCfgName = lowEndArtCfgName;
                    }
                }
                WorldObjectArtSpec pArtSpec = pSpecManager.GetArtSpecWithConfigName(artCfgName);
                m_lst_pArtSpec.Add(pArtSpec);
            }
            // At least one Art Config Name is required, because with none, reading element 0
            // throws.
            SetDefaultArtSpec(m_lst_pArtSpec[0]);

            m_bCanCycleArt = properties.GetBool_Optional("Can Cycle Art");
            m_dct_iArtConfigIndex_to_pCost = properties.GetDictionaryFromIntToResourceCollection_AllValues("Art Config Cost", true, false);
            m_dct_iArtConfigIndex_to_bIsFree = properties.GetDictionaryFromIntToBool_AllValues("Art Config Is Free");

            m_bAllowedAsRandomSpawn = properties.GetBool("Allowed As Random Spawn");
            m_bRelocatable = properties.GetBool("Relocatable");
            m_bSelectable = properties.GetBool("Selectable");
            m_bShouldSpawnResidents = properties.GetBool("Should Spawn Residents");
            m_ary_strActionsOnPlace = properties.GetArrayOfStrings_Optional("Actions On Place");
            m_ary_strActionsOnBuildComplete = properties.GetArrayOfStrings_Optional("Actions On Build Complete");
            m_iBuildTime = properties.GetSecondsFromTimeText_Optional("Build Time");
            m_dctUpgradeTimes = properties.GetDictionaryFromIntToSeconds("Upgrade Time", 2);
            m_dct_strResource_to_fUpgradeRewardMultiplier = properties.GetDictionaryFromStringToFloat("Upgrade Reward Multiplier");
            m_dct_strResource_to_fSublevelRewardMultiplier = properties.GetDictionaryFromStringToFloat("Sublevel Reward Multiplier");
            m_dctUpgradeConditions = properties.GetDictionaryFromIntToConditionTree("Conditions To Upgrade", 2);
            // The ?? turns an absent or null value into an empty string, so ProductionStructure is
            // never null.
            m_strProductionStructure = properties.GetString_Optional("Production Structure") ?? string.Empty;
            m_strLandmarkStructure = properties.GetString_Optional("Landmark Structure");
            m_strInteractiveDecorationStructure = properties.GetString_Optional("Interactive Decoration Structure");
            m_strOrderBoardContext = properties.GetString_Optional("Order Board Context");
            m_strTimedCargoShipmentPortContext = properties.GetString_Optional("Timed Cargo Shipment Port Context");
            m_iStructureGrabberCategory = properties.GetInt_Optional("Structure Grabber Category", 0);
            // Checked with ContainsKey so a building without the key keeps a null array and the
            // array parser is not called.
            if (properties.ContainsKey("Construction Reward"))
            {
                m_ary_ConstructionRewards = properties.GetResourceCollectionArray("Construction Reward", false);
            }
            m_iMaxLevel = properties.GetInt_Optional("Max Level", 0);
            // The nested spec scans this same property dictionary for its own keys.
            m_pBuildingResourceGenerationSpec = new BuildingResourceGenerationSpec(properties);
            m_fBonusResourceChance = properties.GetFloat_Optional("Bonus Resource Chance");
            m_fUpgradeStepsRating = properties.GetFloat_Optional("Upgrade Steps Rating");
            m_fMinOrderDifficultyRating = properties.GetFloat_Optional("Min Order Difficulty Rating");
            m_fMaxOrderDifficultyRating = properties.GetFloat_Optional("Max Order Difficulty Rating");
            m_ary_strOrderCategories = properties.GetArrayOfStrings_Optional("Order Categories");
            // Sorting a copy leaves OrderCategories in its listed order while the group key
            // becomes independent of that order, so "B, A" and "A, B" give the same key.
            List<string> lstOrderCategories = new List<string>(m_ary_strOrderCategories);
            lstOrderCategories.Sort();
            m_strOrderCategoryGroupKey = lstOrderCategories.ToString_CommaSeparated(true);
            m_bCanStore = properties.GetBool_Optional("Can Store");
            m_bCanSell = properties.GetBool_Optional("Can Sell");
            m_fSellPricefactor_X = properties.GetFloat_Optional("Sell Price Factor X");
            m_fSellPricefactor_Y = properties.GetFloat_Optional("Sell Price Factor Y");
            m_fSellPricefactor_Z = properties.GetFloat_Optional("Sell Price Factor Z");

            m_fPercentBuildTimeRemovedOnAssist = properties.GetFloat_Optional("Percent Build Time Removed On Assist");
            m_fPercentBuildTimeThresholdForAssist = properties.GetFloat_Optional("Percent Build Time Threshold For Assist");
            m_pConstructionAssistReward = properties.GetResourceCollection_Optional("Construction Assist Reward", false);

            //Sounds
            m_strAnimationOnTouch = properties.GetString_Optional("Animation On Touch");
            m_strAudioClipContextOnTouch = properties.GetString_Optional("Audio Clip Context On Touch");
            m_strAudioClipContextIdleProximity = properties.GetString_Optional("Audio Clip Context Idle Proximity");

            // Only buildings with a production structure are registered, under that structure's
            // name.
            if (!string.IsNullOrEmpty(m_strProductionStructure))
            {
                WorldObjectSpecManager.Get.AddProductionStructureWorldObjectID(m_strProductionStructure, this.UniqueWorldObjectID);
            }
        }

        //Properties
        public bool AllowedAsRandomSpawn
        {
            get
            {
                return m_bAllowedAsRandomSpawn;
            }
        }

        public bool Relocatable
        {
            get
            {
                return m_bRelocatable;
            }
        }

        public bool Selectable
        {
            get
            {
                return m_bSelectable;
            }
        }

        public bool ShouldSpawnResidents
        {
            get
            {
                return m_bShouldSpawnResidents;
            }
        }

        public int BuildTime
        {
            get
            {
                return m_iBuildTime;
            }
        }

        public int MaxLevel
        {
            get
            {
                return m_iMaxLevel;
            }
        }

        public string[] ActionsOnPlace
        {
            get
            {
                return m_ary_strActionsOnPlace;
            }
        }

        public string[] ActionsOnBuildComplete
        {
            get
            {
                return m_ary_strActionsOnBuildComplete;
            }
        }

        public string ProductionStructure
        {
            get
            {
                return m_strProductionStructure;
            }
        }

        public string LandmarkStructure
        {
            get
            {
                return m_strLandmarkStructure;
            }
        }

        public string OrderBoardContext
        {
            get
            {
                return m_strOrderBoardContext;
            }
        }

        public string TimedCargoShipmentPortContext
        {
            get
            {
                return m_strTimedCargoShipmentPortContext;
            }
        }

        public string InteractiveDecorationStructure
        {
            get { return m_strInteractiveDecorationStructure; }
        }

        public int StructureGrabberCategory
        {
            get { return m_iStructureGrabberCategory; }
        }

        public BuildingResourceGenerationSpec ResourceGenerationSpec
        {
            get
            {
                return m_pBuildingResourceGenerationSpec;
            }
        }

        public float BonusResourceChance
        {
            get
            {
                return m_fBonusResourceChance;
            }
        }

        public float UpgradeStepsRating
        {
            get { return m_fUpgradeStepsRating; }
        }

        public float MinOrderDifficultyRating
        {
            get { return m_fMinOrderDifficultyRating; }
        }

        public float MaxOrderDifficultyRating
        {
            get { return m_fMaxOrderDifficultyRating; }
        }

        public string[] OrderCategories
        {
            get { return m_ary_strOrderCategories; }
        }

        public string OrderCategoryGroupKey
        {
            get { return m_strOrderCategoryGroupKey; }
        }

        public List<WorldObjectArtSpec> AllArtSpecs
        {
            get
            {
                return m_lst_pArtSpec;
            }
        }

        public Dictionary<int, ResourceCollection> ArtSpecCosts
        {
            get { return m_dct_iArtConfigIndex_to_pCost; }
        }

        public bool CanCycleArt
        {
            get
            {
                return m_bCanCycleArt;
            }
        }

        public bool CanStore
        {
            get { return m_bCanStore; }
        }

        public bool CanSell
        {
            get { return m_bCanSell; }
        }

        public float SellPriceFactor_X
        {
            get { return m_fSellPricefactor_X; }
        }

        public float SellPriceFactor_Y
        {
            get { return m_fSellPricefactor_Y; }
        }

        public float SellPriceFactor_Z
        {
            get { return m_fSellPricefactor_Z; }
        }

        public float PercentBuildTimeRemovedOnAssist
        {
            get { return m_fPercentBuildTimeRemovedOnAssist; }
        }

        public float PercentBuildTimeThresholdForAssist
        {
            get { return m_fPercentBuildTimeThresholdForAssist; }
        }

        public ResourceCollection ConstructionAssistReward
        {
            get { return m_pConstructionAssistReward; }
        }

        //Sounds
        public string AnimationOnTouch
        {
            get
            {
                return m_strAnimationOnTouch;
            }
        }

        public string AudioClipContextOnTouch
        {
            get
            {
                return m_strAudioClipContextOnTouch;
            }
        }

        public string AudioClipContextIdleProximity
        {
            get
            {
                return m_strAudioClipContextIdleProximity;
            }
        }


        //Getters
        public ResourceCollection GetConstructionReward(int iObjectInstance)
        {
            if (m_ary_ConstructionRewards == null || m_ary_ConstructionRewards.Length == 0)
            {
                return null;
            }
            //integer keys => only allow up to max index of array
            int iReward = System.Math.Min(m_ary_ConstructionRewards.Length - 1, iObjectInstance);
            // Example: with 3 rewards, instance 5 clamps to index 2 and instance 1 uses index 1; a
            // negative instance is not clamped, so indexing throws.
            return m_ary_ConstructionRewards[iReward];
        }

        /// <summary>
        /// Returns the time of the highest key from 1 to iLevel. Example: with keys 1 and 5, levels
        /// 1 to 4 get key 1's time and level 5 and above get key 5's time. If no key in that range
        /// exists, key 0 is read, and that throws unless the dictionary holds it.
        /// </summary>
        public int GetUpgradeTime(int iLevel)
        {
            int iUpgradeTime = 0;
            for (int i = 1; i <= iLevel; i++)
            {
                if (m_dctUpgradeTimes.ContainsKey(i))
                {
                    iUpgradeTime = i;
                }
            }
            return m_dctUpgradeTimes[iUpgradeTime];
        }

        public ConditionTree GetConditionsToUpgrade(int iLevel)
        {
            // Looks up the exact level only, unlike GetUpgradeTime, which falls back to a lower
            // level.
            return m_dctUpgradeConditions.TryGetValueOrReturnDefault(iLevel);
        }

        public override void RefreshConditions()
        {
            // Base conditions are refreshed before the upgrade trees.
            base.RefreshConditions();

            //Need to iterate over all levels
            foreach (KeyValuePair<int, ConditionTree> conditionPair in m_dctUpgradeConditions)
            {
                foreach (ConditionNode pLeaf in conditionPair.Value.LeafNodes)
                {
                    // Each leaf's truth comes from RequirementsChecker and is pushed up to its
                    // ancestors, so the root of every level's tree reflects current requirements,
                    // not only the next level's.
                    conditionPair.Value.SetTruthValueAndPropagateToAncestors(pLeaf, RequirementsChecker.Get.IsRequirementMet(pLeaf.Condition));
                }
            }
        }

        public float GetRewardMultiplierForResource(string strResource, bool bUpgrade)
        {
            // A resource missing from the chosen dictionary gets the helper's default value.
            if (!bUpgrade)
            {
                return m_dct_strResource_to_fSublevelRewardMultiplier.TryGetValueOrReturnDefault(strResource);
            }
            else
            {
                return m_dct_strResource_to_fUpgradeRewardMultiplier.TryGetValueOrReturnDefault(strResource);
            }
        }

        public WorldObjectArtSpec GetArtSpec(int iIndex)
        {
            // iIndex is a position in m_lst_pArtSpec, and an out-of-range index throws.
            return m_lst_pArtSpec[iIndex];
        }

        /// <summary>
        /// Gets the price for a building, if sold for resources or a cash factor
        /// </summary>
        public ResourceCollection GetSellPrice(ResourceCollection pPurchaseTransaction, int iLevel)
        {
            ResourceCollection pSellPrice = new ResourceCollection(pPurchaseTransaction);
            // The factor is -(X + Y * (level - 1)^Z), so every count changes sign. Example: X =
            // 0.5, Y = 0.1, Z = 1 at level 3 gives -(0.5 + 0.1 * 2) = -0.7. At level 1 the power
            // term is 0 for a positive Z, so the factor is just -X, but with Z = 0 it is 1 and the
            // factor is -(X + Y).
            float fSellFactor = -1 * (m_fSellPricefactor_X + m_fSellPricefactor_Y *
                UnityEngine.Mathf.Pow(iLevel - 1, m_fSellPricefactor_Z));
            // Fractional counts after scaling are rounded with RoundType.CloserToZero.
            pSellPrice.MultiplyResourceCountsByFactor(fSellFactor, RoundType.CloserToZero);

            return pSellPrice;
        }

        public ResourceCollection GetArtConfigCost(int iArtConfigIndex)
        {
            return m_dct_iArtConfigIndex_to_pCost.TryGetValueOrReturnDefault(iArtConfigIndex);
        }

        public bool IsArtConfigFree(int iArtConfigIndex)
        {
            return m_dct_iArtConfigIndex_to_bIsFree.TryGetValueOrReturnDefault(iArtConfigIndex);
        }
    }
}
