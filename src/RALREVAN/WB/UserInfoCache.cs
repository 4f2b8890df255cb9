/*
 * Caches user records fetched from the game server: friends merged with favorites, followers,
 * visitors and recent helpers, plus a locally built NPC entry. Each fetch is a coroutine that
 * waits on a tracked server request and fills its list only when the response code is 0.
 * Followers, visitors and helpers are refetched only once their next-update moment from
 * TimeManager has been reached. That moment moves forward only after a successful response, so a
 * failed request is tried again on the next call.
 */
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf.Collections;
using Google.Protobuf;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using RALREVAN.Social;
using UnityEngine;

using RALREVAN;

namespace RALREVAN.WB
{
	public class UserInfoCache : RALREVAN.UserInfoCache
	{
		private static UserInfoCache					s_instance;
		
		/// <summary>
		/// Built on the first GetNPCUserInfo call and reused afterwards.
		/// </summary>
		private Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo	m_pNPCInfo							= null;
		/// <summary>
		/// Moments at which each list may be refetched; each is set from tuning seconds after a
		/// successful fetch of that list.
		/// </summary>
		private int										m_iTimeNextFollowersUpdate;
		private int										m_iTimeNextVisitorsUpdate;
		private int										m_iTimeNextHelpersUpdate;

		private List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>				m_lst_pFollowersUserInfo			= new List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>();
		private List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>				m_lst_pVisitorsUserInfo				= new List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>();
		private List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>				m_lst_pHelpersUserInfo				= new List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>();
		
		public static new UserInfoCache					Get											{ get { return s_instance; } }
		
		public UserInfoCache()																				{ s_instance = this; }
		~UserInfoCache()																					{ if (ReferenceEquals(s_instance, this)) s_instance = null; }
		
		// Variables - Accessors //
		public List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>				Followers											{ get { return m_lst_pFollowersUserInfo; } }
		public List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>				Visitors											{ get { return m_lst_pVisitorsUserInfo; } }
		public List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>				Helpers												{ get { return m_lst_pHelpersUserInfo; } }

		// Functions - Fetching //
		public override IEnumerator					FetchFriends(bool bForce = false)
		{
			// A caller that arrives while a friends request is running waits frame by frame until
			// it finishes, then checks the refresh condition itself.
			while(m_bFriendRequestInProgress)		{ yield return null; }
			
			// bForce skips the time check.
			if(bForce ||
				TimeManager.Get.HasMomentBeenReached(m_iTimeNextFriendsUpdate))
			{
				m_bFriendRequestInProgress = true;
				StopAllTrackedCoroutines();
				// The base friends process runs to completion before favorites are requested.
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(BaseFriendsProcess()));
				
				RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfoList> result =
					new RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfoList>();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.GetFavorites(result)));
				
