/*
 * Keeps a car driving from one random route to the next over the road network. SetupPath fetches a
 * route stored destination first, queues one drive action per connection, and counts the world
 * objects the route passes through. Update drives the current action, lowers the index as each
 * connection finishes, and starts a new route from the final end point. When an object still ahead
 * is removed or changed, Reroute starts over from the nearest point on the road under the car; the
 * finished action is held between routes so its obstacles carry over.
 */
namespace RALREVAN.WB
{
    using System.Collections.Generic;

    /// <summary>
    /// Drives along random routes: when one route is done, the next starts where it ended. A car
    /// with no route from where it stands waits there and tries again each update.
    /// </summary>
    public class CarAI_Wander : CarAI
    {
        /// <summary>
        /// Set while no route could be found; while it is non-null, Update only retries SetupPath.
        /// </summary>
        private RoadFlowManager.RoadPoint m_pWaitingPoint;
        /// <summary>
        /// The last action of a finished route, held until a later successful SetupPath passes its
        /// obstacles on.
        /// </summary>
        private CarAction m_pFinishedAction;

        public CarAI_Wander(Car pCar, RoadFlowManager.RoadPoint pStartPoint) : base(pCar)
        {
            // If no route is found, the car stays here; otherwise the first drive action moves it
            // onto its path.
            Car.SetGridLocation(pStartPoint.vLocation);
            SetupPath(pStartPoint);
            // Counts off the object at the route's first start point; this does nothing when no
            // route was found.
            OnEnterPoint();
        }

        public override SmallPointLocation UnstuckAndGetNewEnd(RoadFlowManager.RoadPoint pNextStartPoint, RoadFlowManager.RoadPoint pOriginalEndPoint)
        {
            // This AI never supplies a new end point.
            return SmallPointLocation.None;
        }

        public override void Update(float fDeltaTime)
        {
            if (m_pWaitingPoint != null)
            {
                // Retried on every update while waiting; the car does not move until a route is
                // found.
                SetupPath(m_pWaitingPoint);
                return;
            }

            CarAction pAction = GetCurrentAction();
            if (pAction == null || m_bStopped)
                return;

            // Obstacles are refreshed from the route and the current index before the base update
            // runs.
            pAction.UpdateObstacles(m_lst_pRoadConnections, m_iCurrentConnectionIndex);
            base.Update(fDeltaTime);

            float fRemainingDistance = pAction.RemainingDistance;
            // A negative remaining distance means the car passed the end of its path during this
            // update.
            if (fRemainingDistance >= 0f)
                return;

            // Read before the index changes, because index -1 would not be valid.
            RoadFlowManager.RoadPoint pEndPoint = m_lst_pRoadConnections[m_iCurrentConnectionIndex].pEndPoint;
            // The route is driven from its last entry down to 0, so finishing a connection lowers
            // the index.
            m_iCurrentConnectionIndex--;
            if (m_iCurrentConnectionIndex >= 0)
            {
                FinishCurrentAction();
                // The overshoot carries over: a remaining distance of -0.3 starts the next path at
                // 0.3, so no distance is lost at the joint.
                GetCurrentAction().StartAction(-fRemainingDistance);
                OnEnterPoint();
            }
            else
            {
                // The next route takes over the obstacles the car is watching.
                m_pFinishedAction = pAction;
                ClearActions();
                // The new route starts at the end point of the connection just finished.
                SetupPath(pEndPoint);
                OnEnterPoint();
            }
        }

        public override void Notify_WorldObjectRemoved(WorldObject pObject)
        {
            // An object's count drops as the car reaches each of its points, so an object already
            // passed no longer triggers a reroute; only the object under the current start point,
            // or one still ahead, does.
            if (m_pCurrentObject == pObject || (m_lst_pathObjects.ContainsKey(pObject) && m_lst_pathObjects[pObject] > 0))
                Reroute();
        }

        public override void Notify_WorldObjectChangedState(WorldObject pObject)
        {
            // A change of state is handled the same way as a removal.
            Notify_WorldObjectRemoved(pObject);
        }

