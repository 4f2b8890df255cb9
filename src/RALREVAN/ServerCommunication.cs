/*
 * Wraps each game-server call in a Unity coroutine and defines the small value types and response
 * holders those calls fill in. Each request method builds a protobuf message from its arguments
 * and runs a ConnectionManager send, wrapped by TrackCoroutine and started through
 * RALREVANEngine's StartCoroutine. It then runs ForcedErrors, which can overwrite the response
 * with a debug-forced failure. Callers pass in a response object and, once the coroutine ends,
 * read its responseCode, its message and, for Response<T>, its data. The watch methods also
 * register a broadcast handler that decodes pushed messages and hands them to a listener
 * interface, and the static Get property returns the most recently constructed instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Google.Protobuf;
using RALREVAN;
using Google.Protobuf.WellKnownTypes;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using Ralrevan.Gameserver.Base.Proto;
using Ralrevan.Gameserver.Leaderboard.Proto;
using RALREVAN.Util;

namespace RALREVAN
{
    /// <summary>
    /// Instance methods keep no fields of their own; each request writes its outcome only into the
    /// response object the caller passes in.
    /// </summary>
    public class ServerCommunication : GameComponent
    {
        /// <summary>
        /// Same byte count as UserId.length and ClanId.length.
        /// </summary>
        private const uint mongoObjectIdLength = 12u;
        /// <summary>
        /// Set by every constructor call, so it refers to the most recently built instance; the
        /// finalizer clears it again.
        /// </summary>
        private static ServerCommunication s_instance;

        /// <summary>
        /// Registers this instance as the one Get returns, replacing any earlier one.
        /// </summary>
        public ServerCommunication()
        {
            s_instance = this;
        }

        /// <summary>
        /// Returns null before any instance is built or after the current one has been finalized.
        /// </summary>
        public static ServerCommunication Get
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Clears the static reference when an instance is finalized, only when it is the one Get
        /// currently returns.
        /// </summary>
        ~ServerCommunication()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Wraps a raw ByteString user id; a default UserId has a null _id, which ToProto and the
        /// ByteString conversion both handle.
        /// </summary>
        public struct UserId
        {
            /// <summary>
            /// Expected id size in bytes, checked by IsValid.
            /// </summary>
            public const uint length = 12;

            public UserId(ByteString id)
            {
                _id = id;
            }

            /// <summary>
            /// ByteString.CopyFrom copies the array, so later changes to the bytes returned by the
            /// restore code do not affect this id.
            /// </summary>
            public UserId(RestoreCode pCode)
                : this(ByteString.CopyFrom(pCode.GetBytes()))
            { }

            /// <summary>
            /// True only for a non-null id of exactly 12 bytes; an 11- or 13-byte string, or null,
            /// gives false.
            /// </summary>
            public static bool IsValid(ByteString pBytes)
            {
                return pBytes != null && pBytes.Length == length;
            }

            /// <summary>
            /// Requires a non-null _id, since ToByteArray is called on it directly.
            /// </summary>
            public void WriteToRestoreCode(RestoreCode pCode)
            {
                pCode.PutBytes(_id.ToByteArray());
            }

            /// <summary>
            /// Leaves UserId unset when _id is null, so a default UserId becomes an empty
            /// UserIdData message; the nullable UserId parameters of the request methods rely on
            /// this.
            /// </summary>
            public UserIdData ToProto()
            {
                UserIdData userData = new UserIdData();
                if (_id != null)
                {
                    userData.UserId = _id;
                }
                return userData;
            }

            /// <summary>
            /// Only another boxed UserId can compare equal; anything else, including a raw
            /// ByteString, gives false.
            /// </summary>
            public override bool Equals(object obj)
            {
                return (obj is UserId) && this == (UserId)obj;
            }

            public override int GetHashCode()
            {
                // Hashes the id bytes so ids with equal contents hash alike; needs a non-null _id.
                return _id.GetHashCode();
            }

            public override string ToString()
            {
                // Renders the id bytes as a Base64 string.
                return _id.ToBase64();
            }

            /// <summary>
            /// Lets a ByteString, such as a status broadcast's UserId field, be passed where a
            /// UserId is expected, as WatchUsersStatus does.
            /// </summary>
            public static implicit operator UserId(ByteString id)
            {
                return new UserId(id);
            }

            /// <summary>
            /// Maps a null id to ByteString.Empty, so a default UserId converts to zero bytes
            /// rather than null; GetGameState uses this when no user is given.
            /// </summary>
            public static implicit operator ByteString(UserId id)
            {
                return id._id ?? ByteString.Empty;
            }

            /// <summary>
            /// ByteString's == compares contents, so two ids built from separate copies of the same
            /// bytes are equal; two default ids, both holding null, are also equal.
            /// </summary>
            public static bool operator ==(UserId userId1, UserId userId2)
            {
                return userId1._id == userId2._id;
            }

            public static bool operator !=(UserId userId1, UserId userId2)
            {
                return !(userId1 == userId2);
            }

            /// <summary>
            /// Public and mutable; the request methods read it directly when filling repeated id
            /// lists.
            /// </summary>
            public ByteString _id;
        }

        /// <summary>
        /// Wraps an offering id with the same equality and conversion rules as UserId, without a
        /// length check or string form.
        /// </summary>
        public struct OfferingId
        {
            public OfferingId(ByteString id)
            {
                this.id = id;
            }

            /// <summary>
            /// Leaves OfferingId unset when id is null, as UserId.ToProto does.
            /// </summary>
            public OfferingIdData ToProto()
            {
                OfferingIdData offeringData = new OfferingIdData();
                if (id != null)
                {
                    offeringData.OfferingId = id;
                }
                return offeringData;
            }

            public override bool Equals(object obj)
            {
                return (obj is OfferingId) && this == (OfferingId)obj;
            }

            public override int GetHashCode()
            {
                return id.GetHashCode();
            }

            /// <summary>
            /// Used when WatchUserWorld passes a removed offering's raw ByteString to
            /// OnOfferingRemoved.
            /// </summary>
            public static implicit operator OfferingId(ByteString id)
            {
                return new OfferingId(id);
            }

            public static bool operator ==(OfferingId offeringId1, OfferingId offeringId2)
            {
                return offeringId1.id == offeringId2.id;
            }

            public static bool operator !=(OfferingId offeringId1, OfferingId offeringId2)
            {
                return !(offeringId1 == offeringId2);
            }

            public ByteString id;
        }

        /// <summary>
        /// Only holds the bytes; it defines no equality, hashing or proto conversion of its own, so
        /// == cannot be used on it.
        /// </summary>
        public struct ClanId
        {
            public const uint length = 12;

            public ClanId(ByteString _id)
            {
                this._id = _id;
            }
            public ByteString _id;
        }

        /// <summary>
        /// Codes the client writes into a response itself; server replies carry their own int
        /// codes, which BaseResponse stores unchanged, so a stored code need not match any value
        /// here.
        /// </summary>
        public enum ResponseCode
        {
            /// <summary>
            /// Zero means the request succeeded.
            /// </summary>
            success = 0,

            //Http error codes
            httpError = -100,
            connectionError = -101,
            clientError = -102,

            // This is only for debugging, when forcing errors
            forcedError = -10
        }

        /// <summary>
        /// Shared result holder: the request coroutines fill responseCode and message, and the
        /// caller reads them after the coroutine ends. Constructors are protected so only
        /// subclasses are built.
        /// </summary>
        public class BaseResponse
        {
            protected BaseResponse() { }
            protected BaseResponse(int responseCode, string message)
            {
                this.responseCode = responseCode;
                this.message = message;
            }

            /// <summary>
            /// Copies the code and message into another response; subclasses extend this to copy
            /// their payload too.
            /// </summary>
            public virtual void CopyTo(BaseResponse pOther)
            {
                pOther.responseCode = responseCode;
                pOther.message = message;
            }

            /// <summary>
            /// Takes the code and message from a decoded server Response envelope, replacing any
            /// earlier values.
            /// </summary>
            public virtual void MergeFrom(Response pResponse)
            {
                responseCode = pResponse.ResponseCode;
                message = pResponse.Message;
            }

            public override string ToString()
            {
                // Doubled braces are literal braces in string.Format, so a code of 0 and message
                // ok print as a small JSON-like object spread over three lines.
                return string.Format("{{\n\t\"responseCode\": {0},\n\t\"message\": \"{1}\"\n}}", responseCode, message);
            }

            /// <summary>
            /// Zero for success; otherwise a server code or one of the negative ResponseCode values
            /// written on the client.
            /// </summary>
            public int responseCode;
            public string message;
        }

        /// <summary>
        /// Response with no payload, used by calls whose reply only reports success or failure.
        /// </summary>
        public class GenericResponse : BaseResponse
        {
            public GenericResponse() { }
            public GenericResponse(int responseCode, string message) : base(responseCode, message) { }
        }

        /// <summary>
        /// Response that also decodes a typed protobuf payload; the new() constraint lets MergeFrom
        /// build a fresh T.
        /// </summary>
        public class Response<T> : BaseResponse where T : IMessage, new()
        {
            public Response() { }
            public Response(int responseCode, string message, T data)
                : base(responseCode, message)
            {
                this.data = data;
            }

            public override void CopyTo(BaseResponse pOther)
            {
                base.CopyTo(pOther);
                // The payload is copied only when the target has the same T; any other response
                // type receives only the code and message.
                Response<T> resultResponse = pOther as Response<T>;
                if (resultResponse != null)
                {
                    resultResponse.data = data;
                }
            }

            public override void MergeFrom(Response pResponse)
            {
                base.MergeFrom(pResponse);
                // A new T is created on each merge, so the payload from an earlier reply is
                // dropped rather than merged into.
                data = new T();
                // Decodes the envelope's Data field into the fresh payload.
                data.MergeFrom(pResponse.Data);
            }

            public override string ToString()
            {
                // A protobuf message's ToString gives its JSON form, so the payload nests as JSON
                // inside the outer object.
                return string.Format("{{\n\t\"responseCode\": {0},\n\t\"message\": \"{1}\",\n\t\"data\": {2}\n}}", responseCode, message, data.ToString());
            }


            /// <summary>
            /// Null until MergeFrom runs or a constructor sets it; GetSaveGameList checks for this
            /// before sorting.
            /// </summary>
            public T data;
        }

        /// <summary>
        /// Callbacks for world broadcasts; WatchUserWorld decodes each pushed message and calls the
        /// matching method.
        /// </summary>
        public interface WorldListener
        {
            void OnOfferingAdded(UserOffering offering);
            void OnOfferingPurchased(PurchasedData purchasedData);
            void OnOfferingRemoved(ServerCommunication.OfferingId offeringId);
            void OnHelpTaskCreated(HelpTaskData helpTaskData);
            void OnHelpTaskCompleted(CompleteHelpTaskMessage completeHelpTaskMessage);
            void OnHelpTaskCanceled(HelpTaskData helpTaskData);
            void OnMessageSent(Message messageData);
            void OnUserEventStarted(int eventType);
            void OnUserEventParticipantJoined(JoinEventData pJoinEventData);
            void OnUserEventEnded(int eventType);
        }

        /// <summary>
        /// Registers the broadcast decoder first, then opens a persistent watch on the given user's
        /// world, then applies any forced debug error.
        /// </summary>
        public virtual IEnumerator WatchUserWorld(ServerCommunication.UserId? userId, WorldListener listener, GenericResponse response)
        {
            // Each broadcast's Message value selects the proto type its Data is parsed into; a
            // value with no case is ignored. The delegate captures listener, so that listener
            // receives every broadcast this handler decodes.
            ConnectionManager.Get.ListenForCommand<WorldBroadcastData>((int)BaseCommands.broadcastWorld, delegate(WorldBroadcastData pBroadcastData)
            {
                switch (pBroadcastData.Message)
                {
                    case Ralrevan.Gameserver.Base.Proto.WorldMessage.offeringAdded:
                        UserOffering offeringAdded = new UserOffering();
                        offeringAdded.MergeFrom(pBroadcastData.Data);
                        listener.OnOfferingAdded(offeringAdded);
                        break;
                    case Ralrevan.Gameserver.Base.Proto.WorldMessage.offeringBought:
                        PurchasedData purchasedData = new PurchasedData();
                        purchasedData.MergeFrom(pBroadcastData.Data);
                        listener.OnOfferingPurchased(purchasedData);
                        break;
                    case Ralrevan.Gameserver.Base.Proto.WorldMessage.offeringRemoved:
                        OfferingIdData offeringId = new OfferingIdData();
                        offeringId.MergeFrom(pBroadcastData.Data);
                        // Only the raw id is forwarded; the implicit ByteString-to-OfferingId
                        // conversion wraps it.
                        listener.OnOfferingRemoved(offeringId.OfferingId);
                        break;
                    case Ralrevan.Gameserver.Base.Proto.WorldMessage.helpTaskCreated:
                        HelpTaskData helpTaskData = new HelpTaskData();
                        helpTaskData.MergeFrom(pBroadcastData.Data);
                        listener.OnHelpTaskCreated(helpTaskData);
                        break;
                    case Ralrevan.Gameserver.Base.Proto.WorldMessage.helpTaskCompleted:
                        CompleteHelpTaskMessage completeHelpTaskMessage = new CompleteHelpTaskMessage();
                        completeHelpTaskMessage.MergeFrom(pBroadcastData.Data);
                        listener.OnHelpTaskCompleted(completeHelpTaskMessage);
                        break;
                    case Ralrevan.Gameserver.Base.Proto.WorldMessage.helpTaskCanceled:
                        HelpTaskData canceledHelpTaskData = new HelpTaskData();
                        canceledHelpTaskData.MergeFrom(pBroadcastData.Data);
                        listener.OnHelpTaskCanceled(canceledHelpTaskData);
                        break;
                    case Ralrevan.Gameserver.Base.Proto.WorldMessage.messageSent:
                        Ralrevan.Gameserver.Base.Proto.Message message = new Ralrevan.Gameserver.Base.Proto.Message();
                        message.MergeFrom(pBroadcastData.Data);
                        listener.OnMessageSent(message);
                        break;
                    case Ralrevan.Gameserver.Base.Proto.WorldMessage.userEventStarted:
                        EventData startedEventData = new EventData();
                        startedEventData.MergeFrom(pBroadcastData.Data);
                        // Started and ended events share EventData, and only its EventType is
                        // passed on.
                        listener.OnUserEventStarted(startedEventData.EventType);
                        break;
                    case Ralrevan.Gameserver.Base.Proto.WorldMessage.userEventParticipantJoined:
                        JoinEventData joinEventData = new JoinEventData();
                        joinEventData.MergeFrom(pBroadcastData.Data);
                        listener.OnUserEventParticipantJoined(joinEventData);
                        break;
                    case Ralrevan.Gameserver.Base.Proto.WorldMessage.userEventEnded:
                        EventData endedEventData = new EventData();
                        endedEventData.MergeFrom(pBroadcastData.Data);
                        listener.OnUserEventEnded(endedEventData.EventType);
                        break;
                }
            });

            // A null userId becomes a default UserId whose ToProto leaves the id field unset.
            UserIdData proto = userId.GetValueOrDefault().ToProto();
            // Waits for the persistent request to finish before the forced-error step, so when a
            // debug flag is set the forced error replaces the real outcome rather than being
            // replaced by it.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.AddPersistentRequest(WorldBuilderCommands.worldWatchUser, proto, response)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(response, DebugOptions.Get.ServerErrors.WatchUserWorld_Error, DebugOptions.Get.ServerErrors.WatchUserWorld_Timeout, "WatchUserWorld")));
        }

        /// <summary>
        /// Closes the watch that WatchUserWorld opened; the id proto is built the same way, so a
        /// null userId again sends an unset id.
        /// </summary>
        public virtual IEnumerator EndWatchUserWorld(ServerCommunication.UserId? userId, GenericResponse response)
        {
            UserIdData proto = userId.GetValueOrDefault().ToProto();
            // RemovePersistentRequest takes both the original watch command and the end command
            // for this watch.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.RemovePersistentRequest(WorldBuilderCommands.worldWatchUser, WorldBuilderCommands.endWorldWatchUser, proto, response)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(response, DebugOptions.Get.ServerErrors.EndWatchUserWorld_Error, DebugOptions.Get.ServerErrors.EndWatchUserWorld_Timeout, "EndWatchUserWorld")));
        }

        /// <summary>
        /// Callbacks for per-user status broadcasts; each call carries the id of the user the
        /// broadcast names.
        /// </summary>
        public interface StatusListener
        {
            void OnHelpFlagChanged(ServerCommunication.UserId userId, bool flag);
            void OnEventStateChanged(ServerCommunication.UserId userId, int eventType);
            void OnGroupScoreUpdated(ServerCommunication.UserId userId, UpdateGroupScore pScoreUpdate);
        }
        /// <summary>
        /// Same order as WatchUserWorld: register the status decoder, open one persistent watch
        /// covering all ids, then apply any forced error.
        /// </summary>
        public virtual IEnumerator WatchUsersStatus(ServerCommunication.UserId[] userIds, StatusListener listener, GenericResponse response)
        {
            ConnectionManager.Get.ListenForCommand<StatusBroadcastData>((int)BaseCommands.broadcastStatus, delegate(StatusBroadcastData pBroadcastData)
            {
                StatusMessage pStatusMessage = pBroadcastData.Message;
                switch (pStatusMessage)
                {
                    case Ralrevan.Gameserver.Base.Proto.StatusMessage.helpFlagChanged:
                        BoolValue flag = new BoolValue();
                        flag.MergeFrom(pBroadcastData.Data);
                        // The flag arrives wrapped in a BoolValue and only its Value is passed on;
                        // the broadcast's UserId bytes convert implicitly to a UserId.
                        listener.OnHelpFlagChanged(pBroadcastData.UserId, flag.Value);
                        break;
                    case Ralrevan.Gameserver.Base.Proto.StatusMessage.userEventStateChanged:
                        EventData eventData = new EventData();
                        eventData.MergeFrom(pBroadcastData.Data);
                        listener.OnEventStateChanged(pBroadcastData.UserId, eventData.EventType);
                        break;
                    case Ralrevan.Gameserver.Base.Proto.StatusMessage.groupScoreUpdated:
                        UpdateGroupScore pGroupScoreUpdate = new UpdateGroupScore();
                        pGroupScoreUpdate.MergeFrom(pBroadcastData.Data);
                        listener.OnGroupScoreUpdated(pBroadcastData.UserId, pGroupScoreUpdate);
                        break;
                }
            });

            Ralrevan.Gameserver.Base.Proto.StatusWatchUsersData watchedUsers = new Ralrevan.Gameserver.Base.Proto.StatusWatchUsersData();
            // Every id needs a non-null _id, since protobuf repeated fields reject null elements;
            // an empty array sends a request listing no users.
            foreach(ServerCommunication.UserId userId in userIds)
            {
                watchedUsers.WatchedUsers.Add(userId._id);
            }
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.AddPersistentRequest(WorldBuilderCommands.statusWatchUsers, watchedUsers, response)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(response, DebugOptions.Get.ServerErrors.WatchUsersStatus_Error, DebugOptions.Get.ServerErrors.WatchUsersStatus_Timeout, "WatchUsersStatus")));
        }

        /// <summary>
        /// Builds the same user list as WatchUsersStatus does for the given ids, then closes the
        /// status watch under the matching end command.
        /// </summary>
        public virtual IEnumerator EndWatchUsersStatus(ServerCommunication.UserId[] userIds, GenericResponse response)
        {
            Ralrevan.Gameserver.Base.Proto.StatusWatchUsersData watchedUsers = new Ralrevan.Gameserver.Base.Proto.StatusWatchUsersData();
            foreach (ServerCommunication.UserId userId in userIds)
            {
                watchedUsers.WatchedUsers.Add(userId._id);
            }
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.RemovePersistentRequest(WorldBuilderCommands.statusWatchUsers, WorldBuilderCommands.endStatusWatchUsers, watchedUsers, response)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(response, DebugOptions.Get.ServerErrors.EndWatchUsersStatus_Error, DebugOptions.Get.ServerErrors.EndWatchUsersStatus_Timeout, "EndWatchUsersStatus")));
        }

        /// <summary>
        /// Sends getTime with no request payload; the server time arrives in result.data.
        /// </summary>
        public virtual IEnumerator GetServerTime(Response<TimeResponseData> result)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(BaseCommands.getTime, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.GetServerTime_Error, DebugOptions.Get.ServerErrors.GetServerTime_Timeout, "GetServerTime")));
        }

        /// <summary>
        /// iLimit goes into GetMessageParams.Limit as is; no clamping or check happens here.
        /// </summary>
        public virtual IEnumerator GetMessages(Response<GetMessageResponseData> result, uint iLimit)
        {
            Ralrevan.Gameserver.Base.Proto.GetMessageParams getParams = new Ralrevan.Gameserver.Base.Proto.GetMessageParams();
            getParams.Limit = iLimit;
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(BaseCommands.getMessages, getParams, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.GetMessages_Error, DebugOptions.Get.ServerErrors.GetMessages_Timeout, "GetMessages")));
        }

        /// <summary>
        /// Sends one message to every listed user; messageObject travels as the string
        /// JSON.SerializeToString produces for it.
        /// </summary>
        public virtual IEnumerator SendMessage(UserId[] userIds, uint priority, object messageObject, GenericResponse result)
        {
            Ralrevan.Gameserver.Base.Proto.SendMessageData sendMessageData = new Ralrevan.Gameserver.Base.Proto.SendMessageData();
            foreach (UserId userId in userIds)
            {
                sendMessageData.UserIds.Add(userId._id);
            }
            sendMessageData.Priority = priority;
            sendMessageData.JsonString = JSON.SerializeToString(messageObject);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(BaseCommands.sendMessage, sendMessageData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.SendMessage_Error, DebugOptions.Get.ServerErrors.SendMessage_Timeout, "SendMessage")));
        }

        public virtual IEnumerator DeleteMessages(ByteString[] messageIds, GenericResponse result)
        {
            DeleteMessagesData deleteMsgsData = new DeleteMessagesData();
            // Adds the whole array in one call; each element must be non-null for the repeated
            // field to accept it.
            deleteMsgsData.MessageIds.Add(messageIds);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(BaseCommands.deleteMessages, deleteMsgsData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.DeleteMessages_Error, DebugOptions.Get.ServerErrors.DeleteMessages_Timeout, "DeleteMessages")));
        }

        /// <summary>
        /// Asks for current scores in the group named by strGroupId; the reply fills result.data.
        /// </summary>
        public virtual IEnumerator GetCurrentUsersScores(string strGroupId, Response<GetCurrentUsersScoresResponseData> result)
        {
            GetCurrentUsersScoresData requestData = new GetCurrentUsersScoresData();
            requestData.GroupId = strGroupId;
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.getCurrentUsersGroupScores, requestData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.GetCurrentUsersScores_Error, DebugOptions.Get.ServerErrors.GetCurrentUsersScores_Timeout, "GetCurrentUsersScores")));
        }

        /// <summary>
        /// Reports one score for the given group and level; the reply only carries a code and
        /// message.
        /// </summary>
        public virtual IEnumerator SetUserLeaderboardScore(string strGroupId, string strLevelId, long score, GenericResponse result)
        {
            UpdateGroupScore updateData = new UpdateGroupScore();
            updateData.GroupId = strGroupId;
            updateData.LevelId = strLevelId;
            updateData.Score = score;

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.setUserLeaderboardScore, updateData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.SetUserLeaderboardScore_Error, DebugOptions.Get.ServerErrors.SetUserLeaderboardScore_Timeout, "SetUserLeaderboardScore")));
        }

        public virtual IEnumerator GetFavoritesLeaderboard(string strGroupId, Response<GetGroupScoresResponseData> result)
        {
            GetFavoritesGroupScoresData requestData = new GetFavoritesGroupScoresData();
            requestData.GroupId = strGroupId;
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.getFavoritesGroupScores, requestData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.GetFavoritesLeaderboard_Error, DebugOptions.Get.ServerErrors.GetFavoritesLeaderboard_Timeout, "GetFavoritesLeaderboard")));
        }

        /// <summary>
        /// Its forced errors read the GetFriendsLeaderboard debug options and use that name in the
        /// message, not this method's name.
        /// </summary>
        public IEnumerator GetGroupScoresForUserIds(string strGroupId, ServerCommunication.UserId[] ary_friendIds, Response<GetGroupScoresResponseData> pResponse)
        {
            GetGroupScoresForUsersData requestData = new GetGroupScoresForUsersData();
            requestData.GroupId = strGroupId;
            int iNumFriends = ary_friendIds.Length;
            for (int i = 0; i < iNumFriends; i++)
            {
                requestData.UserIds.Add(ary_friendIds[i]._id);
            }

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.getGroupScoresForUserIds, requestData, pResponse)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(pResponse, DebugOptions.Get.ServerErrors.GetFriendsLeaderboard_Error, DebugOptions.Get.ServerErrors.GetFriendsLeaderboard_Timeout, "GetFriendsLeaderboard")));
        }

        /// <summary>
        /// Opens the connection with stored auth bytes; ToByteArray copies them into a new array
        /// for InitializeConnection.
        /// </summary>
        public virtual IEnumerator LoginWithExistingUser(ByteString auth, GenericResponse result)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.InitializeConnection(auth.ToByteArray(), result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.LoginWithExistingUser_Error, DebugOptions.Get.ServerErrors.LoginWithExistingUser_Timeout, "LoginWithExistingUser")));
        }

        /// <summary>
        /// Opens the connection by creating a user whose request carries the save game's version
        /// number; the reply's AuthData lands in result.data.
        /// </summary>
        public virtual IEnumerator LoginWithNewUser(Response<AuthData> result)
        {
            CreateUserData createUserData = new CreateUserData();
            createUserData.VersionNumber = JSONData.Get.SaveGame.VersionNumber;
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.InitializeConnection(createUserData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.LoginWithNewUser_Error, DebugOptions.Get.ServerErrors.LoginWithNewUser_Timeout, "LoginWithNewUser")));
        }

        /// <summary>
        /// With no queryUser, a default UserId is sent, whose proto has no id set.
        /// </summary>
        public virtual IEnumerator QueryUser(Response<UserInfo> result, ServerCommunication.UserId? queryUser = default(ServerCommunication.UserId?))
        {
            UserIdData proto = queryUser.GetValueOrDefault().ToProto();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.queryUser, proto, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.QueryUser_Error, DebugOptions.Get.ServerErrors.QueryUser_Timeout, "QueryUser")));
        }

        /// <summary>
        /// Queries several users in one request; as with the status watch, each id must have a
        /// non-null _id.
        /// </summary>
        public virtual IEnumerator QueryUsers(Response<UserInfoList> result, ServerCommunication.UserId[] userIds)
        {
            UserListData userListData = new UserListData();
            foreach (ServerCommunication.UserId userId in userIds)
            {
                userListData.UserIds.Add(userId._id);
            }
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.queryUsers, userListData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.QueryUsers_Error, DebugOptions.Get.ServerErrors.QueryUsers_Timeout, "QueryUsers")));
        }

        /// <summary>
        /// The currency casts narrow long to int; in an unchecked context a value above
        /// int.MaxValue wraps, so 2147483648 arrives as -2147483648. Xp takes the nullable value
        /// directly.
        /// </summary>
        public virtual IEnumerator UpdateUser(string strName, GenericResponse result, long? iXp, long iSoftCurrency, long iHardCurrency)
        {
            UserUpdateInfo updateInfo = new UserUpdateInfo();
            updateInfo.Name = strName;
            updateInfo.Xp = iXp;
            updateInfo.SoftCurrency = (int)iSoftCurrency;
            updateInfo.HardCurrency = (int)iHardCurrency;
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.updateUser, updateInfo, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.UpdateUser_Error, DebugOptions.Get.ServerErrors.UpdateUser_Timeout, "UpdateUser")));
        }

        /// <summary>
        /// Sends all auth ids under a single auth type; the reply is parsed as UserListData into
        /// result.data.
        /// </summary>
        public virtual IEnumerator ExchangeAuthIdsForUserIds(UserAuthIdData.Types.Type eAuthType, string[] ary_strAuthId, Response<UserListData> result)
        {
            UserAuthIdList authIdList = new UserAuthIdList();
            authIdList.Type = eAuthType;
            authIdList.AuthIds.Add(ary_strAuthId);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.exchangeAuthIdsForUserIds, authIdList, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.ExchangeAuthIdsForUserIds_Error, DebugOptions.Get.ServerErrors.ExchangeAuthIdsForUserIds_Timeout, "ExchangeAuthIdsForUserIds")));
        }

        /// <summary>
        /// Sends pAuthData under associateUser; the reply is parsed as DuplicateUserData into
        /// result.data.
        /// </summary>
        public virtual IEnumerator AssociateUser(UserAuthIdData pAuthData, Response<DuplicateUserData> result)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.associateUser, pAuthData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.AssociateUser_Error, DebugOptions.Get.ServerErrors.AssociateUser_Timeout, "AssociateUser")));
        }

        /// <summary>
        /// Same request body as AssociateUser but sent under migrateExistingToUser, and only a code
        /// and message come back.
        /// </summary>
        public virtual IEnumerator MigrateExistingToCurrent(UserAuthIdData pAuthData, GenericResponse result)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.migrateExistingToUser, pAuthData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.MigrateExistingToCurrent_Error, DebugOptions.Get.ServerErrors.MigrateExistingToCurrent_Timeout, "MigrateExistingToCurrent")));
        }

        /// <summary>
        /// Same request body again, sent under migrateToExistingUser, with only a code and message
        /// in the reply.
        /// </summary>
        public virtual IEnumerator MigrateToExistingAccount(UserAuthIdData pAuthData, GenericResponse result)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.migrateToExistingUser, pAuthData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.MigrateToExistingAccount_Error, DebugOptions.Get.ServerErrors.MigrateToExistingAccount_Timeout, "MigrateToExistingAccount")));
        }

        /// <summary>
        /// Orders save games newest first by comparing y against x: if y was played later the
        /// result is positive, so x is placed after y.
        /// </summary>
        private class SaveGameComparer : System.Collections.Generic.Comparer<SaveGameListData.Types.SaveGame>
        {
           public override int Compare(SaveGameListData.Types.SaveGame x, SaveGameListData.Types.SaveGame y)
           {
              // ToDateTime on a protobuf Timestamp gives a UTC DateTime, so the order does not
              // depend on the local time zone.
              return Comparer<DateTime>.Default.Compare(y.LastPlayed.ToDateTime(), x.LastPlayed.ToDateTime());
           }
        }

        /// <summary>
        /// After the reply and any forced error, sorts the returned save games so the most recently
        /// played comes first.
        /// </summary>
        public IEnumerator GetSaveGameList(Response<SaveGameListData> result)
        {
            GetSaveGameListData message = new GetSaveGameListData();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.getSaveGameList, message, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.GetSaveGameList_Error, DebugOptions.Get.ServerErrors.GetSaveGameList_Timeout, "GetSaveGameList")));
            // Sorts in place through an IList adapter. Skipped when no payload was merged, as after
            // a failed reply.
            if (result.data != null)
            {
                ArrayList.Adapter((IList)result.data.SaveGames).Sort(new SaveGameComparer());
            }
        }

        /// <summary>
        /// Assigns _id to the proto directly rather than through ToProto, so the id must be
        /// non-null for the protobuf setter to accept it.
        /// </summary>
        public IEnumerator MigrateToSaveGame(ServerCommunication.UserId userId, GenericResponse result)
        {
            UserIdData message = new UserIdData();
            message.UserId = userId._id;
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.migrateToSaveGame, message, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.MigrateToSaveGame_Error, DebugOptions.Get.ServerErrors.MigrateToSaveGame_Timeout, "MigrateToSaveGame")));
        }

        /// <summary>
        /// A null userId sends ByteString.Empty through UserId's implicit conversion rather than a
        /// null the protobuf setter would reject.
        /// </summary>
        public virtual IEnumerator GetGameState(int[] stateTypes, Response<GameStateList> result, ServerCommunication.UserId? userId = default(ServerCommunication.UserId?))
        {
            GetGameStateData stateData = new GetGameStateData();
            // Adds every entry of stateTypes to the request's repeated field.
            stateData.StateTypes.Add(stateTypes);
            stateData.UserId = userId.GetValueOrDefault();

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.getGameState, stateData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.GetGameState_Error, DebugOptions.Get.ServerErrors.GetGameState_Timeout, "GetGameState")));
        }

        /// <summary>
        /// Uploads all given state atoms in one GameStateList; the reply only carries a code and
        /// message.
        /// </summary>
        public virtual IEnumerator SetGameState(List<GameStateAtom> gameStates, GenericResponse result)
        {
            GameStateList stateData = new GameStateList();
            stateData.GameStates.Add(gameStates);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(WorldBuilderCommands.setGameState, stateData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.SetGameState_Error, DebugOptions.Get.ServerErrors.SetGameState_Timeout, "SetGameState")));
        }

        /// <summary>
        /// Passes the iOS receipt bytes and purchase details through unchanged; the price travels
        /// as text, not as a number.
        /// </summary>
        public IEnumerator VerifyIapReceiptIos(ByteString pReceipt, string strProductIdentifier, string strTransactionIdentifier, string strBundleIdentifier, string strResourceCode, string strCountryCode, string strCurrencyCode, string strPrice, string strAppVersion, GenericResponse result)
        {
            VerifyIapReceiptIosArgs verifyData = new VerifyIapReceiptIosArgs();
            verifyData.Receipt = pReceipt;
            verifyData.ProductIdentifier = strProductIdentifier;
            verifyData.TransactionIdentifier = strTransactionIdentifier;
            verifyData.BundleId = strBundleIdentifier;
            verifyData.ResourceCode = strResourceCode;
            verifyData.CountryCode = strCountryCode;
            verifyData.CurrencyCode = strCurrencyCode;
            verifyData.Price = strPrice;
            verifyData.AppVersion = strAppVersion;
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(BaseCommands.verifyIapReceiptIos, verifyData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.VerifyIapReceiptIos_Error, DebugOptions.Get.ServerErrors.VerifyIapReceiptIos_Timeout, "VerifyIapReceiptIos")));
        }

        /// <summary>
        /// Android counterpart: the purchase data string and its signature bytes are sent with the
        /// same store details as the iOS call.
        /// </summary>
        public IEnumerator VerifyIapReceiptAndroid(string strPurchaseData, ByteString pSignature, string strResourceCode, string strCountryCode, string strCurrencyCode, string strPrice, string strAppVersion, GenericResponse result)
        {
            VerifyIapReceiptAndroidArgs verifyData = new VerifyIapReceiptAndroidArgs();
            verifyData.PurchaseData = strPurchaseData;
            verifyData.Signature = pSignature;
            verifyData.ResourceCode = strResourceCode;
            verifyData.CountryCode = strCountryCode;
            verifyData.CurrencyCode = strCurrencyCode;
            verifyData.Price = strPrice;
            verifyData.AppVersion = strAppVersion;
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ConnectionManager.Get.SendRequest(BaseCommands.verifyIapReceiptAndroid, verifyData, result)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ForcedErrors(result, DebugOptions.Get.ServerErrors.VerifyIapReceiptAndroid_Error, DebugOptions.Get.ServerErrors.VerifyIapReceiptAndroid_Timeout, "VerifyIapReceiptAndroid")));
        }

        /// <summary>
        /// Starts the test coroutine without waiting for it; the base RunTestsImpl does nothing, so
        /// tests only run where a subclass overrides it.
        /// </summary>
        public virtual void RunTests(byte[] authUser)
        {
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RunTestsImpl(authUser)));
        }

        /// <summary>
        /// Hands the coroutine to ConnectionManager's tracker and returns the enumerator it gives
        /// back; every request here passes through this before StartCoroutine.
        /// </summary>
        public IEnumerator TrackCoroutine(IEnumerator coroutine, string strContext = "")
        {
            return ConnectionManager.Get.TrackCoroutine(coroutine, strContext);
        }

        /// <summary>
        /// Ends at once; subclasses supply the actual test steps.
        /// </summary>
        protected virtual IEnumerator RunTestsImpl(byte[] authUser)
        {
            yield break;
        }

        /// <summary>
        /// Overwrites a response with a forced error when a debug flag asks for one. bError wins
        /// over bTimeout; with only bTimeout the coroutine first waits Timeout_Time seconds, then
        /// writes the same error, so callers see a slow failure. With neither flag it ends without
        /// touching result.
        /// </summary>
        protected IEnumerator ForcedErrors(BaseResponse result, bool bError, bool bTimeout, string strContext)
        {
            if (bError)
            {
                // Uses code -10, apart from the -100 range of the HTTP codes, so a forced failure
                // can be told apart from a real one.
                result.responseCode = (int)ResponseCode.forcedError;
                result.message = "An error for " + strContext + " was forced via a debug option";
            }
            else if (bTimeout)
            {
                // WaitForSeconds follows Time.timeScale, so while timeScale is 0 this wait does
                // not end.
                yield return new WaitForSeconds(DebugOptions.Get.ServerErrors.Timeout_Time);
                result.responseCode = (int)ResponseCode.forcedError;
                result.message = "An error for " + strContext + " was forced via a debug option";
            }
        }
    }
}
