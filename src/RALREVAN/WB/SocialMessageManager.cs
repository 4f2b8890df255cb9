/*
 * Keeps the player's inbox and the messages table, which gives each message context its texts and
 * sending priority. Messages arrive from a server fetch or a sent-message broadcast through
 * ReceiveMessages, which adds the new ones, requests a save and then deletes them on the server;
 * scripts add and remove local messages directly. Every change goes through OnMessagesChanged,
 * which requests a save and fires a hook only when the inbox passes between having unread messages
 * and having none. Senders are told apart by their id: a marker first byte means a named special
 * sender, and any other id is a player.
 */
namespace RALREVAN.WB
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using Google.Protobuf;
    using Ralrevan.Gameserver.Base.Proto;
    using static RALREVAN.ServerCommunication;

    /// <summary>
    /// The player's inbox. Messages fetched from the server are kept in the save and deleted on
    /// the server; local messages come from scripts. Each message names a context of the
    /// messages table, which gives its texts and the priority it is sent with.
    /// </summary>
    public class SocialMessageManager : GameComponent
    {
        /// <summary>
        /// One row of the messages table.
        /// </summary>
        public class MessageContextData
        {
            public string Context;
            public string TitleKey;
            public string ShortMessageKey;
            public string LongMessageKey;
            public string MessageType;
            public uint PriorityWhenSending;

            /// <summary>
            /// Each field reads the column of the same title; the priority is read as an int and
            /// cast to unsigned.
            /// </summary>
            public MessageContextData(Dictionary<string, string> properties)
            {
                Context = properties.GetString("Context");
                TitleKey = properties.GetString("Title Key");
                ShortMessageKey = properties.GetString("Short Message Key");
                LongMessageKey = properties.GetString("Long Message Key");
                MessageType = properties.GetString("Message Type");
                PriorityWhenSending = (uint)properties.GetInt("Priority When Sending");
            }
        }

        /// <summary>
        /// Senders that are not players carry this first byte in their id, followed by their
        /// name.
        /// </summary>
        private const byte sc_bySpecialSenderMarker = 0xFF;
        /// <summary>
        /// The special sender name that IsSenderTheNPC looks for.
        /// </summary>
        private const string sc_strNPCSender = "NPC";

        private static SocialMessageManager s_instance;

        /// <summary>
        /// Kept in arrival order; this is the same list that Messages hands out.
        /// </summary>
        private List<SocialMessage> m_lst_pMessages = new List<SocialMessage>();
        /// <summary>
        /// Maps a context name to its table row; filled by Initialize.
        /// </summary>
        private Dictionary<string, MessageContextData> m_dct_strContext_to_pContextData = new Dictionary<string, MessageContextData>();
        /// <summary>
        /// The unread state at the last change, so OnMessagesChanged can tell a transition from a
        /// repeat.
        /// </summary>
        private bool m_bHasUnreadMessages;

        public SocialMessageManager()
        {
            s_instance = this;
        }

        ~SocialMessageManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public static SocialMessageManager Get
        {
            get { return s_instance; }
        }

        public List<SocialMessage> Messages
        {
            get { return m_lst_pMessages; }
        }

        public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Messages)
        {
            // Without a Default sheet the table stays empty, and GetMessageContext finds no row
            // for any context.
            if (dct_lst_Messages == null || !dct_lst_Messages.ContainsKey("Default"))
                return;

            foreach (Dictionary<string, string> properties in dct_lst_Messages["Default"])
            {
                MessageContextData pContextData = new MessageContextData(properties);
                // A later row with the same context replaces the earlier one.
                m_dct_strContext_to_pContextData[pContextData.Context] = pContextData;
            }
        }

        public void DestroyAllMessages()
        {
            m_lst_pMessages.Clear();
            // Resets the unread flag directly, without calling the transition hooks or requesting
            // a save.
            m_bHasUnreadMessages = false;
        }

        #region Save Data
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            SocialMessageManager_WorldBuilderData pData = pMessage as SocialMessageManager_WorldBuilderData;
            foreach (SocialMessage pSocialMessage in m_lst_pMessages)
            {
                // Each message writes its own data in the same mode.
                pData.Messages.Add(pSocialMessage.WriteData(iMode));
            }
        }

        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            SocialMessageManager_WorldBuilderData pData = pMessage as SocialMessageManager_WorldBuilderData;
            m_lst_pMessages.Clear();
            foreach (SocialMessage_WorldBuilderData pMessageData in pData.Messages)
            {
                m_lst_pMessages.Add(new SocialMessage(iMode, pMessageData));
            }
            // The unread flag is set from the loaded messages without firing the transition hooks.
            m_bHasUnreadMessages = CountUnreadMessages() > 0;
        }
        #endregion

        #region Messages
        public MessageContextData GetMessageContext(SocialMessage.MessageData pMessageData)
        {
            MessageContextData pContextData;
            // A message without a context, or with one missing from the table, falls back to the
            // row named Default.
            if (pMessageData.MessageContext != null && m_dct_strContext_to_pContextData.TryGetValue(pMessageData.MessageContext, out pContextData))
                return pContextData;

            return m_dct_strContext_to_pContextData.TryGetValueOrReturnDefault("Default");
        }

        public SocialMessage.MessageData CreateSocialMessageData(string strMessageContext, string strResourceString = null)
        {
            SocialMessage.MessageData pMessageData = new SocialMessage.MessageData();
            pMessageData.MessageContext = strMessageContext;
            pMessageData.ResourceString = strResourceString;
            // The sender's own world name travels with the message; for player senders it is what
            // GetDisplayName shows.
            pMessageData.WorldName = IdentityManager.Get.WorldName;
            return pMessageData;
        }

        /// <summary>
        /// Sends with the context's priority unless a priority is given.
        /// </summary>
        public IEnumerator SendMessage(SocialMessage.MessageData pMessageData, UserId pUserId, uint iPriority = 0)
        {
            // 0 means no priority was given, so the priority of the context's row is used.
            if (iPriority == 0)
                iPriority = GetMessageContext(pMessageData).PriorityWhenSending;

            GenericResponse pResponse = new GenericResponse();
            // Sent to a single user. Nothing is added to this inbox, and a failure only reaches
            // HandleError.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.SendMessage(new UserId[] { pUserId }, iPriority, pMessageData, pResponse)));
            if (pResponse.responseCode != 0)
                GameLogic.Get.HandleError(pResponse.message);
        }

        public void AddMessageLocally(SocialMessage pMessage)
        {
            m_lst_pMessages.Add(pMessage);
            OnMessagesChanged();
        }

        public void DeleteMessage(SocialMessage pMessage)
        {
            m_lst_pMessages.Remove(pMessage);
            OnMessagesChanged();
        }

        public void Notify_MessageRead(SocialMessage pMessage)
        {
            // The read state lives in the message itself; this only recounts unread messages and
            // requests a save.
            OnMessagesChanged();
        }

        /// <summary>
        /// Takes the messages waiting on the server into the inbox.
        /// </summary>
        public void FetchMessages()
        {
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(FetchMessagesImpl()));
        }

        public void OnMessageSent(Message pMessage)
        {
            // A single broadcast message takes the same path as a fetch, so one already in the
            // inbox is skipped.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ReceiveMessages(new List<Message>() { pMessage })));
        }

        /// <summary>
        /// Player senders may have renamed their worlds; their messages take the names known now.
        /// </summary>
        public void CheckSocialMessageWorldNames()
        {
            foreach (SocialMessage pMessage in m_lst_pMessages)
            {
                if (!IsSenderAPlayer(pMessage.SenderId))
                    continue;

                // Friends are searched first, then followers, then visitors.
                Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo pUserInfo = FindKnownUser(pMessage.SenderId.Value);
                // Only a known user whose name differs changes the message.
                if (pUserInfo != null && pUserInfo.Name != pMessage.GetMessageData().WorldName)
                    pMessage.SetMessageDataWorldName(pUserInfo.Name);
            }
        }
        #endregion

        #region Senders
        public ByteString GetSenderIdForSpecialSender(string strSpecialSenderID)
        {
            // The id is always UserId.length bytes long, and the bytes after the name stay zero.
            byte[] ary_byID = new byte[UserId.length];
            ary_byID[0] = sc_bySpecialSenderMarker;
            byte[] ary_byName = Encoding.UTF8.GetBytes(strSpecialSenderID);
            // Names too long for the id are cut to fit. Example: a 3-byte name fills the three
            // bytes after the marker, and the rest stays zero.
            System.Array.Copy(ary_byName, 0, ary_byID, 1, System.Math.Min(ary_byName.Length, ary_byID.Length - 1));
            return ByteString.CopyFrom(ary_byID);
        }

        public bool IsSenderAPlayer(UserId? pSenderId)
        {
            // A message with no sender counts as neither a player nor the NPC.
            return pSenderId.HasValue && GetSpecialSenderName(pSenderId.Value) == null;
        }

        public bool IsSenderTheNPC(UserId? pSenderId)
        {
            return pSenderId.HasValue && GetSpecialSenderName(pSenderId.Value) == sc_strNPCSender;
        }

        /// <summary>
        /// Players show the player picture; every special sender has its own picture.
        /// </summary>
        public string GetProfileAssetForSenderId(UserId? pSenderId)
        {
            string strSpecialSender = pSenderId.HasValue ? GetSpecialSenderName(pSenderId.Value) : null;
            // Example: a sender named NPC gets ProfilePicture_NPC, while a player or a missing
            // sender gets ProfilePicture_Player.
            return "ProfilePicture_" + (strSpecialSender ?? "Player");
        }

        public string GetDisplayName(SocialMessage pMessage)
        {
            // Special senders return null, leaving the caller to choose its own label.
            if (!IsSenderAPlayer(pMessage.SenderId))
                return null;

            return pMessage.GetMessageData().WorldName;
        }
        #endregion

        #region Unread transitions
        protected virtual void HandleTransitionToAtLeastOneUnreadMessage()
        {
        }

        protected virtual void HandleTransitionToNoUnreadMessages()
        {
        }
        #endregion

        #region Private
        private IEnumerator FetchMessagesImpl()
        {
            Response<GetMessageResponseData> pResponse = new Response<GetMessageResponseData>();
            // At most the tuned fetch limit of messages comes back per request.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.GetMessages(pResponse, (uint)JSONData.Get.Tuning_WB.SocialMessages.FetchLimit)));
            if (pResponse.responseCode != 0)
            {
                GameLogic.Get.HandleError(pResponse.message);
                yield break;
            }

            // The response's messages are copied into a list and go through the same path as a
            // broadcast.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ReceiveMessages(new List<Message>(pResponse.data.Messages))));
        }

        /// <summary>
        /// Keeps the messages in the inbox and the save, then removes them from the server.
        /// </summary>
        private IEnumerator ReceiveMessages(List<Message> lst_pMessages)
        {
            List<ByteString> lst_pMessageIDs = new List<ByteString>();
            foreach (Message pMessage in lst_pMessages)
            {
                // Messages already in the inbox are neither added again nor sent for deletion.
                if (m_lst_pMessages.Exists(pExisting => pExisting.MessageID == pMessage.UniqueId))
                    continue;

                m_lst_pMessages.Add(new SocialMessage(pMessage));
                lst_pMessageIDs.Add(pMessage.UniqueId);
            }

            // With nothing new there is no save, no unread check and no delete request.
            if (lst_pMessageIDs.Count == 0)
                yield break;

            // The new messages are in the inbox, and a save is requested before the server is
            // asked to delete them.
            OnMessagesChanged();

            GenericResponse pResponse = new GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.DeleteMessages(lst_pMessageIDs.ToArray(), pResponse)));
            // A failed delete is reported, and the messages stay in the inbox.
            if (pResponse.responseCode != 0)
                GameLogic.Get.HandleError(pResponse.message);
        }

        private void OnMessagesChanged()
        {
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Social);

            bool bHasUnreadMessages = CountUnreadMessages() > 0;
            // Example: going from 0 unread to 1 calls the at-least-one hook once, and a second
            // unread message calls nothing.
            if (bHasUnreadMessages && !m_bHasUnreadMessages)
                HandleTransitionToAtLeastOneUnreadMessage();
            else if (!bHasUnreadMessages && m_bHasUnreadMessages)
                HandleTransitionToNoUnreadMessages();

            m_bHasUnreadMessages = bHasUnreadMessages;
        }

        private int CountUnreadMessages()
        {
            return m_lst_pMessages.FindAll(pMessage => !pMessage.HasBeenRead()).Count;
        }

        private string GetSpecialSenderName(UserId pSenderId)
        {
            ByteString pID = pSenderId._id;
            // Any id whose first byte is not the marker belongs to a player.
            if (pID == null || pID.Length == 0 || pID[0] != sc_bySpecialSenderMarker)
                return null;

            // Skips the marker and drops the zero padding that GetSenderIdForSpecialSender added.
            return Encoding.UTF8.GetString(pID.ToByteArray(), 1, pID.Length - 1).TrimEnd('\0');
        }

        private Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo FindKnownUser(UserId pUserId)
        {
            foreach (List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo> lst_pUsers in new List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>[] { UserInfoCache.Get.Friends, UserInfoCache.Get.Followers, UserInfoCache.Get.Visitors })
            {
                if (lst_pUsers == null)
                    continue;

                // ByteString compares by content, so equal ids held in different instances match.
                Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo pUserInfo = lst_pUsers.Find(pUser => pUser.Id == pUserId._id);
                if (pUserInfo != null)
                    return pUserInfo;
            }
            return null;
        }
        #endregion
    }
}
