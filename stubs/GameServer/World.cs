// Stand-in for the game's own server: players, towns, saves, offerings, help tasks, messages and the social data, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Ralrevan.Gameserver.Base.Proto;
using Ralrevan.Gameserver.Leaderboard.Proto;
using Ralrevan.Gameserver.Worldbuilder.Proto;

namespace GameServer
{
    /// <summary>
    /// An account: the secret the client keeps, its session and the towns (save games) it owns.
    /// </summary>
    public class Player
    {
        public ByteString Secret;
        public ByteString Id;
        public ulong SessionId;
        public Connection Connection;
        public User Current;
        public List<User> Towns = new List<User>();
    }

    /// <summary>
    /// A town: what the protocol calls a user.
    /// </summary>
    public class User
    {
        public ByteString Id;
        public Player Owner;
        public string Name = string.Empty;
        public long? Xp;
        public int SoftCurrency;
        public int HardCurrency;
        public DateTime LastPlayed = DateTime.UtcNow;
        public Dictionary<int, ByteString> dct_iType_to_pState = new Dictionary<int, ByteString>();
        public Dictionary<UserAuthIdData.Types.Type, string> dct_eType_to_strAuthId = new Dictionary<UserAuthIdData.Types.Type, string>();
        public List<Offering> lst_pOfferings = new List<Offering>();
        public List<HelpTask> lst_pTasks = new List<HelpTask>();
        public List<Message> lst_pMessages = new List<Message>();
        public List<User> lst_pFavorites = new List<User>();
        public HashSet<User> set_pLikers = new HashSet<User>();
        public List<Visit> lst_pVisitors = new List<Visit>();
        public List<Visit> lst_pHelpers = new List<Visit>();
        public List<User> lst_pVisitedTowns = new List<User>();
        public Dictionary<int, UserEvent> dct_iType_to_pEvent = new Dictionary<int, UserEvent>();
    }

    public class Offering
    {
        public ByteString Id;
        public User Seller;
        public OfferingData Data;
        public DateTime Created;
        public DateTime AdvertisedUntil;
        public bool Sold;
        public string SoldToName = string.Empty;
    }

    public class HelpTask
    {
        public string TaskId;
        public DateTime? Expires;
        public User Helper;
    }

    public class Visit
    {
        public User Visitor;
        public DateTime Time;
    }

    public class UserEvent
    {
        public CreateUserEventData Data;
        public DateTime Ends;
        public List<User> lst_pParticipants = new List<User>();
        public int NumStrangers;
    }

    public class World
    {
        public struct Reply
        {
            public int iCode;
            public string strMessage;
            public IMessage pData;

            public Reply(int iCode, string strMessage, IMessage pData)
            {
                this.iCode = iCode;
                this.strMessage = strMessage;
                this.pData = pData;
            }
        }

        /// <summary>
        /// The name an offering shows as its buyer when nobody bought it before its must-buy time.
        /// </summary>
        private const string strNPCBuyerName = "Townsfolk";

        public static readonly object Lock = new object();

        private static World s_instance = new World();
        public static World Get { get { return s_instance; } }

        private Dictionary<ByteString, Player> m_dct_pSecret_to_pPlayer = new Dictionary<ByteString, Player>();
        private Dictionary<ByteString, User> m_dct_pId_to_pUser = new Dictionary<ByteString, User>();
        private List<Connection> m_lst_pConnections = new List<Connection>();
        private List<Action> m_lst_fnBroadcasts = new List<Action>();
        private HashSet<User> m_set_pNPCLikers = new HashSet<User>();
        private Timer m_pTimer;

        #region Connections
        /// <summary>
        /// createUser makes a player and its first town; authenticate starts a new session and ends
        /// the player's other login; reopen takes an open session over onto a new socket.
        /// </summary>
        public Reply Login(Connection pConnection, AuthCommands eCommand, ByteString pSecret, ulong iSessionId, uint iClientSequence)
        {
            Player pPlayer;
            m_dct_pSecret_to_pPlayer.TryGetValue(pSecret, out pPlayer);
            if (eCommand == AuthCommands.createUser)
            {
                if (pPlayer != null)
                {
                    return new Reply((int)ResponseCode.invalidAuthorization, "User exists", null);
                }
                pPlayer = new Player();
                pPlayer.Secret = pSecret;
                pPlayer.Id = NewId();
                m_dct_pSecret_to_pPlayer[pSecret] = pPlayer;
            }
            else if (pPlayer == null || pPlayer.Current == null)
            {
                // A player whose last town was recovered elsewhere signs up anew, as an unknown one.
                return new Reply((int)ResponseCode.invalidAuthorization, "Unknown user", null);
            }

            if (eCommand == AuthCommands.reopen)
            {
                if (pPlayer.SessionId != iSessionId)
                {
                    return new Reply((int)ResponseCode.expiredSession, "Session expired", null);
                }
                TakeOver(pPlayer, pConnection, false);
                ReopenResponseData pReopen = new ReopenResponseData();
                pReopen.SequenceNumber = iClientSequence;
                return new Reply(0, null, pReopen);
            }

            TakeOver(pPlayer, pConnection, true);
            pPlayer.SessionId = (ulong)RandomNumberGenerator.GetInt32(int.MaxValue) << 32 | (uint)RandomNumberGenerator.GetInt32(int.MaxValue);
            if (pPlayer.Current == null)
            {
                User pUser = new User();
                pUser.Id = NewId();
                pUser.Owner = pPlayer;
                m_dct_pId_to_pUser[pUser.Id] = pUser;
                pPlayer.Towns.Add(pUser);
                pPlayer.Current = pUser;
            }
            AuthResponseData pAuth = new AuthResponseData();
            pAuth.SessionId = pPlayer.SessionId;
            pAuth.PlayerId = pPlayer.Id;
            pAuth.UserId = pPlayer.Current.Id;
            pAuth.SequenceNumber = iClientSequence;
            return new Reply(0, null, pAuth);
        }

        private void TakeOver(Player pPlayer, Connection pConnection, bool bPreempt)
        {
            if (pPlayer.Connection != null && pPlayer.Connection != pConnection && bPreempt)
            {
                pPlayer.Connection.Preempt();
            }
            pPlayer.Connection = pConnection;
            pConnection.Player = pPlayer;
            m_lst_pConnections.Add(pConnection);
        }

        public void Disconnected(Connection pConnection)
        {
            m_lst_pConnections.Remove(pConnection);
            if (pConnection.Player != null && pConnection.Player.Connection == pConnection)
            {
                pConnection.Player.Connection = null;
            }
        }

