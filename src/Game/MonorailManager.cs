/*
 * Runs one tram that loops around constructed monorail-friendly buildings, starting and ending
 * each lap at a station. StartMonorail registers buildings under monorail IDs, ResetRoute orders
 * them by a greedy nearest-entrance search from the station, and Update drives a timer-based state
 * machine. In that state machine, animation completion callbacks move the tram from arriving to
 * stopped to departing and on to the next destination. The Notify_ handlers keep the ID table and
 * route current as buildings are added, removed, moved or change state, and pause the tram while a
 * building is picked up. Shutdown clears all route state, and StartMonorail must run again before
 * the tram moves.
 */
using RALREVAN;
using RALREVAN.Spine;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class MonorailManager : GameComponent
	{
		public MonorailManager()
		{
			// The constructor sets the static instance and the finalizer clears it only while it
			// still points to this object, so Get returns whichever object was constructed last.
			s_instance = this;
		}
		public static MonorailManager Get => s_instance;
		~MonorailManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

		public void StartMonorail()
		{
			// When the simulation says to ignore building phase changes, nothing is registered and
			// the tram state is left as it was.
			if (SimulationManager.Get.ShouldIgnoreBuildingPhaseChange())
				return;
			
			foreach (WorldObject pWorldObject in WorldObjectOrganizer.Get.Buildings)
			{
				BuildingObject_Game pBuildingObject = pWorldObject as BuildingObject_Game;
				if (pBuildingObject.IsConstructed() && pBuildingObject.Spec_Game.MonorailFriendly)
				{
					SetupMonorailBuilding(pBuildingObject);
				}
			}
			// With no monorail-friendly constructed buildings, or no station among them, there is
			// nothing to route, and m_pCurrentDestination stays null. Every Notify_ handler then
			// returns early through CanAlterRoute.
			if (m_dct_iMonorailInstance_to_iBuildingInstance.Count == 0 || m_iStation_StartingMonorailInstance == -1)
				return;
			
			// Route entry 0 is the station's starting entrance with zero travel time, so the first
			// lap begins with the tram arriving at the station at once.
			ResetRoute();
			m_pCurrentDestination = m_lst_pRoute[0];
			m_bPauseTram = false;
			HandleArriving(m_pCurrentDestination);
		}
		public void Shutdown()
		{
			m_iStation_StartingMonorailInstance = -1;
			m_iStation_EndingMonorailInstance = -1;
			m_dct_iMonorailInstance_to_iBuildingInstance.Clear();
			m_lst_pRoute.Clear();
			m_pCurrentDestination = null;
			m_set_iVisited.Clear();
			m_bPauseTram = true;
			m_fTravelTime = 0.0f;
			m_fStoppedTime = 0.0f;
		}
		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
			// ArrivingOrDeparting has no case: in that state the tram waits for an animation's
			// completion callback to move it on.
			switch (m_eState)
			{
				case MonorailState.Traveling:
					UpdateTravelingState(fDeltaTime);
					break;
					
				case MonorailState.Stopped:
					UpdateStoppedState(fDeltaTime);
					break;
			}
		}

		public void Notify_WorldObjectAdded(BuildingObject_Game pObject)
		{
			if (!CanAlterRoute(pObject))
				return;
			
			SetupMonorailBuilding(pObject);
			ResetRoute();
		}
		public void Notify_WorldObjectRemoved(BuildingObject_Game pObject)
		{
			if (!CanAlterRoute(pObject))
				return;
			
			RemoveMonorailBuilding(pObject);
			
			// The destination is moved on before ResetRoute, while the old route still holds the
			// removed building's entry, so SetNextDestination can still find its index;
			// CanAlterRoute has already made sure m_pCurrentDestination is not null.
			if (pObject.UniqueInstanceID == m_pCurrentDestination.BuildingInstance)
			{
				m_fTravelTime = 0.0f;
				m_fStoppedTime = 0.0f;
				m_eState = MonorailState.Traveling;
				SetNextDestination();
			}
			ResetRoute();
		}
		public void Notify_WorldObjectRelocationBegan(BuildingObject_Game pObject)
		{
			// This function will get called when the building is picked up to be moved to a new location.
			if (!CanAlterRoute(pObject))
				return;
			
			// While paused, Update still adds to the travel and stopped timers but never arrives
			// or departs, so the tram holds its place until the move ends or is canceled.
			m_bPauseTram = true;

			// The visited check is true once HandleArriving has run for this destination, so the
			// tram is shown at the picked-up building; it is hidden with its animations stopped
			// and sent on. If the tram is still on its way there, the destination stays and the
			// pause holds it.
			if (pObject.UniqueInstanceID == m_pCurrentDestination.BuildingInstance &&
				m_set_iVisited.Contains(m_pCurrentDestination.MonorailInstance))
			{
				m_fTravelTime = 0.0f;
				m_fStoppedTime = 0.0f;
				m_eState = MonorailState.Traveling;
				HideTramVisuals(pObject, true);
				SetNextDestination();
			}
		}
		public void Notify_WorldObjectRelocationCanceled(BuildingObject_Game pObject)
		{
			if (!CanAlterRoute(pObject))
				return;
			
			// A canceled move leaves the building where it was, so the route is not rebuilt.
			m_bPauseTram = false;
		}
		public void Notify_WorldObjectRelocated(BuildingObject_Game pObject)
		{
			if (!CanAlterRoute(pObject))
				return;
			
			m_bPauseTram = false;
			
			// A moved destination is skipped for this lap, and the route is rebuilt in every case
			// because entrance positions changed.
			if (pObject.UniqueInstanceID == m_pCurrentDestination.BuildingInstance)
			{
				m_fTravelTime = 0.0f;
				m_fStoppedTime = 0.0f;
				m_eState = MonorailState.Traveling;
				SetNextDestination();
			}
			ResetRoute();
		}
		public void Notify_WorldObjectChangedState(BuildingObject_Game pObject)
		{
			if (!CanAlterRoute(pObject))
				return;
			
			// The building gets a fresh monorail ID and the route is reordered to include it.
			SetupMonorailBuilding(pObject);
			ResetRoute();
		}

		private void UpdateTravelingState(float fDeltaTime)
		{
			m_fTravelTime += fDeltaTime;
			// The pause test comes first, so while paused, as before StartMonorail and after
			// Shutdown, a null m_pCurrentDestination is never read. Time spent paused still
			// counts, so a leg that ran out during a pause ends on the first unpaused frame.
			if (!m_bPauseTram && m_fTravelTime > m_pCurrentDestination.TravelTime)
			{
				HandleArriving(m_pCurrentDestination);
			}
		}

		private void UpdateStoppedState(float fDeltaTime)
		{
			m_fStoppedTime += fDeltaTime;
			// The stop lasts at least MinStoppedTime from the tuning data, whatever the building.
			if (!m_bPauseTram && m_fStoppedTime > JSONData.Get.Tuning_Game.Monorail.MinStoppedTime)
			{
				HandleDeparting(m_pCurrentDestination);
			}
		}

		private void ResetRoute()
		{
			// Without the station there is no start or end point: the tram, stopped where it stands,
			// is shut down as when the world is left, and the next world start sets it up again.
			if (m_iStation_StartingMonorailInstance == -1)
			{
				if (m_eState != MonorailState.Traveling)
					HideTramVisuals(WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(m_pCurrentDestination.BuildingInstance) as BuildingObject_Game, true);
				Shutdown();
				return;
			}
			
			// The list is rebuilt from scratch, but m_pCurrentDestination keeps the old object, so
			// the leg in progress keeps its old TravelTime and entrance until SetNextDestination
			// picks from the new list.
			m_lst_pRoute.Clear();

			// Both station IDs leave the candidate set so the greedy search covers only the other
			// buildings; the station is placed by hand at both ends of the lap.
			HashSet<int> set_iMonorailInstances = new HashSet<int>(m_dct_iMonorailInstance_to_iBuildingInstance.Keys);
			set_iMonorailInstances.Remove(m_iStation_StartingMonorailInstance);
			set_iMonorailInstances.Remove(m_iStation_EndingMonorailInstance);

			MonorailDestination pStartingDestination = new MonorailDestination(m_iStation_StartingMonorailInstance,
				m_dct_iMonorailInstance_to_iBuildingInstance[m_iStation_StartingMonorailInstance],
				0.0f, 
				JSONData.Get.Tuning_Game.Monorail.StationStartingEntrance);
			m_lst_pRoute.Add(pStartingDestination);
			
			// Each pass adds the remaining building whose A or B entrance is closest to the exit
			// of the last stop. For example, if the last stop was entered at A, the distance is
			// measured from its B entrance.
			while (set_iMonorailInstances.Count > 0)
			{
				MonorailDestination pLastDestination = m_lst_pRoute[m_lst_pRoute.Count - 1];
				MonorailDestination pNextDestination = GetNextClosestDestination(pLastDestination, set_iMonorailInstances);
				m_lst_pRoute.Add(pNextDestination);
				set_iMonorailInstances.Remove(pNextDestination.MonorailInstance);
			}
			
			// The set is empty here, so the ending station is the only candidate, and it is forced
			// to the same entrance the lap began with, closing the loop at the station.
			set_iMonorailInstances.Add(m_iStation_EndingMonorailInstance);

			{
				MonorailDestination pLastDestination = m_lst_pRoute[m_lst_pRoute.Count - 1];
				MonorailDestination pNextDestination = GetNextClosestDestination(pLastDestination, set_iMonorailInstances, pStartingDestination.EntranceMarker);
				m_lst_pRoute.Add(pNextDestination);
			}
		}
		/// <summary>
		/// Returns the candidate and entrance with the smallest straight-line distance from the
		/// last stop's exit. On a tie the first one found is kept, in the set's enumeration order
		/// and with A before B within one building. Both callers pass a non-empty set.
		/// </summary>
		private MonorailDestination GetNextClosestDestination(MonorailDestination pLastDestination,
			HashSet<int> set_iMonorailInstances,
			string strForcedEntranceToNextBuilding = null)
		{
			WorldObject pLastWorldObject = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(pLastDestination.BuildingInstance);
			// The tram leaves a building through the entrance opposite the one it came in by.
			string strEntranceFromLastBuilding = GetOppositeMonorailEntranceMarker(pLastDestination.EntranceMarker);
			Vector2 vPositionForEntrance_Start = GetPositionOfEntrance(pLastWorldObject, strEntranceFromLastBuilding);
			int iClosestMonorailInstance = -1;
			string strClosestEntrance = null;
			float fMinDistance = float.MaxValue;
			foreach (int iMonorailInstance in set_iMonorailInstances)
			{
				int iBuildingInstance = m_dct_iMonorailInstance_to_iBuildingInstance[iMonorailInstance];
				WorldObject pWorldObject = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(iBuildingInstance);
				Vector2 vPositionForEntrance_A = GetPositionOfEntrance(pWorldObject, "MonorailEntrance_A");
				Vector2 vPositionForEntrance_B = GetPositionOfEntrance(pWorldObject, "MonorailEntrance_B");
				
				if (string.IsNullOrEmpty(strForcedEntranceToNextBuilding) || strForcedEntranceToNextBuilding == "MonorailEntrance_A")
				{
					float fDistance_From_Start_To_A = GetDistanceBetweenEntrances(vPositionForEntrance_A, vPositionForEntrance_Start);
					if (fDistance_From_Start_To_A < fMinDistance)
					{
						iClosestMonorailInstance = iMonorailInstance;
						strClosestEntrance = "MonorailEntrance_A";
						fMinDistance = fDistance_From_Start_To_A;
					}
				}
				
				if (string.IsNullOrEmpty(strForcedEntranceToNextBuilding) || strForcedEntranceToNextBuilding == "MonorailEntrance_B")
				{
					float fDistance_From_Start_To_B = GetDistanceBetweenEntrances(vPositionForEntrance_B, vPositionForEntrance_Start);
					if (fDistance_From_Start_To_B < fMinDistance)
					{
						iClosestMonorailInstance = iMonorailInstance;
						strClosestEntrance = "MonorailEntrance_B";
						fMinDistance = fDistance_From_Start_To_B;
					}
				}
			}
			float fTravelTime = GetTimeToTravelBetweenDestinations(fMinDistance);
			return new MonorailDestination(iClosestMonorailInstance,
				m_dct_iMonorailInstance_to_iBuildingInstance[iClosestMonorailInstance],
				fTravelTime,
				strClosestEntrance);
		}

		private float GetDistanceBetweenEntrances(Vector2 vPositionForEntrance_Start, Vector2 vPositionForEntrance_End)
		{
			return Vector2.Distance(vPositionForEntrance_End, vPositionForEntrance_Start);
		}
		private float GetTimeToTravelBetweenDestinations(float fDistance)
		{
			// Travel time is MinTravelTime plus distance divided by TramSpeed, so longer hops
			// take longer. For example, with MinTravelTime 2, TramSpeed 10 and distance 5, the
			// time is 2 + 5/10 = 2.5. A distance of 0 gives MinTravelTime.
			return JSONData.Get.Tuning_Game.Monorail.MinTravelTime + fDistance / JSONData.Get.Tuning_Game.Monorail.TramSpeed;
		}
		/// <summary>
		/// An entrance's position is the building's grid location plus the marker's grid offset.
		/// </summary>
		private Vector2 GetPositionOfEntrance(WorldObject pWorldObject, string strEntranceMarker)
		{
			Vector2 vGridOffset;
			RALREVAN.WB.GameUtility.GetGridOffsetForMarker(pWorldObject, strEntranceMarker, out vGridOffset);
			return pWorldObject.GridLocation.ToV2() + vGridOffset;
		}
		/// <summary>
		/// Any marker other than the two entrance names gives null.
		/// </summary>
		private string GetOppositeMonorailEntranceMarker(string strInitialEntrance)
		{
			if (strInitialEntrance == "MonorailEntrance_A")
				return "MonorailEntrance_B";
			if (strInitialEntrance == "MonorailEntrance_B")
				return "MonorailEntrance_A";
			return null;
		}

		/// <summary>
		/// The destination is marked visited on arrival, not on departure, and the relocation
		/// handler tests this to tell whether the tram is at a building.
		/// </summary>
		private void HandleArriving(MonorailDestination pDestination)
		{
			m_fTravelTime = 0.0f;
			m_eState = MonorailState.ArrivingOrDeparting;
			m_set_iVisited.Add(pDestination.MonorailInstance);

			WorldObject pWorldObject = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(pDestination.BuildingInstance);
			BuildingView_2D pView = pWorldObject.BaseView as BuildingView_2D;
			pView.ShowVisuals(JSONData.Get.Tuning_Game.Monorail.VisualID);

			JSON_Tuning_Game.JSON_Monorail.JSON_MonorailBulding pAnimations = JSONData.Get.Tuning_Game.Monorail.MonorailBuildingAnimations[pWorldObject.BaseSpec.UniqueWorldObjectID];

			// With a travel-through table the tram passes without stopping: that animation's
			// completion goes straight to the departing handler, skipping Stopped and
			// MinStoppedTime. Otherwise the arriving animation's completion leads to
			// HandleStopped. Both animations are looked up by the entrance the tram came in by.
			if (pAnimations.TravelThroughAnimationForEntrance != null)
			{
				string strTravelThroughAnimationForEntrance = RALREVAN.Extensions_Containers.TryGetValueOrReturnDefault(pAnimations.TravelThroughAnimationForEntrance, pDestination.EntranceMarker);
				pView.PlayAnimationForVisuals(JSONData.Get.Tuning_Game.Monorail.VisualID,
					strTravelThroughAnimationForEntrance,
					false,
					CompletionHandler_Departing);
			}
			else
			{
				string strArrivingAnimationForEntrance = RALREVAN.Extensions_Containers.TryGetValueOrReturnDefault(pAnimations.ArrivingAnimationForEntrance, pDestination.EntranceMarker);
				pView.PlayAnimationForVisuals(JSONData.Get.Tuning_Game.Monorail.VisualID,
					strArrivingAnimationForEntrance,
					false,
					CompletionHandler_Arriving);
			}
		}
		private void CompletionHandler_Arriving()
		{
			// Reads m_pCurrentDestination when the animation ends, not the destination
			// HandleArriving was given.
			HandleStopped(m_pCurrentDestination);
		}

		private void HandleStopped(MonorailDestination pDestination)
		{
			m_eState = MonorailState.Stopped;

			WorldObject pWorldObject = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(pDestination.BuildingInstance);
			BuildingView_2D pView = pWorldObject.BaseView as BuildingView_2D;

			string strStoppedAnimation = JSONData.Get.Tuning_Game.Monorail.MonorailBuildingAnimations[pWorldObject.BaseSpec.UniqueWorldObjectID].StoppedAnimation;
			// The stopped animation loops until HandleDeparting plays the departing one over it.
			pView.PlayAnimationForVisuals(JSONData.Get.Tuning_Game.Monorail.VisualID, strStoppedAnimation, true, null);
		}

		private void HandleDeparting(MonorailDestination pDestination)
		{
			m_fStoppedTime = 0.0f;
			m_eState = MonorailState.ArrivingOrDeparting;

			WorldObject pWorldObject = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(pDestination.BuildingInstance);
			BuildingView_2D pView = pWorldObject.BaseView as BuildingView_2D;
			string strDepartingAnimation = RALREVAN.Extensions_Containers.TryGetValueOrReturnDefault(JSONData.Get.Tuning_Game.Monorail.MonorailBuildingAnimations[pWorldObject.BaseSpec.UniqueWorldObjectID].DepartingAnimationForEntrance, pDestination.EntranceMarker);
			pView.PlayAnimationForVisuals(JSONData.Get.Tuning_Game.Monorail.VisualID, strDepartingAnimation, false, CompletionHandler_Departing);
		}
		private void CompletionHandler_Departing()
		{
			m_eState = MonorailState.Traveling;
			// The tram visual at the building being left goes back to idle or is hidden before the
			// destination moves on.
			BuildingObject_Game pBuildingObject = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(m_pCurrentDestination.BuildingInstance) as BuildingObject_Game;
			HideTramVisuals(pBuildingObject);
			SetNextDestination();
		}

		private void SetNextDestination()
		{
			// The index is found by MonorailInstance, not by object, because ResetRoute replaces
			// every MonorailDestination while the IDs stay the same.
			int iIndexInRoute = m_lst_pRoute.FindIndex(x => x.MonorailInstance == m_pCurrentDestination.MonorailInstance);
			int iNextIndexInRoute = iIndexInRoute + 1;
			// Entries already visited this lap are skipped, which matters after a rebuild has
			// reordered the route.
			while (iNextIndexInRoute < m_lst_pRoute.Count &&
				m_set_iVisited.Contains(m_lst_pRoute[iNextIndexInRoute].MonorailInstance))
			{
				iNextIndexInRoute++;
			}
			// Past the end the lap is over: visited is cleared and the search restarts at index 1,
			// skipping the station's starting entry, since the ending entry at the same building
			// has just been served. Example: with a route of start, X, Y, end, the stop after end
			// is X.
			if (iNextIndexInRoute == m_lst_pRoute.Count)
			{
				m_set_iVisited.Clear();
				iNextIndexInRoute = 1;
			}
			m_pCurrentDestination = m_lst_pRoute[iNextIndexInRoute];
		}
		/// <summary>
		/// The first visual decides whether the idle animation exists; if it does, the tram visual
		/// loops idle, otherwise it is hidden. Stopping running animations first is for a tram cut
		/// off partway through an animation.
		/// </summary>
		private void HideTramVisuals(BuildingObject_Game pBuildingObject, bool bStopRunningAnimations = false)
		{
			string strVisualID = JSONData.Get.Tuning_Game.Monorail.VisualID;
			string strIdleAnimation = JSONData.Get.Tuning_Game.Monorail.MonorailBuildingAnimations[pBuildingObject.BaseSpec.UniqueWorldObjectID].IdleAnimation;

			BuildingView_2D pView = pBuildingObject.BaseView as BuildingView_2D;
			List<RALREVANVisual2D> lst_pMonorailViews = pView.GetVisuals(strVisualID);
			RALREVANSkeleton2D pSkeleton = lst_pMonorailViews[0] as RALREVANSkeleton2D;

			if (bStopRunningAnimations)
			{
				for (int i = 0; i < lst_pMonorailViews.Count; i++)
				{
					RALREVANSkeleton2D pSkeleton2 = lst_pMonorailViews[i] as RALREVANSkeleton2D;
					if (pSkeleton2 == null)
						continue;
					
					pSkeleton2.StopAnimation(true);
				}
			}

			if (!string.IsNullOrEmpty(strIdleAnimation) && pSkeleton != null && pSkeleton.HasAnimation(strIdleAnimation))
				pView.PlayAnimationForVisuals(strVisualID, strIdleAnimation, true, null);
			else
				pBuildingObject.HideVisuals(strVisualID);
		}

		private void SetupMonorailBuilding(BuildingObject_Game pBuildingObject)
		{
			HideTramVisuals(pBuildingObject);

			// The static counter is never reset, so IDs keep growing across Shutdown and
			// StartMonorail. Only the station whose ObjectID_Instance is 0 takes two IDs: with the
			// counter at 5 it gets 5 as start and 6 as end, and the next building gets 7.
			m_dct_iMonorailInstance_to_iBuildingInstance.Add(s_iNextMonorailEntranceID, pBuildingObject.UniqueInstanceID);
			if (pBuildingObject.Spec.UniqueWorldObjectID == JSONData.Get.Tuning_Game.Monorail.StationWorldObjectID && pBuildingObject.ObjectID_Instance == 0)
			{
				m_iStation_StartingMonorailInstance = s_iNextMonorailEntranceID;
				s_iNextMonorailEntranceID++;
				m_iStation_EndingMonorailInstance = s_iNextMonorailEntranceID;
				m_dct_iMonorailInstance_to_iBuildingInstance.Add(s_iNextMonorailEntranceID, pBuildingObject.UniqueInstanceID);
			}
			s_iNextMonorailEntranceID++;
		}
		private void RemoveMonorailBuilding(BuildingObject_Game pBuildingObject)
		{
			// If no entry maps to the building, -1 is passed to Remove, which a Dictionary
			// ignores.
			int iInstanceID = -1;
			foreach (var kv in m_dct_iMonorailInstance_to_iBuildingInstance)
			{
				if (kv.Value == pBuildingObject.UniqueInstanceID)
				{
					iInstanceID = kv.Key;
					break;
				}
			}
			m_dct_iMonorailInstance_to_iBuildingInstance.Remove(iInstanceID);
			// Removing the station stops the tram until the next world start finds a station. The
			// station's ending ID is removed from the dictionary as well.
			if (m_iStation_StartingMonorailInstance == iInstanceID)
			{
				m_dct_iMonorailInstance_to_iBuildingInstance.Remove(m_iStation_EndingMonorailInstance);
				m_iStation_StartingMonorailInstance = -1;
				m_iStation_EndingMonorailInstance = -1;
			}
		}

		private bool CanAlterRoute(BuildingObject_Game pObject)
		{
			// A null current destination means StartMonorail built no route or Shutdown has run,
			// so the handlers, which then read it without a null check, return before that.
			return m_pCurrentDestination != null && pObject.IsConstructed() && pObject.Spec_Game.MonorailFriendly;
		}

		public enum MonorailState
		{
			Traveling,
			Stopped,
			ArrivingOrDeparting
		}
		/// <summary>
		/// One stop of a lap: its monorail ID, its building, the time to reach it from the previous
		/// stop, and the entrance marker the tram enters by.
		/// </summary>
		public class MonorailDestination
		{
			public int MonorailInstance;
			public int BuildingInstance;
			public float TravelTime;
			public string EntranceMarker;
			public MonorailDestination(int iMonorailInstance, int iBuildingInstance, float fTravelTime, string strEntranceMarker)
			{
				MonorailInstance = iMonorailInstance;
				BuildingInstance = iBuildingInstance;
				TravelTime = fTravelTime;
				EntranceMarker = strEntranceMarker;
			}
		}

		private static MonorailManager s_instance = null;

		/// <summary>
		/// The station's two monorail IDs, where the lap starts and ends; -1 means no station is
		/// registered.
		/// </summary>
		private int m_iStation_StartingMonorailInstance = -1;
		private int m_iStation_EndingMonorailInstance = -1;
		/// <summary>
		/// Maps each monorail ID to its building's UniqueInstanceID; the station appears under two
		/// keys.
		/// </summary>
		private Dictionary<int, int> m_dct_iMonorailInstance_to_iBuildingInstance = new Dictionary<int, int>();
		private static int s_iNextMonorailEntranceID = 0;

		/// <summary>
		/// Stop order of a lap: the station's starting entry, the other buildings in greedy order,
		/// then the station's ending entry.
		/// </summary>
		private List<MonorailDestination> m_lst_pRoute = new List<MonorailDestination>();
		private MonorailDestination m_pCurrentDestination;
		/// <summary>
		/// Defaults to Traveling, the first enum value.
		/// </summary>
		private MonorailState m_eState;
		private float m_fTravelTime;
		private float m_fStoppedTime;
		/// <summary>
		/// Monorail IDs the tram has reached this lap; cleared when the lap wraps and on Shutdown.
		/// </summary>
		private HashSet<int> m_set_iVisited = new HashSet<int>();

		/// <summary>
		/// Starts true so Update does nothing until StartMonorail unpauses the tram.
		/// </summary>
		private bool m_bPauseTram = true;
	}
}
