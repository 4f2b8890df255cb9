using UnityEngine;
using System.Collections.Generic;
using System;
using RALREVAN;
using RALREVAN.Social;
using RALREVAN.Util;
using System.Linq;
using static RALREVAN.ServerCommunication;

namespace RALREVAN
{
	public class LeaderboardData
	{
		#region Properties
		private List<LeaderboardEntryData> m_lst_pEntries = new List<LeaderboardEntryData>();
		public List<LeaderboardEntryData> Entries
		{
			get
			{
				return m_lst_pEntries;
			}//get
		}//Entries
		#endregion //Properties

		#region Interface
		/// <summary>
		/// Adds the user or updates their existing entry, then re-sorts so the list stays in
		/// ascending score order after every call.
		/// </summary>
		public void SetData(UserId? pUniqueID, string strDisplayName, long lScore)
		{
			//Iterate over the entries, first to see if we have this user in the list already
			foreach( LeaderboardEntryData pData in m_lst_pEntries )
			{
				// Nullable equality, so a null ID matches only another null ID, which is the local
				// player entry.
				if( pData.UniqueID == pUniqueID )
				{
					//This is the data.
					//Update the values with the new data.
					pData.DisplayName = strDisplayName;
					pData.Score = lScore;

					//re-sort the list
					m_lst_pEntries.Sort();

					//we are done.
					return;
				}//if this is the user we are looking for
			}//loop through data

			//It wasn't already present in the entries list, so we need to create it and add it
			LeaderboardEntryData pNewData = new LeaderboardEntryData();
			pNewData.UniqueID = pUniqueID;
			pNewData.DisplayName = strDisplayName;
			pNewData.Score = lScore;
			
			//Add it to the list
			m_lst_pEntries.Add(pNewData);
			
			//re-sort the list
			m_lst_pEntries.Sort();
		}//SetData

        /// <summary>
        /// Same as the shorter overload but also stores the social service fields, so later
        /// leaderboard loads can match profile pictures.
        /// </summary>
        public void SetData( UserId? pUniqueID, string strDisplayName, long lScore, SocialServiceType eSocialServiceType, string strSocialServiceId )
        {
            //Iterate over the entries, first to see if we have this user in the list already
            foreach ( LeaderboardEntryData pData in m_lst_pEntries )
            {
                if ( pData.UniqueID == pUniqueID )
                {
                    //This is the data.
                    //Update the values with the new data.
                    pData.DisplayName = strDisplayName;
                    pData.Score = lScore;
                    pData.SocialServiceType = eSocialServiceType;
                    pData.SocialServiceId = strSocialServiceId;

                    //re-sort the list
                    m_lst_pEntries.Sort();

                    //we are done.
                    return;
                }//if this is the user we are looking for
            }//loop through data

            //It wasn't already present in the entries list, so we need to create it and add it
            LeaderboardEntryData pNewData = new LeaderboardEntryData();
            pNewData.UniqueID = pUniqueID;
            pNewData.DisplayName = strDisplayName;
            pNewData.Score = lScore;
            pNewData.SocialServiceType = eSocialServiceType;
            pNewData.SocialServiceId = strSocialServiceId;

            //Add it to the list
            m_lst_pEntries.Add( pNewData );

            //re-sort the list
            m_lst_pEntries.Sort();
        }//SetData
		
		/// <summary>
		/// Given a user, returns the rank of that user.  -1 is returned if the user is not found.
		/// </summary>
		public int GetRankForUser(UserId? pUniqueID)
		{
			//The list is sorted from lowest to highest, so the last entry is rank #1.
			long lRank = m_lst_pEntries.Count;
			
			//Iterate over the entries
			for( int iEntry = 0; iEntry < m_lst_pEntries.Count; iEntry++ )
			{
				// Example: with 5 entries, index 4 (the highest score) gives rank 5 - 4 = 1 and
				// index 0 gives rank 5.
				LeaderboardEntryData pData = m_lst_pEntries[iEntry];
				
				if( pData.UniqueID == pUniqueID )
				{
					//This is the data we are looking for
					return (int)(lRank - iEntry);
				}//if this is the score
			}//loop through entries
			
			//failed to find it in the list
			return -1;
		}//GetRankForUser
		#endregion //Interface
	}//LeaderboardData
	
	public class LeaderboardEntryData : IComparable
	{
		#region Properties
		public UserId? UniqueID;
		public string DisplayName;
		public long Score;

        //For the local player, this is going to be whatever they're using most recently.
        //For other players, we need to update this every time we get a leaderboard to match up profile pictures
        public SocialServiceType SocialServiceType;
        public string SocialServiceId;
        #endregion //Properties

        #region Interface
        /// <summary>
        /// Orders by ascending score, so after Sort the highest score is last and GetRankForUser
        /// counts rank from the end.
        /// </summary>
        public int CompareTo(System.Object pOther )
		{
			//Check if we are comparing apples to apples
			LeaderboardEntryData pOtherEntryData = pOther as LeaderboardEntryData;
			if( pOtherEntryData != null )
			{
				//Do the actual comparison
				int iCompareResult = Score.CompareTo(pOtherEntryData.Score);
				
				//Tie break... put the local player at the top
				if( iCompareResult == 0 )
				{
					// On a tied score the local player sorts after the other entry, which gives
					// the local player the better rank.
					if( IsSelfUser() )
					{
						return 1;
					}//if we are the one that is the local player
					else if( pOtherEntryData.IsSelfUser() )
					{
						return -1;
					}//if they are the one that is the local player
					else
					{
						return 0;
					}//if neither
				}//if the compare was equal
				else
				{
					return iCompareResult;
				}//if the compare was not equal
			}//if the other object is a LeaderboardEntryData
			else
			{
				// Any object that is not an entry, including null, sorts before this one.
				return -1;
			}//if it is not of the correct type
		}//CompareTo	
		
		public bool IsSelfUser()
		{
			// An entry with no ID is treated as the local player, so only one entry should be left
			// without an ID.
			return !UniqueID.HasValue;
		}//IsSelfUser
		#endregion //Interface
	}//LeaderboardEntryData
}//RALREVAN
