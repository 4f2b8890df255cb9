/*
 * Mirrors the server's social user events on the client in a dictionary of UserEventInfo and keeps
 * it in step by running server requests as tracked coroutines on the engine. Fetch, start and end
 * requests change the dictionary only after the server answers successfully. The Update loop marks
 * events as not joinable once their expiry moment passes, and the OnUserEvent callbacks apply
 * changes pushed by the server. Each of these changes is announced through
 * EventHandler.Notify_SocialUserEventChanged with an int key, so views can read the entry again
 * through GetEventInfoForBuilding. The last instance constructed is the one returned by Get.
 */
namespace RALREVAN.WB {
    /// <summary>
    /// Keeps track of which events are currently happening, all the info needed to render them (like remaining time and participants)
    /// </summary>
    public class SocialUserEventManager : GameComponent {
        /// <summary>
        /// Set by the constructor; Get returns null until an instance has been constructed.
        /// </summary>
        private static SocialUserEventManager s_instance;
        /// <summary>
        /// Keep track of any user events, with the building's ID as key (a user event is tied to the location, so you can have plural events happening at once)
        /// </summary>
        private System.Collections.Generic.Dictionary<int, UserEventInfo> m_dct_iUniqueBuildingID_to_iUserEventID =
            new System.Collections.Generic.Dictionary<int, UserEventInfo>(RALREVAN.Util.ValueComparers.s_IntCompare);
        
        public SocialUserEventManager() {
            s_instance = this;
        }
        public static SocialUserEventManager Get {
            get { return s_instance; }
        }
        ~SocialUserEventManager() {
            // The reference check stops an older instance that is being finalized from clearing a
            // newer one's registration.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        } 
        
        #region GameComponent
        public override void Update(float fDeltaTime) {
            base.Update(fDeltaTime);

            // update events that need to expire
            foreach(System.Collections.Generic.KeyValuePair<int, UserEventInfo> pPair in m_dct_iUniqueBuildingID_to_iUserEventID) {
                // The IsJoinable test makes this fire once per event: after SetJoinable(false) the
                // entry is skipped on later frames, but it stays in the dictionary until it is
                // ended or refetched.
                if(TimeManager.Get.HasMomentBeenReached(pPair.Value.MomentOfExpiration) && pPair.Value.IsJoinable) {
                    pPair.Value.SetJoinable(false);
                    EventHandler.Get.Notify_SocialUserEventChanged(pPair.Key);
                }
            }
        }
        #endregion
        #region Public interface
        /// <summary>Fetches the user events of the current world from the server and adds them to the map</summary>
        public void FetchUserEvents() {
            // Returns at once; the dictionary is cleared and refilled while the coroutine runs.
            RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(Handle_FetchUserEvents(), string.Empty));
        }

        /// <summary>Starts a user event and adds it to the map</summary>
        public void StartUserEventAtBuilding(BuildingObject pBuilding, int iCapacity, int nNumFriendsOnlySlots, int iDurationInSeconds) {
            RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(Handle_StartUserEvent(pBuilding, iCapacity, nNumFriendsOnlySlots, iDurationInSeconds), string.Empty));
        }

