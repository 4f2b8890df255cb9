/*
 * Tracks a level for each XP resource code, kept separately for the home world and for a visited
 * world, and raises level-ups as XP grows. Notify_XPChanged turns an XP count into a level through
 * LevelRequirementsManager and steps the stored level upward one level at a time. The restore-code
 * pair saves the home-world levels together with the ratio and the XP left to the next level. When
 * read back, those two values go into side dictionaries instead of being applied.
 * DetermineNecessaryXPTransitions compares them with values recomputed from current XP, and
 * ClearRestoreInfo empties them.
 */
using System;
using System.Collections.Generic;

using Google.Protobuf;

namespace RALREVAN.WB
{
    public class LevelManager : RALREVAN.LevelManager
    {
        /// <summary>
        /// The newest instance becomes the one returned by Get; the finalizer clears it only if no
        /// later instance has replaced it.
        /// </summary>
        public LevelManager()
        {
            s_instance = this;
        }

        static LevelManager()
        {
        }

        public static RALREVAN.WB.LevelManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~LevelManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //-----------------------------------------------------------------------------
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // Lean mode writes nothing. Otherwise pMessage must be a ResourcesContextData, because
            // the cast result is used without a check. Only m_pData_HomeWorld is written,
            // whichever world is currently shown, as parallel key and value lists.
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            ResourcesContextData rd = pMessage as ResourcesContextData;

            LevelManagerData bdHomeworld = new LevelManagerData();
            foreach (KeyValuePair<string, int> kvp in m_pData_HomeWorld.m_dct_strResourceCode_to_iLevel)
            {
                bdHomeworld.ResourceCodesToLevelKeys.Add(kvp.Key);
                bdHomeworld.ResourceCodesToLevelValues.Add(kvp.Value);

                // A restored entry takes priority over live state. A null entry appends nothing,
                // so this list can be shorter than the key list; ReadFromRestoreCode then reads
                // indices past its end as null.
                float? fRatio;
                if (m_dct_strResourceCode_to_fRatioToNextLevel_Restored.TryGetValue(kvp.Key, out fRatio) == true)
                {
                                                            //The outstanding values were read from file / network and haven't been applied yet (or validated).
                    if (fRatio != null)
                        bdHomeworld.ResourceCodesToRatioToNextLevelValues.Add(fRatio.Value);
                }
                else
                {                                           //The values reflect the current world state and are written out accordingly.
                    // Computed against home-world XP (bAlwaysHomeWorld true), to match the
                    // home-world levels being written.
                    bdHomeworld.ResourceCodesToRatioToNextLevelValues.Add(GetRatioToNextLevel(kvp.Key, true));
                }

                long? iXP;
                if (m_dct_strResourceCode_to_iXPToNextLevel_Restored.TryGetValue(kvp.Key, out iXP) == true)
                {
                                                            //The outstanding values were read from file / network and haven't been applied yet (or validated).
                    if (iXP != null)
                        bdHomeworld.ResourceCodesToXPToNextLevelValues.Add(iXP.Value);
                }
                else
                {                                           //The values reflect the current world state and are written out accordingly.
                    bdHomeworld.ResourceCodesToXPToNextLevelValues.Add(GetXPToNextLevel(kvp.Key, true));
                }
            }

            rd.LevelManagerData = bdHomeworld.ToByteString();
        }

        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            ResourcesContextData rd = pMessage as ResourcesContextData;

            // Same rules as the write path: Lean mode reads nothing, and pMessage must be a
            // ResourcesContextData.
            LevelManagerData bdHomeworld = new LevelManagerData();
            bdHomeworld.MergeFrom(rd.LevelManagerData);

            // Clears both restored dictionaries and the level map of the current world, so loaded
            // data replaces old data instead of merging with it. GetPersistentData() picks the
            // home or visitee map by IsInHomeWorld.
            m_dct_strResourceCode_to_fRatioToNextLevel_Restored.Clear();
            m_dct_strResourceCode_to_iXPToNextLevel_Restored.Clear();
            GetPersistentData().m_dct_strResourceCode_to_iLevel.Clear();

