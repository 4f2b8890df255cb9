/*
 * Reads one train's settings once from a string-keyed dictionary and exposes them read-only: five
 * strings and two floats. RailroadTrain localizes TextKey_Name for its arrival notification and
 * uses DisappearDelay as the length of its Disappearing countdown; no value changes after
 * construction.
 */
using System.Collections.Generic;
using RALREVAN;

namespace Game
{
    public class RailroadTrainSpec
    {
        // --- Accessors ---------------------
        public string TrainID { get { return m_strTrainID; } }
        public string PresentationID { get { return m_strPresentationID; } }
        public string TextKey_Name { get { return m_strTextKey_Name; } }
        public float DisappearDelay { get { return m_fDisappearDelay; } }
        public string DisappearVFX { get { return m_strDisappearVFX; } }
        public string ReturningVFX { get { return m_strReturningVFX; } }
        public float BonusRewardChance { get { return m_fBonusRewardChance; } }

        // --- Public Methods ---------------------
        public RailroadTrainSpec(Dictionary<string, string> dct_strKey_to_strData)
        {
            // Each value is fetched by its exact key through the GetString and GetFloat dictionary
            // helpers, so a renamed key in the source data changes what is loaded, and missing or
            // malformed entries are handled by those helpers.
            m_strTrainID = dct_strKey_to_strData.GetString("Train ID");
            m_strPresentationID = dct_strKey_to_strData.GetString("Presentation ID");
            m_strTextKey_Name = dct_strKey_to_strData.GetString("Localized Key");
            m_fDisappearDelay = dct_strKey_to_strData.GetFloat("Disappear Delay");
            m_strDisappearVFX = dct_strKey_to_strData.GetString("Disappear VFX");
            m_strReturningVFX = dct_strKey_to_strData.GetString("Returning VFX");
            m_fBonusRewardChance = dct_strKey_to_strData.GetFloat("Bonus Reward Chance");
        }

        // --- Private Data ---------------------
        private string m_strTrainID;
        private string m_strPresentationID;
        private string m_strTextKey_Name;
        private float m_fDisappearDelay;
        private string m_strDisappearVFX;
        private string m_strReturningVFX;
        private float m_fBonusRewardChance;
    }
}
