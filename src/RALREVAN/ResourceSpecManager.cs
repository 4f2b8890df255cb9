/*
 * Keeps the catalogue of resource specs indexed three ways, by load order, unique code and market
 * ID, plus per-resource art assets keyed by asset type. Initialize loads specs, the
 * starting-resources string and asset rows from tables keyed by sheet name. RegisterResource and
 * RegisterAsset add more entries from code afterwards. Specs added without a display priority are
 * numbered after the highest priority seen so far, and GetAsset falls back to a "Default" asset
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RALREVAN.Util;
using Math = System.Math;

namespace RALREVAN
{
    public class ResourceSpecManager : GameComponent
    {
		// Private Static Variables

		private static ResourceSpecManager s_instance;

		// Private Classes

		private class AssetInfo
		{
			public string Asset;
			public bool IsSpriteAssetListKey; 
		}

		// Private Members

        // Default Specs
        private string m_strStartingResources;
        /// <summary>
        /// Holds specs in insertion order for index lookups; the two dictionaries below hold the
        /// same specs keyed differently.
        /// </summary>
        private List<ResourceSpec> m_lst_ResourceSpecs = new List<ResourceSpec>();
        private Dictionary<string, ResourceSpec> m_dct_ResourceSpecs = new Dictionary<string, ResourceSpec>();
        private Dictionary<uint, ResourceSpec> m_iMarketID_to_pResourceSpec = new Dictionary<uint, ResourceSpec>();

        // Custom Art Assets (Map(Map))
        private Dictionary<string, Dictionary<string, AssetInfo>> m_dct_strResourceCode_to_strAssetType_to_pAssetInfo = new Dictionary<string, Dictionary<string, AssetInfo>>();

        /// <summary>
        /// -1 means no priority has been seen yet, so the first auto-numbered spec gets 0.
        /// </summary>
        private int m_iHighestDisplayPrioritySeen = -1;

		// Constructors

        public ResourceSpecManager()
		{
			s_instance = this;
		}

		// Static Constructors

        static ResourceSpecManager()
		{

		}

		// GameComponent Implementation

		public static ResourceSpecManager Get
		{
			get { return s_instance; }
		}

		// GameComponent Implementation

        ~ResourceSpecManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

        // Properties

        public string StartingResources
        {
            get { return m_strStartingResources; }
        }

		// Public Methods

        public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_ResourceSpecs)
        {
            if (dct_lst_ResourceSpecs == null)
                return;

            // Only the counter is reset here, not the spec tables, so loading the same codes twice
            // makes AddSpec throw on the duplicate key.
            m_iHighestDisplayPrioritySeen = -1;

            if (dct_lst_ResourceSpecs.ContainsKey("Default"))
            {
                foreach (Dictionary<string, string> pProperties in dct_lst_ResourceSpecs["Default"])
                {
                    ResourceSpec pSpec = ResourceSpecFactory.Get.CreateResourceSpec(pProperties);
                    AddSpec(pSpec);

                    // Need to know this so we know how high up to auto-inc resources that don't specify a display priority directly
                    m_iHighestDisplayPrioritySeen = Math.Max(m_iHighestDisplayPrioritySeen, pSpec.DisplayPriority); 
                }
            }

            // "Starting Resources" is required: the indexer throws KeyNotFoundException when the
            // sheet is missing, and only the first row is read.
            m_strStartingResources = dct_lst_ResourceSpecs["Starting Resources"][0].GetString("Starting Resources");

            // Art Assets
            if (dct_lst_ResourceSpecs.ContainsKey("Art Assets"))
            {
                foreach (Dictionary<string, string> pProperties in dct_lst_ResourceSpecs["Art Assets"])
                {
                    string strUniqueResourceCode = pProperties.GetString("Unique Resource Code");
                    string strAssetType = pProperties.GetString("Asset Type");

						AssetInfo pAssetInfo = new AssetInfo();
						pAssetInfo.Asset = pProperties.GetString("Asset");
						pAssetInfo.IsSpriteAssetListKey = pProperties.GetBool_Optional("Asset Is Sprite Asset List Key");

                        // A later row with the same code and asset type replaces the earlier one.
                        m_dct_strResourceCode_to_strAssetType_to_pAssetInfo.TryGetValueOrInsertAndReturnNew(strUniqueResourceCode)[strAssetType] = pAssetInfo;
                }
            }
        }

		public void RegisterResource(string strResourceCode, string strTextKey_Name, string strTextKey_Description, int iInventoryID, int iMarketID, int iDefaultMarketValue, int iMaxMarketValue, int iItemLevel, ResourceCollection pAlternateCost, string strDooberCategory, int iCreationPriority, int iDisplayPriority = -1, string[] ary_strVFXContexts = null)
		{
            if (iDisplayPriority == -1)
                iDisplayPriority = (m_iHighestDisplayPrioritySeen = m_iHighestDisplayPrioritySeen + 1);

			ResourceSpec pSpec = new ResourceSpec(strResourceCode, strTextKey_Name, strTextKey_Description, iDisplayPriority, iInventoryID, iMarketID, iDefaultMarketValue, iMaxMarketValue, iItemLevel, pAlternateCost, strDooberCategory, ary_strVFXContexts, iCreationPriority);
            AddSpec(pSpec);
		}

		public void RegisterAsset(string strAsset, string strResourceCode, string strAssetType, bool bIsSpriteAssetListKey = false)
		{
			AssetInfo pAssetInfo = new AssetInfo();
			pAssetInfo.Asset = strAsset;
			pAssetInfo.IsSpriteAssetListKey = bIsSpriteAssetListKey;

			m_dct_strResourceCode_to_strAssetType_to_pAssetInfo.TryGetValueOrInsertAndReturnNew(strResourceCode)[strAssetType] = pAssetInfo;
		}

        public List<string> GetAllAssetTypesForResourceCode(string strResourceCode)
        {
            // Throws KeyNotFoundException for a code with no assets. The result is a new list, so
            // callers can change it without touching the table.
            return new List<string>(m_dct_strResourceCode_to_strAssetType_to_pAssetInfo[strResourceCode].Keys);
        }

        public string GetAsset(string strResourceCode, string strAssetType)
        {
            bool bIsSpriteAssetListKey;

            return GetAsset(strResourceCode, strAssetType, out bIsSpriteAssetListKey);
        }

		public string GetAsset(string strResourceCode, string strAssetType, out bool bIsSpriteAssetListKey)
		{
            Dictionary<string, AssetInfo> dct_strAssetType_to_pAssetInfo = m_dct_strResourceCode_to_strAssetType_to_pAssetInfo.TryGetValueOrReturnDefault(strResourceCode);
            if (dct_strAssetType_to_pAssetInfo == null)
            {
                bIsSpriteAssetListKey = false;
                return null;
            }

			AssetInfo pAssetInfo = dct_strAssetType_to_pAssetInfo.TryGetValueOrReturnDefault(strAssetType);
			if (pAssetInfo != null)
			{
				bIsSpriteAssetListKey = pAssetInfo.IsSpriteAssetListKey;
				return pAssetInfo.Asset;
			}

			// A code registered only under "Default" returns that asset for any requested type,
			// such as "Icon".
			pAssetInfo = dct_strAssetType_to_pAssetInfo.TryGetValueOrReturnDefault("Default");
			if (pAssetInfo != null)
			{
				bIsSpriteAssetListKey = pAssetInfo.IsSpriteAssetListKey;
				return pAssetInfo.Asset;
			}
			
			// Returns null with the flag false when neither the requested type nor "Default" is
			// registered, as for an unknown code.
			bIsSpriteAssetListKey = false;
			return null;
		}

        public int GetNumResourceSpecs()
        {
            return m_lst_ResourceSpecs.Count;
        }

        public ResourceSpec GetResourceSpec(string strUniqueResourceCode)
        {
            return m_dct_ResourceSpecs.TryGetValueOrReturnDefault(strUniqueResourceCode);
        }

        public ResourceSpec GetResourceSpec(int iIndex)
        {
            // Out-of-range indexes return null instead of throwing.
            if (0 <= iIndex && iIndex < m_lst_ResourceSpecs.Count)
                return m_lst_ResourceSpecs[iIndex];

            return null;
        }

        public ResourceSpec GetResourceSpecFromMarketID(uint iMarketID)
        {
            return m_iMarketID_to_pResourceSpec.TryGetValueOrReturnDefault(iMarketID);
        }

        private void AddSpec(ResourceSpec pSpec)
        {
            m_lst_ResourceSpecs.Add(pSpec);

            // Codes must be unique: Dictionary.Add throws ArgumentException on a repeat, after the
            // spec has already been appended to the list.
            m_dct_ResourceSpecs.Add(pSpec.UniqueResourceCode, pSpec);

            // Negative market IDs mean no market entry; non-negative ones must also be unique, for
            // the same reason.
            if (pSpec.MarketID >= 0)
                m_iMarketID_to_pResourceSpec.Add((uint)pSpec.MarketID, pSpec);
        }
    }
}
