/*
 * Turns JSON layout data into typed config objects for the social tab strip, the world-recovery
 * list and its entries, and the player market's create-sale and edit-sale screens. Each
 * Deserialize reads named keys from one JSONNode, creates every nested config or ScreenVector2 and
 * hands it the matching child node, so the nested types do their own parsing. Keyed maps (social
 * tabs by SocialType, inventory tabs by name, hold-duration steps) are rebuilt from JSON objects
 * on every call rather than merged. Deserialize has to run before any field is read, and
 * GetAdjustAmountFromHoldDuration works from the map that Deserialize fills. Apart from three
 * world-recovery configs read through GetObject_Optional, every key is read unconditionally.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public partial class JSON_Menus_WB : RALREVAN.Util.JSON_BaseSimple
    {
        public partial class JSON_Social : RALREVAN.Util.JSON_BaseSimple
        {
            public partial class ScreenPositions_Menus_Social_TabButtons : RALREVAN.Util.JSON_BaseSimple
            {
                /// <summary>
                /// Rebuilds the four SocialType-keyed maps from the "Pos_Tabs", "Size_Tabs",
                /// "Icon_Tabs" and "Pos_Icon_Tabs" objects, then reads the two asset names. Each
                /// map starts as a new Dictionary, so a second call discards entries from an
                /// earlier load instead of merging with them. A tab missing from one JSON object is
                /// only missing from that map, so a SocialType present in one map need not be
                /// present in the other three.
                /// </summary>
                public override void Deserialize(JSONNode pNode)
                {
                    Pos_Tabs = new Dictionary< SocialManager.SocialType, ScreenVector2>();
                    Size_Tabs = new Dictionary< SocialManager.SocialType, ScreenVector2>();
                    Icon_Tabs = new Dictionary< SocialManager.SocialType, string>();
                    Pos_Icon_Tabs = new Dictionary< SocialManager.SocialType, ScreenVector2>();

                    // Each key must be a SocialType member name (case-sensitive) or a numeric
                    // string, since Enum.Parse accepts both; anything else throws
                    // ArgumentException and stops the load with only the maps filled so far. Two
                    // keys that resolve to the same member, such as a name and its number, make
                    // Dictionary.Add throw.
                    JSONClass posTabs = pNode["Pos_Tabs"].AsObject;
                    foreach(KeyValuePair< string, JSONNode> pair in posTabs)
                    {
                        SocialManager.SocialType eType = (SocialManager.SocialType)System.Enum.Parse( typeof( SocialManager.SocialType ), pair.Key );
                        // A fresh ScreenVector2 per entry, so no two tabs share a position object.
                        ScreenVector2 screenVectorPos = new ScreenVector2( false );
                        screenVectorPos.Deserialize( pair.Value );
                        Pos_Tabs.Add( eType, screenVectorPos );
                    }

                    // Sizes are keyed and parsed exactly like positions, with the same rules for
                    // keys.
                    JSONClass sizeTabs = pNode["Size_Tabs"].AsObject;
                    foreach(KeyValuePair< string, JSONNode> pair in sizeTabs)
                    {
                        SocialManager.SocialType eType = (SocialManager.SocialType)System.Enum.Parse( typeof( SocialManager.SocialType ), pair.Key );
                        ScreenVector2 screenVectorSize = new ScreenVector2( false );
                        screenVectorSize.Deserialize( pair.Value );
                        Size_Tabs.Add( eType, screenVectorSize );
                    }

                    // Icon values are stored as the raw string of each JSON value, with no
                    // conversion or check here.
                    JSONClass iconTabs = pNode["Icon_Tabs"].AsObject;
                    foreach(KeyValuePair< string, JSONNode> pair in iconTabs)
                    {
                        SocialManager.SocialType eType = (SocialManager.SocialType)System.Enum.Parse( typeof( SocialManager.SocialType ), pair.Key );
                        string iconName = pair.Value;
                        Icon_Tabs.Add( eType, iconName );
                    }

                    // Icon positions are keyed independently of Pos_Tabs, so an icon can have a
                    // position for a tab that has no tab position entry.
                    JSONClass posIconTabs = pNode["Pos_Icon_Tabs"].AsObject;
                    foreach(KeyValuePair< string, JSONNode> pair in posIconTabs)
                    {
                        SocialManager.SocialType eType = (SocialManager.SocialType)System.Enum.Parse( typeof( SocialManager.SocialType ), pair.Key );
                        ScreenVector2 screenVectorPos = new ScreenVector2( false );
                        screenVectorPos.Deserialize( pair.Value );
                        Pos_Icon_Tabs.Add( eType, screenVectorPos );
                    }

                    // The normal and pressed asset names are read once for the whole strip, not
                    // per SocialType.
                    Asset_Normal = pNode["Asset_Normal"];
                    Asset_Pressed = pNode["Asset_Pressed"];
                }

            }
        }

        /// <summary>
        /// Layout data for the world-recovery menu: frame, close and back buttons, a scrollable
        /// list, a title strip with its anchor and sizes, and a single EntryConfig for the list
        /// entries.
        /// </summary>
        public class JSON_WorldRecovery : RALREVAN.Util.JSON_BaseSimple
        {

            #region JSON Configs

            public TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Back;
            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;

            public TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig_WorldRecovery;

            public string Asset_TitleBackground;

            public tk2dBaseSprite.Anchor Anchor_TitleBackground;

            public tk2dBaseSprite.Anchor Anchor_ScrollerBackground;

            public ScreenVector2 Pos_TitleBackground;

            public ScreenVector2 Size_TitleBackground;

            public ScreenVector2 Size_IconClose;

            public ScreenVector2 Size_IconBack;

            public string TextKey_Title;
            public string TextKey_MenuDetail;

            public TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_MenuDetail;

            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_WorldRecovery;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_RecoveryCodeDetail;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_RecoveryCodeButton;
            public JSON_WorldRecoveryEntryConfig EntryConfig;

            #endregion

            /// <summary>
            /// Leaves every field null; they are populated only by Deserialize.
            /// </summary>
            public JSON_WorldRecovery()
            {

            }

            /// <summary>
            /// Creates the nested configs first and fills them in a second pass that also parses
            /// the anchors and strings. Because of this split, if a later read throws (for example
            /// an unknown anchor name), the remaining objects are already constructed but hold no
            /// values from this node.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                MenuConfig = new TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig( false );
                ButtonConfig_Close = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false );
                ButtonConfig_Back = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false );
                ScrollableMenuConfig_WorldRecovery = new TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig( false );
                TextConfig_Title = new TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_MenuDetail = new TK2D.RALREVANText.JSON_TextConfig( false );
                
                // EntryConfig uses its own parameterless constructor rather than the constructor
                // taking false that the other configs use.
                EntryConfig = new JSON_WorldRecoveryEntryConfig();

                Pos_TitleBackground = new ScreenVector2( false );
                Size_TitleBackground = new ScreenVector2( false );
                Size_IconClose = new ScreenVector2( false );
                Size_IconBack = new ScreenVector2( false );

                MenuConfig.Deserialize( pNode["MenuConfig"] );
                ButtonConfig_Close.Deserialize( pNode["ButtonConfig_Close"] );
                ButtonConfig_Back.Deserialize( pNode["ButtonConfig_Back"] );
                ScrollableMenuConfig_WorldRecovery.Deserialize( pNode["ScrollableMenuConfig_WorldRecovery"] );

                // Anchor names go through Enum.Parse against tk2dBaseSprite.Anchor; a name that is
                // not a member throws ArgumentException here, before the text configs, strings,
                // entry config and vectors below are filled.
                Anchor_TitleBackground = (tk2dBaseSprite.Anchor)System.Enum.Parse( typeof( tk2dBaseSprite.Anchor ), pNode["Anchor_TitleBackground"].Value );
                Anchor_ScrollerBackground = (tk2dBaseSprite.Anchor)System.Enum.Parse( typeof( tk2dBaseSprite.Anchor ), pNode["Anchor_ScrollerBackground"].Value );

                TextConfig_Title.Deserialize( pNode["TextConfig_Title"] );
                TextConfig_MenuDetail.Deserialize( pNode["TextConfig_MenuDetail"] );

                Asset_TitleBackground = pNode["Asset_TitleBackground"].Value;
                TextKey_Title = pNode["TextKey_Title"];
                TextKey_MenuDetail = pNode["TextKey_MenuDetail"].Value;

                // EntryConfig parses its own child object, so its keys (Pos_Background,
                // TextConfig_Title and so on) are looked up inside "EntryConfig", not at this
                // level. Both levels have a TextConfig_Title key without clashing.
                EntryConfig.Deserialize( pNode["EntryConfig"] );

                Pos_TitleBackground.Deserialize( pNode["Pos_TitleBackground"] );
                Size_TitleBackground.Deserialize( pNode["Size_TitleBackground"] );
                Size_IconClose.Deserialize( pNode["Size_IconClose"] );
                Size_IconBack.Deserialize( pNode["Size_IconBack"] );

                // These three are read through GetObject_Optional with null passed as the fallback
                // and are not created beforehand like the fields above. Code using the recovery
                // button or recovery-code text should allow for that fallback when the JSON omits
                // them.
                ButtonConfig_WorldRecovery = pNode.GetObject_Optional< RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig >( "ButtonConfig_WorldRecovery", null );
                TextConfig_RecoveryCodeDetail = pNode.GetObject_Optional< RALREVAN.TK2D.RALREVANText.JSON_TextConfig >( "TextConfig_RecoveryCodeDetail", null );
                TextConfig_RecoveryCodeButton = pNode.GetObject_Optional< RALREVAN.TK2D.RALREVANText.JSON_TextConfig >( "TextConfig_RecoveryCodeButton", null );
            }

            /// <summary>
            /// Per-entry layout for the recovery list: background and confirm-button assets and
            /// placements, offsets for the overlay and three value icons, their sizes, and text
            /// styles and keys for the title, last-played line and values.
            /// </summary>
            public class JSON_WorldRecoveryEntryConfig : RALREVAN.Util.JSON_BaseSimple
            {
                public string Asset_Background;
                public string Asset_ConfirmButtonNormal;
                public string Asset_ConfirmButtonPressed;
                public string Asset_ConfirmOverlay;

                public ScreenVector2 Pos_Background;
                public ScreenVector2 Pos_ConfirmButton;

                public ScreenVector2 Offset_ConfirmOverlay;
                public ScreenVector2 Offset_NetWorthIcon;
                public ScreenVector2 Offset_SCIcon;
                public ScreenVector2 Offset_HCIcon;

                public ScreenVector2 Size_Background;
                public ScreenVector2 Size_NetWorth;
                public ScreenVector2 Size_SC;
                public ScreenVector2 Size_HC;

                public TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
                public TK2D.RALREVANText.JSON_TextConfig TextConfig_LastPlayed;
                public TK2D.RALREVANText.JSON_TextConfig TextConfig_LastPlayedTime;
                public TK2D.RALREVANText.JSON_TextConfig TextConfig_NetWorth;
                public TK2D.RALREVANText.JSON_TextConfig TextConfig_SC;
                public TK2D.RALREVANText.JSON_TextConfig TextConfig_HC;

                public string TextKey_LastPlayed;
                public string TextKey_LastPlayedTime;

                public string TextFormat_Date;
                public string TextFormat_Time;

                public JSON_WorldRecoveryEntryConfig()
                {

                }

                /// <summary>
                /// Assigns the four asset strings straight from the node, then constructs all ten
                /// vectors and six text configs before deserializing any of them, so a failure
                /// partway leaves the later objects constructed but unfilled. Every call replaces
                /// all objects, so nothing carries over from a previous load.
                /// </summary>
                public override void Deserialize(JSONNode pNode)
                {
                    Asset_Background = pNode["Asset_Background"];
                    Asset_ConfirmButtonNormal = pNode["Asset_ConfirmButtonNormal"];
                    Asset_ConfirmButtonPressed = pNode["Asset_ConfirmButtonPressed"];
                    Asset_ConfirmOverlay = pNode["Asset_ConfirmOverlay"];

                    Pos_Background = new ScreenVector2(false);
                    Pos_ConfirmButton = new ScreenVector2(false);
                    Offset_ConfirmOverlay = new ScreenVector2(false);
                    Offset_NetWorthIcon = new ScreenVector2(false);
                    Offset_SCIcon = new ScreenVector2(false);
                    Offset_HCIcon = new ScreenVector2(false);
                    Size_Background = new ScreenVector2(false);
                    Size_NetWorth = new ScreenVector2(false);
                    Size_SC = new ScreenVector2(false);
                    Size_HC = new ScreenVector2(false);
                    TextConfig_Title = new TK2D.RALREVANText.JSON_TextConfig( false );
                    TextConfig_LastPlayed = new TK2D.RALREVANText.JSON_TextConfig( false );
                    TextConfig_NetWorth = new TK2D.RALREVANText.JSON_TextConfig( false );
                    TextConfig_SC = new TK2D.RALREVANText.JSON_TextConfig( false );
                    TextConfig_HC = new TK2D.RALREVANText.JSON_TextConfig( false );
                    // Constructed last but deserialized in the same pass as the rest. The order
                    // does not matter because each object is handed only its own child node.
                    TextConfig_LastPlayedTime = new TK2D.RALREVANText.JSON_TextConfig( false );

                    Pos_Background.Deserialize( pNode["Pos_Background"] );
                    Pos_ConfirmButton.Deserialize( pNode["Pos_ConfirmButton"] );
                    Offset_ConfirmOverlay.Deserialize( pNode["Offset_ConfirmOverlay"] );
                    Offset_NetWorthIcon.Deserialize( pNode["Offset_NetWorthIcon"] );
                    Offset_SCIcon.Deserialize( pNode["Offset_SCIcon"] );
                    Offset_HCIcon.Deserialize( pNode["Offset_HCIcon"] );
                    Size_Background.Deserialize( pNode["Size_Background"] );
                    Size_NetWorth.Deserialize( pNode["Size_NetWorth"] );
                    Size_SC.Deserialize( pNode["Size_SC"] );
                    Size_HC.Deserialize( pNode["Size_HC"] );
                    TextConfig_Title.Deserialize( pNode["TextConfig_Title"] );
                    TextConfig_LastPlayed.Deserialize( pNode["TextConfig_LastPlayed"] );
                    TextConfig_NetWorth.Deserialize( pNode["TextConfig_NetWorth"] );
                    TextConfig_SC.Deserialize( pNode["TextConfig_SC"] );
                    TextConfig_HC.Deserialize( pNode["TextConfig_HC"] );
                    TextConfig_LastPlayedTime.Deserialize( pNode["TextConfig_LastPlayedTime"] );

                    TextKey_LastPlayed = pNode["TextKey_LastPlayed"];
                    TextKey_LastPlayedTime = pNode["TextKey_LastPlayedTime"];

                    // Date and time formats are kept as raw strings; nothing here checks them as
                    // format patterns.
                    TextFormat_Date = pNode["TextFormat_Date"];
                    TextFormat_Time = pNode["TextFormat_Time"];
                }
            }
        }

        /// <summary>
        /// Layout and tuning for the player market's create-sale screen: selected-resource display,
        /// needle gauge with storage text, scrollable resource grid with quantity controls, price
        /// bar, advertise and create buttons, a checkmark, hurry-ad controls, inventory tabs, and
        /// quantity limits and hold timings.
        /// </summary>
        public class JSON_PlayerMarket_CreateSale : RALREVAN.Util.JSON_BaseSimple
        {

            #region Json Objects

            public TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;

            /* Selected Resource Section */
            public TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_SelectedBackground;
            public ScreenVector2 Pos_SelectedResource_Icon; 

            /* NeedleGauge Section */
            public TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_NeedleGuageBackground;
            /// <summary>
            /// The config type is defined on NeedleGuage itself rather than in the asset map, but
            /// it is filled from its own key like the rest.
            /// </summary>
            public TK2D.NeedleGuage.ConfigData NeedleGuageConfig;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_Storage;

            /* Grid Entry Section */
            public TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_ScrollableBackground;
            public TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig;
            public TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid Entry_ResourceGrid;
            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_MinusQuantity;
            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_PlusQuantity;
            public TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_QuantityBackground;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_ResourceQuantity;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_SellTitle;

            /* Price Bar Section */
            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_MinusPrice;
            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_PlusPrice;
            public TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_PriceBackground;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_ResourcePrice;
            public ScreenVector2 Pos_PriceIcon;

            /* Bottom Buttons Section */
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_AdDescription;
            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Advertise;
            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_CreateSale;


            /* Checkmark (replacement for Ad Button) */
            public string Asset_Checkmark;
            public ScreenVector2 Pos_Checkmark;

            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig_Hurry;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_HurryAd;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_AdTimer;
            /// <summary>
            /// Button configs keyed by tab name exactly as written in the JSON; Deserialize
            /// replaces the whole dictionary on each call.
            /// </summary>
            public Dictionary<string, TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig> InventoryTabs;

            /*Constants */
            public long MinQuantity;
            public long MaxQuantity;
            /// <summary>
            /// Both delays are plain floats read with AsFloat; their unit is not fixed in this
            /// code.
            /// </summary>
            public float PlusMinusInitialHoldDelay;
            public float PlusMinusAdjustStepDelay;

            /// <summary>
            /// Keys are hold-duration thresholds stored as strings, because JSON object keys are
            /// strings. Values are the step sizes that GetAdjustAmountFromHoldDuration returns.
            /// </summary>
            public Dictionary<string, int> AdjustAmountsByHoldDuration;

            public string TextKey_Storage;
            public string TextKey_Quantity;
            public string TextKey_Price;
            public string TextKey_Ad;
            public string TextKey_HurryAd;
            public string TextKey_AdTimer;

            #endregion

            public JSON_PlayerMarket_CreateSale()
            {

            }

            /// <summary>
            /// Each field is constructed and immediately filled from the key of the same name, in
            /// declaration order. A throw partway leaves the earlier fields loaded and the later
            /// ones holding whatever they had before this call, or null on a first load.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                MenuConfig = new TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig( false );
                MenuConfig.Deserialize( pNode["MenuConfig"] );

                ButtonConfig_Close = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false );
                ButtonConfig_Close.Deserialize( pNode["ButtonConfig_Close"] );

                SpriteConfig_SelectedBackground = new TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig( false );
                SpriteConfig_SelectedBackground.Deserialize( pNode["SpriteConfig_SelectedBackground"] );

                Pos_SelectedResource_Icon = new ScreenVector2( false );
                Pos_SelectedResource_Icon.Deserialize( pNode["Pos_SelectedResource_Icon"] );

                SpriteConfig_NeedleGuageBackground = new TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig( false );
                SpriteConfig_NeedleGuageBackground.Deserialize( pNode["SpriteConfig_NeedleGuageBackground"] );

                NeedleGuageConfig = new TK2D.NeedleGuage.ConfigData( false );
                NeedleGuageConfig.Deserialize( pNode["NeedleGuageConfig"] );

                TextConfig_Storage = new TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_Storage.Deserialize( pNode["TextConfig_Storage"] );

                SpriteConfig_ScrollableBackground = new TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig( false );
                SpriteConfig_ScrollableBackground.Deserialize( pNode["SpriteConfig_ScrollableBackground"] );

                ScrollableMenuConfig = new TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig( false );
                ScrollableMenuConfig.Deserialize( pNode["ScrollableMenuConfig"] );

                Entry_ResourceGrid = new TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid( false );
                Entry_ResourceGrid.Deserialize( pNode["Entry_ResourceGrid"] );

                ButtonConfig_MinusQuantity = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false );
                ButtonConfig_MinusQuantity.Deserialize( pNode["ButtonConfig_MinusQuantity"] );

                ButtonConfig_PlusQuantity = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false );
                ButtonConfig_PlusQuantity.Deserialize( pNode["ButtonConfig_PlusQuantity"] );

                SpriteConfig_QuantityBackground = new TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig( false );
                SpriteConfig_QuantityBackground.Deserialize( pNode["SpriteConfig_QuantityBackground"] );

                TextConfig_ResourceQuantity = new TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_ResourceQuantity.Deserialize( pNode["TextConfig_ResourceQuantity"] );

                TextConfig_SellTitle = new TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_SellTitle.Deserialize( pNode["TextConfig_SellTitle"] );

                ButtonConfig_MinusPrice = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false );
                ButtonConfig_MinusPrice.Deserialize( pNode["ButtonConfig_MinusPrice"] );

                ButtonConfig_PlusPrice = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false );
                ButtonConfig_PlusPrice.Deserialize( pNode["ButtonConfig_PlusPrice"] );

                SpriteConfig_PriceBackground = new TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig( false );
                SpriteConfig_PriceBackground.Deserialize( pNode["SpriteConfig_PriceBackground"] );

                TextConfig_ResourcePrice = new TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_ResourcePrice.Deserialize( pNode["TextConfig_ResourcePrice"] );

                Pos_PriceIcon = new ScreenVector2( false );
                Pos_PriceIcon.Deserialize( pNode["Pos_PriceIcon"] );

                TextConfig_AdDescription = new TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_AdDescription.Deserialize( pNode["TextConfig_AdDescription"] );

                ButtonConfig_Advertise = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false );
                ButtonConfig_Advertise.Deserialize( pNode["ButtonConfig_Advertise"] );

                ButtonConfig_CreateSale = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false );
                ButtonConfig_CreateSale.Deserialize( pNode["ButtonConfig_CreateSale"] );

                Asset_Checkmark = pNode["Asset_Checkmark"].Value;

                Pos_Checkmark = new ScreenVector2( false );
                Pos_Checkmark.Deserialize( pNode["Pos_Checkmark"] );

                ButtonWithCostConfig_Hurry = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig( false );
                ButtonWithCostConfig_Hurry.Deserialize( pNode["ButtonWithCostConfig_Hurry"] );
                TextConfig_HurryAd = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_HurryAd.Deserialize( pNode["TextConfig_HurryAd"] );
                TextConfig_AdTimer = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_AdTimer.Deserialize( pNode["TextConfig_AdTimer"] );

                InventoryTabs = new Dictionary<string, TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig>();
                // The explicit cast throws InvalidCastException if this node is not a JSON object.
                JSONClass jsonInventoryTabs = (JSONClass)pNode["InventoryTabs"];
                foreach ( KeyValuePair< string, JSONNode > inventoryTab in jsonInventoryTabs )
                {
                    // Each tab gets its own ButtonConfig. It is added first and then filled
                    // through the indexer under the same key.
                    InventoryTabs.Add( inventoryTab.Key, new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false ) );
                    InventoryTabs[inventoryTab.Key].Deserialize( inventoryTab.Value );
                }

                // Both limits are declared long but read through AsInt, so the JSON value is taken
                // in the int range and then widened.
                MinQuantity = pNode["MinQuantity"].AsInt;
                MaxQuantity = pNode["MaxQuantity"].AsInt;
                PlusMinusInitialHoldDelay = pNode["PlusMinusInitialHoldDelay"].AsFloat;
                PlusMinusAdjustStepDelay = pNode["PlusMinusAdjustStepDelay"].AsFloat;

                // The capacity is preset to the entry count. Values are taken with AsInt. Keys
                // stay unparsed here and are converted to numbers on every call to
                // GetAdjustAmountFromHoldDuration.
                JSONClass reqQtyJsonClass = pNode["AdjustAmountsByHoldDuration"].AsObject;
                AdjustAmountsByHoldDuration = new Dictionary<string, int>( reqQtyJsonClass.Count );
                foreach ( KeyValuePair<string, JSONNode> pair in reqQtyJsonClass )
                {
                    AdjustAmountsByHoldDuration.Add( pair.Key, pair.Value.AsInt );
                }

                // The text keys are stored as plain strings; nothing here resolves them into
                // display text.
                TextKey_Storage = pNode["TextKey_Storage"].Value;
                TextKey_Quantity = pNode["TextKey_Quantity"].Value;
                TextKey_Price = pNode["TextKey_Price"].Value;
                TextKey_Ad = pNode["TextKey_Ad"].Value;
                TextKey_HurryAd = pNode["TextKey_HurryAd"].Value;
                TextKey_AdTimer = pNode["TextKey_AdTimer"].Value;
            }

            /// <summary>
            /// Returns the step size for a press held for fHoldDuration, with 1 as the default. It
            /// walks every entry, parses the key as a threshold, and overwrites the result whenever
            /// the duration is strictly greater than that threshold, so among the thresholds
            /// passed, the entry enumerated last wins. Example with "0.5"→5 then "2"→20 in that
            /// order: 0.3 gives 1, exactly 0.5 still gives 1, 1.0 gives 5 and 3.0 gives 20. An
            /// empty map always yields 1.
            /// </summary>
            public int GetAdjustAmountFromHoldDuration( float fHoldDuration )
            {
                int iAdjustAmount = 1;
                foreach(KeyValuePair<string, int> pair in AdjustAmountsByHoldDuration)
                {
                    // InvariantCulture makes "0.5" parse with a dot whatever the device locale. A
                    // key that is not a number throws FormatException. The double is narrowed to
                    // float for the comparison.
                    float fHoldTime = (float)System.Convert.ToDouble( pair.Key, System.Globalization.CultureInfo.InvariantCulture );
                    if(fHoldDuration > fHoldTime )
                    {
                        iAdjustAmount = pair.Value;
                    }
                }

                return iAdjustAmount;
            }

        }

        /// <summary>
        /// Layout for the screen that edits an existing sale: close button, advertise button with
        /// checkmark, the offering's resource and cost icons with count and cost texts, ad,
        /// hurry-ad and timer texts, and trash and hurry-ad buttons built from the button-with-cost
        /// config.
        /// </summary>
        public class JSON_PlayerMarket_EditSale : RALREVAN.Util.JSON_BaseSimple
        {
            public TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;

            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Ad;
            public ScreenVector2 Pos_AdvertiseCheckmark;
            public string Asset_AdvertiseCheckmark;

            public TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_OfferingBackground;
            public ScreenVector2 Pos_OfferingResourceIcon;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_OfferingCount;
            public ScreenVector2 Pos_OfferingCostIcon;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_CostAmount;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_Ad;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_HurryAd;
            public TK2D.RALREVANText.JSON_TextConfig TextConfig_AdTimer;

            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig_Trash;
            public TK2D.JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig_HurryAd;

            public string TextKey_Ad;
            public string TextKey_HurryAd;
            public string TextKey_AdTimer;
            public string TextKey_Quantity;

            /// <summary>
            /// Fields stay null until Deserialize runs.
            /// </summary>
            public JSON_PlayerMarket_EditSale() { }

            /// <summary>
            /// Each object is built and filled from the key of the same name before the method
            /// moves to the next one, and the four text keys are copied last as plain strings. It
            /// follows the create-sale pattern but has no tabs, quantity limits or hold-duration
            /// map.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                MenuConfig = new TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig( false );
                MenuConfig.Deserialize( pNode["MenuConfig"] );

                ButtonConfig_Close = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false );
                ButtonConfig_Close.Deserialize( pNode["ButtonConfig_Close"] );

                ButtonConfig_Ad = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig( false );
                ButtonConfig_Ad.Deserialize( pNode["ButtonConfig_Ad"] );
                Pos_AdvertiseCheckmark = new ScreenVector2( false );
                Pos_AdvertiseCheckmark.Deserialize( pNode["Pos_AdvertiseCheckmark"] );
                Asset_AdvertiseCheckmark = pNode["Asset_AdvertiseCheckmark"];

                SpriteConfig_OfferingBackground = new TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig( false );
                SpriteConfig_OfferingBackground.Deserialize( pNode["SpriteConfig_OfferingBackground"] );

                Pos_OfferingResourceIcon = new ScreenVector2( false );
                Pos_OfferingResourceIcon.Deserialize( pNode["Pos_OfferingResourceIcon"] );

                TextConfig_OfferingCount = new TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_OfferingCount.Deserialize( pNode["TextConfig_OfferingCount"] );

                Pos_OfferingCostIcon = new ScreenVector2( false );
                Pos_OfferingCostIcon.Deserialize( pNode["Pos_OfferingCostIcon"] );

                TextConfig_CostAmount = new TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_CostAmount.Deserialize( pNode["TextConfig_CostAmount"] );

                TextConfig_Ad = new TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_Ad.Deserialize( pNode["TextConfig_Ad"] );

                TextConfig_HurryAd = new TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_HurryAd.Deserialize( pNode["TextConfig_HurryAd"] );

                TextConfig_AdTimer = new TK2D.RALREVANText.JSON_TextConfig( false );
                TextConfig_AdTimer.Deserialize( pNode["TextConfig_AdTimer"] );

                // Trash and hurry-ad use the same config type, but each is its own instance filled
                // from its own key.
                ButtonWithCostConfig_Trash = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig( false );
                ButtonWithCostConfig_Trash.Deserialize( pNode["ButtonWithCostConfig_Trash"] );

                ButtonWithCostConfig_HurryAd = new TK2D.JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig( false );
                ButtonWithCostConfig_HurryAd.Deserialize( pNode["ButtonWithCostConfig_HurryAd"] );

                TextKey_Ad = pNode["TextKey_Ad"].Value;
                TextKey_HurryAd = pNode["TextKey_HurryAd"].Value;
                TextKey_AdTimer = pNode["TextKey_AdTimer"].Value;
                TextKey_Quantity = pNode["TextKey_Quantity"].Value;
            }
        }
    }
}
