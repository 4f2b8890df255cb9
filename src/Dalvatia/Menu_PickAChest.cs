/*
 * Runs a pick-a-chest reward menu in which the player opens chests one at a time and can pay to
 * open more. Create builds one chest view per configured position. Each chest gets either the
 * rewards saved by BoardGamePresentation, when a session is being resumed, or three freshly
 * shuffled reward collections. Create then rebuilds any progress the saved board state records.
 * Update drives a per-frame state machine from m_eState and m_fTimeInState, where SetState resets
 * the timer so each state can run setup on its first frame. Chest presses, fader taps, purchase
 * clicks and doober notifications move the machine between states, and each step is reported to
 * BoardGamePresentation so a reopened menu can resume. Subclasses supply the resource store and
 * the post-doober delay.
 */
using System;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using UnityEngine;

/****************************************************************
 * The TK2D Pick A Chest menu.
 ****************************************************************/
namespace Dalvatia
{
   public abstract class Menu_PickAChest : Menu_Base
   {
      /******************************
       * Constructor.
       ******************************/
      public Menu_PickAChest()
      {
         // Registers this instance for the static Get accessor; the finalizer clears it only if no
         // newer instance has replaced it.
         m_pInstance = this;
      }

      /******************************
       * Create.
       ******************************/
      public virtual void Create()
      {
         // Every later step reads m_pConfig, so it is loaded before anything else is built.
         m_pConfig = JSONData.Get.Menus.PickAChest;

         // Everything created between this push and the matching pop at the end of the block goes
         // on the pushed render layer.
         MTLTK2D.Get.PushRenderLayer(10);
         Create("Menu Pick A Chest", SpriteDepths.Get.Menu_PickAChest_MinDepth, SpriteDepths.Get.Menu_PickAChest_TouchInterceptor, m_pConfig.MenuConfig);

            SetText(TextType.Title.ToString(), m_pConfig.TextConfig_Title, m_pConfig.TextKey_Title.LocalizeKey());

            int iNumChests = m_pConfig.PosArray_Chests.Length;

            // Resets per-session state, because the same object can be created again; an index of
            // -1 means no chest has been chosen yet.
            SetState(State.WaitingForChestClick);
            m_set_iRewardsReceived.Clear();
            m_iCurrentChestIndex = -1;

            //  If we're mid pick a chest...
            if (BoardGamePresentation.Get.IsInPickAChest())
            {
                // Resuming: the rewards are copied from the saved state so each chest index gets
                // the same reward it had before.
                BoardGamePresentation.PickAChestState pPickAChestState = BoardGamePresentation.Get.GetPickAChestState();
                m_lst_pRewards = new List<ResourceCollection>(pPickAChestState.Rewards);
            }
            else  //  Not mid pick a chest, so create the shuffled array of 3 rewards to assign to the chests and notify board gameplay that it's begun.
            {
                // Fresh session: the field list is cleared of any previous session's rewards
                // before the three collections are added and shuffled.
                m_lst_pRewards.Clear();
                m_lst_pRewards.Add(EconomyManager.Get.GetResourceCollection("DiceRoll_PickAChest_Bad", null, false, false));
                m_lst_pRewards.Add(EconomyManager.Get.GetResourceCollection("DiceRoll_PickAChest_Fair", null, false, false));
                m_lst_pRewards.Add(EconomyManager.Get.GetResourceCollection("DiceRoll_PickAChest_Good", null, false, false));
                m_lst_pRewards.Shuffle();
            }

            // Chest ii receives m_lst_pRewards[ii], so there must be at least as many rewards as
            // chest positions. The index ii is what the chest passes back to OnChestDown.
            for (int ii = 0; ii < iNumChests; ++ii)
            {
                ResourceCollection pResourceCollection = m_lst_pRewards[ii];
                View_DiceRollChest pChest = new View_DiceRollChest(PositionParent, (int)LocalSpriteDepth.View_DiceRollChest_Min, ii, pResourceCollection, OnChestDown);
                pChest.EnableClick();
                m_lst_pChests.Add(pChest);
            }
         MTLTK2D.Get.PopRenderLayer();

         // Rebuilds progress from the saved board state. ChestIndices[0], [1] and [2] hold the
         // chests chosen first, second and third. Already-collected chests are restored without
         // animation, and a chest that was chosen but not yet opened replays its opening.
         if (BoardGamePresentation.Get.IsInPickAChest())
         {
            BoardGamePresentation.State eBoardGamePresentationState = BoardGamePresentation.Get.GetState();
            BoardGamePresentation.PickAChestState pPickAChestState = BoardGamePresentation.Get.GetPickAChestState();
            // Nothing chosen yet, so every chest stays clickable in WaitingForChestClick.
            if (eBoardGamePresentationState == BoardGamePresentation.State.PickAChest_MIN)
            {
            }
            else if (eBoardGamePresentationState == BoardGamePresentation.State.PickAChest_FirstChoice_Selected)
            {
               // The first choice was made but not yet shown, so the opening animation runs again
               // on that chest.
               DisableAllChests();
               m_iCurrentChestIndex = pPickAChestState.ChestIndices[0];
               SetState(State.OpeningChest);
            }
            else if (eBoardGamePresentationState == BoardGamePresentation.State.PickAChest_FirstChoice_RewardApplied)
            {
               // The first reward was already applied, so the menu goes straight to offering Close
               // and the paid extra chest.
               DisableAllChests();
               RestoreChestToCollectedState(pPickAChestState.ChestIndices[0]);
               SetState(State.PresentCloseButtonAndPurchaseButton);
            }
            else if (eBoardGamePresentationState == BoardGamePresentation.State.PickAChest_SecondChoice_Ready)
            {
               // An extra chest was bought after the first, so the collected chest is removed and
               // the others stay clickable.
               RestoreChestToCollectedState(pPickAChestState.ChestIndices[0]);
            }
            else if (eBoardGamePresentationState == BoardGamePresentation.State.PickAChest_SecondChoice_Selected)
            {
               // The collected chest is restored first, then all clicks are disabled and the
               // second chosen chest reopens.
               RestoreChestToCollectedState(pPickAChestState.ChestIndices[0]);
               DisableAllChests();
               m_iCurrentChestIndex = pPickAChestState.ChestIndices[1];
               SetState(State.OpeningChest);
            }
            else if (eBoardGamePresentationState == BoardGamePresentation.State.PickAChest_SecondChoice_RewardApplied)
            {
               // Two rewards are applied, so both chests are restored and the Close and purchase
               // buttons are shown again.
               DisableAllChests();
               RestoreChestToCollectedState(pPickAChestState.ChestIndices[0]);
               RestoreChestToCollectedState(pPickAChestState.ChestIndices[1]);
               SetState(State.PresentCloseButtonAndPurchaseButton);
            }
            else if (eBoardGamePresentationState == BoardGamePresentation.State.PickAChest_ThirdChoice_Ready)
            {
               // Two chests are collected and a third purchase was made, so only the remaining
               // chest stays clickable.
               RestoreChestToCollectedState(pPickAChestState.ChestIndices[0]);
               RestoreChestToCollectedState(pPickAChestState.ChestIndices[1]);
            }
            else if (eBoardGamePresentationState == BoardGamePresentation.State.PickAChest_ThirdChoice_Selected)
            {
               // Both collected chests are restored, then the third choice replays its opening
               // with all clicks disabled.
               RestoreChestToCollectedState(pPickAChestState.ChestIndices[0]);
               RestoreChestToCollectedState(pPickAChestState.ChestIndices[1]);
               DisableAllChests();
               m_iCurrentChestIndex = pPickAChestState.ChestIndices[2];
               SetState(State.OpeningChest);
            }
            else if (eBoardGamePresentationState == BoardGamePresentation.State.PickAChest_ThirdChoice_RewardApplied)
            {
            }
         }
         else
         {
            // A fresh session hands the shuffled rewards to the board layer so that a later resume
            // can rebuild the same chest contents.
            BoardGamePresentation.Get.Notify_PickAChest_Began(m_lst_pRewards);
         }
      }

