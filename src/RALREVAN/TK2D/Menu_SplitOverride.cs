/*
 * Builds a menu where the player chooses, for region, split number and language separately,
 * whether the next run uses the default value or an override value, and keeps those choices in the
 * persistent save data. Create sets up the texts and three groups of four buttons, makes sure the
 * override record exists, finds the stored region and language in the config lists, and then draws
 * every group once. Each click handler changes OverrideDataForNextRun, requests a save and calls
 * the matching RefreshInterface method. That method redraws the checkbox marks, the grayed text
 * and the enabled arrows from the saved data.
 */
using UnityEngine;
using RALREVAN;

namespace RALREVAN.TK2D {
	// Display a menu that lets the next run override the split region, split number and language
	public class Menu_SplitOverride : Menu_Base {
		/// <summary>
		/// Chooses which group of four buttons CreateInterface builds.
		/// </summary>
		private enum OverrideType { Region, SplitNumber, Language }
		/// <summary>
		/// Member names become the string keys passed to SetText here and to GetText in the refresh
		/// methods. Both sides use ToString of the same member, so renaming a member changes both
		/// together.
		/// </summary>
		private enum TextID { RegionLabel, RegionDefault, RegionDefaultCheckBoxLabel, RegionOverride, RegionOverrideCheckBoxLabel, SplitNumberLabel, SplitNumberDefault, SplitNumberDefaultCheckBoxLabel, SplitNumberOverride, SplitNumberOverrideCheckBoxLabel, LanguageLabel, LanguageDefault, LanguageDefaultCheckBoxLabel, LanguageOverride, LanguageOverrideCheckBoxLabel }
		/// <summary>
		/// Member names are the button keys used by CreateButton and later by GetButton. The
		/// refresh methods find every button through these strings.
		/// </summary>
		private enum ButtonID { Override, Close, Region_Select_Default, Region_Select_Override, Region_AdjustLeft_Override, Region_AdjustRight_Override, SplitNumber_Select_Default, SplitNumber_Select_Override, SplitNumber_AdjustLeft_Override, SplitNumber_AdjustRight_Override, Language_Select_Default, Language_Select_Override, Language_AdjustLeft_Override, Language_AdjustRight_Override }
		/// <summary>
		/// Picks the colour scheme in SetButtonColors: Select buttons act as checkboxes, and both
		/// Adjust kinds act as arrows.
		/// </summary>
		private enum ButtonType { Select, AdjustLeft, AdjustRight }

		static private Menu_SplitOverride s_instance = null;
		/// <summary>
		/// Set in Create and read by every handler and refresh method. Create must therefore run
		/// before any click or refresh.
		/// </summary>
		private JSON_Menus_TK2D.JSON_SplitOverride m_jConfig;

		/// <summary>
		/// Position in AllowableRegions of the region override currently shown. The arrow handlers
		/// move it, and it decides which entry's first element is written to the save data.
		/// </summary>
		private int m_iRegionIndex;
		/// <summary>
		/// Position in AllowableLanguages of the language override currently shown. It is kept in
		/// step with data.Language by the language arrow handlers.
		/// </summary>
		private int m_iLanguageIndex;

		/// <summary>
		/// The static instance is set on construction and cleared in the finalizer only while it
		/// still refers to that object, so Get returns the most recently constructed menu.
		/// </summary>
		public Menu_SplitOverride() { s_instance = this; }
		static public Menu_SplitOverride Get { get { return s_instance; } }
		~Menu_SplitOverride() { System.Threading.Interlocked.CompareExchange( ref s_instance, null, this ); }

