
/*
 * Holds the state of a user event tied to a building: expiration moment, participant count, friend
 * slots and whether it can be joined. Only the building ID and expiration moment pass through
 * WriteData and ReadData. A loaded instance therefore starts with zero participants, zero friend
 * slots and not joinable, the C# defaults for those fields.
 */
namespace RALREVAN.WB
{
   public class UserEventInfo
   {
      public UserEventInfo(int iBuildingID, int iMomentOfExpiration, int iNumParticipants, int iNumFriendSlotsRemaining, bool bJoinable)
      {
         m_iBuildingID = iBuildingID;

         m_iMomentOfExpiration = iMomentOfExpiration;
         m_iNumParticipants = iNumParticipants;
         // Max and remaining slots start equal; only ParticipantJoined lowers the remaining count,
         // so max keeps its starting value.
         m_iMaxFriendSlots = iNumFriendSlotsRemaining;
         m_iNumFriendSlotsRemaining = iNumFriendSlotsRemaining;
         m_bJoinable = bJoinable;
      }

      public UserEventInfo(UserEventInfo_WorldBuilderData pData)
      {
         ReadData(pData);
      }

      // Accessors /////////////////

      public int BuildingID
      {
         get { return m_iBuildingID; }
      }

      public int MomentOfExpiration
      {
         get { return m_iMomentOfExpiration; }
      }
      
      public int NumParticipants
      {
         get { return m_iNumParticipants; }
      }

      public int MaxFriendSlots 
      {
         get { return m_iMaxFriendSlots; }
      }

      public int NumFriendSlotsRemaining
      {
         get { return m_iNumFriendSlotsRemaining; }
      }

      public bool IsJoinable
      {
         get { return m_bJoinable; }
      }

      // Instance methods /////////////////

      public void ParticipantJoined(bool bIsFriend)
      {
         // Every join counts as a participant, but only friends take a slot; no lower bound
         // applies, so friend joins beyond the slots push the remaining count below zero.
         m_iNumParticipants++;
         if (bIsFriend)
         {
            m_iNumFriendSlotsRemaining--;
         }
      }

      public void SetJoinable(bool bJoinable)
      {
         m_bJoinable = bJoinable;
      }

      // Save methods /////////////////

      public UserEventInfo_WorldBuilderData WriteData()
      {
         UserEventInfo_WorldBuilderData pData = new UserEventInfo_WorldBuilderData();

         pData.BuildingID = m_iBuildingID;
         pData.MomentOfExpiration = m_iMomentOfExpiration;

         return pData;
      }

      // Init/Load methods /////////////////

      protected void ReadData(UserEventInfo_WorldBuilderData pData)
      {
         m_iBuildingID = pData.BuildingID;
         m_iMomentOfExpiration = pData.MomentOfExpiration;
      }

      // Fields /////////////////

      private int m_iBuildingID;
      private int m_iMomentOfExpiration;
      private int m_iNumParticipants;
      private int m_iNumFriendSlotsRemaining;
      private int m_iMaxFriendSlots;
      private bool m_bJoinable;
   }
}