      /******************************
       * ShouldCloseWhenWorldClicked.
       ******************************/
      public override bool ShouldCloseWhenWorldClicked()
      {
         // Tapping outside the menu never closes it; the menu closes only through the Close button
         // or after every chest is collected.
         return false;
      }

      /******************************
       * Destroy.
       ******************************/
      public override void Destroy()
      {
         // Tears down everything this menu may own at any point in the flow. That includes the
         // floating "IAP Disabled" texts raised by OnClick_Purchase, the reward visuals, the
         // fader, the purchase button and the chests, and it happens before the base menu cleanup.
         StopAllTrackedCoroutines();

         //  Destroy the weird "IAP Disabled" messages.
         FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
         FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);

         RALREVANEngine.SafeDestroyAndClear(m_lst_pResources);
         MTLTK2D.SafeDestroy(ref m_pButton_MenuFader);
         RALREVANEngine.SafeDestroy(ref m_pButtonWithCost);
         RALREVANEngine.SafeDestroyAndClear(m_lst_pChests);

         base.Destroy();
      }

      /******************************
       * Update.
       ******************************/
      public override void Update(float fDeltaTime)
      {
         base.Update(fDeltaTime);

         if (Showing)
         {
            // SetState zeroes the timer, so a zero value marks the first Update in a new state,
            // where one-time setup runs.
            bool bFirstFrameInState = (m_fTimeInState == 0);

            // Time only advances while the menu is showing, so hidden time does not count toward
            // any animation.
            m_fTimeInState += fDeltaTime;

            if (m_eState == State.OpeningChest)
            {
               if (bFirstFrameInState)
               {
                  // The opened chest moves from its normal 30 to 34 depth range into the 25 to 29
                  // front range so it draws over the other chests.
                  m_lst_pChests[m_iCurrentChestIndex].SetLocalMinDepth((int)LocalSpriteDepth.View_DiceRollChest_Front_Min);
                  m_lst_pChests[m_iCurrentChestIndex].OpenChest();
               }

               //  Check for opening finished here instead of in ChestChangedState() because IAP mode will launch IAP, triggering pause-induced change states.
               if (m_lst_pChests[m_iCurrentChestIndex].IsFinishedOpening())
               {
                  // Reached only when the chest view reports its opening animation finished.
                  SetState(State.MovingRewardsOutOfChest);
               }
            }
            else if (m_eState == State.MovingRewardsOutOfChest)
            {
               if (bFirstFrameInState)
               {
                  // The menu takes over the chest's reward visuals, reparents them to the menu,
                  // and animates and later destroys them. m_vStartPos_Reward ends as the last
                  // visual's local position, which serves as the shared start point.
                  m_lst_pChests[m_iCurrentChestIndex].RelinquishRewardVisuals(out m_lst_pResources);
                  MTLTK2D.Get.PushRenderLayer(10);
                  foreach (UIResourceCostList pResourceCostList in m_lst_pResources)
                  {
                     pResourceCostList.ParentObject.transform.SetParent(PositionParent.transform);
                     pResourceCostList.ParentObject.transform.SetLocalDepth(-2);
                     m_vStartPos_Reward = pResourceCostList.ParentObject.transform.GetLocalPositionXY();
                  }

                  //  Create a black rectangle with alpha at 0, cover the whole screen and intercept raycasts so the reward can't be
                  //  clicked prematurely.
                  m_pButton_MenuFader = TK2DFactory.Get.CreateButton(null, "WhiteSquare_MiddleCenter", "WhiteSquare_MiddleCenter", null, null,
                     (int)LocalSpriteDepth.MenuFader, null, null, null, null, OnClick_MenuFader, PositionParent.transform, false);
                  m_pButton_MenuFader.SetPositionXY(m_pConfig.Pos_MenuFader.V2);
                  m_pButton_MenuFader.SetScaleForSize(RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen.V2);
                  m_pButton_MenuFader.SetColor(new Color(0, 0, 0, 0));
                  // The fader starts invisible and without a collider, so taps pass through until
                  // the reward is shown.
                  m_pButton_MenuFader.DisableCollider();
                  MTLTK2D.Get.PopRenderLayer();
               }

               float fTimeToMove = m_pConfig.Time_MoveRewardToCenter;
               // fT is the 0 to 1 progress of the move. Clamp01 makes it exactly 1 once the
               // configured time has passed.
               float fT = Mathf.Clamp01(m_fTimeInState / fTimeToMove);
               int iAmount = m_lst_pResources.Count;
               for (int ii = 0; ii < iAmount; ++ii)
               {
                  UIResourceCostList pResourceCostList = m_lst_pResources[ii];
                  // fDirection spreads the rewards evenly around the center. With 3 rewards it
                  // gives -1, 0 and 1, and with 2 it gives -0.5 and 0.5, each multiplied by
                  // Spacing_Rewards and added to the offset and start.
                  float fDirection = ii - 0.5f * (iAmount - 1);
                  Vector2 vEndPos_Object = m_pConfig.Offset_RewardCenter.V2 + fDirection * m_pConfig.Spacing_Rewards.V2 + m_vStartPos_Reward;
                  Vector2 vInterpolatedPosition = RALREVAN.Util.Math.GetInterpolatedVectorPosition(m_vStartPos_Reward, vEndPos_Object, fT, true);
                  pResourceCostList.ParentObject.transform.SetPositionXY(vInterpolatedPosition);
               }

               // The fader darkens linearly with the same progress, reaching MaxAlpha_MenuFader
               // when the rewards arrive.
               float fAlpha = m_pConfig.MaxAlpha_MenuFader * fT;
               m_pButton_MenuFader.SetColor(new Color(0, 0, 0, fAlpha));

               //  If we're finishing up, transition to the next state.
               if (fT == 1)
               {
                  SetState(State.WaitingForRewardTap);
               }
            }
            else if (m_eState == State.WaitingForRewardTap)
            {
               //  When tapped...
               if (bFirstFrameInState)
               {
                  // On the first frame, the board layer is told the reward was received. One
                  // doober is then spawned per reward visual at that visual's final position,
                  // converted by adding the menu's local position. Each doober uses the first
                  // resource code in its cost list and that code's count from the chosen chest's
                  // reward.
                  BoardGamePresentation.Get.Notify_PickAChest_ReceivedReward(m_iCurrentChestIndex);

                  //  Execute the doober outro.
                  m_lst_pDoobers = new List<ResourceDoober>();
                  // The menu stays in this state until the fader is tapped; OnClick_MenuFader is
                  // what moves it on to WaitingForRewardDooberToFinish.
                  int iAmount = m_lst_pResources.Count;
                  for (int ii = 0; ii < iAmount; ++ii)
                  {
                     UIResourceCostList pResourceCostList = m_lst_pResources[ii];
                     float fDirection = ii - 0.5f * (iAmount - 1);
                     Vector2 vEndPos_Object = m_pConfig.Offset_RewardCenter.V2 + fDirection * m_pConfig.Spacing_Rewards.V2 + m_vStartPos_Reward;
                     ResourceDoober pResourceDoober = ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(vEndPos_Object +
                        PositionParent.transform.GetLocalPositionXY(), pResourceCostList.ResourceCostList[0].ResourceCode, 
                        m_lst_pRewards[m_iCurrentChestIndex].GetResourceCount(pResourceCostList.ResourceCostList[0].ResourceCode), "PickAChestReward");
                     m_lst_pDoobers.Add(pResourceDoober);
                  }

                  //  Regardless of the doober work-in-progress, destroy the reward visual objects.  In addition, per the GDD, allow the 
                  //  player to click to jump the doobers to the destination.
                  RALREVANEngine.SafeDestroyAndClear(m_lst_pResources);
                  // The fader now takes clicks, so a tap anywhere reaches OnClick_MenuFader.
                  m_pButton_MenuFader.EnableCollider();

                  // Marks the chest as collected. This count decides whether chests remain, and
                  // the set decides which chests are re-enabled later.
                  m_set_iRewardsReceived.Add(m_iCurrentChestIndex);
               }
            }
            else if (m_eState == State.WaitingForRewardDooberToFinish)
            {
               // The list becomes null only when Notify_DooberDestroyed removes its last doober.
               if (m_lst_pDoobers == null)
               {
                  SetState(State.DelayAfterDoober);
               }
            }
            else if (m_eState == State.DelayAfterDoober)
            {
               // The subclass decides how long to wait after the doobers finish.
               if (IsPostDooberDelayComplete())
               {
                  SetState(State.FadingOutMenuFader);
               }
            }
            else if (m_eState == State.FadingOutMenuFader)
            {
               float fTimeToFadeOut = m_pConfig.Time_FadeOutMenuFader;
               float fT = Mathf.Clamp01(m_fTimeInState / fTimeToFadeOut);
               // The fader fades from MaxAlpha_MenuFader back to 0 over Time_FadeOutMenuFader.
               float fAlpha = m_pConfig.MaxAlpha_MenuFader * (1 - fT);
               m_pButton_MenuFader.SetAlpha(fAlpha);

               //  If we're finishing up, transition to the next state.
               if (fT == 1)
               {
                  // Once the fade ends, the fader is destroyed. For example, with 1 of 3 chests
                  // collected the opened chest scales out and buttons appear; with 3 of 3 the menu
                  // closes.
                  MTLTK2D.SafeDestroy(ref m_pButton_MenuFader);
                  //  If there's still chests left to acquire...
                  if (m_set_iRewardsReceived.Count < m_lst_pChests.Count)
                  {
                     SetState(State.ScaleOutChest);
                  }
                  else
                  {
                     SetState(State.ClosingMenu);
                     Close();
                  }
               }
            }
            else if (m_eState == State.ScaleOutChest)
            {
               if (bFirstFrameInState)
               {
                  // The opened chest uses the normal scale-out here, while
                  // RestoreChestToCollectedState passes true for the fast one.
                  m_lst_pChests[m_iCurrentChestIndex].StartScaleOut();
               }

               if (m_lst_pChests[m_iCurrentChestIndex].IsFinishedScalingOut())
               {
                  SetState(State.PresentCloseButtonAndPurchaseButton);
               }
            }
            else if (m_eState == State.PresentCloseButtonAndPurchaseButton)
            {
               if (bFirstFrameInState)
               {
                  // Buttons are built on the first frame with colliders off, so they cannot be
                  // pressed while still scaling in.
                  MTLTK2D.Get.PushRenderLayer(10);
                  Button pButton = CreateButton("Close", m_pConfig.ButtonConfig_Close, OnClick_CloseButton);
                  pButton.DisableCollider();
                  if (m_set_iRewardsReceived.Count < m_lst_pChests.Count)
                  {
                     Dictionary<string, object> lstSubstitutions = new Dictionary<string, object>();
                     // OPEN_NUMBER is the number of the next open. After one chest it is 2, which
                     // lets the economy data price each extra open separately.
                     lstSubstitutions.Add("OPEN_NUMBER", m_set_iRewardsReceived.Count + 1);
                     m_pOpenAgainCost = EconomyManager.Get.GetResourceCollection("DiceRoll_PickAChest_OpenAgain", lstSubstitutions, true, false);
                     m_pButtonWithCost = new UIButtonWithCost(PositionParent, (int)LocalSpriteDepth.ButtonWithCost_Min, m_pConfig.ButtonWithCostConfig, m_pOpenAgainCost,
                        "Pick A Chest Additional Chest Cost Icon", OnClick_Purchase, Get);
                     m_pButtonWithCost.DisableCollider();
                     SetText(TextType.OpenAgain.ToString(), m_pConfig.TextConfig_OpenAgain, m_pConfig.TextKey_OpenAgain.LocalizeKey());
                  }
                  MTLTK2D.Get.PopRenderLayer();
               }
               float fTimeToScaleIn = m_pConfig.Time_ScaleInButtons;
               float fT = Mathf.Clamp01(m_fTimeInState / fTimeToScaleIn);
               // The configured curve maps progress to scale, so the curve's shape, not fT itself,
               // sets how the buttons grow.
               float fScale = InspectorTuning.Get.GetCurve(m_pConfig.Curve_ScaleInButtons).Evaluate(fT);

               Button pCloseButton = GetButton("Close");
               pCloseButton.SetScaleXY(fScale);

               // m_pButtonWithCost is null when every chest is collected, in which case only Close
               // is shown and scaled.
               if (m_pButtonWithCost != null)
               {
                  m_pButtonWithCost.SetScaleXY(fScale);
                  GetText(TextType.OpenAgain.ToString()).SetScaleXY(fScale);
               }

               if (fT == 1)
               {
                  pCloseButton.EnableCollider();
                  if (m_pButtonWithCost != null)
                  {
                     m_pButtonWithCost.EnableCollider();
                  }
                  // The state is set directly, so the timer is not reset. No Update branch handles
                  // WaitingForCloseOrPurchase, so the menu idles until Close or purchase is
                  // clicked.
                  m_eState = State.WaitingForCloseOrPurchase;
               }
            }
            else if (m_eState == State.RemoveCloseButtonAndPurchaseButton)
            {
               // Mirrors the scale-in, using the scale-out time and curve after a successful
               // purchase.
               float fTimeToScaleOut = m_pConfig.Time_ScaleOutButtons;
               float fT = Mathf.Clamp01(m_fTimeInState / fTimeToScaleOut);
               float fScale = InspectorTuning.Get.GetCurve(m_pConfig.Curve_ScaleOutButtons).Evaluate(fT);

               Button pCloseButton = GetButton("Close");
               pCloseButton.SetScaleXY(fScale);

               if (m_pButtonWithCost != null)
               {
                  m_pButtonWithCost.SetScaleXY(fScale);
                  GetText(TextType.OpenAgain.ToString()).SetScaleXY(fScale);
               }

               if (fT == 1)
               {
                  // After the buttons are removed, only chests whose index is not in
                  // m_set_iRewardsReceived are made clickable again.
                  DestroyButton("Close");
                  RALREVANEngine.SafeDestroy(ref m_pButtonWithCost);
                  ClearText(TextType.OpenAgain.ToString());
                  //  And allow selection of the other chests that haven't yet been opened.
                  int iAmount = m_lst_pChests.Count;
                  for (int ii = 0; ii < iAmount; ++ii)
                  {
                     if (!m_set_iRewardsReceived.Contains(ii))
                     {
                        m_lst_pChests[ii].EnableClick();
                     }
                  }
                  // Returns to waiting, so the next OnChestDown starts another opening.
                  m_eState = State.WaitingForChestClick;
               }
            }
         }
      }

