/*
 * Declares the menu layout settings as nested plain data classes under one root, JSON_Menus, which
 * menu code reaches through JSONData.Get.Menus. Each nested class groups the settings for one menu
 * or board-tile view: menu configs, text configs and text keys, asset names, positions, sizes,
 * anchors, timings and curve names. The classes hold no logic and keep no state of their own.
 * Several shapes recur across menus: JSON_MenuConfig, ScreenPositions_ResourceCostGrid, lists of
 * JSON_ComplexRays, and small Context-to-Color records. Menu_BoardTileReward reads BoardTileReward
 * when it creates its menu and again when the device orientation changes.
 */
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANSprite;
using static RALREVAN.TK2D.RALREVANText;
using RALREVAN.Util;
using UnityEngine;

namespace Dalvatia
{
    /// <summary>
    /// Root of the menu settings; every member is a public field whose value comes from the data
    /// rather than from code, and no member checks or defaults its content.
    /// </summary>
    public class JSON_Menus : JSON_Base
    {
        /// <summary>
        /// ScreenFloat-typed, like SpineScaleAdjustFactor below, rather than a plain float like
        /// most timings further down.
        /// </summary>
        public ScreenFloat UIScaleFactor;
        public ScreenFloat SpineScaleAdjustFactor;

        /// <summary>
        /// Read by Menu_BoardTileReward both in Create and in Notify_DeviceOrientationChanged, so a
        /// change here affects the initial layout and the layout after rotation.
        /// </summary>
        public JSON_BoardTileReward BoardTileReward;
        public JSON_FreeParkingPurse FreeParkingPurse;
        public JSON_SaveYourStreak SaveYourStreak;
        public JSON_TakeAChance TakeAChance;
        public JSON_PickAChest PickAChest;
        public JSON_PurchaseRoll PurchaseRoll;
        public JSON_GOTile GOTile;
        public JSON_PropertyTile PropertyTile;
        public JSON_RailroadTile RailroadTile;
        public JSON_SimpleBoardTile SimpleBoardTile;
        public JSON_GoToJailTile GoToJailTile;
        public JSON_SimpleTaxRewardTile SimpleTaxRewardTile;
        public JSON_View_BoardTile_Corner_Property View_BoardTile_Corner_Property;
        public JSON_View_BoardTile_Corner_GO View_BoardTile_Corner_GO;

        public class JSON_BoardTileReward : JSON_Base
        {
            /// <summary>
            /// Passed straight to Menu_Base.Create by Menu_BoardTileReward.
            /// </summary>
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            /// <summary>
            /// Midpoint of the row of reward doobers; with an odd count the middle doober sits
            /// exactly here.
            /// </summary>
            public ScreenVector2 Pos_RewardCenter;
            /// <summary>
            /// Step between neighbouring doobers; the row starts at Pos_RewardCenter minus
            /// Spacing_Rewards times (count - 1) / 2, so with 2 rewards, centre (0,0) and spacing
            /// (80,0) they land at (-40,0) and (40,0).
            /// </summary>
            public ScreenVector2 Spacing_Rewards;
        }

