using UnityEngine;
using System;
using Math = System.Math;
using System.Collections;
using System.Collections.Generic;
using static RALREVAN.ServerCommunication;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using RALREVAN.Util;
using Google.Protobuf;

namespace RALREVAN.WB
{
	////////////////////////////////
	//! Main class used to handle social interaction between players.
	////////////////////////////////
	public abstract class SocialHelpManager : GameComponent
	{
		/// <summary>
		/// Set by the constructor, so it points at the most recently constructed manager; the
		/// finalizer clears it only if it still refers to the manager being finalized.
		/// </summary>
		private static SocialHelpManager s_instance = null;
		public static SocialHelpManager Get { get { return s_instance; } }
		
		/// <summary>
		/// Home-world history, kept apart from the foreign-world copy so that leaving a foreign
		/// world can drop its data without touching the player's own limits.
		/// </summary>
		private PersistentData m_pData_HomeWorld = new PersistentData();
		private PersistentData m_pData_ForeignWorld = new PersistentData();
		/// <summary>
		/// A set, so registering the same system twice has no effect; the dispatch order across
		/// systems is not defined.
		/// </summary>
		private HashSet<ISocialHelpSystem> m_set_pSocialHelpSystems = new HashSet<ISocialHelpSystem>();
		
		////////////////////////////////
		//! Constructor
		public SocialHelpManager() { s_instance = this; }
		
		////////////////////////////////
		//! Destructor
		~SocialHelpManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
		
		
		////////////////////////////////
		//! Add all the data required for the social help manager in this component to the code.
		public void WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			// Lean mode writes nothing, so the restore code keeps whatever SocialHelpManagerData it
			// already held.
			if (iMode == (int)RestoreCodeMode.Lean)
				return;
			
			// The "as" cast gives null for any other message type, and the assignment at the end
			// would then throw.
			MiscForeignWorldContextData pForeignWorldContextData = (pMessage as MiscForeignWorldContextData);
			
			SocialHelpManager_WorldBuilderData socialHelpManager_WorldBuilderData = new SocialHelpManager_WorldBuilderData();
			// Only home-world data is serialized; keys and values are written as parallel lists
			// whose indices must stay aligned for ReadFromRestoreCode.
			foreach (KeyValuePair<UserId, Dictionary<int, List<int>>> user_to_dct_contextID_to_lst_iLastActions in m_pData_HomeWorld.m_dct_pUserId_to_dct_iHelpContextID_to_lst_iPreviousMomentsHelped)
			{
				socialHelpManager_WorldBuilderData.KeyUserIDs.Add((ByteString)user_to_dct_contextID_to_lst_iLastActions.Key);
				SocialHelp_WorldBuilderData userHelpCaps = new SocialHelp_WorldBuilderData();
				foreach (KeyValuePair<int, List<int>> contextID_to_lst_iLastActions in user_to_dct_contextID_to_lst_iLastActions.Value)
				{
					userHelpCaps.KeyHelpContextID.Add(contextID_to_lst_iLastActions.Key);
					List<int> helpMoments = contextID_to_lst_iLastActions.Value;
					SocialList_WorldBuilderData helpMomentsMessage = new SocialList_WorldBuilderData();
					for (int i = 0; i < helpMoments.Count; ++i)
						helpMomentsMessage.MomentLastAction.Add(helpMoments[i]);
					userHelpCaps.ValueMoments.Add(helpMomentsMessage);
				}
				socialHelpManager_WorldBuilderData.ValueUserData.Add(userHelpCaps);
			}
			// Always created, even when empty, so the reader's null check only matters for data
			// written without this field.
			socialHelpManager_WorldBuilderData.HelpRequestedData = new SocialHelp_WorldBuilderData();
			foreach (KeyValuePair<int, List<int>> contextID_to_lst_iHelpRequestedLastActions in m_pData_HomeWorld.m_dct_iHelpContextID_to_lst_iPreviousMomentsHelpRequested)
			{
				socialHelpManager_WorldBuilderData.HelpRequestedData.KeyHelpContextID.Add(contextID_to_lst_iHelpRequestedLastActions.Key);
				List<int> helpRequestedMoments = contextID_to_lst_iHelpRequestedLastActions.Value;
				SocialList_WorldBuilderData helpRequestedMomentsMessage = new SocialList_WorldBuilderData();
				for (int i = 0; i < helpRequestedMoments.Count; ++i)
					helpRequestedMomentsMessage.MomentLastAction.Add(helpRequestedMoments[i]);				
				socialHelpManager_WorldBuilderData.HelpRequestedData.ValueMoments.Add(helpRequestedMomentsMessage);
			}
			pForeignWorldContextData.SocialHelpManagerData = socialHelpManager_WorldBuilderData.ToByteString();
		}
		
		
		////////////////////////////////
		//! Get data from the code to initialize the persistent data in this component.
		public void ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			// Must match the mode skipped in WriteToRestoreCode, or the reader would parse data
			// that was never written.
			if (iMode == (int)RestoreCodeMode.Lean)
				return;
			
