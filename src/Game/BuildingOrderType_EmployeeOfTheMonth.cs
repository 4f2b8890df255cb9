/*
 * Chooses a building for an order from every upgradeable building, ranked by level from highest to
 * lowest and then by ascending unique instance ID. Among the first N buildings in that ranking, it
 * collects those that are available and not used recently, and returns one of them at random. N
 * comes from BuildingOrderManager. If none of the first N qualify, it returns the first qualifying
 * building after them. ShouldFindNewBuilding adds a gate: the current building's sub-level
 * progress must be exactly zero.
 */
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.WB;
using System.Collections.Generic;

namespace Game
{
	public class BuildingOrderType_EmployeeOfTheMonth : BuildingOrderType
	{
		public BuildingOrderType_EmployeeOfTheMonth(BuildingOrderTypeSpec pSpec)
			: base(pSpec)
		{
		}
		public BuildingOrderType_EmployeeOfTheMonth(BuildingOrderTypeData pData)
			: base(pData)
		{
		}

		public override BuildingObject FindBuilding()
		{
			// Outer keys are int.MaxValue minus level, so the ascending SortedDictionary yields
			// the highest level first. For example, levels 5 and 3 become keys MaxValue-5 and
			// MaxValue-3, and level 5 comes out first.
			SortedDictionary<int, SortedDictionary<int, BuildingObject>> buildingsByLevelKey = new SortedDictionary<int, SortedDictionary<int, BuildingObject>>();
			List<BuildingObject> allUpgradeableBuildings = BuildingOrderManager.Get.GetAllUpgradeableBuildings();
			if (allUpgradeableBuildings != null)
			{
				for (int i = 0; i < allUpgradeableBuildings.Count; i++)
				{
					BuildingObject buildingObject = allUpgradeableBuildings[i];
					// Inner dictionaries are keyed by UniqueInstanceID, so buildings of equal
					// level come out in ascending ID order. SortedDictionary.Add throws if the
					// same ID appears twice under one level.
					buildingsByLevelKey.TryGetValueOrInsertAndReturnNew(int.MaxValue - buildingObject.Level).Add(buildingObject.UniqueInstanceID, buildingObject);
				}
			}
			int employeeOfTheMonth_NumberOfHighLevelBuildingsToConsider = BuildingOrderManager.Get.GetEmployeeOfTheMonth_NumberOfHighLevelBuildingsToConsider();
			List<BuildingObject> candidates = null;
			int numCounted = 0;
			foreach (KeyValuePair<int, SortedDictionary<int, BuildingObject>> levelEntry in buildingsByLevelKey)
			{
				foreach (KeyValuePair<int, BuildingObject> buildingEntry in levelEntry.Value)
				{
					// Every building in the first N uses up a slot, whether or not it qualifies.
					// With N=3 and a ranking of [unavailable, A, B, C], the pick is random between
					// A and B, and C is never considered.
					if (numCounted < employeeOfTheMonth_NumberOfHighLevelBuildingsToConsider)
					{
						if (BuildingOrderManager.Get.IsBuildingAvailable(buildingEntry.Value) && !WasBuildingInstanceIDUsedRecently(buildingEntry.Value.UniqueInstanceID))
						{
							candidates = (candidates ?? new List<BuildingObject>());
							candidates.Add(buildingEntry.Value);
						}
						numCounted++;
						// The random pick happens only once exactly N buildings have been counted.
						// If fewer than N exist, the random pick happens after the loop ends.
						if (numCounted == employeeOfTheMonth_NumberOfHighLevelBuildingsToConsider && candidates != null && candidates.Count > 0)
						{
							return candidates.GetRandomMember();
						}
					}
					else if (BuildingOrderManager.Get.IsBuildingAvailable(buildingEntry.Value) && !WasBuildingInstanceIDUsedRecently(buildingEntry.Value.UniqueInstanceID))
					{
						// This branch is reached only when the first N held no candidate, because
						// a non-empty candidate list would already have returned. It takes the
						// first qualifying building in rank order, with no randomness.
						return buildingEntry.Value;
					}
				}
			}
			// Reached when fewer than N buildings exist in total, so the random pick is taken from
			// whatever qualified.
			if (candidates != null && candidates.Count > 0)
			{
				return candidates.GetRandomMember();
			}
			return null;
		}
		public override bool ShouldFindNewBuilding()
		{
			BuildingObject buildingObject = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(base.BuildingInstanceID) as BuildingObject;
			// A new building may only be chosen once the current one's sub-level progress is
			// exactly zero, and only if the base rule also agrees.
			return buildingObject.GetSubLevelProgress() == 0f && base.ShouldFindNewBuilding();
		}
	}
}
