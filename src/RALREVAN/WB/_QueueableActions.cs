/*
 * Implements slot-based queues of timed actions. ActionQueue owns a list of ActionQueueSlot
 * objects, each holding at most one IQueueableAction. Each action exposes a QueueableActionInfo
 * timer whose completion moment drives when it starts and finishes. ProcessActions starts waiting
 * actions, either all at once in parallel mode or one after another with leftover time carried
 * forward, and reports the first slot ready for removal, which RemoveFinishedActionFromQueueSlot
 * can then clear. Queues, slots and timers each write and read protobuf data, and slot actions are
 * stored through ActionFactory.
 */
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;

namespace RALREVAN.WB
{
	//####################################################################################################
	public class ActionQueue : IDestroyable
	{
		// Members ******************************
		bool							m_bRunInParallel	=	false;
		List<ActionQueueSlot>			m_lst_pQueueSlots	=	new List<ActionQueueSlot>();

		// Accessors ****************************
		public bool						RunsInParallel		{	get{ return m_bRunInParallel; } }

		// Static *******************************

		// ************
		public ActionQueue( int iNumSlots, bool bRunInParallel )
		{
			// A count of zero or less creates a queue with no slots, which offers none until
			// UnlockNextQueueSlot is called.
			for( int i = 0; i < iNumSlots; ++i )
			{
				m_lst_pQueueSlots.Add( new ActionQueueSlot() );
			}
			m_bRunInParallel	=	bRunInParallel;
		}

		// ************
		public ActionQueue( int iMode, ActionQueueData pData )
		{
			ReadData( iMode, pData );
		}

		// ************
		public ActionQueueData		WriteData( int iMode )
		{
			ActionQueueData data	=	new ActionQueueData();

			data.RunsInParallel = m_bRunInParallel;
			for( int i = 0; i < m_lst_pQueueSlots.Count; ++i )
			{
				data.QueueSlots.Add( m_lst_pQueueSlots[i].WriteData( iMode ) );
			}

			return	data;
		}

		// ************
		public int					GetNumQueueSlots()
		{
			return m_lst_pQueueSlots.Count;
		}

		// ************
		public ActionQueueSlot		GetQueueSlot( int iIndex )
		{
			return m_lst_pQueueSlots[iIndex];
		}

		// ************
		public void						RemoveFinishedActionFromQueueSlot( int iIndex )
		{
			// Parallel queues empty the slot in place, so other actions keep their positions.
			// Sequential queues remove the slot and append an empty one, shifting later actions
			// forward while the count stays the same. For example, [A, B, C] with index 0 becomes
			// [B, C, empty].
			if( m_bRunInParallel )
			{
				m_lst_pQueueSlots[iIndex]	=	new ActionQueueSlot();
			}
			else
			{
				m_lst_pQueueSlots.RemoveAt( iIndex );
				m_lst_pQueueSlots.Add( new ActionQueueSlot() );
			}
		}

		// ************
		public int					GetNextAvailableQueueSlot()
		{
			int numSlots			=	m_lst_pQueueSlots.Count;
			for( int i = 0; i < numSlots; ++i )
			{
				if( m_lst_pQueueSlots[i].QueueableAction == null )
				{
					return	i;
				}
			}
			// Returns -1 when every slot is occupied or the queue has no slots.
			return -1;
		}

		// ************
		public bool					HasActionThatIsStarted()
		{
			int iNumSlots			=	GetNumQueueSlots();
			for( int i = 0; i < iNumSlots; ++i )
			{
				IQueueableAction	pAction	=	GetQueueSlot( i ).QueueableAction;
				if( pAction != null )
				{
					if( pAction.GetQueueableActionInfo().HasStarted() )
					{
						return	true;
					}
				}
			}

			return false;
		}

		// ************
		public int					GetFirstActionThatIsStarted()
		{
			int iNumSlots			=	GetNumQueueSlots();
			for( int i = 0; i < iNumSlots; ++i )
			{
				IQueueableAction	pAction	=	GetQueueSlot( i ).QueueableAction;
				if( pAction != null )
				{
					if( pAction.GetQueueableActionInfo().HasStarted() )
					{
						return	i;
					}
				}
			}
			
			return	-1;
		}

