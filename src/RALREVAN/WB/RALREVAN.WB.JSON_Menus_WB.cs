/*
 * Holds the layout and text settings for three menus, each a nested class whose Deserialize
 * override reads one JSON object into public fields. Sub-objects such as text configs, screen
 * vectors and borders are either constructed with a false argument and then filled by their own
 * Deserialize from the matching key, or produced in one step by Extensions_SimpleJSON.GetObject or
 * GetObject_Optional. Plain strings are taken straight from the node, and the two anchors are
 * parsed from enum names. Every field is read from a JSON key spelled exactly like the field, so
 * renaming a field also means renaming its key in the data.
 */
using UnityEngine;
using SimpleJSON;
using RALREVAN.Util;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANText;

namespace RALREVAN.WB
{
	//====================================================================================================================
	//====================================================================================================================
	public partial class JSON_Menus_WB : JSON_BaseSimple
	{
		//================================================================================================================
		//================================================================================================================
		public class JSON_WorldConfirmation : JSON_BaseSimple
		{
			/// <summary>
			/// MenuConfig and each TextConfig_ field are replaced by new instances on every
			/// Deserialize call, so values set on the old objects before a call do not survive it.
			/// </summary>
			public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
			public JSON_TextConfig TextConfig_Title;
			public JSON_TextConfig TextConfig_MenuDetail1;
			public JSON_TextConfig TextConfig_MenuDetail2;
			public JSON_TextConfig TextConfig_WorldName;
			public JSON_TextConfig TextConfig_LastPlayed;
			public JSON_TextConfig TextConfig_LastPlayedDate;
			public JSON_TextConfig TextConfig_Confirm;
			public JSON_TextConfig TextConfig_Cancel;
			/// <summary>
			/// TextConfig_NetWorth, TextConfig_SC and TextConfig_HC share their suffixes with the
			/// Offset_ and Size_ vectors further down.
			/// </summary>
			public JSON_TextConfig TextConfig_NetWorth;
			public JSON_TextConfig TextConfig_SC;
			public JSON_TextConfig TextConfig_HC;

			/// <summary>
			/// The Background_, Asset_ and TextKey_ strings are copied from the node as they are,
			/// and this method does not check them before they are stored.
			/// </summary>
			public string Background_Title;
			public string Background_WorldDetail;
			public string Asset_ButtonConfirmNormal;
			public string Asset_ButtonConfirmPressed;
			public string Asset_ButtonCancelNormal;
			public string Asset_ButtonCancelPressed;
			public string Asset_ConfirmOverlay;
			public string Asset_CancelOverlay;
			public string Asset_MenuDetail;

			public string TextKey_Title;
			public string TextKey_MenuDetail1;
			public string TextKey_MenuDetail2;
			public string TextKey_LastPlayed;
			public string TextKey_LastPlayedDate;
			public string TextKey_Confirm;
			public string TextKey_Cancel;
			public string TextFormat_Date;
			public string TextFormat_Time;

			public ScreenVector2 Pos_BackgroundTitle;
			public ScreenVector2 Pos_BackgroundWorldDetail;
			public ScreenVector2 Pos_ButtonConfirm;
			public ScreenVector2 Pos_ButtonCancel;
			public ScreenVector2 Pos_ConfirmOverlay;
			public ScreenVector2 Pos_CancelOverlay;
			public ScreenVector2 Pos_MenuDetail;

			/// <summary>
			/// Only the two overlays and the two backgrounds have Size_ vectors here. The confirm
			/// and cancel buttons and the menu detail have positions only.
			/// </summary>
			public ScreenVector2 Size_ConfirmOverlay;
			public ScreenVector2 Size_CancelOverlay;

			public ScreenVector2 Size_BackgroundTitle;
			public ScreenVector2 Size_BackgroundWorldDetail;

			public ScreenVector2 Offset_NetWorth;
			public ScreenVector2 Offset_SC;
			public ScreenVector2 Offset_HC;

			public ScreenVector2 Size_NetWorth;
			public ScreenVector2 Size_SC;
			public ScreenVector2 Size_HC;