				if(result.responseCode == 0)
				{
					RepeatedField<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo> proto_pFavoriteResults = result.data.Users;
					
					int	iNumFavorites = proto_pFavoriteResults.Count;
					// The count is taken before the loop, so each favorite is compared only with
					// entries that were present before this merge. A favorite whose Id is already
					// listed is not added again.
					int iNumCurrent = m_lst_pFriendsUserInfo.Count;
					
					for(int iFavoriteIndex = 0; iFavoriteIndex < iNumFavorites; iFavoriteIndex++)
					{
						Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo pUserInfo = proto_pFavoriteResults[iFavoriteIndex];
						
						bool bAlreadyExists = false;
						for(int iFriendIndex = 0; iFriendIndex < iNumCurrent; iFriendIndex++)
						{
							if(pUserInfo.Id == m_lst_pFriendsUserInfo[iFriendIndex].Id)
							{
								bAlreadyExists = true;
								break;
							}
						}
						
						if(bAlreadyExists == false)
						{
							m_lst_pFriendsUserInfo.Add(pUserInfo);
						}
					}

					// The in-progress flag is cleared on both success and failure, so waiting
					// callers are released either way.
					m_bFriendRequestInProgress = false;
				}
				else
				{
					m_bFriendRequestInProgress = false;
				}
			}		
		}
		public IEnumerator							FetchFollowing()
		{
			TimeManager pTimeManager = TimeManager.Get;
			
			if(pTimeManager.HasMomentBeenReached(m_iTimeNextFollowersUpdate))
			{
				// StopAllTrackedCoroutines runs first, then the list is cleared before the
				// request. The list is therefore empty while the request runs, and it stays empty
				// if the request fails.
				StopAllTrackedCoroutines();
				m_lst_pFollowersUserInfo.Clear();
				
				RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfoList> result =
					new RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfoList>();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.GetFollowers(result)));
				
				if(result.responseCode == 0)
				{
					// Copies the response's repeated field into a List before filtering.
					List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo> lst_pResults = new List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>(result.data.Users);
					
					for(int i = 0; i < lst_pResults.Count; i++)
					{
						// Users who are also social-service friends are left out of the followers
						// list.
						if(IsSocialFriend(lst_pResults[i].Id) == false)
						{
							m_lst_pFollowersUserInfo.Add(lst_pResults[i]);
						}
					}
					
					// The next refresh moment is scheduled only on success.
					m_iTimeNextFollowersUpdate = pTimeManager.GetFutureMomentFromNow(JSONData.Get.Tuning_WB.UserInfoCache.SecondsBetweenFollowerUpdates);
				}
			}
		}
		public IEnumerator							FetchVisitors()
		{
			TimeManager pTimeManager = TimeManager.Get;
			
			if(pTimeManager.HasMomentBeenReached(m_iTimeNextVisitorsUpdate))
			{
				StopAllTrackedCoroutines();
				m_lst_pVisitorsUserInfo.Clear();
				
				RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.VisitorList> result =
					new RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.VisitorList>();
				// The number of visitors requested comes from the social menu data.
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.GetVisitors(result, JSONData.Get.Menus_WB.Social.NumVisitorsToFetch)));
				
				if(result.responseCode == 0)
				{
					RepeatedField<Ralrevan.Gameserver.Worldbuilder.Proto.VisitorList.Types.VisitorData> ary_pVisitors = result.data.Visitors;
					
					for(int i = 0; i < ary_pVisitors.Count; ++i)
					{
						Ralrevan.Gameserver.Worldbuilder.Proto.VisitorList.Types.VisitorData pVisitorData = ary_pVisitors[i];
						
						// Entries that are null or have an empty name are dropped.
						if(pVisitorData == null)									{ continue; }
						if(string.IsNullOrEmpty(pVisitorData.Name) == true)			{ continue; }
						
						// Each kept visitor becomes a UserInfo carrying only Id, Xp and Name, with
						// Tasks set to null, so visitors share the record type used by the other
						// lists.
						Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo pInfo = new Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo();
						pInfo.Id = pVisitorData.Id;
						pInfo.Xp = pVisitorData.Xp;
						pInfo.Name = pVisitorData.Name;
						pInfo.Tasks = null;
						
						m_lst_pVisitorsUserInfo.Add(pInfo);
					}
					
					m_iTimeNextVisitorsUpdate = pTimeManager.GetFutureMomentFromNow(JSONData.Get.Tuning_WB.UserInfoCache.SecondsBetweenVisitorUpdates);
				}
			}
		}
		public IEnumerator							FetchRecentHelpers()
		{
			TimeManager pTimeManager = TimeManager.Get;
			
			if(pTimeManager.HasMomentBeenReached(m_iTimeNextHelpersUpdate))
			{
				StopAllTrackedCoroutines();
				m_lst_pHelpersUserInfo.Clear();
				
				RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.VisitorList> result =
					new RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.VisitorList>();
				// Helpers use the same VisitorList response and the same filtering as visitors,
				// with their own count, list and timer.
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.GetHelpers(result, JSONData.Get.Menus_WB.Social.NumHelpersToFetch)));
				
				if(result.responseCode == 0)
				{
					RepeatedField<Ralrevan.Gameserver.Worldbuilder.Proto.VisitorList.Types.VisitorData> ary_pVisitors = result.data.Visitors;
					
					for(int i = 0; i < ary_pVisitors.Count; ++i)
					{
						Ralrevan.Gameserver.Worldbuilder.Proto.VisitorList.Types.VisitorData pVisitorData = ary_pVisitors[i];
						
						if(pVisitorData == null)									{ continue; }
						if(string.IsNullOrEmpty(pVisitorData.Name) == true)			{ continue; }
						
						Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo pInfo = new Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo();
						pInfo.Id = pVisitorData.Id;
						pInfo.Xp = pVisitorData.Xp;
						pInfo.Name = pVisitorData.Name;
						pInfo.Tasks = null;
						
						m_lst_pHelpersUserInfo.Add(pInfo);
					}
					
					m_iTimeNextHelpersUpdate = pTimeManager.GetFutureMomentFromNow(JSONData.Get.Tuning_WB.UserInfoCache.SecondsBetweenHelperUpdates);
				}
			}
		}
		public Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo	GetNPCUserInfo()
		{
			if(m_pNPCInfo == null)
			{
				// Xp and the localized name are read from NPC world data once; later calls return
				// this same object without reading the data again.
				m_pNPCInfo = new Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo();
				m_pNPCInfo.Xp = JSONData.Get.NPCWorld_WB.WorldXp;
				m_pNPCInfo.Name = JSONData.Get.NPCWorld_WB.TextKey_WorldName.LocalizeKey();
			}
			
			return m_pNPCInfo;
		}
		
		// Functions - Friends //
		public bool									IsSocialFriend(ByteString pUserId)
		{
			// Searches every social-service friend in turn and returns true on the first whose id
			// equals pUserId.
			HashSet<SocialServiceFriend> friends = SocialServiceManager.Get.GetAllSocialServiceFriends();
			foreach (SocialServiceFriend friend in friends) {
				if (friend.UserID._id == pUserId) {
					return true;
				}
			}
			return false;
		}
	}
};
