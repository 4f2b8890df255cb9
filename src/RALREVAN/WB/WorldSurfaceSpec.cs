/*
 * Holds one world surface definition taken from a string-keyed property dictionary. The
 * constructor reads every field once, and the read-only properties expose those values afterward.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
    public class WorldSurfaceSpec
    {
        string m_strID;
        List<string> m_lst_strAssets;
        bool m_bRaised;
        int m_iLevelUnlocked;
        ResourceCollection m_pPurchaseCost;

        public WorldSurfaceSpec(Dictionary<string, string> properties)
        {
            // ID is the only field read with a non-optional getter; every other field uses an
            // _Optional variant.
            m_strID = properties.GetString("ID");

            // The returned array is copied into a new List, so later edits to Assets do not touch
            // that array.
            m_lst_strAssets = new List<string>(properties.GetStringArray_Optional("Assets"));
            m_bRaised = properties.GetBool_Optional("Raised");
            // The 0 passed here is the fallback level.
            m_iLevelUnlocked = properties.GetInt_Optional("Level Unlocked", 0);
            m_pPurchaseCost = properties.GetResourceCollection_Optional("Purchase Cost", true);
        }

        public string ID { get { return m_strID; } }
        public List<string> Assets { get { return m_lst_strAssets; } }
        public bool Raised { get { return m_bRaised; } }
        public int LevelUnlocked { get { return m_iLevelUnlocked; } }
        public ResourceCollection PurchaseCost { get { return m_pPurchaseCost; } }
    }
}
