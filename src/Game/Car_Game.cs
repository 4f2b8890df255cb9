/*
 * A game car whose tap collects from free parking when its spec is the tuned free-parking car. It
 * can also be switched to recycling-truck AI.
 */
using RALREVAN.WB;

namespace Game
{
	public class Car_Game : Car
	{
		public Car_Game(CarSpec pSpec)
			: base(pSpec)
		{
		}

		public override void OnDown()
		{
			// Only the car whose spec ID matches the tuning's free-parking car collects, and that
			// car never gets the default tap handling.
			if (base.Spec.UniqueCarID == JSONData.Get.Tuning_Game.FreeParkingCar.CarSpecID)
			{
				FreeParkingCarManager.Get.CollectFromCar();
			}
			else
			{
				base.OnDown();
			}
		}

		public void StartRecyclingTruckAI(RoadFlowManager.RoadPoint pStartPoint, ProductionStructure_RecyclingLot pRecyclingLotStructure)
		{
			// Replaces whatever AI the car had with a new recycling-truck AI. That AI plans its
			// path immediately.
			this.m_pAI = new CarAI_RecyclingTruck(this, pStartPoint, pRecyclingLotStructure);
		}
	}
}
