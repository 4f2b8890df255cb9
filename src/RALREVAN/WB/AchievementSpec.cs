/*
 * Builds one achievement definition from a table row, given as column name to value. The step
 * requirements and rewards are parsed once in the constructor, and callers then read them by step
 * index; the spec does not change after construction.
 */
namespace RALREVAN.WB
{
    using System.Collections.Generic;

    /// <summary>
    /// One row of the achievements table: the tracked action whose count drives it, and for each
    /// step the count it needs and the reward it gives. Steps are listed in the same order in the
    /// "Step Requirements" (comma separated) and "Step Rewards" (semicolon separated) columns.
    /// </summary>
    public class AchievementSpec
    {
        private string m_strUniqueAchievementId;
        private string m_strAction;
        private string m_strNameKey;
        private string m_strDescriptionKey;
        private bool m_bIsGameCenterAchievement;
        private bool m_bHidden;
        private long[] m_ary_iStepRequirements;
        private ResourceCollection[] m_ary_pStepRewards;

        public AchievementSpec(Dictionary<string, string> properties)
        {
            // Required columns are read with GetString; the two flags use the optional reader.
            m_strUniqueAchievementId = properties.GetString("Unique Achievement ID");
            m_strAction = properties.GetString("Action");
            m_strNameKey = properties.GetString("Name Key");
            m_strDescriptionKey = properties.GetString("Description Key");
            m_bIsGameCenterAchievement = properties.GetBool_Optional("Is Game Center Achievement");
            m_bHidden = properties.GetBool_Optional("Hidden");

            // For example, "5, 20, 100" splits into three entries that are trimmed and parsed as
            // 5, 20 and 100. Every entry must parse as a long, or the constructor throws.
            string[] ary_strRequirements = properties.GetString("Step Requirements").Split(',');
            string[] ary_strRewards = properties.GetString("Step Rewards").Split(';');
            m_ary_iStepRequirements = new long[ary_strRequirements.Length];
            // Both arrays are sized from the requirements, so the requirements column alone sets
            // the number of steps.
            m_ary_pStepRewards = new ResourceCollection[ary_strRequirements.Length];
            for (int i = 0; i < ary_strRequirements.Length; i++)
            {
                m_ary_iStepRequirements[i] = long.Parse(ary_strRequirements[i].Trim());
                // With three requirements and only two reward parts, step 2 gets an empty
                // ResourceCollection; reward parts beyond the last requirement are never read.
                m_ary_pStepRewards[i] = (i < ary_strRewards.Length)
                    ? new ResourceCollection(RALREVAN.Util.Text.GetLongCountMapFromString(ary_strRewards[i].Trim(), false), false)
                    : new ResourceCollection();
            }
        }

        public string UniqueAchievementId { get { return m_strUniqueAchievementId; } }
        public string Action { get { return m_strAction; } }
        public string NameKey { get { return m_strNameKey; } }
        public string DescriptionKey { get { return m_strDescriptionKey; } }
        public bool IsGameCenterAchievement { get { return m_bIsGameCenterAchievement; } }
        public bool Hidden { get { return m_bHidden; } }
        /// <summary>
        /// Steps are numbered from 0 to NumSteps - 1.
        /// </summary>
        public int NumSteps { get { return m_ary_iStepRequirements.Length; } }

        public long GetStepRequirement(int iStep)
        {
            // An index outside that range throws; it is not clamped.
            return m_ary_iStepRequirements[iStep];
        }

        public ResourceCollection GetStepReward(int iStep)
        {
            // Returns the stored collection itself, the same object on every call.
            return m_ary_pStepRewards[iStep];
        }
    }
}
