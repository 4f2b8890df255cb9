/*
 * Lets a person who owns a car cross long stretches of connected road by car instead of on foot.
 * The trip is first planned as a list of walkable objects. SegmentObjectPath splits that list into
 * walking legs and driving runs, and the end of each leg calls it again through
 * OnDestinationReached. A driving run goes through a timed chain of states: wait, car spawn, get
 * in, drive, get out, car put away. Update advances each step only after
 * m_fTimeDelayBeforeChangingState runs out. While a car exists, world-change notices are passed to
 * it, or they put the person back on foot at the car's position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
    /// <summary>
    /// Implements ICoroutineTrackable so the short bounce movements toward and away from the car
    /// can be stopped together when this AI is destroyed.
    /// </summary>
    public abstract class PersonAI_HasCar : PersonAI, ICoroutineTrackable
    {
        /// <summary>
        /// Stages of the current leg. Walk and NotCloseEnoughToDrive hand movement to the base
        /// pedestrian AI, and the rest are steps of a driving run. ChangeState enters each stage
        /// and PerformStateDuty advances it.
        /// </summary>
        protected enum PathLegTypes
        {
            Walk,
            Drive,
            /// <summary>
            /// The person stands facing the car start point until it is safe for a car of this spec
            /// to spawn there.
            /// </summary>
            WaitToDrive,
            /// <summary>
            /// The person is not on any walkable object and first walks to the nearest pedestrian
            /// point of the road where the car will start.
            /// </summary>
            NotCloseEnoughToDrive,
            GetInCar,
            StartUpCar,
            GetOutOfCar,
            MakeCarDisappear,
        }

        /// <summary>
        /// Passed to the car factory and to the spawn-safety check for the start point.
        /// </summary>
        protected CarSpec   m_pCarSpec;
        /// <summary>
        /// The road point in the first object of the driving run that is closest to the person. The
        /// car is spawned there and the waiting person faces it.
        /// </summary>
        protected RoadFlowManager.RoadPoint        m_pCarStartPoint;
        /// <summary>
        /// Set only from car creation until DestroyAndClearCar or DestroyImpl. Several notices
        /// branch on whether it is null.
        /// </summary>
        protected Car       m_pCar;

        protected PathLegTypes m_eCurrentSegmentType;

        /// <summary>
        /// Ordered walkable objects from the person's object toward the destination, with roads and
        /// non-roads mixed. PersonPathfinding fills it.
        /// </summary>
        protected List<WorldObject_Walkable> m_lst_pMixedDriveAndWalkPathObjects = new List<WorldObject_Walkable>();

        /// <summary>
        /// Position in the object list. SegmentObjectPath moves it to the object where the leg it
        /// plans ends, and the next call starts scanning from there.
        /// </summary>
        protected int       m_nCurrentObjectIndex;

        private CoroutineTrackerGroup m_pCoroutineTrackerGroup = new CoroutineTrackerGroup();

        /// <summary>
        /// Countdown set by ChangeState. While it is above zero, Update only decrements it and the
        /// current state's duty does not run.
        /// </summary>
        private float m_fTimeDelayBeforeChangingState;

        /// <summary>
        /// The one bounce movement currently playing, kept so a new one can stop it first.
        /// </summary>
        private IEnumerator m_corMovingPerson;       
        //---------------------------------------------------------------------
        public PersonAI_HasCar(Person pPerson, WorldObject_Walkable pWorldObject, WorldObjectPedFlowNodeSpec pNode) : base(pPerson, pWorldObject, pNode)
        {
            // No car exists until a driving leg spawns one.
            m_pCar              = null;
        }
        //---------------------------------------------------------------------
        public PersonAI_HasCar(Person pPerson, PersonAIData pData) : base(pPerson, pData)
        {
            m_pCar              = null;
        }
        //---------------------------------------------------------------------
        public override void Update(float fDeltaTime)
        {
            // VerifyPath runs every frame, even while a state delay is counting down.
            VerifyPath();

            // Example: a delay of 0.5 with 0.2-second frames skips the duty for three frames (0.3,
            // 0.1, -0.1) and runs it on the fourth.
            if(m_fTimeDelayBeforeChangingState <= 0.0f) {
                PerformStateDuty(fDeltaTime);
            } else {
                m_fTimeDelayBeforeChangingState -= fDeltaTime;
            }
        }
        //---------------------------------------------------------------------
        public override void Notify_WorldObjectRelocated(WorldObject pObject)
        {
            // Only a final destination that moves during the Drive leg is handled here. The person
            // is put back on foot at the walkable point nearest the car and the path is flagged to
            // be rebuilt. Other cases go to the base AI.
            if( (m_eCurrentSegmentType == PathLegTypes.Drive) && (pObject == m_pFinalDestinationWalkableObject) ) {
                WorldObject_Walkable pClosestWalkableObject;
                WalkableAreaManager.Get.TryGetClosestWalkableObjectAndPoint(m_pCar.CurrentLocation,
                    out pClosestWalkableObject, out m_pCurrentNode);
                SetCurrentWalkableObject(pClosestWalkableObject);

                // The grid location is set before the car is destroyed. DestroyAndClearCar then
                // moves the person again, to the point nearest the car on the object under it.
                this.Person.SetGridLocation(CurrentWalkableObject.PointSpecCachedWorldLocations[m_pCurrentNode.ID.id].Value, bRestored:false);
                DestroyAndClearCar();
                ResetCurrentPathData();

                // The destination object has moved, so the final location is recomputed before the
                // path is flagged for rebuilding.
                UpdateFinalLocation();
                m_bMustUpdatePath   = true;
            } else {
                base.Notify_WorldObjectRelocated(pObject);
            }
        }
        //---------------------------------------------------------------------
        public override void Notify_WorldObjectRemoved(WorldObject pObject)
        {
            // While a car exists, removing the final destination ends the drive and asks for a new
            // destination. Any other removed object is passed to the car instead of the base AI.
            if(m_pCar != null) {
                WorldObject_Walkable pWalkableObject = pObject as WorldObject_Walkable;
                if(pWalkableObject == m_pFinalDestinationWalkableObject) {
                    WorldObject_Walkable pClosestWalkableObject;
                    WalkableAreaManager.Get.TryGetClosestWalkableObjectAndPoint(m_pCar.CurrentLocation,
                        out pClosestWalkableObject, out m_pCurrentNode);
                    SetCurrentWalkableObject(pClosestWalkableObject);
                    this.Person.SetGridLocation(CurrentWalkableObject.PointSpecCachedWorldLocations[m_pCurrentNode.ID.id].Value, bRestored:false);
                    DestroyAndClearCar();
                    ResetCurrentPathData();

                    AddSpecialObjectToReferenceList(CurrentWalkableObject);
                    m_bMustFindNewDestination = true;
                } else {
                    m_pCar.Notify_WorldObjectRemoved(pObject);
                }
            } else {
                base.Notify_WorldObjectRemoved(pObject);
            }
        }
        //---------------------------------------------------------------------
        public override void Notify_WorldObjectChangedState(WorldObject pWorldObject)
        {
            RoadObject pRoadObject = pWorldObject as RoadObject;
            // Only road state changes go to the car, and only while one exists. Everything else,
            // including road changes while on foot, goes to the base AI.
            if(m_pCar != null && pRoadObject != null) {
                m_pCar.Notify_WorldObjectChangedState(pWorldObject);
            } else {
                base.Notify_WorldObjectChangedState(pWorldObject);
            }
        }
        //---------------------------------------------------------------------
        public override void Notify_WorldEditBegan()
        {
            // The car and object path are dropped before the base handles the edit, so no drive
            // carries on through a world edit.
            ResetCarAndObjectPathData();
            DestroyAndClearCar();
            m_eCurrentSegmentType = PathLegTypes.Walk;
            base.Notify_WorldEditBegan();
        }
        //---------------------------------------------------------------------
        public override void TeleportPerson(WorldObject_Walkable pWalkableObject, WorldObjectPedFlowPointSpec pPointSpec)
        {
            // This is done before the teleport because DestroyAndClearCar moves the person to the
            // point nearest the car, which would override the teleport if it ran afterwards.
            DestroyAndClearCar();
            base.TeleportPerson(pWalkableObject, pPointSpec);
        }        
        //---------------------------------------------------------------------
        public void Notify_CarReachedDestination()
        {
            // Marks the end of a drive. The person is snapped to the pedestrian point nearest the
            // car and shown, then GetOutOfCar starts the timed exit.
            UpdatePersonLocationToCarsLastLocation();
            this.Person.Show();
            ChangeState(PathLegTypes.GetOutOfCar);
        }
        //---------------------------------------------------------------------
        public void Notify_CarDestinationUnreachable(WorldObject_Walkable pObject = null)
        {
            Vector2 vCarPosition = m_pCar.CurrentLocation;

            this.Person.Show();

            // Try to get the last thing the car was on. If this is null, then
            // the car has "fallen off" the path - usually in to a hole. In this 
            // case, teleport the person to the current car location and update
            // the walkable object to match the last known walkable object
            WorldObject_Walkable pCurrentWalkableObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(m_pCar.CurrentLocationInt) as WorldObject_Walkable;
            if(pCurrentWalkableObject != null) {
                UpdatePersonLocationToCarsLastLocation();
            } else {
                // With no walkable object under the car, the person is set at the car's exact
                // position on the last walkable object the car was on. The car is destroyed here,
                // since DestroyAndClearCar would place the person on the walkable object under it.
                this.Person.SetGridLocation(vCarPosition, bRestored:false);
                SetCurrentWalkableObject(pObject);
                CarManager.Get.DestroyCar(m_pCar);
                m_pCar = null;
            }

            DestroyAndClearCar();
            // The immediate change clears any remaining delay, so the base walking AI runs on the
            // next Update.
            ChangeState(PathLegTypes.Walk, bImmediateChange:true);
        }
        //---------------------------------------------------------------------
        public IEnumerator TrackCoroutine(IEnumerator coroutine, string strContext="")
        {
            // Wrapped coroutines are registered in the group under strContext, so they can later
            // be stopped all at once or by context.
            return m_pCoroutineTrackerGroup.TrackCoroutine(coroutine, strContext);
        }
        //---------------------------------------------------------------------
        public void StopAllTrackedCoroutines()
        {
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutines();
        }
        //---------------------------------------------------------------------
        public void StopAllTrackedCoroutinesForContext(string strContext)
        {
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutinesForContext(strContext);
        }
        //---------------------------------------------------------------------
        protected override void DestroyImpl()
        {
            // Movement coroutines are stopped first so none keep running after teardown. The car
            // is destroyed directly rather than through DestroyAndClearCar, so the person is not
            // relocated and no state change is made here.
            StopAllTrackedCoroutines();
            RALREVANEngine.Get.SafeStopCoroutine(ref m_corMovingPerson);

            if (m_pCar != null) {
                CarManager.Get.DestroyCar(m_pCar);
                m_pCar = null;
            }
            base.DestroyImpl();
        }
        //---------------------------------------------------------------------
        protected virtual void SegmentObjectPath()
        {
            // Scans forward from m_nCurrentObjectIndex to plan the next leg. If the current object
            // is a road connected to the road network, nNumberInARow counts consecutive connected
            // roads, and a run shorter than the tuning threshold N switches the scan to walking
            // mode. In walking mode nSearchCount counts a run of connected roads; once it reaches
            // N, the index is set to that run's first object. A run of at least N means drive;
            // otherwise the person walks to the object at the final index.
            int nNumberInARow = 1;

            int nSearchCount = 0;
            int nSearchStartIndex = 0;
            RoadObject pRoadObject = m_lst_pMixedDriveAndWalkPathObjects[m_nCurrentObjectIndex] as RoadObject;
            bool bConsiderDriving = pRoadObject != null && pRoadObject.TrafficPoints.IsConnectedToRoad();
            for(int i = m_nCurrentObjectIndex + 1; i < m_lst_pMixedDriveAndWalkPathObjects.Count; ++i) {
                RoadObject pNextObject = m_lst_pMixedDriveAndWalkPathObjects[i] as RoadObject;
                if(bConsiderDriving) {
                    if(pNextObject != null && pNextObject.TrafficPoints.IsConnectedToRoad()) {
                        ++nNumberInARow;
                    } else {
                        // Example with N = 3 and the list R,R,W,R,R,R,W from index 0: the run R,R
                        // stops at W because 2 < 3, so walking mode starts. The search then finds
                        // R,R,R at indices 3 to 5 and sets the index to 3, which gives a walk to
                        // object 3.
                        if(nNumberInARow < JSONData.Get.Tuning_WB.AI.NumberOfTilesBeforeCarPathIsValid) {
                            bConsiderDriving = false;
                        } else {
                            // The break leaves the index on the last road of the run, so the drive
                            // ends there. Starting from index 3 in the list above, the run 3 to 5
                            // meets W at index 6 and the index stays 5.
                            break;
                        }
                    }
                } else {
                    if(pNextObject != null && pNextObject.TrafficPoints.IsConnectedToRoad()) {
                        if(nSearchCount == 0) {
                            // At the first road of a run the index still points to the object
                            // before it, so start + 1 below is the run's first road.
                            nSearchStartIndex = m_nCurrentObjectIndex;
                        }
                        ++nSearchCount;
                        if(nSearchCount >= JSONData.Get.Tuning_WB.AI.NumberOfTilesBeforeCarPathIsValid) {
                            m_nCurrentObjectIndex = nSearchStartIndex;
                            ++m_nCurrentObjectIndex;
                            break;
                        }
                    } else {
                        ++nNumberInARow;
                        nSearchCount = 0;     
                        nSearchStartIndex = 0;                   
                    }
                }
                // The index trails i by one during the loop. If the loop runs out without a break,
                // it ends on the last object.
                ++m_nCurrentObjectIndex;
            }

            // Driving also needs the car manager to allow another car. Otherwise the same stretch
            // is walked.
            if(bConsiderDriving && nNumberInARow >= JSONData.Get.Tuning_WB.AI.NumberOfTilesBeforeCarPathIsValid && CarManager.Get.CanSpawnCar()) {
                // The start point is taken in pRoadObject, the object the scan began on, at the
                // spot nearest the person.
                RoadFlowManager.RoadPoint pClosestPoint = RoadFlowManager.Get.GetClosestPointWithinObject(pRoadObject, this.Person.GridLocation);
                m_pCarStartPoint                        = pClosestPoint;
                // A person on a walkable object waits in place with a one-second wait action
                // queued. A person off every walkable object first walks to the road's nearest
                // pedestrian point in NotCloseEnoughToDrive.
                if(CurrentWalkableObject != null) {
                    ChangeState(PathLegTypes.WaitToDrive);
                    this.Person.Show();
                    QueueAction(new PersonAction_Wait(this.Person, 1.0f));
                } else {
                    ChangeState(PathLegTypes.NotCloseEnoughToDrive, bImmediateChange:true);
                    this.Person.Show();
                    AddSpecialObjectToReferenceList(pRoadObject);
                    QueueAction(new PersonAction_Walk(Person, pRoadObject.GetPointLocation(pRoadObject.GetClosestPoint(this.Person.GridLocation).ID.id), false));
                }
            } else {    
                this.Person.Show();            
                ChangeState(PathLegTypes.Walk, bImmediateChange:true);
                // At the end of the list, if the last object is not the destination, the walk goes
                // to its point nearest the final destination location and the destination object
                // is appended as a further step. If the last object is the destination, the base
                // AI plans the final approach.
                if(m_nCurrentObjectIndex == m_lst_pMixedDriveAndWalkPathObjects.Count - 1) {
                    if(m_pFinalDestinationWalkableObject != m_lst_pMixedDriveAndWalkPathObjects[m_nCurrentObjectIndex]) {
                        WorldObjectPedFlowPointSpec pPointSpec = m_lst_pMixedDriveAndWalkPathObjects[m_nCurrentObjectIndex].GetClosestPoint(m_vFinalDestinationLocation);
                        Vector2 vClosestPoint = m_lst_pMixedDriveAndWalkPathObjects[m_nCurrentObjectIndex].GetPointLocation(pPointSpec.ID.id);
                        FindPedestrianPathToDestination(vClosestPoint);
                        if(m_lst_pMixedDriveAndWalkPathObjects[m_nCurrentObjectIndex] != m_pFinalDestinationWalkableObject) {
                            AddObjectToPath(m_vFinalDestinationLocation, m_pFinalDestinationWalkableObject, null, false);
                        } 
                    } else {
                        base.CreatePathToFinalDestination(false);
                    }
                } else {
                    // In the middle of the list, the walk targets the point of the index object
                    // nearest the previous object's grid location, the side facing the object
                    // before it.
                    WorldObjectPedFlowPointSpec pPointSpec  = m_lst_pMixedDriveAndWalkPathObjects[m_nCurrentObjectIndex].GetClosestPoint(m_lst_pMixedDriveAndWalkPathObjects[m_nCurrentObjectIndex - 1].GridLocation.ToV2());
                    Vector2 vClosestPoint                   = m_lst_pMixedDriveAndWalkPathObjects[m_nCurrentObjectIndex].GetPointLocation(pPointSpec.ID.id);
                    FindPedestrianPathToDestination(vClosestPoint);
                }
            }
        }
        //---------------------------------------------------------------------
        protected override void CreatePathToFinalDestination(bool bTeleport)
        {
            // Any car or earlier object path is cleared and the reached flag reset, so every new
            // plan starts on foot.
            ResetCarAndObjectPathData();
            m_bReachedFinalDestination      = false;

            // Teleports, a person on no walkable object, and a destination on the current object
            // all use the base pedestrian path. Only travel between objects gets an object path
            // that may include driving.
            if(bTeleport || CurrentWalkableObject == null || m_pFinalDestinationWalkableObject == CurrentWalkableObject) {
                base.CreatePathToFinalDestination(bTeleport);
            } else {
                FindObjectPath(m_pFinalDestinationWalkableObject);
            }
        }
        //---------------------------------------------------------------------
        protected void ResetCarAndObjectPathData()
        {
            // Clears the list and index, drops any car (leaving the state Walk) and clears the
            // base path, so the AI returns to plain walking with nothing planned.
            m_lst_pMixedDriveAndWalkPathObjects.Clear();
            m_nCurrentObjectIndex = 0;
            DestroyAndClearCar();
            ResetCurrentPathData();
        }
        //---------------------------------------------------------------------
        protected override void OnDestinationReached()
        {
            // Reaching the final destination point ends the trip through the base AI. Reaching any
            // other node means a leg has ended, so the next leg is planned.
            if(m_pFinalDestinationPoint == m_pCurrentNode) {
                base.OnDestinationReached();
            } else {
                SegmentObjectPath();
            }
        }
        //---------------------------------------------------------------------
        protected void DestroyAndClearCar()
        {
            // The person is first moved to the pedestrian point nearest the car, so removing a car
            // mid-drive leaves them where it was. The Walk change is immediate even when there is
            // no car, which clears any delay.
            if(m_pCar != null) {
                UpdatePersonLocationToCarsLastLocation();
                CarManager.Get.DestroyCar(m_pCar);
                m_pCar                          = null;
            }
            ChangeState(PathLegTypes.Walk, true);
        }
        //---------------------------------------------------------------------
        // PRIVATE FUNCTIONS
        //
        //---------------------------------------------------------------------
        private void CreatePedCar()
        {
            // Pedestrian references, queued actions and the debug path are cleared because the
            // person now travels by car.
            ClearWalkableObjectReferences();
            DestroyQueuedActions();
            PathfinderDebugManager.Get.SetPedestrianPaths(Person, null);
            RoadObject pCurrentObject               = m_lst_pMixedDriveAndWalkPathObjects[m_nCurrentObjectIndex] as RoadObject;
            Vector2 vParkingFacingDirection         = Vector2.zero;
            Vector2i vPosition                      = pCurrentObject.GridLocation;
            Vector2i vSize                          = pCurrentObject.GetCurrentSize();
            RoadFlowManager.RoadPoint pParkingSpot  = null;

            // When the drive ends on the last object, the parking spot is taken on the object
            // before it, nearest the last object. Otherwise it is taken on the index object,
            // nearest the next object, where the following walk begins.
            if(m_nCurrentObjectIndex == m_lst_pMixedDriveAndWalkPathObjects.Count - 1) {
                WorldObject_Walkable pPrevObject    = m_lst_pMixedDriveAndWalkPathObjects[m_nCurrentObjectIndex - 1];
                Vector2i vPrevPosition              = pPrevObject.GridLocation;
                if(vPosition.x + vSize.x <= vPrevPosition.x) {
                    vParkingFacingDirection.x       = -1;
                } else if(vPosition.x > vPrevPosition.x) {
                    vParkingFacingDirection.x       = 1;
                } else if(vPosition.y + vSize.y <= vPrevPosition.y) {
                    vParkingFacingDirection.y       = -1;
                } else if(vPosition.y > vPrevPosition.y) {
                    vParkingFacingDirection.y       = 1;
                }

                RoadObject pPrevRoadObject          = pPrevObject as RoadObject;
                pParkingSpot                        = pPrevRoadObject.TrafficPoints.GetClosestParkingSpotFromDestination(vPosition.ToV2());
            } else {
                Vector2i vNextPosition              = m_lst_pMixedDriveAndWalkPathObjects[m_nCurrentObjectIndex + 1].GridLocation;
                pParkingSpot                        = pCurrentObject.TrafficPoints.GetClosestParkingSpotFromDestination(vNextPosition.ToV2());
            }

            // The car is registered and given this AI as owner along with the start and parking
            // points. Once the car is in place, its spawn is shown and boarding begins with
            // GetInCar.
            m_pCar                                  = CarFactory.Get.CreateCar(m_pCarSpec);
            CarManager.Get.RegisterCar(m_pCar);
            m_pCar.StartOwnerDestinationAI(m_pCarStartPoint, this, pParkingSpot);
            if(m_pCar != null) {
                m_pCar.View.Handle_CarSpawn();
                ChangeState(PathLegTypes.GetInCar);
            }
        }
        //---------------------------------------------------------------------        
        private void UpdatePersonLocationToCarsLastLocation()
        {
            // The walkable object is the one whose footprint covers the car's integer cell. The
            // node is that object's pedestrian point closest to the car's exact position, and the
            // person is placed at the point's cached world location.
            SetCurrentWalkableObject(WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(m_pCar.CurrentLocationInt) as WorldObject_Walkable);
            WorldObjectPedFlowPointSpec pPoint  = CurrentWalkableObject.GetClosestPoint(m_pCar.CurrentLocation);
            m_pCurrentNode                      = pPoint;

            this.Person.SetGridLocation(CurrentWalkableObject.PointSpecCachedWorldLocations[CurrentNode.ID.id].Value, bRestored:false);
        }
        //---------------------------------------------------------------------
        private void FindObjectPath(WorldObject_Walkable pDestination)
        {
            // Reset all the stuff
            ResetCarAndObjectPathData();

            // A person on no walkable object is snapped to the nearest one first. If none is
            // found, the object path is abandoned and the person walks straight to the
            // destination.
            if(CurrentWalkableObject == null) {
                WorldObject_Walkable pClosestWalkableObject;
                bool bTryGetWalkableObject = WalkableAreaManager.Get.TryGetClosestWalkableObjectAndPoint(this.Person.GridLocation,
                    out pClosestWalkableObject, out m_pCurrentNode);
                SetCurrentWalkableObject(pClosestWalkableObject);

                if(!bTryGetWalkableObject) {
                    ResetPathAndWalkDirectlyToDestination();
                    return;
                }
            }

            WorldObject_Walkable pLastConnectedWalkableObject;

            // On success, the list holds the object chain to pDestination.
            bool bCreatePath = PersonPathfinding.TryCreateWalkableObjectPath(this, CurrentWalkableObject, 
                pDestination, m_lst_pMixedDriveAndWalkPathObjects, out pLastConnectedWalkableObject);

            if (!bCreatePath) 
            {
                // If the route fails at the person's own object, there is no object chain, so a
                // plain pedestrian path to the final location is used. Otherwise the list is
                // rebuilt to reach the last connected object.
                if (CurrentWalkableObject == pLastConnectedWalkableObject) 
                {
                    m_lst_pMixedDriveAndWalkPathObjects.Clear();                    
                    FindPedestrianPathToDestination(m_vFinalDestinationLocation);
                    return;
                }
                else 
                {
                    WorldObject_Walkable walkableEnd;
                    bCreatePath = PersonPathfinding.TryCreateWalkableObjectPath(this, CurrentWalkableObject, 
                        pLastConnectedWalkableObject, m_lst_pMixedDriveAndWalkPathObjects, out walkableEnd);
                }
            }

            // Every object in the chain is added to the reference dictionary before the first leg
            // is segmented from index 0.
            foreach(WorldObject_Walkable pObject in m_lst_pMixedDriveAndWalkPathObjects) {
                AddObjectToReferenceDictionary(pObject);
            }
            SegmentObjectPath();
        }
        //---------------------------------------------------------------------
        private void ChangeState(PathLegTypes eNewState, bool bImmediateChange=false)
        {
            // Both branches set the state and clear the delay. Only the non-immediate branch then
            // runs the state's entry effects (animation, facing, bounce, car view) and sets its
            // tuned delay. For example, Drive entered from StartUpCar plays no animation.
            if(bImmediateChange) {
                m_eCurrentSegmentType                   = eNewState;
                m_fTimeDelayBeforeChangingState         = 0.0f;
            } else {
                m_eCurrentSegmentType                   = eNewState;
                m_fTimeDelayBeforeChangingState         = 0.0f;

                switch(eNewState) {
                    case PathLegTypes.Walk:
                    case PathLegTypes.Drive:
                    case PathLegTypes.NotCloseEnoughToDrive: {
                            Person.View.PlayAnimationChain(new List<string>{Person.Spec.StandardAnimation}, true, true );
                        }
                        break;
                    case PathLegTypes.WaitToDrive: {
                            // The person faces the car start point, and the delay makes them wait
                            // before the first spawn-safety check.
                            Person.SetFacingDirection((m_pCarStartPoint.vLocation - this.Person.GridLocation).normalized);
                            Person.View.PlayAnimationChain(new List<string>{Person.Spec.WaitingToGrantRewardAnimation}, true, true );
                            m_fTimeDelayBeforeChangingState = JSONData.Get.Tuning_WB.AI.TimeDelayTillCarAppears;
                        }
                        break;
                    // GetInCar only sets a delay. Its duty moves straight on to StartUpCar.
                    case PathLegTypes.GetInCar: {
                            m_fTimeDelayBeforeChangingState = JSONData.Get.Tuning_WB.AI.TimeDelayTillPersonDisappears;
                        }
                        break;
                    case PathLegTypes.StartUpCar: {
                            // Starts moving the view from the person's location to the car while
                            // the bounce plays.
                            MovePersonToCar();
                            Person.View.Handle_PersonBounceOut();
                            m_fTimeDelayBeforeChangingState = JSONData.Get.Tuning_WB.AI.TimeDelayTillPersonStartsCar;
                        }
                        break;
                    case PathLegTypes.GetOutOfCar: {
                            // The person faces away from the car. Then the view is animated from
                            // the car back to the person's grid location, which was already set to
                            // the nearest pedestrian point.
                            Person.SetFacingDirection((Person.GridLocation - m_pCar.CurrentLocation).normalized);
                            MovePersonAwayFromCar();
                            Person.View.Handle_PersonBounceIn();
                            this.Person.Show();        
                            Person.View.PlayAnimationChain(new List<string>{Person.Spec.WaitingToGrantRewardAnimation}, true, true );
                            m_fTimeDelayBeforeChangingState = JSONData.Get.Tuning_WB.AI.TimeDelayTillCarDisappears;
                        }
                        break;
                    case PathLegTypes.MakeCarDisappear: {
                            // The car is still alive here. It is put away on screen now and
                            // destroyed when this state's duty runs after the delay.
                            m_pCar.View.Handle_CarPutAway();
                            Person.View.PlayAnimationChain(new List<string>{Person.Spec.WaitingToGrantRewardAnimation}, true, true );
                            m_fTimeDelayBeforeChangingState = JSONData.Get.Tuning_WB.AI.TimeDelayTillPersonMoves;
                        }
                        break;
                    default:
                        throw new Exception("Unknown path leg type: " + eNewState.ToString()); 
                }
            }
        }
        //---------------------------------------------------------------------
        private void PerformStateDuty(float fDeltaTime)
        {
            // Runs once the state's delay has run out, and each timed state moves to the next one
            // here. The driving chain is WaitToDrive, GetInCar, StartUpCar, Drive, then
            // GetOutOfCar, MakeCarDisappear and back to Walk.
            switch (m_eCurrentSegmentType)
            {
                case PathLegTypes.Walk:
                    {
                        base.Update(fDeltaTime);
                    }
                    break;
                case PathLegTypes.NotCloseEnoughToDrive:
                    {
                        // The footprint under the person is sampled before and after the base walk
                        // step. The first move from no walkable object onto one adds that object
                        // to the path and starts the wait for the car.
                        WorldObject_Walkable pBeforeUpdateWalkableObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(Person.GridLocation.ToV2I()) as WorldObject_Walkable;
                        base.Update(fDeltaTime);
                        WorldObject_Walkable pCurrentWalkableObject      = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(Person.GridLocation.ToV2I()) as WorldObject_Walkable;

                        if(pBeforeUpdateWalkableObject == null && pCurrentWalkableObject != null) {
                            m_lst_pMixedDriveAndWalkPathObjects.Add(pCurrentWalkableObject);
                            ChangeState(PathLegTypes.WaitToDrive);
                        }
                    }
                    break;

                case PathLegTypes.Drive:
                    // Nothing to do while driving. The person stays hidden until
                    // Notify_CarReachedDestination, Notify_CarDestinationUnreachable or a world
                    // notice changes the state.
                    break;

                case PathLegTypes.WaitToDrive:
                    {
                        // Checked every frame after the wait delay until the start point is clear
                        // for this spec.
                        if(CarManager.Get.IsSafeToSpawnCar(m_pCarStartPoint, m_pCarSpec)) {
                            CreatePedCar();
                        }
                    }
                    break;

                case PathLegTypes.GetInCar:
                    {
                        ChangeState(PathLegTypes.StartUpCar);
                    }
                    break;
                case PathLegTypes.StartUpCar:
                    {
                        // The car is told the person has boarded and the person is hidden. Drive
                        // is set immediately, so it plays no animation and has no delay.
                        m_pCar.Notify_PersonEntered();
                        this.Person.Hide();
                        ChangeState(PathLegTypes.Drive, bImmediateChange: true);
                    }
                    break;
                case PathLegTypes.GetOutOfCar:
                    {
                        ChangeState(PathLegTypes.MakeCarDisappear);
                    }
                    break;
                case PathLegTypes.MakeCarDisappear:
                    {
                        // Queued actions and references are cleared and the car destroyed. Then
                        // OnDestinationReached either finishes at the final point or plans the
                        // next leg from the current index.
                        DestroyQueuedActions();
                        ClearWalkableObjectReferences();
                        DestroyAndClearCar();
                        ChangeState(PathLegTypes.Walk, true);
                        Person.View.PlayAnimationChain(new List<string>{ Person.Spec.StandardAnimation }, true, true);
                        OnDestinationReached();
                    }

                    break;
                default:
                    throw new Exception("Unknown path leg type: " + m_eCurrentSegmentType.ToString()); 
            }
        }
        //---------------------------------------------------------------------
        private void MovePersonToCar()
        {
            // Stopping the previous movement first keeps two coroutines from setting the view's
            // position at once. The new one is tracked so DestroyImpl can stop it.
            RALREVANEngine.Get.SafeStopCoroutine(ref m_corMovingPerson);
            m_corMovingPerson = TrackCoroutine(MoveToLocationImpl(JSONData.Get.Tuning_WB.AI.Time_Scale_PersonBounceIn, this.Person.GridLocation, m_pCar.CurrentLocation));
            RALREVANEngine.Get.StartCoroutine(m_corMovingPerson);
        }
        //---------------------------------------------------------------------
        private void MovePersonAwayFromCar()
        {
            RALREVANEngine.Get.SafeStopCoroutine(ref m_corMovingPerson);
            m_corMovingPerson = TrackCoroutine(MoveToLocationImpl(JSONData.Get.Tuning_WB.AI.Time_Scale_PersonBounceOut, m_pCar.CurrentLocation, this.Person.GridLocation));
            RALREVANEngine.Get.StartCoroutine(m_corMovingPerson);
        }
        //---------------------------------------------------------------------
        private IEnumerator MoveToLocationImpl(float fTotalTime, Vector2 vStartPos, Vector2 vEndPos)
        {
            // Only the view is moved. The person's grid location is not changed by this coroutine.
            Progressor_0to1 pProg = new Progressor_0to1(fTotalTime);

            // Advanced by the engine's frame delta, with one position update per frame until the
            // progressor reports it has finished. The do-while makes at least one update even for
            // a zero total time.
            do {
                pProg.Update(RALREVANEngine.Get.DeltaTime);
                Vector2 vCurrentPosition = Vector2.Lerp(vStartPos, vEndPos, pProg.Progress);
                this.Person.View.SetGridLocation(vCurrentPosition);
                yield return CoroutineCaches.NextFrame;
            } while (!pProg.Finished);
        }
    }
}
