/*
 * Builds quest-line, quest and objective specs from the rows of a "Default" table through
 * QuestFactory and indexes them for lookup. Initialize walks the rows in order, so each quest
 * attaches to the last quest line seen before it and each objective to the last quest seen before
 * it. Quests are kept in a list, which fixes their load order for index access, and in a
 * dictionary keyed by quest ID. Quest lines are kept only by their ID. The last constructed
 * instance is the one returned by Get.
 */
using System.Collections.Generic;

using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class QuestSpecManager : GameComponent
    {
        private static QuestSpecManager s_instance;

        /// <summary>
        /// Keys must be unique across every Initialize call, because Dictionary.Add throws
        /// ArgumentException on a repeated ID; the same holds for the quest ID dictionary below.
        /// </summary>
        private Dictionary<string, QuestLineSpec> m_dct_strQuestLineID_to_pQuestLineSpec = new Dictionary<string,QuestLineSpec>();
        private List<QuestSpec> m_lst_QuestSpecs = new List<QuestSpec>();
        private Dictionary<string, QuestSpec> m_dct_strQuestID_to_pQuestSpec = new Dictionary<string,QuestSpec>();

        public QuestSpecManager()
            : base()
        {
            s_instance = this;
        }
        /// <summary>
        /// The finalizer clears the static reference, but not after a newer
        /// instance has taken its place.
        /// </summary>
        ~QuestSpecManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        public static QuestSpecManager Get
        {
            get
            {
                return s_instance;
            }
        }

        public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Quests)
        {
            if (dct_lst_Quests == null)
            {
                return;
            }
            QuestLineSpec pCurQuestLineSpec = null;
            QuestSpec pCurQuestSpec = null;
            if (dct_lst_Quests.ContainsKey("Default"))   // Important! Only using default quests for now.
            {
                foreach (var properties in dct_lst_Quests["Default"])
                {
                    // The checks run in this order, so a row that carries both a quest line ID and
                    // a quest ID becomes a quest line only. A row with none of the three IDs is
                    // skipped.
                    if (IsQuestLine(properties))
                    {
                        pCurQuestLineSpec = QuestFactory.Get.CreateQuestLineSpec(properties);
                        m_dct_strQuestLineID_to_pQuestLineSpec.Add(pCurQuestLineSpec.QuestLineID, pCurQuestLineSpec);
                    }
                    else if (IsQuest(properties))
                    {
                        pCurQuestSpec = QuestFactory.Get.CreateQuestSpec(properties);
                        // This is null when no quest line row has come before this quest.
                        pCurQuestSpec.SetQuestLineSpec(pCurQuestLineSpec);
                        m_lst_QuestSpecs.Add(pCurQuestSpec);
                        m_dct_strQuestID_to_pQuestSpec.Add(pCurQuestSpec.QuestID, pCurQuestSpec);
                    }
                    else if (IsObjective(properties))
                    {
                        QuestObjectiveSpec pObjectiveSpec = QuestFactory.Get.CreateQuestObjectiveSpec(properties);
                        pCurQuestSpec.AddObjective(pObjectiveSpec);
                    }
                }
            }
        }

        public int GetNumQuestSpecs()
        {
            return m_lst_QuestSpecs.Count;
        }

        public QuestSpec GetQuestSpec(string strUniqueQuestID)
        {
            return m_dct_strQuestID_to_pQuestSpec.TryGetValueOrReturnDefault(strUniqueQuestID);
        }

        /// <summary>
        /// Valid indexes run from 0 to GetNumQuestSpecs() - 1, in load order. Any other index makes
        /// the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public QuestSpec GetQuestSpec(int iIndex)
        {
            return m_lst_QuestSpecs[iIndex];
        }

        public static bool IsQuestLine(Dictionary<string, string> properties)
        {
            return !string.IsNullOrEmpty(properties.GetString("QuestLine ID"));
        }

        public static bool IsQuest(Dictionary<string, string> properties)
        {
            return !string.IsNullOrEmpty(properties.GetString("Quest ID"));
        }

        public static bool IsObjective(Dictionary<string, string> properties)
        {
            return !string.IsNullOrEmpty(properties.GetString("Objective ID"));
        }
    }
}
