/*
 * Drives a car for its owner from a start road point to a destination as a small state machine. It
 * waits until the owner gets in, waits a tuned start-up delay, drives the queued path, then waits
 * a stopping delay and reports arrival to the owner. SetupPath turns a route from RoadFlowManager
 * into one drive action per connection, consumed from the last connection index down to 0. It also
 * counts how many path points lie on each world object. When an object on the remaining route is
 * removed or changes state, the path is rebuilt from the nearest road point, or the owner is told
 * the destination is unreachable.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN.WB
{
	public class CarAI_OwnerDestination : CarAI
	{
		enum CarStates
		{
			CarWaiting,
			CarStartingUp,
			CarDriving,
			CarStopping,
			CarParked,
		}

		private PersonAI_HasCar m_pOwner;
		private RoadFlowManager.RoadPoint m_pDestination;
		private CarStates m_eCurrentState;
		private float m_fCurrentTimeDelay;

		public CarAI_OwnerDestination(	Car pCar, 
										PersonAI_HasCar pOwner, 
										RoadFlowManager.RoadPoint pStartingPoint, 
										RoadFlowManager.RoadPoint pDestination) : base(pCar)
		{
			m_pOwner = pOwner;
			m_pDestination = pDestination;
			Car.SetGridLocation( pStartingPoint.vLocation );
			m_pCurrentObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( pStartingPoint.vLocation.ToV2I());

			m_pDestinationObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( m_pDestination.vLocation.ToV2I() );
			SetupPath(pStartingPoint, pDestination);
			// SetupPath has already started the first action, but Update does not drive until the
			// owner enters and the start-up delay passes.
			ChangeState(CarStates.CarWaiting);
		}

		public override SmallPointLocation UnstuckAndGetNewEnd(RoadFlowManager.RoadPoint pNextStartPoint, RoadFlowManager.RoadPoint pOriginalEndPoint)
		{
			// Returns the same value whatever points are passed in.
			return SmallPointLocation.NorthWest;
		}

		public override void Update(float fDeltaTime)
		{
			// A pending delay counts down first, and state duties run only once it reaches 0 and
			// the AI is not stopped. Example: a 1 s delay with 0.05 s frames takes 20 frames.
			if (m_fCurrentTimeDelay <= 0 && !m_bStopped)
			{
				PerformStateDuty(fDeltaTime);
			}
			else
			{
				m_fCurrentTimeDelay -= fDeltaTime;
			}
		}

		public override void Notify_WorldObjectRemoved(WorldObject pObject)
		{
			WorldObject_Walkable pNewObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( Car.CurrentLocationInt ) as WorldObject_Walkable;

			// if the destination was destroyed stop
			if (m_pDestinationObject == pObject || pNewObject == null)
			{
				// The trip also ends this way when the car is no longer on a walkable object.
				m_pOwner.Notify_CarDestinationUnreachable( m_pCurrentObject as WorldObject_Walkable );
				return;
			}

			// if we are going through the object rebuild the path
			if (m_lst_pathObjects.ContainsKey(pObject) && m_lst_pathObjects[pObject] > 0)
			{
				// Only an object with a count above 0, meaning still ahead on the path, triggers a
				// rebuild. The rebuild starts from the closest road point in the object under the
				// car, after the car is taken off its connections and every queued action is
				// dropped.
				RoadFlowManager.RoadPoint pNextPoint = RoadFlowManager.Get.GetClosestPointWithinObject(m_pCurrentObject as RoadObject, Car.CurrentLocation );
				RemoveCarFromCurrentConnectionsAndClearList();
				m_lst_pathObjects.Clear();
				ClearActions();

				if (pNextPoint != null)
				{
					SetupPath(pNextPoint, m_pDestination);
				}
				else
				{
					m_pOwner.Notify_CarDestinationUnreachable( m_pCurrentObject as WorldObject_Walkable );
				}
			}
		}

		public override void Notify_WorldObjectChangedState(WorldObject pObject)
		{
			// Rebuilds when the destination, the object under the car, or an object still ahead on
			// the path changes. Unlike the removal case, the start point comes from the road
			// object found at the car's current cell.
			if (m_pDestinationObject == pObject ||
				m_pCurrentObject == pObject ||
				(m_lst_pathObjects.ContainsKey(pObject) && m_lst_pathObjects[pObject] > 0)
			)
			{
				// rebuild path since destination object changed state
				Vector2 vLocation = Car.CurrentLocation;
				RoadObject pRoadObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vLocation.ToV2I()) as RoadObject;
				RoadFlowManager.RoadPoint pNextStartPoint = RoadFlowManager.Get.GetClosestPointWithinObject(pRoadObject, Car.CurrentLocation);
				RemoveCarFromCurrentConnectionsAndClearList();
				m_lst_pathObjects.Clear();
				ClearActions();

				if (pNextStartPoint != null)
				{
					SetupPath(pNextStartPoint, m_pDestination);
				}
				else
				{
					m_pOwner.Notify_CarDestinationUnreachable( m_pCurrentObject as WorldObject_Walkable );
				}
			}
		}

		public override void Notify_PersonEntered()
		{
			ChangeState(CarStates.CarStartingUp);
		}

		protected override void DestroyImpl()
		{
			RemoveCarFromCurrentConnectionsAndClearList();
			// The debug path is cleared, then the current action is destroyed and the queue
			// emptied.
			PathfinderDebugManager.Get.SetCarPaths(Car, null);
			if (GetCurrentAction() != null)
			{
				GetCurrentAction().Destroy();
			}
			ClearActions();
		}

		private void SetupPath(RoadFlowManager.RoadPoint pStartingPoint, RoadFlowManager.RoadPoint pDestination)
		{
			WorldObject pStartObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(pStartingPoint.vLocation.ToV2I());
			// If the start point is not on any world object, or there is no route, the owner is
			// told the destination is unreachable with no object and nothing is queued.
			if (pStartObject == null)
			{
				m_pOwner.Notify_CarDestinationUnreachable(null);
				return;
			}

			// get path to destination using RoadFlowManager
			List<RoadFlowManager.RoadPointConnection> lst_pNewPath = RoadFlowManager.Get.GetPathToDestination(
				pStartingPoint,
				pDestination
				);

			if (lst_pNewPath == null)
			{
				m_pOwner.Notify_CarDestinationUnreachable(null);
				return;
			}

			// add old path to new path if close to the original path

			// apply path to object and add to queue
			List<UnityEngine.Vector2> lst_wayPoints = new List<UnityEngine.Vector2>();
			foreach(RoadFlowManager.RoadPointConnection pConnection in lst_pNewPath)
			{
				lst_wayPoints.Add(pConnection.pStartPoint.vLocation);
			}

			lst_wayPoints.Add(lst_pNewPath[lst_pNewPath.Count-1].pEndPoint.vLocation);

			int i = lst_pNewPath.Count-1;
			if (m_lst_pRoadConnections != null && m_lst_pRoadConnections.Count > 0)
			{
				for (int j = 0; j <= m_iCurrentConnectionIndex; j++)
				{
					lst_pNewPath.Add(m_lst_pRoadConnections[j]);
				}
			}
			// True when no action was queued beforehand, as after ClearActions. Only then does the
			// first action get the car, intersection and merge obstacles and start from distance
			// 0.
			bool bIsAllPathsQueued = GetCurrentAction() == null;
			// Actions are queued from the last connection index down to 0, and only index 0, the
			// final connection, is marked true.
			for (; i >= 0; i--)
			{
				if (i == 0)
				{
					QueueAction( new CarAction_Drive( Car, lst_pNewPath[i].pPath, true));
				}
				else
				{
					QueueAction( new CarAction_Drive( Car, lst_pNewPath[i].pPath, false));
				}
			}
			
			if (bIsAllPathsQueued)
			{
				CarAction pCarAction = GetCurrentAction();
				pCarAction.AddObstacles(	new CarObstacle_Car( Car ),
				                        	new CarObstacle_Intersection( Car ),
				                        	new CarObstacle_Merge( Car )
				                       	);
				pCarAction.StartAction(0);
			}

			m_lst_pRoadConnections = lst_pNewPath;

			// Driving starts at the highest index and counts down to 0, and the end point of
			// connection 0 is where the drive ends.
			m_iCurrentConnectionIndex = m_lst_pRoadConnections.Count - 1;
			for (int j = m_lst_pRoadConnections.Count - 1; j >= 0; j--)
			{
				// Counts each connection's start point, plus the end point of connection 0, for
				// each world object; DriveUpdate lowers a count as each connection is finished.
				UpdatePathObjectDictionary(m_lst_pRoadConnections[j].pStartPoint);
			}
			UpdatePathObjectDictionary(m_lst_pRoadConnections[0].pEndPoint);
		}

		private void UpdatePathObjectDictionary(RoadFlowManager.RoadPoint pRoadPoint)
		{
			WorldObject pPathObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(pRoadPoint.vLocation.ToV2I());

			int iCount;
			if (m_lst_pathObjects.TryGetValue(pPathObject, out iCount))
			{
				iCount++;
				m_lst_pathObjects[pPathObject] = iCount;
			}
			else
			{
				m_lst_pathObjects.Add(pPathObject, 1);
			}
		}

		private void RemoveCarFromCurrentConnectionsAndClearList()
		{
			// Takes the car off every connection path it is registered on, then empties the list
			// in place and resets the index.
			if (m_lst_pRoadConnections != null && m_lst_pRoadConnections.Count > 0)
			{
				foreach(RoadFlowManager.RoadPointConnection pConnection in m_lst_pRoadConnections)
				{
					if (pConnection.pPath != null && pConnection.pPath.IsCarOnPath(Car))
					{
						pConnection.pPath.RemoveCar(Car);
					}
				}
			}
			if (m_lst_pRoadConnections != null)
			{
				m_lst_pRoadConnections.Clear();
			}
			m_iCurrentConnectionIndex = 0;
		}

		private void ChangeState(CarStates eNewState, bool bImmediate = false)
		{
			if (bImmediate)
			{
				// hard set old current state to new state with no enter logic
				m_eCurrentState = eNewState;
				// The delay is also zeroed, so the new state's duty runs on the next Update unless
				// the AI is stopped.
				m_fCurrentTimeDelay = 0;
			}
			else
			{
				m_eCurrentState = eNewState;

				// Any state without a case here, CarParked included, throws.
				switch(eNewState)
				{
					case CarStates.CarStartingUp:
					{
						Car.CurrentSpeed = 0;
						if (Car.View != null)
						{
							Car.View.UpdateUsingSpeedRatio(0f, 0f);
						}
						m_fCurrentTimeDelay = JSONData.Get.Tuning_WB.AI.TimeDelayTillCarMoves;
						AudioManager.Get.PlayOneShotWorldAudio( AudioClipContexts.Get.CarStart_Proximity, "Car_Proximity", Car.CurrentLocationInt );
						break;
					}
					case CarStates.CarWaiting:
					{
						Car.CurrentSpeed = 0;
						if (Car.View != null)
						{
							Car.View.UpdateUsingSpeedRatio(0f, 0f);
						}
						break;
					}
					case CarStates.CarDriving:
					{
						Car.TurnOnDrivingAudio();
						break;
					}
					case CarStates.CarStopping:
					{
						Car.CurrentSpeed = 0;
						Car.View.UpdateUsingSpeedRatio(0f, 0f);
						// After this delay, PerformStateDuty finishes the last action and notifies
						// the owner.
						m_fCurrentTimeDelay = JSONData.Get.Tuning_WB.AI.TimeDelayTillPersonAppears;

						Car.TurnOffDrivingAudio();
						AudioManager.Get.PlayOneShotWorldAudio( AudioClipContexts.Get.CarEnd_Proximity, "Car_Proximity", Car.CurrentLocationInt );
						break;
					}
					default:
						throw new Exception("Unknown CarState type: " + eNewState);
				}
			}
		}

		private void DriveUpdate(float fDeltaTime)
		{
			// Obstacles are refreshed with the path and the current index before the action moves
			// the car.
			GetCurrentAction().UpdateObstacles( m_lst_pRoadConnections, m_iCurrentConnectionIndex );

			base.Update(fDeltaTime);

			float fRemainingDistance = GetCurrentAction().RemainingDistance;
			// A negative remaining distance means the car overshot the end of this connection by
			// that amount.
			if (fRemainingDistance < 0)
			{
				WorldObject pPathObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( m_lst_pRoadConnections[m_iCurrentConnectionIndex].pStartPoint.vLocation.ToV2I());
				// The world object under this connection's start point now has one fewer point
				// ahead on the path.
				m_lst_pathObjects[pPathObject]--;

				m_iCurrentConnectionIndex--;

				if (m_iCurrentConnectionIndex >= 0)
				{
					// update to next path
					FinishCurrentAction();
					// The overshoot carries into the next action: a remaining distance of -0.3
					// starts that action 0.3 along.
					GetCurrentAction().StartAction(-fRemainingDistance);
				}
				else if (m_iCurrentConnectionIndex < 0)
				{
					// car finished its path move to stopping
					m_iCurrentConnectionIndex = 0;
					// Index 0 keeps CurrentConnection valid while the car waits out the stopping
					// delay.
					ChangeState(CarStates.CarStopping);
				}
			}
		}

		private void PerformStateDuty(float fDeltaTime)
		{
			switch(m_eCurrentState)
			{
				case CarStates.CarWaiting:
				{
					break;
				}
				case CarStates.CarStartingUp:
				{
					// when we are finished with delay, start driving
					ChangeState(CarStates.CarDriving);
					break;
				}
				case CarStates.CarDriving:
				{
					// move car towards end point
					DriveUpdate(fDeltaTime);
					break;
				}
				case CarStates.CarStopping:
				{
					// car is stopping, then wait delay to remove
					FinishCurrentAction();
					m_pOwner.Notify_CarReachedDestination();
					break;
				}
			}
		}
	}
}
