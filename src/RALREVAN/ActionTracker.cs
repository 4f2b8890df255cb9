using Google.Protobuf;
using Google.Protobuf.Collections;
using RALREVAN.Util;
using System;
using System.Collections.Generic;

namespace RALREVAN
{
	/// <summary>
	/// Game component that tracks actions throughout the lifetime of a player session.
	/// </summary>
	public class ActionTracker : GameComponent
	{
		private static ActionTracker s_instance;

		//Persisted between an Account session
		private PersistentData m_pData_HomeWorld = new PersistentData();
		//Foreign world is any test or debug world; actions tracked in test or debug worlds should save to here
		private PersistentData m_pData_ForeignWorld = new PersistentData();

		/**********************************************/
		/**              IPersistent                **/
		/********************************************/

		public void WriteToRestoreCode( IMessage pMessage, int iMode )
		{
			// A database reset leaves the tracked counts untouched, so nothing is written into the
			// message.
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			//=====
			ActionTrackerData pActionTrackerData = pMessage as ActionTrackerData;

			// Only home-world data is saved; counts kept in the foreign world are never written
			// out.
			foreach(KeyValuePair<string, long> pActionData in this.m_pData_HomeWorld.m_dct_strAction_to_iCount)
			{
				pActionTrackerData.KeyAction.Add(pActionData.Key);
				// The count is stored as a long but narrowed to int here, so totals above
				// int.MaxValue do not survive a save and load.
				pActionTrackerData.ValueCount.Add((int)pActionData.Value);
			}

			//=====
			foreach(KeyValuePair<string, Dictionary<int, int>> pActionData in this.m_pData_HomeWorld.m_dct_strAction_to_dct_iIntervalIndex_to_iCount)
			{
				// Keys and values go into two parallel repeated fields, and the read side pairs
				// them by index. Both lists must keep the same order and length.
				pActionTrackerData.KeyActionIntervalIndex.Add(pActionData.Key);
				IntervalIndexData intervalIndexData = new IntervalIndexData();

				foreach(KeyValuePair<int, int> intervalData in pActionData.Value)
				{
					intervalIndexData.KeyIntervalIndex.Add(intervalData.Key);
					intervalIndexData.ValueCount.Add(intervalData.Value);
				}

				// There is one IntervalIndexData per action, added in the same order as
				// KeyActionIntervalIndex, so index i in both lists names the same action.
				pActionTrackerData.ValueActionDataIntervalIndex.Add(intervalIndexData);
			}

			//======
			foreach(KeyValuePair<string, List<PersistentData.TimedActionData>> pActionData in this.m_pData_HomeWorld.m_dct_strTimedAction_to_lst_pTimedData)
			{
				pActionTrackerData.KeyActionTimed.Add(pActionData.Key);
				TimedActionListData timedActionData = new TimedActionListData();

				List<PersistentData.TimedActionData> timedActionDataList = pActionData.Value;
				for (int i = 0; i < timedActionDataList.Count; i++)
				{
					TimedActionData dataSerializable = new TimedActionData();
					dataSerializable.MomentNotInTime = timedActionDataList[i].MomentNotInTime;
					// Each timed entry's value is narrowed from long to int when it is saved.
					dataSerializable.Value = (int)timedActionDataList[i].Value;
					timedActionData.TimedActionData.Add(dataSerializable);
				}

				pActionTrackerData.ValueActionTimeData.Add(timedActionData);
			}
		}