			/// <summary>
			/// Nine-grid border settings for the world-detail background. They are filled from the
			/// key of the same name, like the vectors.
			/// </summary>
			public ScreenNineGridBorders Borders_BackgroundWorldDetail;

			/// <summary>
			/// These are stored as tk2dBaseSprite.Anchor values but read from their member names.
			/// See the Enum.Parse calls at the end of the object reads in Deserialize.
			/// </summary>
			public tk2dBaseSprite.Anchor Anchor_BackgroundTitle;
			public tk2dBaseSprite.Anchor Anchor_BackgroundWorldDetail;

			//--------------------------------
			public override void Deserialize(JSONNode pNode)
			{
				// Every sub-object is created before any of them is deserialized. If one of the
				// Deserialize calls below throws, all of these fields still hold fresh instances
				// rather than null or objects from an earlier call.
				MenuConfig =       new JSON_AssetMap_TK2D.JSON_MenuConfig(false);
				TextConfig_Title = new JSON_TextConfig(false);
				TextConfig_MenuDetail1 =   new JSON_TextConfig(false);
				TextConfig_MenuDetail2 =   new JSON_TextConfig(false);
				TextConfig_WorldName =     new JSON_TextConfig(false);
				TextConfig_LastPlayed =    new JSON_TextConfig(false);
				TextConfig_LastPlayedDate = new JSON_TextConfig(false);
				TextConfig_Confirm =       new JSON_TextConfig(false);
				TextConfig_Cancel =        new JSON_TextConfig(false);
				TextConfig_NetWorth =      new JSON_TextConfig(false);
				TextConfig_SC =            new JSON_TextConfig(false);
				TextConfig_HC =            new JSON_TextConfig(false);

				Pos_BackgroundTitle =       new ScreenVector2(false);
				Pos_BackgroundWorldDetail = new ScreenVector2(false);
				Pos_ButtonConfirm =         new ScreenVector2(false);
				Pos_ButtonCancel =  new ScreenVector2(false);
				Pos_ConfirmOverlay =        new ScreenVector2(false);
				Pos_CancelOverlay =         new ScreenVector2(false);
				Pos_MenuDetail =    new ScreenVector2(false);

				Size_ConfirmOverlay =          new ScreenVector2(false);
				Size_CancelOverlay =           new ScreenVector2(false);
				Size_BackgroundTitle =         new ScreenVector2(false);
				Size_BackgroundWorldDetail =   new ScreenVector2(false);

				Offset_NetWorth = new ScreenVector2(false);
				Offset_SC =       new ScreenVector2(false);
				Offset_HC =       new ScreenVector2(false);
				Size_NetWorth =   new ScreenVector2(false);
				Size_SC =         new ScreenVector2(false);
				Size_HC =         new ScreenVector2(false);

				Borders_BackgroundWorldDetail = new ScreenNineGridBorders(false);

				// Each sub-object is handed only its own child node, looked up by the field's
				// name. What happens when that key is absent is decided inside the sub-object's
				// Deserialize.
				MenuConfig.Deserialize(pNode["MenuConfig"]);
				TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
				TextConfig_MenuDetail1.Deserialize(pNode["TextConfig_MenuDetail1"]);
				TextConfig_MenuDetail2.Deserialize(pNode["TextConfig_MenuDetail2"]);
				TextConfig_WorldName.Deserialize(pNode["TextConfig_WorldName"]);
				TextConfig_LastPlayed.Deserialize(pNode["TextConfig_LastPlayed"]);
				TextConfig_LastPlayedDate.Deserialize(pNode["TextConfig_LastPlayedDate"]);
				TextConfig_Confirm.Deserialize(pNode["TextConfig_Confirm"]);
				TextConfig_Cancel.Deserialize(pNode["TextConfig_Cancel"]);
				TextConfig_NetWorth.Deserialize(pNode["TextConfig_NetWorth"]);
				TextConfig_SC.Deserialize(pNode["TextConfig_SC"]);
				TextConfig_HC.Deserialize(pNode["TextConfig_HC"]);

				Pos_BackgroundTitle.Deserialize(pNode["Pos_BackgroundTitle"]);
				Pos_BackgroundWorldDetail.Deserialize(pNode["Pos_BackgroundWorldDetail"]);
				Pos_ButtonConfirm.Deserialize(pNode["Pos_ButtonConfirm"]);
				Pos_ButtonCancel.Deserialize(pNode["Pos_ButtonCancel"]);
				Pos_ConfirmOverlay.Deserialize(pNode["Pos_ConfirmOverlay"]);
				Pos_CancelOverlay.Deserialize(pNode["Pos_CancelOverlay"]);
				Pos_MenuDetail.Deserialize(pNode["Pos_MenuDetail"]);

				Size_ConfirmOverlay.Deserialize(pNode["Size_ConfirmOverlay"]);
				Size_CancelOverlay.Deserialize(pNode["Size_CancelOverlay"]);
				Size_BackgroundTitle.Deserialize(pNode["Size_BackgroundTitle"]);
				Size_BackgroundWorldDetail.Deserialize(pNode["Size_BackgroundWorldDetail"]);

				Offset_NetWorth.Deserialize(pNode["Offset_NetWorth"]);
				Offset_SC.Deserialize(pNode["Offset_SC"]);
				Offset_HC.Deserialize(pNode["Offset_HC"]);
				Size_NetWorth.Deserialize(pNode["Size_NetWorth"]);
				Size_SC.Deserialize(pNode["Size_SC"]);
				Size_HC.Deserialize(pNode["Size_HC"]);

				Borders_BackgroundWorldDetail.Deserialize(pNode["Borders_BackgroundWorldDetail"]);

				// Enum.Parse is called with ignoreCase set to false, so the text must match an
				// Anchor member name exactly, including case. Any other text makes it throw.
				// Because the string fields are assigned after these two lines, a bad anchor name
				// leaves all of those strings as they were before the call.
				Anchor_BackgroundTitle = (tk2dBaseSprite.Anchor) System.Enum.Parse(typeof(tk2dBaseSprite.Anchor), pNode["Anchor_BackgroundTitle"], false);
				Anchor_BackgroundWorldDetail = (tk2dBaseSprite.Anchor) System.Enum.Parse(typeof(tk2dBaseSprite.Anchor), pNode["Anchor_BackgroundWorldDetail"], false);

				Background_Title = pNode["Background_Title"];
				Background_WorldDetail = pNode["Background_WorldDetail"];
				Asset_ButtonConfirmNormal = pNode["Asset_ButtonConfirmNormal"];
				Asset_ButtonConfirmPressed = pNode["Asset_ButtonConfirmPressed"];
				Asset_ButtonCancelNormal = pNode["Asset_ButtonCancelNormal"];
				Asset_ButtonCancelPressed = pNode["Asset_ButtonCancelPressed"];
				Asset_ConfirmOverlay = pNode["Asset_ConfirmOverlay"];
				Asset_CancelOverlay = pNode["Asset_CancelOverlay"];
				Asset_MenuDetail = pNode["Asset_MenuDetail"];

				TextKey_Title = pNode["TextKey_Title"];
				TextKey_MenuDetail1 = pNode["TextKey_MenuDetail1"];
				TextKey_MenuDetail2 = pNode["TextKey_MenuDetail2"];
				TextKey_LastPlayed = pNode["TextKey_LastPlayed"];
				TextKey_LastPlayedDate = pNode["TextKey_LastPlayedDate"];
				TextKey_Confirm = pNode["TextKey_Confirm"];
				TextKey_Cancel = pNode["TextKey_Cancel"];
				TextFormat_Date = pNode["TextFormat_Date"];
				TextFormat_Time = pNode["TextFormat_Time"];
			}
		} // JSON_WorldConfirmation