        public void EndUserEventAtBuilding(BuildingObject pBuilding) {
            UserEventInfo pEventInfo = this.GetEventInfoForBuilding(pBuilding);
            // The server request is keyed by the event's BuildingID, and the local entry is
            // removed only after a successful reply.
            RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(Handle_EndUserEvent(pEventInfo.BuildingID), string.Empty));
        }

        public UserEventInfo GetEventInfoForBuilding(BuildingObject pBuilding) {
            // Looks up by the building's UniqueInstanceID, and falls back to
            // TryGetValueOrReturnDefault's result for a building with no entry.
            return m_dct_iUniqueBuildingID_to_iUserEventID.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
        }

        public int GetNumCreatedUserEvents() {
            // Counts every entry, including events that have expired but are still in the
            // dictionary.
            return m_dct_iUniqueBuildingID_to_iUserEventID.Count;
        }
        #region Events

        #region Methods to fill out list of participants in an event
        /// <summary>
        /// Callers must run or yield this enumerator; the caller's list is appended to, not
        /// cleared, and gains nothing if the server call fails.
        /// </summary>
        public System.Collections.IEnumerator Handle_GetEventParticipantsAtBuilding(BuildingObject pBuilding, System.Collections.Generic.List<RALREVAN.ServerCommunication.UserId> out_lst_pParticipatingUsers) {
            int iEventType = GetEventInfoForBuilding(pBuilding).BuildingID;
            yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(
                Handle_GetUserEventParticipants(iEventType, out_lst_pParticipatingUsers),
                string.Empty));
        }
        #endregion Methods to fill out list of participants in an event

        /// <summary>Join the user event that's happening at this building</summary>
        public System.Collections.IEnumerator Handle_JoinUserEvent(BuildingObject pBuilding, RALREVAN.ServerCommunication.GenericResponse result) {
            UserEventInfo pEventInfo = GetEventInfoForBuilding(pBuilding);
            // Value requires UserIDOfCurrentWorld to hold an ID; reading it on an empty nullable
            // throws InvalidOperationException.
            RALREVAN.ServerCommunication.UserId pUserIDOfCurrentWorld = GameLogic.Get.UserIDOfCurrentWorld.Value;
            // A non-follower joins as a stranger; IsFriend is virtual, so a subclass can change
            // this test.
            bool bIsStranger = !IsFriend();

            // The outcome is written into the caller's result object, which the caller reads after
            // this enumerator finishes.
            yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(ServerCommunication.Get.JoinUserEvent(pUserIDOfCurrentWorld, pEventInfo.BuildingID, bIsStranger, result), string.Empty));
        }
        #endregion Events

        /// <summary>Server bounce</summary>
        public virtual void OnUserEventStarted(int iEventType) {
            // Only notifies; no dictionary entry is added here.
            EventHandler.Get.Notify_SocialUserEventChanged(iEventType);
        }
        /// <summary>Server bounce</summary>
        public virtual void OnUserEventParticipantJoined(int iEventType, bool bIsAFriend) {
            // The indexer throws KeyNotFoundException if there is no entry for this key.
            UserEventInfo pInfo = m_dct_iUniqueBuildingID_to_iUserEventID[iEventType];
            pInfo.ParticipantJoined(bIsAFriend);
            EventHandler.Get.Notify_SocialUserEventChanged(pInfo.BuildingID);
        }
        /// <summary>Server bounce</summary>
        public virtual void OnUserEventEnded(int iEventType) {
            UserEventInfo pInfo = m_dct_iUniqueBuildingID_to_iUserEventID[iEventType];
            // The entry is removed by its BuildingID, while the notification carries the incoming
            // key.
            m_dct_iUniqueBuildingID_to_iUserEventID.Remove(pInfo.BuildingID);
            EventHandler.Get.Notify_SocialUserEventChanged(iEventType);
        }
        public virtual bool IsFriend() {
            return GameLogic.Get.UserIsFollower;
        }

        /// <summary>A bit of verbose code to check if an error response from a server call involved a user event</summary>
        public bool IsValidJoinError(int iResponseCode, bool bIsFriend) {
            
            // Codes 100, 101 and 102 always count, and 103 counts only for non-friends; for
            // example (103, true) gives false and (103, false) gives true.
            return (
                       iResponseCode == 102
                    || iResponseCode == 101
                    || iResponseCode == 100
                    || (iResponseCode == 103 && !bIsFriend)
                );
        }

        #region Coroutine handlers
        private System.Collections.IEnumerator Handle_FetchUserEvents() {
            // Cleared before the request, so while the reply is pending, and after a failed reply,
            // the map holds no events.
            m_dct_iUniqueBuildingID_to_iUserEventID.Clear();

            RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.GetUserEventsForUserResponseData> result = new RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.GetUserEventsForUserResponseData>();
            // Null is passed in the home world; away from home the visited world's user ID is sent
            // instead.
            yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(
                ServerCommunication.Get.GetUserEventsForUser(GameLogic.Get.IsInHomeWorld() ? null : GameLogic.Get.UserIDOfCurrentWorld, result),
                string.Empty));

            // zero means success, non-zero means failure
            if(result.responseCode != 0) {
                // On failure the error is reported and the dictionary stays empty.
                RALREVAN.WB.GameLogic.Get.HandleError(result.message);
                yield break;
            }

            foreach(Ralrevan.Gameserver.Worldbuilder.Proto.GetUserEventsForUserResponseData.Types.UserEvent pResponse in result.data.Users) {
                UserEventInfo pInfo = new UserEventInfo(
                    (int)pResponse.EventType,
                    TimeManager.Get.GetFutureMomentFromNow((int)pResponse.Duration.Seconds),
                    (int)pResponse.NumParticipants,
                    (int)pResponse.FriendsOnlySlots,
                    true);

                // Add throws ArgumentException if the response holds two events with the same
                // EventType.
                m_dct_iUniqueBuildingID_to_iUserEventID.Add((int)pResponse.EventType, pInfo);
            }
        }

        private System.Collections.IEnumerator Handle_StartUserEvent(BuildingObject pBuilding, int iCapacity, int iNumFriendsOnlySlots, int iDurationInSeconds) {
            RALREVAN.ServerCommunication.GenericResponse result = new RALREVAN.ServerCommunication.GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(
                ServerCommunication.Get.CreateUserEvent(pBuilding.UniqueInstanceID, (uint)iCapacity, (uint)iNumFriendsOnlySlots, (uint)iDurationInSeconds, result),
                string.Empty));
            if(result.responseCode != 0) {
                RALREVAN.WB.GameLogic.Get.HandleError(result.message);
                yield break;
            }

            // just create one on the client
            UserEventInfo pInfo = new UserEventInfo(pBuilding.UniqueInstanceID, TimeManager.Get.GetFutureMomentFromNow(iDurationInSeconds), 0, iNumFriendsOnlySlots, true);
            // The new local entry starts with zero participants and is joinable; Add throws if an
            // entry with this key already exists.
            m_dct_iUniqueBuildingID_to_iUserEventID.Add(pInfo.BuildingID, pInfo);

            EventHandler.Get.Notify_SocialUserEventChanged(pInfo.BuildingID);
        }

        private System.Collections.IEnumerator Handle_EndUserEvent(int iEventType) {
            RALREVAN.ServerCommunication.GenericResponse result = new RALREVAN.ServerCommunication.GenericResponse();
            // Null targets the home world; away from home the visited world's user is named, the
            // same rule as in Handle_FetchUserEvents.
            RALREVAN.ServerCommunication.UserId? pUser = null;
            if(!GameLogic.Get.IsInHomeWorld()) {
                pUser = GameLogic.Get.UserIDOfCurrentWorld;
            }
            yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(
                ServerCommunication.Get.DeleteUserEvent(pUser, iEventType, result),
                string.Empty));
            if(result.responseCode != 0) {
                RALREVAN.WB.GameLogic.Get.HandleError(result.message);
                yield break;
            }

            // just remove it from the client and notify everyone
            m_dct_iUniqueBuildingID_to_iUserEventID.Remove(iEventType);
            // Remove returns false on a missing key instead of throwing, so it does not fail if
            // OnUserEventEnded already removed the entry.
            EventHandler.Get.Notify_SocialUserEventChanged(iEventType);
        }

        private System.Collections.IEnumerator Handle_GetUserEventParticipants(int iEventType, System.Collections.Generic.List<RALREVAN.ServerCommunication.UserId> out_lst_pParticipatingUsers) {
            RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.GetUserEventParticipantsResponseData> result = new RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.GetUserEventParticipantsResponseData>();
            RALREVAN.ServerCommunication.UserId? pUser = null;
            if(!GameLogic.Get.IsInHomeWorld()) {
                pUser = GameLogic.Get.UserIDOfCurrentWorld;
            }

            yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(
                              ServerCommunication.Get.GetUserEventParticipants(pUser, iEventType, result),
                              string.Empty));

            // zero means success, non-zero means failure
            if(result.responseCode != 0) {
                RALREVAN.WB.GameLogic.Get.HandleError(result.message);
                yield break;
            }

            for(int i = 0; i < result.data.Users.Count; ++i) {
                // Each participant Id from the server is cast to UserId and appended in the order
                // the server sent it.
                out_lst_pParticipatingUsers.Add((RALREVAN.ServerCommunication.UserId)result.data.Users[i].Id);
            }
        }
        #endregion Coroutine handlers
        #endregion Public methods
    }
}
