/*
 * Reads JSON configuration nodes into layout objects for several menus: the HUD experience bar,
 * the achievements list, the change-name dialog, the building storage context menu and the
 * level-up menu's fields. Each Deserialize looks up keys by name on the node it is given. Most
 * keys are read by building a nested config object with a false argument and then handing it the
 * matching child node, so each nested type parses its own part of the tree. Plain strings and
 * floats come straight from the node through SimpleJSON's conversions. A few optional keys sit
 * behind a null and "null" guard, and when the guard fails the field is not assigned at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SimpleJSON;
using RALREVAN.Util;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANText;
using RALREVAN.WB;


/*
 * 
 * Menu related JSON configs specific to WoodButcher
 * 
 */
namespace RALREVAN.WB
{
    public partial class JSON_Menus_WB : JSON_BaseSimple
    {
        #region HUD
        public partial class JSON_HUD : JSON_BaseSimple
        {
            /*
             * 
             * 
             * 
             *                                       HUD
             * 
             * 
             * 
            */

            public override void Deserialize(JSONNode pNode)
            {
                // Every call builds a fresh ScreenVector2 and assigns it before filling it, so
                // calling Deserialize again replaces the earlier position object rather than
                // merging new values into it.
                Pos_Bounds = new ScreenVector2(false);
                Pos_Bounds.Deserialize(pNode["Pos_Bounds"]);

                Size_Bounds = new ScreenVector2(false);
                Size_Bounds.Deserialize(pNode["Size_Bounds"]);

                Offset_Icon_UserLevel = new ScreenVector2(false);
                Offset_Icon_UserLevel.Deserialize(pNode["Offset_Icon_UserLevel"]);
                
                // These four text configs use the optional getter with null as the fallback,
                // unlike the ScreenVector2 and ScreenFloat fields above, which are always built
                // whether or not their key exists.
                TextConfig_XPRatio = pNode.GetObject_Optional<JSON_TextConfig>("TextConfig_XPRatio", null);
                TextConfig_UserLevel = pNode.GetObject_Optional<JSON_TextConfig>("TextConfig_UserLevel", null);
                TextConfig_CurrentXP = pNode.GetObject_Optional<JSON_TextConfig>("TextConfig_CurrentXP", null);
                TextConfig_XPRemaining = pNode.GetObject_Optional<JSON_TextConfig>("TextConfig_XPRemaining", null);
                
                Pos_LevelBar = new ScreenVector2(false);
                Pos_LevelBar.Deserialize(pNode["Pos_LevelBar"]);

                // The left and right extra widths for the background and for the bar are four
                // independent ScreenFloat values, each read from its own key, so one side can be
                // set without touching the other.
                ExtraWidth_Background_Left = new ScreenFloat(false);
                ExtraWidth_Background_Left.Deserialize(pNode["ExtraWidth_Background_Left"]);
                ExtraWidth_Background_Right = new ScreenFloat(false);
                ExtraWidth_Background_Right.Deserialize(pNode["ExtraWidth_Background_Right"]);
                ExtraWidth_Bar_Left = new ScreenFloat(false);
                ExtraWidth_Bar_Left.Deserialize(pNode["ExtraWidth_Bar_Left"]);
                ExtraWidth_Bar_Right = new ScreenFloat(false);
                ExtraWidth_Bar_Right.Deserialize(pNode["ExtraWidth_Bar_Right"]);

                XPProgressBar = new ProgressBar.ConfigData(false);
                XPProgressBar.Deserialize(pNode["XPProgressBar"]);

                // Assigning the node to a string uses SimpleJSON's implicit conversion, so
                // UserLevelBackplate receives the node's text value.
                UserLevelBackplate = pNode["UserLevelBackplate"];

                // These three timing values are read with AsFloat, which in SimpleJSON gives 0 for
                // a key that is not present, so a missing entry turns into a zero rather than an
                // error.
                ResourceUpdate_XP_MinAmountForMaxTime = pNode["ResourceUpdate_XP_MinAmountForMaxTime"].AsFloat;
                ResourceUpdate_XP_MinTime = pNode["ResourceUpdate_XP_MinTime"].AsFloat;
                ResourceUpdate_XP_MaxTime = pNode["ResourceUpdate_XP_MaxTime"].AsFloat;

                // The two ratios are stored exactly as given, with no clamping or ordering check
                // between the 0XP value and the 1XP value.
                RatioForXPBar_0XP = pNode["RatioForXPBar_0XP"].AsFloat;
                RatioForXPBar_1XP = pNode["RatioForXPBar_1XP"].AsFloat;

                // The guard makes this assignment conditional: when the node fails either check,
                // ExpandBasedOnCurrentXP keeps whatever value it held before this call.
                JSONNode node = pNode["ExpandBasedOnCurrentXP"];
                if (node != null && node != "null")
                    ExpandBasedOnCurrentXP = node.AsBool;
                // The same node variable is reused for a second key. MinBarWidth is constructed
                // only inside the guard, so on a new instance with no such key it stays null.
                node = pNode["MinBarWidth"];
                if(node != null && node != "null")
                {
                    MinBarWidth = new ScreenFloat(false);
                    MinBarWidth.Deserialize(node);
                }
                Time_Pulse = pNode["Time_Pulse"].AsFloat;
                // Only the curve's name is read here, as the node's string Value, and the
                // animation curve is not built at this point.
                AnimationCurve_Pulse = pNode["AnimationCurve_Pulse"].Value;

                // This is the last HUD value read and, like the other timing fields, it falls back
                // to SimpleJSON's numeric default when the key is absent.
                Time_BetweenXPCounting_SFX = pNode["Time_BetweenXPCounting_SFX"].AsFloat;
            }
        }
        #endregion

