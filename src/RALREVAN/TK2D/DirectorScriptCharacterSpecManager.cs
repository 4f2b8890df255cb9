/*
 * Holds character specs built from the "Default" group of a configuration dictionary and serves
 * them by position or by unique char ID. Initialize builds each spec from its own string
 * dictionary and adds it to both the list and the ID dictionary, so the two stay in the same order
 * and size while IDs are distinct. Both lookups return null instead of throwing when the ID is
 * unknown or the index is out of range.
 */
using System;
using System.Collections.Generic;

namespace RALREVAN.TK2D
{
    public class DirectorScriptCharacterSpecManager : GameComponent
    {
        #region Public_Member_Functions - STANDARD HEADER

        public DirectorScriptCharacterSpecManager()
        {
            s_instance = this;
        }
        ~DirectorScriptCharacterSpecManager()
        {
            // CompareExchange sets the static reference to null only if it still equals this
            // instance, and does the compare and the write as one atomic step.
            System.Threading.Interlocked.CompareExchange(ref s_instance, null, this);
        }
        #endregion //Public_Member_Functions


        #region Public_Member_Properties - STANDARD HEADER

        public static DirectorScriptCharacterSpecManager Get
        {
            get { return s_instance; }
        }
        #endregion //Public_Member_Properties



        #region Public_Methods
        public void Initialize(Dictionary<String, List<Dictionary<String, String>>> dct_lst_Characters)
        {
            // A null configuration leaves the manager unchanged.
            if (dct_lst_Characters == null)
                return;

            // Keys other than "Default" are ignored.
            if (dct_lst_Characters.ContainsKey("Default"))
            {
                foreach (Dictionary<String, String> dct_Character in dct_lst_Characters["Default"])
                {
                    DirectorScriptCharacterSpec pDirectorScriptCharacterSpec = new DirectorScriptCharacterSpec(dct_Character);
                    m_lst_pDirectorScriptCharacterSpecs.Add(pDirectorScriptCharacterSpec);

                    // A repeated UniqueCharID makes Dictionary.Add throw ArgumentException, and at
                    // that point the spec is already in the list. Calling Initialize again appends
                    // to what is there instead of replacing it.
                    m_dct_strUniqueCharID_to_pDirectorScriptCharacterSpec.Add(pDirectorScriptCharacterSpec.UniqueCharID, pDirectorScriptCharacterSpec);
                }
            }
        }
        public Int32 GetNumDirectorScriptCharacterSpecs()
        {
            return m_lst_pDirectorScriptCharacterSpecs.Count;
        }
        public DirectorScriptCharacterSpec GetDirectorScriptCharacterSpecs(String strUniqueCharID)
        {
            DirectorScriptCharacterSpec pDirectorScriptCharacterSpec;
            // An unknown ID returns null. A null ID makes TryGetValue throw ArgumentNullException.
            if (m_dct_strUniqueCharID_to_pDirectorScriptCharacterSpec.TryGetValue(strUniqueCharID, out pDirectorScriptCharacterSpec))
                return pDirectorScriptCharacterSpec;
            else
                return null;
        }
        public DirectorScriptCharacterSpec GetDirectorScriptCharacterSpec(Int32 izIndex)
        {
            // Index 0 is the first spec loaded. A negative index or one equal to Count returns
            // null.
            if (izIndex >= 0 && izIndex < m_lst_pDirectorScriptCharacterSpecs.Count)
                return m_lst_pDirectorScriptCharacterSpecs[izIndex];
            else
                return null;
        }
        #endregion //Public_Methods


        #region Private_Members

        private static DirectorScriptCharacterSpecManager s_instance;

        private List<DirectorScriptCharacterSpec> m_lst_pDirectorScriptCharacterSpecs = new List<DirectorScriptCharacterSpec>();

        private Dictionary<String, DirectorScriptCharacterSpec> m_dct_strUniqueCharID_to_pDirectorScriptCharacterSpec = new Dictionary<String, DirectorScriptCharacterSpec>();
        #endregion //Private_Members
    }
}
