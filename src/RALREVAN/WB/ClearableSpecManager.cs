/*
 * Holds the clearable specs for world objects, keyed by unique world object ID, behind a static
 * accessor that returns the most recently constructed instance. Initialize builds the table from
 * the "Default" group of parsed spec dictionaries, and the lookup methods then answer by ID.
 */
using Ralrevan.Gameserver.Worldbuilder.Proto;
using RALREVAN;
using System.Collections.Generic;
using UnityEngine.UI;

namespace RALREVAN.WB
{
    public class ClearableSpecManager : GameComponent
    {
        static ClearableSpecManager s_instance;

        Dictionary<string, ClearableSpec> m_dct_ClearableSpecs = new Dictionary<string, ClearableSpec>();

        public ClearableSpecManager()
        {
            s_instance = this;
        }

        public static ClearableSpecManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~ClearableSpecManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Clearables)
        {
            if (dct_lst_Clearables == null)
                return;

            if (dct_lst_Clearables.ContainsKey("Default"))
            {
                foreach (Dictionary<string, string> dct_ClearableSpec in dct_lst_Clearables["Default"])
                {
                    ClearableSpec pClearableSpec = new ClearableSpec(dct_ClearableSpec);
                    // Dictionary.Add throws on a repeated ID, so duplicate entries in the data, or
                    // a second call to Initialize with the same data, fail here.
                    m_dct_ClearableSpecs.Add(pClearableSpec.UniqueWorldObjectID, pClearableSpec);
                }
            }
        }

        public ClearableSpec GetClearableSpec(string strUniqueWorldObjectID)
        {
            ClearableSpec pSpec;
            // An unknown ID yields null rather than throwing; IsClearable gives the same answer as
            // a non-null result here.
            if (m_dct_ClearableSpecs.TryGetValue(strUniqueWorldObjectID, out pSpec))
                return pSpec;
            else
                return null;
        }

        public bool IsClearable(string strUniqueWorldObjectID)
        {
            return m_dct_ClearableSpecs.ContainsKey(strUniqueWorldObjectID);
        }

        public Dictionary<string, ClearableSpec>.KeyCollection GetAllClearableIDs()
        {
            // Returns the dictionary's live key view, not a copy.
            return m_dct_ClearableSpecs.Keys;
        }
    }
}
