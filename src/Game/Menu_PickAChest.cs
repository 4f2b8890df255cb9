/*
 * Extends the library pick-a-chest menu with a background texture loaded asynchronously from a
 * runtime bundle. After the base Create, a tracked coroutine waits for the load and builds a
 * sprite centred on the base Background. Destroy unloads the asset handle and removes the sprite.
 * It also sends the reopen cost to Menu_ResourceStore and reports the post-doober delay as already
 * complete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dalvatia;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using ResourceLoadingManager = RALREVAN.WB.ResourceLoadingManager;

namespace Game
{
    public class Menu_PickAChest : Dalvatia.Menu_PickAChest    
    {
        /// <summary>
        /// The new modifier hides the base class's Get and s_instance, so this property returns
        /// only this subclass's registered instance.
        /// </summary>
        public static new Menu_PickAChest Get { get { return s_instance; } }
        
        public Menu_PickAChest() : base() { s_instance = this; }
        ~Menu_PickAChest() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        
        public override void Create()
        {
            base.Create();

            // The load is started here, and its handle is stored for the coroutine and for
            // Destroy.
            ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(JSONData.Get.Menus_Game.PickAChest.Asset_Background, out m_lBackgroundAssetHandle);
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShowBackground()));
        }
        
        public override void Destroy()
        {
            // A value of -1 means no handle is held. Resetting it after unloading stops a second
            // Destroy from unloading again.
            if (m_lBackgroundAssetHandle != -1L)
            {
                ResourceLoadingManager.Get.UnloadAsset(m_lBackgroundAssetHandle);
                m_lBackgroundAssetHandle = -1L;
            }
                
            MTLTK2D.SafeDestroy(ref m_pSprite_Background);
            
            base.Destroy();
        }
        
        protected override void ShowResourceStore(ResourceCollection pOpenAgainCost)
        {
            // The reopen cost is expected to contain a single resource type, which is passed to
            // the store.
            Menu_ResourceStore.Get.Create(pOpenAgainCost.GetOnlyResource(), "AdditionalChest", null, true);
        }
        
        
        
        /// <summary>
        /// Always true, so this menu never waits on a post-doober delay.
        /// </summary>
        protected override bool IsPostDooberDelayComplete() { return true; }
        
        
        
        // private
        private IEnumerator Handle_ShowBackground()
        {
            // The sprite can only be built once the load finishes, so this waits on the handle
            // first.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceLoadingManager.Get.WaitForAssetToLoad(m_lBackgroundAssetHandle)));
            
            MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.PopUpMenu);
            
            // The as cast yields null if the loaded asset is not a Texture2D.
            Texture2D pTexture = ResourceLoadingManager.Get.GetAssetIfLoaded(m_lBackgroundAssetHandle) as Texture2D;
            m_pSprite_Background = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, 42, PositionParent.transform);
            // Centres the sprite on the base Background. A position of (100, 50) with a size of
            // (400, 300) gives (300, 200).
            m_pSprite_Background.SetPositionXY(Background.GetPositionXY() + Background.GetSize()/2.0f);
            
            MTLTK2D.Get.PopRenderLayer();
        }
        
        private static new Menu_PickAChest s_instance = null;
        
        private tk2dSpriteFromTexture m_pSprite_Background = null;
        private long m_lBackgroundAssetHandle = -1L;
    }

}
