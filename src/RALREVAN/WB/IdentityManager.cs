/*
 * Keeps the player's world name and two flags, one for whether the user changed the name and one
 * for whether the name was resent, and stores the flags in the Misc save context through restore
 * codes. Each server call runs as a coroutine started on the engine and wrapped in TrackCoroutine.
 * The callee writes its outcome into a response object, and the caller checks responseCode once
 * the coroutine finishes. When a social account is associated and the server reports a duplicate
 * world, a menu lets the player keep the local world or load the other one. Loading a world shuts
 * down the current world, logs in again, loads the world and then enables saving again.
 */
using Google.Protobuf;
using static RALREVAN.ServerCommunication;
using RALREVAN.Social;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using System.Collections;

namespace RALREVAN.WB
{
    public class IdentityManager : RALREVAN.IdentityManager
    {
        /// <summary>
        /// Each constructor sets this field, and the finalizer clears it only while it still points
        /// at the instance being collected, so collecting an older instance never unsets a newer
        /// one.
        /// </summary>
        private static IdentityManager s_instance;
        /// <summary>
        /// Set only after a server update or query succeeds, and it stays null until then;
        /// WriteToRestoreCode does not save it, so RestoreWorldName is what fills it from the
        /// server.
        /// </summary>
        private string m_strWorldName;
        /// <summary>
        /// Both flags are saved in restore codes; once the resent flag is true, RestoreWorldName
        /// skips sending the name again.
        /// </summary>
        private bool m_bUserHasChangedName, m_bUserHasResentName;
        public string WorldName { get { return m_strWorldName; } }
        /// <summary>
        /// The setter requests a Misc context save so the changed flag is persisted;
        /// ReadFromRestoreCode assigns the field directly and so requests no save.
        /// </summary>
        public bool UserHasChangedName { get { return m_bUserHasChangedName; } set { m_bUserHasChangedName = value; RequestSave(); } }
        public IdentityManager() { s_instance = this; }
        public static IdentityManager Get { get { return s_instance; } }
        ~IdentityManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        /// <summary>
        /// Lean mode writes nothing; otherwise both flags go into an IdentityManagerData message
        /// whose bytes fill one field of pMessage, which must be a MiscContextData.
        /// </summary>
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }
            MiscContextData pMiscContextData = pMessage as MiscContextData;
            IdentityManagerData pData = new IdentityManagerData();
            pData.UserHasChangedName = m_bUserHasChangedName;
            pData.UserHasResentName = m_bUserHasResentName;
            pMiscContextData.IdentityManagerData = pData.ToByteString();
        }
        /// <summary>
        /// Mirrors WriteToRestoreCode: in Lean mode the current flags are kept, otherwise they are
        /// replaced by the values decoded from the stored bytes.
        /// </summary>
        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }
            MiscContextData pMiscContextData = pMessage as MiscContextData;
            IdentityManagerData pData = new IdentityManagerData();
            pData.MergeFrom(pMiscContextData.IdentityManagerData);
            m_bUserHasChangedName = pData.UserHasChangedName;
            m_bUserHasResentName = pData.UserHasResentName;
        }
        /// <summary>
        /// Waits for the server update to finish and caches the name only when it is non-null and
        /// the response is Ok, so a null name still updates the counts but leaves the cached name
        /// as it was.
        /// </summary>
        public IEnumerator UpdateUser(string strWorldName, bool bUserIsChanging, GenericResponse result, long iUserXp, long iSoftCurrency, long iHardCurrency)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.UpdateUser(strWorldName, result, iUserXp, iSoftCurrency, iHardCurrency)));
            if (strWorldName != null && result.responseCode == (int)GenericResult.Ok)
            {
                m_strWorldName = strWorldName;
            }
        }
        /// <summary>
        /// The caller's result receives only the query's code and message; the outcome of the
        /// follow-up resend is not reported there. A failed resend leaves the flag false, so the
        /// next call retries it, while a successful one sets the flag and saves, so the name is
        /// resent once.
        /// </summary>
        public IEnumerator RestoreWorldName(GenericResponse result)
        {
            Response<UserInfo> userResult = new Response<UserInfo>();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.QueryUser(userResult, null)));
            result.responseCode = userResult.responseCode;
            result.message = userResult.message;
            if (userResult.responseCode != (int)GenericResult.Ok)
            {
                yield break;
            }
            m_strWorldName = userResult.data.Name;
            if (!m_bUserHasResentName)
            {
                GenericResponse pUpdateResult = new GenericResponse();
                // The current xp, soft and hard currency counts are sent along with the name
                // because UpdateUser takes all four values together.
                long iXp = ResourceManager.Get.GetResourceCount("xp");
                long iSoftCurrency = ResourceManager.Get.GetResourceCount("sc");
                long iHardCurrency = ResourceManager.Get.GetResourceCount("hc");
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.UpdateUser(m_strWorldName, pUpdateResult, iXp, iSoftCurrency, iHardCurrency)));
                if (pUpdateResult.responseCode == (int)GenericResult.Ok)
                {
                    m_bUserHasResentName = true;
                    RequestSave();
                }
            }
        }
        /// <summary>
        /// Does nothing for an unregistered service, leaving pResult untouched. After login,
        /// association is attempted only when the fetched auth data is non-empty and the login
        /// reported that the cached ID or name changed.
        /// </summary>
        override public IEnumerator LoginToAuthenticator(SocialServiceType service, SocialResult pResult)
        {
            SocialServiceManager pSSM = SocialServiceManager.Get;
            if (pSSM.IsServiceRegistered(service))
            {
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSSM.LoginToService(service, pResult)));
                UserAuthIdData pAuthData = new UserAuthIdData();
                yield return RALREVANEngine.Get.StartCoroutine(SocialServiceManager.Get.GetServiceAuthData(service, pAuthData));
                if (!pAuthData.Data.IsEmpty && pResult.CachedIDOrNameWasUpdated)
                {
                    Response<DuplicateUserData> resultDuplicateData = new Response<DuplicateUserData>();
                    yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.AssociateUser(pAuthData, resultDuplicateData)));
                    // A duplicate means the social account already owns another world; the player
                    // chooses between the local world (pLocalWorldData) and the server one (pServerWorldData).
                    if (resultDuplicateData.responseCode == (int)GenericResult.DetectedDuplicateUserData)
                    {
                        // The local side shows local resource counts but the last-played time that
                        // the server reported for the current user.
                        Menu_ResolveMultipleWorlds.WorldDisplayData pLocalWorldData = new Menu_ResolveMultipleWorlds.WorldDisplayData(
                            m_strWorldName, ResourceManager.Get.GetResourceCount("xp", false), ResourceManager.Get.GetResourceCount("sc", false), ResourceManager.Get.GetResourceCount("hc", false), resultDuplicateData.data.CurrentUserLastPlayed.ToDateTime());
                        Menu_ResolveMultipleWorlds.WorldDisplayData pServerWorldData = new Menu_ResolveMultipleWorlds.WorldDisplayData(
                            resultDuplicateData.data.Name, resultDuplicateData.data.Xp.Value, resultDuplicateData.data.SoftCurrency, resultDuplicateData.data.HardCurrency, resultDuplicateData.data.LastPlayed.ToDateTime());
                        // The keep callback starts the overwrite and closes the menu at once,
                        // without waiting for it to finish. The load callback hands
                        // LoadAuthenticatorGame to MenuClickHandler.Handle_ResolvedWorld and does
                        // not close the menu here.
                        Menu_ResolveMultipleWorlds.Get.Create(pLocalWorldData, pServerWorldData, () => { /* Keep this world */ RALREVANEngine.Get.StartCoroutine(TrackCoroutine(OverwriteAuthenticatorGame(service))); Menu_ResolveMultipleWorlds.Get.Close(); }, () => { /* Load other world */ RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_ResolvedWorld(LoadAuthenticatorGame(service)))); });
                    }
                    else if (resultDuplicateData.responseCode != (int)GenericResult.Ok)
                    {
                        // Any other non-Ok code goes to the error handler, while Ok needs no
                        // further step.
                        GameLogic.Get.HandleError(resultDuplicateData.message);
                        yield break;
                    }
                }
            }
        }
        /// <summary>
        /// If the migration fails it stops silently before ShutdownWorld, so the running world is
        /// kept; after that it repeats the same shutdown, login and load sequence as
        /// CleanupAndRestartWorld.
        /// </summary>
        private IEnumerator LoadAuthenticatorGame(SocialServiceType service)
        {
            GenericResponse result = new GenericResponse();
            Ralrevan.Gameserver.Worldbuilder.Proto.UserAuthIdData authIdData = new Ralrevan.Gameserver.Worldbuilder.Proto.UserAuthIdData();
            yield return RALREVANEngine.Get.StartCoroutine(SocialServiceManager.Get.GetServiceAuthData(service, authIdData));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.MigrateToExistingAccount(authIdData, result)));
            if (result.responseCode != (int)GenericResult.Ok)
            {
                yield break;
            }
            GameLogic.Get.ShutdownWorld(true);
            GenericResponse loginResult = new GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Get.Login(loginResult)));
            if (loginResult.responseCode != (int)GenericResult.Ok)
            {
                GameLogic.Get.HandleError(loginResult.message);
                yield break;
            }
            GameLogic.LoadResult loadResult = new GameLogic.LoadResult();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameLogic.Get.LoadExistingWorld(loadResult)));
            // Reached only when login succeeded; loadResult is not inspected before saving is
            // enabled again.
            GameSaver.Get.EnableSave_Requests();
            GameSaver.Get.EnableSave_Execution();
        }
        /// <summary>
        /// Fetches the auth data and asks the server to migrate. The result is never read, and the
        /// running world is not reloaded.
        /// </summary>
        private IEnumerator OverwriteAuthenticatorGame(SocialServiceType service)
        {
            GenericResponse result = new GenericResponse();
            Ralrevan.Gameserver.Worldbuilder.Proto.UserAuthIdData authIdData = new Ralrevan.Gameserver.Worldbuilder.Proto.UserAuthIdData();
            yield return RALREVANEngine.Get.StartCoroutine(SocialServiceManager.Get.GetServiceAuthData(service, authIdData));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.MigrateExistingToCurrent(authIdData, result)));
        }
        /// <summary>
        /// A failed migration leaves the current world running. On success the enumerator from
        /// Handle_ResolvedWorld is yielded directly instead of being started on the engine.
        /// </summary>
        public IEnumerator LoadSaveGame(UserId saveGame)
        {
            GenericResponse result = new GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.MigrateToSaveGame(saveGame, result)));
            if (result.responseCode != (int)GenericResult.Ok)
            {
                yield break;
            }
            yield return MenuClickHandler.Get.Handle_ResolvedWorld(CleanupAndRestartWorld());
        }
        /// <summary>
        /// Order matters here: the world is shut down before login and loaded after it, and saving
        /// is enabled only at the end. A failed login reports the error and stops with no world
        /// loaded.
        /// </summary>
        private IEnumerator CleanupAndRestartWorld()
        {
            GameLogic.Get.ShutdownWorld(true);
            GenericResponse loginResult = new GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Get.Login(loginResult)));
            if (loginResult.responseCode != (int)GenericResult.Ok)
            {
                GameLogic.Get.HandleError(loginResult.message);
                yield break;
            }
            GameLogic.LoadResult loadResult = new GameLogic.LoadResult();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameLogic.Get.LoadExistingWorld(loadResult)));
            GameSaver.Get.EnableSave_Requests();
            GameSaver.Get.EnableSave_Execution();
        }
        /// <summary>
        /// The Misc context is the one that WriteToRestoreCode fills with the two flags.
        /// </summary>
        private void RequestSave()
        {
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
        }
    }
}
