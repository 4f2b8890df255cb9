/*
 * Builds and runs the on-screen view of one slot in an action queue: a clickable button whose
 * sprites, cost buttons and texts depend on whether the slot is empty, previewing an action,
 * holding an action, or lies beyond the queue's current size and can be bought. The constructor
 * only stores layout inputs, and nothing is built until Refresh, which tears everything down with
 * Destroy and rebuilds it through CreateApplicableComponents. Update must be called each frame to
 * rewrite the timer text, track the hurry cost and animate the hurry and preview pulses. Clicks
 * are checked against the live queue and then forwarded to the owning UIQueueSlotList to complete,
 * hurry or purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using RALREVAN.TK2D;

using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class UIQueueSlot : View
    {
        /// <summary>
        /// Chosen by DetermineSlotType on every rebuild, and it drives which button sprite and
        /// child objects are made. Empty is the default value, so before the first Refresh IsEmpty
        /// is true and IsFull is false.
        /// </summary>
        protected enum SlotType
        {
            Empty,
            Empty_Previewing,
            Full_Hurryable,
            Full_Unhurryable,
            Expandable,
        }

        /// <summary>
        /// Depth slots for the parts of one queue slot. Parts parented to the button pass their
        /// value minus Button (27), giving an offset from the button's depth: Text (5) becomes -22.
        /// Hurry cost-button parts may use 7 to 15 and expand cost-button parts 16 to 24, so the
        /// explicit numbers must be kept in step if entries are added.
        /// </summary>
        public enum LocalSpriteDepth
        {
            Amount = 0,
            Amount_Background,
            Timer,
            TimerOutline,
            TimerBackground,
            Text,
            TextBackground,
            ButtonWithCost_Hurry_Min, //note: this is a range
            ButtonWithCost_Hurry_Max = 15, //so be sure to update these values accordingly.
            ButtonWithCost_Expand_Min = 16, //Same note.
            ButtonWithCost_Expand_Max = 24, //Same note.
            QueueSlotContents = 25,
            QueueSlotBackground_Preview,
            Button = 27, //SHOULD BE LAST
            COUNT,
            LAST = Button,
        }

        /// <summary>
        /// Transform supplied by the list; every rebuild creates a new root object under it.
        /// </summary>
        Transform m_pParentParentTransform;
        /// <summary>
        /// Root of everything this slot builds; it is recreated on each Refresh and is null until
        /// the first one.
        /// </summary>
        GameObject m_pParentObject; //< parent transform
        Button m_pButton; //< b
        tk2dSprite m_pSprite_QueueSlotContents; //< c
        tk2dSprite m_pSprite_QueueSlotContents_Preview; //< c
        tk2dSprite m_pSprite_QueueSlotBackground_Preview; //< c
        UIButtonWithCost m_pButtonWithCost_Hurry; //< bwc
        UIButtonWithCost m_pButtonWithCost_Expand; //< bwc
        /// <summary>
        /// Phase fed to Mathf.Sin for the hurry-button scale pulse; it is reset to zero at the end
        /// of each rebuild.
        /// </summary>
        float m_fSinInput_HurryPulse;
        tk2dSprite m_pSprite_CrossOut; //< opt           
        RALREVANText m_pText_FreeToRush; //< opt
        RALREVANText m_pText_Timer; //< opt
        tk2dSlicedSprite m_pSprite_TimerBackground; //< opt
        RALREVANText m_pText_Amount; //< opt

        int m_iQueueIndex;
        /// <summary>
        /// Layout position, which can differ from the queue index; placement and GetSize read it,
        /// while sprite and hurry choices read m_iQueueIndex.
        /// </summary>
        int m_iPositionIndex; //< used for layout sorting only
        SlotType m_eSlotType;
        int m_iGlobalDepth_Min;

        UIQueueSlotList m_pQueueSlotList;
        string m_strResourceIconContext;

        /// <summary>
        /// Action shown as a translucent ghost in an empty slot. It is only set or cleared through
        /// PreviewAction.
        /// </summary>
        IQueueableAction m_pPreviewAction;
        float m_fPreviewPulseTimer;

        /// <summary>
        /// Set once a ready action is left sitting in the queue instead of being removed, so Update
        /// rebuilds the slot a single time for that state.
        /// </summary>
        bool m_bReadyAndWaiting; //is true once the upgrade is ready but in the case where the action doesn't simply disappear on completion
        /// <summary>
        /// Last cost handed to the hurry button; Update compares against it so UpdateCost runs only
        /// when the price changes.
        /// </summary>
        ResourceCollection m_pHurryCost;
        bool m_bIsFreeToHurry;
        bool m_bIsFreeToExpand;

        /// <summary>
        /// Stores the list, indices, base depth, icon context and parent transform only; call
        /// Refresh to create the visible objects.
        /// </summary>
        public UIQueueSlot( UIQueueSlotList pQueueSlotList, int iQueueIndex, int iPositionIndex, int iGlobalDepth_Min, string strResourceIconContext, Transform pParentTransform )
        {
          m_bReadyAndWaiting = false;

          m_pQueueSlotList = pQueueSlotList;
          m_iQueueIndex = iQueueIndex;
          m_iPositionIndex = iPositionIndex;
          m_iGlobalDepth_Min = iGlobalDepth_Min;
          m_strResourceIconContext = strResourceIconContext;
          m_pParentParentTransform = pParentTransform;
        }

        public GameObject Parent
        {
            get { return m_pParentObject; }
        }

        public UIButtonWithCost HurryButton
        {
            get { return m_pButtonWithCost_Hurry; }
        }

        protected int QueueIndex
        {
            get { return m_iQueueIndex; }
        }

        protected int PositionIndex
        {
            get { return m_iPositionIndex; }
        }

        protected UIQueueSlotList QueueSlotList
        {
            get { return m_pQueueSlotList; }
        }

        /// <summary>
        /// Stops coroutines before the objects they may touch are destroyed, clears the floating
        /// texts this view can show under the IAP and tap-again contexts, and then destroys every
        /// child object before base.Destroy. Refresh relies on this to leave nothing behind before
        /// rebuilding.
        /// </summary>
        public override void Destroy()
        {
            StopAllTrackedCoroutines();

            FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
            FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);
            FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext);
            
            DestroyTimerDisplay();

            RALREVANEngine.SafeDestroy(ref m_pText_FreeToRush);

            MTLTK2D.SafeDestroy(ref m_pSprite_CrossOut);
            RALREVANEngine.SafeDestroy(ref m_pButtonWithCost_Hurry);
            RALREVANEngine.SafeDestroy(ref m_pButtonWithCost_Expand);
            RALREVANEngine.SafeDestroy(ref m_pText_Amount);
            RALREVANEngine.SafeDestroy(ref m_pText_Timer);
            MTLTK2D.SafeDestroy(ref m_pSprite_QueueSlotContents);
            MTLTK2D.SafeDestroy(ref m_pSprite_QueueSlotContents_Preview);
            MTLTK2D.SafeDestroy(ref m_pSprite_QueueSlotBackground_Preview);
            MTLTK2D.SafeDestroy(ref m_pButton);
            MTLTK2D.SafeDestroy(ref m_pParentObject);

            base.Destroy();
        }

        /// <summary>
        /// Rebuilds the slot from the current queue state. Preview sprites are not recreated here,
        /// so PreviewAction adds them after its own Refresh.
        /// </summary>
        public void Refresh()
        {
            Destroy();
            CreateApplicableComponents();
        }

        /// <summary>
        /// Per-frame work. Each block runs only if the matching object exists, so a slot type
        /// without a timer, hurry button or preview background skips that block.
        /// </summary>
        public void Update(float fDeltaTime)
        {
            if (m_pText_Timer != null)
            {
                string strTimerText = GetTimerText();
                m_pText_Timer.SetText(strTimerText);
            }

		      if( m_pButtonWithCost_Hurry != null )
		      {
			      ResourceCollection rcHurryCost = GetHurryCost();

                // GetHurryCost also refreshes m_bIsFreeToHurry through its out parameter, so the
                // free check below uses this frame's value. The cross-out decal and free text are
                // only made during a rebuild and do not follow a change here.
                if (!rcHurryCost.IsEqual(m_pHurryCost))
                {
                    m_pHurryCost = rcHurryCost;
				        m_pButtonWithCost_Hurry.UpdateCost(m_pHurryCost);
			      }

			      if (m_bIsFreeToHurry)
			      {
                    float fPulsePeriod = QueueSlotList.QueueConfig.Hurry_AnimationConfig.Time_Pulse;
                    Vector2 v2BaseScale = Vector2.one;
                    float scaleMax = QueueSlotList.QueueConfig.Hurry_AnimationConfig.Scale_Pulse;

                    //Every frame we update m_fSinInput, after this, scaledPulseTimer generally straddles 2PI.  It's no deal to scaleMath
                    //like Sin(fmodf(10, 2pi)) rather than Sin(10) in this case because we use it to do trig once per frame, and we are pretty 
                    //sure that float has enough percision to withstand running the app so long that there is a noticeable discrepency from 
                    //appropriately modding the parameter, and it really wouldn't make a difference anyway.
                    m_fSinInput_HurryPulse += fDeltaTime * Mathf.PI / fPulsePeriod;

                    // Maps the sine from [-1, 1] to [0, 1]. The phase grows by PI per Time_Pulse
                    // seconds, so the scale goes from 1 to Scale_Pulse in Time_Pulse and back in
                    // another; with Time_Pulse 0.5 a full cycle takes one second.
                    float lerpFactor = (Mathf.Sin(m_fSinInput_HurryPulse) + 1) / 2.0f;
                    Vector2 v2PulseToUse = RALREVAN.Util.Math.GetInterpolatedVectorPosition(v2BaseScale, new Vector2(scaleMax, scaleMax), lerpFactor, true);

                    m_pButtonWithCost_Hurry.ButtonObject.SetScaleXY(v2PulseToUse);
			      }
		      }

            if (m_pSprite_QueueSlotBackground_Preview != null)
            {
                // The timer starts at zero in PreviewAction, so the blink begins at the middle of
                // its alpha range.
                m_fPreviewPulseTimer += fDeltaTime;

                float cycle = 2.0f * Mathf.PI / QueueSlotList.QueueConfig.BlinkPeriod_PreviewBackground;
                float minAlpha = QueueSlotList.QueueConfig.MinAlpha_PreviewBackground;
                float maxAlpha = QueueSlotList.QueueConfig.MaxAlpha_PreviewBackground;
                float deltaAlpha = (0.5f) * (maxAlpha - minAlpha);

                // Sine scaled to half the range and lifted by half the range plus the minimum, so
                // alpha stays within [min, max]. With min 0.2 and max 0.8, half the range is 0.3,
                // and alpha swings from 0.2 to 0.8 once per BlinkPeriod_PreviewBackground seconds.
                float alpha = Mathf.Sin(m_fPreviewPulseTimer * cycle) * deltaAlpha + deltaAlpha + minAlpha;

                m_pSprite_QueueSlotBackground_Preview.SetAlpha(alpha);
            }

            //I don't think we can mutate the presented queue without calling refresh because text is created in create applicable components.  We could decompose 
            //text creation into separate function maybe.
            if( IsFull() )
            {
                // IsFull means the slot index is inside the queue and holds an action, so this
                // lookup has an action to read.
                var info = QueueSlotList.GetActionQueue().GetQueueSlot(m_iQueueIndex).QueueableAction.GetQueueableActionInfo();

                // The rebuild happens with the action ready, so CreateApplicableComponents skips
                // the hurry button and the timer shows the ready text.
                if( !m_bReadyAndWaiting && info.IsReadyToComplete() && !info.ShouldRemoveFromQueueImmediatelyUponCompletion() )
                {
                    m_bReadyAndWaiting = true;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Acts only on a change between none and some preview. Passing a new action while one is
        /// already shown, or null when none is shown, does nothing.
        /// </summary>
        public void PreviewAction(IQueueableAction pAction)
        {
            if (m_pPreviewAction == null && pAction != null)
            {
                m_fPreviewPulseTimer = 0.0f;

                m_pPreviewAction = pAction;
                Refresh();

                bool isParallelOrLeading = (QueueIndex == 0) || m_pQueueSlotList.GetActionQueue().RunsInParallel;

                string strSpriteSheet = m_pPreviewAction.GetSpriteAssetForQueueSlot();
                m_pSprite_QueueSlotContents_Preview = TK2DFactory.Get.CreateSprite(null, strSpriteSheet, (int)LocalSpriteDepth.QueueSlotContents, m_pParentObject.transform);
                m_pSprite_QueueSlotContents_Preview.SetPositionXY(0.5f * m_pButton.GetSize());
                m_pSprite_QueueSlotContents_Preview.SetAlpha(QueueSlotList.QueueConfig.Alpha_PreviewAction);

                float scale_Action = QueueSlotList.QueueConfig.GetActionScale(isParallelOrLeading);
                m_pSprite_QueueSlotContents_Preview.SetScaleXY(scale_Action, scale_Action);

                m_pSprite_QueueSlotBackground_Preview = TK2DFactory.Get.CreateSprite(null, QueueSlotList.QueueConfig.GetQueueSlot_Background_Preview(isParallelOrLeading), (int)LocalSpriteDepth.QueueSlotBackground_Preview, m_pParentObject.transform);
                m_pSprite_QueueSlotBackground_Preview.SetPositionXY(0.0f, 0.0f);
            }
            else if (m_pPreviewAction != null && pAction == null)
            {
                // Clearing the field before Refresh makes the rebuild drop the preview sprites and
                // return to the plain empty look.
                m_pPreviewAction = null;
                Refresh();
            }
        }

        public bool IsEmpty()
        {
            return m_eSlotType == SlotType.Empty || m_eSlotType == SlotType.Empty_Previewing;
        }

        public bool IsFull()
        {
            return m_eSlotType == SlotType.Full_Hurryable || m_eSlotType == SlotType.Full_Unhurryable;
        }

        /// <summary>
        /// Asks the list for this index's price and stores whether it is free in m_bIsFreeToHurry
        /// as a side effect.
        /// </summary>
        public ResourceCollection GetHurryCost()
        {
            return m_pQueueSlotList.GetHurryCost(m_iQueueIndex, out m_bIsFreeToHurry);
        }

        /// <summary>
        /// Root position minus one border, giving the outer corner of the bordered area that
        /// GetSize measures.
        /// </summary>
        public Vector2 GetPosition()
        {
            return m_pParentObject.transform.GetLocalPositionXY() - QueueSlotList.QueueConfig.Size_QueueSlotBorder.V2;
        }

        /// <summary>
        /// Content size plus a border on each side. With an active size of 100 by 100 and a border
        /// of 4 by 4, the result is 108 by 108.
        /// </summary>
        public Vector2 GetSize()
        {
            if( m_iPositionIndex == 0 || m_pQueueSlotList.GetActionQueue().RunsInParallel )
            {
                return QueueSlotList.QueueConfig.Size_QueueSlot_Active.V2 + 2*QueueSlotList.QueueConfig.Size_QueueSlotBorder.V2;
            }
            else
            {
                return QueueSlotList.QueueConfig.Size_QueueSlot_Inactive.V2 + 2*QueueSlotList.QueueConfig.Size_QueueSlotBorder.V2;
            }
        }

        /// <summary>
        /// Offset from the slot root, in the same local space as GetPosition.
        /// </summary>
        public Vector2 GetHurryButtonPosition_TopLeft()
        {
            return m_pParentObject.transform.GetLocalPositionXY() + QueueSlotList.QueueConfig.Pos_HurryContainer_TopLeft.V2;
        }

        public Vector2 GetHurryButtonSize()
        {
            return QueueSlotList.QueueConfig.Size_HurryContainer.V2;
        }

        /// <summary>
        /// Builds the root object and places it, sets the slot type, makes the button, then adds
        /// the cost buttons, free decals and texts that the type calls for. DetermineSlotType must
        /// run before CreateButton because the button sprite depends on the type.
        /// </summary>
        protected void CreateApplicableComponents()
        {
            m_pParentObject = MTLTK2D.Get.CreateEmptyGameObject("Queue Slot " + m_iQueueIndex.ToString(), m_pParentParentTransform.gameObject);

            m_pParentObject.transform.SetGlobalDepth(m_iGlobalDepth_Min);

            Vector2 offset_QueueSlot = new Vector2(0, 0);
            // Offset_QueueSlot is optional in the config; without it the slots are not shifted.
            if( QueueSlotList.QueueConfig.Offset_QueueSlot != null )
            {
                offset_QueueSlot = QueueSlotList.QueueConfig.Offset_QueueSlot.V2;
            }

            // Position 0 sits at the queue start. Later slots count steps from there: in a
            // parallel queue every slot uses the active step, while in a serial queue the second
            // slot is one active step past the start and further slots add inactive steps.
            if (m_iPositionIndex == 0)
            {
                m_pParentObject.transform.SetPositionXY(QueueSlotList.QueueConfig.Pos_QueueStart.V2 + offset_QueueSlot);
            }
            else
            {
                int index;
                Vector2 basePos;
                Vector2 step;
                if (m_pQueueSlotList.GetActionQueue().RunsInParallel)
                {
                    index = m_iPositionIndex;
                    basePos = QueueSlotList.QueueConfig.Pos_QueueStart.V2 + offset_QueueSlot;
                    step = QueueSlotList.QueueConfig.GetStep_QueueSlot_FromActive(true);
                }
                else
                {
                    // Serial example: position 3 gives index 2, so the slot lands at start +
                    // active step + 2 × inactive step + offset.
                    index = m_iPositionIndex - 1;
                    basePos = QueueSlotList.QueueConfig.Pos_QueueStart.V2 + QueueSlotList.QueueConfig.GetStep_QueueSlot_FromActive(false) + offset_QueueSlot;
                    step = QueueSlotList.QueueConfig.GetStep_QueueSlot_FromInactive();
                }
                
                // Without an Arrangement the slots form a straight line. With one,
                // arrangement[index] holds a column and row multiplier for the step's x and y, so
                // it needs an entry with at least two values for every index used.
                if( QueueSlotList.QueueConfig.Arrangement == null )
                {
                    m_pParentObject.transform.SetPositionXY(basePos + step * index);
                }
                else
                {
		                var arrangement = QueueSlotList.QueueConfig.Arrangement;
		                m_pParentObject.transform.SetPositionXY( basePos + new Vector2(arrangement[index][0] * step.x, arrangement[index][1] * step.y) );
                }
            }

            DetermineSlotType();

            CreateButton();

            JSON_QueueDisplays_WB.JSON_QueueConfig config = QueueSlotList.QueueConfig;

            // The hurry button is only made while the action is still running; a ready action gets
            // none, and a click on the slot then completes it.
            if (m_eSlotType == SlotType.Full_Hurryable)
			{ 
                if (!m_pQueueSlotList.GetActionQueue().GetQueueSlot(m_iQueueIndex).QueueableAction.GetQueueableActionInfo().IsReadyToComplete())
				{ 
					m_pHurryCost = GetHurryCost();
					// GetHurryCost also sets m_bIsFreeToHurry, which the next check reads.
					m_pButtonWithCost_Hurry = new UIButtonWithCost(m_pButton.gameObject, (int)LocalSpriteDepth.ButtonWithCost_Hurry_Min - (int)LocalSpriteDepth.Button, config.ButtonWithCostConfig_Hurry, m_pHurryCost, m_strResourceIconContext, onClick_HurryDisplay, this);

					if(m_bIsFreeToHurry)
					{
						// The decal depth is the hurry range start plus the cost-button's own cost
						// depth, which places it relative to the cost display.
						m_pSprite_CrossOut = TK2DFactory.Get.CreateSprite(null, //name
                                                                  config.FreeConfig_Hurry.Asset_DecalIfFree,
                                                                  (int)LocalSpriteDepth.ButtonWithCost_Hurry_Min - (int)LocalSpriteDepth.Button + m_pButtonWithCost_Hurry.GetCostDepth(), //depth
                                                                  m_pButton.transform //parent
                                                                  );

						m_pSprite_CrossOut.SetPositionXY(config.FreeConfig_Hurry.Offset_DecalIfFree.V2);

						m_pText_FreeToRush = new RALREVANText(config.FreeConfig_Hurry.TextConfig_Free, 
                                                               (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.Button, 
                                                                m_pButton.transform,
                                                                MTLTK2D.Get.CurrentRenderLayer,
                                                                null);

						m_pText_FreeToRush.SetRotation_Degrees(config.FreeConfig_Hurry.Free_Text_Rotation);
					}
				}
			}

            // Expandable slots show the price of adding a slot; GetExpandCost sets
            // m_bIsFreeToExpand through its out parameter.
            if (m_eSlotType == SlotType.Expandable)
            {
                m_pButtonWithCost_Expand = new UIButtonWithCost(m_pButton.gameObject, 
                                                                (int)LocalSpriteDepth.ButtonWithCost_Expand_Min - (int)LocalSpriteDepth.Button, 
                                                                QueueSlotList.QueueConfig.ButtonWithCostConfig_Expand, 
                                                                QueueSlotList.GetExpandCost(out m_bIsFreeToExpand), 
                                                                m_strResourceIconContext, 
                                                                onClick_ExpandDisplay, 
                                                                this);

                if(m_bIsFreeToExpand)
				{
					// The free decal and free text reuse the same fields as the hurry branch; the
					// slot types are exclusive, so at most one branch fills them.
					m_pSprite_CrossOut = TK2DFactory.Get.CreateSprite(null, //name
                                                                  config.FreeConfig_Expand.Asset_DecalIfFree,
                                                                  (int)LocalSpriteDepth.ButtonWithCost_Expand_Min - (int)LocalSpriteDepth.Button + m_pButtonWithCost_Expand.GetCostDepth(), //depth
                                                                  m_pButton.transform //parent
                                                                  );

					m_pSprite_CrossOut.SetPositionXY(config.FreeConfig_Expand.Offset_DecalIfFree.V2);

					m_pText_FreeToRush = new RALREVANText(config.FreeConfig_Expand.TextConfig_Free, 
                                                           (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.Button, 
                                                            m_pButton.transform,
                                                            MTLTK2D.Get.CurrentRenderLayer,
                                                            null);
					m_pText_FreeToRush.SetRotation_Degrees(config.FreeConfig_Expand.Free_Text_Rotation);
				}
            }

            //Timer Text
            if(m_eSlotType == SlotType.Full_Hurryable)
            {
                CreateTimerDisplay();
            }

            //Empty Text
            if (m_eSlotType == SlotType.Empty)
            {
                JSON_QueueDisplays_WB.JSON_QueueConfig qdConfig = QueueSlotList.QueueConfig;

                string strText_EmptySlot = qdConfig.Empty.LocalizeKey();
                // The first slot uses its own label position, and other slots use the position
                // from the text config.
                Vector2 v2EmptyTextPosition = this.QueueIndex == 0 ? qdConfig.EmptyMain_Pos.V2 : qdConfig.Empty_TextConfig.Pos.V2;

                m_pText_Amount = new RALREVANText(qdConfig.Empty_TextConfig, 
                                             (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.Button, 
                                             m_pButton.transform,
                                             MTLTK2D.Get.CurrentRenderLayer,
                                             strText_EmptySlot);

                m_pText_Amount.SetPositionXY(v2EmptyTextPosition);
            }

            // Empty and expandable slots return early inside TryCreateAmountText, so it never
            // replaces the empty label stored in the same field.
            TryCreateAmountText();

            //Reset the time at which the pulce animation was.
            m_fSinInput_HurryPulse = 0.0f;
        }

        /// <summary>
        /// An index at or past the queue's slot count is a slot that can still be bought. Inside
        /// the queue, an action is hurryable only in the first slot or in a parallel queue, and an
        /// empty slot is previewing when a preview action is set.
        /// </summary>
        private void DetermineSlotType()
        {
            if( 
                m_iQueueIndex >= QueueSlotList.GetActionQueue().GetNumQueueSlots() )
            {
			    m_eSlotType = SlotType.Expandable;
            }
            else
            {
                ActionQueueSlot queueSlot = QueueSlotList.GetActionQueue().GetQueueSlot(m_iQueueIndex);
                if(queueSlot.QueueableAction != null)
                {
                    if(QueueIndex == 0 || QueueSlotList.GetActionQueue().RunsInParallel)
                    {
                        m_eSlotType = SlotType.Full_Hurryable;
                    }
                    else
                    {
                        m_eSlotType = SlotType.Full_Unhurryable;
                    }
                }
                else
                {
                    if (m_pPreviewAction != null)
                    {
                        m_eSlotType = SlotType.Empty_Previewing;
                    }
                    else
                    {
                        m_eSlotType = SlotType.Empty;
                    }
                }
            } 
        }

        /// <summary>
        /// A tap on a slot inside the queue only completes a ready action; empty or still-running
        /// slots ignore it. A tap on a slot past the end buys a new slot.
        /// </summary>
        void onClick_QueueSlot(tk2dUIItem pItem)
        {
            if(m_iQueueIndex < QueueSlotList.GetActionQueue().GetNumQueueSlots())
            {
                IQueueableAction action = QueueSlotList.GetActionQueue().GetQueueSlot(m_iQueueIndex).QueueableAction;
                if( action != null )
                {
                    QueueableActionInfo info = action.GetQueueableActionInfo();
                    if (info != null && info.IsReadyToComplete())
                    {
                        QueueSlotList.HandleComplete(m_iQueueIndex);
                    }
                }
            }
            else
            {   
                Button button = pItem.GetComponent<Button>();
                // With hard-currency confirmation on, the first tap only shows the tap-again text,
                // and the purchase goes through on a later tap.
                if (SettingsManager.Get.HardCurrencyConfirmation && button.IsFirstClick())
                {
                    FloatingTextPresentationManager.Get.PresentText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, 
                                                                    JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(),
                                                                    JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,
                                                                    button.transform.gameObject);
                }
                else
                {
                    QueueSlotList.HandlePurchase();
                }
            }
        }

        /// <summary>
        /// Same tap-again rule as slot purchases. The queue is then re-read and the hurry is sent
        /// only if the action is still running and in the first slot or a parallel queue, since the
        /// button can outlive the state it was built for.
        /// </summary>
        void onClick_HurryDisplay(tk2dUIItem pItem)
        {
            Button button = pItem.GetComponent<Button>();
            if( SettingsManager.Get.HardCurrencyConfirmation && button.IsFirstClick() )
            {
                FloatingTextPresentationManager.Get.PresentText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(), JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, button.transform.gameObject );
            }
            else
            {
                IQueueableAction actionToInvoke = QueueSlotList.GetActionQueue().GetQueueSlot(QueueIndex).QueueableAction;
                if (actionToInvoke != null)
                {
                    QueueableActionInfo actionInfo = actionToInvoke.GetQueueableActionInfo();
                    if (actionInfo != null && actionInfo.IsReadyToComplete() == false)
                    {
                        if (QueueIndex == 0 || m_pQueueSlotList.GetActionQueue().RunsInParallel)
                        {
                            QueueSlotList.HandleHurry(m_iQueueIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same tap-again confirmation before buying a slot.
        /// </summary>
        void onClick_ExpandDisplay(tk2dUIItem pItem)
        {
            Button button = pItem.GetComponent<Button>();
            if( (SettingsManager.Get.HardCurrencyConfirmation && button.IsFirstClick()) )
            {
                FloatingTextPresentationManager.Get.PresentText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(), JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, button.transform.gameObject );
            }
            else
            {
                QueueSlotList.HandlePurchase();
            }
        }


        /// <summary>
        /// Picks the button sprite from the slot type and whether the slot is the leading slot or
        /// in a parallel queue. Both empty types share the empty sprite.
        /// </summary>
        private void CreateButton()
        {
            string strSlotType = null;

            bool bMain = QueueIndex == 0;
            bool bParallelOrLeading = bMain || m_pQueueSlotList.GetActionQueue().RunsInParallel;
            switch (m_eSlotType)
            {
                case SlotType.Empty:
                    {
                        strSlotType = QueueSlotList.QueueConfig.GetQueueSlot_Empty(bParallelOrLeading);
                    }
                    break;
                case SlotType.Empty_Previewing:
                    {
                        strSlotType = QueueSlotList.QueueConfig.GetQueueSlot_Empty(bParallelOrLeading);
                    }
                    break;
                case SlotType.Full_Hurryable:
                    {
                        strSlotType = QueueSlotList.QueueConfig.GetQueueSlot_Hurryable(bParallelOrLeading);
                    }
                    break;
                case SlotType.Full_Unhurryable:
                    {
                        strSlotType = QueueSlotList.QueueConfig.GetQueueSlot_Full(bParallelOrLeading);
                    }
                    break;
                case SlotType.Expandable:
                    {
                        strSlotType = QueueSlotList.QueueConfig.GetQueueSlot_Expandable(bParallelOrLeading);
                    }
                    break;
            }

            // The button carries the slot's click handler, and most other parts are parented to it
            // and take depths relative to it.
            m_pButton = TK2DFactory.Get.CreateButton(null, strSlotType, strSlotType, null, null, (int)LocalSpriteDepth.Button, null, null, null, null, this.onClick_QueueSlot, m_pParentObject.transform);

            m_pButton.SetPositionXY(0.0f, 0.0f);
            m_pButton.SetNormalTextColor(Color.white);
            m_pButton.SetPressedTextColor(Color.white);

            // Only slots holding an action get a content icon, and only if the action gives a
            // non-empty sprite name.
            if (m_eSlotType == SlotType.Full_Hurryable || m_eSlotType == SlotType.Full_Unhurryable)
            {
                //Content Icon
                {
                    string iconSheetAttr = QueueSlotList.GetActionQueue().GetQueueSlot(m_iQueueIndex).QueueableAction.GetSpriteAssetForQueueSlot();

                    if (!string.IsNullOrEmpty(iconSheetAttr))
                    {
                        m_pSprite_QueueSlotContents = TK2DFactory.Get.CreateSprite(null, iconSheetAttr, (int)LocalSpriteDepth.QueueSlotContents, m_pParentObject.transform);
                        // Placed at half the button's size from the button's origin; the preview
                        // ghost uses the same placement.
                        m_pSprite_QueueSlotContents.SetPositionXY(0.5f * m_pButton.GetSize());
                        float slotScale = QueueSlotList.QueueConfig.GetActionScale(bParallelOrLeading);
                        m_pSprite_QueueSlotContents.SetScaleXY(slotScale, slotScale);
                    }
                }
            }

        }

        /// <summary>
        /// Made only for hurryable slots. The text starts with the current timer value, and Update
        /// rewrites it each frame.
        /// </summary>
        private void CreateTimerDisplay()
        {
            m_pSprite_TimerBackground = TK2DFactory.Get.CreateSlicedSprite(null, QueueSlotList.QueueConfig.Timer_Background, QueueSlotList.QueueConfig.Borders_Timer_Background, (int)LocalSpriteDepth.TimerBackground - (int)LocalSpriteDepth.Button, m_pButton.transform);
            m_pSprite_TimerBackground.anchor = QueueSlotList.QueueConfig.Anchor_TimerBackground;
            m_pSprite_TimerBackground.SetDimensions(QueueSlotList.QueueConfig.Size_TimerBackground.V2);
            m_pSprite_TimerBackground.SetPositionXY(QueueSlotList.QueueConfig.Pos_TimerBackground.V2);

            RALREVANText.JSON_TextConfig timerConfig = QueueSlotList.QueueConfig.TextConfig_Timer;

            m_pText_Timer = new RALREVANText(timerConfig, (int)LocalSpriteDepth.Timer - (int)LocalSpriteDepth.Button, m_pButton.transform, MTLTK2D.Get.CurrentRenderLayer, GetTimerText());
        }

        /// <summary>
        /// Shows a count only when the action's reward holds more than one of the resource named by
        /// its sprite ID. A reward of 5 puts "5" in place of &lt;VALUE&gt; in the localized text; a
        /// reward of 1 or 0 shows nothing.
        /// </summary>
        void TryCreateAmountText()
        {
            ActionQueue queue = QueueSlotList.GetActionQueue();

            // Slots past the queue end hold no action, so there is no amount to show.
            if( m_iQueueIndex >= queue.GetNumQueueSlots() )
            {
                return;
            }

            IQueueableAction action = queue.GetQueueSlot(m_iQueueIndex).QueueableAction;

            if( action == null )
            {
                return;
            }

            JSON_QueueDisplays_WB.JSON_QueueConfig config = QueueSlotList.QueueConfig;
            QueueableActionInfo info = action.GetQueueableActionInfo();

            long lThreshold = info.Reward.GetResourceCount(action.GetSpriteID());
            if( lThreshold > 1 )
            {
                bool bParaOrMain = QueueIndex == 0 || m_pQueueSlotList.GetActionQueue().RunsInParallel;
                // The leading slot and parallel slots use the large text style; trailing serial
                // slots use the small one.
                RALREVANText.JSON_TextConfig amountConfig = bParaOrMain ? config.TextConfig_Amount_Large : config.TextConfig_Amount_Small;

                string strAmountText = config.TextKey_Amount.LocalizeKey().Replace("<VALUE>", lThreshold.ToString());
                m_pText_Amount = new RALREVANText(amountConfig, 
                                             (int)LocalSpriteDepth.Amount - (int)LocalSpriteDepth.Button, 
                                             m_pButton.transform,
                                             MTLTK2D.Get.CurrentRenderLayer,
                                             strAmountText);
            }
        }

        void DestroyTimerDisplay()
        {
            RALREVANEngine.SafeDestroy(ref m_pText_Timer);
            MTLTK2D.SafeDestroy(ref m_pSprite_TimerBackground);
        }

        /// <summary>
        /// Needs an action in this slot; it is called only while the timer text exists, which is
        /// only for hurryable slots.
        /// </summary>
        string GetTimerText()
        {
            QueueableActionInfo info = QueueSlotList.GetActionQueue().GetQueueSlot(m_iQueueIndex).QueueableAction.GetQueueableActionInfo();

            // A started action shows the time left until completion, or the ready text once
            // complete; one not started yet shows its full duration. All times use the HH_MM_SS
            // format.
            if( info.HasStarted() )
            {
                if( info.IsReadyToComplete() )
                {
                    return "GenericQueue_SlotReady".LocalizeKey();
                }
                else
                {
                    return Text.GetTimeText( TimeManager.Get.GetTimeUntilMoment(info.MomentOfCompletion), Text.TimeFormat.HH_MM_SS );
                }
            }
            else
            {
                return Text.GetTimeText( info.TotalDuration, Text.TimeFormat.HH_MM_SS );
            }
        }
    }
}
