/*
 * Shows the reward popup for a free parking car once its background texture has loaded from a
 * runtime bundle. Create stores the reward and the car's grid location, starts the texture load
 * and hands off to the tracked Handle_ShowMenu coroutine. That coroutine builds the menu, spawns
 * the reward doobers and sets the scale origin at the car's screen position. A tap on the
 * background or the touch interceptor speeds up the doobers, reports the reward as accepted to
 * FreeParkingCarManager and closes the menu, which then scales toward the screen centre. Destroy
 * stops the coroutines and releases the texture handle and sprites.
 */
using System.Collections;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using UnityEngine;
using ResourceDooberManager = RALREVAN.WB.ResourceDooberManager;
using ResourceLoadingManager = RALREVAN.WB.ResourceLoadingManager;

namespace Game
{
    public class Menu_FreeParkingCarReward : Menu_Base
    {
        /// <summary>
        /// Holds the instance created most recently, and Get returns it so callers can reach this
        /// menu without keeping a reference.
        /// </summary>
        private static Menu_FreeParkingCarReward s_instance = null;

        private ResourceCollection m_pReward;
        private Vector2 m_vCarLocation;
        /// <summary>
        /// Set once a collection attempt has begun, and AttemptRewardCollection returns early while
        /// it is true. The manager is therefore notified only once until Destroy resets the flag.
        /// </summary>
        private bool m_bWaitingForDoobers = false;
        private Vector2 m_vRewardSpawnLocation;

        private List<RALREVAN.TK2D.ResourceDoober> m_lst_pRewardDoobers = new List<RALREVAN.TK2D.ResourceDoober>();

        private UIResourceCostList m_pResourceGrid_Reward;
        private tk2dSpriteFromTexture m_pSprite_Background;
        private tk2dSprite m_pSprite_Glow;
        private tk2dSprite m_pSprite_Rays;

        /// <summary>
        /// Handle from ResourceLoadingManager for the background texture. A value of -1 means
        /// nothing is loaded, and Destroy unloads and resets the handle only when it differs from
        /// -1.
        /// </summary>
        private long m_lBackgroundAssetHandle = -1;

        //
        // Constructor.

        public Menu_FreeParkingCarReward()
        {
            s_instance = this;
        }


        //
        // Override the parent function's local sprite depth resolution.

        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            // Maps the shared depth slots onto this menu's own LocalSpriteDepth values, so Button
            // resolves to 20 and Background to 27. Any slot not listed falls through to 0, the
            // same as UNSPECIFIED.
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.UNSPECIFIED:
                    return 0;
                case Menu_Base.LocalSpriteDepth.Scroller_Max:
                    return 12;
                case Menu_Base.LocalSpriteDepth.ButtonDecal:
                    return 19;
                case Menu_Base.LocalSpriteDepth.Button:
                    return 20;
                case Menu_Base.LocalSpriteDepth.Text:
                    return 21;
                case Menu_Base.LocalSpriteDepth.Text_Outline:
                    return 22;
                case Menu_Base.LocalSpriteDepth.Rectangle_Front:
                    return 23;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
                    return 24;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back:
                    return 25;
                case Menu_Base.LocalSpriteDepth.Background:
                    return 27;
            }

