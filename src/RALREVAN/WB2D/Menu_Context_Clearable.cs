/*
 * Runs a context menu for a clearable world object: the player drags a tool entry onto that object
 * to spend one tool resource and clear it. Create looks up the clearable spec from the object's
 * spec ID and builds the menu, the paged draggable-tool view and the tool count text. Each Update
 * watches the pressed entry's drag position, and when it lies over the clearable object it starts
 * Handle_ClearObject. That coroutine runs the resource transaction, and then either clears the
 * object or shows the no-resource messages. It sets m_bDeactivate, which the next Update turns
 * into tool deactivation.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using static RALREVAN.WB.JSON_Menus_WB;

namespace RALREVAN.WB2D
{
    public class Menu_Context_Clearable : Menu_Context_Base
    {
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Scroller_Min,
            Scroller_Max = Scroller_Min + 12,
            ButtonDecal,
            Button,
            Text,
            Text_Outline,
            View_DraggableEntries_Min,
            View_DraggableEntries_Max = View_DraggableEntries_Min + 14,
            Rectangle_Front,
            Rectangle_Mid,
            Rectangle_Back,
            Background,
            LAST = Background,
            COUNT,
        }
        /// <summary>
        /// Casts the shared enum to this menu's enum by numeric value and returns the same value
        /// for each listed case. Values with no case fall through to 0: the View_DraggableEntries
        /// range (17 to 31), UNSPECIFIED, and the scroller values strictly between Scroller_Min and
        /// Scroller_Max (1 to 11).
        /// </summary>
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch ((LocalSpriteDepth)eLocalSpriteDepth)
            {
                case LocalSpriteDepth.Scroller_Min:
                    return (int)LocalSpriteDepth.Scroller_Min;

                case LocalSpriteDepth.Scroller_Max:
                    return (int)LocalSpriteDepth.Scroller_Max;

                case LocalSpriteDepth.ButtonDecal:
                    return (int)LocalSpriteDepth.ButtonDecal;

                case LocalSpriteDepth.Button:
                    return (int)LocalSpriteDepth.Button;

                case LocalSpriteDepth.Text:
                    return (int)LocalSpriteDepth.Text;

                case LocalSpriteDepth.Text_Outline:
                    return (int)LocalSpriteDepth.Text_Outline;

                case LocalSpriteDepth.Rectangle_Front:
                    return (int)LocalSpriteDepth.Rectangle_Front;

                case LocalSpriteDepth.Rectangle_Mid:
                    return (int)LocalSpriteDepth.Rectangle_Mid;

                case LocalSpriteDepth.Rectangle_Back:
                    return (int)LocalSpriteDepth.Rectangle_Back;

                case LocalSpriteDepth.Background:
                    return (int)LocalSpriteDepth.Background;
            }
            return 0;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        View_Paged_DraggableEntries_ClearableTools m_pView_DraggableEntries;

        /// <summary>
        /// Looked up in Create from the object's spec ID; it supplies the tool resource ID, the
        /// clear reward and the clear audio context.
        /// </summary>
        protected ClearableSpec m_pClearableSpec;
        BuildingObject m_pClearableObject;
        /// <summary>
        /// Set by Handle_ClearObject and consumed by the next Update, which clears the flag before
        /// invalidating the interact tool and deactivating tools.
        /// </summary>
        bool m_bDeactivate;
        JSON_Context_Clearable m_pConfig;
        /// <summary>
        /// Re-entry guard for Handle_ClearObject. After a successful clear it stays true, so
        /// further drags in this menu start no second attempt.
        /// </summary>
        bool m_bAttemptingClearObject;

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        public virtual void Create(BuildingObject pObject)
        {
            m_pClearableObject = pObject;

            // The object must have a registered clearable spec, because later steps read its
            // fields without a null check.
            m_pClearableSpec = ClearableSpecManager.Get.GetClearableSpec(m_pClearableObject.Spec.UniqueWorldObjectID);

            m_pConfig = JSONData.Get.Menus_WB.Context_Clearable;

            // Anchors the context menu at the clearable object's grid location.
            CreateContextMenu("Menu Context Clearable", SpriteDepths.Get.Menu_Context_Clearable_MinDepth, SpriteDepths.Get.Menu_Context_Clearable_TouchInterceptor, m_pClearableObject.GridLocation.ToV2(), Vector2.zero, m_pConfig.MenuContextConfig);

            m_pView_DraggableEntries = new View_Paged_DraggableEntries_ClearableTools();
            // The view is built for the clearable tool resource and placed at the start of this
            // menu's View_DraggableEntries depth range.
            m_pView_DraggableEntries.Create(1, (int)LocalSpriteDepth.View_DraggableEntries_Min, PositionParent, m_pClearableSpec.ClearableToolID);

            RefreshCountText();

            FinishCreation();
        }

        public override void Destroy()
        {
            // Stops the clear coroutine before teardown, so it cannot touch the view after the
            // view is destroyed.
            StopAllTrackedCoroutines();

            // Removes the floating texts that a failed transaction with IAP disabled may have
            // left, using the same keys they were presented with.
            FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
            FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);
            RALREVANEngine.SafeDestroy(ref m_pView_DraggableEntries);

            base.Destroy();
        }

        public void Notify_ResourcesChanged()
        {
            RefreshCountText();
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            // -1 means no draggable entry is currently pressed.
            if (m_pView_DraggableEntries.IndexOfPressedDraggableEntry != -1)
            {
                int iIndexOfPressedDraggableEntry = m_pView_DraggableEntries.IndexOfPressedDraggableEntry;
                Button pDraggableEntry = m_pView_DraggableEntries.Entries[iIndexOfPressedDraggableEntry].Button;

                if (pDraggableEntry.Dragging)
                {
                    // Converts the drag's screen position into a grid cell and tests which
                    // touchable object is there. Example: a drag resolving to (4.7, 2.3) is
                    // checked against the object at the integer cell from ToV2I.
                    Vector2 vLocation = WorldView.Get.GetPreciseGridLocationFromScreenPosition(pDraggableEntry.DragPosition);
                    var pObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(vLocation.ToV2I());
                    if (pObject == m_pClearableObject)
                    {
                        // This can fire on every frame the drag stays over the object; the
                        // m_bAttemptingClearObject guard in the coroutine drops the repeats.
                        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ClearObject()));
                    }
                }
            }

            if (m_bDeactivate)
            {
                m_bDeactivate = false;

                Tool_InteractWithObject pTool_InteractWithObject = ToolManager.Get.GetTool<Tool_InteractWithObject>();
                pTool_InteractWithObject.InvalidateObject();

                ToolManager.Get.DeactivateActiveTools();
            }
        }

        /// <summary>
        /// Hook for subclasses. Its value is passed as the secondary context of the resource
        /// transaction, and null by default.
        /// </summary>
        virtual protected string GetSecondaryContext()
        {
            return null;
        }

        /// <summary>
        /// Empty hook that subclasses can override to log a successful clear; it receives the spec
        /// captured before the object is destroyed.
        /// </summary>
        virtual protected void LogEvent_ClearedClearable(BuildingSpec pBuildingSpec, long lAlternateCostSpent)
        {
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        void RefreshCountText()
        {
            // Shows the player's current count of the clearable tool resource. Create calls it,
            // and so does Notify_ResourcesChanged.
            SetText("Text_ResourceCount", m_pConfig.TextConfig_ToolResourceCount, ResourceManager.Get.GetResourceCount(m_pClearableSpec.ClearableToolID, false).ToString(), null);
        }

        IEnumerator Handle_ClearObject()
        {
            if (m_bAttemptingClearObject)
            {
                yield break;
            }

            m_bAttemptingClearObject = true;

            WB.TutorialManager.Get.Notify_AttemptingToClearClearable();

            StopScriptedPresentation();

            // The cost is one unit of the clearable tool resource, expressed as -1.
            var pToolCost = new ResourceCollection(m_pClearableSpec.ClearableToolID, -1);
            var pResult = new ResourceTransactionManager.ResourceTransactionResult();
            // Waits for the transaction coroutine to finish, which may offer an alternate payment;
            // the outcome is read from pResult afterwards.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction(pToolCost, "Clearable", pResult, GetSecondaryContext(), false)));

            if (ResourceTransactionManager.TransactionResults.Success == pResult.State)
            {
                // The spec is captured before DestroyWorldObject so the logging hook can still use
                // it.
                BuildingSpec pBuildingSpec = m_pClearableObject.Spec;
                ResourceCollection pReward = m_pClearableSpec.GetClearReward();
                // A clear may have no reward, in which case no doobers are spawned but metrics
                // still receive the null reward.
                if (pReward != null)
                {
                    RALREVAN.WB.ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(m_pClearableObject, pReward, "ClearableObjectReward", true);
                }

                MetricsManager.Get.Notify_ClearedClearable(m_pClearableObject, pReward);

                WorldObjectManager.Get.DestroyWorldObject(m_pClearableObject);

                ActionTracker.Get.TrackAction("ClearedClearable", 1, false, false);

                int iAudioClipContext = AudioManager.Get.GetAudioClipContext(m_pClearableSpec.ClearAudioClipContext);
                // -1 means the spec's audio context did not resolve, so no sound plays.
                if (-1 != iAudioClipContext)
                {
                    AudioManager.Get.PlayAudio(iAudioClipContext);
                }

                m_bDeactivate = true;
                LogEvent_ClearedClearable(pBuildingSpec, pResult.AlternateCostSpent);
                // Ends without clearing the re-entry flag, so this menu never attempts a second
                // clear.
                yield break;
            }

            // Only a Failed result with IAP disabled keeps the menu open. There it shows the two
            // no-resource messages anchored on the tool view and resets the guard so the player
            // can try again.
            if (false == FeaturesManager.Get.IsFeatureEnabled("IAP") &&
                ResourceTransactionManager.TransactionResults.Failed == pResult.State)
            {
                JSON_IAP_Base jsonData = RALREVAN.JSONData.Get.IAP_Base;

                FloatingTextPresentationManager.Get.PresentText(jsonData.IAPDisabled_FloatTextKey, jsonData.IAPDisabled_NoResourceMessage.LocalizeKey(), jsonData.IAPDisabled_FloatTextKey, m_pView_DraggableEntries.RootObject.transform.gameObject, 10);
                FloatingTextPresentationManager.Get.PresentText(jsonData.IAPDisabled_ResourceDetail_FloatTextKey, jsonData.IAPDisabled_ResourceDetailMessage.LocalizeKey(), jsonData.IAPDisabled_ResourceDetail_FloatTextKey, m_pView_DraggableEntries.RootObject.transform.gameObject, 0, "hc");
            }
            else
            {
                // Every other outcome, including a Failed result while IAP is enabled, closes the
                // tools on the next Update.
                m_bDeactivate = true;
            }

            m_bAttemptingClearObject = false;
        }
    }
}
