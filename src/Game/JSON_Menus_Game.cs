/*
 * Describes the game's menu and HUD layout as a tree of serializable configuration classes. The
 * root holds one field per menu. Each field's nested class groups that menu's positions, sizes,
 * anchors, asset names, text keys, colors stored as integer lists, and timing or scale numbers.
 * Almost every member is a public field with no behavior, so the data only takes effect through
 * the code that reads it. Two members hold logic: a hotel-context lookup that picks a resource
 * grid from a count by scanning thresholds from the top, and a Deserialize override that builds
 * each of its four fields and fills it from a SimpleJSON node under a literal key.
 */
using System;
using System.Collections.Generic;

using RALREVAN;
using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.WB2D;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANText;
using static RALREVAN.TK2D.JSON_AssetMap_TK2D;
using static RALREVAN.TK2D.JSON_ScreenPositions_TK2D;


namespace Game
{
	/// <summary>
	/// Root of the game's menu configuration. Each public field below is one menu's block, and
	/// until a field is assigned it stays null like any unset reference field.
	/// </summary>
	[Serializable]
	public class JSON_Menus_Game : JSON_Base
	{
		public JSON_HUD HUD;
		public JSON_HUD_Visiting HUD_Visiting;
		public JSON_View_Card_Deed View_Card_Deed;
		public JSON_View_BuildingStorage View_BuildingStorage;
		public JSON_Connecting Connecting;
		/// <summary>
		/// Some fields spell out the JSON_Menus_Game prefix and others do not. Inside this class
		/// both forms name the same nested type, because C# finds nested type names before types
		/// imported by using directives.
		/// </summary>
		public JSON_Menus_Game.JSON_Vault Vault;
		public JSON_Main Main;
		public JSON_Menus_Game.JSON_BuildingStorage BuildingStorage;
		public JSON_Menus_Game.JSON_Museum Museum;
		public JSON_Reconnect Reconnect;
		public JSON_Menus_Game.JSON_Context_Building_MarinaProduction Context_Building_MarinaProduction;
		public JSON_Menus_Game.JSON_Context_Ship Context_Ship;
		public JSON_Menus_Game.JSON_WorldEditor WorldEditor;
		public JSON_Social Social;
		public JSON_Gifting Gifting;
		public JSON_CommunityChestDisabled CommunityChestDisabled;
		public JSON_Settings Settings;
		public JSON_AdvancedSettings AdvancedSettings;
		public JSON_TuningChange TuningChange;
		public JSON_HouseHotelProgression HouseHotelProgression;
		public JSON_ResourceDetails ResourceDetails;
		public JSON_Tutorial_Roads Tutorial_Roads;
		public JSON_Context_Building_Production Context_Building_Production;
		public JSON_FreeParkingCarReward FreeParkingCarReward;
		public JSON_FreeParkingCarReward_Locked FreeParkingCarRewardLocked;
		public JSON_GoToJailReward GoToJailReward;
		public JSON_Context_Building_Hotel Context_Building_Hotel;
		public JSON_Context_PlaceObject Context_PlaceObject;
		public JSON_Context_Building_Hurry Context_Building_Hurry;
		/// <summary>
		/// Unqualified, this name binds to the nested JSON_Context_Building_Upgrade declared below,
		/// not to JSON_Menus_WB.JSON_Context_Building_Upgrade, which the hotel context reaches
		/// through its full name.
		/// </summary>
		public JSON_Context_Building_Upgrade Context_Building_Upgrade;
		public JSON_Context_Building_Storage Context_Building_Storage;
		public JSON_Tutorial_Harvest Tutorial_Harvest;
		public JSON_Tutorial_Water Tutorial_Water;
		public JSON_Context_Building_PresourceProduction Context_Building_PresourceProduction;
		public JSON_Context_Clearable Context_Clearable;
		public JSON_NotEnoughResources NotEnoughResources;
		public JSON_NoPresources NoPresources;
		public JSON_Menus_Game.JSON_MenuFreeParkingPurse FreeParkingPurse;
		public JSON_SellBuilding SellBuilding;
		public JSON_IncentivizedAds IncentivizedAds;
		public JSON_PlayerMarket_Storefront PlayerMarket_Storefront;
		public JSON_Menus_Game.JSON_Social_FacebookEntry FacebookConnectEntry;
		public JSON_PickAChest PickAChest;
		public JSON_ManualWorldRecovery ManualWorldRecovery;
		/// <summary>
		/// These four blocks use JSON_Config types nested inside their menu classes instead of a
		/// type declared in this file, so their shape is defined alongside those menus.
		/// </summary>
		public Menu_Penny_HireServices.JSON_Config Penny_HireServices;
		public Menu_Penny_ChooseSearchItem.JSON_Config Penny_ChooseSearchItem;
		public Menu_Penny_PurchaseItem.JSON_Config Penny_PurchaseItem;
		public Menu_DecalSelection.JSON_Config DecalSelection;

		#region Helper Classes
		/// <summary>
		/// Asset names for the three visual states of a button, one string per state. Here it is
		/// used by the world editor's back, mode and time-of-day buttons and by the vault's card
		/// filters.
		/// </summary>
		[Serializable]
		public class JSON_ButtonAssets : JSON_Base
		{
			public string Normal;
			public string Pressed;
			public string Highlight;
		}

		/// <summary>
		/// Data for a timed tutorial animation: hand key frames, helper images and a total
		/// duration. Durations and appear or disappear times are typed as ScreenVector2 rather than
		/// float, so the code reading them decides what each component means.
		/// </summary>
		[Serializable]
		public class JSON_TutorialPresentation : JSON_Base
		{
			[Serializable]
			public class JSON_HelperHand_KeyFrame : JSON_Base
			{
				public ScreenVector2 Duration;
				public string Asset;
				public ScreenVector2 Pos;
			}

			[Serializable]
			public class JSON_HelperImage : JSON_Base
			{
				public ScreenVector2 Time_ToAppear;
				public ScreenVector2 Time_ToDisappear;
				public string Asset;
				public ScreenVector2 Pos;
				public bool FollowsHelperHand;
				/// <summary>
				/// Scale is a plain float with no initializer, so it is zero until assigned; Color
				/// is an integer list like the other colors in this file.
				/// </summary>
				public float Scale;
				public List<int> Color;
			}

			/// <summary>
			/// Neither array has an initializer, so both are null rather than empty until assigned;
			/// as arrays they keep the order their elements were given in.
			/// </summary>
			public JSON_HelperHand_KeyFrame[] HelperHand_KeyFrames;
			public JSON_HelperImage[] HelperImages;
			public ScreenVector2 PresentationDuration;
		}

		/// <summary>
		/// Layout of the main HUD. Soft and hard currency each get their own copy of every setting
		/// (position, sliced background, extra width, text config, icon offset, store button), so
		/// the two displays can differ freely.
		/// </summary>
		[Serializable]
		public class JSON_HUD : JSON_Base
		{
			public ScreenVector2 Pos_Objects;
			
			public ScreenVector2 Pos_GameTime;

			public ScreenVector2 Pos_SoftCurrencyDisplay;
			public ScreenVector2 Pos_HardCurrencyDisplay;

			public JSON_SlicedSpriteConfig SpriteConfig_Background_SoftCurrency;
			public JSON_SlicedSpriteConfig SpriteConfig_Background_HardCurrency;

			/// <summary>
			/// Extra widths are held as ScreenFloat, a single value type, unlike the two-component
			/// ScreenVector2 fields around them.
			/// </summary>
			public ScreenFloat ExtraWidth_Background_SoftCurrency;
			public ScreenFloat ExtraWidth_Background_HardCurrency;

			public JSON_TextConfig TextConfig_SoftCurrency;
			public JSON_TextConfig TextConfig_HardCurrency;

			public ScreenVector2 Offset_Icon_SoftCurrency;
			public ScreenVector2 Offset_Icon_HardCurrency;

			public ScreenVector2 Pos_Button_DebugMenu;
			public ScreenVector2 Size_Button_DebugMenu;

			/// <summary>
			/// A plain float, unlike the screen-typed fields around it; its unit is set by the code
			/// that times the press.
			/// </summary>
			public float HoldDuration_DebugMenu;

			public ScreenVector2 Pos_Button_MainMenu;

			public ScreenVector2 Pos_Button_Roll;

			public ScreenVector2 Offset_RollAvailableIcon;
			public ScreenVector2 Scale_RollAvailableIcon;
			
			public JSON_ButtonConfig ButtonConfig_ResourceStore_SoftCurrency;
			public JSON_ButtonConfig ButtonConfig_ResourceStore_HardCurrency;

			public ScreenVector2 Pos_Button_SpecialCurrency;

			public ScreenVector2 Pos_Overlay_MainMenu;
			public ScreenVector2 Pos_SpecialCurrency;
			
			public ScreenVector2 Pos_Button_CardInventory;

