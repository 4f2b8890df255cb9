/*
 * String constants that name the doober contexts for building upgrade cost, quick upgrade cost,
 * upgrade reward and clearable object reward.
 */
using UnityEngine;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
    public class ResourceDooberContext
    {
        public const string BuildingUpgradeCost = "BuildingUpgradeCost";
        public const string BuildingUpgradeCost_Quick = "BuildingUpgradeCost_Quick";
        public const string BuildingUpgradeReward = "BuildingUpgradeReward";
        public const string ClearableObjectReward = "ClearableObjectReward";
    }
}
