/*
 * Reads JSON layout nodes into typed configuration objects for three menus: a two-page player
 * market listings screen, a player market storefront, and a building hurry context menu. Each
 * class overrides Deserialize from JSON_BaseSimple and fills its public fields by key. For a
 * nested config it constructs a new object and hands that object the sub-node under its key. A
 * single Deserialize call on an outer object therefore walks its whole branch of the JSON tree.
 * Position lists become arrays sized from the JSON array. The hurry menu's scripted presentation
 * config is the one field that is read conditionally and can stay null.
 */
using SimpleJSON;
using UnityEngine;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANText;
using RALREVAN.Util;

namespace RALREVAN.WB
{
	public partial class JSON_Menus_WB : JSON_BaseSimple
	{
		#region JSON_PlayerMarket_Listings
		/// <summary>
		/// Layout data for a two-page listings screen, as named by its keys: a cancel button and
		/// icon, title, side and background sprites for each page, page-number text with
		/// backgrounds, diamond decorations, swipe thresholds and the auction entry layout.
		/// </summary>
		public class JSON_PlayerMarket_Listings : JSON_BaseSimple
		{
			public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
			public JSON_SwipeInput SwipeInput;
			/// <summary>
			/// Asset names are stored as plain strings. The cancel button has normal and pressed
			/// assets, plus a separate icon that has its own position and scale.
			/// </summary>
			public string Asset_Button_Cancel, Asset_Button_Cancel_Pressed, Asset_Icon_Cancel;
			public float Asset_Icon_Cancel_Scale;
			public ScreenVector2 Pos_Button_Cancel, Pos_Icon_Cancel;
			public JSON_TextConfig TextConfig_Page1_Title;
			public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig 	Page1_Title_Background, Page1_Side, Page1_Background;
			public JSON_TextConfig TextConfig_Page2_Title;
			public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig 	Page2_Title_Background, Page2_Side, Page2_Background;
			public JSON_TextConfig TextConfig_Page1_Number, TextConfig_Page2_Number;
			public string 		   DiamondDecorationAsset;
            /// <summary>
            /// Holds one decoration position per element of the JSON array, in the same order. The
            /// length is whatever the data supplies.
            /// </summary>
            public ScreenVector2[] DiamondDecorationPositions;
			public string 		   Asset_NumberBackground;
			public ScreenVector2   Pos_Page1_Number_Background, Pos_Page2_Number_Background;
			public JSON_PlayerMarket_AuctionData AuctionData;

			/// <summary>
			/// Reads every field from pNode by key. Each nested config is a newly constructed
			/// object, so calling this again replaces all earlier nested instances instead of
			/// updating them. Text configs here come through the GetObject helper, while sprite and
			/// position configs are constructed first and then given their sub-node.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig();
                MenuConfig.Deserialize(pNode["MenuConfig"]);

                SwipeInput = new JSON_SwipeInput();
                SwipeInput.Deserialize(pNode["SwipeInput"]);

                Asset_Button_Cancel = pNode["Asset_Button_Cancel"];
                Asset_Button_Cancel_Pressed = pNode["Asset_Button_Cancel_Pressed"];
                Asset_Icon_Cancel = pNode["Asset_Icon_Cancel"];
                Asset_Icon_Cancel_Scale = pNode["Asset_Icon_Cancel_Scale"].AsFloat;
                Pos_Button_Cancel = new ScreenVector2();
                Pos_Button_Cancel.Deserialize(pNode["Pos_Button_Cancel"]);
                Pos_Icon_Cancel = new ScreenVector2();
                Pos_Icon_Cancel.Deserialize(pNode["Pos_Icon_Cancel"]);

                // Page 1 and page 2 mirror each other. Each page has a title text config, a title
                // background, a side piece and a background, read from keys that carry the page
                // number.
                TextConfig_Page1_Title = pNode.GetObject<JSON_TextConfig>("TextConfig_Page1_Title");
                Page1_Title_Background = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
                Page1_Title_Background.Deserialize(pNode["Page1_Title_Background"]);

