/*
 * Tracks how much XP each resource needs per level and converts between XP and level. Initialize
 * builds, for each resource code, a list indexed by level with 0 at level 0, read from a
 * requirements sheet. Lookups past the end of a list extend it by quadratic extrapolation and keep
 * the new values, so lists only grow. GetLevelForExperience binary-searches the same list, so its
 * values must be ascending.
 */
using UnityEngine;
using System.Collections.Generic;
using XPRequiredForLevelList = System.Collections.Generic.List<long>;
using LevelRequirementsByResource = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<long>>;
using LevelRequirementsList = System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>;

namespace RALREVAN
{
    public class LevelRequirementsManager : GameComponent
    {
        //============================================================================
        static private LevelRequirementsManager s_instance;
        public LevelRequirementsManager()
        {
            s_instance = this;
        }

        //============================================================================
        ~LevelRequirementsManager()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        //============================================================================
        public static LevelRequirementsManager Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Resource code to XP required per level: index 0 is always 0, and index n is the
        /// requirement for level n.
        /// </summary>
        private LevelRequirementsByResource m_dct_strResourceCode_to_lst_iXPRequiredForLevel = new LevelRequirementsByResource();
        //============================================================================
        public void Initialize(Dictionary<string, LevelRequirementsList> dct_lst_LevelRequirements)
        {
            // A null sheet table leaves every list empty. The default sheet must exist, or the
            // indexer below throws.
            if (dct_lst_LevelRequirements == null)
            {
                return;
            }

            // A row with an empty resource code continues the code of the row above. Rows (Gold,
            // 100), (empty, 250), (Wood, 50) give Gold [0, 100, 250] and Wood [0, 50]. Rows before
            // any code land under the empty string.
            string strResourceCode = string.Empty;
            foreach (var dct_LevelRequirement in dct_lst_LevelRequirements[RALREVAN.BO_ColumnName.SHEET_DEFAULT])
            {
                string strLocalResourceCode = dct_LevelRequirement.GetString_Optional(BO_ColumnName.RESOURCE_CODE);
                if (string.IsNullOrEmpty(strLocalResourceCode) == false)
                {
                    strResourceCode = strLocalResourceCode;
                }
                long iXPRequired = dct_LevelRequirement.GetLong(BO_ColumnName.RESOURCE_REQUIRED);

                string strResourceCode_Local = strResourceCode;
                if (m_dct_strResourceCode_to_lst_iXPRequiredForLevel.ContainsKey(strResourceCode_Local))
                {
                    m_dct_strResourceCode_to_lst_iXPRequiredForLevel[strResourceCode_Local].Add(iXPRequired);
                }
                else
                {
                    XPRequiredForLevelList lst_iXPRequiredForLevel = new XPRequiredForLevelList();
                    lst_iXPRequiredForLevel.Add(0);         //0
                    lst_iXPRequiredForLevel.Add(iXPRequired);//1
                    m_dct_strResourceCode_to_lst_iXPRequiredForLevel.Add(strResourceCode_Local, lst_iXPRequiredForLevel);
                }
            }
        }
        //============================================================================
        public void DuplicateLevelRequirements(string strSourceResourceCode, string strNewResourceCode)
        {
            // Both codes then share one list instance, so levels extrapolated for either one
            // appear under both. Add throws if the new code already exists.
            m_dct_strResourceCode_to_lst_iXPRequiredForLevel.Add(strNewResourceCode, m_dct_strResourceCode_to_lst_iXPRequiredForLevel[strSourceResourceCode]);
        }
        //============================================================================
        public long GetExperienceRequiredForLevel(int iLevel, string strResourceCode)
        {
            // An unknown resource code makes the indexer throw.
            XPRequiredForLevelList lst_iXPRequiredForLevel = m_dct_strResourceCode_to_lst_iXPRequiredForLevel[strResourceCode];
            int iIndex_nextLevelUnknwon = lst_iXPRequiredForLevel.Count;
            // Levels at or past the end of the list are extrapolated and appended; with [0, 100,
            // 250], level 3 computes 450.
            if (iLevel >= iIndex_nextLevelUnknwon)
            { 
                return CalculateXPRequired(iLevel, lst_iXPRequiredForLevel);
            }
            else
            {
                return lst_iXPRequiredForLevel[iLevel];
            }
        }
        //============================================================================
        public int GetLevelForExperience(long iXP, string strResourceCode)
        {
            XPRequiredForLevelList lst_iXPRequiredForLevel = m_dct_strResourceCode_to_lst_iXPRequiredForLevel[strResourceCode];

            // Clamped to at least 1, so 0 XP reports level 1 even though level 0 holds the 0
            // entry.
            return Mathf.Max(1, GetOrCalculateLevelForXP(iXP, lst_iXPRequiredForLevel));
        }
        //============================================================================
        private long CalculateXPRequired(int iLevel, XPRequiredForLevelList lst_iXPRequiredForLevel)
        {
            // Each new level keeps the second difference constant: new = 3·last − 3·previous + the
            // one before that. From [0, 100], it adds 300, 600 and 1000 (steps of 100, 200, 300,
            // 400). Every value is appended, so the list is filled up to iLevel and the caller
            // gets the last one.
            int iIndex_lastBagiLevel = lst_iXPRequiredForLevel.Count - 1;
            // With a single requirement row, the level before level 0 is read as level 0's 0.
            long Ln_2 = lst_iXPRequiredForLevel[Mathf.Max(0, iIndex_lastBagiLevel - 2)];
            long Ln_1 = lst_iXPRequiredForLevel[iIndex_lastBagiLevel - 1];
            long L_n = lst_iXPRequiredForLevel[iIndex_lastBagiLevel];
            long L_N = default(long);
            for (int i = iIndex_lastBagiLevel + 1; i <= iLevel; ++i)
            {
                // The window slides only after the first step, which uses the three stored values
                // as read.
                if (i != iIndex_lastBagiLevel + 1)
                {
                    Ln_2 = Ln_1;
                    Ln_1 = L_n;
                    L_n = L_N;
                }

                L_N = (3 * L_n) - (3 * Ln_1) + Ln_2;
                lst_iXPRequiredForLevel.Add(L_N);
            }

            return L_N;
        }
        //============================================================================
        private int GetOrCalculateLevelForXP(long iXP, XPRequiredForLevelList lst_iXPRequiredForLevel)
        {
            // On an exact match, BinarySearch returns the level: 250 in [0, 100, 250] gives 2.
            // Otherwise it returns the bitwise complement of the first larger index.
            int iIndexOfLevelByExactMatch = lst_iXPRequiredForLevel.BinarySearch(iXP);

            if (iIndexOfLevelByExactMatch < 0)
            {
                int iIndexAfterExactMatch = ~iIndexOfLevelByExactMatch;
                // XP is above every stored value, so levels are extrapolated one at a time until a
                // requirement reaches the XP. With [0, 100, 250] and 500 XP, level 3 needs 450 and
                // is counted; level 4 needs 700 and ends the loop, so the result is 3.
                if (iIndexAfterExactMatch == lst_iXPRequiredForLevel.Count)
                {
                    int iIndex = lst_iXPRequiredForLevel.Count - 1;
                    long iXP_HighestLevel = lst_iXPRequiredForLevel[iIndex];
                    int iLevel = iIndex;
                    while (iXP > iXP_HighestLevel)
                    {
                        iXP_HighestLevel = CalculateXPRequired(iLevel + 1, lst_iXPRequiredForLevel);
                        if (iXP > iXP_HighestLevel)
                        {
                            ++iLevel;
                        }
                    }
                    return iLevel;
                }
                else
                {
                    // Between two entries the lower level applies: 180 in [0, 100, 250] gives
                    // index 2, so level 1.
                    int iLevel = iIndexAfterExactMatch - 1;
                    return iLevel;
                }
            }
            else
            {
                return iIndexOfLevelByExactMatch;
            }
        }
    }

}
