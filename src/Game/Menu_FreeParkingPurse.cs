/*
 * Extends the shared free parking purse menu with animations and a background detail image. Create
 * and ResetDisplay attach a bounce helper to the current day's calendar, and
 * PerformScale_StreakAndDescription attaches bloop-in helpers to each streak entry's icon and
 * amount and to the description text. Update advances all of these helpers each frame unless the
 * presentation is paused. CreateBackgroundDetail loads a texture from a runtime bundle, and a
 * tracked coroutine turns it into a sprite once it has loaded. Destroy stops that coroutine,
 * unloads the texture and destroys the helpers before the base teardown.
 */
using System.Collections;
using System.Collections.Generic;
using Dalvatia;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using UnityEngine;
using ResourceLoadingManager = RALREVAN.WB.ResourceLoadingManager;

namespace Game
{
    public class Menu_FreeParkingPurse : Dalvatia.Menu_FreeParkingPurse
    {
        private static Menu_FreeParkingPurse s_instance = null;

        private AnimatedViewHelper m_pCalendarBounce;                 // Animation and state for the calendar as it is refreshed to reflect the new day.
        private AnimatedViewHelper m_pDescriptionBloopIn;

        private UIResourceCostList m_pStreak;
        private RALREVANText m_pText;

        private tk2dSpriteFromTexture m_pSprite_BackgroundDetail;
        /// <summary>
        /// Holds two helpers per streak entry, one for the icon and one for the amount text, so a
        /// streak of 3 resources gives 6.
        /// </summary>
        private List<AnimatedViewHelper> m_lst_pStreakBloopIn = new List<AnimatedViewHelper>();

        /// <summary>
        /// Lets Update call Show on the streak only once. Create resets it to false.
        /// </summary>
        private bool m_bStreakShowing = false;

        private long m_lBackgroundDetailAssetHandle = -1;

        public Menu_FreeParkingPurse()
        {
            s_instance = this;
        }


        //
        // Speed up typing.

        public static Menu_FreeParkingPurse Get { get { return s_instance; } }


        ~Menu_FreeParkingPurse()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }


        public override void Create(ResourceCollection pAmount, Mode eMode, int iNumConsecutiveDays, bool bPostponePresentation = false)
        {
            // Call the original create first because it sets up resource positions.
            // It's important this happens first since it can call ResetDisplay in some cases.
            base.Create(pAmount, eMode, iNumConsecutiveDays, bPostponePresentation);

            // Built after base.Create so that the calendar list and the current day index are
            // already set. The index must lie within m_lst_pCalendars.
            m_pCalendarBounce = new AnimatedViewHelper(m_lst_pCalendars[m_iCurrentDayIndex].transform, true);

            m_bStreakShowing = false;
        }


        public override void Destroy()
        {
            // Stopping tracked coroutines first keeps Handle_ShowBackgroundDetail from creating a
            // sprite after the handle is unloaded below.
            StopAllTrackedCoroutines();

            if (m_lBackgroundDetailAssetHandle != -1)
            {
                ResourceLoadingManager.Get.UnloadAsset(m_lBackgroundDetailAssetHandle);
                m_lBackgroundDetailAssetHandle = -1;
            }

            MTLTK2D.SafeDestroy(ref m_pSprite_BackgroundDetail);

            RALREVANEngine.SafeDestroy(ref m_pCalendarBounce);
            RALREVANEngine.SafeDestroy(ref m_pDescriptionBloopIn);

            RALREVANEngine.SafeDestroyAndClear(m_lst_pStreakBloopIn);
            RALREVANEngine.SafeDestroy(ref m_pStreak);
            RALREVANEngine.SafeDestroy(ref m_pText);

            // Then do the usual.
            base.Destroy();
        }