                Page1_Side = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
                Page1_Side.Deserialize(pNode["Page1_Side"]);

                Page1_Background = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
                Page1_Background.Deserialize(pNode["Page1_Background"]);

                TextConfig_Page2_Title = pNode.GetObject<JSON_TextConfig>("TextConfig_Page2_Title");
                Page2_Title_Background = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
                Page2_Title_Background.Deserialize(pNode["Page2_Title_Background"]);

                Page2_Side = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
                Page2_Side.Deserialize(pNode["Page2_Side"]);

                Page2_Background = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
                Page2_Background.Deserialize(pNode["Page2_Background"]);

                DiamondDecorationAsset = pNode["DiamondDecorationAsset"];

                // Copies the JSON array element by element into a fresh ScreenVector2 array. For
                // example, a JSON array of three position objects yields
                // DiamondDecorationPositions[0], [1] and [2] in that order, and an empty JSON
                // array yields a zero-length array.
                JSONArray diamondPositionsArray = pNode["DiamondDecorationPositions"].AsArray;
                int diamondPositionsCount = diamondPositionsArray.Count;
                DiamondDecorationPositions = new ScreenVector2[diamondPositionsCount];
                for (int i = 0; i < diamondPositionsCount; i++)
                {
                    ScreenVector2 diamondPosition = new ScreenVector2();
                    diamondPosition.Deserialize(diamondPositionsArray[i]);
                    DiamondDecorationPositions[i] = diamondPosition;
                }

                // The page-number text configs differ per page, but both pages share the single
                // asset Asset_NumberBackground, placed at two separate positions.
                TextConfig_Page1_Number = pNode.GetObject<JSON_TextConfig>("TextConfig_Page1_Number");
                TextConfig_Page2_Number = pNode.GetObject<JSON_TextConfig>("TextConfig_Page2_Number");
                Asset_NumberBackground = pNode["Asset_NumberBackground"];
                Pos_Page1_Number_Background = new ScreenVector2();
                Pos_Page1_Number_Background.Deserialize(pNode["Pos_Page1_Number_Background"]);
                Pos_Page2_Number_Background = new ScreenVector2();
                Pos_Page2_Number_Background.Deserialize(pNode["Pos_Page2_Number_Background"]);

				// Auction data is a nested block with its own Deserialize, filled from the
				// AuctionData sub-node.
				AuctionData = new JSON_PlayerMarket_AuctionData();
				AuctionData.Deserialize(pNode["AuctionData"]);
			}

			/// <summary>
			/// Swipe thresholds for the listings screen: a maximum touch duration as a float and a
			/// minimum displacement as a ScreenVector2.
			/// </summary>
			public class JSON_SwipeInput : JSON_BaseSimple
			{
				public float Time_MaxTouchDuration;
			 	public ScreenVector2 Distance_MinTouchDisplacement;

				public override void Deserialize(JSONNode pNode)
				{
					Time_MaxTouchDuration = pNode["Time_MaxTouchDuration"].AsFloat;

					Distance_MinTouchDisplacement = new ScreenVector2();
					Distance_MinTouchDisplacement.Deserialize(pNode["Distance_MinTouchDisplacement"]);
				}
			}

