namespace RALREVAN.Spine {
	using System;
	using System.Collections.Generic;
	
	using global::Spine;
	using global::Spine.Unity;
	
	using RALREVAN;
	using RALREVAN.TK2D;
	
	/// <summary>
	/// Queues a list of animations on track 0 and runs an optional completion handler once when
	/// they finish or are cancelled.
	/// </summary>
	public class SpineAnimationRunner
	{
		//	============================================================================================================================
		//	DATA.
		private List<String> m_lst_strAnimations;			//	List of anims.
		private Action m_completionHandler;					//	Optional delegate.
		private Boolean m_bLoop;							//	Loop?
		private Boolean m_bDone;							//	Done? Only after loop finishes.
		private TrackEntry m_trackEntryLast;				//	Last queued entry.
		private TrackEntry m_trackEntryCompleted;			//	Last completed entry.
		
		//	============================================================================================================================
		//	FUNCTIONS.
		public SpineAnimationRunner(AnimationState pAnimationState, List<String> lst_strAnimations, Action completionHandler, Boolean bLoop)
		{
			m_lst_strAnimations = lst_strAnimations;
			m_completionHandler = completionHandler;
			m_bLoop = bLoop;
			
			//	Run.
			this.Reset(pAnimationState, false);
		}

		public List<String> Animations { get { return m_lst_strAnimations; } }
		public Boolean Looping { get { return m_bLoop; } }
		public Boolean Done { get { return m_bDone; } }

		//	Completion.
		private void OnComplete(AnimationState pAnimationState, Int32 iTrackIndex, Int32 iLoopCount)
		{
			TrackEntry trackEntryCurrent = pAnimationState.GetCurrent(0);
			m_trackEntryCompleted = trackEntryCurrent;
			if(!m_bLoop && (trackEntryCurrent == m_trackEntryLast || trackEntryCurrent.Loop))
			{
				// Loop is turned off on the current entry so a runner cancelled during a loop
				// stops at the end of this cycle.
				trackEntryCurrent.Loop = false;
				m_bDone = true;
				this.RunCompletionHandler();
			}
		}

		//	Ended.
		private void OnEnd(AnimationState pAnimationState, Int32 iTrackIndex)
		{
			//	A completed entry that hands over to the next one of the chain ends nothing.
			TrackEntry trackEntryCompleted = m_trackEntryCompleted;
			m_trackEntryCompleted = null;
			if(trackEntryCompleted != null && trackEntryCompleted != m_trackEntryLast)
				return;

			m_bDone = true;
			this.RunCompletionHandler();
		}
		
		//	Reset all.
		public void Reset(AnimationState pAnimationState, Boolean bClearPrevious)
		{
			//	Clear track if required.
			if(bClearPrevious)
			{
				//	Remove completion handler to avoid unwanted callbacks.
				Action completionHandler = m_completionHandler;
				// The handler is held back while the track is cleared so the old entries' end
				// events cannot run it.
				m_completionHandler = null;
				
				//	Clear tracks.
				pAnimationState.ClearTrack(0);
				
				//	Back to completion handler.
				m_completionHandler = completionHandler;
			}
			
			//	Run animations.
			Boolean bAnyAnimationsFound = false;
			m_trackEntryCompleted = null;
			foreach(String strAnimation in m_lst_strAnimations)
			{
				//	Do we have this animation?
				if(pAnimationState.Data.SkeletonData.FindAnimation(strAnimation) != null)
				{
					//	Run.
					bAnyAnimationsFound = true;
					// Names missing from the skeleton are skipped, and the rest are queued one
					// after another with no delay.
					TrackEntry trackEntry = pAnimationState.AddAnimation(0, strAnimation, m_bLoop, 0);
					trackEntry.Complete += OnComplete;
					trackEntry.End += OnEnd;
					m_trackEntryLast = trackEntry;
				}
			}
			
			//	We are done.
			m_bDone = !bAnyAnimationsFound;
			// If no names were found, the handler runs at once, because no event would ever come.
			if(m_bDone)
				this.RunCompletionHandler();
		}
		
		//	Cancel.
		public void Cancel(Boolean bImmediate) 
		{
			//	Can't loop anymore.
			m_bLoop = false;
			
			//	If no immediately, let it play out.
			if(bImmediate)
			{
				m_bDone = true;
				this.RunCompletionHandler();
			}
		}

		//	Remove completion handler.
		public void RemoveCompletionHandler()
		{
			m_completionHandler = null;
		}
		
		//	Run the completion handler.
		private void RunCompletionHandler()
		{
			if(m_completionHandler != null)
			{
				Action completionHandler = m_completionHandler;
				// Cleared before the call so a handler that reenters, or later events, cannot run
				// it twice.
				m_completionHandler = null;
				completionHandler();
			}
		}
	}
}