		//================================================================================================================
		//================================================================================================================
		public class JSON_FacebookSignInCancelled : JSON_BaseSimple
		{
			public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
			public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
			public JSON_TextConfig TextConfig_Title;
			public JSON_TextConfig TextConfig_Description;
			public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SlicedSpriteConfig_TitleBackground;
			public JSON_AssetMap_TK2D.JSON_SpriteConfig SpriteConfig_FacebookIcon;

			//--------------------------------
			public override void Deserialize(JSONNode pNode)
			{
				// This class mixes both loading styles. MenuConfig and the two text configs are
				// constructed and deserialized here, while the close button and both sprite
				// configs come from GetObject.
				MenuConfig =       new JSON_AssetMap_TK2D.JSON_MenuConfig(false);
				MenuConfig.Deserialize(pNode["MenuConfig"]);
				// The button config comes from GetObject with the parent node and the key name,
				// rather than from an instance constructed in this method.
				ButtonConfig_Close = Extensions_SimpleJSON.GetObject<JSON_AssetMap_TK2D.JSON_ButtonConfig>(pNode, "ButtonConfig_Close");
				TextConfig_Title = new JSON_TextConfig(false);
				TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
				TextConfig_Description = new JSON_TextConfig(false);
				TextConfig_Description.Deserialize(pNode["TextConfig_Description"]);
				SlicedSpriteConfig_TitleBackground = Extensions_SimpleJSON.GetObject<JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig>(pNode, "SlicedSpriteConfig_TitleBackground");
				SpriteConfig_FacebookIcon = Extensions_SimpleJSON.GetObject<JSON_AssetMap_TK2D.JSON_SpriteConfig>(pNode, "SpriteConfig_FacebookIcon");
			}
		} // JSON_FacebookSignInCancelled