			/// <summary>
			/// Layout for an auction entry row, as named by its keys: net worth icon, background
			/// and highlight; default profile icon and border; item and currency icons; text styles
			/// for player name, item name, currency and item count; a divider rectangle; and a list
			/// of entry positions.
			/// </summary>
			public class JSON_PlayerMarket_AuctionData : JSON_BaseSimple
			{
				public string 				   		Networth_Icon_Asset;
				public float  				   		Networth_Scale;
				public string 				   		Default_Profile_Icon_Asset, Default_Profile_Border_Asset;
				public float  						Profile_Icon_Scale, Profile_Background_Icon_Scale;
				public string 				   		Currency_Icon_Asset;
				public float 						Item_Icon_Scale;
				public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig Entry_Background;
				public JSON_AssetMap_TK2D.JSON_RectangleConfig Divider_Rect;
				public JSON_TextConfig				TextConfig_NetWorth;
				public ScreenVector2 				Networth_Icon_Pos;
				public string 						Networth_Background_Icon;
				public ScreenVector2 				Networth_Background_Pos;
				public string 						Networth_Background_Highlight_Icon;
				public ScreenVector2 				Networth_Background_Highlight_Pos;
				public JSON_TextConfig				TextConfig_PlayerName, TextConfig_ItemName,
													TextConfig_Currency,   TextConfig_ItemCount;
				public ScreenVector2 				Item_Icon_Pos,
													Currency_Icon_Pos, Profile_Icon_Pos, Profile_Background_Icon_Pos;
				/// <summary>
				/// Holds one entry position per JSON element, in file order.
				/// </summary>
				public ScreenVector2[] 				EntryPositions;

				/// <summary>
				/// Reads scalars and asset names first, then the sliced sprite, rectangle, text and
				/// position configs, and last the entry positions array. Every nested object is
				/// created fresh on each call.
				/// </summary>
				public override void Deserialize(JSONNode pNode)
				{
					Networth_Icon_Asset = pNode["Networth_Icon_Asset"];
					Networth_Scale      = pNode["Networth_Scale"].AsFloat;

					Default_Profile_Icon_Asset   = pNode["Default_Profile_Icon_Asset"];
					Default_Profile_Border_Asset = pNode["Default_Profile_Border_Asset"];
					Currency_Icon_Asset = pNode["Currency_Icon_Asset"];

					Item_Icon_Scale             = pNode["Item_Icon_Scale"].AsFloat;
					Profile_Icon_Scale          = pNode["Profile_Icon_Scale"].AsFloat;
					Profile_Background_Icon_Scale = pNode["Profile_Background_Icon_Scale"].AsFloat;

					Entry_Background = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
					Entry_Background.Deserialize(pNode["Entry_Background"]);

					Divider_Rect = new JSON_AssetMap_TK2D.JSON_RectangleConfig();
					Divider_Rect.Deserialize(pNode["Divider_Rect"]);

					TextConfig_NetWorth = pNode.GetObject<JSON_TextConfig>("TextConfig_NetWorth");
					Networth_Icon_Pos = new ScreenVector2();
					Networth_Icon_Pos.Deserialize(pNode["Networth_Icon_Pos"]);

					Networth_Background_Icon = pNode["Networth_Background_Icon"];
					Networth_Background_Pos  = new ScreenVector2();
					Networth_Background_Pos.Deserialize(pNode["Networth_Background_Pos"]);

					// Net worth uses three separate visuals, each with its own position: the icon,
					// a background and a highlight background.
					Networth_Background_Highlight_Icon = pNode["Networth_Background_Highlight_Icon"];
					Networth_Background_Highlight_Pos  = new ScreenVector2();
					Networth_Background_Highlight_Pos.Deserialize(pNode["Networth_Background_Highlight_Pos"]);

					TextConfig_PlayerName    = pNode.GetObject<JSON_TextConfig>("TextConfig_PlayerName");
					TextConfig_ItemName      = pNode.GetObject<JSON_TextConfig>("TextConfig_ItemName");
					TextConfig_Currency      = pNode.GetObject<JSON_TextConfig>("TextConfig_Currency");
					TextConfig_ItemCount     = pNode.GetObject<JSON_TextConfig>("TextConfig_ItemCount");
					Item_Icon_Pos             = new ScreenVector2();
					Item_Icon_Pos.Deserialize(pNode["Item_Icon_Pos"]);
					Currency_Icon_Pos         = new ScreenVector2();
					Currency_Icon_Pos.Deserialize(pNode["Currency_Icon_Pos"]);
					Profile_Icon_Pos           = new ScreenVector2();
					Profile_Icon_Pos.Deserialize(pNode["Profile_Icon_Pos"]);
					Profile_Background_Icon_Pos = new ScreenVector2();
					Profile_Background_Icon_Pos.Deserialize(pNode["Profile_Background_Icon_Pos"]);

					// Follows the same pattern as the diamond decorations. The array length equals
					// the JSON array count, and each element is parsed into a new ScreenVector2 at
					// the same index.
					JSONArray entryPositionsArray = pNode["EntryPositions"].AsArray;
					int entryPositionsCount = entryPositionsArray.Count;
					EntryPositions = new ScreenVector2[entryPositionsCount];
					for (int iPosition = 0; iPosition < entryPositionsCount; iPosition++)
					{
						ScreenVector2 entryPosition = new ScreenVector2();
						entryPosition.Deserialize(entryPositionsArray[iPosition]);
						EntryPositions[iPosition] = entryPosition;
					}
				}
			}
		}
		#endregion