		/// <summary>
		/// The base Create must run before any CreateButton or SetText call. All buttons and texts
		/// must exist before the refresh calls at the end, because those look them up by key.
		/// </summary>
		public void Create() {
			// Push the new menu onto the render stack at layer 10
			MTLTK2D.Get.PushRenderLayer( 10 );

			// The config is fetched before anything else reads it. CreateInterface and the index
			// searches below depend on it.
			m_jConfig = JSONData.Get.Menus_TK2D.SplitOverride;

			// Create the menu and associated text/buttons
            Create( "Menu Split Override", SpriteDepths.Get.Menu_SplitOverride_MinDepth, SpriteDepths.Get.Menu_SplitOverride_TouchInterceptor, m_jConfig.MenuConfig );

			// Close reverses its colours when pressed: white with black text becomes black with
			// white text. This is the same scheme SetButtonColors uses for the arrow buttons.
			Button pClose = CreateButton( ButtonID.Close.ToString(), "X", OnClick_Close, m_jConfig.Pos_Button_Close.V2, m_jConfig.Size_Button_Close.V2 );
			pClose.SetNormalColor( Color.white );
			pClose.SetPressedColor( Color.black );
			pClose.SetNormalTextColor( Color.black );
			pClose.SetPressedTextColor( Color.white );

			// Region Override
			SetText( TextID.RegionLabel.ToString(), m_jConfig.TextConfig_RegionLabel, "Region" );

			// The single space is a placeholder. RefreshInterface_Region replaces it with "code :
			// name" text.
			SetText( TextID.RegionDefault.ToString(), m_jConfig.TextConfig_RegionDefault, " " );
			SetText( TextID.RegionDefaultCheckBoxLabel.ToString(), m_jConfig.TextConfig_RegionDefaultCheckBoxLabel, "Use Default" );

			SetText( TextID.RegionOverride.ToString(), m_jConfig.TextConfig_RegionOverride, " " );
			SetText( TextID.RegionOverrideCheckBoxLabel.ToString(), m_jConfig.TextConfig_RegionOverrideCheckBoxLabel, "Use Override" );

			// Split Number Override
			SetText( TextID.SplitNumberLabel.ToString(), m_jConfig.TextConfig_SplitNumberLabel, "Split Number" );

			// Placeholder, replaced with the number from the save data by
			// RefreshInterface_SplitNumber.
			SetText( TextID.SplitNumberDefault.ToString(), m_jConfig.TextConfig_SplitNumberDefault, " " );
			SetText( TextID.SplitNumberDefaultCheckBoxLabel.ToString(), m_jConfig.TextConfig_SplitNumberDefaultCheckBoxLabel, "Use Default" );

			SetText( TextID.SplitNumberOverride.ToString(), m_jConfig.TextConfig_SplitNumberOverride, " " );
			SetText( TextID.SplitNumberOverrideCheckBoxLabel.ToString(), m_jConfig.TextConfig_SplitNumberOverrideCheckBoxLabel, "Use Override" );

			// Language Override
			SetText( TextID.LanguageLabel.ToString(), m_jConfig.TextConfig_LanguageLabel, "Language" );

			// Placeholder, replaced with the device language by RefreshInterface_Language.
			SetText( TextID.LanguageDefault.ToString(), m_jConfig.TextConfig_LanguageDefault, " " );
			SetText( TextID.LanguageDefaultCheckBoxLabel.ToString(), m_jConfig.TextConfig_LanguageDefaultCheckBoxLabel, "Use Default" );

			SetText( TextID.LanguageOverride.ToString(), m_jConfig.TextConfig_LanguageOverride, " " );
			SetText( TextID.LanguageOverrideCheckBoxLabel.ToString(), m_jConfig.TextConfig_LanguageOverrideCheckBoxLabel, "Use Override" );

			// Each call adds four buttons: Use Default, Use Override, and the left and right
			// arrows. That gives twelve buttons across the three groups.
			CreateInterface( OverrideType.Region );
			CreateInterface( OverrideType.SplitNumber );
			CreateInterface( OverrideType.Language );


			// Every handler and refresh reads this record without a null check. It is created and
			// saved here when absent, so those later reads find it.
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;
			if( data == null ) {
				data = PersistentDataManager.Get.Data.OverrideDataForNextRun = new SaveGameData.OverrideData();
				PersistentDataManager.Get.RequestSave();
			}

			// Finds which entry's first element equals the saved region code. For example, entries
			// starting with X, Y and Z and a saved Y give index 1. With no match the index stays
			// 0, but data.SplitRegion is left unchanged until an arrow is pressed. The display
			// therefore still shows the saved value.
			m_iRegionIndex = 0;
			for( int ii = 0, iiMax = m_jConfig.AllowableRegions.Length; ii < iiMax; ii++ ) {
				if( m_jConfig.AllowableRegions[ ii ][ 0 ] == data.SplitRegion ) {
					m_iRegionIndex = ii;
					break;
				}
			}
			// Same search for the language, except that each entry is compared as a whole. No
			// match leaves index 0 without touching data.Language.
			m_iLanguageIndex = 0;
			for( int ii = 0, iiMax = m_jConfig.AllowableLanguages.Length; ii < iiMax; ii++ ) {
				if( m_jConfig.AllowableLanguages[ ii ] == data.Language ) {
					m_iLanguageIndex = ii;
					break;
				}
			}

			// Runs after the indices and the override record are settled, so the first drawing
			// matches the saved state.
			RefreshInterface_Region();
			RefreshInterface_SplitNumber();
			RefreshInterface_Language();

			// Essentially discarding the push
			MTLTK2D.Get.PopRenderLayer();
		}
		/// <summary>
		/// Removes the menu through the base class. Nothing needs saving here, because each click
		/// has already requested its own save.
		/// </summary>
		public override void OnClick_Close( tk2dUIItem pItem ) {
			Destroy();
		}

