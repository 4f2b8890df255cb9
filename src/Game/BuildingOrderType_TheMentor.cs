/*
 * Returns the available upgradeable building with the lowest level, breaking ties by the lowest
 * unique instance ID, or null when there is none.
 */
using RALREVAN;
using RALREVAN.WB;
using System.Collections.Generic;

namespace Game
{
	public class BuildingOrderType_TheMentor : BuildingOrderType
	{
		public BuildingOrderType_TheMentor(BuildingOrderTypeSpec pSpec)
			: base(pSpec)
		{
		}
		public BuildingOrderType_TheMentor(BuildingOrderTypeData pData)
			: base(pData)
		{
		}

		public override BuildingObject FindBuilding()
		{
			BuildingObject result = null;
			List<BuildingObject> availableUpgradeableBuildings = BuildingOrderManager.Get.GetAvailableUpgradeableBuildings();
			if (availableUpgradeableBuildings != null)
			{
				for (int i = 0; i < availableUpgradeableBuildings.Count; i++)
				{
					BuildingObject buildingObject = availableUpgradeableBuildings[i];
					// For example, (level 3, id 8), (level 2, id 5), (level 2, id 2) yields id 2.
					// The level test wins first, then equal levels compare IDs.
					if (result == null || buildingObject.Level < result.Level)
					{
						result = buildingObject;
					}
					else if (buildingObject.Level == result.Level && buildingObject.UniqueInstanceID < result.UniqueInstanceID)
					{
						result = buildingObject;
					}
				}
			}
			return result;
		}
	}
}