        /// <summary>
        /// The largest group, holding two menu configs (MenuConfig and MenuConfig_Daily), four text
        /// configs, several text keys and a nested calendar type used twice.
        /// </summary>
        public class JSON_FreeParkingPurse : JSON_Base
        {
            /// <summary>
            /// Shared shape for the two calendar fields SubCalendar and MainCalendar further down,
            /// so both hold the same pair of sizes.
            /// </summary>
            public class JSON_Calendar : JSON_Base
            {
                public ScreenVector2 Size_CalendarParent;
                public ScreenVector2 Size_CalendarBackground;
            }

            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig_Daily;
            public JSON_TextConfig TextConfig_Title;
            public JSON_TextConfig TextConfig_MenuDetail1;
            public JSON_TextConfig TextConfig_MenuDetail2;
            public JSON_TextConfig TextConfig_Streak;
            /// <summary>
            /// Text keys are plain strings, kept separate from the JSON_TextConfig fields that
            /// carry text styling.
            /// </summary>
            public string TextKey_Title_Daily;
            public string TextKey_Message_DayOne;
            public string TextKey_Message_Daily;
            public string TextKey_Message_Top;
            public JSON_TextConfig TextConfig_Amount_Small;
            public JSON_TextConfig TextConfig_Amount_Large;
            public ScreenVector2 Amount_Small_Limit;
            public string Asset_CoinIcon;
            public ScreenVector2 Offset_Coin;
            public ScreenVector2 Size_Coin;
            public string Asset_FreeParkingIcon;
            public ScreenVector2 Offset_InitialFreeParkingIcon;
            public ScreenVector2 Pos_FinalFreeParkingIcon;
            public string Asset_TitleBackground;
            public ScreenVector2 Pos_TitleBackground;
            public ScreenVector2 Size_TitleBackground;
            /// <summary>
            /// Uses the 2D Toolkit sprite anchor enum; the same type appears for the calendar
            /// background and both masks.
            /// </summary>
            public tk2dBaseSprite.Anchor Anchor_TitleBackground;
            public string Asset_BackgroundDetail;
            /// <summary>
            /// A ScreenBool rather than a plain bool, unlike the CreateCornerView flags on the tile
            /// classes.
            /// </summary>
            public ScreenBool BackgroundDetail_Appears;
            public ScreenVector2 Pos_BackgroundDetail;
            public ScreenVector2 Size_BackgroundDetail;
            /// <summary>
            /// Same grid type as PickAChest's chest ResourceGrid, GOTile's ResourceGrids values and
            /// the two middle-reward grids on SimpleTaxRewardTile.
            /// </summary>
            public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_StreakResource;
            public string Asset_SCStack01;
            public string Asset_SCStack02;
            public ScreenVector2 Pos_SCStack01;
            public ScreenVector2 Pos_SCStack02;
            /// <summary>
            /// A plain float, not a ScreenFloat or ScreenVector2, matching ScaleX_StackRight on
            /// SimpleTaxRewardTile.
            /// </summary>
            public float Scale_X_SCStack02;
            /// <summary>
            /// This block of timings is plain floats; nothing here fixes a unit or a range.
            /// </summary>
            public float Time_CountUp;
            public float Time_ScaleUp;
            public float Period_ScalePulse;
            public float MaxScale_ScalePulse;
            public float Time_FormDoober;
            public float Time_ReturnToNormalScale;
            public float Time_DooberNumberScaleUp;
            public float Time_FreeParkingIconTranslateIn;
            public float Time_FreeParkingIconTranslateOutDelay;
            public float Time_FreeParkingIconTranslateOut;
            /// <summary>
            /// Curve settings are stored by string name, as on TakeAChance, PickAChest and the
            /// corner views.
            /// </summary>
            public string Curve_FreeParkingIconScaleUp;
            public float PostDooberDelay;
            public string Asset_Calendar;
            public string Asset_Checkmark;
            public ScreenVector2 Offset_CalendarBackground;
            public ScreenVector2 Offset_Checkmark;
            public tk2dBaseSprite.Anchor Anchor_CalendarBackground;
            public JSON_TextConfig TextConfig_CalendarDetail;
            /// <summary>
            /// SubCalendar and MainCalendar are two separate instances of JSON_Calendar.
            /// </summary>
            public JSON_Calendar SubCalendar;
            public JSON_Calendar MainCalendar;
            public ScreenVector2 Pos_MinMask;
            public ScreenVector2 Pos_MaxMask;
            public ScreenVector2 Size_MinMask;
            public ScreenVector2 Size_MaxMask;
            public ScreenVector2 Pos_Doober;
            public ScreenVector2 Scale_InitialCheckmark;
            public ScreenVector2 Scale_FinalCheckmark;
            public float Duration_CalendarMovement;
            public float Duration_CheckmarkScale;
            public tk2dBaseSprite.Anchor Anchor_MinMask;
            public tk2dBaseSprite.Anchor Anchor_MaxMask;
            public ScreenVector2 Pos_MainCalendar;
            public ScreenVector2 Distance_Calendars;
            /// <summary>
            /// A list, so the data decides how many ray entries there are, including none.
            /// </summary>
            public List<JSON_AssetMap_TK2D.JSON_ComplexRays> Rays;
        }

