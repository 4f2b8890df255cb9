/*
 * Wraps Google Play Games sign-in, friends, profile pictures, achievements and server auth codes
 * behind ISocialGamesService, using UnityEngine.Social once Play Games is activated. Initialize
 * must run first: it restores the saved player id, activates the platform and registers this
 * object with IdentityManager. Login and Logout keep the cached id and name in step with
 * PersistentDataManager under one key. The coroutines poll each frame until a platform callback
 * flips a local flag.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Google.Protobuf;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using RALREVAN;
using RALREVAN.Util;
using static RALREVAN.ServerCommunication;

namespace RALREVAN.Social
{
    /// <summary>
    /// https://developers.google.com/games/services/unity/unitysetup
    /// </summary>
    public class GooglePlayServiceManager : ISocialGamesService
    {
        /// <summary>
        /// One key serves both the AuthenticatorIds and SocialNames dictionaries, so the saved id
        /// and name for this service are read and written together.
        /// </summary>
        private const string s_serviceSaveId = "googlePlayId";

        /// <summary>
        /// Filled only by a successful Login; it is the name sent to the server in GetAuthData.
        /// </summary>
        private string m_strUserName = string.Empty;
        private string m_strPlayerId = string.Empty;
        /// <summary>
        /// Holds the caller of the one pending friends request until HandlePlayerDataLoaded
        /// consumes it.
        /// </summary>
        private FriendsCallback m_funcFriendsCallback = null;

        public string UserName
        {
            // Reads the platform's current user rather than the name cached by Login.
            get { return UnityEngine.Social.localUser.userName; }
        }

        public bool LoggedIn
        {
            // Both checks are needed: after Logout nulls the cached id this is false even though
            // the platform may still report the user as authenticated.
            get { return UnityEngine.Social.localUser.authenticated && !string.IsNullOrEmpty(m_strPlayerId); }
        }

        public string UserId
        {
            get { return m_strPlayerId; }
        }

        public SocialServiceType ServiceId
        {
            get { return SocialServiceType.GooglePlay; }
        }

        #region Constructor

        public GooglePlayServiceManager()
        {
        }

        #endregion

        #region Initialization

        public void Initialize()
        {
            Dictionary<string, string> socialServiceDictionary = PersistentDataManager.Get.Data.AuthenticatorIds;
            // Restoring the saved id lets LoggedIn turn true as soon as the platform
            // authenticates, without going through Login again.
            m_strPlayerId = socialServiceDictionary.TryGetValueOrReturnDefault(s_serviceSaveId);

            // The profile scope is added to the client configuration before it is built.
            PlayGamesClientConfiguration gpsConfig = new PlayGamesClientConfiguration.Builder().
                AddOauthScope("profile").
                Build();

            // The instance has to be initialized with the configuration before Activate makes Play
            // Games the backend for the UnityEngine.Social calls used below.
            PlayGamesPlatform.InitializeInstance(gpsConfig);
            PlayGamesPlatform.Activate();

            // From here on IdentityManager can ask this object for auth data.
            IdentityManager.Get.AddAuthenticator(this);
        }
        #endregion

        #region Login / Logout

        /// <summary>
        /// Coroutine; pResult.Succeeded is set only by the callback or when already logged in. If
        /// the platform was already authenticated, Succeeded is set to true.
        /// </summary>
        public IEnumerator Login(SocialResult pResult)
        {
            // Already having both platform auth and a cached id counts as success with no prompt
            // and no save.
            if (!LoggedIn)
            {
                bool bAuthenticated;
                // The platform is signed in but no id is cached, as after Logout or on first run,
                // so the id is taken without a new sign-in prompt.
                if (UnityEngine.Social.localUser.authenticated)
                {
                    bAuthenticated = true;
                    pResult.Succeeded = true;
                }
                else
                {
                    bAuthenticated = false;
                    bool bFinished = false;
                    // The callback may come frames later; the flags it sets end the polling loop
                    // below.
                    UnityEngine.Social.localUser.Authenticate((bool success) =>
                    {
                        bAuthenticated = success;
                        bFinished = true;
                        pResult.Succeeded = success;
                    });

                    while (!bFinished) yield return null;
                }

                if (bAuthenticated)
                {
                    // if there is a new player login
                    m_strPlayerId = UnityEngine.Social.localUser.id;
                    m_strUserName = UnityEngine.Social.localUser.userName;
                    // The comparison has to read the persisted values before the next lines
                    // overwrite them; it is true if either the id or the name differs from what
                    // was saved.
                    pResult.CachedIDOrNameWasUpdated = (m_strPlayerId != PersistentDataManager.Get.Data.AuthenticatorIds.TryGetValueOrReturnDefault(s_serviceSaveId)) ||
                        (m_strUserName != PersistentDataManager.Get.Data.SocialNames.TryGetValueOrReturnDefault(s_serviceSaveId));

                    PersistentDataManager.Get.Data.AuthenticatorIds[s_serviceSaveId] = m_strPlayerId;
                    PersistentDataManager.Get.Data.SocialNames[s_serviceSaveId] = m_strUserName;

                    // Saves at once so the new id and name are on disk before the coroutine ends.
                    PersistentDataManager.Get.ForceImmediateSave();
                }
            }
            else
            {
                pResult.Succeeded = true;
            }
        }

        public IEnumerator Logout()
        {
            // Nulling the id makes LoggedIn false at once, whatever the platform state.
            m_strPlayerId = null;
            // The entries are set to null rather than removed, so the keys stay in the
            // dictionaries.
            PersistentDataManager.Get.Data.AuthenticatorIds[s_serviceSaveId] = null;
            PersistentDataManager.Get.Data.SocialNames[s_serviceSaveId] = null;
            PersistentDataManager.Get.ForceImmediateSave();

            PlayGamesPlatform.Instance.SignOut();
            yield break;
        }

        #endregion

        /// <summary>
        /// Social Inviting Friends API Doesn't Exist On Android Platform For Google Play Services, There Is Multiplayer Room Invites Which Can Login Only Invited Friends.
        /// </summary>
        public IEnumerator BeginInviteToGameProcess(SocialResult pResult)
        {
            // Ends at once and leaves pResult as it was.
            yield break;
        }

        #region Friends

        public void GetFriends(FriendsCallback callback)
        {

            // A second call before the load finishes replaces this callback, so only the latest
            // caller hears back.
            m_funcFriendsCallback = callback;
            UnityEngine.Social.localUser.LoadFriends(HandlePlayerDataLoaded);
        }

        #endregion

        #region IdentityManagement

        /// <summary>
        /// This is called after requesting the guest session and prior to registering with the server.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetAuthData(UserAuthIdData pData)
        {
            if (LoggedIn)
            {
                // When not logged in, pData is left as it was and the coroutine ends at once.
                bool bGettingAccessToken = true;
                string strAuthCode = null;
                PlayGamesPlatform.Instance.GetServerAuthCode((CommonStatusCodes eCode, string strServerAuthCode) =>
                {
                    bGettingAccessToken = false;
                    strAuthCode = strServerAuthCode;
                });

                while (bGettingAccessToken) yield return null;

                // A null code leaves pData untouched, so the caller can tell nothing was added.
                if (strAuthCode != null)
                {
                    UserAuthIdData.Types.GooglePlayData pGooglePlayData = new UserAuthIdData.Types.GooglePlayData();
                    pGooglePlayData.GooglePlayAuthId = strAuthCode;
                    // Type tells the receiver how to read the serialized GooglePlayData bytes in
                    // Data.
                    pData.Type = UserAuthIdData.Types.Type.googlePlay;
                    pData.Data = pGooglePlayData.ToByteString();
                    pData.SocialName = m_strUserName;
                }
            }
        }

        public IEnumerator GetProfilePicture(string strServiceId, ProfileTextureCallback funcTextureCallback)
        {
            bool bWaitingOnResponse = true;
            // The lookup is by this service's own player id, not the server UserId.
            UnityEngine.Social.LoadUsers(new string[] { strServiceId }, (IUserProfile[] ary_pUsers) =>
            {
                if (ary_pUsers.Length > 0)
                {
                    Texture2D pTexture = ary_pUsers[0].image;

                    funcTextureCallback(strServiceId, pTexture, null);
                }
                else
                {
                    // On failure the callback gets a null id along with the error, not the
                    // requested id.
                    funcTextureCallback(null, null, new SocialServiceError(SocialRequestFailureCode.SocialServiceError, "Unable to retrieve profile data for " + strServiceId));
                }

                bWaitingOnResponse = false;
            });

            while (bWaitingOnResponse) yield return null;
        }

        /// <summary>
        /// Shows achievement UI.
        /// </summary>
        public void ShowAchievements()
        {
            UnityEngine.Social.ShowAchievementsUI();
        }

        /// <summary>
        /// Progress achievement by given progress percent. Achievement unlocks if percent value greater than 99.9f.
        /// </summary>
        /// <param name="strAchievementId">String achievement identifier.</param>
        /// <param name="fPercent">Percent value to progress achievement. Unlocks achievement if percent value greater than 99.9f.</param>
        public void UpdateAchievement(string strAchievementId, float fPercent)
        {
            // Progress is reported as a percent, and the success flag from the callback goes
            // unused.
            UnityEngine.Social.ReportProgress(strAchievementId, fPercent, (bool bSuccess) =>
            {
            });
        }
        #endregion

        private void HandlePlayerDataLoaded(bool success)
        {
            if (success)
            {
                // Request successfully served.
                IUserProfile[] ary_pFriends = UnityEngine.Social.localUser.friends;
                // A null friends array is treated as empty, so a successful load passes a
                // zero-length array, never null.
                int iLength = ary_pFriends != null ? ary_pFriends.Length : 0;

                SocialServiceFriend[] ary_pServiceFriends = new SocialServiceFriend[iLength];
                for (int iFriend = 0; iFriend < iLength; iFriend++ )
                {
                    GooglePlaySocialServiceFriend pFriend = new GooglePlaySocialServiceFriend(ary_pFriends[iFriend]);
                    ary_pServiceFriends[iFriend] = pFriend;
                }

                if (m_funcFriendsCallback != null)
                {
                    m_funcFriendsCallback(ary_pServiceFriends, null);
                }
            }
            else if (m_funcFriendsCallback != null)
            {
                // On failure the callback receives null friends plus an error.
                m_funcFriendsCallback(null, new SocialServiceError(SocialRequestFailureCode.SocialServiceError, "Friends request failed..."));
            }

            // Cleared after every load, so a later load with no new GetFriends call notifies no
            // one.
            m_funcFriendsCallback = null;
        }

        #region Inner Class

        /// <summary>
        /// Copies name and id from the platform profile; UserID stays unset until the server
        /// assigns it.
        /// </summary>
        private class GooglePlaySocialServiceFriend : SocialServiceFriend
        {
            public GooglePlaySocialServiceFriend(IUserProfile pPlayer)
            {
                m_strName = pPlayer.userName;
                m_eServiceEnum = SocialServiceType.GooglePlay;
                m_strServiceId = pPlayer.id;
            }
        }

        #endregion
    }
}
