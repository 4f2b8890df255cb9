/*
 * Holds the names of player actions as string constants inside generated-code markers.
 */
using UnityEngine;
// USING_STATEMENT_BEGIN
using RALREVAN.WB;
// USING_STATEMENT_END

namespace RALREVAN.WB
{
	/// <summary>
	/// Constants only; no instance state or behaviour.
	/// </summary>
	public class AchievementActions
	{
      
// SOCIAL_ACTION_GENERATED_BEGIN
        public const string Action_ResourceOrder_CompleteExport = "CompleteExport";
        public const string Action_CargoShipment_CompleteCargoOrder = "CompleteCargoOrder";
        public const string Action_CargoShipment_CompleteSocialCargoOrder = "CompleteSocialCargoOrder";
        public const string Action_CargoShipment_CompleteCargoShipment = "CompleteCargoShipment";
        public const string Action_AdvertisePlayerMarket = "AdvertisePlayerMarket";
        public const string Action_Map_ExpandLand = "ExpandLand";
        public const string Action_Social_CompleteHelpTask = "CompleteHelpTasks";
        public const string Action_PlayerMarketSales = "PlayerMarketSales";
        public const string Action_CargoShipment_Sales = "CargoShipmentSales";
        /// <summary>
        /// Unlike the other values, this one ends in an underscore, matching its Prefix name.
        /// </summary>
        public const string Action_Storage_UpgradePrefix = "UpgradeInventory_";
        public const string Action_Resources_EarnSC = "EarnSC";
        public const string Action_VisitWorld = "VisitWorld";
// SOCIAL_ACTION_GENERATED_END

    }
}
