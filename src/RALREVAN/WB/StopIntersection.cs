using UnityEngine;

namespace RALREVAN.WB {
    // A stop sign intersection creates an intersection of four edges
    // There's a strict precedence that matches a cross intersection, which has:
    // - Queueing order: First come, first serve
    // - Stopping order: Only stop after there's a clear patch through the middle
    // - Movement order: First Stop + Clear Point if no other traffic
    //                      1st Straight + Right
    //                      2nd Left + U-Turn
    public class StopIntersection : Intersection {
        /// <summary>
        /// Stop-sign rules. Pedestrians defer to occupying cars, and the FCFS and conflict checks
        /// live in ShouldCarStop.
        /// </summary>
        public StopIntersection(string strRoadPrefix) : base(strRoadPrefix) {
        }

        // All pedestrians should wait as long as a car on the start edge, inside, or on the end edge blocks their crossing side
        protected override bool ShouldPersonWait(PersonInfo pInfoForPerson) {
            // if there is a car on an incoming direction, then wait 
            // - a car in the start point in the same direciton will block the person
            // - if that car blocks, then the person will blcok a car in the end point
            // - if the car moves to start edge, the person will start walking
            // - if the car moves inside, then it'll block walking in the start point
            // - if the car moves to end edge, the person won't be able to walk
            // - if the car moves to outside, the person will start walking
            // - if there is a single car and the person tries to walk, the person will block it

            foreach (CarInfo pInfoForCar in m_lst_pCars) {
                // Only cars that physically occupy the junction can hold a person. Queued,
                // stopped, approaching and outside cars never do.
                if (pInfoForCar.State == CarState.OnStartEdge || pInfoForCar.State == CarState.Inside || pInfoForCar.State == CarState.OnEndEdge) {
                    if (IsPersonBlockedByCar(pInfoForPerson, pInfoForCar)) {
                        return true;
                    }
                }
            }
            return false;
        }

        // Cars should stop unless nothing is in its way
        // As long as all cars in motion are driving in the same direction
        // Cars should stop if
        // - if a pedestrian is waiting or crossing in its way
        // - if a car is driving from a path or onto a path that doesn't join with cars in motion
        // - if a car is in the stopped state and there are cars in motion
        // - if the path is taken up by another car always unless its path is in the end edge or outside already (by some threshold)

        protected override bool ShouldCarStop(CarInfo pInfoForCar) {
            // check if this car is driving onto a person crossing the path
            // if so, then stop
            // otherwise keep going

            for (int i = 0; i < m_lst_pPersons.Count; i++) {
                // Pedestrians are checked first, so any blocking person stops the car before
                // traffic is considered, and the stopped timer still does not run.
                if (WillCarBlockPersonFromCrossing(pInfoForCar, m_lst_pPersons[i])) {
                    return true;
                }
            }

            // Look at all cars in the intersection
            // If there is a car driving in the intersection, then stop unless it's safe to do so
            // If there is a pending car (queued or stopped), then be FCFS still when in stopped state
            // in other words, any other car that enters the intersection has to wait until the stopped car
            // enters its start edge first

            bool bSkipPendingCars = false;
            bool bCarsInIntersection = false;
            CarInfo firstStoppedCar = null;
            bool bStopCar = false;
            // List order is arrival order, because QueueCar appends. Stopped cars ahead of this
            // one set the FCFS priority, and stopped cars behind it are ignored.
            for (int i = 0; i < m_lst_pCars.Count; i++) {
                CarInfo pOtherCarInfo = m_lst_pCars[i];

                // one of the cars is this one, skip all cars queued behind it from consideration
                if (pInfoForCar.Car == pOtherCarInfo.Car) {
                    bSkipPendingCars = true;
                } else {
                    if (firstStoppedCar == null && pOtherCarInfo.State == CarState.Stopped && !bSkipPendingCars) {
                        firstStoppedCar = pOtherCarInfo;
                    }
                    // A conflicting car OnStartEdge or Inside stops this car outright. An
                    // OnEndEdge or Outside car matters only if it shares this car's exit and
                    // leaves too small a gap.
                    if (pOtherCarInfo.State == CarState.OnStartEdge || pOtherCarInfo.State == CarState.Inside || pOtherCarInfo.State == CarState.OnEndEdge || pOtherCarInfo.State == CarState.Outside) {
                        if (pOtherCarInfo.State == CarState.OnStartEdge || pOtherCarInfo.State == CarState.Inside) {
                            bCarsInIntersection = true;
                            if (!ArePathsCompatible(pInfoForCar.StartPoint, pInfoForCar.TurnType, pOtherCarInfo.StartPoint, pOtherCarInfo.TurnType)) {
                                bStopCar = true;
                                break;
                            }
                        }
                        if (pInfoForCar.EndPoint == pOtherCarInfo.EndPoint) {
                            // gap between the last location and the other's current location
                            if (!CanCarMoveBehindOtherCar(pInfoForCar, pOtherCarInfo)) {
                                bStopCar = true;
                                break;        
                            }
                        }
                    }
                }
            }
            // FCFS: when traffic is moving, an earlier stopped car whose path conflicts with this
            // one gets to go first. With the junction empty, this car may go even ahead of an
            // earlier stopped car.
            if (bCarsInIntersection && !bStopCar && firstStoppedCar != null && !ArePathsCompatible(pInfoForCar.StartPoint, pInfoForCar.TurnType, firstStoppedCar.StartPoint, firstStoppedCar.TurnType)) {
                bStopCar = true;
            }
            if (bStopCar) {
                // The timer advances only on ticks where the car is actually held by traffic, and
                // it may re-queue the car as Queued from inside this check.
                UpdateAndCheckStoppedTimer(pInfoForCar);
            }
            return bStopCar;
        }
    }
}
