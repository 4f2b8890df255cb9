/*
 * Shows the museum gallery: a title, a button that opens the sets menu, a counter of new
 * collectibles and a scrollable list with one entry per collectible ID. A collectible counts as
 * new when the player has some in stock or has spent some, and it has not yet been tapped in the
 * museum. Tapping an entry the player has or has spent opens the collectible info menu. On the
 * first such tap it also marks the collectible tapped, removes the entry's new tag and updates or
 * clears the counter.
 */
using UnityEngine;
using System;


using RALREVAN;
using RALREVAN.TK2D;

using RALREVAN.WB;

using static Game.JSON_Menus_Game;
using static Game.JSON_Menus_Game.JSON_Museum;

namespace Game
{
	public class Menu_Museum_Gallery : Menu_Base
	{
		private static Menu_Museum_Gallery				s_instance;

		private Button									m_pButton_Sets;

		/// <summary>
		/// Holds the number of collectibles shown as new. It is counted in Create and decremented
		/// on each first tap, so the counter text can be rewritten without scanning every ID again.
		/// </summary>
		private int m_iNumNew;

		private JSON_Gallery							m_pConfig;

		public Menu_Museum_Gallery()
		{
			s_instance = this;
		}
		~Menu_Museum_Gallery()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static Menu_Museum_Gallery Get
		{
			get { return s_instance; }
		}

		public void Create()
		{
			// Tears down any widgets from an earlier Create first, so calling Create again
			// rebuilds the menu instead of adding a second Sets button.
			Destroy();

			MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.Menu);

			m_pConfig = JSONData.Get.Menus_Game.Museum.Gallery;

			this.Create("Menu Museum Gallery",
						(int)SpriteDepth.Menu_Museum_Gallery_MinDepth,
						(int)SpriteDepth.Menu_Museum_Gallery_TouchInterceptor,
						m_pConfig.MenuConfig);
			
			this.SetText("Title", m_pConfig.TextConfig_Title, m_pConfig.TextKey_Title.LocalizeKey());
			
			this.m_pButton_Sets = StandardWidgets.Get.CreateSlicedButton(	m_pConfig.TextKey_Button_Sets.LocalizeKey(),
																			(int)LocalSpriteDepth.Text,
																			null,
																			OnClick_Sets,
																			this.PositionParent.transform,
																			tk2dBaseSprite.Anchor.MiddleCenter,
																			m_pConfig.Pos_Button_Sets.V2,
																			m_pConfig.Size_Button_Sets.V2);

			m_iNumNew = 0;
			foreach (string strID in CollectibleSpecManager.Get.GetAllCollectibleIDs())
			{
				bool bHaveOrSpent = (ResourceManager.Get.GetResourceCount(strID) > 0 || CollectibleManager.Get.GetNumCollectiblesSpent(strID) > 0);
				if (bHaveOrSpent && !CollectibleManager.Get.HasBeenTappedInMuseum(strID))
				{
					m_iNumNew++;
				}
			}
			
			// When the count is zero, the NewCollectibles text is never set, so no counter
			// appears.
			if (m_iNumNew > 0)
			{
				this.SetText("NewCollectibles", m_pConfig.TextConfig_NewCollectibles, m_pConfig.TextKey_NewCollectibles.LocalizeKey().Replace("<NUMBER>", m_iNumNew.ToString()));
			}

			ScrollableMenu pScrollableMenu = this.CreateScrollableMenu(	"ScrollableMenu",
																		m_pConfig.ScrollableMenuConfig,
																		OnClick_CollectibleEntry);
			// Entries are built on demand by CreateCollectibleEntry, and the list length equals
			// the number of collectible IDs. Both the builder and the click handler look up the
			// spec by entry index.
			pScrollableMenu.EnableContentClipping(CreateCollectibleEntry, CollectibleSpecManager.Get.GetAllCollectibleIDs().Count);

			MTLTK2D.Get.PopRenderLayer();
		}

		public override bool ShouldCloseWhenWorldClicked()
		{
			// A world click closes the gallery only when neither the sets menu nor the info menu
			// opened from it is showing.
			return (!Menu_Museum_Sets.Get.Showing && !Menu_Museum_CollectibleInfo.Get.Showing);
		}

		public override void Destroy()
		{
			MTLTK2D.SafeDestroy(ref this.m_pButton_Sets);

			base.Destroy();
		}

		private void OnClick_Sets(tk2dUIItem pItem)
		{
			Menu_Museum_Sets.Get.Create();
		}

		private void OnClick_CollectibleEntry(int iEntryIndex)
		{
			string strID = CollectibleSpecManager.Get.GetCollectibleSpec(iEntryIndex).ID;
			bool bHaveOrSpent = (ResourceManager.Get.GetResourceCount(strID) > 0 || CollectibleManager.Get.GetNumCollectiblesSpent(strID) > 0);
			// An entry with no stock and none spent does nothing when tapped, and its tap state is
			// left unchanged.
			if (bHaveOrSpent)
			{
				MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.Menu);

				Menu_Museum_CollectibleInfo.Get.Create(strID);

				if (!CollectibleManager.Get.HasBeenTappedInMuseum(strID))
				{
					// Marking the collectible tapped keeps it from counting as new when Create
					// runs again. For example, with a counter of 2, one first tap shows 1, and a
					// second first tap clears the text.
					CollectibleManager.Get.Notify_CollectibleTappedInMuseum(CollectibleSpecManager.Get.GetCollectibleSpec(iEntryIndex).ID);
					(this.GetScrollableMenu("ScrollableMenu").Entries[iEntryIndex] as MenuEntry_Museum_Gallery_Collectible).RemoveNewTag();

					m_iNumNew--;

					if (m_iNumNew > 0)
					{
						this.SetText("NewCollectibles", m_pConfig.TextConfig_NewCollectibles, m_pConfig.TextKey_NewCollectibles.LocalizeKey().Replace("<NUMBER>", m_iNumNew.ToString()));
					}
					else
					{
						this.ClearText("NewCollectibles");
					}
				}

				MTLTK2D.Get.PopRenderLayer();
			}
		}

		private void CreateCollectibleEntry(ScrollableMenu pScrollableMenu, int iEntryIndex)
		{
			MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.Menu);

			// Each entry is constructed against the scrollable menu with the spec at the requested
			// index, inside its own push and pop of the menu render layer.
			new MenuEntry_Museum_Gallery_Collectible(pScrollableMenu, CollectibleSpecManager.Get.GetCollectibleSpec(iEntryIndex));

			MTLTK2D.Get.PopRenderLayer();
		}
	}
}
