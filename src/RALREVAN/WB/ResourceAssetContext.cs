using System;

namespace RALREVAN.WB
{
	/// <summary>
	/// Context given when requesting assets.
	/// </summary>
	public class ResourceAssetContext
	{
		//
		// Hud Menu Contexts.
		public const string Icon_MissingResourcePopup_Missing	= "Missing Resource Icon";	// This is the resource icon that represents the missing item in the missing resource popup.
		public const string Icon_MissingResourcePopup_AlternateCost	= "Alternate Cost Resource Icon"; // This is th resource icon that represents the alternate cost item in the missing resource popup.
		public const string Icon_LevelUpReward					= "Level Up Reward Icon";	// This is the resource icon for the reward in the level up rewards popup.
		/// <summary>
		/// The angle-bracket token is part of the key text. Every user of this context must pass
		/// exactly the same string.
		/// </summary>
		public const string Icon_OrderBoard_Order_Reward		= "Resource Order Board Icon (<ORDER_BOARD_POSITIONING_CONTEXT>)";	// This is the resource icon for the order arcitectural asset.
		public const string Icon_OrderBoard_Details_Reward		= "Resource Order Board Details Reward Icon (<ORDER_BOARD_POSITIONING_CONTEXT>)";	// This is the resource icon for the order arcitectural asset details. It shows the reward for fulfilling the order.
		public const string Icon_OrderBoard_Details_Hurry		= "Resource Order Board Details Hurry Icon (<ORDER_BOARD_POSITIONING_CONTEXT>)";	// This is the resource icon for the order arcitectural asset details. It shows the currency necessary to rush the current wait time.
		public const string Icon_OrderBoard_Details_Required	= "Resource Order Board Details Cost Icon (<ORDER_BOARD_POSITIONING_CONTEXT>)";	// This is the resource icon for the order arcitectural asset details. It shows a single resource required to fulfill the order.
		/// <summary>
		/// These cargo contexts share the port positioning token in the same way that the order
		/// board contexts share theirs.
		/// </summary>
		public const string Icon_TimedCargoShipment_UpcomingResource = "Timed Cargo Shipment Upcoming Resource Icon (<PORT_POSITIONING_CONTEXT>)"; // This is the resource icon which is next in the timed cargo shipment.
		public const string Icon_TimedCargoShipment_Parcel		= "Timed Cargo Shipment Parcel Icon (<PORT_POSITIONING_CONTEXT>)"; // This is the resource icon for the cargo parcel slot, displaying the resource that the user needs to fill the parcel with.
		public const string Icon_TimedCargoShipment_ParcelDetails = "Timed Cargo Shipment Parcel Details Icon (<PORT_POSITIONING_CONTEXT>)"; // This is the resource icon for the cargo parcel details menu, displaying the resource that the user needs to fill the parcel with.
		public const string Icon_TimedCargoShipment_ParcelRewards = "Timed Cargo Shipment Parcel Rewards Icon (<PORT_POSITIONING_CONTEXT>)"; // This is the resource icon for the reward list inside the cargo parcel details menu.
		public const string Icon_TimedCargoShipment_ShipmentRewards = "Timed Cargo Shipment Shipment Rewards Icon (<PORT_POSITIONING_CONTEXT>)"; // This is the resource icon for the shipment rewards when a cargo shipment has been fully filled.
		public const string Icon_LandmarkRestore_Cost			= "Landmark Restore Cost Icon";	// This is the icon represnting the cost (or a portion of the cost) of a particual landmark restoration.
		public const string Icon_QuestMenu_Reward				= "Quest Reward Icon";	// Icon for the resources rewards inside the quest menu.
		public const string Icon_StorageUpgrade_Required		= "Storage Upgrade Cost Icon"; // Icon for the cost of a particular storage upgrade.
		/// <summary>
		/// This key differs from the expansion alternate cost key even though the two comments read
		/// alike. They request different assets.
		/// </summary>
		public const string Icon_StorageUpgrade_AlternateCost	= "Storage Upgrade Add Resource Cost Icon"; // Icon for the cost of adding a resource direction to an already adjacent building.
		public const string Icon_MapExpansion_Required			= "Expansion Cost Icon"; // Icon for the cost of a particular zone expansion.
		public const string Icon_MapExpansion_AlternateCost		= "Expansion Add Resource Cost Icon"; // Icon for the cost of adding a resource direction to an already adjacent building.
		public const string Icon_Inventory						= "Inventory Icon";	// This is the resource icon for the inventory list in the main hud inventory menu.
		public const string Icon_ProductionContextMenu			= "Production Structure Context Menu Icon";	// This is the resource icon for a particular building's production completion, which is presented in the production context menu, which is presented when interacting with a building.
		public const string Icon_ProductionContextMenu_Decal	= "Production Structure Context Menu Decal Icon";	// This is the resource icon for a particular building's production decal, which is visible in the production context menu, which is presented when interacting with a building.
		public const string Icon_ProductionContextMenu_Disabled = "Production Structure Context Menu Disabled Icon"; // This is the resource icon for a particular building's state of disabling, which is visible in the production context menu, which is presented when interacting with a building.
		public const string Icon_ProductionContextMenu_Ingredient = "Production Structure Ingredient Icon"; // This is the resource icon that a production structure requires you to stock it's ingredient bin, which is visible in the production context menu, which is presented when interacting with a building.
		public const string SpineAsset_ProductionContextMenu_Dragging = "Production Structure Context Menu Dragging Spine Asset"; // This is the spine asset for the dragging tutorial, which is visible in the production context menu, which is presented when interacting with a refinery.
		public const string Icon_BuildingContextMenu_UpgradeCost = "Building Upgrade Cost Icon";	// This is the resource icon for a particular building's upgrade cost, which is presented in the building argo context menu, which is presented when interacting with a building.
		/// <summary>
		/// These upgrade contexts are matched by their string values only, so a value must not be
		/// changed without updating its asset entries.
		/// </summary>
		public const string Icon_UpgradeBubble_Resource			= "Upgrade Bubble Icon";
		public const string Icon_UpgradeContextMenu_RushRequest = "Upgrade Request Rush Icon";
		public const string Icon_UpgradeContextMenu_ResourceGeneration = "Upgrade Menu Resource Generation Icon";
		public const string Icon_UpgradeContextMenu_UpgradeReward = "Context Menu Upgrade Reward"; // This is the resource icon for a particular building's upgrade requirements, which is visible in the upgrade context menu, which is represented as a baloon above the upgraded building.
		public const string Icon_LandmarkRestoreContextMenu_RestoreCost = "Landmark Restore Context Menu Cost Icon";	// This is the resource icon for a particular landmark's restoration cost, which is presented in the landmark restore context menu.
		public const string Icon_ResourceDetails_HelpRequest_LevelLockedXPReq = "Resource Details Level Locked XP Requirement Icon";	// This is the resource icon for a particular good's xp reward when it's not yet unlocked, which is presented in the resource details menu, which is presented when interacting with a good in the inventory.
		public const string Icon_Construction_HurryCost			= "Building Construction Hurry Icon";
		public const string Icon_Queue_ProductionItem			= "Production Structure Queue Icon"; // This is the resoruce icon for a production item in the queue.
		public const string Icon_Queue_HurryOrExpandCost		= "Queue Expand Icon"; // This is the resource icon that may represent the expand cost or the cost to not have to wait for the queue to finish processing.
		public const string Icon_CreateSale_Item				= "Create Sale Item Icon";	// This is the resource icon for the good type presented in the create sale menu.
		public const string Icon_CreateSale_Price				= "Create Sale Price Icon";	// This is the resource icon for the sale price to present in the create sale menu.
		public const string Icon_CreateSale_HurryAdCost			= "Create Sale Hurry Ad Cost Icon";	// This is the resource icon presented in the create sale menu, showing how much it would cost to advertise the sale and have it finish more quickly.
		public const string Icon_EditSale_Item					= "Edit Sale Item Icon";	// This is the resource icon for the good type in the edit sale menu.
		public const string Icon_EditSale_Price					= "Edit Sale Price Icon";// This is the resource icon for the sale price presented in the edit sale menu.
		public const string Icon_EditSale_TrashCost				= "Edit Sale Trash Cost Icon";// This is the resource icon for the trash cost, which can be exchanged to remove a listing, presented in the edit sale menu.
		public const string Icon_EditSale_HurryAdCost			= "Edit Sale Hurry Ad Cost Icon"; // This is the resource icon for how much it would cost to advertise the sale and have it finish more quickly.
		public const string Icon_Listings_Item					= "Listings Item Icon";	// This is the resoruce icon for the sale item presented in the listings menu.
		public const string Icon_Listings_Price					= "Listings Price Icon";// This is the resource icon for the price of a given listing in the listings menu.
		public const string Icon_Storefront_Item				= "Storefront Item Icon";	// This is the resource icon for the item iconography presented in the storefront menu.
		public const string Icon_Storefront_Price				= "Storefront Price Icon";// This is the resource icon for the price of the storefront item in the storefront menu.
		public const string Icon_Storefront_Slot				= "Storefront Slot Icon";// This is the resource icon for an empty slot in the storefront menu.
		public const string Icon_Storefront_User				= "Storefront User Icon";// This is the resource icon for the avatar of the selling/customer in the storefront menu.
		public const string Icon_ClearableMenu					= "Clearable Menu Icon"; // This is the resource icon for the cost of clearing away a particular decoration or other clearable asset.
		public const string Icon_InteractiveDecoration_Resource	= "Interactive Decoration Resource Icon";	// This is the resource icon for a decoartion containing resources.
		public const string Icon_InteractiveDecoration_ResourceDisabled = "Interactive Decoration Resource Disabled Icon";	// This is the disabled resource icon for a decoartion containing resources.
		public const string Icon_SpecialCurrencyResource_Cost = "Special Currency Resource Cost Icon";	// This is the resource icon for a special currency item in the special currency menu.
		public const string Icon_SpecialCurrencyMenu			= "Special Currency Menu Icon";	// This is the resource icon for a special currency spent on a product in the special currency menu.
		public const string Icon_AchievementReward				= "Achievement Reward Icon";	// This is the resource icon for an achievement's reward, in the achievements menu.
		public const string Icon_SocialMessage_ResourceGift		= "Social Message Gift Icon";	// This is the resource icon for a gift type inside a social feed message.
		public const string Icon_InboxMessage_Resource			= "Inbox Message Resource Icon";	// This is the resource icon for an inbox message's attachment resource.
		public const string Icon_SellBuilding_SellPrice			= "Sell Building Price Icon";	// This is the resource icon for the building sell price in the sell building from inventory menu.
		public const string Icon_PlaceObject_ArtConfigCost		= "Art Config Cost Icon"; // This is the resource icon for the cost of an art configuration, in the place object from inventory menu.
		public const string Icon_FeatureTeaseUnlock				= "Feature Tease Unlock Icon"; // This is the resource icon for the unlock cost for a particular feature tease menu item.
		public const string Icon_SocialMenu_Entry				= "Social Menu Entry Icon"; // This is the resource icon for the value associated with achieving a particular rank in the social menu.
		public const string Icon_Listings_SellerInfo			= "Listings Seller Info Icon"; // This is the resource icon in the listings menu, that conveys if the listing was purchased by an in-game NPC, or another player.
		public const string Icon_LevelUp						= "Level Up Icon";	// This is the resource icon for the level up iconography presented in the hud.
		public const string Icon_ResolveMultipleWorlds			= "Resolve Multiple Worlds Icon";	// This is the resource icon for the resolve items of which caused a clash in the multiple worlds menu.
		public const string Icon_WorldConfirmation				= "World Confirmation Icon";
		/// <summary>
		/// This has the same string as Icon_WorldConfirmation, so both contexts resolve to the same
		/// asset.
		/// </summary>
		public const string Icon_WorldRecovery					= "World Confirmation Icon";	// This is the resource icon used to indicate the world resolution has a problem and will present the recovery popup.
		public const string Icon_ResourceDetails				= "Resource Details Menu Icon";	// This is the resource icon for a particular icon to be presented when examining a resource in the player's inventory.
		public const string Icon_UserInfo_Progress				= "User Info Progress Icon";	// This is the resource icon represented in the user's info menu, which provides XP information.
	}
}
