/*
 * Adjusts the building upgrade presentation for the game: reward doober depth and context during
 * the tutorial, the level-up doober context and resource, analytics for finished upgrades, and an
 * extra animation when a decal is picked. For a picked decal, Handle_SelectedDecalPresentation
 * first runs Handle_DecalMove, which starts Handle_FadingUIDecal alongside it, and then hands over
 * to the base presentation. Handle_DecalMove starts the building's decal visuals at the menu
 * icon's spot, bounces them, glides them back to their own position and scale, and restores their
 * depth. The fade sprite lives in a field so that Shutdown can destroy it.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.WB2D;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using DebugCommandHandler = RALREVAN.WB.DebugCommandHandler;

namespace Game
{
    /// <summary>
    /// Custom BuildingUpgradePresentation for the game.
    /// </summary>
    public class BuildingUpgradePresentation : RALREVAN.WB2D.BuildingUpgradePresentation
    {
        private static BuildingUpgradePresentation s_instance;

        /// <summary>
        /// Sprite of the fading menu icon; it is set only while Handle_FadingUIDecal runs.
        /// </summary>
        private tk2dSpriteFromTexture m_pSprite_DecalIcon;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BuildingUpgradePresentation() : base()
        {
            s_instance = this;
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static BuildingUpgradePresentation() { }

        /// <summary>
        /// Returns a reference to the singleton instance of this class.
        /// </summary>
        public static BuildingUpgradePresentation Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BuildingUpgradePresentation()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Safely shuts down the class.
        /// </summary>
        public override void Shutdown()
        {
            // Also destroys the fade icon, in case shutdown happens mid-fade, before the base
            // shutdown runs.
            MTLTK2D.SafeDestroy( ref this.m_pSprite_DecalIcon );

            base.Shutdown();
        }

        #region Protected Methods

        /// <summary>
        /// Touches only XP doobers, and only while the tutorial check is true; otherwise the list
        /// stays as the base configured it.
        /// </summary>
        protected override void ConfigureRewardDoobers( List<RALREVAN.TK2D.ResourceDoober> lst_pRewardDoobers )
        {
            // Bring XP Doobers (from staff performance bonus) to the front over the building during the tutorial.
            if ( TutorialManager.Get.ShouldPresentXPDooberBehindHUDBackplate() )
            {
                foreach ( RALREVAN.TK2D.ResourceDoober pDoober in lst_pRewardDoobers )
                {
                    if ( pDoober.ResourceCode == "xp" )
                    {
                        // A fixed global depth replaces the doober's usual one.
                        pDoober.ParentObject.transform.SetGlobalDepth( 3755f );
                    }
                }
            }
        }

        protected override string GetUpgradeRewardDooberContext()
        {
            // Return a custom context during the tutorial.
            if ( TutorialManager.Get.ShouldPresentXPDooberBehindHUDBackplate() )
            {
                // This context is used only in the tutorial; outside it, the base context applies.
                return "BuildingUpgradeReward_TutorialPresentSC";
            }

            return base.GetUpgradeRewardDooberContext();
        }

        protected override string GetBuildingLevelUpDooberContext( BuildingObject pBuildingObject )
        {
            // Ignores the building; the context depends only on the QuickBuildingUpgrade debug
            // flag.
            return
                DebugCommandHandler.Get.QuickBuildingUpgrade
                ? "BuildingLevelUp_Quick"
                : "BuildingLevelUp";
        }

        protected override string GetBuildingLevelUpDooberResource( BuildingObject pBuildingObject )
        {
            // Every level-up doober uses the HouseLevel resource, whatever the building.
            return "HouseLevel";
        }

        protected override IEnumerator Handle_SelectedDecalPresentation( BuildingObject.SelectableDecal pSelectedDecal, int iSelectedDecalIndex, BuildingObject pBuildingObject )
        {
            // Present position change.
            BuildingView_2D pBuildingView = pBuildingObject.BaseView as BuildingView_2D;
            // The visuals for the selected decal's VisualID; Handle_DecalMove reads index 0, so
            // this list must not be empty.
            List<RALREVANVisual2D> lst_pVisuals = pBuildingView.GetVisuals( pSelectedDecal.BaseDecalSpec.VisualID );

            #region Present decal move.

            // Waits for the whole move animation to finish before the base presentation starts.
            yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_DecalMove( lst_pVisuals, pSelectedDecal, iSelectedDecalIndex, pBuildingObject ), string.Empty ) );

            #endregion Present decal move.

            yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( base.Handle_SelectedDecalPresentation( pSelectedDecal, iSelectedDecalIndex, pBuildingObject ), string.Empty ) );
        }

        protected override void LogEvent_StructureUpgraded( BuildingObject pBuildingObject )
        {
            AnalyticsManager.StructureUpgraded pAnalytics_StructureUpgraded = new AnalyticsManager.StructureUpgraded();
            // One above the building's current Level, so level 3 logs New_Level 4.
            pAnalytics_StructureUpgraded.New_Level = pBuildingObject.Level + 1;
            pAnalytics_StructureUpgraded.Spent_To_Complete = pBuildingObject.AlternateCostSpentOnLevel;
            pAnalytics_StructureUpgraded.Structure_ID = pBuildingObject.Spec.UniqueWorldObjectID;

            // Stays null when the ID is neither a house nor a hotel.
            string strStructureType = null;

            if ( HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse( pBuildingObject.Spec.UniqueWorldObjectID ) )
            {
                strStructureType = "House";
            }
            else if ( HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel( pBuildingObject.Spec.UniqueWorldObjectID ) )
            {
                strStructureType = "Hotel";
            }

            pAnalytics_StructureUpgraded.Structure_Type = strStructureType;
            AnalyticsManager.Get.LogEvent_StructureUpgraded( pAnalytics_StructureUpgraded );
        }

        #endregion Protected Methods

        #region Private Methods

        private IEnumerator Handle_DecalMove( List<RALREVANVisual2D> lst_pVisuals, BuildingObject.SelectableDecal pSelectedDecal, int iSelectedDecalIndex, BuildingObject pBuildingObject )
        {
            // Helper for positioning.
            JSON_Menus_WB.JSON_DecalSelection pDecalSelectionConfig = JSONData.Get.Menus_WB.DecalSelection;
            Vector2 vScale = pDecalSelectionConfig.View_SelectableDecal.Scale_DecalAsset.V2;
            // Scales per axis, so a UI pixel offset of (10, -4) with scale (0.5, 0.5) becomes (5,
            // -2).
            Vector2 vUIOffset = new Vector2( pSelectedDecal.BaseDecalSpec.UI_PixelOffset.x * vScale.x, pSelectedDecal.BaseDecalSpec.UI_PixelOffset.y * vScale.y );
            // Screen spot of the chosen icon: the menu background, plus the first decal slot, plus
            // one slot offset per index (index 2 with offset (100, 0) adds 200 on x), plus the
            // decal asset's position in the slot.
            Vector2 vIconPosition =
                pDecalSelectionConfig.MenuConfig.Pos_Background.V2 +
                pDecalSelectionConfig.Pos_FirstDecal.V2 +
                pDecalSelectionConfig.Offset_SelectableDecals.V2 * iSelectedDecalIndex +
                pDecalSelectionConfig.View_SelectableDecal.Pos_DecalAsset.V2;

            // Where the decal itself sits on screen, with the UI offset taken back out.
            Vector2 vDecalPosition = vIconPosition - vUIOffset;
            Vector2 vWorldGridLocation = WorldView.Get.GetPreciseGridLocationFromScreenPosition( vDecalPosition );
            // Converts screen to world grid, then makes it relative to the building, then turns it
            // into a pixel displacement, which gives a position local to the building.
            Vector2 vLocalGridLocation = vWorldGridLocation - pBuildingObject.GridLocation.ToV2();
            Vector2 vStartPosition = WorldView.Get.GetPixelDisplacementFromGridDisplacement( vLocalGridLocation );

            if ( pBuildingObject.Flipped )
            {
                // A flipped building mirrors its visuals, so the local x is mirrored to match.
                vStartPosition.x = vStartPosition.x * -1f;
            }

            // Divides out the world scale so the decal starts at the icon's on-screen size; icon
            // scale 0.5 at world scale 2 gives 0.25.
            Vector2 vStartScale_Move = vScale / WorldView.Get.GetWorldScale();

            List<Vector2> lst_vDecalAsset_EndPositions = new List<Vector2>();
            List<Vector2> lst_vDecalAsset_EndScales = new List<Vector2>();

            // Not waited on, so the icon fades while the decal bounces and moves.
            RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_FadingUIDecal( iSelectedDecalIndex, vIconPosition ), string.Empty ) );

            List<float> lst_fOriginalDepths = new List<float>( lst_pVisuals.Count );

            for ( int iter = 0; iter < lst_pVisuals.Count; ++iter )
            {
                // End targets are read before the same iteration moves the visual, so they hold
                // each visual's own resting position and scale.
                lst_vDecalAsset_EndPositions.Add( lst_pVisuals[ iter ].GetPositionXY() );
                lst_vDecalAsset_EndScales.Add( lst_pVisuals[ iter ].GetScaleXY() );

                lst_fOriginalDepths.Add( lst_pVisuals[ iter ].GetGlobalDepth() );

                float fLocalDepth = lst_pVisuals[ iter ].GetLocalDepth();
                // Lifts every visual onto one base while keeping their order; local depths 2 and 5
                // become 1391 and 1394.
                float fNewDepth = 1389f + fLocalDepth;

                lst_pVisuals[ iter ].SetGlobalDepth( fNewDepth );
                lst_pVisuals[ iter ].SetPositionXY( vStartPosition );
                lst_pVisuals[ iter ].SetScaleXY( vStartScale_Move );
            }

            // Pitch-up.
            Vector2 vStartScale_Bounce = lst_pVisuals[ 0 ].GetScaleXY();
            Progressor_0to1 pProg = new Progressor_0to1( JSONData.Get.Tuning_Game.DecalSelection.Time_DecalInitialBounce );

            // The do-while runs at least one frame even if the configured time is zero.
            do
            {
                pProg.Update( RALREVANEngine.Get.DeltaTime );
                float fScale_Multiplier = RALREVAN.InspectorTuning.Get.GetCurve( "Building_DecalSelect_InitialBounce" ).Evaluate( pProg.Progress );

                // Every visual gets the first visual's scale times the curve value, so all of them
                // bounce at one size.
                Vector2 vCurrentScale = vStartScale_Bounce * fScale_Multiplier;

                for ( int iter = 0; iter < lst_pVisuals.Count; ++iter )
                {
                    lst_pVisuals[ iter ].SetScaleXY( vCurrentScale );
                }

                yield return CoroutineCaches.NextFrame;
            }
            while ( !pProg.Finished );

            // Movement.
            vStartScale_Move = lst_pVisuals[ 0 ].GetScaleXY();
            // The move starts from the scale the bounce left on visual 0, read just above.
            pProg = new Progressor_0to1( JSONData.Get.Tuning_Game.DecalSelection.Time_DecalMoveToObject );

            do
            {
                pProg.Update( RALREVANEngine.Get.DeltaTime );
                // Position and scale both use the same accelerate-then-decelerate easing of the
                // progress.
                float fPosProgress = Math.MapToSinusoid( pProg.Progress, 1.0f, Math.SinusoidShape.AccelAndDecel );
                float fScaleProgress = Math.MapToSinusoid( pProg.Progress, 1.0f, Math.SinusoidShape.AccelAndDecel );

                for ( int iter = 0; iter < lst_pVisuals.Count; ++iter )
                {
                    // Each visual travels from the shared start to its own captured end position
                    // and scale.
                    Vector2 vCurrentPosition = Math.GetInterpolatedVectorPosition( vStartPosition, lst_vDecalAsset_EndPositions[ iter ], fPosProgress, true );
                    Vector2 vCurrentScale = Math.GetInterpolatedVectorPosition( vStartScale_Move, lst_vDecalAsset_EndScales[ iter ], fScaleProgress, true );
                    lst_pVisuals[ iter ].SetPositionXY( vCurrentPosition );
                    lst_pVisuals[ iter ].SetScaleXY( vCurrentScale );
                }

                yield return CoroutineCaches.NextFrame;
            }
            while ( !pProg.Finished );

            // Reset depth.
            for ( int iter = 0; iter < lst_pVisuals.Count; ++iter )
            {
                // Restores the global depths saved before the move.
                lst_pVisuals[ iter ].SetGlobalDepth( lst_fOriginalDepths[ iter ] );
            }
        }

        /// <summary>
        /// Does nothing if the selected icon's texture isn't loaded, so the decal move then runs
        /// without a fading icon.
        /// </summary>
        private IEnumerator Handle_FadingUIDecal( int iSelectedDecalIndex, Vector2 vScreenPosition )
        {
            // Fading UI icon.
            long lHandle = RALREVAN.WB.ResourceLoadingManager.Get.Handles_SelectableDecalIcons[ iSelectedDecalIndex ];
            Texture2D pTexture = RALREVAN.TK2D.ResourceLoadingManager.Get.GetAssetIfLoaded( lHandle ) as Texture2D;

            if ( pTexture != null )
            {
                // Created under MTLTK2D's parent object at a fixed depth.
                this.m_pSprite_DecalIcon = TK2DFactory.Get.CreateSpriteFromTexture( pTexture, 1456f, MTLTK2D.Get.ParentObject.transform );
                this.m_pSprite_DecalIcon.SetPositionXY( vScreenPosition );

                float fTime = JSONData.Get.Tuning_Game.DecalSelection.Time_DecalIconFade;
                Progressor_0to1 pProg = new Progressor_0to1( fTime );

                do
                {
                    pProg.Update( RALREVANEngine.Get.DeltaTime );
                    // Alpha falls linearly with progress, so halfway through it is 0.5.
                    this.m_pSprite_DecalIcon.SetAlpha( 1.0f - pProg.Progress );
                    yield return CoroutineCaches.NextFrame;
                }
                while ( !pProg.Finished );

                // Destroyed once the icon has fully faded.
                MTLTK2D.SafeDestroy( ref this.m_pSprite_DecalIcon );
            }
        }
        #endregion Private Methods

    }
}