        protected virtual List<RoadFlowManager.RoadPointConnection> GetNewPathConnections(RoadFlowManager.RoadPoint pStartPoint)
        {
            // Overrides must return the route destination first, because SetupPath drives it from
            // the last entry.
            return RoadFlowManager.Get.GetRandomPath(pStartPoint);
        }

        /// <summary>
        /// Queues one drive action per connection of a new route; the route is kept destination
        /// first and driven from its last entry.
        /// </summary>
        protected virtual void SetupPath(RoadFlowManager.RoadPoint pStartPoint)
        {
            // A null or destroyed start point skips the route request and goes straight to
            // waiting.
            List<RoadFlowManager.RoadPointConnection> lst_pPath = (pStartPoint == null || pStartPoint.bDestroyed) ? null : GetNewPathConnections(pStartPoint);
            if (lst_pPath == null || lst_pPath.Count == 0)
            {
                m_pWaitingPoint = pStartPoint;
                // The car stops and keeps the point for Update to retry; any held finished action
                // stays held.
                Car.CurrentSpeed = 0f;
                return;
            }

            m_pWaitingPoint = null;
            ClearActions();
            // Queued from the last entry to the first, so the first action queued is the first
            // driven; only the connection at index 0 is marked as the last path, where the car
            // slows to park.
            for (int i = lst_pPath.Count - 1; i >= 0; i--)
            {
                QueueAction(new CarAction_Drive(Car, lst_pPath[i].pPath, i == 0));
            }

            m_lst_pRoadConnections = lst_pPath;
            m_iCurrentConnectionIndex = lst_pPath.Count - 1;
            m_lst_pathObjects.Clear();
            foreach (RoadFlowManager.RoadPointConnection pConnection in lst_pPath)
            {
                // Each connection's end point is looked up; an object whose footprint holds two
                // end points gets a count of 2.
                WorldObject pPathObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(pConnection.pEndPoint.vLocation.ToV2I());
                if (pPathObject != null)
                    m_lst_pathObjects[pPathObject] = m_lst_pathObjects.TryGetValueOrReturnDefault(pPathObject) + 1;
            }

            CarAction pAction = GetCurrentAction();
            // A follow-on route takes over the finished action's obstacles; a fresh route gets its
            // own car, intersection and merge obstacles.
            if (m_pFinishedAction != null)
                pAction.UpdateFromLastAction(m_pFinishedAction);
            else
                pAction.AddObstacles(new CarObstacle_Car(Car), new CarObstacle_Intersection(Car), new CarObstacle_Merge(Car));
            m_pFinishedAction = null;
            // The first action starts at distance 0, the start of its path.
            pAction.StartAction(0f);
            StartActions();
            Car.TurnOnDrivingAudio();
        }

        /// <summary>
        /// Called each time the car starts on the next connection of its route.
        /// </summary>
        protected virtual void OnEnterPoint()
        {
            if (m_lst_pRoadConnections == null || m_lst_pRoadConnections.Count == 0)
                return;

            // The object under the new connection's start point becomes current, and its count
            // drops by one as that point is reached.
            m_pCurrentObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(CurrentConnection.pStartPoint.vLocation.ToV2I());
            if (m_pCurrentObject != null && m_lst_pathObjects.ContainsKey(m_pCurrentObject))
                m_lst_pathObjects[m_pCurrentObject]--;
        }

        protected override void DestroyImpl()
        {
            CarAction pAction = GetCurrentAction();
            if (pAction != null)
                pAction.Destroy();
            // A finished action held while waiting for a route is not in the queue, so it is
            // destroyed here on its own.
            if (m_pFinishedAction != null)
                m_pFinishedAction.Destroy();
            ClearActions();
            Car.TurnOffDrivingAudio();
        }

        private void Reroute()
        {
            RoadObject pRoad = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(Car.CurrentLocationInt) as RoadObject;
            CarAction pAction = GetCurrentAction();
            if (pAction != null)
                pAction.Destroy();
            ClearActions();
            // If the car is not over a road, it waits with a null point, which SetupPath never
            // turns into a route.
            SetupPath(pRoad != null ? RoadFlowManager.Get.GetClosestPointWithinObject(pRoad, Car.CurrentLocation) : null);
        }
    }
}
