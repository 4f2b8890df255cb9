/*
 * Runs a looping tutorial hint that shows a hand dragging a card in the inventory menu.
 * StartPresentation builds the hand sprites, a see-through ghost copy of the chosen inventory card
 * and a touch interceptor with a hole around that card. It then starts DoPresentation, which
 * repeatedly calls MoveHandAndCard to sweep the hand and ghost card along y, reversing direction
 * and toggling sprite visibility after each sweep. The m_bShowing flag keeps that loop alive, and
 * m_bFinished reports that it has exited. StopPresentation clears m_bShowing, waits for
 * m_bFinished and then calls Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;

namespace Game
{
    public class CardAndHandPresentation : View
    {

        public CardAndHandPresentation()
            : base()
        {
        }

        public IEnumerator StartPresentation(string strCardSpecID)
        {
            // The hand sprites are created while layer 10 is pushed, so they render on the same
            // layer the inventory card and ghost card are moved to below; the pop must pair with
            // this push.
            MTLTK2D.Get.PushRenderLayer(10);

            m_pHandPointSprite = TK2DFactory.Get.CreateSprite(null, JSONData.Get.Menus_Game.Vault.Tutorial_Hand_Point, 1358f, MTLTK2D.Get.ParentObject.transform);
            m_pHandPressSprite = TK2DFactory.Get.CreateSprite(null, JSONData.Get.Menus_Game.Vault.Tutorial_Hand_Press, 1358f, MTLTK2D.Get.ParentObject.transform);

            MTLTK2D.Get.PopRenderLayer();

            JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig pConfig = JSONData.Get.Menus_Game.Vault.ScrollableMenuConfig;

            // Create the ghost card object.
            m_pTK2DRoot = MTLTK2D.Get.CreateEmptyGameObject("Ghost Card", MTLTK2D.Get.ParentObject);
            // The root sits at the scroller's inner corner: the menu background position plus the
            // scroller border position plus the outer border thickness. This lets card-local
            // positions copied from the inventory line up on screen.
            m_pTK2DRoot.transform.SetPositionXY(Menu_Inventory.Get.MenuConfig.Pos_Background.V2 + pConfig.Pos_ScrollerBorder.V2 + pConfig.Size_OutsideBorderThickness.V2);

            // Create the content object AFTER parenting the root object to the main menu object. This way it's easier to scroll the main menu.
            m_pCardContent = MTLTK2D.Get.CreateEmptyGameObject("Content", m_pTK2DRoot);

            // Get the most recently purchased instance of the card.
            MenuEntry_Card pCardInInventory = Menu_Inventory.Get.GetCard(strCardSpecID) as MenuEntry_Card;
            // The real inventory card is also lifted to layer 10, so it shows through the
            // interceptor's hole together with the hand.
            pCardInInventory.SetRenderLayer(10);
            
            m_pGhostCard = new MenuEntry_Card(
                null, 
                pConfig, 
                m_pCardContent,
                0,                                          // The ID of the first (only) entry.
                1359,
                pCardInInventory.Spec);

            // The ghost copies the inventory card's local position.
            m_pGhostCard.RootTransform.SetPositionXY(pCardInInventory.RootTransform.GetLocalPositionXY());
            // The ghost is then shifted left by the current scroll offset, so it sits over the
            // card where it currently appears rather than at its unscrolled place.
            m_pGhostCard.RootTransform.TranslateX(-Menu_Inventory.Get.GetScrollOffset());
            m_pGhostCard.SetRenderLayer(10);

            float fAlpha = JSONData.Get.Tuning_Game.Tutorial.CardDrag.GhostCard_Alpha;
            m_pGhostCard.SetAlpha(fAlpha);

            // The hole extends past the card by margin plus thickness on each side. For example,
            // with a margin of 4, a thickness of 2 and an entry size of (60,80), the hole starts 6
            // left of and 6 above the card and measures 72 by 92.
            Vector2 vHoleUpperLeft = m_pTK2DRoot.transform.GetLocalPositionXY() + 
                    m_pGhostCard.RootTransform.GetLocalPositionXY() - 
                    pConfig.Size_InsideBorderMargin.V2 - 
                    pConfig.Size_OutsideBorderThickness.V2;

            Vector2 vHoleLowerRight = vHoleUpperLeft + pConfig.GetAdjustedEntryBackgroundSize()
                    + (pConfig.Size_InsideBorderMargin.V2 + pConfig.Size_OutsideBorderThickness.V2) * 2f;

            // The interceptor's top edge starts at the filter background's y offset below the menu
            // background.
            Vector2 vInterceptorUpperLeft = new Vector2(Menu_Inventory.Get.MenuConfig.Pos_Background.V2.x,
                Menu_Inventory.Get.MenuConfig.Pos_Background.V2.y + JSONData.Get.Menus_Game.Vault.Pos_FilterBackground.V2.y);

            Vector2 vScreenSize = RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2;

            m_pTouchInterceptor = new TouchInterceptorWithHole(vHoleUpperLeft, vHoleLowerRight, vInterceptorUpperLeft.GetRoundedVector(),
                vScreenSize, 1383);

            // The first sweep shows only the pointing hand. DoPresentation toggles all three
            // sprites after every sweep, so the pressing hand and the ghost card appear together
            // on alternate sweeps.
            m_pHandPointSprite.Show();
            m_pHandPressSprite.Hide();
            m_pGhostCard.Hide();

            m_bShowing = true;
            m_bFinished = false;

            // The loop runs as its own tracked coroutine. This coroutine ends at once, so a caller
            // yielding on it resumes as soon as setup is done.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DoPresentation()));
            yield break;
        }
        public IEnumerator StopPresentation()
        {
            HideHandAndGhostCard();

            // Waits until DoPresentation notices that m_bShowing is false and sets m_bFinished, so
            // Destroy never removes sprites while a sweep is still moving them.
            while (!m_bFinished)
            {
                yield return CoroutineCaches.NextFrame;
            }

            Destroy();
        }

        public void HideHandAndGhostCard()
        {
            // The interceptor is removed first so touches reach the menu again while
            // StopPresentation is still waiting.
            RALREVANEngine.SafeDestroy(ref m_pTouchInterceptor);

            m_pHandPointSprite.Hide();
            m_pHandPressSprite.Hide();
            m_pGhostCard.Hide();

            m_bShowing = false;
        }

        public override void Destroy()
        {
            m_bShowing = false;

            // Coroutines are stopped before anything is destroyed, so no sweep touches a destroyed
            // sprite. The ghost card and the content object are destroyed before the root that
            // holds them.
            StopAllTrackedCoroutines();

            RALREVANEngine.SafeDestroy(ref m_pTouchInterceptor);
            MTLTK2D.SafeDestroy(ref m_pHandPointSprite);
            MTLTK2D.SafeDestroy(ref m_pHandPressSprite);
            RALREVANEngine.SafeDestroy(ref m_pGhostCard);
            MTLTK2D.SafeDestroy(ref m_pCardContent);
            MTLTK2D.SafeDestroy(ref m_pTK2DRoot);

            RALREVANEngine.SafeDestroy(ref m_pTouchInterceptor);

            base.Destroy();
        }


        // PRIVATE
        tk2dSprite m_pHandPointSprite;
        tk2dSprite m_pHandPressSprite;
        MenuEntry_Card m_pGhostCard;
        GameObject m_pTK2DRoot;
        GameObject m_pCardContent;
        TouchInterceptorWithHole m_pTouchInterceptor;
        bool m_bShowing;
        bool m_bFinished;

        IEnumerator DoPresentation()
        {
            Vector2 vCardEnd = m_pGhostCard.RootTransform.GetLocalPositionXY();
            Vector2 vCardStart = vCardEnd;
            vCardStart.y -= JSONData.Get.ScreenPositions_Game.Tutorial.CardDragDisplacement.Float;

            JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig pConfig = JSONData.Get.Menus_Game.Vault.ScrollableMenuConfig;

            // The hand targets the card's centre. For example, with the root at (100,200), the
            // card at (10,20) and an entry size of (60,80), the hand is placed at (140,260).
            Vector2 vHandStart = m_pTK2DRoot.transform.GetLocalPositionXY() + vCardStart + pConfig.GetAdjustedEntryBackgroundSize() / 2f;
            Vector2 vHandEnd = m_pTK2DRoot.transform.GetLocalPositionXY() + vCardEnd + pConfig.GetAdjustedEntryBackgroundSize() / 2f;

            // The first sweep moves the pointing hand from the displaced position to the card
            // while the ghost is hidden. The next sweep moves the pressing hand and the visible
            // ghost back to the displaced position, and the pattern repeats.
            while (m_bShowing)
            {
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MoveHandAndCard(vHandStart, vHandEnd, vCardStart, vCardEnd)));

                // Swap the hand start/end positions and card start/end positions.
                Vector2 vTemp = vHandStart;
                vHandStart = vHandEnd;
                vHandEnd = vTemp;
                vTemp = vCardStart;
                vCardStart = vCardEnd;
                vCardEnd = vTemp;

                // The toggle is skipped once stopping, so sprites hidden by HideHandAndGhostCard
                // stay hidden.
                if (m_bShowing)
                {
                    m_pHandPointSprite.ToggleShow();
                    m_pHandPressSprite.ToggleShow();
                    m_pGhostCard.ToggleShow();
                }
            }

            m_bFinished = true;
        }

        IEnumerator MoveHandAndCard(Vector2 vHandStart, Vector2 vHandEnd, Vector2 vCardStart, Vector2 vCardEnd)
        {
            // Progress runs from 0 to 1 over Hand_MovementTime seconds and is advanced by each
            // frame's delta time.
            Progressor_0to1 pProg = new Progressor_0to1(JSONData.Get.Tuning_Game.Tutorial.CardDrag.Hand_MovementTime);

            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);

                // Eases the raw progress so motion speeds up and then slows down, with the
                // steepness set by Hand_MovementExponent.
                float fProgress = Math.MapToSinusoid(pProg.Progress, JSONData.Get.Tuning_Game.Tutorial.CardDrag.Hand_MovementExponent, Math.SinusoidShape.AccelAndDecel);

                Vector2 vHandCurrent = Vector2.Lerp(vHandStart, vHandEnd, fProgress);
                Vector2 vCardCurrent = Vector2.Lerp(vCardStart, vCardEnd, fProgress);

                m_pHandPointSprite.SetPositionXY(vHandCurrent);
                m_pHandPressSprite.SetPositionXY(vHandCurrent);
                // Only y is written for the ghost card, because the start and end positions differ
                // only in y.
                m_pGhostCard.ParentTransform.SetPositionY(vCardCurrent.y);

                yield return CoroutineCaches.NextFrame;
            }
            while (!pProg.Finished && m_bShowing);
        }

        void OnDown(tk2dUIItem pItem)
        {
        }
    }
}