        #region Player Achievements
        /// <summary>
        /// Holds the layout of the achievements menu: its frame, close and GameCenter buttons,
        /// title, scrolling list, per-entry visuals, step icons, reward grid and collect button. A
        /// single Deserialize call fills every field.
        /// </summary>
        public class JSON_Achievements : JSON_BaseSimple
        {
            /*
             * 
             * 
             * 
             *                                       Achievements
             * 
             * 
             * 
            */
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            /// <summary>
            /// The close button has separate normal and pressed sprite names, with its icon placed
            /// and scaled on its own through the fields below.
            /// </summary>
            public string Close_Button_Asset;
            public string Close_Button_Asset_Pressed;
            public ScreenVector2 Close_Button_Pos;
            public string Close_Icon_Asset;
            public float Close_Icon_Asset_Scale;
            public ScreenVector2 Close_Icon_Pos;
            /// <summary>
            /// The GameCenter button follows the same normal, pressed and position pattern as the
            /// close button.
            /// </summary>
            public string GameCenter_Button_Asset;
            public string GameCenter_Button_Asset_Pressed;
            public ScreenVector2 GameCenter_Button_Pos;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig Title_Background;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title_Progress;
            public string Menu_Icon_Asset;
            public ScreenVector2 Menu_Icon_Pos;
            /// <summary>
            /// This flag is read through ScreenBool's own Deserialize, not with AsBool the way the
            /// HUD reads ExpandBasedOnCurrentXP.
            /// </summary>
            public ScreenBool UseMenu_Icon;

            public JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig;

            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig Entry_Background;
            
            public ProgressBar.ConfigData CompletionProgressBar;

            /// <summary>
            /// Always exactly four integers after Deserialize, filled in array order from the JSON.
            /// </summary>
            public int[] CompletionProgress_Color;
            /// <summary>
            /// The two progress-bar ratios are plain floats that are read independently of each
            /// other.
            /// </summary>
            public float RatioForProgressBar_0;
            public float RatioForProgressBar_1;

            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Name;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Description;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Progress;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_RewardsLabel;
            public string Achievement_Icon_Asset;
            public ScreenVector2 Achievement_Icon_Pos;

            /// <summary>
            /// Describes one achievement step icon: a sprite name for the incomplete state and one
            /// for the complete state, plus the icon's position and scale. Deserialize reads all
            /// four keys without any guard.
            /// </summary>
            public class JSON_AchievementStep : JSON_BaseSimple
            {
                public string Asset_Incomplete;
                public string Asset_Complete;
                public ScreenVector2 Pos_Icon;
                public float Scale;

                public override void Deserialize(JSONNode pNode)
                {
                    Asset_Incomplete = pNode["Asset_Incomplete"];
                    Asset_Complete = pNode["Asset_Complete"];
                    Pos_Icon = new ScreenVector2(false);
                    Pos_Icon.Deserialize(pNode["Pos_Icon"]);
                    Scale = pNode["Scale"].AsFloat;
                }
            }
            /// <summary>
            /// Built only when the AchievementSteps key passes the null check in Deserialize. On a
            /// fresh instance with no such key it stays null, so an empty list and a missing list
            /// are different states.
            /// </summary>
            public List<JSON_AchievementStep> AchievementSteps;