		#region JSON_PlayerMarket_Storefront
		/// <summary>
		/// Layout for the storefront screen: a frame, a close button, top and bottom scroller
		/// backgrounds, one entry config, previous and next user switchers, a transaction doober
		/// position, a store owner text style, and three scrollable menu variants.
		/// </summary>
		public class JSON_PlayerMarket_Storefront : JSON_BaseSimple
		{
			public JSON_AssetMap_TK2D.JSON_MenuConfig 						MenuConfig;
			public JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig 		ScrollableMenuConfig_Small;
			public JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig 		ScrollableMenuConfig_Medium;
			public JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig 		ScrollableMenuConfig_Large;
			/// <summary>
			/// Two integer limits read alongside the Small, Medium and Large scrollable configs.
			/// The code shown here only stores them.
			/// </summary>
			public int 														Scrollable_SmallLimit;
			public int 														Scrollable_MediumLimit;
			public string 													Asset_Frame;
			public ScreenVector2 											Pos_Frame;
			public JSON_AssetMap_TK2D.JSON_ButtonConfig 					ButtonConfig_Close;
			public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig 				SpriteConfig_ScrollerBackground_Top;
			public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig 				SpriteConfig_ScrollerBackground_Bottom;
			public JSON_EntryConfig 										EntryConfig;
			public JSON_UserChangeConfig 									UserChangeConfig_Prev;
			public JSON_UserChangeConfig 									UserChangeConfig_Next;
			public ScreenVector2											Pos_DooberTransaction;
			public JSON_TextConfig 											TextConfig_StoreOwner;

			/// <summary>
			/// Unlike the listings class, this one reads strings with an explicit .Value. Every
			/// text config is constructed and then deserialized, rather than fetched through
			/// GetObject.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig();
				MenuConfig.Deserialize(pNode["MenuConfig"]);

				ScrollableMenuConfig_Small = new JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig();
				ScrollableMenuConfig_Small.Deserialize(pNode["ScrollableMenuConfig_Small"]);

				ScrollableMenuConfig_Medium = new JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig();
				ScrollableMenuConfig_Medium.Deserialize(pNode["ScrollableMenuConfig_Medium"]);

				ScrollableMenuConfig_Large = new JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig();
				ScrollableMenuConfig_Large.Deserialize(pNode["ScrollableMenuConfig_Large"]);

				// Both limits are read with AsInt, so their JSON values are taken as integers.
				Scrollable_SmallLimit = pNode["Scrollable_SmallLimit"].AsInt;
				Scrollable_MediumLimit = pNode["Scrollable_MediumLimit"].AsInt;

				Asset_Frame = pNode["Asset_Frame"].Value;
				Pos_Frame = new ScreenVector2();
				Pos_Frame.Deserialize(pNode["Pos_Frame"]);

				ButtonConfig_Close = new JSON_AssetMap_TK2D.JSON_ButtonConfig();
				ButtonConfig_Close.Deserialize(pNode["ButtonConfig_Close"]);

