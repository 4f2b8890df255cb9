/*
 * Builds a diagnostic menu with two text blocks. The left block holds build, device, OS, graphics,
 * memory, bundle, asset bundle path and server details. The right block holds TK2D profile and
 * screen sizes, letterbox sizes and session start type. Each entry is a black heading line
 * followed by an indented gray value line, using "<#hex>" color tags. Both blocks are written into
 * one shared StringBuilder, copied out with ToString and cleared in between. Tapping the touch
 * interceptor or the background closes the menu, and the newest instance is published through the
 * static Get.
 */
#region Using Directives

using RALREVAN;
using RALREVAN.Util;
using UnityEngine;
using Screen = UnityEngine.Screen;

#endregion

#region Class

namespace RALREVAN.TK2D
{
	public class Menu_SystemInfo : Menu_Base
	{
		#region Enumerations

		/// <summary>
		/// Member names are the keys for the two text blocks set in Create.
		/// </summary>
		enum TextType
		{
			Info_Left,
			Info_Right
		}

		#endregion

		public Menu_SystemInfo() : base()
		{
			// Overwrites the static slot, so Get returns the most recently constructed menu.
			s_instance = this;
		}

		~Menu_SystemInfo()
		{
			// Clears the slot only if no newer menu has replaced this one, because the finalizer
			// can run long after the menu is gone.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		#region Singleton

		private static Menu_SystemInfo s_instance = null;
		public static Menu_SystemInfo Get => s_instance;

		#endregion

		#region Public Methods

		public void Create()
		{
			// Balanced by the PopRenderLayer at the end of Create, so both text blocks go on layer
			// 10.
			MTLTK2D.Get.PushRenderLayer( 10 );

			Create( "Menu SystemInfo", SpriteDepths.Get.Menu_SystemInfo_MinDepth, SpriteDepths.Get.Menu_SystemInfo_TouchInterceptor, JSONData.Get.Menus_TK2D.SystemInfo.MenuConfig );

			// The builder is shared, not owned by this menu. Its contents are copied with ToString
			// before it is cleared or reused.
			System.Text.StringBuilder pText = RALREVAN.Util.Text.GetSharedStringBuilder();

			// Each entry follows one pattern: a color tag with black's hex, then the heading, then
			// a newline. The value line uses gray, a two-space indent, the value and a newline.
			// This first value ends with "\n\n", which adds one blank line below the build version
			// only.
			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Build Version:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( RALREVAN.JSONData.Get.BuildVersion.VersionNumbers.Timestamp ).Append( "\n\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Device Model:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( RALREVAN.Util.Device.GetDeviceModel() ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Device Name:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( SystemInfo.deviceName ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Device Type:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( SystemInfo.deviceType ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "OS:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( SystemInfo.operatingSystem ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "iOS Version:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( RALREVAN.Util.Device.GetIOSVersion() ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Graphics Device:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( RALREVAN.Util.Device.GetGraphicsDeviceVersion() ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Graphics Memory:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( SystemInfo.graphicsMemorySize ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "DPI:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( Screen.dpi ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "System Memory:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( SystemInfo.systemMemorySize ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Bundle ID:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( RALREVAN.Util.Device.BundleId ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Asset Bundle Manifest Path:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( MTLTK2D.Get.AssetBundleManifestPath ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Server:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( URLManager.Get.ApiHost ).Append( "\n" );

			// ToString copies the left block out before the shared builder is cleared below.
			SetText( TextType.Info_Left.ToString(), JSONData.Get.Menus_TK2D.SystemInfo.TextConfig_Info_Left, pText.ToString() );

			// Empties the builder so the right block does not repeat the left block's text.
			RALREVAN.Util.Text.Clear( pText );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "TK2D Profile Name:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( MTLTK2D.Get.ProfileName ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Actual Screen Resolution:\n" );
			// Unity's pixel size, written as "width x height", for example "1920 x 1080". It sits
			// next to the TK2D sizes below so the two can be compared.
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( Screen.width.ToString() + " x " + Screen.height.ToString() ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "TK2D Screen Size:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( MTLTK2D.Get.ScreenWidth.ToString() + " x " + MTLTK2D.Get.ScreenHeight.ToString() ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "TK2D Target Size:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( MTLTK2D.Get.TargetWidth.ToString() + " x " + MTLTK2D.Get.TargetHeight.ToString() ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "TK2D Scaled Device Size:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( MTLTK2D.Get.ScaledDeviceWidth.ToString() + " x " + MTLTK2D.Get.ScaledDeviceHeight.ToString() ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Letter Box Sizes:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( LetterBoxManager.Get.GetLetterBoxInfoForSystemMenu() ).Append( "\n" );

			pText.Append( "<#" ).Append( Color.black.ToHex() ).Append( ">" ).Append( "Session Start Type:\n" );
			pText.Append( "<#" ).Append( Color.gray.ToHex() ).Append( ">" ).Append( "  " ).Append( RALREVANEngine.Get.GetSessionStartType() ).Append( "\n" );

			SetText( TextType.Info_Right.ToString(), JSONData.Get.Menus_TK2D.SystemInfo.TextConfig_Info_Right, pText.ToString() );

			// Pops the layer pushed at the start of Create.
			MTLTK2D.Get.PopRenderLayer();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Tapping outside the menu closes it, since this menu has no close button.
		/// </summary>
		protected override void OnClick_TouchInterceptor( tk2dUIItem _pItem )
		{
			Close();
		}

		/// <summary>
		/// Tapping the menu's own background also closes it.
		/// </summary>
		protected override void OnClick_Background( tk2dUIItem _pItem )
		{
			Close();
		}

		#endregion
	}
}

#endregion
