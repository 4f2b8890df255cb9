namespace RALREVAN.WB
{
    using System.Collections.Generic;

    /// <summary>
    /// One step of a car's route: driving one path. The obstacles the car watches for are handed
    /// on from each action to the next.
    /// </summary>
    public abstract class CarAction : IDestroyable
    {
        private Car m_pCar;
        private CarPath m_pPath;
        private List<CarObstacle> m_lst_pObstacles = new List<CarObstacle>();

        protected CarAction(Car pCar, CarPath pPath)
        {
            m_pCar = pCar;
            m_pPath = pPath;
        }

        public Car Car { get { return m_pCar; } }
        public CarPath Path { get { return m_pPath; } }

        public CarObstacle[] UpcomingObstacles
        {
            get { return m_lst_pObstacles.ToArray(); }
        }

        protected List<CarObstacle> Obstacles
        {
            get { return m_lst_pObstacles; }
        }

        /// <summary>
        /// Distance left to the end of the path; negative once the car has driven past it.
        /// </summary>
        public abstract float RemainingDistance { get; }

        public abstract void StartAction(float fStartDistance);
        public abstract void Update(float fDeltaTime);

        public void AddObstacles(params CarObstacle[] ary_pObstacles)
        {
            m_lst_pObstacles.AddRange(ary_pObstacles);
        }

        public virtual void UpdateObstacles(List<RoadFlowManager.RoadPointConnection> lst_pConnections, int iCurrentIndex)
        {
            foreach (CarObstacle pObstacle in m_lst_pObstacles)
            {
                pObstacle.UpdateObstacle(lst_pConnections, iCurrentIndex, 0f);
            }
        }

        /// <summary>
        /// Takes over the obstacles of the action before and takes the car off its path.
        /// </summary>
        public void UpdateFromLastAction(CarAction pLastAction)
        {
            m_lst_pObstacles = pLastAction.m_lst_pObstacles;
            pLastAction.m_lst_pObstacles = new List<CarObstacle>();
            if (pLastAction.Path != null)
                pLastAction.Path.RemoveCar(m_pCar);
        }

        public virtual void Destroy()
        {
            if (m_pPath != null)
                m_pPath.RemoveCar(m_pCar);
            RALREVANEngine.SafeDestroyAndClear(m_lst_pObstacles);
        }
    }
}
