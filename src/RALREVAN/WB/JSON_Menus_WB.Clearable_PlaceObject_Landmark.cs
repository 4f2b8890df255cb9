/*
 * Turns SimpleJSON nodes into layout and asset settings for several WB menus: a building upgrade
 * context, a clearable context, an interactive decoration context, a resource details popup, an
 * object placement context, a landmark restore menu and a feature tease menu. Each nested class
 * derives from Util.JSON_BaseSimple, and most override Deserialize(JSONNode) to read named keys
 * into public fields. A nested config is filled in one of two ways: the code constructs it with a
 * false argument and hands it the child node through its own Deserialize, or it calls a pNode
 * helper such as GetObject or GetObject_Optional. Fields hold their defaults until Deserialize
 * runs, so the owning menu must call it before reading any setting.
 */
using System.Collections.Generic;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.JSON_AssetMap_TK2D;
using SimpleJSON;
using static RALREVAN.TK2D.RALREVANText;
using static RALREVAN.TK2D.JSON_ScreenPositions_TK2D;
using System;

namespace RALREVAN.WB
{
	/// <summary>
	/// Deserializers for MenuSystem_WB Menus
	/// </summary>
	public partial class JSON_Menus_WB : Util.JSON_BaseSimple
    {
        /// <summary>
        /// This users the BuildingCyclerConfig as well as sets a few more positions and sizes for the UI components
        /// </summary>
        public partial class JSON_Context_Building_SocialHelp_Upgrade : Util.JSON_BaseSimple
        {
            /// <summary>
            /// Reads keys in a fixed sequence and assigns a newly built object to each nested
            /// field. Calling Deserialize twice therefore replaces the earlier configs instead of
            /// merging into them.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                MenuContextBuildingConfig = new JSON_Menu_Context_Config();
                // The child node under "MenuContextBuildingConfig" goes to the nested config's own
                // Deserialize, which reads the keys inside that object.
                MenuContextBuildingConfig.Deserialize(pNode["MenuContextBuildingConfig"]);

                Pos_Background = new ScreenVector2(false);
                Pos_Background.Deserialize(pNode["Pos_Background"]);

                // These two text configs and the sprite config below come from the GetObject
                // helper, while the position fields around them are built by hand as new
                // ScreenVector2(false) plus Deserialize.
                TextConfig_BuildingName = pNode.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_BuildingName");
                TextConfig_Help = pNode.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_Help");

                SpriteConfig_HelpRequested = pNode.GetObject<JSON_AssetMap_TK2D.JSON_SpriteConfig>("SpriteConfig_HelpRequested");

                BuildingCyclerConfig = new JSON_BuildingCyclerConfig();
                BuildingCyclerConfig.Deserialize(pNode["BuildingCyclerConfig"]);
            
                Pos_Arrow = new ScreenVector2(false);
                Pos_Arrow.Deserialize(pNode["Pos_Arrow"]);
                // .Value takes the node's raw string. Several later asset fields get the same kind
                // of string through SimpleJSON's implicit node-to-string conversion instead.
                Asset_Arrow = pNode["Asset_Arrow"].Value;

                // The C# array gets one slot per JSON array element, in the same order. For
                // example, a JSON array of three objects gives UpgradeCostConfigs.Length == 3, and
                // UpgradeCostConfigs[0] is built from the first element.
                JSONArray lCostConfigArray = pNode["UpgradeCostConfigs"].AsArray;
                UpgradeCostConfigs = new JSON_UpgradeCostConfig[lCostConfigArray.Count];
                for (int i = 0; i < lCostConfigArray.Count; i++)
                {
                    // Each slot is allocated before Deserialize fills it, because the new array
                    // holds only nulls.
                    UpgradeCostConfigs[i] = new JSON_UpgradeCostConfig();
                    UpgradeCostConfigs[i].Deserialize(lCostConfigArray[i]);
                }

