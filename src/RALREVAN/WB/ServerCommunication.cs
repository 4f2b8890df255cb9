/*
 * Wraps each world-builder server command as a coroutine that sends one protobuf request and
 * delivers the reply through a caller-supplied response object. Every command method follows the
 * same path: it copies its arguments into a freshly built protobuf message (or sends none), passes
 * the command id, message and response to ConnectionManager.Get.SendRequest, wraps that in the
 * inherited TrackCoroutine, starts it on RALREVANEngine.Get, and yields the started coroutine.
 * Callers read results from the Response or GenericResponse they passed in, not from the
 * enumerator. The only shared state is the static reference to the most recently constructed
 * instance, which the static Get property returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using RALREVAN;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using TimeSpan = System.TimeSpan;

namespace RALREVAN.WB
{
	/// <summary>
	/// Extends the base ServerCommunication with world-builder market, help-task, user-event,
	/// social and game-state commands, all sent through the same ConnectionManager request path.
	/// </summary>
	public class ServerCommunication : RALREVAN.ServerCommunication
	{
		/// <summary>
		/// Holds the most recently constructed instance; it stays null until the first constructor
		/// runs and can be cleared again by the finalizer.
		/// </summary>
		private static ServerCommunication s_instance;
		/// <summary>
		/// Each new instance overwrites the static reference, so with several instances Get returns
		/// only the newest.
		/// </summary>
		public ServerCommunication()
		{
			s_instance = this;
		}
		static ServerCommunication() { }

		/** Singleton retrieval method. */
		public static ServerCommunication Get
		{
			// Returns null if no instance has been constructed yet, or after the current one was
			// finalized.
			get { return s_instance; }
		}

		/// <summary>
		/// Clears the static reference when an instance is finalized, but not for an
		/// instance that was already replaced by a newer one, which Get keeps returning.
		/// </summary>
		~ServerCommunication()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		#region WB specific commands
		/**
		 * Market Commands
		 */
		public virtual IEnumerator QueryUserOfferings(
			UserId? userId,
			Response<MarketList> result
		)
		{
			// A null userId is not left out: GetValueOrDefault turns it into default(UserId), and
			// that default value's proto form is what the server receives.
			UserIdData pData = userId.GetValueOrDefault().ToProto();
			// The method yields exactly once, handing back the started coroutine, so a caller that
			// yields on this enumerator waits on the tracked request before reading result.
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.queryUserOfferings,
							pData, result))
				);
		}
		
		public virtual IEnumerator GetRandomAds(
			uint numOfferings,
			uint maxLevel,
			Response<AdvertisementList> result
		)
		{
			// Asks for up to numOfferings random ads; maxLevel is copied as given, with no check
			// on the client side.
			RandomAdData pData = new RandomAdData();
			pData.NumOfferings = numOfferings;
			pData.MaxLevel = maxLevel;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.queryRandomAds,
							pData, result))
				);
		}
		
		public virtual IEnumerator GetRandomAdsForItemId(
			uint numOfferings,
			uint itemId,
			Response<AdvertisementList> result
		)
		{
			// Same request shape as GetRandomAds, but the second field selects an item id instead
			// of a level limit.
			RandomItemAdData pData = new RandomItemAdData();
			pData.NumOfferings = numOfferings;
			pData.ItemId = itemId;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.queryRandomAdsForItemId,
							pData, result))
				);
		}

		/// <summary>
		/// Posts an item for sale; the reply carries the id of the new offering in OfferingIdData.
		/// </summary>
		public virtual IEnumerator AddOffering(
			uint itemId,
      string itemData,
			uint slot,
			uint quantity,
			uint price,
      uint mustBuyTime,
      uint itemLevel,
			ulong advertisementLength,
			Response<OfferingIdData> result
		)
		{
			OfferingData pData = new OfferingData();
			pData.ItemId = itemId;
			// Google.Protobuf string setters throw on null, so a null itemData is sent as an empty
			// string instead of failing here.
			pData.ItemData = itemData ?? string.Empty;
			pData.Slot = slot;
			pData.Quantity = quantity;
			pData.Price = price;
      pData.MustBuyTime = mustBuyTime;
      pData.ItemLevel = itemLevel;
			pData.AdvertisementLength = new Duration();
			// The cast from ulong to long is unchecked, so lengths above long.MaxValue wrap to
			// negative seconds; for example 3600 becomes a Duration of 3600 seconds with zero
			// nanos.
			pData.AdvertisementLength.Seconds = (long)advertisementLength;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.addOffering,
							pData, result))
				);
		}

		public virtual IEnumerator BuyOffering(
			OfferingId offeringId,
			GenericResponse result
		)
		{
			// The offering is converted through ToProto, while CreateAdForOffering and
			// CollectPurchasedOffering copy the raw id field instead.
			OfferingIdData pData = offeringId.ToProto();
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.buyOffering,
							pData, result))
				);
		}

		public virtual IEnumerator CancelOffering(
			OfferingId offeringId,
			GenericResponse result
		)
		{
			OfferingIdData pData = offeringId.ToProto();
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.cancelOffering,
							pData, result))
				);
		}

		public virtual IEnumerator CreateAdForOffering(
			OfferingId offeringId,
			ulong adLifetime,
			GenericResponse result
		)
		{
			// Builds an ad for an existing offering; adLifetime follows the same unchecked
			// ulong-to-long seconds conversion as AddOffering.
			AdData pData = new AdData();
			pData.OfferingId = offeringId.id;
			pData.AdLifetime = new Duration();
			pData.AdLifetime.Seconds = (long)adLifetime;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.createAdForOffering,
							pData, result))
				);
		}

		public virtual IEnumerator CollectPurchasedOffering(
			OfferingId offeringId,
			bool bCheckIfSold,
			GenericResponse result
		)
		{
			CollectPurchasedData pData = new CollectPurchasedData();
			pData.OfferingId = offeringId.id;
			// Sends the caller's flag as it stands; what the server does with CheckIsSold is not
			// decided on the client side.
			pData.CheckIfSold = bCheckIfSold;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.collectPurchasedOffering,
							pData, result))
				);
		}
		
		/**
		 * Help Task Commands
		 */
		public virtual IEnumerator CreateHelpTask(
			string taskId,
			long? iDuration,
			GenericResponse result
		)
		{
			CreateHelpTaskData pData = new CreateHelpTaskData();
			// taskId is not null-checked; a null value would make the protobuf string setter throw
			// before any request is sent.
			pData.TaskId = taskId;
			// When iDuration is null the Duration message field is left unset, which the server
			// can tell apart from an explicit zero-second duration.
			if (iDuration != null)
			{
				pData.Duration = new Duration();
				pData.Duration.Seconds = iDuration.Value;
			}
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
						Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.createHelpTask,
						pData, result))
				);
		}
		
		public virtual IEnumerator CancelHelpTask(
			string taskId,
			GenericResponse result
		)
		{
			HelpTaskData pData = new HelpTaskData();
			pData.TaskId = taskId;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.cancelHelpTask,
							pData, result))
				);
		}
		
		public virtual IEnumerator CompleteHelpTask(
			UserId userId,
			string taskId,
			GenericResponse result
		)
		{
			CompleteHelpTaskData pData = new CompleteHelpTaskData();
			// The raw id field is assigned directly, so userId is sent exactly as given, with no
			// ToProto conversion.
			pData.UserId = userId._id;
			pData.TaskId = taskId;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.completeHelpTask,
							pData, result))
				);
		}
		
		public virtual IEnumerator GetHelpTasks(
			UserId? userId,
			Response<TaskList> result
		)
		{
			// As with QueryUserOfferings, a null userId sends the proto form of default(UserId)
			// rather than omitting the field.
			UserIdData pData = userId.GetValueOrDefault().ToProto();
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getHelpTasks,
							pData, result))
				);
		}
		
		public virtual IEnumerator DestroyHelpTasks(
			string[] taskIds,
			GenericResponse result
		)
		{
			DestroyHelpTasksData pData = new DestroyHelpTasksData();
			// RepeatedField.Add copies every element of the array; a null array or a null element
			// throws, and an empty array sends an empty list.
			pData.TaskIds.Add(taskIds);
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.destroyHelpTasks,
							pData, result))
				);
		}
		
		/**
		 * User Event commands
		 */
		public virtual IEnumerator CreateUserEvent(
			int eventType,
      uint capacity, 
      uint numFriendsOnlyslots,
			uint durationInSeconds,
			GenericResponse result
		)
		{
			CreateUserEventData pData = new CreateUserEventData();
			pData.EventType = eventType;
      		// Capacity and FriendsOnlySlots are copied without any check that the friends-only
      		// slots fit within capacity.
      		pData.Capacity = capacity;
      		pData.FriendsOnlySlots = numFriendsOnlyslots;
			pData.Duration = new Duration();
			// The uint widens to long without loss, so the largest value, 4294967295, becomes that
			// many seconds with no wrap.
			pData.Duration.Seconds = durationInSeconds;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.createUserEvent,
							pData, result))
				);
		}

		public virtual IEnumerator JoinUserEvent(
			UserId userId,
			int eventType,
			bool isStranger,
			GenericResponse result
		)
		{
			// isStranger and eventType are copied straight into the join request, and the user
			// being joined is given by its raw id field.
			JoinEventData pData = new JoinEventData();
			pData.UserId = userId._id;
			pData.EventType = eventType;
			pData.IsStranger = isStranger;

			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
					Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.joinUserEvent,
					pData, result))
			);
		}

		public virtual IEnumerator DeleteUserEvent(
			UserId? userId,
			int eventType,
			GenericResponse result
			)
		{
			EventData pData = new EventData();
			// Unlike the methods that use GetValueOrDefault, a null userId here leaves UserId at
			// its protobuf default, an empty ByteString, rather than sending default(UserId).
			if (userId != null)
			{
				// The explicit ByteString conversion is a user-defined operator on UserId, used
				// here in place of reading _id.
				pData.UserId = userId != null ? (ByteString) userId.Value : null;
			}
			pData.EventType = eventType;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.deleteUserEvent,
							pData, result))
				);
		}

		public virtual IEnumerator GetUserEventParticipants(
			UserId? userId,
			int eventType,
			Response<GetUserEventParticipantsResponseData> result
		)
		{
			EventData pData = new EventData();
			// Same null handling as DeleteUserEvent: the field is set only when a user is given,
			// here by reading _id directly.
			if (userId != null)
			{
				pData.UserId = userId.Value._id;
			}

			pData.EventType = eventType;
			yield return RALREVANEngine.Get.StartCoroutine(
					TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getUserEventParticipants,
							pData, result))
			);
		}
		
		public virtual IEnumerator GetUserEventsForUser(
					UserId? selectedUser,
					Response<GetUserEventsForUserResponseData> result
				)
		{
			// A null selectedUser sends the proto form of default(UserId), matching the other
			// UserIdData queries.
			UserIdData pData = selectedUser.GetValueOrDefault().ToProto();
			yield return RALREVANEngine.Get.StartCoroutine(
					TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getUserEventsForUser,
							pData, result))
					);
		}


		/**
		 * Favorites Commands
		 */
		public virtual IEnumerator GetFavorites(
			Response<UserInfoList> result
		)
		{
			// This SendRequest overload takes no payload, so the command carries only its id and
			// the response target.
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getFavorites,
							result))
				);
		}

		public virtual IEnumerator SetFavorite(
			UserId favoriteUser,
			bool bIsFavorite,
			uint maxFavorites,
			GenericResponse result
		)
		{
			// maxFavorites travels with each change, so the limit is passed in by the caller on
			// every call, not held by this class.
			SetFavoriteData pData = new SetFavoriteData();
			pData.FavoriteUserId = favoriteUser._id;
			pData.Favorite = bIsFavorite;
			pData.MaxFavorites = maxFavorites;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.setFavorite,
							pData, result))
				);
		}
		
		/// <summary>
		/// From here on the command methods are not virtual, so unlike the ones above a subclass
		/// cannot override them.
		/// </summary>
		public IEnumerator GetFollowers(
				Response<UserInfoList> result
			)
		{
			yield return RALREVANEngine.Get.StartCoroutine(
					TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getFollowers,
							result))
					);
		}
		
		public IEnumerator GetNumFollowers(
				UserId? pUser,
				Response<GetNumFollowersResponseData> pResult
				)
		{
			// A null pUser falls back to the proto form of default(UserId), as in GetHelpTasks.
			UserIdData pData = pUser.GetValueOrDefault().ToProto();
			yield return RALREVANEngine.Get.StartCoroutine(
					TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getNumFollowers,
							pData, pResult))
					);
		}
		
			/**
		 * Visitor Commands
		 */
		public IEnumerator AddVisitor(
			GenericResponse result,
			UserId pVisitedId,
			int nMaxVisitors,
			int nMaxVisitedTowns
		)
		{
			// From AddVisitor onward the response object comes first in the parameter list, unlike
			// the earlier commands, so a caller must pass arguments in this order.
			AddVisitorParams pData = new AddVisitorParams();
			pData.VisitedId = pVisitedId._id;
			pData.MaxVisitors = nMaxVisitors;
			pData.MaxVisitedTowns = nMaxVisitedTowns;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.addVisitor,
							pData, result))
				);
		}
		
		public IEnumerator GetVisitors(
			Response<VisitorList> result,
			int nMaxVisitors
		)
		{
			GetVisitorsParams pData = new GetVisitorsParams();
			pData.MaxVisitors = nMaxVisitors;
			// GetVisitors and GetHelpers send the same getVisitors command and differ only in this
			// flag.
			pData.OnlyHelpers = false;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getVisitors,
							pData, result))
				);
		}
		
		public IEnumerator GetHelpers(
			Response<VisitorList> result,
			int nMaxHelpers
		)
		{
			GetVisitorsParams pData = new GetVisitorsParams();
			pData.MaxVisitors = nMaxHelpers;
			// nMaxHelpers is stored in the MaxVisitors field, since helpers are requested through
			// the visitors query with OnlyHelpers set.
			pData.OnlyHelpers = true;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getVisitors,
							pData, result))
				);
		}
		
		public IEnumerator GetLocations(
			Response<UserInfoList> result,
			int nMaxLocations
		)
		{
			GetLocationsParams pData = new GetLocationsParams();
			// The limit is copied as given; negative or zero values are not rejected on the client
			// side.
			pData.MaxLocations = nMaxLocations;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getLocations,
							pData, result))
				);
		}
		
		public IEnumerator CheckIsFavorite(
			Response<CheckIsFavorite> result,
			UserId pUserId
		)
		{
			CheckIsFavoriteParams pData = new CheckIsFavoriteParams();
			// pUserId is not nullable here, so a specific user must always be named; the bytes
			// come from the explicit ByteString conversion.
			pData.UserId = (ByteString) pUserId;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.checkIsFavorite,
							pData, result))
				);
		}
		
		public IEnumerator CheckIsFollower(
			Response<CheckIsFollower> result,
			UserId pUserId
		)
		{
			CheckIsFollowerParams pData = new CheckIsFollowerParams();
			pData.UserId = (ByteString) pUserId;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.checkIsFollower,
							pData, result))
				);
		}
		
		public IEnumerator GetNumRecentVisitors(
			Response<NumRecentVisitors> result,
			UserId? pUserId,
			ulong nMinTimeInSeconds
		)
		{
			GetNumRecentVisitorsParams pData = new GetNumRecentVisitorsParams();
			// Only the UserId bytes are taken from the converted UserIdData, so a null pUserId
			// sends the bytes of default(UserId).
			pData.UserId = pUserId.GetValueOrDefault().ToProto().UserId;
			pData.MinTimeInSeconds = nMinTimeInSeconds;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getNumRecentVisitors,
							pData, result))
				);
		}
		
		/**
		 * Like commands
		 */
		public IEnumerator LikeUser(
			Response<LikeUserResponseData> result,
			UserId pUserId
		)
		{
			LikeUserParams pData = new LikeUserParams();
			// Likes the named user; the reply type LikeUserResponseData carries the result through
			// result.
			pData.UserId = (ByteString) pUserId;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.likeUser,
							pData, result))
				);
		}
		
		public IEnumerator GetNumLikes(
			Response<GetNumLikesResponseData> result,
			UserId? pUserId
		)
		{
			GetNumLikesParams pData = new GetNumLikesParams();
			// Same fallback as GetNumRecentVisitors: the bytes of default(UserId) are sent when
			// pUserId is null.
			pData.UserId = pUserId.GetValueOrDefault().ToProto().UserId;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getNumLikes,
							pData, result))
				);
		}
		
		public IEnumerator GetLikes_NPC(
			Response<NumNPCLikes> result
		)
		{
			// Like the other payload-free commands, this sends no user id, so which user is meant
			// is not set on the client side.
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getLikes_NPC,
							result))
				);
		}
		
		public IEnumerator LikeNPC(
			GenericResponse result
		)
		{
			// LikeNPC and UnlikeNPC send no payload and differ only in their command id, reporting
			// success or failure through the GenericResponse.
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.likeNPC,
							result))
				);
		}

		public IEnumerator UnlikeNPC(
			GenericResponse result
		)
		{
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.unlikeNPC,
							result))
				);
		}
		
		public IEnumerator CheckIsLiked(
			Response<CheckIsLiked> result,
			UserId pUserId
		)
		{
			CheckIsLikedParams pData = new CheckIsLikedParams();
			// The liked-status check sends only the target user's bytes, using the same ByteString
			// conversion as CheckIsFavorite and CheckIsFollower.
			pData.UserId = (ByteString) pUserId;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.checkIsLiked,
							pData, result))
				);
		}
		
		/**
		 * Worldbuilder Game State Commands
		 */
		public IEnumerator GetTownInfo(
			UserId pUserId,
			int[] ary_iGameStates,
			Response<GetTownInfoResponseData> pResponse
		)
		{
			GetGameStateData pData = new GetGameStateData();
			pData.UserId = (ByteString) pUserId;
			// Every requested state-type id is copied into the repeated field; a null array
			// throws, and an empty one asks for no state types.
			pData.StateTypes.Add(ary_iGameStates);
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.getTownInfo,
							pData, pResponse))
				);
		}
		
		public IEnumerator ExchangeRecoveryCode(
			string strRecoveryCode,
			Response<RecoveredTownData> pResponse
		)
		{
			ExchangeCodeParams pData = new ExchangeCodeParams();
			// The recovery code is sent unchanged; the matching town data comes back in pResponse
			// as RecoveredTownData.
			pData.RecoveryCode = strRecoveryCode;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.exchangeRecoveryCode,
							pData, pResponse))
				);
		}
		
		public IEnumerator SwitchToRecoveredGame(
			UserId pUserId,
			string strRecoveryCode,
			GenericResponse pResponse
		)
		{
			// Sends the user id together with a recovery code, the same kind of code that
			// ExchangeRecoveryCode takes.
			RecoverGameData pData = new RecoverGameData();
			pData.UserId = (ByteString) pUserId;
			pData.RecoveryCode = strRecoveryCode;
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(ConnectionManager.Get.SendRequest(
							Ralrevan.Gameserver.Worldbuilder.Proto.WorldBuilderCommands.switchToRecoveredGame,
							pData, pResponse))
				);
		}

    #endregion
		
		#region Client Tests
		/// <summary>
		/// Adds no world-builder tests of its own; it runs the base class tests inside a tracked
		/// coroutine and yields until they finish.
		/// </summary>
		protected override IEnumerator RunTestsImpl(byte[] authUser)
		{
			/** Client tests */
			yield return RALREVANEngine.Get.StartCoroutine(
				TrackCoroutine(base.RunTestsImpl(authUser))
			);
		}
		#endregion
	}
}
