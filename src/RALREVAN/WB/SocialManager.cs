using System.Collections;
using System.Collections.Generic;
using Ralrevan;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using static RALREVAN.ServerCommunication;
using UnityEngine;

namespace RALREVAN.WB
{
	public class SocialManager : GameComponent, ICoroutineTrackable
	{
		// If we ever need to support multiple SocialManagers instantiated at different times (for unloading
		// reasons, "stateless" reasons, etc), we should make Get do some kind of active lookup of the 
		// SocialManager, and just do a nul check here for cleanup
		private static SocialManager s_instance = null;

		/// <summary>
		/// Maps each list type to the latest user list from its last finished query.
		/// </summary>
		private Dictionary<SocialType, List<UserInfo>> m_dct_eSocialType_to_pUsers = new Dictionary<SocialType, List<UserInfo>>();
		/// <summary>
		/// Holds the running or last query per type, so it can be stopped before a refresh.
		/// </summary>
		private Dictionary<SocialType, IEnumerator> m_dct_eSocialType_to_enumServerQueries = new Dictionary<SocialType, IEnumerator>();

		/// <summary>
		/// UserId lookup across all lists; entries are overwritten but never removed except by
		/// ForceClearCache.
		/// </summary>
		private Dictionary<UserId, UserInfo> m_dct_pUserId_to_pUserInfo = new Dictionary<UserId, UserInfo>();

		#region Enum Declarations

		public enum SocialType
		{
			Guestbook,
			Followers,
			Friends,
			RecentHelpers,
			Help,

			COUNT,
			LAST = Help
		}

		#endregion

		#region Singleton Management

		/// <summary>
		/// Accessor for static singleton instance
		/// </summary>
		public static SocialManager Get
		{
			get { return s_instance; }
		}

		/// <summary>
		/// Initializing our singleton instance
		/// </summary>
		public SocialManager()
		{
			// The last constructed instance becomes the singleton; the finalizer clears it
			// only when that instance is collected.
			s_instance = this;
		}

		/// <summary>
		/// Cleaning our singleton instance
		/// </summary>
		~SocialManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// First-time initialization of required member, state, etc.
		/// </summary>
		public void Initialize()
		{
			// Ok, let's build our SocialType => Query mapping
			for (int i = 0; i < (int)SocialType.COUNT; ++i)
			{
				SocialType eType = (SocialType)i;

				IEnumerator enumServerQuery = GetServerQuery( eType );

				// Add throws if Initialize runs twice without ForceClearCache, because each type
				// is already mapped.
				m_dct_eSocialType_to_enumServerQueries.Add( eType, enumServerQuery );

				RALREVANEngine.Get.StartCoroutine( enumServerQuery );
			}
		}

		/// <summary>
		/// Waits on a new server list, then calls function callback.
		/// </summary>
		public IEnumerator WaitForUpdatedList( SocialType eType, System.Action funcCompleted )
		{
			// Kill the old enum, if it's running
			IEnumerator pEnumerator = m_dct_eSocialType_to_enumServerQueries[eType];

			// The old query is stopped before its replacement is stored, so two queries for the
			// same type do not overwrite each other's results.
			RALREVANEngine.Get.SafeStopCoroutine( ref pEnumerator );

			// Generate new query
			pEnumerator = GetServerQuery( eType );

			// Store it in our mapping
			m_dct_eSocialType_to_enumServerQueries[eType] = pEnumerator;

			// Yielding the enumerator runs the new query nested inside this coroutine, so the
			// callback fires only after the list and UserId lookups are updated.
			yield return pEnumerator;

			funcCompleted();
		}

		/// <summary>
		/// Returns the current list, or null if none exists.
		/// </summary>
		public List<UserInfo> GetCurrentList( SocialType eType )
		{
			// Returns null if this type has not finished a query yet or the cache was cleared.
			List<UserInfo> lst_pUsers;
			m_dct_eSocialType_to_pUsers.TryGetValue( eType, out lst_pUsers );
			return lst_pUsers;
		}

		/// <summary>
		/// Forcibly clear the cached data, so that new data is fetched.
		/// </summary>
		public void ForceClearCache()
		{
			// Stopping the running queries first keeps them from repopulating the lists after they
			// are cleared.
			foreach( IEnumerator enumerator in m_dct_eSocialType_to_enumServerQueries.Values )
			{
				IEnumerator pEnumerator = enumerator;
				RALREVANEngine.Get.SafeStopCoroutine( ref pEnumerator );
			}

			// After this, WaitForUpdatedList throws for any type until Initialize is called again.
			m_dct_eSocialType_to_enumServerQueries.Clear();
			m_dct_eSocialType_to_pUsers.Clear();
			m_dct_pUserId_to_pUserInfo.Clear();
		}

		#endregion

		#region Server Queries

		// == Now for all of the various requery handlers.  Because they are small, we
		// have opted to make them inline here, instead of creating yet another layer of
		// wrapper classes and files for such a small amount of code.

		private IEnumerator RequeryGuestbook()
		{
			UserInfoCache pUserInfoCache = UserInfoCache.Get;
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( pUserInfoCache.FetchVisitors(), string.Empty ) );

			UpdateSocialType( SocialType.Guestbook );
		}

		private IEnumerator RequeryFollowers()
		{
			UserInfoCache pUserInfoCache = UserInfoCache.Get;
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( pUserInfoCache.FetchFollowing(), string.Empty ) );