            public ScreenVector2 Pos_DooberStart;

            /// <summary>
            /// The reward grid is built with the parameterless constructor, unlike the grids in the
            /// storage menu, which pass false.
            /// </summary>
            public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Reward;

            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Collect;
            public ScreenNineGridBorders Border_Collect;
            public ScreenVector2 Size_Collect;
            /// <summary>
            /// This anchor is parsed from a string name in Deserialize.
            /// </summary>
            public tk2dBaseSprite.Anchor Anchor_Collect;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Collect;

            public JSON_Achievements() { }

            /// <summary>
            /// Unlike the HUD, this reader has only one guarded key, AchievementSteps. The text
            /// configs go through GetObject rather than the optional getter, and the collect anchor
            /// is parsed without a guard.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig(false);
                MenuConfig.Deserialize(pNode["MenuConfig"]);
                Close_Button_Asset = pNode["Close_Button_Asset"];
                Close_Button_Asset_Pressed = pNode["Close_Button_Asset_Pressed"];
                Close_Button_Pos = new ScreenVector2(false);
                Close_Button_Pos.Deserialize(pNode["Close_Button_Pos"]);
                Close_Icon_Asset = pNode["Close_Icon_Asset"];
                Close_Icon_Asset_Scale = pNode["Close_Icon_Asset_Scale"].AsFloat;
                Close_Icon_Pos = new ScreenVector2(false);
                Close_Icon_Pos.Deserialize(pNode["Close_Icon_Pos"]);

                GameCenter_Button_Asset = pNode["GameCenter_Button_Asset"];
                GameCenter_Button_Asset_Pressed = pNode["GameCenter_Button_Asset_Pressed"];
                GameCenter_Button_Pos = new ScreenVector2(false);
                GameCenter_Button_Pos.Deserialize(pNode["GameCenter_Button_Pos"]);
                
                Title_Background = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig(false);
                Title_Background.Deserialize(pNode["Title_Background"]);

                TextConfig_Title = pNode.GetObject<JSON_TextConfig>("TextConfig_Title");
                TextConfig_Title_Progress = pNode.GetObject<JSON_TextConfig>("TextConfig_Title_Progress");
                Menu_Icon_Asset = pNode["Menu_Icon_Asset"];
                Menu_Icon_Pos = new ScreenVector2(false);
                Menu_Icon_Pos.Deserialize(pNode["Menu_Icon_Pos"]);

                UseMenu_Icon = new ScreenBool(false);
                UseMenu_Icon.Deserialize(pNode["UseMenu_Icon"]);

                ScrollableMenuConfig = new JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig(false);
                ScrollableMenuConfig.Deserialize(pNode["ScrollableMenuConfig"]);

                Entry_Background = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig(false);
                Entry_Background.Deserialize(pNode["Entry_Background"]);

                CompletionProgressBar = new ProgressBar.ConfigData(false);
                CompletionProgressBar.Deserialize(pNode["CompletionProgressBar"]);

                // A worked example: the array [255, 128, 0, 255] fills indices 0, 1, 2 and 3 in
                // that order. Any entries after the fourth are never read because the loop bound
                // is fixed at 4.
                JSONArray colorArray = pNode["CompletionProgress_Color"].AsArray;
                CompletionProgress_Color = new int[4];
                for (int n = 0; n < 4; ++n)
                {
                    CompletionProgress_Color[n] = colorArray[n].AsInt;
                }

                RatioForProgressBar_0 = pNode["RatioForProgressBar_0"].AsFloat;
                RatioForProgressBar_1 = pNode["RatioForProgressBar_1"].AsFloat;

                TextConfig_Name = pNode.GetObject<JSON_TextConfig>("TextConfig_Name");
                TextConfig_Description = pNode.GetObject<JSON_TextConfig>("TextConfig_Description");
                TextConfig_Progress = pNode.GetObject<JSON_TextConfig>("TextConfig_Progress");
                TextConfig_RewardsLabel = pNode.GetObject<JSON_TextConfig>("TextConfig_RewardsLabel");

