/*
 * Turns SimpleJSON node trees into layout settings for several menus nested in JSON_Menus_WB: a
 * feature tease panel, a landmark-restore prompt, a special-currency panel, an inbox list with its
 * entries, a single inbox message and a sell-building confirmation. Each class overrides
 * Deserialize from JSON_BaseSimple and reads its keys by name, either creating a child config with
 * the argument false and calling its own Deserialize on the sub-node, or going through the
 * GetObject/GetString helper extensions. A few keys are guarded as optional; the rest are read
 * without a check. The classes share no state, and each object's fields stay at their defaults
 * until its Deserialize has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANText;
using RALREVAN.Util;
using SimpleJSON;


namespace RALREVAN.WB
{
	/// MenuConfigs
	public partial class JSON_Menus_WB : JSON_BaseSimple
	{
		
	    public partial class JSON_FeatureTease : JSON_BaseSimple
	    {
	        /// <summary>
	        /// Fills the feature tease settings in one pass over pNode, grouped as menu and
	        /// presentation setup, description background, close button, titles, per-key text and
	        /// background maps, locked texts, resource grids and the unlock area. Optional blocks
	        /// test the node against both null and the text "null", so a key that is absent or
	        /// holds JSON null leaves its field untouched. The unguarded keys near the end are
	        /// always handed to their child Deserialize, so what happens when one is missing
	        /// depends on that child.
	        /// </summary>
	        public override void Deserialize(JSONNode pNode)
	        {
	            // MenuConfig
	            this.MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig(false);
	            // MenuConfig is read without a guard, unlike ScriptedPresentationConfig just
	            // below, which stays unset when its key is absent.
	            this.MenuConfig.Deserialize(pNode["MenuConfig"]);
				
                // ScriptedPresentationConfig
	            JSONNode pJSONScriptedPresentationConfig = pNode["ScriptedPresentationConfig"];
                // Both tests are needed: the first catches a missing key and the second catches a
                // key whose value is JSON null.
                if (pJSONScriptedPresentationConfig != null && pJSONScriptedPresentationConfig != "null")
                {
	                this.ScriptedPresentationConfig = new JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig(false);
	                this.ScriptedPresentationConfig.Deserialize(pJSONScriptedPresentationConfig);
				}

	            // Pos_FeatureBackground
	            JSONNode pJSONPos_FeatureBackground = pNode["Pos_FeatureBackground"];
	            if (pJSONPos_FeatureBackground != null && pJSONPos_FeatureBackground != "null")
	            {
                    // A fresh ScreenVector2 is created only when the key is present, so a missing
                    // Pos_FeatureBackground keeps whatever value the field already had.
                    this.Pos_FeatureBackground = new ScreenVector2(false);
                    this.Pos_FeatureBackground.Deserialize(pJSONPos_FeatureBackground);
                }

	            //--- ASSETS FOR DESCRIPTIONS
                // Asset_DescriptionBackground
                this.Asset_DescriptionBackground = (string)pNode["Asset_DescriptionBackground"];

                // Borders_DescriptionBackground
	            pJSONPos_FeatureBackground = pNode["Borders_DescriptionBackground"];
	            // pJSONPos_FeatureBackground is reused from here on as a scratch node for other
	            // keys, so each block reads the node it just fetched, not the feature background
	            // position.
	            if (pJSONPos_FeatureBackground != null && pJSONPos_FeatureBackground != "null")
	            {
	                this.Borders_DescriptionBackground = new ScreenNineGridBorders(false);
                    this.Borders_DescriptionBackground.Deserialize(pJSONPos_FeatureBackground);

	                // ExtraSize_DescriptionBackground is read only inside the Borders block: if
	                // Borders_DescriptionBackground is absent, the extra size is skipped even when
	                // its own key exists, and if Borders is present the extra size is deserialized
	                // without its own null check.
	                this.ExtraSize_DescriptionBackground = new ScreenVector2(false);
                    this.ExtraSize_DescriptionBackground.Deserialize(pNode["ExtraSize_DescriptionBackground"]);
	            }

                // Anchor_DescriptionBackground
	             pJSONPos_FeatureBackground = pNode["Anchor_DescriptionBackground"];
	            if (pJSONPos_FeatureBackground != null && pJSONPos_FeatureBackground != "null")
	            {
	                // Enum.Parse matches the string against tk2dBaseSprite.Anchor member names,
	                // case-sensitively, and also accepts a numeric string. An unknown name throws
	                // ArgumentException, which stops the whole Deserialize.
	                this.Anchor_DescriptionBackground = (tk2dBaseSprite.Anchor) Enum.Parse(typeof(tk2dBaseSprite.Anchor), pJSONPos_FeatureBackground.Value);
	            }

                // Color_DescriptionBackground
                pJSONPos_FeatureBackground = pNode["Color_DescriptionBackground"];
                if (pJSONPos_FeatureBackground != null && pJSONPos_FeatureBackground != "null")
                {
                    // The colour is kept as a list of ints in array order, with capacity set to
                    // the array length, e.g. [255,128,0,255] gives a four-item list. Each item
                    // goes through AsInt, so non-numeric entries do not throw here.
                    var pJSONArray = pJSONPos_FeatureBackground.AsArray;
					this.Color_DescriptionBackground = new List<int>(pJSONArray.Count);
	                foreach (JSONNode pJSONItem in pJSONArray)
	                {
                        this.Color_DescriptionBackground.Add(pJSONItem.AsInt);
	                }
	            }

                //---ACTION BUTTONS
	            this.ButtonConfig_Close = new JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
	            this.ButtonConfig_Close.Deserialize(pNode["ButtonConfig_Close"]);

	            //--TITLE TEXTS
				this.TextConfig_TitleLocked = pNode.GetObject_Optional<JSON_TextConfig>("TextConfig_TitleLocked");
				   this.TextConfig_TitleUnlocked = pNode.GetObject_Optional<JSON_TextConfig>("TextConfig_TitleUnlocked");

	            // Text Descriptions By Bldg
	            JSONNode pJSONDictionaryOfTextConfigsByName = pNode["TextConfigs"];
	            // TextConfigs maps each key of the JSON object to its own JSON_TextConfig, e.g.
	            // {"a": {...}, "b": {...}} gives two entries keyed "a" and "b". When the key is
	            // absent the dictionary is not created at all, so readers must allow a null map
	            // rather than an empty one.
	            if (pJSONDictionaryOfTextConfigsByName != null && pJSONDictionaryOfTextConfigsByName != "null")
	            {
	                var pJSONClass = pJSONDictionaryOfTextConfigsByName.AsObject;
	                this.TextConfigs = new Dictionary<string, JSON_TextConfig>(pJSONClass.Count);

	                foreach (var pPair in pJSONClass)
	                {
	                    var pJSONTextConfig = new JSON_TextConfig(false);
	                    pJSONTextConfig.Deserialize(pPair.Value);

	                    // Dictionary.Add throws ArgumentException on a repeated key, so keys must
	                    // be unique within this map.
	                    this.TextConfigs.Add(pPair.Key, pJSONTextConfig);
	                }
	            }

	            // FeatureBackgrounds
	            JSONNode pJSONFeatureBackgroundsByResourceType = pNode["FeatureBackgrounds"];
	            // FeatureBackgrounds is a flat string-to-string map; each value's Value property
	            // gives its text, so {"x": "bg_x"} maps "x" to "bg_x".
	            if (pJSONFeatureBackgroundsByResourceType != null && pJSONFeatureBackgroundsByResourceType != "null")
	            {
	                var pJSONClass = pJSONFeatureBackgroundsByResourceType.AsObject;
	                this.FeatureBackgrounds = new Dictionary<string, string>(pJSONClass.Count);

	                foreach (var pPair in pJSONClass)
	                {
                        // Only the node's text is stored; any nested structure under a key is not
                        // kept as a structure.
                        this.FeatureBackgrounds.Add(pPair.Key, pPair.Value.Value);
	                }
	            }

				// LockedText goes through GetObject, which runs JSON_LockedText.Deserialize below
				// on the LockedText node.
				this.LockedText = pNode.GetObject<JSON_LockedText>("LockedText");

					// The value resource grid is optional and reuses the scratch node; the
					// unlock-cost grid further down has no such guard.
					pJSONPos_FeatureBackground = pNode["ResourceGridConfig_Value"];
					if (pJSONPos_FeatureBackground != null && pJSONPos_FeatureBackground != "null")
					{
						this.ResourceGridConfig_Value = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid(false);
						this.ResourceGridConfig_Value.Deserialize(pJSONPos_FeatureBackground);
					}

				// Offset_ResourceGridFromRestOfDescription comes through the optional helper as a
				// ScreenFloat.
				this.Offset_ResourceGridFromRestOfDescription = pNode.GetObject_Optional<ScreenFloat>("Offset_ResourceGridFromRestOfDescription");

	            //--- UNLOCKING
	            this.Asset_UnlockBackground = (string)pNode["Asset_UnlockBackground"];

	            // Everything from here to the end of the method is read without presence checks:
	            // each ScreenVector2, text config and grid is created and then deserialized
	            // whatever its key holds.
	            this.Pos_UnlockBackground = new ScreenVector2(false);
	            this.Pos_UnlockBackground.Deserialize(pNode["Pos_UnlockBackground"]);

	            this.Asset_ButtonUnlock = (string)pNode["Asset_ButtonUnlock"];
	            this.Pos_ButtonUnlock = new ScreenVector2(false);
	            this.Pos_ButtonUnlock.Deserialize(pNode["Pos_ButtonUnlock"]);
	            this.Size_ButtonUnlock = new ScreenVector2(false);
	            this.Size_ButtonUnlock.Deserialize(pNode["Size_ButtonUnlock"]);

	            this.TextKey_Invest = (string)pNode["TextKey_Invest"];

	            this.TextConfig_Invest =new JSON_TextConfig(false);
	            this.TextConfig_Invest.Deserialize(pNode["TextConfig_Invest"]);

                // This grid describes the unlock cost, separate from ResourceGridConfig_Value
                // above, and unlike that one it is always created.
                this.ResourceGridConfig_UnlockCost = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid(false);
	            this.ResourceGridConfig_UnlockCost.Deserialize(pNode["ResourceGridConfig_UnlockCost"]);

	            this.Asset_TitleKeyIcon = (string)pNode["Asset_TitleKeyIcon"];
	            this.Offset_TitleKeyIcon = new ScreenVector2(false);
	            this.Offset_TitleKeyIcon.Deserialize(pNode["Offset_TitleKeyIcon"]);
	        }

                        
            /// <summary>
            /// Holds three two-level text tables for the locked state. Each maps an outer key to an
            /// inner string-to-string dictionary, and all three are built the same way.
            /// </summary>
            public class JSON_LockedText : JSON_BaseSimple
            {
                public Dictionary<string, Dictionary<string, string>> LockedByLevel;
                public Dictionary<string, Dictionary<string, string>> LockedBecauseNotRestorable;
                public Dictionary<string, Dictionary<string, string>> LockedBecauseNotRestorable_Title;

                /// <summary>
                /// The three braced blocks let each section declare its own pJSONDictionary. Each
                /// section indexes its key with no guard and calls AsObject, so the node must be a
                /// JSON object for the loop to produce entries.
                /// </summary>
                public override void Deserialize(JSONNode pNode)
                {
                    {
                        // LockedByLevel
                        var pJSONDictionary = pNode["LockedByLevel"].AsObject;
                        // Capacity is preset to the number of outer keys, so no resizing is needed
                        // while filling.
                        this.LockedByLevel = new Dictionary<string, Dictionary<string, string>>(pJSONDictionary.Count);

                        foreach (var pPair in pJSONDictionary)
                        {
                            // The inner map is fetched from the parent object by the outer key,
                            // not from pPair.Value directly. For {"LockedByLevel": {"k": {"x":
                            // "y"}}} this gives LockedByLevel["k"]["x"] == "y".
                            var subDict = pJSONDictionary.GetStringToStringDictionary(pPair.Key);
                            this.LockedByLevel.Add(pPair.Key, subDict);
                        }
                    }

                    {
                        // LockedBecauseNotRestorable
                        var pJSONDictionary = pNode["LockedBecauseNotRestorable"].AsObject;
                        this.LockedBecauseNotRestorable = new Dictionary<string, Dictionary<string, string>>(pJSONDictionary.Count);

                        foreach (var pPair in pJSONDictionary)
                        {
                            // Same pattern as LockedByLevel, applied to the
                            // LockedBecauseNotRestorable node.
                            var subDict = pJSONDictionary.GetStringToStringDictionary(pPair.Key);
                            this.LockedBecauseNotRestorable.Add(pPair.Key, subDict);
                        }
                    }

                    {
						// LockedBecauseNotRestorable_Title
                        var pJSONDictionary = pNode["LockedBecauseNotRestorable_Title"].AsObject;
                        this.LockedBecauseNotRestorable_Title = new Dictionary<string, Dictionary<string, string>>(pJSONDictionary.Count);

                        foreach (var pPair in pJSONDictionary)
                        {
                            // Same pattern again for the title variant, so this table has the same
                            // two-level shape as the other two.
                            var subDict = pJSONDictionary.GetStringToStringDictionary(pPair.Key);
                            this.LockedBecauseNotRestorable_Title.Add(pPair.Key, subDict);
                        }
                    }
                }
            }
	    }

	    /// <summary>
	    /// Holds the layout for a prompt with a title background sprite, title and description
	    /// texts, a close button and a GO button with its own text and text key. AnimationConfig is
	    /// the only optional part.
	    /// </summary>
	    public class JSON_LandmarkRestore_Dependant : JSON_BaseSimple
	    {
			public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

	        public string Asset_TitleBackground;
	        public ScreenVector2 Pos_TitleBackground;
	        public ScreenVector2 Size_TitleBackground;
	        public tk2dBaseSprite.Anchor Anchor_TitleBackground;

	        public JSON_TextConfig TextConfig_Title;
	        public JSON_TextConfig TextConfig_Description;
	        public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;

	        public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_GO;
	        public JSON_TextConfig TextConfig_GO;
	        public string TextKey_GO;

			public JSON_AssetMap_TK2D.JSON_ViewAnimationConfig AnimationConfig;

	        /// <summary>
	        /// Reads every key unconditionally except AnimationConfig. Strings come from each
	        /// node's Value and the anchor goes through the ToEnum extension rather than
	        /// Enum.Parse.
	        /// </summary>
	        public override void Deserialize(JSONNode pNode)
	        {
				this.MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig(false);
				this.MenuConfig.Deserialize(pNode["MenuConfig"]);

	            this.Asset_TitleBackground = pNode["Asset_TitleBackground"].Value;
	            this.Pos_TitleBackground = new ScreenVector2(false);
	            this.Pos_TitleBackground.Deserialize(pNode["Pos_TitleBackground"]);
	            this.Size_TitleBackground = new ScreenVector2(false);
	            this.Size_TitleBackground.Deserialize(pNode["Size_TitleBackground"]);
	            // The anchor string is converted by the ToEnum extension, so an unknown name is
	            // handled however that helper handles it.
	            this.Anchor_TitleBackground = pNode["Anchor_TitleBackground"].Value.ToEnum<tk2dBaseSprite.Anchor>();

	            this.TextConfig_Title = new JSON_TextConfig(false);
	            this.TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
	            this.TextConfig_Description = new JSON_TextConfig(false);
	            this.TextConfig_Description.Deserialize(pNode["TextConfig_Description"]);
	            this.ButtonConfig_Close = new JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
	            this.ButtonConfig_Close.Deserialize(pNode["ButtonConfig_Close"]);

	            this.ButtonConfig_GO = new JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
	            this.ButtonConfig_GO.Deserialize(pNode["ButtonConfig_GO"]);
	            this.TextConfig_GO= new JSON_TextConfig(false);
	            this.TextConfig_GO.Deserialize(pNode["TextConfig_GO"]);
	            // TextKey_GO is stored as the raw key string; turning it into display text is left
	            // to the code that uses this config.
	            this.TextKey_GO = pNode["TextKey_GO"].Value;

				JSONNode pJSONAnimConfig = pNode["AnimationConfig"];
	            // Without this guard AnimationConfig stays null, so users of this config must
	            // allow for a missing animation.
	            if (pJSONAnimConfig != null && pJSONAnimConfig != "null")
	            {
					this.AnimationConfig = new JSON_AssetMap_TK2D.JSON_ViewAnimationConfig(false);
					this.AnimationConfig.Deserialize(pJSONAnimConfig);
	            }
	        }
	    }

	    /// <summary>
	    /// Holds the layout for the special-currency panel: title and description texts, a centred
	    /// row of resource displays with spacing, a count text, a cost grid and an add-resource
	    /// button with normal and pressed sprite names.
	    /// </summary>
	    public class JSON_SpecialCurrency : JSON_BaseSimple
	    {
			public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

	        public JSON_TextConfig TextConfig_Title;
	        public JSON_TextConfig TextConfig_Description;
	        public ScreenVector2 Pos_Center_SpecialResourceDisplay;
	        public ScreenVector2 Spacing_SpecialResourceDisplay;
	        public JSON_TextConfig TextConfig_ResourceCount;
	        public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Cost;

	        public ScreenVector2 Pos_Button_AddResource;
	        public string Asset_Button_AddResource_Normal;
	        public string Asset_Button_AddResource_Pressed;

	        /// <summary>
	        /// Every field is read unconditionally, in declaration order; none of the child configs
	        /// depends on another being read first.
	        /// </summary>
	        public override void Deserialize(JSONNode pNode)
	        {
				this.MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig(false);
				this.MenuConfig.Deserialize(pNode["MenuConfig"]);

	            this.TextConfig_Title = new JSON_TextConfig(false);
	            this.TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
	            this.TextConfig_Description = new JSON_TextConfig(false);
	            this.TextConfig_Description.Deserialize(pNode["TextConfig_Description"]);

	            // The centre and the spacing are kept as separate vectors, so the code laying out
	            // the displays can step each one from the centre by the spacing.
	            this.Pos_Center_SpecialResourceDisplay = new ScreenVector2(false);
	            this.Pos_Center_SpecialResourceDisplay.Deserialize(pNode["Pos_Center_SpecialResourceDisplay"]);
	            this.Spacing_SpecialResourceDisplay = new ScreenVector2(false);
	            this.Spacing_SpecialResourceDisplay.Deserialize(pNode["Spacing_SpecialResourceDisplay"]);

	            this.TextConfig_ResourceCount = new JSON_TextConfig(false);
	            this.TextConfig_ResourceCount.Deserialize(pNode["TextConfig_ResourceCount"]);

                this.ResourceGrid_Cost = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid(false);
	            this.ResourceGrid_Cost.Deserialize(pNode["ResourceGrid_Cost"]);

	            this.Pos_Button_AddResource = new ScreenVector2(false);
	            this.Pos_Button_AddResource.Deserialize(pNode["Pos_Button_AddResource"]);
	            // The two button sprite names come from the string cast on the node, so the
	            // pressed and normal states can use different assets.
	            this.Asset_Button_AddResource_Normal = (string)pNode["Asset_Button_AddResource_Normal"];
       this.Asset_Button_AddResource_Pressed = (string)pNode["Asset_Button_AddResource_Pressed"];
	        }
	    }

	    /// <summary>
	    /// Holds the inbox list layout: menu and scroll settings, title background and texts, an
	    /// empty-inbox text, a close button, the per-entry layout and the presentation used when a
	    /// message is read.
	    /// </summary>
	    public class JSON_Inbox : JSON_BaseSimple
	    {
			public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
			public JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig;
			public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_TitleBackground;
			public JSON_TextConfig TextConfig_Title;
			public JSON_TextConfig TextConfig_Empty;
			public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;

            public JSON_EntryConfig EntryConfig;
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig_ReadMessage;

			/// <summary>
			/// All eight parts are fetched with GetObject, which creates each typed config from its
			/// named key; none is guarded here.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				this.MenuConfig = pNode.GetObject<JSON_AssetMap_TK2D.JSON_MenuConfig>("MenuConfig");
				this.ScrollableMenuConfig = pNode.GetObject<JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig>("ScrollableMenuConfig");
				this.SpriteConfig_TitleBackground = pNode.GetObject<JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig>("SpriteConfig_TitleBackground");
				this.TextConfig_Title = pNode.GetObject<JSON_TextConfig>("TextConfig_Title");
				// TextConfig_Empty is kept beside the title text, so the list can show it when
				// there are no entries.
				this.TextConfig_Empty = pNode.GetObject<JSON_TextConfig>("TextConfig_Empty");
				this.ButtonConfig_Close = pNode.GetObject<JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_Close");
				// EntryConfig is parsed by the nested JSON_EntryConfig class below.
				this.EntryConfig = pNode.GetObject<JSON_EntryConfig>("EntryConfig");
				this.ScriptedPresentationConfig_ReadMessage = pNode.GetObject<JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig>("ScriptedPresentationConfig_ReadMessage");
			}

			/// <summary>
			/// Describes how one inbox row looks: title texts for unread and read state, a
			/// description text, background sprite and read colour, profile picture and border
			/// placement, and a table of item icons by message type.
			/// </summary>
			public class JSON_EntryConfig : JSON_BaseSimple
			{
				public JSON_TextConfig TextConfig_Title_Unread;
				public JSON_TextConfig TextConfig_Title_Read;
				public JSON_TextConfig TextConfig_Description;

				public string Asset_Background;
				/// <summary>
				/// Filled by GetIntArray, so it keeps the JSON array's order and length as given.
				/// </summary>
				public int[] Color_Background_Read;

				public ScreenVector2 Pos_ProfilePicture;
				public ScreenVector2 Size_ProfilePicture;

				public string Asset_ProfileBorder;
				public ScreenVector2 Pos_ProfileBorder;
				public ScreenVector2 Size_ProfileBorder;

				/// <summary>
				/// Two-level map: message type, then an inner key, then an icon name.
				/// </summary>
				public Dictionary<string, Dictionary<string, string>> ItemIconsByMessageType;
				public ScreenVector2 Pos_ItemIcon;

				/// <summary>
				/// Reads the simple fields through the helpers, then builds ItemIconsByMessageType
				/// by hand, and reads Pos_ItemIcon last.
				/// </summary>
				public override void Deserialize(JSONNode pNode)
				{
					this.TextConfig_Title_Unread = pNode.GetObject<JSON_TextConfig>("TextConfig_Title_Unread");
					this.TextConfig_Title_Read = pNode.GetObject<JSON_TextConfig>("TextConfig_Title_Read");
					this.TextConfig_Description = pNode.GetObject<JSON_TextConfig>("TextConfig_Description");
					this.Asset_Background = pNode.GetString("Asset_Background");
					this.Color_Background_Read = pNode.GetIntArray("Color_Background_Read");

					this.Pos_ProfilePicture = pNode.GetObject<ScreenVector2>("Pos_ProfilePicture");
					this.Size_ProfilePicture = pNode.GetObject<ScreenVector2>("Size_ProfilePicture");
					this.Asset_ProfileBorder = pNode.GetString("Asset_ProfileBorder");
					this.Pos_ProfileBorder = pNode.GetObject<ScreenVector2>("Pos_ProfileBorder");
					this.Size_ProfileBorder = pNode.GetObject<ScreenVector2>("Size_ProfileBorder");

					// Built by two nested loops; for {"T": {"0": "icon_a", "1": "icon_b"}} the
					// result is ItemIconsByMessageType["T"] holding "0" -> "icon_a" and "1" ->
					// "icon_b". Both levels preset their capacity from the JSON object's count.
					var pJSONMessageTypeMap = pNode["ItemIconsByMessageType"].AsObject;
					int pIconDictLength = pJSONMessageTypeMap.Count;
					this.ItemIconsByMessageType = new Dictionary<string, Dictionary<string, string>>(pIconDictLength);
					foreach (var pMessageType in pJSONMessageTypeMap)
					{
						var pJSONMessageIndexMap = pMessageType.Value.AsObject;
						int pInternalDictLength = pJSONMessageIndexMap.Count;
						var pInternalDict = new Dictionary<string, string>(pInternalDictLength);
						foreach (var pMessageIndex in pJSONMessageIndexMap)
						{
							// The node is turned into a string by SimpleJSON's implicit
							// conversion, so the stored value is the node's text.
							pInternalDict.Add(pMessageIndex.Key, (pMessageIndex.Value));
						}
						this.ItemIconsByMessageType.Add(pMessageType.Key, pInternalDict);
					}

					this.Pos_ItemIcon = pNode.GetObject<ScreenVector2>("Pos_ItemIcon");
				}
			}
	    }
		
		/// <summary>
		/// Holds the layout for a single opened message. Most parts come in _WithResources and
		/// _NoResources pairs, so the view can pick one set depending on whether the message
		/// carries resources, with a shared border asset, close, claim and delete buttons and a
		/// resource grid.
		/// </summary>
		public class JSON_InboxMessage : JSON_BaseSimple
		{
			public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

			public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SlicedSpriteConfig_MessageBackground;
			public JSON_TextConfig TextConfig_Title_WithResources;
			public JSON_TextConfig TextConfig_Message_WithResources;
			public JSON_TextConfig TextConfig_Title_NoResources;
			public JSON_TextConfig TextConfig_Message_NoResources;
			public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
			public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Claim;
			public JSON_TextConfig TextConfig_Close;
			public JSON_TextConfig TextConfig_Claim;
			
			public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Delete;

			public ScreenVector2 Pos_ProfilePicture_WithResources;
			public ScreenVector2 Size_ProfilePicture_WithResources;
			
			public ScreenVector2 Pos_ProfilePicture_NoResources;
			public ScreenVector2 Size_ProfilePicture_NoResources;
			
			public string Asset_ProfileBorder;
			public ScreenVector2 Pos_ProfileBorder_WithResources;
			public ScreenVector2 Size_ProfileBorder_WithResources;
			
			public ScreenVector2 Pos_ProfileBorder_NoResources;
			public ScreenVector2 Size_ProfileBorder_NoResources;
			
			public JSON_TextConfig TextConfig_SenderName_WithResources;
			public JSON_TextConfig TextConfig_SenderName_NoResources;

			/// <summary>
			/// Maps a message-type key to the pair of button labels, one used with resources and
			/// one without.
			/// </summary>
			public Dictionary<string, JSON_ButtonText> ButtonTextByMessageType;
			public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid;


			/// <summary>
			/// Reads every key through the helper extensions in a flat sequence; none is guarded,
			/// so any absence is handled by the helpers.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				this.MenuConfig = pNode.GetObject<JSON_AssetMap_TK2D.JSON_MenuConfig>("MenuConfig");
				this.SlicedSpriteConfig_MessageBackground = pNode.GetObject<JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig>("SlicedSpriteConfig_MessageBackground");
				this.TextConfig_Title_WithResources = pNode.GetObject<JSON_TextConfig>("TextConfig_Title_WithResources");
				this.TextConfig_Message_WithResources = pNode.GetObject<JSON_TextConfig>("TextConfig_Message_WithResources");
				this.TextConfig_Title_NoResources = pNode.GetObject<JSON_TextConfig>("TextConfig_Title_NoResources");
				this.TextConfig_Message_NoResources = pNode.GetObject<JSON_TextConfig>("TextConfig_Message_NoResources");
				this.ButtonConfig_Close = pNode.GetObject<JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_Close");
				this.ButtonConfig_Claim = pNode.GetObject<JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_Claim");
				this.TextConfig_Close = pNode.GetObject<JSON_TextConfig>("TextConfig_Close");
				this.TextConfig_Claim = pNode.GetObject<JSON_TextConfig>("TextConfig_Claim");
				this.ButtonConfig_Delete = pNode.GetObject<JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_Delete");
				this.Pos_ProfilePicture_WithResources = pNode.GetObject<ScreenVector2>("Pos_ProfilePicture_WithResources");
				this.Size_ProfilePicture_WithResources = pNode.GetObject<ScreenVector2>("Size_ProfilePicture_WithResources");
				this.Pos_ProfilePicture_NoResources = pNode.GetObject<ScreenVector2>("Pos_ProfilePicture_NoResources");
				this.Size_ProfilePicture_NoResources = pNode.GetObject<ScreenVector2>("Size_ProfilePicture_NoResources");
				this.Asset_ProfileBorder = pNode.GetString("Asset_ProfileBorder");
				this.Pos_ProfileBorder_WithResources = pNode.GetObject<ScreenVector2>("Pos_ProfileBorder_WithResources");
				this.Size_ProfileBorder_WithResources = pNode.GetObject<ScreenVector2>("Size_ProfileBorder_WithResources");
				this.Pos_ProfileBorder_NoResources = pNode.GetObject<ScreenVector2>("Pos_ProfileBorder_NoResources");
				this.Size_ProfileBorder_NoResources = pNode.GetObject<ScreenVector2>("Size_ProfileBorder_NoResources");
				this.TextConfig_SenderName_WithResources = pNode.GetObject<JSON_TextConfig>("TextConfig_SenderName_WithResources");
				this.TextConfig_SenderName_NoResources = pNode.GetObject<JSON_TextConfig>("TextConfig_SenderName_NoResources");
				// Builds ButtonTextByMessageType by deserializing each value of the named object
				// into a JSON_ButtonText.
				this.ButtonTextByMessageType = pNode.GetStringToObjectDictionary<JSON_ButtonText>("ButtonTextByMessageType");
				this.ResourceGrid = pNode.GetObject<JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid>("ResourceGrid");
			}

			/// <summary>
			/// A pair of strings chosen by whether the message has resources; both are read with
			/// GetString.
			/// </summary>
			public class JSON_ButtonText : JSON_BaseSimple
			{
				public string WithResources;
				public string NoResources;

				public override void Deserialize(JSONNode pNode)
				{
					this.WithResources = pNode.GetString("WithResources");
					this.NoResources = pNode.GetString("NoResources");
				}
			}
		}

	    /// <summary>
	    /// Holds the layout and text keys for the sell-building confirmation: title, building
	    /// description, confirm and cancel texts and buttons, a text and offset named SC, a title
	    /// background and a sell icon.
	    /// </summary>
	    public class JSON_SellBuilding : JSON_BaseSimple
	    {
	        public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;

	        public JSON_TextConfig TextConfig_Title;
	        public JSON_TextConfig TextConfig_Description_Building;
	        public JSON_TextConfig TextConfig_Confirm;
	        public JSON_TextConfig TextConfig_Cancel;
	        public JSON_TextConfig TextConfig_SC;
	        public string TextKey_Title;
	        public string TextKey_Description_Building;
	        public string TextKey_Confirm;
	        public string TextKey_Cancel;

	        public string Asset_TitleBackground;
	        public string Asset_Sell;
	        public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Confirm;
	        public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Cancel;
	        public ScreenVector2 Offset_SC;
	        public ScreenVector2 Pos_TitleBackground;
	        public ScreenVector2 Pos_SellIcon;
	        public ScreenVector2 Size_TitleBackground;
	        public tk2dBaseSprite.Anchor Anchor_TitleBackground;

	        /// <summary>
	        /// Reads every key unconditionally. The text configs hold styling while the TextKey_
	        /// fields hold raw key strings, which are stored without being resolved.
	        /// </summary>
	        public override void Deserialize(JSONNode pNode)
	        {
                this.MenuConfig = new JSON_AssetMap_TK2D.JSON_MenuConfig(false);
			    this.MenuConfig.Deserialize(pNode["MenuConfig"]);

	            this.TextConfig_Title = new JSON_TextConfig(false);
	            this.TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
	            this.TextConfig_Description_Building = new JSON_TextConfig(false);
	            this.TextConfig_Description_Building.Deserialize(pNode["TextConfig_Description_Building"]);
	            this.TextConfig_Confirm = new JSON_TextConfig(false);
	            this.TextConfig_Confirm.Deserialize(pNode["TextConfig_Confirm"]);
	            this.TextConfig_Cancel = new JSON_TextConfig(false);
	            this.TextConfig_Cancel.Deserialize(pNode["TextConfig_Cancel"]);
	            this.TextConfig_SC= new JSON_TextConfig(false);
	            this.TextConfig_SC.Deserialize(pNode["TextConfig_SC"]);
	            this.TextKey_Title = pNode["TextKey_Title"].Value;
	            this.TextKey_Description_Building = pNode["TextKey_Description_Building"].Value;
	            this.TextKey_Confirm = pNode["TextKey_Confirm"].Value;
	            this.TextKey_Cancel= pNode["TextKey_Cancel"].Value;

	            this.Asset_TitleBackground = pNode["Asset_TitleBackground"].Value;
	            this.Asset_Sell = pNode["Asset_Sell"].Value;
                this.ButtonConfig_Confirm = new JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
			    this.ButtonConfig_Confirm.Deserialize(pNode["ButtonConfig_Confirm"]);
                this.ButtonConfig_Cancel = new JSON_AssetMap_TK2D.JSON_ButtonConfig(false);
			    this.ButtonConfig_Cancel.Deserialize(pNode["ButtonConfig_Cancel"]);
	            // The four vectors are created first and deserialized afterwards. Each reads only
	            // its own key, so this order gives the same result as pairing each creation with
	            // its read.
	            this.Offset_SC= new ScreenVector2(false);
                this.Pos_TitleBackground = new ScreenVector2(false);
                this.Pos_SellIcon = new ScreenVector2(false);
                this.Size_TitleBackground = new ScreenVector2(false);
                this.Offset_SC.Deserialize(pNode["Offset_SC"]);
			    this.Pos_TitleBackground.Deserialize(pNode["Pos_TitleBackground"]);
			    this.Pos_SellIcon.Deserialize(pNode["Pos_SellIcon"]);
			    this.Size_TitleBackground.Deserialize(pNode["Size_TitleBackground"]);
			    // The explicit string cast feeds Enum.Parse, which is case-sensitive and throws
			    // ArgumentException for a name that is not a tk2dBaseSprite.Anchor member, ending
			    // this Deserialize at its last step.
			    this.Anchor_TitleBackground =  (tk2dBaseSprite.Anchor) Enum.Parse(typeof(tk2dBaseSprite.Anchor), (string)pNode["Anchor_TitleBackground"]);
	        }
	    }

	}
}
