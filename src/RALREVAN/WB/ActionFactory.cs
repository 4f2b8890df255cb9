namespace RALREVAN.WB
{
    using Google.Protobuf;

	/// <summary>
	/// Turns queueable actions into an ActionData envelope for saving and back again on restore.
	/// </summary>
	public class ActionFactory : GameComponent
    {
		// This is the pubilc accessor for the singleton
		public static ActionFactory Get { get { return s_instance; } }
		
		// make sure static cannot be called directly
		static ActionFactory() { }
		
		~ActionFactory()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		// Construction / Destruction
		public ActionFactory()
		{
			s_instance = this;
		}

        // NOTE: To save/restore a queueable action, there is a protobuf message class defined (ActionData)
        // which is used as a universal envelope asking the ActionFactory (in)to generate the protobuf message for the derived
        // type of action. Therefore, each QueueableActionBase-derived type must have a corresponding derived action
        // message type, which is written out along side it, which can fully rehydrate the derived QueueableActionBase type for
        // the restore operation.

		public enum QueueableActionType
		{
			/// <summary>
			/// Stored in saves as integers, so existing members must keep their order and new ones
			/// go before COUNT.
			/// </summary>
			QuestObjective,
			ProductionAction,
			COUNT,
			LAST = ProductionAction,
		}

        /// <summary>
        /// Unknown action types restore as null, so callers must allow for an action being dropped.
        /// </summary>
        public virtual IQueueableAction RestoreQueueableAction( int iMode, ByteString pBytes )
        {
            // deserialize a basic action data to figure out what type it is
            var pMessage = new ActionData();
            pMessage.MergeFrom(pBytes);

            int iActionType = pMessage.ActionType;
            switch( (QueueableActionType)iActionType )
            {
                // Since quest objectives can happen in a deferred state, we have to rehydrate it 
                // from the quest manager, where it was originally stored
                case QueueableActionType.QuestObjective:
                {
                    var pData = new QuestObjectiveActionData();
                    pData.MergeFrom(pMessage.DerivedData);

                    string strQuestID = pData.QuestID;
                    int iQuestObjectiveIndex = pData.QuestObjectiveIndex;

                    // Quest objectives are not rebuilt: the live objective is looked up by quest
                    // ID and index, so quests must be restored before this runs.
                    return (QuestManager.Get.GetQuest(strQuestID).Objectives[iQuestObjectiveIndex] as QuestObjective_Queueable);
                }
                case QueueableActionType.ProductionAction:
                    return new ProductionAction( iMode, pMessage.DerivedData );
                default:
                    return null;
            }
        }

        public virtual bool WriteQueueableActionRetrievalInfo( int iMode, IQueueableAction pAction, out IMessage pActionData )
        {
            if( pAction is QuestObjective_Queueable )
            {
                var pData = new QuestObjectiveActionData();
                var pMessage = new ActionData();

                string strQuestID;
                int iQuestObjectiveIndex;
                // If the objective is not found the envelope keeps its defaults yet still returns
                // true, so it is saved with no derived data.
                if (QuestManager.Get.FindQuestObjective((pAction as QuestObjective_Queueable), out strQuestID, out iQuestObjectiveIndex))
                {
                    pMessage.ActionType = (int)QueueableActionType.QuestObjective;

                    pData.QuestID = strQuestID;
                    pData.QuestObjectiveIndex = iQuestObjectiveIndex;

                    pMessage.DerivedData = pData.ToByteString();
                }

                pActionData = pMessage;
                return true;
            }
            else if( pAction is ProductionAction )
            {
                var pMessage = new ActionData();
                pMessage.ActionType = (int)QueueableActionType.ProductionAction;
                pMessage.DerivedData = (pAction as ProductionAction).WriteData(iMode).ToByteString();

                pActionData = pMessage;
                return true;
            }

            // Any other action type reports false and is not saved.
            pActionData = null;
            return false;
        }


		// static variables
		private static ActionFactory s_instance;
    }
}