                Offset_ResourceCheckmark = new ScreenVector2(false);
                Offset_ResourceCheckmark.Deserialize(pNode["Offset_ResourceCheckmark"]);
                // The assignment uses implicit conversion, not .Value as Asset_Arrow does. Both
                // read the node's string, so the two styles store the same kind of text.
                Asset_ResourceCheckmark =pNode["Asset_ResourceCheckmark"];
                // Size_Checkmark comes from the GetObject helper, unlike Offset_ResourceCheckmark
                // two lines up, which is built by hand.
                Size_Checkmark = pNode.GetObject<ScreenVector2>("Size_Checkmark");

                Pos_Button_Upgrade = new ScreenVector2(false);
                Pos_Button_Upgrade.Deserialize(pNode["Pos_Button_Upgrade"]);

                // The normal and pressed button assets are two separate strings. Each one is read
                // from its own key.
                Button_Upgrade_Normal = pNode["Button_Upgrade_Normal"];
                Button_Upgrade_Pressed = pNode["Button_Upgrade_Pressed"];

                Pos_Overlay_Upgrade = new ScreenVector2(false);
                Pos_Overlay_Upgrade.Deserialize(pNode["Pos_Overlay_Upgrade"]);
                Asset_Overlay_Upgrade = pNode["Asset_Overlay_Upgrade"];

                // In SimpleJSON, AsFloat returns 0 when the value does not parse as a float. A
                // missing or misspelled key here therefore yields a scale time or scale limit of
                // 0, and no error is raised.
                ScaleTime_UpgradeButton = pNode["ScaleTime_UpgradeButton"].AsFloat;
                MaxScale_UpgradeButton = pNode["MaxScale_UpgradeButton"].AsFloat;
                MinScale_UpgradeButton = pNode["MinScale_UpgradeButton"].AsFloat;
            
                // These two delays are plain floats read like the scale values above, so they also
                // become 0 when the key is absent.
                Delay_BetweenResourceDoobers = pNode["Delay_BetweenResourceDoobers"].AsFloat;
                Delay_BuildingUpgradeAfterBuildingDoober = pNode["Delay_BuildingUpgradeAfterBuildingDoober"].AsFloat;

                // Both rectangle configs follow the construct-with-false then Deserialize pattern,
                // each reading its own child object.
                RectangleConfig_TitleBackground = new JSON_AssetMap_TK2D.JSON_RectangleConfig(false);
                RectangleConfig_TitleBackground.Deserialize(pNode["RectangleConfig_TitleBackground"]);
                RectangleConfig_Separator = new JSON_AssetMap_TK2D.JSON_RectangleConfig(false);
                RectangleConfig_Separator.Deserialize(pNode["RectangleConfig_Separator"]);
            }


            /// <summary>
            /// Holds one element of UpgradeCostConfigs: an integer Count paired with the cost grid
            /// layout read from the same JSON object.
            /// </summary>
            public class JSON_UpgradeCostConfig : Util.JSON_BaseSimple
            {
                public int Count;
                public ScreenPositions_ResourceCostGrid ResourceGrid;

                public JSON_UpgradeCostConfig() { }

                public override void Deserialize(JSONNode pNode)
                {
                    // AsInt gives 0 when the value does not parse as an integer, so a missing
                    // "Count" leaves 0.
                    Count = pNode["Count"].AsInt;
                    ResourceGrid = new ScreenPositions_ResourceCostGrid(false);
                    // ResourceGrid is rebuilt on every call and filled from the "ResourceGrid"
                    // child node.
                    ResourceGrid.Deserialize(pNode["ResourceGrid"]);
                }
            }
        }

        /// <summary>
        /// Context is a modal view that displays on the bottom of the screen
        /// </summary>
        public class JSON_Context_Clearable : Util.JSON_BaseSimple
        {
            public JSON_Menu_Context_Config MenuContextConfig;

            //use this config to place the paged views
            public JSON_View_Paged_DraggableEntries ViewConfig;

            //use this config to place the resource counters
            public RALREVANText.JSON_TextConfig TextConfig_ToolResourceCount;