			MiscForeignWorldContextData pForeignWorldContextData = (pMessage as MiscForeignWorldContextData);
			SocialHelpManager_WorldBuilderData socialHelpManager_WorldBuilderData = new SocialHelpManager_WorldBuilderData();
			socialHelpManager_WorldBuilderData.MergeFrom(pForeignWorldContextData.SocialHelpManagerData);
			
			// Reads into the world-dependent data, while the writer always serializes home-world
			// data.
			PersistentData data = GetPersistentData();
			
			for (int i = 0; i < socialHelpManager_WorldBuilderData.KeyUserIDs.Count; ++i)
			{
				// Assumes KeyHelpContextID and ValueMoments have equal length; a shorter
				// ValueMoments throws on index j.
				Dictionary<int, List<int>> dct_iContextID_to_iLast = new Dictionary<int, List<int>>(ValueComparers.s_IntCompare);
				for (int j = 0; j < socialHelpManager_WorldBuilderData.ValueUserData[i].KeyHelpContextID.Count; ++j)
				{
					SocialList_WorldBuilderData socialList_WorldBuilderData = socialHelpManager_WorldBuilderData.ValueUserData[i].ValueMoments[j];
					List<int> lst_iLast = new List<int>();
					for (int k = 0; k < socialList_WorldBuilderData.MomentLastAction.Count; ++k)
						lst_iLast.Add(socialList_WorldBuilderData.MomentLastAction[k]);
					dct_iContextID_to_iLast.Add(socialHelpManager_WorldBuilderData.ValueUserData[i].KeyHelpContextID[j], lst_iLast);
				}
				// Dictionary.Add throws on a duplicate user ID, including one already present from
				// an earlier read into the same data.
				data.m_dct_pUserId_to_dct_iHelpContextID_to_lst_iPreviousMomentsHelped.Add((UserId)socialHelpManager_WorldBuilderData.KeyUserIDs[i], dct_iContextID_to_iLast);
			}
		
