/*
 * Tracks the player's hotel parties: hosting one at a building, joining parties hosted by others,
 * ending a hosted party with rewards, and choosing the party menu state a building shows. Event
 * records come from SocialUserEventManager, while this class keeps two PersistentData sets, one
 * for the home world and one for a visited world, and GetPersistentData picks between them by
 * current world unless forced to home. Joined parties are recorded and expired in the home set,
 * while the hosting cooldown follows the current world. Update expires joined parties and clears
 * the cooldown flag, requesting a save on each change, and the restore-code methods carry the data
 * across world switches.
 */
namespace Game
{
	using RALREVAN;
	using RALREVAN.Util;
	using static RALREVAN.ServerCommunication;
	using RALREVAN.WB;
	using System.Collections;
	using System.Collections.Generic;
	using Google.Protobuf;

	public class PartyManager : GameComponent
	{
		/// <summary>
		/// Per-world state: the moment hosting is allowed again, whether that cooldown is still
		/// pending, and the parties joined; one instance exists for the home world and one for a
		/// visited world.
		/// </summary>
		private class PersistentData
		{
			public int m_iMoment_CanHostNext;
			public bool m_bWaitingToHost;
			public List<UserEventInfo> m_lst_pJoinedParties = new List<UserEventInfo>();
		}

		/// <summary>
		/// Registers this as the instance returned by Get; a later construction replaces it.
		/// </summary>
		public PartyManager()
		{
			s_instance = this;
		}

		/// <summary>
		/// The finalizer clears the static instance only if it still points here, so finalizing an
		/// older instance cannot unset a newer one.
		/// </summary>
		~PartyManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static PartyManager Get
		{
			get { return s_instance; }
		}

		public void Initialize()
		{
			// Zero seconds from now makes hosting available right away in the data of whichever
			// world GameLogic reports as current.
			GetPersistentData(false).m_iMoment_CanHostNext = TimeManager.Get.GetFutureMomentFromNow(0);
			GetPersistentData(false).m_bWaitingToHost = false;
		}

		/// <summary>
		/// Serializes the home-world data into PartyManagerData as a nested protobuf byte string;
		/// Lean mode writes nothing. pMessage must be a GameForeignWorldContextData, because any
		/// other type gives null from the as-cast and the final assignment then throws.
		/// </summary>
		public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
				return;

			GameForeignWorldContextData pForeignWorldContextData = pMessage as GameForeignWorldContextData;

			PartyManager_GameData pGameData = new PartyManager_GameData();

			// Can only host while in the home world
			List<UserEventInfo> lst_pParties = m_pData_HomeWorld.m_lst_pJoinedParties;
			for (int i = 0; i < lst_pParties.Count; i++)
			{
				pGameData.JoinedParties.Add(lst_pParties[i].WriteData());
			}

			pGameData.MomentCanHostNext = m_pData_HomeWorld.m_iMoment_CanHostNext;
			pGameData.WaitingToHost = m_pData_HomeWorld.m_bWaitingToHost;

			pForeignWorldContextData.PartyManagerData = pGameData.ToByteString();
		}
		/// <summary>
		/// Reverses WriteToRestoreCode into the data of the current world, so data written from
		/// home lands in the foreign set when read while visiting. Lean mode reads nothing, and
		/// pMessage has the same type requirement as in the writer.
		/// </summary>
		public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
				return;

			GameForeignWorldContextData pForeignWorldContextData = pMessage as GameForeignWorldContextData;

			PartyManager_GameData pGameData = new PartyManager_GameData();
			pGameData.MergeFrom(pForeignWorldContextData.PartyManagerData);

			// Can only host while in the home world
			PersistentData pData = GetPersistentData();
			int iNumParties = pGameData.JoinedParties.Count;
			for (int i = 0; i < iNumParties; i++)
			{
				// Parties are appended rather than replacing the list, so the target list is
				// expected to be empty, as Shutdown leaves the foreign one.
				pData.m_lst_pJoinedParties.Add(new UserEventInfo(pGameData.JoinedParties[i]));
			}

