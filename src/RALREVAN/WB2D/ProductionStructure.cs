/*
 * Adds the 2D presentation to the shared production structure. While a good is being produced, it
 * swaps the building's idle visuals for production visuals and plays staged animations from JSON
 * tuning, looked up through the good's presentation context. UpdateVisualState maps production
 * progress to the last stage passed and plays that stage once. UpdateVisualStateForEndProduction
 * plays the collection presentations and hands the last one EndProductionCompletionHandler, which
 * stops the tracked coroutines and returns the building to its idle visuals.
 * m_iCurrentPresentationIndex is shared state: -1 means idle, and any other value means a
 * presentation is under way.
 */
using Google.Protobuf;
using RALREVAN.WB;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class ProductionStructure : RALREVAN.WB.ProductionStructure
    {
        /// <summary>
        /// Set when production ends so the completion handler knows which good's idle visuals to
        /// show again; it goes back to null once they are shown.
        /// </summary>
        private string m_strLastResourceProduced;
        /// <summary>
        /// Holds one visual ID per production visual group, picked at random once per run and
        /// persisted by WriteData and ReadData. It is initialized inline, which C# runs before the
        /// base constructor, so the list already exists however early ReadData is reached.
        /// </summary>
        protected List<string> m_lst_strSelectedProductionVisuals = new List<string>();

        /// <summary>
        /// -1 while idle. Otherwise it holds the index of the last progress stage played, or the
        /// stage count once production has finished. It keeps stages from replaying and guards
        /// EndProductionCompletionHandler.
        /// </summary>
        private int m_iCurrentPresentationIndex = -1;
        /// <summary>
        /// Handlers of visuals whose animation chains were started; EndProductionCompletionHandler
        /// detaches their callbacks and empties the list.
        /// </summary>
        private List<ProgressPresentationHandler> m_lst_pProgressPresentations = new List<ProgressPresentationHandler>();

        #region INITIALIZATION

        public ProductionStructure(BuildingObject pBuildingObject, int iUniqueInstanceID, ProductionStructureSpec pProductionStructureSpec)
            : base(pBuildingObject, iUniqueInstanceID, pProductionStructureSpec)
        {
            // Only this constructor registers the presentation visuals on the building; the
            // restore constructor does not call it.
            InitializePresentationVisuals();
        }

        public ProductionStructure(int iMode, Google.Protobuf.ByteString pBytes)
            : base(iMode, pBytes)
        {

        }

        #endregion // INITIALIZATION

        #region INHERITED

        public override Google.Protobuf.IMessage WriteData(int iMode)
        {
            ProductionStructureData pData = new ProductionStructureData();
            // The base state is nested as bytes inside this message and ReadData unwraps it the
            // same way, so the two methods must stay symmetric.
            pData.BaseData = base.WriteData(iMode).ToByteString();

            // Saving the chosen visuals keeps the same random selection after a reload instead of
            // picking new ones.
            for (int i = 0; i < m_lst_strSelectedProductionVisuals.Count; i++)
            {
                pData.SelectedProductionVisuals.Add(m_lst_strSelectedProductionVisuals[i]);
            }

            return pData;
        }

        public override void SetBuildingPostRestore(BuildingObject pBuildingObject)
        {
            base.SetBuildingPostRestore(pBuildingObject);
            // After a restore or after construction completes, every production visual is hidden,
            // every good's idle visuals are shown and the presentation index returns to idle.
            InitializeVisualsForIdle();
        }

        public override void Notify_Built()
        {
            base.Notify_Built();
            InitializeVisualsForIdle();
        }

        public override bool AvailableToQueue()
        {
            return base.AvailableToQueue();
        }

        public override void QueueGood(int iGoodIndex, int iQueueIndex, bool bCreateLocalNotification = true)
        {
            base.QueueGood(iGoodIndex, iQueueIndex, bCreateLocalNotification);

            // On a single-slot structure, queuing a good while a presentation is active ends that
            // presentation at once and returns the building to idle.
            if (Spec.IsSingleSlotProduction() && m_iCurrentPresentationIndex != -1)
            {
                EndProductionCompletionHandler();
            }
        }

        #endregion // INHERITED

        #region VIRTUAL

        protected override void ReadData(int iMode, Google.Protobuf.ByteString pBytes)
        {
            ProductionStructureData pData = new ProductionStructureData();
            ((Google.Protobuf.IMessage)pData).MergeFrom(pBytes);

            // The base state is read from the nested bytes before the saved visual selection is
            // appended.
            base.ReadData(iMode, pData.BaseData);

            for (int i = 0; i < pData.SelectedProductionVisuals.Count; i++)
            {
                m_lst_strSelectedProductionVisuals.Add(pData.SelectedProductionVisuals[i]);
            }
        }

        protected override void UpdateVisualState(string strResourceBeingProduced)
        {
            base.UpdateVisualState(strResourceBeingProduced);

            // The base update still runs when presentation is ignored; only the 2D staging below
            // is skipped.
            if (RALREVAN.WB.SimulationManager.Get.ShouldIgnoreProductionPresentation())
            {
                return;
            }

            int iActiveProductionActionIndex = ActionQueue.GetFirstActionThatIsStarted();

            // Progress is elapsed over total time of the first started action, e.g. a total of 60
            // s with 15 s left gives 45 / 60 = 0.75.
            float fTimeTotalToProduce = GetTotalDurationToProduce(iActiveProductionActionIndex);
            float fTimeElapsed = fTimeTotalToProduce - GetTimeToFinishProducing(iActiveProductionActionIndex);
            float fProgress = fTimeElapsed / fTimeTotalToProduce;

            string strProductionPresentation = ProductionPipelineManager.Get.GetProductionPresentationContext(strResourceBeingProduced);
            if (!string.IsNullOrEmpty(strProductionPresentation))
            {
                JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation pProductionTuning = GetProductionPresentationTuning(strProductionPresentation);

                JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation.JSON_ProgressPresentation pPresentation = null;

                // Picks the last stage whose threshold is reached and whose index is above the
                // current one. With thresholds 0, 0.5 and 1, progress 0.6 and an idle index, stage
                // 0 and then stage 1 are taken, leaving index 1 with stage 1 to play. A later call
                // at 0.7 finds no index above 1, so nothing replays.
                for (int i = 0; i < pProductionTuning.ProgressPresentation.Count; i++)
                {
                    if (fProgress >= pProductionTuning.ProgressPresentation[i].Progress)
                    {
                        if (i > m_iCurrentPresentationIndex)
                        {
                            m_iCurrentPresentationIndex = i;
                            pPresentation = pProductionTuning.ProgressPresentation[i];
                        }
                    }
                }

                // Only a newly reached stage gets here; visuals are selected lazily if none were
                // restored or chosen earlier in this run.
                if (pPresentation != null)
                {
                    HideIdleVisuals();

                    if (m_lst_strSelectedProductionVisuals.Count == 0)
                    {
                        SelectProductionVisuals(strResourceBeingProduced);
                    }

                    // PlayPresentation stops this structure's earlier presentation coroutines
                    // before starting the new stage's.
                    PlayPresentation(pProductionTuning, pPresentation);
                }
            }
        }

        protected override void UpdateVisualStateForEndProduction(string strResourceBeingProduced)
        {
            // Unlike in UpdateVisualState, the ignore check comes before the base call, so the
            // base end-of-production update, the clearing of the selection and the save request
            // are all skipped too.
            if (RALREVAN.WB.SimulationManager.Get.ShouldIgnoreProductionPresentation())
            {
                return;
            }

            base.UpdateVisualStateForEndProduction(strResourceBeingProduced);

            m_strLastResourceProduced = strResourceBeingProduced;

            string strProductionPresentation = ProductionPipelineManager.Get.GetProductionPresentationContext(strResourceBeingProduced);
            if (!string.IsNullOrEmpty(strProductionPresentation))
            {
                HideIdleVisuals();
                // Production visuals come from the current selection, and one is picked now if no
                // progress stage ran.
                ShowProductionVisuals(strResourceBeingProduced);

                JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation pProductionTuning = GetProductionPresentationTuning(strProductionPresentation);

                // Production has finished, so every stage counts as passed and the completion
                // handler treats the presentation as running.
                m_iCurrentPresentationIndex = pProductionTuning.ProgressPresentation.Count;

                // Each collection presentation starts as a coroutine tracked under this
                // structure's context key. Only the last one carries
                // EndProductionCompletionHandler, so the return to idle follows the first of its
                // visuals to finish its animation chain.
                for (int i = 0; i < pProductionTuning.CollectionPresentation.Count; i++)
                {
                    Action completionHandler = null;

                    if (i == pProductionTuning.CollectionPresentation.Count - 1)
                    {
                        completionHandler = EndProductionCompletionHandler;
                    }

                    RALREVANEngine.Get.StartCoroutine(ProductionStructureManager.Get.TrackCoroutine(Handle_PlayPresentation(pProductionTuning, pProductionTuning.CollectionPresentation[i], completionHandler), "ProductionPresentation_" + Spec.ProductionStructureID + UniqueInstanceID));
                }

                // With no collection presentations, no handler would ever end the presentation, so
                // it is ended directly here.
                if (pProductionTuning.CollectionPresentation.Count == 0)
                {
                    EndProductionCompletionHandler();
                }
            }

            // Clearing makes the next run pick a fresh random selection in
            // SelectProductionVisuals.
            m_lst_strSelectedProductionVisuals.Clear();

            // The save is requested so the cleared selection is not restored after a reload.
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
        }

        #endregion // VIRTUAL

        #region COMPLETION HANDLERS

        private void EndProductionCompletionHandler()
        {
            // This runs at most once per presentation: it resets the index to -1, so later calls
            // from other visual handlers or from QueueGood do nothing.
            if (m_iCurrentPresentationIndex != -1)
            {
                // Stops presentation coroutines still waiting on a delay, then swaps the
                // production visuals back to the last good's idle visuals.
                ProductionStructureManager.Get.StopAllTrackedCoroutinesForContext("ProductionPresentation_" + Spec.ProductionStructureID + UniqueInstanceID);
                HideAllProductionVisuals();
                ShowIdleVisuals(m_strLastResourceProduced);

                m_strLastResourceProduced = null;

                // Detaching the callbacks keeps animation chains that are still running from
                // invoking their completion handler later.
                for (int i =0; i < m_lst_pProgressPresentations.Count; i++)
                {
                    m_lst_pProgressPresentations[i].StopAnimation();
                }

                m_lst_pProgressPresentations.Clear();

                m_iCurrentPresentationIndex = -1;
            }
        }

        #endregion

        #region SETUP

        /// <summary>
        /// Every visual helper gets its tuning through this one lookup, keyed by the presentation
        /// context string.
        /// </summary>
        private JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation GetProductionPresentationTuning(string strContext)
        {
            return JSONData.Get.ProductionPresentation_WB2D.ProductionPresentations.TryGetValueOrReturnDefault<string, JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation>(strContext);
        }

        private void InitializePresentationVisuals()
        {
            // Registers every ID that any good's tuning lists under AllVisuals, skipping IDs
            // already present, so each visual is added only once even when goods share a context.
            for (int i = 0; i < Spec.GoodSpecs.Count; ++i)
            {
                string strProductionPresentationContext = ProductionPipelineManager.Get.GetProductionPresentationContext(Spec.GoodSpecs[i].ID);

                if (!string.IsNullOrEmpty(strProductionPresentationContext))
                {
                    JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation tuning = GetProductionPresentationTuning(strProductionPresentationContext);

                    for (int iVisual = 0; iVisual < tuning.AllVisuals.Count; ++iVisual)
                    {
                        string strVisualID = tuning.AllVisuals[iVisual];

                        if (!BuildingObject.ContainsSelectedDecal(strVisualID))
                        {
                            BuildingObject.AddVisualId(strVisualID, null);
                        }
                    }
                }
            }
        }

        private void InitializeVisualsForIdle()
        {
            HideAllProductionVisuals();

            for (int i = 0; i < Spec.GoodSpecs.Count; ++i)
            {
                // Idle visuals of every good are shown, so a structure with several goods shows
                // all of them while idle.
                ShowIdleVisuals(Spec.GoodSpecs[i].ID);
            }

            m_iCurrentPresentationIndex = -1;
        }

        #endregion // SETUP

        #region VISUAL TWEENS

        private void HideAllProductionVisuals()
        {
            // Hides every production visual in every good's tuning, first stopping Spine skeleton
            // animations on them.
            for (int i = 0; i < Spec.GoodSpecs.Count; ++i)
            {
                string strProductionPresentationContext = ProductionPipelineManager.Get.GetProductionPresentationContext(Spec.GoodSpecs[i].ID);

                if (!string.IsNullOrEmpty(strProductionPresentationContext))
                {
                    JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation tuning = GetProductionPresentationTuning(strProductionPresentationContext);

                    for (int iVisual = 0; iVisual < tuning.AllProductionVisuals.Count; ++iVisual)
                    {
                        string strVisualID = tuning.AllProductionVisuals[iVisual];

                        // The view is cast to BuildingView_2D to reach the visuals for an ID; a
                        // null list means there is nothing to stop.
                        BuildingView_2D pBuildingView = BuildingObject.BaseView as BuildingView_2D;
                        List<RALREVANVisual2D> lstVisuals = pBuildingView.GetVisuals(strVisualID);

                        if (lstVisuals != null)
                        {
                            for (int iUnit = 0; iUnit < lstVisuals.Count; iUnit++)
                            {
                                // Only Spine skeletons are stopped; other visual types are simply
                                // hidden below.
                                if (lstVisuals[iUnit] is RALREVAN.Spine.RALREVANSkeleton2D)
                                {
                                    ((RALREVAN.Spine.RALREVANSkeleton2D)lstVisuals[iUnit]).StopAnimation(true);
                                }
                            }
                        }

                        BuildingObject.HideVisuals(strVisualID);
                    }
                }
            }
        }

        private void ShowProductionVisuals(string strResourceBeingProduced)
        {
            if (m_lst_strSelectedProductionVisuals.Count == 0)
            {
                SelectProductionVisuals(strResourceBeingProduced);
            }

            for (int i = 0; i < m_lst_strSelectedProductionVisuals.Count; ++i)
            {
                BuildingObject.ShowVisuals(m_lst_strSelectedProductionVisuals[i]);
            }
        }

        private void HideIdleVisuals()
        {
            // Idle visuals of all goods are hidden, not only those of the good being produced.
            for (int i = 0; i < Spec.GoodSpecs.Count; ++i)
            {
                string strProductionPresentationContext = ProductionPipelineManager.Get.GetProductionPresentationContext(Spec.GoodSpecs[i].ID);

                if (!string.IsNullOrEmpty(strProductionPresentationContext))
                {
                    JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation tuning = GetProductionPresentationTuning(strProductionPresentationContext);

                    for (int iInIdle = 0; iInIdle < tuning.VisualsDuringIdle.Count; ++iInIdle)
                    {
                        BuildingObject.HideVisuals(tuning.VisualsDuringIdle[iInIdle]);
                    }
                }
            }
        }

        private void ShowIdleVisuals(string strResourceBeingProduced)
        {
            // A null good ID shows nothing, as when EndProductionCompletionHandler runs with no
            // production ended since the last reset.
            if (strResourceBeingProduced != null)
            {
                string strProductionPresentationContext = ProductionPipelineManager.Get.GetProductionPresentationContext(strResourceBeingProduced);

                if (!string.IsNullOrEmpty(strProductionPresentationContext))
                {
                    JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation tuning = GetProductionPresentationTuning(strProductionPresentationContext);

                    for (int iInIdle = 0; iInIdle < tuning.VisualsDuringIdle.Count; ++iInIdle)
                    {
                        BuildingObject.ShowVisuals(tuning.VisualsDuringIdle[iInIdle]);
                    }
                }
            }
        }

        private void SelectProductionVisuals(string strResourceBeingProduced)
        {
            string strProductionPresentationContext = ProductionPipelineManager.Get.GetProductionPresentationContext(strResourceBeingProduced);

            if (!string.IsNullOrEmpty(strProductionPresentationContext))
            {
                JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation tuning = GetProductionPresentationTuning(strProductionPresentationContext);

                // One random member is taken from each group in VisualsDuringProduction, e.g.
                // three groups append three IDs to the selection.
                for (int iGroup = 0; iGroup < tuning.VisualsDuringProduction.Count; ++iGroup)
                {
                    string strVisualID_Random = tuning.VisualsDuringProduction[iGroup].GetRandomMember();
                    m_lst_strSelectedProductionVisuals.Add(strVisualID_Random);
                }

                // A save is requested so the random pick persists.
                GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.QueueableActions);
            }
        }

        #endregion // VISUAL TWEENS

        #region PRESENTATION

        private void PlayPresentation(JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation pProductionTuning, JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation.JSON_ProgressPresentation pProgressTuning)
        {
            // Stopping first means only the newest stage's coroutines run; all of them share the
            // key built from the structure ID and the instance ID.
            ProductionStructureManager.Get.StopAllTrackedCoroutinesForContext("ProductionPresentation_" + Spec.ProductionStructureID + UniqueInstanceID);

            for (int i = 0; i < pProgressTuning.VisualPresentations.Count; i++)
            {
                JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation.JSON_Presentation pPresentation = pProgressTuning.VisualPresentations[i];
                // Stage presentations get no completion handler; only collection presentations end
                // the presentation.
                RALREVANEngine.Get.StartCoroutine(ProductionStructureManager.Get.TrackCoroutine(Handle_PlayPresentation(pProductionTuning, pPresentation, null), "ProductionPresentation_" + Spec.ProductionStructureID + UniqueInstanceID));
            }
        }

        private IEnumerator Handle_PlayPresentation(JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation pProductionTuning, JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation.JSON_Presentation pPresentationConfig, Action completionHandler = null)
        {
            // Copied before any delay so the selection at start is used even if the list is
            // cleared meanwhile.
            List<string> lstSelectedProductionVisuals = new List<string>(m_lst_strSelectedProductionVisuals);
            if (pPresentationConfig.Delay > 0f)
            {
                yield return new WaitForSeconds(pPresentationConfig.Delay);
            }

            // Groups are hidden before any are shown, so a visual listed in both ends up shown.
            // Group names are looked up directly in ToggleableVisuals, so each must be present
            // there.
            for (int iGroup = 0; iGroup < pPresentationConfig.VisualGroupsToHide.Count; ++iGroup)
            {
                string strGroup = pPresentationConfig.VisualGroupsToHide[iGroup];

                for (int iVisual = 0; iVisual < pProductionTuning.ToggleableVisuals[strGroup].Count; ++iVisual)
                {
                    string strVisualID = pProductionTuning.ToggleableVisuals[strGroup][iVisual];
                    BuildingObject.HideVisuals(strVisualID);
                }
            }

            for (int iGroup = 0; iGroup < pPresentationConfig.VisualGroups.Count; ++iGroup)
            {
                string strGroup = pPresentationConfig.VisualGroups[iGroup];

                for (int iVisual = 0; iVisual < pProductionTuning.ToggleableVisuals[strGroup].Count; ++iVisual)
                {
                    string strVisualID = pProductionTuning.ToggleableVisuals[strGroup][iVisual];

                    // A visual outside AllProductionVisuals always shows. A production visual
                    // shows only if it is in the selection copied at start, so just the randomly
                    // chosen variant of each group appears.
                    if (!pProductionTuning.AllProductionVisuals.Contains(strVisualID) || lstSelectedProductionVisuals.Contains(strVisualID))
                    {
                        BuildingObject.ShowVisuals(strVisualID);
                        // Each shown visual gets its own handler, which starts its animation chain
                        // at once.
                        ProgressPresentationHandler pHandler = new ProgressPresentationHandler(strVisualID, pPresentationConfig, BuildingObject, completionHandler);
                        m_lst_pProgressPresentations.Add(pHandler);
                    }
                }
            }
        }

        #endregion // PRESENTATION

        /// <summary>
        /// Plays a presentation's Animations list in order on one visual, starting each next
        /// animation from the previous one's completion callback. At the end it invokes the
        /// optional completion handler.
        /// </summary>
        private class ProgressPresentationHandler
        {
            private int m_iAnimationIndex;

            private string m_strVisualID;
            private JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation.JSON_Presentation m_pPresentationConfig;
            private BuildingObject m_pBuildingObject;
            private Action m_CompletionHandler;

            public ProgressPresentationHandler(string strVisualID, JSON_ProductionPresentation_WB2D.JSON_ProductionPresentation.JSON_Presentation pPresentationConfig, BuildingObject pBuildingObject, Action completionHandler = null)
            {
                m_iAnimationIndex = 0;
                m_strVisualID = strVisualID;
                m_pPresentationConfig = pPresentationConfig;
                m_pBuildingObject = pBuildingObject;
                m_CompletionHandler = completionHandler;

                // With no animations, the completion callback fires from the constructor: the
                // index goes from 0 to 1, which is at least the count of 0.
                if (pPresentationConfig.Animations.Count == 0)
                {
                    CompletionHandler();
                }
                else
                {
                    PlayAnimation();
                }
            }

            public void StopAnimation()
            {
                // Only detaches the completion callback; it does not halt playback already
                // requested from the view.
                m_CompletionHandler = null;
            }

            private void CompletionHandler()
            {
                // With two animations, index 0 plays first. Its completion moves the index to 1
                // and plays that animation, and the next completion moves it to 2 and reaches the
                // end callback.
                m_iAnimationIndex++;

                if (m_iAnimationIndex >= m_pPresentationConfig.Animations.Count)
                {
                    if (m_CompletionHandler != null)
                    {
                        m_CompletionHandler();
                    }
                }
                else
                {
                    PlayAnimation();
                }
            }

            private void PlayAnimation()
            {
                string strAnimationID = m_pPresentationConfig.Animations[m_iAnimationIndex].AnimationName;
                bool bLooping = m_pPresentationConfig.Animations[m_iAnimationIndex].Looping;

                BuildingView_2D pBuildingView = m_pBuildingObject.BaseView as BuildingView_2D;
                // CompletionHandler is passed as the view's callback, and that is what drives the
                // chain forward.
                pBuildingView.PlayAnimationForVisuals(m_strVisualID, strAnimationID, bLooping, CompletionHandler);
            }
        }
    }
}