        public override void Update(float fDeltaTime)
        {
            // Call the parent.
            base.Update(fDeltaTime);

            // Bail if we're meant to hold our presentation for any reason.
            if(ShouldPausePresentation)
            {
                // While paused, none of the animations advance, although the base update above
                // still runs.
                return;
            }

			// Update the bounce animation of the calendar.
			if (m_pCalendarBounce != null)
            {
				m_pCalendarBounce.Update(fDeltaTime);
            }

            // Update the bloop in animation for the description and make sure it's visible.
            if (m_pDescriptionBloopIn != null)
            {
                m_pDescriptionBloopIn.Update(fDeltaTime);

                // m_pText is assigned in the same call that creates m_pDescriptionBloopIn.
                if (!m_pText.IsShowing())
                {
                    m_pText.Show();
                }
            }

            for (int i = 0; i < m_lst_pStreakBloopIn.Count; i++)
            {
                m_lst_pStreakBloopIn[i].Update(fDeltaTime);
            }

            // Make sure the streak is showing.
            if (!m_bStreakShowing &&
                m_pStreak != null)
            {
                m_pStreak.Show();
                m_bStreakShowing = true;
            }
        }


        public override void ResetDisplay(ResourceCollection pAmount, int iNumConsecutiveDays)
        {
            base.ResetDisplay(pAmount, iNumConsecutiveDays);

            // Drops the old helper before attaching a new one to whichever calendar is current
            // after the base reset.
            RALREVANEngine.SafeDestroy(ref m_pCalendarBounce);

            m_pCalendarBounce = new AnimatedViewHelper(m_lst_pCalendars[m_iCurrentDayIndex].transform, true);
        }


        protected override void PerformBounce_MainCalendar()
        {
            m_pCalendarBounce.RunAnimation(JSONData.Get.Menus_Game.FreeParkingPurse.MainCalendarAnimationConfig);
        }


        protected override void PerformScale_StreakAndDescription(UIResourceCostList pStreak, string strTextID)
        {
            RALREVANText pDescriptionText = GetText(strTextID);

            m_pText = pDescriptionText;
            m_pStreak = pStreak;

            var config = JSONData.Get.Menus_Game.FreeParkingPurse;

            // Creates two helpers per entry, one for the icon and one for the amount text. Both
            // start the same streak animation immediately and are kept for Update to advance.
            for (int i = 0; i < pStreak.ResourceCostList.Count; i++)
            {
                // An animation for each part of the reward.
                AnimatedViewHelper pIconBloopIn = new AnimatedViewHelper(pStreak.ResourceCostList[i].Sprite_Icon.transform, true);
                AnimatedViewHelper pTextBloopIn = new AnimatedViewHelper(pStreak.ResourceCostList[i].Text_Amount.transform, true);

                pIconBloopIn.RunAnimation(config.StreakAnimationConfig);
                pTextBloopIn.RunAnimation(config.StreakAnimationConfig);

                m_lst_pStreakBloopIn.Add(pIconBloopIn);
                m_lst_pStreakBloopIn.Add(pTextBloopIn);
            }

            m_pDescriptionBloopIn = new AnimatedViewHelper(pDescriptionText.transform, true);
            m_pDescriptionBloopIn.RunAnimation(config.DescriptionAnimationConfig);
            // Evaluates the description animation at zero elapsed time straight away, before the
            // menu's next Update.
            m_pDescriptionBloopIn.Update(0);
        }


        protected override void CreateBackgroundDetail()
        {
            ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(Config.Asset_BackgroundDetail, out m_lBackgroundDetailAssetHandle);

            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShowBackgroundDetail()));
        }


        private IEnumerator Handle_ShowBackgroundDetail()
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceLoadingManager.Get.WaitForAssetToLoad(m_lBackgroundDetailAssetHandle)));

            // The sprite is created between this push of render layer 10 and the pop below, with a
            // depth of 32 passed directly.
            MTLTK2D.Get.PushRenderLayer(10);

            Texture2D pTexture = ResourceLoadingManager.Get.GetAssetIfLoaded(m_lBackgroundDetailAssetHandle) as Texture2D;

            // We need to determine the portrait / landscape scale that needs to be baked into the scale of the dialog detail.
            m_pSprite_BackgroundDetail = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, 32f, PositionParent.transform);
            m_pSprite_BackgroundDetail.SetPositionXY(Config.Pos_BackgroundDetail.V2);
            // Both position and size come from Config, so the texture is shown at the configured
            // size.
            m_pSprite_BackgroundDetail.SetScaleForSize(Config.Size_BackgroundDetail.V2);

            MTLTK2D.Get.PopRenderLayer();
        }
    }
}