			public string Asset_Rays_Background;
			/// <summary>
			/// The name fixes the unit as degrees; the time base the speed is measured against is
			/// set by the code that applies it.
			/// </summary>
			public float RotationSpeed_InDeg;
			public ScreenVector2 Position_Rays;
			public ScreenVector2 Scale_Rays;

			public ScreenVector2 Offset_NewIcon;

			public ScreenVector2 Scale_NewIcon;
			/// <summary>
			/// Curves are referenced by a string name rather than held as data in this class, so
			/// the X and Y scale curves for the new icon can be swapped without changing this type.
			/// </summary>
			public string Curve_ScaleX_NewIcon;
			public string Curve_ScaleY_NewIcon;
			
			public string Asset_Button_MainMenu_Normal;
			public string Asset_Button_MainMenu_Pressed;

			public string Asset_Button_Roll_Normal;
			public string Asset_Button_Roll_Pressed;

			public string Asset_RollAvailableIcon;

			public string Asset_Button_SpecialCurrency_Normal;
			public string Asset_Button_SpecialCurrency_Pressed;
			
			public string Asset_Overlay_MainMenu;
			public string Asset_SpecialCurrency;
			
			public string Asset_Button_CardInventory_Normal;
			public string Asset_Button_CardInventory_Pressed;
			public string Asset_Overlay_CardInventory;
			public string Asset_NewIcon;
			/// <summary>
			/// A float with no initializer, so an unset delay is zero.
			/// </summary>
			public float NewCardIndicatorDelayAfterWorldStartUp;

			public JSON_TextConfig TextConfig_Stats;

			/// <summary>
			/// Three VFX context names, each paired by suffix with one of the three offsets below:
			/// xp with Offset_VFX_XP, sc with Offset_VFX_SC and hc with Offset_VFX_HC.
			/// </summary>
			public string VFXContextName_Destroy_xp;
			public string VFXContextName_Destroy_sc;
			public string VFXContextName_Destroy_hc;
			public ScreenVector2 Offset_VFX_XP;
			public ScreenVector2 Offset_VFX_SC;
			public ScreenVector2 Offset_VFX_HC;

			public JSON_ButtonConfig ButtonConfig_TutorialFocus;
			public float Time_Transition_TutorialFocus;

			/// <summary>
			/// Scripted presentations keyed by string. Nothing in this class fixes the set of keys,
			/// so a lookup finds an entry only if the exact key is present in the data.
			/// </summary>
			public Dictionary<string, JSON_Menu_ScriptedPresentationConfig> ScriptedPresentationConfigs;

			/// <summary>
			/// Appear and disappear each have their own time and final scale; the four are
			/// independent floats with no relation enforced between them.
			/// </summary>
			public float Time_SocialDisplayAppear;
			public float Time_SocialDisplayDisappear;
			public float FinalScale_Appear;
			public float FinalScale_Dsiappear;

			public float Time_Delay_NewIcon;
		}

		/// <summary>
		/// Visiting HUD layout. The info panel's settings live in the nested JSON_HUD_TownInfoHUD
		/// held by InfoHUD at the end, apart from the home, like, profile and level-star settings
		/// kept directly here.
		/// </summary>
		[Serializable]
		public class JSON_HUD_Visiting : JSON_Base
		{
			[Serializable]
			public class JSON_HUD_TownInfoHUD : JSON_Base
			{
				public string Asset_InfoBackground;
				public ScreenVector2 Pos_InfoBackground;
				public ScreenVector2 Size_InfoBackground;
				public ScreenNineGridBorders Borders_InfoBackground;
				/// <summary>
				/// The anchor's values are the members of the tk2dBaseSprite.Anchor enum; together
				/// with the nine-grid borders and the size above it forms the background's slicing
				/// and placement settings.
				/// </summary>
				public tk2dBaseSprite.Anchor Anchor_InfoBackground;
				public string Asset_InfoTopBackground;
				public ScreenVector2 Pos_InfoTopBackground;

				/// <summary>
				/// Asset_Profile and Asset_NPCProfile share one position and one scaled size; no
				/// separate placement exists for the NPC variant.
				/// </summary>
				public string Asset_Profile;
				public string Asset_NPCProfile;
				public ScreenVector2 Pos_Profile;
				public ScreenVector2 ScaledSize_Profile;
				public string Asset_ProfileBorder;
				public ScreenVector2 Pos_ProfileBorder;
				public ScreenVector2 ScaledSize_ProfileBorder;
				public ScreenVector2 Pos_ProfileButton;

				public string Asset_NetWorth;
				public ScreenVector2 Pos_NetWorth;

				public string Asset_Background_NetWorth;
				public ScreenVector2 Pos_Background_NetWorth;
				public string Asset_Background_NetWorthBorder;
				public ScreenVector2 Pos_Background_NetWorthBorder;

				/// <summary>
				/// The like button has three state assets including a disabled one, while the
				/// favorite button below has only normal and pressed.
				/// </summary>
				public string Asset_LikeButtonNormal;
				public string Asset_LikeButtonPressed;
				public string Asset_LikeButtonDisabled;
				public ScreenVector2 Pos_LikeButton;

				public string Asset_LikeIcon;
				public ScreenVector2 Pos_LikeIcon;

				public string Asset_LikeCheckmark;
				public float Scale_LikeCheckmark;
				public ScreenVector2 Pos_LikeCheckmark;

				public string Asset_FavoriteButtonNormal;
				public string Asset_FavoriteButtonPressed;
				public ScreenVector2 Pos_FavoriteButton;

				public string Asset_FavoriteIcon;
				public ScreenVector2 Pos_FavoriteIcon;
				public ScreenVector2 ScaledSize_FavoriteIcon;

				public string Asset_FavoriteCheckmark;
				public float Scale_FavoriteCheckmark;
				public ScreenVector2 Pos_FavoriteCheckmark;

				public JSON_TextConfig TextConfig_NetWorth;

				/// <summary>
				/// Three title text configs by size. Which one is used is decided outside this
				/// class; nothing here ties a size to the title's length.
				/// </summary>
				public JSON_TextConfig TextConfig_TitleName_Large;
				public JSON_TextConfig TextConfig_TitleName_Medium;
				public JSON_TextConfig TextConfig_TitleName_Small;

				public JSON_TextConfig TextConfig_FavoriteAmount;
				public JSON_TextConfig TextConfig_LikeAmount;
			}

			public ScreenVector2 Pos_Button_Home;
			public string Asset_Home_Normal;
			public string Asset_Home_Pressed;
			public string Asset_Home_Overlay;
			public ScreenVector2 Pos_Home_Overlay;
			public JSON_ButtonConfig ButtonConfig_Social;
			public float Time_Transition_SocialButton;
			public ScreenVector2 Pos_Icon_CountryClub;
			public string CountryClubIcon;
			public ScreenVector2 Pos_Button_Like;
			public string Like_Normal;
			public string Like_Pressed;
			public string LikeNPC_Normal;
			public string LikeNPC_Pressed;

			public ScreenVector2 Pos_Profile;
			public string Icon_Profile;
			public ScreenVector2 Pos_LevelStar;

			public string Icon_LevelStar;
			public JSON_HUD_TownInfoHUD InfoHUD;
		}

		/// <summary>
		/// Deed card view with two whole-menu configs, one for house-or-hotel deeds and one for
		/// every other deed, followed by the card's inner layout.
		/// </summary>
		[Serializable]
		public class JSON_View_Card_Deed : JSON_Base
		{
			public JSON_MenuConfig MenuConfig_FromInventory_HouseOrHotel;
			public JSON_MenuConfig MenuConfig_FromInventory_NonHouseOrHotel;

			public JSON_RectangleConfig RectangleConfig_InnerView;
			public JSON_RectangleConfig RectangleConfig_PropertyColor;

			/// <summary>
			/// Colors across these configs are integer lists rather than a color type, so the
			/// element count and channel range come from the code that converts them.
			/// </summary>
			public List<int> Color_CardText_Alternate;
			
			public ScreenVector2 Width_WordWrap;
			
			public ScreenVector2 Pos_ObjectName_Alternate;

			public ScreenVector2 Pos_ObjectDecal_Front;
			/// <summary>
			/// Fields ending in _Alternate each sit beside a plain counterpart, giving a second
			/// layout for the same element.
			/// </summary>
			public ScreenVector2 Pos_ObjectDecal_Front_Alternate;
			public string Asset_ObjectDecal_Front;

			public ScreenVector2 Pos_ObjectIcon;
			public ScreenVector2 Pos_ObjectIcon_Alternate;
			
			public ScreenVector2 Pos_ObjectDecal_Back;
			public string Asset_ObjectDecal_Back;
			public string Asset_ObjectDecal_Back_Alternate;
			public List<int> Color_ObjectDecal_Back_Alternate;