				SpriteConfig_ScrollerBackground_Top = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
				SpriteConfig_ScrollerBackground_Top.Deserialize(pNode["SpriteConfig_ScrollerBackground_Top"]);
				SpriteConfig_ScrollerBackground_Bottom = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
				SpriteConfig_ScrollerBackground_Bottom.Deserialize(pNode["SpriteConfig_ScrollerBackground_Bottom"]);

				EntryConfig = new JSON_EntryConfig();
				EntryConfig.Deserialize(pNode["EntryConfig"]);

				// The previous and next switchers share the JSON_UserChangeConfig type but come
				// from separate keys. They are two independent instances whose layouts can differ.
				UserChangeConfig_Prev = new JSON_UserChangeConfig();
				UserChangeConfig_Prev.Deserialize(pNode["UserChangeConfig_Prev"]);
				UserChangeConfig_Next = new JSON_UserChangeConfig();
				UserChangeConfig_Next.Deserialize(pNode["UserChangeConfig_Next"]);

				Pos_DooberTransaction = new ScreenVector2();
				Pos_DooberTransaction.Deserialize(pNode["Pos_DooberTransaction"]);

				// The store owner text is built with new and Deserialize, like every other text
				// config in this class.
				TextConfig_StoreOwner = new JSON_TextConfig();
				TextConfig_StoreOwner.Deserialize(pNode["TextConfig_StoreOwner"]);
			}

			/// <summary>
			/// Groups the layout keys for a storefront slot: default and locked backgrounds, empty
			/// text, price display, sold text for home and foreign worlds, level lock and full XP
			/// text, resource icon and amount, ad icon, user icon and name, slot cost and
			/// friend-lock buttons, and doober start points.
			/// </summary>
			public class JSON_EntryConfig : JSON_BaseSimple
			{
				public string           Asset_Background_Default, Asset_Background_Locked;
				public ScreenVector2    Pos_Background;
				public JSON_TextConfig  TextConfig_Empty;
				public string           Asset_PriceBackground;
				public ScreenVector2    Pos_PriceBackground;
				public JSON_TextConfig  TextConfig_Price;
				public ScreenVector2    Pos_PriceIcon;
				public JSON_TextConfig  TextConfig_Sold_ForeignWorld, TextConfig_Sold_HomeWorld, 
				                        TextConfig_LevelLocked, TextConfig_FullXP;
				public ScreenVector2    Pos_XPIcon;
				public ScreenVector2    Pos_ResourceIcon, Size_ResourceIcon;
				public JSON_TextConfig  TextConfig_ResourceAmount;
				public string           Asset_AdIcon;
				public ScreenVector2    Pos_AdIcon;
				public string           Asset_DefaultUserIcon;
				public ScreenVector2    Pos_UserIcon;
				public JSON_TextConfig  TextConfig_UserName;
				public string           Asset_UserIconBackground;
				public ScreenVector2    Pos_UserIconBackground;
				/// <summary>
				/// These icon scales are ScreenFloat objects rather than plain floats, and each is
				/// read from its own sub-node.
				/// </summary>
				public ScreenFloat      Scale_UserIcon, Scale_UserIconBackground;
				public JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig_SlotCost;
				public JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig_FriendLocked;
				public JSON_TextConfig  TextConfig_FriendLock;
				public string           Asset_Decal_FriendLocked;
				public ScreenVector2    Pos_Decal_FriendLocked;
				/// <summary>
				/// Two doober start points: one keyed for a purchased item and one for a price
				/// reward.
				/// </summary>
				public ScreenVector2 	Pos_DooberStart_PurchasedItem, Pos_DooberStart_PriceReward;
				/// <summary>
				/// The TextKey_ fields are stored as the raw strings from the data, read with
				/// .Value like the asset names.
				/// </summary>
				public string           TextKey_Sold;
				public string           TextKey_Empty;
				public string           TextKey_NeedFriends;
				public string           TextKey_NeedLogin;
				public string 			TextKey_Quantity;
				public string 			TextKey_LevelLock;
				public float 			Text_Sold_Rotation;

