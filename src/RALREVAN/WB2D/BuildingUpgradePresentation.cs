/*
 * Runs a building upgrade from payment to reward. Handle_UpgradeBuilding checks and charges the
 * cost, offering an alternate payment where needed. It then either plays a presentation, in which
 * cost doobers fly to the building while the sub-level bar fills, or goes straight to
 * Handle_FinalizeUpgrade. On the presentation path, finalization is reached through the doober
 * completion callback, which may first open a decal selection menu. Finalization applies the
 * charged transaction, starts the upgrade, spawns level-up and reward doobers and releases touch.
 * m_pTouchBlocker and m_bDecalSelectionMenuPending are shared across all of these steps.
 */
namespace RALREVAN.WB2D
{
    using Debug = RALREVAN.WB.DebugCommandHandler;
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using RALREVAN.WB;
    using RALREVAN.TK2D;

    public class BuildingUpgradePresentation : GameComponent
    {
        /// <summary>
        /// Holds the most recently constructed instance. The finalizer clears it only if it still
        /// points at the instance being collected, so an older instance never clears a newer one.
        /// </summary>
        private static BuildingUpgradePresentation s_instance = null;

        static BuildingUpgradePresentation() { }

        public static BuildingUpgradePresentation Get
        {
            get { return s_instance; }
        }

        public BuildingUpgradePresentation()
        {
            s_instance = this;
        }

        ~BuildingUpgradePresentation()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Set after a successful payment on a building that will level up and has selectable
        /// decals. It stays set until Handle_FinalizeUpgrade ends or tracked coroutines are
        /// stopped.
        /// </summary>
        public bool DecalSelectionMenuPending { get { return m_bDecalSelectionMenuPending; } }

        /// <summary>
        /// Upgrades without any presentation. The requirement and the reward are both applied to
        /// ResourceManager at once, then the upgrade starts and listeners are notified. The reward
        /// is returned for the caller's use.
        /// </summary>
        public ResourceCollection UpgradeBuilding_NoPresentation(BuildingObject pBuildingObject)
        {
            ResourceCollection pRequirements = pBuildingObject.GetResourceRequirementForUpgrade();
            ResourceManager.Get.ApplyTransaction(pRequirements);

            ResourceCollection pReward = pBuildingObject.GetBuildingUpgradeReward();
            ResourceManager.Get.ApplyTransaction(pReward);

            pBuildingObject.StartUpgrade();

            EventHandler.Get.Notify_BuildingUpgraded(pBuildingObject);

            return pReward;
        }

        // Overloads
        public virtual void Shutdown()
        {
            // Releases touch in case shutdown interrupts a presentation that blocked it. Stopping
            // tracked coroutines also clears the pending decal flag, through the override below.
            m_pTouchBlocker.UnblockTouch();
            StopAllTrackedCoroutines();
        }