                // The steps array is read only when its node passes both checks, and otherwise
                // AchievementSteps is left untouched.
                JSONNode stepsNode = pNode["AchievementSteps"];
                if (stepsNode != null && stepsNode != "null")
                {
                    JSONArray stepsArray = stepsNode.AsArray;
                    // The list is sized to the array count in advance. Steps are appended in JSON
                    // order, so list index n holds the nth JSON entry.
                    AchievementSteps = new List<JSON_AchievementStep>(stepsArray.Count);
                    foreach (JSONNode stepNode in stepsArray)
                    {
                        // Each step gets its own new instance, so no step shares state with
                        // another.
                        JSON_AchievementStep newStep = new JSON_AchievementStep();
                        newStep.Deserialize(stepNode);
                        AchievementSteps.Add(newStep);
                    }
                }

                Achievement_Icon_Asset = pNode["Achievement_Icon_Asset"];
                Achievement_Icon_Pos = new ScreenVector2(false);
                Achievement_Icon_Pos.Deserialize(pNode["Achievement_Icon_Pos"]);

                Pos_DooberStart = new ScreenVector2(false);
                Pos_DooberStart.Deserialize(pNode["Pos_DooberStart"]);

                // The doober start point and the reward grid are read after the steps, but nothing
                // here depends on that order.
                ResourceGrid_Reward = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                ResourceGrid_Reward.Deserialize(pNode["ResourceGrid_Reward"]);

                ButtonConfig_Collect = new JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
                ButtonConfig_Collect.Deserialize(pNode["ButtonConfig_Collect"]);
                Border_Collect = new ScreenNineGridBorders(false);
                Border_Collect.Deserialize(pNode["Border_Collect"]);
                Size_Collect = new ScreenVector2(false);
                Size_Collect.Deserialize(pNode["Size_Collect"]);
                // Enum.Parse needs the string to name a tk2dBaseSprite.Anchor member, matched
                // case-sensitively. Any other value throws, which would leave TextConfig_Collect
                // on the next line unassigned.
                Anchor_Collect = (tk2dBaseSprite.Anchor)Enum.Parse(typeof(tk2dBaseSprite.Anchor), pNode["Anchor_Collect"].Value);
                TextConfig_Collect = pNode.GetObject<JSON_TextConfig>("TextConfig_Collect");
            }
        }
        #endregion Player Achievements

        #region Change User Name
        /// <summary>
        /// Holds the layout of the change-name dialog: its frame, title, text box sprite, the
        /// confirm, back and erase buttons, the validating and failed messages with their text
        /// keys, and the input box settings.
        /// </summary>
        public class JSON_ChangeName : JSON_BaseSimple
        {
            /*
             * 
             * 
             * 
             *                                       Change User NameMenu
             * 
             * 
             * 
            */
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;


            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
            /// <summary>
            /// The title's text key is kept apart from its text style, so the style and the wording
            /// can be changed independently.
            /// </summary>
            public string TextKey_Title;
            
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_TitleBackground;

            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_TextBox;

            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Confirm;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Back;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Erase;

            /// <summary>
            /// The validating and failed messages each pair a display style here with a text key
            /// declared below.
            /// </summary>
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig NameValidatingDisplay;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig NameFailedDisplay;

            public string TextKey_NameValidating;
            public string TextKey_NameFailed;

            public RALREVAN.TK2D.TextInputBox.JSON_TextInputBoxConfig TextInputBoxConfig;

            public JSON_ChangeName() { }

