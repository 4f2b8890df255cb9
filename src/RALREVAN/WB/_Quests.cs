/*
 * Defines quest and objective specs parsed from string property dictionaries, plus the runtime
 * objective types that track progress toward them. QuestObjectiveSpec reads only the fields that
 * its goal type uses, and the objective subclasses read those spec fields through Spec. The
 * Doable, Payable and Queueable objectives save their own progress in a protobuf message that
 * wraps the base objective's bytes in BaseData, and they read it back in the same nesting.
 * QuestSpec parses a quest's rewards, its appearance and enable conditions, its expiration and its
 * scripts. Objectives and the quest line are attached afterwards through AddObjective and
 * SetQuestLineSpec.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN.Util;

namespace RALREVAN.WB
{
	//#############################################
	public class QuestObjectiveSpec
	{
		// Members **************************
		static public char[]				s_ary_cSpace					=	new char[1]{ ' ' };

		string								m_strID							=	null;
		string								m_strName						=	null;
		string								m_strDescription				=	null;

		// Goal Info
		QuestObjectiveGoalType				m_eGoalType						=	default( QuestObjectiveGoalType );
		QuestObjectiveRequirementType		m_eRequirementType				=	default( QuestObjectiveRequirementType );
		QuestObjectiveVisibilityType		m_eVisibilityType				=	default( QuestObjectiveVisibilityType );
		ResourceCollection					m_pExtraCreditReward			=	null;

		// Doable
		string								m_strActionRequired				=	null;
		int									m_iNumActionsRequired			=	0;
		string								m_strDirectorScriptOnGo			=	null;
		string								m_strGoButtonText				=	null;

		// Payable
		ResourceCollection					m_pResourceCost					=	null;
		string								m_strPayableButtonText			=	null;

		// Queueable
		int									m_iQueueDuration				=	0;
		string								m_strAssigneeConditions			=	null;

		// Conditional
		ConditionTree						m_pConditionTree_Conditional	=	null;

		// Accessors ************************
		public string								ObjectiveID					{	get{ return m_strID; }					}
		public string								Name						{	get{ return m_strName; }				}
		public string								Description					{	get{ return m_strDescription; }			}
		public QuestObjectiveGoalType				GoalType					{	get{ return m_eGoalType; }				}
		public QuestObjectiveRequirementType		RequirementType				{	get{ return m_eRequirementType; }		}
		public QuestObjectiveVisibilityType			VisibilityType				{	get{ return m_eVisibilityType; }		}
		public ResourceCollection					ExtraCreditReward			{	get{ return m_pExtraCreditReward; }		}

		// Doable
		public string								ActionRequired				{	get{ return m_strActionRequired; }		}
		public int									NumActionsRequired			{	get{ return m_iNumActionsRequired; }	}
		public string								DirectorScriptOnGo			{	get{ return m_strDirectorScriptOnGo; }	}
		public string								GoButtonText				{	get{ return m_strGoButtonText; }		}

		// Payable
		public ResourceCollection					ResourceCost				{	get{ return m_pResourceCost; } }
		public string								PayableButtonText			{	get{ return m_strPayableButtonText; } }

		// Queueable
		public int									QueueDuration				{	get{ return m_iQueueDuration; } }
		public string								AssigneeConditions			{	get{ return m_strAssigneeConditions; } }

		// Conditional
		public ConditionTree						Conditional					{	get{ return m_pConditionTree_Conditional; } }

		// Static ***************************

		// ****
		public QuestObjectiveSpec( Dictionary<string, string> properties )
		{
			// Basic
			m_strID				=	properties.GetString( "Objective ID" );
			m_strName			=	properties.GetString( "Objective Display Name" );
			m_strDescription	=	properties.GetString( "Objective Description" );

			// Goal Info
			m_eGoalType			=	properties.GetEnum<QuestObjectiveGoalType>( "Goal Type" );
			m_eRequirementType	=	properties.GetEnum<QuestObjectiveRequirementType>( "Requirement Type" );
			m_eVisibilityType	=	properties.GetEnum<QuestObjectiveVisibilityType>( "Visibility Type" );
			// The extra credit reward is read only for ExtraCredit objectives; for every other
			// requirement type it stays null.
			if( m_eRequirementType == QuestObjectiveRequirementType.ExtraCredit )
			{
				m_pExtraCreditReward	= properties.GetResourceCollection( "Extra Credit Reward", false );
			}

			// Each goal-type block below fills only its own fields and leaves the others at their
			// defaults of null or zero. Doable and Conditional both set the go button text and the
			// director script.
			if( m_eGoalType == QuestObjectiveGoalType.Doable )
			{
				string strActionRequired	=	properties.GetString( "Action Required" );
				// The text is split on single spaces using the shared static separator array. The
				// first token is parsed as the count, the third becomes the action name, and the
				// second is ignored. For example, "3 x Build" gives 3 and "Build". With fewer than
				// three tokens the indexing throws, and a non-numeric first token makes int.Parse
				// throw. A double space produces an empty token that shifts the positions.
				string[] arySplit			=	strActionRequired.Split( QuestObjectiveSpec.s_ary_cSpace );
				m_iNumActionsRequired		=	int.Parse( arySplit[0] );
				m_strActionRequired			=	arySplit[2];
				m_strGoButtonText			=	properties.GetString( "Go Button Text" );
				m_strDirectorScriptOnGo		=	properties.GetString( "Director Script On Go" );
			}

			// Payable
			if( m_eGoalType == QuestObjectiveGoalType.Payable )
			{
				m_pResourceCost			=	properties.GetResourceCollection( "Resource Cost", true );
				m_strPayableButtonText	=	properties.GetString( "Payable Button Text" );
			}

			// Queueable
			if( m_eGoalType == QuestObjectiveGoalType.Queueable )
			{
				// Stored as whole seconds; QuestObjective_Queueable later hands this value to its
				// QueueableActionInfo as the total duration.
				m_iQueueDuration		=	properties.GetSecondsFromTimeText( "Queue Duration" );
				m_strAssigneeConditions	=	properties.GetString( "Assignee Conditions" );
			}

			// Conditional
			if( m_eGoalType == QuestObjectiveGoalType.Conditional )
			{
				m_pConditionTree_Conditional	=	properties.GetConditionTree( "Condition Required" );
				m_strGoButtonText				=	properties.GetString( "Go Button Text" );
				m_strDirectorScriptOnGo			=	properties.GetString( "Director Script On Go" );
			}
		}
	}

	//#################################
	public class QuestObjective_Conditional : QuestObjective
	{
		// ****
		public QuestObjective_Conditional( int iMode, Google.Protobuf.ByteString pBytes, Quest pQuest )
		: base( iMode, pBytes, pQuest )
		{
		}

		// ****
		public QuestObjective_Conditional( QuestObjectiveSpec pSpec )
		: base( pSpec )
		{
		}

		// ****
		public override bool IsComplete()
		{
			// Completion is evaluated live from the spec's condition tree on each call. This
			// objective therefore keeps no progress of its own and does not override WriteData.
			return Spec.Conditional.TruthValue;
		}
	}

	//#################################
	public class QuestObjective_Doable : QuestObjective
	{
		// Members **************************
		int				m_iNumActionsComplete	=	0;

		// Accessors ************************

		// ****
		public QuestObjective_Doable( int iMode, Google.Protobuf.ByteString pBytes, Quest pQuest )
		: base( iMode, pBytes, pQuest )
		{
		}

		// ****
		public QuestObjective_Doable( QuestObjectiveSpec pSpec )
		: base( pSpec )
		{
		}

		// ****
		public override Google.Protobuf.IMessage WriteData( int iMode )
		{
			QuestObjective_DoableData msg	=	new QuestObjective_DoableData();
			// The base objective is serialized first and embedded as bytes, so ReadData must
			// unwrap BaseData before it reads NumActionsComplete.
			msg.BaseData					=	base.WriteData( iMode ).ToByteString();
			msg.NumActionsComplete			=	m_iNumActionsComplete;
			return msg;
		}

		// ****
		public override bool IsComplete()
		{
			// The count is not capped, so it can exceed the requirement. For example, with 3
			// required, the third matching call makes this true and later calls keep it true. A
			// requirement of zero or less counts as complete from the start.
			return ( m_iNumActionsComplete >= Spec.NumActionsRequired );
		}

		// ****
		public bool Notify_ActionComplete( string strActionName )
		{
			// Matching uses exact, case-sensitive string equality against the spec's action name.
			// The return value tells the caller whether the action counted.
			if( strActionName == Spec.ActionRequired )
			{
				++m_iNumActionsComplete;
				return true;
			}
			else
			{
				return false;	// wasn't what was required
			}
		}

		// ****
		protected override void ReadData( int iMode, Google.Protobuf.ByteString pBytes, Quest pQuest )
		{
			QuestObjective_DoableData msg	=	new QuestObjective_DoableData();
			// MergeFrom fills the new message from the saved bytes. The base part is restored
			// first and this subclass's field second, mirroring WriteData.
			msg.MergeFrom( pBytes );

			base.ReadData( iMode, msg.BaseData, pQuest );
			m_iNumActionsComplete	=	msg.NumActionsComplete;
		}
	}

	//#################################
	public class QuestObjective_Payable : QuestObjective
	{
		// Members **************************
		bool				m_bPaid		=	false;

		// Accessors ************************

		// ****
		public QuestObjective_Payable( int iMode, Google.Protobuf.ByteString pBytes, Quest pQuest )
		: base( iMode, pBytes, pQuest )
		{
		}

		// ****
		public QuestObjective_Payable( QuestObjectiveSpec pSpec )
		: base( pSpec )
		{
		}

		// ****
		public override Google.Protobuf.IMessage WriteData( int iMode )
		{
			QuestObjective_PayableData msg	=	new QuestObjective_PayableData();
			msg.BaseData					=	base.WriteData( iMode ).ToByteString();
			msg.Paid						=	m_bPaid;
			return msg;
		}

		// ****
		public override bool IsComplete()
		{
			// Payment is a one-way flag: FlagAsPaid sets it and nothing in this class clears it,
			// apart from ReadData restoring a saved false.
			return m_bPaid;
		}

		// ****
		public void FlagAsPaid()
		{
			m_bPaid	=	true;
		}

		// ****
		protected override void ReadData( int iMode, Google.Protobuf.ByteString pBytes, Quest pQuest )
		{
			QuestObjective_PayableData msg	=	new QuestObjective_PayableData();
			msg.MergeFrom( pBytes );

			base.ReadData( iMode, msg.BaseData, pQuest );
			m_bPaid		=	msg.Paid;
		}
	}

	//#################################
	public class QuestObjective_Queueable : QuestObjective, IQueueableAction
	{
		// Accessors ************************
		QueueableActionInfo		m_pQueueableActionInfo	=	new QueueableActionInfo();

		// ****
		public QuestObjective_Queueable( int iMode, Google.Protobuf.ByteString pBytes, Quest pQuest )
		: base( iMode, pBytes, pQuest )
		{
		}

		// ****
		public QuestObjective_Queueable( QuestObjectiveSpec pSpec )
		: base( pSpec )
		{
			// Only a spec-built objective gets its duration here. One restored from bytes takes
			// both its duration and its completion moment from the saved QueueableActionInfo.
			// SetTotalDuration also requests a save.
			m_pQueueableActionInfo.SetTotalDuration( Spec.QueueDuration );
		}

		// ****
		public override Google.Protobuf.IMessage WriteData( int iMode )
		{
			QuestObjective_QueueableData msg	=	new QuestObjective_QueueableData();
			msg.BaseData							=	base.WriteData( iMode ).ToByteString();
			msg.QueueableActionInfo				=	m_pQueueableActionInfo.WriteData( iMode ).ToByteString();

			return msg;
		}

		// ****
		public bool ShouldRemoveFromQueueImmediatelyUponCompletion()
		{
			// Makes ActionQueue.ProcessActions report this objective's slot as soon as its timer
			// is ready to complete.
			return true;
		}

		// ****
		public QueueableActionInfo GetQueueableActionInfo()
		{
			return	m_pQueueableActionInfo;
		}

		// ****
		public void Start( int iOverflowCompletionTimeOfPreviousAction )
		{
			// Forwards to the timer, which sets the completion moment to now plus the total
			// duration, minus the overflow passed in.
			m_pQueueableActionInfo.Start( iOverflowCompletionTimeOfPreviousAction );
		}

		// ****
		public override bool IsComplete()
		{
			return	false;
		}

		// ****
		public string GetSpriteAssetForQueueSlot()
		{
			return JSONData.Get.AssetMap_WB.GenericQueueIcon;
		}

		// ****
		public string GetSpriteID()
		{
			return string.Empty;
		}

		// ****
		protected override void ReadData( int iMode, Google.Protobuf.ByteString pBytes, Quest pQuest )
		{
			QuestObjective_QueueableData msg	=	new QuestObjective_QueueableData();
			msg.MergeFrom( pBytes );

			base.ReadData( iMode, msg.BaseData, pQuest );
			// The saved timer is read into the existing info object rather than replacing it.
			m_pQueueableActionInfo.ReadData( iMode, msg.QueueableActionInfo );
		}
	}

	//##########################################
	public class QuestSpec
	{
		// Members **************************
		string								m_strID							=	null;
		string								m_strName						=	null;
		string								m_strDescription				=	null;
		ResourceCollection					m_pFixedReward					=	null;
		List<ResourceCollection>			m_lst_pOptionalRewards			=	null;
		ConditionTree						m_pTree_HiddenConditionsToAppear =	null;
		ConditionTree						m_pTree_VisibleConditionsToEnable =	null;
		/// <summary>
		/// A value of -1 means no expiration of that kind. The constructor sets at most one of this
		/// field and the duration from the Expiration text.
		/// </summary>
		int									m_iExpirationMoment				=	-1;
		int									m_iExpirationDuration			=	-1;
		string								m_strScript_Intro				=	null;
		string								m_strScript_Progress			=	null;
		string								m_strScript_Completion			=	null;
		int									m_iProgressCountRequiredForScript =	-1;
		QuestLineSpec						m_pQuestLineSpec				=	null;
		/// <summary>
		/// Starts empty and is filled by AddObjective after construction.
		/// </summary>
		List<QuestObjectiveSpec>			m_lst_pObjectiveSpecs			=	new List<QuestObjectiveSpec>();
		
		// Accessors ************************
		public string						QuestID							{	get{ return m_strID; } }
		public string						Name							{	get{ return m_strName; } }
		public string						Description						{	get{ return m_strDescription; } }
		public QuestLineSpec				QuestLineSpec					{	get{ return m_pQuestLineSpec; } }
		public List<QuestObjectiveSpec>		ObjectiveSpecs					{	get{ return m_lst_pObjectiveSpecs; } }
		public ResourceCollection			FixedReward						{	get{ return m_pFixedReward; } }
		public List<ResourceCollection>		OptionalRewards					{	get{ return m_lst_pOptionalRewards; } }
		public ConditionTree				HiddenConditionsToAppear		{	get{ return m_pTree_HiddenConditionsToAppear; }		}
		public ConditionTree				VisibleConditionsToEnable		{	get{ return m_pTree_VisibleConditionsToEnable; }	}
		public int							ExpirationMoment				{	get{ return m_iExpirationMoment; } }
		public int							ExpirationDuration				{	get{ return m_iExpirationDuration; } }
		
		public string						Script_Intro					{	get{ return m_strScript_Intro; } }
		public string						Script_Progress					{	get{ return m_strScript_Progress; } }
		public string						Script_Completion				{	get{ return m_strScript_Completion; } }

		public int							ProgressCountRequiredForScript	{	get{ return m_iProgressCountRequiredForScript; } }

		// Static ***************************

		//**********************************
		public void						SetQuestLineSpec( QuestLineSpec pQuestLineSpec )
		{
			m_pQuestLineSpec	=	pQuestLineSpec;
		}

		//**********************************
		public void						AddObjective( QuestObjectiveSpec pQuestObjectiveSpec )
		{
			m_lst_pObjectiveSpecs.Add( pQuestObjectiveSpec );
		}

		// ********
		public QuestSpec( Dictionary<string, string> properties )
		{
			// Basic Quest Info
			m_strID							=	properties.GetString( "Quest ID" );
			m_strName						=	properties.GetString( "Quest Display Name" );
			m_strDescription				=	properties.GetString( "Quest Description" );
			m_pFixedReward					=	properties.GetResourceCollection( "Fixed Reward", false );
			m_lst_pOptionalRewards			=	properties.GetListOfResourceCollections( "Optional Rewards" );

			// Logic
			ConditionTree tree_prereqQuests	=	properties.GetConditionTree( "Prereq Quests" );
			// Each non-empty node condition in the prereq tree names a quest and is rewritten into
			// a status check. For example, "Q7" becomes "QuestStatus(Q7) == Finished". Nodes with
			// empty conditions are left unchanged.
			foreach( ConditionNode node in tree_prereqQuests.AllNodes )
			{
				if( !System.String.IsNullOrEmpty( node.Condition ) )
				{
					node.Condition			=	"QuestStatus(" + node.Condition + ") == Finished";
				}
			}
			ConditionTree tree_hiddenConditions =	properties.GetConditionTree( "Hidden Conditions To Appear" );
			// The rewritten prereq tree and the hidden conditions are combined under an And node.
			// The stored tree is therefore true only when both parts are true, and it is the only
			// stored copy of the prerequisites.
			m_pTree_HiddenConditionsToAppear =	ConditionTree.JoinTrees( ref tree_prereqQuests, ref tree_hiddenConditions, ConditionNode.NodeType.And );
			m_pTree_VisibleConditionsToEnable =	properties.GetConditionTree( "Visible Conditions To Enable" );

			// Expiration
			string strExpiration			=	properties.GetString( "Expiration" );
			// There are three forms. Empty text gives no expiration, text containing an underscore
			// is an absolute timestamp, and any other text is a duration in seconds. Whichever
			// field is unused stays -1.
			if( System.String.IsNullOrEmpty( strExpiration ) )
			{
				m_iExpirationMoment			=	-1;
				m_iExpirationDuration		=	-1;
			}
			else if( strExpiration.Contains( "_" ) )
			{
				m_iExpirationMoment			=	RALREVAN.Util.Text.GetTimestampFromTimeText( strExpiration );
				m_iExpirationDuration		=	-1;
			}
			else
			{
				m_iExpirationDuration		=	RALREVAN.Util.Text.GetSecondsFromTimeText( strExpiration );
				m_iExpirationMoment			=	-1;
			}

			// Scripts
			m_strScript_Intro				=	properties.GetString( "Intro Script" );
			m_strScript_Progress			=	properties.GetString( "Progress Script" );
			m_strScript_Completion			=	properties.GetString( "Completion Script" );
			m_iProgressCountRequiredForScript = properties.GetInt_Optional( "Progress Count Required For Script" );
		}
	}
}
