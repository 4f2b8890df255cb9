/*
 * Holds JSON-read layout, asset and timing settings for building context menus: hurry progress
 * colours, production views and queue, single-slot production, landmark restoring, upgrading and
 * social-help upgrading. Each class fills its public fields in Deserialize by reading named keys
 * from a SimpleJSON node. Each nested config is constructed and then given the matching child
 * node, so one call on an outer node fills the whole tree beneath it. A few keys are guarded as
 * optional, and a missing or null entry leaves that field at its default, while most keys are read
 * with no check. The two upgrade menus also pick a resource-cost grid layout by count from an
 * array of cost tiers.
 */
namespace RALREVAN.WB
{
	using System;
	using System.Collections.Generic;
	using RALREVAN.Util;
	using SimpleJSON;
	using JSON_ButtonWithCostConfig = RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig;
	using JSON_Menu_ScriptedPresentationConfig = RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig;
	using JSON_RectangleConfig = RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_RectangleConfig;
	using JSON_SpriteConfig = RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig;
	using JSON_TextConfig = RALREVAN.TK2D.RALREVANText.JSON_TextConfig;
	using ProgressBar = RALREVAN.TK2D.ProgressBar;
	using ScreenPositions_ResourceCostGrid = RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid;

	public partial class JSON_Menus_WB : JSON_BaseSimple
	{
		public partial class JSON_Context_Building_Hurry : JSON_BaseSimple
		{
			/// <summary>
			/// Three independent integer lists, one per key. Each list keeps the JSON element
			/// order, and its length equals that array's count, so an empty JSON array gives an
			/// empty list rather than null.
			/// </summary>
			public class JSON_ProgressColor : JSON_BaseSimple
			{
				public List<int> LandmarkColor;

				public List<int> ProductionColor;

				public List<int> PresourceColor;

				public JSON_ProgressColor()
				{
				}

				/// <summary>
				/// Each key is read as an array and every element is converted with AsInt. The
				/// three loops share nothing, so the lists may differ in length. For example, [255,
				/// 128, 0] under LandmarkColor becomes a three-element list in that same order.
				/// </summary>
				public override void Deserialize(JSONNode pNode)
				{
					JSONArray landmarkColors = pNode["LandmarkColor"].AsArray;
					// Capacity is taken from the array count so the list never grows while it is
					// being filled.
					LandmarkColor = new List<int>(landmarkColors.Count);
					for (int i = 0; i < landmarkColors.Count; i++)
					{
						LandmarkColor.Add(landmarkColors[i].AsInt);
					}
					JSONArray productionColors = pNode["ProductionColor"].AsArray;
					ProductionColor = new List<int>(productionColors.Count);
					for (int j = 0; j < productionColors.Count; j++)
					{
						ProductionColor.Add(productionColors[j].AsInt);
					}
					JSONArray presourceColors = pNode["PresourceColor"].AsArray;
					PresourceColor = new List<int>(presourceColors.Count);
					for (int k = 0; k < presourceColors.Count; k++)
					{
						PresourceColor.Add(presourceColors[k].AsInt);
					}
				}
			}
		}

		/// <summary>
		/// Groups a root scale, the context menu config, the building cycler config and one paged
		/// draggable view config. Deserialize fills all four.
		/// </summary>
		public class JSON_Context_Building_Production_Base : JSON_BaseSimple
		{
			public ScreenVector2 RootScale;

			public JSON_Menu_Context_Config MenuContextBuildingConfig;

			public JSON_BuildingCyclerConfig BuildingCyclerConfig;

			public JSON_View_Paged_DraggableEntries ViewConfig;

			public JSON_Context_Building_Production_Base()
			{
			}

			/// <summary>
			/// Every member is created fresh and then handed its own child node. The keys are not
			/// tested first, so each nested Deserialize receives whatever the indexer returns for
			/// an absent key.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				RootScale = new ScreenVector2(false);
				RootScale.Deserialize(pNode["RootScale"]);
				MenuContextBuildingConfig = new JSON_Menu_Context_Config();
				MenuContextBuildingConfig.Deserialize(pNode["MenuContextBuildingConfig"]);
				BuildingCyclerConfig = new JSON_BuildingCyclerConfig();
				BuildingCyclerConfig.Deserialize(pNode["BuildingCyclerConfig"]);
				ViewConfig = new JSON_View_Paged_DraggableEntries(false);
				ViewConfig.Deserialize(pNode["ViewConfig"]);
			}
		}

