/*
 * Shows the locked version of the free parking car reward, where spending a hurry cost releases
 * the prize. Create tears down any earlier state, starts loading the background texture and runs
 * Handle_ShowMenu, which builds the description panel with its hurry button, texts, close button
 * and lock icon, and sets the scale origin at the car. A successful hurry spends the cost and
 * shrinks the panel in ScaleOutDescriptionBackground_Impl, then spawns the reward doobers. Taps
 * speed the doobers up, and Notify_DooberDestroyed reports acceptance and closes the menu once the
 * last one is gone. Before any hurry, the touch interceptor or the close button simply closes the
 * menu.
 */
using System.Collections;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using UnityEngine;
using DooberTransactionManager = RALREVAN.WB.DooberTransactionManager;
using ResourceDooberManager = RALREVAN.WB.ResourceDooberManager;
using ResourceLoadingManager = RALREVAN.WB.ResourceLoadingManager;
using Util = RALREVAN.Util;

namespace Game
{
    public class Menu_FreeParkingCarReward_Locked : Menu_Base
    {
        /// <summary>
        /// Holds the instance created most recently, returned by Get. The finalizer clears it only
        /// while it still refers to the object being finalized.
        /// </summary>
        private static Menu_FreeParkingCarReward_Locked s_instance;

        private Button m_pBackground_Description;
        private Button m_pButton_Close;
        private tk2dSprite m_pSprite_Close;
        private tk2dSprite m_pSprite_Locked;

        private ResourceCollection m_pReward;

        private ResourceCollection m_pHurryCost;
        private UIButtonWithCost m_pButtonWithCost_Hurry;

        /// <summary>
        /// True from the end of Handle_ShowMenu until the reward doobers are spawned, and again
        /// after a tap has sped them up. While it is true, AttemptRewardCollection does nothing.
        /// </summary>
        private bool m_bWaitingForDoobers = false;

        private List<RALREVAN.TK2D.ResourceDoober> m_lst_pRewardDoobers = new List<RALREVAN.TK2D.ResourceDoober>();

        /// <summary>
        /// True from Create until a hurry succeeds. While it is true, a tap on the touch
        /// interceptor closes the menu instead of collecting.
        /// </summary>
        private bool m_bCanCloseEarly = false;

        private tk2dSpriteFromTexture m_pSprite_Background;

        private long m_lBackgroundAssetHandle = -1;
        /// <summary>
        /// Kept so that a running scale-out can be stopped before a new one starts, and again in
        /// Destroy.
        /// </summary>
        private IEnumerator m_corScaleOutDescriptionBackground = null;
        private IEnumerator m_corDisplayReward = null;

        //
        // Constructor.

        public Menu_FreeParkingCarReward_Locked()
        {
            s_instance = this;
        }


        //
        // Override the parent function's local sprite depth resolution.

        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            // Maps the shared depth slots onto this menu's LocalSpriteDepth values, so Text
            // resolves to 15 and Background to 32. Slots not listed fall through to 0.
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.UNSPECIFIED:
                    return 0;
                case Menu_Base.LocalSpriteDepth.Scroller_Max:
                    return 12;
                case Menu_Base.LocalSpriteDepth.ButtonDecal:
                    return 13;
                case Menu_Base.LocalSpriteDepth.Button:
                    return 14;
                case Menu_Base.LocalSpriteDepth.Text:
                    return 15;
                case Menu_Base.LocalSpriteDepth.Text_Outline:
                    return 16;
                case Menu_Base.LocalSpriteDepth.Rectangle_Front:
                    return 17;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
                    return 18;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back:
                    return 19;
                case Menu_Base.LocalSpriteDepth.Background:
                    return 32;
            }

