/*
 * Moves a car along one path on each update. It picks a target speed from the blocking obstacles
 * and from parking, brakes or accelerates toward it, and advances the distance without passing the
 * nearest obstacle. RemainingDistance goes negative when a step overshoots the end of the path;
 * the AI uses that to carry the rest over to the next path.
 */
namespace RALREVAN.WB
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Drives the car along its path, speeding up to its drive speed and slowing down for the
    /// obstacles ahead; on the last path of a route it slows down to park.
    /// </summary>
    public class CarAction_Drive : CarAction
    {
        /// <summary>
        /// Floor for the parking slowdown: the car keeps at least a tenth of its drive speed so it
        /// still reaches the end of the path.
        /// </summary>
        private const float sc_fMinParkingSpeedRatio = 0.1f;

        private bool m_bLastPath;
        private float m_fDistance;

        public CarAction_Drive(Car pCar, CarPath pPath, bool bLastPath) : base(pCar, pPath)
        {
            m_bLastPath = bLastPath;
        }

        public override float RemainingDistance
        {
            get { return Path.Length - m_fDistance; }
        }

        public override void StartAction(float fStartDistance)
        {
            // The start distance may be the overshoot carried over from the previous path.
            m_fDistance = fStartDistance;
            Path.AddCar(Car, m_fDistance);
            PlaceCar();
        }

        public override void UpdateObstacles(List<RoadFlowManager.RoadPointConnection> lst_pConnections, int iCurrentIndex)
        {
            foreach (CarObstacle pObstacle in Obstacles)
            {
                pObstacle.UpdateObstacle(lst_pConnections, iCurrentIndex, m_fDistance);
            }
        }

        public override void Update(float fDeltaTime)
        {
            CarSpec pSpec = Car.Spec;
            float fTargetSpeed = pSpec.DriveSpeed;
            float fFreeDistance = float.MaxValue;

            foreach (CarObstacle pObstacle in Obstacles)
            {
                if (!pObstacle.IsBlocking)
                    continue;

                // A negative distance counts as 0, so an obstacle reported behind the car stops
                // it.
                float fDistance = Mathf.Max(0f, pObstacle.DistanceAhead);
                fFreeDistance = Mathf.Min(fFreeDistance, fDistance);
                // The slowdown is linear: a drive speed of 4, a slow distance of 2 and an obstacle
                // 1 ahead give a target speed of 2.
                if (fDistance < pObstacle.SlowDistance)
                    fTargetSpeed = Mathf.Min(fTargetSpeed, pSpec.DriveSpeed * fDistance / pObstacle.SlowDistance);
            }

            float fParkingDistance = JSONData.Get.Tuning_WB.Roads.DistanceToSlowForParking;
            // With a parking distance of 5, 1 left gives 0.2 of drive speed; 0.2 left gives 0.04,
            // which is raised to the 0.1 floor.
            if (m_bLastPath && RemainingDistance < fParkingDistance)
                fTargetSpeed = Mathf.Min(fTargetSpeed, pSpec.DriveSpeed * Mathf.Max(sc_fMinParkingSpeedRatio, RemainingDistance / fParkingDistance));

            float fSpeed = Car.CurrentSpeed;
            Car.Braking = fTargetSpeed < fSpeed;
            // Braking drops straight to the target speed; speeding up rises by Acceleration times
            // the time step, capped at the target.
            fSpeed = Car.Braking ? fTargetSpeed : Mathf.Min(fTargetSpeed, fSpeed + pSpec.Acceleration * fDeltaTime);

            // The step never passes the nearest blocking obstacle, and a step of zero sets the
            // speed to 0.
            float fStep = Mathf.Min(fSpeed * fDeltaTime, fFreeDistance);
            if (fStep <= 0f)
                fSpeed = 0f;

            Car.CurrentSpeed = fSpeed;
            m_fDistance += Mathf.Max(0f, fStep);
            // The new distance is registered on the path on every update, not only at the start.
            Path.AddCar(Car, m_fDistance);
            PlaceCar();

            // The ratio runs from 0 when stopped to 1 at drive speed.
            if (Car.View != null)
                Car.View.UpdateUsingSpeedRatio(fDeltaTime, fSpeed / pSpec.DriveSpeed);
        }

        private void PlaceCar()
        {
            Car.SetGridLocation(Path.GetPosition(m_fDistance));
            Car.SetFacingDirection(Path.GetDirection(m_fDistance));
        }
    }
}