		/// <summary>
		/// Only the enable flag changes. The stored override region stays as it is, so choosing Use
		/// Override again restores the earlier choice.
		/// </summary>
		private void OnClick_Region_Select_Default( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;
			data.OverrideEnabled_SplitRegion = false;
			PersistentDataManager.Get.RequestSave();

			RefreshInterface_Region();
		}
		/// <summary>
		/// Turning the flag on also enables the arrow buttons through the refresh.
		/// </summary>
		private void OnClick_Region_Select_Override( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;
			data.OverrideEnabled_SplitRegion = true;
			PersistentDataManager.Get.RequestSave();

			RefreshInterface_Region();
		}
		/// <summary>
		/// Steps back with wrap-around. With three regions, index 0 becomes -1 and then 2, the last
		/// entry.
		/// </summary>
		private void OnClick_Region_AdjustLeft_Override( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;

			int iMax = m_jConfig.AllowableRegions.Length;
			m_iRegionIndex--;
			if( m_iRegionIndex < 0 ) {
				m_iRegionIndex = iMax - 1;
			}
			// Writes the first element of the chosen entry to the save data. The index stays in
			// memory only and is rebuilt by Create from this code.
			data.SplitRegion = m_jConfig.AllowableRegions[ m_iRegionIndex ][ 0 ];
			PersistentDataManager.Get.RequestSave();
			RefreshInterface_Region();
		}
		/// <summary>
		/// Steps forward with wrap-around. With three regions, index 2 becomes 3, which equals the
		/// length, so it returns to 0.
		/// </summary>
		private void OnClick_Region_AdjustRight_Override( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;

			int iMax = m_jConfig.AllowableRegions.Length;
			m_iRegionIndex++;
			if( m_iRegionIndex == iMax ) {
				m_iRegionIndex = 0;
			}
			data.SplitRegion = m_jConfig.AllowableRegions[ m_iRegionIndex ][ 0 ];
			PersistentDataManager.Get.RequestSave();
			RefreshInterface_Region();
		}
		/// <summary>
		/// Clears only the flag. The stored split number is kept for a later switch back to Use
		/// Override.
		/// </summary>
		private void OnClick_SplitNumber_Select_Default( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;
			data.OverrideEnabled_SplitNumber = false;
			PersistentDataManager.Get.RequestSave();

			RefreshInterface_SplitNumber();
		}
		/// <summary>
		/// Turning the flag on also enables the arrow buttons through the refresh.
		/// </summary>
		private void OnClick_SplitNumber_Select_Override( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;
			data.OverrideEnabled_SplitNumber = true;
			PersistentDataManager.Get.RequestSave();

			RefreshInterface_SplitNumber();
		}
		/// <summary>
		/// The split number has no index field and is changed directly in the save data. With a
		/// range of 1 to 4, a value of 1 becomes 0, falls below the minimum and wraps to 4. A
		/// stored value above the maximum only decreases by one here.
		/// </summary>
		private void OnClick_SplitNumber_AdjustLeft_Override( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;
			data.SplitNumber--;
			if( data.SplitNumber < m_jConfig.MinAllowableSplitNumber ) {
				data.SplitNumber = m_jConfig.MaxAllowableSplitNumber;
			}
			PersistentDataManager.Get.RequestSave();

			RefreshInterface_SplitNumber();
		}
		/// <summary>
		/// With a range of 1 to 4, a value of 4 becomes 5, exceeds the maximum and wraps to 1. Any
		/// value already above the maximum also goes straight to the minimum.
		/// </summary>
		private void OnClick_SplitNumber_AdjustRight_Override( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;
			data.SplitNumber++;
			if( data.SplitNumber > m_jConfig.MaxAllowableSplitNumber ) {
				data.SplitNumber = m_jConfig.MinAllowableSplitNumber;
			}
			PersistentDataManager.Get.RequestSave();

			RefreshInterface_SplitNumber();
		}
		/// <summary>
		/// Clears only the flag and leaves the stored language alone.
		/// </summary>
		private void OnClick_Language_Select_Default( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;
			data.OverrideEnabled_Language = false;
			PersistentDataManager.Get.RequestSave();

			RefreshInterface_Language();
		}
		/// <summary>
		/// Turning the flag on also enables the arrow buttons through the refresh.
		/// </summary>
		private void OnClick_Language_Select_Override( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;
			data.OverrideEnabled_Language = true;
			PersistentDataManager.Get.RequestSave();

			RefreshInterface_Language();
		}
		/// <summary>
		/// Steps back through AllowableLanguages with wrap-around, then stores the whole entry as
		/// the language. With two languages, index 0 goes to 1.
		/// </summary>
		private void OnClick_Language_AdjustLeft_Override( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;

			int iMax = m_jConfig.AllowableLanguages.Length;
			m_iLanguageIndex--;
			if( m_iLanguageIndex < 0 ) {
				m_iLanguageIndex = iMax - 1;
			}
			data.Language = m_jConfig.AllowableLanguages[ m_iLanguageIndex ];
			PersistentDataManager.Get.RequestSave();

			RefreshInterface_Language();
		}
		/// <summary>
		/// Steps forward with wrap-around. The last index goes back to 0 once it reaches the
		/// length.
		/// </summary>
		private void OnClick_Language_AdjustRight_Override( tk2dUIItem pItem ) {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;

			int iMax = m_jConfig.AllowableLanguages.Length;
			m_iLanguageIndex++;
			if( m_iLanguageIndex == iMax ) {
				m_iLanguageIndex = 0;
			}
			data.Language = m_jConfig.AllowableLanguages[ m_iLanguageIndex ];
			PersistentDataManager.Get.RequestSave();

			RefreshInterface_Language();
		}

