/*
 * Base for the four quest objective kinds. The two static factories choose the subclass from a
 * goal type: one builds a new objective from its spec, the other restores it from bytes. Only the
 * objective ID is saved by this base; on restore, the matching spec is found by that ID among the
 * owning quest's objective specs.
 */
using Google.Protobuf;

namespace RALREVAN.WB
{
    public abstract class QuestObjective
    {
        private QuestObjectiveSpec m_pQuestObjectiveSpec;

        //--------------------------------------------------
        //  Virtuals
        //--------------------------------------------------
        public abstract bool IsComplete();

        //--------------------------------------------------
        //  Base
        //--------------------------------------------------
        protected QuestObjective(QuestObjectiveSpec pSpec)
        {
            m_pQuestObjectiveSpec = pSpec;
        }

        /// <summary>
        /// Restore path: the virtual ReadData runs inside this constructor, so the owning quest's
        /// spec must already be set.
        /// </summary>
        public QuestObjective(int iMode, ByteString pBytes, Quest pQuest)
        {
            ReadData(iMode, pBytes, pQuest);
        }

        public QuestObjectiveSpec Spec
        {
            get { return m_pQuestObjectiveSpec; }
        }

        public static QuestObjective CreateQuestObjective(QuestObjectiveSpec pSpec)
        {
            switch (pSpec.GoalType)
            {
                case QuestObjectiveGoalType.Payable:
                    return new QuestObjective_Payable(pSpec);
                case QuestObjectiveGoalType.Conditional:
                    return new QuestObjective_Conditional(pSpec);
                case QuestObjectiveGoalType.Doable:
                    return new QuestObjective_Doable(pSpec);
                case QuestObjectiveGoalType.Queueable:
                    return new QuestObjective_Queueable(pSpec);
                // Unknown goal types return null instead of throwing; Quest writes such entries as
                // -1 and reads them back as null.
                default:
                    return null;
            }
        }

        public static QuestObjective CreateQuestObjective(int iMode, ByteString pBytes, QuestObjectiveGoalType eGoalType, Quest pQuest)
        {
            switch (eGoalType)
            {
                case QuestObjectiveGoalType.Payable:
                    return new QuestObjective_Payable(iMode, pBytes, pQuest);
                case QuestObjectiveGoalType.Conditional:
                    return new QuestObjective_Conditional(iMode, pBytes, pQuest);
                case QuestObjectiveGoalType.Doable:
                    return new QuestObjective_Doable(iMode, pBytes, pQuest);
                case QuestObjectiveGoalType.Queueable:
                    return new QuestObjective_Queueable(iMode, pBytes, pQuest);
                default:
                    return null;
            }
        }

        public virtual IMessage WriteData(int iMode)
        {
            QuestObjectiveData pData = new QuestObjectiveData();

            // The base record carries only the objective ID, which is enough for ReadData to
            // locate the spec again.
            pData.ObjectiveID = Spec.ObjectiveID;

            return pData;
        }

        protected virtual void ReadData(int iMode, ByteString pBytes, Quest pQuest)
        {
            QuestObjectiveData pData = new QuestObjectiveData();
            pData.MergeFrom(pBytes);

            // Find and set matching quest objective spec
            foreach (QuestObjectiveSpec pObjectiveSpec in pQuest.Spec.ObjectiveSpecs)
            {
                if (pData.ObjectiveID == pObjectiveSpec.ObjectiveID)
                {
                    m_pQuestObjectiveSpec = pObjectiveSpec;
                    break;
                }
            }
        }
    }

}
