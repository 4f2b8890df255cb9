/*
 * Builds a table of interactive decoration specs from the "Default" group of a config map keyed by
 * group name, then looks specs up by their UniqueID; any other group is ignored.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public class InteractiveDecorationSpecManager : GameComponent
    {
        private static InteractiveDecorationSpecManager s_instance;
        private Dictionary<string, InteractiveDecorationSpec> m_dct_pSpecs = new Dictionary<string, InteractiveDecorationSpec>();
        public InteractiveDecorationSpecManager() { s_instance = this; }
        public static InteractiveDecorationSpecManager Get { get { return s_instance; } }
        ~InteractiveDecorationSpecManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        /// <summary>
        /// Null input or a missing "Default" key leaves the table as it was. Entries are never
        /// cleared, so a repeated UniqueID, whether in one call or across two calls, makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Specs)
        {
            if (dct_lst_Specs == null)
            {
                return;
            }
            if (dct_lst_Specs.ContainsKey("Default"))
            {
                foreach (Dictionary<string, string> dctSpec in dct_lst_Specs["Default"])
                {
                    InteractiveDecorationSpec pSpec = new InteractiveDecorationSpec(dctSpec);
                    m_dct_pSpecs.Add(pSpec.UniqueID, pSpec);
                }
            }
        }
        /// <summary>
        /// Returns null for an unknown ID; a null ID throws from TryGetValue.
        /// </summary>
        public InteractiveDecorationSpec GetSpec(string strSpecID)
        {
            InteractiveDecorationSpec pSpec;
            if (m_dct_pSpecs.TryGetValue(strSpecID, out pSpec))
            {
                return pSpec;
            }
            return null;
        }
    }
}