      /// <summary>
      /// Removes one finished doober. When the last one goes, the list is set to null, which
      /// WaitingForRewardDooberToFinish watches for. Calls made while the list is null are ignored.
      /// </summary>
      public void Notify_DooberDestroyed(ResourceDoober pDoober)
      {
         if (m_lst_pDoobers != null)
         {
            m_lst_pDoobers.Remove(pDoober);
            if (m_lst_pDoobers.Count == 0)
            {
               m_lst_pDoobers = null;
            }
         }
      }

      /******************************
      * Notify_DeviceOrientationChanged.
      ******************************/
      public override void Notify_DeviceOrientationChanged()
      {
         base.Notify_DeviceOrientationChanged();

         // After a rotation, the fader is refitted to the full screen. While waiting for the
         // reward tap, the reward visuals and the doobers' flight start points are placed again at
         // the centered positions used in Update.
         if (Showing)
         {
            if (m_pButton_MenuFader != null)
            {
               m_pButton_MenuFader.SetPositionXY(m_pConfig.Pos_MenuFader.V2);
               m_pButton_MenuFader.SetScaleForSize(RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen.V2);
            }

            if (m_eState == State.WaitingForRewardTap)
            {
               //  Reward graphics.
               int iAmount = m_lst_pResources.Count;
               for (int ii = 0; ii < iAmount; ++ii)
               {
                  UIResourceCostList pResourceCostList = m_lst_pResources[ii];
                  float fDirection = ii - 0.5f * (iAmount - 1);
                  Vector2 vEndPos_Object = m_pConfig.Offset_RewardCenter.V2 + fDirection * m_pConfig.Spacing_Rewards.V2 + m_vStartPos_Reward;
                  pResourceCostList.ParentObject.transform.SetPositionXY(vEndPos_Object);
               }

               //  Adjust the destinations of the dooberized items.
               int iNumDoobers = m_lst_pDoobers.Count;
               for (int ii = 0; ii < iNumDoobers; ++ii)
               {
                  ResourceDoober pResourceDoober = m_lst_pDoobers[ii];
                  float fDirection = ii - 0.5f * (iNumDoobers - 1);
                  Vector2 vEndPos_Object = m_pConfig.Offset_RewardCenter.V2 + fDirection * m_pConfig.Spacing_Rewards.V2 + m_vStartPos_Reward;
                  pResourceDoober.SetFlyingLocation_Start(vEndPos_Object + this.PositionParent.transform.GetLocalPositionXY());
               }
            }
         }
      }