		/// <summary>
		/// Gathers the key, click handler, position and size for each of the group's four buttons,
		/// then creates and colours them in one shared sequence. The three groups differ only in
		/// which ButtonID members, handlers and config entries are chosen.
		/// </summary>
		private void CreateInterface( OverrideType eOverrideType ) {
			string sButton_Select_Default = null;
			System.Action<tk2dUIItem> fOnClick_Button_Select_Default = null;
			Vector2 vPos_Button_Select_Default = Vector2.zero;
			Vector2 vSize_Button_Select_Default = Vector2.zero;

			string sButton_Select_Override = null;
			System.Action<tk2dUIItem> fOnClick_Button_Select_Override = null;
			Vector2 vPos_Button_Select_Override = Vector2.zero;
			Vector2 vSize_Button_Select_Override = Vector2.zero;

			string sButton_AdjustLeft_Override = null;
			System.Action<tk2dUIItem> fOnClick_Button_AdjustLeft_Override = null;
			Vector2 vPos_Button_AdjustLeft_Override = Vector2.zero;
			Vector2 vSize_Button_AdjustLeft_Override = Vector2.zero;

			string sButton_AdjustRight_Override = null;
			System.Action<tk2dUIItem> fOnClick_Button_AdjustRight_Override = null;
			Vector2 vPos_Button_AdjustRight_Override = Vector2.zero;
			Vector2 vSize_Button_AdjustRight_Override = Vector2.zero;


			// Each case fills all sixteen locals from the matching ButtonID members, handlers and
			// config fields.
			switch( eOverrideType ) {
				case OverrideType.Region : {
					sButton_Select_Default = ButtonID.Region_Select_Default.ToString();
					fOnClick_Button_Select_Default = OnClick_Region_Select_Default;
					vPos_Button_Select_Default = m_jConfig.Pos_Button_Region_Select_Default.V2;
					vSize_Button_Select_Default = m_jConfig.Size_Button_Region_Select_Default.V2;

					sButton_Select_Override = ButtonID.Region_Select_Override.ToString();
					fOnClick_Button_Select_Override = OnClick_Region_Select_Override;
					vPos_Button_Select_Override = m_jConfig.Pos_Button_Region_Select_Override.V2;
					vSize_Button_Select_Override = m_jConfig.Size_Button_Region_Select_Override.V2;

					sButton_AdjustLeft_Override = ButtonID.Region_AdjustLeft_Override.ToString();
					fOnClick_Button_AdjustLeft_Override = OnClick_Region_AdjustLeft_Override;
					vPos_Button_AdjustLeft_Override = m_jConfig.Pos_Button_Region_AdjustLeft_Override.V2;
					vSize_Button_AdjustLeft_Override = m_jConfig.Size_Button_Region_AdjustLeft_Override.V2;

					sButton_AdjustRight_Override = ButtonID.Region_AdjustRight_Override.ToString();
					fOnClick_Button_AdjustRight_Override = OnClick_Region_AdjustRight_Override;
					vPos_Button_AdjustRight_Override = m_jConfig.Pos_Button_Region_AdjustRight_Override.V2;
					vSize_Button_AdjustRight_Override = m_jConfig.Size_Button_Region_AdjustRight_Override.V2;
				}
				break;
				case OverrideType.SplitNumber : {
					sButton_Select_Default = ButtonID.SplitNumber_Select_Default.ToString();
					fOnClick_Button_Select_Default = OnClick_SplitNumber_Select_Default;
					vPos_Button_Select_Default = m_jConfig.Pos_Button_SplitNumber_Select_Default.V2;
					vSize_Button_Select_Default = m_jConfig.Size_Button_SplitNumber_Select_Default.V2;

					sButton_Select_Override = ButtonID.SplitNumber_Select_Override.ToString();
					fOnClick_Button_Select_Override = OnClick_SplitNumber_Select_Override;
					vPos_Button_Select_Override = m_jConfig.Pos_Button_SplitNumber_Select_Override.V2;
					vSize_Button_Select_Override = m_jConfig.Size_Button_SplitNumber_Select_Override.V2;

					sButton_AdjustLeft_Override = ButtonID.SplitNumber_AdjustLeft_Override.ToString();
					fOnClick_Button_AdjustLeft_Override = OnClick_SplitNumber_AdjustLeft_Override;
					vPos_Button_AdjustLeft_Override = m_jConfig.Pos_Button_SplitNumber_AdjustLeft_Override.V2;
					vSize_Button_AdjustLeft_Override = m_jConfig.Size_Button_SplitNumber_AdjustLeft_Override.V2;

					sButton_AdjustRight_Override = ButtonID.SplitNumber_AdjustRight_Override.ToString();
					fOnClick_Button_AdjustRight_Override = OnClick_SplitNumber_AdjustRight_Override;
					vPos_Button_AdjustRight_Override = m_jConfig.Pos_Button_SplitNumber_AdjustRight_Override.V2;
					vSize_Button_AdjustRight_Override = m_jConfig.Size_Button_SplitNumber_AdjustRight_Override.V2;
				}
				break;
				case OverrideType.Language : {
					sButton_Select_Default = ButtonID.Language_Select_Default.ToString();
					fOnClick_Button_Select_Default = OnClick_Language_Select_Default;
					vPos_Button_Select_Default = m_jConfig.Pos_Button_Language_Select_Default.V2;
					vSize_Button_Select_Default = m_jConfig.Size_Button_Language_Select_Default.V2;

					sButton_Select_Override = ButtonID.Language_Select_Override.ToString();
					fOnClick_Button_Select_Override = OnClick_Language_Select_Override;
					vPos_Button_Select_Override = m_jConfig.Pos_Button_Language_Select_Override.V2;
					vSize_Button_Select_Override = m_jConfig.Size_Button_Language_Select_Override.V2;

					sButton_AdjustLeft_Override = ButtonID.Language_AdjustLeft_Override.ToString();
					fOnClick_Button_AdjustLeft_Override = OnClick_Language_AdjustLeft_Override;
					vPos_Button_AdjustLeft_Override = m_jConfig.Pos_Button_Language_AdjustLeft_Override.V2;
					vSize_Button_AdjustLeft_Override = m_jConfig.Size_Button_Language_AdjustLeft_Override.V2;

					sButton_AdjustRight_Override = ButtonID.Language_AdjustRight_Override.ToString();
					fOnClick_Button_AdjustRight_Override = OnClick_Language_AdjustRight_Override;
					vPos_Button_AdjustRight_Override = m_jConfig.Pos_Button_Language_AdjustRight_Override.V2;
					vSize_Button_AdjustRight_Override = m_jConfig.Size_Button_Language_AdjustRight_Override.V2;
				}
				break;
			}

			Button pButton;
			// Checkbox buttons start blank. The refresh methods put an "X" on whichever of the
			// pair is active.
			pButton = CreateButton( sButton_Select_Default, " ", fOnClick_Button_Select_Default, vPos_Button_Select_Default, vSize_Button_Select_Default );
			SetButtonColors( pButton, ButtonType.Select );
			pButton = CreateButton( sButton_Select_Override, " ", fOnClick_Button_Select_Override, vPos_Button_Select_Override, vSize_Button_Select_Override );
			SetButtonColors( pButton, ButtonType.Select );

			// Arrow buttons get their "<" and ">" labels only here, and the refresh methods never
			// change them.
			pButton = CreateButton( sButton_AdjustLeft_Override, "<", fOnClick_Button_AdjustLeft_Override, vPos_Button_AdjustLeft_Override, vSize_Button_AdjustLeft_Override );
			SetButtonColors( pButton, ButtonType.AdjustLeft );
			pButton = CreateButton( sButton_AdjustRight_Override, ">", fOnClick_Button_AdjustRight_Override, vPos_Button_AdjustRight_Override, vSize_Button_AdjustRight_Override );
			SetButtonColors( pButton, ButtonType.AdjustRight );
		}

