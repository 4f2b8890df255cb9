/*
 * Holds screen layout data for the world grid, a timer bar view, tutorial arrow contexts and
 * resource order boards. Most nested classes derive from JSON_Base and declare only fields, with
 * no Deserialize in this file. The progress bar and timer bar view classes derive from
 * JSON_BaseSimple and read themselves field by field. ScreenPositions_TimerBarView.Deserialize
 * creates its JSON_TimerBarView_ProgressBar with a false argument and has it read its own child
 * node, and that class fills a ProgressBar.ConfigData the same way. Tutorial and order-board
 * settings are reached through string-keyed dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using RALREVAN.Util;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANText;

namespace RALREVAN.WB
{
	public class JSON_ScreenPositions_WB : JSON_Base
	{
		public ScreenVector2 WorldScaleFactor;
		public ScreenPositions_World World;
		public ScreenPositions_TimerBarView TimerBarView;
		public ScreenPositions_Tutorial Tutorial;
		public ScreenPositions_ResourceOrderBoards ResourceOrderBoards;

		//============================
		public class ScreenPositions_World : JSON_Base
		{
			/// <summary>
			/// SpacingX_GridBlock and SpacingY_GridBlock are each full ScreenVector2 values, not
			/// single numbers.
			/// </summary>
			public ScreenVector2 Pos_Origin;
			public ScreenVector2 SpacingX_GridBlock;
			public ScreenVector2 SpacingY_GridBlock;
		}
			
		public class JSON_TimerBarView_ProgressBar : JSON_BaseSimple
		{
			public RALREVAN.TK2D.ProgressBar.ConfigData   ProgressBarConfig;
			public float RatioForProgressBar_0;

			public JSON_TimerBarView_ProgressBar()
			{
			}

			/// <summary>
			/// Passes callBasePost on to the JSON_BaseSimple constructor. The timer bar view
			/// constructs this class with false and then calls Deserialize itself.
			/// </summary>
			public JSON_TimerBarView_ProgressBar(bool callBasePost) : base(callBasePost)
			{
			}

			//-------------------------------
			public override void Deserialize(JSONNode pNode)
			{
				ProgressBarConfig = new RALREVAN.TK2D.ProgressBar.ConfigData(false);
				ProgressBarConfig.Deserialize(pNode["ProgressBarConfig"]);
				// SimpleJSON's AsFloat gives 0 for a missing or non-numeric value, so an absent
				// key sets the ratio to 0.
				RatioForProgressBar_0 = pNode["RatioForProgressBar_0"].AsFloat;
			}
		}

		public class ScreenPositions_TimerBarView : JSON_BaseSimple
		{
			public JSON_TimerBarView_ProgressBar ProgressBar;
			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig   TextConfig_TimerText;

			public string   Asset_TimerTextBackground;
			public ScreenVector2 Pos_TimerTextBackground;
			public ScreenVector2 Size_TimerTextBackground;

			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;

			public string   Asset_Icon_Front;
			public string   Asset_Icon_Back;
			public ScreenVector2 Pos_Icon_Front;
			public ScreenVector2 Pos_Icon_Back;

			public ScreenPositions_TimerBarView()
			{
			}

			public ScreenPositions_TimerBarView(bool callBasePost) : base(callBasePost)
			{
			}

			//-------------------------------
			public override void Deserialize(JSONNode pNode)
			{
				// The progress bar and the ScreenVector2 fields are replaced by new instances on
				// every call, each filled from the child node with the field's own name.
				ProgressBar = new JSON_TimerBarView_ProgressBar(false);
				ProgressBar.Deserialize(pNode["ProgressBar"]);
				TextConfig_TimerText = Extensions_SimpleJSON.GetObject<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>(pNode, "TextConfig_TimerText");
				Asset_TimerTextBackground = pNode["Asset_TimerTextBackground"].Value;
				Pos_TimerTextBackground = new ScreenVector2(false);
				Pos_TimerTextBackground.Deserialize(pNode["Pos_TimerTextBackground"]);
				Size_TimerTextBackground = new ScreenVector2(false);
				Size_TimerTextBackground.Deserialize(pNode["Size_TimerTextBackground"]);
				TextConfig_Title = Extensions_SimpleJSON.GetObject<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>(pNode, "TextConfig_Title");
				// The icon assets are assigned only when the node compares unequal to both null
				// and the text "null". Otherwise the field keeps its previous value, which is null
				// on a fresh instance.
				var localNode = pNode["Asset_Icon_Front"];
				if(localNode != null && localNode != "null")
				{
					Asset_Icon_Front = localNode.Value;
				}
				localNode = pNode["Asset_Icon_Back"];
				if(localNode != null && localNode != "null")
				{
					Asset_Icon_Back = localNode.Value;
				}
				// The icon positions are always created and read, even when the matching asset was
				// skipped above.
				Pos_Icon_Front = new ScreenVector2(false);
				Pos_Icon_Front.Deserialize(pNode["Pos_Icon_Front"]);
				Pos_Icon_Back = new ScreenVector2(false);
				Pos_Icon_Back.Deserialize(pNode["Pos_Icon_Back"]);
			}
		} // ScreenPositions_TimerBarView

		//============================
		public class ScreenPositions_Tutorial : JSON_Base
		{
			/// <summary>
			/// Keyed by a context string. Each entry holds an arrow location and the upper-left and
			/// lower-right corners of a touch hole.
			/// </summary>
			public Dictionary<string, ScreenPositions_Tutorial_Context> Arrow_LocationContexts;

			//==========================
			public class ScreenPositions_Tutorial_Context : JSON_Base
			{
				public ScreenVector2 ArrowLocation;
				public ScreenVector2 TouchHole_UpperLeft;
				public ScreenVector2 TouchHole_LowerRight;
			} // ScreenPositions_Tutorial_Context

		} // ScreenPositions_Tutorial

		//============================
		public class ScreenPositions_ResourceOrderBoards : JSON_Base
		{
			/// <summary>
			/// Both dictionaries are keyed by strings. This one maps each string to another string,
			/// and PositioningContexts holds one board layout per key.
			/// </summary>
			public Dictionary<string, string> OrderBoardContextToPositioningContext;
			public Dictionary<string, ScreenPositions_ResourceOrderBoard> PositioningContexts;

			//==========================
			public class ScreenPositions_ResourceOrderBoard : JSON_Base
			{
				/// <summary>
				/// NumColumns and NumRows are plain ints, and this class does not check their
				/// range.
				/// </summary>
				public int NumColumns;
				public int NumRows;

				public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
				public string TextKey_Title;
				public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_OrderStatusTitle;
				public string TextKey_OrderStatusTitle;

				public ScreenVector2 Pos_FirstResourceOrder;
				public ScreenVector2 Spacing_ResourceOrders;

				public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_OrderBackground;
				public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_TrashedOrderBackground;
				public string   Asset_SelectedBackground;
				public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig SpriteConfig_LargeTimer;
				public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig SpriteConfig_ReadyIcon;

				public class ScreenPositions_ResourceOrderBoard_ResourceOrder : JSON_Base
				{
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig   TextConfig_OrderTitle;
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig   TextConfig_RequesterTitle;
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig   TextConfig_Unavailable;

					/// <summary>
					/// A string array of text keys, unlike the single TextKey_ strings on the board
					/// itself.
					/// </summary>
					public string[] TextKeys_OrderTitles;
				}

				public class ScreenPositions_ResourceOrderBoard_ResourceOrderDetails : JSON_Base
				{
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_RequesterTitle;
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_RequesterTitleTrashed;
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Unavailable;
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Timer;
					public ScreenVector2 Pos_Image_OrderRequester;
					public ScreenVector2 Pos_Image_ResourceCost_Background;

					/// <summary>
					/// The normal and trashed variants are kept as separate sliced sprite configs,
					/// just as the requester title has separate normal and trashed text configs
					/// above.
					/// </summary>
					public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_CostBackground;
					public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_CostBackgroundTrashed;
					public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_HurryBackground;
					public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_HurryCostBackground;

					public ScreenVector2 Pos_Button_Hurry;
					public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Trash;
					public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Confirm;
					public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig_HurryRush;
					public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig_TrashRush;
				}

				/// <summary>
				/// The per-order and order-details settings are nested instances, with Pos_Details
				/// as a separate position alongside them.
				/// </summary>
				public ScreenPositions_ResourceOrderBoard_ResourceOrder ResourceOrder;
				public ScreenVector2   Pos_Details;
				public ScreenPositions_ResourceOrderBoard_ResourceOrderDetails ResourceOrderDetails;
			}
		} // ScreenPositions_ResourceOrderBoards
	} // JSON_ScreenPositions_WB
} // RALREVAN.WB