				/// <summary>
				/// Reads each field by its key. Every nested config is freshly constructed, so
				/// repeated calls produce new instances each time.
				/// </summary>
				public override void Deserialize(JSONNode pNode)
				{
					Asset_Background_Default = pNode["Asset_Background_Default"].Value;
					Asset_Background_Locked  = pNode["Asset_Background_Locked"].Value;
					Pos_Background = new ScreenVector2();
					Pos_Background.Deserialize(pNode["Pos_Background"]);

					TextConfig_Empty = new JSON_TextConfig();
					TextConfig_Empty.Deserialize(pNode["TextConfig_Empty"]);

					Asset_PriceBackground = pNode["Asset_PriceBackground"].Value;
					Pos_PriceBackground = new ScreenVector2();
					Pos_PriceBackground.Deserialize(pNode["Pos_PriceBackground"]);
					TextConfig_Price = new JSON_TextConfig();
					TextConfig_Price.Deserialize(pNode["TextConfig_Price"]);
					Pos_PriceIcon = new ScreenVector2();
					Pos_PriceIcon.Deserialize(pNode["Pos_PriceIcon"]);

					// Sold text has two independent styles, one keyed for a foreign world and one
					// for the home world.
					TextConfig_Sold_ForeignWorld = new JSON_TextConfig();
					TextConfig_Sold_ForeignWorld.Deserialize(pNode["TextConfig_Sold_ForeignWorld"]);
					TextConfig_Sold_HomeWorld = new JSON_TextConfig();
					TextConfig_Sold_HomeWorld.Deserialize(pNode["TextConfig_Sold_HomeWorld"]);
					TextConfig_LevelLocked = new JSON_TextConfig();
					TextConfig_LevelLocked.Deserialize(pNode["TextConfig_LevelLocked"]);
					TextConfig_FullXP = new JSON_TextConfig();
					TextConfig_FullXP.Deserialize(pNode["TextConfig_FullXP"]);
					Pos_XPIcon = new ScreenVector2();
					Pos_XPIcon.Deserialize(pNode["Pos_XPIcon"]);
					Pos_ResourceIcon = new ScreenVector2();
					Pos_ResourceIcon.Deserialize(pNode["Pos_ResourceIcon"]);
					Size_ResourceIcon = new ScreenVector2();
					Size_ResourceIcon.Deserialize(pNode["Size_ResourceIcon"]);
					TextConfig_ResourceAmount = new JSON_TextConfig();
					TextConfig_ResourceAmount.Deserialize(pNode["TextConfig_ResourceAmount"]);

					Asset_AdIcon = pNode["Asset_AdIcon"].Value;
					Pos_AdIcon = new ScreenVector2();
					Pos_AdIcon.Deserialize(pNode["Pos_AdIcon"]);

					Asset_DefaultUserIcon = pNode["Asset_DefaultUserIcon"].Value;
					Pos_UserIcon = new ScreenVector2();
					Pos_UserIcon.Deserialize(pNode["Pos_UserIcon"]);
					TextConfig_UserName = new JSON_TextConfig();
					TextConfig_UserName.Deserialize(pNode["TextConfig_UserName"]);
					Asset_UserIconBackground = pNode["Asset_UserIconBackground"].Value;
					Pos_UserIconBackground = new ScreenVector2();
					Pos_UserIconBackground.Deserialize(pNode["Pos_UserIconBackground"]);
					Scale_UserIcon = new ScreenFloat();
					Scale_UserIcon.Deserialize(pNode["Scale_UserIcon"]);
					Scale_UserIconBackground = new ScreenFloat();
					Scale_UserIconBackground.Deserialize(pNode["Scale_UserIconBackground"]);

					// Both buttons use JSON_ButtonWithCostConfig but come from different keys: one
					// for the slot cost and one for the friend lock.
					ButtonWithCostConfig_SlotCost = new JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig();
					ButtonWithCostConfig_SlotCost.Deserialize(pNode["ButtonWithCostConfig_SlotCost"]);
					ButtonWithCostConfig_FriendLocked = new JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig();
					ButtonWithCostConfig_FriendLocked.Deserialize(pNode["ButtonWithCostConfig_FriendLocked"]);

					TextConfig_FriendLock = new JSON_TextConfig();
					TextConfig_FriendLock.Deserialize(pNode["TextConfig_FriendLock"]);
					Asset_Decal_FriendLocked = pNode["Asset_Decal_FriendLocked"].Value;
					Pos_Decal_FriendLocked = new ScreenVector2();
					Pos_Decal_FriendLocked.Deserialize(pNode["Pos_Decal_FriendLocked"]);

					Pos_DooberStart_PurchasedItem = new ScreenVector2();
					Pos_DooberStart_PurchasedItem.Deserialize(pNode["Pos_DooberStart_PurchasedItem"]);
					Pos_DooberStart_PriceReward = new ScreenVector2();
					Pos_DooberStart_PriceReward.Deserialize(pNode["Pos_DooberStart_PriceReward"]);

					TextKey_Sold = pNode["TextKey_Sold"].Value;
					TextKey_Empty = pNode["TextKey_Empty"].Value;
					TextKey_NeedFriends = pNode["TextKey_NeedFriends"].Value;
					TextKey_NeedLogin = pNode["TextKey_NeedLogin"].Value;
					TextKey_Quantity = pNode["TextKey_Quantity"].Value;
					TextKey_LevelLock = pNode["TextKey_LevelLock"].Value;
					Text_Sold_Rotation = pNode["Text_Sold_Rotation"].AsFloat;
				}
			}