		/// <summary>
		/// Select buttons keep the same colours when pressed, while arrows swap to black with white
		/// text. The refresh methods later override only the normal colour of the arrows, graying
		/// them when inactive.
		/// </summary>
		private void SetButtonColors( Button pButton, ButtonType eButtonType ) {
			if( eButtonType == ButtonType.Select ) {
				pButton.SetNormalColor( Color.white );
				pButton.SetPressedColor( Color.white );
				pButton.SetNormalTextColor( Color.black );
				pButton.SetPressedTextColor( Color.black );
			} else {
				pButton.SetNormalColor( Color.white );
				pButton.SetPressedColor( Color.black );
				pButton.SetNormalTextColor( Color.black );
				pButton.SetPressedTextColor( Color.white );
			}
		}

		/// <summary>
		/// Redraws the region group from the saved flag. The active checkbox gets "X", the inactive
		/// value text turns gray, and the arrow colliders are enabled only in override mode, so
		/// grayed arrows cannot be clicked. Both value texts are filled in last.
		/// </summary>
		private void RefreshInterface_Region() {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;

			if( data.OverrideEnabled_SplitRegion ) {
				GetButton( ButtonID.Region_Select_Default.ToString() ).SetText( " " );
				GetButton( ButtonID.Region_Select_Override.ToString() ).SetText( "X" );

				GetText( TextID.RegionDefault.ToString() ).SetColor( Color.gray );
				GetText( TextID.RegionOverride.ToString() ).SetColor( Color.black );

				GetButton( ButtonID.Region_AdjustLeft_Override.ToString() ).EnableCollider();
				GetButton( ButtonID.Region_AdjustLeft_Override.ToString() ).SetNormalColor( Color.white );

				GetButton( ButtonID.Region_AdjustRight_Override.ToString() ).EnableCollider();
				GetButton( ButtonID.Region_AdjustRight_Override.ToString() ).SetNormalColor( Color.white );
			} else {
				GetButton( ButtonID.Region_Select_Default.ToString() ).SetText( "X" );
				GetButton( ButtonID.Region_Select_Override.ToString() ).SetText( " " );

				GetText( TextID.RegionDefault.ToString() ).SetColor( Color.black );
				GetText( TextID.RegionOverride.ToString() ).SetColor( Color.gray );

				GetButton( ButtonID.Region_AdjustLeft_Override.ToString() ).DisableCollider();
				GetButton( ButtonID.Region_AdjustLeft_Override.ToString() ).SetNormalColor( Color.gray );

				GetButton( ButtonID.Region_AdjustRight_Override.ToString() ).DisableCollider();
				GetButton( ButtonID.Region_AdjustRight_Override.ToString() ).SetNormalColor( Color.gray );


			}
			// The default region comes from the main save data, not from the override record, so
			// both values can be shown side by side.
			string sRegionDefault = PersistentDataManager.Get.Data.SplitRegion;
			string sRegionOverride = data.SplitRegion;

			// Both lines use the form code, then " : ", then the name that the config returns for
			// that code.
			GetText( TextID.RegionDefault.ToString() ).SetText( sRegionDefault + " : " + m_jConfig.GetRegionNameFromRegionCode( sRegionDefault ) );
			GetText( TextID.RegionOverride.ToString() ).SetText( sRegionOverride + " : " + m_jConfig.GetRegionNameFromRegionCode( sRegionOverride ) );
		}
		/// <summary>
		/// Same pattern as the region refresh, applied to the split number buttons and texts.
		/// </summary>
		private void RefreshInterface_SplitNumber() {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;

			if( data.OverrideEnabled_SplitNumber ) {
				GetButton( ButtonID.SplitNumber_Select_Default.ToString() ).SetText( " " );
				GetButton( ButtonID.SplitNumber_Select_Override.ToString() ).SetText( "X" );

				GetText( TextID.SplitNumberDefault.ToString() ).SetColor( Color.gray );
				GetText( TextID.SplitNumberOverride.ToString() ).SetColor( Color.black );

				GetButton( ButtonID.SplitNumber_AdjustLeft_Override.ToString() ).EnableCollider();
				GetButton( ButtonID.SplitNumber_AdjustLeft_Override.ToString() ).SetNormalColor( Color.white );

				GetButton( ButtonID.SplitNumber_AdjustRight_Override.ToString() ).EnableCollider();
				GetButton( ButtonID.SplitNumber_AdjustRight_Override.ToString() ).SetNormalColor( Color.white );
			} else {
				GetButton( ButtonID.SplitNumber_Select_Default.ToString() ).SetText( "X" );
				GetButton( ButtonID.SplitNumber_Select_Override.ToString() ).SetText( " " );

				GetText( TextID.SplitNumberDefault.ToString() ).SetColor( Color.black );
				GetText( TextID.SplitNumberOverride.ToString() ).SetColor( Color.gray );

				GetButton( ButtonID.SplitNumber_AdjustLeft_Override.ToString() ).DisableCollider();
				GetButton( ButtonID.SplitNumber_AdjustLeft_Override.ToString() ).SetNormalColor( Color.gray );

				GetButton( ButtonID.SplitNumber_AdjustRight_Override.ToString() ).DisableCollider();
				GetButton( ButtonID.SplitNumber_AdjustRight_Override.ToString() ).SetNormalColor( Color.gray );
			}
			// The default comes from the main save data, and the override from the override
			// record. Both are shown as plain numbers.
			int iSplitNumberDefault = PersistentDataManager.Get.Data.SplitNumber;
			int iSplitNumberOverride = data.SplitNumber;

			GetText( TextID.SplitNumberDefault.ToString() ).SetText( iSplitNumberDefault.ToString() );
			GetText( TextID.SplitNumberOverride.ToString() ).SetText( iSplitNumberOverride.ToString() );
		}
		/// <summary>
		/// Same pattern as the region refresh, applied to the language buttons and texts.
		/// </summary>
		private void RefreshInterface_Language() {
			SaveGameData.OverrideData data = PersistentDataManager.Get.Data.OverrideDataForNextRun;

			if( data.OverrideEnabled_Language ) {
				GetButton( ButtonID.Language_Select_Default.ToString() ).SetText( " " );
				GetButton( ButtonID.Language_Select_Override.ToString() ).SetText( "X" );

				GetText( TextID.LanguageDefault.ToString() ).SetColor( Color.gray );
				GetText( TextID.LanguageOverride.ToString() ).SetColor( Color.black );

				GetButton( ButtonID.Language_AdjustLeft_Override.ToString() ).EnableCollider();
				GetButton( ButtonID.Language_AdjustLeft_Override.ToString() ).SetNormalColor( Color.white );

				GetButton( ButtonID.Language_AdjustRight_Override.ToString() ).EnableCollider();
				GetButton( ButtonID.Language_AdjustRight_Override.ToString() ).SetNormalColor( Color.white );
			} else {
				GetButton( ButtonID.Language_Select_Default.ToString() ).SetText( "X" );
				GetButton( ButtonID.Language_Select_Override.ToString() ).SetText( " " );

				GetText( TextID.LanguageDefault.ToString() ).SetColor( Color.black );
				GetText( TextID.LanguageOverride.ToString() ).SetColor( Color.gray );

				GetButton( ButtonID.Language_AdjustLeft_Override.ToString() ).DisableCollider();
				GetButton( ButtonID.Language_AdjustLeft_Override.ToString() ).SetNormalColor( Color.gray );

				GetButton( ButtonID.Language_AdjustRight_Override.ToString() ).DisableCollider();
				GetButton( ButtonID.Language_AdjustRight_Override.ToString() ).SetNormalColor( Color.gray );
			}
			// The default language is read from the device on each refresh rather than from the
			// save data. The override shows the stored entry as it is.
			string sLanguageDefault = RALREVAN.Util.Device.GetCurrentLanguage();
			string sLanguageOverride = data.Language;

			GetText( TextID.LanguageDefault.ToString() ).SetText( sLanguageDefault );
			GetText( TextID.LanguageOverride.ToString() ).SetText( sLanguageOverride );
		}

	}
}
