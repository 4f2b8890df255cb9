/*
 * Holds one Quest per quest spec and moves each quest through its statuses as game events arrive.
 * Each quest sits in a list in spec order, in a map by quest ID and in one bucket of a
 * status-keyed map. ChangeQuestStatus and ReadFromRestoreCode keep these three in step.
 * CreateQuestsFromQuestSpecs has to run before ReadFromRestoreCode, because restoring only
 * replaces quests whose IDs already exist. The Notify methods re-evaluate condition trees through
 * OrganizeAllQuestsBasedOnStatusAndReturnModifiedList, and every one except Notify_ActionOccurred
 * always requests a save.
 */
namespace RALREVAN.WB
{
    using System;
    using System.Collections.Generic;
    using Google.Protobuf;

    // quest manager, handles quest triggers and quest data loading 
    public class QuestManager : GameComponent
    {
        //////////////////////////////////////////////////////////////
        //// CONSTRUCTORS /////
        //////////////////////////////////////////////////////////////
        public QuestManager()
        {
            // Each construction replaces the static instance that Get returns.
            s_instance = this;
        }

        ~QuestManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //////////////////////////////////////////////////////////////
        //// MUTATORS /////
        //////////////////////////////////////////////////////////////
        public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
        {
            // Lean mode writes no quest data at all, leaving the field unset.
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }

            // pMessage is expected to be a QueueableActionsContextData.
            QueueableActionsContextData queueableActionsContextData = pMessage as QueueableActionsContextData;
            QuestManagerData questManagerData = new QuestManagerData();

            // Quests are written in list order, one entry each.
            for (int i = 0; i < m_lst_pQuests.Count; i++)
            {
                questManagerData.Quests.Add(m_lst_pQuests[i].WriteData(iMode));
            }

            queueableActionsContextData.QuestManagerData = questManagerData.ToByteString();
        }

        public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
        {
            // Matches the writer: lean mode has no quest data to read.
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }

            QueueableActionsContextData queueableActionsContextData = pMessage as QueueableActionsContextData;
            QuestManagerData questManagerData = new QuestManagerData();
            questManagerData.MergeFrom(queueableActionsContextData.QuestManagerData);

