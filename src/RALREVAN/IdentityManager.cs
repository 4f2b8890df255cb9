/*
 * Holds the player's anonymous id as raw bytes and drives the login flows around it through server
 * and social-service coroutines. The id comes from one of two places. Initialize decodes it from a
 * base64 string, and CreateAnonymousPlayerId asks the server for a new user or, in offline mode,
 * uses a fixed one-byte placeholder. Login sends the stored id back to the server, and the
 * authenticator methods link or unlink a social-service identity for the current user.
 */
using Google.Protobuf;
using Ralrevan.Gameserver.Base.Proto;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using RALREVAN.Social;
using System.Collections;
using System.Collections.Generic;

namespace RALREVAN
{

// <summary>
//     // This class is to be used primarily after launch for identifying a user, but eventually can include sign-ins for other services.
//    // This gives the Game basic functions for creating a state that will let you re-communicate with a server.
// </summary>
    public class IdentityManager : GameComponent
    {
        #region Constructors

        public IdentityManager()
            : base()
        {
            s_instance = this;
        }

        ~IdentityManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion

        #region Accessors
        public static IdentityManager Get
        {
            get { return s_instance; }
        }

        /// <summary>
        /// True once any id is set, including the offline placeholder.
        /// </summary>
        public bool HasExistingPlayer
        {
            get { return m_anonymousPlayerId != null; }
        }

        /// <summary>For displaying the Anonymous ID of the User.</summary>
        public string DisplayAnonymousId
        {
            // Shows "null" when unset, a fixed label for the offline placeholder, and the base64
            // text otherwise.
            get
            {
                if(m_anonymousPlayerId == null)
                {
                    return "null";
                }
                else if(m_anonymousPlayerId == s_offlineAnonymousId)
                {
                    return "OfflinePlayerId";
                }
                else
                {
                    return m_anonymousPlayerId.ToBase64();
                }
            }
        }
        public string AnonymousIdString
        {
            // Initialize decodes this same base64 form back into the id bytes.
            get { return m_anonymousPlayerId != null ? m_anonymousPlayerId.ToBase64() : null; }
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Only a response code of 0 stores the returned id; on failure any previous id is kept,
        /// and the outcome is left in result for the caller.
        /// </summary>
        public IEnumerator CreateAnonymousPlayerId(ServerCommunication.Response<AuthData> result)
        {
            if (DebugOptions.Get.OfflineMode == true)
            {
                m_anonymousPlayerId = s_offlineAnonymousId;
                yield break;
            }
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                ServerCommunication.Get.LoginWithNewUser(result))
                );

            if (result.responseCode == 0)
            {
                m_anonymousPlayerId = result.data.AnonymousId;
            }
        }

        /// <summary>
        /// Sends the currently stored id, and the outcome is left in result for the caller.
        /// </summary>
        public IEnumerator Login(ServerCommunication.GenericResponse result)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                ServerCommunication.Get.LoginWithExistingUser(m_anonymousPlayerId, result)));
        }

        /// <summary>
        /// Does nothing for an unregistered service. After the service login, the server is asked
        /// to associate the service's auth data only when that data is non-empty and the login
        /// reports an updated cached id or name; a failed association is passed to the error
        /// handler.
        /// </summary>
        public virtual IEnumerator LoginToAuthenticator(SocialServiceType service, SocialResult pResult)
        {
            if (SocialServiceManager.Get.IsServiceRegistered(service) == false)
            {
                yield break;
            }

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                SocialServiceManager.Get.LoginToService(service, pResult)
                ));

            UserAuthIdData authIdData = new UserAuthIdData();
            yield return RALREVANEngine.Get.StartCoroutine(SocialServiceManager.Get.GetServiceAuthData(service, authIdData));
            if (authIdData.Data.IsEmpty == false
                && pResult.CachedIDOrNameWasUpdated == true)
            {
                ServerCommunication.Response<DuplicateUserData> result = new ServerCommunication.Response<DuplicateUserData>();
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                    ServerCommunication.Get.AssociateUser(authIdData, result))
                    );

                if (result.responseCode != 0)
                {
                    GameLogic.Get.HandleError(result.message);
                    yield break;
                }
            }
        }

        public IEnumerator LogoutOfAuthenticator(SocialServiceType service)
        {
            // Unlinking sends an association that carries only the service type and no auth data.
            // The local service logout runs only if the server accepts it, so a server error
            // leaves the user logged in to the service.
            ServerCommunication.Response<DuplicateUserData> result = new ServerCommunication.Response<DuplicateUserData>();
            UserAuthIdData authIdData = new UserAuthIdData();
            authIdData.Type = SocialServiceManager.GetSocialServiceType(service);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                ServerCommunication.Get.AssociateUser(authIdData, result))
                );
            if (result.responseCode != 0)
            {
                GameLogic.Get.HandleError(result.message);
                yield break;
            }

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
                SocialServiceManager.Get.LogoutOfService(service)));
        }

        public void AddAuthenticator(ISocialService pAuthenticator)
        {
            m_lst_pAuthenticators.Add(pAuthenticator);
        }
        #endregion

        #region Public Data
        public void Initialize(string anonymousPlayerId)
        {
            // A null string leaves no player set; otherwise the base64 text is decoded into the id
            // bytes.
            m_anonymousPlayerId = anonymousPlayerId != null ? ByteString.FromBase64(anonymousPlayerId) : null;
        }
        #endregion        

        #region Private Data
        private static IdentityManager s_instance = null;
        /// <summary>
        /// Placeholder id used in offline mode, which DisplayAnonymousId checks for.
        /// </summary>
        private static readonly ByteString s_offlineAnonymousId = ByteString.CopyFrom(new byte[1]);

        private ByteString m_anonymousPlayerId;

        private List<ISocialService> m_lst_pAuthenticators = new List<ISocialService>();
        #endregion
    }
}