		public void ReadFromRestoreCode(IMessage pMessage, int iMode )
		{
			// This mirrors the write side: a database reset restores nothing and leaves the
			// in-memory data as it is.
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			ActionTrackerData pActionTrackerData = pMessage as ActionTrackerData;
			// This reads into whichever set GetPersistentData picks now. Because IsInHomeWorld
			// returns true here, that is the home-world data.
			PersistentData resultSaveData = this.GetPersistentData(false);

			for (int i = 0; i < pActionTrackerData.KeyAction.Count; i++)
			{
				// Dictionary.Add throws on a duplicate key, so loading into data that already
				// holds this action fails. The caller must start from empty dictionaries, for
				// example after ClearActions.
				resultSaveData.m_dct_strAction_to_iCount.Add(pActionTrackerData.KeyAction[i], pActionTrackerData.ValueCount[i]);
			}

			for (int actionIndex = 0; actionIndex < pActionTrackerData.KeyActionIntervalIndex.Count; actionIndex++)
            {
                IntervalIndexData dataSerializable = pActionTrackerData.ValueActionDataIntervalIndex[actionIndex];
                string actionName = pActionTrackerData.KeyActionIntervalIndex[actionIndex];
                for (int intervalIndex = 0; intervalIndex < dataSerializable.KeyIntervalIndex.Count; intervalIndex++)
                {
					// The inner dictionary is created on the first bucket for the action. A
					// repeated interval index for the same action throws in Add.
					resultSaveData.m_dct_strAction_to_dct_iIntervalIndex_to_iCount.TryGetValueOrInsertAndReturnNew(actionName).Add(dataSerializable.KeyIntervalIndex[intervalIndex], dataSerializable.ValueCount[intervalIndex]);
				}
			}

			for (int i = 0; i < pActionTrackerData.KeyActionTimed.Count; i++)
			{
				RepeatedField<TimedActionData> timedDataArray = pActionTrackerData.ValueActionTimeData[i].TimedActionData;
                List<PersistentData.TimedActionData> dataList = new List<PersistentData.TimedActionData>();

				for (int randVarDataIndex = 0; randVarDataIndex < timedDataArray.Count; randVarDataIndex++)
				{
					dataList.Add(new PersistentData.TimedActionData
					{
						MomentNotInTime = timedDataArray[randVarDataIndex].MomentNotInTime,
						Value = timedDataArray[randVarDataIndex].Value,
					});
                }

				// Add throws if this timed action is already present, so the same rule applies:
				// load only into empty data.
				resultSaveData.m_dct_strTimedAction_to_lst_pTimedData.Add(pActionTrackerData.KeyActionTimed[i], dataList);
			}
		}

		/**********************************************/
		/**                GameObject               **/
		/********************************************/

		public ActionTracker()
		{
			// The newest instance replaces the static one. Get returns whatever was built last,
			// and it stays null until one exists.
			s_instance = this;
		}

		~ActionTracker()
		{
			// The finalizer clears the shared reference only when it still points to this
			// instance, so a newer instance stays reachable through Get.
			if (object.ReferenceEquals(s_instance, this))
			{
				s_instance = null;
			}
		}

		public static ActionTracker Get
		{
			get { return s_instance; }
		}

		/**********************************************/
		/**                GameComponent               **/
		/********************************************/
		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);