            public override void Deserialize(JSONNode pNode)
            {
                MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig(false);
                MenuConfig.Deserialize(pNode["MenuConfig"]);

                // Text configs here are built with a new object plus Deserialize, while the
                // achievements reader gets its text configs through GetObject.
                TextConfig_Title = new JSON_TextConfig(false);
                TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
                // The title key is read with GetString, while the two message keys further down
                // use the implicit string conversion.
                TextKey_Title = pNode.GetString("TextKey_Title");

                SpriteConfig_TitleBackground = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig(false);
                SpriteConfig_TitleBackground.Deserialize(pNode["SpriteConfig_TitleBackground"]);

                SpriteConfig_TextBox = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig(false);
                SpriteConfig_TextBox.Deserialize(pNode["SpriteConfig_TextBox"]);

                ButtonConfig_Confirm = new JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
                ButtonConfig_Confirm.Deserialize(pNode["ButtonConfig_Confirm"]);
                ButtonConfig_Back = new JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
                ButtonConfig_Back.Deserialize(pNode["ButtonConfig_Back"]);
                ButtonConfig_Erase = new JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
                ButtonConfig_Erase.Deserialize(pNode["ButtonConfig_Erase"]);

                NameValidatingDisplay = new JSON_TextConfig(false);
                NameValidatingDisplay.Deserialize(pNode["NameValidatingDisplay"]);

                NameFailedDisplay = new JSON_TextConfig(false);
                NameFailedDisplay.Deserialize(pNode["NameFailedDisplay"]);

                TextKey_NameValidating = pNode["TextKey_NameValidating"];
                TextKey_NameFailed = pNode["TextKey_NameFailed"];

                // The input box config is read last through the generic GetObject, typed to
                // TextInputBox's own config class.
                TextInputBoxConfig = pNode.GetObject<RALREVAN.TK2D.TextInputBox.JSON_TextInputBoxConfig>("TextInputBoxConfig");
                
            }
        }
        #endregion Change User Name
        #region Menu_Context_Building_Storage
        /// <summary>
        /// Holds the layout of a building's storage context menu: the gauge, title, count and icon,
        /// the list entries, the upgrade and increase-storage buttons with their cost grids, the
        /// alternate cost background, the back button, the add-resource button and two optional
        /// scripted presentations.
        /// </summary>
        public class JSON_Context_Building_Storage : JSON_BaseSimple
        {
            /*
             * 
             * 
             * 
             *                                       Context Building Storage
             * 
             * 
             * 
            */
            public JSON_Menu_Context_Config MenuContextBuildingConfig;

            public JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig;

            /// <summary>
            /// The needle gauge has its own ConfigData type that reads its own child node.
            /// </summary>
            public RALREVAN.TK2D.NeedleGuage.ConfigData NeedleGuageConfig;
            
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title; // Used for Storage or Upgrade
            public Dictionary<string, string> TextKeys_Title; // Storage or Upgrade
            
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_CountOverMax;
            /// <summary>
            /// A single text key for the count, paired with the CountOverMax text style above.
            /// </summary>
            public string TextKey_Count;
            
            public ScreenVector2 Pos_StorageIcon;
            
            /// <summary>
            /// Maps a string key to a storage icon sprite name. It is filled only when
            /// Assets_StorageIcons is present, and on a fresh instance it otherwise stays null.
            /// </summary>
            public Dictionary<string, string> Assets_StorageIcons;
            
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_RectangleConfig RectangleConfig_TopLine;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_RectangleConfig RectangleConfig_BottomLine;

            /// <summary>
            /// A wrapper holding one resource cost grid. Its Deserialize reads the ResourceGrid
            /// child of the node it is given.
            /// </summary>
            public class JSON_EntryConfig : JSON_BaseSimple
            {
                public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid;

                public override void Deserialize(JSONNode pNode)
                {
                    ResourceGrid = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid(false);
                    ResourceGrid.Deserialize(pNode["ResourceGrid"]);
                }
            }
            public JSON_EntryConfig EntryConfig;

            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Upgrade;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_UpgradeButton;
            public string TextKey_UpgradeButton;

            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_StorageIncrease;
            public string TextKey_StorageIncrease;

            public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_StorageUpgradeCost;
            /// <summary>
            /// The alternate cost has its own grid, separate from the storage upgrade cost grid,
            /// plus the background fields below.
            /// </summary>
            public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_AlternateCost;

            public ScreenVector2 Pos_AltCost_Background;
            public ScreenVector2 Size_AltCost_Background;
            /// <summary>
            /// Assigned only when the node passes the guard in Deserialize, so when the key is
            /// absent it keeps its earlier value, which is the enum default on a new instance.
            /// </summary>
            public tk2dBaseSprite.Anchor Anchor_AltCost_Background;
            public string Asset_AltCost_Background;

            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_IncreaseStorage;
            /// <summary>
            /// This overlay and the add-resource overlay are stored as plain sprite names next to
            /// their button configs.
            /// </summary>
            public string Asset_Overlay_IncreaseStorage;

            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Back;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_BackButton;
            public string TextKey_BackButton;

            public ScreenVector2 Pos_Checkmark;

            public ScreenVector2 Offset_AddResource;

            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_AddResource;
            public string Asset_Overlay_AddResource;

            public string TextKey_FloatingText_StorageIncrease;

            /// <summary>
            /// Both scripted presentation configs are optional. Either one can be null after
            /// Deserialize on a new instance.
            /// </summary>
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_Storage;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_Upgrade;
            