			public ScreenVector2 Pos_Background_Cost;
			public ScreenVector2 Size_Background_Cost;
			public tk2dBaseSprite.Anchor Anchor_Background_Cost;
			public string Asset_Background_Cost;

			public JSON_TextConfig TextConfig_Cost;
			/// <summary>
			/// The cannot-afford color is kept apart from TextConfig_Cost, so the cost text's
			/// normal styling and its unaffordable color are set independently.
			/// </summary>
			public List<int> Color_CostIfCannotAfford;
			public ScreenVector2 Pos_CostIcon;

			public JSON_TextConfig TextConfig_HotelUpgrade;
			public JSON_SlicedSpriteConfig SlicedSpriteConfig_HotelUpgrade_Background;
			public JSON_SpriteConfig SpriteConfig_HotelUpgrade_Icon;
			public float Scale_Icon;

			public JSON_TextConfig TextConfig_ColoredBuilding;
			public JSON_TextConfig TextConfig_UncoloredBuilding;
		}

		/// <summary>
		/// Same card layout fields as JSON_EntryConfig_BuildingCard further down, minus
		/// Height_LineSpacing and Scale_ObjectIcon. The two are separate types, so a change to one
		/// does not reach the other.
		/// </summary>
		[Serializable]
		public class JSON_View_BuildingStorage : JSON_Base
		{
			public JSON_RectangleConfig RectangleConfig_InnerView;
			public JSON_RectangleConfig RectangleConfig_PropertyColor;

			public List<int> Color_CardText_Alternate;
			
			public ScreenVector2 Width_WordWrap;

			public JSON_TextConfig TextConfig_ObjectName;
			public ScreenVector2 Pos_ObjectName_Alternate;

			public ScreenVector2 Pos_ObjectDecal_Front;
			public ScreenVector2 Pos_ObjectDecal_Front_Alternate;
			public string Asset_ObjectDecal_Front;

			public ScreenVector2 Pos_ObjectIcon;
			public ScreenVector2 Pos_ObjectIcon_Alternate;
			
			public ScreenVector2 Pos_ObjectDecal_Back;
			public string Asset_ObjectDecal_Back;
			public string Asset_ObjectDecal_Back_Alternate;
			public List<int> Color_ObjectDecal_Back_Alternate;

			public JSON_TextConfig TextConfig_Level;
			public string TextKey_Level;
			/// <summary>
			/// Progress bar config with minimum and maximum display ratios; both ratios are floats
			/// with no initializer, so an unset pair is zero and zero.
			/// </summary>
			public ProgressBar.ConfigData ProgressLevel;
			public float DisplayMinimumRatio;
			public float DisplayMaximumRatio;
			public List<int> ProgressColor;
		}

		[Serializable]
		public class JSON_Connecting : JSON_Base
		{
			public JSON_MenuConfig MenuConfig;

			public JSON_TextConfig TextConfig_Connecting;
			public string TextKey_Connecting;
		}

		/// <summary>
		/// Vault menu: whole-menu config, background, scrolling list, one card entry layout, tabs,
		/// grouped card filters, and new-icon pulse settings for both tabs and filters.
		/// </summary>
		[Serializable]
		public class JSON_Vault : JSON_Base
		{
			[Serializable]
			public class JSON_EntryConfig_Card : JSON_Base
			{
				public JSON_RectangleConfig RectangleConfig_InnerView;
				public JSON_RectangleConfig RectangleConfig_PropertyColor;

				public List<int> Color_CardText_Alternate;
				
				public ScreenVector2 Width_WordWrap;
				public ScreenVector2 Height_LineSpacing;

				public ScreenVector2 Pos_ObjectName_Alternate;

				public ScreenVector2 Pos_ObjectDecal_Front;
				public ScreenVector2 Pos_ObjectDecal_Front_Alternate;
				public string Asset_ObjectDecal_Front;

				public ScreenVector2 Pos_ObjectIcon;
				public ScreenVector2 Pos_ObjectIcon_Alternate;
				/// <summary>
				/// Starts at 1.0 when an instance is constructed, so an instance whose value is
				/// never set scales by one instead of the float default of zero.
				/// </summary>
				public float Scale_ObjectIcon = 1.0f;
				
				public ScreenVector2 Pos_ObjectDecal_Back;
				public string Asset_ObjectDecal_Back;
				public string Asset_ObjectDecal_Back_Alternate;
				public List<int> Color_ObjectDecal_Back_Alternate;
				
				public ScreenVector2 Pos_Background_Cost;
				public ScreenVector2 Size_Background_Cost;
				public tk2dBaseSprite.Anchor Anchor_Background_Cost;
				public string Asset_Background_Cost;

				public JSON_TextConfig TextConfig_Cost;
				public List<int> Color_CostIfCannotAfford;
				public ScreenVector2 Pos_CostIcon;
				public float Scale_Icon;

				public JSON_SlicedSpriteConfig SpriteConfig_CountBackground;
				public JSON_TextConfig TextConfig_CardCount;

				public JSON_TextConfig TextConfig_HotelUpgrade;
				public JSON_SlicedSpriteConfig SlicedSpriteConfig_HotelUpgrade_Background;
				public JSON_SpriteConfig SpriteConfig_HotelUpgrade_Icon;
				
				/// <summary>
				/// Disabled colors for the icon and count plus a locked cover rectangle, kept
				/// beside the lock text, key and icon settings that follow.
				/// </summary>
				public List<int> Color_CardIconDisabled;
				public List<int> Color_CardCountDisabled;
				public JSON_RectangleConfig RectangleConfig_LockedCover;
				
				public JSON_TextConfig TextConfig_Locked;
				public JSON_TextConfig TextConfig_Locked_Level;
				/// <summary>
				/// Two locked text keys, one per case named in the field. The level text has its
				/// own config separate from the general locked text.
				/// </summary>
				public string TextKey_Locked_First;
				public string TextKey_Locked_Tutorial;
				public ScreenVector2 Pos_LockedIcon;
				public ScreenVector2 Pos_LockedIconAlternate;
				public string Asset_LockedIcon;

				public ScreenVector2 Pos_NewIcon;

				public ScreenVector2 Scale_NewIcon;
				public string Curve_ScaleX_NewIcon;
				public string Curve_ScaleY_NewIcon;
				
				public string Asset_NewIcon;

				public ScreenVector2 Pos_NetWorthIcon;
				public string Asset_NetWorthIcon;

				public JSON_TextConfig TextConfig_FreeToBuy;
				/// <summary>
				/// Rotation for the free-to-buy text, given in degrees as the field name states.
				/// </summary>
				public float Rotation_Degrees_Text_FreeToBuy;

				public ScreenVector2 Pos_CrossOutIcon;
				public string Asset_CrossOutIcon;

				public JSON_TextConfig TextConfig_ColoredBuilding;
				public JSON_TextConfig TextConfig_UncoloredBuilding;
			}

			[Serializable]
			public class JSON_Vault_Tabs : JSON_Base
			{
				public JSON_ButtonConfig ButtonConfig;
				public string Asset_Overlay;
				public string Asset_DisabledOverlay;
				public string Asset_Highlight;
			}

			[Serializable]
			public class JSON_CardFilter : JSON_Base
			{
				public JSON_ButtonAssets Asset_Button;
				public string Asset_Highlight;
				public ScreenVector2 Pos_Button;
			}

			public JSON_MenuConfig MenuConfig;

			public string Tutorial_Hand_Point;
			public string Tutorial_Hand_Press;

			public string Asset_MenuBackground;
			public tk2dBaseSprite.Anchor Anchor_MenuBackground;
			public ScreenVector2 Size_MenuBackground;

			public List<int> Color_Background;

			public JSON_ScrollableMenuConfig ScrollableMenuConfig;
			public JSON_EntryConfig_Card EntryConfig_Card;

			/// <summary>
			/// Array of per-tab configs; each tab carries its own button config plus overlay,
			/// disabled overlay and highlight assets.
			/// </summary>
			public JSON_Vault_Tabs[] Tabs;

			public ScreenVector2 Offset_Tab_NewIcon;

			public ScreenVector2 Scale_Tab_NewIcon;
			public string Curve_ScaleX_Tab_NewIcon;
			public string Curve_ScaleY_Tab_NewIcon;
			
			public string Asset_Tab_NewIcon;
			public string Asset_EndBar;
			public tk2dBaseSprite.Anchor Anchor_EndBar;

			public ScreenVector2 Pos_EndBar;
			public ScreenVector2 Size_EndBar;
			public List<int> Color_EndBar;
			public string Asset_FilterBackground;
			public tk2dBaseSprite.Anchor Anchor_FilterBackground;
			public ScreenVector2 Pos_FilterBackground;
			/// <summary>
			/// Background sizes form an array while the filter background's asset, anchor and
			/// position are single values, so only the size can vary from element to element.
			/// </summary>
			public ScreenVector2[] Size_FilterBackgrounds;
			public ScreenVector2 FilterTouchBlockerAdjust;
			/// <summary>
			/// Jagged array: each inner array is a separate group of filters and may have its own
			/// length, so any indexing needs both indices in range.
			/// </summary>
			public JSON_CardFilter[][] CardFilters;

