/*
 * Shows a context menu over a building that is being built, upgraded or restored: a countdown
 * timer bar, plus either a paid hurry button (home world) or an assist button (elsewhere). Create
 * builds the base menu first, then the timer bar, then one of the two displays, and finally the
 * touch area; Update refreshes the remaining time every frame. GetHurryCost prices the rush and,
 * as a side effect, sets m_bIsFree, which CreateHomeWorldDisplay and OnClick_Hurry read right
 * after calling it. The assist path runs a coroutine that asks the help manager to complete a task
 * and, on success, shortens construction and drops a reward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using RALREVAN.WB;
using RALREVAN.TK2D;

namespace RALREVAN.WB2D {

    /// <summary>
    /// Click handlers, GetHurryCost and CreateHomeWorldDisplay use m_pBuildingObject without a null
    /// check, so Create must run before any of them.
    /// </summary>
    public class Menu_Context_Building_Hurry : Menu_Context_Base {

        /*==================================================================
        |  LocalSpriteDepth
        |
        |  The local sprite depth used within the context menu, this ensures all
        |  sprites are rendered correctly so that the context menu is clearly
        |  visible above the grid.
        |
        |  This can be changed for any context menu to sort the visual depth of
        |  menu elements within the area reserved for context menus.
        |
        |  If two elements of different context menus overlap, based on the context
        |  menus' world positions, they will be sorted based on the global depth.
        +=================================================================*/
        /* In order of local depth. */
        public enum LocalSpriteDepth {
            UNSPECIFIED = -1,
            Free_Asset      = 0,
            Free_Text      = 1,
            Free_Text_Outline    = 2,
            CrossOut      = 3,
            /// <summary>
            /// Values 4 to 12 are reserved for the cost button, which is given HurryButton_Min as
            /// its starting depth in CreateHomeWorldDisplay.
            /// </summary>
            HurryButton_Min   = 4,
            HurryButton_Max  = 12,
            /// <summary>
            /// Values 13 to 23 are reserved for the timer bar, which is given TimerBar_Min as its
            /// starting depth in Create.
            /// </summary>
            TimerBar_Min     = 13,
            TimerBar_Max   = 23,
            Scroller_Min    = 24,
            Scroller_Max    = 25,
            Text        = 26,
            Text_Outline      = 27,
            ButtonDecal    = 28,
            Button      = 29,
            Rectangle_Front  = 30,
            Rectangle_Mid    = 31,
            Rectangle_Back  = 32,
            Background        = 33,
            /// <summary>
            /// COUNT is 34, one past Background; LAST names the deepest real layer.
            /// </summary>
            COUNT,
            LAST            = Background,
        }

        /// <summary>
        /// Maps the shared base-menu layer names onto this menu's layout; for example base Text
        /// resolves to 26 here. Any base value with no case below falls through to 0, the
        /// Free_Asset layer.
        /// </summary>
        public override int ResolveLocalSpriteDepth( Menu_Base.LocalSpriteDepth eLocalSpriteDepth ) {
            switch( eLocalSpriteDepth ) {
            case Menu_Base.LocalSpriteDepth.Scroller_Min : return( (int)LocalSpriteDepth.Scroller_Min );
            case Menu_Base.LocalSpriteDepth.Scroller_Max : return( (int)LocalSpriteDepth.Scroller_Max );
            case Menu_Base.LocalSpriteDepth.Text : return( (int)LocalSpriteDepth.Text );
            case Menu_Base.LocalSpriteDepth.Text_Outline : return( (int)LocalSpriteDepth.Text_Outline );
            case Menu_Base.LocalSpriteDepth.ButtonDecal : return( (int)LocalSpriteDepth.ButtonDecal );
            case Menu_Base.LocalSpriteDepth.Button : return( (int)LocalSpriteDepth.Button );
            case Menu_Base.LocalSpriteDepth.Rectangle_Front : return( (int)LocalSpriteDepth.Rectangle_Front );
            case Menu_Base.LocalSpriteDepth.Rectangle_Mid : return( (int)LocalSpriteDepth.Rectangle_Mid );
            case Menu_Base.LocalSpriteDepth.Rectangle_Back : return( (int)LocalSpriteDepth.Rectangle_Back );
            case Menu_Base.LocalSpriteDepth.Background : return( (int)LocalSpriteDepth.Background );
            }

            return( 0 );
        }

        /*==================================================================
        | BuildingObject 
        +=================================================================*/
        public BuildingObject   BuildingObject { get { return( m_pBuildingObject ); } }
        
        /*==================================================================
        | Create
        |
        |
        +=================================================================*/
        public void Create( BuildingObject pBuildingObject ) {
            // Stored before CreateContextMenu because that call reads the building's GridLocation.
            m_pBuildingObject   = pBuildingObject;
            m_pConfig       = JSONData.Get.Menus_WB.Context_Building_Hurry;

            CreateContextMenu(
                strName        : "Menu Context Building Hurry", 
                iMinDepth       : SpriteDepths.Get.Menu_HurryContextMenu_MinDepth, 
                iDepth_Global_TouchInterceptor : SpriteDepths.Get.Menu_HurryContextMenu_TouchInterceptor, 
                vGridPosition    : m_pBuildingObject.GridLocation.ToV2(), 
                vOffset_MenuGridPosition  : Vector2.zero, 
                pMenuContextConfig       : m_pConfig.MenuContextBuildingConfig 
            );

            // The panel background is hidden, so only the timer bar and its buttons show over the
            // grid.
            Background.Hide();

            // The bar is only built when none exists yet, so a second Create on the same instance
            // keeps the existing bar.
            if( m_pTimerBarView == null ) {
                float fTotalTime = 0f;

                // The bar's full length depends on the phase: construction uses BuildTime, an
                // upgrade uses the time for the next level (a level 2 building asks
                // GetUpgradeTime(3)), and any other state is treated as a landmark restore.
                if ( m_pBuildingObject.IsConstructing() ) {
                    fTotalTime = m_pBuildingObject.Spec.BuildTime;
                } else if ( m_pBuildingObject.IsUpgrading() ) {
                    fTotalTime = m_pBuildingObject.Spec.GetUpgradeTime( m_pBuildingObject.Level + 1 );
                } else {
                    // The restore time comes from the landmark spec looked up through the building
                    // spec's LandmarkStructure.
                    LandmarkSpec   pSpec   = LandmarkSpecManager.Get.GetLandmarkSpec( m_pBuildingObject.Spec.LandmarkStructure  );

                    fTotalTime = pSpec.RestoreTime;                    
                }

                m_pTimerBarView = new TimerBarView(
                    PositionParent, 
                    JSONData.Get.ScreenPositions_WB.TimerBarView, 
                    m_pBuildingObject.Spec.GetDisplayName(), 
                    (int)LocalSpriteDepth.TimerBar_Min, 
                    fTotalTime, 
                    m_pBuildingObject.GetTimerIconBack(),
                    null 
                );

                // Color and remaining time are set right away so the bar is correct on its first
                // drawn frame rather than after the next Update.
                m_pTimerBarView.SetProgressColor( GetProgressBarColor() );
                UpdateTimerViewTime();
            }

            // Home world gets the paid hurry button on the timer bar; anywhere else gets the
            // assist button.
            if ( ShouldCreateHomeWorldDisplay() ) {
                CreateHomeWorldDisplay();
            } else {
                CreateAssistDisplay();
            }

            // The touch area is a rectangle read from config; see GetTouchArea.
            FinishCreation( GetTouchArea() );
        }

        /*==================================================================
        | Destroy
        |
        |
        +=================================================================*/
        public override void Destroy() {
            // Tracked coroutines stop before the views below are released. The assist coroutine is
            // tracked by the help manager instead and can outlive this menu, which is why
            // Handle_Assist re-checks Showing.
            StopAllTrackedCoroutines();

            MTLTK2D.SafeDestroy( ref m_pSprite_HurryPriceCrossOut );
            RALREVANEngine.SafeDestroy( ref m_pTimerBarView );
            RALREVANEngine.SafeDestroy( ref m_pHurryButton );
            RALREVANEngine.SafeDestroy( ref m_pHurryButton );
            RALREVANEngine.SafeDestroy( ref m_pHurryButton );

            // Removes any floating texts OnClick_Hurry may have shown, using the same IDs it
            // presented them with.
            FloatingTextPresentationManager.Get.DestroyText( RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
            FloatingTextPresentationManager.Get.DestroyText( RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey );
            FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext );

            // Base teardown runs last, after this menu's own sprites and views are gone.
            base.Destroy();
        }

        /*==================================================================
        | RefreshHurryCost
        |
        |
        +=================================================================*/
        public void RefreshHurryCost() { 
            // The hurry button exists only in the home world, so outside it this does nothing.
            if ( m_pHurryButton != null ) {
                m_pHurryButton.UpdateCost( GetHurryCost() );                
            }
        }

        /*==================================================================
        | Update
        |
        |
        +=================================================================*/
        public override void Update( float fDeltaTime ) {
            base.Update( fDeltaTime );

            // Keeps the bar counting down each frame.
            UpdateTimerViewTime();

            // Starts a scripted presentation only while none is set. The default
            // ShouldShowScriptedPresentation returns false, so this only happens in subclasses
            // that override it.
            if ( ( ScriptedPresentationConfig == null ) && ShouldShowScriptedPresentation() ) {
                CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig );
            }
        }

        /*==================================================================
        | ShouldPulseHurryButton
        |
        |
        +=================================================================*/
        protected virtual bool ShouldPulseHurryButton( out JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pConfig ) {
            // Default: no pulse. An override that returns true with a config makes
            // CreateHomeWorldDisplay animate the hurry button.
            pConfig = null;
            return false;
        }

        /*==================================================================
        | ShouldShowScriptedPresentation
        |
        |
        +=================================================================*/
        protected virtual bool ShouldShowScriptedPresentation() {
            return false;            
        }

        /*==================================================================
        | GetProgressBarColor
        |
        |
        +=================================================================*/
        protected override Color GetProgressBarColor() {
            // Landmark takes precedence over production; any other building keeps white.
            JSON_Menus_WB.JSON_Context_Building_Hurry.JSON_ProgressColor pColors = m_pConfig.Color_ProgressBar;
                
            Color pColor = Color.white;

            if ( m_pBuildingObject.IsLandmark() ) {
                pColor = pColors.LandmarkColor.ToColor();
            } else if ( m_pBuildingObject.HasProductionStructure() ) {
                pColor = pColors.ProductionColor.ToColor();
            }

            return( pColor );
        }

        /*==================================================================
        | OnClick_Hurry
        |
        |
        +=================================================================*/
        protected virtual void OnClick_Hurry( tk2dUIItem pItem ) {
            // With hard-currency confirmation on, the first tap only shows a "tap again" text and
            // returns without spending; the button's own first-click tracking lets the second tap
            // go through.
            TK2D.Button pButton = pItem.GetComponent<TK2D.Button>();

            if ( ( SettingsManager.Get.HardCurrencyConfirmation ) && pButton.IsFirstClick() ) {
                FloatingTextPresentationManager.Get.PresentText(
                    strID                       : JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,
                    strText                     : JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(),
                    strTextContext              : JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,
                    pParentObject               : pItem.transform.gameObject,
                    iMin_Depth                  : 0,
                    strResourceCode             : null,
                    func_OnDown                 : null,
                    func_OnMove                 : null,
                    func_OnUp                   : null,
                    func_OnOver                 : null,
                    func_OnClick                : null
                );
                return;
            }

            // This call also refreshes m_bIsFree. When the rush is free, an empty collection
            // replaces the cost, so nothing is charged and the spend animation and log get the
            // empty cost too.
            ResourceCollection  pCost   = GetHurryCost();

            if ( m_bIsFree ) {
                pCost   = new ResourceCollection();
            }

            // On success the cost is applied, active tools are deactivated and the building is
            // hurried in whichever of the three phases it is in.
            if ( ResourceManager.Get.CanAffordTransaction( pCost, false ) ) {
                ResourceManager.Get.ApplyTransaction( pCost, false );

                ToolManager.Get.DeactivateActiveTools();

                if ( m_pBuildingObject.IsConstructing() ) {
                    m_pBuildingObject.Hurry();
                }
                else if ( m_pBuildingObject.IsUpgrading() ) {
                    m_pBuildingObject.Hurry();
                }
                else if ( m_pBuildingObject.IsRestoring() ) {
                    m_pBuildingObject.Hurry();
                }

                Vector2 v2GridLocation = m_pBuildingObject.GridLocation.ToV2();

                // Builds the spend animation for the paid cost, anchored at the building's grid
                // location.
                RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec pCreationSpec = new RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec( 
                    pCost, 
                    v2GridLocation, 
                    0.3f, 
                    "Upgrade Doober End", 
                    "Upgrade Doober Shadow", 
                    "SpentHC_Grid",
                    DooberTransaction.DooberPositionType.Grid );
                
                RALREVAN.WB.DooberTransactionManager.Get.CreateDooberTransaction( 
                    pCreationSpec,
                    null,
                    null,
                    null,
                    null
                    );                   

                // Analytics hook; empty here, for subclasses to fill.
                LogEvent_RushedConstruction( pCost );

                AudioManager.Get.PlayAudio( WB.AudioClipContexts.Get.Hurry_General );
            }
            else {
                // Cannot afford it. With IAP enabled the store opens on the first resource code of
                // the cost, so the cost must hold at least one resource.
                if ( FeaturesManager.Get.IsFeatureEnabled( "IAP" ) ) {
                    // Show HC store
                    List<string> pResourceList = new List<string>( pCost.GetResourceCodes() );
                    RALREVAN.WB.Menu_ResourceStore.Get.Create( pResourceList[ 0 ], "Rush", GetRushAnalyticContext(), false  );
                }
                else {
                    // With IAP disabled, two floating texts explain the shortfall: the main
                    // message at minimum depth 10 and a detail text tied to the "hc" resource.
                    // Both IDs are removed again in Destroy.
                    JSON_IAP_Base   pConfig     = RALREVAN.JSONData.Get.IAP_Base;

                    FloatingTextPresentationManager.Get.PresentText(
                        strID                       : pConfig.IAPDisabled_FloatTextKey,
                        strText                     : pConfig.IAPDisabled_NoResourceMessage.LocalizeKey(),
                        strTextContext              : pConfig.IAPDisabled_FloatTextKey,
                        pParentObject               : pItem.transform.gameObject,
                        iMin_Depth                  : 10,
                        strResourceCode             : null,
                        func_OnDown                 : null,
                        func_OnMove                 : null,
                        func_OnUp                   : null,
                        func_OnOver                 : null,
                        func_OnClick                : null
                        );

                    FloatingTextPresentationManager.Get.PresentText(
                        strID                       : pConfig.IAPDisabled_ResourceDetail_FloatTextKey,
                        strText                     : pConfig.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
                        strTextContext              : pConfig.IAPDisabled_ResourceDetail_FloatTextKey,
                        pParentObject               : pItem.transform.gameObject,
                        iMin_Depth                  : 0,
                        strResourceCode             : "hc",
                        func_OnDown                 : null,
                        func_OnMove                 : null,
                        func_OnUp                   : null,
                        func_OnOver                 : null,
                        func_OnClick                : null
                        );
                }
            }
        }

        /*==================================================================
        | LogEvent_RushedConstruction
        |
        |
        +=================================================================*/
        protected virtual void LogEvent_RushedConstruction( ResourceCollection pCost ) { 
        }

        /*==================================================================
        | OnClick_Assist
        |
        |
        +=================================================================*/
        private void OnClick_Assist( tk2dUIItem pItem ) {
            // Disabled first so repeated taps cannot start a second help request while one is
            // pending.
            GetButton( "Button_Assist" ).DisableResponse();

            // Run on the engine and tracked by the help manager rather than this menu, so
            // destroying the menu does not stop it.
            RALREVANEngine.Get.StartCoroutine( BuildingConstructionHelpManager.Get.TrackCoroutine( Handle_Assist() ) );
        }

        /*==================================================================
        | Handle_Assist
        |
        |
        +=================================================================*/
        private IEnumerator Handle_Assist() {
            // Remembered to detect, after the wait, whether the menu now belongs to a different
            // building.
            BuildingObject          pOriginalBuildingObject         = m_pBuildingObject;

            // Filled in by CompleteHelpTaskForBuilding; its ResponseCode decides whether any
            // effect is applied.
            BuildingConstructionHelpManager.Response    pResponse   = new BuildingConstructionHelpManager.Response();

            // Waits until the help request has fully finished before reading the response.
            yield return RALREVANEngine.Get.StartCoroutine( BuildingConstructionHelpManager.Get.TrackCoroutine( BuildingConstructionHelpManager.Get.CompleteHelpTaskForBuilding(
                m_pBuildingObject, 
                pResponse
            ) ) );

            if ( pResponse.ResponseCode == BuildingConstructionHelpManager.ResponseCode.Success ) {

                // Only construction is shortened, by a fraction of the full BuildTime truncated to
                // whole seconds. For example, BuildTime 3600 with 0.25 removes 900 seconds. The
                // reward below is granted in any phase.
                if ( m_pBuildingObject.IsConstructing() ) {
                    m_pBuildingObject.HurryPhaseByTime( (int)( m_pBuildingObject.Spec.BuildTime * m_pBuildingObject.Spec.PercentBuildTimeRemovedOnAssist ) );
                }
                
                ResourceCollection  pReward       = m_pBuildingObject.Spec.ConstructionAssistReward;

                RALREVAN.WB.ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(
                    m_pBuildingObject, 
                    pReward, 
                    "ConstructionHelpTaskReward", 
                    true 
                );

                // Reports one completed help task for this building.
                RandomResourceSpawnManager.Get.Notify_HelpTaskCompleted( 1, m_pBuildingObject );
            }

            // Tools are only deactivated if this menu is still showing the same building, so a
            // menu the player has since opened elsewhere is left alone.
            if ( ( Showing ) && ( ReferenceEquals( m_pBuildingObject, pOriginalBuildingObject ) ) ) {
                ToolManager.Get.DeactivateActiveTools();
            }
        }

        /*==================================================================
        | GetHurryCost
        |
        |
        +=================================================================*/
        private ResourceCollection GetHurryCost() {
            // The build-type string selects both the pricing rule and the tutorial free check.
            // Outside the three phases the method returns null and leaves m_bIsFree unchanged.
            string  strBuildType    = null;

            if ( m_pBuildingObject.IsConstructing() ) {
                strBuildType    = "BuildingConstruction";
            } else if ( m_pBuildingObject.IsUpgrading() ) {
                strBuildType    = "BuildingUpgrade";
            } else if ( m_pBuildingObject.IsRestoring() ) {
                strBuildType    = "LandmarkRestore";
            } else {
                return( null );
            }

            // Side effect read by OnClick_Hurry and CreateHomeWorldDisplay right after this call.
            m_bIsFree   = WB.TutorialManager.Get.IsFreeToHurryBuilding( m_pBuildingObject, strBuildType );

            // Whole seconds left until the phase completes; the cost scales from this value.
            int iTimeRemaining  = TimeManager.Get.GetTimeUntilMoment( m_pBuildingObject.Moment_PhaseComplete );

            return( GameUtility.GetCost_Hurry( strBuildType, iTimeRemaining ) );
        }

        /*==================================================================
        | GetRushAnalyticContext
        |
        |
        +=================================================================*/
        private string GetRushAnalyticContext() {
            // Returns the same strings GetHurryCost uses for each phase, or null in any other
            // state. Passed to the store as the rush context.
            if ( m_pBuildingObject.IsConstructing() ) {
                return( "BuildingConstruction" );
            } else if ( m_pBuildingObject.IsUpgrading() ) {
                return( "BuildingUpgrade" );
            } else if ( m_pBuildingObject.IsRestoring() ) {
                return( "LandmarkRestore" );
            }

            return( null );
        }

        /*==================================================================
        | UpdateTimerViewTime
        |
        |
        +=================================================================*/
        private void UpdateTimerViewTime() {
            // Null checks let this run from Update before Create has built the bar. Outside the
            // three phases the bar is not updated and keeps its last value.
            if ( ( m_pBuildingObject != null ) && ( m_pTimerBarView != null ) ) {
                if ( m_pBuildingObject.IsConstructing() ) {
                    // Uses the fractional remaining time so the bar moves smoothly, unlike the
                    // whole seconds used for pricing.
                    m_pTimerBarView.UpdateTime( TimeManager.Get.GetPreciseTimeUntilMoment( m_pBuildingObject.Moment_PhaseComplete ) ); 
                } else if ( m_pBuildingObject.IsUpgrading() ) {
                    m_pTimerBarView.UpdateTime( TimeManager.Get.GetPreciseTimeUntilMoment( m_pBuildingObject.Moment_PhaseComplete ) ); 
                } else if ( m_pBuildingObject.IsRestoring() ) {
                    m_pTimerBarView.UpdateTime( TimeManager.Get.GetPreciseTimeUntilMoment( m_pBuildingObject.Moment_PhaseComplete ) ); 
                }
            }
        }

        /*==================================================================
        | ShouldCreateHomeWorldDisplay
        |
        |
        +=================================================================*/
        private bool ShouldCreateHomeWorldDisplay() {
            return( GameLogic.Get.IsInHomeWorld() );
        }

        /*==================================================================
        | CreateHomeWorldDisplay
        |
        |
        +=================================================================*/
        private void CreateHomeWorldDisplay() {
            // The cost button and free decorations are parented to the timer bar root so they move
            // with it. This relies on Create having built the bar first.
            GameObject pTimerBarRoot    = m_pTimerBarView.Root;

            // GetHurryCost runs here, so m_bIsFree is current for the check just below.
            m_pHurryButton    = new UIButtonWithCost( pTimerBarRoot, 
                (int)LocalSpriteDepth.HurryButton_Min, 
                m_pConfig.ButtonWithCostConfig, 
                GetHurryCost(), 
                "Building Construction Hurry Icon",
                OnClick_Hurry,
                this );

            // A free rush crosses out the price and adds a rotated, localized "free" label over
            // it.
            if ( m_bIsFree ) {
                m_pSprite_HurryPriceCrossOut                    = TK2DFactory.Get.CreateSprite( null, m_pConfig.Asset_Free_CrossOut, (int)LocalSpriteDepth.CrossOut, pTimerBarRoot.transform );

                m_pSprite_HurryPriceCrossOut.SetPositionXY( m_pConfig.Pos_Free_Asset.V2 );

                string                  strFreeText                 = m_pConfig.Free_To_Rush.LocalizeKey();
                
                m_pText_Free                                        = new RALREVANText( m_pConfig.TextConfig_Free, (int)LocalSpriteDepth.Free_Text, pTimerBarRoot.transform, MTLTK2D.Get.CurrentRenderLayer, strFreeText );

                m_pText_Free.Rotate_Degrees( m_pConfig.Free_Text_Rotation );
            }

            JSON_AssetMap_TK2D.JSON_ViewAnimationConfig    pConfig     = null;

            // The pulse uses whatever config an override of ShouldPulseHurryButton supplies.
            if ( ShouldPulseHurryButton( out pConfig ) ) {
                StartAnimateView( m_pHurryButton.ButtonObject.transform, pConfig );
            }
        }

        /*==================================================================
        | CreateAssistDisplay
        |
        |
        +=================================================================*/
        private void CreateAssistDisplay() {
            // The name "Button_Assist" is how OnClick_Assist finds this button again to disable
            // it.
            CreateButton( 
                strName           : "Button_Assist", 
                pButtonConfig        : m_pConfig.AssistDisplay.ButtonConfig_Assist, 
                onClick     : OnClick_Assist                                               
            );
        }

        /*==================================================================
        | GetTouchArea
        |
        |
        +=================================================================*/
        private Rect GetTouchArea() {
            // Builds the rectangle from config position and size; for example, Pos (-50, 0) and
            // Size (100, 40) give a Rect at x -50, y 0, 100 wide and 40 high.
            Vector2         v2Pos   = m_pConfig.Pos_TouchArea.V2;
            Vector2     v2Size    = m_pConfig.Size_TouchArea.V2;

            return( new Rect( v2Pos.x, v2Pos.y, v2Size.x, v2Size.y ) );            
        }

        /*==================================================================
        | Data
        +=================================================================*/
        private BuildingObject                              m_pBuildingObject     = null;        

        /// <summary>
        /// Created only in the home world; null elsewhere, which RefreshHurryCost checks for.
        /// </summary>
        private UIButtonWithCost                              m_pHurryButton    = null; 
        private TimerBarView                  m_pTimerBarView     = null;
        private RALREVANText                           m_pText_Free      = null;

        /// <summary>
        /// Created only when the rush is free.
        /// </summary>
        private tk2dSprite                  m_pSprite_HurryPriceCrossOut  = null;

        /// <summary>
        /// Rewritten by every GetHurryCost call that finds a phase; read by the click handler and
        /// the home-world display.
        /// </summary>
        private bool                      m_bIsFree       = false;

        private JSON_Menus_WB.JSON_Context_Building_Hurry           m_pConfig       = null;
    }
}
