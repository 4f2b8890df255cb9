/*
 * Returns the available upgradeable building with the highest unique instance ID, or null when
 * there is none.
 */
using RALREVAN;
using RALREVAN.WB;
using System.Collections.Generic;

namespace Game
{
	public class BuildingOrderType_TheIntern : BuildingOrderType
	{
		public BuildingOrderType_TheIntern(BuildingOrderTypeSpec pSpec)
			: base(pSpec)
		{
		}
		public BuildingOrderType_TheIntern(BuildingOrderTypeData pData)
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
					// The first building seeds the result, and each later one replaces it only
					// with a strictly greater ID. For example, IDs 4, 9, 7 yield 9.
					if (result == null || buildingObject.UniqueInstanceID > result.UniqueInstanceID)
					{
						result = buildingObject;
					}
				}
			}
			return result;
		}
	}
}
