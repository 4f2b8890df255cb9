/*
 * Keeps the player's recent visits to other worlds and prepares the data for a visit.
 * TrackVisitToWorld fills a recency buffer of visited world IDs, which is saved to and restored
 * from the foreign-world misc save context. An older misc context is read into a temporary list,
 * and Notify_PostSaveEnabled later merges that list into the buffer and saves again. Initialize
 * must run before the buffer is used. GatherInfoForVisit fetches either the home game state or
 * foreign town info into fields that the getters return until ClearGatheredInfo. Three flags
 * record how the visit started and what to open on arrival.
 */
using Google.Protobuf;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using static RALREVAN.ServerCommunication;
using RALREVAN.Util;
using System;
using System.Collections;
using System.Collections.Generic;

namespace RALREVAN.WB
{
	public class VisitManager : GameComponent
	{
		/// <summary>
		/// Each constructor sets this, so Get returns the most recently constructed instance.
		/// </summary>
		private static VisitManager s_instance;

		private RecencyBuffer<RALREVAN.ServerCommunication.UserId> m_rb_VisitedWorldIDs;

		//vvvvv Requested Game Info for Visit
		private Response<GameStateList> m_result_Home_GetGameState;
		private Response<GetTownInfoResponseData> m_result_Foreign_GetTownInfo;
		//^^^^^ Requested Game Info for Visit

		private List<UserId> m_lst_VisitedWorldIDs_Legacy;

		private bool m_bVisitOccurredThroughPlayerMarketListings;

		private bool m_bShouldOpenStorefrontOnArrival;

		private bool m_bShouldOpenSocialMenuOnArrival;

		#region Lifecycle
		public VisitManager()
		{
			s_instance = this;
		}
		public static VisitManager Get
		{
			get { return s_instance; }
		}
		/// <summary>
		/// Clears the static reference only if it still points here, so finalizing an older
		/// instance never clears a newer one.
		/// </summary>
		~VisitManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public void Initialize()
		{
			// The capacity comes from the social tuning limit for visited worlds.
			m_rb_VisitedWorldIDs = new RecencyBuffer<UserId>(JSONData.Get.Tuning_WB.SocialLimits.MaxHistoryForWorldsVisited, true);
		}
		#endregion

		#region GameSave.Misc_ForeignWorld Stuff
		public void WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			// Lean saves carry no visit history.
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			MiscForeignWorldContextData lMisc = pMessage as MiscForeignWorldContextData;

			VisitManager_WorldBuilderData lData = new VisitManager_WorldBuilderData();

			// IDs are written in the order of the buffer's List.
			foreach (UserId lID in m_rb_VisitedWorldIDs.List)
			{
				lData.VisitedWorldIDs.Add(lID.ToProto().UserId);
			}

