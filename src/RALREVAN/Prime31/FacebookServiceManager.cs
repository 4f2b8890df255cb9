/*
 * Facebook sign-in and social features for Android through the Prime31 plugin, registered with
 * IdentityManager as an authenticator. Initialize restores the saved Facebook id from persistent
 * data and, if the plugin session is still valid, its access token. Login, invites, and profile
 * pictures are coroutines that subscribe to plugin events or Graph callbacks, poll a local flag
 * each frame, then unsubscribe. Login and Logout write the id and first name to persistent data
 * and save at once, and GetAuthData packs the held token into a protobuf message for the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;
using Google.Protobuf;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using UnityEngine;

using RALREVAN.Social;
using Prime31;




namespace RALREVAN.Prime31
{
    public class FacebookServiceManager : ISocialService
    {
        #region CONST
        /// <summary>
        /// Key used for this service in both the AuthenticatorIds and SocialNames persistent
        /// dictionaries.
        /// </summary>
        private const string s_serviceSaveId = "facebookId";
        #endregion CONST

        #region MEMBERS

        private string m_strUserName = string.Empty;
        /// <summary>
        /// May be loaded from saved data in Initialize before any token is held.
        /// </summary>
        private string m_strPlayerId;
        /// <summary>
        /// Set only when a plugin session is valid; null means LoggedIn is false.
        /// </summary>
        private string m_strAccessToken;

        /// <summary>
        /// Holds a single pending friends request; a second GetFriends before the reply arrives
        /// replaces the first callback.
        /// </summary>
        FriendsCallback m_funcFriendsCallback;
        #endregion MEMBERS

        #region PROPERTIES
        public bool LoggedIn
        {
            // Requires both a valid plugin session and a token held here, so Logout, which nulls
            // the token, makes this false even before the plugin updates.
            get { return FacebookAndroid.isSessionValid() && m_strAccessToken != null; }
        }

        public string UserName
        {
            get { return m_strUserName; }
        }

        public string UserId
        {
            get { return m_strPlayerId; }
        }

        public SocialServiceType ServiceId
        {
            get { return SocialServiceType.Facebook; }
        }
        #endregion PROPERTIES
        
        #region PUBLIC
        public void Initialize()
        {
            FacebookAndroid.init(true);

            var dct_SavedIDs = PersistentDataManager.Get.Data.AuthenticatorIds;
            // Returns the stored id or null; a null id leaves the token unread, so LoggedIn stays
            // false until Login runs.
            m_strPlayerId = dct_SavedIDs.TryGetValueOrReturnDefault(s_serviceSaveId);
            if ((m_strPlayerId != null) && (FacebookAndroid.isSessionValid()))
            {
                m_strAccessToken = FacebookAndroid.getAccessToken();
            }

            // Registration happens after the id and token are restored, so IdentityManager sees
            // the recovered state.
            IdentityManager.Get.AddAuthenticator(this);
        }

        public IEnumerator Login(SocialResult pResult)
        {
            // An already valid session skips the interactive login dialog and goes straight to the
            // Graph request.
            bool bLoginSuccessful = FacebookAndroid.isSessionValid();

            // First we need to get a token so we can determine who we are to the FB Graph API
            if (!bLoginSuccessful)
            {
                bool bCallbackDone = false;

                Action sessionOpenEvent = () =>
                {
                    bLoginSuccessful = true;
                    bCallbackDone = true;
                };

                // Failure only ends the wait; bLoginSuccessful stays false and the else branch
                // below clears the token.
                Action<P31Error> failEvent = (P31Error pError) =>
                 {
                     bCallbackDone = true;
                 };

                FacebookManager.sessionOpenedEvent += sessionOpenEvent;
                FacebookManager.loginFailedEvent += failEvent;
                // The user_friends permission is what lets GetFriends query me/friends later.
                FacebookAndroid.loginWithReadPermissions(new[] { "user_friends" });
                while (!bCallbackDone)
                {
                    yield return null;
                }

                // Handlers are removed after the wait so they cannot fire for a later login
                // attempt.
                FacebookManager.sessionOpenedEvent -= sessionOpenEvent;
                FacebookManager.loginFailedEvent -= failEvent;
            }

            // If we are logged in, we get the user id with a callback
            if (bLoginSuccessful)
            {
                bool bCallbackDone = false;
                bool bGraphSucceeded = false;

                // The requested fields id and first_name are the keys read in the callback below.
                Facebook.instance.graphRequest("https://graph.facebook.com/v2.5/me?fields=id,first_name", HTTPVerb.GET, (string strError, object jsonData) =>
                {
                    if (string.IsNullOrEmpty(strError))
                    {
                        m_strAccessToken = FacebookAndroid.getAccessToken();
                        
                        var dct_ServiceData = jsonData as Dictionary<string, object>;

                        m_strUserName = dct_ServiceData["first_name"] as string;
                        m_strPlayerId = dct_ServiceData["id"] as string;

                        // Compared against the persisted values before they are overwritten on the
                        // next lines; reversing the order would always report no change.
                        pResult.CachedIDOrNameWasUpdated = m_strPlayerId != PersistentDataManager.Get.Data.AuthenticatorIds.TryGetValueOrReturnDefault(s_serviceSaveId)
                                                        || m_strUserName != PersistentDataManager.Get.Data.SocialNames.TryGetValueOrReturnDefault(s_serviceSaveId);

                        PersistentDataManager.Get.Data.AuthenticatorIds[s_serviceSaveId] = m_strPlayerId;
                        PersistentDataManager.Get.Data.SocialNames[s_serviceSaveId] = m_strUserName;
                        // Saved immediately so the id survives a restart and Initialize can
                        // restore it.
                        PersistentDataManager.Get.ForceImmediateSave();
                        bGraphSucceeded = true;
                    }

                    bCallbackDone = true;
                });

                while (!bCallbackDone)
                {
                    yield return null;
                }

                // Succeeded reflects both the login step and the graph request. A graph error
                // leaves the id, name and token as they were.
                pResult.Succeeded = bGraphSucceeded;
            }
            else
            {
                pResult.Succeeded = false;
                // A failed login drops the token, which makes LoggedIn false; the cached id and
                // name are kept.
                m_strAccessToken = null;
            }
        }

        public IEnumerator Logout()
        {
            // The plugin logout is called only with a live session, but local and persisted values
            // are cleared in every case.
            if (LoggedIn)
            {
                FacebookAndroid.logout();
            }

            m_strAccessToken = null;
            m_strPlayerId = null;
            // Stores null under the key, so the next Initialize reads no saved id and leaves the
            // token unset.
            PersistentDataManager.Get.Data.AuthenticatorIds[s_serviceSaveId] = null;
            PersistentDataManager.Get.Data.SocialNames[s_serviceSaveId] = null;
            PersistentDataManager.Get.ForceImmediateSave();

            yield break;
        }

        public IEnumerator BeginInviteToGameProcess(SocialResult pResult)
        {
            // Cleared by whichever dialog event arrives first; that handler also sets Succeeded on
            // the shared result.
            bool bWaitingOnCallback = true;

            Action<Dictionary<string, object>> del_dialogSuccessful = (Dictionary<string, object> dct_RequestData) => 
                {
                    bWaitingOnCallback = false;
                    pResult.Succeeded = true;
                };

            Action<P31Error> del_dialogFailed = (P31Error pError) =>
                {
                    bWaitingOnCallback = false;
                    pResult.Succeeded = false;
                };

            FacebookManager.gameDialogSucceededEvent += del_dialogSuccessful;
            FacebookManager.gameDialogFailedEvent += del_dialogFailed;

            var pRequestContent = new FacebookGameRequestContent();
            // The invite message is the localized text for the Social_JoinRequest key.
            pRequestContent.message = "Social_JoinRequest".LocalizeKey();

            FacebookAndroid.showGameRequestDialog(pRequestContent);

            while (bWaitingOnCallback)
            {
                yield return null;
            }

            FacebookManager.gameDialogSucceededEvent -= del_dialogSuccessful;
            FacebookManager.gameDialogFailedEvent -= del_dialogFailed;
        }

        public void GetFriends(FriendsCallback callback)
        {
            if (LoggedIn)
            {
                m_funcFriendsCallback = callback;
                Facebook.instance.graphRequest("https://graph.facebook.com/v2.5/me/friends?fields=id,first_name", HTTPVerb.GET, GetFriendsHandler);
            }
            else
            {
                // Without a login the callback runs at once with an empty array and a
                // UserNotLoggedIn error; no Graph request is made.
                callback(new SocialServiceFriend[0], new SocialServiceError(SocialRequestFailureCode.UserNotLoggedIn, "User not logged in!"));
            }
        }

        public IEnumerator GetAuthData(UserAuthIdData pData)
        {
            // With a null or empty token pData is left unchanged.
            if(m_strAccessToken != null && m_strAccessToken.Length > 0 )
            {
                var pFacebookData = new UserAuthIdData.Types.FacebookData();
                pFacebookData.AccessToken = m_strAccessToken;

                pData.Type = UserAuthIdData.Types.Type.facebook;
                // The token travels as the serialized bytes of a FacebookData protobuf message.
                pData.Data = pFacebookData.ToByteString();
                pData.SocialName = m_strUserName;
            }
            yield break;
        }

        public IEnumerator GetProfilePicture(string strServiceId, ProfileTextureCallback funcTextureCallback)
        {
            bool bWaitingOnCallback = true;

            string strUrl = null;
            // redirect=false makes Graph return JSON holding data.url rather than the image
            // itself; the size is fixed at 64 by 64.
            Facebook.instance.graphRequest(string.Format("https://graph.facebook.com/v2.5/{0}/picture?width=64&height=64&redirect=false", strServiceId), HTTPVerb.GET, (string strResult, object jsonData) =>
            {
                if (string.IsNullOrEmpty(strResult))
                {
                    var dct_Data = jsonData as Dictionary<string, object>;
                    var dct_Image = dct_Data["data"] as Dictionary<string, object>;
                    strUrl = dct_Image["url"] as string;

                    bWaitingOnCallback = false;
                }
                else
                {
                    // On a Graph error the caller gets null id and texture with the error, and
                    // strUrl stays null so no download follows.
                    funcTextureCallback(null, null, new SocialServiceError(SocialRequestFailureCode.SocialServiceError, strResult));

                    bWaitingOnCallback = false;
                }
            });

            while (bWaitingOnCallback)
            {
                yield return null;
            }

            if(strUrl != null)
            {
                WWW www = new WWW(strUrl);
                // Yielding on the WWW object waits until the download finishes before the texture
                // is read and passed on with the service id.
                yield return www;

                funcTextureCallback(strServiceId, www.texture, null);
            }
        }

        private void GetFriendsHandler(string error, object result)
        {
            if (string.IsNullOrEmpty(error))
            {
                var dct_Data = result as Dictionary<string, object>;
                // The Graph response holds friends as a list of dictionaries under data, one per
                // friend.
                var lst_Friends = dct_Data["data"] as List<object>;

                int iCount = lst_Friends.Count;

                FacebookSocialServiceFriend[] arr_FriendResults = new FacebookSocialServiceFriend[iCount];

                for (int i = 0; i < iCount; ++i)
                {
                    var pNewFriend = new FacebookSocialServiceFriend(lst_Friends[i] as Dictionary<string, object>);
                    arr_FriendResults[i] = pNewFriend;
                }

                m_funcFriendsCallback(arr_FriendResults, null);
                
                arr_FriendResults = null;
            }
            else
            {
                m_funcFriendsCallback(new SocialServiceFriend[0], new SocialServiceError(SocialRequestFailureCode.SocialServiceError, error));
            }

            // Cleared after either branch, so each GetFriends call gets exactly one callback.
            m_funcFriendsCallback = null;
        }

        #endregion PUBLIC

        #region INTERNAL CLASSES
        /// <summary>
        /// Builds a friend from one Graph entry, reading the same first_name and id keys requested
        /// in GetFriends.
        /// </summary>
        class FacebookSocialServiceFriend : SocialServiceFriend
        {
            public FacebookSocialServiceFriend(Dictionary<string, object> dct_FriendData)
            {
                m_strName = dct_FriendData["first_name"] as string;
                m_eServiceEnum = SocialServiceType.Facebook;
                m_strServiceId = dct_FriendData["id"] as string;
            }
        }
        #endregion INTERNAL CLASSES
    }
}
