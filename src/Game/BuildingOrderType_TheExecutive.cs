/*
 * Picks the available upgradeable building whose card first unlocks at the highest XP level not
 * above the player's current XP level. Ties on unlock level go to the larger unique instance ID.
 */
using RALREVAN;
using RALREVAN.WB;
using System.Collections.Generic;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Game
{
	public class BuildingOrderType_TheExecutive : BuildingOrderType
	{
		public BuildingOrderType_TheExecutive(BuildingOrderTypeSpec pSpec)
			: base(pSpec)
		{
		}
		public BuildingOrderType_TheExecutive(BuildingOrderTypeData pData)
			: base(pData)
		{
		}

		public override BuildingObject FindBuilding()
		{
			BuildingObject result = null;
			int bestUnlockLevel = -1;
			int level = LevelManager.Get.GetLevel("xp", false);
			List<BuildingObject> availableUpgradeableBuildings = BuildingOrderManager.Get.GetAvailableUpgradeableBuildings();
			if (availableUpgradeableBuildings != null)
			{
				for (int i = 0; i < availableUpgradeableBuildings.Count; i++)
				{
					BuildingObject buildingObject = availableUpgradeableBuildings[i];
					// Only the first card ID mapped to the building's object ID is used. An empty
					// array would throw IndexOutOfRangeException here.
					string cardID = CardSpecManager.Get.GetCardIDsFromObjectID(buildingObject.Spec.UniqueWorldObjectID)[0];
					CardSpec cardSpec = CardSpecManager.Get.GetCardSpec(cardID);
					int levelOfFirstUnlock = CardInventory.Get.GetLevelOfFirstUnlock(cardSpec);
					// Buildings whose card unlocks above the current level are skipped. For
					// example, at level 10 with unlock levels 4, 7 and 12, the building unlocking
					// at 7 wins.
					if (levelOfFirstUnlock <= level)
					{
						if (levelOfFirstUnlock > bestUnlockLevel)
						{
							bestUnlockLevel = levelOfFirstUnlock;
							result = buildingObject;
						}
						else if (levelOfFirstUnlock == bestUnlockLevel && buildingObject.UniqueInstanceID > result.UniqueInstanceID)
						{
							result = buildingObject;
						}
					}
				}
			}
			// Null when the list is missing, empty, or every card unlocks above the current level.
			return result;
		}
	}
}