			// Replaces the request history outright, whereas the per-user help history above is
			// merged into the existing dictionary.
			data.m_dct_iHelpContextID_to_lst_iPreviousMomentsHelpRequested = new Dictionary<int, List<int>>(ValueComparers.s_IntCompare);
			if (socialHelpManager_WorldBuilderData.HelpRequestedData != null && socialHelpManager_WorldBuilderData.HelpRequestedData.KeyHelpContextID != null)
			{
				for (int i = 0; i < socialHelpManager_WorldBuilderData.HelpRequestedData.KeyHelpContextID.Count; ++i)
				{
					SocialList_WorldBuilderData socialList_WorldBuilderData = socialHelpManager_WorldBuilderData.HelpRequestedData.ValueMoments[i];
					List<int> lst_iLast = new List<int>();
					for (int k = 0; k < socialList_WorldBuilderData.MomentLastAction.Count; ++k)
						lst_iLast.Add(socialList_WorldBuilderData.MomentLastAction[k]);
					data.m_dct_iHelpContextID_to_lst_iPreviousMomentsHelpRequested.Add(socialHelpManager_WorldBuilderData.HelpRequestedData.KeyHelpContextID[i], lst_iLast);
				}
			}
		}
		
		////////////////////////////////
		//! Create the social help systems and register them in this manager.
		public virtual void RegisterAllSocialHelpSystems()
		{
			RegisterSocialHelpSystem(TimedCargoShipmentPortManager.Get);
			RegisterSocialHelpSystem(BuildingConstructionHelpManager.Get);
			RegisterSocialHelpSystem(BuildingOrderHelpManager.Get);
		}
		
		////////////////////////////////
		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
			
			// Garbage collection for old moments
			Dictionary<UserId, Dictionary<int, List<int>>> dataToDestroy = null;
			// Entries are collected first and removed afterwards, because removing while
			// enumerating would invalidate the enumerator.
			foreach (KeyValuePair<UserId, Dictionary<int, List<int>>> user_to_dct_contextID_to_lst_iLastActions in GetPersistentData(true).m_dct_pUserId_to_dct_iHelpContextID_to_lst_iPreviousMomentsHelped)
			{
				UserId userId = user_to_dct_contextID_to_lst_iLastActions.Key;
				foreach (KeyValuePair<int, List<int>> contextID_to_lst_iLastActions in user_to_dct_contextID_to_lst_iLastActions.Value)
				{
					int iHelpContextID = contextID_to_lst_iLastActions.Key;
					List<int> lst_iLastActions = contextID_to_lst_iLastActions.Value;
					string strHelpContextID = GetHelpContextStringFromID(iHelpContextID);
					JSON_Tuning_WB.JSON_SocialHelp.JSON_SocialHelp_HelpContext pHelpContext = JSONData.Get.Tuning_WB.SocialHelp.HelpContexts.TryGetValueOrReturnDefault(strHelpContextID);
					// Contexts with no tuning or no HelpLimit never expire, so their moments stay
					// until Shutdown clears them.
					if (pHelpContext == null || pHelpContext.HelpLimit == null)
						continue;
					int iTimeInWorldBetweenHelp = pHelpContext.HelpLimit.Seconds_BetweenHelpInWorld;
					
					int iCount = lst_iLastActions.Count;
					for (int i = 0; i < iCount; ++i)
					{
						// Each moment expires on its own; for example, a help at moment 1000 with
						// 3600 seconds between helps frees that slot at 4600.
						int iMomentWhenSomeCapsWillBeRemoved = lst_iLastActions[i] + iTimeInWorldBetweenHelp;
						if (TimeManager.Get.HasMomentBeenReached(iMomentWhenSomeCapsWillBeRemoved))
						{
							if (dataToDestroy == null)
								dataToDestroy = new Dictionary<UserId, Dictionary<int, List<int>>>();
							dataToDestroy.TryGetValueOrInsertAndReturnNew(userId).TryGetValueOrInsertAndReturnNew(iHelpContextID).Add(lst_iLastActions[i]);
						}
					}
				}
			}
			
			if (dataToDestroy != null)
			{
				foreach (KeyValuePair<UserId, Dictionary<int, List<int>>> user_to_dct_contextID_to_lst_iLastActions in dataToDestroy)
				{
					UserId userId = user_to_dct_contextID_to_lst_iLastActions.Key;
					foreach (KeyValuePair<int, List<int>> contextID_to_lst_iLastActions in user_to_dct_contextID_to_lst_iLastActions.Value)
					{
						int iHelpContextID = contextID_to_lst_iLastActions.Key;
						List<int> lst_iLastActions = contextID_to_lst_iLastActions.Value;
						for (int i = 0; i < lst_iLastActions.Count; ++i)
						{
							// List.Remove drops the first equal value, so two helps at the same
							// moment are removed one per collected copy. Emptied lists and user
							// entries are kept.
							GetPersistentData(true).m_dct_pUserId_to_dct_iHelpContextID_to_lst_iPreviousMomentsHelped[userId][iHelpContextID].Remove(lst_iLastActions[i]);
							// A save is requested for each removed moment, not once per pass.
							GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
						}
					}
				}
			}
			
			Dictionary<int, List<int>> dataHelpRequestedToDestroy = null;
			// Same expiry pass for help requests, with Seconds_BetweenHelpRequest as the window.
			foreach (KeyValuePair<int, List<int>> contextID_to_lst_iLastActions in GetPersistentData(true).m_dct_iHelpContextID_to_lst_iPreviousMomentsHelpRequested)
			{
				int iHelpContextID = contextID_to_lst_iLastActions.Key;
				List<int> lst_iLastActions = contextID_to_lst_iLastActions.Value;
				string strHelpContextID = GetHelpContextStringFromID(iHelpContextID);
				JSON_Tuning_WB.JSON_SocialHelp.JSON_SocialHelp_HelpContext pHelpContext = JSONData.Get.Tuning_WB.SocialHelp.HelpContexts.TryGetValueOrReturnDefault(strHelpContextID);
				if (pHelpContext == null || pHelpContext.HelpLimit == null)
					continue;
				int iTimeInWorldBetweenHelpRequested = pHelpContext.HelpLimit.Seconds_BetweenHelpRequest;
				
				int iCount = lst_iLastActions.Count;
				for (int i = 0; i < iCount; ++i)
				{
					int iMomentWhenSomeCapsWillBeRemoved = lst_iLastActions[i] + iTimeInWorldBetweenHelpRequested;
					if (TimeManager.Get.HasMomentBeenReached(iMomentWhenSomeCapsWillBeRemoved))
					{
						if (dataHelpRequestedToDestroy == null)
							dataHelpRequestedToDestroy = new Dictionary<int, List<int>>();
						dataHelpRequestedToDestroy.TryGetValueOrInsertAndReturnNew(iHelpContextID).Add(lst_iLastActions[i]);
					}
				}
			}
			
			if (dataHelpRequestedToDestroy != null)
			{
				foreach (KeyValuePair<int, List<int>> contextID_to_lst_iLastActions in dataHelpRequestedToDestroy)
				{
					int iHelpContextID = contextID_to_lst_iLastActions.Key;
					List<int> lst_iLastActions = contextID_to_lst_iLastActions.Value;
					for (int i = 0; i < lst_iLastActions.Count; ++i)
					{
						GetPersistentData(true).m_dct_iHelpContextID_to_lst_iPreviousMomentsHelpRequested[iHelpContextID].Remove(lst_iLastActions[i]);
						GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
					}
				}
			}
		}
		
		
		////////////////////////////////
		//! Shutdown this manager and save all persistent data related to other worlds.
		public void Shutdown(bool bReturningToHomeWorld)
		{
			// Coroutines are stopped first so that no pending server callback can write into the
			// dictionaries after they are cleared.
			StopAllTrackedCoroutines();
			
			m_pData_ForeignWorld.m_dct_pUserId_to_dct_iHelpContextID_to_lst_iPreviousMomentsHelped.Clear();
			m_pData_ForeignWorld.m_dct_iHelpContextID_to_lst_iPreviousMomentsHelpRequested.Clear();
			
			// Home-world history survives a trip between foreign worlds and is cleared only when
			// returning home.
			if (bReturningToHomeWorld)
			{
				m_pData_HomeWorld.m_dct_pUserId_to_dct_iHelpContextID_to_lst_iPreviousMomentsHelped.Clear();
				m_pData_HomeWorld.m_dct_iHelpContextID_to_lst_iPreviousMomentsHelpRequested.Clear();
			}
		}
		
		////////////////////////////////
		//! Called when a help task has been created.
		public void OnHelpTaskCreated(HelpTaskData helpTaskData) { HandleCreatedHelpTask(helpTaskData.TaskId); }
		
		////////////////////////////////
		//! Called when a help task has been completed.
		public void OnHelpTaskCompleted(CompleteHelpTaskMessage completeHelpTaskMessage)
		{ RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HandleAndDestroyCompletedHelpTask(completeHelpTaskMessage.TaskId, (UserId)completeHelpTaskMessage.UserId, completeHelpTaskMessage.Username), string.Empty)); }
		
		////////////////////////////////
		//! Called when a help task has been destroyed without being completed.
		public void OnHelpTaskCanceled(HelpTaskData helpTaskData) { HandleCanceledHelpTask(helpTaskData.TaskId); }
		
		////////////////////////////////
		//! Server request to create a help task and add it to the trackers.
		public IEnumerator CreateHelpTask(GenericResponse result, string strHelpTaskID, int iHelpContextID, long? iDuration = null)
		{
			// The moment is recorded only after the server confirms, so a failed create does not
			// use up a request slot.
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.CreateHelpTask(strHelpTaskID, iDuration, result), string.Empty));
			if (result.responseCode == (int)HelpTaskResponseCode.Success)
			{
				// Always written to home-world data, even while in a foreign world, because
				// request limits belong to the player.
				GetPersistentData(true).m_dct_iHelpContextID_to_lst_iPreviousMomentsHelpRequested.TryGetValueOrInsertAndReturnNew(iHelpContextID).Add(TimeManager.Get.GetCurrentMoment());
				GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
			}
		}
		
		////////////////////////////////
		//! Server request to complete a help task and add it to the trackers.
		public IEnumerator CompleteHelpTask(GenericResponse result, string strHelpTaskID, int iHelpContextID)
		{
			// At this point, even though we are doing a helping action in another world we should NOT switch to its context!
			// That way, the helper's tasks won't be added to their trackers
			
			string strCurrentWorldName = GameLogic.Get.CurrentWorldName;
			// .Value throws if the current world has no user ID, so this must only be called
			// inside another player's world.
			UserId pUserIDOfCurrentWorld = GameLogic.Get.UserIDOfCurrentWorld.Value;
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.CompleteHelpTask(pUserIDOfCurrentWorld, strHelpTaskID, result), string.Empty));
			if (result.responseCode == (int)HelpTaskResponseCode.Success)
			{
				EventHandler.Get.Notify_ActionOccurred("CompleteHelpTasks", 1L, true, false);
				
				// Recorded against the world owner being helped; CanHelpWorld compares this count
				// with Max_HelpCountInTime.
				GetPersistentData(true).m_dct_pUserId_to_dct_iHelpContextID_to_lst_iPreviousMomentsHelped
					.TryGetValueOrInsertAndReturnNew(pUserIDOfCurrentWorld)
					.TryGetValueOrInsertAndReturnNew(iHelpContextID).Add(TimeManager.Get.GetCurrentMoment());
				
				// A linear scan of the cached friend list; a helped user missing from the cache is
				// logged as a stranger.
				SocialHelpManager.UserHelpType eType = SocialHelpManager.UserHelpType.Stranger;
				List<UserInfo> lst_pFriends = UserInfoCache.Get.Friends;
				for (int i = 0; i < lst_pFriends.Count; ++i)
				{
					if (lst_pFriends[i].Id == pUserIDOfCurrentWorld._id)
					{
						eType = SocialHelpManager.UserHelpType.Friend;
						break;
					}
				}
				
				LogEvent_HelpCompleted(eType, strCurrentWorldName);
				
				GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
			}
		}
		
		////////////////////////////////
		//! Server request to cancel a help task and remove it from the trackers.
		public IEnumerator CancelHelpTask(GenericResponse result, string strHelpTaskID)
		{
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.CancelHelpTask(strHelpTaskID, result), string.Empty));
		}
		
		////////////////////////////////
		//! Destroy help tasks that were not yet completed.
		public void DestroyUncompletedHelpTasks(List<string> lst_strHelpTaskIDs)
		{ RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_DestroyUncompletedHelpTasks(lst_strHelpTaskIDs), string.Empty)); }
		
		
		////////////////////////////////
		//! Query called at the beginning of the game load, entering a foreign world or before resuming the game from the pause menu.
		public IEnumerator CheckForHelpTasks()
		{
			// Debug options can force offline mode persistency
			if (RALREVAN.DebugOptions.Get.OfflineMode)
				yield break;
			
			Response<TaskList> result_Get = new Response<TaskList>();
			// A null user ID asks for the player's own tasks; otherwise it asks for the tasks of
			// the world being visited.
			yield return RALREVANEngine.Get.StartCoroutine(ServerCommunication.Get.GetHelpTasks(GameLogic.Get.IsInHomeWorld() ? null : GameLogic.Get.UserIDOfCurrentWorld, result_Get));
			
			List<string> lst_strHelpTaskIDsToDestroy = new List<string>(); // All the completed help duties that should be destroyed server side
			foreach (TaskList.Types.HelpTask pHelpTask in result_Get.data.Tasks)
			{
				// Only tasks that have a valid helper are treated as completed; the rest are left
				// on the server.
				if (UserId.IsValid(pHelpTask.HelperId)) // The request does not send canceled help tasks
				{
					HandleCompletedHelpTask(pHelpTask.TaskId, (UserId)pHelpTask.HelperId, pHelpTask.HelperName);
					lst_strHelpTaskIDsToDestroy.Add(pHelpTask.TaskId);
				}
			}
			
			// We have to force the immediate save when requesting the offline duties so that they are tracked in the terrain
			// before healing the lot and destroying the helping tasks, otherwise we could lost the offline duty data if the game was exited before that
			if (GameLogic.Get.IsInHomeWorld())
			{
				// The save must finish before the destroy request, or an exit in between would
				// lose completed help that the server no longer holds.
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameSaver.Get.ForceImmediateSave(GameSaver.YieldType.WaitForSaveResponse), string.Empty));
				
				// At this point the earlier terrain save was completed and the request to destroy the completed help tasks can be sent
				GenericResponse result_Destroy = new GenericResponse();
				// The destroy result is not checked, and the request is sent even when the list is
				// empty.
				yield return RALREVANEngine.Get.StartCoroutine(ServerCommunication.Get.DestroyHelpTasks(lst_strHelpTaskIDsToDestroy.ToArray(), result_Destroy));
			}
		}
		
		
		////////////////////////////////
		//! Check if this social response success code is valid.
		public bool CheckHelpTaskResponse(GenericResponse pResponse, bool bAllowCanceled = false)
		{
			if (pResponse.responseCode == (int)HelpTaskResponseCode.Success)
				return true;
			
			// CanceledOrCompleted counts as success only when the caller opts in, and it never
			// raises an error.
			if (pResponse.responseCode == (int)HelpTaskResponseCode.CanceledOrCompleted)
				return bAllowCanceled;
			
			GameLogic.Get.HandleError(pResponse.message);
			return false;
		}
		
		
		
		////////////////////////////////
		//! Returns true if we have not yet to prevent the user from helping this player this way.
		public bool CanHelpWorld(UserId pUserID, int iHelpContextID)
		{
			Dictionary<UserId, Dictionary<int, List<int>>> dct = GetPersistentData(true).m_dct_pUserId_to_dct_iHelpContextID_to_lst_iPreviousMomentsHelped;
			// A user or context with no history is always allowed.
			if (!dct.ContainsKey(pUserID))
				return true;
			if (!dct[pUserID].ContainsKey(iHelpContextID))
				return true;
			
			string strHelpContextID = GetHelpContextStringFromID(iHelpContextID);
			if (!JSONData.Get.Tuning_WB.SocialHelp.HelpContexts.ContainsKey(strHelpContextID) || JSONData.Get.Tuning_WB.SocialHelp.HelpContexts[strHelpContextID].HelpLimit == null)
				return true;
			
			int iCap = JSONData.Get.Tuning_WB.SocialHelp.HelpContexts[strHelpContextID].HelpLimit.Max_HelpCountInTime;
			// With a cap of 0 every helped context is blocked; the count falls only when Update
			// expires moments.
			return dct[pUserID][iHelpContextID].Count < iCap;
		}
		
		////////////////////////////////
		//! Returns true if we have not yet reached the cap that prevents help from being requested.
		public bool CanAskForHelp(int iHelpContextID, out int iTimeUntilCanAskForHelp)
		{
			iTimeUntilCanAskForHelp = 0;
			Dictionary<int, List<int>> dct = GetPersistentData(true).m_dct_iHelpContextID_to_lst_iPreviousMomentsHelpRequested;
			if (!dct.ContainsKey(iHelpContextID))
				return true;
			
			string strHelpContextID = GetHelpContextStringFromID(iHelpContextID);
			JSON_Tuning_WB.JSON_SocialHelp.JSON_SocialHelp_HelpContext pHelpContext = JSONData.Get.Tuning_WB.SocialHelp.HelpContexts.TryGetValueOrReturnDefault(strHelpContextID);
			if (pHelpContext == null || pHelpContext.HelpLimit == null)
				return true;
			
			int iCap = pHelpContext.HelpLimit.Max_HelpRequestCountInTime;
			List<int> lst_iMoments = dct[iHelpContextID];
			// The oldest moment is at index 0 because moments are appended in time order, so it is
			// the first slot to be freed.
			if (lst_iMoments.Count < iCap)
				return true;
			
			// For example, oldest request at 500 with 600 seconds between requests gives the time
			// left until moment 1100.
			iTimeUntilCanAskForHelp = TimeManager.Get.GetTimeUntilMoment(lst_iMoments[0] + pHelpContext.HelpLimit.Seconds_BetweenHelpRequest, false);
			return false;
		}
		
		////////////////////////////////
		//! Returns the bonus resource chance for this HelpContext.
		public float GetBonusResourceChanceForHelpContext(int iHelpContextID)
		{
			string strHelpContextID = GetHelpContextStringFromID(iHelpContextID);
			// The indexer throws KeyNotFoundException for a context missing from tuning, unlike
			// the limit checks, which allow it.
			return JSONData.Get.Tuning_WB.SocialHelp.HelpContexts[strHelpContextID].BonusResourceChance;
		}
		
		////////////////////////////////
		//! Get the maximum level beyond which player can always be helped this way.
		public int GetMaximumUnlockLevel_ToHelp()
		{
			// Starts at 0, so empty tuning returns 0.
			int iMaxLevel = 0;
			foreach (KeyValuePair<string, JSON_Tuning_WB.JSON_SocialHelp.JSON_SocialHelp_HelpContext> kvp in JSONData.Get.Tuning_WB.SocialHelp.HelpContexts)
				iMaxLevel = Math.Max(iMaxLevel, kvp.Value.LevelUnlocked_ToHelp);
			return iMaxLevel;
		}
		
		////////////////////////////////
		//! Get the level unlock needed to help this type of event for other players.
		public int GetUnlockLevel_ToHelp(int iHelpContextID)
		{
			string strHelpContextID = GetHelpContextStringFromID(iHelpContextID);
			return JSONData.Get.Tuning_WB.SocialHelp.HelpContexts[strHelpContextID].LevelUnlocked_ToHelp;
		}
		
		////////////////////////////////
		//! Get the level required for others to help us this way.
		public int GetUnlockLevel_ToBeHelped(int iHelpContextID)
		{
			string strHelpContextID = GetHelpContextStringFromID(iHelpContextID);
			return JSONData.Get.Tuning_WB.SocialHelp.HelpContexts[strHelpContextID].LevelUnlocked_ToBeHelped;
		}
		
		////////////////////////////////
		//! Register a ISocialHelpSystem in this manager.
		protected void RegisterSocialHelpSystem(ISocialHelpSystem pSystem)
		{ m_set_pSocialHelpSystems.Add(pSystem); }
		
		
		////////////////////////////////
		//! Translate a helpContextID into its string equivalent.
		protected virtual string GetHelpContextStringFromID(int iHelpContextID) { return ((HelpContextID)iHelpContextID).ToString(); }
		
		////////////////////////////////
		//! Log an help completed event.
		protected virtual void LogEvent_HelpCompleted(SocialHelpManager.UserHelpType eType, string strCurrentWorldName) { }
		
		////////////////////////////////
		//! Query to handle a help task, destroy it server side if it comes from the current world, and move on to the next one.
		private IEnumerator HandleAndDestroyCompletedHelpTask(string strHelpTaskID, UserId pHelperID, string strWorldName)
		{
			HandleCompletedHelpTask(strHelpTaskID, pHelperID, strWorldName);
			
			// Delete the help task
			if (GameLogic.Get.IsInHomeWorld())
			{
				GenericResponse result_Destroy = new GenericResponse();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.DestroyHelpTasks(new string[] { strHelpTaskID }, result_Destroy), string.Empty));
				if (result_Destroy.responseCode != (int)HelpTaskResponseCode.Success)
				{
					GameLogic.Get.HandleError(result_Destroy.message);
					yield break;
				}
			}
		}
		
		////////////////////////////////
		//! Returns the correct persistent data depending on whether we are in the home world or a foreign world.
		private PersistentData GetPersistentData(bool bAlwaysHomeWorld = false)
		{ return !GameLogic.Get.IsInHomeWorld() && !bAlwaysHomeWorld ? m_pData_ForeignWorld : m_pData_HomeWorld; }
		
		////////////////////////////////
		//! Query used to destroy uncompleted help tasks from the other worlds.
		private IEnumerator Handle_DestroyUncompletedHelpTasks(List<string> lst_strHelpTaskIDs)
		{
			// Request destroying of the help tasks
			GenericResponse result_Destroy = new GenericResponse();
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.DestroyHelpTasks(lst_strHelpTaskIDs.ToArray(), result_Destroy), string.Empty));
			if (result_Destroy.responseCode != (int)HelpTaskResponseCode.Success)
			{
				GameLogic.Get.HandleError(result_Destroy.message);
				yield break;
			}
		}
		
		////////////////////////////////
		//! Try to handle the creation of the help task.
		private void HandleCreatedHelpTask(string strHelpTaskID)
		{
			// The first system that reports it handled the task ends the loop; if none does, the
			// task is dropped silently.
			foreach (ISocialHelpSystem pSocialHelpSystem in m_set_pSocialHelpSystems)
				if (pSocialHelpSystem.TryHandleCreatedHelpTask(strHelpTaskID))
					return; // Help task was handled
		}
		
		////////////////////////////////
		//! Try to handle the completion of the help task.
		private void HandleCompletedHelpTask(string strHelpTaskID, UserId pHelperID, string strWorldName)
		{
			foreach (ISocialHelpSystem pSocialHelpSystem in m_set_pSocialHelpSystems)
				if (pSocialHelpSystem.TryHandleCompletedHelpTask(strHelpTaskID, pHelperID, strWorldName))
					return; // Help task was handled
		}
		
		////////////////////////////////
		//! Try to handle the cancelation of the help task.
		private void HandleCanceledHelpTask(string strHelpTaskID)
		{
			foreach (ISocialHelpSystem pSocialHelpSystem in m_set_pSocialHelpSystems)
				if (pSocialHelpSystem.TryHandleCanceledHelpTask(strHelpTaskID))
					return; // Help task was handled
		}
		
		////////////////////////////////
		//! Internal persistent data class
		private class PersistentData
		{
			public Dictionary<UserId, Dictionary<int, List<int>>> m_dct_pUserId_to_dct_iHelpContextID_to_lst_iPreviousMomentsHelped = new Dictionary<UserId, Dictionary<int, List<int>>>();
			public Dictionary<int, List<int>> m_dct_iHelpContextID_to_lst_iPreviousMomentsHelpRequested = new Dictionary<int, List<int>>();
		}
		
		////////////////////////////////
		//! Response code for completing help
		public enum HelpTaskResponseCode
		{
			/// <summary>
			/// These values are compared with the raw server responseCode, so they must match the
			/// server's codes.
			/// </summary>
			Success = 0,
			CanceledOrCompleted = 100,
		}
		
		////////////////////////////////
		//! User event type
		protected enum UserHelpType
		{
			Stranger = 0,
			Friend = 1,
		}
	}
}
