/*
 * Builds and runs the context menu for a selected hotel building. It shows the guest count, with a
 * breakdown that appears while the guest icon is held. It also shows the building name tinted by
 * its property-set colour, a rent progress bar and countdown, a cycler that steps through
 * buildings sharing this building's world-object ID, and, when the Parties feature is on, a party
 * button whose action depends on the party state given to Create. Create sets config, state and
 * building, builds the standard widgets, adjusts them for the party state, runs one Update to fill
 * live text, then computes the selection bounds. Update refreshes the rent display each frame, and
 * Destroy tears down the widgets before the base class does. Two further views, an order view with
 * costs, checkmarks and rewards and a waiting view with a rush cost and timer, are built and
 * removed in matching pairs and tracked by two flags.
 */
using System.Collections;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using UnityEngine;
using RALREVAN.TK2D;
using RALREVAN.Util;
using System;
using TK2D = RALREVAN.TK2D;
using WB = RALREVAN.WB;
using ResourceDooberManager = RALREVAN.WB.ResourceDooberManager;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
	/// <summary>
	/// The helpers it calls unqualified (SetText, CreateButton, GetButton, CreateRectangle and
	/// their Clear and Destroy partners) find widgets by string name, so each widget must be
	/// removed under the same name it was created with.
	/// </summary>
	public class Menu_Context_Building_Hotel : Menu_Context_Base
    {
        #region Inner Types

        /// <summary>
        /// Depth slots for this menu's sprites, numbered 0 to 60 with COUNT one past the last. Each
        /// _Min and _Max pair reserves a band for a sub-component that is handed only the Min
        /// value. The building cycler starts at 13, resource details at 18, cost lists at 39 and
        /// the rent bar at 53. Inserting a slot shifts every later value and COUNT with it.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,

            Scroller_Min = 0,
            Scroller_Max = 12,
            BuildingCycler_Min = 13,
            BuildingCycler_Max = 17,
            ResourceDetails_Min = 18,
            ResourceDetails_Max = 35,

            /// <summary>
            /// The guest breakdown text and its background occupy adjacent slots, 36 and 37, so the
            /// popup built by OnDown_GuestIcon stays together as one layer.
            /// </summary>
            Text_GuestInfo = 36,
            Background_GuestInfo = 37,

            ResourceDisplay_Checkmark = 38,
            ResourceDisplay_Min = 39,
            ResourceDisplay_Max = 42,
            Text = 43,
            Text_Outline = 44,
            RewardIcon_01 = 45,
            RewardIcon_02 = 46,
            RewardIcon_03 = 47,
            ButtonDecal = 48,
            Button = 49,
            Rectangle_Front = 50,
            Rectangle_Mid = 51,
            Rectangle_Back = 52,
            ProgressBar_Min = 53,
            ProgressBar_Max = 58,
            Background = 59,
            Arrow = 60,

            COUNT = 61,
            /// <summary>
            /// LAST aliases Arrow, so both equal 60. Keep it on the final slot if one is added.
            /// </summary>
            LAST = Arrow
        }

        #endregion

        #region Fields and Properties
        /// <summary>
        /// Hotel menu settings, read at the start of Create. Every layout, text key and asset
        /// lookup goes through it, so it must be set before any display is built.
        /// </summary>
        private JSON_Menus_Game.JSON_Context_Building_Hotel m_pConfig = null;

        /// <summary>
        /// The building the menu was opened for. Destroy leaves it set, so
        /// Notify_SocialUserEventChanged can rebuild the menu for the same building.
        /// </summary>
        private BuildingObject_Game m_pBuildingObject = null;
        /// <summary>
        /// Position of that building in the list of buildings sharing its world-object ID. It stays
        /// -1 if the building is not found, and GetNextBuilding and GetPrevBuilding then resolve to
        /// the first and last entries.
        /// </summary>
        private int m_iBuildingIndex = -1;

        /// <summary>
        /// Checkmark sprites placed over affordable order resources. RefreshOrderReady rebuilds
        /// them and DestroyOrderReadyDisplay empties the list.
        /// </summary>
        [SerializeField]
        private List<tk2dSprite> m_lst_pSprite_UpgradeCheckmarks = new List<tk2dSprite>();
        /// <summary>
        /// The three reward icons added by CreateOrderReadyDisplay, kept here so
        /// DestroyOrderReadyDisplay can remove them together.
        /// </summary>
        [SerializeField]
        private List<tk2dSprite> m_lst_pSprites_RewardIcons = new List<tk2dSprite>();

        /// <summary>
        /// CreateOrderReadyDisplay sets this flag and clears m_bShowingWaiting.
        /// CreateWaitingDisplay does the reverse, so at most one of the two flags is true at a
        /// time.
        /// </summary>
        private bool m_bShowingUpgradeReady = false;
        private bool m_bShowingWaiting = false;

        /// <summary>
        /// Party state passed to Create. CreateDisplayForState reads it to decide what the party
        /// button does.
        /// </summary>
        private HotelMenu_PartyState m_eMenuState = HotelMenu_PartyState.NONE;

        /// <summary>
        /// Maximum rent the building can hold, read once in CreateStandardDisplay. It stays null
        /// when the building has no resource generator, and Update then skips its whole rent block.
        /// </summary>
        private ResourceCollection m_pMaxGeneratedResources = null;
        /// <summary>
        /// Set by OnClick_FulfillOrder. Every Update that reaches the rent block after that
        /// deactivates the active tools.
        /// </summary>
        private bool m_bDeactivate = false;

        /// <summary>
        /// Previous/next building control created in CreateStandardDisplay. Create reads its
        /// previous button to place the selection bounds, so it must exist by then.
        /// </summary>
        View_BuildingCycler m_pBuildingCycler = null;

        /// <summary>
        /// Rent progress bar, created only when the building has a resource generator.
        /// </summary>
        [NonSerialized]
        private TK2D.ProgressBar m_pProgressBar_Rent = null;

        tk2dSprite            m_pSprite_ResourceGenerationIcon = null;
        
        /// <summary>
        /// Guest icon button. Its press and release show and hide the guest breakdown popup.
        /// </summary>
        TK2D.Button           m_pButton_GuestIcon              = null;
        /// <summary>
        /// Order cost grid. OnClick_FulfillOrder and RefreshOrderReady read its entries, so both
        /// rely on CreateOrderReadyDisplay having run.
        /// </summary>
        TK2D.UIResourceCostList      m_pUIResourceCostDisplay_OrderCost     = null;
        tk2dSlicedSprite      m_pSprite_GuestInfo_Background   = null;
        
        /// <summary>
        /// Alias to the Button_FulfillOrder button, used for pulsing its scale and for the
        /// selection height in Create. It is nulled when that button is removed by name.
        /// </summary>
        TK2D.Button           m_pButton_Upgrade                = null;
        tk2dSprite            m_pSprite_ButtonDecal_Upgrade    = null;

        tk2dSprite            m_pSprite_TimerIcon              = null;
        tk2dSprite            m_pOverlay_Rush                  = null;
        TK2D.UIResourceCostList      m_pUIResourceCostDisplay_RushCost      = null;
        tk2dSlicedSprite      m_pSprite_RushBackground         = null;
        tk2dSprite            m_pSprite_Arrow                  = null;

        /// <summary>
        /// Pulses the fulfil button between the configured minimum and maximum scale. It is set
        /// back to null when the order cannot be afforded, so a new pulse starts fresh later.
        /// </summary>
        AutomaticInterpolator m_pAutoInterp_Scale_UpgradeButton= null;


        // Common
        tk2dSlicedSprite      m_pSprite_MainTimerBackground    = null;

        /// <summary>
        /// Panel behind the reward text and icons of the order view.
        /// </summary>
        tk2dSlicedSprite      m_pSprite_RewardBackground       = null;

        #endregion

        #region Methods


        /// <summary>
        /// Translates the shared depth slots the base menu asks for into this menu's numbering.
        /// Only the nine listed slots are mapped. Any other request returns 0, the same value as
        /// Scroller_Min, so a new shared slot needs a case here or it resolves to the scroller's
        /// base depth.
        /// </summary>
        public override int ResolveLocalSpriteDepth( Menu_Base.LocalSpriteDepth eLocalSpriteDepth )
        {
            switch( eLocalSpriteDepth )
            {
			case Menu_Base.LocalSpriteDepth.Scroller_Max:		return ( int )LocalSpriteDepth.Scroller_Max;
			case Menu_Base.LocalSpriteDepth.ButtonDecal:		return ( int )LocalSpriteDepth.ButtonDecal;
			case Menu_Base.LocalSpriteDepth.Button:				return ( int )LocalSpriteDepth.Button;
			case Menu_Base.LocalSpriteDepth.Text:				return ( int )LocalSpriteDepth.Text;
			case Menu_Base.LocalSpriteDepth.Text_Outline:		return ( int )LocalSpriteDepth.Text_Outline;
			case Menu_Base.LocalSpriteDepth.Rectangle_Front:	return ( int )LocalSpriteDepth.Rectangle_Front;
			case Menu_Base.LocalSpriteDepth.Rectangle_Mid:		return ( int )LocalSpriteDepth.Rectangle_Mid;
			case Menu_Base.LocalSpriteDepth.Rectangle_Back:		return ( int )LocalSpriteDepth.Rectangle_Back;
			case Menu_Base.LocalSpriteDepth.Background:			return ( int )LocalSpriteDepth.Background;
            }
            
            return 0;
        }

        /// <summary>
        /// Builds the whole menu for pBuildingObject in state eMenuState. Steps run in a fixed
        /// order: config and state, the building index lookup, the base context menu at the
        /// building's anchor marker, the standard widgets, the state-specific party button change,
        /// a first Update so the live texts are filled, then the selection bounds.
        /// Notify_SocialUserEventChanged calls it again after Destroy, which is why the view flags
        /// and index are reset here.
        /// </summary>
        public virtual void Create( BuildingObject_Game pBuildingObject, HotelMenu_PartyState eMenuState )
        {
            m_pConfig = JSONData.Get.Menus_Game.Context_Building_Hotel;
            m_eMenuState = eMenuState;

            m_pBuildingObject = pBuildingObject;
            m_bShowingUpgradeReady = false;
            m_bShowingWaiting = false;

            // This loop finds the building in a list of its type, so we can cycle through them
            m_iBuildingIndex = -1;
            // Scans the same-type list by reference and stops at the first match. Example: if the
            // list holds buildings A, B and C and this is C, the index becomes 2.
            List<RALREVAN.WB.WorldObject> lst_pSameTypeBuildings = WorldObjectOrganizer.Get.GetWorldObjectsWithID( m_pBuildingObject.BaseSpec.UniqueWorldObjectID );
            for( int i = 0; i < lst_pSameTypeBuildings.Count; i++ )
            {
                if( lst_pSameTypeBuildings[i] == m_pBuildingObject )
                {
                    m_iBuildingIndex = i;
                    break;
                }
            }
            
            // Create Context Menu 
            Vector2  v2GridOffset;
            // Offset of the "Context Menu Anchor" marker from the building's grid location.
            GameUtility.GetGridOffsetForMarker( pBuildingObject, "Context Menu Anchor", out v2GridOffset );
            // The menu opens at the building's grid position plus that offset, so it sits at the
            // marker.
            CreateContextMenu( "Menu Context Building Hotel", 4489, 4550, m_pBuildingObject.GridLocation.ToV2() + v2GridOffset, Vector2.zero, m_pConfig.MenuContextBuildingConfig );

            // Must run before CreateDisplayForState, which disables or replaces the
            // Button_ThrowParty button created here.
            CreateStandardDisplay();
            CreateDisplayForState();

            // Refresh by updating now
            Update(0);

			// The selection rectangle starts at the left edge of the cycler's previous button, its
			// centre x minus half its width, shifted by the parent's x. Its height is the visible
			// area height unless an upgrade button exists, in which case it reaches that button's
			// top edge (centre y plus half height). Example: a 40-wide previous button centred at
			// x = 10 under a parent at x = 100 gives a left edge of 10 - 20 + 100 = 90.
			TK2D.Button pButton_BuildingCycler_Prev = m_pBuildingCycler.PreviousProductionStructureButton;
			float fHeight = VisibleAreaSize.y;
			if ( m_pButton_Upgrade != null ) {
				fHeight = m_pButton_Upgrade.GetPositionY( ) + m_pButton_Upgrade.GetSize( ).y * 0.5f;
			}
			// The bottom is the menu background's y plus the parent's y, and the width is the full
			// visible area width.
			Rect tSelectionBounds = new Rect( ( float ) pButton_BuildingCycler_Prev.GetPositionX( ) - pButton_BuildingCycler_Prev.GetSize( ).x * 0.5f + PositionParent.transform.GetPositionX( ),
												Background.GetPositionY( ) + PositionParent.transform.GetPositionY( ),
												VisibleAreaSize.x,
												fHeight );
			FinishCreation( tSelectionBounds );
        }

        /// <summary>
        /// First closes the resource details popup and stops the coroutines started through
        /// TrackCoroutine, before anything they touch is destroyed. Then it removes both optional
        /// views, the two floating texts OnClick_Rush may have shown, and the standard widgets,
        /// with base.Destroy last. m_pBuildingObject is left set, which
        /// Notify_SocialUserEventChanged relies on when it calls Create right after.
        /// </summary>
        public override void Destroy()
        {
            Menu_ResourceDetails.Get.Close();

            this.StopAllTrackedCoroutines();
            DestroyOrderReadyDisplay();
            DestroyWaitingDisplay();
            
            // These keys match the ones OnClick_Rush uses for its floating texts when the IAP
            // feature is off.
            FloatingTextManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
            FloatingTextManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey );

            // Common 
            MTLTK2D.SafeDestroy( ref m_pSprite_GuestInfo_Background );
            MTLTK2D.SafeDestroy( ref m_pButton_GuestIcon );

            MTLTK2D.SafeDestroy( ref m_pSprite_ResourceGenerationIcon );
            MTLTK2D.SafeDestroy( ref m_pSprite_Arrow );
            RALREVANEngine.SafeDestroy( ref m_pBuildingCycler );
            RALREVANEngine.SafeDestroy( ref m_pProgressBar_Rent );

            MTLTK2D.SafeDestroy( ref m_pSprite_MainTimerBackground );
            // The separator is removed by the name it was created under in CreateStandardDisplay.
            DestroyRectangle( "Rectangle_Separator" );

            base.Destroy();
        }

        /// <summary>
        /// Runs the base update first. Then, only while the menu is showing and the building has
        /// both a resource generator and a recorded maximum, it refreshes the rent display. When
        /// rent is ready to collect, the bar is full and only the completion line shows. Otherwise
        /// the amount, a split label and the countdown show.
        /// </summary>
        public override void Update( float fDeltaTime )
        {
            base.Update( fDeltaTime );
            if( Showing ) {

                // Update Guests
                WB.BuildingResourceGenerator pResourceGenerator = m_pBuildingObject.GetResourceGeneration( );
                if( pResourceGenerator != null && m_pMaxGeneratedResources != null ) {
                    // Rent is counted in the resource code "sc", the same code whose icon
                    // CreateStandardDisplay places.
                    long iMaxSC = m_pMaxGeneratedResources.GetResourceCount( "sc" );
                    string strMaxGeneratedSC = iMaxSC.ToString();

                    // The amount and time labels are cleared because the completion message in the
                    // split line replaces them. The <COUNT> token in its localized text is swapped
                    // for the maximum.
                    if( pResourceGenerator.AreResourcesCollectible( ) ) {
                        ClearText( "Text_ResourceGeneration_Amount" );
                        ClearText( "Text_ResourceGeneration_Time" );

                        m_pProgressBar_Rent.SetProgress( 1f );
                        SetText( "Text_ResourceGeneration_Split", m_pConfig.TextConfig_ResourceGeneration_Split,
                                 m_pConfig.TextKey_ResourceGenerationComplete.LocalizeKey( ).Replace( "<COUNT>", strMaxGeneratedSC ) );

                    } else {
                        float fCollectibleTime = pResourceGenerator.GetTotalCollectibleTime( );
                        // Elapsed time is the total minus the time remaining. Example: a
                        // 100-second cycle with 80 seconds left gives 20 elapsed and progress 0.2.
                        // With 99 seconds left, the raw 0.01 is raised to the 0.05 floor so the
                        // bar never looks empty.
                        float fCurrTime = fCollectibleTime - pResourceGenerator.GetTimeUntilCollectible( );

                        m_pProgressBar_Rent.SetProgress( Mathf.Max( 0.05f, fCurrTime / fCollectibleTime ) );
                        SetText( "Text_ResourceGeneration_Amount", m_pConfig.TextConfig_ResourceGeneration_Amount, strMaxGeneratedSC ?? string.Empty );

                        SetText( "Text_ResourceGeneration_Split", m_pConfig.TextConfig_ResourceGeneration_Split, m_pConfig.TextKey_ResourceGeneration_Split.LocalizeKey( ) );
                        SetText( "Text_ResourceGeneration_Time", m_pConfig.TextConfig_ResourceGeneration_Time, Text.GetTimeText( pResourceGenerator.GetTimeUntilCollectible( ), Text.TimeFormat.HH_MM_SS ) );
                    }

                    // This door is closed for maintanence
                    bool bIsUpgradeViewEnabled = false;
                    if( bIsUpgradeViewEnabled ) {

                        // Recreate context menu depending
                        if( m_pBuildingObject.UpgradeReady( ) && m_bShowingUpgradeReady == false ) {
                            DestroyWaitingDisplay( );
                            CreateOrderReadyDisplay( );
                        }
                        else if( m_pBuildingObject.UpgradeReady( ) == false && m_bShowingWaiting == false ) {
                            DestroyOrderReadyDisplay( );
                            CreateWaitingDisplay( );
                        }

                        if( m_bShowingWaiting ) {
                            m_pUIResourceCostDisplay_RushCost.UpdateValues( GetRushCost( ), null );

                            SetText( "Text_RequestTimer", m_pConfig.TextConfig_RequestTimer, Text.GetTimeText( m_pBuildingObject.GetTimeUntilUpgradeReady( ), Text.TimeFormat.HH_MM_SS ) );
                        }
                        if( m_bShowingUpgradeReady ) {
                            bool bCanFulfillOrder = ResourceManager.Get.CanAffordTransaction( GetOrderRequest( ) );
                            if( bCanFulfillOrder == true ) {
                                if( m_pAutoInterp_Scale_UpgradeButton == null ) {
                                    m_pAutoInterp_Scale_UpgradeButton = new AutomaticInterpolator( m_pConfig.ScaleTime_UpgradeButton,
                                                                                                   m_pConfig.MinScale_UpgradeButton,
                                                                                                   m_pConfig.MaxScale_UpgradeButton,
                                                                                                   true );
                                }
                                float fScale = m_pAutoInterp_Scale_UpgradeButton.Update( fDeltaTime );

                                SetFulfillButtonScale( fScale );
                            }
                            else {
                                m_pAutoInterp_Scale_UpgradeButton = null;
                                SetFulfillButtonScale( 1f );
                            }
                        }
                    }

                    // Special Cases
                    bool bDeactivate = m_bDeactivate;
                    // This check sits inside the rent block, so a fulfil click only deactivates
                    // tools for a building that has a resource generator and maximum.
                    if( bDeactivate ) {
                        ToolManager.Get.DeactivateActiveTools( );
                    }
                }
            }
		}
		
        /// <summary>
        /// Rebuilds the menu after a social user event. It acts only while the menu is showing, and
        /// only when the building has no event info or iEventType equals that info's BuildingID. If
        /// the fresh party state is NONE, it deactivates the active tools instead of rebuilding.
        /// Any other state tears the menu down and builds it again with that state for the same
        /// building.
        /// </summary>
        public void Notify_SocialUserEventChanged(int iEventType)
        {
            if (Showing)
            {
                UserEventInfo pUserEventInfo = SocialUserEventManager.Get.GetEventInfoForBuilding(m_pBuildingObject);

                if ((pUserEventInfo == null) || (iEventType == pUserEventInfo.BuildingID))
                {
                    HotelMenu_PartyState eMenuState = PartyManager.Get.GetMenuState(m_pBuildingObject);
                    if (eMenuState == HotelMenu_PartyState.NONE)
                    {
                        ToolManager.Get.DeactivateActiveTools();
                    }
                    else
                    {   
                        // Destroy must come first so the named widgets are gone before Create
                        // makes them again under the same names.
                        Destroy();
                        Create(m_pBuildingObject, eMenuState);               
                    }
                }
            }
        }

        // Create / Destroy Display Helpers

		/// <summary>
		/// Called when click on a menu part that doesn't destroy the menu, and is not a menu part. Such as text and sprites
		/// </summary>
		protected override	void		OnClick_Background( tk2dUIItem pItem )
		{
            base.OnClick_Background( pItem );

            // Lets the resource details popup react to a click that landed elsewhere on this menu.
            Menu_ResourceDetails.Get.OnClick_OtherUIItem( );
		}
        

        // Create / Destroy Display

        private void CreateStandardDisplay( )
        {
            // Guest amount
            string strGuestAmount = m_pBuildingObject.GetTotalOccupancy( ).ToString();
            // The occupancy is formatted once here; Update does not refresh this text.
            SetText( "Text_Guests", m_pConfig.TextConfig_GuestCount, strGuestAmount ?? string.Empty );

            // Only the down and up handlers are wired, so the guest breakdown shows while the icon
            // is held and hides on release.
            m_pButton_GuestIcon = TK2DFactory.Get.CreateButton( null,
                                                                 m_pConfig.Asset_GuestIcon,
                                                                 m_pConfig.Asset_GuestIcon,
                                                                 null,
                                                                 null,
                                                                 ( float )LocalSpriteDepth.Button,
                                                                 OnDown_GuestIcon,
                                                                 null,
                                                                 null,
                                                                 OnUp_GuestIcon,
                                                                 null,
                                                                 this.PositionParent.transform, false );

            m_pButton_GuestIcon.SetPositionXY( m_pConfig.Pos_GuestIcon.V2 );

            // Titles + Timer
            CreateRectangle( "Rectangle_TitleBackground", m_pConfig.RectangleConfig_TitleBackground, ( int )LocalSpriteDepth.Rectangle_Front );

            SetText( "Text_BuildingName", m_pConfig.TextConfig_BuildingName, m_pBuildingObject.Spec.GetDisplayName() );

            // Resource generation
            BuildingResourceGenerator pResourceGenerator = m_pBuildingObject.GetResourceGeneration( );
            // The rent widgets and m_pMaxGeneratedResources exist only when there is a generator.
            // Update checks the same conditions before touching them.
            if( pResourceGenerator != null ) {
                

                m_pMaxGeneratedResources = m_pBuildingObject.GetMaxGeneratedResources( );

                m_pSprite_ResourceGenerationIcon = TK2DFactory.Get.CreateSprite( null,
                                                                                  ResourceSpecManager.Get.GetAsset( "sc", "Upgrade Menu Resource Generation Icon" ),
                                                                                  ( float )LocalSpriteDepth.ResourceDisplay_Min,
                                                                                  PositionParent.transform );
                m_pSprite_ResourceGenerationIcon.SetPositionXY( m_pConfig.Pos_ResourceGenerationIcon.V2 );

                float fCollectibleTime = pResourceGenerator.GetTotalCollectibleTime( );
                float fCurrTime = fCollectibleTime - pResourceGenerator.GetTimeUntilCollectible( );

                // The initial fill is elapsed over total, as in Update but without the 0.05 floor.
                // The Update call at the end of Create overwrites it right away.
                m_pProgressBar_Rent = new TK2D.ProgressBar( this.PositionParent, m_pConfig.RentProgressBar, ( int )LocalSpriteDepth.ProgressBar_Min, TK2D.ProgressBar.Orientation.Right, fCurrTime / fCollectibleTime );
            }
           
            // Creating Building Cycler
            m_pBuildingCycler = new View_BuildingCycler();
            // The cycler receives the previous/next handlers and a flag saying whether more than
            // one building shares this world-object ID.
            m_pBuildingCycler.Create(m_pBuildingObject, ( int )LocalSpriteDepth.BuildingCycler_Min, PositionParent, m_pConfig.BuildingCyclerConfig, AreThereMultipleBuildings(), OnClick_PrevBuilding, OnClick_NextBuilding);


            // Other Display Stuff
            m_pSprite_Arrow = TK2DFactory.Get.CreateSprite( null,
                                                             m_pConfig.Asset_Arrow,
                                                             ( float )LocalSpriteDepth.Arrow,
                                                             PositionParent.transform );
            m_pSprite_Arrow.SetPositionXY( m_pConfig.Pos_Arrow.V2 );

            // Separator
            CreateRectangle( "Rectangle_Separator", m_pConfig.RectangleConfig_Separator, ( int )LocalSpriteDepth.Rectangle_Back );

            // Modify common sprites
            string strCardID            = CardSpecManager.Get.GetCardIDsFromObjectID( m_pBuildingObject.Spec.UniqueWorldObjectID )[ 0 ];
            // The first card ID linked to the building's world-object ID selects the card spec.
            // Its property-set ID indexes the colour table used to tint the title background and
            // the rent bar.
            CardSpec pCardSpec          = CardSpecManager.Get.GetCardSpec( strCardID );

            Color xPropertySetColor = JSONData.Get.AssetMap_Game.PropertySetColors[ ( int )pCardSpec.PropertySetID ].ColorizeKey();
            GetRectangle( "Rectangle_TitleBackground" ).SetColor_Fill( xPropertySetColor );

            // The rent bar exists only when the building has a generator.
            if( m_pProgressBar_Rent != null ) {
                m_pProgressBar_Rent.SetBarColor( xPropertySetColor );
            }

            // Parties
            if( FeaturesManager.Get.IsFeatureEnabled( "Parties" ) ) {
                // Created only when the Parties feature is on, with hosting as its default action.
                // CreateDisplayForState may disable it or replace it.
                CreateButton( "Button_ThrowParty", m_pConfig.ButtonConfig_Party, OnClick_HostParty );
            }
        }

        

        /// <summary>
        /// Adjusts the party button to match m_eMenuState. NONE and COUNT leave it unchanged.
        /// </summary>
        private void CreateDisplayForState()
        {
            switch( m_eMenuState )
            {
                case HotelMenu_PartyState.NONE:
                break;

                // The Party button made by CreateStandardDisplay throws the party.
                case HotelMenu_PartyState.CanHost:
                break;

                // No party can be thrown or joined: the Party button takes no press.
                case HotelMenu_PartyState.CannotHost:
                case HotelMenu_PartyState.Hosting:
                case HotelMenu_PartyState.Joined:
                case HotelMenu_PartyState.Full:
                    GetButton( "Button_ThrowParty" ).DisableCollider( );
                break;

                // The visited town's party: the Party button joins it.
                case HotelMenu_PartyState.Joinable:
                    // The button is removed and created again under the same name and config, with
                    // OnClick_JoinParty as its handler, so its layout matches the hosting button.
                    DestroyButton( "Button_ThrowParty" );
                    CreateButton( "Button_ThrowParty", m_pConfig.ButtonConfig_Party, OnClick_JoinParty );
                break;

                case HotelMenu_PartyState.COUNT:
                break;
            }
        }
        
        /// <summary>
        /// Builds the order view: a cost grid sized by how many resource types the order needs, the
        /// fulfil and trash buttons, and a reward panel with a placeholder "?" and three fixed
        /// reward icons. It sets the view flags first and ends with RefreshOrderReady, which places
        /// the checkmarks.
        /// </summary>
        private void CreateOrderReadyDisplay( )
        {
            m_bShowingUpgradeReady = true;
            m_bShowingWaiting = false;

            // Resources
            ResourceCollection pOrderCost = GetOrderRequest( );
            // The grid layout is chosen by resource-type count, so an order needing three resource
            // types uses the config returned for 3.
            int iCount = pOrderCost.GetResourceCodes( ).Count;
            // Receives the player's full resource collection along with the cost, and OnDown_Icon,
            // so pressing a cost icon opens that resource's details.
            m_pUIResourceCostDisplay_OrderCost = new TK2D.UIResourceCostList( pOrderCost, 
                                                                               m_pConfig.GetResourceGridConfigForCount( iCount ),
                                                                               ( int )LocalSpriteDepth.ResourceDisplay_Min,
                                                                               "Building Upgrade Cost Icon",
                                                                               PositionParent.transform, false, false,
                                                                               ResourceManager.Get.GetFullResourceCollection( ),
                                                                               Color.red,
                                                                               null,
                                                                               OnDown_Icon );

            // Create upgrade button
            m_pButton_Upgrade = CreateButton( "Button_FulfillOrder", m_pConfig.ButtonConfig_FulfillOrder, OnClick_FulfillOrder );
            // The decal is fetched by the button's name so SetFulfillButtonScale can scale it
            // together with the button.
            m_pSprite_ButtonDecal_Upgrade = GetButtonDecal( "Button_FulfillOrder" );

            // Waiting to create order - Trash Button
            CreateButton( "Button_Trash", m_pConfig.ButtonConfig_Trash, OnClick_Trash );


            // Reward Display
            m_pSprite_RewardBackground = TK2DFactory.Get.CreateSlicedSprite( null,
                                                                              m_pConfig.Background_Reward.Asset,
                                                                              m_pConfig.Background_Reward.Borders,
                                                                              ( float )LocalSpriteDepth.Rectangle_Back,
                                                                              PositionParent.transform );

            m_pSprite_RewardBackground.SetDimensions( m_pConfig.Background_Reward.Size.V2 );
            m_pSprite_RewardBackground.anchor = m_pConfig.Background_Reward.Anchor;
            m_pSprite_RewardBackground.SetPositionXY( m_pConfig.Background_Reward.Pos.V2 );

            SetText( "Text_Reward", m_pConfig.TextConfig_Reward, "?" );

            // Show reward icons (they are hard coded because there's only
            // one set of reward icons in the project.  If we were to create an animation that cycles through
            // all reward icons, then only those to appear in gameplay would be displayed here)
            tk2dSprite pSprite = TK2DFactory.Get.CreateSprite( null,
                                                                ResourceSpecManager.Get.GetAsset( "PartySupply01", "Hotel Order Reward Icon" ),
                                                                ( float )LocalSpriteDepth.RewardIcon_01,
                                                                PositionParent.transform );
            pSprite.SetPositionXY( m_pConfig.Pos_RewardIcon_01.V2 );

            // Each icon is added to the list so DestroyOrderReadyDisplay can remove all three at
            // once.
            m_lst_pSprites_RewardIcons.Add( pSprite );

            pSprite = TK2DFactory.Get.CreateSprite( null,
                                                     ResourceSpecManager.Get.GetAsset( "PartySupply02", "Hotel Order Reward Icon" ),
                                                     ( float )LocalSpriteDepth.RewardIcon_02,
                                                     PositionParent.transform );
            pSprite.SetPositionXY( m_pConfig.Pos_RewardIcon_02.V2 );

            m_lst_pSprites_RewardIcons.Add( pSprite );

            pSprite = TK2DFactory.Get.CreateSprite( null,
                                                     ResourceSpecManager.Get.GetAsset( "PartySupply03", "Hotel Order Reward Icon" ),
                                                     ( float )LocalSpriteDepth.RewardIcon_03,
                                                     PositionParent.transform );
            pSprite.SetPositionXY( m_pConfig.Pos_RewardIcon_03.V2 );

            m_lst_pSprites_RewardIcons.Add( pSprite );


            // Refresh order ready
            RefreshOrderReady( );
        }
        
        /// <summary>
        /// Builds the waiting view: the trash description, a timer icon, the rush cost list priced
        /// from the time left, the rush button and its background. While m_bShowingWaiting is true,
        /// Update refreshes the rush cost and the request timer text.
        /// </summary>
        private void CreateWaitingDisplay( )
        {
            m_bShowingWaiting = true;
            m_bShowingUpgradeReady = false;

            // Waiting to create order - Trash Button
            SetText( "Text_TrashDesc", m_pConfig.TextConfig_TrashDesc, m_pConfig.TextKey_TrashDesc.LocalizeKey( ) );

            m_pSprite_TimerIcon = TK2DFactory.Get.CreateSprite( null,
                                                                m_pConfig.Asset_TimerIcon,
                                                                ( float )LocalSpriteDepth.Rectangle_Front,
                                                                PositionParent.transform );
            m_pSprite_TimerIcon.SetPositionXY( m_pConfig.Pos_TimerIcon.V2 );

            // Waiting to create order - Rush Button
            m_pUIResourceCostDisplay_RushCost = new TK2D.UIResourceCostList( GetRushCost( ),
                                                                      m_pConfig.ResourceGrid_RushCost,
                                                                      ( int )LocalSpriteDepth.ResourceDisplay_Min,
                                                                      "Upgrade Request Rush Icon",
                                                                      PositionParent.transform, false, false );

            // Pressing the rush button runs OnClick_Rush, which checks and charges the same cost
            // shown in the list above.
            CreateButton( "Button_Rush", m_pConfig.ButtonConfig_Rush, OnClick_Rush );

            m_pSprite_RushBackground = TK2DFactory.Get.CreateSlicedSprite( null,
                                                                      m_pConfig.Background_Rush.Asset,
                                                                      m_pConfig.Background_Rush.Borders,
                                                                      ( float )LocalSpriteDepth.Rectangle_Back,
                                                                      PositionParent.transform );

            m_pSprite_RushBackground.SetDimensions( m_pConfig.Background_Rush.Size.V2 );
            m_pSprite_RushBackground.anchor = m_pConfig.Background_Rush.Anchor;
            m_pSprite_RushBackground.SetPositionXY( m_pConfig.Background_Rush.Pos.V2 );
        }

        /// <summary>
        /// Removes everything CreateOrderReadyDisplay made, by field and by name. The two aliases
        /// are nulled at the end because the button they pointed to was removed through
        /// DestroyButton.
        /// </summary>
        private void DestroyOrderReadyDisplay( )
        {
            MTLTK2D.SafeDestroyAndClear( m_lst_pSprites_RewardIcons );

            MTLTK2D.SafeDestroy( ref m_pSprite_RewardBackground );
            MTLTK2D.SafeDestroyAndClear( m_lst_pSprite_UpgradeCheckmarks );

            RALREVANEngine.SafeDestroy( ref m_pUIResourceCostDisplay_OrderCost );
            DestroyButton( "Button_FulfillOrder" );
            DestroyButton( "Button_Trash" );
            ClearText( "Text_Reward" );

            m_pButton_Upgrade = null;
            m_pSprite_ButtonDecal_Upgrade = null;
        }

        /// <summary>
        /// Counterpart to CreateWaitingDisplay. Texts are cleared by the names they were set under,
        /// and the request timer text that Update writes is cleared here too.
        /// </summary>
        private void DestroyWaitingDisplay( )
        {
            ClearText( "Text_TrashDesc" );
            ClearText( "Text_RequestTimer" );

            DestroyButton( "Button_Rush" );
            RALREVANEngine.SafeDestroy( ref m_pUIResourceCostDisplay_RushCost );

            MTLTK2D.SafeDestroy( ref m_pOverlay_Rush );
            MTLTK2D.SafeDestroy( ref m_pSprite_TimerIcon );
            MTLTK2D.SafeDestroy( ref m_pSprite_RushBackground );
        }

        #region OnClick

        /// <summary>
        /// Notifies the resource details popup, then starts the hosting coroutine through
        /// TrackCoroutine so Destroy's StopAllTrackedCoroutines can stop it.
        /// </summary>
        private void OnClick_HostParty( tk2dUIItem pItem )
        {
            Menu_ResourceDetails.Get.OnClick_OtherUIItem( );

            RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_OnClick_HostParty( ) ) );
        }

        private void OnClick_JoinParty( tk2dUIItem pItem )
        {
            // Joining runs as a tracked coroutine on the engine, like hosting, so Destroy stops it
            // too.
            RALREVANEngine.Get.StartCoroutine( TrackCoroutine( PartyManager.Get.JoinPartyAtBuilding( m_pBuildingObject ) ) );
        }

        /// <summary>
        /// Launches reward doobers from the centre of a full-screen landscape frame. It then sets
        /// m_bDeactivate so later Updates deactivate the active tools.
        /// </summary>
        private void OnClick_FulfillOrder( tk2dUIItem pItem )
        {
            Menu_ResourceDetails.Get.OnClick_OtherUIItem( );

            // Clear resources
            List<string> lst_strResourceCodes = new List<string>( );
            foreach( TK2D.UIResourceCost pResourceCost in m_pUIResourceCostDisplay_OrderCost.ResourceCostList ) {
                lst_strResourceCodes.Add( pResourceCost.ResourceCode );
            }

            // Change Order State
            ResourceCollection pReward = GetOrderReward( );

			// Half of the landscape full-screen size on each axis is the screen centre. For a 1024
			// by 768 size, that is (512, 384).
			float fOffsetX = TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2.x / 2;
			float fOffsetY = TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2.y / 2;

            ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation(new Vector2(fOffsetX, fOffsetY), pReward, "HotelOrderReward");

            // Deactivate tool
            m_bDeactivate = true;
        }

        /// <summary>
        /// Notifies the resource details popup, then has the building drop its current upgrade
        /// requirements.
        /// </summary>
        private void OnClick_Trash( tk2dUIItem pItem )
        {
            Menu_ResourceDetails.Get.OnClick_OtherUIItem( );
            m_pBuildingObject.TrashUpgradeRequirements( );
        }

        /// <summary>
        /// The rush cost comes from the time still left. It is read once, so the same collection is
        /// both checked and charged. The building is rushed before the transaction is applied. If
        /// the player cannot afford it, the store opens on the first resource of the cost when the
        /// IAP feature is on. Otherwise, two floating texts appear anchored to the menu background,
        /// the second naming that same resource.
        /// </summary>
        private void OnClick_Rush( tk2dUIItem pItem )
        {
            ResourceCollection pRushCost = GetRushCost( );

            // Does the player have the resources available
            bool bCanAffordRush = ResourceManager.Get.CanAffordTransaction( pRushCost );
            if( bCanAffordRush == true ) {
                // The player can afford to rush, speed up the order to complete immediately
                m_pBuildingObject.RushUpgradeRequest( );

                // Apply resource transaction for rush cost
                ResourceManager.Get.ApplyTransaction( pRushCost );
            }
            else {
                // The player doesn't have enough resources to rush the order
                // Show the player the available resources to purchase so he/she can rush the order

                if( FeaturesManager.Get.IsFeatureEnabled( "IAP" ) ) {
                    Menu_ResourceStore.Get.Create( new List<string>( pRushCost.GetResourceCodes( ) )[ 0 ], "Rush", "UpgradeRequest", false );
                }
                else {
                    JSON_IAP_Base pConfig_IAPBase = JSONData.Get.IAP_Base;
                    FloatingTextPresentationManager.Get.PresentText( pConfig_IAPBase.IAPDisabled_FloatTextKey,
                                                                     pConfig_IAPBase.IAPDisabled_NoResourceMessage.LocalizeKey( ),
                                                                     pConfig_IAPBase.IAPDisabled_FloatTextKey,
                                                                     Background.transform.gameObject,
                                                                     10 );

                    FloatingTextPresentationManager.Get.PresentText( pConfig_IAPBase.IAPDisabled_ResourceDetail_FloatTextKey,
                                                                     pConfig_IAPBase.IAPDisabled_ResourceDetailMessage.LocalizeKey( ),
                                                                     pConfig_IAPBase.IAPDisabled_ResourceDetail_FloatTextKey,
                                                                     Background.transform.gameObject,
                                                                     0,
                                                                     new List<string>( pRushCost.GetResourceCodes( ) )[ 0 ] );
                }
            }
        }

        /// <summary>
        /// Deactivates the current tool, points the interact tool at the next same-type building,
        /// then activates it again. GetNextBuilding wraps past the end of the list.
        /// </summary>
        private void OnClick_NextBuilding( tk2dUIItem pItem )
        {
			ToolManager.Get.DeactivateActiveTools( );
            ( ToolManager.Get.GetTool<Tool_InteractWithObject>( ) ).Configure( GetNextBuilding(), true );
            ToolManager.Get.ActivateTool<Tool_InteractWithObject>( );
        }

        /// <summary>
        /// Same sequence as OnClick_NextBuilding, but it steps backwards and wraps below the start
        /// of the list.
        /// </summary>
        private void OnClick_PrevBuilding( tk2dUIItem pItem )
        {
			ToolManager.Get.DeactivateActiveTools( );
			( ToolManager.Get.GetTool<Tool_InteractWithObject>( ) ).Configure( GetPrevBuilding(), true );
			ToolManager.Get.ActivateTool<Tool_InteractWithObject>( );
        }

        /// <summary>
        /// Maps the pressed cost icon back to its production good and opens the resource details
        /// popup for it in the ResourceDetails band. Destroy closes that popup.
        /// </summary>
        private void OnDown_Icon( tk2dUIItem pItem )
        {
            ProductionGoodSpec pSpec = ProductionPipelineManager.Get.GetProductionGoodSpec( UIResourceCost.GetButtonInfo( pItem ) );

            Menu_ResourceDetails.Get.Create( pItem.transform, ( int )LocalSpriteDepth.ResourceDetails_Min,
                                                   pSpec.ID, Menu_ResourceDetails.Appearance.BuildingUpgrade );
        }

        /// <summary>
        /// Shows the guest and rent breakdown while the guest icon is held: a background plus
        /// twelve text fields, each label beside its number, all at the Text_GuestInfo depth.
        /// </summary>
        private void OnDown_GuestIcon( tk2dUIItem pItem )
        {
            m_pSprite_GuestInfo_Background = TK2DFactory.Get.CreateSlicedSprite( null,
                                                                                  m_pConfig.Background_GuestInfo.Asset,
                                                                                  m_pConfig.Background_GuestInfo.Borders,
                                                                                  ( float )LocalSpriteDepth.Background_GuestInfo,
                                                                                  PositionParent.transform );


            m_pSprite_GuestInfo_Background.SetDimensions( m_pConfig.Background_GuestInfo.Size.V2 );
            m_pSprite_GuestInfo_Background.anchor = m_pConfig.Background_GuestInfo.Anchor;
            m_pSprite_GuestInfo_Background.SetPositionXY( m_pConfig.Background_GuestInfo.Pos.V2 );

            // Set text
            int iBaseGuests;
            int iBonusGuests;
            int iTotalGuests;

            long lBaseRent;
            long lBonusRent;
            long lTotalRent;

            // All six values come from this one call. The out parameters alternate guests and
            // rent: base guests, base rent, bonus guests, bonus rent, total guests, total rent.
            m_pBuildingObject.GetGuestInfo( out iBaseGuests, out lBaseRent, out iBonusGuests, out lBonusRent, out iTotalGuests, out lTotalRent );

            SetText( "Text_BaseGuests", m_pConfig.TextConfig_GuestInfo_BaseGuests, m_pConfig.TextKey_BaseGuests.LocalizeKey( ), ( int )LocalSpriteDepth.Text_GuestInfo );
            SetText( "Text_BaseRent", m_pConfig.TextConfig_GuestInfo_BaseRent, m_pConfig.TextKey_BaseRent.LocalizeKey(), ( int )LocalSpriteDepth.Text_GuestInfo);

            SetText( "Text_BaseGuestsAmount", m_pConfig.TextConfig_GuestInfo_BaseGuestAmount, iBaseGuests.ToString(), ( int )LocalSpriteDepth.Text_GuestInfo );
            SetText( "Text_BaseRentAmount", m_pConfig.TextConfig_GuestInfo_BaseRentAmount, lBaseRent.ToString(), ( int )LocalSpriteDepth.Text_GuestInfo);

            SetText( "Text_BonusGuests", m_pConfig.TextConfig_GuestInfo_BonusGuests, m_pConfig.TextKey_BonusGuests.LocalizeKey(), ( int )LocalSpriteDepth.Text_GuestInfo);
            SetText( "Text_BonusRent", m_pConfig.TextConfig_GuestInfo_BonusRent, m_pConfig.TextKey_BonusRent.LocalizeKey(), ( int )LocalSpriteDepth.Text_GuestInfo);

            SetText( "Text_BonusGuestsAmount", m_pConfig.TextConfig_GuestInfo_BonusGuestAmount, iBonusGuests.ToString(), ( int )LocalSpriteDepth.Text_GuestInfo);
            SetText( "Text_BonusRentAmount", m_pConfig.TextConfig_GuestInfo_BonusRentAmount, lBonusRent.ToString(), ( int )LocalSpriteDepth.Text_GuestInfo);

            SetText( "Text_TotalGuests", m_pConfig.TextConfig_GuestInfo_TotalGuests, m_pConfig.TextKey_TotalGuests.LocalizeKey(), ( int )LocalSpriteDepth.Text_GuestInfo);
            SetText( "Text_TotalRent", m_pConfig.TextConfig_GuestInfo_TotalRent, m_pConfig.TextKey_TotalRent.LocalizeKey(), ( int )LocalSpriteDepth.Text_GuestInfo);

            SetText( "Text_TotalGuestsAmount", m_pConfig.TextConfig_GuestInfo_TotalGuestAmount, iTotalGuests.ToString(), ( int )LocalSpriteDepth.Text_GuestInfo);
            SetText( "Text_TotalRentAmount", m_pConfig.TextConfig_GuestInfo_TotalRentAmount, lTotalRent.ToString(), ( int )LocalSpriteDepth.Text_GuestInfo);
        }

        /// <summary>
        /// Undoes OnDown_GuestIcon. Every name cleared here must match one set there, or that text
        /// stays on screen after release.
        /// </summary>
        private void OnUp_GuestIcon( tk2dUIItem pItem )
        {
            MTLTK2D.SafeDestroy( ref m_pSprite_GuestInfo_Background );

            ClearText( "Text_BaseGuests" );
            ClearText( "Text_BaseRent" );

            ClearText( "Text_BaseGuestsAmount" );
            ClearText( "Text_BaseRentAmount" );

            ClearText( "Text_BonusGuests" );
            ClearText( "Text_BonusRent" );

            ClearText( "Text_BonusGuestsAmount" );
            ClearText( "Text_BonusRentAmount" );

            ClearText( "Text_TotalGuests" );
            ClearText( "Text_TotalRent" );

            ClearText( "Text_TotalGuestsAmount" );
            ClearText( "Text_TotalRentAmount" );
        }

        #endregion

        #region Helpers

        private ResourceCollection GetOrderRequest( )
        {
            // Read fresh on every call, so the order view always reflects the building's current
            // requirement.
            return m_pBuildingObject.GetResourceRequirementForUpgrade( );
        }

        private ResourceCollection GetRushCost( )
        {
            // Hurry price for the "UpgradeRequest" category, recomputed on each call from the
            // building's time until its upgrade is ready.
            return WB.GameUtility.GetCost_Hurry( "UpgradeRequest", m_pBuildingObject.GetTimeUntilUpgradeReady( ) );
        }

        private ResourceCollection GetOrderReward( )
        {
            return null;
        }

        /// <summary>
        /// Passed to the cycler when it is created. True only when more than one building shares
        /// this world-object ID.
        /// </summary>
        private bool AreThereMultipleBuildings( ) {
            return WorldObjectOrganizer.Get.GetWorldObjectsWithID( m_pBuildingObject.BaseSpec.UniqueWorldObjectID ).Count > 1;
        }

        /// <summary>
        /// Wraps past the end. With 3 buildings and index 2, the next index is 3, which becomes 0.
        /// From index -1, the result is index 0.
        /// </summary>
        private RALREVAN.WB.WorldObject GetNextBuilding( ) {
            int iIndex = m_iBuildingIndex + 1;

            List<RALREVAN.WB.WorldObject> lst_pSameTypeBuildings = WorldObjectOrganizer.Get.GetWorldObjectsWithID( m_pBuildingObject.BaseSpec.UniqueWorldObjectID );
            if( iIndex == lst_pSameTypeBuildings.Count ) {
                iIndex = 0;
            }

            return lst_pSameTypeBuildings[ iIndex ];
        }

        /// <summary>
        /// Wraps below zero. With 3 buildings and index 0, the previous index is -1, which becomes
        /// 2. Index -1 gives -2, which also maps to the last entry.
        /// </summary>
        private RALREVAN.WB.WorldObject GetPrevBuilding( ) {
            int iIndex = m_iBuildingIndex - 1;

            List<RALREVAN.WB.WorldObject> lst_pSameTypeBuildings = WorldObjectOrganizer.Get.GetWorldObjectsWithID( m_pBuildingObject.BaseSpec.UniqueWorldObjectID );
            if( iIndex < 0 ) {
                iIndex = lst_pSameTypeBuildings.Count - 1;
            }

            return lst_pSameTypeBuildings[ iIndex ];
        }

        /// <summary>
        /// Updates produced resources, as well as updating available/needed check marks
        /// </summary>
        private void RefreshOrderReady( )
        {
            // Does nothing while hidden. Otherwise it resizes the cost grid for the current number
            // of resource types, refreshes its values against the player's full resources, and
            // rebuilds the checkmarks from scratch.
            if( Showing ) {

                // Update Order cost
                ResourceCollection pOrderRequest = GetOrderRequest( );
                int iCount = pOrderRequest.GetResourceCodes( ).Count;
                m_pUIResourceCostDisplay_OrderCost.UpdateConfig( m_pConfig.GetResourceGridConfigForCount( iCount ) );
                m_pUIResourceCostDisplay_OrderCost.UpdateValues( pOrderRequest, ResourceManager.Get.GetFullResourceCollection( ) );

                // Update Checkmarks
                MTLTK2D.SafeDestroyAndClear( m_lst_pSprite_UpgradeCheckmarks );
                // Adds one checkmark for each cost entry the player can pay by itself, checked
                // resource by resource rather than for the whole order. Example: an order of 5 of
                // one resource and 3 of another, with 6 and 1 in stock, gets a checkmark only on
                // the first.
                for( int i = 0; i < m_pUIResourceCostDisplay_OrderCost.ResourceCostList.Count; i++ ) {
                    string strResourceCode = m_pUIResourceCostDisplay_OrderCost.ResourceCostList[ i ].ResourceCode;
                    ResourceCollection pRequest = new ResourceCollection( strResourceCode, GetOrderRequest( ).GetResourceCount( strResourceCode ) );
                    
                    bool bCanAfford = ResourceManager.Get.CanAffordTransaction( pRequest );
                    if( bCanAfford == true ) {
                        tk2dSprite v2Checkmark = TK2DFactory.Get.CreateSprite( null,
                                                                                m_pConfig.Asset_ResourceCheckmark,
                                                                                ( float )LocalSpriteDepth.ResourceDisplay_Checkmark,
                                                                                PositionParent.transform );
                        // Placed at the cost icon's position plus the configured offset, then
                        // scaled to the configured size.
                        v2Checkmark.SetPositionXY( m_pUIResourceCostDisplay_OrderCost.ResourceCostList[ i ].Sprite_Icon.GetPositionXY() );
                        v2Checkmark.TranslateXY( m_pConfig.Offset_ResourceCheckmark.V2 );
                        v2Checkmark.SetScaleForSize( m_pConfig.Size_Checkmark.V2 );

                        m_lst_pSprite_UpgradeCheckmarks.Add( v2Checkmark );
                    }
                }
            }
        }

        /// <summary>
        /// Scales the fulfil button and its decal together. Both aliases are set only while the
        /// order view exists.
        /// </summary>
        private void SetFulfillButtonScale( float fScale )
        {
            m_pButton_Upgrade.SetScaleXY( fScale, fScale );
            m_pSprite_ButtonDecal_Upgrade.SetScaleXY( fScale, fScale );
        }

        /// <summary>
        /// Tries the party cost through the transaction manager, which may offer an alternate
        /// transaction, and waits for that attempt to finish. That call fills the result object.
        /// Only a Success state plays the celebration audio and hosts the party at this building.
        /// </summary>
        private IEnumerator Handle_OnClick_HostParty( )
        {
            ResourceCollection pPartyCost = PartyManager.Get.GetPartyCost();
            ResourceTransactionManager.ResourceTransactionResult pResult = new ResourceTransactionManager.ResourceTransactionResult();
            yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction(pPartyCost, "Default", pResult, "Party") ) );
            if (pResult.State == ResourceTransactionManager.TransactionResults.Success)
            {
                AudioManager.Get.PlayAudio(AudioClipContext.Building_PartyCelebration);
                PartyManager.Get.HostPartyAtBuilding( m_pBuildingObject );
            }
            
            yield break;
        }

        #endregion

        #endregion
    }
}