            for (int i = 0; i < questManagerData.Quests.Count; i++)
            {
                // Each saved quest is rebuilt whole from its data, then swapped in for the
                // existing quest with the same ID.
                Quest pRestoredQuest = new Quest(iMode, questManagerData.Quests[i]);

                // Saved quests whose ID is not already registered are dropped, so the quests must
                // be created from specs first.
                if (m_dct_strQuestID_to_pQuest.ContainsKey(pRestoredQuest.Spec.QuestID))
                {
                    m_dct_strQuestID_to_pQuest[pRestoredQuest.Spec.QuestID] = pRestoredQuest;

                    // The old quest may sit in any bucket, so its ID is removed from every status
                    // bucket. The restored quest then goes into the bucket for its saved status.
                    foreach (QuestStatus status in Enum.GetValues(typeof(QuestStatus)))
                    {
                        m_dct_eQuestStatus_to_dct_strQuestID_to_pQuest.TryGetValueOrInsertAndReturnNew(status).Remove(pRestoredQuest.Spec.QuestID);
                    }

                    m_dct_eQuestStatus_to_dct_strQuestID_to_pQuest.TryGetValueOrInsertAndReturnNew(pRestoredQuest.Status)[pRestoredQuest.Spec.QuestID] = pRestoredQuest;

                    int iCount = m_lst_pQuests.Count;
                    // Replaces the list entry in place, so list order stays as creation set it.
                    for (int j = 0; j < iCount; j++)
                    {
                        Quest pCompare = m_lst_pQuests[j];
                        if (pCompare.Spec.QuestID == pRestoredQuest.Spec.QuestID)
                        {
                            m_lst_pQuests[j] = pRestoredQuest;
                            break;
                        }
                    }
                }
            }
        }

        // call after initializations and after the active world is switched
        public void CreateQuestsFromQuestSpecs()
        {
            // Every spec becomes a new quest in Hidden status. A quest ID that is already present
            // makes Dictionary.Add throw, so calling this again without clearing the manager
            // fails.
            int iCount = QuestSpecManager.Get.GetNumQuestSpecs();
            for (int i = 0; i < iCount; i++)
            {
                QuestSpec pSpec = QuestSpecManager.Get.GetQuestSpec(i);
                Quest pQuest = new Quest(pSpec);
                m_lst_pQuests.Add(pQuest);
                m_dct_strQuestID_to_pQuest.Add(pQuest.Spec.QuestID, pQuest);
                m_dct_eQuestStatus_to_dct_strQuestID_to_pQuest.TryGetValueOrInsertAndReturnNew(QuestStatus.Hidden).Add(pQuest.Spec.QuestID, pQuest);
            }
        }

        // just gets the quests of the given status
        public Dictionary<string, Quest> GetQuestsForStatus(QuestStatus eStatus)
        {
            return m_dct_eQuestStatus_to_dct_strQuestID_to_pQuest.TryGetValueOrInsertAndReturnNew(eStatus);
        }

        // this function organizes the quests into their appropriate statuses, the expectation is that most of these statuses will go unchanged
        public List<Quest> OrganizeAllQuestsBasedOnStatusAndReturnModifiedList()
        {
            List<Quest> lstChangedQuests = new List<Quest>();

            // update quest objectives
            foreach (Quest pQuest in m_lst_pQuests)
            {
                bool bObjectiveStatusChanged;
                // Re-evaluates every quest's condition trees first; quests whose objective
                // conditions changed are reported.
                UpdateConditions(pQuest, out bObjectiveStatusChanged);

                if (bObjectiveStatusChanged)
                {
                    lstChangedQuests.Add(pQuest);
                }
            }

            // grab the copy because we need to be able to legally change status/container within the loop
            foreach (Quest pHiddenQuest in GetTempListOfQuestsForStatus(QuestStatus.Hidden))
            {
                // The passes run Hidden, then disabled, then enabled, so one call can carry a
                // quest from Hidden all the way to Revealed_NotStarted_Enabled. Such a quest is
                // added to the result once for each move.
                if (pHiddenQuest.Spec.HiddenConditionsToAppear.TruthValue)
                {
                    ChangeQuestStatus(pHiddenQuest, QuestStatus.Revealed_NotStarted_Disabled);
                    lstChangedQuests.Add(pHiddenQuest);
                }
            }

            // grab the copy because we need to be able to legally change status/container within the loop
            foreach (Quest pRevealedQuest in GetTempListOfQuestsForStatus(QuestStatus.Revealed_NotStarted_Disabled))
            {
                if (pRevealedQuest.Spec.VisibleConditionsToEnable.TruthValue)
                {
                    ChangeQuestStatus(pRevealedQuest, QuestStatus.Revealed_NotStarted_Enabled);
                    lstChangedQuests.Add(pRevealedQuest);
                }
            }

            // grab the copy because we need to be able to legally change status/container within the loop
            foreach (Quest pStartedQuest in GetTempListOfQuestsForStatus(QuestStatus.Revealed_NotStarted_Enabled))
            {
                // Moves enabled quests back to disabled once their enable conditions fail. A quest
                // enabled by the pass before still has true conditions, so it stays enabled.
                if (!pStartedQuest.Spec.VisibleConditionsToEnable.TruthValue)
                {
                    ChangeQuestStatus(pStartedQuest, QuestStatus.Revealed_NotStarted_Disabled);
                    lstChangedQuests.Add(pStartedQuest);
                }
            }

            // Only Hidden, Revealed_NotStarted_Disabled and Revealed_NotStarted_Enabled quests
            // change status in this method.
            return lstChangedQuests;
        }

        public void Notify_QuestOpened(Quest pQuest)
        {
            // Only an enabled quest that has not started is started; for any other status, only
            // the save request runs.
            if (pQuest.Status == QuestStatus.Revealed_NotStarted_Enabled)
            {
                ChangeQuestStatus(pQuest, QuestStatus.Revealed_Started);

                bool bObjectiveStatusChanged;
                // Re-evaluates this quest's conditions and reorganizes all quests; the change flag
                // and the returned list are discarded.
                UpdateConditions(pQuest, out bObjectiveStatusChanged);
                OrganizeAllQuestsBasedOnStatusAndReturnModifiedList();
            }

            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
        }

        public void Notify_QuestFinished(Quest pQuest)
        {
            // Finishing a quest that is already finished changes nothing, but a save is still
            // requested.
            if (pQuest.Status != QuestStatus.Finished)
            {
                ChangeQuestStatus(pQuest, QuestStatus.Finished);
                OrganizeAllQuestsBasedOnStatusAndReturnModifiedList();
            }

            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
        }

        public List<Quest> Notify_SpecialStructureBuilt(string[] strSpecialStructureCodes)
        {
            // Reorganizes every quest, requests a save and returns the quests that changed; the
            // next two Notify methods do the same.
            List<Quest> lstChangedQuests = OrganizeAllQuestsBasedOnStatusAndReturnModifiedList();
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
            return lstChangedQuests;
        }

        public List<Quest> Notify_UserLevelUp()
        {
            List<Quest> lstChangedQuests = OrganizeAllQuestsBasedOnStatusAndReturnModifiedList();
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
            return lstChangedQuests;
        }

        public List<Quest> Notify_GlobalVariableChanged(string strVariableName)
        {
            List<Quest> lstChangedQuests = OrganizeAllQuestsBasedOnStatusAndReturnModifiedList();
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
            return lstChangedQuests;
        }

        // this function may mutate status of quests & quest objectives, is a precursor to opening messages from the RewardsManager
        public List<Quest> Notify_ActionOccurred(string strActionName)
        {
            // Becomes true once any Doable objective in a revealed quest is notified, whether or
            // not it reports a change. It decides whether a save is requested at the end.
            bool bObjectiveStatusChanged = false;

            // we will iterate over all "revealed" quests only, which are Doable-type objectives
            List<QuestStatus> lstRevealedTypes = new List<QuestStatus>();
            lstRevealedTypes.Add(QuestStatus.Revealed_Started);
            lstRevealedTypes.Add(QuestStatus.Revealed_ProgressNoted);
            lstRevealedTypes.Add(QuestStatus.Revealed_ExtraCreditShown);
            lstRevealedTypes.Add(QuestStatus.Revealed_ProgressNoted_ExtraCreditShown);

            List<Quest> lstChangedQuests = new List<Quest>();

            foreach (QuestStatus eStatus in lstRevealedTypes)
            {
                // A status with no bucket yet is skipped.
                Dictionary<string, Quest> dctQuests = m_dct_eQuestStatus_to_dct_strQuestID_to_pQuest.TryGetValueOrReturnDefault(eStatus);
                if (dctQuests != null)
                {
                    foreach (KeyValuePair<string, Quest> kvpQuest in dctQuests)
                    {
                        foreach (QuestObjective pObjective in kvpQuest.Value.Objectives)
                        {
                            if (pObjective.Spec.GoalType == QuestObjectiveGoalType.Doable)
                            {
                                // An objective with the Doable goal type is treated as a
                                // QuestObjective_Doable. Its quest is added each time one of its
                                // objectives reports a change, so a quest can be listed more than
                                // once.
                                if ((pObjective as QuestObjective_Doable).Notify_ActionComplete(strActionName))
                                {
                                    lstChangedQuests.Add(kvpQuest.Value);
                                }

                                bObjectiveStatusChanged = true;
                            }
                        }
                    }
                }
            }

            List<Quest> otherQuests = OrganizeAllQuestsBasedOnStatusAndReturnModifiedList();

            // Quests changed by the reorganize pass are added only if the action pass has not
            // already listed them.
            foreach (Quest other in otherQuests)
            {
                if (!lstChangedQuests.Contains(other))
                {
                    lstChangedQuests.Add(other);
                }
            }

            if (bObjectiveStatusChanged)
                GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);

            return lstChangedQuests;
        }

        public void Notify_QuestObjectivePaid(Quest pQuest, QuestObjective pQuestObjective)
        {
            OrganizeAllQuestsBasedOnStatusAndReturnModifiedList();

            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
        }

        // gets the quest with the given string
        public Quest GetQuest(string strQuestID)
        {
            return m_dct_strQuestID_to_pQuest.TryGetValueOrReturnDefault(strQuestID);
        }

        // returns false if not found
        public bool FindQuestObjective(QuestObjective pQuestObjective, out string strQuestID, out int iQuestObjectiveIndex)
        {
            // Matches the objective by reference across every quest; when nothing matches, it
            // returns false with null and -1.
            foreach (KeyValuePair<string, Quest> kvpQuest in m_dct_strQuestID_to_pQuest)
            {
                for (int i = 0, iCount = kvpQuest.Value.Objectives.Count; i < iCount; ++i)
                {
                    if (pQuestObjective == kvpQuest.Value.Objectives[i])
                    {
                        strQuestID = kvpQuest.Key;
                        iQuestObjectiveIndex = i;
                        return true;
                    }
                }
            }

            strQuestID = null;
            iQuestObjectiveIndex = -1;
            return false;
        }

        //////////////////////////////////////////////////////////////
        //// HELPERS /////
        //////////////////////////////////////////////////////////////

        // changes the status of the quest and sets it into the right dictionaries as well
        private void ChangeQuestStatus(Quest pQuest, QuestStatus eNewQuestStatus)
        {
            // The quest leaves its current bucket before its status changes and then joins the new
            // bucket, so it is never held in two buckets at once.
            m_dct_eQuestStatus_to_dct_strQuestID_to_pQuest.TryGetValueOrInsertAndReturnNew(pQuest.Status).Remove(pQuest.Spec.QuestID);
            pQuest.Status = eNewQuestStatus;
            m_dct_eQuestStatus_to_dct_strQuestID_to_pQuest.TryGetValueOrInsertAndReturnNew(pQuest.Status).Add(pQuest.Spec.QuestID, pQuest);
        }

        // gets a temp list to be able to mutate quests with confidence
        private List<Quest> GetTempListOfQuestsForStatus(QuestStatus eStatus)
        {
            // Copies the values, so quests moved to another bucket during the caller's loop do not
            // disturb the enumeration.
            return new List<Quest>(m_dct_eQuestStatus_to_dct_strQuestID_to_pQuest.TryGetValueOrInsertAndReturnNew(eStatus).Values);
        }

        private void UpdateConditions(Quest pQuest, out bool bObjectiveStatusChanged)
        {
            bObjectiveStatusChanged = false;

            // Each leaf of the appear and enable trees is set from RequirementsChecker and
            // propagated upward; the status passes then read the roots.
            ConditionTree tree = pQuest.Spec.HiddenConditionsToAppear;

            foreach (ConditionNode n in tree.LeafNodes)
            {
                tree.SetTruthValueAndPropagateToAncestors(n, RequirementsChecker.Get.IsRequirementMet(n.Condition));
            }

            tree = pQuest.Spec.VisibleConditionsToEnable;

            foreach (ConditionNode n in tree.LeafNodes)
            {
                tree.SetTruthValueAndPropagateToAncestors(n, RequirementsChecker.Get.IsRequirementMet(n.Condition));
            }

            foreach (QuestObjectiveSpec os in pQuest.Spec.ObjectiveSpecs)
            {
                tree = os.Conditional;
                if (tree != null)
                {
                    foreach (ConditionNode n in tree.LeafNodes)
                    {
                        // Only the objective trees report changes, found by comparing the root
                        // before and after each leaf update. Example: if a root that was false
                        // turns true after a leaf is set, the flag is set.
                        bool bPreviousValue = tree.TruthValue;
                        tree.SetTruthValueAndPropagateToAncestors(n, RequirementsChecker.Get.IsRequirementMet(n.Condition));

                        if (bPreviousValue != tree.TruthValue)
                        {
                            bObjectiveStatusChanged = true;
                        }
                    }
                }
            }
        }

        /////////////////////////////////////////////////////////////////
        //// DECLARATIONS  /////                                       //
        /////////////////////////////////////////////////////////////////
        private List<Quest> m_lst_pQuests = new List<Quest>();
        /// <summary>
        /// Keyed by quest ID; restoring replaces entries here and in the list.
        /// </summary>
        private Dictionary<string, Quest> m_dct_strQuestID_to_pQuest = new Dictionary<string, Quest>();
        /// <summary>
        /// Maps each status to the quests in that status; every quest sits in exactly one bucket.
        /// </summary>
        private Dictionary<QuestStatus, Dictionary<string, Quest>> m_dct_eQuestStatus_to_dct_strQuestID_to_pQuest = new Dictionary<QuestStatus, Dictionary<string, Quest>>();

        /////////////////////////////////////////////////////////////////
        //// INSTANCE  /////                                           //
        /////////////////////////////////////////////////////////////////
        public static QuestManager Get { get { return s_instance; } }
        private static QuestManager s_instance;
    }

}