		// ************
		public bool					HasActionReadyToComplete()
		{
			int iNumSlots			=	GetNumQueueSlots();
			for( int i = 0; i < iNumSlots; ++i )
			{
				IQueueableAction	pAction	=	GetQueueSlot( i ).QueueableAction;
				if( pAction != null )
				{
					if( pAction.GetQueueableActionInfo().IsReadyToComplete() )
					{
						return	true;
					}
				}
			}

			return false;
		}

		// ************
		public int					GetTimeUntilQueueIsEmpty()
		{
			int iTime				=	0;
			int numSlots			=	m_lst_pQueueSlots.Count;
			for( int i = 0; i < numSlots; ++i )
			{
				IQueueableAction		pAction					=	m_lst_pQueueSlots[i].QueueableAction;
				QueueableActionInfo		pQueueableActionInfo	=	( pAction != null ? pAction.GetQueueableActionInfo() : null );

				if( pQueueableActionInfo != null )
				{
					// Finished actions add nothing. Parallel mode takes the longest remaining time
					// and sequential mode adds them up: remaining times of 10 and 20 give 20 in
					// parallel and 30 in sequence.
					if( pQueueableActionInfo.IsReadyToComplete() == false )
					{
						if( m_bRunInParallel )
						{
							iTime	=	System.Math.Max( iTime, TimeManager.Get.GetTimeUntilMoment( pQueueableActionInfo.MomentOfCompletion ) );
						}
						else
						{
							iTime	+=	TimeManager.Get.GetTimeUntilMoment( pQueueableActionInfo.MomentOfCompletion );
						}
					}
				}
				else
				{
					// Counting stops at the first empty slot, so actions after a gap are not
					// included.
					break;
				}
			}
			return iTime;
		}

		// ************
		public bool						IsActionAssigned( IQueueableAction pAction )
		{
			foreach( ActionQueueSlot pSlot in m_lst_pQueueSlots )
			{
				if( pSlot.QueueableAction == pAction )
				{
					return true;
				}
			}
			return false;
		}

		// ************
		public void						UnlockNextQueueSlot()
		{
			m_lst_pQueueSlots.Add( new ActionQueueSlot() );
		}

		// ************
		public void						HurryQueueSlot( int iQueueIndex )
		{
			// The slot must hold an action, or this dereference throws. Hurrying resets the
			// completion moment and marks the timer as hurried.
			m_lst_pQueueSlots[iQueueIndex].QueueableAction.GetQueueableActionInfo().Hurry();
		}

		// ************
		public void						SetQueueSlotToCompleteAtMoment( int iQueueIndex, int iMoment )
		{
			m_lst_pQueueSlots[iQueueIndex].QueueableAction.GetQueueableActionInfo().SetQueueSlotToCompleteAtMoment( iMoment );
		}

		// ************
		public int						ProcessActions( int iQueueSlotIndexJustQueued = -1 )
		{
			// Holds the index of the first slot whose action is ready and asks for immediate
			// removal, or -1 if there is none. Nothing is removed here.
			int iFirstQueueIndexCompleted	=	-1;
			int numSlots					=	GetNumQueueSlots();
			for( int i = 0; i < numSlots; ++i )
			{
				ActionQueueSlot			pSlot			=	GetQueueSlot( i );
				IQueueableAction		pCurAction		=	pSlot.QueueableAction;
				ActionQueueSlot			pPriorSlot		=	( i == 0 ? null : GetQueueSlot( i - 1 ) );
				IQueueableAction		pPriorAction	=	( pPriorSlot == null ? null : pPriorSlot.QueueableAction );

				if( pCurAction != null )
				{
					// ************ Start
					if( !pCurAction.GetQueueableActionInfo().HasStarted() )
					{
						// The first slot, a slot after an empty one, and any slot in a parallel
						// queue all start at once with no carried-over time.
						if( ( pPriorAction == null ) || RunsInParallel )
						{
							pCurAction.Start( 0 );
						}
						else if( pPriorAction.GetQueueableActionInfo().IsReadyToComplete() )
						{
							// In a sequential queue, a later action waits until the one before it
							// is ready to complete. It then starts early by the time the prior
							// action overran, so the chain keeps its total length. A slot that was
							// just queued starts with zero overflow instead.
							pCurAction.Start( ( i != iQueueSlotIndexJustQueued ? pPriorAction.GetQueueableActionInfo().GetOverflowCompletionTime() : 0 ) );
						}
					}

					// ************ Complete
					if( pCurAction.GetQueueableActionInfo().IsReadyToComplete() )
					{
						// ************ Finish and Remove it if needed
						if( pCurAction.ShouldRemoveFromQueueImmediatelyUponCompletion() )
						{
							if( iFirstQueueIndexCompleted == -1 )
							{
								iFirstQueueIndexCompleted	=	i;
							}
						}
					}
				}
			}
			return iFirstQueueIndexCompleted;
		}

