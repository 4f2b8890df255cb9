/*
 * A notice menu. Create builds it from the FacebookSignInCancelled config, adding a close button,
 * a title background, an icon and title and description texts, all with render layer 9 pushed.
 * ResolveLocalSpriteDepth maps the base class's depth names onto this menu's own depth ordering.
 */
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
	public class Menu_FacebookSignInCancelled : Menu_Base
	{
		/// <summary>
		/// Values run in order: Scroller 0–12, FacebookIcon 13, ButtonDecal 14 up to
		/// Background_Title 22, Background 23, COUNT 24; inserting an entry shifts every later
		/// value.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED				= -1,

			Scroller_Min,
			Scroller_Max			= Scroller_Min + 12,

			FacebookIcon,
			ButtonDecal,
			Button,
			Text,
			Text_Outline,
			TextBackground,
			Rectangle_Front,
			Rectangle_Mid,
			Rectangle_Back,
			Background_Title,
			Background,
			
			COUNT,
			LAST = COUNT - 1
		}

		public Menu_FacebookSignInCancelled()
		{
			// Same static-instance pattern as the other menus: the last constructed menu is
			// returned by Get.
			s_instance = this;
		}

		static Menu_FacebookSignInCancelled s_instance;
		public static Menu_FacebookSignInCancelled Get { get { return s_instance; } }
		~Menu_FacebookSignInCancelled()
		{
			// Clears the slot only if it still points to this menu.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		// OVERRIDE
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch (eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Min: return 0; // redundant, but keep it here for tings
				case Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
			}

			switch (eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.ButtonDecal:		return (int)LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button:			return (int)LocalSpriteDepth.Button;
				case Menu_Base.LocalSpriteDepth.Text:				return (int)LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline:		return (int)LocalSpriteDepth.Text_Outline;
				case Menu_Base.LocalSpriteDepth.Rectangle_Front:	return (int)LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:	return (int)LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:	return (int)LocalSpriteDepth.Rectangle_Back;
				case Menu_Base.LocalSpriteDepth.Background:		return (int)LocalSpriteDepth.Background;
				// Base values not listed here resolve to depth 0, the Scroller_Min slot.
				default:								return 0;
			}
		}

		public void Create()
		{
			JSON_Menus_WB.JSON_FacebookSignInCancelled config = JSONData.Get.Menus_WB.FacebookSignInCancelled;

			MTLTK2D.Get.PushRenderLayer(9);

			Create("FacebookSignInCancelled",
				   SpriteDepths.Get.Menu_FacebookSignInCancelled_MinDepth,
				   SpriteDepths.Get.Menu_FacebookSignInCancelled_TouchInterceptor,
				   config.MenuConfig);

			CreateButton("Close",
						 config.ButtonConfig_Close,
						 OnClick_Close);
			// The title background is given its depth (22) directly rather than through
			// ResolveLocalSpriteDepth.
			CreateSlicedSprite(config.SlicedSpriteConfig_TitleBackground, (int)LocalSpriteDepth.Background_Title);

			CreateSprite(config.SpriteConfig_FacebookIcon);

			SetText("Title",
					config.TextConfig_Title,
					null);

			SetText("Description",
					config.TextConfig_Description,
					null);

			// Closes the render layer pushed at the start of Create.
			MTLTK2D.Get.PopRenderLayer();
		}
	}
}