            for (int i = 0; i < bdHomeworld.ResourceCodesToLevelKeys.Count; i++)
            {
                string strResourceCode = bdHomeworld.ResourceCodesToLevelKeys[i];
                int iLevel = bdHomeworld.ResourceCodesToLevelValues[i];

                // Dictionary.Add throws if the saved keys contain a duplicate, and
                // ResourceCodesToLevelValues must have at least as many entries as the keys.
                GetPersistentData().m_dct_strResourceCode_to_iLevel.Add(strResourceCode, iLevel);
                // The next-level ratio and XP are kept only when loading the home world. An index
                // past the saved list stores an explicit null, which
                // DetermineNecessaryXPTransitions reports as a difference.
                if (GameLogic.Get.IsInHomeWorld() == true)
                {
                    if (i < bdHomeworld.ResourceCodesToRatioToNextLevelValues.Count)
                        m_dct_strResourceCode_to_fRatioToNextLevel_Restored[strResourceCode] = bdHomeworld.ResourceCodesToRatioToNextLevelValues[i];
                    else
                        m_dct_strResourceCode_to_fRatioToNextLevel_Restored[strResourceCode] = null;

                    if (i < bdHomeworld.ResourceCodesToXPToNextLevelValues.Count)
                        m_dct_strResourceCode_to_iXPToNextLevel_Restored[strResourceCode] = bdHomeworld.ResourceCodesToXPToNextLevelValues[i];
                    else
                        m_dct_strResourceCode_to_iXPToNextLevel_Restored[strResourceCode] = null;
                }
            }

        }

        //-----------------------------------------------------------------------------
        public override void Notify_XPChanged(string strResourceCode, bool bAlwaysHomeWorld = false)
        {
            base.Notify_XPChanged(strResourceCode, bAlwaysHomeWorld);

            long iXP = ResourceManager.Get.GetResourceCount(strResourceCode, bAlwaysHomeWorld);
            int iLevel = LevelRequirementsManager.Get.GetLevelForExperience(iXP, strResourceCode);
            // A stored value below 1, or a code with no usable entry, counts as level 1. The
            // stored level is never lowered here.
            int iCurrentLevel = Math.Max(1, GetPersistentData(bAlwaysHomeWorld).m_dct_strResourceCode_to_iLevel.TryGetValueOrInsertAndReturnNew(strResourceCode));

            // Each pass raises the level by one, so every skipped level gets its own LevelUp
            // notification and save request. Example: stored level 3 with XP now worth level 5
            // runs two passes, notifying level 4 and then level 5.
            while (iLevel > iCurrentLevel)
            {
                ++iCurrentLevel;
                GetPersistentData(bAlwaysHomeWorld).m_dct_strResourceCode_to_iLevel[strResourceCode] = iCurrentLevel;
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(EventHandler.Get.Notify_LevelUp(strResourceCode, iCurrentLevel),string.Empty));
                GameSaver.Get.RequestSave(SaveGameContexts.Get.Resources);
            }

            EventHandler.Get.Notify_XPChanged(strResourceCode);
        }

        //-----------------------------------------------------------------------------
        public long GetXP_IgnorePendingDoobers(string strResourceCode)
        {
            // Home-world XP minus the XP still held by award-on-spawn doobers. Example: 500
            // counted with 120 pending gives 380.
            return ResourceManager.Get.GetResourceCount(strResourceCode, true) - ResourceDooberManager.Get.GetTotalResourcesOfAllAwardOnSpawnDoobers().GetResourceCount(strResourceCode);
        }

        public int GetLevel(string strResourceCode, bool bAlwaysHomeWorld = false)
        {
            // Levels are never reported below 1.
            return Math.Max(1, GetPersistentData(bAlwaysHomeWorld).m_dct_strResourceCode_to_iLevel.TryGetValueOrInsertAndReturnNew(strResourceCode));
        }

        public int GetLevel_IgnorePendingDoobers(string strResourceCode)
        {
            // Derived from XP rather than from the stored level, so while doobers are pending it
            // can differ from GetLevel.
            return LevelRequirementsManager.Get.GetLevelForExperience(GetXP_IgnorePendingDoobers(strResourceCode), strResourceCode);
        }

        public long GetTotalXPForNextLevel(string strResourceCode, bool bAlwaysHomeWorld = false)
        {
            // Returns the total XP threshold of the level above the stored one, not the XP still
            // missing; GetXPToNextLevel gives that remainder.
            return LevelRequirementsManager.Get.GetExperienceRequiredForLevel(GetLevel(strResourceCode, bAlwaysHomeWorld) + 1, strResourceCode);
        }

        public long GetTotalXPForNextLevel_IgnorePendingDoobers(string strResourceCode)
        {
            return LevelRequirementsManager.Get.GetExperienceRequiredForLevel(GetLevel_IgnorePendingDoobers(strResourceCode) + 1, strResourceCode);
        }

        public virtual bool ShouldDisplayFullExperience()
        {
            return JSONData.Get.Tuning_WB.Levels.DisplayFullExperience;
        }

        public Dictionary<string, XPTransitionInfo> DetermineNecessaryXPTransitions()
        {
            // Stays null when nothing differs, so callers get null rather than an empty
            // dictionary.
            Dictionary<string, XPTransitionInfo> pRval = null;

            // Walks only the home-world levels, but the ratio and XP-to-next below are computed
            // with bAlwaysHomeWorld false.
            foreach (KeyValuePair<string, int> kvpLevel in m_pData_HomeWorld.m_dct_strResourceCode_to_iLevel)
            {
                int iLevel_Restored = Math.Max(1, kvpLevel.Value);
                int iLevel_Calculated = LevelRequirementsManager.Get.GetLevelForExperience(ResourceManager.Get.GetResourceCount(kvpLevel.Key), kvpLevel.Key);
                float fRatioToNextLevel_Calculated = GetRatioToNextLevel(kvpLevel.Key, false);
                long iXPToNextLevel_Calculated = GetXPToNextLevel(kvpLevel.Key, false);
                                            
                float? fRatioToNextLevel_Restored = null;               //We're using the cached restored values since we can not write into HomeWorldPersistentData - when this function is called, PersistentDataManager might still be
                if (m_dct_strResourceCode_to_fRatioToNextLevel_Restored.TryGetValue(kvpLevel.Key, out fRatioToNextLevel_Restored) == true &&
                    fRatioToNextLevel_Restored.HasValue == false)       //reading the homeworld locally and our restored values are first written to PersistentDataManager and then applied.
                {
                    fRatioToNextLevel_Restored = null;
                }

                // TryGetValue leaves the out value null on a miss, so an absent code and a stored
                // null both end up as null here.
                long? iXPToNextLevel_Restored = null;
                if (m_dct_strResourceCode_to_iXPToNextLevel_Restored.TryGetValue(kvpLevel.Key, out iXPToNextLevel_Restored) == true &&
                    iXPToNextLevel_Restored.HasValue == false)
                {
                    iXPToNextLevel_Restored = null;
                }


                // An entry counts as changed when the recalculated level differs, when either
                // saved next-level value is null, when the ratios fail AreValuesClose, or when the
                // XP remainders differ at all. Example: restored and calculated level both 4, but
                // no saved ratio, still yields an entry.
                bool bDifferent = false;
                bDifferent = bDifferent || iLevel_Calculated != iLevel_Restored;
                bDifferent = bDifferent || fRatioToNextLevel_Restored == null;
                bDifferent = bDifferent || iXPToNextLevel_Restored == null;
                bDifferent = bDifferent || ( fRatioToNextLevel_Restored != null && RALREVAN.Util.Math.AreValuesClose(fRatioToNextLevel_Calculated, fRatioToNextLevel_Restored.Value) == false );
                bDifferent = bDifferent || ( iXPToNextLevel_Restored    != null && iXPToNextLevel_Calculated    != iXPToNextLevel_Restored.Value    );

                if (bDifferent == true)
                {
                    if (pRval == null)
                        pRval = new Dictionary<string, XPTransitionInfo>();

                    XPTransitionInfo pInfo = new XPTransitionInfo();
                    pInfo.iLevel_Calculated = iLevel_Calculated;
                    pInfo.iLevel_Restored   = iLevel_Restored;
                    pInfo.fRatioToNextLevel_Calculated = fRatioToNextLevel_Calculated;
                    pInfo.fRatioToNextLevel_Restored   = fRatioToNextLevel_Restored;
                    pInfo.iXPToNextLevel_Calculated    = iXPToNextLevel_Calculated;
                    pInfo.iXPToNextLevel_Restored      = iXPToNextLevel_Restored;

                    pRval.Add(kvpLevel.Key, pInfo);
                }
            }

            return pRval;
        }

        public void ClearRestoreInfo()
        {
            // A save is requested only when something was actually cleared.
            if (m_dct_strResourceCode_to_fRatioToNextLevel_Restored.Count != 0 ||
                m_dct_strResourceCode_to_iXPToNextLevel_Restored   .Count != 0)
            {
                m_dct_strResourceCode_to_fRatioToNextLevel_Restored.Clear();
                m_dct_strResourceCode_to_iXPToNextLevel_Restored   .Clear();
                GameSaver.Get.RequestSave(SaveGameContexts.Get.Resources);
            }
        }

        //-----------------------------------------------------------------------------
        private LevelManager.PersistentData GetPersistentData(bool bAlwaysHomeWorld = false)
        {
            // The visitee data is used only while away from the home world and not forced to the
            // home world.
            return (GameLogic.Get.IsInHomeWorld() || bAlwaysHomeWorld ) ? m_pData_HomeWorld : m_pData_Visitee;
        }

        private float GetRatioToNextLevel(string strResourceCode, bool bAlwaysHomeWorld = false)
        {
            // Gives progress inside the current level as (XP − current threshold) / (next
            // threshold − current threshold). Example: thresholds 200 and 300 with 250 XP give
            // 0.5.
            long iXP        = ResourceManager.Get.GetResourceCount(strResourceCode, bAlwaysHomeWorld);
            long iLevel     = (long)LevelRequirementsManager.Get.GetLevelForExperience(iXP, strResourceCode);
            long iLevel_XP  = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(  (int)iLevel,        strResourceCode);
            long iNextLevel_XP =  LevelRequirementsManager.Get.GetExperienceRequiredForLevel((int)(iLevel + 1), strResourceCode);;

            return (float)(iXP - iLevel_XP) / (float)(iNextLevel_XP - iLevel_XP);
        }

        private long GetXPToNextLevel(string strResourceCode, bool bAlwaysHomeWorld = false)
        {
            // Gives the XP still missing to reach the next threshold. Example: a threshold of 300
            // with 250 XP gives 50.
            long iXP        = ResourceManager.Get.GetResourceCount(strResourceCode, bAlwaysHomeWorld);
            long iLevel     = (long)LevelRequirementsManager.Get.GetLevelForExperience(iXP, strResourceCode);
            long iNextLevel_XP =  LevelRequirementsManager.Get.GetExperienceRequiredForLevel((int)(iLevel + 1), strResourceCode);

            return iNextLevel_XP - iXP;
        }

        /// <summary>
        /// Maps each XP resource code to its stored level; one instance serves the home world and
        /// one a visited world.
        /// </summary>
        class PersistentData
        {
            public Dictionary<string, int> m_dct_strResourceCode_to_iLevel = new Dictionary<string, int>();
        }

        /// <summary>
        /// Pairs each restored value with the one recalculated from current XP; the restored ratio
        /// and XP are null when no saved value exists.
        /// </summary>
        public class XPTransitionInfo
        {
            public int   iLevel_Restored;
            public int   iLevel_Calculated;
            public float? fRatioToNextLevel_Restored;
            public float  fRatioToNextLevel_Calculated;
            public long?  iXPToNextLevel_Restored;
            public long   iXPToNextLevel_Calculated;
        }

        private LevelManager.PersistentData m_pData_HomeWorld = new LevelManager.PersistentData();
        private LevelManager.PersistentData m_pData_Visitee   = new LevelManager.PersistentData();

        /// <summary>
        /// A key present with a null value means the restore data lacked that value. A missing key
        /// means WriteToRestoreCode uses live values.
        /// </summary>
        private Dictionary<string, float?> m_dct_strResourceCode_to_fRatioToNextLevel_Restored = new Dictionary<string, float?>();
        private Dictionary<string, long?>  m_dct_strResourceCode_to_iXPToNextLevel_Restored    = new Dictionary<string, long?>();

        private static LevelManager s_instance = null;
    }
}