        /// <summary>
        /// A title, a cost button, a cancel button, a description and one open delay.
        /// </summary>
        public class JSON_SaveYourStreak : JSON_Base
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public JSON_TextConfig TextConfig_Title;
            public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_TitleBackground;
            public JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig_Cost;
            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Cancel;
            public JSON_TextConfig TextConfig_Description;
            public float Time_OpenDelay;
        }

        public class JSON_TakeAChance : JSON_Base
        {
            /// <summary>
            /// Per-scratchable settings, held once and shared by every entry in
            /// PosArray_Scratchables.
            /// </summary>
            public class JSON_Scratchable : JSON_Base
            {
                /// <summary>
                /// The asset fields here are ScreenString, except Asset_ScratchableBackground,
                /// which is a plain string.
                /// </summary>
                public ScreenString Asset_ScratchableTexture;
                public ScreenString Asset_ScratchMark;
                public ScreenString Asset_ScratchableRewardArea;
                public ScreenVector2 Size_ScratchableTexture;
                public string Asset_ScratchableBackground;
                public ScreenVector2 Pos_ScratchableTexture;
                public ScreenVector2 Pos_ScratchableBackground;
                public ScreenFloat DragThreshold;
                public float RatioOfRewardAreaRequiredToBeRevealed;
                public JSON_TextConfig TextConfig_Reward;
            }

            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public JSON_TextConfig TextConfig_Title;
            public string TextKey_Title;

            /// <summary>
            /// An array, so the data sets how many positions there are, while all of them share the
            /// single Size_Scratchable and Scratchable settings.
            /// </summary>
            public ScreenVector2[] PosArray_Scratchables;
            public ScreenVector2 Size_Scratchable;
            public JSON_Scratchable Scratchable;

            public string Asset_CloseButtonNormal;
            public string Asset_CloseButtonPressed;
            public string Asset_CloseOverlay;

            public float Time_FadeOutScratchableArea;

            public float Time_MoveRewardToCenter;
            public float MaxAlpha_MenuFader;
            public ScreenVector2 Offset_RewardCenter;

            public float Time_FadeOutMenuFader;
            public ScreenVector2 Pos_MenuFader;

            public float EndScale_Reward;

            public ScreenVector2 Pos_CloseButton;
            public ScreenVector2 Size_CloseButton;
            public ScreenVector2 Offset_CloseOverlay;
            public ScreenVector2 Size_CloseOverlay;

            public JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig;
            public JSON_TextConfig TextConfig_ScratchAgain;
            public string TextKey_ScratchAgain;
            public float Time_ScaleInButtons;
            public string Curve_ScaleInButtons;
            public float Time_ScaleOutButtons;
            public string Curve_ScaleOutButtons;

            /// <summary>
            /// Pairs a context string with a list of ints; the list length is not fixed or checked
            /// here.
            /// </summary>
            public class JSON_DecalContextToColor : JSON_Base
            {
                public string Context;
                public List<int> Color;
            }

            /// <summary>
            /// Lookup by Context is not done in this class; duplicate contexts are not rejected
            /// here.
            /// </summary>
            public List<JSON_DecalContextToColor> DooberDecalColors;
        }