			public ScreenVector2 Offset_Filter_NewIcon;

			public ScreenVector2 Scale_Filter_NewIcon;
			public string Curve_ScaleX_Filter_NewIcon;
			public string Curve_ScaleY_Filter_NewIcon;
			
			public string Asset_Filter_NewIcon;

			/// <summary>
			/// Movement time and exponent are floats with no initializer; the exponent's effect on
			/// the motion is set by the code that animates the inventory.
			/// </summary>
			public float CardInventoryMovementTime;
			public float CardInventoryMovementExponent;

			public ScreenVector2 CardViewMinScale;
		}

		[Serializable]
		public class JSON_Main : JSON_Base
		{
			public JSON_MenuConfig MenuConfig;

			public ScreenVector2 Pos_Button_Start;

			public float Time_Transition;

			public JSON_ButtonConfig ButtonConfig_Social;

			public JSON_ButtonConfig ButtonConfig_WorldEditor;

			public JSON_ButtonConfig ButtonConfig_Settings;
		}

		[Serializable]
		public class JSON_BuildingStorage : JSON_Base
		{
			/// <summary>
			/// Building card entry for the storage list. It has the same fields as
			/// JSON_View_BuildingStorage plus Height_LineSpacing and Scale_ObjectIcon.
			/// </summary>
			[Serializable]
			public class JSON_EntryConfig_BuildingCard : JSON_Base
			{
				public JSON_RectangleConfig RectangleConfig_InnerView;
				public JSON_RectangleConfig RectangleConfig_PropertyColor;

				public List<int> Color_CardText_Alternate;
				
				public ScreenVector2 Width_WordWrap;
				public ScreenVector2 Height_LineSpacing;

				public JSON_TextConfig TextConfig_ObjectName;
				public ScreenVector2 Pos_ObjectName_Alternate;

				public ScreenVector2 Pos_ObjectDecal_Front;
				public ScreenVector2 Pos_ObjectDecal_Front_Alternate;
				public string Asset_ObjectDecal_Front;

				public ScreenVector2 Pos_ObjectIcon;
				public ScreenVector2 Pos_ObjectIcon_Alternate;
				/// <summary>
				/// Same 1.0 initializer as the vault card's icon scale; the two are independent
				/// fields in different types.
				/// </summary>
				public float Scale_ObjectIcon = 1.0f;
				
				public ScreenVector2 Pos_ObjectDecal_Back;
				public string Asset_ObjectDecal_Back;
				public string Asset_ObjectDecal_Back_Alternate;
				public List<int> Color_ObjectDecal_Back_Alternate;

				public JSON_TextConfig TextConfig_Level;
				public string TextKey_Level;
				public ProgressBar.ConfigData ProgressLevel;
				public float DisplayMinimumRatio;
				public float DisplayMaximumRatio;
				public List<int> ProgressColor;
			}
			
			public JSON_MenuConfig MenuConfig;

			public JSON_ScrollableMenuConfig ScrollableMenuConfig;

			/// <summary>
			/// The increase-storage button's disabled color is kept outside its button config, next
			/// to its text key and text config.
			/// </summary>
			public JSON_ButtonConfig ButtonConfig_IncreaseStorage;

			public List<int> Color_IncreaseStorage_Disabled;
			
			public string TextKey_IncreaseStorage;
			public JSON_TextConfig TextConfig_IncreaseStorage;

			public string TextKey_CurrentCapacity;
			public JSON_TextConfig TextConfig_CurrentCapacity;

			/// <summary>
			/// The cost grid uses the ScreenPositions_ResourceCostGrid type that several reward
			/// grids in this file also use.
			/// </summary>
			public ScreenPositions_ResourceCostGrid ResourceGrid_Cost;

			public JSON_EntryConfig_BuildingCard EntryConfig_BuildingCard;
		}

		/// <summary>
		/// Museum settings split into three screens, each with its own menu config: sets, gallery
		/// and single collectible info.
		/// </summary>
		[Serializable]
		public class JSON_Museum : JSON_Base
		{
			[Serializable]
			public class JSON_Sets : JSON_Base
			{
				[Serializable]
				public class JSON_EntryConfig : JSON_Base
				{
					public List<int> Color_Background;

					public JSON_TextConfig TextConfig_Name;

					/// <summary>
					/// First icon position, step between icons and icons per row describe a grid of
					/// collectibles. NumCollectiblesPerRow is a plain int, and nothing here limits
					/// it to positive values.
					/// </summary>
					public ScreenVector2 Pos_FirstCollectibleIcon;
					public ScreenVector2 Step_CollectibleIcons;
					public int NumCollectiblesPerRow;

					public ScreenVector2 Pos_CountText;
					public JSON_TextConfig TextConfig_Count;

					public string Asset_TextBackground;
					public ScreenVector2 Pos_TextBackground;

					public string Asset_Button_Submit_Normal;
					public string Asset_Button_Submit_Pressed;
					public ScreenVector2 Pos_Button_Submit;

					public string Asset_CompleteStamp;
					public ScreenVector2 Pos_CompleteStamp;

					public ScreenPositions_ResourceCostGrid ResourceListConfig_Reward;
				}

				public JSON_MenuConfig MenuConfig;

				public JSON_TextConfig TextConfig_Title;
				public string TextKey_Title;

				public JSON_ScrollableMenuConfig ScrollableMenuConfig;
				public JSON_EntryConfig EntryConfig;
			}

			[Serializable]
			public class JSON_Gallery : JSON_Base
			{
				/// <summary>
				/// Each JSON_EntryConfig is nested in its own screen class, so the Sets and Gallery
				/// entry configs are different types despite sharing a name.
				/// </summary>
				[Serializable]
				public class JSON_EntryConfig : JSON_Base
				{
					public ScreenVector2 Pos_CollectibleIcon;

					public string Asset_NewTag;
					public ScreenVector2 Pos_NewTag;
				}

				public JSON_MenuConfig MenuConfig;

				public JSON_TextConfig TextConfig_Title;
				public string TextKey_Title;

				public JSON_TextConfig TextConfig_NewCollectibles;
				public string TextKey_NewCollectibles;

				public JSON_ScrollableMenuConfig ScrollableMenuConfig;
				public JSON_EntryConfig EntryConfig;

				public ScreenVector2 Pos_Button_Sets;
				public ScreenVector2 Size_Button_Sets;
				public string TextKey_Button_Sets;
			}

			/// <summary>
			/// Each text config here comes paired with its text key, one pair per line of
			/// information, plus a single icon position.
			/// </summary>
			[Serializable]
			public class JSON_CollectibleInfo : JSON_Base
			{
				public JSON_MenuConfig MenuConfig;

				public JSON_TextConfig TextConfig_Name;
				public string TextKey_Name;

				public JSON_TextConfig TextConfig_DateIntroduced;
				public string TextKey_DateIntroduced;

				public JSON_TextConfig TextConfig_Description;
				public string TextKey_Description;

				public JSON_TextConfig TextConfig_CollectedCount;
				public string TextKey_CollectedCount;

				public JSON_TextConfig TextConfig_HaveCount;
				public string TextKey_HaveCount;

				public ScreenVector2 Pos_CollectibleIcon;
			}

			public JSON_Sets Sets;
			public JSON_Gallery Gallery;
			public JSON_CollectibleInfo CollectibleInfo;
		}
		
		/// <summary>
		/// Reconnect dialog. Besides the title, description and reload keys, it holds separate
		/// title and description keys for a missing-town case and a home key; those extra keys have
		/// no text configs of their own, only the shared title and description configs.
		/// </summary>
		[Serializable]
		public class JSON_Reconnect : JSON_Base
		{
			public JSON_MenuConfig MenuConfig;
			public JSON_SlicedSpriteConfig SpriteConfig_TitleBackground;
			public JSON_TextConfig TextConfig_Title;

			public JSON_SlicedSpriteConfig SpriteConfig_CenterBackground;
			public JSON_SpriteConfig SpriteConfig_BackgroundIcon;
			public JSON_SpriteConfig SpriteConfig_ConnectionLostIcon;
			public JSON_TextConfig TextConfig_Description;

			public JSON_TextConfig TextConfig_Reload;
			public JSON_ButtonConfig ButtonConfig_Reload;
			
			public string TextKey_Title;
			public string TextKey_Description;
			public string TextKey_Reload;
			public string TextKey_MissingTownTitle;
			public string TextKey_MissingTownDescription;
			public string TextKey_Home;
		}

		[Serializable]
		public class JSON_Context_Building_MarinaProduction : JSON_Base
		{
			public JSON_TextConfig TextConfig_UsesLeft;
			public ScreenVector2 Pos_Background_UsesLeft;
			public ScreenVector2 Size_Background_UsesLeft;
		}

