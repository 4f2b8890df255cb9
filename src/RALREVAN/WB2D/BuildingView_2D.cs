/*
 * Builds and runs the 2D on-screen view of one building: a positioning root, a flipping root under
 * it, and separate main and ground layer roots that hold Spine skeletons or TK2D sprites chosen
 * from the art spec for the current phase string. Callers set a phase through
 * SetVisualStateFromObjectState or SetVisualState_Placing, both of which lead to CreateVisuals;
 * that method rebuilds every visual. When a phase transition is configured, it also spawns a
 * second instance of this class holding the old phase's visuals. Update then counts down timers
 * that hide, reveal, animate and finally rebuild the new visuals. Placement tinting, grabber
 * sprites, bubble views, persistent particle effects and per-visual-ID hide flags live in fields
 * that CreateVisuals and RefreshVisibility reapply after each rebuild. Update must run every frame
 * for transitions, tint glow and animation helpers to advance, and Destroy releases what this
 * instance owns except the two static roots shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.TK2D;
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class BuildingView_2D :
        WB.BuildingView,
        IDestroyable,
        WB.WorldObjectView
    {
        /// <summary>
        /// Every live visual for the current phase, in creation order; RefreshVisibility, tinting
        /// and ForceUpdateAnimation walk this list.
        /// </summary>
        private List<RALREVANVisual2D> m_lst_pVisuals_Assets = new List<RALREVANVisual2D>();
        /// <summary>
        /// Maps each live visual to its art asset spec and its CanShow flag; every visual in the
        /// asset list has an entry, because both are filled together in CreateVisuals and cleared
        /// together in DestroyVisuals.
        /// </summary>
        private Dictionary<RALREVANVisual2D, VisualInfo> m_dct_pVisual_to_pInfo = new Dictionary<RALREVANVisual2D, VisualInfo>();

        /// <summary>
        /// Visual IDs hidden through HideVisuals; kept across rebuilds so CreateVisuals can hide
        /// the same IDs again on the freshly created visuals.
        /// </summary>
        private List<string> m_lst_strVisualIDsTurnedOff = new List<string>();

        /// <summary>
        /// Bubble views that follow this building's flip and the HideBubbles/ShowBubbles state.
        /// </summary>
        private List<BubbleView_2D> m_lst_pRegisteredBubbleViews = new List<BubbleView_2D>();

        /// <summary>
        /// Looping effects created for the current phase; they are enabled or disabled with
        /// m_bShowing and force-stopped when the phase changes.
        /// </summary>
        private List<VFXManager.DelayedParticleSystem> m_lst_pPersistentParticles = new List<VFXManager.DelayedParticleSystem>();

        // static
        private static GameObject s_pGameObject_BuildingRoot;
        /// <summary>
        /// Shared by every building view and created once by the first constructor; grabber sprites
        /// live here, outside each building's flipping root, so they are not mirrored by the
        /// negative X scale.
        /// </summary>
        private static GameObject s_pGameObject_BuildingGrabbers;

        // instance
        private WB.BuildingObject m_pBuildingObject;
        /// <summary>
        /// The building type this view draws; art specs are looked up from it by index.
        /// </summary>
        private WB.BuildingSpec m_pBuildingSpec;
        /// <summary>
        /// Art spec currently in use; replaced by RefreshArtConfig and SetArtConfig, which rebuild
        /// the visuals when it changes.
        /// </summary>
        private WB.WorldObjectArtSpec m_pArtSpec;

        /// <summary>
        /// Parent of both layer roots; its X scale is set to -1 or 1 to mirror the building, and it
        /// also hosts VFX.
        /// </summary>
        private GameObject m_pFlippingRootObject;
        /// <summary>
        /// Top of this view's hierarchy; it carries the world position and the global sorting
        /// depth.
        /// </summary>
        private GameObject m_pPositioningRootObject;

        /// <summary>
        /// Parent of non-ground visuals; the main animation helper moves this transform.
        /// </summary>
        private GameObject m_pMainLayersRootObject;
        /// <summary>
        /// Parent of ground visuals; it can be hidden during a transition and animated separately
        /// when the config asks for it.
        /// </summary>
        private GameObject m_pGroundLayerRootObject;

        /// <summary>
        /// A second view holding the previous phase's visuals while a transition plays; null when
        /// no transition is running.
        /// </summary>
        private BuildingView_2D m_pOldView = null;

        /// <summary>
        /// Created only for buildings that can move; null otherwise, so the grabber show/hide
        /// methods need a movable building.
        /// </summary>
        private tk2dSprite m_pSprite_Grabber;
        private tk2dSprite m_pSprite_GrabberOverlay;

        /// <summary>
        /// Phase string that was current before the last DestroyVisuals; CreateVisuals uses null
        /// here to skip one-shot VFX on the first build.
        /// </summary>
        private string m_strPreviousVisualState;
        /// <summary>
        /// Phase string such as "CS", "BF", "L2" or "PL"; null between DestroyVisuals and the
        /// assignment that follows it in CreateVisuals.
        /// </summary>
        private string m_strCurrentVisualState;

        /// <summary>
        /// Lazily created on the first visual that has a VisualID; null until then, which is why
        /// the lookup methods check it.
        /// </summary>
        private Dictionary<string, List<RALREVANVisual2D>> m_dct_strVisualID_to_lst_pVisuals;

        /// <summary>
        /// Computes the colour for placement and unique-object highlighting; Update advances its
        /// glow cycle.
        /// </summary>
        private WB.ContextualTinter m_pTinter;

        /// <summary>
        /// Created on first use by RunBuildingAnimation and ticked by Update; the ground helper
        /// exists only once a config with Animate_Ground has run.
        /// </summary>
        private AnimatedViewHelper m_pMainAnimatedViewHelper;
        private AnimatedViewHelper m_pGroundAnimatedViewHelper;

        /// <summary>
        /// Master visibility switch; false hides every visual and disables persistent particles
        /// regardless of per-visual flags.
        /// </summary>
        private bool m_bShowing;
        /// <summary>
        /// Remembered so bubble views registered later start hidden too.
        /// </summary>
        private bool m_bHidingBubbles;
        private bool m_bFlipped;

        /// <summary>
        /// While true, Update reapplies the tinter colour each frame and sorting uses the placing
        /// depth.
        /// </summary>
        private bool m_bBeingPlaced;
        private bool m_bUniqueObjectActive;

        /// <summary>
        /// Null when the art spec has no time interval collection; RefreshVisibility then shows
        /// only AlwaysOn visuals.
        /// </summary>
        private TimeIntervalChecker m_pTimeChecker;

        /// <summary>
        /// Seconds left before the old view is destroyed.
        /// </summary>
        private float m_fTimer_OldVisuals;
        /// <summary>
        /// Seconds the new visuals stay hidden at the start of a transition.
        /// </summary>
        private float m_fDelay_NewVisuals;
        /// <summary>
        /// Seconds left in the whole new-visual transition, including the delay; FinishTransition
        /// runs when it reaches zero.
        /// </summary>
        private float m_fTimer_NewVisuals;
        /// <summary>
        /// Seconds after the new-visual delay before the ground layer is shown again.
        /// </summary>
        private float m_fDelay_ShowGround;
        /// <summary>
        /// Seconds before the old view hides the visual IDs listed in the transition config; zero
        /// means no toggle is pending.
        /// </summary>
        private float m_fDelay_Toggle_OldVisuals;

        /// <summary>
        /// Config for the transition now running, taken from the old-phase/new-phase table in
        /// Handle_PhaseTransition.
        /// </summary>
        private JSON_Tuning_WB2D.JSON_BuildingTransition m_pTransitionConfig;
        /// <summary>
        /// Set when the transition has a new-visual animation; Update clears it after running that
        /// animation once the new visuals are showing.
        /// </summary>
        private bool m_bRunAnimation_NewVisuals;

        /// <summary>
        /// Builds the empty object hierarchy and the tinter but no visuals; visuals appear only
        /// after a phase is set. A null building object is accepted (the art spec then falls back
        /// to the spec's default, and no grabber is made), but Handle_PhaseTransition and
        /// Notify_Selected read the building object, so they need a non-null one.
        /// </summary>
        public BuildingView_2D(
            WB.BuildingSpec pSpec,
            WB.BuildingObject pBuildingObject)
        {
            var strArtConfigName = pSpec.DefaultArtSpec.ArtConfigName;
            // The static roots are created under the world root on first construction and reused
            // for the lifetime of the program.
            if (s_pGameObject_BuildingRoot == null)
            {
                s_pGameObject_BuildingRoot = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject(
                    "Buildings",
                    WorldView.Get.RootObject);

                s_pGameObject_BuildingGrabbers = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject(
                    "Building Grabbers",
                    s_pGameObject_BuildingRoot);
            }

            // Both per-instance roots are named after the default art config name, which is
            // helpful when reading the scene hierarchy.
            this.m_pPositioningRootObject = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject(
                strArtConfigName,
                s_pGameObject_BuildingRoot);

            this.m_pFlippingRootObject = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject(
                strArtConfigName,
                this.m_pPositioningRootObject);

            this.m_pMainLayersRootObject = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject(
                "Main Layers",
                this.m_pFlippingRootObject);

            this.m_pGroundLayerRootObject = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject(
                "Ground Layers",
                this.m_pFlippingRootObject);

            this.m_pBuildingSpec = pSpec;
            this.m_pBuildingObject = pBuildingObject;
            if (this.m_pBuildingObject != null)
            {
                // A placed building may use an art spec other than the default, so the building
                // object is asked first.
                this.m_pArtSpec = this.m_pBuildingObject.GetArtSpec();
            }
            else
            {
                this.m_pArtSpec = this.m_pBuildingSpec.DefaultArtSpec;
            }

            var pPlacementTuning = JSONData.Get.Tuning_WB.ObjectPlacement;
            this.m_pTinter = new WB.ContextualTinter(
                pPlacementTuning.Color_CanPlace.ToColor(),
                pPlacementTuning.Color_UniqueAvailable.ToColor(),
                pPlacementTuning.Color_CannotPlace.ToColor(),
                pPlacementTuning.GlowCycleTime);

            // Views start visible; a transition with a new-visual delay turns this off
            // temporarily.
            m_bShowing = true;

            if (m_pArtSpec.TimeIntervalCollection != null)
            {
                this.m_pTimeChecker = m_pArtSpec.TimeIntervalCollection.SpawnTimeChecker();
            }

            // Grabber
            if (m_pBuildingObject != null)
            {
                // Only movable buildings get a grabber; its overlay asset is picked by the spec's
                // grabber category, used as a string key into the asset map.
                if (m_pBuildingObject.CanMove())
                {
                    var iStructureGrabberCategory = m_pBuildingSpec.StructureGrabberCategory;
                    m_pSprite_Grabber = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(
                        null,
                        JSONData.Get.AssetMap_WB2D.BuildingView2D.Asset_Grabber,
                        (float)SpriteDepths.Get.InGame_BuildingGrabber,
                        s_pGameObject_BuildingGrabbers.transform);

                    m_pSprite_GrabberOverlay = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(
                        null,
                        JSONData.Get.AssetMap_WB2D.BuildingView2D.Assets_GrabberOverlay[iStructureGrabberCategory.ToString()],
                        (float)SpriteDepths.Get.InGame_BuildingGrabber_Overlay,
                        s_pGameObject_BuildingGrabbers.transform);

                    // A category switched off in StructureGrabber keeps this grabber hidden from
                    // the start.
                    if (!StructureGrabber.Get.IsCategoryOn(iStructureGrabberCategory))
                    {
                        this.HideGrabber();
                    }
                }
            }
        }

        /// <summary>
        /// The flipping root, so effects parented here mirror with the building.
        /// </summary>
        public GameObject VFXRoot
        {
            get { return m_pFlippingRootObject; }
        }

        /// <summary>
        /// Placing always goes through the state-change path, so a transition from the current
        /// phase to "PL" runs if one is configured.
        /// </summary>
        public override void SetVisualState_Placing()
        {
            CreateVisuals(
                "PL",
                true,
                true);
        }

        /// <summary>
        /// Turns a building state and art level into a phase string and rebuilds the visuals; for
        /// example Idle at level 3 gives "L3". Upgrading and Restoring both produce "U" plus the
        /// level, while WaitingForRestoreCompletion produces "UF" plus the level. States not listed
        /// leave the visuals unchanged.
        /// </summary>
        public override void SetVisualStateFromObjectState(
            WB.BuildingState eState,
            int iCurrentArtLevelOrNewArtLevelIfUpgradingOrRestoring = 0,
            bool bCreateVFX = true,
            bool bHandleStateChange = true)
        {
            // While the simulation says to ignore phase changes, the current visuals stay as they
            // are.
            if (WB.SimulationManager.Get.ShouldIgnoreBuildingPhaseChange() == true)
            {
                return;
            }

            switch (eState)
            {
                case WB.BuildingState.Constructing:
                    CreateVisuals(
                        "CS",
                        bHandleStateChange,
                        bCreateVFX);
                    break;

                case WB.BuildingState.WaitingForConstructionCompletion:
                    CreateVisuals(
                        "BF",
                        bHandleStateChange,
                        bCreateVFX);
                    break;

                case WB.BuildingState.WaitingForRestoreCompletion:
                    CreateVisuals(
                        "UF" + iCurrentArtLevelOrNewArtLevelIfUpgradingOrRestoring.ToString(),
                        bHandleStateChange,
                        bCreateVFX);
                    break;

                case WB.BuildingState.Idle:
                    CreateVisuals(
                        "L" + iCurrentArtLevelOrNewArtLevelIfUpgradingOrRestoring.ToString(),
                        bHandleStateChange,
                        bCreateVFX);
                    break;

                case WB.BuildingState.Upgrading:
                    CreateVisuals(
                        "U" + iCurrentArtLevelOrNewArtLevelIfUpgradingOrRestoring.ToString(),
                        bHandleStateChange,
                        bCreateVFX);
                    break;

                case WB.BuildingState.Restoring:
                    CreateVisuals(
                        "U" + iCurrentArtLevelOrNewArtLevelIfUpgradingOrRestoring.ToString(),
                        bHandleStateChange,
                        bCreateVFX);
                    break;
            }
        }

        /// <summary>
        /// If bubbles are being hidden, the newly added view is hidden at once so it matches the
        /// others.
        /// </summary>
        public override void RegisterBubbleView(WB.BubbleView pBubbleView)
        {
            m_lst_pRegisteredBubbleViews.Add(pBubbleView as BubbleView_2D);
            if (m_bHidingBubbles == true)
            {
                m_lst_pRegisteredBubbleViews[m_lst_pRegisteredBubbleViews.Count - 1].Hide();
            }
        }

        public override void UnregisterBubbleView(WB.BubbleView pBubbleView)
        {
            m_lst_pRegisteredBubbleViews.Remove(pBubbleView as BubbleView_2D);
        }

        /// <summary>
        /// Rebuilds visuals only when the art spec actually changes or a rebuild is forced; the
        /// rebuild keeps the current phase and skips both transitions and VFX. The view is
        /// repositioned and reflipped in every case.
        /// </summary>
        public override void RefreshArtConfig(
            int iArtConfigIndex,
            Vector2i vGridLocation,
            bool bFlipped,
            bool bForceRecreateVisuals = false)
        {
            var pArtSpec = m_pBuildingSpec.GetArtSpec(iArtConfigIndex);
            if (bForceRecreateVisuals == true ||
                m_pArtSpec != pArtSpec)
            {
                m_pArtSpec = pArtSpec;
                CreateVisuals(m_strCurrentVisualState, false, false);
            }

            SetViewPositionFromGridLocationAndFlipStatus(vGridLocation, bFlipped);
        }

        public GameObject GetParentObject()
        {
            return m_pPositioningRootObject;
        }

        /// <summary>
        /// While the building is being placed, the placing depth overrides the depth asked for, so
        /// the dragged building draws above the world.
        /// </summary>
        public void SetMacroSortingDepth(
            int iMacroSortingDepth,
            bool bPushGroundLayersToBack = true)
        {
            if (m_bBeingPlaced == true)
            {
                SetGlobalDepth(SpriteDepths.Get.InGame_PlacingObject);
            }
            else
            {
                SetGlobalDepth(iMacroSortingDepth);
            }

            // By default ground visuals are then pushed to the global ground depth so they sort
            // behind all buildings.
            RefreshGroundLayerSortingDepth(bPushGroundLayersToBack);
        }

        /// <summary>
        /// Show and Hide only flip the master switch; per-visual CanShow flags and time intervals
        /// still decide each visual in RefreshVisibility.
        /// </summary>
        public void Show()
        {
            m_bShowing = true;
            RefreshVisibility();
        }

        public void Hide()
        {
            m_bShowing = false;
            RefreshVisibility();
        }

        /// <summary>
        /// Stores the flip, moves the positioning root to the grid location's world position and
        /// mirrors the flipping root through its X scale.
        /// </summary>
        public void SetViewPositionFromGridLocationAndFlipStatus(
            Vector2i vGridLocation,
            bool bFlipped)
        {
            m_bFlipped = bFlipped;

            this.m_pPositioningRootObject.transform.SetPositionXY(
                WorldView.Get.GetWorldPositionFromGridLocation(vGridLocation));

            this.m_pFlippingRootObject.transform.SetScaleX(
                m_bFlipped == true ? -1.0f :
                                      1.0f);

            // Grabber
            if (m_pSprite_Grabber != null)
            {
                // The grabber is outside the flipped hierarchy, so the flip is applied through the
                // grid offset instead: the parent's local position plus the pixel form of the
                // flip- and size-dependent grabber offset.
                m_pSprite_Grabber.SetPositionXY(
                    this.GetParentObject().transform.GetLocalPositionXY() +
                    WorldView.Get.GetPixelDisplacementFromGridDisplacement(WB.GameUtility.OffsetForBuildingGrabber(m_bFlipped, m_pArtSpec.Size)));

                // The overlay always sits exactly on the grabber.
                m_pSprite_GrabberOverlay.SetPositionXY(
                    m_pSprite_Grabber.GetPositionXY());
            }

            // Bubbles
            for (int i = 0, iMax = m_lst_pRegisteredBubbleViews.Count; i < iMax; i++)
            {
                m_lst_pRegisteredBubbleViews[i].SetFlip(m_bFlipped);
            }
        }

        /// <summary>
        /// With a touch animation in the spec, every Spine visual plays it once, and its VisualInfo
        /// callback returns it to the spec's looping idle animation. Sprite visuals are left alone.
        /// Without a touch animation the building bounces instead.
        /// </summary>
        public void Notify_Selected()
        {
            if (string.IsNullOrEmpty(m_pBuildingObject.Spec.AnimationOnTouch) == false)
            {
                var lst_pVisuals = this.m_lst_pVisuals_Assets;
                for (int i = 0, iMax = lst_pVisuals.Count; i < iMax; i++)
                {
                    var pVisual = lst_pVisuals[i] as Spine.RALREVANSkeleton2D;
                    if (pVisual != null)
                    {
                        pVisual.PlayAnimation(
                            m_pBuildingObject.Spec.AnimationOnTouch,
                            true,
                            false,
                            m_dct_pVisual_to_pInfo[pVisual].OnTouchAnimation_Complete);
                    }
                }
            }
            else
            {
                Bounce();
            }
        }

        /// <summary>
        /// Only restores the plain ±1 mirror scale, undoing any X scale change left by a bounce or
        /// selection effect.
        /// </summary>
        public void Notify_Deselected()
        {
            this.m_pFlippingRootObject.transform.SetScaleX(
                m_bFlipped == true ? -1 :
                                      1);
        }

        /// <summary>
        /// The tinter picks the colour for placeable or not placeable; it is applied once here, and
        /// Update keeps reapplying it while m_bBeingPlaced is set so the glow cycle shows.
        /// </summary>
        public void Notify_BeingPlaced(bool bCanPlace)
        {
            m_pTinter.Notify_BeingPlaced(bCanPlace);
            foreach (var pVisual in m_lst_pVisuals_Assets)
            {
                pVisual.SetColor(m_pTinter.CurrentColor);
            }

            m_bBeingPlaced = true;
        }

        /// <summary>
        /// Clears the placing flag after the tinter's colour is applied, so Update stops retinting.
        /// </summary>
        public void Notify_DoneBeingPlaced()
        {
            m_pTinter.Notify_DoneBeingPlaced();
            foreach (var pVisual in m_lst_pVisuals_Assets)
            {
                pVisual.SetColor(m_pTinter.CurrentColor);
            }

            m_bBeingPlaced = false;
        }

        /// <summary>
        /// Like the placing notifications, but also bounces the building and keeps tint updates
        /// running through m_bUniqueObjectActive.
        /// </summary>
        public void Notify_UniqueObjectHeldOver()
        {
            m_pTinter.Notify_UniqueObjectHeldOver();
            foreach (var pVisual in m_lst_pVisuals_Assets)
            {
                pVisual.SetColor(m_pTinter.CurrentColor);
            }
            Bounce();

            m_bUniqueObjectActive = true;
        }

        public void Notify_UniqueWorldObjectBegan()
        {
            m_pTinter.Notify_UniqueWorldObjectBegan();
            foreach (var pVisual in m_lst_pVisuals_Assets)
            {
                pVisual.SetColor(m_pTinter.CurrentColor);
            }

            m_bUniqueObjectActive = true;
        }

        /// <summary>
        /// Both unique-object end notifications clear the same flag, so whichever arrives last
        /// stops per-frame tinting.
        /// </summary>
        public void Notify_UniqueWorldObjectEnded()
        {
            m_pTinter.Notify_UniqueWorldObjectEnded();
            foreach (var pVisual in m_lst_pVisuals_Assets)
            {
                pVisual.SetColor(m_pTinter.CurrentColor);
            }

            m_bUniqueObjectActive = false;
        }

        public void Notify_UniqueObjectHeldOver_Finished()
        {
            m_pTinter.Notify_UniqueObjectHeldOver_Finished();
            foreach (var pVisual in m_lst_pVisuals_Assets)
            {
                pVisual.SetColor(m_pTinter.CurrentColor);
            }

            m_bUniqueObjectActive = false;
        }

        /// <summary>
        /// Advances tint, mirror scale, transition timers and animation helpers by fDeltaTime.
        /// Visibility is refreshed at most once, at the end, because the helpers run first.
        /// </summary>
        public void Update(float fDeltaTime)
        {
            m_pTinter.Update(fDeltaTime);
            // Colour is pushed to every visual only while a tint effect is active, so normal
            // buildings keep whatever colour they have.
            if (m_bBeingPlaced == true ||
                m_bUniqueObjectActive == true)
            {
                for (int i = 0; i < m_lst_pVisuals_Assets.Count; i++)
                {
                    m_lst_pVisuals_Assets[i].SetColor(m_pTinter.CurrentColor);
                }
            }

            // Mirror scale is restored every frame, so animations that write to the flipping
            // root's X scale cannot leave a building unmirrored.
            this.m_pFlippingRootObject.transform.SetScaleX(
                m_bFlipped == true ? -1 :
                                      1);


            // The old view is updated here, because only this view holds it.
            if (m_pOldView != null)
            {
                m_fTimer_OldVisuals -= fDeltaTime;

                m_pOldView.Update(fDeltaTime);

                // Once its time is up the old view and everything it owns are destroyed, and
                // m_pOldView becomes null.
                if (m_fTimer_OldVisuals <= 0.0f)
                {
                    m_fTimer_OldVisuals = 0.0f;
                    DestroyOldVisuals();
                }

                if (m_fDelay_Toggle_OldVisuals > 0.0f)
                {
                    m_fDelay_Toggle_OldVisuals -= fDeltaTime;
                    // m_pOldView is checked again because the destroy just above may have run in
                    // the same frame.
                    if (m_fDelay_Toggle_OldVisuals <= 0.0f &&
                        m_pOldView != null)
                    {
                        foreach (var strVisualID in m_pTransitionConfig.Toggle_OldVisuals.VisualIDs)
                        {
                            m_pOldView.HideVisuals(strVisualID);
                        }
                    }
                }
            }

            bool bDoRefreshVisibility = false;

            // Example: Delay_NewVisuals 0.25 and Time_Transition_NewVisuals 1.0 start this timer
            // at 1.25. The new visuals stay hidden for 0.25 s, then the ground delay begins
            // counting, and FinishTransition runs at 1.25 s.
            if (m_fTimer_NewVisuals > 0.0f)
            {
                m_fTimer_NewVisuals -= fDeltaTime;

                if (m_fDelay_NewVisuals > 0.0f)
                {
                    m_fDelay_NewVisuals -= fDeltaTime;
                    // The delay has run out: the new visuals become visible, and the refresh is
                    // done after the animation helpers update.
                    if (m_fDelay_NewVisuals <= 0.0f)
                    {
                        m_bShowing = true;

                        bDoRefreshVisibility = true;
                    }
                }
                else
                {
                    // The ground delay only counts down after the new-visual delay has finished,
                    // so the ground appears at the sum of both delays.
                    if (m_fDelay_ShowGround > 0.0f)
                    {
                        m_fDelay_ShowGround -= fDeltaTime;
                        if (m_fDelay_ShowGround <= 0.0f)
                        {
                            m_pGroundLayerRootObject.Show();
                        }
                    }
                }

                // The new-visual animation waits for m_bShowing, so it starts in the same frame
                // the delayed visuals appear and runs only once.
                if (m_bRunAnimation_NewVisuals == true && 
                    m_bShowing == true)
                {
                    if (m_pTransitionConfig.Animation_NewVisuals != null)
                    {
                        RunBuildingAnimation(m_pTransitionConfig.Animation_NewVisuals);
                    }

                    m_bRunAnimation_NewVisuals = false;
                }
                
                // The end of the transition rebuilds the visuals without transition handling.
                if (m_fTimer_NewVisuals <= 0.0f)
                {
                    FinishTransition();
                }
            }

            if (m_pMainAnimatedViewHelper != null)
            {
                m_pMainAnimatedViewHelper.Update(fDeltaTime);
            }

            if (m_pGroundAnimatedViewHelper != null)
            {
                m_pGroundAnimatedViewHelper.Update(fDeltaTime);
            }

            if (bDoRefreshVisibility == true)
            {
                RefreshVisibility();
            }
        }

        /// <summary>
        /// Children are released before their parents; the old view's Destroy releases its own
        /// hierarchy in the same way.
        /// </summary>
        public void Destroy()
        {
            RALREVANEngine.SafeDestroy(ref m_pGroundAnimatedViewHelper);
            RALREVANEngine.SafeDestroy(ref m_pMainAnimatedViewHelper);
            DestroyVisuals();
            DestroyOldVisuals();
            DesroyPersistentVFX();
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pSprite_Grabber);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pSprite_GrabberOverlay);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pGroundLayerRootObject);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pMainLayersRootObject);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pFlippingRootObject);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pPositioningRootObject);
        }

        /// <summary>
        /// Like RefreshArtConfig, but it rebuilds only when a phase has already been set, can
        /// create VFX on rebuild, and keeps the current flip.
        /// </summary>
        public void SetArtConfig(
            Vector2i vGridLocation,
            int iIndex,
            bool bHandleVFX = true)
        {
            var pArtSpec = m_pBuildingSpec.GetArtSpec(iIndex);
            if (m_pArtSpec != pArtSpec)
            {
                m_pArtSpec = pArtSpec;

                if (string.IsNullOrEmpty(m_strCurrentVisualState) == false)
                {
                    CreateVisuals(
                        m_strCurrentVisualState,
                        false,
                        bHandleVFX);
                }
            }

            SetViewPositionFromGridLocationAndFlipStatus(vGridLocation, m_bFlipped);
        }

        /// <summary>
        /// Runs the tuned tap animation on the main layers (and on the ground when the config says
        /// so), then restores the mirror scale.
        /// </summary>
        public void Bounce()
        {
            RunBuildingAnimation(JSONData.Get.Tuning_WB2D.AnimatedBuilding_Tap);
            this.m_pFlippingRootObject.transform.SetScaleX(
                m_bFlipped == true ? -1 :
                                      1);
        }

        /// <summary>
        /// Unknown IDs, or IDs from before any visual had an ID, are ignored. Otherwise every
        /// visual with the ID may show again, subject to RefreshVisibility's other checks.
        /// </summary>
        public override void ShowVisuals(string strVisualID)
        {
            if (m_dct_strVisualID_to_lst_pVisuals != null &&
                m_dct_strVisualID_to_lst_pVisuals.ContainsKey(strVisualID) == true)
            {
                foreach (var pVisual in m_dct_strVisualID_to_lst_pVisuals[strVisualID])
                {
                    m_dct_pVisual_to_pInfo[pVisual].CanShow = true;
                }

                m_lst_strVisualIDsTurnedOff.Remove(strVisualID);
                RefreshVisibility();
            }
        }

        /// <summary>
        /// Marks every visual with the ID as not showable and records the ID once, so a later
        /// rebuild can hide it again.
        /// </summary>
        public override void HideVisuals(string strVisualID)
        {
            if (m_dct_strVisualID_to_lst_pVisuals != null &&
                m_dct_strVisualID_to_lst_pVisuals.ContainsKey(strVisualID) == true)
            {
                foreach (var pVisual in m_dct_strVisualID_to_lst_pVisuals[strVisualID])
                {
                    m_dct_pVisual_to_pInfo[pVisual].CanShow = false;
                }

                if (m_lst_strVisualIDsTurnedOff.Contains(strVisualID) == false)
                {
                    m_lst_strVisualIDsTurnedOff.Add(strVisualID);
                }

                RefreshVisibility();
            }
        }

        /// <summary>
        /// Returns the dictionary lookup result for the ID, or a new empty list when no visual has
        /// had an ID yet; the list returned by the lookup is the one stored in the dictionary.
        /// </summary>
        public List<RALREVANVisual2D> GetVisuals(string strVisualID)
        {
            if (m_dct_strVisualID_to_lst_pVisuals != null)
            {
                return m_dct_strVisualID_to_lst_pVisuals.TryGetValueOrReturnDefault(strVisualID);
            }
            return new List<RALREVANVisual2D>();
        }

        /// <summary>
        /// These three grabber methods assume the building could move when this view was built;
        /// otherwise the grabber sprites were never created.
        /// </summary>
        public void ToggleShowGrabber()
        {
            m_pSprite_Grabber.ToggleShow();
            m_pSprite_GrabberOverlay.ToggleShow();
        }

        public void ShowGrabber()
        {
            m_pSprite_Grabber.Show();
            m_pSprite_GrabberOverlay.Show();
        }

        public void HideGrabber()
        {
            m_pSprite_Grabber.Hide();
            m_pSprite_GrabberOverlay.Hide();
        }

        /// <summary>
        /// Hit test for the grabber in screen space. Example: with a tuned radius of 20 and a world
        /// scale of 1.5, fRadius is 30, and the touch must fall inside a 60 by 60 square centred on
        /// the grabber's screen position.
        /// </summary>
        public static bool IsTouchOverGrabber(
            Vector2 vTouchLocation,
            Vector2 vBuildingLocation,
            bool bFlipped,
            Vector2i vSize)
        {
            // Same flip- and size-dependent offset as
            // SetViewPositionFromGridLocationAndFlipStatus, here added in grid units before
            // conversion.
            var vLoc = vBuildingLocation + WB.GameUtility.OffsetForBuildingGrabber(bFlipped, vSize);

            var vScreenLoc = WorldView.Get.GetScreenPositionFromGridLocation(vLoc);
            var fRadius = JSONData.Get.Tuning_WB.ObjectPlacement.Radius_Grabber_AtWorldScaleOf1.V2.x * WorldView.Get.GetWorldScale();

            var rDetectionArea = new Rect(
                vScreenLoc.x - fRadius,
                vScreenLoc.y - fRadius,
                fRadius * 2.0f,
                fRadius * 2.0f
            );

            if (rDetectionArea.Contains(vTouchLocation) == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The flag stays set, so RegisterBubbleView hides bubbles that arrive later.
        /// </summary>
        public void HideBubbles()
        {
            m_bHidingBubbles = true;
            foreach (var pBubbleView in m_lst_pRegisteredBubbleViews)
            {
                pBubbleView.Hide();
            }
        }

        public void ShowBubbles()
        {
            m_bHidingBubbles = false;
            foreach (var pBubbleView in m_lst_pRegisteredBubbleViews)
            {
                pBubbleView.Show();
            }
        }

        /// <summary>
        /// Coroutine that scales the given visuals along the "BuildingVisual_Bounce" curve over the
        /// tuned time, one step per frame, after an optional delay. The do-while evaluates the
        /// curve at least once even if the progressor finishes on the first update.
        /// </summary>
        public IEnumerator Handle_BounceVisuals(
            List<RALREVANVisual2D> lst_pVisuals,
            bool bDelayForStateChange = true)
        {
            // CreateVisuals starts this coroutine even when nothing is highlighted, so an empty
            // list ends it at once.
            if (lst_pVisuals.Count == 0)
            {
                yield break;
            }

            if (bDelayForStateChange == true)
            {
                yield return new WaitForSeconds(
                    JSONData.Get.Tuning_WB.ObjectVisualStateChange.Delay_Scale_NewVisual);
            }

            var fTime = JSONData.Get.Tuning_WB.ObjectVisualStateChange.Time_Scale_NewVisual;
            var pProg = new Progressor_0to1(fTime);
            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);

                var fScale = InspectorTuning.Get.GetCurve("BuildingVisual_Bounce").Evaluate(pProg.Progress);
                var vScale = new Vector2(
                        fScale,
                        fScale);

                foreach (var pVisual in lst_pVisuals)
                {
                    // A rebuild during the bounce destroys these visuals, so destroyed ones are
                    // skipped rather than touched.
                    if (pVisual.WasDestroyed() == false)
                    {
                        pVisual.SetScaleXY(vScale);
                    }
                }

                yield return CoroutineCaches.NextFrame;
            }
            while (pProg.Finished == false);
        }

        /// <summary>
        /// Collects the animation names playing on every Spine visual with the ID, without
        /// duplicates and in first-seen order; the result is empty when the ID is unknown or has
        /// only sprite visuals.
        /// </summary>
        public List<string> GetCurrentAnimationsPlayingForVisual(string strVisualID)
        {
            var lst_strAnimations = new List<string>();
            if (m_dct_strVisualID_to_lst_pVisuals != null)
            {
                var lst_pVisuals = m_dct_strVisualID_to_lst_pVisuals.TryGetValueOrReturnDefault(strVisualID);
                if(lst_pVisuals != null)
                {
                    for(int i = 0; i < lst_pVisuals.Count; i++)
                    {
                        var pVisual = lst_pVisuals[i] as Spine.RALREVANSkeleton2D;
                        if(pVisual != null)
                        {
                            var lst_strAnimations_2 = pVisual.GetCurrentPlayingAnimations();
                            if(lst_strAnimations_2 != null)
                            {
                                for(int j = 0; j < lst_strAnimations_2.Count; j++)
                                {
                                    var strAnimationID = lst_strAnimations_2[j];
                                    if (lst_strAnimations.Contains(strAnimationID) == false)
                                    {
                                        lst_strAnimations.Add(strAnimationID);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return lst_strAnimations;
        }

        /// <summary>
        /// Stops and restarts the named animation on each Spine visual with the ID; the same
        /// completion handler is handed to each skeleton.
        /// </summary>
        public void PlayAnimationForVisuals(
            string strVisualID,
            string strAnimation,
            bool bLoop,
            System.Action completionHandler = null)
        {
            if (m_dct_strVisualID_to_lst_pVisuals != null)
            {
                var lst_pVisuals = m_dct_strVisualID_to_lst_pVisuals.TryGetValueOrReturnDefault(strVisualID);
                if (lst_pVisuals != null)
                {
                    for (int i = 0; i < lst_pVisuals.Count; i++)
                    {
                        var pVisual = lst_pVisuals[i] as Spine.RALREVANSkeleton2D;
                        if (pVisual != null)
                        {
                            pVisual.StopAnimation(false);
                            pVisual.PlayAnimation(
                                strAnimation,
                                true,
                                bLoop,
                                completionHandler);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances every Spine visual's animation to fTime; sprite visuals are skipped.
        /// </summary>
        public void ForceUpdateAnimation(float fTime)
        {
            foreach (var pVisual in m_lst_pVisuals_Assets)
            {
                var pSkelVisual = pVisual as Spine.RALREVANSkeleton2D;
                if (pSkelVisual != null)
                {
                    pSkelVisual.ForceUpdateAnimation(fTime);
                }
            }
        }

        /// <summary>
        /// Central rebuild: it may start a transition, destroys all current visuals, sets the new
        /// phase, creates VFX and then one visual per art asset spec that exists in the phase and
        /// is active, and reapplies hide flags, mirror, ground depth and visibility. bIsOldView is
        /// set only when an old view builds itself.
        /// </summary>
        private void CreateVisuals(
            string strState,
            bool bHandleStateChange = true,
            bool bCreateVFX = true,
            bool bIsOldView = false)
        {
            bool bIsOld = bIsOldView;            
            bool bShouldHighlight = false;
            // Handle_PhaseTransition runs before DestroyVisuals, while m_strCurrentVisualState
            // still holds the outgoing phase; it may spawn the old view and start the transition
            // timers.
            if (bHandleStateChange == true && 
                Handle_PhaseTransition(m_strCurrentVisualState, strState) == true)
            {
                bIsOld = true;
                bShouldHighlight = true;
            }

            // Old views and new visuals built at the start of a transition use half the spec
            // depth, for example 6 becomes 3; FinishTransition later rebuilds them at full depth.
            var fDepthMultiplier = !bIsOld ? 1.0f : 0.5f;

            // DestroyVisuals moves the outgoing phase into m_strPreviousVisualState and nulls the
            // current one, which the next line then sets.
            DestroyVisuals();
            m_strCurrentVisualState = strState;
            // Persistent effects are kept on plain rebuilds such as FinishTransition or art
            // changes, so looping particles do not restart; they are replaced only on a real state
            // change.
            if (bHandleStateChange == true)
            {
                DesroyPersistentVFX();
            }

            if (m_pArtSpec.HasVFX(m_strCurrentVisualState) == true)
            {
                if (bCreateVFX == true)
                {
                    // One-shot effects fire only when there was a previous phase, so the first
                    // build after construction is quiet. During a transition, looping effects
                    // start paused until FinishTransition plays them.
                    CreateVFX(m_strCurrentVisualState, m_pFlippingRootObject.transform, m_strPreviousVisualState != null, bShouldHighlight);
                }
            }

            // With no asset specs the method stops here, before the hide-flag reset, mirror and
            // visibility steps below.
            if (m_pArtSpec.ArtAssetSpecs == null ||
                m_pArtSpec.ArtAssetSpecs.Length == 0)
            {
                return;
            }

            var lst_pToHighlightAfterVisualChange = new List<RALREVANVisual2D>();
            for (int i = 0; i < m_pArtSpec.ArtAssetSpecs.Length; i++)
            {
                var pVisualSpec = m_pArtSpec.ArtAssetSpecs[i];
                if (pVisualSpec.DoesVisualExistInPhase(m_strCurrentVisualState) == true)
                {
                    // Check if this object has a building object (i.e. it's in the game and is placed somewhere) and this asset is "active or not"
                    if (m_pBuildingObject != null &&
                        !string.IsNullOrEmpty(pVisualSpec.VisualID))
                    {
                        // A placed building can switch individual identified assets off, and such
                        // assets are not created at all.
                        if (m_pBuildingObject.AssetIsActive(pVisualSpec) == false)
                        {
                            continue;
                        }
                    }

                    RALREVANVisual2D pVisual = null;
                    // NeverOn assets are never instantiated, so they have no visual, no VisualInfo
                    // and no ID entry.
                    if (pVisualSpec.NeverOn == false)
                    {
                        if(pVisualSpec.Type == WB.WorldObjectArtAssetSpec.AssetType.Spine)
                        {
                            // The Spine asset name is the spec's asset plus "_" and the manager's
                            // current spine set; ground assets are parented to the ground root,
                            // others to the main root.
                            var pNewVisual = new Spine.RALREVANSkeleton2D(
                                pVisualSpec.Asset + "_" + WorldObjectSpecManager.Get.SpineSet,
                                pVisualSpec.GetSortingDepthForPhase(m_strCurrentVisualState) * fDepthMultiplier,
                                GetVisualParentTransform(pVisualSpec),
                                "World",
                                8);
                            if(string.IsNullOrEmpty(pVisualSpec.Skin) == false)
                            {
                                pNewVisual.SetSkin(pVisualSpec.Skin);
                            }

                            pVisual = pNewVisual;
                        }
                        else if (pVisualSpec.Type == WB.WorldObjectArtAssetSpec.AssetType.TK2D)
                        {
                            string strAtlasPath;
                            string strTextureName;
                            WB.GameUtility.GetAtlasAndTextureForStructureAsset(pVisualSpec.Asset, pVisualSpec.SubFolder, out strAtlasPath, out strTextureName);

                            var pNewSprite = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(
                                strTextureName,
                                strAtlasPath,
                                pVisualSpec.GetSortingDepthForPhase(m_strCurrentVisualState) * fDepthMultiplier,
                                GetVisualParentTransform(pVisualSpec));

                            pVisual = new RALREVAN.TK2D.RALREVANSprite(pNewSprite);
                        }

                        // New visuals start at unit scale at the spec's pixel offset inside their
                        // layer root.
                        pVisual.SetScaleXY(new Vector2(1.0f, 1.0f));
                        pVisual.SetPositionXY(pVisualSpec.PixelOffset);

                        // The looping idle animation from the spec, which is also what
                        // OnTouchAnimation_Complete returns to.
                        if (string.IsNullOrEmpty(pVisualSpec.Anim) == false)
                        {
                            var pSkelVisual = pVisual as Spine.RALREVANSkeleton2D;
                            pSkelVisual.PlayAnimation(pVisualSpec.Anim, true, true);
                        }

                        m_dct_pVisual_to_pInfo.Add(pVisual, new VisualInfo(pVisual, pVisualSpec));

                        if (string.IsNullOrEmpty(pVisualSpec.VisualID) == false)
                        {
                            if (m_dct_strVisualID_to_lst_pVisuals == null)
                            {
                                m_dct_strVisualID_to_lst_pVisuals = new Dictionary<string, List<RALREVANVisual2D>>();
                            }

                            // Several visuals can share one ID; the list for the ID is created on
                            // first use.
                            m_dct_strVisualID_to_lst_pVisuals.TryGetValueOrInsertAndReturnNew(
                                pVisualSpec.VisualID).Add(pVisual);
                        }

                        m_lst_pVisuals_Assets.Add(pVisual);

                        // Only state-changing rebuilds collect visuals for the bounce highlight.
                        if (bHandleStateChange == true && 
                            pVisualSpec.ShouldHighlightInThisPhase(m_strCurrentVisualState) == true)
                        {
                            lst_pToHighlightAfterVisualChange.Add(pVisual);
                        }
                    }
                }
            }

            // The bounce is tracked by the world object manager with an empty key.
            RALREVANEngine.Get.StartCoroutine(WorldObjectManager.Get.TrackCoroutine(Handle_BounceVisuals(lst_pToHighlightAfterVisualChange), string.Empty));

            // "Reset"
            var lst_strVisualIDsTurnedOff = new List<string>(m_lst_strVisualIDsTurnedOff);
            // The list is cleared so that HideVisuals re-adds only IDs that still exist in the new
            // phase; IDs with no visuals in this phase are dropped.
            m_lst_strVisualIDsTurnedOff.Clear();
            for (int i = 0, iMax = lst_strVisualIDsTurnedOff.Count; i < iMax; i++)
            {
                HideVisuals(lst_strVisualIDsTurnedOff[i]);
            }

            this.m_pFlippingRootObject.transform.SetScaleX(
                m_bFlipped == true ? -1 :
                                      1);

            // Ground visuals go to the global ground depth unless the building is being placed,
            // and an old-view or transition build uses half depth.
            RefreshGroundLayerSortingDepth(!m_bBeingPlaced, bIsOld);
            RefreshVisibility();
        }

        /// <summary>
        /// Tears down all current visuals and their lookup tables and records the outgoing phase;
        /// persistent VFX and the old view are left alone.
        /// </summary>
        private void DestroyVisuals()
        {
            // Clean up each node in the hierarchy
            RALREVANEngine.SafeDestroyAndClear(m_lst_pVisuals_Assets);
            m_dct_pVisual_to_pInfo.Clear();

            if (m_dct_strVisualID_to_lst_pVisuals != null)
            {
                m_dct_strVisualID_to_lst_pVisuals.Clear();
            }

            m_strPreviousVisualState = m_strCurrentVisualState;
            m_strCurrentVisualState = null;
        }

        private void DestroyOldVisuals()
        {
            RALREVANEngine.SafeDestroy(ref m_pOldView);
        }

        /// <summary>
        /// A visual shows only when the view is showing, its CanShow flag is set, and either it is
        /// AlwaysOn or, not being NeverOn, the game time of day falls in one of its active
        /// intervals. Without a time checker only AlwaysOn visuals show.
        /// </summary>
        private void RefreshVisibility()
        {
            int iGameTimeOfDay = (int)WB.GameTimeManager.Get.GetGameTimeOfDay();
            
            for (int i = 0, iMax = m_lst_pVisuals_Assets.Count; i < iMax; i++)
            {
                var pVisual = m_lst_pVisuals_Assets[i];
                var pInfo = m_dct_pVisual_to_pInfo[pVisual];
                var strVisualID = pInfo.Spec.VisualID;

                if (m_bShowing == true && 
                    pInfo.CanShow == true)
                {
                    var pVisualSpec = pInfo.Spec;
                    pVisual.SetShow(
                        pVisualSpec.AlwaysOn == true ||
                        (pVisualSpec.NeverOn == false &&
                         m_pTimeChecker != null &&
                         m_pTimeChecker.IsWithinSomeInterval(iGameTimeOfDay, pVisualSpec.ActiveIntervals) == true),
                        false);
                }
                else
                {
                    pVisual.SetShow(false, false);
                }

                // Visuals whose ID is turned off also have their Spine animation stopped, not only
                // hidden.
                if (m_lst_strVisualIDsTurnedOff.Contains(strVisualID) == true)
                {
                    var pSkelVisual = pVisual as Spine.RALREVANSkeleton2D;
                    if (pSkelVisual != null)
                    {
                        pSkelVisual.StopAnimation(false);
                    }
                }
            }

            // Persistent Particles ---
            for (int i = 0; i < m_lst_pPersistentParticles.Count; i++)
            {
                var pParticle = m_lst_pPersistentParticles[i];
                // Persistent particles follow only the master switch, not per-visual flags.
                if (m_bShowing == true)
                {
                    VFXManager.Get.EnableVFX(pParticle.ParticleSystem);
                }
                else
                {
                    VFXManager.Get.DisableVFX(pParticle.ParticleSystem);
                }
            }
            // --- Persistent Particles
        }

        /// <summary>
        /// Three cases for ground visuals: pushed to the global ground depth; while placing and not
        /// pushed, set to the micro-depth count so they sort inside the dragged building; otherwise
        /// the spec depth for the phase, halved when bUseHalfMicroDepth is set.
        /// </summary>
        private void RefreshGroundLayerSortingDepth(bool bPushGroundLayersToBack, bool bUseHalfMicroDepth = false)
        {
            foreach (var kv in m_dct_pVisual_to_pInfo)
            {
                if (kv.Value.Spec.Ground == true)
                {
                    if (bPushGroundLayersToBack == true)
                    {
                        kv.Key.SetGlobalDepth(SpriteDepths.Get.InGame_Ground);
                    }
                    else if (m_bBeingPlaced == true)
                    {
                        kv.Key.SetLocalDepth(SpriteDepths.Get.NUM_MICRO_DEPTHS_PER_WORLD_OBJECT);
                    }
                    else
                    {
                        kv.Key.SetLocalDepth(kv.Value.Spec.GetSortingDepthForPhase(m_strCurrentVisualState) * (!bUseHalfMicroDepth ? 1.0f : 0.5f));
                    }
                }
            }
        }

        /// <summary>
        /// Non-looping effects are created and registered only when bDoOneTimeVFX is set. Looping
        /// effects are always created as delayed systems, tracked in the persistent list, and
        /// paused when bDelayPersistentVFX is set.
        /// </summary>
        private void CreateVFX(string strPhase, Transform pParentTransform, bool bDoOneTimeVFX, bool bDelayPersistentVFX)
        {
            var lst_pEmitters = m_pArtSpec.GetEmittersForPhase(strPhase);
            if (lst_pEmitters != null)
            {
                foreach (var pEmitter in lst_pEmitters)
                {
                    var vCenter = pEmitter.Center;
                    if (VFXManager.Get.IsVFXLooping(pEmitter.EffectID) == false)
                    {
                        if(bDoOneTimeVFX)
                        {
                            var pParticleSystem = VFXManager.Get.CreateVFX(pEmitter.EffectID, pParentTransform, vCenter, 0.0f, "World", -1);
                            VFXManager.Get.RegisterVFX(pParticleSystem);
                        }
                    }
                    else
                    {
                        var pDDPS = VFXManager.Get.CreateDelayedVFX(pEmitter.EffectID, pParentTransform, vCenter, 0.0f, "World", -1);
                        if (pDDPS != null)
                        {
                            if (bDelayPersistentVFX == true)
                            {
                                pDDPS.ParticleSystem.Pause();
                            }
                            m_lst_pPersistentParticles.Add(pDDPS);
                            VFXManager.Get.RegisterVFX(pDDPS);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops every tracked looping effect and forgets it; effects created later start a new
        /// list.
        /// </summary>
        private void DesroyPersistentVFX()
        {
            foreach (var pPS in m_lst_pPersistentParticles)
            {
                pPS.ForceStop();
            }
            m_lst_pPersistentParticles.Clear();
        }

        /// <summary>
        /// Returns true only when a transition from the old phase to the new phase is configured
        /// and at least one of its timers is usable. It first shows the ground and drops any old
        /// view, so a transition already in progress is cut short.
        /// </summary>
        private bool Handle_PhaseTransition(string strOldPhase, string strNewPhase)
        {
            m_pGroundLayerRootObject.Show();
            DestroyOldVisuals();
            if (string.IsNullOrEmpty(strNewPhase) ||
                string.IsNullOrEmpty(strOldPhase))
            {
                return false;
            }

            // A building can name its own transition table through its UniqueWorldObjectID;
            // otherwise the "Default" table is used.
            var strTransitionContext = JSONData.Get.Tuning_WB2D.PhaseTransitionContextForBuildings.TryGetValueOrReturnDefault(m_pBuildingObject.Spec.UniqueWorldObjectID);
            if(string.IsNullOrEmpty(strTransitionContext))
            {
                strTransitionContext = "Default";
            }

            var pRoot = JSONData.Get.Tuning_WB2D.BuildingPhaseTransitions.TryGetValueOrReturnDefault(strTransitionContext);
            if (pRoot == null)
            {
                return false;
            }

            if (pRoot.ContainsKey(strOldPhase) == true &&
                pRoot[strOldPhase].ContainsKey(strNewPhase) == true)
            {
                m_pTransitionConfig = pRoot[strOldPhase][strNewPhase];
                m_fTimer_OldVisuals = m_pTransitionConfig.Time_Transition_OldVisuals;
                m_fDelay_NewVisuals = m_pTransitionConfig.Delay_NewVisuals;
                m_fTimer_NewVisuals = m_pTransitionConfig.Time_Transition_NewVisuals + m_fDelay_NewVisuals;
                m_fDelay_ShowGround = m_pTransitionConfig.Delay_ShowGround;
                m_fDelay_Toggle_OldVisuals = 0.0f;

                if(m_pTransitionConfig.Toggle_OldVisuals != null)
                {
                    m_fDelay_Toggle_OldVisuals = m_pTransitionConfig.Toggle_OldVisuals.Delay;
                }

                // Both timers negative means the configured entry asks for no transition, although
                // the timers and config have already been stored.
                if (m_fTimer_OldVisuals < 0.0f &&
                    m_fTimer_NewVisuals < 0.0f)
                {
                    return false;
                }

                if (m_fTimer_OldVisuals > 0.0f)
                {
                    // The old view is a full second instance for the same building. It builds the
                    // outgoing phase without state handling, so it cannot start a transition of
                    // its own, and it gets its own grabber when the building can move.
                    m_pOldView = new BuildingView_2D(m_pBuildingSpec, m_pBuildingObject);
                    m_pOldView.CreateVisuals(strOldPhase, false, bCreateVFX: true, bIsOldView: true);
                    m_pOldView.SetViewPositionFromGridLocationAndFlipStatus(m_pBuildingObject.GridLocation, m_pBuildingObject.Flipped);
                    // The old view's depth is offset by half the micro-depth count from this
                    // view's root, for example 50 when the count is 100; SetGlobalDepth keeps the
                    // same offset later.
                    m_pOldView.SetGlobalDepth(this.m_pPositioningRootObject.transform.GetGlobalDepth() + SpriteDepths.Get.NUM_MICRO_DEPTHS_PER_WORLD_OBJECT / 2);
                    m_pOldView.RefreshGroundLayerSortingDepth(true);
                    if (m_pTransitionConfig != null &&
                        m_pTransitionConfig.Animation_OldVisuals != null)
                    {
                        m_pOldView.RunBuildingAnimation(m_pTransitionConfig.Animation_OldVisuals);
                    }
                }

                m_bRunAnimation_NewVisuals = (m_pTransitionConfig.Animation_NewVisuals != null);
                if (m_fDelay_NewVisuals > 0.0f)
                {
                    m_bShowing = false;
                }

                if (m_fDelay_ShowGround > 0.0f)
                {
                    m_pGroundLayerRootObject.Hide();
                }
                // Called last, after the old view and timers are ready, so the building object is
                // notified once the transition is fully set up.
                BeginTransition(strOldPhase);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Tells the building the transition is over, starts the paused looping effects, and
        /// rebuilds the same phase at full depth without VFX, leaving the persistent effects in
        /// place.
        /// </summary>
        private void FinishTransition()
        {
            if (m_pBuildingObject != null)
            {
                m_pBuildingObject.Notify_FinishTransition();
            }

            foreach (var p in m_lst_pPersistentParticles)
            {
                p.ParticleSystem.Play();
            }

            CreateVisuals(m_strCurrentVisualState, false, false);
        }

        /// <summary>
        /// The old phase string is parsed by name into the world object phase enum, so phase
        /// strings that start a transition must match enum names; Enum.Parse throws otherwise.
        /// </summary>
        private void BeginTransition(string strOldPhase)
        {
            if (m_pBuildingObject != null)
            {
                var ePhase = (WB.WorldObject.Phase)System.Enum.Parse(typeof(WB.WorldObject.Phase), strOldPhase);
                m_pBuildingObject.Notify_BeginTransition(ePhase);
            }
        }

        /// <summary>
        /// The main helper always animates the main layers; the ground layers take the same
        /// animation only when the config sets Animate_Ground.
        /// </summary>
        private void RunBuildingAnimation(JSON_Tuning_WB2D.JSON_BuildingAnimationConfig pAnimationConfig)
        {
            if (m_pMainAnimatedViewHelper == null)
            {
                m_pMainAnimatedViewHelper = new AnimatedViewHelper(this.m_pMainLayersRootObject.transform, true);
            }
            m_pMainAnimatedViewHelper.RunAnimation(pAnimationConfig.AnimationConfig);

            if (pAnimationConfig.Animate_Ground)
            {
                if (m_pGroundAnimatedViewHelper == null)
                {
                    m_pGroundAnimatedViewHelper = new AnimatedViewHelper(this.m_pGroundLayerRootObject.transform, true);
                }
                m_pGroundAnimatedViewHelper.RunAnimation(pAnimationConfig.AnimationConfig);
            }
        }

        /// <summary>
        /// Ground assets go under the ground root so they can be depth-sorted, hidden and animated
        /// separately from the main layers.
        /// </summary>
        private Transform GetVisualParentTransform(WB.WorldObjectArtAssetSpec pVisualSpec)
        {
            if (pVisualSpec.Ground)
            {
                return this.m_pGroundLayerRootObject.transform;
            }
            return this.m_pMainLayersRootObject.transform;
        }

        /// <summary>
        /// Any old view is kept offset by half the micro-depth count so it sorts relative to the
        /// new visuals throughout the transition.
        /// </summary>
        private void SetGlobalDepth(float fDepth)
        {
            this.m_pPositioningRootObject.transform.SetGlobalDepth(fDepth);
            if (m_pOldView != null)
            {
                m_pOldView.SetGlobalDepth(fDepth + SpriteDepths.Get.NUM_MICRO_DEPTHS_PER_WORLD_OBJECT / 2);
            }
        }

        /// <summary>
        /// Per-visual record: the spec it was built from, whether ShowVisuals/HideVisuals currently
        /// allow it, and the callback that resumes its idle animation.
        /// </summary>
        public class VisualInfo
        {
            private RALREVANVisual2D m_pVisual;
            private WB.WorldObjectArtAssetSpec m_pSpec;
            private bool m_bCanShow;

            public VisualInfo(
                RALREVANVisual2D pVisual,
                WB.WorldObjectArtAssetSpec pSpec,
                bool bCanShow = true)
            {
                this.m_pVisual = pVisual;
                this.m_pSpec = pSpec;
                this.m_bCanShow = bCanShow;
            }

            public WB.WorldObjectArtAssetSpec Spec
            {
                get { return m_pSpec; }
            }

            public bool CanShow
            {
                get { return m_bCanShow; }
                set { m_bCanShow = value; }
            }

            /// <summary>
            /// Used as the completion handler of the touch animation; restarts the spec's idle
            /// animation looping, and does nothing for sprite visuals.
            /// </summary>
            public void OnTouchAnimation_Complete()
            {
                var pSkelVisual = m_pVisual as Spine.RALREVANSkeleton2D;
                if (pSkelVisual != null)
                {
                    pSkelVisual.PlayAnimation(m_pSpec.Anim, true, true);
                }
            }
        }
    }
}
