namespace RALREVAN.WB
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Something ahead of a car on its route that it may have to slow or stop for. Each update
    /// looks along the route's connections (driven from the current index down to 0) and records
    /// where the obstacle is and how far ahead of the car.
    /// </summary>
    public abstract class CarObstacle : IDestroyable
    {
        private Car m_pCar;
        private bool m_bIsInRange;
        private bool m_bIsBlocking;
        private Vector2 m_vLocation;
        private float m_fDistanceAhead;

        protected CarObstacle(Car pCar)
        {
            m_pCar = pCar;
        }

        public Car Car { get { return m_pCar; } }

        /// <summary>
        /// True while the obstacle is within the distance this kind of obstacle is checked for.
        /// </summary>
        public bool IsInRange { get { return m_bIsInRange; } }

        /// <summary>
        /// True while the car must not drive past Location.
        /// </summary>
        public bool IsBlocking { get { return m_bIsBlocking; } }

        public Vector2 Location { get { return m_vLocation; } }
        public float DistanceAhead { get { return m_fDistanceAhead; } }

        /// <summary>
        /// From this distance on the car slows down for a blocking obstacle.
        /// </summary>
        public abstract float SlowDistance { get; }

        public abstract void UpdateObstacle(List<RoadFlowManager.RoadPointConnection> lst_pConnections, int iCurrentIndex, float fDistanceOnCurrent);

        public virtual void Destroy()
        {
        }

        protected void SetFound(Vector2 vLocation, float fDistanceAhead, float fCheckDistance, bool bBlocking)
        {
            m_vLocation = vLocation;
            m_fDistanceAhead = fDistanceAhead;
            m_bIsInRange = fDistanceAhead <= fCheckDistance;
            m_bIsBlocking = m_bIsInRange && bBlocking;
        }

        protected void SetNotFound()
        {
            m_bIsInRange = false;
            m_bIsBlocking = false;
        }
    }
}
