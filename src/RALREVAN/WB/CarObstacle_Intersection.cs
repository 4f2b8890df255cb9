namespace RALREVAN.WB
{
    using System.Collections.Generic;

    /// <summary>
    /// The next intersection on the route. On approach the car queues there with the points it
    /// enters and leaves by, then waits at the entry point until the intersection lets it drive
    /// on; once stopped there it reports itself stopped.
    /// </summary>
    public class CarObstacle_Intersection : CarObstacle
    {
        private Intersection m_pIntersection;
        private bool m_bCleared;
        private bool m_bReportedStopped;

        public CarObstacle_Intersection(Car pCar) : base(pCar)
        {
        }

        public override float SlowDistance
        {
            get { return JSONData.Get.Tuning_WB.Roads.DistanceToSlowForIntersections; }
        }

        public override void UpdateObstacle(List<RoadFlowManager.RoadPointConnection> lst_pConnections, int iCurrentIndex, float fDistanceOnCurrent)
        {
            // An intersection lets go of a car once it has driven through.
            if (m_pIntersection != null && !Car.Intersections.Contains(m_pIntersection))
                m_pIntersection = null;

            float fCheckDistance = JSONData.Get.Tuning_WB.Roads.DistanceToCheckForIntersections;
            float fOffset = -fDistanceOnCurrent;
            for (int i = iCurrentIndex; i >= 0 && fOffset <= fCheckDistance; i--)
            {
                RoadFlowManager.RoadPointConnection pConnection = lst_pConnections[i];
                fOffset += (pConnection.pPath != null) ? pConnection.pPath.Length : 0f;

                Intersection pIntersection = pConnection.pEndPoint.Intersection;
                if (pIntersection == null || pConnection.pStartPoint.Intersection == pIntersection)
                    continue;

                // The connection entering the intersection; the one after it crosses it.
                if (pIntersection != m_pIntersection)
                {
                    if (fOffset > fCheckDistance || i == 0)
                        break;

                    m_pIntersection = pIntersection;
                    m_bCleared = false;
                    m_bReportedStopped = false;
                    if (!Car.Intersections.Contains(pIntersection))
                        Car.Intersections.Add(pIntersection);
                    pIntersection.QueueCar(Car, pConnection.pEndPoint.ePointLocation, lst_pConnections[i - 1].pEndPoint.ePointLocation, OnResumeDriving);
                }

                SetFound(pConnection.pEndPoint.vLocation, fOffset, fCheckDistance, !m_bCleared);
                if (!m_bCleared && !m_bReportedStopped && fOffset <= 0.01f && Car.CurrentSpeed <= 0f)
                {
                    m_bReportedStopped = true;
                    pIntersection.StopCar(Car);
                }
                return;
            }

            SetNotFound();
        }

        public override void Destroy()
        {
            if (m_pIntersection != null && Car.Intersections.Contains(m_pIntersection))
            {
                m_pIntersection.RemoveCar(Car);
                Car.Intersections.Remove(m_pIntersection);
            }
            m_pIntersection = null;
        }

        private void OnResumeDriving()
        {
            m_bCleared = true;
        }
    }
}
