/*
 * Keeps one signed TCP session with the game server and runs every request through Unity
 * coroutines. Init RSA-encrypts an auth secret and keys an HMAC with it, then InitializeConnection
 * or Reconnect authenticates; ProtocolConnection frames, signs and sequences each message over a
 * NetworkConnection socket stream. Requests go through PerformWithRetry, which admits one at a
 * time in arrival order and retries socket and I/O failures for a limited time. MonitorConnection
 * reopens a dropped session every frame it can, and then replays the stored persistent requests.
 * Server pushes are decoded and dispatched to handlers that callers register per command byte.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Google.Protobuf;
using Ralrevan.Gameserver.Base.Proto;
using static RALREVAN.ServerCommunication;

namespace RALREVAN {
    /// <summary>
    /// Game component reached through the static Get accessor; its flags, ticket counters and
    /// tracked coroutines are shared by every request, so all calls are expected on the Unity main
    /// thread.
    /// </summary>
    public class ConnectionManager : GameComponent {

        /// <summary>
        /// Set by each constructor, so the most recently built instance is the one Get returns.
        /// </summary>
        private static ConnectionManager s_instance = null;
        public static ConnectionManager  Get {
            get {
                return s_instance;
            }
        }

        public ConnectionManager() {
            s_instance = this;
        }

        /// <summary>
        /// Clears the static reference only when it still points at this instance, so finalizing an
        /// older instance leaves a newer one in place.
        /// </summary>
        ~ConnectionManager() {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #region Constants
        /// <summary>
        /// Stamped into ApiVersion on each authentication request only, not on later requests.
        /// </summary>
        private const uint clientVersion = 6;
        /// <summary>
        /// Seconds PerformWithRetry keeps retrying socket or I/O failures, counted from the first
        /// attempt.
        /// </summary>
        private const float retryLength = 30;
        private const float timeBetweenRetries = 0.5f;
        /// <summary>
        /// Seconds allowed for each wait step: DNS, each connect, each write, each response, and
        /// DestroyW's wait for the reader.
        /// </summary>
        private const float requestTimeout = 30;
        /// <summary>
        /// Number of random bytes generated as the anonymous id for a new user.
        /// </summary>
        private const uint anonymousIdLength = 24;
        /// <summary>
        /// Response code to a reopen that means the session is gone; it leads to a full reload
        /// instead of a retry.
        /// </summary>
        private const int sessionExpiredResponseCode = 3;
        /// <summary>
        /// Command number the server sends to end this login; HandleRead turns it into an error
        /// that ends the read loop.
        /// </summary>
        private const uint preemptedCommand = 1;
        #endregion

        #region Private Members

        /// <summary>
        /// Current socket session, or null while disconnected; replaced on each connect attempt and
        /// cleared by Disconnect.
        /// </summary>
        private ProtocolConnection m_pConnection = null;
        /// <summary>
        /// Keyed with the raw, unencrypted auth bytes; it signs outgoing frames and checks incoming
        /// ones.
        /// </summary>
        private HMACSHA256 m_pHmac = null;
        /// <summary>
        /// The auth bytes RSA-encrypted for the server; sent as AnonymousId on authenticate,
        /// create-user and reopen. Null until the first Init.
        /// </summary>
        private ByteString m_pAuth = null;
        /// <summary>
        /// Session id from the last successful authentication; BackgroundReconnect sends it to
        /// reopen the same session.
        /// </summary>
        private ulong m_iSessionId = 0;
        /// <summary>
        /// True while PerformWithRetry is running an action; later callers queue behind it and
        /// MonitorConnection stays idle.
        /// </summary>
        private bool m_bRequestInProgress = false;
        /// <summary>
        /// Set only after a successful authentication and cleared by Shutdown; while false,
        /// SendRequest sends nothing and MonitorConnection does not reconnect.
        /// </summary>
        private bool m_bShouldBeConnected = false;
        private bool m_bPaused = false;
        private string m_strPlayerId = null;
        private string m_strUserId = null;
        /// <summary>
        /// Ticket being served now; a waiting PerformWithRetry proceeds only when its ticket equals
        /// this value.
        /// </summary>
        private uint m_iNext = 0;
        /// <summary>
        /// Next ticket to hand out. When it equals m_iNext, no caller is waiting.
        /// </summary>
        private uint m_iLast = 0;

        /// <summary>
        /// Persistent requests keyed by command byte, so adding the same command again replaces the
        /// earlier entry. Each entry is replayed after a background reconnect.
        /// </summary>
        private Dictionary<byte, Request> m_dct_iCommand_to_pRequest = new Dictionary<byte, Request>();
        private Dictionary<byte, Action<ByteString>> m_pPushHandlers = new Dictionary<byte, Action<ByteString>>();
        /// <summary>
        /// Owns every coroutine wrapped by TrackCoroutine, so Shutdown can stop them all at once.
        /// </summary>
        private CoroutineTrackerGroup m_pTrackerGroup = new CoroutineTrackerGroup();
        #endregion

        #region Init

        /// <summary>
        /// Reference box that lets an iterator return an exception to its caller, because C#
        /// iterators cannot take out or ref parameters.
        /// </summary>
        private class Out<T> {
            public T param;
        }

        public string PlayerId { get { return m_strPlayerId; } }
        public string UserId { get { return m_strUserId; } }

        /// <summary>
        /// The monitor starts only when m_pAuth is still null, so repeated Init calls never start a
        /// second monitor. The modulus comes from tuning data for the current server branch, and
        /// the true flag selects OAEP padding.
        /// </summary>
        private void Init(byte[] pAuth) {
            if(m_pAuth == null) {
                RALREVANEngine.Get.StartCoroutine(MonitorConnection());
            }
            m_pHmac = new HMACSHA256(pAuth);
            using(RSACryptoServiceProvider pCrypto = new RSACryptoServiceProvider()) {
                RSAParameters pParams = new RSAParameters();
                pParams.Modulus = Convert.FromBase64String(JSONData.Get.Tuning_Base.ServerURLs.Keys[JSONData.Get.Server.ServerBranch]);
                pParams.Exponent = new byte[] { 1, 0, 1 };
                pCrypto.ImportParameters(pParams);
                m_pAuth = ByteString.CopyFrom(pCrypto.Encrypt(pAuth, true));
            }
        }

        /// <summary>
        /// Init must run before Reconnect, because Reconnect sends m_pAuth and needs m_pHmac for
        /// signing.
        /// </summary>
        public IEnumerator InitializeConnection(byte[] pAuth, GenericResponse pResponse) {
            Init(pAuth);
            return Reconnect(pResponse);
        }

        /// <summary>
        /// New-user path: random bytes become the auth secret, and the encrypted form goes into
        /// pData. The caller receives the raw bytes in pResponse.data.AnonymousId, not the
        /// encrypted ones.
        /// </summary>
        public IEnumerator InitializeConnection(CreateUserData pData, Response<AuthData> pResponse) {
            byte[] anonId = new byte[anonymousIdLength];
            ProtocolConnection.RNG.GetBytes(anonId);
            Init(anonId);
            pData.AnonymousId = m_pAuth;

            Response<AuthResponseData> pRawResponse = new Response<AuthResponseData>();
            // The action builds a fresh ProtocolConnection on every attempt, so a retry never
            // reuses a socket that failed.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(PerformWithRetry((pException) => {
                m_pConnection = new ProtocolConnection(HandleCommand, m_pHmac);
                return m_pConnection.Connect(pData, pRawResponse, pException);
            }, false)));
            // Session id and ids are taken only on code 0; on any other code the flags stay unset
            // and only the code and message reach the caller.
            if (pRawResponse.responseCode == 0) {
                m_bShouldBeConnected = true;
                m_iSessionId = pRawResponse.data.SessionId;
                m_strPlayerId = Base64URL(pRawResponse.data.PlayerId);
                m_strUserId = Base64URL(pRawResponse.data.UserId);
            }
            pRawResponse.CopyTo(pResponse);

            // Replaces whatever data CopyTo copied, so the caller's data holds only the raw
            // anonymous id.
            pResponse.data = new AuthData();
            pResponse.data.AnonymousId = ByteString.CopyFrom(anonId);
        }

        /// <summary>
        /// Drops any current socket first, then authenticates with the stored encrypted auth. It
        /// applies the same result handling as new-user creation.
        /// </summary>
        public IEnumerator Reconnect(GenericResponse pResponse) {
            Disconnect();
            AuthData pAuthData = new AuthData();
            pAuthData.AnonymousId = m_pAuth;
            Response<AuthResponseData> pRawResponse = new Response<AuthResponseData>();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(PerformWithRetry((pException) => {
                m_pConnection = new ProtocolConnection(HandleCommand, m_pHmac);
                return m_pConnection.Connect(pAuthData, pRawResponse, pException);
            }, false)));
            if (pRawResponse.responseCode == 0) {
                m_bShouldBeConnected = true;
                m_iSessionId = pRawResponse.data.SessionId;
                m_strPlayerId = Base64URL(pRawResponse.data.PlayerId);
                m_strUserId = Base64URL(pRawResponse.data.UserId);
            }
            pRawResponse.CopyTo(pResponse);
        }
        #endregion

        #region Explicit Requests

        public IEnumerator SendRequest(Enum eCommand, BaseResponse pResponse) {
            return SendRequest(ProtocolConnection.MakeRequest(eCommand, null), pResponse);
        }

        public IEnumerator SendRequest(Enum eCommand, IMessage pData, BaseResponse pResponse) {
            return SendRequest(ProtocolConnection.MakeRequest(eCommand, pData), pResponse);
        }

        /// <summary>
        /// Reload when ForceReload is set. Otherwise reload only when not initializing, a resume
        /// threshold is configured, and the time since focus was lost is longer than that threshold
        /// parsed as days, hours, minutes and seconds.
        /// </summary>
        protected virtual IEnumerator ReloadOnRegainFocusAsNecessary() {
            bool bReload = false;
            if (GameLogic.Get.ForceReload) {
                bReload = true;
            }
            else if (!GameLogic.Get.IsInitializing && !String.IsNullOrEmpty(JSONData.Get.Tuning_Base.Time_HandleReloadOnAppResume)
                && TimeManager.Get.GetTimeSinceMoment(GameLogic.Get.MomentLostFocus, false) > RALREVAN.Util.Text.GetSecondsFromTimeText(JSONData.Get.Tuning_Base.Time_HandleReloadOnAppResume, RALREVAN.Util.Text.TimeFormat.D_H_M_S)) {
                bReload = true;
            }
            if (bReload) {
                TriggerReload();
            }
            yield break;
        }

        /// <summary>
        /// Shutdown runs first so the tracked coroutines and the socket are gone before the game
        /// restarts.
        /// </summary>
        protected void TriggerReload() {
            Shutdown();
            GameLogic.Get.ForceReload = false;
            GameLogic.Get.HandleReload(GameLogic.RestartReason.SuspendThenResume);
        }
        #endregion

        #region Sending Request

        /// <summary>
        /// Returns null instead of a coroutine when no session is established, so nothing is sent
        /// and pResponse is left untouched.
        /// </summary>
        private IEnumerator SendRequest(Request pRequest, BaseResponse pResponse) {
            if (!m_bShouldBeConnected) {
                return null;
            }
            return PerformWithRetry((pException) => {
                return RequestImpl(pRequest, pResponse, pException);
            }, true);
        }

        /// <summary>
        /// With no live connection, a stored reader error is reported as is, and PerformWithRetry
        /// decides whether to retry it. Only when there is no error does it reopen the session
        /// before sending.
        /// </summary>
        private IEnumerator RequestImpl(Request pRequest, BaseResponse pResponse, Out<Exception> pException) {
            if (m_pConnection == null || !m_pConnection.Connected) {
                pException.param = m_pConnection != null ? m_pConnection.GetError() : null;
                if (pException.param != null) {
                    yield break;
                }
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(BackgroundReconnect(pException)));
                if (pException.param != null) {
                    yield break;
                }
            }

            yield return RALREVANEngine.Get.StartCoroutine(m_pConnection.SendRequest(pRequest, pResponse, pException));
        }

        /// <summary>
        /// Reopens the existing session with the session id rather than authenticating again. A
        /// session-expired code leads to a full reload. On success, the persistent requests are
        /// sent again so the server state is restored.
        /// </summary>
        private IEnumerator BackgroundReconnect(Out<Exception> pException) {
            Disconnect();
            ReopenAuthData pAuthData = new ReopenAuthData();
            pAuthData.AnonymousId = m_pAuth;
            pAuthData.SessionId = m_iSessionId;
            m_pConnection = new ProtocolConnection(HandleCommand, m_pHmac);
            Response<ReopenResponseData> pRawResponse = new Response<ReopenResponseData>();
            yield return RALREVANEngine.Get.StartCoroutine(m_pConnection.Connect(pAuthData, pRawResponse, pException));
            if (pException.param != null) {
                yield break;
            }

            if (pRawResponse.responseCode == sessionExpiredResponseCode) {
                Shutdown();
                GameLogic.Get.HandleReload(GameLogic.RestartReason.BackgroundReconnect);
                yield break;
            }

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SendPersistentRequests(pException)));
        }

        private IEnumerator SendPersistentRequests(Out<Exception> pException) {
            // Takes a snapshot of the values first, because Add and RemovePersistentRequest can
            // change the dictionary during the yields below, and enumerating a changed Dictionary
            // throws.
            List<Request> lst_pRequests = new List<Request>(m_dct_iCommand_to_pRequest.Count);
            lst_pRequests.AddRange(m_dct_iCommand_to_pRequest.Values);

            foreach (Request pRequest in lst_pRequests) {
                // Each replay's response is discarded; only an exception stops the loop and is
                // passed up.
                GenericResponse pResponse = new GenericResponse();
                yield return RALREVANEngine.Get.StartCoroutine(m_pConnection.SendRequest(pRequest, pResponse, pException));
                if (pException.param != null) {
                    break;
                }
            }
        }
        #endregion

        #region Conditional Reconnect
        /// <summary>
        /// Runs once per frame for the life of the app and acts only when a session is expected,
        /// not paused and idle. GetError consumes the stored error. A null error or a socket or I/O
        /// error leads to a retried reopen; any other error shuts down and is reported.
        /// </summary>
        private IEnumerator MonitorConnection() {
            while (true) {
                if (m_bShouldBeConnected && !m_bPaused && !m_bRequestInProgress) {
                    if (m_pConnection == null || !m_pConnection.Connected) {
                        Exception pException = m_pConnection != null ? m_pConnection.GetError() : null;
                        if (pException == null || pException is IOException || pException is SocketException) {
                            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(PerformWithRetry(BackgroundReconnect, true)));
                        }
                        else {
                            Shutdown();
                            GameLogic.Get.HandleError(pException.ToString());
                        }
                    }
                }
                yield return null;
            }
        }
        #endregion

        #region Persistent Requests

        public IEnumerator AddPersistentRequest(Enum eCommand, BaseResponse pResponse) {
            return AddPersistentRequest(eCommand, null, pResponse);
        }

        /// <summary>
        /// The request is stored only after the server accepts it with code 0, so a failed add is
        /// never replayed.
        /// </summary>
        public IEnumerator AddPersistentRequest(Enum eCommand, IMessage pData, BaseResponse pResponse) {
            Request pRequest = ProtocolConnection.MakeRequest(eCommand, pData);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SendRequest(pRequest, pResponse)));
            if (pResponse.responseCode == 0) {
                m_dct_iCommand_to_pRequest[(byte)pRequest.Command] = pRequest;
            }
        }

        public IEnumerator RemovePersistentRequest(Enum eAddCommand, Enum eRemoveCommand, BaseResponse pResponse) {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RemovePersistentRequest(eAddCommand, eRemoveCommand, null, pResponse)));
        }

        /// <summary>
        /// Removed from the replay set before the remove command is sent, so it is not replayed
        /// even if that send fails. The add command's enum value must fit in a byte.
        /// </summary>
        public IEnumerator RemovePersistentRequest(Enum eAddCommand, Enum eRemoveCommand, IMessage pData, BaseResponse pResponse) {
            m_dct_iCommand_to_pRequest.Remove((byte)Convert.ChangeType(eAddCommand, typeof(byte)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SendRequest(ProtocolConnection.MakeRequest(eRemoveCommand, pData), pResponse)));
        }
        #endregion

        #region Go-unsolicited Data

        /// <summary>
        /// One handler per command byte; registering again replaces the earlier handler. The
        /// payload is parsed into a new T before the handler is called.
        /// </summary>
        public void ListenForCommand<T>(byte iCommand, Action<T> handler) where T : IMessage, new() {
            m_pPushHandlers[iCommand] = pBytes => { 
                T pMessage = new T(); 
                pMessage.MergeFrom(pBytes); 
                handler(pMessage); 
            };
        }

        public void StopListeningForCommand(byte iCommand) {
            m_pPushHandlers.Remove(iCommand);
        }
        #endregion

        #region Shutdown and Pause
        public override void OnApplicationQuit() {
            Shutdown();
        }

        /// <summary>
        /// On pause, the moment is recorded for the reload check, and the socket is dropped now if
        /// idle. Otherwise PerformWithRetry drops it when the queue empties. On resume, the reload
        /// check runs as a tracked coroutine.
        /// </summary>
        public void HandlePause(bool bPaused) {
            m_bPaused = bPaused;
            if (m_bPaused) {
                GameLogic.Get.MomentLostFocus = TimeManager.Get.GetCurrentMoment();
                if (!m_bRequestInProgress) {
                    Disconnect();
                }
            }
            else {
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ReloadOnRegainFocusAsNecessary()));
            }
        }
        #endregion

        #region Coroutine Tracking
        public IEnumerator TrackCoroutine(IEnumerator coroutine, String strContext = "") {
            return m_pTrackerGroup.TrackCoroutine(coroutine, strContext);
        }
        #endregion

        #region Utility
        /// <summary>
        /// Called by ProtocolConnection.HandleRead, which is a coroutine, so handlers run on the
        /// Unity main thread. The command is narrowed to a byte to match the registration keys.
        /// </summary>
        private void HandleCommand(uint iCommand, ByteString pData) {
            // A pushed command that has no registered handler is ignored.
            Action<ByteString> pHandler;
            if (m_pPushHandlers.TryGetValue((byte)iCommand, out pHandler)) {
                pHandler(pData);
            }
        }

        /// <summary>
        /// Clears both ticket counters along with the busy flag, so waiters queued under the old
        /// numbering are not left waiting for a ticket that will never be served. Tracked
        /// coroutines stop last.
        /// </summary>
        private void Shutdown() {
            m_bShouldBeConnected = false;
            m_bRequestInProgress = false;
            m_iNext = 0;
            m_iLast = 0;
            Disconnect();
            m_pTrackerGroup.StopAllTrackedCoroutines();
        }

        private void Disconnect() {
            RALREVANEngine.SafeDestroy(ref m_pConnection);
        }

        #endregion

        #region Retry
        /// <summary>
        /// Ticket queue example: while one request runs, A takes ticket 0 and B takes ticket 1, so
        /// m_iLast becomes 2. When the first request finishes, A matches m_iNext 0, raises m_iNext
        /// to 1 and sets the busy flag in the same frame, so B keeps waiting.
        /// </summary>
        private IEnumerator PerformWithRetry(Func<Out<Exception>, IEnumerator> action, bool bTrackAction) {

            // No attempt starts while paused, and pause time is not counted toward retryLength.
            while (m_bPaused) {
                yield return null;
            }

            if (m_bRequestInProgress) {
                uint iNum = m_iLast++;
                while (m_bRequestInProgress || iNum != m_iNext) {
                    yield return null;
                }
                ++m_iNext;
            }

            m_bRequestInProgress = true;
            Out<Exception> pException = new Out<Exception>();
            float fStartTime = Time.time;
            // Only SocketException and IOException are retried. Success or any other exception
            // ends the loop at once.
            while (true) {
                pException.param = null;
                if (bTrackAction) {
                    yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(action(pException)));
                }
                else {
                    yield return RALREVANEngine.Get.StartCoroutine(action(pException));
                }
                if (pException.param == null || !(pException.param is SocketException || pException.param is IOException)) {
                    break;
                }
                if (Time.time - fStartTime > retryLength) {
                    pException.param = pException.param ?? new Exception("Timed out waiting for connection");
                    break;
                }
                // Each retry drops the current socket and waits half a second, so the next attempt
                // starts from a new connection.
                Disconnect();
                yield return new WaitForSeconds(timeBetweenRetries);
            }
            m_bRequestInProgress = false;

            // A final failure is fatal to the session. On success while paused with no one queued,
            // the socket is closed the way HandlePause would have closed it.
            if (pException.param != null) {
                Shutdown();
                GameLogic.Get.HandleError(pException.param.ToString());
            }
            else if (m_bPaused && m_iLast == m_iNext) {
                Disconnect();
            }
        }
        #endregion

        #region Get String Data
        /// <summary>
        /// Turns standard Base64 into its URL form by swapping only the two symbol characters, so
        /// padding stays; for example "a+b/" becomes "a-b_".
        /// </summary>
        static private string Base64URL(ByteString pBytes) {
            return pBytes.ToBase64().Replace('+', '-').Replace('/', '_');
        }
        #endregion

        #region Protocol Connection

        /// <summary>
        /// One socket session. It signs outgoing requests, checks the HMAC and sequence of incoming
        /// frames, and keeps a single response slot, so only one request may be waiting on it at a
        /// time.
        /// </summary>
        private class ProtocolConnection : IDestroyable {
            
            /// <summary>
            /// Shared cryptographic random source for anonymous ids and initial sequence numbers.
            /// </summary>
            public static readonly RNGCryptoServiceProvider RNG = new RNGCryptoServiceProvider();
            
            private NetworkConnection m_pConnection;
            private Action<uint, ByteString> m_commandHandler;
            private ResponseData m_responseData;
            /// <summary>
            /// Set from the server's authentication reply and increased by one for each request
            /// sent.
            /// </summary>
            private uint m_iClientSequenceNumber;
            /// <summary>
            /// Expected sequence of the next server frame. It starts at the random value sent
            /// during authentication and increases for each valid frame.
            /// </summary>
            private uint m_iServerSequenceNumber;
            private HMACSHA256 m_pHmac;

            /// <summary>
            /// True until HandleRead or DestroyW destroys the socket and clears the field.
            /// </summary>
            public bool Connected {
                get {
                    return m_pConnection != null;
                }
            }

            /// <summary>
            /// Slot filled by HandleRead and emptied by SendRequest. Either a response or an error
            /// counts as a result.
            /// </summary>
            private struct ResponseData {
                public Response response;
                public Exception error;

                public bool Valid { get { return response != null || error != null; } }

                public void Reset() {
                    response = null;
                    error = null;
                }
            }

            public ProtocolConnection(Action<uint, ByteString> commandHandler, HMACSHA256 pHmac) {
                m_commandHandler = commandHandler;
                m_pHmac = pHmac;
            }

            /// <summary>
            /// Reading consumes the error: it is returned once, and later calls return null.
            /// </summary>
            public Exception GetError() {
                Exception pError = m_responseData.error;
                if (pError != null) {
                    m_responseData.Reset();
                }
                return pError;
            }

            /// <summary>
            /// Each connect overload sends a fresh random starting number for the server's frames.
            /// On success, it adopts the sequence the server chose for the client's requests.
            /// </summary>
            public IEnumerator Connect(AuthData pData, Response<AuthResponseData> pResponse, Out<Exception> pException) {
                pData.SequenceNumber = GenerateSequenceNumber();
                Request pRequest = MakeRequest(AuthCommands.authenticate, pData);
                yield return RALREVANEngine.Get.StartCoroutine(Connect(pRequest, pResponse, pException));
                if (pException.param == null && pResponse.responseCode == 0) {
                    m_iClientSequenceNumber = pResponse.data.SequenceNumber;
                }
            }

            public IEnumerator Connect(CreateUserData pData, Response<AuthResponseData> pResponse, Out<Exception> pException) {
                pData.SequenceNumber = GenerateSequenceNumber();
                Request pRequest = MakeRequest(AuthCommands.createUser, pData);
                yield return RALREVANEngine.Get.StartCoroutine(Connect(pRequest, pResponse, pException));
                if (pException.param == null && pResponse.responseCode == 0) {
                    m_iClientSequenceNumber = pResponse.data.SequenceNumber;
                }
            }

            public IEnumerator Connect(ReopenAuthData pData, Response<ReopenResponseData> pResponse, Out<Exception> pException) {
                pData.SequenceNumber = GenerateSequenceNumber();
                Request pRequest = MakeRequest(AuthCommands.reopen, pData);
                yield return RALREVANEngine.Get.StartCoroutine(Connect(pRequest, pResponse, pException));
                if (pException.param == null && pResponse.responseCode == 0) {
                    m_iClientSequenceNumber = pResponse.data.SequenceNumber;
                }
            }

            /// <summary>
            /// Opens the socket, then starts the reader before sending, so the authentication reply
            /// is caught. The reader is not tracked and runs until the socket ends.
            /// </summary>
            private IEnumerator Connect(Request pRequest, BaseResponse pResponse, Out<Exception> pException) {
                m_pConnection = new NetworkConnection();
                yield return RALREVANEngine.Get.StartCoroutine(m_pConnection.Connect(URLManager.Get.ApiHost, JSONData.Get.Tuning_Base.ServerURLs.ApiPort, pException));
                if (pException.param != null) {
                    yield break;
                }
                RALREVANEngine.Get.StartCoroutine(HandleRead());

                pRequest.ApiVersion = clientVersion;

                yield return RALREVANEngine.Get.StartCoroutine(SendRequest(pRequest, pResponse, pException));
            }

            public IEnumerator SendRequest(Request pRequest, BaseResponse pResponse, Out<Exception> pException) {
                if (m_pConnection == null) {
                    pException.param = new IOException("Connection closed before SendRequest");
                    yield break;
                }

                // Sequence is assigned before signing because it is part of the signed bytes; a
                // replayed persistent request is renumbered and signed again.
                pRequest.Sequence = m_iClientSequenceNumber++;
                pRequest.Signature = ByteString.CopyFrom(GenerateSignature(pRequest));

                WriteState pState = new WriteState(WriteRequest);
                NetworkConnection pStream = m_pConnection;
                // The blocking write runs on a thread-pool task so the frame is not stalled. The
                // coroutine polls the volatile flag, which FinishWrite sets after storing any
                // error.
                Task.Factory.StartNew(s => ((WriteState)s).action(pStream, pRequest), pState).ContinueWith(t => FinishWrite(t));
                float fStartTime = Time.time;
                while (!pState.complete && Time.time - fStartTime < requestTimeout) {
                    yield return null;
                }
                // A write error is replaced by the reader's error when there is one, since the
                // reader's error explains why the stream broke.
                pException.param = pState.complete ? pState.error : new IOException("Timed out sending request");
                if (pException.param != null) {
                    yield return RALREVANEngine.Get.StartCoroutine(DestroyW());
                    if (m_responseData.error != null) {
                        pException.param = m_responseData.error;
                    }
                    m_responseData.Reset();
                    yield break;
                }

                fStartTime = Time.time;
                // Waits up to requestTimeout for HandleRead to fill the slot.
                while (!m_responseData.Valid && Time.time - fStartTime < requestTimeout) {
                    yield return null;
                }
                pException.param = m_responseData.Valid ? m_responseData.error : new IOException("Timed out waiting for response");
                if (pException.param != null) {
                    yield return RALREVANEngine.Get.StartCoroutine(DestroyW());
                    if (m_responseData.error != null) {
                        pException.param = m_responseData.error;
                    }
                    m_responseData.Reset();
                    yield break;
                }
                pResponse.MergeFrom(m_responseData.response);
                m_responseData.Reset();
                // A negative server code becomes a plain Exception, which PerformWithRetry does
                // not retry.
                if (pResponse.responseCode < 0) {
                    pException.param = new Exception(pResponse.message);
                }
            }

            /// <summary>
            /// Waits until HandleRead's exit clears m_pConnection, or closes the connection after
            /// the request timeout. Destroy only half-closes the send side, so the reader sees
            /// end-of-stream and stops.
            /// </summary>
            public IEnumerator DestroyW() {
                Destroy();
                float fStartTime = Time.time;
                while (m_pConnection != null && Time.time - fStartTime < requestTimeout) {
                    yield return null;
                }
                RALREVANEngine.SafeDestroy(ref m_pConnection);
            }

            /// <summary>
            /// Clearing the handler stops pushes that are still in flight from being dispatched
            /// after teardown starts.
            /// </summary>
            public void Destroy() {
                m_commandHandler = null;
                if (m_pConnection != null) {
                    m_pConnection.Shutdown();
                }
            }

            /// <summary>
            /// Data is set only when a message is given; otherwise it stays empty, and signing
            /// handles an empty payload.
            /// </summary>
            public static Request MakeRequest(Enum eCommand, IMessage pData) {
                byte iCommand = (byte)Convert.ChangeType(eCommand, typeof(byte));
                Request pRequest = new Request();
                pRequest.Command = iCommand;
                if (pData != null) {
                    pRequest.Data = pData.ToByteString();
                }
                return pRequest;
            }

            /// <summary>
            /// Frame layout is a 3-byte little-endian length followed by the protobuf body. For
            /// example, a size of 300 is written as 0x2C, 0x01, 0x00. Sizes of 2^24 or more throw
            /// before anything is written.
            /// </summary>
            private static void WriteRequest(Stream pStream, Request pRequest) {
                CodedOutputStream pOut = new CodedOutputStream(pStream);
                uint iSize = (uint)pRequest.CalculateSize();
                if ((iSize >> 8 * 3) != 0) {
                    throw new Exception("Message size too big to serialize: " + iSize);
                }
                pOut.WriteRawTag((byte)iSize);
                pOut.WriteRawTag((byte)(iSize >> 8));
                pOut.WriteRawTag((byte)(iSize >> 16));
                pRequest.WriteTo(pOut);
                pOut.Flush();
            }

            /// <summary>
            /// Carries the write action and its outcome between the thread-pool task and the
            /// coroutine that polls it.
            /// </summary>
            private class WriteState {
                public Action<Stream, Request> action;
                public Exception error;
                public volatile bool complete;

                public WriteState(Action<Stream, Request> action) {
                    this.action = action;
                }
            }

            /// <summary>
            /// The continuation receives the finished task, whose AsyncState is the WriteState.
            /// GetResult rethrows the task's exception unwrapped so it can be stored as is.
            /// </summary>
            private static void FinishWrite(IAsyncResult pResult) {
                WriteState pState = (WriteState)pResult.AsyncState;
                try {
                    ((Task)pResult).GetAwaiter().GetResult();
                }
                catch (Exception e) {
                    pState.error = e;
                }
                pState.complete = true;
            }

            /// <summary>
            /// Reads one frame at a time on a background task. The loop ends when any error is
            /// stored or the socket closes, and the socket is then destroyed, which DestroyW waits
            /// for.
            /// </summary>
            private IEnumerator HandleRead() {
                while (m_pConnection != null && m_pConnection.Connected && m_responseData.error == null) {
                    ReadState pState = new ReadState(ReadRequestFromStream);
                    NetworkConnection pStream = m_pConnection;
                    Task.Factory.StartNew(s => ((ReadState)s).action(pStream), pState).ContinueWith(t => FinishRead(t));
                    while (!pState.complete) {
                        yield return null;
                    }
                    m_responseData.error = pState.error;
                    if (m_responseData.error != null) {
                        continue;
                    }
                    Request pRequest = pState.result;

                    // Frames with a bad signature or an unexpected sequence end the session
                    // without being acted on.
                    byte[] pSignature = GenerateSignature(pRequest);
                    if (!ConstantTimeCompare(pSignature, pRequest.Signature)) {
                        m_responseData.error = new IOException("Invalid signature");
                        continue;
                    }
                    if (pRequest.Sequence != m_iServerSequenceNumber) {
                        m_responseData.error = new Exception("Invalid sequence number");
                        continue;
                    }
                    ++m_iServerSequenceNumber;

                    // Command 0 fills the response slot for the pending request, and the preempted
                    // command ends the login. Every other command is a push sent to the handler.
                    switch (pRequest.Command) {
                        case 0:
                            m_responseData.response = new Response();
                            m_responseData.response.MergeFrom(pRequest.Data);
                            break;
                        case preemptedCommand:
                            m_responseData.error = new Exception("Login preempted");
                            break;
                        default:
                            if (m_commandHandler != null) {
                                m_commandHandler(pRequest.Command, pRequest.Data);
                            }
                            break;
                    }
                }
                RALREVANEngine.SafeDestroy(ref m_pConnection);
            }

            private class ReadState {
                public Func<Stream, Request> action;
                public Request result;
                public Exception error;
                public volatile bool complete;

                public ReadState(Func<Stream, Request> action) {
                    this.action = action;
                }
            }

            /// <summary>
            /// Reads exactly three length bytes and loops over short reads; a read of zero means
            /// the peer closed. For example, 0x2C 0x01 0x00 gives 300. The limited stream stops the
            /// protobuf parse at the frame end, and bytes left unread mean the body was cut short.
            /// </summary>
            private static Request ReadRequestFromStream(Stream stream) {
                byte[] pBytes = new byte[sizeof(uint)];
                int iByte = 0;
                int iNumBytes = pBytes.Length - 1;
                int iRead = 0;
                while (iRead < iNumBytes) {
                    int iBytesRead = stream.Read(pBytes, iByte + iRead, iNumBytes - iRead);
                    if (iBytesRead == 0) {
                        throw new IOException("Unexcepted end of stream");
                    }
                    iRead += iBytesRead;
                }
                uint iSize = (uint)pBytes[0] | ((uint)pBytes[1] << 8) | ((uint)pBytes[2] << 16);
                LimitedInputStream pLimitedStream = new LimitedInputStream(stream, (int)iSize);
                CodedInputStream pInput = new CodedInputStream(pLimitedStream);
                Request pRequest = new Request();
                pRequest.MergeFrom(pInput);
                if (pLimitedStream.Length > 0) {
                    throw new IOException("Received incomplete message from server");
                }
                return pRequest;
            }

            /// <summary>
            /// Same handoff as FinishWrite, but the task's Request result is stored as well.
            /// </summary>
            private static void FinishRead(IAsyncResult pResult) {
                ReadState pState = (ReadState)pResult.AsyncState;
                try {
                    pState.result = ((Task<Request>)pResult).GetAwaiter().GetResult();
                }
                catch (Exception e) {
                    pState.error = e;
                }
                pState.complete = true;
            }

            /// <summary>
            /// Signs the command as 4 little-endian bytes, then the payload, then the sequence as 4
            /// little-endian bytes. For example, command 5 with 3 data bytes and sequence 7 gives
            /// an 11-byte buffer: 05 00 00 00, d0 d1 d2, 07 00 00 00.
            /// </summary>
            private byte[] GenerateSignature(Request pRequest) {
                byte[] pBytes = new byte[sizeof(uint) + pRequest.Data.Length + sizeof(uint)];
                byte[] pMiddle = BitConverter.GetBytes(pRequest.Command);
                if (!BitConverter.IsLittleEndian) {
                    Array.Reverse(pMiddle);
                }
                Array.Copy(pMiddle, pBytes, pMiddle.Length);
                if (!pRequest.Data.IsEmpty) {
                    pRequest.Data.CopyTo(pBytes, pMiddle.Length);
                }
                pMiddle = BitConverter.GetBytes(pRequest.Sequence);
                if (!BitConverter.IsLittleEndian) {
                    Array.Reverse(pMiddle);
                }
                Array.Copy(pMiddle, 0, pBytes, pMiddle.Length + pRequest.Data.Length, pMiddle.Length);

                return m_pHmac.ComputeHash(pBytes);
            }

            /// <summary>
            /// Also stores the value as the expected server sequence, so the server's first frame
            /// must carry exactly this number.
            /// </summary>
            private uint GenerateSequenceNumber() {
                byte[] pBytes = new byte[4];
                RNG.GetBytes(pBytes);
                return m_iServerSequenceNumber = BitConverter.ToUInt32(pBytes, 0);
            }

            /// <summary>
            /// ORs the XOR of every byte pair, so the time taken does not depend on where the first
            /// difference is. Only a length mismatch returns early.
            /// </summary>
            private bool ConstantTimeCompare(byte[] a, ByteString b) {
                if (a.Length != b.Length) {
                    return false;
                }
                int iUniqueBytes = 0;
                for (int i = 0; i < a.Length; i++) {
                    iUniqueBytes |= a[i] ^ b[i];
                }
                return iUniqueBytes == 0;
            }
        }
        #endregion

        #region Network Connection
        /// <summary>
        /// Reads at most the given number of bytes from the stream beneath; Length is what is
        /// left of them.
        /// </summary>
        class LimitedInputStream : Stream {
            private Stream m_pStream;
            private int m_iBytesLeft;

            public LimitedInputStream(Stream pStream, int iSize) {
                m_pStream = pStream;
                m_iBytesLeft = iSize;
            }

            /// <summary>
            /// Each read is capped at the bytes left, so data belonging to the next frame is never
            /// consumed.
            /// </summary>
            public override int Read(byte[] pBuffer, int iOffset, int iCount) {
                // Nothing is asked of the stream beneath once the frame is read: a socket read of
                // no bytes waits for the next frame.
                if (m_iBytesLeft == 0) {
                    return 0;
                }
                int iRead = m_pStream.Read(pBuffer, iOffset, Math.Min(iCount, m_iBytesLeft));
                m_iBytesLeft -= iRead;
                return iRead;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            /// <summary>
            /// Reports the frame bytes not yet read; ReadRequestFromStream treats any value above
            /// zero after parsing as an incomplete frame.
            /// </summary>
            public override long Length { get { return m_iBytesLeft; } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long iOffset, SeekOrigin eOrigin) { throw new NotSupportedException(); }
            public override void SetLength(long iLength) { throw new NotSupportedException(); }
            public override void Write(byte[] pBuffer, int iOffset, int iCount) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Stream over a raw TCP socket. Connected turns false after a zero-byte receive or after
        /// Destroy.
        /// </summary>
        class NetworkConnection : Stream, IDestroyable {

            private Socket m_pSocket = null;
            private bool m_bDestroyed = false;
            private bool m_bConnected = true;

            public NetworkConnection() {
            }

            public bool Connected { get { return m_bConnected && !m_bDestroyed; } }

            /// <summary>
            /// DNS lookup and each connect run on async callbacks and are polled every frame, each
            /// with requestTimeout. Destroy aborts the wait. Addresses are tried in order: the
            /// first to connect becomes the socket, and each failed one is closed.
            /// </summary>
            public IEnumerator Connect(string strHost, ushort iPort, Out<Exception> pException) {
                DnsState pDnsState = new DnsState();
                try {
                    Dns.BeginGetHostAddresses(strHost, FinishDnsResolve, pDnsState);
                }
                catch (Exception e) {
                    pDnsState.error = e;
                    pDnsState.complete = true;
                }

                float fStartTime = Time.time;
                while (!pDnsState.complete && Time.time - fStartTime < requestTimeout) {
                    yield return null;
                    if (m_bDestroyed) {
                        pException.param = new Exception("Connection destroyed during DNS resolve");
                        yield break;
                    }
                }
                pException.param = pDnsState.complete ? pDnsState.error : new IOException("Timed out waiting for DNS response");
                if (pException.param != null) {
                    yield break;
                }

                for (int i = 0; i < pDnsState.addresses.Length; i++) {
                    pException.param = null;

                    IPAddress pAddress = pDnsState.addresses[i];
                    ConnectState pConnectState = new ConnectState();
                    try {
                        pConnectState.socket = new Socket(pAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        // Nagle is turned off so small frames go out at once, and sends time out
                        // after requestTimeout in milliseconds.
                        pConnectState.socket.NoDelay = true;
                        pConnectState.socket.SendTimeout = (int)(requestTimeout * 1000);
                        pConnectState.socket.BeginConnect(new IPEndPoint(pAddress, iPort), FinishConnect, pConnectState);
                    }
                    catch (Exception e) {
                        pConnectState.error = e;
                        pConnectState.complete = true;
                    }

                    fStartTime = Time.time;
                    while (!pConnectState.complete && Time.time - fStartTime < requestTimeout) {
                        yield return null;
                        if (m_bDestroyed) {
                            pException.param = new Exception("Connection destroyed during connect");
                            yield break;
                        }
                    }
                    pException.param = pConnectState.complete ? pConnectState.error : new IOException("Timed out waiting for connection");
                    if (pException.param == null) {
                        m_pSocket = pConnectState.socket;
                        break;
                    }
                    CloseSocket(pConnectState.socket);
                }
            }

            private class DnsState {
                public IPAddress[] addresses;
                public Exception error;
                public volatile bool complete;
            }

            private static void FinishDnsResolve(IAsyncResult pResult) {
                DnsState pState = (DnsState)pResult.AsyncState;
                try {
                    pState.addresses = Dns.EndGetHostAddresses(pResult);
                }
                catch (Exception e) {
                    pState.error = e;
                }
                pState.complete = true;
            }

            private class ConnectState {
                public Socket socket;
                public Exception error;
                public volatile bool complete;
            }

            private static void FinishConnect(IAsyncResult pResult) {
                ConnectState pState = (ConnectState)pResult.AsyncState;
                try {
                    pState.socket.EndConnect(pResult);
                }
                catch (Exception e) {
                    pState.error = e;
                }
                pState.complete = true;
            }

            /// <summary>
            /// Closes only the sending side, so the server sees end of stream while replies can
            /// still be read. A SocketException here is ignored.
            /// </summary>
            public void Shutdown() {
                if (m_pSocket != null && m_pSocket.Connected) {
                    try {
                        m_pSocket.Shutdown(SocketShutdown.Send);
                    }
                    catch (SocketException) {
                    }
                }
            }

            /// <summary>
            /// Closes both directions and clears the socket, so later Read and Write calls throw.
            /// </summary>
            public void Destroy() {
                m_bDestroyed = true;
                if (m_pSocket != null) {
                    CloseSocket(m_pSocket);
                    m_pSocket = null;
                }
            }

            /// <summary>
            /// After shutdown, a background task waits with no timeout until the socket is
            /// readable, which happens at end of stream, and only then closes it.
            /// </summary>
            private static void CloseSocket(Socket pSocket) {
                if (pSocket.Connected) {
                    try {
                        pSocket.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException) {
                    }
                }
                Func<int, SelectMode, bool> pPoll = pSocket.Poll;
                Task.Factory.StartNew(s => pPoll(-1, SelectMode.SelectRead), pPoll).ContinueWith(t => FinishClose(t));
            }

            /// <summary>
            /// The delegate's Target is the socket its Poll method is bound to, so it can be closed
            /// here. Poll errors are ignored so that Close always runs.
            /// </summary>
            private static void FinishClose(IAsyncResult pResult) {
                Func<int, SelectMode, bool> pPoll = (Func<int, SelectMode, bool>)pResult.AsyncState;
                try {
                    ((Task)pResult).GetAwaiter().GetResult();
                }
                catch (Exception) {
                }
                ((Socket)pPoll.Target).Close();
            }

            /// <summary>
            /// Blocking receive; a result of zero marks the peer as closed, which ends HandleRead's
            /// loop.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) {
                Socket pSocket = m_pSocket;
                if (pSocket == null) {
                    throw new Exception("Connection closed during read");
                }
                int iRead = pSocket.Receive(buffer, offset, count, SocketFlags.None);
                if (iRead == 0) {
                    m_bConnected = false;
                }
                return iRead;
            }

            /// <summary>
            /// Send may accept fewer bytes than asked for, so the loop keeps going until the whole
            /// span is written.
            /// </summary>
            public override void Write(byte[] data, int offset, int count) {
                Socket pSocket = m_pSocket;
                if (pSocket == null) {
                    throw new Exception("Connection closed during write");
                }
                int iSeen = 0;
                while (count-iSeen > 0) {
                    iSeen += pSocket.Send(data, offset + iSeen, count - iSeen, SocketFlags.None);
                }
            }

            public override void Flush() {
            }

            public override bool CanRead {
                get { return true; }
            }

            public override bool CanWrite {
                get { return true; }
            }

            public override bool CanSeek {
                get { return false; }
            }

            public override long Length {
                get { throw new NotSupportedException(); }
            }

            public override long Position {
                get {
                    throw new NotSupportedException();
                }
                set {
                    throw new NotSupportedException();
                }
            }

            public override long Seek(long offset, SeekOrigin origin) {
                throw new NotSupportedException();
            }

            public override void SetLength(long value) {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
