/*
 * Starts and stops server watches on other users' status and receives the resulting callbacks by
 * passing itself as the StatusListener to WatchUsersStatus. Both requests run as tracked
 * coroutines, do nothing in offline mode, and pass a non-zero response code to
 * GameLogic.HandleError. Only help-flag changes are acted on, by forwarding them to Menu_Social.
 */
using static RALREVAN.ServerCommunication;

namespace RALREVAN.WB {
    /// <summary>
    /// Keeps track of calling server methods that listen for status messages and end those listeners.
    /// </summary>
    public class StatusListenerManager : GameComponent, StatusListener {
        private static StatusListenerManager s_instance;

        public StatusListenerManager() {
            s_instance = this;
        }

        public static StatusListenerManager Get {
            get {
                return s_instance;
            }
        }
        ~StatusListenerManager() {
            // Clears the shared instance only if it still points to this one.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #region Public interface
        public System.Collections.IEnumerator StartStatusMessageListening(UserId[] ary_pUsersToListen) {
            // In offline mode no request is made and the enumerator ends at once.
            if(!RALREVAN.DebugOptions.Get.OfflineMode) {
                GenericResponse pResponse = new GenericResponse();
                // Passing this registers the instance as the listener, so later status callbacks
                // arrive in the StatusListener members below.
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                    ServerCommunication.Get.WatchUsersStatus(ary_pUsersToListen, this, pResponse)
                    , string.Empty));
                if(pResponse.responseCode != 0) {
                    GameLogic.Get.HandleError(pResponse.message);
                    yield break;
                }
            }
        }
        public System.Collections.IEnumerator StopStatusMessageListening(UserId[] ary_pUsersToEnd) {
            // Mirrors the start path: skipped offline, and errors go to HandleError.
            if(!RALREVAN.DebugOptions.Get.OfflineMode) {
                GenericResponse pResponse = new GenericResponse();
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                    ServerCommunication.Get.EndWatchUsersStatus(ary_pUsersToEnd, pResponse)
                    , string.Empty));
                if(pResponse.responseCode != 0) {
                    GameLogic.Get.HandleError(pResponse.message);
                    yield break;
                }
            }
        }
        #endregion

        #region StatusListener Members
        /// <summary>Friends can mark their profile so they need help. Save the flag on the UserInfo and mark the menuitem for new activity.</summary>
        public void OnHelpFlagChanged(UserId userId, bool flag) {
            // Handled entirely by Menu_Social; this class keeps no copy of the flag.
            Menu_Social.Get.OnHelpFlagChanged(userId, flag);
        }
        public void OnEventStateChanged(UserId userId, int eventType) {
        }
        public void OnGroupScoreUpdated(UserId userId, Ralrevan.Gameserver.Worldbuilder.Proto.UpdateGroupScore pScoreUpdate) {
        }
        #endregion
    }
}//end namespace