      /******************************
       * OnClick_CloseButton.  Close button clicked.
       ******************************/
      void OnClick_CloseButton(tk2dUIItem pItem)
      {
         // Closing does not collect any remaining chests.
         Close();
      }

      /******************************
       * OnClick_Purchase.  Used the purchase button that lets the player collect more chests.
       ******************************/
      void OnClick_Purchase(tk2dUIItem pItem)
      {
         // An affordable cost notifies the board layer, applies the transaction and then scales
         // the buttons away.
         if (ResourceManager.Get.CanAffordTransaction(m_pOpenAgainCost))
         {
            BoardGamePresentation.Get.Notify_PickAChest_AdditionalChestPurchased();
            ResourceManager.Get.ApplyTransaction(m_pOpenAgainCost);
            SetState(State.RemoveCloseButtonAndPurchaseButton);
         }
         else if (FeaturesManager.Get.IsFeatureEnabled("IAP"))
         {
            // Without enough resources, and with the IAP feature enabled, the subclass decides how
            // to show the store for the cost.
            ShowResourceStore(m_pOpenAgainCost);
         }
         else
         {
            // With IAP disabled, two floating messages are anchored to the purchase button. The
            // detail message receives the first resource code of the cost, and both are destroyed
            // again in Destroy.
            JSON_IAP_Base pIAP_Config = RALREVAN.JSONData.Get.IAP_Base;
            FloatingTextPresentationManager.Get.PresentText(pIAP_Config.IAPDisabled_FloatTextKey, pIAP_Config.IAPDisabled_NoResourceMessage.LocalizeKey(), pIAP_Config.IAPDisabled_FloatTextKey, m_pButtonWithCost.ButtonObject.transform.gameObject, 10);
            FloatingTextPresentationManager.Get.PresentText(pIAP_Config.IAPDisabled_ResourceDetail_FloatTextKey, pIAP_Config.IAPDisabled_ResourceDetailMessage.LocalizeKey(), pIAP_Config.IAPDisabled_ResourceDetail_FloatTextKey, m_pButtonWithCost.ButtonObject.transform.gameObject, 0, new List<string>(m_pOpenAgainCost.GetResourceCodes())[0]);
         }
      }