            public JSON_Context_Building_Storage()
            {
            }

            /// <summary>
            /// Most fields are built and read without guards. Only the icon map, the alternate cost
            /// anchor and the two scripted presentations are conditional.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                MenuContextBuildingConfig = new JSON_Menu_Context_Config();
                MenuContextBuildingConfig.Deserialize(pNode["MenuContextBuildingConfig"]);

                ScrollableMenuConfig = new JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig(false);
                ScrollableMenuConfig.Deserialize(pNode["ScrollableMenuConfig"]);

                NeedleGuageConfig = new NeedleGuage.ConfigData(false);
                NeedleGuageConfig.Deserialize(pNode["NeedleGuageConfig"]);

                TextConfig_Title = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
                // The title keys come from a helper that builds a dictionary, while the storage
                // icons below are copied by hand from the JSON object.
                TextKeys_Title = pNode.GetStringToStringDictionary("TextKeys_Title");

                TextConfig_CountOverMax = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                TextConfig_CountOverMax.Deserialize(pNode["TextConfig_CountOverMax"]);
                TextKey_Count = pNode["TextKey_Count"];

                Pos_StorageIcon = new ScreenVector2(false);
                Pos_StorageIcon.Deserialize(pNode["Pos_StorageIcon"]);

                // A worked example: {"A":"b"} yields one entry mapping "A" to "b". The keys of a
                // JSONClass are already unique, so Add never meets a duplicate in this new
                // dictionary.
                JSONNode assetNode = pNode["Assets_StorageIcons"];
                if (assetNode != null && assetNode != "null")
                {
                    JSONClass assetIconClass = assetNode.AsObject;
                    // The dictionary is sized from the object's count, and each value is taken as
                    // its string Value.
                    Assets_StorageIcons = new Dictionary<string,string>(assetIconClass.Count);
                    foreach (KeyValuePair<string, JSONNode> keyPair in assetIconClass)
                    {
                        Assets_StorageIcons.Add(keyPair.Key, keyPair.Value.Value);
                    }
                }
                
                RectangleConfig_TopLine = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_RectangleConfig(false);
                RectangleConfig_TopLine.Deserialize(pNode["RectangleConfig_TopLine"]);

                RectangleConfig_BottomLine = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_RectangleConfig(false);
                RectangleConfig_BottomLine.Deserialize(pNode["RectangleConfig_BottomLine"]);

                // EntryConfig is built with its parameterless constructor and then reads its
                // single ResourceGrid from the EntryConfig child.
                EntryConfig = new JSON_EntryConfig();
                EntryConfig.Deserialize(pNode["EntryConfig"]);

                ButtonConfig_Upgrade = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
                ButtonConfig_Upgrade.Deserialize(pNode["ButtonConfig_Upgrade"]);

                TextConfig_UpgradeButton = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                TextConfig_UpgradeButton.Deserialize(pNode["TextConfig_UpgradeButton"]);
                TextKey_UpgradeButton = pNode["TextKey_UpgradeButton"];

                TextConfig_StorageIncrease = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                TextConfig_StorageIncrease.Deserialize(pNode["TextConfig_StorageIncrease"]);
                TextKey_StorageIncrease = pNode["TextKey_StorageIncrease"];

                ResourceGrid_StorageUpgradeCost = new RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid(false);
                ResourceGrid_StorageUpgradeCost.Deserialize(pNode["ResourceGrid_StorageUpgradeCost"]);

                ResourceGrid_AlternateCost = new RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid(false);
                ResourceGrid_AlternateCost.Deserialize(pNode["ResourceGrid_AlternateCost"]);

                Pos_AltCost_Background = new ScreenVector2(false);
                Pos_AltCost_Background.Deserialize(pNode["Pos_AltCost_Background"]);

                Size_AltCost_Background = new ScreenVector2(false);
                Size_AltCost_Background.Deserialize(pNode["Size_AltCost_Background"]);

                // Unlike Anchor_Collect in the achievements reader, this parse runs only when the
                // key passes the guard, so an absent anchor does not reach Enum.Parse.
                JSONNode anchorNode = pNode["Anchor_AltCost_Background"];
                if (anchorNode != null && anchorNode != "null")
                {
                    // A present value that names no Anchor member still makes Enum.Parse throw,
                    // which stops reading before any of the later keys are set.
                    Anchor_AltCost_Background = (tk2dBaseSprite.Anchor)Enum.Parse(typeof(tk2dBaseSprite.Anchor), anchorNode.Value);
                }
                Asset_AltCost_Background = pNode["Asset_AltCost_Background"];

