/*
 * Finds the nearest merge point ahead of the car within the tuned check distance, claims it and
 * reports it as the obstacle, marking it as blocking when the claim could not be made.
 * UpdateObstacle walks the route's connections and moves the claim whenever a nearer merge
 * appears. Destroy gives up the claim, and UpdateObstacle calls it too when no merge lies in
 * range.
 */
namespace RALREVAN.WB
{
    using System.Collections.Generic;

    /// <summary>
    /// The next merge point on the route: the car claims it on approach and waits at it while
    /// another car holds it.
    /// </summary>
    public class CarObstacle_Merge : CarObstacle
    {
        /// <summary>
        /// The merge this car holds a claim on, or null. At most one is held, and it is released
        /// before another is claimed or when the obstacle goes away.
        /// </summary>
        private CarMerge m_pClaimedMerge;

        public CarObstacle_Merge(Car pCar) : base(pCar)
        {
        }

        public override float SlowDistance
        {
            get { return JSONData.Get.Tuning_WB.Roads.DistanceToSlowForCars; }
        }

        public override void UpdateObstacle(List<RoadFlowManager.RoadPointConnection> lst_pConnections, int iCurrentIndex, float fDistanceOnCurrent)
        {
            float fCheckDistance = JSONData.Get.Tuning_WB.Roads.DistanceToCheckForCars;
            // Starts negative by the distance already driven on the current connection, so after
            // adding that connection's length it holds the distance left to its end point: 3
            // driven of a 10-long connection gives 7.
            float fOffset = -fDistanceOnCurrent;
            // The route ahead lies at lower indices, so the walk counts down toward 0 and stops
            // once the summed distance passes the check distance.
            for (int i = iCurrentIndex; i >= 0 && fOffset <= fCheckDistance; i--)
            {
                RoadFlowManager.RoadPointConnection pConnection = lst_pConnections[i];
                fOffset += (pConnection.pPath != null) ? pConnection.pPath.Length : 0f;

                CarMerge pMerge = pConnection.pEndPoint.pMerge;
                if (pMerge == null)
                    continue;

                // A different merge now comes first, so the claim on the old one is let go before
                // the new one is tried.
                if (m_pClaimedMerge != null && m_pClaimedMerge != pMerge)
                    m_pClaimedMerge.Release(Car);

                // The length just added can carry the offset past the check distance, so a merge
                // found there is reported but not claimed.
                bool bClaimed = fOffset <= fCheckDistance && pMerge.TryClaim(Car);
                m_pClaimedMerge = bClaimed ? pMerge : null;
                SetFound(pConnection.pEndPoint.vLocation, fOffset, fCheckDistance, !bClaimed);
                return;
            }

            // No merge lies within the check distance, so any claim is released and no obstacle is
            // reported.
            Destroy();
            SetNotFound();
        }

        public override void Destroy()
        {
            if (m_pClaimedMerge != null)
                m_pClaimedMerge.Release(Car);
            m_pClaimedMerge = null;
        }
    }
}
