/*
 * Shows one collectible as a slot in the museum gallery menu. The slot uses a collected or
 * uncollected icon and, once the collectible is owned or spent but not yet tapped in the museum, a
 * new tag. The constructor creates the entry, adds it to the menu and calls CreateInterface.
 * RefreshIcon rebuilds both sprites from current state, and RemoveNewTag drops the tag on its own.
 */
using System;
using System.Linq;
using RALREVAN.TK2D;
using UnityEngine;

namespace Game
{
    public class MenuEntry_Museum_Gallery_Collectible : MenuEntry_Base
    {
        //========================================
        // Private Fields:
        //========================================
        private CollectibleSpec m_pSpec;
        private tk2dSprite m_pSprite_Icon = null;
        private tk2dSprite m_pSprite_NewTab = null;

        //----------------------------------------

        public MenuEntry_Museum_Gallery_Collectible(RALREVAN.TK2D.ScrollableMenu pScrollableMenu, CollectibleSpec pSpec)
        {
            // Push and pop bracket creation so the sprites built here go on render layer 9; each
            // push needs its pop.
            MTLTK2D.Get.PushRenderLayer(9);

            m_pSpec = pSpec;

            // The view index is the menu's current entry count, and the entry adds itself to the
            // menu right after creation.
            this.Create(
                pScrollableMenu,
                pScrollableMenu.ScrollableMenuConfig,
                pScrollableMenu.ContentObject,
                pScrollableMenu.Entries.Count,
                2
            );

            //-------------------------

            pScrollableMenu.AddEntry(this);

            // The background asset is cleared, so the slot is drawn only by the sprites
            // CreateInterface makes.
            this.SetBackgroundAsset(null);

            this.CreateInterface();

            MTLTK2D.Get.PopRenderLayer();
        }

        //========================================
        // Public Methods:
        //========================================
        public void RemoveNewTag()
        {
            // Removes only the tag; the next CreateInterface call recreates it if the collectible
            // still counts as untapped.
            MTLTK2D.SafeDestroy(ref m_pSprite_NewTab);
        }

        //----------------------------------------
        
        public void RefreshIcon()
        {
            // Rebuilds from scratch, so both the icon and the tag reflect current resource and
            // museum state.
            this.CreateInterface();
        }

        //========================================
        // Public Overrides:
        //========================================
        public override void Destroy()
        {
            MTLTK2D.SafeDestroy(ref m_pSprite_Icon);

            MTLTK2D.SafeDestroy(ref this.m_pSprite_NewTab);

            base.Destroy();
        }

        //========================================
        // Private Methods:
        //========================================
        private void CreateInterface()
        {
            MTLTK2D.Get.PushRenderLayer(9);

            //-------------------------

            MTLTK2D.SafeDestroy(ref m_pSprite_Icon);

            MTLTK2D.SafeDestroy(ref m_pSprite_NewTab);

            //-------------------------
            
            bool bHasBeenSpentOrHasResouce = RALREVAN.WB.ResourceManager.Get.GetResourceCount(m_pSpec.ID) > 0 || CollectibleManager.Get.GetNumCollectiblesSpent(m_pSpec.ID) > 0;
            m_pSprite_Icon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null,
                bHasBeenSpentOrHasResouce ? m_pSpec.Asset_MuseumGalleryCollectedIcon : m_pSpec.Asset_MuseumGalleryUncollectedIcon,
                7, this.ParentTransform);
        
            m_pSprite_Icon.SetPositionXY(JSONData.Get.Menus_Game.Museum.Gallery.EntryConfig.Pos_CollectibleIcon.V2);

            //-------------------------

            if(bHasBeenSpentOrHasResouce && CollectibleManager.Get.HasBeenTappedInMuseum(m_pSpec.ID) == false)
            {
                m_pSprite_NewTab = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, JSONData.Get.Menus_Game.Museum.Gallery.EntryConfig.Asset_NewTag, 5, this.ParentTransform);

                m_pSprite_NewTab.SetPositionXY(JSONData.Get.Menus_Game.Museum.Gallery.EntryConfig.Pos_NewTag.V2);
            }

            MTLTK2D.Get.PopRenderLayer();
        }

        //========================================
    }
}
