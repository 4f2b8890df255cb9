/*
 * Receives world events from the server and forwards them to the market, help, message and
 * user-event managers. StopWatchingWorld only queues a user ID. StartWatchingCurrentWorld first
 * ends the watch for each queued ID in order, then starts watching the current world. While the
 * queue holds any ID, incoming events are dropped. Offline mode sends no watch requests.
 */
using Ralrevan.Gameserver.Worldbuilder.Proto;
using static RALREVAN.ServerCommunication;
using System.Collections;
using System.Collections.Generic;

namespace RALREVAN.WB
{
	public class WorldListenerManager : GameComponent, WorldListener
	{
		private static WorldListenerManager s_instance;

		private Queue<UserId?> m_queue_ulUserIdToStopWatching = new Queue<UserId?>();

		#region Lifecycle
		public WorldListenerManager()
		{
			s_instance = this;
		}
		public static WorldListenerManager Get
		{
			get { return s_instance; }
		}
		~WorldListenerManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		#endregion

		public IEnumerator StartWatchingCurrentWorld()
		{
			if (!RALREVAN.DebugOptions.Get.OfflineMode)
			{
				while (m_queue_ulUserIdToStopWatching.Count > 0)
				{
					// Uses Peek, then Dequeue after the request completes, so CanHandleEvents
					// stays false until the last stop request has finished.
					UserId? userId = m_queue_ulUserIdToStopWatching.Peek();
					yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(StopWatchingWorldImpl(userId)));
					m_queue_ulUserIdToStopWatching.Dequeue();
				}

				// Null stands for the home world; otherwise the current world's user ID is
				// watched.
				UserId? ulUserId = GameLogic.Get.IsInHomeWorld() ? null : GameLogic.Get.UserIDOfCurrentWorld;
				GenericResponse response = new GenericResponse();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.WatchUserWorld(ulUserId, this, response)));
				// A nonzero response code goes to the error handler and the coroutine ends.
				if (response.responseCode != 0)
				{
					GameLogic.Get.HandleError(response.message);
					yield break;
				}
			}
		}

		public void StopWatchingWorld(UserId? ulUserId)
		{
			// Nothing is sent here; the request goes out on the next StartWatchingCurrentWorld.
			m_queue_ulUserIdToStopWatching.Enqueue(ulUserId);
		}

		public void OnOfferingAdded(UserOffering pOffering)
		{
			if (CanHandleEvents())
				PlayerMarketManager.Get.OnOfferingAdded(pOffering);
		}

		public void OnOfferingPurchased(Ralrevan.Gameserver.Worldbuilder.Proto.PurchasedData pPurchasedData)
		{
			if (CanHandleEvents())
				PlayerMarketManager.Get.OnOfferingPurchased(pPurchasedData);
		}

		public void OnOfferingRemoved(OfferingId ulOfferingId)
		{
			if (CanHandleEvents())
				PlayerMarketManager.Get.OnOfferingRemoved(ulOfferingId);
		}

		public void OnHelpTaskCreated(HelpTaskData helpTaskData)
		{
			if (CanHandleEvents())
				SocialHelpManager.Get.OnHelpTaskCreated(helpTaskData);
		}

		public void OnHelpTaskCompleted(CompleteHelpTaskMessage completeHelpTaskMessage)
		{
			if (CanHandleEvents())
				SocialHelpManager.Get.OnHelpTaskCompleted(completeHelpTaskMessage);
		}

		public void OnHelpTaskCanceled(HelpTaskData helpTaskData)
		{
			if (CanHandleEvents())
				SocialHelpManager.Get.OnHelpTaskCanceled(helpTaskData);
		}

		public void OnMessageSent(Ralrevan.Gameserver.Base.Proto.Message messageData)
		{
			if (CanHandleEvents())
				SocialMessageManager.Get.OnMessageSent(messageData);
		}

		public void OnUserEventStarted(int eventType)
		{
			if (CanHandleEvents())
				SocialUserEventManager.Get.OnUserEventStarted(eventType);
		}

		public void OnUserEventParticipantJoined(JoinEventData pJoinEventData)
		{
			// The joined flag passed on is the inverse of IsStranger.
			if (CanHandleEvents())
				SocialUserEventManager.Get.OnUserEventParticipantJoined(pJoinEventData.EventType, !pJoinEventData.IsStranger);
		}

		public void OnUserEventEnded(int eventType)
		{
			if (CanHandleEvents())
				SocialUserEventManager.Get.OnUserEventEnded(eventType);
		}

		private IEnumerator StopWatchingWorldImpl(UserId? ulUserId)
		{
			if (!RALREVAN.DebugOptions.Get.OfflineMode)
			{
				GenericResponse response = new GenericResponse();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.EndWatchUserWorld(ulUserId, response)));
				// As with starting a watch, a nonzero code is reported and the coroutine stops,
				// after which the caller dequeues the ID.
				if (response.responseCode != 0)
				{
					GameLogic.Get.HandleError(response.message);
					yield break;
				}
			}
		}

		private bool CanHandleEvents()
		{
			// Events are handled only when no stop request is pending.
			return m_queue_ulUserIdToStopWatching.Count == 0;
		}
	}
}
