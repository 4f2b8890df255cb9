/*
 * Turns SimpleJSON nodes into configuration objects for several screens: a world editor context, a
 * decal selection menu, a user info HUD with per-tab layouts, a like notification and the world
 * editor's tool buttons. Each class here extends JSON_BaseSimple and overrides Deserialize, which
 * creates the nested objects and hands each one the sub-node under a key spelled like the field it
 * fills, so one call on an outer object fills its whole tree. Keys read without a check act as
 * required. Keys wrapped in the null and "null" test are optional and leave the field at its prior
 * value when absent. Fields stay null until Deserialize runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RALREVAN.Util;
using JSON_TextConfig = RALREVAN.TK2D.RALREVANText.JSON_TextConfig;
using JSON_ButtonConfig = RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig;
using JSON_MenuConfig = RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig;
using JSON_ScreenPositions_TK2D = RALREVAN.TK2D.JSON_ScreenPositions_TK2D;
using JSON_ScrollableMenuConfig = RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig;
using ProgressBar = RALREVAN.TK2D.ProgressBar;
using SimpleJSON;


#region --------------------------------------------------------- NAMESPACE

namespace RALREVAN.WB
{
#endregion//------------------------------------------------------- NAMESPACE



#region --------------------------------------------------------- CLASS

public partial class JSON_Menus_WB : JSON_BaseSimple
{

#region --------------------------------------------------------- PUBLIC CLASSES

    /// <summary>
    /// Root position plus confirm and cancel button configs for a world editor context. All three
    /// keys are read without a presence check, so after Deserialize each field is a new instance,
    /// and what an absent key yields is left to ScreenVector2 and JSON_ButtonConfig.
    /// </summary>
    public class JSON_Context_WorldEditor : JSON_BaseSimple
    {
        public override void Deserialize( JSONNode pNode )
        {
            Pos_Root = new ScreenVector2();
            Pos_Root.Deserialize( pNode[ "Pos_Root" ] );

            ButtonConfig_Confirm = new JSON_ButtonConfig();
            ButtonConfig_Confirm.Deserialize( pNode[ "ButtonConfig_Confirm" ] );

            ButtonConfig_Cancel = new JSON_ButtonConfig();
            ButtonConfig_Cancel.Deserialize( pNode[ "ButtonConfig_Cancel" ] );
        }


        /// <summary>
        /// Null until Deserialize runs. Each call replaces these with fresh objects rather than
        /// updating the old ones.
        /// </summary>
        public ScreenVector2 Pos_Root;
        public JSON_ButtonConfig ButtonConfig_Confirm;
        public JSON_ButtonConfig ButtonConfig_Cancel;
    }




    /// <summary>
    /// Decal selection menu: a menu frame, a title image and text, an extra background switched by
    /// a ScreenBool, and the count, first position and offset for selectable decals, plus one decal
    /// view template.
    /// </summary>
    public class JSON_DecalSelection : JSON_BaseSimple
    {
        /// <summary>
        /// Layout for one selectable decal entry: its button, a background asset per category, an
        /// icon background, the decal's own position and scale, and a rotation speed.
        /// </summary>
        public class JSON_View_SelectableDecal : JSON_BaseSimple
        {
            public override void Deserialize( JSONNode pNode )
            {
                ButtonConfig = new JSON_ButtonConfig();
                ButtonConfig.Deserialize( pNode[ "ButtonConfig" ] );

                // The category map is read as an object. The new dictionary is given lObj.Count as
                // capacity so it does not regrow while every pair is copied.
                JSONClass lObj = pNode[ "Assets_SelectionBackground_ByCategory" ].AsObject;
                Assets_SelectionBackground_ByCategory = new Dictionary<string, string>( lObj.Count );
                foreach( KeyValuePair<string, JSONNode> lPair in lObj )
                {
                    // Stores the node's string Value. For example, {"A":"bg_a","B":"bg_b"} gives
                    // two entries, A to bg_a and B to bg_b.
                    Assets_SelectionBackground_ByCategory.Add( lPair.Key, lPair.Value.Value );
                }

                Pos_DecalIcon_Background = new ScreenVector2();
                Pos_DecalIcon_Background.Deserialize( pNode[ "Pos_DecalIcon_Background" ] );

                // Asset names are kept as plain strings and not checked against any asset list
                // here.
                Asset_DecalIcon_Background = pNode[ "Asset_DecalIcon_Background" ].Value;

                Pos_DecalAsset = new ScreenVector2();
                Pos_DecalAsset.Deserialize( pNode[ "Pos_DecalAsset" ] );

                Scale_DecalAsset = new ScreenVector2();
                Scale_DecalAsset.Deserialize( pNode[ "Scale_DecalAsset" ] );

                // Stored as read by AsFloat; no unit conversion happens in this class.
                RotationSpeed_InDeg = pNode[ "RotationSpeed_InDeg" ].AsFloat;
            }


            /// <summary>
            /// Created fresh on every Deserialize call, like every other object field of this view.
            /// </summary>
            public JSON_ButtonConfig ButtonConfig;

            public Dictionary<string, string> Assets_SelectionBackground_ByCategory;

            public ScreenVector2 Pos_DecalIcon_Background;
            public string Asset_DecalIcon_Background;

            public ScreenVector2 Pos_DecalAsset;
            public ScreenVector2 Scale_DecalAsset;

            public float RotationSpeed_InDeg;
        }



        /// <summary>
        /// Every key is read unguarded, in the order frame, title, extra background, then decal
        /// layout. Each nested object is created just before its own Deserialize call.
        /// </summary>
        public override void Deserialize( JSONNode pNode )
        {
            MenuConfig = new JSON_MenuConfig();
            MenuConfig.Deserialize( pNode[ "MenuConfig" ] );

            Pos_TitleImage = new ScreenVector2();
            Pos_TitleImage.Deserialize( pNode[ "Pos_TitleImage" ] );
            Asset_TitleImage = pNode[ "Asset_TitleImage" ].Value;

            TextConfig_Title = new JSON_TextConfig();
            TextConfig_Title.Deserialize( pNode[ "TextConfig_Title" ] );

            // The extra background's position and asset are read whether or not
            // ShowBackgroundExtra is set; nothing here acts on the flag.
            ShowBackgroundExtra = new ScreenBool();
            ShowBackgroundExtra.Deserialize( pNode[ "ShowBackgroundExtra" ] );
            Pos_BackgroundExtra = new ScreenVector2();
            Pos_BackgroundExtra.Deserialize( pNode[ "Pos_BackgroundExtra" ] );
            Asset_BackgroundExtra = pNode[ "Asset_BackgroundExtra" ].Value;

            // The count, first position and offset are stored as read; no decal positions are
            // computed in this class.
            NumSelectableDecals = pNode[ "NumSelectableDecals" ].AsInt;
            Pos_FirstDecal = new ScreenVector2();
            Pos_FirstDecal.Deserialize( pNode[ "Pos_FirstDecal" ] );
            Offset_SelectableDecals = new ScreenVector2();
            Offset_SelectableDecals.Deserialize( pNode[ "Offset_SelectableDecals" ] );
            // A single view template is read, whatever NumSelectableDecals holds.
            View_SelectableDecal = new JSON_View_SelectableDecal();
            View_SelectableDecal.Deserialize( pNode[ "View_SelectableDecal" ] );
            // Kept as a plain string, read without a presence check like the rest of this method.
            VFXContext_SelectableDecal = pNode[ "VFXContext_SelectableDecal" ].Value;
        }


        public JSON_MenuConfig MenuConfig;

        public ScreenVector2 Pos_TitleImage;
        public string Asset_TitleImage;
        public JSON_TextConfig TextConfig_Title;

        public ScreenBool ShowBackgroundExtra;
        public ScreenVector2 Pos_BackgroundExtra;
        public string Asset_BackgroundExtra;

        public int NumSelectableDecals;
        public ScreenVector2 Pos_FirstDecal;
        public ScreenVector2 Offset_SelectableDecals;
        public string VFXContext_SelectableDecal;
        public JSON_View_SelectableDecal View_SelectableDecal;
    }



    /// <summary>
    /// User info HUD: a town-info menu frame, town-name, net-worth and extra backgrounds with their
    /// texts, and per-tab layouts keyed by Menu_UserInfoBase.Tabs. The top-level keys are all read
    /// unguarded, and only the tab data has optional keys.
    /// </summary>
    public class JSON_HUD_UserInfo : JSON_BaseSimple
    {
        /// <summary>
        /// Layout for one HUD tab. The tab image, icon, icon size and scroll config are required,
        /// and most other keys are optional.
        /// </summary>
        public class JSON_TabData : JSON_BaseSimple
        {
            /// <summary>
            /// Panel layout for an unlocked landmark: one locked-background asset, plus position
            /// and size for a locked and a normal background.
            /// </summary>
            public class JSON_UnlockedLandmark : JSON_BaseSimple
            {
                /// <summary>
                /// All four vectors are created before any is filled. Every key here is required
                /// and read without a presence check.
                /// </summary>
                public override void Deserialize( JSONNode pNode )
                {
                    Asset_LockedBackground = pNode[ "Asset_LockedBackground" ].Value;

                    Pos_LockedBackground = new ScreenVector2();
                    Size_LockedBackground = new ScreenVector2();
                    Pos_Background = new ScreenVector2();
                    Size_Background = new ScreenVector2();

                    Pos_LockedBackground.Deserialize( pNode[ "Pos_LockedBackground" ] );
                    Size_LockedBackground.Deserialize( pNode[ "Size_LockedBackground" ] );
                    Pos_Background.Deserialize( pNode[ "Pos_Background" ] );
                    Size_Background.Deserialize( pNode[ "Size_Background" ] );
                }


                public string Asset_LockedBackground;
                public ScreenVector2 Pos_LockedBackground;
                public ScreenVector2 Size_LockedBackground;
                public ScreenVector2 Pos_Background;
                public ScreenVector2 Size_Background;
            }



            /// <summary>
            /// Works in two phases. First most object-typed fields are created, so they are never
            /// null afterward. Then the keys are read, required ones first and optional ones behind
            /// the null and "null" test. An absent optional object keeps its empty instance, and an
            /// absent optional string, float or enum keeps its default: null, 0 or the enum's zero
            /// value.
            /// </summary>
            public override void Deserialize( JSONNode pNode )
            {
                Pos_Tab = new ScreenVector2();
                Pos_Icon = new ScreenVector2();
                ScaledSize_Icon = new ScreenVector2();
                // Both this list and Size_Entries are replaced later by GetObjectList_Optional, so
                // the empty lists made here are overwritten.
                Pos_RibbonEntryTitles = new List<ScreenVector2>();
                Pos_TitleCurrency = new ScreenVector2();
                Pos_New = new ScreenVector2();
                Pos_GeneralBackground = new ScreenVector2();
                Size_GeneralBackground = new ScreenVector2();
                ScrollableConfig = new JSON_ScrollableMenuConfig();
                Size_Entries = new List<ScreenVector2>();
                Resources = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
                TextConfig_TownName = new JSON_TextConfig();
                TextConfig_Reach = new JSON_TextConfig();
                TextConfig_ReachAmount = new JSON_TextConfig();
                TextConfig_ToUnlock = new JSON_TextConfig();
                TextConfig_LandmarkTitle = new JSON_TextConfig();
                TextConfig_TitleLikeInfo = new JSON_TextConfig();
                TextConfig_LikeAmountInfo = new JSON_TextConfig();
                TextConfig_TitleHouseUpgradeInfo = new JSON_TextConfig();
                TextConfig_HouseUpgradeAmountInfo = new JSON_TextConfig();
                TextConfig_TitlePlayerVisitsInfo = new JSON_TextConfig();
                TextConfig_PlayerVisitsAmountInfo = new JSON_TextConfig();
                TextConfig_TitleFollowerInfo = new JSON_TextConfig();
                TextConfig_FollowerAmountInfo = new JSON_TextConfig();
                TextConfig_XPProgressTitle = new JSON_TextConfig();
                ProgressBarConfig = new ProgressBar.ConfigData();
                Pos_XPIcon = new ScreenVector2();
                TextConfig_XPProgress = new JSON_TextConfig();


                // Required keys, read without any presence check.
                Pos_Tab.Deserialize( pNode[ "Pos_Tab" ] );
                Pos_Icon.Deserialize( pNode[ "Pos_Icon" ] );
                ScaledSize_Icon.Deserialize( pNode[ "ScaledSize_Icon" ] );
                ScrollableConfig.Deserialize( pNode[ "ScrollableConfig" ] );


                // Both tab strings are taken unguarded from the node's Value.
                Asset_Tab = pNode[ "Asset_Tab" ].Value;
                Icon_Tab = pNode[ "Icon_Tab" ].Value;

                // Whatever GetObjectList_Optional returns replaces the empty list made above.
                Size_Entries = pNode.GetObjectList_Optional< ScreenVector2 >( "Size_Entries" );

                // Guard used for the rest of the method: the node is used only if it is neither
                // null nor equal to the string "null". For example, with no "Pos_New" key, Pos_New
                // stays the fresh ScreenVector2 made above instead of becoming null.
                JSONNode lNode = pNode[ "Resources" ];
                if ( lNode != null && lNode != "null" )
                    Resources.Deserialize( lNode );

                lNode = pNode[ "TextConfig_TownName" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_TownName.Deserialize( lNode );

                lNode = pNode[ "TextConfig_Reach" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_Reach.Deserialize( lNode );

                lNode = pNode[ "TextConfig_ReachAmount" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_ReachAmount.Deserialize( lNode );

                lNode = pNode[ "TextConfig_ToUnlock" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_ToUnlock.Deserialize( lNode );

                lNode = pNode[ "TextConfig_LandmarkTitle" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_LandmarkTitle.Deserialize( lNode );

                lNode = pNode[ "Asset_RibbonEntryTitle" ];
                if ( lNode != null && lNode != "null" )
                    Asset_RibbonEntryTitle = lNode.Value;

                // Like Size_Entries, the list made above is replaced by the returned one.
                Pos_RibbonEntryTitles = pNode.GetObjectList_Optional< ScreenVector2 >( "Pos_RibbonEntryTitles" );

                lNode = pNode[ "Asset_TitleCurrency" ];
                if ( lNode != null && lNode != "null" )
                    Asset_TitleCurrency = lNode.Value;

                lNode = pNode[ "Pos_TitleCurrency" ];
                if ( lNode != null && lNode != "null" )
                    Pos_TitleCurrency.Deserialize( lNode );

                lNode = pNode[ "TextKey_Reach" ];
                if ( lNode != null && lNode != "null" )
                    TextKey_Reach = lNode.Value;

                lNode = pNode[ "TextKey_ToUnlock" ];
                if ( lNode != null && lNode != "null" )
                    TextKey_ToUnlock = lNode.Value;

                lNode = pNode[ "Asset_Rays" ];
                if ( lNode != null && lNode != "null" )
                    Asset_Rays = lNode.Value;

                lNode = pNode[ "Asset_New" ];
                if ( lNode != null && lNode != "null" )
                    Asset_New = lNode.Value;

                // Color_Rays is a new list on every call, sized to the array's Count.
                JSONArray lArr = pNode[ "Color_Rays" ].AsArray;
                Color_Rays = new List< int >( lArr.Count );
                if ( lArr != null && lArr != "null" )
                {
                    // Each element is converted with AsInt in array order, so [3, 7] gives a list
                    // holding 3 then 7.
                    for ( int i = 0; i < lArr.Count; i++ )
                    {
                        Color_Rays.Add( lArr[ i ].AsInt );
                    }
                }

                lNode = pNode[ "Pos_New" ];
                if ( lNode != null && lNode != "null" )
                    Pos_New.Deserialize( lNode );

                // Unlike the other nested objects, UnlockedLandmark is created only when its node
                // is present, so it stays null when the key is missing.
                lNode = pNode[ "UnlockedLandmark" ];
                if ( lNode != null && lNode != "null" )
                {
                    UnlockedLandmark = new JSON_UnlockedLandmark();
                    UnlockedLandmark.Deserialize( lNode );
                }

                lNode = pNode[ "Asset_GeneralBackground" ];
                if ( lNode != null && lNode != "null" )
                    Asset_GeneralBackground = lNode.Value;

                lNode = pNode[ "Pos_GeneralBackground" ];
                if ( lNode != null && lNode != "null" )
                    Pos_GeneralBackground.Deserialize( lNode );

                lNode = pNode[ "Size_GeneralBackground" ];
                if ( lNode != null && lNode != "null" )
                    Size_GeneralBackground.Deserialize( lNode );

                // Enum.Parse turns the anchor name into tk2dBaseSprite.Anchor. It is
                // case-sensitive here and throws ArgumentException for a name the enum does not
                // define. When the key is absent the field keeps the enum's zero value.
                lNode = pNode[ "Anchor_GeneralBackground" ];
                if ( lNode != null && lNode != "null" )
                    Anchor_GeneralBackground = (tk2dBaseSprite.Anchor)Enum.Parse( typeof( tk2dBaseSprite.Anchor ), lNode.Value );

                lNode = pNode[ "TextConfig_TitleHouseUpgradeInfo" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_TitleHouseUpgradeInfo.Deserialize( lNode );

                lNode = pNode[ "TextConfig_HouseUpgradeAmountInfo" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_HouseUpgradeAmountInfo.Deserialize( lNode );

                lNode = pNode[ "TextConfig_TitlePlayerVisitsInfo" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_TitlePlayerVisitsInfo.Deserialize( lNode );

                lNode = pNode[ "TextConfig_PlayerVisitsAmountInfo" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_PlayerVisitsAmountInfo.Deserialize( lNode );

                lNode = pNode[ "TextConfig_TitleFollowerInfo" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_TitleFollowerInfo.Deserialize( lNode );

                lNode = pNode[ "TextConfig_FollowerAmountInfo" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_FollowerAmountInfo.Deserialize( lNode );

                lNode = pNode[ "TextConfig_TitleLikeInfo" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_TitleLikeInfo.Deserialize( lNode );

                lNode = pNode[ "TextConfig_LikeAmountInfo" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_LikeAmountInfo.Deserialize( lNode );

                lNode = pNode[ "TextKey_HouseUpgrade" ];
                if ( lNode != null && lNode != "null" )
                    TextKey_HouseUpgrade = lNode.Value;

                lNode = pNode[ "TextKey_PlayerVisits" ];
                if ( lNode != null && lNode != "null" )
                    TextKey_PlayerVisits = lNode.Value;

                lNode = pNode[ "TextKey_Follower" ];
                if ( lNode != null && lNode != "null" )
                    TextKey_Follower = lNode.Value;

                lNode = pNode[ "TextKey_Like" ];
                if ( lNode != null && lNode != "null" )
                    TextKey_Like = lNode.Value;

                lNode = pNode[ "TextConfig_XPProgressTitle" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_XPProgressTitle.Deserialize( lNode );

                // The key is read again through pNode; this gives the same node as lNode, so the
                // stored text is the same.
                lNode = pNode[ "TextKey_XPProgressTitle" ];
                if ( lNode != null && lNode != "null" )
                    TextKey_XPProgressTitle = pNode[ "TextKey_XPProgressTitle" ].Value;

                lNode = pNode[ "ProgressBarConfig" ];
                if ( lNode != null && lNode != "null" )
                    ProgressBarConfig.Deserialize( lNode );

                lNode = pNode[ "Pos_XPIcon" ];
                if ( lNode != null && lNode != "null" )
                    Pos_XPIcon.Deserialize( lNode );

                lNode = pNode[ "TextConfig_XPProgress" ];
                if ( lNode != null && lNode != "null" )
                    TextConfig_XPProgress.Deserialize( lNode );

                // Both display ratios stay 0 when their keys are missing. Nothing here checks
                // their range or their order relative to each other.
                lNode = pNode[ "Ratio_DisplayProgress_0" ];
                if ( lNode != null && lNode != "null" )
                    Ratio_DisplayProgress_0 = lNode.AsFloat;

                lNode = pNode[ "Ratio_DisplayProgress_1" ];
                if ( lNode != null && lNode != "null" )
                    Ratio_DisplayProgress_1 = lNode.AsFloat;

                lNode = pNode[ "TextKey_XPProgress" ];
                if ( lNode != null && lNode != "null" )
                    TextKey_XPProgress = pNode[ "TextKey_XPProgress" ].Value;

            }


            public string Asset_Tab;
            public ScreenVector2 Pos_Tab;

            public string Icon_Tab;
            public ScreenVector2 Pos_Icon;
            public ScreenVector2 ScaledSize_Icon;

            public JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableConfig;
            /// <summary>
            /// Holds what GetObjectList_Optional returned for the key of the same name.
            /// </summary>
            public List< ScreenVector2 > Size_Entries;
            public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid Resources;

            public string Asset_Rays;
            /// <summary>
            /// Filled in array order from "Color_Rays" by AsInt.
            /// </summary>
            public List< int > Color_Rays;

            public string Asset_New;
            public ScreenVector2 Pos_New;

            public string Asset_RibbonEntryTitle;
            public List< ScreenVector2 > Pos_RibbonEntryTitles;
            public string Asset_TitleCurrency;
            public ScreenVector2 Pos_TitleCurrency;
            public JSON_TextConfig TextConfig_TownName;
            public JSON_TextConfig TextConfig_Reach;
            public JSON_TextConfig TextConfig_ReachAmount;
            public JSON_TextConfig TextConfig_ToUnlock;
            public JSON_TextConfig TextConfig_LandmarkTitle;

            public string TextKey_Reach;
            public string TextKey_ToUnlock;

            /// <summary>
            /// Null unless the tab's JSON has an UnlockedLandmark node.
            /// </summary>
            public JSON_UnlockedLandmark UnlockedLandmark;

            public JSON_TextConfig TextConfig_XPProgressTitle;
            public string TextKey_XPProgressTitle;

            public ProgressBar.ConfigData ProgressBarConfig;

            public ScreenVector2 Pos_XPIcon;
            public JSON_TextConfig TextConfig_XPProgress;
            /// <summary>
            /// Zero unless given in the JSON; both ratios are floats read by AsFloat.
            /// </summary>
            public float Ratio_DisplayProgress_0;
            public float Ratio_DisplayProgress_1;
            public string TextKey_XPProgress;
            public string Asset_GeneralBackground;
            public ScreenVector2 Pos_GeneralBackground;
            public ScreenVector2 Size_GeneralBackground;
            /// <summary>
            /// The enum's zero value unless Anchor_GeneralBackground is present and parses.
            /// </summary>
            public tk2dBaseSprite.Anchor Anchor_GeneralBackground;

            public JSON_TextConfig TextConfig_TitleHouseUpgradeInfo;
            public JSON_TextConfig TextConfig_HouseUpgradeAmountInfo;
            public JSON_TextConfig TextConfig_TitlePlayerVisitsInfo;
            public JSON_TextConfig TextConfig_PlayerVisitsAmountInfo;
            public JSON_TextConfig TextConfig_TitleFollowerInfo;
            public JSON_TextConfig TextConfig_FollowerAmountInfo;
            public JSON_TextConfig TextConfig_TitleLikeInfo;
            public JSON_TextConfig TextConfig_LikeAmountInfo;

            public string TextKey_HouseUpgrade;
            public string TextKey_PlayerVisits;
            public string TextKey_Follower;
            public string TextKey_Like;
        }



        /// <summary>
        /// Reads the town-info frame, backgrounds and texts unguarded, then fills Tabs from the
        /// "Tabs" object. Tabs is a new dictionary on every call, so tabs from an earlier call do
        /// not carry over.
        /// </summary>
        public override void Deserialize( JSONNode pNode )
        {
            MenuConfig_TownInfo = new JSON_MenuConfig();
            Pos_TownNameBackground = new ScreenVector2();
            Offset_TotalNetWorth = new ScreenVector2();
            Pos_ExtraBackground = new ScreenVector2();
            ExtraBackgroundShouldAppear = new ScreenBool();
            TextConfig_Title = new JSON_TextConfig();
            TextConfig_TotalNetWorth = new JSON_TextConfig();
            // Keyed by enum value, so every key in the JSON "Tabs" object must name a
            // Menu_UserInfoBase.Tabs member.
            Tabs = new Dictionary< Menu_UserInfoBase.Tabs, JSON_TabData >();

            MenuConfig_TownInfo.Deserialize( pNode[ "MenuConfig_TownInfo" ] );
            Pos_TownNameBackground.Deserialize( pNode[ "Pos_TownNameBackground" ] );
            Offset_TotalNetWorth.Deserialize( pNode[ "Offset_TotalNetWorth" ] );
            Pos_ExtraBackground.Deserialize( pNode[ "Pos_ExtraBackground" ] );
            ExtraBackgroundShouldAppear.Deserialize( pNode[ "ExtraBackgroundShouldAppear" ] );
            TextConfig_Title.Deserialize( pNode[ "TextConfig_Title" ] );
            TextConfig_TotalNetWorth.Deserialize( pNode[ "TextConfig_TotalNetWorth" ] );
            TextKey_Title = pNode[ "TextKey_Title" ].Value;
            Asset_TownNameBackground = pNode[ "Asset_TownNameBackground" ].Value;
            Asset_TotalNetWorth = pNode[ "Asset_TotalNetWorth" ].Value;
            Asset_ExtraBackground = pNode[ "Asset_ExtraBackground" ].Value;

            // Each entry of this object becomes one JSON_TabData, deserialized from that entry's
            // value.
            JSONClass lObj = pNode[ "Tabs" ].AsObject;
            foreach( KeyValuePair< string, JSONNode > lPair in lObj )
            {
                // Enum.Parse throws ArgumentException for a key that is not a Tabs name, which
                // ends this Deserialize with the exception.
                Menu_UserInfoBase.Tabs lTab = (Menu_UserInfoBase.Tabs)Enum.Parse( typeof( Menu_UserInfoBase.Tabs ), lPair.Key );
                JSON_TabData lData = new JSON_TabData();
                lData.Deserialize( lPair.Value );
                // Dictionary.Add throws ArgumentException if two JSON keys parse to the same tab.
                Tabs.Add( lTab, lData );
            }
        }



        public JSON_MenuConfig MenuConfig_TownInfo;
        public string Asset_ExtraBackground;
        public ScreenVector2 Pos_ExtraBackground;
        public ScreenBool ExtraBackgroundShouldAppear;
        public string Asset_TownNameBackground;
        public ScreenVector2 Pos_TownNameBackground;
        public JSON_TextConfig TextConfig_Title;
        public JSON_TextConfig TextConfig_TotalNetWorth;
        public string TextKey_Title;
        public string Asset_TotalNetWorth;
        public ScreenVector2 Offset_TotalNetWorth;
        /// <summary>
        /// Maps each tab to its layout, holding only the tabs listed in the JSON.
        /// </summary>
        public Dictionary< Menu_UserInfoBase.Tabs, JSON_TabData > Tabs;
    }


    /// <summary>
    /// Like notification: text keys for the already-liked and newly-liked cases, a text config,
    /// start and final alpha and positions, and a menu frame. The values are stored as read, and
    /// nothing here blends between start and final.
    /// </summary>
    public class JSON_Menu_LikeTown : JSON_BaseSimple
    {
        /// <summary>
        /// Every key is read unguarded. The objects are created first, then the plain strings and
        /// floats are read, then the objects are filled.
        /// </summary>
        public override void Deserialize( JSONNode pNode )
        {
            TextConfig_Notification = new JSON_TextConfig();
            Pos_StartLocation = new ScreenVector2();
            Pos_FinalLocation = new ScreenVector2();
            MenuConfig_Like = new JSON_MenuConfig();

            // Text keys stored as plain strings; which one is used is not decided here.
            TextKey_AlreadyLikedTown = pNode[ "TextKey_AlreadyLikedTown" ].Value;
            TextKey_LikedNewTown = pNode[ "TextKey_LikedNewTown" ].Value;
            // Stored unchanged from AsFloat, with no clamping to the 0 to 1 range.
            Start_Alpha = pNode[ "Start_Alpha" ].AsFloat;
            Final_Alpha = pNode[ "Final_Alpha" ].AsFloat;
            TextConfig_Notification.Deserialize( pNode[ "TextConfig_Notification" ] );
            Pos_StartLocation.Deserialize( pNode[ "Pos_StartLocation" ] );
            Pos_FinalLocation.Deserialize( pNode[ "Pos_FinalLocation" ] );
            MenuConfig_Like.Deserialize( pNode[ "MenuConfig_Like" ] );
        }



        public JSON_TextConfig TextConfig_Notification;

        public string TextKey_AlreadyLikedTown;
        public string TextKey_LikedNewTown;

        public float Start_Alpha;
        public float Final_Alpha;
        public ScreenVector2 Pos_StartLocation;
        public ScreenVector2 Pos_FinalLocation;

        public JSON_MenuConfig MenuConfig_Like;
    }


    /// <summary>
    /// World editor tool buttons: road and surface type button configs keyed by type name, and
    /// position and size for close, erase-road and erase-surface buttons. Every key is optional,
    /// and no field is created in advance, so any field whose key is missing stays null, or keeps
    /// its earlier value on a later call.
    /// </summary>
    public class JSON_WorldEditor : JSON_BaseSimple
    {
        public override void Deserialize( JSONNode pNode )
        {
            // The node is cast to JSONClass, which throws InvalidCastException if it is present
            // but not an object.
            JSONNode lNode = pNode[ "ButtonConfigs_RoadTypes" ];
            if ( lNode != null && lNode != "null" )
            {
                ButtonConfigs_RoadTypes = new Dictionary<string, JSON_ButtonConfig>();
                // A new dictionary is built each time the node is present, so entries do not mix
                // with those from an earlier call.
                foreach( KeyValuePair< string, JSONNode > lKeyPair in ( (JSONClass)lNode ) )
                {
                    // Each entry is added with an empty config and then filled through a lookup by
                    // the same key, which gives the same result as filling it before Add.
                    ButtonConfigs_RoadTypes.Add( lKeyPair.Key, new JSON_ButtonConfig() );
                    ButtonConfigs_RoadTypes[ lKeyPair.Key ].Deserialize( lKeyPair.Value );
                }
            }

            // Same steps as for road types, into a separate dictionary.
            lNode = pNode[ "ButtonConfigs_SurfaceTypes" ];
            if ( lNode != null && lNode != "null" )
            {
                ButtonConfigs_SurfaceTypes = new Dictionary<string, JSON_ButtonConfig>();
                foreach( KeyValuePair< string, JSONNode > lKeyPair in ( (JSONClass)lNode ) )
                {
                    ButtonConfigs_SurfaceTypes.Add( lKeyPair.Key, new JSON_ButtonConfig() );
                    ButtonConfigs_SurfaceTypes[ lKeyPair.Key ].Deserialize( lKeyPair.Value );
                }
            }

            // Each position and size is read on its own, so a button can end up with a position
            // but a null size.
            lNode = pNode[ "Pos_Button_Close" ];
            if ( lNode != null && lNode != "null" )
            {
                Pos_Button_Close = new ScreenVector2();
                Pos_Button_Close.Deserialize( lNode );
            }

            lNode = pNode[ "Size_Button_Close" ];
            if ( lNode != null && lNode != "null" )
            {
                Size_Button_Close = new ScreenVector2();
                Size_Button_Close.Deserialize( lNode );
            }

            lNode = pNode[ "Pos_Button_EraseRoad" ];
            if ( lNode != null && lNode != "null" )
            {
                Pos_Button_EraseRoad = new ScreenVector2();
                Pos_Button_EraseRoad.Deserialize( lNode );
            }

            lNode = pNode[ "Size_Button_EraseRoad" ];
            if ( lNode != null && lNode != "null" )
            {
                Size_Button_EraseRoad = new ScreenVector2();
                Size_Button_EraseRoad.Deserialize( lNode );
            }

            lNode = pNode[ "Pos_Button_EraseSurface" ];
            if ( lNode != null && lNode != "null" )
            {
                Pos_Button_EraseSurface = new ScreenVector2();
                Pos_Button_EraseSurface.Deserialize( lNode );
            }

            lNode = pNode[ "Size_Button_EraseSurface" ];
            if ( lNode != null && lNode != "null" )
            {
                Size_Button_EraseSurface = new ScreenVector2();
                Size_Button_EraseSurface.Deserialize( lNode );
            }
        }


        /// <summary>
        /// Keys keep the JSON object's strings as written. Null when the node is absent.
        /// </summary>
        public Dictionary< string, JSON_ButtonConfig > ButtonConfigs_RoadTypes;
        public Dictionary< string, JSON_ButtonConfig > ButtonConfigs_SurfaceTypes;

        /// <summary>
        /// Each of these six vectors is null unless its own key is present.
        /// </summary>
        public ScreenVector2 Pos_Button_Close;
        public ScreenVector2 Size_Button_Close;

        public ScreenVector2 Pos_Button_EraseRoad;
        public ScreenVector2 Size_Button_EraseRoad;

        public ScreenVector2 Pos_Button_EraseSurface;
        public ScreenVector2 Size_Button_EraseSurface;
    }

#endregion//------------------------------------------------------- PUBLIC CLASSES

}

#endregion//------------------------------------------------------------------ 

}