			lMisc.VisitManagerData = lData.ToByteString();
		}
		public void ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean || !GameLogic.Get.IsInHomeWorld())
			{
				return;
			}

			MiscForeignWorldContextData lMisc = pMessage as MiscForeignWorldContextData;

			VisitManager_WorldBuilderData lData = new VisitManager_WorldBuilderData();

			lData.MergeFrom(lMisc.VisitManagerData);

			int iCount = lData.VisitedWorldIDs.Count;
			// Pushes from the last saved ID to the first, so the first saved ID is the last one
			// pushed.
			for (int i = iCount - 1; i >= 0; i--)
			{
				m_rb_VisitedWorldIDs.Push(new UserId(lData.VisitedWorldIDs[i]));
			}
		}
		#endregion

		#region GameSave.Misc Stuff
		public void ReadFromRestoreCode_Legacy(IMessage pMessage, int iMode)
		{
			// Legacy history is read only while in the home world; a foreign-world load leaves it
			// untouched.
			if (iMode == (int)RestoreCodeMode.Lean || !GameLogic.Get.IsInHomeWorld())
			{
				return;
			}

			MiscContextData lMisc = pMessage as MiscContextData;

			VisitManager_WorldBuilderData lData = new VisitManager_WorldBuilderData();

			lData.MergeFrom(lMisc.VisitManagerData);

			int iCount = lData.VisitedWorldIDs.Count;
			// The list is created only when there is something to add; with zero IDs it can stay
			// null, and both ClearVisitedWorlds and Notify_PostSaveEnabled allow for that.
			if (iCount > 0 && m_lst_VisitedWorldIDs_Legacy == null)
			{
				m_lst_VisitedWorldIDs_Legacy = new List<UserId>();
			}
			for (int i = 0; i < iCount; i++)
			{
				// Legacy IDs are kept in saved order here and pushed in that same order later by
				// Notify_PostSaveEnabled.
				m_lst_VisitedWorldIDs_Legacy.Add(new UserId(lData.VisitedWorldIDs[i]));
			}
		}
		#endregion

		public void ClearVisitedWorlds()
		{
			m_rb_VisitedWorldIDs.Clear();
			if (m_lst_VisitedWorldIDs_Legacy != null)
			{
				m_lst_VisitedWorldIDs_Legacy.Clear();
			}
		}

		/// <summary>
		/// Once saving is enabled, moves legacy IDs into the recency buffer, drops the list and
		/// requests saves of both contexts. Later calls do nothing because the list is then null.
		/// </summary>
		public void Notify_PostSaveEnabled()
		{
			if (GameLogic.Get.IsInHomeWorld() &&
				m_lst_VisitedWorldIDs_Legacy != null &&
				m_lst_VisitedWorldIDs_Legacy.Count > 0)
			{
				foreach (UserId lUserID in m_lst_VisitedWorldIDs_Legacy)
				{
					m_rb_VisitedWorldIDs.Push(lUserID);
				}
				m_lst_VisitedWorldIDs_Legacy = null;

				GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
				GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
			}
		}

		public IEnumerator TrackVisitToWorld(UserId? ulWorldID)
		{
			// Push returns an index. A result of -1 counts as a new world visit for the action
			// event, 0 skips the save, and any other value requests a foreign-world save.
			int iRecencyIndex_PrePush = m_rb_VisitedWorldIDs.Push(ulWorldID.Value);
			if (iRecencyIndex_PrePush == -1)
			{
				EventHandler.Get.Notify_ActionOccurred("VisitWorld", 1);
			}

			if (iRecencyIndex_PrePush != 0)
			{
				GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
			}

			// Tracked coroutines are stopped before the AddVisitor request is started and tracked.
			StopAllTrackedCoroutines();
			GenericResponse result = new GenericResponse();
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.AddVisitor(result, ulWorldID.Value, JSONData.Get.Menus_WB.Social.NumVisitorsToFetch, JSONData.Get.Menus_WB.Social.NumLocationsToFetch)));
		}

		public void SetVisitOccurredThroughPlayerMarketListings(bool bValue)
		{
			m_bVisitOccurredThroughPlayerMarketListings = bValue;
		}

		public void SetShouldOpenStorefrontOnArrival(bool bValue)
		{
			m_bShouldOpenStorefrontOnArrival = bValue;
		}

		public void SetShouldOpenSocialMenuOnArrival(bool bValue)
		{
			m_bShouldOpenSocialMenuOnArrival = bValue;
		}

		public bool VisitOccurredThroughPlayerMarketListings()
		{
			return m_bVisitOccurredThroughPlayerMarketListings;
		}

		public bool ShouldOpenStorefrontOnArrival()
		{
			return m_bShouldOpenStorefrontOnArrival;
		}

		public bool ShouldOpenSocialMenuOnArrival()
		{
			return m_bShouldOpenSocialMenuOnArrival;
		}

		#region Requested Game Info for Visit
		public IEnumerator GatherInfoForVisit(UserId? ulWorldId = null)
		{
			// Both results are reset, so after this call the getters never return a response from
			// an earlier request of the other kind.
			m_result_Home_GetGameState = null;
			m_result_Foreign_GetTownInfo = null;

			if (ulWorldId != null)
			{
				// A given world ID always means a foreign visit, so only the town-info result is
				// filled.
				m_result_Foreign_GetTownInfo = new Response<GetTownInfoResponseData>();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.GetTownInfo(ulWorldId.Value, GameSaver.Get.GetAllContexts(), m_result_Foreign_GetTownInfo)));
			}
			else
			{
				// With no ID the home world's game state is requested; ulWorldId is null on this
				// branch.
				m_result_Home_GetGameState = new Response<GameStateList>();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.GetGameState(GameSaver.Get.GetAllContexts(), m_result_Home_GetGameState, ulWorldId)));
			}
		}

		public Response<GameStateList> GetResult_Home_GetGameState()
		{
			return m_result_Home_GetGameState;
		}
		public Response<GetTownInfoResponseData> GetResult_Foreign_GetTownInfo()
		{
			return m_result_Foreign_GetTownInfo;
		}
		/// <summary>
		/// Drops both stored responses; the getters return null until the next GatherInfoForVisit.
		/// </summary>
		public void ClearGatheredInfo()
		{
			m_result_Home_GetGameState = null;
			m_result_Foreign_GetTownInfo = null;
		}
		#endregion
	}
}