			UpdateSocialType( SocialType.Followers );
		}

		private IEnumerator RequeryFriends()
		{
			UserInfoCache pUserInfoCache = UserInfoCache.Get;
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( pUserInfoCache.FetchFriends( false ), string.Empty ) );

			UpdateSocialType( SocialType.Friends );
		}

		private IEnumerator RequeryRecentHelpers()
		{
			UserInfoCache pUserInfoCache = UserInfoCache.Get;
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( pUserInfoCache.FetchRecentHelpers(), string.Empty ) );

			UpdateSocialType( SocialType.RecentHelpers );
		}

		private IEnumerator RequeryHelp()
		{
			UserInfoCache pUserInfoCache = UserInfoCache.Get;
			// Help reuses the friends fetch and filters it afterwards rather than using a separate
			// server call.
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( pUserInfoCache.FetchFriends( false ), string.Empty ) );

			UpdateSocialType( SocialType.Help );

			// Filter it so that it only contains users with tasks that aren't being helped
			List<UserInfo> lst_pHelp = m_dct_eSocialType_to_pUsers[SocialType.Help];
			List<UserInfo> lst_pFilteredHelp = new List<UserInfo>( lst_pHelp.Count );
			for( int i = 0 ; i < lst_pHelp.Count ; ++i )
			{
				UserInfo pUserInfo = lst_pHelp[i];
				// Users whose task list is null are dropped from the Help list.
				if( pUserInfo.Tasks.Tasks != null )
				{
					for( int iIndex = 0 ; iIndex < pUserInfo.Tasks.Tasks.Count ; ++iIndex )
					{
						// A user is kept once any one task has no helper; the break stops that
						// user from being added twice.
						if( pUserInfo.Tasks.Tasks[iIndex].HelperId.IsEmpty )
						{
							lst_pFilteredHelp.Add( pUserInfo );
							break;
						}
					}
				}
			}

			m_dct_eSocialType_to_pUsers[SocialType.Help] = lst_pFilteredHelp;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Updates the given SocialType list from the matching list in the user info cache,
		/// and then stores it along with the UserId lookups.
		/// </summary>
		private void UpdateSocialType( SocialType eType )
		{
			UserInfoCache pUserInfoCache = UserInfoCache.Get;

			List<UserInfo> lst_pUserInfo_from_list = null;

			// Figure out the property that the list in question is getting it's data from
			switch( eType )
			{
				case SocialType.Followers:
					lst_pUserInfo_from_list = pUserInfoCache.Followers;
					break;
				case SocialType.Friends:
					lst_pUserInfo_from_list = pUserInfoCache.Friends;
					// The NPC entry is inserted into the cache's own Friends list, so each friends
					// refresh adds another copy at index 0 unless that list is rebuilt by the
					// fetch.
					lst_pUserInfo_from_list.Insert( 0, pUserInfoCache.GetNPCUserInfo() );
					break;
				case SocialType.Guestbook:
					lst_pUserInfo_from_list = pUserInfoCache.Visitors;
					break;
				case SocialType.Help:
					// Help shares the Friends list object with the cache; RequeryHelp replaces
					// this entry with a new filtered list afterwards, so the shared list itself is
					// not filtered.
					lst_pUserInfo_from_list = pUserInfoCache.Friends;
					break;
				case SocialType.RecentHelpers:
					lst_pUserInfo_from_list = pUserInfoCache.Helpers;
					break;
				default:
					lst_pUserInfo_from_list = null;
					return;
			}

			// OK, we have the source from server data, let's cache it, and update it.
			List<UserInfo> lst_pUserInfo_to_list;
			// The new list replaces the old one rather than merging with it; entries from earlier
			// fetches are dropped.
			if( m_dct_eSocialType_to_pUsers.TryGetValue( eType, out lst_pUserInfo_to_list ) )
			{
				m_dct_eSocialType_to_pUsers[eType] = lst_pUserInfo_from_list;
			}
			else
			{
				m_dct_eSocialType_to_pUsers.Add( eType, lst_pUserInfo_from_list );
			}

			// Figure out the UserInfo lookups by UserId
			int iCount = lst_pUserInfo_from_list.Count;
			for( int i = 0 ; i < iCount ; ++i )
			{
				UserInfo pUserInfo = lst_pUserInfo_from_list[i];

				// Some UserInfo might come with "Empty" Id's these are for subsets of the regular
				// Followers/Friends/etc.  
				if( !pUserInfo.Id.IsEmpty )
				{
					UserInfo pUserInfo_from_dct;
					// A user seen in several lists keeps whichever UserInfo was stored last.
					if( m_dct_pUserId_to_pUserInfo.TryGetValue( (UserId)pUserInfo.Id, out pUserInfo_from_dct ) )
					{
						m_dct_pUserId_to_pUserInfo[(UserId)pUserInfo.Id] = pUserInfo;
					}
					else
					{
						m_dct_pUserId_to_pUserInfo.Add( (UserId)pUserInfo.Id, pUserInfo );
					}
				}
			}
		}

		private IEnumerator GetServerQuery( SocialType eType )
		{
			IEnumerator pEnum = null;
			switch( eType )
			{
				case SocialType.Guestbook:
					pEnum = TrackCoroutine( RequeryGuestbook(), string.Empty );
					break;
				case SocialType.Followers:
					pEnum = RequeryFollowers();
					break;
				case SocialType.Friends:
					pEnum = RequeryFriends();
					break;
				case SocialType.RecentHelpers:
					pEnum = RequeryRecentHelpers();
					break;
				case SocialType.Help:
					pEnum = RequeryHelp();
					break;
			}
			return pEnum;
		}

		#endregion
	}
}
