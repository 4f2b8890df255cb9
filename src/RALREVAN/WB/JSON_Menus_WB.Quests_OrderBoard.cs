/*
 * Defines layout and text settings for several menus and reads them from SimpleJSON nodes, one
 * overridden Deserialize per class. Each Deserialize walks its node key by key. For each nested
 * entry it builds a fresh sub-config object and hands it the matching child node, so data flows
 * top-down from one JSON object into a tree of public fields. Some readers return early on an
 * empty node or skip keys that fail a presence check, which leaves those fields null. Callers must
 * construct an object and call Deserialize before reading any field.
 */
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANText;
using RALREVAN.Util;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALREVAN.WB
{
    public partial class JSON_Menus_WB : RALREVAN.Util.JSON_BaseSimple
    {
        /// <summary>
        /// Settings for a scrollable menu with a title, per-entry name text and a reward resource
        /// grid. Deserialize returns at once when the node has no children, so for an empty or
        /// absent section every field stays null and callers must check before use. Otherwise each
        /// call rebuilds all five fields from scratch.
        /// </summary>
        public class JSON_Quests : JSON_BaseSimple
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
        
            public JSON_TextConfig Title;
        
            public JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig;

            public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Reward;

            public JSON_TextConfig TextConfig_QuestName;

            public override void Deserialize(JSONNode pNode)
            {
                if(pNode.Count == 0)
                {
                    return;
                }
                
                // Each sub-config is allocated just before its Deserialize, so a repeated call
                // replaces any earlier object rather than merging into it.
                MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig();
                MenuConfig.Deserialize(pNode["MenuConfig"]);
                
                Title = new JSON_TextConfig();
                Title.Deserialize(pNode["Title"]);

                ScrollableMenuConfig = new JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig();
                ScrollableMenuConfig.Deserialize(pNode["ScrollableMenuConfig"]);

                ResourceGrid_Reward = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                ResourceGrid_Reward.Deserialize(pNode["ResourceGrid_Reward"]);

                TextConfig_QuestName = new JSON_TextConfig();
                TextConfig_QuestName.Deserialize(pNode["TextConfig_QuestName"]);
            }
        }
        
        /// <summary>
        /// Settings for a screen built from two parallel sets of fields with suffixes _1 and _2.
        /// Each set has a title, a sliced background, a world info block and a button, and the
        /// screen adds a shared title, two description lines and a footnote. There is no empty-node
        /// guard here, so every sub-config is created even from an empty node. The plain string
        /// keys and formats are filled with .Value at the end.
        /// </summary>
        public class JSON_ResolveMultipleWorlds : JSON_BaseSimple
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

            public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_TitleBackground;
            
            public JSON_TextConfig TextConfig_Title;

            public JSON_TextConfig TextConfig_Description_01;
            public JSON_TextConfig TextConfig_Description_02;
            
            public JSON_TextConfig TextConfig_WorldInfoTitle_1;
            public JSON_TextConfig TextConfig_WorldInfoTitle_2;
            
            public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_WorldInfoBackground_1;
            public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_WorldInfoBackground_2;
            
            /// <summary>
            /// The two world blocks use the same nested reader, each fed its own child node,
            /// WorldInfoConfig_1 or WorldInfoConfig_2.
            /// </summary>
            public JSON_WorldInfoConfig WorldInfoConfig_1;
            public JSON_WorldInfoConfig WorldInfoConfig_2;
            
            /// <summary>
            /// Settings for one world's info block: name and level text, three resource grids,
            /// last-played texts and an icon scale. TextConfig_WorldLevel,
            /// ResourceGridConfig_WorldXP and Scale_Icon_HC are created only when their key passes
            /// the presence check, so each can be null afterwards. Every other field is always
            /// created.
            /// </summary>
            public class JSON_WorldInfoConfig : JSON_BaseSimple
            {
                public JSON_TextConfig TextConfig_WorldName;
                public JSON_TextConfig TextConfig_WorldLevel;
                public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGridConfig_WorldXP;
                public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGridConfig_WorldSC;
                public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGridConfig_WorldHC;

                public JSON_TextConfig TextConfig_LastPlayedTitle;
                public JSON_TextConfig TextConfig_LastPlayedTime;

                public ScreenFloat Scale_Icon_HC;

                public override void Deserialize(JSONNode pNode)
                {
                    TextConfig_WorldName = new JSON_TextConfig();
                    TextConfig_WorldName.Deserialize(pNode["TextConfig_WorldName"]);
                    
                    // The entry is fetched into jTest and tested before any object is made. When
                    // the test fails, TextConfig_WorldLevel is not assigned and keeps its current
                    // value, which is null on a fresh object.
                    JSONNode jTest = pNode["TextConfig_WorldLevel"];
                    if (jTest != null && jTest != "null")
                    {
                        TextConfig_WorldLevel = new JSON_TextConfig();
                        TextConfig_WorldLevel.Deserialize(pNode["TextConfig_WorldLevel"]);
                    }

                    // jTest is reused for each optional key, so it must be re-read from the node
                    // before every test; reusing the old value would test the wrong entry.
                    jTest = pNode["ResourceGridConfig_WorldXP"];
                    if(jTest != null && jTest != "null")
                    {
                        ResourceGridConfig_WorldXP = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                        ResourceGridConfig_WorldXP.Deserialize(pNode["ResourceGridConfig_WorldXP"]);
                    }
                    
                    // The SC and HC grids have no presence check and are always allocated, even
                    // when their keys are absent from the node.
                    ResourceGridConfig_WorldSC = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                    ResourceGridConfig_WorldSC.Deserialize(pNode["ResourceGridConfig_WorldSC"]);
                    
                    ResourceGridConfig_WorldHC = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                    ResourceGridConfig_WorldHC.Deserialize(pNode["ResourceGridConfig_WorldHC"]);
                 
                    TextConfig_LastPlayedTitle = new JSON_TextConfig();
                    TextConfig_LastPlayedTitle.Deserialize(pNode["TextConfig_LastPlayedTitle"]);

                    TextConfig_LastPlayedTime = new JSON_TextConfig();
                    TextConfig_LastPlayedTime.Deserialize(pNode["TextConfig_LastPlayedTime"]);

                    // Here the fetched node is passed on directly. It is the same child that
                    // indexing pNode again would return, as the two checks above do.
                    jTest = pNode["Scale_Icon_HC"];
                    if (jTest != null && jTest != "null")
                    {
                        Scale_Icon_HC = new ScreenFloat();
                        Scale_Icon_HC.Deserialize(jTest);
                    }
                }
            }
            
            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_ResolveWithWorld_1;
            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_ResolveWithWorld_2;
            
            public JSON_TextConfig TextConfig_FootNote;

            /// <summary>
            /// Text keys are kept as plain strings read with .Value; nothing here looks them up or
            /// checks that they exist.
            /// </summary>
            public string TextKey_Title;
            public string TextKey_Description_01;
            public string TextKey_Description_02;

            public string TextKey_WorldInfoTitle_1;
            public string TextKey_WorldInfoTitle_2;
            
            public string TextKey_LastPlayedTitle;
            public string TextKey_LastPlayedTime;

            public string TextKey_FootNote;

            public string TextKey_WorldLevel;

            /// <summary>
            /// Date and time formats are stored as given in the JSON; nothing in this class parses
            /// or validates them.
            /// </summary>
            public string TextFormat_Date;
            public string TextFormat_Time;
            
            /// <summary>
            /// Fills the layout objects first and the plain strings last. No step reads a field set
            /// by an earlier one, since every entry reads its own key, so the order can change
            /// without effect.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig();
                MenuConfig.Deserialize(pNode["MenuConfig"]);
                
                SpriteConfig_TitleBackground = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
                SpriteConfig_TitleBackground.Deserialize(pNode["SpriteConfig_TitleBackground"]);
                
                TextConfig_Title = new JSON_TextConfig();
                TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);

                TextConfig_Description_01 = new JSON_TextConfig();
                TextConfig_Description_01.Deserialize(pNode["TextConfig_Description_01"]);
                
                TextConfig_Description_02 = new JSON_TextConfig();
                TextConfig_Description_02.Deserialize(pNode["TextConfig_Description_02"]);
                
                TextConfig_WorldInfoTitle_1 = new JSON_TextConfig();
                TextConfig_WorldInfoTitle_1.Deserialize(pNode["TextConfig_WorldInfoTitle_1"]);

                TextConfig_WorldInfoTitle_2 = new JSON_TextConfig();
                TextConfig_WorldInfoTitle_2.Deserialize(pNode["TextConfig_WorldInfoTitle_2"]);

                SpriteConfig_WorldInfoBackground_1 = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
                SpriteConfig_WorldInfoBackground_1.Deserialize(pNode["SpriteConfig_WorldInfoBackground_1"]);

                SpriteConfig_WorldInfoBackground_2 = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
                SpriteConfig_WorldInfoBackground_2.Deserialize(pNode["SpriteConfig_WorldInfoBackground_2"]);
                
                // Each world block applies the optional-field rules of JSON_WorldInfoConfig on its
                // own, so one block may get a level text or XP grid while the other stays null.
                WorldInfoConfig_1 = new JSON_WorldInfoConfig();
                WorldInfoConfig_1.Deserialize(pNode["WorldInfoConfig_1"]);
                
                WorldInfoConfig_2 = new JSON_WorldInfoConfig();
                WorldInfoConfig_2.Deserialize(pNode["WorldInfoConfig_2"]);
                
                ButtonConfig_ResolveWithWorld_1 = new JSON_AssetMap_TK2D.JSON_ButtonConfig();
                ButtonConfig_ResolveWithWorld_1.Deserialize(pNode["ButtonConfig_ResolveWithWorld_1"]);

                ButtonConfig_ResolveWithWorld_2 = new JSON_AssetMap_TK2D.JSON_ButtonConfig();
                ButtonConfig_ResolveWithWorld_2.Deserialize(pNode["ButtonConfig_ResolveWithWorld_2"]);
                
                TextConfig_FootNote = new JSON_TextConfig();
                TextConfig_FootNote.Deserialize(pNode["TextConfig_FootNote"]);
                
                // .Value yields the node's text, so each key holds whatever string the JSON
                // supplies.
                TextKey_Title = pNode["TextKey_Title"].Value;
                TextKey_Description_01 = pNode["TextKey_Description_01"].Value;
                TextKey_Description_02 = pNode["TextKey_Description_02"].Value;

                TextKey_WorldInfoTitle_1 = pNode["TextKey_WorldInfoTitle_1"].Value;
                TextKey_WorldInfoTitle_2 = pNode["TextKey_WorldInfoTitle_2"].Value;
                
                TextKey_LastPlayedTitle = pNode["TextKey_LastPlayedTitle"].Value;
                TextKey_LastPlayedTime = pNode["TextKey_LastPlayedTime"].Value;

                TextKey_FootNote = pNode["TextKey_FootNote"].Value;

                TextKey_WorldLevel = pNode["TextKey_WorldLevel"].Value;

                TextFormat_Date = pNode["TextFormat_Date"].Value;
                TextFormat_Time = pNode["TextFormat_Time"].Value;
            }
        }

        /// <summary>
        /// Maps context names to complete board layouts, so one JSON section can carry several
        /// variants of the same board, picked by string key. Contexts stays null when the key fails
        /// the presence check. It is empty when the object has no members.
        /// </summary>
        public class JSON_ResourceOrderBoard : JSON_BaseSimple
        {
            /// <summary>
            /// One complete board layout: menu, title background, close button, a title icon with
            /// two positions, and four resource grids for the order and its detail areas. Each
            /// sub-config is always created, with no presence checks.
            /// </summary>
            public class JSON_ResourceOrderBoardConfig : JSON_BaseSimple
            {
                public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
                public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_TitleBackground;
                public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;

                /// <summary>
                /// The title icon is named by a plain asset string. It carries two separate
                /// positions, Origin and Left, each read from its own key.
                /// </summary>
                public string Asset_TitleIcon;
                public ScreenVector2 Pos_TitleIcon_Origin;
                public ScreenVector2 Pos_TitleIcon_Left;

                public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Order;
                public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Details_Reward;
                public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Details_Requirements;
                public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Details_HurryCost;
                
                public override void Deserialize(JSONNode pNode)
                {
                    MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig();
                    MenuConfig.Deserialize(pNode["MenuConfig"]);

                    SpriteConfig_TitleBackground = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
                    SpriteConfig_TitleBackground.Deserialize(pNode["SpriteConfig_TitleBackground"]);

                    ButtonConfig_Close = new JSON_AssetMap_TK2D.JSON_ButtonConfig();
                    ButtonConfig_Close.Deserialize(pNode["ButtonConfig_Close"]);

                    Asset_TitleIcon = pNode["Asset_TitleIcon"].Value;
                    Pos_TitleIcon_Origin = new ScreenVector2();
                    Pos_TitleIcon_Origin.Deserialize(pNode["Pos_TitleIcon_Origin"]);
                    Pos_TitleIcon_Left = new ScreenVector2();
                    Pos_TitleIcon_Left.Deserialize(pNode["Pos_TitleIcon_Left"]);

                    ResourceGrid_Order = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                    ResourceGrid_Order.Deserialize(pNode["ResourceGrid_Order"]);

                    ResourceGrid_Details_Reward = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                    ResourceGrid_Details_Reward.Deserialize(pNode["ResourceGrid_Details_Reward"]);

                    ResourceGrid_Details_Requirements = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                    ResourceGrid_Details_Requirements.Deserialize(pNode["ResourceGrid_Details_Requirements"]);

                    ResourceGrid_Details_HurryCost = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                    ResourceGrid_Details_HurryCost.Deserialize(pNode["ResourceGrid_Details_HurryCost"]);
                }
            }
            
            /// <summary>
            /// Keyed by the member names of the Contexts object; remains null until Deserialize
            /// finds that key.
            /// </summary>
            public Dictionary<string, JSON_ResourceOrderBoardConfig> Contexts;

            public override void Deserialize(JSONNode pNode)
            {
                // When this test fails nothing is assigned, so on a fresh object Contexts stays
                // null rather than empty, and lookups need a null check first.
                JSONNode jTest = pNode["Contexts"];
                if (jTest != null && jTest != "null")
                {
                    // AsObject views the node as a JSON object; its Count presizes the dictionary
                    // to one slot per member.
                    JSONClass jContexts = jTest.AsObject;
                    Contexts = new Dictionary<string, JSON_ResourceOrderBoardConfig>(jContexts.Count);
                    // Each member becomes its own config, deserialized from the member's value and
                    // stored under the member's name. For {"X":{...},"Y":{...}} the map gets two
                    // entries, X and Y, each with its own independent layout.
                    foreach (KeyValuePair<string, JSONNode> iPair in jContexts)
                    {
                        JSON_ResourceOrderBoardConfig resourceOrderBoardConfig = new JSON_ResourceOrderBoardConfig();
                        resourceOrderBoardConfig.Deserialize(iPair.Value);
                        Contexts.Add(iPair.Key, resourceOrderBoardConfig);
                    }
                }
            }
        }

        /// <summary>
        /// Layout for a details screen with headings for a quest line and a quest, and an
        /// objectives panel with its own texts and two button slots. It also holds a scrollable
        /// list, a finish button and status-square art. Like JSON_Quests it returns early on a node
        /// with no children, leaving every field null.
        /// </summary>
        public class JSON_QuestDetails : JSON_BaseSimple
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public JSON_AssetMap_TK2D.JSON_RectangleConfig RectangleConfig_ObjectivesPanel;
            public JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig;

            public JSON_TextConfig TextConfig_QuestLineName;
            public JSON_TextConfig TextConfig_QuestLineDescription;

            public JSON_TextConfig TextConfig_QuestName;
            public JSON_TextConfig TextConfig_QuestDescription;

            public JSON_TextConfig TextConfig_ObjectivesPanel_ObjectiveName;
            public JSON_TextConfig TextConfig_ObjectivesPanel_ObjectiveDescription;
            public JSON_TextConfig TextConfig_QuestObjective;

            /// <summary>
            /// Buttons here are given as separate position and size vectors rather than button
            /// configs, each read from its own key.
            /// </summary>
            public ScreenVector2 Pos_ObjectivesPanel_PayableButton;
            public ScreenVector2 Size_ObjectivesPanel_PayableButton;
            
            public ScreenVector2 Pos_ObjectivesPanel_DoableButton;
            public ScreenVector2 Size_ObjectivesPanel_DoableButton;

            public ScreenVector2 Pos_FinishButton;
            public ScreenVector2 Size_FinishButton;
            
            /// <summary>
            /// Positions the objective status square and names its sprite assets. These are a
            /// background, small and large variants for in-progress and complete, and only a large
            /// one for unstarted.
            /// </summary>
            public class JSON_QuestObjectives_StatusSquare : JSON_BaseSimple
            {
                public ScreenVector2 Pos_ObjectiveStatusSquare;
                public string Background;

                public string Unstarted_Large;
                public string InProgress_Small;
                public string InProgress_Large;
                public string Complete_Small;
                public string Complete_Large;

                public override void Deserialize(JSONNode pNode)
                {
                    Pos_ObjectiveStatusSquare = new ScreenVector2();
                    Pos_ObjectiveStatusSquare.Deserialize(pNode["Pos_ObjectiveStatusSquare"]);

                    // These strings are read through the node's implicit string conversion, not
                    // through .Value as in the other classes.
                    Background = pNode["Background"];
                    
                    Unstarted_Large = pNode["Unstarted_Large"];
                    InProgress_Small = pNode["InProgress_Small"];
                    InProgress_Large = pNode["InProgress_Large"];
                    Complete_Small = pNode["Complete_Small"];
                    Complete_Large = pNode["Complete_Large"];
                }
            }

            public JSON_QuestObjectives_StatusSquare StatusSquare;
            
            public override void Deserialize(JSONNode pNode)
            {
                if(pNode.Count == 0)
                {
                    return;
                }

                // Past the empty-node guard, every field is created unconditionally; there are no
                // per-key presence checks in this class.
                MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig();
                MenuConfig.Deserialize(pNode["MenuConfig"]);

                RectangleConfig_ObjectivesPanel = new JSON_AssetMap_TK2D.JSON_RectangleConfig();
                RectangleConfig_ObjectivesPanel.Deserialize(pNode["RectangleConfig_ObjectivesPanel"]);
                
                ScrollableMenuConfig = new JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig();
                ScrollableMenuConfig.Deserialize(pNode["ScrollableMenuConfig"]);
                
                TextConfig_QuestLineName = new JSON_TextConfig();
                TextConfig_QuestLineName.Deserialize(pNode["TextConfig_QuestLineName"]);

                TextConfig_QuestLineDescription = new JSON_TextConfig();
                TextConfig_QuestLineDescription.Deserialize(pNode["TextConfig_QuestLineDescription"]);

                TextConfig_QuestName = new JSON_TextConfig();
                TextConfig_QuestName.Deserialize(pNode["TextConfig_QuestName"]);

                TextConfig_QuestDescription = new JSON_TextConfig();
                TextConfig_QuestDescription.Deserialize(pNode["TextConfig_QuestDescription"]);
                
                TextConfig_ObjectivesPanel_ObjectiveName = new JSON_TextConfig();
                TextConfig_ObjectivesPanel_ObjectiveName.Deserialize(pNode["TextConfig_ObjectivesPanel_ObjectiveName"]);

                TextConfig_ObjectivesPanel_ObjectiveDescription = new JSON_TextConfig();
                TextConfig_ObjectivesPanel_ObjectiveDescription.Deserialize(pNode["TextConfig_ObjectivesPanel_ObjectiveDescription"]);
                
                TextConfig_QuestObjective = new JSON_TextConfig();
                TextConfig_QuestObjective.Deserialize(pNode["TextConfig_QuestObjective"]);
                
                Pos_ObjectivesPanel_PayableButton = new ScreenVector2();
                Pos_ObjectivesPanel_PayableButton.Deserialize(pNode["Pos_ObjectivesPanel_PayableButton"]);

                Size_ObjectivesPanel_PayableButton = new ScreenVector2();
                Size_ObjectivesPanel_PayableButton.Deserialize(pNode["Size_ObjectivesPanel_PayableButton"]);
                
                Pos_ObjectivesPanel_DoableButton = new ScreenVector2();
                Pos_ObjectivesPanel_DoableButton.Deserialize(pNode["Pos_ObjectivesPanel_DoableButton"]);

                Size_ObjectivesPanel_DoableButton = new ScreenVector2();
                Size_ObjectivesPanel_DoableButton.Deserialize(pNode["Size_ObjectivesPanel_DoableButton"]);
                
                Pos_FinishButton = new ScreenVector2();
                Pos_FinishButton.Deserialize(pNode["Pos_FinishButton"]);
                
                Size_FinishButton = new ScreenVector2();
                Size_FinishButton.Deserialize(pNode["Size_FinishButton"]);

                StatusSquare = new JSON_QuestObjectives_StatusSquare();
                // StatusSquare is created last and reads only its own StatusSquare child. Its
                // fields therefore come from that nested object, not from keys at this level.
                StatusSquare.Deserialize(pNode["StatusSquare"]);
            }
        }

        /// <summary>
        /// Layout for a popup that lists missing resources. It has a close button, a button with a
        /// cost, a free-purchase cross-out with rotated text, and description text chosen from a
        /// dictionary of keys. There is no empty-node guard, so the vectors and configs built here
        /// are always created. TextKeys_Description, TextConfig_Count and TextConfig_Free are
        /// produced by helper methods on the node rather than by local constructors.
        /// </summary>
        public class JSON_NotEnoughResources : JSON_BaseSimple
        {
            public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            
            /// <summary>
            /// Five values lay out the missing-resources list: a start position, text and icon
            /// offsets, a spacing vector and an icon scale, each read from its own key.
            /// </summary>
            public ScreenVector2 Pos_MissingResources;
            public ScreenVector2 Offset_MissingResources_Text;
            public ScreenVector2 Offset_MissingResources_Icon;
            public ScreenVector2 Spacing_MissingResources;
            public ScreenFloat Scale_MissingResource_Icon;

            public ScreenVector2 Pos_DooberTransaction;

            public ScreenVector2 Pos_Button_Close;
            public string Asset_Button_Close_Normal;
            public string Asset_Button_Close_Pressed;
            public string Asset_Close_Overlay;
            
            public string Asset_Free_CrossOut;
            public ScreenVector2 Pos_Free_Asset;
            public string Free_To_Buy;
            public JSON_TextConfig TextConfig_Free;
            public float Free_Text_Rotation;

            public JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig;

            public JSON_TextConfig TextConfig_Title;
            public JSON_TextConfig TextConfig_Description;
            /// <summary>
            /// Description keys are held as a string-to-string map, so the text used can vary by a
            /// string key instead of being fixed to one.
            /// </summary>
            public Dictionary<string, string> TextKeys_Description;
            public JSON_TextConfig TextConfig_Count;

            public JSON_NotEnoughResources() {}

            public override void Deserialize(JSONNode pNode)
            {
                MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig();
                MenuConfig.Deserialize(pNode["MenuConfig"]);

                Pos_MissingResources = new ScreenVector2();
                Pos_MissingResources.Deserialize(pNode["Pos_MissingResources"]);

                Offset_MissingResources_Text = new ScreenVector2();
                Offset_MissingResources_Text.Deserialize(pNode["Offset_MissingResources_Text"]);

                Offset_MissingResources_Icon = new ScreenVector2();
                Offset_MissingResources_Icon.Deserialize(pNode["Offset_MissingResources_Icon"]);

                Spacing_MissingResources = new ScreenVector2();
                Spacing_MissingResources.Deserialize(pNode["Spacing_MissingResources"]);

                Scale_MissingResource_Icon = new ScreenFloat();
                Scale_MissingResource_Icon.Deserialize(pNode["Scale_MissingResource_Icon"]);

                Pos_DooberTransaction = new ScreenVector2();
                Pos_DooberTransaction.Deserialize(pNode["Pos_DooberTransaction"]);

                Pos_Button_Close = new ScreenVector2();
                Pos_Button_Close.Deserialize(pNode["Pos_Button_Close"]);

                // Close-button assets use the implicit string conversion, while the free-purchase
                // strings further down use .Value.
                Asset_Button_Close_Normal = pNode["Asset_Button_Close_Normal"];
                Asset_Button_Close_Pressed = pNode["Asset_Button_Close_Pressed"];
                Asset_Close_Overlay = pNode["Asset_Close_Overlay"];


                ButtonWithCostConfig = new JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig();
                ButtonWithCostConfig.Deserialize(pNode["ButtonWithCostConfig"]);

                TextConfig_Title = new JSON_TextConfig();
                TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);

                TextConfig_Description = new JSON_TextConfig();
                TextConfig_Description.Deserialize(pNode["TextConfig_Description"]);

                // These two fields come from helper methods that take the key name directly,
                // instead of the construct-then-Deserialize pattern used elsewhere in this class.
                TextKeys_Description = pNode.GetStringToStringDictionary("TextKeys_Description");

                TextConfig_Count = pNode.GetObject<JSON_TextConfig>("TextConfig_Count");

                // The free-purchase fields are read after the text configs. Each reads its own
                // key, so their place in the sequence has no effect on the result.
                Asset_Free_CrossOut = pNode["Asset_Free_CrossOut"].Value;

                Pos_Free_Asset = new ScreenVector2();
                Pos_Free_Asset.Deserialize(pNode["Pos_Free_Asset"]);

                Free_To_Buy = pNode["Free_To_Buy"].Value;
                TextConfig_Free = pNode.GetObject<JSON_TextConfig>("TextConfig_Free");
                // AsFloat parses the node's text as a float and gives 0 when it cannot, so an
                // absent rotation reads as 0.
                Free_Text_Rotation = pNode["Free_Text_Rotation"].AsFloat;
            }
        }

        public partial class JSON_LevelUp : JSON_BaseSimple
        {
            /// <summary>
            /// Holds two timings and an end scale for the level-up amount. Each is read with
            /// AsFloat, so any missing value reads as 0.
            /// </summary>
            public class JSON_LevelUpPresentationConfig : JSON_BaseSimple
            {
                public float Time_StartScale_LevelUpAmount;
                public float Scale_End_LevelUpAmount;
                public float Time_ScaleSettle_LevelUpAmount;

                public JSON_LevelUpPresentationConfig() { }
                
                public override void Deserialize(JSONNode pNode)
                {
                    Time_StartScale_LevelUpAmount = pNode["Time_StartScale_LevelUpAmount"].AsFloat;
                    Scale_End_LevelUpAmount = pNode["Scale_End_LevelUpAmount"].AsFloat;
                    Time_ScaleSettle_LevelUpAmount = pNode["Time_ScaleSettle_LevelUpAmount"].AsFloat;
                }
            }
            
            /// <summary>
            /// Fills this part of the level-up settings from the node: title, level texts, reward
            /// grids, an icon background with colour values and speeds, and a new-item marker. It
            /// also reads the accept button, the doober delay, a background VFX context and the
            /// nested presentation settings. Every field except TextKey_Level is overwritten on
            /// each call.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig();
                MenuConfig.Deserialize(pNode["MenuConfig"]);

                Asset_TitleBackground = pNode["Asset_TitleBackground"].Value;
                Pos_TitleBackground = new ScreenVector2();
                Pos_TitleBackground.Deserialize(pNode["Pos_TitleBackground"]);
                Size_TitleBackground = new ScreenVector2();
                Size_TitleBackground.Deserialize(pNode["Size_TitleBackground"]);
                // The anchor's name is converted to tk2dBaseSprite.Anchor through ToEnum, so the
                // JSON text must name a member of that enum.
                Anchor_TitleBackground = pNode["Anchor_TitleBackground"].Value.ToEnum<tk2dBaseSprite.Anchor>();

                TextConfig_Title = new JSON_TextConfig();
                TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);

                TextConfig_LevelUpAmount = new JSON_TextConfig();
                TextConfig_LevelUpAmount.Deserialize(pNode["TextConfig_LevelUpAmount"]);

                TextConfig_Collect = new JSON_TextConfig();
                TextConfig_Collect.Deserialize(pNode["TextConfig_Collect"]);

                TextKey_Title = pNode["TextKey_Title"].Value;
                TextKey_Collect = pNode["TextKey_Collect"].Value;

                // When this check fails TextKey_Level is not assigned, so it keeps whatever value
                // it held before the call rather than being reset.
                JSONNode jTest = pNode["TextKey_Level"];
                if(jTest != null && jTest != "null")
                {
                    TextKey_Level = jTest.Value;
                }

                ResourceGrid_CurrencyReward = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                ResourceGrid_CurrencyReward.Deserialize(pNode["ResourceGrid_CurrencyReward"]);

                ResourceGrid_Rewards = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                ResourceGrid_Rewards.Deserialize(pNode["ResourceGrid_Rewards"]);

                Asset_IconBackground = pNode["Asset_IconBackground"].Value;
                // The colour is read as an array and each element is copied with AsInt into a list
                // presized to the array's length. For example, [255, 200, 0, 255] yields four
                // entries in the same order, and an element that does not parse as an integer
                // reads as 0.
                JSONArray jColors = pNode["Color_IconBackground"].AsArray;
                Color_IconBackground = new List<int>(jColors.Count);
                foreach (JSONNode jColor in jColors)
                {
                    Color_IconBackground.Add(jColor.AsInt);
                }
                
                // Rotation and scale speeds are plain floats that read as 0 when absent or not
                // numeric.
                Angle_IconBackground_RotationSpeed = pNode["Angle_IconBackground_RotationSpeed"].AsFloat;
                ScaleSpeed_IconBackground = pNode["ScaleSpeed_IconBackground"].AsFloat;
                
                Asset_NewIcon = pNode["Asset_NewIcon"].Value;
                Offset_NewIcon = new ScreenVector2();
                Offset_NewIcon.Deserialize(pNode["Offset_NewIcon"]);


                ButtonConfig_Accept = new JSON_AssetMap_TK2D.JSON_ButtonConfig();
                ButtonConfig_Accept.Deserialize(pNode["ButtonConfig_Accept"]);

                Asset_Overlay_Accept = pNode["Asset_Overlay_Accept"].Value;

                // DooberDelay uses the same AsFloat rule, so a missing delay reads as 0.
                DooberDelay = pNode["DooberDelay"].AsFloat;


                // The VFX context is kept as a name string and its position is read separately
                // from its own key.
                VFXContext_BackgroundEffect = pNode["VFXContext_BackgroundEffect"].Value;

                Pos_VFX_BackgroundEffect = new ScreenVector2();
                Pos_VFX_BackgroundEffect.Deserialize(pNode["Pos_VFX_BackgroundEffect"]);
                
                Offset_XPIcon = new ScreenVector2();
                Offset_XPIcon.Deserialize(pNode["Offset_XPIcon"]);
                
                // The presentation config reads its own child node, so its three values live under
                // LevelUpPresentationConfig in the JSON, not at this level.
                LevelUpPresentationConfig = new JSON_LevelUpPresentationConfig();
                LevelUpPresentationConfig.Deserialize(pNode["LevelUpPresentationConfig"]);
            }
        }
    }
}
