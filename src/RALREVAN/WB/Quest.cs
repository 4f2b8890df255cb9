/*
 * Tracks a player's quest: a spec, a status and one objective per objective spec, created through
 * QuestObjective's factory. Save data stores the quest ID, the status as an int, and parallel
 * lists of objective goal types and serialized objectives; ReadData looks the spec up again by ID
 * and rebuilds each objective from its goal type and bytes.
 */
using System.Collections.Generic;
using Google.Protobuf;

namespace RALREVAN.WB
{
    public class Quest
    {
        QuestSpec                   m_pSpec;
        QuestStatus                 m_eQuestStatus;
        List<QuestObjective>        m_lst_pObjectives = new List<QuestObjective>();

        public Quest(int iMode, QuestData pData)
        {
            ReadData(iMode, pData);
        }

        public Quest(QuestSpec pSpec)
        {
            m_pSpec = pSpec;

            // Objectives follow the order of the spec's objective specs; a spec with an unknown
            // goal type yields a null entry.
            foreach (QuestObjectiveSpec pObjectiveSpec in m_pSpec.ObjectiveSpecs)
            {
                m_lst_pObjectives.Add(QuestObjective.CreateQuestObjective(pObjectiveSpec));
            }
        }


        public QuestStatus Status
        {
            get { return m_eQuestStatus; }
            set { m_eQuestStatus = value; }
        }
        public QuestSpec Spec
        {
            get { return m_pSpec; }
        }
        public List<QuestObjective> Objectives
        {
            get { return m_lst_pObjectives; }
        }

        public QuestData WriteData(int iMode)
        {
            QuestData pData = new QuestData();

            pData.QuestID = Spec.QuestID;
            // The status is stored as its integer value and cast back in ReadData.
            pData.QuestStatus = (int)m_eQuestStatus;

            for (int i = 0; i < m_lst_pObjectives.Count; ++i)
            {
                // A null objective is written as an unknown goal type with no bytes, so it reads
                // back as null at the same index.
                if (m_lst_pObjectives[i] == null)
                {
                    pData.ObjectiveGoalTypes.Add(-1);
                    pData.Objectives.Add(ByteString.Empty);
                    continue;
                }
                pData.ObjectiveGoalTypes.Add((int)m_lst_pObjectives[i].Spec.GoalType);
                pData.Objectives.Add(m_lst_pObjectives[i].WriteData(iMode).ToByteString());
            }

            return pData;
        }

        /// <summary>
        /// The context argument is ignored; the spec's description is returned for every context.
        /// </summary>
        public string GetDescription(string strContext)
        {
            return Spec.Description;
        }
        public string GetName()
        {
            return Spec.Name;
        }

        protected void ReadData(int iMode, QuestData pData)
        {
            string strQuestID = pData.QuestID;
            //Query the quest spec using that quest ID to get the quest spec.
            m_pSpec = QuestSpecManager.Get.GetQuestSpec(strQuestID);

            // Get quest status
            m_eQuestStatus = (QuestStatus)pData.QuestStatus;

            // Read objectives
            for (int i = 0, j = pData.ObjectiveGoalTypes.Count; i < j; ++i)
            {
                QuestObjectiveGoalType eGoalType = (QuestObjectiveGoalType)pData.ObjectiveGoalTypes[i];
                // A goal type of -1, or any unknown value, falls to the factory's default case and
                // restores a null objective at the same index.
                QuestObjective pCreatedQuestObjective = QuestObjective.CreateQuestObjective(iMode, pData.Objectives[i], eGoalType, this);

                m_lst_pObjectives.Add(pCreatedQuestObjective);
            }
        }
    }
}