		// ************
		public void	Destroy()
		{
		}

		// ************
		public void	RemoveSlot( int iQueueIndex )
		{
			m_lst_pQueueSlots.RemoveAt( iQueueIndex );
		}

		// ************
		protected void	ReadData( int iMode, ActionQueueData pData )
		{
			m_bRunInParallel	=	pData.RunsInParallel;
			// Existing slots are destroyed before the list is rebuilt from the saved slots, which
			// keeps their order and the parallel flag.
			RALREVANEngine.SafeDestroyAndClear( m_lst_pQueueSlots );
			m_lst_pQueueSlots	=	new List<ActionQueueSlot>();
			for( int i = 0; i < pData.QueueSlots.Count; ++i )
			{
				ActionQueueSlot	pSlot	=	new ActionQueueSlot( iMode, pData.QueueSlots[i] );
				m_lst_pQueueSlots.Add( pSlot );
			}
		}
	}
	
	//####################################################################################################
	public class ActionQueueSlot : IDestroyable
	{
		// Members ******************************
		IQueueableAction	m_pQueueableAction	=	null;

		// Accessors ****************************
		public IQueueableAction				QueueableAction	{ get{ return m_pQueueableAction; } }

		// Static *******************************

		// ************
		public ActionQueueSlot()
		{
		}

		// ************
		public ActionQueueSlot( int iMode, ActionQueueSlotData pData )
		{
			ReadData( iMode, pData );
		}

		// ************
		public ActionQueueSlotData	WriteData( int iMode )
		{
			ActionQueueSlotData	data	=	new ActionQueueSlotData();

			// An empty slot is saved with HasAction set to false and nothing else, so ReadData
			// leaves the restored slot empty.
			if( QueueableAction != null )
			{
				data.HasAction	=	true;

				IMessage pActionMessage;
				// ActionFactory fills the message for this action, and ReadData later hands the
				// same bytes to ActionFactory.RestoreQueueableAction.
				ActionFactory.Get.WriteQueueableActionRetrievalInfo( iMode, QueueableAction, out pActionMessage );
				data.ActionData = pActionMessage.ToByteString();
			}
			else
			{
				data.HasAction	=	false;
			}

			return data;
		}

		// ************
		public void					SetAction( IQueueableAction pQueueableAction )
		{
			m_pQueueableAction	=	pQueueableAction;
		}

		// ************
		public void					Clear()
		{
			m_pQueueableAction	=	null;
		}

		// ************
		public	void	Destroy()
		{
		}

		// ************
		protected void	ReadData( int iMode, ActionQueueSlotData pData )
		{
			if( pData.HasAction )
			{
				SetAction( ActionFactory.Get.RestoreQueueableAction( iMode, pData.ActionData ) );
			}
		}
	}

	//####################################################################################################
	public class QueueableActionInfo
	{
		// Members **********************

		int					m_iTotalDuration		=	0;
		int					m_iMomentOfCompletion	=	0;
		bool				m_bHurried				=	false;
		
		// Also, store possible rewards, etc here

		ResourceCollection	m_pReward				=	null;

