namespace RALREVAN.TK2D
{
    using System.Collections.Generic;
    using Util;
    using UnityEngine;

    /// <summary> Houses data related to an on-screen character the TK2D Director.  Includes a unique reference ID and various asset references</summary>
    public class DirectorScriptCharacterSpec
    {
        private string m_strUniqueCharID;
        private string m_strDisplayNameKey;
        private Dictionary<string, string> m_dct_strMood_to_strAsset = new Dictionary<string, string>();
        
        /// <summary>
        /// Reads the three named keys from the property table and parses "Mood Assets" into a
        /// mood-to-asset map, replacing the empty map set at declaration.
        /// </summary>
        public DirectorScriptCharacterSpec(Dictionary<string, string> properties)
        {
            m_strUniqueCharID = properties.GetString("Unique Character ID");
            m_strDisplayNameKey = properties.GetString("Display Name Key");
            
            string mood_assets = properties.GetString("Mood Assets");
            m_dct_strMood_to_strAsset = Text.GetDictionaryFromStringToString(mood_assets);
        }
        
        public string UniqueCharID
        {
            get
            {
                return m_strUniqueCharID;
            }
        }
        
        public string DisplayNameKey
        {
            get
            {
                return m_strDisplayNameKey;
            }
        }
        
        /// <summary> Returns the name of the asset to use to display the given mood for this character </summary>
        public string GetMoodAsset(string strMood)
        {
            // The dictionary indexer throws KeyNotFoundException for a mood not listed in "Mood
            // Assets".
            return m_dct_strMood_to_strAsset[strMood];
        }
    }
}
