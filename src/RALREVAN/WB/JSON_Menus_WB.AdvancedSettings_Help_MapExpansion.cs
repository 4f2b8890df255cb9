/*
 * Holds the layout and asset settings for four menus (advanced settings, help, map expansion and
 * social) as nested classes of JSON_Menus_WB, each filled from one SimpleJSON node by its
 * Deserialize override. Each Deserialize reads child nodes under fixed key names that match the
 * field names, passing nested nodes to the Deserialize of a sub-config object, so the JSON layout
 * mirrors the field layout one key per field. JSON_AdvancedSettings, JSON_MapExpansion and
 * JSON_Social construct each sub-config with a false argument and then deserialize it. JSON_Help
 * and its JSON_EntryConfig use pNode.GetObject<T> with the key instead. Strings come from node
 * text, counts and flags from SimpleJSON's AsInt, AsBool and AsFloat, and sprite anchors from
 * Enum.Parse.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public partial class JSON_Menus_WB : RALREVAN.Util.JSON_BaseSimple
    {
        /// <summary>
        /// Settings for the advanced-settings menu: frame, scroll area, close and back buttons, a
        /// title bar, entry backgrounds and text, and a checkbox with its checkmark. Every field
        /// stays null or default until Deserialize runs.
        /// </summary>
        public class JSON_AdvancedSettings : RALREVAN.Util.JSON_BaseSimple
        {
			/// <summary>
			/// MenuConfig and ScrollableMenuConfig use config types from RALREVAN.TK2D, and each is
			/// filled by its own Deserialize from the child node of the same name.
			/// </summary>
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
			public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig;
			/// <summary>
			/// Close and back buttons are read from separate keys into separate objects, so each
			/// can be configured independently of the other.
			/// </summary>
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Back;

			public String Asset_TitleBackground;
			public ScreenVector2 Pos_TitleBackground;
			public ScreenVector2 Size_TitleBackground;
			/// <summary>
			/// Stored as the tk2d anchor enum. Deserialize parses it from the text of the JSON
			/// value rather than reading a number.
			/// </summary>
			public tk2dBaseSprite.Anchor Anchor_TitleBackground;

			/// <summary>
			/// The JSON keys follow the field names exactly, including Asset_Entry_Background with
			/// an underscore and Anchor_EntryBackground without one, so each key in the data must
			/// be spelled the same way as its field.
			/// </summary>
			public String Asset_Entry_Background;
			public ScreenVector2 Pos_Entry_Background;
			public ScreenVector2 Size_Entry_Background;
			public tk2dBaseSprite.Anchor Anchor_EntryBackground;

			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
			/// <summary>
			/// Text keys are kept as raw strings. Nothing in this class turns them into display
			/// text.
			/// </summary>
			public String TextKey_Title;

			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_EntryTitle;
			/// <summary>
			/// Each text key sits beside the text config that Deserialize reads next to it: title
			/// with TextConfig_Title, HCTitle with TextConfig_EntryTitle, HCDetail with
			/// TextConfig_EntryDetail.
			/// </summary>
			public String TextKey_HCTitle;

			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_EntryDetail;
			public String TextKey_HCDetail;

			/// <summary>
			/// Checkmark box and checkmark each have only an asset name and a position. Unlike the
			/// backgrounds, they have no size or anchor fields.
			/// </summary>
			public String Asset_CheckmarkBox;
			public ScreenVector2 Pos_CheckmarkBox;

			public String Asset_Checkmark;
			public ScreenVector2 Pos_Checkmark;

			/// <summary>
			/// Size_TitleEntry and Spacing_TitleEntries are read as two independent vectors.
			/// Nothing here derives one from the other.
			/// </summary>
			public ScreenVector2 Size_TitleEntry;
			public ScreenVector2 Spacing_TitleEntries;

			/// <summary>
			/// Reads every field from its same-named key in pNode. Each sub-object is newly
			/// constructed right before its own Deserialize call, so calling this method again
			/// replaces the earlier objects instead of updating them in place.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				this.MenuConfig = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig(false);
				this.MenuConfig.Deserialize(pNode["MenuConfig"]);

				this.ScrollableMenuConfig = new RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig(false);
				this.ScrollableMenuConfig.Deserialize(pNode["ScrollableMenuConfig"]);

				this.ButtonConfig_Close = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
				this.ButtonConfig_Close.Deserialize(pNode["ButtonConfig_Close"]);

				this.ButtonConfig_Back = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
				this.ButtonConfig_Back.Deserialize(pNode["ButtonConfig_Back"]);

				// The (String) cast uses SimpleJSON's implicit conversion from JSONNode to string.
				this.Asset_TitleBackground = (String)pNode["Asset_TitleBackground"];
				this.Pos_TitleBackground = new ScreenVector2(false);
				this.Pos_TitleBackground.Deserialize(pNode["Pos_TitleBackground"]);
				this.Size_TitleBackground = new ScreenVector2(false);
				this.Size_TitleBackground.Deserialize(pNode["Size_TitleBackground"]);
				// Enum.Parse, called this way, is case-sensitive and accepts a member name or a
				// numeric string. Any other text throws, and because this line sits mid-method,
				// the fields from Asset_Entry_Background onward are then not reached and keep
				// their earlier values.
				this.Anchor_TitleBackground = (tk2dBaseSprite.Anchor)Enum.Parse(typeof(tk2dBaseSprite.Anchor), pNode["Anchor_TitleBackground"].Value);

				this.Asset_Entry_Background = (String)pNode["Asset_Entry_Background"];
				this.Pos_Entry_Background = new ScreenVector2(false);
				this.Pos_Entry_Background.Deserialize(pNode["Pos_Entry_Background"]);
				this.Size_Entry_Background = new ScreenVector2(false);
				this.Size_Entry_Background.Deserialize(pNode["Size_Entry_Background"]);
				// Same parse rule as the title anchor. A failure here skips all three text
				// configs, their keys, and the checkmark and spacing fields that follow.
				this.Anchor_EntryBackground = (tk2dBaseSprite.Anchor)Enum.Parse(typeof(tk2dBaseSprite.Anchor), pNode["Anchor_EntryBackground"].Value);

				this.TextConfig_Title = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
				this.TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
				this.TextKey_Title = (String)pNode["TextKey_Title"];

				this.TextConfig_EntryTitle = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
				this.TextConfig_EntryTitle.Deserialize(pNode["TextConfig_EntryTitle"]);
				this.TextKey_HCTitle = (String)pNode["TextKey_HCTitle"];

				this.TextConfig_EntryDetail = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
				this.TextConfig_EntryDetail.Deserialize(pNode["TextConfig_EntryDetail"]);
				this.TextKey_HCDetail = (String)pNode["TextKey_HCDetail"];

				this.Asset_CheckmarkBox = (String)pNode["Asset_CheckmarkBox"];
				this.Pos_CheckmarkBox = new ScreenVector2(false);
				this.Pos_CheckmarkBox.Deserialize(pNode["Pos_CheckmarkBox"]);

				this.Asset_Checkmark = (String)pNode["Asset_Checkmark"];
				this.Pos_Checkmark = new ScreenVector2(false);
				this.Pos_Checkmark.Deserialize(pNode["Pos_Checkmark"]);

				this.Size_TitleEntry = new ScreenVector2(false);
				this.Size_TitleEntry.Deserialize(pNode["Size_TitleEntry"]);
				this.Spacing_TitleEntries = new ScreenVector2(false);
				this.Spacing_TitleEntries.Deserialize(pNode["Spacing_TitleEntries"]);
			}
        } // End JSON_AdvancedSettings

        /// <summary>
        /// Settings for the help menu: sliced-sprite title and inset backgrounds, a title text
        /// style, close and back buttons, two support buttons each with its own text config, a
        /// scroll area, and EntryConfig for each listed entry.
        /// </summary>
        public class JSON_Help : RALREVAN.Util.JSON_BaseSimple
        {
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SlicedSpriteConfig_TitleBackground;
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SlicedSpriteConfig_InsetBackground;
			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Back;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_ContactSupport;
			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_ContactSupport;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_SupportWebsite;
			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_SupportWebsite;

			public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig;
			/// <summary>
			/// EntryConfig uses the nested type declared below. It is read through the same
			/// GetObject call as the library config types.
			/// </summary>
			public JSON_EntryConfig EntryConfig;

			/// <summary>
			/// Unlike the other menus in this file, every member is read with
			/// pNode.GetObject&lt;T&gt;(key), with no separate construction step in this method.
			/// Each line reads a different key, so the order of these assignments carries no
			/// dependency.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				this.MenuConfig = pNode.GetObject<RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig>("MenuConfig");

				this.SlicedSpriteConfig_TitleBackground = pNode.GetObject<RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig>("SlicedSpriteConfig_TitleBackground");
				this.SlicedSpriteConfig_InsetBackground = pNode.GetObject<RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig>("SlicedSpriteConfig_InsetBackground");
				this.TextConfig_Title = pNode.GetObject<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>("TextConfig_Title");

				this.ButtonConfig_Close = pNode.GetObject<RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_Close");
				this.ButtonConfig_Back = pNode.GetObject<RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_Back");

				this.ButtonConfig_ContactSupport = pNode.GetObject<RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_ContactSupport");
				this.TextConfig_ContactSupport = pNode.GetObject<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>("TextConfig_ContactSupport");

				this.ButtonConfig_SupportWebsite = pNode.GetObject<RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_SupportWebsite");
				this.TextConfig_SupportWebsite = pNode.GetObject<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>("TextConfig_SupportWebsite");

				this.ScrollableMenuConfig = pNode.GetObject<RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig>("ScrollableMenuConfig");
				// GetObject is given the nested JSON_EntryConfig type. That type's own Deserialize
				// override then reads the entry sub-keys.
				this.EntryConfig = pNode.GetObject<JSON_EntryConfig>("EntryConfig");
			}

            /// <summary>
            /// Per-entry layout of the help list: a text style for the top line, one for the bottom
            /// line, and a divider sprite.
            /// </summary>
            public class JSON_EntryConfig : RALREVAN.Util.JSON_BaseSimple
            {
                public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Top;
                public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Bottom;
                
                public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig SpriteConfig_Divider;

                /// <summary>
                /// Reads the three members with GetObject, the same way as the enclosing JSON_Help,
                /// from keys inside the EntryConfig node.
                /// </summary>
                public override void Deserialize(JSONNode pNode)
                {
                    this.TextConfig_Top = pNode.GetObject<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>("TextConfig_Top");
                    this.TextConfig_Bottom = pNode.GetObject<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>("TextConfig_Bottom");
                    this.SpriteConfig_Divider = pNode.GetObject<RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig>("SpriteConfig_Divider");
                }
            } // End JSON_EntryConfig
        } // End JSON_Help

        /// <summary>
        /// Settings for the map-expansion menu: title, description and inner backgrounds, close and
        /// expand buttons, two cost grids, add-resource button parts, a reward spawn point, and a
        /// purchase-resources button with its spacing.
        /// </summary>
        public class JSON_MapExpansion : RALREVAN.Util.JSON_BaseSimple
        {
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_TitleBackground;
			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
			/// <summary>
			/// TextKey_Title and TextKey_Description are plain strings read from .Value, each
			/// paired with the text config declared just above it.
			/// </summary>
			public String TextKey_Title;

			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Description;
			public String TextKey_Description;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_InnerBackground;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
			/// <summary>
			/// The two cost grids come from separate keys, ResourceGrid_Cost and
			/// ResourceGrid_AlternateCost, into separate objects, so each grid is laid out on its
			/// own.
			/// </summary>
			public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Cost;
			public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_AlternateCost;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_CostBackground;
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Expand;

			public ScreenVector2 Pos_Button_AddResource;
			/// <summary>
			/// The decal offset is a separate vector read from its own key. It is not computed from
			/// Pos_Button_AddResource.
			/// </summary>
			public ScreenVector2 Offset_ButtonDecal_AddResource;
			public ScreenVector2 Pos_Checkmark;

			/// <summary>
			/// Normal and pressed asset names for the add-resource button, its decal, and the
			/// have-resources icon are read with the same (String) cast as in
			/// JSON_AdvancedSettings.
			/// </summary>
			public String Asset_Button_AddResource_Normal;
			public String Asset_Button_AddResource_Pressed;
			public String Asset_ButtonDecal_AddResource;

			public String Asset_Icon_HaveResources;

			public ScreenVector2 Pos_Spawn_ExpandReward;

			/// <summary>
			/// ButtonWithCost_PurchaseResources and Spacing_PurchaseResources are the last two
			/// values Deserialize reads. A throw earlier in the method leaves them unset.
			/// </summary>
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCost_PurchaseResources;
			public ScreenVector2 Spacing_PurchaseResources;

			/// <summary>
			/// Follows the same construct-then-deserialize pattern as JSON_AdvancedSettings but
			/// with no Enum.Parse call, so no step here depends on text naming an enum member.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				this.MenuConfig = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig(false);
				this.MenuConfig.Deserialize(pNode["MenuConfig"]);

				this.SpriteConfig_TitleBackground = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig(false);
				this.SpriteConfig_TitleBackground.Deserialize(pNode["SpriteConfig_TitleBackground"]);
				this.TextConfig_Title = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
				this.TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
				this.TextConfig_Description = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
				this.TextConfig_Description.Deserialize(pNode["TextConfig_Description"]);
				// The text keys are read after both text configs, using the node's Value string
				// rather than the string cast used for assets below.
				this.TextKey_Title = pNode["TextKey_Title"].Value;
				this.TextKey_Description = pNode["TextKey_Description"].Value;

				this.SpriteConfig_InnerBackground = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig(false);
				this.SpriteConfig_InnerBackground.Deserialize(pNode["SpriteConfig_InnerBackground"]);

				this.ButtonConfig_Close = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
				this.ButtonConfig_Close.Deserialize(pNode["ButtonConfig_Close"]);
				this.ResourceGrid_Cost = new RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid(false);
				this.ResourceGrid_Cost.Deserialize(pNode["ResourceGrid_Cost"]);
				this.ResourceGrid_AlternateCost = new RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid(false);
				this.ResourceGrid_AlternateCost.Deserialize(pNode["ResourceGrid_AlternateCost"]);

				this.SpriteConfig_CostBackground = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig(false);
				this.SpriteConfig_CostBackground.Deserialize(pNode["SpriteConfig_CostBackground"]);

				this.ButtonConfig_Expand = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
				this.ButtonConfig_Expand.Deserialize(pNode["ButtonConfig_Expand"]);

				this.Pos_Button_AddResource = new ScreenVector2(false);
				this.Pos_Button_AddResource.Deserialize(pNode["Pos_Button_AddResource"]);
				this.Offset_ButtonDecal_AddResource = new ScreenVector2(false);
				this.Offset_ButtonDecal_AddResource.Deserialize(pNode["Offset_ButtonDecal_AddResource"]);
				this.Pos_Checkmark = new ScreenVector2(false);
				this.Pos_Checkmark.Deserialize(pNode["Pos_Checkmark"]);

				this.Asset_Button_AddResource_Normal = (String)pNode["Asset_Button_AddResource_Normal"];
				this.Asset_Button_AddResource_Pressed = (String)pNode["Asset_Button_AddResource_Pressed"];
				this.Asset_ButtonDecal_AddResource = (String)pNode["Asset_ButtonDecal_AddResource"];
				this.Asset_Icon_HaveResources = (String)pNode["Asset_Icon_HaveResources"];

				this.Pos_Spawn_ExpandReward = new ScreenVector2(false);
				this.Pos_Spawn_ExpandReward.Deserialize(pNode["Pos_Spawn_ExpandReward"]);

				this.ButtonWithCost_PurchaseResources = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig(false);
				this.ButtonWithCost_PurchaseResources.Deserialize(pNode["ButtonWithCost_PurchaseResources"]);
				this.Spacing_PurchaseResources = new ScreenVector2(false);
				this.Spacing_PurchaseResources.Deserialize(pNode["Spacing_PurchaseResources"]);
			}
        } // End JSON_MapExpansion

        public partial class JSON_Social : RALREVAN.Util.JSON_BaseSimple
        {
			/// <summary>
			/// Settings for the social menu: frame, three scroll layouts, add-friends button,
			/// level, profile and party icons, tab buttons, a set of text styles and keys, Facebook
			/// options, fetch counts, and the close button.
			/// </summary>
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

			/// <summary>
			/// Three scrollable layouts from three keys: a default one, one for friends and one for
			/// the guestbook.
			/// </summary>
			public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig_Default;
			public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig_Friends;
			public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig_Guestbook;

			public ScreenVector2 Pos_AddFriends;
			public ScreenVector2 Size_AddFriends;
			/// <summary>
			/// Nine-grid borders for the add-friends element, read from Borders_AddFriends
			/// alongside its position and size.
			/// </summary>
			public ScreenNineGridBorders Borders_AddFriends;
			public tk2dBaseSprite.Anchor AddFriends_Anchor;
			
			public String Icon_Level;
			public ScreenVector2 Pos_Level;
			public String Icon_LevelBorder;
			public ScreenVector2 Pos_LevelBorder;
			public String Icon_Profile;
			/// <summary>
			/// Icon_NPCProfile is read as a separate asset string next to Icon_Profile and shares
			/// the profile position and border fields.
			/// </summary>
			public String Icon_NPCProfile;
			public ScreenVector2 Pos_Profile;
			public String Icon_ProfileBorder;
			public ScreenVector2 Pos_ProfileBorder;
			/// <summary>
			/// OriginalSize_Profile and ScaledSize_Profile are two independent vectors. This class
			/// never derives one from the other.
			/// </summary>
			public ScreenVector2 OriginalSize_Profile;
			public ScreenVector2 ScaledSize_Profile;
			public String TextKey_Guestbook;
			public String TextKey_AddFriends;
			public String TextKey_Followers;
			public String TextKey_TitleGuestbook;
			public String TextKey_TitleFollowers;
			public String TextKey_TitleFriends;
			public String TextKey_TitleHelp;
			public String TextKey_TitleLastHelpers;
			public String Asset_AddFriends_Normal;
			public String Asset_AddFriends_Pressed;

            /// <summary>
            /// Per-tab layout keyed by SocialManager.SocialType, read from the TabButtons child
            /// node.
            /// </summary>
            public ScreenPositions_Menus_Social_TabButtons TabButtons;

            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_SpecialEntry;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_UserName;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_UserLevel_Level;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_UserLevel_XP;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_GuestbookCount;
            /// <summary>
            /// The two _Amount styles sit beside the guestbook and follower count styles, so a
            /// label and its number can be styled separately.
            /// </summary>
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_GuestbookCount_Amount;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_FollowerCount;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_FollowerCount_Amount;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_AddFriends;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_TitleGuestbook;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_TitleLastHelpers;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_TitleFriends;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_TitleHelp;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_TitleFollowers;
            public String TextKey_FacebookConnectButtonText;
            public String TextKey_FacebookConnectingText;

            /// <summary>
            /// ShowFacebookEntry comes from AsBool and InviteFinishDelay from AsFloat, both
            /// SimpleJSON conversions of the node value.
            /// </summary>
            public Boolean ShowFacebookEntry;
            public Single InviteFinishDelay;
			
            /// <summary>
            /// NumRandomUsersToFetch is unsigned while the other three fetch counts are signed. The
            /// conversion happens in Deserialize.
            /// </summary>
            public UInt32 NumRandomUsersToFetch;
            public Int32 NumVisitorsToFetch;
			public Int32 NumLocationsToFetch;
			public Int32 NumHelpersToFetch;
			public String Icon_FriendNeedsHelp;
			public ScreenVector2 Pos_FriendNeedsHelp;
			public ScreenVector2 FriendNeedsHelpSize;
			public String Icon_Party;
			public ScreenVector2 Pos_Party;
			public ScreenVector2 Size_Party;
			public ScreenVector2 Pos_XPIcon;
			public ScreenVector2 Pos_SocialClose;
			public String Asset_SocialCloseNormal;
			public String Asset_SocialClosePressed;
			public String Asset_SocialCloseDecal;
			public ScreenVector2 Offset_SocialCloseDecal;
            
            /// <summary>
            /// Works in three passes. First it constructs every sub-object, then it reads the plain
            /// strings, counts and flags, and last it calls Deserialize on each sub-object with its
            /// key. Because all sub-objects exist before any of them is filled, a throw part-way
            /// leaves the later ones constructed but unfilled rather than null.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                // MenuConfig is only constructed here. It is filled in the third pass below.
                this.MenuConfig = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig(false);

                this.TextConfig_SpecialEntry = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_UserName = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_UserLevel_Level = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_UserLevel_XP = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_GuestbookCount = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_FollowerCount = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_AddFriends = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_GuestbookCount_Amount = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_TitleGuestbook = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_TitleLastHelpers = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_TitleFriends = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_TitleHelp = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_TitleFollowers = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);
                this.TextConfig_FollowerCount_Amount = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig(false);

                // Vectors and borders are allocated in this block as well and stay at their
                // constructed state until the third pass reads their nodes.
                this.FriendNeedsHelpSize = new ScreenVector2(false);
                this.Pos_FriendNeedsHelp = new ScreenVector2(false);
                this.Pos_AddFriends = new ScreenVector2(false);
                this.Size_AddFriends = new ScreenVector2(false);
                
                this.Borders_AddFriends = new ScreenNineGridBorders(false);

                this.Pos_Level = new ScreenVector2(false);
                this.Pos_Party = new ScreenVector2(false);
                this.Size_Party = new ScreenVector2(false);
                this.Pos_XPIcon = new ScreenVector2(false);
                this.Pos_LevelBorder = new ScreenVector2(false);
                this.Pos_Profile = new ScreenVector2(false);
                this.Pos_ProfileBorder = new ScreenVector2(false);
                this.OriginalSize_Profile = new ScreenVector2(false);
                this.ScaledSize_Profile = new ScreenVector2(false);
                this.Pos_SocialClose = new ScreenVector2(false);
                this.Offset_SocialCloseDecal = new ScreenVector2(false);
                // TabButtons is built with its parameterless constructor, whereas the other
                // sub-objects are given false.
                this.TabButtons = new ScreenPositions_Menus_Social_TabButtons();

                this.ScrollableMenuConfig_Default = new RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig(false);
                this.ScrollableMenuConfig_Friends = new RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig(false);
                this.ScrollableMenuConfig_Guestbook = new RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig(false);

				// Second pass: string fields read through .Value. Each line is independent of the
				// others.
				this.TextKey_AddFriends = pNode["TextKey_AddFriends"].Value;
				this.Icon_FriendNeedsHelp = pNode["Icon_FriendNeedsHelp"].Value;
				this.Icon_Level = pNode["Icon_Level"].Value;

				this.Icon_Party = pNode["Icon_Party"].Value;
				this.TextKey_Guestbook = pNode["TextKey_Guestbook"].Value;
				this.TextKey_Followers = pNode["TextKey_Followers"].Value;
				this.Asset_AddFriends_Normal = pNode["Asset_AddFriends_Normal"].Value;
				this.Asset_AddFriends_Pressed = pNode["Asset_AddFriends_Pressed"].Value;

				this.TextKey_TitleGuestbook = pNode["TextKey_TitleGuestbook"].Value;
				this.TextKey_TitleFollowers = pNode["TextKey_TitleFollowers"].Value;
				this.TextKey_TitleFriends = pNode["TextKey_TitleFriends"].Value;
				this.TextKey_TitleHelp = pNode["TextKey_TitleHelp"].Value;
				this.TextKey_TitleLastHelpers = pNode["TextKey_TitleLastHelpers"].Value;
                this.Icon_LevelBorder = pNode["Icon_LevelBorder"].Value;
                this.Icon_Profile = pNode["Icon_Profile"].Value;
                this.Icon_ProfileBorder = pNode["Icon_ProfileBorder"].Value;
                this.Icon_NPCProfile = pNode["Icon_NPCProfile"].Value;
                this.Asset_SocialCloseNormal = pNode["Asset_SocialCloseNormal"].Value;
				this.Asset_SocialClosePressed = pNode["Asset_SocialClosePressed"].Value;
				this.Asset_SocialCloseDecal = pNode["Asset_SocialCloseDecal"].Value;

				// The three signed counts take AsInt directly, so a negative JSON value stays
				// negative.
				this.NumVisitorsToFetch = pNode["NumVisitorsToFetch"].AsInt;
				this.NumLocationsToFetch = pNode["NumLocationsToFetch"].AsInt;
				this.NumHelpersToFetch = pNode["NumHelpersToFetch"].AsInt;
				// AsInt gives a signed value that is then cast to UInt32. In the default unchecked
				// context, a JSON value of -1 becomes 4294967295 instead of failing.
				this.NumRandomUsersToFetch = (UInt32)pNode["NumRandomUsersToFetch"].AsInt;

				this.ShowFacebookEntry = pNode["ShowFacebookEntry"].AsBool;
				this.InviteFinishDelay = pNode["InviteFinishDelay"].AsFloat;

				// Third pass: each object built in the first pass now reads its own child node.
				this.MenuConfig.Deserialize(pNode["MenuConfig"]);

                this.TextConfig_SpecialEntry.Deserialize(pNode["TextConfig_SpecialEntry"]);
                this.TextConfig_UserName.Deserialize(pNode["TextConfig_UserName"]);
                this.TextConfig_UserLevel_Level.Deserialize(pNode["TextConfig_UserLevel_Level"]);
                this.TextConfig_UserLevel_XP.Deserialize(pNode["TextConfig_UserLevel_XP"]);
                this.TextConfig_GuestbookCount.Deserialize(pNode["TextConfig_GuestbookCount"]);
                this.TextConfig_FollowerCount.Deserialize(pNode["TextConfig_FollowerCount"]);
                this.TextConfig_AddFriends.Deserialize(pNode["TextConfig_AddFriends"]);
                this.TextConfig_GuestbookCount_Amount.Deserialize(pNode["TextConfig_GuestbookCount_Amount"]);
                this.TextConfig_FollowerCount_Amount.Deserialize(pNode["TextConfig_FollowerCount_Amount"]);
                this.TextConfig_TitleGuestbook.Deserialize(pNode["TextConfig_TitleGuestbook"]);
                this.TextConfig_TitleLastHelpers.Deserialize(pNode["TextConfig_TitleLastHelpers"]);
                this.TextConfig_TitleFriends.Deserialize(pNode["TextConfig_TitleFriends"]);
                this.TextConfig_TitleHelp.Deserialize(pNode["TextConfig_TitleHelp"]);
                this.TextConfig_TitleFollowers.Deserialize(pNode["TextConfig_TitleFollowers"]);
                // The two Facebook text keys are the only values in this method read with
                // pNode.GetString rather than .Value.
                this.TextKey_FacebookConnectButtonText = pNode.GetString("TextKey_FacebookConnectButtonText");
                this.TextKey_FacebookConnectingText = pNode.GetString("TextKey_FacebookConnectingText");

                this.Pos_AddFriends.Deserialize(pNode["Pos_AddFriends"]);
                this.Size_AddFriends.Deserialize(pNode["Size_AddFriends"]);
                this.Borders_AddFriends.Deserialize(pNode["Borders_AddFriends"]);
                this.FriendNeedsHelpSize.Deserialize(pNode["FriendNeedsHelpSize"]);
                this.Pos_FriendNeedsHelp.Deserialize(pNode["Pos_FriendNeedsHelp"]);
                this.Pos_Level.Deserialize(pNode["Pos_Level"]);
                this.Pos_Party.Deserialize(pNode["Pos_Party"]);
                this.Size_Party.Deserialize(pNode["Size_Party"]);
                this.Pos_XPIcon.Deserialize(pNode["Pos_XPIcon"]);
                this.Pos_LevelBorder.Deserialize(pNode["Pos_LevelBorder"]);
                this.Pos_Profile.Deserialize(pNode["Pos_Profile"]);
                this.Pos_ProfileBorder.Deserialize(pNode["Pos_ProfileBorder"]);
                this.OriginalSize_Profile.Deserialize(pNode["OriginalSize_Profile"]);
                this.ScaledSize_Profile.Deserialize(pNode["ScaledSize_Profile"]);
                this.Pos_SocialClose.Deserialize(pNode["Pos_SocialClose"]);
                this.Offset_SocialCloseDecal.Deserialize(pNode["Offset_SocialCloseDecal"]);
                // TabButtons reads its child node like the other sub-objects, filling the per-tab
                // values declared in its class.
                this.TabButtons.Deserialize(pNode["TabButtons"]);
                this.ScrollableMenuConfig_Default.Deserialize(pNode["ScrollableMenuConfig_Default"]);
                this.ScrollableMenuConfig_Friends.Deserialize(pNode["ScrollableMenuConfig_Friends"]);
                this.ScrollableMenuConfig_Guestbook.Deserialize(pNode["ScrollableMenuConfig_Guestbook"]);
                // The anchor is parsed last, so an unrecognized name throws only after every other
                // field has been read. As called here, Enum.Parse is case-sensitive.
                this.AddFriends_Anchor = (tk2dBaseSprite.Anchor)Enum.Parse(typeof(tk2dBaseSprite.Anchor), pNode["AddFriends_Anchor"].Value);
            }

            public partial class ScreenPositions_Menus_Social_TabButtons : RALREVAN.Util.JSON_BaseSimple
            {
                /// <summary>
                /// Each dictionary maps a social tab type to one setting. Reading a type that has
                /// no entry through the indexer throws KeyNotFoundException.
                /// </summary>
                public Dictionary<SocialManager.SocialType, ScreenVector2> Pos_Tabs;
                public Dictionary<SocialManager.SocialType, ScreenVector2> Size_Tabs;
                public Dictionary<SocialManager.SocialType, String> Icon_Tabs;
                public Dictionary<SocialManager.SocialType, ScreenVector2> Pos_Icon_Tabs;

                /// <summary>
                /// Asset_Normal and Asset_Pressed are single strings shared by every tab, unlike
                /// the per-tab dictionaries above.
                /// </summary>
                public String Asset_Normal;
                public String Asset_Pressed;
            } // End ScreenPositions_Menus_Social_TabButtons
        } // End JSON_Social
    } // End JSON_Menus_WB
}