		// Accessors ********************
		public int					TotalDuration			{	get{ return m_iTotalDuration; }			}
		public int					MomentOfCompletion		{	get{ return m_iMomentOfCompletion; }	}
		public ResourceCollection	Reward					{	get{ return m_pReward; }				}

		// ******************
		public QueueableActionInfo()
		{
		}

		// ************
		public IMessage WriteData( int iMode )
		{
			QueueableActionInfoData data	=	new QueueableActionInfoData();
			data.TotalDuration				=	m_iTotalDuration;
			data.MomentOfCompletion			=	m_iMomentOfCompletion;
			data.Hurried					=	m_bHurried;

			// A separate flag records whether a reward exists. ReadData builds a reward only when
			// this flag is set; otherwise it keeps the current reward.
			bool	bHasReward				=	m_pReward != null;
			data.IsReward					=	bHasReward;
			if( bHasReward )
			{
				data.Reward					=	m_pReward.WriteData( iMode );
			}

			return	data;
		}

		// ************
		public virtual void ReadData( int iMode, ByteString pBytes )
		{
			QueueableActionInfoData data	=	new QueueableActionInfoData();
			data.MergeFrom( pBytes );
			m_iTotalDuration				=	data.TotalDuration;
			m_iMomentOfCompletion			=	data.MomentOfCompletion;
			m_bHurried						=	data.Hurried;

			if( data.IsReward )
			{
				m_pReward					=	new ResourceCollection( iMode, data.Reward );
			}
		}

		// ************
		public void Start( int iOverflowCompletionTimeOfPreviousAction )
		{
			// The completion moment is the future moment TotalDuration from now, minus the
			// overflow from the previous action. For example, a duration of 60 with an overflow of
			// 5 completes 55 after now.
			m_iMomentOfCompletion			=	TimeManager.Get.GetFutureMomentFromNow( m_iTotalDuration ) - iOverflowCompletionTimeOfPreviousAction;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.QueueableActions );
		}

		public void StartAndFinishImmediately()
		{
			m_iMomentOfCompletion		=	1;	// some moment greater than zero

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.QueueableActions ); 
		}

		// ************
		public bool HasStarted()
		{
			// A completion moment of 0, the initial value, means the action has not started; any
			// positive moment counts as started.
			return ( m_iMomentOfCompletion > 0 );
		}

		// ************
		public bool IsReadyToComplete()
		{
			return ( HasStarted() && TimeManager.Get.HasMomentBeenReached( m_iMomentOfCompletion ) );
		}

		// ************
		public int GetOverflowCompletionTime()
		{
			// Negating to allow overflow time to contribute the completion time of an action that starts after the prior has completed
			int			iOverflowCompletionTime	=	TimeManager.Get.GetTimeUntilMoment( m_iMomentOfCompletion, true );
			// For example, a time-until value of -5 yields 5, which the next action's Start then
			// subtracts from its completion moment.
			return -iOverflowCompletionTime;
		}

		// ************
		public virtual string GetDescription()
		{
			return "Need to override GetDescription()!";
		}

		// ************
		public virtual bool ShouldRemoveFromQueueImmediatelyUponCompletion()
		{
			// By default, only a hurried timer asks for immediate removal; subclasses may override
			// this.
			return m_bHurried;
		}

		// ************
		public bool WasHurried()
		{
			return m_bHurried;
		}

		// ************
		public void Hurry()
		{
			// The completion moment becomes the future moment zero seconds from now, and the
			// hurried flag is set for ShouldRemoveFromQueueImmediatelyUponCompletion.
			m_iMomentOfCompletion		=	TimeManager.Get.GetFutureMomentFromNow( 0 );
			m_bHurried					=	true;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.QueueableActions ); 
		}

		// ************
		public void SetQueueSlotToCompleteAtMoment( int iMoment )
		{
			m_iMomentOfCompletion		=	iMoment;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.QueueableActions ); 
		}

		// ************
		public void SetTotalDuration( int iTotalDuration )
		{
			m_iTotalDuration			=	iTotalDuration;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.QueueableActions ); 
		}

		// ************
		public void SetReward( ResourceCollection pReward )
		{
			m_pReward					=	pReward;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.QueueableActions ); 
		}
	}
}
