/*
 * Drives a recycling truck that wanders the road network like any wandering car until its
 * recycling lot's return moment is reached. From then on, every newly built path heads to the
 * lot's truck end point.
 */
using System.Collections.Generic;
using RALREVAN.WB;
using RALREVAN;
using UnityEngine;

namespace Game
{
	public class CarAI_RecyclingTruck : CarAI_Wander
	{
		private ProductionStructure_RecyclingLot m_pRecyclingLotStructure;

		public CarAI_RecyclingTruck(Car pCar, RoadFlowManager.RoadPoint pStartPoint, ProductionStructure_RecyclingLot pRecyclingLotStructure)
			: base(pCar, pStartPoint)
		{
			// Both SetupPath and OnEnterPoint skip their base work while the lot is null. The
			// constructor therefore assigns the lot first and then runs both steps itself.
			this.m_pRecyclingLotStructure = pRecyclingLotStructure;

			this.SetupPath(pStartPoint);
			this.OnEnterPoint();
		}

		protected override List<RoadFlowManager.RoadPointConnection> GetNewPathConnections(RoadFlowManager.RoadPoint pStartPoint)
		{
			// The moment is checked each time a new path is requested, so the truck turns home at
			// the first new path after that time.
			if (TimeManager.Get.HasMomentBeenReached(this.m_pRecyclingLotStructure.MomemtForTruckToReturn))
			{
				return RoadFlowManager.Get.GetPathToDestination(pStartPoint, this.m_pRecyclingLotStructure.GetRecyclingTruckEndPoint());
			}
			return base.GetNewPathConnections(pStartPoint);
		}

		protected override void SetupPath(RoadFlowManager.RoadPoint pStartPoint)
		{
			if (this.m_pRecyclingLotStructure != null)
			{
				base.SetupPath(pStartPoint);
			}
		}

		protected override void OnEnterPoint()
		{
			if (this.m_pRecyclingLotStructure != null)
			{
				base.OnEnterPoint();
			}
		}
	}
}
