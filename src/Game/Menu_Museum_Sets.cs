/*
 * Shows the museum sets list: a title and a scrollable menu with one entry per collectible set
 * spec. The entries are built on demand by CreateSetEntry. RefreshAllEntries calls Refresh on
 * every entry currently held by that menu, and any world click closes the menu.
 */
using UnityEngine;

using RALREVAN;
using RALREVAN.TK2D;

using RALREVAN.WB;

using static Game.JSON_Menus_Game;
using static Game.JSON_Menus_Game.JSON_Museum;

namespace Game
{
	public class Menu_Museum_Sets : Menu_Base
	{
		private static Menu_Museum_Sets				s_instance;
		
		public Menu_Museum_Sets()
		{
			s_instance = this;
		}
		~Menu_Museum_Sets()
		{
			if (object.ReferenceEquals(s_instance, this))
				s_instance = null;
		}

		public static Menu_Museum_Sets Get
		{
			get { return s_instance; }
		}

		public void Create()
		{
			MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.Menu);

			this.Create("Menu Museum Sets",
						(int)SpriteDepth.Menu_Museum_Sets_MinDepth,
						(int)SpriteDepth.Menu_Museum_Sets_TouchInterceptor,
						JSONData.Get.Menus_Game.Museum.Sets.MenuConfig);

			this.SetText("Title", JSONData.Get.Menus_Game.Museum.Sets.TextConfig_Title, JSONData.Get.Menus_Game.Museum.Sets.TextKey_Title.LocalizeKey());

			ScrollableMenu pScrollableMenu = this.CreateScrollableMenu("ScrollableMenu", JSONData.Get.Menus_Game.Museum.Sets.ScrollableMenuConfig);
			pScrollableMenu.EnableContentClipping(CreateSetEntry, CollectibleSpecManager.Get.GetNumCollectibleSetSpecs());

			MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Looks up the scroll list by the name given in Create, so it needs Create to have run
		/// first.
		/// </summary>
		public void RefreshAllEntries()
		{
			MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.Menu);

			foreach (MenuEntry_Base pEntry in this.GetScrollableMenu("ScrollableMenu").Entries)
			{
				pEntry.Refresh();
			}

			MTLTK2D.Get.PopRenderLayer();
		}

		public override bool ShouldCloseWhenWorldClicked()
		{
			return true;
		}

		private void CreateSetEntry(ScrollableMenu pScrollableMenu, int iEntryIndex)
		{
			MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.Menu);

			// The index runs from 0 up to one less than GetNumCollectibleSetSpecs, the count
			// passed to EnableContentClipping.
			new MenuEntry_Museum_Sets_Set(pScrollableMenu, CollectibleSpecManager.Get.GetCollectibleSetSpec(iEntryIndex));

			MTLTK2D.Get.PopRenderLayer();
		}
	}
}
