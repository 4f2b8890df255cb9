using UnityEngine;
using System.Linq;

using RALREVAN.WB;

namespace RALREVAN.WB
{
	/// <summary>
	/// Context given when requesting doobers.
	/// </summary>
	public class ResourceDooberContext
	{
		/// <summary>
		/// Each value names the doober request context. Values must be unique, or two rewards would
		/// share one context.
		/// </summary>
		public const string InteractiveDecorationReward = "InteractiveDecorationReward";	// The reward when interacting with a resource decoration.
		public const string AchievementReward = "AchievementReward"; // The resource reward for an achievement.
		public const string ConstructionHelpTaskReward = "ConstructionHelpTaskReward"; // The reward doober from completing a construction assistance task.
		public const string OrderHelpTaskReward = "OrderHelpTaskReward"; // The reward doober from completing an order help request.
		public const string LandmarkRestoreReward = "LandmarkRestoreReward"; // The reward doober from completing a landmark restore endeavour.
		public const string BuildingConstructionReward = "BuildingConstructionReward"; // The helper reward doober from constructing a building.
		/// <summary>
		/// The queue and single-slot collections use separate contexts so they can spawn from
		/// different places.
		/// </summary>
		public const string ProductionGoodCollection_Queue = "ProductionGoodCollection_Queue";	// Indicates that doobers should be spawned from a queued collection.
		public const string ProductionGoodCollection_SingleSlot = "ProductionGoodCollection_SingleSlot";	// Indicates that doobers should be spawned from the single slot item collection.
		public const string PeriodicBuildingResourceCollection = "PeriodicBuildingResourceCollection"; // Indicates that doobers are spawned from periodic building resource collection.
		public const string PeriodicBuildingResourceCollection_Bonus = "PeriodicBuildingResourceCollection_Bonus"; // Indicates that doobers are spawned from periodic building bonus resource collection.
		public const string MapExpansionReward = "MapExpansionReward"; // This is when a reward doober is spawned for completing a map expansion.
		public const string PlayerMarket_PurchasedItem = "PlayerMarket_PurchasedItem"; // This is a player market purchase reward which actually collects a good in a building.
		public const string PlayerMarket_CollectSellPrice = "PlayerMarket_CollectSellPrice"; // This is a soft currency payment for having completed the sale of an item through the player market.
		public const string SellBuildingRefund = "SellBuildingRefund"; // This is when a user sells a building and a refund is issued.
		public const string TimedCargoPort_FillParcelReward = "TimedCargoPort_FillParcelReward"; // This the reward doober for successfully expanding a cargo parcel.
		public const string TimedCargoPort_FillShipmentReward = "TimedCargoPort_FillShipmentReward"; // This the reward doober for completing a cargo shipment.
		public const string Inbox_ClaimGift = "Inbox_ClaimGift"; // The reward doober spawned at the mail box when a user opens the inbox and claims their gifts.
		public const string HelpTaskReward_Bonus = "HelpTaskReward_Bonus";	// The reward doober spawned to represent the bonus reward earned while helping.
		public const string LevelUp = "LevelUp";	// The reward doober spawned to represent a rewarded item allotted for achieving a level up.
		/// <summary>
		/// The spent-currency contexts split soft and hard currency so that each can be doobered
		/// differently.
		/// </summary>
		public const string SpentSC_Grid = "SpentSC_Grid";	// This is the soft curency that is spent doobered out when it is spent on a store item.
		public const string SpentHC_Grid = "SpentHC_Grid";	// This is the hard curency that is spent doobered out when it is spent on a store item.
		/// <summary>
		/// These contexts have no description and are matched only by their string values.
		/// </summary>
		public const string Goods_ProductionGoodCreation = "Goods_ProductionGoodCreation";
		public const string ProductionGood_ToInventory = "ProductionGood_ToInventory";
		public const string Purchase_RoadOrSurface = "Purchase_RoadOrSurface";
		public const string Purchase_BuildingStorage = "Purchase_BuildingStorage";
	}
}
