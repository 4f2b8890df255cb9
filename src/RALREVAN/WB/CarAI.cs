/*
 * Base driving logic for a car. It holds a queue of actions run one at a time by index, and a list
 * of road connections that subclasses fill and step through. Update refreshes which world object
 * is under the car and then, unless the AI is stopped, updates the current action.
 * FinishCurrentAction moves on to the next action, lets it continue from the previous one, and
 * sets the turn signal by looking a tuned number of actions ahead for an intersection turn. When
 * the queue runs out, it clears the queue and stops.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
	public abstract class CarAI : IDestroyable
	{
		protected const int iMinPathCount = 10;

		private Car m_pCar;
		protected bool m_bStopped;
		private List<CarAction> m_lst_pQueuedActions = new List<CarAction>();
		private int m_iCurrentActionIndex = 0;
		
		private CarPath_Turn m_pTrackedTurnPath;
		protected int m_iCurrentConnectionIndex;
		protected WorldObject m_pCurrentObject;
		protected List<RoadFlowManager.RoadPointConnection> m_lst_pRoadConnections;
		protected WorldObject m_pDestinationObject;
		protected Dictionary<WorldObject, int> m_lst_pathObjects = new Dictionary<WorldObject, int>();

		public CarAI(Car pCar)
		{
			m_pCar = pCar;
			m_pCurrentObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(m_pCar.CurrentLocationInt);
		}

		public Car Car
		{
			get { return m_pCar; }
		}

		public RoadFlowManager.RoadPointConnection CurrentConnection
		{
			// Needs m_lst_pRoadConnections to be set and the index to be in range; neither is
			// checked here.
			get { return m_lst_pRoadConnections[m_iCurrentConnectionIndex]; }
		}

		public abstract SmallPointLocation UnstuckAndGetNewEnd(RoadFlowManager.RoadPoint pNextStartPoint, RoadFlowManager.RoadPoint pOriginalEndPoint);

		public void Destroy()
		{
			DestroyImpl();
		}

		public virtual void Update(float fDeltaTime)
		{
			WorldObject pCurrentObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(Car.CurrentLocationInt);

			if (pCurrentObject != m_pCurrentObject)
			{
				m_pCurrentObject = pCurrentObject;
			}

			if (!m_bStopped)
			{
				CarAction pCarAction = GetCurrentAction();
				if (pCarAction != null)
				{
					pCarAction.Update(fDeltaTime);
				}
			}
		}

		public RoadFlowManager.RoadPointConnection GetRecentPath(int nDepth)
		{
			// The result is clamped to the last connection: with 5 connections, index 3 and depth
			// 4, it returns index 4. The owner-destination AI counts its index down, so a greater
			// depth reaches connections that are already driven.
			int iIndex = Mathf.Min(m_lst_pRoadConnections.Count-1, m_iCurrentConnectionIndex + nDepth);
			return m_lst_pRoadConnections[iIndex];
		}

		public CarAction GetCurrentAction()
		{
			if (m_lst_pQueuedActions.Count > 0)
			{
				return m_lst_pQueuedActions[m_iCurrentActionIndex];
			}
			return null;
		}

		public void FinishCurrentAction()
		{
			// Needs a current action, because it is dereferenced without a check.
			CarAction pCurrentAction = GetCurrentAction();
			CarPath_Turn pTurnPath = pCurrentAction.Path as CarPath_Turn;
			if (pTurnPath != null && m_pTrackedTurnPath != null)
			{
				// Finishing the tracked turn switches the signal off, while finishing some other
				// turn puts the signal back for the tracked one.
				if (pTurnPath == m_pTrackedTurnPath)
				{
					m_pCar.TurningState = Car.eTurningState.NoTurn;
					m_pTrackedTurnPath = null;
				}
				else
				{
					EnableTurnSignal(m_pTrackedTurnPath);
				}
			}
			m_iCurrentActionIndex++;

			int iQueuedActionCount = m_lst_pQueuedActions.Count;
			if (m_iCurrentActionIndex < iQueuedActionCount)
			{
				CarAction pNextAction = m_lst_pQueuedActions[m_iCurrentActionIndex];
				pNextAction.UpdateFromLastAction(pCurrentAction);

				// Example: a look-ahead of 2 while at action 3 checks action 5, if it exists.
				int iLookAheadIndexForTurnSignal = m_iCurrentActionIndex + JSONData.Get.Tuning_WB.Cars.LookAheadIndexForTurnSignal;
				if (iLookAheadIndexForTurnSignal < iQueuedActionCount)
				{
					pTurnPath = m_lst_pQueuedActions[iLookAheadIndexForTurnSignal].Path as CarPath_Turn;
					if (pTurnPath != null && pTurnPath.IsIntersection)
					{
						// A turn that is already signalled keeps the signal. The newer turn still
						// replaces it as the tracked turn, and gets the signal once the older turn
						// path finishes.
						if (m_pTrackedTurnPath == null)
						{
							EnableTurnSignal(pTurnPath);
						}
						m_pTrackedTurnPath = pTurnPath;
					}
				}
			}
			else
			{
				// Running out of actions stops the AI, so StartActions is needed before anything
				// queued later will run.
				ClearActions();
				m_bStopped = true;
			}
		}

		public void ClearActions()
		{
			m_lst_pQueuedActions.Clear();
			m_iCurrentActionIndex = 0;
		}

		public void StopActions()
		{
			m_bStopped = true;
		}

		public void StartActions()
		{
			m_bStopped = false;
		}

		public virtual void Notify_WorldObjectRemoved( WorldObject pObject ) {}
		public virtual void Notify_WorldObjectChangedState( WorldObject pObject ) {}
		public virtual void Notify_WorldEditBegan() {}
		public virtual void Notify_PersonEntered() {}

		protected virtual void DestroyImpl()
		{

		}

		protected void QueueAction( CarAction pAction)
		{
			m_lst_pQueuedActions.Add(pAction);
		}

		private void EnableTurnSignal(CarPath_Turn pTurnPath)
		{
			if (pTurnPath.IsLeftTurn)
			{
				m_pCar.TurningState = Car.eTurningState.LeftTurn;
				m_pCar.View.EnableTurnSignal(true);
			}
			else
			{
				m_pCar.TurningState = Car.eTurningState.RightTurn;
				m_pCar.View.EnableTurnSignal(false);
			}
		}
	}
}
