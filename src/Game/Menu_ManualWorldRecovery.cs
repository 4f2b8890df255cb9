/*
 * Adds a mirrored background to the manual world recovery menu. Create starts loading a texture
 * from a runtime bundle into a handle and launches a coroutine that waits for the load. The
 * coroutine then builds the background sprite and a horizontally flipped copy beside it on render
 * layer 9. Destroy unloads the handle, stops the coroutine and destroys both sprites.
 */
using System.Collections;

using UnityEngine;

using RALREVAN;
using RALREVAN.WB;
using RALREVAN.TK2D;
using ResourceLoadingManager = RALREVAN.WB.ResourceLoadingManager;

namespace Game
{
    public class Menu_ManualWorldRecovery:RALREVAN.WB.Menu_ManualWorldRecovery
    {
        static private Menu_ManualWorldRecovery				s_instance = null;

        private tk2dSpriteFromTexture                       m_pSprite_Background = null;
        private tk2dSpriteFromTexture                       m_pSprite_Background_Flipped = null;

        /// <summary>
        /// A value of -1 means no asset is held; Destroy unloads only a real handle and then resets
        /// it to -1.
        /// </summary>
        private long						                m_lBackgroundAssetHandle = -1;


        //_____
		//
		//		Create / Destroy
		//_____

        public Menu_ManualWorldRecovery()
		{
			s_instance = this;
		}

		static public Menu_ManualWorldRecovery Get
		{
			get
			{
				return( s_instance );
			}
		}

		~Menu_ManualWorldRecovery()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

        public override void Create()
        {
            base.Create();

            ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle( JSONData.Get.Menus_Game.ManualWorldRecovery.Asset_Background, out m_lBackgroundAssetHandle );

            RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_ShowBackground(), string.Empty ) );
        }

        public override void Destroy()
        {
            if( m_lBackgroundAssetHandle != -1 )
            {
                ResourceLoadingManager.Get.UnloadAsset( m_lBackgroundAssetHandle );
                m_lBackgroundAssetHandle = -1;
            }

            // Stopping the coroutine here keeps it from building sprites after the asset has been
            // unloaded.
            StopAllTrackedCoroutines();

            MTLTK2D.SafeDestroy( ref m_pSprite_Background );
            MTLTK2D.SafeDestroy( ref m_pSprite_Background_Flipped );

            base.Destroy();
        }


        //_____
        //
        //      Iteration
        //_____

        private IEnumerator Handle_ShowBackground()
        {
            // The wait runs as a tracked coroutine, so StopAllTrackedCoroutines in Destroy ends it
            // as well.
            yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( ResourceLoadingManager.Get.WaitForAssetToLoad( m_lBackgroundAssetHandle ), string.Empty ) );

            MTLTK2D.Get.PushRenderLayer( 9 );

            Texture2D pTexture                                          = ResourceLoadingManager.Get.GetAssetIfLoaded( m_lBackgroundAssetHandle ) as Texture2D;

            m_pSprite_Background                                        = TK2DFactory.Get.CreateSpriteFromTexture( pTexture, 23f, PositionParent.transform );
            m_pSprite_Background.SetPositionXY( JSONData.Get.Menus_Game.ManualWorldRecovery.Pos_Background.V2 );

            m_pSprite_Background_Flipped                                = TK2DFactory.Get.CreateSpriteFromTexture( pTexture, 23f, PositionParent.transform );
            // The copy is mirrored with an x scale of -1, placed at the first sprite's position,
            // then moved along x by that sprite's width. A first sprite at x 100 with width 400
            // puts the copy at x 500.
            m_pSprite_Background_Flipped.SetScaleX( -1.0f );
            m_pSprite_Background_Flipped.SetPositionXY( m_pSprite_Background.GetPositionXY() );
            m_pSprite_Background_Flipped.TranslateX( m_pSprite_Background.GetSize().x );


            MTLTK2D.Get.PopRenderLayer();
        }
    }
}
