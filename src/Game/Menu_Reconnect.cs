/*
 * Shows a full-screen reconnect or missing-town screen with a title, description, one button and a
 * background icon loaded at runtime. Create always calls Destroy first, so calling it again
 * rebuilds the menu without keeping the old sprites or asset handle. The icon texture loads
 * asynchronously: Create starts the load and a tracked coroutine, Handle_ShowBackgroundIcon, which
 * builds the sprite once the asset is ready. Destroy stops those coroutines, destroys the sprites
 * and unloads the asset. The button tears the menu down and hands control to GameLogic's reconnect
 * handling.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using System.Collections;
using UnityEngine;
using ResourceLoadingManager = RALREVAN.WB.ResourceLoadingManager;

namespace Game
{
    public class Menu_Reconnect : Menu_Base
    {
        private static Menu_Reconnect s_instance;
        public Menu_Reconnect() { s_instance = this; }

        public static Menu_Reconnect Get
		{
			get
			{
				return s_instance;
			}
		}

		~Menu_Reconnect() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        
        private tk2dSlicedSprite m_pSprite_TitleBackground;
        private tk2dSlicedSprite m_pSprite_CenterBackground;
        private tk2dSpriteFromTexture m_pSprite_BackgroundIcon;
        private tk2dSprite m_pSprite_ConnectionLostIcon;

        /// <summary>
        /// -1 marks that no background icon asset is held; Destroy unloads only when the handle
        /// differs from it, then resets it.
        /// </summary>
        private long m_lBackgroundIconAssetHandle = -1L;

        public void Create(bool bMissingTownMode = false)
        {
            // Clears any previous instance of this menu, including its load handle and pending
            // coroutine, before building a new one.
            Destroy();

            JSON_Menus_Game.JSON_Reconnect pJSON = JSONData.Get.Menus_Game.Reconnect;

            // The depth range is the reconnect menu's own in SpriteDepth.
            Create("Menu Reconnect", 
                (int)SpriteDepth.Menu_Reconnect_MinDepth, 
                (int)SpriteDepth.Menu_Reconnect_TouchInterceptor, 
                pJSON.MenuConfig);

            // The touch interceptor is made opaque white, so the screen behind is fully covered
            // and cannot receive touches.
            TouchInterceptor.SetColor(Color.white);
            TouchInterceptor.SetAlpha(1f);

            m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(
                null, 
                pJSON.SpriteConfig_TitleBackground.Asset, 
                pJSON.SpriteConfig_TitleBackground.Borders, 
                (int)LocalSpriteDepth.Rectangle_Back, 
                PositionParent.transform
                );

            m_pSprite_TitleBackground.SetDimensions(pJSON.SpriteConfig_TitleBackground.Size.V2);
            m_pSprite_TitleBackground.anchor = pJSON.SpriteConfig_TitleBackground.Anchor;
            m_pSprite_TitleBackground.SetPositionXY(pJSON.SpriteConfig_TitleBackground.Pos.V2);
            
            m_pSprite_CenterBackground = TK2DFactory.Get.CreateSlicedSprite(
                null, 
                pJSON.SpriteConfig_CenterBackground.Asset, 
                pJSON.SpriteConfig_CenterBackground.Borders, 
                (int)LocalSpriteDepth.Rectangle_Back, 
                PositionParent.transform
                );

            m_pSprite_CenterBackground.SetDimensions(pJSON.SpriteConfig_CenterBackground.Size.V2);
            m_pSprite_CenterBackground.anchor = pJSON.SpriteConfig_CenterBackground.Anchor;
            m_pSprite_CenterBackground.SetPositionXY(pJSON.SpriteConfig_CenterBackground.Pos.V2);

            // Starts the texture load and writes the handle into the field; the coroutine started
            // next uses that handle.
            ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(
                pJSON.SpriteConfig_BackgroundIcon.Asset, 
                out m_lBackgroundIconAssetHandle, 
                string.Empty
                );

            // Tracked so StopAllTrackedCoroutines in Destroy can cancel it before the sprite is
            // created.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShowBackgroundIcon(), string.Empty));

            // In missing-town mode the connection-lost icon is never created, so that field stays
            // null.
            if (!bMissingTownMode)
            {
                m_pSprite_ConnectionLostIcon = TK2DFactory.Get.CreateSprite(
                    null, 
                    pJSON.SpriteConfig_ConnectionLostIcon.Asset, 
                    (int)LocalSpriteDepth.Rectangle_Front, 
                    PositionParent.transform
                    );

                m_pSprite_ConnectionLostIcon.SetPositionXY(pJSON.SpriteConfig_ConnectionLostIcon.Pos.V2);
            }

            string strTitleTextKey;
            string strDescriptionTextKey;
            string strButtonTextKey;

            // Missing-town mode swaps all three texts, and the button text becomes the home text.
            // The button callback does not change and still calls OnClick_Reload.
            if (!bMissingTownMode)
            {
                strTitleTextKey = pJSON.TextKey_Title;
                strDescriptionTextKey = pJSON.TextKey_Description;
                strButtonTextKey = pJSON.TextKey_Reload;
            }
            else
            {
                strTitleTextKey = pJSON.TextKey_MissingTownTitle;
                strDescriptionTextKey = pJSON.TextKey_MissingTownDescription;
                strButtonTextKey = pJSON.TextKey_Home;
            }

            SetText("Text_Title", pJSON.TextConfig_Title, strTitleTextKey.LocalizeKey());
            SetText("Text_Description", pJSON.TextConfig_Description, strDescriptionTextKey.LocalizeKey());
            SetText("Text_Reload", pJSON.TextConfig_Reload, strButtonTextKey.LocalizeKey());

            RALREVAN.TK2D.Button pButton = CreateButton("Button_Reload", pJSON.ButtonConfig_Reload, OnClick_Reload);
            // Ties the button's default-state animation to the button text so the label animates
            // with the button.
            pButton.RegisterAnimation(Button.kDefaultState, GetText("Text_Reload").transform);
        }

        public override void Destroy()
        {
            // Stops coroutines first so a pending icon load cannot create a sprite after the menu
            // is torn down.
            StopAllTrackedCoroutines();

            MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground);
            MTLTK2D.SafeDestroy(ref m_pSprite_CenterBackground);
            MTLTK2D.SafeDestroy(ref m_pSprite_BackgroundIcon);
            MTLTK2D.SafeDestroy(ref m_pSprite_ConnectionLostIcon);

            if (m_lBackgroundIconAssetHandle != -1L)
            {
                ResourceLoadingManager.Get.UnloadAsset(m_lBackgroundIconAssetHandle);
                m_lBackgroundIconAssetHandle = -1L;
            }

            base.Destroy();
        }

        private void OnClick_Reload(tk2dUIItem pItem)
        {
            // Tears the menu down before reconnect handling starts.
            Destroy();
            GameLogic.Get.HandleReconnect();
        }

        private IEnumerator Handle_ShowBackgroundIcon()
        {
            // Waits on the tracked load, so the rest of this method runs only if Destroy has not
            // stopped it.
            yield return RALREVANEngine.Get.StartCoroutine(
                TrackCoroutine(
                    ResourceLoadingManager.Get.WaitForAssetToLoad(m_lBackgroundIconAssetHandle),
                    string.Empty
                    )
                );

            Texture2D pTexture = ResourceLoadingManager.Get.GetAssetIfLoaded(m_lBackgroundIconAssetHandle) as Texture2D;
            m_pSprite_BackgroundIcon = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, 18f, PositionParent.transform);
            m_pSprite_BackgroundIcon.SetPositionXY(JSONData.Get.Menus_Game.Reconnect.SpriteConfig_BackgroundIcon.Pos.V2);
        }
    }
}