      /******************************
       * OnClick_MenuFader.  User tapped the menu fader to jump doobers to their destination.
       ******************************/
      void OnClick_MenuFader(tk2dUIItem pItem)
      {
         // Speeds every live doober to its destination, then waits for all of them to report
         // destruction.
         foreach (ResourceDoober pDoober in m_lst_pDoobers)
         {
            pDoober.ExpeditePostEjectSettleDelay();
         }
         m_eState = State.WaitingForRewardDooberToFinish;
         // Disabling the collider stops a second tap from expediting again or changing state
         // twice.
         m_pButton_MenuFader.DisableCollider();
      }

      /******************************
       * OnChestDown.  Received when one of the chests is pressed.
       ******************************/
      void OnChestDown(int iIndex)
      {
         // The pressed index is always recorded and the other chests stop taking clicks. The
         // opening only starts from WaitingForChestClick, while the sound plays on every press.
         m_iCurrentChestIndex = iIndex;

         int iAmount = m_lst_pChests.Count;
         for (int ii = 0; ii < iAmount; ++ii)
         {
            if (ii != m_iCurrentChestIndex)
            {
               m_lst_pChests[ii].DisableClick();
            }
         }

         if (m_eState == State.WaitingForChestClick)
         {
            m_lst_pChests[iIndex].DisableClick();
            SetState(State.OpeningChest);
            BoardGamePresentation.Get.Notify_PickAChest_StartedOpen(m_iCurrentChestIndex);
         }

         AudioManager.Get.PlayAudio(AudioClipContexts.Get.GeneralReward);
      }