		[Serializable]
		public class JSON_Context_Ship : JSON_Base
		{
			/// <summary>
			/// Paired asset names for an entry in its normal and disabled states; Assets_Entries
			/// below holds any number of these pairs.
			/// </summary>
			[Serializable]
			public class JSON_Assets_Entries : JSON_Base
			{
				public string Normal;
				public string Disabled;
			};

			/// <summary>
			/// The menu context and paged draggable view configs reuse types from JSON_Menus_WB
			/// rather than declaring them here.
			/// </summary>
			public JSON_Menus_WB.JSON_Menu_Context_Config MenuContextConfig;
			public JSON_Menus_WB.JSON_View_Paged_DraggableEntries ViewConfig;

			public string Asset_Button_GoToShip_Normal;
			public string Asset_Button_GoToShip_Pressed;

			public string Asset_Button_AddShip_Normal;
			public string Asset_Button_AddShip_Pressed;

			public JSON_Context_Ship.JSON_Assets_Entries[] Assets_Entries;
		}

		[Serializable]
		public class JSON_WorldEditor : JSON_Base
		{
			/// <summary>
			/// One radio-style mode button: its position, highlight and overlay offsets, its
			/// sub-menu background, and where its first sub-type sits along with the spacing
			/// between sub-types.
			/// </summary>
			[Serializable]
			public class JSON_WorldEditor_RadioButton : JSON_Base
			{
				public ScreenVector2 Pos_ModeButton;
				public ScreenVector2 Offset_ModeButton_Highlight;
				public ScreenVector2 Offset_ModeButton_Overlay;

				public ScreenVector2 Pos_SubMenuBackground;
				public ScreenVector2 Size_SubMenuBackground;
				public tk2dBaseSprite.Anchor Anchor_SubMenuBackground;

				public ScreenVector2 Pos_FirstSubType;
				public ScreenVector2 Spacing_ModeSubTypes;
			}

			public JSON_SlicedSpriteConfig SpriteConfig_TitleBackground;
			public JSON_TextConfig TextConfig_Title;
			public string TextKey_Title;
			public string Asset_TitleIcon;
			public ScreenVector2 Pos_TitleIcon;
			public JSON_ButtonAssets Asset_Back_Button;

			public ScreenVector2 Pos_Button_Back;

			public string Asset_Back_Overlay;
			public ScreenVector2 Pos_Back_Overlay;
			public ScreenVector2 Pos_ModeButton_Start;

			public float Time_Button_Transition;
			public float Time_Title_Transition;

			public JSON_ButtonAssets Asset_ModeButton;
			public string Asset_ModeButton_Highlight;

			public string Asset_SubMenuBackground;
			public List<int> Color_SubMenuBackground;

			/// <summary>
			/// One element per mode button. The road and surface eraser indices below are plain
			/// ints, and nothing in this class checks them against any array's length.
			/// </summary>
			public JSON_WorldEditor_RadioButton[] ModeButtons;

			public int IndexOfRoadEraser;
			public int IndexOfSurfaceEraser;

			/// <summary>
			/// Times are kept as strings, so their format is fixed by whatever parses them.
			/// </summary>
			public string[] TimeOfDayToggleTimes;
			public float HUDTransitionTime;
			public float TimeOfDayTransitionTime;
			public float TerrainGridTransitionTime;
			/// <summary>
			/// Minimum and maximum alpha for the terrain grid; nothing here requires the minimum to
			/// be below the maximum.
			/// </summary>
			public float TerrainGridMinAlpha;
			public float TerrainGridMaxAlpha;

			public JSON_ButtonAssets Asset_TimeOfDayToggle_Button;
			public ScreenVector2 Pos_TimeOfDayToggle_Button;
			public string Asset_TimeOfDayToggle_Overlay;
			public ScreenVector2 Pos_TimeOfDayToggle_Overlay;

			public string Asset_MoveModeButtonOverlay;
			/// <summary>
			/// One overlay asset name per move-mode sub-option, held as a plain string array.
			/// </summary>
			public string[] Assets_MoveMode_SubOptionOverlays;

			/// <summary>
			/// Jagged, so each inner array of sub-type button assets can have its own length.
			/// </summary>
			public JSON_ButtonAssets[][] Assets_ModeSubTypes;

			public JSON_ButtonConfig ButtonConfig_BuildingStorage;
		}

		/// <summary>
		/// Each social presentation is one scripted presentation config in its own field, alongside
		/// one floating-text key.
		/// </summary>
		[Serializable]
		public class JSON_Social : JSON_Base
		{
			public string TextKey_FloatingText_GiftedItem;
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_Polly;
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_FacebookConnect;
		}

		[Serializable]
		public class JSON_Gifting : JSON_Base
		{
			public JSON_MenuConfig MenuConfig;

			public JSON_TextConfig TextConfig_Title;
			public string TextKey_Title;

			public ScreenVector2 Pos_Button_Yes;
			public ScreenVector2 Size_Button_Yes;

			public ScreenVector2 Pos_Button_No;
			public ScreenVector2 Size_Button_No;
		}

		[Serializable]
		public class JSON_CommunityChestDisabled : JSON_Base
		{
			public JSON_MenuConfig MenuConfig;

			public JSON_TextConfig TextConfig_Title;
			/// <summary>
			/// Two title keys, locked and unrestored, share the single title text config.
			/// </summary>
			public string TextKey_Title_Locked;
			public string TextKey_Title_Unrestored;

			public JSON_TextConfig TextConfig_Description;
			public string TextKey_Description;

			public ScreenPositions_ResourceCostGrid ResourceGrid_Reward;
			/// <summary>
			/// The reward is held as a string-keyed dictionary of long amounts, next to the grid
			/// that lays it out. Long allows amounts beyond int's range.
			/// </summary>
			public Dictionary<string, long> Resources_Reward;

			public JSON_TextConfig TextConfig_Collect;
			public string TextKey_Collect;

			public ScreenVector2 Pos_DooberSpawn;
		}

		/// <summary>
		/// The Facebook button has four text keys, for connect, disconnect and the two in-progress
		/// states. The Game Center button has one button key plus three keys for its popup.
		/// </summary>
		[Serializable]
		public class JSON_Settings : JSON_Base
		{
			public JSON_ButtonConfig ButtonConfig_Facebook;

			public JSON_TextConfig TextConfig_FacebookButton;
			public string TextKey_FacebookButton_Connect;
			public string TextKey_FacebookButton_Disconnect;
			public string TextKey_FacebookButton_Connecting;
			public string TextKey_FacebookButton_Disconnecting;
			public ScreenVector2 Pos_FacebookIcon;
			public tk2dBaseSprite.Anchor AnchorInBackground_FacebookIcon;
			public string Asset_FacebookIcon;

			public JSON_ButtonConfig ButtonConfig_GameCenter;

			public JSON_TextConfig TextConfig_GameCenterButton;
			public string TextKey_GameCenterButton;
			public string TextKey_GameCenterButton_Popup_Title;
			public string TextKey_GameCenterButton_Popup_Text;
			public string TextKey_GameCenterButton_Popup_Button;
			public ScreenVector2 Pos_GameCenterIcon;
			public ScreenVector2 Size_GameCenterIcon;
			public tk2dBaseSprite.Anchor AnchorInBackground_GameCenterIcon;
			public string Asset_GameCenterIcon;
		}

		/// <summary>
		/// Holds only text keys and no layout: vault strings, the notification title and detail,
		/// and one key per notification kind.
		/// </summary>
		[Serializable]
		public class JSON_AdvancedSettings : JSON_Base
		{
			public string TextKey_VaultTitle;
			public string TextKey_VaultDeedDetail;
			public string TextKey_NotificationTitle;

			public string TextKey_NotificationDetail;

			public string TextKey_NotificationBuildingCompleted;
			public string TextKey_NotificationLandmarkRestored;
			public string TextKey_NotificationRentReady;
			public string TextKey_NotificationAwayAwhile1;
			public string TextKey_NotificationSourceGoodReady;
			public string TextKey_NotificationAdvancedSourceGoodReady;
			public string TextKey_NotificationTrainArrived;
			public string TextKey_NotificationAirportArrived;
			public string TextKey_NotificationAirportDeparted;
		}

		/// <summary>
		/// Tuning-change popup. One shared layout is followed by five cases (XP with level-up, XP
		/// without, XP unknown, item change and inflation), each with its own title key, message
		/// key and reward context string.
		/// </summary>
		[Serializable]
		public class JSON_TuningChange : JSON_Base
		{
			public JSON_MenuConfig MenuConfig;

			public JSON_SlicedSpriteConfig SpriteConfig_TitleBackground;
			public JSON_SpriteConfig SpriteConfig_Character;
			public JSON_ButtonConfig ButtonConfig_OK;

