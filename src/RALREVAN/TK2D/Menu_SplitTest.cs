/*
 * Builds a menu that shows the current split region, split number and language as label and value
 * text pairs, a close button, an override button and a scrollable list with one entry per file
 * info from InputFileManager. Create lays out every element from the SplitTest JSON config.
 * Notify_DeviceOrientationChanged re-applies the same config entries to the existing elements and
 * rebuilds the list. Texts and buttons are stored under keys taken from enum member names, so both
 * methods find the same elements. The constructor publishes the newest instance through the static
 * Get.
 */
#region Using Directives

using RALREVAN;
using RALREVAN.Util;
using UnityEngine;

#endregion

#region Class

namespace RALREVAN.TK2D
{
	public class Menu_SplitTest : Menu_Base
	{
		#region Enumerations

		/// <summary>
		/// Each member's ToString() is the key used by SetText in Create and RepositionText in the
		/// orientation handler, so both places must use the same members.
		/// </summary>
		enum TextID
		{
			SplitRegionLabel,

			SplitNumberLabel,

			LanguageLabel,

			SplitRegionValue,

			SplitNumberValue,

			LanguageValue
		}

		/// <summary>
		/// Member names become button keys, which GetButton later uses to find the buttons Create
		/// made.
		/// </summary>
		enum ButtonID
		{
			Override,

			Close
		}

		#endregion

		public Menu_SplitTest() : base()
		{
			// Each new menu overwrites the static slot, so Get returns the most recently
			// constructed instance.
			s_instance = this;
		}

		/// <summary>
		/// The finalizer clears the instance whenever the garbage collector gets to it. That can be
		/// well after Destroy, so it only clears the reference when it still points at this menu.
		/// </summary>
		~Menu_SplitTest()
		{
			if ( ReferenceEquals( s_instance, this ) )
			{
				s_instance = null;
			}
		}

		#region Singleton

		private static Menu_SplitTest s_instance = null;
		public static Menu_SplitTest Get => s_instance;

		#endregion

		#region Public Methods
		#region Create

		public void Create()
		{
			// Paired with the PopRenderLayer at the end, so everything built here goes on layer
			// 10. CreateScrollableMenu pushes and pops its own layer inside this pair.
			MTLTK2D.Get.PushRenderLayer( 10 );

			JSON_Menus_TK2D.JSON_SplitTest pData = JSONData.Get.Menus_TK2D.SplitTest;

			Create( "Menu Split Test", SpriteDepths.Get.Menu_SplitTest_MinDepth, SpriteDepths.Get.Menu_SplitTest_TouchInterceptor, pData.MenuConfig );

			SetText( TextID.SplitRegionLabel.ToString(), pData.TextConfig_SplitRegionLabel, "Split Region:" );
			SetText( TextID.SplitNumberLabel.ToString(), pData.TextConfig_SplitNumberLabel, "Split Number:" );
			SetText( TextID.LanguageLabel.ToString(), pData.TextConfig_LanguageLabel, "Language:" );
			// The value is the region code, " : ", then the name looked up for that code. For
			// example, code "EU" with the name "Europe" shows "EU : Europe".
			SetText( TextID.SplitRegionValue.ToString(), pData.TextConfig_SplitRegionValue, SplitSettings.Get.SplitRegion + " : " + JSONData.Get.Menus_TK2D.SplitOverride.GetRegionNameFromRegionCode( SplitSettings.Get.SplitRegion ) );
			SetText( TextID.SplitNumberValue.ToString(), pData.TextConfig_SplitNumberValue, SplitSettings.Get.SplitNumber.ToString() );
			SetText( TextID.LanguageValue.ToString(), pData.TextConfig_LanguageValue, LocalizedTextManager.Get.Language );

			Button pButtonClose = CreateButton( ButtonID.Close.ToString(), "X", OnClick_Close, pData.Pos_Button_Close.V2, pData.Size_Button_Close.V2 );
			pButtonClose.SetNormalColor( Color.white );
			pButtonClose.SetPressedColor( Color.black );
			pButtonClose.SetNormalTextColor( Color.black );
			pButtonClose.SetPressedTextColor( Color.white );

			Button pButtonOverride = CreateButton( ButtonID.Override.ToString(), "Override For\nNext Run", OnClick_Override, pData.Pos_Button_Override.V2, pData.Size_Button_Override.V2 );
			pButtonOverride.SetNormalColor( Color.white );
			pButtonOverride.SetPressedColor( Color.black );
			pButtonOverride.SetNormalTextColor( Color.black );
			pButtonOverride.SetPressedTextColor( Color.white );

			CreateScrollableMenu();

			MTLTK2D.Get.PopRenderLayer();
		}

		#endregion
		#region Notify

		public override void Notify_DeviceOrientationChanged()
		{
			base.Notify_DeviceOrientationChanged();

			// A hidden menu is left as it is.
			if ( Showing )
			{
				JSON_Menus_TK2D.JSON_SplitTest pData = JSONData.Get.Menus_TK2D.SplitTest;

				RepositionText( TextID.SplitRegionLabel.ToString(), pData.TextConfig_SplitRegionLabel );
				RepositionText( TextID.SplitNumberLabel.ToString(), pData.TextConfig_SplitNumberLabel );
				RepositionText( TextID.LanguageLabel.ToString(), pData.TextConfig_LanguageLabel );
				RepositionText( TextID.SplitRegionValue.ToString(), pData.TextConfig_SplitRegionValue );
				RepositionText( TextID.SplitNumberValue.ToString(), pData.TextConfig_SplitNumberValue );
				RepositionText( TextID.LanguageValue.ToString(), pData.TextConfig_LanguageValue );

				// Looks the button up by the key Create used. Only position and size are reset;
				// colors and callbacks stay.
				Button pButtonClose = GetButton( ButtonID.Close.ToString() );
				pButtonClose.SetPositionXY( pData.Pos_Button_Close.V2 );
				pButtonClose.SetDimensions( pData.Size_Button_Close.V2 );

				Button pButtonOverride = GetButton( ButtonID.Override.ToString() );
				pButtonOverride.SetPositionXY( pData.Pos_Button_Override.V2 );
				pButtonOverride.SetDimensions( pData.Size_Button_Override.V2 );

				// The list is rebuilt instead of moved, so its entries pick up the new layout
				// config.
				CreateScrollableMenu();
			}
		}

		#endregion

		#region OnClick

		public override void OnClick_Close( tk2dUIItem _pItem )
		{
			Destroy();
		}

		void OnClick_Override( tk2dUIItem _pItem )
		{
			// Opens the override menu; this menu is not destroyed.
			Menu_SplitOverride.Get.Create();
		}

		#endregion

		#endregion

		#region Private Methods

		void CreateScrollableMenu()
		{
			MTLTK2D.Get.PushRenderLayer( 10 );

			JSON_Menus_TK2D.JSON_SplitTest pData = JSONData.Get.Menus_TK2D.SplitTest;
			// Removes the previous "Default" list first, so calls from both Create and the
			// orientation handler leave only one list.
			DestroyScrollableMenu( "Default" );
			ScrollableMenu pScrollableMenu = base.CreateScrollableMenu( "Default", pData.ScrollableMenuConfig );
			foreach ( InputFileManager.FileInfo pFileInfo in InputFileManager.Get.AllFileInfo )
			{
				// The entry is not kept here. It is given the scrollable menu it belongs to when
				// it is constructed.
				new MenuEntry_SplitTest( pScrollableMenu, pFileInfo );
			}

			MTLTK2D.Get.PopRenderLayer();
		}

		#endregion
	}
}

#endregion