      /******************************
       * SetState.  Sets the state.
       ******************************/
      void SetState(State eState)
      {
         // Zeroing the timer makes the next Update treat this as the first frame in the new state.
         m_eState = eState;
         m_fTimeInState = 0;
      }

      /******************************
       * DisableAllChests.  Disables click on all chests.
       ******************************/
      void DisableAllChests()
      {
         // Used when resuming so that no chest can start a second opening while one is in
         // progress.
         foreach (View_DiceRollChest pChest in m_lst_pChests)
         {
            pChest.DisableClick();
         }
      }

      /******************************
       * RestoreChestToCollectedState.  Disables click on the indicated chest and performs a fast scale-out.
       ******************************/
      void RestoreChestToCollectedState(int iChestIndex)
      {
         // Used only when resuming, for a chest whose reward was already delivered. It fast
         // scale-outs the chest, destroys its reward visuals without animation and marks it
         // collected so it is not re-enabled.
         m_lst_pChests[iChestIndex].DisableClick();
         m_lst_pChests[iChestIndex].StartScaleOut(true);
         List<UIResourceCostList> lst_pUIResourceCostLists;
         m_lst_pChests[iChestIndex].RelinquishRewardVisuals(out lst_pUIResourceCostLists);
         RALREVANEngine.SafeDestroyAndClear(lst_pUIResourceCostLists);
         m_set_iRewardsReceived.Add(iChestIndex);
      }