			public JSON_TextConfig TextConfig_Title;
			public JSON_TextConfig TextConfig_Message;
			public JSON_TextConfig TextConfig_Collect;

			public ScreenPositions_ResourceCostGrid ResourceGrid_Reward;

			public string TextKey_XPChange_LevelUp_Title;
			public string TextKey_XPChange_LevelUp_Message;
			public string RewardContext_XPChange_LevelUp;

			public string TextKey_XPChange_NoLevelUp_Title;
			public string TextKey_XPChange_NoLevelUp_Message;
			public string RewardContext_XPChange_NoLevelUp;

			public string TextKey_XPChange_Unknown_Title;
			public string TextKey_XPChange_Unknown_Message;
			public string RewardContext_XPChange_Unknown;

			public string TextKey_ItemChange_Title;
			public string TextKey_ItemChange_Message;
			public string RewardContext_ItemChange;

			public string TextKey_Inflation_Title;
			public string TextKey_Inflation_Message;
			public string RewardContext_Inflation;
		}

		[Serializable]
		public class JSON_HouseHotelProgression : JSON_Base
		{
			/// <summary>
			/// Full set of progression description keys. The class is used twice below, so the pre
			/// and post blocks carry the same key set with separate values.
			/// </summary>
			[Serializable]
			public class JSON_HotelProgressionKeys : JSON_Base
			{
				public string TextKey_Description_HotelDeedTapped_ReadyToPlaceHotel;
				public string TextKey_Description_HouseDeedTapped_ReadyToPlaceHotel;
				public string TextKey_Description_HotelDeedTapped_ReadyToPlaceHotelUpgrade;
				public string TextKey_Description_HotelDeedTapped_HotelPlaced;
				public string TextKey_Description_HotelDeedTapped_AllUpgradesPlaced;
				public string TextKey_Description_HotelDeedTapped_PriorHotelPlaced_SingularHouse;
				public string TextKey_Description_HotelDeedTapped_PriorHotelPlaced_PluralHouse;
				public string TextKey_Description_HotelDeedTapped_NoPriorHotelPlaced_SingularHouse;
				public string TextKey_Description_HotelDeedTapped_NoPriorHotelPlaced_PluralHouse;

				public string TextKey_Description_HotelPlaced_PostMessage;

				public string TextKey_Description_NoHousesPlacedAtAll;
				public string TextKey_Description_HaveHousesAvailableToPlace;
				public string TextKey_Description_AllAvailableHousesPlaced_NotAllHousesUnlocked;
				public string TextKey_Description_HouseUnderConstruction;
				public string TextKey_Description_HotelUnderConstruction;
				public string TextKey_Description_HotelUpgradeReady_NotPurchased_House;
				public string TextKey_Description_HotelUpgradeReady_NotPurchased_Hotel;
				public string TextKey_Description_HotelUpgradeReady_NotPurchased_HotelUpgrade;
				public string TextKey_Description_HotelUpgradeReady_HotelNotBuilt;
				public string TextKey_Description_HotelUpgrade_Constructing;
				public string TextKey_Description_HotelUpgrade_FinishedConstructing;
				public string TextKey_Description_HotelDeedTapped_AllUpgradesPlaced_NextUpgradeLocked;
				public string TextKey_Description_HousesCompleted_HotelBuilt;
				public string TextKey_Description_HousesCompleted_HotelUpgradeBuilt;
				public string TextKey_Description_HotelUpgradeDeedTapped_ReadyToPlaceHotelUpgrade;
				public string TextKey_Description_HotelFullyUpgraded_MoreUpgradesLocked;
				public string TextKey_Description_HotelFullyUpgraded_NoMoreUpgrades;
				public string TextKey_Description_HotelBuilt_HousesSold;
			}
			
			public string Asset_Background_FromInventory;
			public string Asset_Background_AfterBuildOrUpgrade;
			public ScreenNineGridBorders Borders_Background;
			public ScreenVector2 Pos_Background_FromInventory;
			public ScreenVector2 Pos_Background_AfterBuildOrUpgrade;
			public ScreenVector2 Size_Background_FromInventory;
			public ScreenVector2 Size_Background_AfterBuildOrUpgrade;
			public ScreenVector2 Offset_FromInventory;

			public ScreenVector2 Pos_FirstBuildingIcon_HUD;
			public ScreenVector2 SpaceBetweenBuildingIcons_HUD;
			public ScreenVector2 Pos_HotelIcon_HUD;
			public ScreenVector2 Pos_FirstBuildingIcon_MenuCard;
			public ScreenVector2 SpaceBetweenBuildingIcons_MenuCard;
			public ScreenVector2 Pos_HotelIcon_MenuCard;

			public string Asset_LockIcon;
			public ScreenVector2 Offset_LockIconFromBuilding_HUD;
			public ScreenVector2 Offset_LockIconFromBuilding_MenuCard;

			public string Asset_HotelProgressionIcon;
			public ScreenVector2 Pos_EqualIcon_HUD;
			public ScreenVector2 Pos_EqualIcon_MenuCard;

			public JSON_TextConfig TextConfig_Title;
			public JSON_TextConfig TextConfig_Description;
			public ScreenVector2 Pos_Title_HUD;
			public ScreenVector2 Pos_Title_MenuCard;
			/// <summary>
			/// Description positions come in three cases (three or fewer, all empty, full houses)
			/// for both inventory and HUD, six positions in all.
			/// </summary>
			public ScreenVector2 Pos_InventoryDescription_3OrLess;
			public ScreenVector2 Pos_InventoryDescription_AllEmpty;
			public ScreenVector2 Pos_InventoryDescription_FullHouses;
			public ScreenVector2 Pos_HUDDescription_3OrLess;
			public ScreenVector2 Pos_HUDDescription_AllEmpty;
			public ScreenVector2 Pos_HUDDescription_FullHouses;

			public string TextKey_Title;
			public string TextKey_HousesPlacedProgress;

			/// <summary>
			/// Two instances of the same key class, pre and post. The float Delay_AfterPostSwitch
			/// below sits next to them.
			/// </summary>
			public JSON_HotelProgressionKeys PreStateKeys;
			public JSON_HotelProgressionKeys PostStateKeys;

			public float Delay_AfterPostSwitch;
			/// <summary>
			/// Four VFX context names, one for each lock removal and build event named.
			/// </summary>
			public string VFXContext_HouseLockRemoved;
			public string VFXContext_HotelLockRemoved;
			public string VFXContext_HouseBuilt;
			public string VFXContext_HotelBuilt;
		}

		[Serializable]
		public class JSON_ResourceDetails : JSON_Base
		{
			/// <summary>
			/// Description text keys mapped by string, one dictionary for cards and one for
			/// landmarks.
			/// </summary>
			public Dictionary<string, string> TextKey_Description_Cards;
			public Dictionary<string, string> TextKey_Description_Landmarks;
		}

		[Serializable]
		public class JSON_Tutorial_Roads : JSON_Base
		{
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig;
		}

		[Serializable]
		public class JSON_Context_Building_Production : JSON_Base
		{
			/// <summary>
			/// Three independent scripted presentations, for queue tutorial, hurry and expand.
			/// </summary>
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_QueueTutorial;
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_Hurry;
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_Expand;
		}

		[Serializable]
		public class JSON_FreeParkingCarReward : JSON_Base
		{
			public JSON_MenuConfig MenuConfig;

			public ScreenPositions_ResourceCostGrid ResourceGrid_Reward;

			public string Asset_Background;
			public ScreenVector2 Pos_Background;

			public string Asset_Glow;
			public ScreenVector2 Pos_Glow;

			public string Asset_Rays;
			public ScreenVector2 Pos_Rays;
		}

		[Serializable]
		public class JSON_FreeParkingCarReward_Locked : JSON_Base
		{
			public JSON_MenuConfig MenuConfig;

			public string Asset_Background;
			public ScreenVector2 Pos_Background;

			public string Asset_BackgroundDescription;
			public ScreenVector2 Pos_BackgroundDescription;
			public ScreenVector2 Size_BackgroundDescription;
			public ScreenNineGridBorders Borders_BackgroundDescription;
			public tk2dBaseSprite.Anchor Anchor_BackgroundDescription;

			public string Asset_Locked;
			public ScreenVector2 Pos_Locked;

			public JSON_TextConfig TextConfig_Title;
			public JSON_TextConfig TextConfig_Description;

			/// <summary>
			/// The hurry button uses JSON_ButtonWithCostConfig, the same type the presource
			/// production block deserializes by hand below.
			/// </summary>
			public JSON_ButtonWithCostConfig ButtonWithCost_Hurry;

			public string Asset_CloseButton;
			public string Asset_CloseIcon;
			public ScreenVector2 Pos_CloseButton;
			public ScreenVector2 Offset_CloseIcon;
			public ScreenVector2 Size_CloseIcon;