            public JSON_Context_Clearable() { }

            /// <summary>
            /// Fills all three fields from child nodes with matching key names. Each field is newly
            /// constructed here, so earlier values are replaced.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                MenuContextConfig = new JSON_Menu_Context_Config();
                MenuContextConfig.Deserialize(pNode["MenuContextConfig"]);

                ViewConfig = new JSON_View_Paged_DraggableEntries(false);
                ViewConfig.Deserialize(pNode["ViewConfig"]);

                // The type is written fully qualified as TK2D.RALREVANText.JSON_TextConfig, which
                // is the same type the field declares through the RALREVANText import.
                TextConfig_ToolResourceCount = new TK2D.RALREVANText.JSON_TextConfig(false);
                TextConfig_ToolResourceCount.Deserialize(pNode["TextConfig_ToolResourceCount"]);
            }
        }

        /// <summary>
        /// Holds the interactive decoration context's settings. It shares the clearable context's
        /// structure but has an array of resource-count text configs and an icon asset name in
        /// place of the single text config.
        /// </summary>
        public class JSON_Context_Building_InteractiveDecoration : Util.JSON_BaseSimple
        {
            public JSON_Menu_Context_Config MenuContextConfig;

            //use this config to place the paged views
            public JSON_View_Paged_DraggableEntries ViewConfig;

            /// <summary>
            /// Starts as null and stays null until Deserialize assigns the result of
            /// GetObjectArray.
            /// </summary>
            public RALREVANText.JSON_TextConfig[] TextConfigs_ResourceCount = null;

            public string Icon_Whistle;

            public JSON_Context_Building_InteractiveDecoration() { }

            public override void Deserialize(JSONNode pNode)
            {
                MenuContextConfig = new JSON_Menu_Context_Config();
                MenuContextConfig.Deserialize(pNode["MenuContextConfig"]);

                ViewConfig = new JSON_View_Paged_DraggableEntries(false);
                ViewConfig.Deserialize(pNode["ViewConfig"]);

                // The whole "TextConfigs_ResourceCount" array is read in one helper call, unlike
                // the hand-written loop used for UpgradeCostConfigs.
                TextConfigs_ResourceCount = pNode.GetObjectArray<RALREVANText.JSON_TextConfig>("TextConfigs_ResourceCount");

                // Implicit node-to-string conversion stores the icon asset name.
                Icon_Whistle = pNode["Icon_Whistle"];
            }
        }

        /// <summary>
        /// This menu requires that the position and animation param be set during Init(Dictionary<string, object> pParams)
        /// </summary>
        public class JSON_ResourceDetails : Util.JSON_BaseSimple
        {
            public JSON_MenuConfig MenuConfig;

            public ScreenVector2 Offset;

            /// <summary>
            /// Keyed by the property names of the JSON object under "Size_Backgrounds", each mapped
            /// to its own ScreenVector2.
            /// </summary>
            public Dictionary<string, ScreenVector2> Size_Backgrounds;

            public RALREVANText.JSON_TextConfig TextConfig_ResourceName;
            public RALREVANText.JSON_TextConfig TextConfig_ResourceCount;
            public RALREVANText.JSON_TextConfig TextConfig_ProductionTime;
            public RALREVANText.JSON_TextConfig TextConfig_Unlock;
            public RALREVANText.JSON_TextConfig TextConfig_Description;
            public RALREVANText.JSON_TextConfig TextConfig_RequestHelp;
            public RALREVANText.JSON_TextConfig TextConfig_UnlockAmount;
            public bool AdjustDescriptionBasedOnNameSize_Legacy;

            /// <summary>
            /// Pos_ExperienceIcon is read through GetObject_Optional, as are all later fields in
            /// this class.
            /// </summary>
            public ScreenVector2 Pos_ExperienceIcon; //because we have 2 lines of text, this lets us anchor the experience icon to the right of the count
            public string Asset_TimeBackground;
            public ScreenVector2 Size_TimeBackground;
            public string[] Asset_InventoryIcons;
            public ScreenVector2 Pos_InventoryIcon;
            public ScreenPositions_ResourceCostGrid ResourceGrid_Ingredients;
            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_GoToStructure;
            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_RequestHelp;
            public JSON_SpriteConfig SpriteConfig_VerticalDivider;
            public RALREVANText.JSON_TextConfig TextConfig_HelpRequested; //"Help Requested"
            public JSON_SpriteConfig SpriteConfig_HelpRequested; //"crown"
            public RALREVANText.JSON_TextConfig TextConfig_HelpedBy; //"By:"
            public JSON_SpriteConfig SpriteConfig_HelpedBy_ProfileBorder; //"ThorneBorder"
            public JSON_SpriteConfig SpriteConfig_HelpedBy_ProfilePicture;
            public ScreenVector2 Pos_RightSide_Center;

            public RALREVANText.JSON_TextConfig TextConfig_LevelLocked_Description; //"requires a higher level"
            public ScreenPositions_ResourceCostGrid ResourceGrid_LevelLocked_XPRequired;

            public RALREVANText.JSON_TextConfig TextConfig_HelpRequestTimer_Description; //"can again ask for help"
            public RALREVANText.JSON_TextConfig TextConfig_HelpRequestTimer_Time; //"10:00:02"
            public JSON_SpriteConfig SpriteConfig_HelpRequestTimer_Icon; //clock before time  

            public JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_RequestHelp;

            public JSON_ResourceDetails() { }

            /// <summary>
            /// Only MenuConfig, Offset and three text configs (ResourceName, Description,
            /// RequestHelp) use GetObject. Size_Backgrounds and the legacy flag use their own
            /// helpers, and every other field goes through an _Optional variant.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                MenuConfig = pNode.GetObject<JSON_MenuConfig>("MenuConfig");

                Offset = pNode.GetObject<ScreenVector2>("Offset");

                // The helper builds the whole string-to-ScreenVector2 dictionary in one call, so
                // no loop is needed here.
                Size_Backgrounds = pNode.GetStringToObjectDictionary<ScreenVector2>("Size_Backgrounds");

                TextConfig_ResourceName = pNode.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_ResourceName");
                TextConfig_ResourceCount = pNode.GetObject_Optional<RALREVANText.JSON_TextConfig>("TextConfig_ResourceCount");
                TextConfig_ProductionTime = pNode.GetObject_Optional<RALREVANText.JSON_TextConfig>("TextConfig_ProductionTime");
                TextConfig_Unlock = pNode.GetObject_Optional<RALREVANText.JSON_TextConfig>("TextConfig_Unlock");
                TextConfig_Description = pNode.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_Description");
                TextConfig_RequestHelp = pNode.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_RequestHelp");
                TextConfig_UnlockAmount = pNode.GetObject_Optional<RALREVANText.JSON_TextConfig>("TextConfig_UnlockAmount");
                // The legacy flag is read through GetBool. It is the only boolean in this config.
                AdjustDescriptionBasedOnNameSize_Legacy = pNode.GetBool("AdjustDescriptionBasedOnNameSize_Legacy");

                Pos_ExperienceIcon = pNode.GetObject_Optional<ScreenVector2>("Pos_ExperienceIcon");
                Asset_InventoryIcons = pNode.GetStringArray_Optional("Asset_InventoryIcons");
                Pos_InventoryIcon = pNode.GetObject_Optional<ScreenVector2>("Pos_InventoryIcon");
                // Here null is passed as the second argument to GetString_Optional, unlike the
                // other string reads in this file, which take no such argument.
                Asset_TimeBackground = pNode.GetString_Optional("Asset_TimeBackground", null);
                Size_TimeBackground = pNode.GetObject_Optional<ScreenVector2>("Size_TimeBackground");
                ResourceGrid_Ingredients = pNode.GetObject_Optional<ScreenPositions_ResourceCostGrid>("ResourceGrid_Ingredients");
                ButtonConfig_GoToStructure = pNode.GetObject_Optional<JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_GoToStructure");
                ButtonConfig_RequestHelp = pNode.GetObject_Optional<JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_RequestHelp");
                SpriteConfig_VerticalDivider = pNode.GetObject_Optional<JSON_AssetMap_TK2D.JSON_SpriteConfig>("SpriteConfig_VerticalDivider");
                TextConfig_HelpRequested = pNode.GetObject_Optional<RALREVANText.JSON_TextConfig>("TextConfig_HelpRequested");
                SpriteConfig_HelpRequested = pNode.GetObject_Optional<JSON_AssetMap_TK2D.JSON_SpriteConfig>("SpriteConfig_HelpRequested");
                TextConfig_HelpedBy = pNode.GetObject_Optional<RALREVANText.JSON_TextConfig>("TextConfig_HelpedBy");
                SpriteConfig_HelpedBy_ProfileBorder = pNode.GetObject_Optional<JSON_AssetMap_TK2D.JSON_SpriteConfig>("SpriteConfig_HelpedBy_ProfileBorder");
                SpriteConfig_HelpedBy_ProfilePicture = pNode.GetObject_Optional<JSON_AssetMap_TK2D.JSON_SpriteConfig>("SpriteConfig_HelpedBy_ProfilePicture");
                Pos_RightSide_Center = pNode.GetObject_Optional<ScreenVector2>("Pos_RightSide_Center");

                TextConfig_LevelLocked_Description = pNode.GetObject_Optional<RALREVANText.JSON_TextConfig>("TextConfig_LevelLocked_Description");
                ResourceGrid_LevelLocked_XPRequired = pNode.GetObject_Optional<ScreenPositions_ResourceCostGrid>("ResourceGrid_LevelLocked_XPRequired");

                TextConfig_HelpRequestTimer_Description = pNode.GetObject_Optional<RALREVANText.JSON_TextConfig>("TextConfig_HelpRequestTimer_Description");
                TextConfig_HelpRequestTimer_Time = pNode.GetObject_Optional<RALREVANText.JSON_TextConfig>("TextConfig_HelpRequestTimer_Time");
                SpriteConfig_HelpRequestTimer_Icon = pNode.GetObject_Optional<JSON_AssetMap_TK2D.JSON_SpriteConfig>("SpriteConfig_HelpRequestTimer_Icon");

                // The scripted presentation config for the help request is read last, through the
                // same optional helper as the fields above it.
                ScriptedPresentationConfig_RequestHelp = pNode.GetObject_Optional<JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig>("ScriptedPresentationConfig_RequestHelp");
            }
        }

        /// <summary>
        /// Holds the object placement context's settings: button offsets for two world-scale
        /// extremes, button and decal asset names, buy-available and free-item visuals, and a sell
        /// icon scale.
        /// </summary>
        public class JSON_Context_PlaceObject : Util.JSON_BaseSimple
        {
            /// <summary>
            /// Two complete sets of button offsets are kept, one under the min world scale key and
            /// one under the max world scale key. Each set is read separately.
            /// </summary>
            public JSON_ButtonPositions ButtonPositions_MinWorldScale;
            public JSON_ButtonPositions ButtonPositions_MaxWorldScale;
            public string Asset_Button_Normal;
            public string Asset_Button_Pressed;

            public string Asset_Button_Decal_Flip;
            public string Asset_Button_Decal_Confirm;
            public string Asset_Button_Decal_Cancel;
            public string Asset_Button_Decal_Stash;
            public string Asset_Button_Decal_CycleArt;
            public string Asset_Button_Decal_Sell;
            public float Scale_SellIcon;
            public ScreenVector2 Size_PaintIcon;

            public string TextKey_CannotPlace;

            public string Asset_BuyAvailable;

            public ScreenVector2 Pos_BuyAvailable;
            public JSON_ButtonWithCostConfig ButtonWithCostConfig;
            public JSON_SpriteConfig SpriteConfig_FreeCrossOut;
            public string TextKey_Free;
            public RALREVANText.JSON_TextConfig TextConfig_Free;
            public float Free_Rotation_Degrees;

            public JSON_Context_PlaceObject() { }

            /// <summary>
            /// Scale_SellIcon is read last, even though it is declared next to the decal assets.
            /// Every key is read independently, so the order of reads does not affect any value.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                ButtonPositions_MinWorldScale = new JSON_ButtonPositions();
                ButtonPositions_MinWorldScale.Deserialize(pNode["ButtonPositions_MinWorldScale"]);

                ButtonPositions_MaxWorldScale = new JSON_ButtonPositions();
                ButtonPositions_MaxWorldScale.Deserialize(pNode["ButtonPositions_MaxWorldScale"]);

                // These asset names and the six decal names below use implicit string conversion,
                // so each holds whatever string the node yields.
                Asset_Button_Normal = pNode["Asset_Button_Normal"];
                Asset_Button_Pressed = pNode["Asset_Button_Pressed"];

                Asset_Button_Decal_Flip = pNode["Asset_Button_Decal_Flip"];
                Asset_Button_Decal_Confirm = pNode["Asset_Button_Decal_Confirm"];
                Asset_Button_Decal_Cancel = pNode["Asset_Button_Decal_Cancel"];
                Asset_Button_Decal_Stash = pNode["Asset_Button_Decal_Stash"];
                Asset_Button_Decal_CycleArt = pNode["Asset_Button_Decal_CycleArt"];
                Asset_Button_Decal_Sell = pNode["Asset_Button_Decal_Sell"];

                Asset_BuyAvailable = pNode["Asset_BuyAvailable"];
                // Pos_BuyAvailable and Size_PaintIcon are built by hand as new
                // ScreenVector2(false) plus Deserialize.
                Pos_BuyAvailable = new ScreenVector2(false);
                Pos_BuyAvailable.Deserialize(pNode["Pos_BuyAvailable"]);

                Size_PaintIcon = new ScreenVector2(false);
                Size_PaintIcon.Deserialize(pNode["Size_PaintIcon"]);

                // TextKey_CannotPlace is read with .Value, while TextKey_Free further down uses
                // implicit conversion. Both store the node's string.
                TextKey_CannotPlace = pNode["TextKey_CannotPlace"].Value;

                // The button-with-cost, cross-out sprite and free-text configs are each
                // constructed with false and then filled from their own child nodes.
                ButtonWithCostConfig = new JSON_ButtonWithCostConfig(false);
                ButtonWithCostConfig.Deserialize(pNode["ButtonWithCostConfig"]);

                SpriteConfig_FreeCrossOut = new JSON_SpriteConfig(false);
                SpriteConfig_FreeCrossOut.Deserialize(pNode["SpriteConfig_FreeCrossOut"]);

                TextKey_Free = pNode["TextKey_Free"];

                TextConfig_Free = new RALREVANText.JSON_TextConfig(false);
                TextConfig_Free.Deserialize(pNode["TextConfig_Free"]);
                // AsFloat turns a missing "Free_Rotation_Degrees" into 0.
                Free_Rotation_Degrees = pNode["Free_Rotation_Degrees"].AsFloat;

                Scale_SellIcon = pNode["Scale_SellIcon"].AsFloat;
            }

            /// <summary>
            /// Holds six button offsets for one world scale. Each offset is a separate
            /// ScreenVector2 read from a key named exactly like its field.
            /// </summary>
            public class JSON_ButtonPositions : Util.JSON_BaseSimple
            {
                public ScreenVector2 Offset_FlipButton;
                public ScreenVector2 Offset_ConfirmButton;
                public ScreenVector2 Offset_CancelButton;
                public ScreenVector2 Offset_StoreButton;
                public ScreenVector2 Offset_CycleArtButton;
                public ScreenVector2 Offset_Sell;

                public JSON_ButtonPositions() { }
                /// <summary>
                /// Builds all six offsets anew on each call. A missing key still produces a
                /// ScreenVector2 object, filled from whatever node SimpleJSON returns for that key.
                /// </summary>
                public override void Deserialize(JSONNode pNode)
                {
                    Offset_FlipButton = new ScreenVector2(false);
                    Offset_FlipButton.Deserialize(pNode["Offset_FlipButton"]);
                    Offset_ConfirmButton = new ScreenVector2(false);
                    Offset_ConfirmButton.Deserialize(pNode["Offset_ConfirmButton"]);
                    Offset_CancelButton = new ScreenVector2(false);
                    Offset_CancelButton.Deserialize(pNode["Offset_CancelButton"]);
                    Offset_StoreButton = new ScreenVector2(false);
                    Offset_StoreButton.Deserialize(pNode["Offset_StoreButton"]);
                    Offset_CycleArtButton = new ScreenVector2(false);
                    Offset_CycleArtButton.Deserialize(pNode["Offset_CycleArtButton"]);
                    Offset_Sell = new ScreenVector2(false);
                    Offset_Sell.Deserialize(pNode["Offset_Sell"]);
                }
            }
        }

        /// <summary>
        /// This menu requires that the position and animation param be set during Init(Dictionary<string, object> pParams)
        /// </summary>
        public class JSON_LandmarkRestore : Util.JSON_BaseSimple
        {
            public TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
           
            public string Asset_TitleBackground;
            public ScreenVector2 Pos_TitleBackground;
            public ScreenVector2 Size_TitleBackground;
            /// <summary>
            /// Stored as the tk2dBaseSprite.Anchor enum. Deserialize converts it from the JSON
            /// string, so the menu does no string parsing at draw time.
            /// </summary>
            public tk2dBaseSprite.Anchor Anchor_TitleBackground;

            public TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_Description;

            public string TitleKey; //not optional, we may need to change where the key is used
            /// <summary>
            /// Maps each property name of the "DescriptionKeys" JSON object to its string value.
            /// Deserialize copies it entry by entry.
            /// </summary>
            public Dictionary<string,string> DescriptionKeys; //not optional, we may need to change where the key is used

            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Restore;

            public TK2D.RALREVANText.JSON_TextConfig TextConfig_Restore;
            public string TextKey_Restore;
            public TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Cost;

            public JSON_AssetMap_TK2D.JSON_ViewAnimationConfig AnimationConfig;

            public JSON_LandmarkRestore() { }

            public override void Deserialize(JSONNode pNode)
            {
                MenuConfig = new TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig(false);
                // MenuConfig here is constructed with false and then deserialized, while
                // JSON_ResourceDetails reads its MenuConfig through GetObject.
                MenuConfig.Deserialize(pNode["MenuConfig"]);

                Asset_TitleBackground = pNode["Asset_TitleBackground"].Value;
                Pos_TitleBackground = new ScreenVector2(false);
                Pos_TitleBackground.Deserialize(pNode["Pos_TitleBackground"]);
                Size_TitleBackground = new ScreenVector2(false);
                Size_TitleBackground.Deserialize(pNode["Size_TitleBackground"]);
                // The ToEnum extension converts the raw string from .Value into the anchor enum.
                Anchor_TitleBackground = pNode["Anchor_TitleBackground"].Value.ToEnum<tk2dBaseSprite.Anchor>();

                TextConfig_Title = new TK2D.RALREVANText.JSON_TextConfig(false);
                TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);

                TextConfig_Description = new TK2D.RALREVANText.JSON_TextConfig(false);
                TextConfig_Description.Deserialize(pNode["TextConfig_Description"]);

                TitleKey = pNode["TitleKey"];
                // AsObject views the node as a JSON object so its entries can be enumerated. The
                // dictionary's capacity is set to the entry count before the copy.
                JSONClass lJsonDescriptionKeys = pNode["DescriptionKeys"].AsObject;
                DescriptionKeys = new Dictionary<string, string>(lJsonDescriptionKeys.Count);
                foreach (KeyValuePair<string, JSONNode> lEntry in lJsonDescriptionKeys)
                {
                    // Each JSONNode value becomes a string through implicit conversion. For
                    // example, {"a":"KEY_A"} gives DescriptionKeys["a"] == "KEY_A".
                    DescriptionKeys.Add(lEntry.Key, lEntry.Value);
                }

                ButtonConfig_Close = new JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
                ButtonConfig_Close.Deserialize(pNode["ButtonConfig_Close"]);


                ButtonConfig_Restore = new JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
                ButtonConfig_Restore.Deserialize(pNode["ButtonConfig_Restore"]);

                TextConfig_Restore = new TK2D.RALREVANText.JSON_TextConfig(false);
                TextConfig_Restore.Deserialize(pNode["TextConfig_Restore"]);
                // TextKey_Restore uses .Value, while TitleKey above uses implicit conversion. Both
                // store a string.
                TextKey_Restore = pNode["TextKey_Restore"].Value;
                ResourceGrid_Cost = new TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid(false);
                ResourceGrid_Cost.Deserialize(pNode["ResourceGrid_Cost"]);


                // AnimationConfig is built only when the node passes both checks. Otherwise the
                // field keeps its default null, so code that uses it must handle null.
                JSONNode aAnimationConfig = pNode["AnimationConfig"];
                if (aAnimationConfig != null && aAnimationConfig != "null")
                {
                    // A fresh config is created, then filled from the node that was already looked
                    // up, so the key is not indexed a second time.
                    AnimationConfig = new JSON_AssetMap_TK2D.JSON_ViewAnimationConfig(false);
                    AnimationConfig.Deserialize(aAnimationConfig);
                }
            }
        }

        public partial class JSON_FeatureTease : Util.JSON_BaseSimple
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig;
            
            public ScreenVector2 Pos_FeatureBackground;

            public string Asset_DescriptionBackground;
            /// <summary>
            /// The description background is sized by nine-grid borders plus
            /// ExtraSize_DescriptionBackground, and it is positioned by its anchor.
            /// </summary>
            public ScreenNineGridBorders Borders_DescriptionBackground;
            public ScreenVector2 ExtraSize_DescriptionBackground;
            public tk2dBaseSprite.Anchor Anchor_DescriptionBackground;
            /// <summary>
            /// The background colour is kept as a list of integers rather than as a colour type.
            /// </summary>
            public List<int> Color_DescriptionBackground;

            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
            public RALREVANText.JSON_TextConfig TextConfig_TitleLocked;
            public RALREVANText.JSON_TextConfig TextConfig_TitleUnlocked;
            /// <summary>
            /// TextConfigs and FeatureBackgrounds are both keyed by string: the first maps to text
            /// configs, the second to background asset names.
            /// </summary>
            public Dictionary<string, RALREVANText.JSON_TextConfig> TextConfigs;
            public Dictionary<string, string> FeatureBackgrounds;

            public string Asset_UnlockBackground;
            public ScreenVector2 Pos_UnlockBackground;
            public string Asset_ButtonUnlock;
            public ScreenVector2 Pos_ButtonUnlock;
            public ScreenVector2 Size_ButtonUnlock;
            public string TextKey_Invest;
            public RALREVANText.JSON_TextConfig TextConfig_Invest;
            public ScreenPositions_ResourceCostGrid ResourceGridConfig_UnlockCost;
            public string Asset_TitleKeyIcon;
            public ScreenVector2 Offset_TitleKeyIcon;
            public JSON_LockedText LockedText;

            public ScreenPositions_ResourceCostGrid ResourceGridConfig_Value;
            /// <summary>
            /// The gap between the value grid and the rest of the description is a ScreenFloat,
            /// unlike the ScreenVector2 offsets used elsewhere.
            /// </summary>
            public ScreenFloat Offset_ResourceGridFromRestOfDescription;


            /// <summary>
            /// The constructor sets nothing, so every field stays null until it is assigned.
            /// </summary>
            public JSON_FeatureTease() { }
        }
    }
}