		//================================================================================================================
		//================================================================================================================
		public class JSON_ManualWorldRecovery : JSON_BaseSimple
		{
			/// <summary>
			/// SpriteConfig_TitleBackground holds a JSON_SlicedSpriteConfig despite its prefix. It
			/// is read from a key with exactly that name.
			/// </summary>
			public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
			public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_TitleBackground;
			public JSON_TextConfig TextConfig_Title;
			public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
			public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Back;
			public JSON_TextConfig TextConfig_Instructions;
			public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Confirm;
			public JSON_TextConfig TextConfig_InvalidResponse;
			public TextInputBox.JSON_TextInputBoxConfig TextInputBoxConfig;

			//--------------------------------
			public override void Deserialize(JSONNode pNode)
			{
				// Every field here is read through GetObject or GetObject_Optional. The title
				// background, back button and invalid-response text use GetObject_Optional, and
				// the other six fields use GetObject. To switch a field between the two, change
				// which call reads it.
				MenuConfig = Extensions_SimpleJSON.GetObject<JSON_AssetMap_TK2D.JSON_MenuConfig>(pNode, "MenuConfig");
				SpriteConfig_TitleBackground = Extensions_SimpleJSON.GetObject_Optional<JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig>(pNode, "SpriteConfig_TitleBackground");
				TextConfig_Title = Extensions_SimpleJSON.GetObject<JSON_TextConfig>(pNode, "TextConfig_Title");
				ButtonConfig_Close = Extensions_SimpleJSON.GetObject<JSON_AssetMap_TK2D.JSON_ButtonConfig>(pNode, "ButtonConfig_Close");
				ButtonConfig_Back = Extensions_SimpleJSON.GetObject_Optional<JSON_AssetMap_TK2D.JSON_ButtonConfig>(pNode, "ButtonConfig_Back");
				TextConfig_Instructions = Extensions_SimpleJSON.GetObject<JSON_TextConfig>(pNode, "TextConfig_Instructions");
				ButtonConfig_Confirm = Extensions_SimpleJSON.GetObject<JSON_AssetMap_TK2D.JSON_ButtonConfig>(pNode, "ButtonConfig_Confirm");
				TextConfig_InvalidResponse = Extensions_SimpleJSON.GetObject_Optional<JSON_TextConfig>(pNode, "TextConfig_InvalidResponse");
				TextInputBoxConfig = Extensions_SimpleJSON.GetObject<TextInputBox.JSON_TextInputBoxConfig>(pNode, "TextInputBoxConfig");
			}
		}

	} // JSON_Menus_WB
} // RALREVAN.WB