			/// <summary>
			/// Two doober spawn positions, one for the reward and one for hurry.
			/// </summary>
			public ScreenVector2 Pos_ScreenDooberReward;
			public ScreenVector2 Pos_ScreenDoober_Hurry;

			public string TextKey_Title;
			public string TextKey_Description;

			public float Time_ScaleOutDescriptionBackground;
		}

		[Serializable]
		public class JSON_GoToJailReward : JSON_Base
		{
			public JSON_MenuConfig MenuConfig;
			public ScreenPositions_ResourceCostGrid ResourceGrid_Reward;
		}

		/// <summary>
		/// Hotel context menu config. Besides its fields it holds GetResourceGridConfigForCount,
		/// which maps a count onto UpgradeCostConfigs.
		/// </summary>
		[Serializable]
		public class JSON_Context_Building_Hotel : JSON_Base
		{
			public JSON_Menus_WB.JSON_Menu_Context_Config MenuContextBuildingConfig;
			public JSON_RectangleConfig RectangleConfig_TitleBackground;

			public JSON_TextConfig TextConfig_BuildingName;

			// Info View
			public ProgressBar.ConfigData RentProgressBar;
			public ScreenVector2 Pos_GuestIcon;
			public string Asset_GuestIcon;
			public JSON_TextConfig TextConfig_GuestCount;

			public ScreenVector2 Pos_ResourceGenerationIcon;
			public JSON_TextConfig TextConfig_ResourceGeneration_Amount;
			public JSON_TextConfig TextConfig_ResourceGeneration_Split;
			public JSON_TextConfig TextConfig_ResourceGeneration_Time;
			public string TextKey_ResourceGeneration_Split;
			public string TextKey_ResourceGenerationComplete;

			// Cycler
			public JSON_Menus_WB.JSON_BuildingCyclerConfig BuildingCyclerConfig;

			// Upgrade View
			public ScreenVector2 Pos_Arrow;
			public string Asset_Arrow;
			
			/// <summary>
			/// Count thresholds with their resource grids, read by GetResourceGridConfigForCount
			/// below. The lookup picks the highest threshold a count exceeds only when the entries
			/// rise by Count.
			/// </summary>
			public JSON_Menus_WB.JSON_Context_Building_Upgrade.JSON_UpgradeCostConfig[] UpgradeCostConfigs;

			public ScreenVector2 Offset_ResourceCheckmark;
			public string Asset_ResourceCheckmark;
			public ScreenVector2 Size_Checkmark;

			public JSON_ButtonConfig ButtonConfig_FulfillOrder;

			public JSON_SlicedSpriteConfig Background_Reward;
			public JSON_TextConfig TextConfig_Reward;
			/// <summary>
			/// Three fixed reward icon slots; there is no position here for a fourth icon.
			/// </summary>
			public ScreenVector2 Pos_RewardIcon_01;
			public ScreenVector2 Pos_RewardIcon_02;
			public ScreenVector2 Pos_RewardIcon_03;

			/// <summary>
			/// Time plus maximum and minimum scale for the upgrade button; nothing here checks that
			/// the minimum is below the maximum.
			/// </summary>
			public float ScaleTime_UpgradeButton;
			public float MaxScale_UpgradeButton;
			public float MinScale_UpgradeButton;

			// VFX
			public float Delay_BetweenResourceDoobers;
			public float Delay_BuildingUpgradeAfterBuildingDoober;

			// Trash
			public JSON_ButtonConfig ButtonConfig_Trash;
			public JSON_TextConfig TextConfig_TrashDesc;
			public string TextKey_TrashDesc;

			// Remote Production Timer
			public JSON_TextConfig TextConfig_RequestTimer;
			public ScreenVector2 Pos_TimerIcon;
			public string Asset_TimerIcon;

			// Rush
			public JSON_ButtonConfig ButtonConfig_Rush;
			public JSON_SlicedSpriteConfig Background_Rush;
			public ScreenPositions_ResourceCostGrid ResourceGrid_RushCost;

			// Party
			public JSON_RectangleConfig RectangleConfig_Separator;
			public JSON_ButtonConfig ButtonConfig_Party;
			public JSON_SlicedSpriteConfig Background_GuestInfo;

			/// <summary>
			/// Guest info shows base, bonus and total rows for guests and rent, each with a label
			/// and an amount text config, twelve configs in all, matched by the six label keys
			/// below.
			/// </summary>
			public JSON_TextConfig TextConfig_GuestInfo_BaseGuests;
			public JSON_TextConfig TextConfig_GuestInfo_BaseGuestAmount;
			public JSON_TextConfig TextConfig_GuestInfo_BaseRent;
			public JSON_TextConfig TextConfig_GuestInfo_BaseRentAmount;
			public JSON_TextConfig TextConfig_GuestInfo_BonusGuests;
			public JSON_TextConfig TextConfig_GuestInfo_BonusGuestAmount;
			public JSON_TextConfig TextConfig_GuestInfo_BonusRent;
			public JSON_TextConfig TextConfig_GuestInfo_BonusRentAmount;
			public JSON_TextConfig TextConfig_GuestInfo_TotalGuests;
			public JSON_TextConfig TextConfig_GuestInfo_TotalGuestAmount;
			public JSON_TextConfig TextConfig_GuestInfo_TotalRent;
			public JSON_TextConfig TextConfig_GuestInfo_TotalRentAmount;
			
			public string TextKey_BaseGuests;
			public string TextKey_BaseRent;
			public string TextKey_BonusGuests;
			public string TextKey_BonusRent;
			public string TextKey_TotalGuests;
			public string TextKey_TotalRent;

			/// <summary>
			/// Picks the resource grid for a count by treating each entry's Count as a threshold.
			/// It scans from the second-to-last entry down and returns the entry after the first
			/// threshold the count exceeds, so the last entry's Count is never read. With Counts 2,
			/// 4 and 6, a count of 5 exceeds 4 at index 1 and returns index 2. A count of 3 fails
			/// at 4, exceeds 2 at index 0 and returns index 1.
			/// </summary>
			public ScreenPositions_ResourceCostGrid GetResourceGridConfigForCount(int iCount)
			{
				// A single entry is returned whatever the count. A null array throws here on
				// Length.
				if(UpgradeCostConfigs.Length == 1)
				{
					return UpgradeCostConfigs[0].ResourceGrid;
				}

				// Needs at least one entry. With an empty array the loop starts at -2 and does not
				// run, and the fallback's index 0 throws.
				for(int a = UpgradeCostConfigs.Length - 2; a >= 0; a--)
				{
					// The comparison is strictly greater, so a count equal to a threshold stays in
					// the lower entry. With Counts 2, 4 and 6, a count of 4 returns index 1, not
					// 2.
					if(iCount > UpgradeCostConfigs[a].Count)
					{
						return UpgradeCostConfigs[a + 1].ResourceGrid;
					}
				}

				// Reached when the count exceeds no threshold, including zero and negative counts,
				// so the first entry is the floor.
				return UpgradeCostConfigs[0].ResourceGrid;
			}
		}

		[Serializable]
		public class JSON_Context_PlaceObject : JSON_Base
		{
			public string TextKey_NotPlacedOnHotel;

			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_ConfirmTutorial;
		};

		[Serializable]
		public class JSON_Context_Building_Hurry : JSON_Base
		{
			/// <summary>
			/// Progress bar colors for three building kinds, each an integer list.
			/// </summary>
			[Serializable]
			public class JSON_Color_ProgressBar : JSON_Base
			{
				public List<int> HouseColor;

				public List<int> HotelColor;

				public List<int> DecalColor;
			};

			public JSON_Color_ProgressBar Color_ProgressBar;
		}

		[Serializable]
		public class JSON_Context_Building_Upgrade : JSON_Base
		{
			// Scripted Presentations
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_Upgrade;

			/// <summary>
			/// Request-help presentations keyed by an item's position and the total item count. The
			/// 3-item and 4-item cases share configs, which gives seven in all.
			/// </summary>
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_RequestHelp_Item1of1;
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_RequestHelp_Item1of2;
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_RequestHelp_Item1of3or4;
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_RequestHelp_Item2of2;
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_RequestHelp_Item2of3or4;
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_RequestHelp_Item3of3or4;
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_RequestHelp_Item4of4;

			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_TrashBuildingOrder;

			/// <summary>
			/// Pulse maximum scale and period for goods, as plain floats with no initializer.
			/// </summary>
			public float GoodPulseMaxScale;
			public float GoodPulsePeriod;
		}

		[Serializable]
		public class JSON_Context_Building_Storage : JSON_Base
		{
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_UpgradeItemsStrategy;
		}

		[Serializable]
		public class JSON_Tutorial_Harvest : JSON_Base
		{
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig;
		}

		[Serializable]
		public class JSON_Tutorial_Water : JSON_Base
		{
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig;
		}