		/// <summary>
		/// Carries only the screen position of the queue root, read from the Pos_QueueRoot key.
		/// </summary>
		public class JSON_Context_Building_ProductionQueue : JSON_BaseSimple
		{
			public ScreenVector2 Pos_QueueRoot;

			public JSON_Context_Building_ProductionQueue()
			{
			}

			public override void Deserialize(JSONNode pNode)
			{
				Pos_QueueRoot = new ScreenVector2(false);
				Pos_QueueRoot.Deserialize(pNode["Pos_QueueRoot"]);
			}
		}

		/// <summary>
		/// Mixes required nested configs with entries the JSON may omit. These optional entries are
		/// the cross-out asset and its position, the free-asset position, Free_To_Rush, the free
		/// text style and its rotation.
		/// </summary>
		public class JSON_Context_Building_ProductionSingleSlot : JSON_BaseSimple
		{
			public bool ShouldShowBuildingCycler;

			public ScreenVector2 Pos_TimerTouchArea;

			public ScreenVector2 Size_TimerTouchArea;

			public JSON_ScreenPositions_WB.ScreenPositions_TimerBarView TimerBarViewConfig;

			public JSON_ButtonWithCostConfig ButtonWithCostConfig;

			public JSON_View_Paged_DraggableEntries ViewConfig_Production;

			public JSON_View_Paged_DraggableEntries ViewConfig_Collection;

			public string Asset_CrossOut;

			public ScreenVector2 Pos_CrossOut;

			public ScreenVector2 Pos_Free_Asset;

			public string Free_To_Rush;

			public JSON_TextConfig TextConfig_Free;

			public float Free_Text_Rotation;

			public JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig;

			public JSON_Context_Building_ProductionSingleSlot()
			{
			}

