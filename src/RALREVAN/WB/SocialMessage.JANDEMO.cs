/*
 * Wraps one social message for the world builder. It is built in one of three ways: from a server
 * proto message whose JSON body becomes a MessageData, from saved WorldBuilder data, or locally
 * from a MessageData with a shared fixed id. WriteData turns it back into the save form, writing
 * null strings and a missing sender as empty values. The read and reward-claimed flags each change
 * only once, and each change asks the game saver to save the Social context. Marking a message
 * read also notifies the social message manager.
 */
using Google.Protobuf;
using Ralrevan.Gameserver.Base.Proto;
using static RALREVAN.ServerCommunication;
using RALREVAN.Util;
namespace RALREVAN.WB {
  public class SocialMessage {
    /// <summary>
    /// One id shared by every locally built message, so such messages cannot be told apart by
    /// MessageID.
    /// </summary>
    private static readonly ByteString s_localMessageId = ByteString.CopyFrom(new byte[12]);
    private ByteString m_pMessageID = null;
    private UserId? m_pSenderId = null;
    private uint m_iPriority = 0;
    public uint Priority => m_iPriority;
    public ByteString MessageID => m_pMessageID;
    public UserId? SenderId => m_pSenderId;
    private MessageData m_pMessageData = null;
#pragma warning disable CS0414
    private bool m_bRead = false;
    private bool m_bRewardClaimed = false;
#pragma warning restore CS0414
    /// <summary>
    /// On the server path the sender is converted without a validity check, and the read and
    /// claimed flags start false.
    /// </summary>
    public SocialMessage(Ralrevan.Gameserver.Base.Proto.Message message) {
      m_pMessageID = message.UniqueId;
      m_pSenderId = (UserId)message.SenderId;
      m_iPriority = message.Priority;
      m_pMessageData = JSON.DeserializeString<MessageData>(message.JsonString);
    }
    /// <summary>
    /// On the load path an invalid sender id leaves SenderId null, which WriteData later writes
    /// back as an empty id.
    /// </summary>
    public SocialMessage(int iMode, SocialMessage_WorldBuilderData pData) {
      m_pMessageID = pData.MessageID;
      if (UserId.IsValid(pData.SenderId)) {
        m_pSenderId = (UserId)pData.SenderId;
      }
      m_iPriority = pData.Priority;
      m_bRead = pData.HasBeenRead;
      m_bRewardClaimed = pData.HasRewardBeenClaimed;
      m_pMessageData = new MessageData();
      m_pMessageData.ResourceString = pData.ResourceString;
      m_pMessageData.MessageContext = pData.MessageContext;
      m_pMessageData.WorldName = pData.WorldName;
    }
    public SocialMessage(MessageData pMessageData, uint iPriority, ByteString senderId) {
      m_pMessageID = s_localMessageId;
      m_pSenderId = (UserId)senderId;
      m_iPriority = iPriority;
      m_bRead = false;
      m_bRewardClaimed = false;
      m_pMessageData = pMessageData;
    }
    public SocialMessage_WorldBuilderData WriteData(int iMode) {
      SocialMessage_WorldBuilderData pData = new SocialMessage_WorldBuilderData();
      pData.MessageID = m_pMessageID;
      // A null sender is written as an empty id rather than converted, matching the constructor that
      // leaves it unset.
      pData.SenderId = m_pSenderId == null ? ByteString.Empty : (ByteString)m_pSenderId.Value;
      pData.Priority = m_iPriority;
      pData.HasBeenRead = m_bRead;
      pData.HasRewardBeenClaimed = m_bRewardClaimed;
      pData.ResourceString = m_pMessageData.ResourceString ?? string.Empty;
      pData.MessageContext = m_pMessageData.MessageContext ?? string.Empty;
      pData.WorldName = m_pMessageData.WorldName ?? string.Empty;
      return pData;
    }
    /// <summary>
    /// Returns the live object, so changes made through it, such as SetMessageDataWorldName, show
    /// up in the next WriteData.
    /// </summary>
    public MessageData GetMessageData() {
      return m_pMessageData;
    }
    /// <summary>
    /// Repeat calls do nothing, so the save request and the manager notification happen once per
    /// message.
    /// </summary>
    public void MarkAsRead() {
      if (!m_bRead) {
        m_bRead = true;
        RequestSave();
        SocialMessageManager.Get.Notify_MessageRead(this);
      }
    }
    public bool HasBeenRead() {
      return m_bRead;
    }
    public void MarkRewardAsClaimed() {
      if (!m_bRewardClaimed) {
        m_bRewardClaimed = true;
        RequestSave();
      }
    }
    public bool HasRewardBeenClaimed() {
      return m_bRewardClaimed;
    }
    /// <summary>
    /// Unlike the flag setters, this does not request a save; the new name is only persisted by a
    /// later save.
    /// </summary>
    public void SetMessageDataWorldName(string strWorldName) {
      m_pMessageData.WorldName = strWorldName;
    }
    private void RequestSave() {
      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Social);
    }
    public class MessageData {
      public string ResourceString;
      public string MessageContext;
      public string WorldName;
    }
  }
}