            return 0;
        }


        //
        // Speed up typing.

        public static Menu_FreeParkingCarReward Get{ get { return s_instance; } }


        //
        // Destructor.

        ~Menu_FreeParkingCarReward()
        {
            // Clears the static instance only if it still points at this object, so collecting an
            // older menu never erases a newer one.
            if (ReferenceEquals(s_instance, this))
            {
                s_instance = null;
            }
        }


        //
        // Call to create our menu with the prizes and its extents.

        public void Create(ResourceCollection pReward, Vector2 vCarLocation)
        {
            m_pReward = pReward;
            m_vCarLocation = vCarLocation;

            var P = JSONData.Get.Menus_Game.FreeParkingCarReward;

            // Only starts the load. The texture is read back in Handle_ShowMenu after
            // WaitForAssetToLoad completes, so nothing is built synchronously here.
            ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(P.Asset_Background, out m_lBackgroundAssetHandle);

            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShowMenu()));
        }


        public override void Destroy()
        {
            // Stopping tracked coroutines first keeps Handle_ShowMenu from creating sprites or
            // doobers once teardown has begun.
            StopAllTrackedCoroutines();

            m_bWaitingForDoobers = false;

            m_lst_pRewardDoobers.Clear();

            if (m_lBackgroundAssetHandle != -1) {
                ResourceLoadingManager.Get.UnloadAsset(m_lBackgroundAssetHandle);
                m_lBackgroundAssetHandle = -1;
            }

            RALREVANEngine.SafeDestroy(ref m_pResourceGrid_Reward);

            MTLTK2D.SafeDestroy(ref m_pSprite_Background);
            MTLTK2D.SafeDestroy(ref m_pSprite_Glow);
            MTLTK2D.SafeDestroy(ref m_pSprite_Rays);

            base.Destroy();
        }


        public void Notify_DooberDestroyed(RALREVAN.TK2D.ResourceDoober pDoober)
        {
        }


        // Callbacks.

        protected override void OnClick_Background(tk2dUIItem pItem)
        {
            AttemptRewardCollection();
        }


        protected override void OnClick_TouchInterceptor(tk2dUIItem pItem)
        {
            AttemptRewardCollection();
        }


        protected override void RefreshAlpha()
        {
            base.RefreshAlpha();

            if(m_pResourceGrid_Reward != null)
            {
                m_pResourceGrid_Reward.SetAlpha(Alpha);
            }
        }


        public override void Close()
        {
            // Moves the scale origin from the car to the centre of the full-screen landscape area
            // (half its size) before the base close animation runs.
            SetScaleOrigin(0.5f * RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2);

            // Then continue to close as usual.
            base.Close();
        }


        //
        // Reward collection.

        private void AttemptRewardCollection()
        {
            if (m_bWaitingForDoobers)
            {
                return;
            }

            foreach (var pDoober in m_lst_pRewardDoobers)
            {
                // Lets each doober skip its usual pause after ejecting, so the reward moves on as
                // the menu closes.
                pDoober.ExpeditePostEjectSettleDelay();
            }

            // Acceptance is reported before the flag is set and before Close runs. The early
            // return above stops repeated taps from reporting it again.
            FreeParkingCarManager.Get.Notify_RewardAccepted();

            m_bWaitingForDoobers = true;
            Close();
        }


        //
        // Coroutines.

        private IEnumerator Handle_ShowMenu()
        {
            // Waits here until the background texture has finished loading, because
            // GetAssetIfLoaded below relies on it being ready.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceLoadingManager.Get.WaitForAssetToLoad(m_lBackgroundAssetHandle)));

            JSON_Menus_Game.JSON_FreeParkingCarReward pConfig = JSONData.Get.Menus_Game.FreeParkingCarReward;

            // The menu, background and doobers are all created between this push of render layer 9
            // and the pop at the end, so the two calls must stay paired.
            MTLTK2D.Get.PushRenderLayer(9);

            Create("Menu Free Parking Reward", 2385, 2413, pConfig.MenuConfig);

            Texture2D pTexture = ResourceLoadingManager.Get.GetAssetIfLoaded(m_lBackgroundAssetHandle) as Texture2D;
            m_pSprite_Background = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, (float)LocalSpriteDepth.Background, PositionParent.transform);

            m_pSprite_Background.SetPositionXY(pConfig.Pos_Background.V2);

            // Reward doobers appear at the first slot of the reward grid, offset from the menu
            // background position. For example, a background at (100, 50) with a first-resource
            // offset of (20, -10) gives (120, 40).
            m_vRewardSpawnLocation = pConfig.MenuConfig.Pos_Background.V2 + pConfig.ResourceGrid_Reward.Pos_FirstResource.V2;
            m_lst_pRewardDoobers = ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation(m_vRewardSpawnLocation, m_pReward, "FreeParkingCarReward");

            // Converts the car's grid location to screen space and floors each axis, so (311.6,
            // 204.2) becomes (311, 204). The menu then opens from the car on whole coordinates.
            Vector2 vPosition = WorldView.Get.GetScreenPositionFromGridLocation(m_vCarLocation);
            vPosition.x = Mathf.Floor(vPosition.x);
            vPosition.y = Mathf.Floor(vPosition.y);

            SetScaleOrigin(vPosition);

            MTLTK2D.Get.PopRenderLayer();
        }


        //
        // Local sprite depths.

        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Scroller_Min = 0,
            Scroller_Max = 12,
            ResourceDisplay_Min = 13,
            ResourceDisplay_Max = 16,
            Icon_Glow = 17,
            Icon_Rays = 18,
            ButtonDecal = 19,
            Button = 20,
            Text = 21,
            Text_Outline = 22,
            Rectangle_Front = 23,
            Rectangle_Mid = 24,
            Rectangle_Back = 25,
            TitleBackground = 26,
            Background = 27,
            COUNT = 28,
            LAST = 27,
        }
    }
}