			/// <summary>
			/// Required entries come first and are read without checks. Each optional entry after
			/// them is compared against null and against the text "null" before it is read, so an
			/// absent or null-valued key leaves the field at its default.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				ShouldShowBuildingCycler = pNode["ShouldShowBuildingCycler"].AsBool;
				Pos_TimerTouchArea = new ScreenVector2(false);
				Pos_TimerTouchArea.Deserialize(pNode["Pos_TimerTouchArea"]);
				Size_TimerTouchArea = new ScreenVector2(false);
				Size_TimerTouchArea.Deserialize(pNode["Size_TimerTouchArea"]);
				TimerBarViewConfig = new JSON_ScreenPositions_WB.ScreenPositions_TimerBarView(false);
				TimerBarViewConfig.Deserialize(pNode["TimerBarViewConfig"]);
				ButtonWithCostConfig = new JSON_ButtonWithCostConfig(false);
				ButtonWithCostConfig.Deserialize(pNode["ButtonWithCostConfig"]);
				ViewConfig_Production = new JSON_View_Paged_DraggableEntries(false);
				ViewConfig_Production.Deserialize(pNode["ViewConfig_Production"]);
				ViewConfig_Collection = new JSON_View_Paged_DraggableEntries(false);
				ViewConfig_Collection.Deserialize(pNode["ViewConfig_Collection"]);
				// When the key is missing, Asset_CrossOut stays null, so code that draws the
				// cross-out has to cope with a null asset name.
				JSONNode crossOutNode = pNode["Asset_CrossOut"];
				if (crossOutNode != null && crossOutNode != "null")
				{
					Asset_CrossOut = crossOutNode.Value;
				}
				// The vector is constructed before the presence check, so after Deserialize
				// completes Pos_CrossOut is never null. It simply keeps its constructed state when
				// the key is missing.
				Pos_CrossOut = new ScreenVector2(false);
				JSONNode crossOutPosNode = pNode["Pos_CrossOut"];
				if (crossOutPosNode != null && crossOutPosNode != "null")
				{
					Pos_CrossOut.Deserialize(crossOutPosNode);
				}
				// Same pattern as Pos_CrossOut: the field is always allocated, and it is only
				// filled when the key is present.
				Pos_Free_Asset = new ScreenVector2(false);
				JSONNode freeAssetPosNode = pNode["Pos_Free_Asset"];
				if (freeAssetPosNode != null && freeAssetPosNode != "null")
				{
					Pos_Free_Asset.Deserialize(freeAssetPosNode);
				}
				// Stored as the node's raw text, and left null when the key is absent.
				JSONNode freeToRushNode = pNode["Free_To_Rush"];
				if (freeToRushNode != null && freeToRushNode != "null")
				{
					Free_To_Rush = freeToRushNode.Value;
				}
				// Read through the optional-object helper instead of the
				// construct-then-Deserialize pattern used by the other nested configs in this
				// method.
				TextConfig_Free = pNode.GetObject_Optional<JSON_TextConfig>("TextConfig_Free");
				// Without the key, Free_Text_Rotation keeps the float default of 0.
				JSONNode freeTextRotationNode = pNode["Free_Text_Rotation"];
				if (freeTextRotationNode != null && freeTextRotationNode != "null")
				{
					Free_Text_Rotation = freeTextRotationNode.AsFloat;
				}
				ScriptedPresentationConfig = new JSON_Menu_ScriptedPresentationConfig(false);
				ScriptedPresentationConfig.Deserialize(pNode["ScriptedPresentationConfig"]);
			}
		}

		/// <summary>
		/// Landmark restore menu layout: the context frame, a cost grid, a restore button position
		/// with normal and pressed sprite names, and a description text style with its text key.
		/// </summary>
		public class JSON_Context_Building_RestoreLandmark : JSON_BaseSimple
		{
			public JSON_Menu_Context_Config MenuContextBuildingConfig;

			public ScreenPositions_ResourceCostGrid ResourceGrid_Cost;

			public ScreenVector2 Pos_Button_Restore;

			public string Button_Restore_Normal;

			public string Button_Restore_Pressed;

			public JSON_TextConfig TextConfig_Description;

			public string TextKey_Description;

			public JSON_Context_Building_RestoreLandmark()
			{
			}

			/// <summary>
			/// Every key is read without a presence check. The button sprite names come through the
			/// explicit string conversion of the node, and the description key comes through
			/// GetString.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				MenuContextBuildingConfig = new JSON_Menu_Context_Config();
				MenuContextBuildingConfig.Deserialize(pNode["MenuContextBuildingConfig"]);
				ResourceGrid_Cost = new ScreenPositions_ResourceCostGrid(false);
				ResourceGrid_Cost.Deserialize(pNode["ResourceGrid_Cost"]);
				Pos_Button_Restore = new ScreenVector2(false);
				Pos_Button_Restore.Deserialize(pNode["Pos_Button_Restore"]);
				Button_Restore_Normal = (string)pNode["Button_Restore_Normal"];
				Button_Restore_Pressed = (string)pNode["Button_Restore_Pressed"];
				TextConfig_Description = new JSON_TextConfig(false);
				TextConfig_Description.Deserialize(pNode["TextConfig_Description"]);
				TextKey_Description = pNode.GetString("TextKey_Description");
			}
		}

		/// <summary>
		/// Upgrade menu config covering the title and level texts, sublevel and rent progress bars,
		/// resource generation texts, and the cost tiers. It also covers the upgrade, trash and
		/// rush buttons with their overlays, the checkmark sprites, the reward displays, and the
		/// scale, delay and duration values for button and bar animations.
		/// </summary>
		public class JSON_Context_Building_Upgrade : JSON_BaseSimple
		{
			/// <summary>
			/// One nine-grid sliced background: position, size, sprite name, optional borders, an
			/// integer colour list and an optional tk2d anchor.
			/// </summary>
			public class JSON_Context_Building_ExtraSlicedBackground : JSON_BaseSimple
			{
				public ScreenVector2 Pos_Background;

				public ScreenVector2 Size_Background;

				public string Asset_Background;

				public ScreenNineGridBorders Background_Borders;

				public List<int> Color_Background;

				public tk2dBaseSprite.Anchor Anchor;

				public JSON_Context_Building_ExtraSlicedBackground()
				{
				}

				/// <summary>
				/// Both vectors are created before either is filled. Borders go through the
				/// optional helper, while the colour array has no presence check and is copied
				/// element by element as integers.
				/// </summary>
				public override void Deserialize(JSONNode pNode)
				{
					Pos_Background = new ScreenVector2(false);
					Size_Background = new ScreenVector2(false);
					Pos_Background.Deserialize(pNode["Pos_Background"]);
					Size_Background.Deserialize(pNode["Size_Background"]);
					Background_Borders = pNode.GetObject_Optional<ScreenNineGridBorders>("Background_Borders");
					Asset_Background = pNode["Asset_Background"].Value;
					JSONArray backgroundColors = pNode["Color_Background"].AsArray;
					Color_Background = new List<int>(backgroundColors.Count);
					for (int i = 0; i < backgroundColors.Count; i++)
					{
						Color_Background.Add(backgroundColors[i].AsInt);
					}
					// If Anchor is absent or null, the field keeps default(tk2dBaseSprite.Anchor),
					// the value 0. Enum.Parse matches member names case-sensitively and throws
					// ArgumentException for text that names no member.
					JSONNode anchorNode = pNode["Anchor"];
					if (anchorNode != null && anchorNode != "null")
					{
						Anchor = (tk2dBaseSprite.Anchor)Enum.Parse(typeof(tk2dBaseSprite.Anchor), anchorNode.Value);
					}
				}
			}

			/// <summary>
			/// One cost tier: a count threshold paired with the resource grid layout chosen for
			/// counts above the previous tier's threshold.
			/// </summary>
			public class JSON_UpgradeCostConfig : JSON_BaseSimple
			{
				/// <summary>
				/// Compared with a strict greater-than in GetResourceGridConfigForCount. When there
				/// is more than one tier, the last tier's Count is never read there.
				/// </summary>
				public int Count;

				public ScreenPositions_ResourceCostGrid ResourceGrid;

				public JSON_UpgradeCostConfig()
				{
				}

				public override void Deserialize(JSONNode pNode)
				{
					Count = pNode["Count"].AsInt;
					ResourceGrid = new ScreenPositions_ResourceCostGrid(false);
					ResourceGrid.Deserialize(pNode["ResourceGrid"]);
				}
			}

			public JSON_Menu_Context_Config MenuContextBuildingConfig;

			public JSON_RectangleConfig RectangleConfig_TitleBackground;

			public ScreenVector2 Pos_Background;

			public JSON_TextConfig TextConfig_BuildingName;

			public JSON_TextConfig TextConfig_BuildingLevel;

			public ProgressBar.ConfigData SublevelProgressBar;

			public ProgressBar.ConfigData RentProgressBar;

			public ScreenVector2 Pos_LevelIcon;

			public string Asset_LevelIcon;

			public float RatioForLevelBar_0;

			public float RatioForLevelBar_Sublevel1;

			public ScreenVector2 Pos_ResourceGenerationIcon;

			public JSON_TextConfig TextConfig_ResourceGeneration_Amount;

			public JSON_TextConfig TextConfig_ResourceGeneration_Split;

			public JSON_TextConfig TextConfig_ResourceGeneration_Time;

			public string TextKey_ResourceGeneration_Split;

			public string TextKey_ResourceGenerationComplete;

			public JSON_BuildingCyclerConfig BuildingCyclerConfig;

			public ScreenVector2 Pos_Arrow;

			public string Asset_Arrow;

			public float Rent_StartingRatio;

			/// <summary>
			/// Filled in JSON order by Deserialize and never sorted, so the lookup in
			/// GetResourceGridConfigForCount depends on the order given in the data.
			/// </summary>
			public JSON_UpgradeCostConfig[] UpgradeCostConfigs;

			public ScreenVector2 Offset_ResourceCheckmark;

			public string Asset_ResourceCheckmark;

			public string Asset_ResourceCheckmark_SocialHelpRequested;

			public string Asset_ResourceCheckmark_SocialHelpReceived;

			public ScreenVector2 Size_Checkmark;

			public float SocialHelpRequestedBloop_Time;

			public float SocialHelpRequestedBloop_ParabolaX;

			public float SocialHelpRequestedBloop_ParabolaY;

			public ScreenVector2 Pos_Button_Upgrade;

			public string Button_Upgrade_Normal;

			public string Button_Upgrade_Pressed;

			public ScreenVector2 Pos_Overlay_Upgrade;

			public string Asset_Overlay_Upgrade;

			public float ScaleTime_UpgradeButton;

			public float MaxScale_UpgradeButton;

			public float MinScale_UpgradeButton;

			public float Delay_BetweenResourceDoobers;

			public float Delay_BuildingUpgradeAfterBuildingDoober;

			public float Delay_BeforeBarBeginsMovingAfterDooberBeginsFading;

			public float Duration_BarSubJumpMovement;

			public ScreenVector2 Pos_Button_Trash;

			public string Button_Trash_Normal;

			public string Button_Trash_Pressed;

			public ScreenVector2 Pos_Overlay_Trash;

			public string Asset_Overlay_Trash;

			public JSON_TextConfig TextConfig_NoOrder;

			public string[] TextKeys_NoOrder;

			public JSON_TextConfig TextConfig_UpgradeRequest;

			public string TextKey_UpgradeRequest;

			public JSON_TextConfig TextConfig_RequestTimer;

			public ScreenVector2 Pos_TimerIcon;

			public string Asset_TimerIcon;

			public ScreenVector2 Pos_Button_Rush;

			public string Button_Rush_Normal;

			public string Button_Rush_Pressed;

			public ScreenVector2 Pos_Overlay_Rush;

			public string Asset_Overlay_Rush;

			public ScreenVector2 Pos_Rush_Background;

			public ScreenVector2 Size_Rush_Background;

			public ScreenNineGridBorders Borders_Rush_Background;

			public tk2dBaseSprite.Anchor Anchor_Rush_Background;

			public string Asset_Rush_Background;

			public ScreenPositions_ResourceCostGrid ResourceGrid_RushCost;

			public JSON_Context_Building_ExtraSlicedBackground Trash_Background;

			public ScreenVector2 Pos_UpgradeCurrency;

			public JSON_TextConfig TextConfig_Reward_Currency;

			public ScreenVector2 Pos_UpgradeStar;

			public JSON_TextConfig TextConfig_Reward_XP;

			public JSON_RectangleConfig RectangleConfig_Separator;

			public JSON_Context_Building_Upgrade()
			{
			}

			/// <summary>
			/// Walks the tiers from the second-to-last down to the first, and stops at the first
			/// tier whose Count is below iCount, returning the grid of the tier after it. If no
			/// tier qualifies, the first grid is returned. With Counts 2, 4, 6: iCount 5 beats 4
			/// and gets the third grid, and iCount 3 gets the second. iCount 4 also gets the second
			/// because the test is strict, and iCount 1 falls through to the first.
			/// </summary>
			public ScreenPositions_ResourceCostGrid GetResourceGridConfigForCount(int iCount)
			{
				// With a single tier, that tier's grid is returned for any count, including zero
				// or negative counts.
				if (UpgradeCostConfigs.Length == 1)
				{
					return UpgradeCostConfigs[0].ResourceGrid;
				}
				// Starting at Length - 2 keeps index + 1 inside the array on the first comparison.
				for (int index = UpgradeCostConfigs.Length - 2; index >= 0; index--)
				{
					if (iCount > UpgradeCostConfigs[index].Count)
					{
						return UpgradeCostConfigs[index + 1].ResourceGrid;
					}
				}
				// Also reached when the array is empty, because the loop does not run. Indexing
				// element 0 then throws IndexOutOfRangeException.
				return UpgradeCostConfigs[0].ResourceGrid;
			}

			/// <summary>
			/// Keys are read in an order that differs from the field order; for example,
			/// RectangleConfig_TitleBackground and Rent_StartingRatio are read near the end. Each
			/// key is independent, so the order only decides which fields are already set if a
			/// nested read throws part way through.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				MenuContextBuildingConfig = new JSON_Menu_Context_Config();
				MenuContextBuildingConfig.Deserialize(pNode["MenuContextBuildingConfig"]);
				Pos_Background = new ScreenVector2(false);
				Pos_Background.Deserialize(pNode["Pos_Background"]);
				TextConfig_BuildingName = new JSON_TextConfig(false);
				TextConfig_BuildingName.Deserialize(pNode["TextConfig_BuildingName"]);
				TextConfig_BuildingLevel = new JSON_TextConfig(false);
				TextConfig_BuildingLevel.Deserialize(pNode["TextConfig_BuildingLevel"]);
				SublevelProgressBar = new ProgressBar.ConfigData(false);
				SublevelProgressBar.Deserialize(pNode["SublevelProgressBar"]);
				RentProgressBar = new ProgressBar.ConfigData(false);
				RentProgressBar.Deserialize(pNode["RentProgressBar"]);
				Pos_LevelIcon = new ScreenVector2(false);
				Pos_LevelIcon.Deserialize(pNode["Pos_LevelIcon"]);
				Asset_LevelIcon = (string)pNode["Asset_LevelIcon"];
				RatioForLevelBar_0 = pNode["RatioForLevelBar_0"].AsFloat;
				RatioForLevelBar_Sublevel1 = pNode["RatioForLevelBar_Sublevel1"].AsFloat;
				Pos_ResourceGenerationIcon = new ScreenVector2(false);
				Pos_ResourceGenerationIcon.Deserialize(pNode["Pos_ResourceGenerationIcon"]);
				TextConfig_ResourceGeneration_Amount = new JSON_TextConfig(false);
				TextConfig_ResourceGeneration_Amount.Deserialize(pNode["TextConfig_ResourceGeneration_Amount"]);
				TextConfig_ResourceGeneration_Split = new JSON_TextConfig(false);
				TextConfig_ResourceGeneration_Split.Deserialize(pNode["TextConfig_ResourceGeneration_Split"]);
				TextConfig_ResourceGeneration_Time = new JSON_TextConfig(false);
				TextConfig_ResourceGeneration_Time.Deserialize(pNode["TextConfig_ResourceGeneration_Time"]);
				TextKey_ResourceGeneration_Split = pNode.GetString("TextKey_ResourceGeneration_Split");
				TextKey_ResourceGenerationComplete = pNode.GetString("TextKey_ResourceGenerationComplete");
				BuildingCyclerConfig = new JSON_BuildingCyclerConfig();
				BuildingCyclerConfig.Deserialize(pNode["BuildingCyclerConfig"]);
				Pos_Arrow = new ScreenVector2(false);
				Pos_Arrow.Deserialize(pNode["Pos_Arrow"]);
				Asset_Arrow = pNode["Asset_Arrow"].Value;
				// Each array element becomes its own JSON_UpgradeCostConfig at the same index, so
				// the tier positions used by GetResourceGridConfigForCount match the element
				// positions in the JSON.
				JSONArray costConfigs = pNode["UpgradeCostConfigs"].AsArray;
				UpgradeCostConfigs = new JSON_UpgradeCostConfig[costConfigs.Count];
				for (int i = 0; i < costConfigs.Count; i++)
				{
					UpgradeCostConfigs[i] = new JSON_UpgradeCostConfig();
					UpgradeCostConfigs[i].Deserialize(costConfigs[i]);
				}
				Offset_ResourceCheckmark = new ScreenVector2(false);
				Offset_ResourceCheckmark.Deserialize(pNode["Offset_ResourceCheckmark"]);
				Asset_ResourceCheckmark = (string)pNode["Asset_ResourceCheckmark"];
				Asset_ResourceCheckmark_SocialHelpRequested = (string)pNode["Asset_ResourceCheckmark_SocialHelpRequested"];
				Asset_ResourceCheckmark_SocialHelpReceived = (string)pNode["Asset_ResourceCheckmark_SocialHelpReceived"];
				// Size_Checkmark, the social-help bloop values and TextKeys_NoOrder come through
				// the Util helpers, not through the construct-then-Deserialize pattern.
				Size_Checkmark = pNode.GetObject<ScreenVector2>("Size_Checkmark");
				SocialHelpRequestedBloop_Time = pNode.GetFloat("SocialHelpRequestedBloop_Time");
				SocialHelpRequestedBloop_ParabolaX = pNode.GetFloat("SocialHelpRequestedBloop_ParabolaX");
				SocialHelpRequestedBloop_ParabolaY = pNode.GetFloat("SocialHelpRequestedBloop_ParabolaY");
				Pos_Button_Upgrade = new ScreenVector2(false);
				Pos_Button_Upgrade.Deserialize(pNode["Pos_Button_Upgrade"]);
				Button_Upgrade_Normal = (string)pNode["Button_Upgrade_Normal"];
				Button_Upgrade_Pressed = (string)pNode["Button_Upgrade_Pressed"];
				Pos_Overlay_Upgrade = new ScreenVector2(false);
				Pos_Overlay_Upgrade.Deserialize(pNode["Pos_Overlay_Upgrade"]);
				Asset_Overlay_Upgrade = (string)pNode["Asset_Overlay_Upgrade"];
				ScaleTime_UpgradeButton = pNode["ScaleTime_UpgradeButton"].AsFloat;
				MaxScale_UpgradeButton = pNode["MaxScale_UpgradeButton"].AsFloat;
				MinScale_UpgradeButton = pNode["MinScale_UpgradeButton"].AsFloat;
				Delay_BetweenResourceDoobers = pNode["Delay_BetweenResourceDoobers"].AsFloat;
				Delay_BuildingUpgradeAfterBuildingDoober = pNode["Delay_BuildingUpgradeAfterBuildingDoober"].AsFloat;
				Delay_BeforeBarBeginsMovingAfterDooberBeginsFading = pNode["Delay_BeforeBarBeginsMovingAfterDooberBeginsFading"].AsFloat;
				Duration_BarSubJumpMovement = pNode["Duration_BarSubJumpMovement"].AsFloat;
				Pos_Button_Trash = new ScreenVector2(false);
				Pos_Button_Trash.Deserialize(pNode["Pos_Button_Trash"]);
				Button_Trash_Normal = (string)pNode["Button_Trash_Normal"];
				Button_Trash_Pressed = (string)pNode["Button_Trash_Pressed"];
				Pos_Overlay_Trash = new ScreenVector2(false);
				Pos_Overlay_Trash.Deserialize(pNode["Pos_Overlay_Trash"]);
				Asset_Overlay_Trash = (string)pNode["Asset_Overlay_Trash"];
				TextConfig_NoOrder = new JSON_TextConfig(false);
				TextConfig_NoOrder.Deserialize(pNode["TextConfig_NoOrder"]);
				TextKeys_NoOrder = pNode.GetStringArray("TextKeys_NoOrder");
				TextConfig_UpgradeRequest = new JSON_TextConfig(false);
				TextConfig_UpgradeRequest.Deserialize(pNode["TextConfig_UpgradeRequest"]);
				TextKey_UpgradeRequest = (string)pNode["TextKey_UpgradeRequest"];
				TextConfig_RequestTimer = new JSON_TextConfig(false);
				TextConfig_RequestTimer.Deserialize(pNode["TextConfig_RequestTimer"]);
				Pos_TimerIcon = new ScreenVector2(false);
				Pos_TimerIcon.Deserialize(pNode["Pos_TimerIcon"]);
				Asset_TimerIcon = (string)pNode["Asset_TimerIcon"];
				Pos_Button_Rush = new ScreenVector2(false);
				Pos_Button_Rush.Deserialize(pNode["Pos_Button_Rush"]);
				Button_Rush_Normal = (string)pNode["Button_Rush_Normal"];
				Button_Rush_Pressed = (string)pNode["Button_Rush_Pressed"];
				Pos_Overlay_Rush = new ScreenVector2(false);
				Pos_Overlay_Rush.Deserialize(pNode["Pos_Overlay_Rush"]);
				Asset_Overlay_Rush = (string)pNode["Asset_Overlay_Rush"];
				Pos_Rush_Background = new ScreenVector2(false);
				Pos_Rush_Background.Deserialize(pNode["Pos_Rush_Background"]);
				Size_Rush_Background = new ScreenVector2(false);
				Size_Rush_Background.Deserialize(pNode["Size_Rush_Background"]);
				Borders_Rush_Background = pNode.GetObject_Optional<ScreenNineGridBorders>("Borders_Rush_Background");
				// Uses the same guard as the sliced background's anchor. An absent or null key
				// keeps the default anchor, and an unknown name makes Enum.Parse throw.
				JSONNode anchorNode = pNode["Anchor_Rush_Background"];
				if (anchorNode != null && anchorNode != "null")
				{
					Anchor_Rush_Background = (tk2dBaseSprite.Anchor)Enum.Parse(typeof(tk2dBaseSprite.Anchor), anchorNode.Value);
				}
				Asset_Rush_Background = (string)pNode["Asset_Rush_Background"];
				ResourceGrid_RushCost = new ScreenPositions_ResourceCostGrid(false);
				ResourceGrid_RushCost.Deserialize(pNode["ResourceGrid_RushCost"]);
				RectangleConfig_TitleBackground = new JSON_RectangleConfig(false);
				RectangleConfig_TitleBackground.Deserialize(pNode["RectangleConfig_TitleBackground"]);
				// Always constructed. Its Deserialize reads the colour array and both vectors with
				// no presence check, so only its borders and anchor are optional in that entry.
				Trash_Background = new JSON_Context_Building_ExtraSlicedBackground();
				Trash_Background.Deserialize(pNode["Trash_Background"]);
				Pos_UpgradeCurrency = new ScreenVector2(false);
				Pos_UpgradeCurrency.Deserialize(pNode["Pos_UpgradeCurrency"]);
				// Both reward text styles are optional. The other text configs in this method are
				// always constructed and filled.
				TextConfig_Reward_Currency = pNode.GetObject_Optional<JSON_TextConfig>("TextConfig_Reward_Currency");
				Pos_UpgradeStar = new ScreenVector2(false);
				Pos_UpgradeStar.Deserialize(pNode["Pos_UpgradeStar"]);
				TextConfig_Reward_XP = pNode.GetObject_Optional<JSON_TextConfig>("TextConfig_Reward_XP");
				RectangleConfig_Separator = new JSON_RectangleConfig(false);
				RectangleConfig_Separator.Deserialize(pNode["RectangleConfig_Separator"]);
				Rent_StartingRatio = pNode["Rent_StartingRatio"].AsFloat;
			}
		}

		public partial class JSON_Context_Building_SocialHelp_Upgrade : JSON_BaseSimple
		{
			public JSON_Menu_Context_Config MenuContextBuildingConfig;

			public JSON_RectangleConfig RectangleConfig_TitleBackground;

			public ScreenVector2 Pos_Background;

			public JSON_TextConfig TextConfig_BuildingName;

			public JSON_TextConfig TextConfig_Help;

			public JSON_SpriteConfig SpriteConfig_HelpRequested;

			public JSON_BuildingCyclerConfig BuildingCyclerConfig;

			public ScreenVector2 Pos_Arrow;

			public string Asset_Arrow;

			/// <summary>
			/// Read by GetResourceGridConfigForCount below, using the same tier rules as the
			/// upgrade menu's cost tiers.
			/// </summary>
			public JSON_UpgradeCostConfig[] UpgradeCostConfigs;

			public ScreenVector2 Offset_ResourceCheckmark;

			public string Asset_ResourceCheckmark;

			public ScreenVector2 Size_Checkmark;

			public ScreenVector2 Pos_Button_Upgrade;

			public string Button_Upgrade_Normal;

			public string Button_Upgrade_Pressed;

			public ScreenVector2 Pos_Overlay_Upgrade;

			public string Asset_Overlay_Upgrade;

			public float ScaleTime_UpgradeButton;

			public float MaxScale_UpgradeButton;

			public float MinScale_UpgradeButton;

			public float Delay_BetweenResourceDoobers;

			public float Delay_BuildingUpgradeAfterBuildingDoober;

			public JSON_RectangleConfig RectangleConfig_Separator;

			public JSON_Context_Building_SocialHelp_Upgrade()
			{
			}

			/// <summary>
			/// Same lookup as in JSON_Context_Building_Upgrade. With two tiers whose Counts are 3
			/// and 8, iCount 9 or 4 returns the second grid, and iCount 3 returns the first. The
			/// second tier's 8 is never compared.
			/// </summary>
			public ScreenPositions_ResourceCostGrid GetResourceGridConfigForCount(int iCount)
			{
				if (UpgradeCostConfigs.Length == 1)
				{
					return UpgradeCostConfigs[0].ResourceGrid;
				}
				for (int index = UpgradeCostConfigs.Length - 2; index >= 0; index--)
				{
					if (iCount > UpgradeCostConfigs[index].Count)
					{
						return UpgradeCostConfigs[index + 1].ResourceGrid;
					}
				}
				// An empty array reaches this line too, and indexing element 0 then throws
				// IndexOutOfRangeException.
				return UpgradeCostConfigs[0].ResourceGrid;
			}
		}
	}
}