			/// <summary>
			/// Layout for a user switcher: a background button, a default user icon with position
			/// and scale, a level badge made of a background, a highlight and text, an XP icon
			/// position, and a username text style.
			/// </summary>
			public class JSON_UserChangeConfig : JSON_BaseSimple
			{
				public JSON_AssetMap_TK2D.JSON_ButtonConfig 	ButtonConfig_Background;
				public string                 					Asset_DefaultUserIcon;
				public ScreenVector2          					Pos_UserIcon;
				public ScreenFloat            					Scale_UserIcon;
				public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig 	SpriteConfig_LevelBackground, SpriteConfig_LevelHighlight;
				public JSON_TextConfig        					TextConfig_Level;
				public ScreenVector2          					Pos_XPIcon;
				public JSON_TextConfig        					TextConfig_Username;

				/// <summary>
				/// Fills each field from its key with fresh nested objects. The storefront calls
				/// this once for the previous switcher and once for the next, each with its own
				/// sub-node.
				/// </summary>
				public override void Deserialize(JSONNode pNode)
				{
					ButtonConfig_Background = new JSON_AssetMap_TK2D.JSON_ButtonConfig();
					ButtonConfig_Background.Deserialize(pNode["ButtonConfig_Background"]);

					Asset_DefaultUserIcon = pNode["Asset_DefaultUserIcon"].Value;

					Pos_UserIcon = new ScreenVector2();
					Pos_UserIcon.Deserialize(pNode["Pos_UserIcon"]);
					Scale_UserIcon = new ScreenFloat();
					Scale_UserIcon.Deserialize(pNode["Scale_UserIcon"]);

					SpriteConfig_LevelBackground = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
					SpriteConfig_LevelBackground.Deserialize(pNode["SpriteConfig_LevelBackground"]);
					SpriteConfig_LevelHighlight = new JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig();
					SpriteConfig_LevelHighlight.Deserialize(pNode["SpriteConfig_LevelHighlight"]);
					TextConfig_Level = new JSON_TextConfig();
					TextConfig_Level.Deserialize(pNode["TextConfig_Level"]);

					Pos_XPIcon = new ScreenVector2();
					Pos_XPIcon.Deserialize(pNode["Pos_XPIcon"]);

					TextConfig_Username = new JSON_TextConfig();
					TextConfig_Username.Deserialize(pNode["TextConfig_Username"]);
				}
			}
		}
		#endregion

		#region JSON_Context_Building_Hurry
		public partial class JSON_Context_Building_Hurry : JSON_BaseSimple
		{
			/// <summary>
			/// Settings for a building hurry context menu: the context menu config, a touch area
			/// given by position and size, a button with a cost, a free cross-out asset and
			/// position, free text with a rotation, an assist button, a progress bar color, and an
			/// optional scripted presentation.
			/// </summary>
			public JSON_Menu_Context_Config							MenuContextBuildingConfig;
			public ScreenVector2 									Pos_TouchArea, Size_TouchArea;
			public JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig 	ButtonWithCostConfig;
			public string											Asset_Free_CrossOut;
			public ScreenVector2									Pos_Free_Asset;
			public string											Free_To_Rush;
			public JSON_TextConfig									TextConfig_Free;
			public float											Free_Text_Rotation;
			public JSON_AssistDisplay								AssistDisplay;
			public JSON_ProgressColor 								Color_ProgressBar;
			public JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig 	ScriptedPresentationConfig;

			/// <summary>
			/// Reads all fields by key and builds fresh nested objects. Every field is read
			/// unconditionally except ScriptedPresentationConfig.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				MenuContextBuildingConfig = new JSON_Menu_Context_Config();
				MenuContextBuildingConfig.Deserialize(pNode["MenuContextBuildingConfig"]);
				Pos_TouchArea = new ScreenVector2();
				Pos_TouchArea.Deserialize(pNode["Pos_TouchArea"]);
				Size_TouchArea = new ScreenVector2();
				Size_TouchArea.Deserialize(pNode["Size_TouchArea"]);

				ButtonWithCostConfig = new JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig();
				ButtonWithCostConfig.Deserialize(pNode["ButtonWithCostConfig"]);

				Asset_Free_CrossOut = pNode["Asset_Free_CrossOut"];
				Pos_Free_Asset = new ScreenVector2();
				Pos_Free_Asset.Deserialize(pNode["Pos_Free_Asset"]);
				// Free_To_Rush and Asset_Free_CrossOut are both read through SimpleJSON's implicit
				// conversion from node to string.
				Free_To_Rush = pNode["Free_To_Rush"];
				TextConfig_Free = pNode.GetObject<JSON_TextConfig>("TextConfig_Free");
				Free_Text_Rotation = pNode["Free_Text_Rotation"].AsFloat;

				AssistDisplay = new JSON_AssistDisplay();
				AssistDisplay.Deserialize(pNode["AssistDisplay"]);

				Color_ProgressBar = new JSON_ProgressColor();
				Color_ProgressBar.Deserialize(pNode["Color_ProgressBar"]);
				
				// The presentation block is optional. A new config is created only when the node
				// is not null and does not compare equal to "null". Otherwise
				// ScriptedPresentationConfig keeps its previous value, which is null on a fresh
				// object, so code that reads this field has to handle null.
				JSONNode presNode = pNode["ScriptedPresentationConfig"];
				if (presNode != null && presNode != "null") {
					ScriptedPresentationConfig = new JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig();
					ScriptedPresentationConfig.Deserialize(presNode);
				}
			}

			/// <summary>
			/// Wraps a single button config for the assist action, read from the
			/// ButtonConfig_Assist key.
			/// </summary>
			public class JSON_AssistDisplay : JSON_BaseSimple
			{
				public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Assist;

				public override void Deserialize(JSONNode pNode)
				{
					ButtonConfig_Assist = new JSON_AssetMap_TK2D.JSON_ButtonConfig();
					ButtonConfig_Assist.Deserialize(pNode["ButtonConfig_Assist"]);
				}
			}
		}
		#endregion
	}
}