            return 0;
        }


        //
        // Speed up typing.
        public static Menu_FreeParkingCarReward_Locked Get{ get { return s_instance; } }


        //
        // Destructor.
        ~Menu_FreeParkingCarReward_Locked()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }


        //
        // Call to create our menu with the prizes and its extents.
        public void Create(ResourceCollection pReward, Vector2 vCarPosition)
        {
            // Tears down anything left from an earlier show first, so Destroy also runs on a menu
            // that was never built. The flag it clears is set again just below.
            Destroy();

            m_pReward = pReward;
            m_bCanCloseEarly = true;

            var P = JSONData.Get.Menus_Game.FreeParkingCarRewardLocked;
            ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(P.Asset_Background, out m_lBackgroundAssetHandle);

            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShowMenu(vCarPosition)));
        }


        public override void Destroy()
        {
            StopAllTrackedCoroutines();

            // Removes the two floating messages that OnClick_Hurry shows when IAP is disabled,
            // using the same config keys that were used to present them.
            FloatingTextPresentationManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
            FloatingTextPresentationManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);

            RALREVANEngine.Get.SafeStopCoroutine(ref m_corScaleOutDescriptionBackground);
            RALREVANEngine.Get.SafeStopCoroutine(ref m_corDisplayReward);

            // Destroys any reward doobers still alive and empties the list, so a later
            // Notify_DooberDestroyed finds nothing to match.
            RALREVANEngine.SafeDestroyAndClear(m_lst_pRewardDoobers);

            if (m_lBackgroundAssetHandle != -1) {
                ResourceLoadingManager.Get.UnloadAsset(m_lBackgroundAssetHandle);
                m_lBackgroundAssetHandle = -1;
            }

            MTLTK2D.SafeDestroy(ref m_pSprite_Background);
            MTLTK2D.SafeDestroy(ref m_pBackground_Description);
            MTLTK2D.SafeDestroy(ref m_pButton_Close);
            MTLTK2D.SafeDestroy(ref m_pSprite_Close);
            MTLTK2D.SafeDestroy(ref m_pSprite_Locked);

            RALREVANEngine.SafeDestroy(ref m_pButtonWithCost_Hurry);

            m_bWaitingForDoobers = false;
            m_bCanCloseEarly = false;

            base.Destroy();
        }


        public void Notify_DooberDestroyed(RALREVAN.TK2D.ResourceDoober pDoober)
        {
            // Ignores doobers this menu did not spawn. When the last listed doober is destroyed,
            // acceptance is reported and the menu closes, so with three doobers the third
            // destruction triggers both.
            if (m_lst_pRewardDoobers.Contains(pDoober))
            {
                m_lst_pRewardDoobers.Remove(pDoober);

                if (m_lst_pRewardDoobers.Count == 0)
                {
                    FreeParkingCarManager.Get.Notify_RewardAccepted();
                    Close();
                }
            }
        }


        public override void Close()
        {
            // Scales the close animation toward the screen centre (half the full-screen landscape
            // size) instead of toward the car.
            SetScaleOrigin(0.5f * RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2);

            // Then continue to close as usual.
            base.Close();
        }


        // Callbacks.

        public override void OnClick_Close(tk2dUIItem pItem)
        {
            Close();
        }


        //
        // Reward collection.

        protected override void OnClick_Background(tk2dUIItem pItem)
        {
            AttemptRewardCollection();
        }


        protected override void OnClick_TouchInterceptor(tk2dUIItem pItem)
        {
            // Before a hurry, the interceptor acts as a dismiss. Afterwards it behaves like the
            // background and tries to collect.
            if(m_bCanCloseEarly)
            {
                Close();
            }
            else
            {
                AttemptRewardCollection();
            }
        }


        //
        // Hurry.

        private void OnClick_Hurry(tk2dUIItem pItem)
        {
            JSON_Menus_Game.JSON_FreeParkingCarReward_Locked P = JSONData.Get.Menus_Game.FreeParkingCarRewardLocked;

            // There are three outcomes: pay and release the reward, open the store for the hurry
            // cost's resource when the IAP feature is on, or show two floating messages over the
            // hurry button.
            if (ResourceManager.Get.CanAffordTransaction(m_pHurryCost))
            {
                ResourceManager.Get.ApplyTransaction(m_pHurryCost);
                
                // Plays the spent-currency doober effect from the configured hurry position in
                // screen space. The charge itself was already applied on the line above.
                DooberTransactionManager.DooberTransactionCreationSpec pDoobieSpec = new DooberTransactionManager.DooberTransactionCreationSpec(m_pHurryCost, P.Pos_ScreenDoober_Hurry.V2, 0.3f, null, null, "SpentHC_Screen", DooberTransaction.DooberPositionType.Screen);
                DooberTransactionManager.Get.CreateDooberTransaction(pDoobieSpec);

                // From here on, a tap on the touch interceptor goes to reward collection instead
                // of closing the menu.
                m_bCanCloseEarly = false;

                // Stop any existing instance of the Coroutine and start a new one to shrink down the description box and prize eject.
                RALREVANEngine.Get.SafeStopCoroutine(ref m_corScaleOutDescriptionBackground);
                // The tracked enumerator is stored before it is started, so Destroy or a later
                // hurry can stop this exact run.
                m_corScaleOutDescriptionBackground = TrackCoroutine(ScaleOutDescriptionBackground_Impl());
                RALREVANEngine.Get.StartCoroutine(m_corScaleOutDescriptionBackground);
            }
            else if(FeaturesManager.Get.IsFeatureEnabled("IAP"))
            {
                // Opens the resource store on the resource that GetOnlyResource returns from the
                // hurry cost.
                Menu_ResourceStore.Get.Create(m_pHurryCost.GetOnlyResource(), "Free Parking Car Reward Locked");
            }
            else
            {
                var pConfig = RALREVAN.JSONData.Get.IAP_Base;

                // The float-text key is passed as both the first and third argument, and Destroy
                // later removes each message by that same key. Both messages are anchored to the
                // hurry button's GameObject.
                FloatingTextPresentationManager.Get.PresentText(pConfig.IAPDisabled_FloatTextKey, pConfig.IAPDisabled_NoResourceMessage.LocalizeKey(),
                                                                pConfig.IAPDisabled_FloatTextKey, m_pButtonWithCost_Hurry.ButtonObject.transform.gameObject, 10);

                FloatingTextPresentationManager.Get.PresentText(pConfig.IAPDisabled_ResourceDetail_FloatTextKey, pConfig.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
                                                                pConfig.IAPDisabled_ResourceDetail_FloatTextKey, m_pButtonWithCost_Hurry.ButtonObject.transform.gameObject, 0, "hc");
            }
        }


        private IEnumerator ScaleOutDescriptionBackground_Impl()
        {
            // Disables the hurry and close buttons while the panel shrinks, so neither can be
            // pressed during the animation.
            m_pButtonWithCost_Hurry.DisableCollider();
            m_pButton_Close.DisableCollider();

            JSON_Menus_Game.JSON_FreeParkingCarReward_Locked pConfig = JSONData.Get.Menus_Game.FreeParkingCarRewardLocked;

            // The do-while updates and rescales at least once before checking Finished. A
            // one-second duration at 30 frames per second takes about 30 iterations.
            Progressor_0to1 pProgress = new Progressor_0to1(pConfig.Time_ScaleOutDescriptionBackground);

            do
            {
                pProgress.Update(RALREVANEngine.Get.DeltaTime);

                // The scale runs from 1 at progress 0 down to 0 at progress 1. It is applied to
                // the description panel, whose children include the title, description, hurry
                // button, close button and lock icon, so they all shrink together.
                var fScale = Util.Math.GetInterpolatedValue(1.0f, 0.0f, pProgress.Progress);

                m_pBackground_Description.SetScaleXY(fScale);

                yield return CoroutineCaches.NextFrame;
            }
            while (pProgress.Finished == false);

            // Doobers spawn only after the panel has fully shrunk. Clearing the flag then lets the
            // next tap speed them up.
            m_lst_pRewardDoobers = ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation(pConfig.Pos_ScreenDooberReward.V2, m_pReward, "FreeParkingCarReward");

            m_bWaitingForDoobers = false;
        }


        //
        // Reward collection.

        private void AttemptRewardCollection()
        {
            if (m_bWaitingForDoobers)
            {
                return;
            }

            foreach(RALREVAN.TK2D.ResourceDoober pDoober in m_lst_pRewardDoobers)
            {
                pDoober.ExpeditePostEjectSettleDelay();
            }

            // With no doobers, the menu closes without reporting acceptance. Otherwise the flag
            // blocks further taps, and closing waits for Notify_DooberDestroyed.
            if (m_lst_pRewardDoobers.Count > 0)
            {
                m_bWaitingForDoobers = true;
            }
            else
            {
                Close();
            }
        }


        //
        // Coroutines.

        private IEnumerator Handle_ShowMenu(Vector2 vCarPosition)
        {
            // Waits for the background texture before building anything, because GetAssetIfLoaded
            // below needs it loaded.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceLoadingManager.Get.WaitForAssetToLoad(m_lBackgroundAssetHandle)));

            // All menu construction happens between this push of render layer 9 and the pop at the
            // end, so the two calls must stay paired.
            MTLTK2D.Get.PushRenderLayer(9);

            JSON_Menus_Game.JSON_FreeParkingCarReward_Locked pConfig = JSONData.Get.Menus_Game.FreeParkingCarRewardLocked;

            Create("FreeParkingCar_Locked", 2385, 2447, pConfig.MenuConfig);

            // Create background.
            Texture2D pTexture = ResourceLoadingManager.Get.GetAssetIfLoaded(m_lBackgroundAssetHandle) as Texture2D;
            m_pSprite_Background = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, (float)LocalSpriteDepth.Background, PositionParent.transform);

            m_pSprite_Background.SetPositionXY(pConfig.Pos_Background.V2);

            // The description panel is a sliced button at depth Background_Description (31), one
            // below Background (32). Most later elements are parented to it so that the scale-out
            // affects them as well.
            m_pBackground_Description = TK2DFactory.Get.CreateSlicedButton(null, pConfig.Asset_BackgroundDescription, pConfig.Asset_BackgroundDescription, pConfig.Borders_BackgroundDescription, pConfig.Anchor_BackgroundDescription,
                                                                           null, null, (float)LocalSpriteDepth.Background_Description, null, null, null, null, null, PositionParent.transform);

            m_pBackground_Description.SetPositionXY(pConfig.Pos_BackgroundDescription.V2);
            m_pBackground_Description.SetDimensions(pConfig.Size_BackgroundDescription.V2);


            // Set up our resource amounts.
            m_pHurryCost = EconomyManager.Get.GetResourceCollection("HurryCost_FreeParkingCarReward_Locked");

            // Add our buttons.
            m_pButtonWithCost_Hurry = new UIButtonWithCost(m_pBackground_Description.transform.gameObject, -10,
                                                           pConfig.ButtonWithCost_Hurry, m_pHurryCost, "Free Parking Car Locked Icon", OnClick_Hurry, this);


            // Add our text.
            SetText("Title", pConfig.TextConfig_Title, pConfig.TextKey_Title.LocalizeKey());
            SetText("Description", pConfig.TextConfig_Description, pConfig.TextKey_Description.LocalizeKey());

            RALREVANText pTitleText = GetText("Title");
            // Both texts are re-parented to the description panel and then positioned at their
            // configured coordinates inside it.
            pTitleText.transform.SetParent(m_pBackground_Description.transform);
            pTitleText.SetPositionXY(pConfig.TextConfig_Title.Pos.V2);

            RALREVANText pDescriptionText = GetText("Description");
            pDescriptionText.transform.SetParent(m_pBackground_Description.transform);
            pDescriptionText.SetPositionXY(pConfig.TextConfig_Description.Pos.V2);


            // Add our close button.
            m_pButton_Close = TK2DFactory.Get.CreateButton(null, pConfig.Asset_CloseButton, pConfig.Asset_CloseButton, null, null, -17f, null, null, null, null,
                                                           OnClick_Close, m_pBackground_Description.transform);

            m_pButton_Close.SetPositionXY(pConfig.Pos_CloseButton.V2);

            m_pSprite_Close = TK2DFactory.Get.CreateSprite(null, pConfig.Asset_CloseIcon, -1f, m_pButton_Close.transform);
            m_pSprite_Close.SetPositionXY(pConfig.Offset_CloseIcon.V2);
            m_pSprite_Close.SetScaleForSize(pConfig.Size_CloseIcon.V2);

            m_pButton_Close.RegisterAnimation("Default", m_pSprite_Close.transform, false);

            // Add our locked icon
            m_pSprite_Locked = TK2DFactory.Get.CreateSprite(null, pConfig.Asset_Locked, -11f, m_pBackground_Description.transform);
            m_pSprite_Locked.SetPositionXY(pConfig.Pos_Locked.V2);

            // Place the scale origins at the car doors in screen space.
            Vector2 vScaleOriginPosition = WorldView.Get.GetScreenPositionFromGridLocation(vCarPosition);
            // Floors each axis of the car's screen position, so (311.6, 204.2) becomes (311, 204).
            vScaleOriginPosition.x = Mathf.Floor(vScaleOriginPosition.x);
            vScaleOriginPosition.y = Mathf.Floor(vScaleOriginPosition.y);

            SetScaleOrigin(vScaleOriginPosition);

            // Blocks reward collection until a hurry spawns the doobers, so taps on the background
            // do nothing before then.
            m_bWaitingForDoobers = true;

            MTLTK2D.Get.PopRenderLayer();
        }


        //
        // Local sprite depths.

        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Scroller_Min = 0,
            Scroller_Max = 12,
            ButtonDecal = 13,
            Button = 14,
            Text = 15,
            Text_Outline = 16,
            Rectangle_Front = 17,
            Rectangle_Mid = 18,
            Rectangle_Back = 19,
            Icon_Locked = 20,
            ButtonWithCost_Min = 21,
            ButtonWithCost_Max = 30,
            Background_Description = 31,
            Background = 32,
            COUNT = 33,
            LAST = 32,
        }
    }
}