        /// <summary>
        /// Coroutine that pays for an upgrade and hands off to the presentation or to instant
        /// finalization. Only the Success and Failed results are acted on; any other result leaves
        /// the building and the menu untouched.
        /// </summary>
        public IEnumerator Handle_UpgradeBuilding(ResourceCollection pUpgradeCost, List<string> lst_strResourcesInOrder, BuildingObject pBuildingObject)
        {
            // Resources already covered by order help for this building are subtracted, so only
            // the remainder is checked and charged.
            ResourceCollection pUpgradeCost_MinusSocialHelp = BuildingOrderHelpManager.Get.GetOrderMinusHelpedResources(pUpgradeCost, pBuildingObject);

            ResourceTransactionManager.ResourceTransactionResult pResult = new ResourceTransactionManager.ResourceTransactionResult();
            // Waits until the check finishes. pResult is filled in by that coroutine, so it must
            // not be read before this yield returns.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceTransactionManager.Get.CheckTransactionOrOfferAlternate(pUpgradeCost_MinusSocialHelp, "Default", pResult, "BuildingUpgrade", false), string.Empty));
            if (pResult.State == ResourceTransactionManager.TransactionResults.Success)
            {
                // The help task is cancelled in a coroutine that is started but not waited on.
                RALREVANEngine.Get.StartCoroutine(BuildingOrderHelpManager.Get.TrackCoroutine(BuildingOrderHelpManager.Get.CancelAndDeleteHelpTaskForBuilding(pBuildingObject), string.Empty));
                AudioManager.Get.PlayAudio(AudioClipContexts.Get.Building_OrderFulfilled);

                // Need 2 copies of the upgrade cost (one to be charged and one to be represented, because 
                // the ResourceChargedTransaction will have been finalized by the time we start our little
                // presentation).
                ResourceCollection pTransactionCost = pResult.ChargedTransaction;
                ResourceCollection pSudoResources = new ResourceCollection();
                System.Collections.Generic.Dictionary<string, long>.KeyCollection.Enumerator enumerator = pUpgradeCost.GetResourceCodes().GetEnumerator();
                while (enumerator.MoveNext())
                {
                    string strResource = enumerator.Current;
                    // Each displayed count is the larger of the amount owned and the amount the
                    // cost asks for; the cost is negated, so its entries are held as negative
                    // counts. Example: with a cost entry of -30, owning 10 shows 30 and owning 50
                    // shows 50.
                    pSudoResources.SetResourceCount(strResource, System.Math.Max(ResourceManager.Get.GetResourceCount(strResource), -pUpgradeCost.GetResourceCount(strResource)));
                }
                
                // Adds this order's alternate payment to the running total for the current level.
                pBuildingObject.AlternateCostSpentOnLevel += pResult.AlternateCostSpent;

                Menu_Context_Building_Upgrade pMenu = GetMenu();
                if (pMenu != null)
                {
                    pMenu.UpdateUpgradeResourceDisplay(pUpgradeCost, pSudoResources);
                    pMenu.HideUpgradeReadyButtons();
                }

                // A decal menu is pending only if this order completes the level and there are
                // decals to choose from. Icon loading starts now, before the presentation runs.
                bool bPendingDecalSelectionMenu = pBuildingObject.WillLevelUpWithCurrentUpgradeOrder() && pBuildingObject.NextSelectableDecals.Count > 0;
                if (bPendingDecalSelectionMenu)
                {
                    m_bDecalSelectionMenuPending = true;
                    LogEvent_StructureUpgraded(pBuildingObject);

                    RALREVAN.WB.ResourceLoadingManager.Get.BeginLoadingSelectableDecalIcons(pBuildingObject.NextSelectableDecals);
                }

                // With instantaneous upgrades, the presentation is skipped and finalization runs
                // with no decal (-1). Otherwise, finalization is reached later through
                // DooberTransactionComplete.
                if(!DebugOptions.Get.BuildingUpgradesAreInstantaneous)
                    yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Presentation(pUpgradeCost, pTransactionCost, lst_strResourcesInOrder, pBuildingObject), string.Empty));
                else
		            {
                    // The level-up check is made here, before Handle_FinalizeUpgrade calls
                    // StartUpgrade.
                    bool bBuildingLeveledUp = pBuildingObject.WillLevelUpWithCurrentUpgradeOrder();
                    yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_FinalizeUpgrade(-1, pBuildingObject, bBuildingLeveledUp, pTransactionCost), string.Empty));
		            }
            }
            else if (pResult.State == ResourceTransactionManager.TransactionResults.Failed)
            {
                Menu_Context_Building_Upgrade pMenu = GetMenu();
                // On failure, the menu is told only when the IAP feature is disabled.
                if (pMenu != null && !FeaturesManager.Get.IsFeatureEnabled("IAP"))
                    pMenu.HandleIAPDisabled();
            }
        }

        /// <summary>
        /// Completes the upgrade after payment. A decal index outside NextSelectableDecals, such as
        /// -1, means no decal was chosen. Touch stays blocked from here until the end of this
        /// coroutine. The reward is read here but is not applied through ResourceManager in this
        /// method; it is only handed to the doober manager.
        /// </summary>
        public IEnumerator Handle_FinalizeUpgrade(int iSelectedDecalIndex, BuildingObject pBuildingObject, bool bBuildingLeveledUp, ResourceCollection pTransactionCost)
        {
            m_pTouchBlocker.BlockTouch();

            BuildingObject.SelectableDecal pSelectedDecal = null;
            if (iSelectedDecalIndex >= 0 && iSelectedDecalIndex < pBuildingObject.NextSelectableDecals.Count)
            {
                pSelectedDecal = pBuildingObject.NextSelectableDecals[iSelectedDecalIndex];
            }

            // The charged transaction is applied to the resource totals only now, at finalization,
            // not when the payment check succeeded.
            ResourceManager.Get.ApplyTransaction(pTransactionCost);

            ResourceCollection pReward = pBuildingObject.GetBuildingUpgradeReward();
            pBuildingObject.StartUpgrade();

            if (pSelectedDecal != null)
            {
                // The decal presentation is awaited before any level-up doober is spawned.
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_SelectedDecalPresentation(pSelectedDecal, iSelectedDecalIndex, pBuildingObject), string.Empty));
            }

            if (bBuildingLeveledUp)
            {
                string strMarker_Doober = "Resource Doober Spawn (good)";
                string strMarkerType_DooberGround = "Resource Doober Spawn On Ground (good)";
                Vector2 vGridOffset_Ground;
                float fStart_GridHeight;
                // Looks up the two doober spawn markers on the building to get a grid offset and a
                // height. Only the offset is used below.
                GameUtility.GetGridLocationAndHeightForMarker(pBuildingObject, strMarker_Doober, strMarkerType_DooberGround, out vGridOffset_Ground, out fStart_GridHeight);

                // The resource and context come from the virtual hooks, which return null unless a
                // subclass overrides them.
                RALREVAN.WB.ResourceDooberManager.Get.CreateResourceDooberAtGridLocation(pBuildingObject.GridLocation.ToV2() + vGridOffset_Ground, GetBuildingLevelUpDooberResource(pBuildingObject), pBuildingObject.Level, GetBuildingLevelUpDooberContext(pBuildingObject));
            }

            EventHandler.Get.Notify_BuildingUpgraded(pBuildingObject);

            // The delay is zero when either quick building upgrade or instantaneous upgrades is
            // on; otherwise it is the tuned delay from JSON data.
            float fDelay_BuildingUpgradeAfterBuildingDoober = !Debug.Get.QuickBuildingUpgrade && !DebugOptions.Get.BuildingUpgradesAreInstantaneous ? JSONData.Get.Menus_WB.Context_Building_Upgrade.Delay_BuildingUpgradeAfterBuildingDoober : 0;
            yield return new WaitForSeconds(fDelay_BuildingUpgradeAfterBuildingDoober);

            // display reward doobers
            List<RALREVAN.TK2D.ResourceDoober> lst_pRewardDoobers = RALREVAN.WB.ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(pBuildingObject, pReward, GetUpgradeRewardDooberContext(), true);
            ConfigureRewardDoobers(lst_pRewardDoobers);

			if(!bBuildingLeveledUp)
			{
                Menu_Context_Building_Upgrade pMenu = GetMenu();
                if (pMenu != null)
                    pMenu.Refresh();
			}
			
            // Clearing the flag and unloading decal icons here covers both the decal and the
            // no-decal paths.
            m_bDecalSelectionMenuPending = false;
            RALREVAN.WB.ResourceLoadingManager.Get.UnloadSelectableDecalIcons();

            m_pTouchBlocker.UnblockTouch();
            yield break;
        }

        public override void StopAllTrackedCoroutines()
        {
            // Clears the flag first, because a stopped coroutine would never reach the reset at
            // the end of Handle_FinalizeUpgrade.
            m_bDecalSelectionMenuPending = false;

            base.StopAllTrackedCoroutines();
        }

        // Methods
        protected virtual void ConfigureRewardDoobers(List<RALREVAN.TK2D.ResourceDoober> lst_pRewardDoobers)
        {
        }

        /// <summary>
        /// Context string used when creating reward doobers; subclasses may override it.
        /// </summary>
        protected virtual string GetUpgradeRewardDooberContext()
        {
            return "BuildingUpgradeReward";
        }

        /// <summary>
        /// Both level-up doober hooks return null by default. They are only called when the
        /// building levels up during finalization.
        /// </summary>
        protected virtual string GetBuildingLevelUpDooberContext(BuildingObject pBuildingObject)
        {
            return null;
        }

        protected virtual string GetBuildingLevelUpDooberResource(BuildingObject pBuildingObject)
        {
            return null;
        }

        /// <summary>
        /// Plays the chosen decal's selection effects and bounces its visuals. Each emitter ID is
        /// looked up in the building's art spec and skipped if it is absent. On a flipped building
        /// the emitter's x offset is mirrored, so a center of (12, 5) becomes (-12, 5). The
        /// coroutine ends when the bounce coroutine ends.
        /// </summary>
        protected virtual IEnumerator Handle_SelectedDecalPresentation(BuildingObject.SelectableDecal pSelectedDecal, int iSelectedDecalIndex, BuildingObject pBuildingObject)
        {
            BuildingView_2D pBuildingView = pBuildingObject.BaseView as BuildingView_2D;

            List<RALREVANVisual2D> lst_pVisuals = pBuildingView.GetVisuals(pSelectedDecal.BaseDecalSpec.VisualID);

            for (int i = 0; i < pSelectedDecal.BaseDecalSpec.SelectionEmitterIDs.Length; ++i)
            {
                int iEmitterID = pSelectedDecal.BaseDecalSpec.SelectionEmitterIDs[i];
                WorldObjectArtSpec.Emitter pEmitterData = pBuildingObject.GetArtSpec().GetEmitterFromID(iEmitterID);
                if (pEmitterData != null)
                {
                    Vector2 vEmitterPos = pEmitterData.Center;
                    if (pBuildingObject.Flipped)
                    {
                        vEmitterPos.x = -vEmitterPos.x;
                    }
                    VFXManager.RALREVANParticleSystem pEmitter = VFXManager.Get.CreateVFX(pEmitterData.EffectID, pBuildingView.GetParentObject().transform, vEmitterPos, 0.0f, "World");
                    VFXManager.Get.RegisterVFX(pEmitter);
                }
            }

            AudioManager.Get.PlayAudio(AudioClipContexts.Get.Building_DecorationPlaced);

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pBuildingView.Handle_BounceVisuals(lst_pVisuals), string.Empty));
        }

        /// <summary>
        /// Hook called when a decal menu becomes pending; it is empty here.
        /// </summary>
        protected virtual void LogEvent_StructureUpgraded(BuildingObject pBuildingObject)
        {
        }

        // Private stuff
        private IEnumerator Handle_Presentation(ResourceCollection pSudoUpgradeCost, ResourceCollection pTransactionCost, List<string> lst_strResourcesInOrder, BuildingObject pBuildingObject)
        {
            int iNumResources = pSudoUpgradeCost.GetResourceCodes().Count;

            // Quick debug upgrades use a separate doober context and no spacing between doobers.
            string strDooberContext = !Debug.Get.QuickBuildingUpgrade ? "BuildingUpgradeCost" : "BuildingUpgradeCost_Quick";
            float fBetweenDooberDelay = !Debug.Get.QuickBuildingUpgrade ? JSONData.Get.Menus_WB.Context_Building_Upgrade.Delay_BetweenResourceDoobers : 0;
            float fTotalTime = 0.0f;
            fTotalTime += fBetweenDooberDelay * (iNumResources - 1);
            DooberBehaviorSpec pSpec = DooberBehaviorSpecManager.Get.GetDooberBehaviorSpecForResourceCategoryAndContext("ProductionGood", strDooberContext);
            DooberEjectionSpec pEjectionSpec = pSpec.EjectionSpec;

            fTotalTime += pEjectionSpec.EjectionDelay;
            fTotalTime += pEjectionSpec.FadeOutDelay;
            fTotalTime += pEjectionSpec.FadeOutTime;

            // Both values are read before finalization starts the upgrade, and they bound the bar
            // animation.
            float fStartProgress = pBuildingObject.GetSubLevelProgress();
            float fEndProgress = pBuildingObject.GetSubLevelProgressAfterCurrentUpgradeOrder();

            yield return CoroutineCaches.NextFrame;
            // The coroutine handle is passed to the completion callback, so finalization waits for
            // the bar to finish.
            Coroutine pProgressBar_Coroutine = RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_SublevelProgressBar(fStartProgress, fEndProgress, pSudoUpgradeCost, fBetweenDooberDelay, pEjectionSpec.FadeOutDelay), string.Empty));

            // Blocked here and unblocked in DooberTransactionCompleteImpl, through the same
            // blocker passed in the completion parameters.
            m_pTouchBlocker.BlockTouch();

            // Doobers are created from the upgrade cost at the building's grid location and spaced
            // by fBetweenDooberDelay.
            RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec pDooberCreationSpec = new RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec(pSudoUpgradeCost, pBuildingObject.GridLocation.ToV2(), fBetweenDooberDelay, "Upgrade Doober End", "Upgrade Doober Shadow", strDooberContext, DooberTransaction.DooberPositionType.Grid);
            // DooberBeganFading receives a resource index plus the first object array, and
            // DooberTransactionComplete receives the second array.
            RALREVAN.WB.DooberTransactionManager.Get.CreateDooberTransaction(
                pDooberCreationSpec,

                // Current
                DooberBeganFading, new object[] { pBuildingObject },

                // Complete
                DooberTransactionComplete, new object[] { pProgressBar_Coroutine, pBuildingObject, m_pTouchBlocker, pTransactionCost });
        }

        /// <summary>
        /// Unpacks the parameters in the order they were packed in Handle_Presentation; a change to
        /// either list must be mirrored in the other.
        /// </summary>
        void DooberTransactionComplete(params object[] pParams)
        {
            Coroutine pProgressBar = pParams[0] as Coroutine;
            BuildingObject pBuildingObject = pParams[1] as BuildingObject;
            TouchBlocker pTouchBlocker = pParams[2] as TouchBlocker;
            ResourceCollection pTransactionCost = pParams[3] as ResourceCollection;

            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DooberTransactionCompleteImpl(pProgressBar, pBuildingObject, pTouchBlocker, pTransactionCost), string.Empty));
        }

        /// <summary>
        /// Waits for the progress bar, then decides how to finish. A level-up with decals waits
        /// until no level-up presentation or menu is showing, then opens decal selection for the
        /// next level with the charged cost. Every other case finalizes with no decal. Tools are
        /// deactivated on any level-up.
        /// </summary>
        IEnumerator DooberTransactionCompleteImpl(Coroutine pProgressBar, BuildingObject pBuildingObject, TouchBlocker pTouchBlocker, ResourceCollection pTransactionCost)
        {
            yield return pProgressBar;

            bool bBuildingLeveledUp = pBuildingObject.WillLevelUpWithCurrentUpgradeOrder();
            if (bBuildingLeveledUp)
            {
                if (pBuildingObject.NextSelectableDecals.Count > 0)
                {
                    // Let the level up animations complete first
                    while (LevelUpManager.Get.IsPresenting() || Menu_LevelUp.Get.Showing)
                    {
                        yield return CoroutineCaches.NextFrame;
                    }
                    Menu_DecalSelection.Get.Create(pBuildingObject, pBuildingObject.Level + 1, pTransactionCost);
                }
                else
                {
                    RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Get.Handle_FinalizeUpgrade(-1, pBuildingObject, true, pTransactionCost), string.Empty));
                }

                ToolManager.Get.DeactivateActiveTools();
            }
            else
            {
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_FinalizeUpgrade(-1, pBuildingObject, false, pTransactionCost), string.Empty));
            }

            pTouchBlocker.UnblockTouch();
        }

        /// <summary>
        /// Fade callback that hides the given resource's entry in the menu, if the menu is open,
        /// and bounces the building view.
        /// </summary>
        private void DooberBeganFading(int iResourceIndex, params object[] pParams)
        {
            BuildingObject pBuildingObject = pParams[0] as BuildingObject;

            Menu_Context_Building_Upgrade pMenu = GetMenu();
            if (pMenu != null)
                pMenu.HideUpgradeResourceDisplay(iResourceIndex);

            (pBuildingObject.BaseView as BuildingView_2D).Bounce();
        }

        /// <summary>
        /// Animates the level bar across the doober sequence. Each resource gets an equal share of
        /// the start-to-end range. With three resources, the slots cover 0 to 1/3, 1/3 to 2/3 and
        /// 2/3 to 1, with cumulative starts of 0, 1/3 and 2/3.
        /// </summary>
        private IEnumerator Handle_SublevelProgressBar(float fSubLevelStartProgress, float fSubLevelEndProgress, ResourceCollection pDooberResourceCollection, float fDelayBetweenDoobers, float fDelayBeforeDooberBeginsFading)
        {
            // Timing
            float fDelay_BeforeBarBeginsMovingAfterDooberBeginsFading = JSONData.Get.Menus_WB.Context_Building_Upgrade.Delay_BeforeBarBeginsMovingAfterDooberBeginsFading;
            float fDuration_BarSubJumpMovement = JSONData.Get.Menus_WB.Context_Building_Upgrade.Duration_BarSubJumpMovement;

            float fElapsedTime = 0;

            List<string> lst_strResources = new List<string>(pDooberResourceCollection.GetResourceCodes());

            Dictionary<string, int> dct_strResource_to_iETPTContribution = new Dictionary<string, int>();
            List<float> lst_fPortions = new List<float>();
            List<float> lst_fCumulativePortionBefore = new List<float>();
            int iTotalETPT = 0;
            int iNumResources = lst_strResources.Count;
            for (int i = 0; i < iNumResources; ++i)
            {
                string strResourceCode = lst_strResources[i];
                ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strResourceCode);
                int iETPT = pProductionGoodSpec.EstimatedTotalProductionTimeInSeconds * System.Math.Abs((int)pDooberResourceCollection.GetResourceCount(strResourceCode));
                dct_strResource_to_iETPTContribution.Add(strResourceCode, iETPT);
                iTotalETPT += iETPT;
            }

            float fCumulativePortionBefore = 0.0f;
            for (int i = 0; i < iNumResources; ++i)
            {
                float fPortion = 1.0f / lst_strResources.Count;
                lst_fPortions.Add(fPortion);
                lst_fCumulativePortionBefore.Add(fCumulativePortionBefore);
                fCumulativePortionBefore += fPortion;
            }

            while (true)
            {
                float fTimeMinusInitialDelay = fElapsedTime - fDelayBeforeDooberBeginsFading;
                // Picks the current slot from the time since the first fade, divided by the
                // spacing and clamped to a valid index. Example: with spacing 0.5, first fade at
                // 1.0 and elapsed time 1.7, 0.7/0.5 gives 1.4, so slot 1, 0.2 seconds into that
                // slot. With no spacing, every slot collapses to the last one once the first fade
                // starts.
                int iIndex = fDelayBetweenDoobers > 0 ? System.Math.Max(System.Math.Min(Mathf.FloorToInt(fTimeMinusInitialDelay / fDelayBetweenDoobers), iNumResources - 1), 0) : (fTimeMinusInitialDelay >= 0 ? System.Math.Max(iNumResources - 1, 0) : 0);
                float fTimeWithinIndex = fTimeMinusInitialDelay - iIndex * fDelayBetweenDoobers;
                // The time within the slot is mapped onto 0 to 1 across the window from the bar's
                // start delay to that delay plus the jump duration. That fraction is then mapped
                // through the slot's share onto total progress, and from there onto the sub-level
                // range.
                float fProgressWithinSubJump = RALREVAN.Util.Math.GetInterpolatedValue(0, 1, fDelay_BeforeBarBeginsMovingAfterDooberBeginsFading, fDelay_BeforeBarBeginsMovingAfterDooberBeginsFading + fDuration_BarSubJumpMovement, fTimeWithinIndex);
                float fSubJumpStartProgress = lst_fCumulativePortionBefore[iIndex];
                float fSubJumpEndProgress = fSubJumpStartProgress + lst_fPortions[iIndex];
                float fTotalJumpProgress = RALREVAN.Util.Math.GetInterpolatedValue(fSubJumpStartProgress, fSubJumpEndProgress, fProgressWithinSubJump);
                float fSublevelProgress = RALREVAN.Util.Math.GetInterpolatedValue(fSubLevelStartProgress, fSubLevelEndProgress, fTotalJumpProgress);

                Menu_Context_Building_Upgrade pMenu = GetMenu();
                if (pMenu != null)
                {
                    pMenu.SetLevelBarProgress(fSublevelProgress);

                    // The loop ends only once the last slot's jump reaches exactly 1. It also ends
                    // at once if no upgrade menu is open, which lets the completion callback
                    // waiting on it proceed.
                    if (iIndex >= lst_strResources.Count - 1 && fProgressWithinSubJump == 1)
                    {
                        yield break;
                    }
                }
                else
                {
                    yield break;
                }

                yield return CoroutineCaches.NextFrame;
                // Elapsed time is advanced after the wait, so the first pass computes with zero
                // elapsed time.
                fElapsedTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// Returns the upgrade menu only when the interact tool is active and its context menu is
        /// an upgrade menu; every caller must handle null.
        /// </summary>
        private Menu_Context_Building_Upgrade GetMenu()
        {
            if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
            {
                Tool_InteractWithObject pTool = ToolManager.Get.GetTool<Tool_InteractWithObject>();
                if (pTool.ContextMenu != null)
                    return pTool.ContextMenu.BaseMenu as Menu_Context_Building_Upgrade;
            }
            return null;
        }

        // Building upgrade information
        private bool m_bDecalSelectionMenuPending = false;
        private TouchBlocker m_pTouchBlocker = new TouchBlocker();
    }
}
