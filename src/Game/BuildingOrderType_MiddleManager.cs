/*
 * Picks the available upgradeable building with the most sub-level progress, choosing randomly
 * among near-equal leaders. It lets the order move on only when the current building's progress is
 * back to zero.
 */
using RALREVAN;
using RALREVAN.WB;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class BuildingOrderType_MiddleManager : BuildingOrderType
	{
		public BuildingOrderType_MiddleManager(BuildingOrderTypeSpec pSpec)
			: base(pSpec)
		{
		}
		public BuildingOrderType_MiddleManager(BuildingOrderTypeData pData)
			: base(pData)
		{
		}

		public override BuildingObject FindBuilding()
		{
			BuildingObject result = null;
			List<BuildingObject> availableUpgradeableBuildings = BuildingOrderManager.Get.GetAvailableUpgradeableBuildings();
			if (availableUpgradeableBuildings != null && availableUpgradeableBuildings.Count > 0)
			{
				List<BuildingObject> mostProgressedBuildings = new List<BuildingObject>();
				// Starting at -1 means the first building with progress of zero or more always
				// becomes the leader.
				float bestProgress = -1f;
				for (int i = 0; i < availableUpgradeableBuildings.Count; i++)
				{
					BuildingObject buildingObject = availableUpgradeableBuildings[i];
					float subLevelProgress = buildingObject.GetSubLevelProgress();
					// The strict comparison runs before the approximate one. A value slightly
					// above the current best therefore clears the list instead of joining it. For
					// example, 0.7 followed by 0.7000001 leaves only the second building.
					if (subLevelProgress > bestProgress)
					{
						bestProgress = subLevelProgress;
						mostProgressedBuildings.Clear();
						mostProgressedBuildings.Add(buildingObject);
					}
					else if (Mathf.Approximately(subLevelProgress, bestProgress))
					{
						mostProgressedBuildings.Add(buildingObject);
					}
				}
				if (mostProgressedBuildings.Count > 0)
				{
					// Ties are broken randomly. For example, progress values 0.2, 0.7 and 0.7 give
					// a coin flip between the two 0.7 buildings.
					result = mostProgressedBuildings.GetRandomMember();
				}
			}
			return result;
		}
		public override bool ShouldFindNewBuilding()
		{
			BuildingObject buildingObject = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(base.BuildingInstanceID) as BuildingObject;
			// The order keeps its current building until that building's sub-level progress
			// returns to exactly zero, and then defers to the base rule.
			return buildingObject.GetSubLevelProgress() == 0f && base.ShouldFindNewBuilding();
		}
	}
}
