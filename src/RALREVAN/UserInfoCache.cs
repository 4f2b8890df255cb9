using System.Collections;
using System.Collections.Generic;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using UnityEngine;

namespace RALREVAN
{
	/// <summary>
	/// Keeps the server's user info for the player's social-service friends, refreshed at most once
	/// per tuned interval, and the profile pictures loaded for them.
	/// </summary>
	public class UserInfoCache : GameComponent
	{
		private static UserInfoCache s_instance;

		protected List<UserInfo> m_lst_pFriendsUserInfo = new List<UserInfo>();
		protected bool m_bFriendRequestInProgress = false;
		protected int m_iTimeNextFriendsUpdate = 0;

		/// <summary>
		/// A picture with the moment it came in and the sprites that show it.
		/// </summary>
		private class CachedTexture
		{
			public Texture2D Texture;
			public int MomentRegistered;
			public List<Component> Sprites = new List<Component>();
		}
		private Dictionary<string, CachedTexture> m_dct_strServiceId_to_pCachedTexture = new Dictionary<string, CachedTexture>();

		public UserInfoCache()
		{
			s_instance = this;
		}

		~UserInfoCache()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static UserInfoCache Get
		{
			get { return s_instance; }
		}

		public List<UserInfo> Friends
		{
			get { return m_lst_pFriendsUserInfo; }
		}

		/// <summary>
		/// The next FetchFriends asks the server again, whatever the interval.
		/// </summary>
		public void InvalidateFriends()
		{
			m_iTimeNextFriendsUpdate = 0;
		}

		/// <summary>
		/// Waits for a fetch already running, then fetches when forced or when the interval has
		/// passed.
		/// </summary>
		public virtual IEnumerator FetchFriends(bool bForce = false)
		{
			while (m_bFriendRequestInProgress)
			{
				yield return null;
			}

			if (bForce || TimeManager.Get.HasMomentBeenReached(m_iTimeNextFriendsUpdate))
			{
				m_bFriendRequestInProgress = true;
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(BaseFriendsProcess()));
				m_bFriendRequestInProgress = false;
			}
		}

		/// <summary>
		/// Refreshes the friends of every logged-in social service, then replaces the list with the
		/// server's info for those who have a game account. On a failed request the list stays
		/// empty and the next fetch tries again.
		/// </summary>
		protected IEnumerator BaseFriendsProcess()
		{
			m_lst_pFriendsUserInfo.Clear();
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialServiceManager.Get.UpdateSocialServiceFriends()));

			List<ServerCommunication.UserId> lst_pUserIds = new List<ServerCommunication.UserId>();
			foreach (Social.SocialServiceFriend pFriend in SocialServiceManager.Get.GetAllSocialServiceFriends())
			{
				lst_pUserIds.Add(pFriend.UserID);
			}

			if (lst_pUserIds.Count > 0)
			{
				ServerCommunication.Response<UserInfoList> result = new ServerCommunication.Response<UserInfoList>();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.QueryUsers(result, lst_pUserIds.ToArray())));
				if (result.responseCode != 0)
				{
					yield break;
				}
				m_lst_pFriendsUserInfo.AddRange(result.data.Users);
			}

			m_iTimeNextFriendsUpdate = TimeManager.Get.GetFutureMomentFromNow(JSONData.Get.Tuning_Base.UserInfoCache.SecondsBetweenFriendUpdates);
		}

		/// <summary>
		/// False when no picture is kept for the id, or when it is older than the tuned picture
		/// interval, so that the caller loads it again.
		/// </summary>
		public bool TryToGetTextureFromCache(string strServiceId, out Texture2D pTexture)
		{
			pTexture = null;
			CachedTexture pCached;
			if (strServiceId == null || !m_dct_strServiceId_to_pCachedTexture.TryGetValue(strServiceId, out pCached))
			{
				return false;
			}
			int iMomentExpires = pCached.MomentRegistered + JSONData.Get.Tuning_Base.UserInfoCache.MinSecondsBetweenPictureUpdates;
			if (TimeManager.Get.HasMomentBeenReached(iMomentExpires))
			{
				return false;
			}
			pTexture = pCached.Texture;
			return true;
		}

		/// <summary>
		/// Keeps the picture for the id. The one it replaces is destroyed once no sprite registered
		/// with it is left.
		/// </summary>
		public void RegisterProfileTexture(string strServiceId, Texture2D pTexture)
		{
			CachedTexture pOld;
			if (m_dct_strServiceId_to_pCachedTexture.TryGetValue(strServiceId, out pOld) && pOld.Texture != pTexture)
			{
				pOld.Sprites.RemoveAll(pSprite => pSprite == null);
				if (pOld.Sprites.Count == 0)
				{
					Object.Destroy(pOld.Texture);
				}
			}

			CachedTexture pCached = new CachedTexture();
			pCached.Texture = pTexture;
			pCached.MomentRegistered = TimeManager.Get.GetCurrentMoment();
			m_dct_strServiceId_to_pCachedTexture[strServiceId] = pCached;
		}

		/// <summary>
		/// Notes that the sprite shows the picture, so the picture outlives its replacement while
		/// the sprite does.
		/// </summary>
		public void RegisterTextureSprite(Texture2D pTexture, Component pSprite)
		{
			foreach (CachedTexture pCached in m_dct_strServiceId_to_pCachedTexture.Values)
			{
				if (pCached.Texture == pTexture)
				{
					pCached.Sprites.Add(pSprite);
				}
			}
		}
	}
}
