/*
 * Keeps one registered social login service per SocialServiceType and a cached friend list per
 * type. It runs their login, logout, auth, invite and picture calls as tracked coroutines started
 * on the engine. Login and logout notify EventHandler and then ask UserInfoCache to fetch friends.
 * UpdateSocialServiceFriends refreshes the cached lists by fetching each logged-in service's
 * friends and exchanging their service ids with the server, in batches, for game user ids. Lookups
 * across services walk the types in enum order, so lower enum values win when several services
 * match.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using static RALREVAN.ServerCommunication;
using UnityEngine;
using RALREVAN.Social;

namespace RALREVAN
{
  public class SocialServiceManager : GameComponent
  {
    private static SocialServiceManager s_instance;
    /// <summary>
    /// Registered services, keyed by the ServiceId each one reports after Initialize; the login,
    /// friend, auth and picture calls all read it.
    /// </summary>
    protected Dictionary<SocialServiceType,ISocialService> m_dct_strSocialServiceID_to_pSocialService = new Dictionary<SocialServiceType, ISocialService>();
    
    /// <summary>
    /// Holds only friends the server matched to a game user id. A failed friend fetch removes the
    /// key, and a logged-out service has its list cleared during an update, so a missing key and an
    /// empty list both read as no friends.
    /// </summary>
    protected Dictionary<SocialServiceType,List<SocialServiceFriend>> m_dct_strSocialServiceID_to_lst_pSocialServiceFriends = new Dictionary<SocialServiceType, List<SocialServiceFriend>>();
    public SocialServiceManager()
    {
      s_instance = this;
    }

    static SocialServiceManager()
    {
    }

    public static SocialServiceManager Get
    {
      get { return s_instance; }
    }

    ~SocialServiceManager()
    {
      // Clears the shared instance only if it still points at this object, so finalizing an older
      // manager does not drop a newer one.
      System.Threading.Interlocked.CompareExchange(ref s_instance, null, this);
    }

    /// <summary>
    /// True only while LoginToService waits on the service's login; StopAllTrackedCoroutines resets
    /// it, because stopping that coroutine would otherwise leave it set.
    /// </summary>
    public bool IsLoginInProcess { get; private set; }

    /// <summary>
    /// Gives the auth type sent to the server when exchanging ids: GooglePlay maps to gameCenter,
    /// and Facebook or any other value maps to facebook.
    /// </summary>
    public static UserAuthIdData.Types.Type GetSocialServiceType(SocialServiceType eService)
    {
      switch ( eService )
      {
        case SocialServiceType.Facebook: return UserAuthIdData.Types.Type.facebook;
        case SocialServiceType.GooglePlay: return UserAuthIdData.Types.Type.gameCenter;
        default: return UserAuthIdData.Types.Type.facebook;
      }
    }
    
    public static string GetSocialServiceAnalyticsKey(SocialServiceType eService)
    {
      switch ( eService )
      {
        case SocialServiceType.Facebook: return "FB";
        case SocialServiceType.GooglePlay: return "GPS";
        default: return String.Empty;
      }
    }

    /// <summary>
    /// Activator.CreateInstance needs T to have a public parameterless constructor. The service is
    /// keyed by its own ServiceId rather than by T, so a second service reporting the same
    /// ServiceId makes Dictionary.Add throw.
    /// </summary>
    public void RegisterSocialService<T>() where T:ISocialService
    {
      T pSocialService = (T)Activator.CreateInstance(typeof(T));
      pSocialService.Initialize();
      m_dct_strSocialServiceID_to_pSocialService.Add(pSocialService.ServiceId, pSocialService);
    }

    /// <summary>
    /// The service must already be registered, because the indexer throws for a missing type.
    /// Success is judged afterwards from LoggedIn rather than from pResult, and only success
    /// triggers the event, notification and friend fetch.
    /// </summary>
    public IEnumerator LoginToService(SocialServiceType eService, SocialResult pResult)
    {
      ISocialService pSocialService = m_dct_strSocialServiceID_to_pSocialService[eService];
      IsLoginInProcess = true;
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSocialService.Login(pResult)));
      // Cleared before LoggedIn is checked, so listeners reacting to the login notification
      // already see no login in process.
      IsLoginInProcess = false;
    
      if (pSocialService.LoggedIn)
      {
        LogEvent_SocialAccountChange(eService, true);
        Debug.Log( UnityEngine.StackTraceUtility.ExtractStackTrace() );
        // Notify everyone in the game that an event has transpired
        // since social services are tricky, we will more safe than sorry and make sure that we delegate things to everyone in the game.
        EventHandler.Get.Notify_LoggedInToSocialService(eService);

        // Ensure that we have the updated set of friends from the social service
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(UserInfoCache.Get.FetchFriends()));
      }
    }

    public IEnumerator LogoutOfService(SocialServiceType eService)
    {
      // Unlike login, the logout event, notification and friend fetch run whatever LoggedIn
      // reports once Logout finishes.
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_dct_strSocialServiceID_to_pSocialService[eService].Logout()));
      LogEvent_SocialAccountChange(eService, false);

      EventHandler.Get.Notify_LoggedOutOfSocialService(eService);
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(UserInfoCache.Get.FetchFriends()));
    }


    public IEnumerator GetServiceAuthData(SocialServiceType eService, UserAuthIdData pData )
    {
      ISocialService pSocialService = m_dct_strSocialServiceID_to_pSocialService[eService];
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSocialService.GetAuthData(pData)));
    }

    public bool IsServiceLoggedIn(SocialServiceType eService)
    {
      // Returns false for an unregistered type instead of throwing.
      return m_dct_strSocialServiceID_to_pSocialService.ContainsKey(eService) && m_dct_strSocialServiceID_to_pSocialService[eService].LoggedIn;
    }

    public IEnumerator BeginInviteToGameProcess(SocialServiceType eService, SocialResult pResult)
    {
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_dct_strSocialServiceID_to_pSocialService[eService].BeginInviteToGameProcess(pResult)));
    }

    public bool IsServiceRegistered(SocialServiceType service)
    {
      return m_dct_strSocialServiceID_to_pSocialService.ContainsKey(service);
    }
    
    /// <summary>
    /// Returns the stored list itself, so callers see later updates. A type with no entry gets a
    /// fresh empty list that is not stored.
    /// </summary>
    public List<SocialServiceFriend> GetFriends(SocialServiceType eService)
    {
      List<SocialServiceFriend> lst_pFriends;
      if ( m_dct_strSocialServiceID_to_lst_pSocialServiceFriends.TryGetValue(eService, out lst_pFriends ) )
      {
        return lst_pFriends;
      }
      return new List<SocialServiceFriend>();
    }

    /// <summary>
    /// Searches services in enum order and returns the first friend whose user id matches; the out
    /// value is null when none does.
    /// </summary>
    public bool TryToGetFriendForUserId(ByteString pUserId, out SocialServiceFriend pSocialFriend)
    {
      List<SocialServiceFriend> lst_pFriends;
      for ( int i = 0; i < (int)SocialServiceType.COUNT; ++i )
      {
        if ( m_dct_strSocialServiceID_to_lst_pSocialServiceFriends.TryGetValue((SocialServiceType)i, out lst_pFriends ) )
        {
          int iCount = lst_pFriends.Count;
          for ( int iFriend = 0; iFriend < iCount; ++iFriend )
          {
            SocialServiceFriend pCurrentFriend = lst_pFriends[iFriend];
            if ( pCurrentFriend.UserID._id == pUserId )
            {
              pSocialFriend = pCurrentFriend;
              return true;
            }
          }
        }
      }

      pSocialFriend = null;
      return false;
    }
    
    /// <summary>
    /// Builds a new set on each call; entries the set counts as equal appear once, and later
    /// changes to the cached lists do not reach it.
    /// </summary>
    public HashSet<SocialServiceFriend> GetAllSocialServiceFriends()
    {
      HashSet<SocialServiceFriend> setServiceFriends = new HashSet<SocialServiceFriend>();
      
      List<SocialServiceFriend> lst_pFriends;
      for ( int i = 0; i < (int)SocialServiceType.COUNT; ++i )
      {
        if ( m_dct_strSocialServiceID_to_lst_pSocialServiceFriends.TryGetValue((SocialServiceType)i, out lst_pFriends ) )
        {
          int iCount = lst_pFriends.Count;
          for ( int iFriend = 0; iFriend < iCount; ++iFriend )
          {
            setServiceFriends.Add( lst_pFriends[iFriend] );
          }         
        }
      }
      return setServiceFriends;
    }    

    /// <summary>
    /// Services are refreshed one after another, each update finishing before the next begins. A
    /// registered but logged-out service keeps its dictionary entry with an emptied list.
    /// </summary>
    public IEnumerator UpdateSocialServiceFriends()
    {
      for (int iEnumValue = 0; iEnumValue < (int)SocialServiceType.COUNT; ++iEnumValue)
      {
        ISocialService pSocialService;
        if (m_dct_strSocialServiceID_to_pSocialService.TryGetValue((SocialServiceType) iEnumValue, out pSocialService))
        {
          if (pSocialService.LoggedIn)
          {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(UpdateFriends((SocialServiceType)iEnumValue)));
          }
          else
          {
            List<SocialServiceFriend> lst_pFriends;
            if ( m_dct_strSocialServiceID_to_lst_pSocialServiceFriends.TryGetValue( (SocialServiceType)iEnumValue, out lst_pFriends ) )
            {
              lst_pFriends.Clear();
            }
          }
        }
      }
    }

    /// <summary>
    /// Uses the first logged-in service in enum order, or returns null when none is logged in.
    /// </summary>
    public string GetUserName()
    {
      for ( int iServiceID = 0; iServiceID < (int)SocialServiceType.COUNT; ++iServiceID )
      {
        ISocialService pService;
        if ( m_dct_strSocialServiceID_to_pSocialService.TryGetValue((SocialServiceType)iServiceID, out pService) && pService.LoggedIn )
        {
          return pService.UserName;
        }
      }
      return null;
    }

    public string GetServiceId(SocialServiceType eService)
    {
      ISocialService pService;
      if ( m_dct_strSocialServiceID_to_pSocialService.TryGetValue(eService, out pService) && pService.LoggedIn )
      {
        return pService.UserId;
      }
      return null;
    }

    public ISocialGamesService GetSocialGamesService()
    {
      // Needs a registered GooglePlay service that implements ISocialGamesService; otherwise the
      // indexer or the cast throws.
      return (ISocialGamesService)m_dct_strSocialServiceID_to_pSocialService[SocialServiceType.GooglePlay];
    }

    public IEnumerator GetProfilePicture(SocialServiceType eService, string strServiceId, ProfileTextureCallback funcCallback)
    {
      ISocialService pSocialService = m_dct_strSocialServiceID_to_pSocialService[eService];
      // When the service is logged out the coroutine ends without asking it, so funcCallback is
      // not invoked.
      if ( !pSocialService.LoggedIn )
      {
        yield break;
      }
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSocialService.GetProfilePicture(strServiceId, funcCallback)));
    }

    public override void StopAllTrackedCoroutines()
    {
      base.StopAllTrackedCoroutines();

      IsLoginInProcess = false;
    }

    public bool GetCurrentServiceTypeIfLoggedIn(out SocialServiceType eSocialServiceType)
    {
      // Facebook is checked first, so it wins when both services are logged in.
      if ( IsServiceLoggedIn(SocialServiceType.Facebook) )
      {
        eSocialServiceType = SocialServiceType.Facebook;
        return true;
      }

      if ( IsServiceLoggedIn(SocialServiceType.GooglePlay) )
      {
        eSocialServiceType = SocialServiceType.GooglePlay;
        return true;
      }

      // COUNT serves as the no-service value that goes with false.
      eSocialServiceType = SocialServiceType.COUNT;
      return false;
    }

    /// <summary>
    /// Hook called after a successful login and after every logout; empty here, for subclasses to
    /// fill.
    /// </summary>
    protected virtual void LogEvent_SocialAccountChange(SocialServiceType eService, bool bLoggedIn)
    {

    }

    /// <summary>
    /// Turns the service's callback-based GetFriends into a coroutine by polling a local state once
    /// per frame. On success, up to MaxFriends service ids go to the server in batches of
    /// RequestBatchSize. Each friend for whom the server returns a non-empty user id gets that id
    /// and is added to the cached list. For example, 25 friends with batch size 10 go out as
    /// batches of 10, 10 and 5, with a wait between batches and none after the last.
    /// </summary>
    private IEnumerator UpdateFriends(SocialServiceType service)
    {
      ISocialService social = m_dct_strSocialServiceID_to_pSocialService[service];

      RequestState eCurrentRequestState = RequestState.WaitingOnCallback;

      SocialServiceFriend[] ary_pSocialServiceFriends = null;

      social.GetFriends((ary_pFriends, pError) =>
        {
          // A null error means success. Any error removes the service's cached list entirely, so
          // GetFriends returns a fresh empty list for it.
          if (pError == null)
          {
            ary_pSocialServiceFriends = ary_pFriends;
            eCurrentRequestState = RequestState.RequestSuccessful;
          }
          else
          {
            // Clear the friends list for that service
            m_dct_strSocialServiceID_to_lst_pSocialServiceFriends.Remove(service);
            eCurrentRequestState = RequestState.RequestFailed;
          }
        }
      );

      // The callback may run during GetFriends or on a later frame; either way this loop ends once
      // the state leaves WaitingOnCallback.
      while ( eCurrentRequestState == RequestState.WaitingOnCallback )
      {
        yield return CoroutineCaches.NextFrame;
      }

      if ( eCurrentRequestState == RequestState.RequestSuccessful )
      {
        // Friends beyond the tuning cap are never sent. When the count is zero, the previous
        // cached list is left as it was.
        int iNumFriends = Mathf.Min( ary_pSocialServiceFriends.Length, JSONData.Get.Tuning_Base.UserInfoCache.MaxFriends);
        if ( iNumFriends > 0 )
        {
          List<SocialServiceFriend> lst_pSocialServiceFriends = m_dct_strSocialServiceID_to_lst_pSocialServiceFriends.TryGetValueOrInsertAndReturnNew(service);
          // The list is emptied before the first batch and filled batch by batch, so anyone
          // reading it during the update sees a partial list.
          lst_pSocialServiceFriends.Clear();

          int iBatchSize = JSONData.Get.Tuning_Base.UserInfoCache.RequestBatchSize;
          string[][] ary_ary_strAuthIds = SplitIntoBatches<string,SocialServiceFriend>(ary_pSocialServiceFriends, iBatchSize, iNumFriends, friend => friend.ServiceId);

          int iBatchIndex = 0;
          while ( iBatchIndex < ary_ary_strAuthIds.Length )
          {
            string[] ary_strAuthIds = ary_ary_strAuthIds[iBatchIndex];
            Response<UserListData> pResponse = new Response<UserListData>();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.ExchangeAuthIdsForUserIds(GetSocialServiceType(service), ary_strAuthIds, pResponse)));

            // A failed batch adds nobody, but the loop still sends the later batches.
            if (pResponse.responseCode == (int)ResponseCode.success)
            {
              RepeatedField<ByteString> ary_pUserIds = pResponse.data.UserIds;
              // The server's user ids are expected in the same order and count as the auth ids
              // sent. An empty id means the service id has no matching user, so that friend is
              // left out.
              for ( int i = 0; i < ary_strAuthIds.Length; ++i )
              {
                if ( !ary_pUserIds[i].IsEmpty )
                {
                  // Maps a slot in a batch back to the source array; with batch size 10, slot 3 of
                  // batch 2 is friend 23.
                  SocialServiceFriend pFriend = ary_pSocialServiceFriends[iBatchIndex*iBatchSize + i]; 
                  pFriend.UserID = ary_pUserIds[i];

                  lst_pSocialServiceFriends.Add(pFriend);
                }
              }
            }
              
            if ( iBatchIndex < ary_ary_strAuthIds.Length - 1 )
            {
              yield return new WaitForSeconds(JSONData.Get.Tuning_Base.UserInfoCache.TimeBetweenBatches);
            }

            ++iBatchIndex;
          }
        }
      }
    }

    /// <summary>
    /// Projects the first iNumItems items through func into consecutive batches of iBatchSize, all
    /// full except possibly the last. iNumItems and iBatchSize must both be above zero. For
    /// example, 25 items of size 10 give (24/10)+1 = 3 batches, the last holding (24%10)+1 = 5,
    /// while 20 items give 2 full batches.
    /// </summary>
    private T[][] SplitIntoBatches<T,U>(U[] ary_allItems, int iBatchSize, int iNumItems, Func<U,T> func)
    {
      T[][] ary_ary_pBatches = new T[((iNumItems-1)/iBatchSize) + 1][];
      for ( int iBatchIndex = 0; iBatchIndex < ary_ary_pBatches.Length - 1; ++iBatchIndex )
      {
        ary_ary_pBatches[iBatchIndex] = new T[iBatchSize];
      }
      ary_ary_pBatches[ary_ary_pBatches.Length-1] = new T[((iNumItems-1)%iBatchSize) + 1];

      for ( int iItem = 0; iItem < iNumItems; ++iItem )
      {
        // Item n lands in batch n/iBatchSize at slot n%iBatchSize.
        ary_ary_pBatches[iItem/iBatchSize][iItem%iBatchSize] = func.Invoke(ary_allItems[iItem]);
      }

      return ary_ary_pBatches;
    }
  }
}