		/// <summary>
		/// Every other config here derives from JSON_Base. This one derives from JSON_BaseSimple
		/// and reads its own data in the Deserialize override.
		/// </summary>
		[Serializable]
		public class JSON_Context_Building_PresourceProduction : JSON_BaseSimple
		{
			public ScreenVector2 Pos_TimerTouchArea;
			public ScreenVector2 Size_TimerTouchArea;
			public JSON_ScreenPositions_WB.ScreenPositions_TimerBarView TimerBarViewConfig;
			public JSON_ButtonWithCostConfig ButtonWithCostConfig;
	
			/// <summary>
			/// Keys are string literals, so renaming a field does not change which JSON key feeds
			/// it, and a key renamed in the data must also be changed here. Each field is first
			/// replaced with a new instance, so every call discards the previous four values.
			/// </summary>
			public override void Deserialize(SimpleJSON.JSONNode pNode)
			{
				// False is passed to each constructor; its meaning is set by those types, not
				// here.
				Pos_TimerTouchArea = new ScreenVector2(false);
				Pos_TimerTouchArea.Deserialize(pNode["Pos_TimerTouchArea"]);

				Size_TimerTouchArea = new ScreenVector2(false);
				Size_TimerTouchArea.Deserialize(pNode["Size_TimerTouchArea"]);

				// Nested configs fill themselves through their own Deserialize, so this method
				// only routes each child node to the right field.
				TimerBarViewConfig = new JSON_ScreenPositions_WB.ScreenPositions_TimerBarView(false);
				TimerBarViewConfig.Deserialize(pNode["TimerBarViewConfig"]);

				ButtonWithCostConfig = new JSON_ButtonWithCostConfig(false);
				ButtonWithCostConfig.Deserialize(pNode["ButtonWithCostConfig"]);
			}
		}

		[Serializable]
		public class JSON_Context_Clearable : JSON_Base
		{
			/// <summary>
			/// Scripted presentations for clearables, keyed by string and looked up by exact key.
			/// </summary>
			public Dictionary<string, JSON_Menu_ScriptedPresentationConfig> ScriptedPresentationConfigs;
		}

		[Serializable]
		public class JSON_NotEnoughResources : JSON_Base
		{
			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig;
		}

		[Serializable]
		public class JSON_NoPresources : JSON_Base
		{
			/// <summary>
			/// Missing resources are laid out from a start position with text and icon offsets and
			/// spacing between entries. The icon scale is a ScreenFloat.
			/// </summary>
			public JSON_MenuConfig MenuConfig;

			public ScreenVector2 Pos_MissingResources;
			public ScreenVector2 Offset_MissingResources_Text;
			public ScreenVector2 Offset_MissingResources_Icon;
			public ScreenVector2 Spacing_MissingResources;
			public ScreenFloat Scale_MissingResource_Icon;
			public JSON_TextConfig TextConfig_Count;

			/// <summary>
			/// Close and accept buttons each have normal, pressed and overlay assets and one
			/// position.
			/// </summary>
			public ScreenVector2 Pos_Button_Close;
			public string Asset_Button_Close_Normal;
			public string Asset_Button_Close_Pressed;
			public string Asset_Close_Overlay;

			public ScreenVector2 Pos_Button_Accept;
			public string Asset_Button_Accept_Normal;
			public string Asset_Button_Accept_Pressed;
			public string Asset_Accept_Overlay;

			public JSON_TextConfig TextConfig_Title;
			public string TextKey_Title;
		}

		[Serializable]
		public class JSON_MenuFreeParkingPurse : JSON_Base
		{
			/// <summary>
			/// Three animated view configs from JSON_Tuning_WB2D, for the calendar, description and
			/// streak.
			/// </summary>
			public JSON_Tuning_WB2D.JSON_AnimatedViewConfig MainCalendarAnimationConfig;
			public JSON_Tuning_WB2D.JSON_AnimatedViewConfig DescriptionAnimationConfig;
			public JSON_Tuning_WB2D.JSON_AnimatedViewConfig StreakAnimationConfig;
		}

		[Serializable]
		public class JSON_SellBuilding : JSON_Base
		{
			public JSON_TextConfig TextConfig_Description_Decal;
			public string TextKey_Description_Decal;
		}

		[Serializable]
		public class JSON_IncentivizedAds : JSON_Base
		{
			public JSON_MenuConfig MenuConfig;

			/// <summary>
			/// Four title text configs for the menu's title states, each with a matching key below.
			/// TextKey_Or is the only key for the two Or configs.
			/// </summary>
			public JSON_TextConfig TextConfig_Title_NewMenu;
			public JSON_TextConfig TextConfig_Title_AnotherAd;
			public JSON_TextConfig TextConfig_Title_AdFinished;
			public JSON_TextConfig TextConfig_Title_NoMoreAds;
			public JSON_TextConfig TextConfig_Rewards;
			public JSON_TextConfig TextConfig_NoMoreAds;
			public JSON_TextConfig TextConfig_Or_01;
			public JSON_TextConfig TextConfig_Or_02;
			public JSON_TextConfig TextConfig_ThankYou;

			public string TextKey_Title_NewMenu;
			public string TextKey_Title_AnotherAd;
			public string TextKey_Title_AdFinished;
			public string TextKey_Rewards;
			public string TextKey_Or;
			public string TextKey_ThankYou;
			public string TextKey_Title_NoMoreAds;
			public string TextKey_NoMoreAds;

			public string Asset_CloseButton_Normal;
			public string Asset_CloseButton_Pressed;
			public string Asset_CloseIcon;
			
			public string Asset_Background_Right;
			public string Asset_Ticket_Left;
			public string Asset_Ticket_Right;
			public string Asset_Intercom;

			public string Asset_PlayAdNormal;
			public string Asset_PlayAdPressed;
			public string Asset_PlayAdIcon;
			public string Asset_ClaimRewardNormal;
			public string Asset_ClaimRewardPressed;
			public string Asset_ClaimRewardIcon;
			public string Asset_RandomRewardIcon;

			public ScreenVector2 Pos_DooberStart;
			public ScreenVector2 Pos_PlayAdButton;
			public ScreenVector2 Pos_CloseButton;
			public ScreenVector2 Pos_Background_Right;
			public ScreenVector2 Pos_Ticket_Left;
			public ScreenVector2 Pos_Ticket_Right;
			public ScreenVector2 Pos_Intercom;
			public ScreenVector2 Pos_FirstRewardIcon;
			public ScreenVector2 Pos_SecondRewardIcon;
			public ScreenVector2 Pos_RandomRewardIcon;
			public ScreenVector2 Pos_ClaimRewardButton;
			public ScreenVector2 Pos_Reward;

			public ScreenVector2 Offset_CloseIcon;
			public ScreenVector2 Offset_PlayAdIcon;
			public ScreenVector2 Offset_ClaimRewardIcon;

			public ScreenVector2 Size_CloseIcon;

			/// <summary>
			/// Scales along X only for the right background and right ticket, plus scale speeds for
			/// rays and rewards.
			/// </summary>
			public float ScaleX_Background_Right;
			public float ScaleX_Ticket_Right;
			public float ScaleSpeed_Rays;
			public float ScaleSpeed_Rewards;

			/// <summary>
			/// Rays are held as a List of JSON_ComplexRays entries rather than an array.
			/// </summary>
			public List<JSON_ComplexRays> ComplexRays;
		}

		[Serializable]
		public class JSON_PlayerMarket_Storefront : JSON_Base
		{
			/// <summary>
			/// Tutorial hand settings for a storefront entry: asset, position, bounce offset and
			/// time, and rotation.
			/// </summary>
			[Serializable]
			public class JSON_Entry : JSON_Base
			{
				public string Asset_TutorialHand;
				public ScreenVector2 Pos_TutorialHand;

				public ScreenVector2 Offset_Bounce_TutorialHand;
				public float Time_Bounce_TutorialHand;
				
				public float Rotation_TutorialHand;
			}

			public JSON_Entry Entry;
		}

		/// <summary>
		/// Facebook connect entry: an icon with nine-grid borders and a scaled size, plus the
		/// connect text config and key.
		/// </summary>
		[Serializable]
		public class JSON_Social_FacebookEntry : JSON_Base
		{
			public string Icon_FacebookConnect;
			public ScreenVector2 Pos_FacebookConnect;
			public ScreenVector2 ScaledSize_FacebookConnect;
			public ScreenNineGridBorders Borders_FacebookConnect;

			public JSON_TextConfig TextConfig_Connect;
			public string TextKey_Connect;
		}

		[Serializable]
		public class JSON_PickAChest : JSON_Base
		{
			public string Asset_Background;
		}

		/// <summary>
		/// Holds only a background asset and its position.
		/// </summary>
		[Serializable]
		public class JSON_ManualWorldRecovery : JSON_Base
		{
			public string Asset_Background;
			public ScreenVector2 Pos_Background;
		}
		#endregion
	}
}