			//Loop over the timed actions map to see if any actions with a set timeout period still need to wait
			// to have their value add to the total
			PersistentData pData = GetPersistentData(false);
			// Only the active data set, home or foreign, is swept. Entries in the other set do not
			// expire while it is inactive.
			foreach(List<PersistentData.TimedActionData> dataList in pData.m_dct_strTimedAction_to_lst_pTimedData.Values)
			{
				// The loop runs backwards so RemoveAt does not shift entries that have not been
				// checked yet.
				for (int i = dataList.Count - 1; i >= 0; i--)
				{
					if(TimeManager.Get.HasMomentBeenReached(dataList[i].MomentNotInTime))
					{
						//Remove this data since the timer has expired
						dataList.RemoveAt(i);

						// A save is requested for every expired entry. Several entries expiring in
						// one frame produce several requests.
						GameSaver.Get.RequestSave(SaveGameContexts.Get.TrackedActions);
					}
				}
			}
		}

		/**********************************************/
		/**                PUBLIC METHODS            **/
		/********************************************/
		/// <summary>
		/// Tracks an action that is not time-gated.
		/// </summary>
		/// <param name="strAction"></param>
		/// <param name="iNumTimesOccurred"></param>
		/// <param name="bAlwaysHomeWorld">Causes the tracked action to always get saved to the home world version of the persistent data</param>
		/// <param name="bOnlyTrackFirstAction">Endlessly Mode Specialized, Only track the first occurrence of an action within a time span</param>
		public void TrackAction(string strAction, long iNumTimesOccurred = 1, bool bAlwaysHomeWorld = false, bool bOnlyTrackFirstAction = false)
		{
			//If we are ONLY trackting the first occurrence within a time span, check to see if it has occured this time span
			if (!bOnlyTrackFirstAction || this.GetNumberOfTimesActionHasOccurred(strAction, bAlwaysHomeWorld) == 0)
			{
				// With bOnlyTrackFirstAction set, only the first call counts, and only while the
				// total is zero. Later calls are ignored until ClearAction or ClearActions resets
				// it.
				this.UpdateActionCount(strAction, iNumTimesOccurred, bAlwaysHomeWorld);
			}
		}

		/// <summary>
		/// Tracks an action that is intervaled by time, but breaks actions
		/// into intervaled buckets that can be queryed later.
		/// 
		/// e.x. Tracking how many times that ads have been played in the last 30 minutes.
		/// </summary>
		public void TrackIntervaledAction(string strAction, int iNumTimesOccurred = 1, bool bAlwaysHomeWorld = false)
		{
			//Track the actions reduced to a simple count for quick queries later
			this.UpdateActionCount(strAction, iNumTimesOccurred, bAlwaysHomeWorld);

			//Store a timestamped value that does not get GC'd after being tallied, but used to query actions that are intervaled by time
			PersistentData pData = this.GetPersistentData(bAlwaysHomeWorld);

			//If this action has a time interval set in tuning base that countains the index to use for translating time into an action...
			if (JSONData.Get.Tuning_Base.ActionTracker_Intervals.ContainsKey(strAction))
			{
				//Contain the dictionary that stores intervaled actions
				pData.m_dct_strAction_to_dct_iIntervalIndex_to_iCount.TryGetValueOrInsertAndReturnNew(strAction);

				//Divide the current moment to remove the millis and fit the moment into an interval
				int iIntervalInSeconds = Text.GetSecondsFromTimeText(JSONData.Get.Tuning_Base.ActionTracker_Intervals[strAction]);
				// The bucket is the current moment divided by the interval length. For example,
				// moment 3605 with a 300 s interval gives bucket 12, and moments 3600 to 3899 all
				// share it.
				int iIntervalIndex = TimeManager.Get.GetFutureMomentFromNow() / iIntervalInSeconds;

				//To maintain the footprint at an extremely small size, remove the last action indexed after a new interval starts
				// since it can never be used again
				if (pData.m_dct_strAction_to_dct_iIntervalIndex_to_iCount[strAction].ContainsKey(iIntervalIndex - 1))
				{
					// Only the bucket just before this one is dropped. If whole intervals pass
					// with no calls, older buckets stay in the dictionary.
					pData.m_dct_strAction_to_dct_iIntervalIndex_to_iCount[strAction].Remove(iIntervalIndex - 1);
				}

				int currentActionIntervalCount;
				if (pData.m_dct_strAction_to_dct_iIntervalIndex_to_iCount[strAction].TryGetValue(iIntervalIndex, out currentActionIntervalCount))
				{
					pData.m_dct_strAction_to_dct_iIntervalIndex_to_iCount[strAction][iIntervalIndex] = currentActionIntervalCount + iNumTimesOccurred;
				}
				else
				{
					pData.m_dct_strAction_to_dct_iIntervalIndex_to_iCount[strAction][iIntervalIndex] = iNumTimesOccurred;
				}
			}

			// The save is requested even when the action has no interval set in tuning. In that
			// case only the plain count changed.
			GameSaver.Get.RequestSave(SaveGameContexts.Get.TrackedActions);
		}

		/// <summary>
		/// Tracks an action that cannot be stored in a simple count because it exists for some non-immediate time period.
		/// 
		/// Initially, the method assumed that all iNumTimesOccurred that came in on the first tracked action would
		/// go in. However, in some cases, only a portion of this should be added to the "CurrentTimedActionCount". In a test case,
		/// the attack gems are being tracked as a timed action with a cumulative total of 11. When this was checked,
		/// GetCurrentTimedActionCount returned 12, yet tuning base states the max should be 11.
		/// 
		/// As it happens frequently that the cap is hit with the ActionTracker, it is not something that should be "reset/updated" to a
		/// correct result at some point. The enhanced check allows for the initial tracking to not simply give all actions as time
		/// spackles off of attack gems, while still counting the valid actions.
		/// 
		/// Ex. With Max of 10, 9 timed actions have expired -> 10th action totals 5 -> This will win only add 1 action to the Tracked Action total.
		/// Once the 10th timer expires, the other 4 will be allowed to count towards the total as it adds up.
		/// </summary>
		public void TrackTimedAction(string strAction, long iNumTimesOccurred = 1, bool bAlwaysHomeWorld = false)
		{
			//Determine if this is adding "extra" as dictated by the Max set by TB
			PersistentData pData = this.GetPersistentData(bAlwaysHomeWorld);
			// The sum covers only timed entries that have not been removed yet. It is taken before
			// this call's entry is added.
			long iCurrentCount = this.GetCurrentTimedActionCount(strAction, bAlwaysHomeWorld);
			// The plain count for the same action acts as the running cap. It grows only by the
			// amount that pushes past it. For example, with a current total of 9, a cap of 10 and
			// 5 new, it grows by 4 to 14.
			long iMaxFromTB = pData.m_dct_strAction_to_iCount.TryGetValueOrReturnDefault(strAction);

			if (iCurrentCount + iNumTimesOccurred > iMaxFromTB)
			{
				// Only the overflow above the current cap is added. When the sum stays at or under
				// the cap, the plain count is left unchanged.
				long iNumTimesThatShouldOccur = ((iCurrentCount + iNumTimesOccurred) - iMaxFromTB);

				UpdateActionCount(strAction, iNumTimesThatShouldOccur, bAlwaysHomeWorld);
			}

			//If this action has a time interval set in tuning base that contains the duration of the action...
			if (JSONData.Get.Tuning_Base.ActionTracker_Times.ContainsKey(strAction))
			{
				int iDurationInSeconds = Text.GetSecondsFromTimeText(JSONData.Get.Tuning_Base.ActionTracker_Times[strAction]);
				// The moment at which this entry expires. Update removes it once TimeManager
				// reports the moment reached.
				int iMomentOfEnd = TimeManager.Get.GetFutureMomentFromNow(iDurationInSeconds);

				//If the persitent data doesn't already contain this timed data, insert a map between action and list to contain it
				List<PersistentData.TimedActionData> lst_pData = pData.m_dct_strTimedAction_to_lst_pTimedData.TryGetValueOrInsertAndReturnNew(strAction);
				PersistentData.TimedActionData actionData = new PersistentData.TimedActionData();
				actionData.MomentNotInTime = iMomentOfEnd;
				// The full amount is stored, even when only part of it raised the plain count
				// above.
				actionData.Value = iNumTimesOccurred;

				//Contains a counter for total occurrences, and an entry to track the duration of each occurrence 
				lst_pData.Add(actionData);
			}

			GameSaver.Get.RequestSave(SaveGameContexts.Get.TrackedActions);
		}

		//=============
		// Get
		//=============
		/// <summary>
		/// Returns the total number of times this action has occurred. 
		/// Does NOT include Actions where the duration has expired.
		/// </summary>
		public long GetNumberOfTimesActionHasOccurred(string strAction, bool bAlwaysHomeWorld = false)
		{
			// This returns 0 for an action that was never tracked.
			return this.GetPersistentData(bAlwaysHomeWorld).m_dct_strAction_to_iCount.TryGetValueOrReturnDefault(strAction);
		}

		/// <summary>
		/// Returns the number of times this action has occurred over the specified time period (typically in seconds).
		/// </summary>
		public int GetNumberOfActionsOccuredForCurrentInterval(string strAction, bool bAlwaysHomeWorld = false)
		{
			// Returns 0 both when the action has never been tracked as intervaled and when it has
			// no bucket for the current interval.
			if (!this.GetPersistentData(bAlwaysHomeWorld).m_dct_strAction_to_dct_iIntervalIndex_to_iCount.ContainsKey(strAction))
			{
				return 0;
			}

			//Divide the current moment to remove the millis and fit the moment into an interval
			int iIntervalInSeconds = Text.GetSecondsFromTimeText(JSONData.Get.Tuning_Base.ActionTracker_Intervals[strAction]);
			// This must use the same division as TrackIntervaledAction, or the lookup misses the
			// bucket it wrote.
			int iIntervalIndex = TimeManager.Get.GetFutureMomentFromNow(0) / iIntervalInSeconds;

			return this.GetPersistentData(bAlwaysHomeWorld).m_dct_strAction_to_dct_iIntervalIndex_to_iCount[strAction].TryGetValueOrReturnDefault(iIntervalIndex);
		}

		/// <summary>
		/// Returns the total number of occurrences for this timed action. 
		/// Only includes Actions whose duration has NOT expired.
		/// </summary>
		public long GetCurrentTimedActionCount(string strAction, bool bAlwaysHomeWorld = false)
		{
			PersistentData pData = this.GetPersistentData(bAlwaysHomeWorld);
			if (!pData.m_dct_strTimedAction_to_lst_pTimedData.ContainsKey(strAction))
			{
				return 0;
			}

			//Total All actions that are either indefinite, or whose duration has not expired...
			long iTimedActionCount = 0;
			// Entries are only summed here. They leave the list when Update removes them after
			// their moment is reached.
			List<PersistentData.TimedActionData> container = pData.m_dct_strTimedAction_to_lst_pTimedData[strAction];
			for (int i = 0; i < container.Count; i++)
			{
				iTimedActionCount += container[i].Value;
			}

			return iTimedActionCount;
		}

		//=============
		// Clear
		//=============
		/// <summary>
		/// Clears all actions that should only exist during a single unique session (eg. Account vs. Login)
		/// </summary>
		public void ClearActions(bool bReturningToHomeWorld, bool bForceClearHomeWorld = false)
		{
			// Foreign-world data is always wiped. Home-world data is wiped only when returning
			// home or when forced.
			m_pData_ForeignWorld.m_dct_strAction_to_iCount.Clear();
			m_pData_ForeignWorld.m_dct_strAction_to_dct_iIntervalIndex_to_iCount.Clear();
			m_pData_ForeignWorld.m_dct_strTimedAction_to_lst_pTimedData.Clear();

			if (bReturningToHomeWorld || bForceClearHomeWorld)
			{
				m_pData_HomeWorld.m_dct_strAction_to_iCount.Clear();
				m_pData_HomeWorld.m_dct_strAction_to_dct_iIntervalIndex_to_iCount.Clear();
				m_pData_HomeWorld.m_dct_strTimedAction_to_lst_pTimedData.Clear();
			}
		}

		/// <summary>
		/// Clears an individual, generic action.
		/// </summary>
		/// <param name="strAction"></param>
		/// <param name="bAlwaysHomeWorld"></param>
		public void ClearAction(string strAction, bool bAlwaysHomeWorld = false)
		{
			PersistentData pData = this.GetPersistentData(bAlwaysHomeWorld);

			if ( pData.m_dct_strAction_to_iCount.ContainsKey( strAction ) )
			{
				// The key is kept and its value set to 0. Interval buckets and timed entries for
				// the action are not touched.
				pData.m_dct_strAction_to_iCount[strAction] = 0;
			}

			GameSaver.Get.RequestSave(SaveGameContexts.Get.TrackedActions);
		}

		/**********************************************/
		/**                PRIVATE METHODS           **/
		/********************************************/

		protected virtual bool IsInHomeWorld()
		{
			//Is temporarily a singleton. Will remain a singleton until after launch.
			// If this ever needs to be used in other "Account" types, create an inheritable sub-class.
			return true;
		}

		/// <summary>
		/// The amount is added as given, with no check, so a negative amount lowers the total.
		/// </summary>
		private void UpdateActionCount(string strAction, long iNumTimesOccurred, bool bAlwaysHomeWorld)
		{
			PersistentData pData = this.GetPersistentData(bAlwaysHomeWorld);

			long iCurrentCount;

			if (pData.m_dct_strAction_to_iCount.TryGetValue(strAction, out iCurrentCount))
			{
				pData.m_dct_strAction_to_iCount[strAction] = iCurrentCount + iNumTimesOccurred;
			}
			else
			{
				pData.m_dct_strAction_to_iCount[strAction] = iNumTimesOccurred;
			}

			GameSaver.Get.RequestSave(SaveGameContexts.Get.TrackedActions);
		}

		private PersistentData GetPersistentData(bool bAlwaysHomeWorld = false)
		{
			// Because IsInHomeWorld returns true here, the foreign-world set is never chosen
			// unless a subclass overrides it.
			if (this.IsInHomeWorld() || bAlwaysHomeWorld)
			{
				return m_pData_HomeWorld;
			}

			return m_pData_ForeignWorld;
		}

		/**********************************************/
		/**                  CLASSES                 **/
		/********************************************/
		class PersistentData
        {
			//Tracks actions that are continually accumulated
			public Dictionary<string, long> m_dct_strAction_to_iCount = new Dictionary<string, long>();

			//Tracks actions whose count resets after a set period of time
			//		Outer Dictionary() ==== Maps the action name to another dictionary so that each action can keep it's own timeline
			//		Inner Dictionary() ==== The "index" is generated by dividing the current time by the interval set in tuning base
			//								So, an example might be: using the index of "12425" means that an action is being started at the 12,425th
			//								interval of the 'interval length' in seconds, referencing the element in tuning base
			//								This means that all actions that fall in the same interval as this time, are in the same "bucket"
			//		int ==== This represents simply the count that is accumulated for all actions falling into the set interval. It can only
			//					index into it's proper slot by translating the current time into "those intervals." Because the interval resets,
			//					so too do the actions that are collected within this interval. For example, if an action being tracked every
			//					"5 minutes" progressed 3 times last 5 minutes, it would have "collected" 3 actions, but would then have been
			//					removed and replaced with a new container to track action intervals for the next 5 minutes.
			public Dictionary<string, Dictionary<int, int>> m_dct_strAction_to_dct_iIntervalIndex_to_iCount = new Dictionary<string, Dictionary<int, int>>();

			//Tracks actions whose accumulated value remains only until a set period of time
			public Dictionary<string, List<TimedActionData>> m_dct_strTimedAction_to_lst_pTimedData = new Dictionary<string, List<TimedActionData>>();

			/**********************************************/
			/**                  CLASS                   **/
			/********************************************/
			public class TimedActionData
			{
				/// <summary>
				/// An expiry moment in TimeManager moments. It is not a duration.
				/// </summary>
				public int MomentNotInTime;
				/// <summary>
				/// The amount recorded for this one occurrence. It counts toward
				/// GetCurrentTimedActionCount until it expires.
				/// </summary>
				public long Value;
			}
		}
    }
}
