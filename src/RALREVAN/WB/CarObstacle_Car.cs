/*
 * Finds the nearest other car ahead on this car's route and reports the gap to it. It walks the
 * route's connections in driving order, measuring each path's cars from this car's position, and
 * stops at the first path with a car ahead or once the check distance is passed.
 */
namespace RALREVAN.WB
{
    using System.Collections.Generic;

    /// <summary>
    /// The nearest other car ahead on the route; the car keeps a car length behind it.
    /// </summary>
    public class CarObstacle_Car : CarObstacle
    {
        public CarObstacle_Car(Car pCar) : base(pCar)
        {
        }

        public override float SlowDistance
        {
            get { return JSONData.Get.Tuning_WB.Roads.DistanceToSlowForCars; }
        }

        public override void UpdateObstacle(List<RoadFlowManager.RoadPointConnection> lst_pConnections, int iCurrentIndex, float fDistanceOnCurrent)
        {
            float fCheckDistance = JSONData.Get.Tuning_WB.Roads.DistanceToCheckForCars;
            // The offset starts at minus this car's distance, so when this car is at 3 and another
            // is at 8 on the same path, the other is 5 ahead.
            float fOffset = -fDistanceOnCurrent;
            // The bound is checked before each path, so a path is searched only if its start lies
            // within the check distance.
            for (int i = iCurrentIndex; i >= 0 && fOffset <= fCheckDistance; i--)
            {
                CarPath pPath = lst_pConnections[i].pPath;
                // A null path adds no length to the offset.
                if (pPath == null)
                    continue;

                Car pNearest = null;
                float fNearest = float.MaxValue;
                foreach (KeyValuePair<Car, float> pCarOnPath in pPath.Cars)
                {
                    float fAhead = fOffset + pCarOnPath.Value;
                    // The car itself and cars at or behind it are skipped.
                    if (pCarOnPath.Key != Car && fAhead > 0f && fAhead < fNearest)
                    {
                        pNearest = pCarOnPath.Key;
                        fNearest = fAhead;
                    }
                }

                if (pNearest != null)
                {
                    // The other car's length is subtracted: 5 ahead with a length of 1.5 reports
                    // 3.5. The first path with a car ahead wins, because later paths lie farther
                    // on.
                    SetFound(pNearest.CurrentLocation, fNearest - pNearest.Spec.Length, fCheckDistance, true);
                    return;
                }

                // The next path starts where this one ends: with a length of 10, an offset of -3
                // becomes 7.
                fOffset += pPath.Length;
            }
            // No car was found within range.
            SetNotFound();
        }
    }
}