        public void FlushBroadcasts()
        {
            List<Action> lst_fnBroadcasts = new List<Action>(m_lst_fnBroadcasts);
            m_lst_fnBroadcasts.Clear();
            foreach (Action fnBroadcast in lst_fnBroadcasts)
            {
                fnBroadcast();
            }
        }

        /// <summary>
        /// Sends a world message to the other connections watching that town.
        /// </summary>
        private void BroadcastWorld(Connection pFrom, User pWorld, WorldMessage eMessage, IMessage pData)
        {
            WorldBroadcastData pBroadcast = new WorldBroadcastData();
            pBroadcast.Message = eMessage;
            pBroadcast.Data = pData.ToByteString();
            foreach (Connection pConnection in m_lst_pConnections.ToArray())
            {
                if (pConnection != pFrom && pConnection.WatchedWorld == pWorld.Id)
                {
                    m_lst_fnBroadcasts.Add(() => SendSafely(pConnection, (uint)BaseCommands.broadcastWorld, pBroadcast));
                }
            }
        }

        /// <summary>
        /// Sends a status message about a town to the connections that watch its status.
        /// </summary>
        private void BroadcastStatus(User pUser, StatusMessage eMessage, IMessage pData)
        {
            StatusBroadcastData pBroadcast = new StatusBroadcastData();
            pBroadcast.Message = eMessage;
            pBroadcast.UserId = pUser.Id;
            pBroadcast.Data = pData.ToByteString();
            foreach (Connection pConnection in m_lst_pConnections.ToArray())
            {
                if (pConnection.WatchedUsers.Contains(pUser.Id))
                {
                    m_lst_fnBroadcasts.Add(() => SendSafely(pConnection, (uint)BaseCommands.broadcastStatus, pBroadcast));
                }
            }
        }

