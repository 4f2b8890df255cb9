/*
 * Reads one utility building's settings from a property dictionary and holds them read-only: IDs,
 * a table from tap count to production time, visual and animation names for the main and every-tap
 * visuals, audio clip contexts and loop timing. Optional audio names that are absent or empty are
 * stored as -1. The smallest tabled production time is found once in the constructor and used as
 * the lower bound in GetProductionTime. GetProductionGood resolves the good through
 * ProductionPipelineManager on each call.
 */
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;
using UnityEngine;

namespace Game
{
    public class UtilityStructureSpec
    {
        private string m_strUniqueUtilityID;
        private string m_strWorldObjectID;
        private string m_strProductionStructureID;
        /// <summary>
        /// Maps a number of taps to the production time for that many taps.
        /// </summary>
        private Dictionary<int, float> m_dct_iNumTaps_to_fProductionTime;
        
        private string m_strMainVisualID;
        private string m_strAnimIdle;
        private string m_strAnimStart;
        private string m_strAnimLoop;
        private string m_strAnimEnd;
        private bool m_bAudioSyncedWithAnimations;

        /// <summary>
        /// -1 means no clip; UtilityStructure checks for -1 before each play, stop or loop call.
        /// </summary>
        private int m_iAudioClipContext_Start;
        private int m_iAudioClipContext_Loop;
        private int m_iAudioClipContext_End;
        
        private bool m_bEveryTap_HideOnIdle;
        private string m_strEveryTapVisualID;
        private string m_strAnim_EveryTapIdle;
        private string m_strAnim_EveryTap;
        
        /// <summary>
        /// Used together: a tap counts toward repeating Loop once the loop timer reaches
        /// LoopDuration minus LoopRestartThreshold. Example: 3 and 0.5 give the last 0.5 s of each
        /// pass.
        /// </summary>
        private float m_fLoopDuration;
        private float m_fLoopRestartThreshold;
        
        private float m_fMinProductionTime;

        public UtilityStructureSpec(Dictionary<string, string> properties)
        {
            m_dct_iNumTaps_to_fProductionTime = new Dictionary<int, float>();
            
            // Parse Item ID String
            m_strUniqueUtilityID = properties.GetString("Unique Utility ID");
            m_strWorldObjectID = properties.GetString("World Object ID");
            m_strProductionStructureID = properties.GetString("Production Structure ID");

            m_dct_iNumTaps_to_fProductionTime = properties.GetDictionaryFromIntToFloat("Production Time", 1);

            m_strMainVisualID = properties.GetString("Main_VisualID");
            m_strAnimIdle = properties.GetString("Anim_Idle");
            m_strAnimStart = properties.GetString("Anim_Start");
            m_strAnimLoop = properties.GetString("Anim_Loop");
            m_strAnimEnd = properties.GetString("Anim_End");

            string clipContextName = properties.GetString_Optional("Audio_Start");
            // A missing or empty optional name becomes -1; otherwise the name is resolved to a
            // context index once, at parse time.
            m_iAudioClipContext_Start = string.IsNullOrEmpty(clipContextName) ? -1 : AudioManager.Get.GetAudioClipContext(clipContextName);

            clipContextName = properties.GetString_Optional("Audio_Loop");
            m_iAudioClipContext_Loop = string.IsNullOrEmpty(clipContextName) ? -1 : AudioManager.Get.GetAudioClipContext(clipContextName);
            
            clipContextName = properties.GetString_Optional("Audio_End");
            m_iAudioClipContext_End = string.IsNullOrEmpty(clipContextName) ? -1 : AudioManager.Get.GetAudioClipContext(clipContextName);

            m_bAudioSyncedWithAnimations = properties.GetBool("Audio Synced With Animations");

            m_bEveryTap_HideOnIdle = properties.GetBool("EveryTap_HideOnIdle");
            // Optional; UtilityStructure treats an empty value as a building with no every-tap
            // visual.
            m_strEveryTapVisualID = properties.GetString_Optional("EveryTap_VisualID");
            m_strAnim_EveryTapIdle = properties.GetString_Optional("Anim_EveryTapIdle");
            m_strAnim_EveryTap = properties.GetString_Optional("Anim_EveryTap");

            m_fLoopDuration = properties.GetFloat("Loop_Duration");
            m_fLoopRestartThreshold = properties.GetFloat("Loop_Restart_Threshold");

            // Starting at float.MaxValue lets the first entry replace it; with an empty table it
            // stays float.MaxValue.
            m_fMinProductionTime = float.MaxValue;

            foreach (var pair in m_dct_iNumTaps_to_fProductionTime)
            {
                if (pair.Value < m_fMinProductionTime)
                {
                    m_fMinProductionTime = pair.Value;
                }
            }
        }
        
        public string UniqueUtilityID
        {
            get { return m_strUniqueUtilityID; }
        }

        public string WorldObjectID
        {
            get { return m_strWorldObjectID; }
        }

        public string ProductionStructureID
        {
            get { return m_strProductionStructureID; }
        }

        /// <summary>
        /// The result is never below the smallest tabled time. Example: with {1: 10, 2: 6, 3: 4},
        /// two taps give 6, and any tap count whose lookup yields less than 4 gives 4. With an
        /// empty table every call returns float.MaxValue.
        /// </summary>
        public float GetProductionTime(int iNumTaps)
        {
            float fProductionTime = m_dct_iNumTaps_to_fProductionTime.TryGetValueOrReturnDefault(iNumTaps);
            return Mathf.Max(fProductionTime, m_fMinProductionTime);
        }

        public string Main_VisualID
        {
            get { return m_strMainVisualID; }
        }

        public string Anim_Idle
        {
            get { return m_strAnimIdle; }
        }

        public string Anim_Start
        {
            get { return m_strAnimStart; }
        }

        public string Anim_Loop
        {
            get { return m_strAnimLoop; }
        }

        public string Anim_End
        {
            get { return m_strAnimEnd; }
        }

        public int AudioClipContext_Start
        {
            get { return m_iAudioClipContext_Start; }
        }

        public int AudioClipContext_Loop
        {
            get { return m_iAudioClipContext_Loop; }
        }

        public int AudioClipContext_End
        {
            get { return m_iAudioClipContext_End; }
        }

        public bool AudioSyncedWithAnimations
        {
            get { return m_bAudioSyncedWithAnimations; }
        }

        public bool EveryTap_HideOnIdle
        {
            get { return m_bEveryTap_HideOnIdle; }
        }

        public string EveryTap_VisualID
        {
            get { return m_strEveryTapVisualID; }
        }

        public string Anim_EveryTapIdle
        {
            get { return m_strAnim_EveryTapIdle; }
        }

        public string Anim_EveryTap
        {
            get { return m_strAnim_EveryTap; }
        }

        public float LoopDuration
        {
            get { return m_fLoopDuration; }
        }

        public float LoopRestartThreshold
        {
            get { return m_fLoopRestartThreshold; }
        }

        /// <summary>
        /// Looks up the production structure on every call and takes its first good spec; both
        /// production and the inventory checks use this good.
        /// </summary>
        public ProductionGoodSpec GetProductionGood()
        {
            var pProductionStructureSpec = ProductionPipelineManager.Get.GetProductionStructureSpec(ProductionStructureID);
            return pProductionStructureSpec.GoodSpecs[0];
        }
    }
}