      /******************************
       * LocalSpriteDepth.
       ******************************/
      public enum LocalSpriteDepth
      {
         /// <summary>
         /// Menu-local sprite depths, where ranges give each sub-view a block of values. For
         /// example, chests use 30 to 34 and switch to 25 to 29 while opening. LAST equals 42.
         /// </summary>
         UNSPECIFIED = -1,
         Scroller_Min = 0,
         Scroller_Max = 12,
         ButtonWithCost_Min = 13,
         ButtonWithCost_Max = 21,
         RewardText = 22,
         RewardIcon = 23,
         MenuFader = 24,
         View_DiceRollChest_Front_Min = 25,
         View_DiceRollChest_Front_Max = 29,
         View_DiceRollChest_Min = 30,
         View_DiceRollChest_Max = 34,
         ButtonDecal = 35,
         Button = 36,
         Text = 37,
         Text_Outline = 38,
         Rectangle_Front = 39,
         Rectangle_Mid = 40,
         Rectangle_Back = 41,
         Background = 42,
         COUNT = 43,

         LAST = COUNT - 1,
      }
      /// <summary>
      /// Maps the base menu's depth names to this menu's values; any name not listed resolves to 0.
      /// </summary>
      public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
      {
         switch (eLocalSpriteDepth)
         {
            case Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
            case Menu_Base.LocalSpriteDepth.ButtonDecal: return (int)LocalSpriteDepth.ButtonDecal;
            case Menu_Base.LocalSpriteDepth.Button: return (int)LocalSpriteDepth.Button;
            case Menu_Base.LocalSpriteDepth.Text: return (int)LocalSpriteDepth.Text;
            case Menu_Base.LocalSpriteDepth.Text_Outline: return (int)LocalSpriteDepth.Text_Outline;
            case Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
            case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return (int)LocalSpriteDepth.Rectangle_Mid;
            case Menu_Base.LocalSpriteDepth.Rectangle_Back: return (int)LocalSpriteDepth.Rectangle_Back;
            case Menu_Base.LocalSpriteDepth.Background: return (int)LocalSpriteDepth.Background;
            default: return 0;
         }
      }

