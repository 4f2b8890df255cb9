/*
 * Coordinates the railroad trains, which are keyed by slot. It creates them, queues them for
 * departure or arrival, and lets only one "current" train run its Update at a time. Ready
 * notifications add trains to first-in-first-out lists. Whenever no train is current,
 * SetCurrentUpdatingTrain promotes the head of the departure list, or the head of the arrival list
 * if there are no departures, and the finished-departing and finished-disappearing notifications
 * clear the current train so that promotion can happen again. A separate list of affordable trains
 * and a dirty flag decide which idle train is shown while none is current. The order board context
 * from SetOrderContext is handed to each new train and used to find the building and orders, so it
 * must be set first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;

namespace Game
{
	/* --------------------------------------------------------------------------------------- */
	public class RailroadTrainManager : GameComponent
	{
		//------------------------------------------------------------------------------------------------------------
		#region Member Data

		private static RailroadTrainManager s_instance;

		/// <summary>
		/// Train shown idling at the station; ChangeDisplayedTrain hides it before choosing a
		/// replacement, and it is null whenever a train is current.
		/// </summary>
		private RailroadTrain m_pCurrentDisplayedTrain;

		/// <summary>
		/// The one train updated each frame; null lets SetCurrentUpdatingTrain promote a queued
		/// train.
		/// </summary>
		private RailroadTrain m_pCurrentTrain;

		/// <summary>
		/// Departure queue, served from its head, and always drained before the arrival queue is
		/// used.
		/// </summary>
		private List<RailroadTrain> m_lst_pReadyToDepartTrains = new List<RailroadTrain>();
		/// <summary>
		/// Arrival queue, consulted only when the departure queue is empty.
		/// </summary>
		private List<RailroadTrain> m_lst_pReadyToArriveTrains = new List<RailroadTrain>();
		/// <summary>
		/// Passed to every train at creation; while null, Update skips the collectible bubble
		/// entirely.
		/// </summary>
		private string              m_strOrderBoardContext;
		/// <summary>
		/// Trains with an affordable order that is ready to fill; the head is shown idling when no
		/// train is current.
		/// </summary>
		private List<RailroadTrain> m_lst_pReadyToBeSeenTrains = new List<RailroadTrain>();

		/// <summary>
		/// One train per slot; most methods index it directly and throw KeyNotFoundException for a
		/// slot that was never created, so check with TrainExists first.
		/// </summary>
		private Dictionary<int, RailroadTrain> m_dct_nSlot_to_pTrain = new Dictionary<int, RailroadTrain>();

		/// <summary>
		/// Set by Notify_ResourcesChanged so that the next Update with no current train re-picks
		/// the displayed train.
		/// </summary>
		private bool m_bDirtyTrains;

		#endregion

		//------------------------------------------------------------------------------------------------------------
		#region De/Constructors

		public RailroadTrainManager() : base()
		{
			// The instance is reachable through Get only after construction, and the finalizer
			// clears it only if it still refers to this instance.
			s_instance = this;
		}

		///--------------------------------------------------------------------------------------------
		~RailroadTrainManager()
		{
			if (s_instance == this)
				s_instance = null;
		}

		///--------------------------------------------------------------------------------------------
		public static RailroadTrainManager Get { get { return s_instance; } }

		#endregion

		//------------------------------------------------------------------------------------------------------------
		#region Methods 

		public void Shutdown()
		{
			// Clearing the context stops the bubble logic in Update; trains already created keep
			// the context they were given.
			m_strOrderBoardContext = null;
		}

		/// <summary>
		/// The spec is taken by index, so slot n uses the nth spec loaded by
		/// RailroadTrainSpecManager; an existing slot is left untouched.
		/// </summary>
		public void CreateRailroadTrain(int nSlot)
		{
			if (m_dct_nSlot_to_pTrain.ContainsKey(nSlot))
				return;

			m_dct_nSlot_to_pTrain.Add(nSlot, new RailroadTrain(RailroadTrainSpecManager.Get.GetTrainSpec(nSlot), nSlot, m_strOrderBoardContext));
		}

		/// <summary>
		/// If the slot already exists, the old order is not queued on it.
		/// </summary>
		public void CreateReturningRailroadTrain(int nSlot, RALREVAN.WB.ResourceOrder pOldOrder)
		{
			if (m_dct_nSlot_to_pTrain.ContainsKey(nSlot))
				return;

			RailroadTrain pNewTrain = new RailroadTrain(RailroadTrainSpecManager.Get.GetTrainSpec(nSlot), nSlot, m_strOrderBoardContext);
			m_dct_nSlot_to_pTrain.Add(nSlot, pNewTrain);
			pNewTrain.QueueOrder(pOldOrder, false);
		}

		public bool TrainExists(int nSlot)
		{
			return m_dct_nSlot_to_pTrain.ContainsKey(nSlot);
		}

		public RailroadTrain GetRailroadTrain(int nSlot)
		{
			return m_dct_nSlot_to_pTrain[nSlot];
		}

		/// <summary>
		/// The train is added to the departure queue unless it is already current or already
		/// queued, and a train that is already queued keeps its earlier order.
		/// </summary>
		public void Notify_TrainReadyForDeparture(int nSlot, ResourceOrder pOrder)
		{
			RailroadTrain pQueuedTrain = m_lst_pReadyToDepartTrains.Find(x => x.IndexedSlot == nSlot);
			RailroadTrain pReadyTrain = m_dct_nSlot_to_pTrain[nSlot];
			
			//Just replace it if this is an update to the ReadyToDepart
			if (m_pCurrentTrain != pReadyTrain && pQueuedTrain == null)
				m_lst_pReadyToDepartTrains.Add(pReadyTrain);

			// The order is queued even when the train is already current, so an update refreshes
			// the active train's order; a train already waiting to depart keeps its queued order.
			if (pQueuedTrain == null)
				pReadyTrain.QueueOrder(pOrder, false);
			// If nothing is current, the train just queued may be promoted here, and
			// SetCurrentUpdatingTrain notifies it as part of the promotion.
			SetCurrentUpdatingTrain();

			if (m_pCurrentTrain == pReadyTrain)
				pReadyTrain.Notify_TrainReadyForDeparture();
		}

		/// <summary>
		/// A train that is already queued for arrival is not added a second time.
		/// </summary>
		public void Notify_TrainReadyForArrival(int nSlot, string strOrderBoardContext)
		{
			RailroadTrain pQueuedTrain = m_lst_pReadyToArriveTrains.Find(x => x.IndexedSlot == nSlot);
			RailroadTrain pReadyTrain = m_dct_nSlot_to_pTrain[nSlot];
			if (pQueuedTrain == null)
				m_lst_pReadyToArriveTrains.Add(pReadyTrain);

			SetCurrentUpdatingTrain();

			// A current train that is still departing is not told to arrive; it remains in the
			// arrival queue and is promoted after its departure finishes and clears the current
			// train.
			if(m_pCurrentTrain == pReadyTrain){
				if(!m_pCurrentTrain.CurrentlyDeparting()){
					pReadyTrain.Notify_TrainReadyForArrival();
				}
			}
		}

		public override void Update(float fDeltaTime)
		{
			bool bHasCollectible = false;

			if (m_pCurrentTrain != null)
			{
				// The current train is checked for null again after its Update, so a train cleared
				// during that call is not queried.
				m_pCurrentTrain.Update(fDeltaTime);

				//This needs a little explanation.  Checking this after the update is important.
				//This is because train collectibility indirectly relies on the level metrics being done before they get reset.
				//It would be better if this was more explicit.
				if (m_pCurrentTrain != null)
					bHasCollectible = m_pCurrentTrain.IsTrainCollectible();
			}
			else if (m_bDirtyTrains)
			{
				// The flag is cleared before refreshing, so a burst of resource changes causes a
				// single refresh, and only while no train is current.
				m_bDirtyTrains = false;
				ChangeDisplayedTrain(null);
			}

			if (GameLogic.Get.IsInHomeWorld() && m_strOrderBoardContext != null)
			{
				BuildingObject_Railroad pRailroad = GetRailroadBuilding();

				// The bubble and HUD event are added when the current train becomes collectible
				// and removed when it stops, and the IsShowingBubbleOfType checks keep repeated
				// frames from stacking bubbles.
				if (bHasCollectible)
				{
					if (!pRailroad.IsShowingBubbleOfType((int)BubbleType.RailroadTrainCollectible))
					{
						pRailroad.AddBubble(BubbleFactory.Get.CreateBubble_GenericBouncing((int)BubbleType.RailroadTrainCollectible, pRailroad, new BubbleView.del_Action(pRailroad.OnClick_RailroadTrainCollectible)), false);
						HUDEventManager.Get.EnableEvent((int)HUDEventManager.EventType.RailroadTrainCollectible, pRailroad);
					}
				}
				else if (pRailroad.IsShowingBubbleOfType((int)BubbleType.RailroadTrainCollectible))
				{
					pRailroad.DestroyFirstBubbleOfType((int)BubbleType.RailroadTrainCollectible);
					HUDEventManager.Get.DisableEvent((int)HUDEventManager.EventType.RailroadTrainCollectible, pRailroad);
				}
			}
		}

		/// <summary>
		/// Each Began/Finished notification looks up the slot's order on the current context's
		/// board and forwards it to the building; nothing is forwarded when the first building for
		/// the context is not a BuildingObject_Railroad.
		/// </summary>
		public void Notify_TrainBeganDeparting(int nSlot)
		{
			BuildingObject_Railroad pRailroad = GetRailroadBuilding();
			if (pRailroad != null)
			{
				ResourceOrder pOrder = ResourceOrderBoardManager.Get.GetOrderBoard(m_strOrderBoardContext).GetOrder(nSlot);
				pRailroad.Notify_Departing(nSlot, pOrder);
			}
		}

		public void Notify_TrainBeganArriving(int nSlot)
		{
			BuildingObject_Railroad pRailroad = GetRailroadBuilding();
			if (pRailroad != null)
			{
				ResourceOrder pOrder = ResourceOrderBoardManager.Get.GetOrderBoard(m_strOrderBoardContext).GetOrder(nSlot);
				pRailroad.Notify_Arriving(nSlot, pOrder);
			}
		}

		public void Notify_TrainFinishedDeparting(int nSlot)
		{
			//Change the text and update the cost
			BuildingObject_Railroad pRailroad = GetRailroadBuilding();

			if (pRailroad != null)
			{
				ResourceOrder pOrder = ResourceOrderBoardManager.Get.GetOrderBoard(m_strOrderBoardContext).GetOrder(nSlot);
				pRailroad.Notify_FinishedDeparting(nSlot, pOrder);
			}

			//If this is the active train, remove it
			if (m_dct_nSlot_to_pTrain[nSlot] == m_pCurrentTrain)
			{
				m_pCurrentTrain = null;
				SetCurrentUpdatingTrain();
			}
		}

		public void Notify_TrainFinishedDisappearing(int nSlot)
		{
			BuildingObject_Railroad pRailroad = GetRailroadBuilding();

			if (pRailroad != null)
			{
				ResourceOrder pOrder = ResourceOrderBoardManager.Get.GetOrderBoard(m_strOrderBoardContext).GetOrder(nSlot);
				pRailroad.Notify_FinishedArriving(nSlot, pOrder);
			}

			// Unlike departure, finishing disappearing clears the current train whichever slot
			// reports it.
			m_pCurrentTrain = null;
			SetCurrentUpdatingTrain();
		}

		/// <summary>
		/// Nothing happens until the building is restored and has finished its transition; the
		/// strOrderBoardContext argument is not read.
		/// </summary>
		public void Notify_ResourcesChanged(int nSlot, RALREVAN.WB.ResourceOrder pNewOrder, string strOrderBoardContext)
		{
			BuildingObject_Railroad pRailroad = GetRailroadBuilding();

			if (pRailroad != null && pRailroad.RestoredAndFinishedTransition)
			{
				pRailroad.Notify_ResourcesChanged();

				bool bCanAfford = RALREVAN.ResourceManager.Get.CanAffordTransaction(pNewOrder.ResourceCost, false);

				// An affordable order that is ready to fill adds the train once, an unaffordable
				// one removes it, and an affordable order that is not yet fillable leaves the list
				// as it is.
				if (bCanAfford && pNewOrder.IsReadyToFill)
				{
					//If we can afford it and it'll let us fill it, then go ahead and add it to the list
					//If it's in there already, we better be replacing it
					RailroadTrain pQueuedTrain = m_lst_pReadyToBeSeenTrains.Find(x => x.IndexedSlot == nSlot);
					if (pQueuedTrain == null)
						m_lst_pReadyToBeSeenTrains.Add(m_dct_nSlot_to_pTrain[nSlot]);
				}
				else if (!bCanAfford)
				{
					m_lst_pReadyToBeSeenTrains.RemoveAll(x => x.IndexedSlot == nSlot);
				}
				// Either way, the next idle Update re-picks the displayed train.
				m_bDirtyTrains = true;
			}
		}

		/// <summary>
		/// Returns the train whose centre lies in a square of half-width TouchRadius around the
		/// point and is nearest the point, or null if none does.
		/// </summary>
		public RailroadTrain GetClosestTrain( Vector2 vGridLocation )
		{
			Vector2 vTouchRadius = JSONData.Get.Tuning_Game.TrainInteraction.TouchRadius.V2;
			Vector2 vTouchCenter = vGridLocation;
			Vector2 vTrainSize = JSONData.Get.Tuning_Game.TrainInteraction.Size.V2;

			// Example: with TouchRadius (1,1) at (5,5), the rect starts at (4,4) with size (2,2);
			// a train at (4.5,4.5) with Size (1,1) has its centre at (5,5), at distance 0.
			Rect rect = new Rect(vTouchCenter - vTouchRadius, vTouchRadius * 2.0f);

			RailroadTrain pClosestTrain = null;
			float fClosestDistance = float.MaxValue;

			List<RailroadTrain> lst_pTrains = new List<RailroadTrain>(m_dct_nSlot_to_pTrain.Values);

			for ( int i = 0; i < lst_pTrains.Count; ++i )
			{
				RailroadTrain pTrain = lst_pTrains[i];

				// CurrentPosition is treated as the corner of the train, so half the size is added
				// to reach its centre.
				Vector2 vTrainCenter = new Vector2(pTrain.TrainView.CurrentPosition.x + vTrainSize.x * 0.5f, pTrain.TrainView.CurrentPosition.y + vTrainSize.y * 0.5f);

				if (rect.Contains(vTrainCenter))
				{
					float fDistance = Vector2.Distance(rect.center, vTrainCenter);

					if (fDistance < fClosestDistance)
					{
						fClosestDistance = fDistance;
						pClosestTrain = pTrain;
					}
				}
			}

			return pClosestTrain;
		}

		/// <summary>
		/// Collection acts only on the current train; with none current this does nothing.
		/// </summary>
		public void AttemptToCollectTrainResources()
		{
			if (m_pCurrentTrain != null)
				m_pCurrentTrain.AttemptToCollectTrainResources();
		}

		/// <summary>
		/// Returns false whenever no train is current, whatever the state of the idle trains.
		/// </summary>
		public bool IsTrainCollectible()
		{
			return ((m_pCurrentTrain != null) && m_pCurrentTrain.IsTrainCollectible());
		}

		public void SetOrderContext(string strOrderContext)
		{
			m_strOrderBoardContext = strOrderContext;
		}

		public bool OrderLocked(int nSlot)
		{
			return m_dct_nSlot_to_pTrain[nSlot].IsLocked();
		}
		public bool OrderRushed(int nSlot)
		{
			return m_dct_nSlot_to_pTrain[nSlot].IsRushed();
		}

		public void Notify_TrainRushed(int nSlot)
		{
			m_dct_nSlot_to_pTrain[nSlot].Notify_TrainRushed();
		}

		/// <summary>
		/// Destroys every train and resets the queues, the current train, the displayed train and
		/// the dirty flag without calling Notify_HideIdling; the context is kept, so trains can be
		/// created again straight away.
		/// </summary>
		public void DestroyAllTrains(){
			foreach( RailroadTrain train in m_dct_nSlot_to_pTrain.Values ){
				train.Destroy();
			}
			
			m_dct_nSlot_to_pTrain.Clear();
			m_lst_pReadyToArriveTrains.Clear();
			m_lst_pReadyToBeSeenTrains.Clear();
			m_lst_pReadyToDepartTrains.Clear();
			
			m_pCurrentDisplayedTrain = null;
			m_pCurrentTrain = null;
			m_bDirtyTrains = false;
		}
		
		public void LocalNotification_TrainArriving(string strName, int iSlot)
		{
            // The delay is the order's MomentFillable minus the current moment, so 1300 and 1000
            // give 300.
            int iFireTimeSeconds = ResourceOrderBoardManager.Get.GetOrderBoard( m_strOrderBoardContext ).GetOrder( iSlot ).MomentFillable - TimeManager.Get.GetCurrentMoment();
			RALREVANAppNotificationManager.NotificationData tNotificationData = new RALREVANAppNotificationManager.NotificationData(
				JSONData.Get.Tuning_Game.AppNotificationData.TextKey_TrainArriving.LocalizeKey().Replace("<NAME>", strName), iFireTimeSeconds );

			// The notification data is built regardless, but it is only scheduled when the player
			// setting allows it.
			if(SettingsManager.Get.NotificationTrainArrived)
			{
				// The "Train_" plus slot ID is the same one LocalNotification_CancelTrainArriving
				// builds, so the two calls pair up per slot.
				RALREVANAppNotificationManager.Get.LocalNotification( tNotificationData, "Train_<ID>".Replace("<ID>", iSlot.ToString()), (int)LocalNotificationCategory.TrainArrived, false);
			}

		}
		
		public void LocalNotification_CancelTrainArriving(int iSlot)
		{
			string strID = "Train_<ID>".Replace("<ID>", iSlot.ToString());
			RALREVANAppNotificationManager.Get.CancelLocalNotification(strID);
		}

		/// <summary>
		/// Searches only the arrival queue; the current train is not counted even if it is
		/// arriving.
		/// </summary>
		public bool Train_QueuedForArrival(int iSlot)
		{
			for(int i = 0; i < m_lst_pReadyToArriveTrains.Count; i++)
			{
				if(m_lst_pReadyToArriveTrains[i].IndexedSlot == iSlot)
				{
					return true;
				}
			}
			
			return false;
		}
        #endregion

		//------------------------------------------------------------------------------------------------------------
		#region Private Methods 

		private void SetCurrentUpdatingTrain()
		{
			//If we're currently updating someone, bail out
			if (m_pCurrentTrain != null)
				return;

			//There are no trains that are either ready to depart or arrive, so just go back to the default active train
			if (m_lst_pReadyToDepartTrains.Count == 0)
			{
				if (m_lst_pReadyToArriveTrains.Count == 0)
				{
					m_pCurrentTrain = null;
					ChangeDisplayedTrain(null);
				}
				else
				{
					// The head is removed before it is notified, so it cannot be promoted twice.
					m_pCurrentTrain = m_lst_pReadyToArriveTrains[0];
					m_lst_pReadyToArriveTrains.RemoveAt(0);
					m_pCurrentTrain.Notify_TrainReadyForArrival();
					
					ChangeDisplayedTrain(null);
				}
			}
			else
			{
				//Train is ready to depart
				m_pCurrentTrain = m_lst_pReadyToDepartTrains[0];
				m_lst_pReadyToDepartTrains.RemoveAt(0);

				// Because a train is now current, ChangeDisplayedTrain(null) hides the idle train
				// and shows none.
				m_pCurrentTrain.Notify_TrainReadyForDeparture();
				ChangeDisplayedTrain(null);
			}
		}

		/// <summary>
		/// Uses the first building registered for the context; an empty list throws, and a building
		/// of another type yields null.
		/// </summary>
		private BuildingObject_Railroad GetRailroadBuilding()
		{
			List<RALREVAN.WB.BuildingObject> lst_pRailroads = WorldObjectOrganizer.Get.GetBuildingsWithOrderBoardContext(m_strOrderBoardContext);
			return lst_pRailroads[0] as BuildingObject_Railroad;
		}

		/// <summary>
		/// When pNewTrain is null, this shows the head of the ready-to-be-seen list if no train is
		/// current, otherwise the tuning's default slot, which must exist in the dictionary; while
		/// a train is current, nothing is shown.
		/// </summary>
		private void ChangeDisplayedTrain(RailroadTrain pNewTrain)
		{
			if (m_pCurrentDisplayedTrain != null)
				m_pCurrentDisplayedTrain.Notify_HideIdling();

			//If we didn't pass one to the function ad hoc, figure it out
			if (pNewTrain == null)
			{
				if (m_lst_pReadyToBeSeenTrains.Count > 0 && m_pCurrentTrain == null)
				{
					pNewTrain = m_lst_pReadyToBeSeenTrains[0];
				}
				else if (m_pCurrentTrain == null)
				{
					//HACK: Used to be the IndexedSlot that became the default, but we should have one
					//      that can always be purchased so the railroad never looks forbidding
					int nDefaultTrainSlot = JSONData.Get.RailroadTrains_Game.DefaultTrainAppear;
					RailroadTrain pDefaultTrain = m_dct_nSlot_to_pTrain[nDefaultTrainSlot];
					pNewTrain = pDefaultTrain;
				}
			}

			m_pCurrentDisplayedTrain = pNewTrain;
			if (m_pCurrentDisplayedTrain != null)
				m_pCurrentDisplayedTrain.Notify_ShowIdling();
		}
		#endregion

	} //class RailroadTrainManager
} //namespace Game