        public class JSON_PickAChest : JSON_Base
        {
            /// <summary>
            /// Per-chest settings held once and shared by every position in PosArray_Chests.
            /// </summary>
            public class JSON_Chest : JSON_Base
            {
                //Art
                public ScreenString Asset_Chest;
                public ScreenVector2 Pos_Chest;
                public ScreenVector2 Size_Button;
                public string AnimName_Idle;
                public string AnimName_Open;
                public string AnimName_OpenIdle;
                //Animation
                public string ScaleCurve_Open;
                public string ScaleCurve_Out;
                public float Duration_ScaleCurve_Open;
                public float Duration_ScaleCurve_Out;
                //Resources
                public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid;
            }

            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public JSON_TextConfig TextConfig_Title;
            public string TextKey_Title;
            public ScreenVector2 Pos_OpenChest;
            /// <summary>
            /// Same pattern as TakeAChance: one array of positions and a single chest config.
            /// </summary>
            public ScreenVector2[] PosArray_Chests;
            public JSON_Chest Chest;
            public float Time_MoveRewardToCenter;
            public float MaxAlpha_MenuFader;
            public ScreenVector2 Offset_RewardCenter;
            public ScreenVector2 Spacing_Rewards;
            public float Time_FadeOutMenuFader;
            public ScreenVector2 Pos_MenuFader;
            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
            public JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig;
            public JSON_TextConfig TextConfig_OpenAgain;
            public string TextKey_OpenAgain;
            public float Time_ScaleInButtons;
            public string Curve_ScaleInButtons;
            public float Time_ScaleOutButtons;
            public string Curve_ScaleOutButtons;
        }