      /******************************
       * State.
       ******************************/
      enum State
      {
         /// <summary>
         /// WaitingForCloseOrPurchase has no Update branch, and ClosingMenu is set just before
         /// Close.
         /// </summary>
         WaitingForChestClick = 0,
         OpeningChest,
         MovingRewardsOutOfChest,
         WaitingForRewardTap,
         WaitingForRewardDooberToFinish,
         DelayAfterDoober,
         FadingOutMenuFader,
         ScaleOutChest,
         PresentCloseButtonAndPurchaseButton,
         WaitingForCloseOrPurchase,
         RemoveCloseButtonAndPurchaseButton,
         ClosingMenu,
      }

      /******************************
       * TextType.
       ******************************/
      enum TextType
      {
         /// <summary>
         /// Names are passed through ToString as keys for SetText, GetText and ClearText.
         /// </summary>
         Title = 0,
         OpenAgain,
      }

      /// <summary>
      /// Returns the most recently constructed instance.
      /// </summary>
      public static Menu_PickAChest Get { get { return m_pInstance; } }
      ~Menu_PickAChest() { if (ReferenceEquals(m_pInstance, this)) m_pInstance = null; }
      static Menu_PickAChest m_pInstance = null;
      State m_eState = State.WaitingForChestClick;
      float m_fTimeInState = 0;
      /// <summary>
      /// Indexes both m_lst_pChests and m_lst_pRewards; Create sets it to -1 until a chest is
      /// chosen.
      /// </summary>
      int m_iCurrentChestIndex = 0;
      List<View_DiceRollChest> m_lst_pChests = new List<View_DiceRollChest>();
      UIButtonWithCost m_pButtonWithCost = null;
      Vector2 m_vStartPos_Reward = Vector2.zero;
      /// <summary>
      /// Indices of chests whose reward has been received or restored.
      /// </summary>
      HashSet<int> m_set_iRewardsReceived = new HashSet<int>();
      /// <summary>
      /// Reward per chest, where list index equals chest index.
      /// </summary>
      List<ResourceCollection> m_lst_pRewards = new List<ResourceCollection>();
      ResourceCollection m_pOpenAgainCost = null;
      Button m_pButton_MenuFader = null;
      protected abstract void ShowResourceStore(ResourceCollection pOpenAgainCost);
      /// <summary>
      /// Doobers still flying for the current reward; null means none remain.
      /// </summary>
      List<ResourceDoober> m_lst_pDoobers = null;
      protected abstract bool IsPostDooberDelayComplete();
      JSON_Menus.JSON_PickAChest m_pConfig = null;
      /// <summary>
      /// Reward visuals taken from the opened chest while they move to the center.
      /// </summary>
      List<UIResourceCostList> m_lst_pResources = null;
   }
}
