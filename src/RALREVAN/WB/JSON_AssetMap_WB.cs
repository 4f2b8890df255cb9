/*
 * Holds asset and layout settings as plain fields with no logic: a tutorial arrow, terrain
 * prefixes, sizes and atlas material, expansion settings for paths, fences and chance-weighted
 * tiles, bouncing bubble and inventory popup indicator settings, order board text keys, images and
 * buttons, and selectable decal icons and sizes. Each nested type is a field bag, and all but the
 * expansion tile entry derive from JSON_Base.
 */
using System.Collections.Generic;

using RALREVAN.Util;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.NeedleGuage;
using static RALREVAN.TK2D.RALREVANText;
using static RALREVAN.TK2D.ProgressBar;

namespace RALREVAN.WB
{
	public class JSON_AssetMap_WB:JSON_Base
	{
		public class AssetMap_Tutorial:JSON_Base
		{
			public string Arrow;
		}
		
		public class AssetMap_Terrain:JSON_Base
		{
			public string TerrainPrefix;
			public string GridPrefix;
			
			public string Terrain_Land_Large;
			public string Terrain_Water_Large;
            /// <summary>
            /// The length of this array is neither fixed nor checked by this type.
            /// </summary>
            public int[] Terrain_Size_Large;

			public ScreenString AtlasMaterial;
        }

        public class AssetMap_Expansion:JSON_Base
        {
            /// <summary>
            /// Unlike its sibling types this entry does not derive from JSON_Base, so no JSON_Base
            /// member or override applies to it.
            /// </summary>
            public class AssetMap_Expansion_Tile
            {
                public string Name;
                public float Chance;
            }
            public ScreenBool ShowPaths;
            public ScreenBool ShowTileDecals;
            public ScreenBool ShowFences;

            public int ExpansionBlockSize;
            public int ExpansionTileSize;
            public int ExpansionPathSize;
            public int ExpansionFenceSize;

            public float NoiseFactor;

            /// <summary>
            /// Each tile carries its own Chance; nothing here normalises the values or checks them
            /// against a total.
            /// </summary>
            public AssetMap_Expansion_Tile[] ExpansionTiles;

            public string PathPrefix;
            public Dictionary<string, int> PathVariations;
            public string FenceEdgePrefix;
            public string FenceBridgePrefix;
            public string FenceInnerCornerPrefix;
        }
		
		public AssetMap_Tutorial Tutorial;
		public AssetMap_Terrain Terrain;
        public AssetMap_Expansion Expansion;
		public string GenericQueueIcon;
        public string BuildingHelpFlagIcon;
		/// <summary>
		/// These dictionaries are keyed by plain strings, so a lookup through the indexer with a
		/// key absent from the data throws rather than returning null.
		/// </summary>
		public Dictionary<string, JSON_GenericBouncingBubbleConfig> GenericBouncingBubbleConfigs;
		public Dictionary<string, AssetMap_InventoryPopupIndicator> InventoryPopupIndicators;
		public Dictionary<string, JSON_OrderBoardInfo> OrderBoardInfoByContext;
		public AssetMap_OrderBoardDetails OrderBoardDetails;

		public Dictionary<string, string> SelectableDecalVisualsIcons;
		public Dictionary<string, ScreenVector2> SelectableDecalSizes;

		public string Construction_Icon_Back_Default;

        public class JSON_GenericBouncingBubbleConfig : JSON_Base
        {
            public string Asset_Icon;
            public string Asset_Background;
            public float Period;
            public string CurveX;
            public string CurveY;
            public ScreenVector2 Pos_ScaleAnchor;
        }

		public class AssetMap_InventoryPopupIndicator:JSON_Base
		{
			public ScreenVector2 Pos_Background;
			public string Asset_Background;

			public ScreenVector2 Pos_InventoryIcon;
			public bool ShowingNeedleGauge;
			public bool ShowingIcon;
			public bool ImmediateUpdate;

			public string Asset_Icon;
			public ScreenVector2 Pos_IconBackground;
			public string Asset_IconBackground;
            /// <summary>
            /// Colours are held as int lists, not as a colour type; their length and value range
            /// are not checked here.
            /// </summary>
            public List<int> Color_IconBackground;

            /// <summary>
            /// Written with the full name, but this is the same JSON_TextConfig type that the using
            /// static import lets other files name unqualified.
            /// </summary>
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Name;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Count;

			/// <summary>
			/// Nested ConfigData types of the TK2D NeedleGuage and ProgressBar classes, named
			/// through their classes even though the using static lines also import them.
			/// </summary>
			public NeedleGuage.ConfigData NeedleGuageConfig;
			public ProgressBar.ConfigData ProgressBarConfig;
			
			public float FadeInTime;
			public float FadeOutTime;
			public float HoldTimeAfterLastGood;
			public float ProgressSpeed;
			public float Time_IconBounce;
			public float DisplayMinimumRatio;
			public float DisplayMaximumRatio;

			public List<int> Color_MainProgress;
			public List<int> Color_LowerProgress;
		}

		public class JSON_OrderBoardInfo : JSON_Base
		{
			public string TextKey_OrderUnavailable_Details_Short;
			public string TextKey_OrderUnavailable_Details_Long;
			public string TextKey_OrderUnfillable_Details_Short;
			public string TextKey_OrderUnfillable_Details_Long;
			public string TextKey_OrderLocked;
			/// <summary>
			/// Two separate arrays; nothing here ties their lengths together.
			/// </summary>
			public string[] TextKeys_OrderRequesterNames;
			public string[] OrderRequesterImages;
		}

		public class AssetMap_OrderBoardDetails : JSON_Base
		{
			public string Button_Hurry_Normal;
			public string Button_Hurry_Pressed;
			public string Asset_OrderCheckmark;
			public ScreenVector2 Pos_OrderCheckmark;
		}
	}
}
