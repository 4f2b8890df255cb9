/*
 * Tracks the cars and pedestrians using one intersection and moves each of them through a fixed
 * series of states, one call to Update at a time. Cars enter through QueueCar and StopCar. Update
 * then moves them on to OnStartEdge, Inside, OnEndEdge and Outside by checking whether the car's
 * current path connection starts or ends at this intersection. A car is dropped once it is more
 * than MaxCarLength from its recorded exit point. When a car is released, it is also removed from
 * every earlier intersection in its own Intersections list, and then its resume callback runs.
 * Pedestrians enter through StopPerson and switch from Waiting to Crossing. Whether cars and
 * pedestrians are held comes from the overridable ShouldCarQueue, ShouldCarStop and
 * ShouldPersonWait, which are built from the path and blocking helpers here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB {
    /// <summary>
    /// Subclasses supply the hold rules by overriding the three Should methods. The base versions
    /// all return true, so a plain base instance never releases a car or a pedestrian on its own.
    /// </summary>
    public abstract class Intersection : IDestroyable {
        /// <summary>
        /// Listed in the order a car moves through them. Update's switch moves a car at most one
        /// state per call, except that a release from Approaching or Stopped jumps straight to
        /// OnStartEdge.
        /// </summary>
        protected enum CarState {
            Queued,
            Approaching,
            Stopped,
            OnStartEdge,
            Inside,
            OnEndEdge,
            Outside,
            // A queued car is one still waiting to reach the stop line and to start across.
            WaitingToStart = Queued,
            WaitingToStop = Queued
        }

        /// <summary>
        /// One entry is created per QueueCar call and appended to m_lst_pCars. The list order is
        /// therefore arrival order, which StopIntersection uses for first-come ordering.
        /// </summary>
        protected class CarInfo {
            public Car Car;
            /// <summary>
            /// Invoked once, when the car is released to OnStartEdge: from the Approaching or
            /// Stopped case in Update, or directly from StopCar.
            /// </summary>
            public ResumeDrivingFunc resumeDrivingFunc;
            public SmallPointLocation StartPoint;
            /// <summary>
            /// Can be replaced by UpdateAndCheckStoppedTimer when a stuck car is given a new exit,
            /// and TurnType is recomputed at the same time.
            /// </summary>
            public SmallPointLocation EndPoint;
            /// <summary>
            /// Its integer value is used as the movement ID in ArePathsCompatible, so values 0, 1
            /// and 2 select the branches there.
            /// </summary>
            public TurnType TurnType;
            public CarState State;
            /// <summary>
            /// Set to the end point of the car's connection when it moves Inside. Outside removal
            /// measures from it, and CanCarMoveBehindOtherCar measures obstacle gaps from it.
            /// </summary>
            public Vector2 LocationCarExited;
            /// <summary>
            /// Accumulates engine delta time while the car keeps being told to stop. It resets to
            /// zero only when the limit is exceeded.
            /// </summary>
            public float StoppedTimer;
        }

        protected enum PersonState {
            Waiting,
            Crossing
        }

        /// <summary>
        /// Added by StopPerson and removed only by RemovePerson. Update never removes an entry,
        /// even after the person starts crossing.
        /// </summary>
        protected class PersonInfo {
            public Person Person;
            public PersonState State;
            // where is the person standing compared to the intersection? (N, S, E or W)
            public Direction_2D_Compass CrossingSide;
            // which direction is the person trying to go in? (N S E or W)
            public Direction_2D_Compass MovingDirection;
        }

        public delegate void ResumeDrivingFunc();

        /// <summary>
        /// Filled once in the static constructor. North and South share NorthSouth, and East and
        /// West share EastWest; the left, right and opposite tables each map all four compass
        /// directions.
        /// </summary>
        protected static Dictionary<Direction_2D_Compass, TrafficThruDirection> s_dct_eDirection_to_eThruDirection;
        protected static Dictionary<Direction_2D_Compass, Direction_2D_Compass> s_dct_eFromDirection_to_eLeftDirection;
        protected static Dictionary<Direction_2D_Compass, Direction_2D_Compass> s_dct_eFromDirection_to_eRightDirection;
        protected static Dictionary<Direction_2D_Compass, Direction_2D_Compass> s_dct_eFromDirection_to_eOppositeDirection;

        /// <summary>
        /// Tolerance of 0.01 grid units used when classifying a pedestrian's facing direction and
        /// crossing side.
        /// </summary>
        protected static float s_FloatPrecision;

        /// <summary>
        /// For a car arriving from North, the tables give East as its left, West as its right and
        /// South as its opposite.
        /// </summary>
        static Intersection() {
            s_dct_eDirection_to_eThruDirection = new Dictionary<Direction_2D_Compass, TrafficThruDirection>();
            s_dct_eDirection_to_eThruDirection.Add(Direction_2D_Compass.North, TrafficThruDirection.NorthSouth);
            s_dct_eDirection_to_eThruDirection.Add(Direction_2D_Compass.South, TrafficThruDirection.NorthSouth);
            s_dct_eDirection_to_eThruDirection.Add(Direction_2D_Compass.East, TrafficThruDirection.EastWest);
            s_dct_eDirection_to_eThruDirection.Add(Direction_2D_Compass.West, TrafficThruDirection.EastWest);

            s_dct_eFromDirection_to_eLeftDirection = new Dictionary<Direction_2D_Compass, Direction_2D_Compass>();
            s_dct_eFromDirection_to_eLeftDirection.Add(Direction_2D_Compass.North, Direction_2D_Compass.East);
            s_dct_eFromDirection_to_eLeftDirection.Add(Direction_2D_Compass.South, Direction_2D_Compass.West);
            s_dct_eFromDirection_to_eLeftDirection.Add(Direction_2D_Compass.East, Direction_2D_Compass.South);
            s_dct_eFromDirection_to_eLeftDirection.Add(Direction_2D_Compass.West, Direction_2D_Compass.North);

            s_dct_eFromDirection_to_eRightDirection = new Dictionary<Direction_2D_Compass, Direction_2D_Compass>();
            s_dct_eFromDirection_to_eRightDirection.Add(Direction_2D_Compass.North, Direction_2D_Compass.West);
            s_dct_eFromDirection_to_eRightDirection.Add(Direction_2D_Compass.South, Direction_2D_Compass.East);
            s_dct_eFromDirection_to_eRightDirection.Add(Direction_2D_Compass.East, Direction_2D_Compass.North);
            s_dct_eFromDirection_to_eRightDirection.Add(Direction_2D_Compass.West, Direction_2D_Compass.South);

            s_dct_eFromDirection_to_eOppositeDirection = new Dictionary<Direction_2D_Compass, Direction_2D_Compass>();
            s_dct_eFromDirection_to_eOppositeDirection.Add(Direction_2D_Compass.North, Direction_2D_Compass.South);
            s_dct_eFromDirection_to_eOppositeDirection.Add(Direction_2D_Compass.South, Direction_2D_Compass.North);
            s_dct_eFromDirection_to_eOppositeDirection.Add(Direction_2D_Compass.East, Direction_2D_Compass.West);
            s_dct_eFromDirection_to_eOppositeDirection.Add(Direction_2D_Compass.West, Direction_2D_Compass.East);

            s_FloatPrecision = 1e-2f;
        }

        public string RoadPrefix {
            get {
                return m_strRoadPrefix;
            }
        }

        // a list of all cars queued, driving, or that have driven on an edge connected to this intersection
        protected List<CarInfo> m_lst_pCars = new List<CarInfo>();

        // a list of all people waiting at or crossing this intersection
        protected List<PersonInfo> m_lst_pPersons = new List<PersonInfo>();

        // name of the road prefix
        private string m_strRoadPrefix;

        /// <summary>
        /// Registration happens in the constructor, so every instance is known to
        /// IntersectionManager until Destroy is called.
        /// </summary>
        public Intersection (string strRoadPrefix) {
            m_strRoadPrefix = strRoadPrefix;

            IntersectionManager.Get.AddIntersection(this);
        }

        /// <summary>
        /// Pedestrians are handled before cars, so a person released here is already Crossing when
        /// this same call evaluates car rules that look at person state.
        /// </summary>
        public virtual void Update(float fDeltaTime) {
            // go through each person to see if they should be moving
            for (int i = 0; i < m_lst_pPersons.Count; i++) {
                PersonInfo pInfoForPerson = m_lst_pPersons[i];
                // Only Waiting people are rechecked. Once Crossing, a person is never set back to
                // Waiting in this class.
                if (pInfoForPerson.State == PersonState.Waiting) {
                    if (!ShouldPersonWait(pInfoForPerson)) {
                        // walk the person
                        pInfoForPerson.State = PersonState.Crossing;
                        pInfoForPerson.Person.BeginCrossingIntersection();
                    }
                }
            }

            // go through each car to see if anything changed
            for (int i = 0; i < m_lst_pCars.Count; i++) {
                CarInfo pInfoForCar = m_lst_pCars[i];
                switch (pInfoForCar.State) {
                    // Base ShouldCarQueue returns true, so without an override a queued car stays
                    // Queued until StopCar moves it to Stopped.
                    case CarState.Queued:
                        if (!ShouldCarQueue(pInfoForCar)) {
                            pInfoForCar.State = CarState.Approaching;
                        }
                        break;
                    case CarState.Approaching:
                        // The car's current segment now ends at a point of this intersection, so
                        // it has reached this intersection's start edge without being stopped.
                        if (pInfoForCar.Car.CurrentPathConnection.pEndPoint.Intersection == this) {
                            pInfoForCar.State = CarState.OnStartEdge;
                            // A copy is iterated because RemoveCar and Intersections.Remove change
                            // the car's own list, and changing a List during foreach throws.
                            List<Intersection> lstIntersections = new List<Intersection>(pInfoForCar.Car.Intersections);
                            // Walks the car's intersections in order and drops each one listed
                            // before this one. If this intersection is not in the list at all,
                            // every entry is removed.
                            foreach (Intersection pIntersection in lstIntersections) {
                                if (pIntersection == this) {
                                    break;
                                } else {
                                    pIntersection.RemoveCar(pInfoForCar.Car);
                                    pInfoForCar.Car.Intersections.Remove(pIntersection);
                                }
                            }
                            // Resuming comes after the pruning, so the car drives on with only
                            // this intersection and later ones still tracking it.
                            pInfoForCar.resumeDrivingFunc();
                        } else if (ShouldCarQueue(pInfoForCar)) {
                            // Falls back to Queued if the hold rule applies again before the car
                            // reaches the edge.
                            pInfoForCar.State = CarState.Queued;
                        }
                        break;
                    // A Stopped car is rechecked on every Update. In StopIntersection each recheck
                    // that keeps it stopped also advances its stopped timer.
                    case CarState.Stopped:
                        if (!ShouldCarStop(pInfoForCar)) {
                            pInfoForCar.State = CarState.OnStartEdge;
                            // Same pruning as the Approaching case, done with an index over a
                            // clone so the live list can be edited during the loop.
                            List<Intersection> lstIntersections = pInfoForCar.Car.Intersections;
                            List<Intersection> lstIntersectionsClone = new List<Intersection>(lstIntersections);
                            int nIntersectionCount = lstIntersectionsClone.Count;
                            for (int j = 0; j < nIntersectionCount; j++) {
                                Intersection pIntersection = lstIntersectionsClone[j];
                                if (pIntersection == this) {
                                    break;
                                } else {
                                    pIntersection.RemoveCar(pInfoForCar.Car);
                                    lstIntersections.Remove(pIntersection);
                                }
                            }
                            pInfoForCar.resumeDrivingFunc();
                        }
                        break;
                    case CarState.OnStartEdge:
                        // The car's segment now starts at this intersection, meaning it is driving
                        // through the middle.
                        if (pInfoForCar.Car.CurrentPathConnection.pStartPoint.Intersection == this) {
                            pInfoForCar.State = CarState.Inside;
                            // For example, if the segment runs from the entry point to an exit
                            // point at (10, 4), then (10, 4) is stored and later distances are
                            // measured from it.
                            pInfoForCar.LocationCarExited = pInfoForCar.Car.CurrentPathConnection.pEndPoint.vLocation;
                        }
                        break;
                    case CarState.Inside:
                        // Once the segment no longer ends here, the car has moved onto an outgoing
                        // edge.
                        if (pInfoForCar.Car.CurrentPathConnection.pEndPoint.Intersection != this) {
                            pInfoForCar.State = CarState.OnEndEdge;
                        }
                        break;
                    case CarState.OnEndEdge:
                        // Once the segment no longer starts here, the car has left the outgoing
                        // edge.
                        if (pInfoForCar.Car.CurrentPathConnection.pStartPoint.Intersection != this) {
                            pInfoForCar.State = CarState.Outside;
                        }
                        break;
                    case CarState.Outside:
                        // For example, with MaxCarLength 6, exit point (10, 4) and the car at (10,
                        // 11), the distance is 7, so the car is dropped. At (10, 9) the distance
                        // is 5, so it stays tracked.
                        float distanceTraveled = Vector2.Distance(pInfoForCar.Car.CurrentLocation, pInfoForCar.LocationCarExited);
                        if (distanceTraveled > JSONData.Get.Tuning_WB.Roads.Intersections.MaxCarLength) {
                            RemoveCar(pInfoForCar.Car);
                            // Both sides of the car–intersection link are cleared together, so the
                            // car no longer lists an intersection that has forgotten it.
                            pInfoForCar.Car.Intersections.Remove(this);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only unregisters from IntersectionManager. The tracked car and person lists are left as
        /// they are.
        /// </summary>
        public virtual void Destroy() {
            IntersectionManager.Get.RemoveIntersection(this);
        }

        /// <summary>
        /// The new person is added as Waiting first, so ShouldPersonWait sees the person's own
        /// entry in m_lst_pPersons.
        /// </summary>
        public virtual void StopPerson(Person pPerson) {
            PersonInfo pInfoForPerson = new PersonInfo();
            pInfoForPerson.Person = pPerson;
            // Moving direction is computed first because GetPersonCrossingSide uses it to choose
            // which axis to test.
            pInfoForPerson.MovingDirection = GetPersonMoveDirection(pPerson);
            pInfoForPerson.CrossingSide = GetPersonCrossingSide(pPerson, pInfoForPerson.MovingDirection);
            pInfoForPerson.State = PersonState.Waiting;
            m_lst_pPersons.Add(pInfoForPerson);
            
            // Gives an immediate release without waiting for the next Update.
            if (!ShouldPersonWait(pInfoForPerson)) {
                pInfoForPerson.State = PersonState.Crossing;
                pInfoForPerson.Person.BeginCrossingIntersection();
            }
        }

        /// <summary>
        /// Removes only the first entry for the person. If the person is not found, nothing
        /// changes.
        /// </summary>
        public virtual void RemovePerson(Person pPerson) {
            int nPersonIndex = m_lst_pPersons.FindIndex(delegate(PersonInfo infoForPerson) {
                return infoForPerson.Person == pPerson;
            });
            if (nPersonIndex != -1) {
                m_lst_pPersons.RemoveAt(nPersonIndex);
            }
        }
        
        /// <summary>
        /// Builds the car's entry and publishes it by replacing m_lst_pCars. Entries are never
        /// edited in place by adding.
        /// </summary>
        public virtual void QueueCar(
            Car pCar, 
            SmallPointLocation eIncomingPoint, 
            SmallPointLocation eOutgoingPoint, 
            ResumeDrivingFunc resumeDrivingFunc) {
            CarInfo pInfoForCar = new CarInfo();
            pInfoForCar.Car = pCar;
            pInfoForCar.resumeDrivingFunc = resumeDrivingFunc;
            pInfoForCar.StartPoint = eIncomingPoint;
            pInfoForCar.EndPoint = eOutgoingPoint;
            // Turn type is fixed here from the incoming and outgoing points, and it is only
            // recalculated if the end point later changes.
            pInfoForCar.TurnType = RoadDataManager.Get.GetTurnType(eIncomingPoint, eOutgoingPoint);
            pInfoForCar.State = CarState.Queued;
            pInfoForCar.LocationCarExited = Vector2.zero;
            pInfoForCar.StoppedTimer = 0.0f;

            //copy-on-assign, for multi-thread access
            List<CarInfo> lst_pCarsCopy = new List<CarInfo>(m_lst_pCars);
            // Appending keeps arrival order. StopIntersection treats entries before a car as
            // earlier arrivals when it looks for the first stopped car.
            lst_pCarsCopy.Add(pInfoForCar);
            //copy-on-assign, for multi-thread access
            m_lst_pCars = lst_pCarsCopy;

            // A car that need not queue skips straight to Approaching on the same call.
            if (!ShouldCarQueue(pInfoForCar)) {
                pInfoForCar.State = CarState.Approaching;
            }
        }

        /// <summary>
        /// Only a Queued entry for this car is looked up, so an older entry for the same car in a
        /// later state is ignored.
        /// </summary>
        public virtual void StopCar(Car pCar) {
            int nCarIndex = m_lst_pCars.FindIndex(delegate(CarInfo infoForCar) {
                return infoForCar.Car == pCar && infoForCar.State == CarState.Queued;
            });
            CarInfo pInfoForCar = m_lst_pCars[nCarIndex];
            pInfoForCar.State = CarState.Stopped;

            // The same release logic as the Stopped case in Update, run immediately so a clear
            // intersection costs no extra frame.
            if (!ShouldCarStop(pInfoForCar)) {
                pInfoForCar.State = CarState.OnStartEdge;
                // A copy is iterated because the loop removes entries from the car's own
                // Intersections list.
                List<Intersection> lstIntersections = new List<Intersection>(pInfoForCar.Car.Intersections);
                foreach (Intersection pIntersection in lstIntersections) {
                    if (pIntersection == this) {
                        break;
                    } else {
                        pIntersection.RemoveCar(pInfoForCar.Car);
                        pInfoForCar.Car.Intersections.Remove(pIntersection);
                    }
                }
                pInfoForCar.resumeDrivingFunc();
            }
        }

        /// <summary>
        /// Every entry for this car is dropped, not just the first. A fresh list replaces the old
        /// one, in line with the copy-on-assign used in QueueCar.
        /// </summary>
        public virtual void RemoveCar(Car pCar) {
            List<CarInfo> newList = new List<CarInfo>(m_lst_pCars.Count);
            foreach (CarInfo pInfoForCar in m_lst_pCars) {
                if (pInfoForCar.Car != pCar) {
                    newList.Add(pInfoForCar);
                }
            }
            m_lst_pCars = newList;
        }

        // is the given car waiting to enter an intersection?
        public bool IsCarQueued(Car pCar) {
            return CheckCar(pCar, CarState.Queued);
        }

        // is the given car approaching an intersection (slowing down, etc.)?
        public bool IsCarApproaching(Car pCar) {
            return CheckCar(pCar, CarState.Approaching);
        }

        // is the given car stopped inside an intersection?
        public bool IsCarStopped(Car pCar) {
            return CheckCar(pCar, CarState.Stopped);
        }

        // is the given car blocking cars and pedestrians from using this intersection?
        public bool IsCarBlockingCarsAndPeople(Car pCar) {
            // These three states are the ones in which IsPersonBlockedByCar and StopIntersection
            // treat the car as occupying the crossing.
            return CheckCar(pCar, CarState.OnStartEdge, CarState.Inside, CarState.OnEndEdge);
        }

        // has the given car exited an edge connected to this intersection?
        public bool IsCarPastIntersection(Car pCar) {
            return CheckCar(pCar, CarState.Outside);
        }

        // fills in the three lists given with the cars in those states
        public void GetCarsInStates(out List<Car> lst_pQueuedCars, out List<Car> lst_pWaitingCars, out List<Car> lst_pCarsInIntersection) {
            // Each car entry lands in exactly one list. Entries are listed in m_lst_pCars order,
            // so a car with two entries can appear twice.
            lst_pQueuedCars = new List<Car>();
            lst_pWaitingCars = new List<Car>();
            lst_pCarsInIntersection = new List<Car>();

            foreach (CarInfo pInfoForCar in m_lst_pCars) {
                switch (pInfoForCar.State) {
                    case CarState.Queued:
                        lst_pQueuedCars.Add(pInfoForCar.Car);
                        break;
                    case CarState.Stopped:
                        lst_pWaitingCars.Add(pInfoForCar.Car);
                        break;
                    // Approaching and Outside cars are grouped with the ones physically inside, so
                    // the third list means "no longer waiting" rather than strictly "inside".
                    case CarState.Approaching:
                    case CarState.OnStartEdge:
                    case CarState.Inside:
                    case CarState.OnEndEdge:
                    case CarState.Outside:
                        lst_pCarsInIntersection.Add(pInfoForCar.Car);
                        break;
                }
            }
        }

        #region Traffic Helpers

        /// <summary>
        /// Each movement is encoded as an ID, point index times 3 plus turn value. The rules then
        /// compare the position of the two IDs on a ring of nTotalIntersectionComponents slots to
        /// decide whether both cars may move at once.
        /// </summary>
        protected bool ArePathsCompatible(SmallPointLocation eFirstIncomingPoint, TurnType eFirstTurnType, SmallPointLocation eSecondIncomingPoint, TurnType eSecondTurnType) {
            int nIncomingPoints = (int)SmallPointLocation.END;
            // Movement IDs 0, 1 and 2 are the only turn values the switches handle. Any other
            // value reaches a default branch and returns false.
            int nTurnTypes = 3;
            int nTotalIntersectionComponents = nIncomingPoints * nTurnTypes;

            // For example, incoming point 2 with turn value 1 gives ID 2 * 3 + 1 = 7, and point 0
            // with turn value 2 gives ID 2.
            int nFirstID = (int)eFirstIncomingPoint * nTurnTypes + (int)eFirstTurnType;
            int nSecondID = (int)eSecondIncomingPoint * nTurnTypes + (int)eSecondTurnType;

            // same exact movement is always compatible
            if (nFirstID == nSecondID) {
                return true;
            }

            // Because 3 is the multiplier, ID % 3 gives back the turn value itself. For ID 7 that
            // is 1.
            int nFirstMovementID = nFirstID % nTurnTypes;
            int nSecondMovementID = nSecondID % nTurnTypes;

            // if the paths are on the same half of the intersection, they will intersect (false if .75 sync path, true if .25 sync path)
            bool bSamePath = (nFirstID % (nTotalIntersectionComponents / 2) < nTotalIntersectionComponents / 4) == (nSecondID % (nTotalIntersectionComponents / 2) < nTotalIntersectionComponents / 4);

            // get whether the two are on the same sync path
            bool bFirstID_Sync = nFirstID % (nTurnTypes * 2) < nTurnTypes;
            // ID % 6 < 3 holds exactly when the incoming point index is even. For example, ID 7
            // gives 1, so point 2 is on the sync path, while IDs 3 to 5 (point 1) give 3 to 5 and
            // are off it.
            bool bSecondID_Sync = nSecondID % (nTurnTypes * 2) < nTurnTypes;

            // if they are on the same sync path, then do a series of if statements
            if (bFirstID_Sync == bSecondID_Sync) {
                // Both movements come from points of the same parity. The result depends on the
                // first movement ID and on whether both IDs fall in the same quarter class
                // computed above.
                switch (nFirstMovementID) {
                    // u-turn
                    case 0:
                        if (bSamePath) {
                            // u-turn and u-turn
                            return nSecondMovementID == 0;

                        } else {
                            // u-turn and straight
                            return nSecondMovementID == 2;
                        }
                    // left turn
                    case 1:
                        // In the different-quarter left case, the pair is allowed only when the
                        // second ID lies exactly 7 slots ahead on the ring. For example, first ID
                        // 4 and second ID 11 give (total - 4 + 11) % total = 7. Since 7 % 3 is 1,
                        // the second movement ID is then 2.
                        if (bSamePath) {
                            // left turn and right turn
                            // left turn and straight
                            return (nSecondMovementID == 1 || nSecondMovementID == 2);
                        } else {
                            // left turn and left turn
                            if (bSecondID_Sync && (nTotalIntersectionComponents - nFirstID + nSecondID) % nTotalIntersectionComponents == 7) {
                                return true;
                            } else {
                                return false;
                            }
                        }
                    // straight
                    case 2:
                        if (bSamePath) {
                            // straight and right turn
                            // straight and straight
                            return (nSecondMovementID == 1 || nSecondMovementID == 2);
                        } else {
                            // straight and left turn
                            // straight and u-turn
                            return (nSecondMovementID == 0 || nSecondMovementID == 2);
                        }
                    default:
                        return false;
                }
                
            // otherwise if they are not on the same sync path, then do a series of if statements making sure to switch when appropriate
            } else {
                // Only the movement IDs are swapped. bSamePath is symmetric, so it needs no swap,
                // and the sync flags are not read again in this branch.
                if (!bFirstID_Sync) {
                    // swap variables so first is always the one on the sync path and second is off
                    int nTemp = nFirstMovementID;
                    nFirstMovementID = nSecondMovementID;
                    nSecondMovementID = nTemp;
                }

                // After the swap, the first movement ID always belongs to the even-indexed
                // incoming point.
                switch (nFirstMovementID) {
                    // u-turn
                    case 0:
                        // u-turn on sync path and straight off of it
                        return bSamePath && nSecondMovementID == 2;
                    // left turn
                    case 1:
                        if (bSamePath) {
                            // left turn on sync path and right turn off of it
                            // left turn on sync path and straight off of it
                            return (nSecondMovementID == 1 || nSecondMovementID == 2);

                        } else {
                            // left turn on sync path and u-turn off of it
                            return nSecondMovementID == 2;
                        }
                    // straight
                    case 2:
                        if (bSamePath) {
                            // straight on sync path and any turn off of it
                            return true;

                        } else {
                            // straight on sync path and right turn off of it
                            // straight on sync path and straight off of it
                            return (nSecondMovementID == 1 || nSecondMovementID == 2);
                        }
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The car blocks the person if it starts on the person's side while that person is already
        /// crossing, or if it ends on the person's side whatever the person's state.
        /// </summary>
        protected bool WillCarBlockPersonFromCrossing(CarInfo pInfoForCar, PersonInfo pInfoForPerson) {
            Direction_2D_Compass carStartPointDirection = RoadDataManager.Get.PointLocation_to_LocationDirection[pInfoForCar.StartPoint];
            Direction_2D_Compass carEndPointDirection = RoadDataManager.Get.PointLocation_to_LocationDirection[pInfoForCar.EndPoint];

            // A car entering from the person's side matters only once the person is out on the
            // crossing.
            if (carStartPointDirection == pInfoForPerson.CrossingSide && pInfoForPerson.State == PersonState.Crossing) {
                return true;
            }
            // A car exiting onto the person's side also blocks a person who is still waiting.
            if (carEndPointDirection == pInfoForPerson.CrossingSide) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The inverse check, used for pedestrians. A car entering from the person's side blocks
        /// only while it is on the start edge. A car exiting onto that side blocks from start edge
        /// through end edge.
        /// </summary>
        protected bool IsPersonBlockedByCar(PersonInfo pInfoForPerson, CarInfo pInfoForCar) {
            Direction_2D_Compass carStartPointDirection = RoadDataManager.Get.PointLocation_to_LocationDirection[pInfoForCar.StartPoint];
            Direction_2D_Compass carEndPointDirection = RoadDataManager.Get.PointLocation_to_LocationDirection[pInfoForCar.EndPoint];

            // When the start and end directions both match the crossing side, only this start-side
            // rule applies, so an Inside car does not block.
            if (carStartPointDirection == pInfoForPerson.CrossingSide) {
                if (pInfoForCar.State == CarState.OnStartEdge) {
                    return true;
                }
            } else if (carEndPointDirection == pInfoForPerson.CrossingSide) {
                if (pInfoForCar.State == CarState.OnStartEdge || pInfoForCar.State == CarState.Inside || pInfoForCar.State == CarState.OnEndEdge) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether this car may follow another car that is heading to the same exit. The
        /// answer depends on the space between the other car's exit point and whatever is ahead of
        /// it.
        /// </summary>
        protected bool CanCarMoveBehindOtherCar(CarInfo pInfoForCar, CarInfo pOtherCarInfo) {
            if (pOtherCarInfo.Car == null) {
                return true;
            }

            // An Outside car that another intersection already reports as past it, or as blocking
            // there, has moved on, so this car may follow.
            if (pOtherCarInfo.State == CarState.Outside) {
                foreach (Intersection pIntersection in pOtherCarInfo.Car.Intersections) {
                    if (pIntersection != this) {
                        if (pIntersection.IsCarPastIntersection(pOtherCarInfo.Car) || pIntersection.IsCarBlockingCarsAndPeople(pOtherCarInfo.Car)) {
                            return true;
                        }
                    }
                }
            }
            // Only obstacles that report IsInRange are considered. With none in range, the method
            // returns true.
            foreach (CarObstacle pObstacle in pOtherCarInfo.Car.UpcomingObstacles()) {
                // as long as this obstacle is close enough to be caught in our detection range, then check it
                if (pObstacle.IsInRange) {
                    // An in-range obstacle while the other car is still on the start edge always
                    // refuses.
                    if (pOtherCarInfo.State == CarState.OnStartEdge) {
                        return false;
                    }

                    // For example, with car lengths 4 and 5, a gap of 8 is less than 9, so this
                    // car must stop. A gap of 10 lets it move.
                    float gapToObstacle = Vector2.Distance(pOtherCarInfo.LocationCarExited, pObstacle.Location);
                    if (gapToObstacle < pOtherCarInfo.Car.Spec.Length + pInfoForCar.Car.Spec.Length) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Base rule: hold every pedestrian. StopIntersection overrides this.
        /// </summary>
        protected virtual bool ShouldPersonWait(PersonInfo pInfoForPerson) {
            return true;
        }

        /// <summary>
        /// Base rule: keep every car queued.
        /// </summary>
        protected virtual bool ShouldCarQueue(CarInfo pInfoForCar) {
            return true;
        }

        /// <summary>
        /// Base rule: stop every car. StopIntersection overrides this and calls
        /// UpdateAndCheckStoppedTimer when it decides to stop.
        /// </summary>
        protected virtual bool ShouldCarStop(CarInfo pInfoForCar) {
            return true;
        }

        /// <summary>
        /// Called on each frame that a car is told to stop. Once the accumulated time passes
        /// MaxCarStoppedTime, the car is asked for a new exit and is sent back to Queued.
        /// </summary>
        protected void UpdateAndCheckStoppedTimer(CarInfo pInfoForCar) {
            pInfoForCar.StoppedTimer += RALREVANEngine.Get.DeltaTime;
            if (pInfoForCar.StoppedTimer > JSONData.Get.Tuning_WB.Roads.Intersections.MaxCarStoppedTime) {
                // The end point of the car's current segment supplies the traffic data used to
                // look up the road points for its stored start and end.
                RoadFlowManager.RoadPoint pNewStartPoint = pInfoForCar.Car.CurrentPathConnection.pEndPoint;
                RoadFlowManager.RoadPoint pStartPoint = pNewStartPoint.pTrafficData.GetPointAt(pInfoForCar.StartPoint);
                RoadFlowManager.RoadPoint pEndPoint = pNewStartPoint.pTrafficData.GetPointAt(pInfoForCar.EndPoint);
                // A result of None keeps the old end point and turn type. Either way, the timer
                // and state are reset below.
                SmallPointLocation eNewEndPoint = pInfoForCar.Car.UnstuckAndGetNewEnd(pStartPoint, pEndPoint);
                if (eNewEndPoint != SmallPointLocation.None) {
                    pInfoForCar.EndPoint = eNewEndPoint;
                    pInfoForCar.TurnType = RoadDataManager.Get.GetTurnType(pInfoForCar.StartPoint, pInfoForCar.EndPoint);
                }
                pInfoForCar.StoppedTimer = 0.0f;
                // Going back to Queued means the car must pass through StopCar again before it can
                // be released.
                pInfoForCar.State = CarState.Queued;
                pInfoForCar.Car.CurrentSpeed = pInfoForCar.Car.Spec.DriveSpeed;
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// The y axis is tested before x, so a diagonal facing such as (0.5, 0.5) gives North.
        /// </summary>
        private Direction_2D_Compass GetPersonMoveDirection(Person pPerson) {
            if (pPerson.FacingDirection.y > s_FloatPrecision) {
                return Direction_2D_Compass.North;
            }
            if (pPerson.FacingDirection.y < -s_FloatPrecision) {
                return Direction_2D_Compass.South;
            }
            if (pPerson.FacingDirection.x > s_FloatPrecision) {
                return Direction_2D_Compass.East;
            }
            // Any facing within 0.01 of zero on both axes falls through to West. For example,
            // (0.005, 0) gives West.
            return Direction_2D_Compass.West;
        }

        /// <summary>
        /// Works from the person's offset inside the road object, compared with the pedestrian lane
        /// distance from the west or south edge plus the tolerance.
        /// </summary>
        private Direction_2D_Compass GetPersonCrossingSide(Person pPerson, Direction_2D_Compass eMoveDirection) {
            // The offset is measured from the grid location of the object the person is currently
            // walking on.
            Vector2 vGridLocation = pPerson.GridLocation - pPerson.AI.CurrentWalkableObject.GridLocation.ToV2();
            if (eMoveDirection == Direction_2D_Compass.North || eMoveDirection == Direction_2D_Compass.South) {
                // A person moving north or south stands on the west or east side. For example,
                // with a west distance of 0.3, an x offset of 0.25 gives West and 0.5 gives East.
                if (vGridLocation.x < RoadDataManager.Get.GetRoadTuningData(RoadPrefix).GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_West + s_FloatPrecision) {
                    return Direction_2D_Compass.West;
                }
                return Direction_2D_Compass.East;
            }
            if (vGridLocation.y < RoadDataManager.Get.GetRoadTuningData(RoadPrefix).GridDistanceFromEdgeOfRoadObjectToPedestrianTraffic_South + s_FloatPrecision) {
                return Direction_2D_Compass.South;
            }
            return Direction_2D_Compass.North;
        }

        /// <summary>
        /// Only the first entry for the car decides the answer. An absent car gives false.
        /// </summary>
        private bool CheckCar(Car pCar, CarState eState) {
            for (int i = 0; i < m_lst_pCars.Count; i++) {
                CarInfo pInfoForCar = m_lst_pCars[i];
                if (pInfoForCar.Car == pCar) {
                    return pInfoForCar.State == eState;
                }
            }
            return false;
        }

        /// <summary>
        /// Like the single-state version, only the first entry for the car is tested, against any
        /// of the given states.
        /// </summary>
        private bool CheckCar(Car pCar, params CarState[] eStates) {
            for (int i = 0; i < m_lst_pCars.Count; i++) {
                CarInfo pInfoForCar = m_lst_pCars[i];
                if (pInfoForCar.Car == pCar) {
                    for (int j = 0; j < eStates.Length; j++) {
                        if (pInfoForCar.State == eStates[j]) {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }
        #endregion
    }
}