        private static void SendSafely(Connection pConnection, uint iCommand, IMessage pData)
        {
            try
            {
                pConnection.Send(iCommand, pData);
            }
            catch (Exception e) when (e is System.IO.IOException || e is System.Net.Sockets.SocketException || e is ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Once a second, offerings still unsold at their must-buy time are bought by the townsfolk.
        /// </summary>
        public void StartTimer()
        {
            m_pTimer = new Timer(delegate
            {
                lock (Lock)
                {
                    DateTime pNow = DateTime.UtcNow;
                    foreach (User pUser in m_dct_pId_to_pUser.Values)
                    {
                        foreach (Offering pOffering in pUser.lst_pOfferings)
                        {
                            if (!pOffering.Sold && pOffering.Data.MustBuyTime > 0 && pNow >= pOffering.Created.AddSeconds(pOffering.Data.MustBuyTime))
                            {
                                Sell(null, pOffering, strNPCBuyerName);
                            }
                        }
                    }
                    FlushBroadcasts();
                }
            }, null, 1000, 1000);
        }
        #endregion

        #region Requests
        public static string CommandName(uint iCommand)
        {
            return iCommand < 50 ? ((BaseCommands)iCommand).ToString() : ((WorldBuilderCommands)iCommand).ToString();
        }

        public Reply Handle(Connection pConnection, uint iCommand, ByteString pData)
        {
            User pMe = pConnection.Player.Current;
            if (iCommand < 50)
            {
                return HandleBase(pConnection, pMe, (BaseCommands)iCommand, pData);
            }
            switch ((WorldBuilderCommands)iCommand)
            {
                // Users and saves
                case WorldBuilderCommands.setGameState:
                {
                    foreach (GameStateAtom pAtom in GameStateList.Parser.ParseFrom(pData).GameStates)
                    {
                        pMe.dct_iType_to_pState[pAtom.StateType] = pAtom.StateData;
                    }
                    pMe.LastPlayed = DateTime.UtcNow;
                    return Ok(null);
                }
                case WorldBuilderCommands.getGameState:
                {
                    GetGameStateData pRequest = GetGameStateData.Parser.ParseFrom(pData);
                    User pUser = Find(pRequest.UserId, pMe);
                    if (pUser == null)
                    {
                        return NoSuchUser();
                    }
                    GameStateList pList = new GameStateList();
                    pList.GameStates.Add(States(pUser, pRequest.StateTypes));
                    return Ok(pList);
                }
                case WorldBuilderCommands.getTownInfo:
                {
                    GetGameStateData pRequest = GetGameStateData.Parser.ParseFrom(pData);
                    GetTownInfoResponseData pInfo = new GetTownInfoResponseData();
                    User pUser = Find(pRequest.UserId, null);
                    if (pUser != null)
                    {
                        pInfo.UserInfo = Info(pUser);
                        pInfo.IsFavorite = pMe.lst_pFavorites.Contains(pUser);
                        pInfo.IsFollower = pUser.lst_pFavorites.Contains(pMe);
                        pInfo.IsLiked = pUser.set_pLikers.Contains(pMe);
                        pInfo.GameStates.Add(States(pUser, pRequest.StateTypes));
                    }
                    return Ok(pInfo);
                }
                case WorldBuilderCommands.getSaveGameList:
                {
                    SaveGameListData pList = new SaveGameListData();
                    foreach (User pTown in pConnection.Player.Towns)
                    {
                        SaveGameListData.Types.SaveGame pSave = new SaveGameListData.Types.SaveGame();
                        pSave.UserId = pTown.Id;
                        pSave.Name = pTown.Name;
                        pSave.Xp = pTown.Xp ?? 0;
                        pSave.SoftCurrency = pTown.SoftCurrency;
                        pSave.HardCurrency = pTown.HardCurrency;
                        pSave.LastPlayed = Timestamp.FromDateTime(pTown.LastPlayed);
                        pList.SaveGames.Add(pSave);
                    }
                    return Ok(pList);
                }
                case WorldBuilderCommands.migrateToSaveGame:
                {
                    User pUser = Find(UserIdData.Parser.ParseFrom(pData).UserId, null);
                    if (pUser == null || pUser.Owner != pConnection.Player)
                    {
                        return NoSuchUser();
                    }
                    pConnection.Player.Current = pUser;
                    return Ok(null);
                }
                case WorldBuilderCommands.queryUser:
                {
                    User pUser = Find(UserIdData.Parser.ParseFrom(pData).UserId, pMe);
                    return pUser == null ? NoSuchUser() : Ok(Info(pUser));
                }
                case WorldBuilderCommands.queryUsers:
                {
                    return Ok(InfoList(UserListData.Parser.ParseFrom(pData).UserIds.Select(pId => Find(pId, null))));
                }
                case WorldBuilderCommands.updateUser:
                {
                    UserUpdateInfo pUpdate = UserUpdateInfo.Parser.ParseFrom(pData);
                    if (pUpdate.Name != null)
                    {
                        pMe.Name = pUpdate.Name;
                    }
                    if (pUpdate.Xp.HasValue)
                    {
                        pMe.Xp = pUpdate.Xp;
                    }
                    pMe.SoftCurrency = pUpdate.SoftCurrency;
                    pMe.HardCurrency = pUpdate.HardCurrency;
                    return Ok(null);
                }

                // Social sign-in: the sign-in services' token or code stands for the account id.
                case WorldBuilderCommands.associateUser:
                {
                    UserAuthIdData pAuth = UserAuthIdData.Parser.ParseFrom(pData);
                    string strAuthId = AuthId(pAuth);
                    if (strAuthId == null)
                    {
                        pMe.dct_eType_to_strAuthId.Remove(pAuth.Type);
                    }
                    else
                    {
                        ReleaseAuthId(pAuth.Type, strAuthId);
                        pMe.dct_eType_to_strAuthId[pAuth.Type] = strAuthId;
                    }
                    return Ok(new DuplicateUserData());
                }
                case WorldBuilderCommands.migrateToExistingUser:
                {
                    UserAuthIdData pAuth = UserAuthIdData.Parser.ParseFrom(pData);
                    User pUser = FindByAuthId(pAuth.Type, AuthId(pAuth));
                    if (pUser == null)
                    {
                        return NoSuchUser();
                    }
                    MoveTown(pUser, pConnection.Player);
                    return Ok(null);
                }
                case WorldBuilderCommands.migrateExistingToUser:
                {
                    UserAuthIdData pAuth = UserAuthIdData.Parser.ParseFrom(pData);
                    string strAuthId = AuthId(pAuth);
                    if (strAuthId == null)
                    {
                        return new Reply((int)ResponseCode.missingParameters, "No auth id", null);
                    }
                    ReleaseAuthId(pAuth.Type, strAuthId);
                    pMe.dct_eType_to_strAuthId[pAuth.Type] = strAuthId;
                    return Ok(null);
                }
                case WorldBuilderCommands.exchangeAuthIdsForUserIds:
                {
                    UserAuthIdList pRequest = UserAuthIdList.Parser.ParseFrom(pData);
                    UserListData pList = new UserListData();
                    pList.UserIds.Add(pRequest.AuthIds.Select(strId => FindByAuthId(pRequest.Type, strId)).Where(pUser => pUser != null).Select(pUser => pUser.Id));
                    return Ok(pList);
                }
                case WorldBuilderCommands.exchangeRecoveryCode:
                {
                    User pUser = FindByRecoveryCode(ExchangeCodeParams.Parser.ParseFrom(pData).RecoveryCode);
                    if (pUser == null)
                    {
                        return new Reply((int)RecoveryCodeError.recoveryCodeNotFound, "Recovery code not found", null);
                    }
                    RecoveredTownData pTown = new RecoveredTownData();
                    pTown.UserId = pUser.Id;
                    pTown.Name = pUser.Name;
                    pTown.Xp = pUser.Xp ?? 0;
                    pTown.SoftCurrency = pUser.SoftCurrency;
                    pTown.HardCurrency = pUser.HardCurrency;
                    pTown.LastPlayed = Timestamp.FromDateTime(pUser.LastPlayed);
                    return Ok(pTown);
                }
                case WorldBuilderCommands.switchToRecoveredGame:
                {
                    RecoverGameData pRequest = RecoverGameData.Parser.ParseFrom(pData);
                    User pUser = FindByRecoveryCode(pRequest.RecoveryCode);
                    if (pUser == null || pUser.Id != pRequest.UserId)
                    {
                        return new Reply((int)RecoveryCodeError.recoveryCodeNotFound, "Recovery code not found", null);
                    }
                    MoveTown(pUser, pConnection.Player);
                    return Ok(null);
                }

                // Watching towns and their status
                case WorldBuilderCommands.worldWatchUser:
                {
                    User pUser = Find(UserIdData.Parser.ParseFrom(pData).UserId, pMe);
                    if (pUser == null)
                    {
                        return NoSuchUser();
                    }
                    pConnection.WatchedWorld = pUser.Id;
                    return Ok(null);
                }
                case WorldBuilderCommands.endWorldWatchUser:
                {
                    pConnection.WatchedWorld = null;
                    return Ok(null);
                }
                case WorldBuilderCommands.statusWatchUsers:
                {
                    pConnection.WatchedUsers.UnionWith(StatusWatchUsersData.Parser.ParseFrom(pData).WatchedUsers);
                    return Ok(null);
                }
                case WorldBuilderCommands.endStatusWatchUsers:
                {
                    pConnection.WatchedUsers.ExceptWith(StatusWatchUsersData.Parser.ParseFrom(pData).WatchedUsers);
                    return Ok(null);
                }

                // Market
                case WorldBuilderCommands.queryUserOfferings:
                {
                    User pUser = Find(UserIdData.Parser.ParseFrom(pData).UserId, pMe);
                    if (pUser == null)
                    {
                        return NoSuchUser();
                    }
                    MarketList pList = new MarketList();
                    pList.Offerings.Add(pUser.lst_pOfferings.Select(OfferingInfo));
                    return Ok(pList);
                }
                case WorldBuilderCommands.queryRandomAds:
                {
                    RandomAdData pRequest = RandomAdData.Parser.ParseFrom(pData);
                    return Ok(Ads(pMe, pRequest.NumOfferings, pOffering => pOffering.Data.ItemLevel <= pRequest.MaxLevel));
                }
                case WorldBuilderCommands.queryRandomAdsForItemId:
                {
                    RandomItemAdData pRequest = RandomItemAdData.Parser.ParseFrom(pData);
                    return Ok(Ads(pMe, pRequest.NumOfferings, pOffering => pOffering.Data.ItemId == pRequest.ItemId));
                }
                case WorldBuilderCommands.addOffering:
                {
                    Offering pOffering = new Offering();
                    pOffering.Id = NewId();
                    pOffering.Seller = pMe;
                    pOffering.Data = OfferingData.Parser.ParseFrom(pData);
                    pOffering.Created = DateTime.UtcNow;
                    pOffering.AdvertisedUntil = pOffering.Created.AddSeconds(pOffering.Data.AdvertisementLength != null ? pOffering.Data.AdvertisementLength.Seconds : 0);
                    pMe.lst_pOfferings.Add(pOffering);
                    BroadcastWorld(pConnection, pMe, WorldMessage.OfferingAdded, OfferingInfo(pOffering));
                    OfferingIdData pId = new OfferingIdData();
                    pId.OfferingId = pOffering.Id;
                    return Ok(pId);
                }
                case WorldBuilderCommands.buyOffering:
                {
                    Offering pOffering = FindOffering(OfferingIdData.Parser.ParseFrom(pData).OfferingId, null);
                    if (pOffering == null)
                    {
                        return new Reply((int)OfferingError.offeringNotFound, "Offering not found", null);
                    }
                    if (pOffering.Sold)
                    {
                        return new Reply((int)OfferingError.offeringAlreadySold, "Offering already sold", null);
                    }
                    Sell(pConnection, pOffering, pMe.Name);
                    return Ok(null);
                }
                case WorldBuilderCommands.cancelOffering:
                {
                    Offering pOffering = FindOffering(OfferingIdData.Parser.ParseFrom(pData).OfferingId, pMe);
                    if (pOffering == null)
                    {
                        return new Reply((int)OfferingError.offeringNotFound, "Offering not found", null);
                    }
                    if (pOffering.Sold)
                    {
                        return new Reply((int)OfferingError.offeringAlreadySold, "Offering already sold", null);
                    }
                    RemoveOffering(pConnection, pOffering);
                    return Ok(null);
                }
                case WorldBuilderCommands.createAdForOffering:
                {
                    AdData pRequest = AdData.Parser.ParseFrom(pData);
                    Offering pOffering = FindOffering(pRequest.OfferingId, pMe);
                    if (pOffering == null)
                    {
                        return new Reply((int)OfferingError.offeringNotFound, "Offering not found", null);
                    }
                    pOffering.AdvertisedUntil = DateTime.UtcNow.AddSeconds(pRequest.AdLifetime != null ? pRequest.AdLifetime.Seconds : 0);
                    return Ok(null);
                }
                case WorldBuilderCommands.collectPurchasedOffering:
                {
                    CollectPurchasedData pRequest = CollectPurchasedData.Parser.ParseFrom(pData);
                    Offering pOffering = FindOffering(pRequest.OfferingId, pMe);
                    if (pOffering == null)
                    {
                        return new Reply((int)OfferingError.offeringNotFound, "Offering not found", null);
                    }
                    if (pRequest.CheckIfSold && !pOffering.Sold)
                    {
                        return new Reply((int)OfferingError.offeringNotSold, "Offering not sold", null);
                    }
                    RemoveOffering(pConnection, pOffering);
                    return Ok(null);
                }

                // Help tasks
                case WorldBuilderCommands.createHelpTask:
                {
                    CreateHelpTaskData pRequest = CreateHelpTaskData.Parser.ParseFrom(pData);
                    bool bHadOpenTasks = HasOpenTasks(pMe);
                    HelpTask pTask = new HelpTask();
                    pTask.TaskId = pRequest.TaskId;
                    pTask.Expires = pRequest.Duration != null ? DateTime.UtcNow.AddSeconds(pRequest.Duration.Seconds) : (DateTime?)null;
                    pMe.lst_pTasks.RemoveAll(pOld => pOld.TaskId == pTask.TaskId);
                    pMe.lst_pTasks.Add(pTask);
                    HelpTaskData pBroadcast = new HelpTaskData();
                    pBroadcast.TaskId = pTask.TaskId;
                    BroadcastWorld(pConnection, pMe, WorldMessage.HelpTaskCreated, pBroadcast);
                    HelpFlagChanged(pMe, bHadOpenTasks);
                    return Ok(null);
                }
                case WorldBuilderCommands.cancelHelpTask:
                {
                    HelpTaskData pRequest = HelpTaskData.Parser.ParseFrom(pData);
                    HelpTask pTask = pMe.lst_pTasks.Find(pItem => pItem.TaskId == pRequest.TaskId);
                    if (pTask == null || pTask.Helper != null)
                    {
                        return new Reply((int)HelpTaskError.helpTaskCompleted, "Help task completed or gone", null);
                    }
                    bool bHadOpenTasks = HasOpenTasks(pMe);
                    pMe.lst_pTasks.Remove(pTask);
                    BroadcastWorld(pConnection, pMe, WorldMessage.HelpTaskCanceled, pRequest);
                    HelpFlagChanged(pMe, bHadOpenTasks);
                    return Ok(null);
                }
                case WorldBuilderCommands.completeHelpTask:
                {
                    CompleteHelpTaskData pRequest = CompleteHelpTaskData.Parser.ParseFrom(pData);
                    User pOwner = Find(pRequest.UserId, null);
                    HelpTask pTask = pOwner != null ? pOwner.lst_pTasks.Find(pItem => pItem.TaskId == pRequest.TaskId) : null;
                    if (pTask == null || pTask.Helper != null || pTask.Expires < DateTime.UtcNow)
                    {
                        return new Reply((int)HelpTaskError.helpTaskCompleted, "Help task completed or gone", null);
                    }
                    bool bHadOpenTasks = HasOpenTasks(pOwner);
                    pTask.Helper = pMe;
                    AddVisit(pOwner.lst_pHelpers, pMe, int.MaxValue);
                    CompleteHelpTaskMessage pBroadcast = new CompleteHelpTaskMessage();
                    pBroadcast.TaskId = pTask.TaskId;
                    pBroadcast.UserId = pMe.Id;
                    pBroadcast.Username = pMe.Name;
                    BroadcastWorld(pConnection, pOwner, WorldMessage.HelpTaskCompleted, pBroadcast);
                    HelpFlagChanged(pOwner, bHadOpenTasks);
                    return Ok(null);
                }
                case WorldBuilderCommands.getHelpTasks:
                {
                    User pUser = Find(UserIdData.Parser.ParseFrom(pData).UserId, pMe);
                    return pUser == null ? NoSuchUser() : Ok(Tasks(pUser));
                }
                case WorldBuilderCommands.destroyHelpTasks:
                {
                    HashSet<string> set_strIds = new HashSet<string>(DestroyHelpTasksData.Parser.ParseFrom(pData).TaskIds);
                    bool bHadOpenTasks = HasOpenTasks(pMe);
                    pMe.lst_pTasks.RemoveAll(pTask => set_strIds.Contains(pTask.TaskId));
                    HelpFlagChanged(pMe, bHadOpenTasks);
                    return Ok(null);
                }

                // User events
                case WorldBuilderCommands.createUserEvent:
                {
                    UserEvent pEvent = new UserEvent();
                    pEvent.Data = CreateUserEventData.Parser.ParseFrom(pData);
                    pEvent.Ends = DateTime.UtcNow.AddSeconds(pEvent.Data.Duration != null ? pEvent.Data.Duration.Seconds : 0);
                    pMe.dct_iType_to_pEvent[pEvent.Data.EventType] = pEvent;
                    EventData pBroadcast = new EventData();
                    pBroadcast.UserId = pMe.Id;
                    pBroadcast.EventType = pEvent.Data.EventType;
                    BroadcastWorld(pConnection, pMe, WorldMessage.UserEventStarted, pBroadcast);
                    BroadcastStatus(pMe, StatusMessage.UserEventStateChanged, pBroadcast);
                    return Ok(null);
                }
                case WorldBuilderCommands.joinUserEvent:
                {
                    JoinEventData pRequest = JoinEventData.Parser.ParseFrom(pData);
                    User pHost = Find(pRequest.UserId, null);
                    UserEvent pEvent = null;
                    if (pHost == null || !pHost.dct_iType_to_pEvent.TryGetValue(pRequest.EventType, out pEvent))
                    {
                        return new Reply((int)JoinUserEventErrorCodes.eventNoLongerExists, "Event no longer exists", null);
                    }
                    if (pEvent.Ends < DateTime.UtcNow)
                    {
                        return new Reply((int)JoinUserEventErrorCodes.eventHasExpired, "Event has expired", null);
                    }
                    if (pEvent.lst_pParticipants.Contains(pMe))
                    {
                        return new Reply((int)JoinUserEventErrorCodes.userAlreadyInEvent, "Already in the event", null);
                    }
                    if (pEvent.lst_pParticipants.Count >= pEvent.Data.Capacity)
                    {
                        return new Reply((int)JoinUserEventErrorCodes.eventIsFull, "Event is full", null);
                    }
                    if (pRequest.IsStranger && pEvent.NumStrangers >= pEvent.Data.Capacity - pEvent.Data.FriendsOnlySlots)
                    {
                        return new Reply((int)JoinUserEventErrorCodes.noMoreStrangerSlots, "No more stranger slots", null);
                    }
                    pEvent.lst_pParticipants.Add(pMe);
                    pEvent.NumStrangers += pRequest.IsStranger ? 1 : 0;
                    JoinEventData pBroadcast = new JoinEventData();
                    pBroadcast.UserId = pMe.Id;
                    pBroadcast.EventType = pRequest.EventType;
                    pBroadcast.IsStranger = pRequest.IsStranger;
                    BroadcastWorld(pConnection, pHost, WorldMessage.UserEventParticipantJoined, pBroadcast);
                    return Ok(null);
                }
                case WorldBuilderCommands.deleteUserEvent:
                {
                    EventData pRequest = EventData.Parser.ParseFrom(pData);
                    User pHost = Find(pRequest.UserId, pMe);
                    if (pHost == null || !pHost.dct_iType_to_pEvent.Remove(pRequest.EventType))
                    {
                        return new Reply((int)JoinUserEventErrorCodes.eventNoLongerExists, "Event no longer exists", null);
                    }
                    EventData pBroadcast = new EventData();
                    pBroadcast.UserId = pHost.Id;
                    pBroadcast.EventType = pRequest.EventType;
                    BroadcastWorld(pConnection, pHost, WorldMessage.UserEventEnded, pBroadcast);
                    BroadcastStatus(pHost, StatusMessage.UserEventStateChanged, pBroadcast);
                    return Ok(null);
                }
                case WorldBuilderCommands.getUserEventParticipants:
                {
                    EventData pRequest = EventData.Parser.ParseFrom(pData);
                    User pHost = Find(pRequest.UserId, pMe);
                    UserEvent pEvent = null;
                    if (pHost == null || !pHost.dct_iType_to_pEvent.TryGetValue(pRequest.EventType, out pEvent))
                    {
                        return new Reply((int)JoinUserEventErrorCodes.eventNoLongerExists, "Event no longer exists", null);
                    }
                    GetUserEventParticipantsResponseData pList = new GetUserEventParticipantsResponseData();
                    pList.Users.Add(pEvent.lst_pParticipants.Select(Info));
                    return Ok(pList);
                }
                case WorldBuilderCommands.getUserEventsForUser:
                {
                    User pHost = Find(UserIdData.Parser.ParseFrom(pData).UserId, pMe);
                    if (pHost == null)
                    {
                        return NoSuchUser();
                    }
                    GetUserEventsForUserResponseData pList = new GetUserEventsForUserResponseData();
                    foreach (UserEvent pEvent in pHost.dct_iType_to_pEvent.Values)
                    {
                        GetUserEventsForUserResponseData.Types.UserEvent pInfo = new GetUserEventsForUserResponseData.Types.UserEvent();
                        pInfo.EventType = pEvent.Data.EventType;
                        pInfo.Duration = Duration.FromTimeSpan(pEvent.Ends > DateTime.UtcNow ? pEvent.Ends - DateTime.UtcNow : TimeSpan.Zero);
                        pInfo.NumParticipants = (uint)pEvent.lst_pParticipants.Count;
                        pInfo.FriendsOnlySlots = pEvent.Data.FriendsOnlySlots;
                        pList.Users.Add(pInfo);
                    }
                    return Ok(pList);
                }

                // Favorites, followers, visitors and likes
                case WorldBuilderCommands.setFavorite:
                {
                    SetFavoriteData pRequest = SetFavoriteData.Parser.ParseFrom(pData);
                    User pUser = Find(pRequest.FavoriteUserId, null);
                    if (pUser == null)
                    {
                        return NoSuchUser();
                    }
                    pMe.lst_pFavorites.Remove(pUser);
                    if (pRequest.Favorite)
                    {
                        if (pMe.lst_pFavorites.Count >= pRequest.MaxFavorites)
                        {
                            return new Reply((int)ResponseCode.invalidParameter, "Too many favorites", null);
                        }
                        pMe.lst_pFavorites.Add(pUser);
                    }
                    return Ok(null);
                }
                case WorldBuilderCommands.getFavorites:
                    return Ok(InfoList(pMe.lst_pFavorites));
                case WorldBuilderCommands.getFollowers:
                    return Ok(InfoList(Followers(pMe)));
                case WorldBuilderCommands.getNumFollowers:
                {
                    User pUser = Find(UserIdData.Parser.ParseFrom(pData).UserId, pMe);
                    if (pUser == null)
                    {
                        return NoSuchUser();
                    }
                    GetNumFollowersResponseData pNum = new GetNumFollowersResponseData();
                    pNum.Num = (uint)Followers(pUser).Count();
                    return Ok(pNum);
                }
                case WorldBuilderCommands.checkIsFavorite:
                {
                    CheckIsFavorite pCheck = new CheckIsFavorite();
                    pCheck.IsFavorite = pMe.lst_pFavorites.Contains(Find(CheckIsFavoriteParams.Parser.ParseFrom(pData).UserId, null));
                    return Ok(pCheck);
                }
                case WorldBuilderCommands.checkIsFollower:
                {
                    User pUser = Find(CheckIsFollowerParams.Parser.ParseFrom(pData).UserId, null);
                    CheckIsFollower pCheck = new CheckIsFollower();
                    pCheck.IsFollower = pUser != null && pUser.lst_pFavorites.Contains(pMe);
                    return Ok(pCheck);
                }
                case WorldBuilderCommands.addVisitor:
                {
                    AddVisitorParams pRequest = AddVisitorParams.Parser.ParseFrom(pData);
                    User pUser = Find(pRequest.VisitedId, null);
                    if (pUser == null)
                    {
                        return NoSuchUser();
                    }
                    AddVisit(pUser.lst_pVisitors, pMe, pRequest.MaxVisitors);
                    pMe.lst_pVisitedTowns.Remove(pUser);
                    pMe.lst_pVisitedTowns.Insert(0, pUser);
                    if (pMe.lst_pVisitedTowns.Count > pRequest.MaxVisitedTowns)
                    {
                        pMe.lst_pVisitedTowns.RemoveRange(pRequest.MaxVisitedTowns, pMe.lst_pVisitedTowns.Count - pRequest.MaxVisitedTowns);
                    }
                    return Ok(null);
                }
                case WorldBuilderCommands.getVisitors:
                {
                    GetVisitorsParams pRequest = GetVisitorsParams.Parser.ParseFrom(pData);
                    VisitorList pList = new VisitorList();
                    foreach (Visit pVisit in (pRequest.OnlyHelpers ? pMe.lst_pHelpers : pMe.lst_pVisitors).Take(pRequest.MaxVisitors))
                    {
                        VisitorList.Types.VisitorData pVisitor = new VisitorList.Types.VisitorData();
                        pVisitor.Id = pVisit.Visitor.Id;
                        pVisitor.Xp = pVisit.Visitor.Xp;
                        pVisitor.Name = pVisit.Visitor.Name;
                        pList.Visitors.Add(pVisitor);
                    }
                    return Ok(pList);
                }
                case WorldBuilderCommands.getLocations:
                    return Ok(InfoList(pMe.lst_pVisitedTowns.Take(GetLocationsParams.Parser.ParseFrom(pData).MaxLocations)));
                case WorldBuilderCommands.getNumRecentVisitors:
                {
                    GetNumRecentVisitorsParams pRequest = GetNumRecentVisitorsParams.Parser.ParseFrom(pData);
                    User pUser = Find(pRequest.UserId, pMe);
                    if (pUser == null)
                    {
                        return NoSuchUser();
                    }
                    NumRecentVisitors pNum = new NumRecentVisitors();
                    pNum.NumVisitors = (uint)pUser.lst_pVisitors.Count(pVisit => (DateTime.UtcNow - pVisit.Time).TotalSeconds <= pRequest.MinTimeInSeconds);
                    return Ok(pNum);
                }
                case WorldBuilderCommands.likeUser:
                {
                    User pUser = Find(LikeUserParams.Parser.ParseFrom(pData).UserId, null);
                    if (pUser == null)
                    {
                        return NoSuchUser();
                    }
                    LikeUserResponseData pLike = new LikeUserResponseData();
                    pLike.IsNewLike = pUser.set_pLikers.Add(pMe);
                    return Ok(pLike);
                }
                case WorldBuilderCommands.getNumLikes:
                {
                    User pUser = Find(GetNumLikesParams.Parser.ParseFrom(pData).UserId, pMe);
                    if (pUser == null)
                    {
                        return NoSuchUser();
                    }
                    GetNumLikesResponseData pNum = new GetNumLikesResponseData();
                    pNum.Num = (uint)pUser.set_pLikers.Count;
                    return Ok(pNum);
                }
                case WorldBuilderCommands.checkIsLiked:
                {
                    User pUser = Find(CheckIsLikedParams.Parser.ParseFrom(pData).UserId, null);
                    CheckIsLiked pCheck = new CheckIsLiked();
                    pCheck.IsLiked = pUser != null && pUser.set_pLikers.Contains(pMe);
                    return Ok(pCheck);
                }
                case WorldBuilderCommands.likeNPC:
                    m_set_pNPCLikers.Add(pMe);
                    return Ok(null);
                case WorldBuilderCommands.unlikeNPC:
                    m_set_pNPCLikers.Remove(pMe);
                    return Ok(null);
                case WorldBuilderCommands.getLikes_NPC:
                {
                    NumNPCLikes pNum = new NumNPCLikes();
                    pNum.NumLikes = m_set_pNPCLikers.Count;
                    return Ok(pNum);
                }

                // Group scores: the schema's score lists hold no fields, so the update is only
                // passed on.
                case WorldBuilderCommands.setUserLeaderboardScore:
                {
                    UpdateGroupScore pScore = UpdateGroupScore.Parser.ParseFrom(pData);
                    BroadcastStatus(pMe, StatusMessage.GroupScoreUpdated, pScore);
                    return Ok(null);
                }
                case WorldBuilderCommands.getCurrentUsersGroupScores:
                    return Ok(new GetCurrentUsersScoresResponseData());
                case WorldBuilderCommands.getFavoritesGroupScores:
                case WorldBuilderCommands.getGroupScoresForUserIds:
                    return Ok(new GetGroupScoresResponseData());
            }
            return new Reply((int)ResponseCode.invalidParameter, "Unknown command " + iCommand, null);
        }

        private Reply HandleBase(Connection pConnection, User pMe, BaseCommands eCommand, ByteString pData)
        {
            switch (eCommand)
            {
                case BaseCommands.getTime:
                {
                    TimeResponseData pTime = new TimeResponseData();
                    pTime.Time = Timestamp.FromDateTime(DateTime.UtcNow);
                    return Ok(pTime);
                }
                case BaseCommands.getMessages:
                {
                    uint iLimit = GetMessageParams.Parser.ParseFrom(pData).Limit;
                    GetMessageResponseData pList = new GetMessageResponseData();
                    pList.Messages.Add(pMe.lst_pMessages.Take(iLimit > 0 ? (int)iLimit : int.MaxValue));
                    return Ok(pList);
                }
                case BaseCommands.sendMessage:
                {
                    SendMessageData pRequest = SendMessageData.Parser.ParseFrom(pData);
                    foreach (ByteString pId in pRequest.UserIds)
                    {
                        User pUser = Find(pId, null);
                        if (pUser == null)
                        {
                            continue;
                        }
                        Message pMessage = new Message();
                        pMessage.UniqueId = NewId();
                        pMessage.SenderId = pMe.Id;
                        pMessage.Priority = pRequest.Priority;
                        pMessage.JsonString = pRequest.JsonString;
                        pUser.lst_pMessages.Add(pMessage);
                        if (pUser.Owner.Connection != null && pUser.Owner.Current == pUser && pUser.Owner.Connection.WatchedWorld == pUser.Id)
                        {
                            WorldBroadcastData pBroadcast = new WorldBroadcastData();
                            pBroadcast.Message = WorldMessage.MessageSent;
                            pBroadcast.Data = pMessage.ToByteString();
                            Connection pTo = pUser.Owner.Connection;
                            m_lst_fnBroadcasts.Add(() => SendSafely(pTo, (uint)BaseCommands.broadcastWorld, pBroadcast));
                        }
                    }
                    return Ok(null);
                }
                case BaseCommands.deleteMessages:
                {
                    HashSet<ByteString> set_pIds = new HashSet<ByteString>(DeleteMessagesData.Parser.ParseFrom(pData).MessageIds);
                    pMe.lst_pMessages.RemoveAll(pMessage => set_pIds.Contains(pMessage.UniqueId));
                    return Ok(null);
                }
                case BaseCommands.verifyIapReceiptIos:
                case BaseCommands.verifyIapReceiptAndroid:
                    // No store is reached from here, so no receipt is ever paid.
                    return new Reply((int)VerifyIapReceiptResponseCode.verificationFailed, "Receipts are not verified by the local server", null);
            }
            return new Reply((int)ResponseCode.invalidParameter, "Unknown command " + eCommand, null);
        }
        #endregion

        #region Helpers
        private static Reply Ok(IMessage pData)
        {
            return new Reply(0, null, pData);
        }

        private static Reply NoSuchUser()
        {
            return new Reply((int)ResponseCode.invalidParameter, "No such user", null);
        }

        // An id never begins with 0xFF, the byte by which the game marks its own special senders'
        // ids (SocialMessageManager).
        private static ByteString NewId()
        {
            byte[] ary_byId = RandomNumberGenerator.GetBytes(12);
            if (ary_byId[0] == 0xFF)
                ary_byId[0] = 0;
            return ByteString.CopyFrom(ary_byId);
        }

        /// <summary>
        /// An empty id stands for pDefault, the caller's own town where the request allows that.
        /// </summary>
        private User Find(ByteString pId, User pDefault)
        {
            if (pId == null || pId.IsEmpty)
            {
                return pDefault;
            }
            User pUser;
            m_dct_pId_to_pUser.TryGetValue(pId, out pUser);
            return pUser;
        }

        /// <summary>
        /// A recovery code is the town's id as the help screen shows it (URL-safe base64).
        /// </summary>
        public static string RecoveryCode(User pUser)
        {
            return pUser.Id.ToBase64().Replace('+', '-').Replace('/', '_');
        }

        private User FindByRecoveryCode(string strCode)
        {
            return m_dct_pId_to_pUser.Values.FirstOrDefault(pUser => RecoveryCode(pUser) == strCode);
        }

        private User FindByAuthId(UserAuthIdData.Types.Type eType, string strAuthId)
        {
            return strAuthId == null ? null : m_dct_pId_to_pUser.Values.FirstOrDefault(pUser => pUser.dct_eType_to_strAuthId.TryGetValue(eType, out string strId) && strId == strAuthId);
        }

        private void ReleaseAuthId(UserAuthIdData.Types.Type eType, string strAuthId)
        {
            User pHolder = FindByAuthId(eType, strAuthId);
            if (pHolder != null)
            {
                pHolder.dct_eType_to_strAuthId.Remove(eType);
            }
        }

        private static string AuthId(UserAuthIdData pAuth)
        {
            if (pAuth.Data.IsEmpty)
            {
                return null;
            }
            switch (pAuth.Type)
            {
                case UserAuthIdData.Types.Type.Facebook:
                    return UserAuthIdData.Types.FacebookData.Parser.ParseFrom(pAuth.Data).AccessToken;
                case UserAuthIdData.Types.Type.GooglePlay:
                    return UserAuthIdData.Types.GooglePlayData.Parser.ParseFrom(pAuth.Data).GooglePlayAuthId;
                default:
                    return pAuth.Data.ToBase64();
            }
        }

        /// <summary>
        /// Hands a town to another player and makes it that player's current town.
        /// </summary>
        private static void MoveTown(User pUser, Player pPlayer)
        {
            Player pOld = pUser.Owner;
            pOld.Towns.Remove(pUser);
            if (pOld.Current == pUser)
            {
                pOld.Current = pOld.Towns.FirstOrDefault();
            }
            pUser.Owner = pPlayer;
            if (!pPlayer.Towns.Contains(pUser))
            {
                pPlayer.Towns.Add(pUser);
            }
            pPlayer.Current = pUser;
        }

        private static IEnumerable<GameStateAtom> States(User pUser, IEnumerable<int> ary_iTypes)
        {
            foreach (int iType in ary_iTypes)
            {
                ByteString pState;
                if (pUser.dct_iType_to_pState.TryGetValue(iType, out pState))
                {
                    GameStateAtom pAtom = new GameStateAtom();
                    pAtom.StateType = iType;
                    pAtom.StateData = pState;
                    yield return pAtom;
                }
            }
        }

        private static string AuthIdOf(User pUser, UserAuthIdData.Types.Type eType)
        {
            string strId;
            return pUser.dct_eType_to_strAuthId.TryGetValue(eType, out strId) ? strId : string.Empty;
        }

        private static UserInfo Info(User pUser)
        {
            UserInfo pInfo = new UserInfo();
            pInfo.Id = pUser.Id;
            pInfo.Name = pUser.Name;
            pInfo.Xp = pUser.Xp;
            pInfo.FacebookId = AuthIdOf(pUser, UserAuthIdData.Types.Type.Facebook);
            pInfo.GameCenterId = AuthIdOf(pUser, UserAuthIdData.Types.Type.GameCenter);
            pInfo.GooglePlayId = AuthIdOf(pUser, UserAuthIdData.Types.Type.GooglePlay);
            pInfo.Tasks = Tasks(pUser);
            return pInfo;
        }

        private static UserInfoList InfoList(IEnumerable<User> lst_pUsers)
        {
            UserInfoList pList = new UserInfoList();
            pList.Users.Add(lst_pUsers.Where(pUser => pUser != null).Select(Info));
            return pList;
        }

        private IEnumerable<User> Followers(User pUser)
        {
            return m_dct_pId_to_pUser.Values.Where(pOther => pOther.lst_pFavorites.Contains(pUser));
        }

        /// <summary>
        /// The town's help tasks; one that expired with nobody helping is gone.
        /// </summary>
        private static TaskList Tasks(User pUser)
        {
            pUser.lst_pTasks.RemoveAll(pTask => pTask.Helper == null && pTask.Expires < DateTime.UtcNow);
            TaskList pList = new TaskList();
            foreach (HelpTask pTask in pUser.lst_pTasks)
            {
                TaskList.Types.HelpTask pInfo = new TaskList.Types.HelpTask();
                pInfo.TaskId = pTask.TaskId;
                if (pTask.Helper != null)
                {
                    pInfo.HelperId = pTask.Helper.Id;
                    pInfo.HelperName = pTask.Helper.Name;
                }
                pList.Tasks.Add(pInfo);
            }
            return pList;
        }

        private static bool HasOpenTasks(User pUser)
        {
            return pUser.lst_pTasks.Exists(pTask => pTask.Helper == null && !(pTask.Expires < DateTime.UtcNow));
        }

        private void HelpFlagChanged(User pUser, bool bHadOpenTasks)
        {
            bool bHasOpenTasks = HasOpenTasks(pUser);
            if (bHasOpenTasks != bHadOpenTasks)
            {
                BoolValue pFlag = new BoolValue();
                pFlag.Value = bHasOpenTasks;
                BroadcastStatus(pUser, StatusMessage.HelpFlagChanged, pFlag);
            }
        }

        private static void AddVisit(List<Visit> lst_pVisits, User pVisitor, int iMax)
        {
            lst_pVisits.RemoveAll(pVisit => pVisit.Visitor == pVisitor);
            Visit pNew = new Visit();
            pNew.Visitor = pVisitor;
            pNew.Time = DateTime.UtcNow;
            lst_pVisits.Insert(0, pNew);
            if (lst_pVisits.Count > iMax)
            {
                lst_pVisits.RemoveRange(iMax, lst_pVisits.Count - iMax);
            }
        }

        private Offering FindOffering(ByteString pId, User pSeller)
        {
            IEnumerable<User> lst_pSellers = pSeller != null ? new[] { pSeller } : m_dct_pId_to_pUser.Values;
            return lst_pSellers.SelectMany(pUser => pUser.lst_pOfferings).FirstOrDefault(pOffering => pOffering.Id == pId);
        }

        private static UserOffering OfferingInfo(Offering pOffering)
        {
            UserOffering pInfo = new UserOffering();
            pInfo.Id = pOffering.Id;
            pInfo.ItemId = pOffering.Data.ItemId;
            pInfo.ItemData = pOffering.Data.ItemData;
            pInfo.Quantity = pOffering.Data.Quantity;
            pInfo.Price = pOffering.Data.Price;
            pInfo.SoldToName = pOffering.SoldToName;
            pInfo.Advertised = pOffering.AdvertisedUntil > DateTime.UtcNow;
            pInfo.Slot = pOffering.Data.Slot;
            return pInfo;
        }

        /// <summary>
        /// Up to iNum advertised, unsold offerings of other towns, in random order.
        /// </summary>
        private AdvertisementList Ads(User pMe, uint iNum, Func<Offering, bool> fnMatches)
        {
            AdvertisementList pList = new AdvertisementList();
            IEnumerable<Offering> lst_pOfferings = m_dct_pId_to_pUser.Values.Where(pUser => pUser != pMe).SelectMany(pUser => pUser.lst_pOfferings)
                .Where(pOffering => !pOffering.Sold && pOffering.AdvertisedUntil > DateTime.UtcNow && fnMatches(pOffering))
                .OrderBy(pOffering => Random.Shared.Next()).Take((int)iNum);
            foreach (Offering pOffering in lst_pOfferings)
            {
                AdvertisementList.Types.MarketOffering pInfo = new AdvertisementList.Types.MarketOffering();
                pInfo.Id = pOffering.Id;
                pInfo.ItemId = pOffering.Data.ItemId;
                pInfo.ItemData = pOffering.Data.ItemData;
                pInfo.Quantity = pOffering.Data.Quantity;
                pInfo.Price = pOffering.Data.Price;
                pInfo.SellerId = pOffering.Seller.Id;
                pInfo.SellerName = pOffering.Seller.Name;
                pInfo.SellerXp = pOffering.Seller.Xp ?? 0;
                pInfo.FacebookId = AuthIdOf(pOffering.Seller, UserAuthIdData.Types.Type.Facebook);
                pInfo.GameCenterId = AuthIdOf(pOffering.Seller, UserAuthIdData.Types.Type.GameCenter);
                pInfo.GooglePlayId = AuthIdOf(pOffering.Seller, UserAuthIdData.Types.Type.GooglePlay);
                pList.Offerings.Add(pInfo);
            }
            return pList;
        }

        private void Sell(Connection pBuyer, Offering pOffering, string strBuyerName)
        {
            pOffering.Sold = true;
            pOffering.SoldToName = strBuyerName;
            PurchasedData pBroadcast = new PurchasedData();
            pBroadcast.OfferingId = pOffering.Id;
            pBroadcast.BuyerName = strBuyerName;
            BroadcastWorld(pBuyer, pOffering.Seller, WorldMessage.OfferingBought, pBroadcast);
        }

        private void RemoveOffering(Connection pConnection, Offering pOffering)
        {
            pOffering.Seller.lst_pOfferings.Remove(pOffering);
            OfferingIdData pBroadcast = new OfferingIdData();
            pBroadcast.OfferingId = pOffering.Id;
            BroadcastWorld(pConnection, pOffering.Seller, WorldMessage.OfferingRemoved, pBroadcast);
        }
        #endregion
    }
}