                ButtonConfig_IncreaseStorage = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
                ButtonConfig_IncreaseStorage.Deserialize(pNode["ButtonConfig_IncreaseStorage"]);
                Asset_Overlay_IncreaseStorage = pNode["Asset_Overlay_IncreaseStorage"];

                ButtonConfig_Back = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
                ButtonConfig_Back.Deserialize(pNode["ButtonConfig_Back"]);
                TextConfig_BackButton = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                TextConfig_BackButton.Deserialize(pNode["TextConfig_BackButton"]);
                TextKey_BackButton = pNode["TextKey_BackButton"];

                Pos_Checkmark = new ScreenVector2(false);
                Pos_Checkmark.Deserialize(pNode["Pos_Checkmark"]);

                Offset_AddResource = new ScreenVector2(false);
                Offset_AddResource.Deserialize(pNode["Offset_AddResource"]);

                ButtonConfig_AddResource = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
                ButtonConfig_AddResource.Deserialize(pNode["ButtonConfig_AddResource"]);
                Asset_Overlay_AddResource = pNode["Asset_Overlay_AddResource"];

                TextKey_FloatingText_StorageIncrease = pNode["TextKey_FloatingText_StorageIncrease"];

                // The node variable is reused for each optional presentation. Every branch builds
                // and fills its field only when the guard passes.
                JSONNode node = pNode["ScriptedPresentationConfig_Storage"];
                if (node != null && node != "null")
                {
                    ScriptedPresentationConfig_Storage = new JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig(false);
                    ScriptedPresentationConfig_Storage.Deserialize(node);
                }
                node = pNode["ScriptedPresentationConfig_Upgrade"];
                if (node != null && node != "null")
                {
                    ScriptedPresentationConfig_Upgrade = new JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig(false);
                    ScriptedPresentationConfig_Upgrade.Deserialize(node);
                }
            }
        }
        #endregion
        #region Level Up Menu
        public partial class JSON_LevelUp : JSON_BaseSimple
        {
            /*
             * 
             * 
             * 
             *                                       LevelUp Menu
             * 
             * 
             * 
            */
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

            /// <summary>
            /// The title background is described by a sprite name, a position, a size and an
            /// anchor, held as separate fields rather than as one sliced sprite config.
            /// </summary>
            public string Asset_TitleBackground;

            public ScreenVector2 Pos_TitleBackground;
            public ScreenVector2 Size_TitleBackground;
            public tk2dBaseSprite.Anchor Anchor_TitleBackground;

            public string Asset_TitleImage;
            public ScreenVector2 Pos_TitleImage;

            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Collect;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_LevelUpAmount;
            /// <summary>
            /// The three text keys pair with the title, collect and level-up amount text configs
            /// above.
            /// </summary>
            public string TextKey_Title;
            public string TextKey_Level;
            public string TextKey_Collect;

            public ScreenVector2 Offset_XPIcon;

            /// <summary>
            /// Rewards and the currency reward use two separate cost grids, so each can be laid out
            /// on its own.
            /// </summary>
            public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Rewards;
            public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_CurrencyReward;

            public string Asset_IconBackground;
            /// <summary>
            /// Held as a list of ints, unlike the fixed four-element array used for the achievement
            /// progress color.
            /// </summary>
            public List<int> Color_IconBackground;
            /// <summary>
            /// The rotation speed and the scale speed of the icon background are two independent
            /// floats.
            /// </summary>
            public float Angle_IconBackground_RotationSpeed;
            public float ScaleSpeed_IconBackground;

            public string Asset_NewIcon;
            public ScreenVector2 Offset_NewIcon;

            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Accept;
            public string Asset_Overlay_Accept;

            /// <summary>
            /// A single float delay stored for the doobers on this menu.
            /// </summary>
            public float DooberDelay;

            public string VFXContext_BackgroundEffect;

            public ScreenVector2 Pos_VFX_BackgroundEffect;

            /// <summary>
            /// The presentation settings for the level-up menu are kept in their own config type.
            /// </summary>
            public JSON_LevelUpPresentationConfig LevelUpPresentationConfig;

            public JSON_LevelUp() { }
        }
        #endregion Level Up Menu
    }
}