        public class JSON_PurchaseRoll : JSON_Base
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public JSON_TextConfig TextConfig_Title;
            public JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig_PurchaseRoll;
            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
        }

        public class JSON_GOTile : JSON_Base
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public List<JSON_AssetMap_TK2D.JSON_ComplexRays> ComplexRays;
            /// <summary>
            /// Keyed by string, like Pos_Doobers below.
            /// </summary>
            public Dictionary<string, JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid> ResourceGrids;
            public Dictionary<string, ScreenVector2> Pos_Doobers;
            /// <summary>
            /// Also present on JSON_PropertyTile; the matching view settings are
            /// View_BoardTile_Corner_GO and View_BoardTile_Corner_Property on the root.
            /// </summary>
            public bool CreateCornerView;
        }

        public class JSON_PropertyTile : JSON_Base
        {
            /// <summary>
            /// Same Context-plus-int-list shape as TakeAChance's JSON_DecalContextToColor, declared
            /// as a separate type.
            /// </summary>
            public class JSON_DooberRayColors : JSON_Base
            {
                public string Context;
                public List<int> Color;
            }

            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public JSON_TextConfig TextConfig_Title;
            public JSON_TextConfig TextConfig_Deed;
            public JSON_TextConfig TextConfig_PropertyName;
            public string TextKey_Title;
            public string TextKey_Deed;

            public string Asset_InnerBackground;
            /// <summary>
            /// Nine-grid borders go with the asset, position, size and anchor fields that share the
            /// same suffix.
            /// </summary>
            public ScreenNineGridBorders Borders_InnerBackground;
            public ScreenVector2 Pos_InnerBackground;
            public ScreenVector2 Size_InnerBackground;
            public tk2dBaseSprite.Anchor Anchor_InnerBackground;

            public string Asset_TitleBackground;
            public ScreenNineGridBorders Borders_TitleBackground;
            public ScreenVector2 Pos_TitleBackground;
            public ScreenVector2 Size_TitleBackground;
            public tk2dBaseSprite.Anchor Anchor_TitleBackground;

            public ScreenVector2 Pos_Reward;

            public List<JSON_DooberRayColors> RayColors;

            public bool CreateCornerView;
        }

        public class JSON_RailroadTile : JSON_Base
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public List<JSON_AssetMap_TK2D.JSON_ComplexRays> ComplexRays;
            public ScreenVector2 Pos_CenterReward;
            public ScreenVector2 Spacing_Rewards;
            public ScreenVector2 Size_Reward;
            public ScreenVector2 Pos_CenterDoober;
            /// <summary>
            /// A second ray list, separate from ComplexRays above.
            /// </summary>
            public List<JSON_AssetMap_TK2D.JSON_ComplexRays> ComplexRays_Rewards;
        }

        public class JSON_SimpleBoardTile : JSON_Base
        {
            /// <summary>
            /// A string-keyed dictionary of menu configs instead of the single MenuConfig used by
            /// most tiles.
            /// </summary>
            public Dictionary<string, JSON_AssetMap_TK2D.JSON_MenuConfig> MenuConfigs;
            public List<JSON_AssetMap_TK2D.JSON_ComplexRays> ComplexRays;
            public ScreenVector2 Pos_Reward;
            public ScreenVector2 Size_Reward;
            public ScreenVector2 Pos_RewardDoober;
            public List<JSON_AssetMap_TK2D.JSON_ComplexRays> ComplexRays_Rewards;
        }

        public class JSON_GoToJailTile : JSON_Base
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public List<JSON_AssetMap_TK2D.JSON_ComplexRays> ComplexRays;
        }

        public class JSON_SimpleTaxRewardTile : JSON_Base
        {
            /// <summary>
            /// Same keyed-config layout as SimpleBoardTile.
            /// </summary>
            public Dictionary<string, JSON_AssetMap_TK2D.JSON_MenuConfig> MenuConfigs;
            public List<JSON_AssetMap_TK2D.JSON_ComplexRays> ComplexRays;
            public string Asset_FreeParkingCorner;
            public ScreenVector2 Pos_FreeParkingCorner;
            public ScreenVector2 Size_FreeParkingCorner;
            public string Asset_StackLeft;
            public ScreenVector2 Pos_StackLeft;
            public ScreenVector2 Size_StackLeft;
            public string Asset_StackRight;
            public ScreenVector2 Pos_StackRight;
            public ScreenVector2 Size_StackRight;
            public float ScaleX_StackRight;
            /// <summary>
            /// Two grids of the same type, one per suffix, FreeParking and TaxTiles.
            /// </summary>
            public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_MiddleReward_FreeParking;
            public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_MiddleReward_TaxTiles;
            public ScreenVector2 Pos_TopLeftResource;
            /// <summary>
            /// A ScreenFloat scale, unlike the plain-float ScaleX_StackRight above.
            /// </summary>
            public ScreenFloat Scale_TopLeftResource;
            public JSON_TextConfig TextConfig_TopLeftResource;
            public ScreenVector2 Pos_RewardDoober;
            public float Time_ModifyTopLeftAmount;
        }

        /// <summary>
        /// Differs from the GO corner view by also having a colour strip and a name text config.
        /// </summary>
        public class JSON_View_BoardTile_Corner_Property : JSON_Base
        {
            public ScreenVector2 Pos_Root;
            public ScreenVector2 Scale_Root;
            public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_Background;
            public JSON_SpriteConfig SpriteConfig_ColorStrip;
            public JSON_SpriteConfig SpriteConfig_Decal;
            public JSON_TextConfig TextConfig_Name;
            /// <summary>
            /// A ScreenFloat, while the curves beside it are plain string names.
            /// </summary>
            public ScreenFloat Time_Show;
            public string Curve_Show;
            public string Curve_Close;
        }

        /// <summary>
        /// Root position and scale, a sliced background, a decal and show or close curves.
        /// </summary>
        public class JSON_View_BoardTile_Corner_GO : JSON_Base
        {
            public ScreenVector2 Pos_Root;
            public ScreenVector2 Scale_Root;
            public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_Background;
            public JSON_SpriteConfig SpriteConfig_Decal;
            public ScreenFloat Time_Show;
            public string Curve_Show;
            public string Curve_Close;
        }
    }
}