			pData.m_iMoment_CanHostNext = pGameData.MomentCanHostNext;
			pData.m_bWaitingToHost = pGameData.WaitingToHost;
		}

		/// <summary>
		/// Empties the foreign-world party list on every shutdown and the home list only when going
		/// back home; the cooldown fields are left as they are.
		/// </summary>
		public void Shutdown(bool bReturningToHomeWorld)
		{
			m_pData_ForeignWorld.m_lst_pJoinedParties.Clear();
			if (bReturningToHomeWorld)
			{
				m_pData_HomeWorld.m_lst_pJoinedParties.Clear();
			}
		}

		// Abstract parent overrides.

		public override void Update(float fDeltaTime)
		{
			// Runs each frame: drops expired joined parties from the home-world list, then ends
			// the hosting cooldown of the current world once its moment passes.
			base.Update(fDeltaTime);

			List<UserEventInfo> lst_pParties = GetPersistentData(true).m_lst_pJoinedParties;
			// Walks backwards so RemoveAt(i) cannot shift an unvisited entry into index i; each
			// removal requests its own save.
			for (int i = lst_pParties.Count - 1; i >= 0; i--)
			{
				if (TimeManager.Get.HasMomentBeenReached(lst_pParties[i].MomentOfExpiration))
				{
					lst_pParties.RemoveAt(i);

					// Save the game.
					GameSaver.Get.RequestSave((int)SaveGameContext.Game_ForeignWorld);
				}
			}
			// End i loop.

			if (GetPersistentData(false).m_bWaitingToHost)
			{
				// Checked only while the flag is set, so the flag goes false and the save is
				// requested once per cooldown.
				if (TimeManager.Get.HasMomentBeenReached(GetPersistentData(false).m_iMoment_CanHostNext))
				{
					GetPersistentData(false).m_bWaitingToHost = false;

					// Save the game.
					GameSaver.Get.RequestSave((int)SaveGameContext.Game_ForeignWorld);
				}
			}
		}

		// Functional implementation begins.

		public void HostPartyAtBuilding(BuildingObject_Game pBuildingObject)
		{
			// The duration is tuning text in D_H_M_S form converted to seconds, and the same value
			// drives the event expiry and the ended notification. Hosting does not start the
			// cooldown; EndPartyAtBuilding does.
			string strTimeText = JSONData.Get.Tuning_Game.Parties.Duration;
			int iSecondsUntilExpiration = Text.GetSecondsFromTimeText(strTimeText, Text.TimeFormat.D_H_M_S);
			SocialUserEventManager.Get.StartUserEventAtBuilding(pBuildingObject, JSONData.Get.Tuning_Game.Parties.MaxParticipants, JSONData.Get.Tuning_Game.Parties.NumReservedFriendSlots, iSecondsUntilExpiration);

			PushNotification_HostingParty();

			LocalNotification_PartyEnded(iSecondsUntilExpiration);
		}

		/// <summary>
		/// Coroutine that waits for the server join call to fill pResult, then records the
		/// building's event in the home-world joined list, saves and raises the change
		/// notification.
		/// </summary>
		public IEnumerator JoinPartyAtBuilding(BuildingObject_Game pBuildingObject)
		{
			GenericResponse pResult = new GenericResponse();
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialUserEventManager.Get.Handle_JoinUserEvent(pBuildingObject, pResult), string.Empty));
			if (pResult.responseCode == (int)RALREVAN.ServerCommunication.ResponseCode.success)
			{
				UserEventInfo pEventInfo = SocialUserEventManager.Get.GetEventInfoForBuilding(pBuildingObject);
				GetPersistentData(true).m_lst_pJoinedParties.Add(pEventInfo);

				// Save the game.
				GameSaver.Get.RequestSave((int)SaveGameContext.Game_ForeignWorld);

				EventHandler.Get.Notify_SocialUserEventChanged(pEventInfo.BuildingID);
			}
			else
			{
				// Failure codes the social manager counts as expected for this player, friend or
				// not, are dropped quietly; any other goes to GameLogic error handling with the
				// server message.
				if (!SocialUserEventManager.Get.IsValidJoinError(pResult.responseCode, SocialUserEventManager.Get.IsFriend()))
				{
					GameLogic.Get.HandleError(pResult.message);
					yield break;
				}
			}
		}

		/// <summary>
		/// Ends the hosted party, starts the hosting cooldown in the current world's data, logs
		/// analytics and saves.
		/// </summary>
		public void EndPartyAtBuilding(BuildingObject_Game pBuildingObject)
		{
			// First hand out rewards, then end the party
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_GivePartyRewards(pBuildingObject), string.Empty));
			// StartCoroutine returns once the reward coroutine reaches its first yield, the
			// participant fetch, so that fetch is already under way when the event is ended here.
			SocialUserEventManager.Get.EndUserEventAtBuilding(pBuildingObject);

			string strTimeText = JSONData.Get.Tuning_Game.Parties.DelayBetweenHosting;
			int iSecondsUntilNextHost = Text.GetSecondsFromTimeText(strTimeText, Text.TimeFormat.D_H_M_S);
			// CanHostParty tests this moment directly; the flag only tells Update to clear itself
			// and save once the moment passes.
			GetPersistentData(false).m_iMoment_CanHostNext = TimeManager.Get.GetFutureMomentFromNow(iSecondsUntilNextHost);
			GetPersistentData(false).m_bWaitingToHost = true;

			LogEvent_PartyCompleted(pBuildingObject);

			// Save the game.
			GameSaver.Get.RequestSave((int)SaveGameContext.Game_ForeignWorld);
		}

		/// <summary>
		/// At home, an active party here gives Hosting, an expired one NONE, otherwise CanHost or
		/// CannotHost from CanHostParty. In another player's world that is not an NPC world, a
		/// hosted party is checked in order: expired, joined, full, joinable. A non-expired party
		/// the player cannot join, and every NPC-world case, fall through to NONE.
		/// </summary>
		public HotelMenu_PartyState GetMenuState(BuildingObject_Game pBuildingObject)
		{
			if (GameLogic.Get.IsInHomeWorld())
			{
				// Am I already hosting here?
				if (IsBuildingHostingParty(pBuildingObject))
				{
					// Did my party end.
					if (IsPartyExpired(pBuildingObject))
					{
						return HotelMenu_PartyState.NONE;
					}

					return HotelMenu_PartyState.Hosting;
				}

				// Are we available to host?
				if (CanHostParty())
				{
					return HotelMenu_PartyState.CanHost;
				}

				return HotelMenu_PartyState.CannotHost;
			}
			else if (!GameLogic.Get.IsInNPCWorld())
			{
				if (IsBuildingHostingParty(pBuildingObject))
				{
					// Did their party end.
					if (IsPartyExpired(pBuildingObject))
					{
						return HotelMenu_PartyState.NONE;
					}
					else if (Get.HasJoinedParty(pBuildingObject))
					{
						return HotelMenu_PartyState.Joined;
					}
					else if (Get.IsPartyFull(pBuildingObject))
					{
						return HotelMenu_PartyState.Full;
					}
					else if (Get.CanJoinParty())
					{
						return HotelMenu_PartyState.Joinable;
					}
				}
			}

			return HotelMenu_PartyState.NONE;
		}

		/// <summary>
		/// Stranger capacity is what is left after current participants and still-reserved friend
		/// slots: with MaxParticipants 10, 4 participants and 3 friend slots remaining, 10 − (4 +
		/// 3) = 3.
		/// </summary>
		public int GetNumStrangerSlotsRemaining(UserEventInfo pEventInfo)
		{
			return JSONData.Get.Tuning_Game.Parties.MaxParticipants - (pEventInfo.NumParticipants + pEventInfo.NumFriendSlotsRemaining);
		}

		public bool IsFinishedHostingParty(BuildingObject_Game pBuildingObject)
		{
			return IsBuildingHostingParty(pBuildingObject) && IsPartyExpired(pBuildingObject);
		}

		public bool IsHostingActiveParty(BuildingObject_Game pBuildingObject)
		{
			return IsBuildingHostingParty(pBuildingObject) && !IsPartyExpired(pBuildingObject);
		}

		public ResourceCollection GetPartyCost()
		{
			return null;
		}

		/// <summary>
		/// A building counts as hosting whenever the social manager has an event record for it,
		/// expired or not.
		/// </summary>
		private bool IsBuildingHostingParty(BuildingObject_Game pBuildingObject)
		{
			return SocialUserEventManager.Get.GetEventInfoForBuilding(pBuildingObject) != null;
		}
		/// <summary>
		/// Both limits must pass: fewer created events than MaxHostable, and the cooldown moment
		/// reached.
		/// </summary>
		private bool CanHostParty()
		{
			return SocialUserEventManager.Get.GetNumCreatedUserEvents() < JSONData.Get.Tuning_Game.Parties.MaxHostable &&
				TimeManager.Get.HasMomentBeenReached(GetPersistentData(false).m_iMoment_CanHostNext);
		}
		/// <summary>
		/// Matches by BuildingID against the home-world joined list; the building must have an
		/// event record, which GetMenuState ensures by testing IsBuildingHostingParty first.
		/// </summary>
		private bool HasJoinedParty(BuildingObject_Game pBuildingObject)
		{
			UserEventInfo pEventInfo = SocialUserEventManager.Get.GetEventInfoForBuilding(pBuildingObject);

			List<UserEventInfo> lst_pParties = GetPersistentData(true).m_lst_pJoinedParties;
			int iNumParties = lst_pParties.Count;
			for (int i = 0; i < iNumParties; i++)
			{
				UserEventInfo pEvent = lst_pParties[i];
				if (pEvent.BuildingID == pEventInfo.BuildingID)
				{
					return true;
				}
			}

			return false;
		}
		private bool CanJoinParty()
		{
			return GetPersistentData(true).m_lst_pJoinedParties.Count < JSONData.Get.Tuning_Game.Parties.MaxJoinable;
		}
		/// <summary>
		/// Friends may use reserved slots, so they are compared with full capacity, while strangers
		/// see only stranger slots. With 10 max, 7 participants and 3 friend slots left, strangers
		/// find the party full and friends do not.
		/// </summary>
		private bool IsPartyFull(BuildingObject_Game pBuildingObject)
		{
			UserEventInfo pEventInfo = SocialUserEventManager.Get.GetEventInfoForBuilding(pBuildingObject);
			if (SocialUserEventManager.Get.IsFriend())
			{
				return pEventInfo.NumParticipants == JSONData.Get.Tuning_Game.Parties.MaxParticipants;
			}

			return GetNumStrangerSlotsRemaining(pEventInfo) == 0;
		}
		/// <summary>
		/// Needs an existing event record for the building; callers test IsBuildingHostingParty
		/// first.
		/// </summary>
		private bool IsPartyExpired(BuildingObject_Game pBuildingObject)
		{
			UserEventInfo pEventInfo = SocialUserEventManager.Get.GetEventInfoForBuilding(pBuildingObject);

			return TimeManager.Get.HasMomentBeenReached(pEventInfo.MomentOfExpiration);
		}

		/// <summary>
		/// Coroutine that waits for the participant list, sizes a reward from its count, drops that
		/// reward at the building for the host and sends each participant one message carrying the
		/// same reward text. The sends are started without waiting for them, and nothing is given
		/// when the reward is zero.
		/// </summary>
		private IEnumerator Handle_GivePartyRewards(BuildingObject_Game pBuildingObject)
		{
			// Get the list of who attended my party

			List<UserId> lst_pParticipants = new List<UserId>();

			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialUserEventManager.Get.Handle_GetEventParticipantsAtBuilding(pBuildingObject, lst_pParticipants), string.Empty));

			int iParticipantCount = lst_pParticipants.Count;
			ResourceCollection rsrcParticipantGift = GetRewardsForNumParticipants(iParticipantCount);
			if (!rsrcParticipantGift.IsZeroed())
			{
				// Drop off a gift for myself.
				ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(pBuildingObject, rsrcParticipantGift, "PartyReward");

				// Send a message to my participants with their gift.
				SocialMessage.MessageData pMessage_Gift = SocialMessageManager.Get.CreateSocialMessageData("HotelParty_Finished", rsrcParticipantGift.ToString());
				for (int i = 0; i < lst_pParticipants.Count; i++)
				{
					RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialMessageManager.Get.SendMessage(pMessage_Gift, lst_pParticipants[i]), string.Empty));
				}
			}
		}
		private ResourceCollection GetRewardsForNumParticipants(int iNumParticipants)
		{
			ResourceCollection rsrcRewards = new ResourceCollection();
			if (iNumParticipants > 0)
			{
			}

			return rsrcRewards;
		}

		/// <summary>
		/// Home data is used in the home world or when bAlwaysHomeWorld is true; otherwise the
		/// foreign data.
		/// </summary>
		private PersistentData GetPersistentData(bool bAlwaysHomeWorld = false)
		{
			return GameLogic.Get.IsInHomeWorld() || bAlwaysHomeWorld ? m_pData_HomeWorld : m_pData_ForeignWorld;
		}

		// Analytics
		private void LogEvent_PartyCompleted(BuildingObject pBuilding)
		{
			AnalyticDataManager.Get.AssignLastActionData("SocialPartyCompleted", "Building:<NAME>".Replace("<NAME>", pBuilding.Spec.UniqueWorldObjectID));

			UserEventInfo pInfo = SocialUserEventManager.Get.GetEventInfoForBuilding(pBuilding);
			// Filled friend slots count as friends: MaxFriendSlots 3 with 1 remaining gives 2
			// friends, and with 5 participants the other 3 are strangers.
			int iNumFriends = pInfo.MaxFriendSlots - pInfo.NumFriendSlotsRemaining;
			AnalyticsManager.SocialPartyCompleted pSessionData = new AnalyticsManager.SocialPartyCompleted();
			pSessionData.Number_Friends = iNumFriends;
			pSessionData.Number_Strangers = pInfo.NumParticipants - iNumFriends;
			pSessionData.Number_TotalPeople = pInfo.NumParticipants;
			AnalyticsManager.Get.LogEvent_SocialPartyCompleted(pSessionData);
		}

		/// <summary>
		/// Sends the localized text from the tuning key TextKey_ThrowingParty as an app
		/// notification.
		/// </summary>
		private void PushNotification_HostingParty()
		{
			string strMessage = JSONData.Get.Tuning_Game.AppNotificationData.TextKey_ThrowingParty.LocalizeKey();
			RALREVANAppNotificationManager.NotificationData pNotificationData = new RALREVANAppNotificationManager.NotificationData(strMessage, -1, -1, false, null);
			RALREVANAppNotificationManager.Get.PushNotification(pNotificationData);
		}

		private void LocalNotification_PartyEnded(int iTime)
		{
		}
			

		/// <summary>
		/// Set by the constructor and read through Get.
		/// </summary>
		private static PartyManager s_instance = null;

		/// <summary>
		/// The home set persists across visits; the foreign set describes the world being visited
		/// and is emptied on every Shutdown.
		/// </summary>
		private PersistentData m_pData_HomeWorld = new PersistentData();
		private PersistentData m_pData_ForeignWorld = new PersistentData();
	}
}
