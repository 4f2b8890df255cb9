/*
 * Builds a two-page player market listings menu with a close button, page art, titles, decorative
 * diamonds, page-number labels and one entry button per configured slot, filled from the market
 * manager's listing sale infos. Create first tears down any previous build, then fills the entries
 * immediately from whatever the manager already holds, and rebuilds them again from a coroutine
 * once a fresh listings request finishes. Page backgrounds and entries share touch-down, drag and
 * release handlers, so a long enough swipe anywhere turns the spread by two pages and rebuilds the
 * entries. Clicking an unsold entry owned by someone other than the current world's user starts a
 * visit to that seller.
 */
using System;
using System.Collections;
using System.Collections.Generic;

#region Non-Application Specific Namespaces.
using static RALREVAN.ServerCommunication;
using RALREVAN.TK2D;
using RALREVAN.Util;
#endregion


namespace RALREVAN.WB
{
public class Menu_PlayerMarket_Listings : RALREVAN.TK2D.Menu_Base
{
#region Singleton Of The Menu.
	static Menu_PlayerMarket_Listings s_instance;
	/// <summary>
	/// Each construction replaces the static instance, so Get returns the most recently constructed
	/// menu.
	/// </summary>
	public Menu_PlayerMarket_Listings ()
	{
		s_instance = this;
	}
	
	/// <summary>
	/// The finalizer clears the instance, so Get returns null after the current one is finalized.
	/// </summary>
	~Menu_PlayerMarket_Listings ()
	{
		// The reference check keeps the finalizer of an older menu from clearing a newer instance.
		if (ReferenceEquals(s_instance, this)) s_instance = null;
	}
	
	public static Menu_PlayerMarket_Listings Get
	{
		get
		{
			// No locking for now.
			return s_instance;
		}
	}
#endregion
	
#region Types.
#endregion
	
#region Public Methods.
	public virtual void Create ()
	{
		// Tearing down first lets Create be called again on an open menu without keeping the
		// previous sprites, entries or request coroutine.
		Destroy ();
		
		// The left page is always odd (1, 3, 5, …) and the right page shows it plus one.
		m_iCurrentLeftPage = 1;
		
		// Every sprite and text made below is created on render layer 9, and each text takes the
		// layer that is current at that moment; the matching pop comes after the entries are
		// built.
		MTLTK2D.Get.PushRenderLayer (9);
		// Listings are requested asynchronously, and the coroutine rebuilds the entries once the
		// request finishes.
		RALREVANEngine.Get.StartCoroutine (TrackCoroutine (WaitOnMarketOfferings (), String.Empty));
		
		JSON_Menus_WB.JSON_PlayerMarket_Listings pConfig = m_pConfig = JSONData.Get.Menus_WB.PlayerMarket_Listings;
		
		Create (
			"Menu PlayerMarket Listings",
			SpriteDepths.Get.Menu_PlayerMarket_Listings_MinDepth,
			SpriteDepths.Get.Menu_PlayerMarket_Listings_TouchInterceptor,
			pConfig.MenuConfig
			);

		TK2DFactory pFactory = TK2DFactory.Get;
		// Close button.
		{
			m_pCancelButton = pFactory.CreateButton (
				null,
				pConfig.Asset_Button_Cancel,
				pConfig.Asset_Button_Cancel_Pressed,
				null,
				null,
				16.0f,
				null,
				null,
				null,				
				null,
				OnClick_Close,
				PositionParent.transform,
				false
			);
			m_pCancelButton.SetPositionXY (pConfig.Pos_Button_Cancel.V2);

			// Icon.
			m_pCancelButton_Icon = pFactory.CreateSprite (
				null,
				pConfig.Asset_Icon_Cancel,
				TK2DFactory.s_fUseDefaultSpriteDepth,
				m_pCancelButton.transform );
			m_pCancelButton_Icon.SetPositionXY ( pConfig.Pos_Icon_Cancel.V2 );
			m_pCancelButton_Icon.SetScaleXY ( pConfig.Asset_Icon_Cancel_Scale );
			m_pCancelButton.RegisterAnimation( "Default", m_pCancelButton_Icon.transform, false, false );
		}
		
		m_pPage1_Title_Background = CreateSlicedSprite ( pConfig.Page1_Title_Background, (float)LocalSpriteDepth.Rectangle_Front );
		m_pPage1_Title_Text = new RALREVANText (
			pConfig.TextConfig_Page1_Title, 
			TK2DFactory.s_fUseDefaultSpriteDepth, 
			m_pPage1_Title_Background.transform,
			MTLTK2D.Get.CurrentRenderLayer
			);

		m_pPage1_Side = CreateSlicedSprite ( pConfig.Page1_Side, (float)LocalSpriteDepth.Rectangle_Front );
		m_pPage1_Background = CreateDraggableMenuButton ( pFactory, pConfig.Page1_Background, LocalSpriteDepth.Background, null );

		m_pPage2_Background = CreateDraggableMenuButton ( pFactory, pConfig.Page2_Background, LocalSpriteDepth.Background, null );
		m_pPage2_Side = CreateSlicedSprite ( pConfig.Page2_Side, (float)LocalSpriteDepth.Rectangle_Front );
		m_pPage2_Title_Background = CreateSlicedSprite ( pConfig.Page2_Title_Background, (float)LocalSpriteDepth.Rectangle_Front );
		m_pPage2_Title_Text = new RALREVANText (
			pConfig.TextConfig_Page2_Title, 
			TK2DFactory.s_fUseDefaultSpriteDepth, 
			m_pPage2_Title_Background.transform,
			MTLTK2D.Get.CurrentRenderLayer
			);

		// Make the diamonds.
		{
			// One diamond sprite is made for each configured position, so an empty position array
			// gives no diamonds.
			ScreenVector2[] ary_vDiamondPositions = pConfig.DiamondDecorationPositions;
			int iNumDecorations = ary_vDiamondPositions.Length;
			m_ary_pDiamondSprites = new tk2dSprite[ iNumDecorations ];
			
			for ( int i = 0; i < iNumDecorations; ++i )
			{
				tk2dSprite pDiamond = pFactory.CreateSprite (
					null,
					pConfig.DiamondDecorationAsset,
					(float)LocalSpriteDepth.Rectangle_Front,
					PositionParent.transform
					);
				pDiamond.SetPositionXY ( ary_vDiamondPositions[i].V2 );
				m_ary_pDiamondSprites[i] = pDiamond;
			}
		}


		// Create the page number crap.
		{
			string strBackgroundAsset = pConfig.Asset_NumberBackground;
			
			m_pPage1_PageNumber_Background = pFactory.CreateSprite (
				null,
				strBackgroundAsset,
				(float)LocalSpriteDepth.Rectangle_Front,
				PositionParent.transform
				);
			m_pPage1_PageNumber_Background.SetPositionXY ( pConfig.Pos_Page1_Number_Background.V2 );
			m_pPage1_PageNumber_Text = new RALREVANText ( 
				pConfig.TextConfig_Page1_Number, 
				TK2DFactory.s_fUseDefaultSpriteDepth, 
				m_pPage1_PageNumber_Background.transform,
				MTLTK2D.Get.CurrentRenderLayer,
				m_iCurrentLeftPage.ToString () );
			
			
			
			m_pPage2_PageNumber_Background = pFactory.CreateSprite (
				null,
				strBackgroundAsset,
				(float)LocalSpriteDepth.Rectangle_Front,
				PositionParent.transform
				);
			m_pPage2_PageNumber_Background.SetPositionXY ( pConfig.Pos_Page2_Number_Background.V2 );
			m_pPage2_PageNumber_Text = new RALREVANText (
				pConfig.TextConfig_Page2_Number, 
				TK2DFactory.s_fUseDefaultSpriteDepth, 
				m_pPage2_PageNumber_Background.transform,
				MTLTK2D.Get.CurrentRenderLayer,
				(m_iCurrentLeftPage+1).ToString () );
		}

		// This first build uses whatever listings the manager already holds, and
		// WaitOnMarketOfferings rebuilds the entries when fresh data arrives.
		UpdateAuctionEntries( pFactory, pConfig.AuctionData );
		MTLTK2D.Get.PopRenderLayer ();
		
		ActionTracker.Get.TrackAction ( "OpenedPlayerMarketListingsMenu", 1 );
	}
	
	public override void Destroy ()
	{
		// Stopping the tracked coroutines first keeps a pending listings request from rebuilding
		// entries after teardown.
		StopAllTrackedCoroutines();
		
		MTLTK2D.SafeDestroy ( ref m_pCancelButton );
		MTLTK2D.SafeDestroy ( ref m_pCancelButton_Icon );
		MTLTK2D.SafeDestroy ( ref m_pPage1_Title_Background );
		RALREVANEngine.SafeDestroy ( ref m_pPage1_Title_Text );
		MTLTK2D.SafeDestroy ( ref m_pPage1_Side );
		MTLTK2D.SafeDestroy ( ref m_pPage1_Background );
		
		MTLTK2D.SafeDestroy ( ref m_pPage2_Background );
		MTLTK2D.SafeDestroy ( ref m_pPage2_Side );
		MTLTK2D.SafeDestroy ( ref m_pPage2_Title_Background );
		RALREVANEngine.SafeDestroy ( ref m_pPage2_Title_Text );
		
		MTLTK2D.SafeDestroy ( ref m_pPage1_PageNumber_Background );
		RALREVANEngine.SafeDestroy ( ref m_pPage1_PageNumber_Text );
		MTLTK2D.SafeDestroy ( ref m_pPage2_PageNumber_Background );
		RALREVANEngine.SafeDestroy ( ref m_pPage2_PageNumber_Text );
		
		// Diamonds.
		{
			tk2dSprite[] ary_pDiamonds = m_ary_pDiamondSprites;
			if ( ary_pDiamonds != null )
			{
				int iNumDiamonds = ary_pDiamonds.Length;
				for ( int i = 0; i < iNumDiamonds; ++i )
				{
					tk2dSprite pDiamond = ary_pDiamonds[i];
					// SafeDestroy receives a local copy, so the array slots are not cleared one by
					// one; instead the whole array is dropped below.
					MTLTK2D.SafeDestroy ( ref pDiamond );
				}
				m_ary_pDiamondSprites = null;
			}
		}
		
		DestroyEntrySprites();
		// Nulling the list makes the next UpdateAuctionEntries read the entry-slot count from
		// config again.
		m_lst_pListings = null;
		
		base.Destroy();
	}
	
	public override bool ShouldCloseWhenWorldClicked()
	{
		return true;
	}
#endregion
	
#region Private Methods.
	// Template to allow other implementations to add some data to each entry (MenuEntry_Listings_Listing) later.
	protected virtual void ModifyListingEntry ( MenuEntry_Listings_Listing pMenuEntry )
	{
		// This runs only for entries that received sale info, after CreateSaleInfo.
		pMenuEntry.SetNetworkBackgroundColor ( UnityEngine.Color.white );
	}
	
	/// <summary>
	/// Page backgrounds and entry buttons all share the touch-down, drag-over and release handlers,
	/// so a swipe is detected wherever it starts.
	/// </summary>
	private Button CreateDraggableMenuButton ( TK2DFactory pTK2DFactory, JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pConfig, LocalSpriteDepth eDepth, Action<tk2dUIItem> onClickAction )
	{
		Button pButton = pTK2DFactory.CreateSlicedButton (
			null,
			pConfig.Asset,
			pConfig.Asset,
			pConfig.Borders,
			pConfig.Anchor,
			null,
			null,
			(int)eDepth,
			OnTouchDown,
			null,
			OnDragOver,
			null,
			onClickAction,
			PositionParent.transform,
			true 
		);
		
		pButton.SetPositionXY ( pConfig.Pos.V2 );
		pButton.OnReleaseEvent += OnRelease;
		pButton.SetDimensions ( pConfig.Size.V2 );
		pButton.SuppressInputForOtherButtons = false;

		return pButton;
	}



	private void OnClick_Entry ( tk2dUIItem pItem )
	{
		// The clicked item is matched to its entry by comparing the entry root's game object with
		// the item's game object.
		MenuEntry_Listings_Listing pMenuEntry = m_lst_pListings.Find ( 
			delegate (
			MenuEntry_Listings_Listing listing
			)
			{
				return listing.Root.gameObject.Equals ( pItem.gameObject ) ;
			} );
		
		// Empty slots have no sale info, and sold listings are ignored.
		if ( pMenuEntry.SaleInfo != null && !pMenuEntry.SaleInfo.Sold )
		{
			UserId nSeller = pMenuEntry.SaleInfo.SellerId.Value;
			UserId? nCurrentUserID = GameLogic.Get.UserIDOfCurrentWorld;
			
			// A visit starts when the seller differs from the current world's user or when there
			// is no current world user at all.
			if ( nSeller != nCurrentUserID.GetValueOrDefault () || !nCurrentUserID.HasValue )
			{
				PlayerMarketManager.Get.Notify_VisitedSaleID ( pMenuEntry.SaleInfo.SaleID );
				
				// These visit flags are set before OnClick_Visit, so they are already in place
				// when the visit begins.
				VisitManager.Get.SetVisitOccurredThroughPlayerMarketListings ( true );
				VisitManager.Get.SetShouldOpenStorefrontOnArrival ( true );
				VisitManager.Get.SetShouldOpenSocialMenuOnArrival ( false );
				
				MenuClickHandler.Get.OnClick_Visit ( pMenuEntry.SaleInfo.SellerId.Value );
			}
		}
	}
	private void OnTouchDown ( tk2dUIItem pItem )
	{
		// Each touch starts as a non-drag and records where it began, for use by the swipe check.
		m_bDidDrag = false;
		m_vTouchDownLocation = pItem.GetMostRecentLocalTouchPosition ();
	}
	private void OnDragOver ( tk2dUIItem pItem )
	{
		m_bDidDrag = true;
	}
	
	private void OnRelease ( tk2dUIItem pItem )
	{
		// A zero touch-down location means no touch is being tracked, so a release without both a
		// drag and a recorded start does not turn the page.
		if ( m_bDidDrag && m_vTouchDownLocation != UnityEngine.Vector2.zero )
		{
			DetermineSwipeDirection ( pItem.GetMostRecentLocalTouchPosition () );
		}
		
		// Resetting to zero ends tracking of this touch.
		m_vTouchDownLocation = UnityEngine.Vector2.zero;
	}
	private void DetermineSwipeDirection ( UnityEngine.Vector2 vTouchUpLocation )
	{
		JSON_Menus_WB.JSON_PlayerMarket_Listings.JSON_SwipeInput pConfig = m_pConfig.SwipeInput;
		UnityEngine.Vector2 vDisplacement = vTouchUpLocation - m_vTouchDownLocation;
		float fAngleInDegrees = RALREVAN.Util.Math.ConvertVectorToAngleInDegrees ( vDisplacement );
		bool bIncreasing = true;
		
		// Displacement angles in [0, 180) turn backward; every other angle, including those
		// outside that range, turns forward.
		if ( ( fAngleInDegrees >= 0.0f ) && ( fAngleInDegrees < 180.0f ) )
		{
			bIncreasing = false;
		}
		
		// Only the x component of the configured vector is used, as the minimum swipe length;
		// shorter swipes do nothing.
		float fMinLength = pConfig.Distance_MinTouchDisplacement.V2.x;
		
		if ( vDisplacement.magnitude >= fMinLength )
		{
			PageTurn ( bIncreasing );
		}
	}
	private void PageTurn ( bool bIncreasing )
	{
		List<PlayerMarketSaleInfo> lstSaleInfo = PlayerMarketManager.Get.GetSaleInfos_Listings ();
		
		if ( lstSaleInfo != null )
		{
			int iTotalEntries = lstSaleInfo.Count;
			bool bTurnPage = false;
			
			if ( bIncreasing )
			{
				// A spread shows m_iMaxEntries listings. For example, with 6 slots and left page
				// 1, (1 + 1) / 2 * 6 = 6, so the page turns forward only if more than 6 listings
				// exist.
				if ( ( ( m_iCurrentLeftPage + 1 ) / 2 * m_iMaxEntries ) < iTotalEntries )
				{
					bTurnPage = true;
					m_iCurrentLeftPage += 2;
				}
			}
			else
			{
				// Left page 1 is the first spread, so a backward turn is allowed only from left
				// page 3 or higher.
				if ( m_iCurrentLeftPage > 2 )
				{
					bTurnPage = true;
					m_iCurrentLeftPage -= 2;
				}
			}
			
			if ( bTurnPage )
			{
				AudioManager.Get.PlayAudio ( AudioClipContexts.Get.PlayerMarket_Listings_ShowNextList, 1.0f, 0 );
				// The entries are rebuilt for the new spread before the page labels are updated to
				// left page and left page + 1.
				UpdateAuctionEntries ( TK2DFactory.Get, m_pConfig.AuctionData );
				m_pPage1_PageNumber_Text.SetText ( m_iCurrentLeftPage.ToString () );
				m_pPage2_PageNumber_Text.SetText ( (m_iCurrentLeftPage+1).ToString () );
			}
		}
	}
	
	private void UpdateAuctionEntries ( 
		TK2DFactory pTK2DFactory,
		JSON_Menus_WB.JSON_PlayerMarket_Listings.JSON_PlayerMarket_AuctionData pSharedData
		)
	{
		DestroyEntrySprites ();
			
		// Pushed here too, because this method also runs from PageTurn and from the coroutine,
		// outside Create's push.
		MTLTK2D.Get.PushRenderLayer (9);
		List<PlayerMarketSaleInfo> lstListingSaleInfo = PlayerMarketManager.Get.GetSaleInfos_Listings ();
		ScreenVector2[] ary_vMenuEntryPositions = pSharedData.EntryPositions;
		if ( m_lst_pListings == null )
		{
			// The slot count is read from config only when the list is null; DestroyEntrySprites
			// clears the list but keeps it, so page turns reuse the same count.
			m_iMaxEntries = ary_vMenuEntryPositions.Length;
			m_lst_pListings = new List<MenuEntry_Listings_Listing> ( m_iMaxEntries );
		}
		// The spread's first listing index is (left page / 2, truncated) × slot count. For
		// example, left page 1 starts at 0, and left page 3 with 6 slots starts at 6.
		int iSaleIndex = (int)( m_iCurrentLeftPage * 0.5 ) * m_iMaxEntries;
		
		JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pEntryBackgroundDimensions = pSharedData.Entry_Background;
			
		for ( int i = 0; i < m_iMaxEntries; i++ )
		{
			// A button is made for every slot, even past the end of the listings, so unfilled
			// slots still take swipes and clicks.
			Button pButton = CreateDraggableMenuButton ( pTK2DFactory, pEntryBackgroundDimensions, LocalSpriteDepth.Rectangle_Front, OnClick_Entry );
			pButton.SetPositionXY ( ary_vMenuEntryPositions[i].V2 );
			MenuEntry_Listings_Listing pMenuEntry = new MenuEntry_Listings_Listing ( pButton );
			
			int iSaleInfoIndex = i + iSaleIndex;
			
			if ( lstListingSaleInfo != null && iSaleInfoIndex < lstListingSaleInfo.Count )
			{
				pMenuEntry.CreateSaleInfo ( pTK2DFactory, pSharedData, lstListingSaleInfo[ iSaleInfoIndex ] );
				ModifyListingEntry ( pMenuEntry );
			}
			
			m_lst_pListings.Add ( pMenuEntry );
		}
		MTLTK2D.Get.PopRenderLayer ();
	}
	
	
	private IEnumerator WaitOnMarketOfferings ()
	{
		// Tracking this inner request as well lets Destroy stop it along with the outer coroutine.
		yield return TrackCoroutine ( PlayerMarketManager.Get.RequestSaleInfos_Listings (), String.Empty );
		
		UpdateAuctionEntries ( TK2DFactory.Get, m_pConfig.AuctionData );
	}
	
	private void DestroyEntrySprites ()
	{
		if ( m_lst_pListings != null )
		{
			int iNumListings = m_lst_pListings.Count;
			
			for ( int i = 0; i < iNumListings; i++ )
			{
				MenuEntry_Listings_Listing pMenuEntry = m_lst_pListings[i];
				// SafeDestroy receives a local copy, and Clear then empties the list itself.
				RALREVANEngine.SafeDestroy ( ref pMenuEntry );
			}
			
			m_lst_pListings.Clear ();
		}
	}
#endregion

#region Private Methods - Template Methods Implementation.
	#region Template Methods To Allow Child Classes To Override.
	#endregion
#endregion
	
#region Public Members.
#endregion
	
#region Private Members
	/// <summary>
	/// The odd-numbered left page of the current spread, starting at 1.
	/// </summary>
	int m_iCurrentLeftPage;
	/// <summary>
	/// The number of entry slots per spread, equal to the count of configured entry positions.
	/// </summary>
	int m_iMaxEntries;
	
	Button			m_pCancelButton;
	tk2dSprite		m_pCancelButton_Icon;
	
	tk2dSlicedSprite	m_pPage1_Title_Background;
	RALREVANText				m_pPage1_Title_Text;
	tk2dSlicedSprite	m_pPage1_Side;
	Button				m_pPage1_Background;
	Button				m_pPage2_Background;
	tk2dSlicedSprite	m_pPage2_Side;
	
	tk2dSlicedSprite	m_pPage2_Title_Background;
	RALREVANText				m_pPage2_Title_Text;

	tk2dSprite[]		m_ary_pDiamondSprites;	// array
	
	tk2dSprite			m_pPage1_PageNumber_Background;
	RALREVANText 			m_pPage1_PageNumber_Text;
	
	tk2dSprite			m_pPage2_PageNumber_Background;
	RALREVANText 			m_pPage2_PageNumber_Text;
	
	List<MenuEntry_Listings_Listing> 				m_lst_pListings;
	
	/// <summary>
	/// Local touch-down position for swipe detection, with zero meaning no touch is being tracked.
	/// </summary>
	UnityEngine.Vector2	m_vTouchDownLocation;
	/// <summary>
	/// Set by any drag-over since the last touch-down; a release counts as a swipe only when this
	/// is set.
	/// </summary>
	bool				m_bDidDrag;
	
	/// <summary>
	/// Kept from Create for use by page turns, swipe checks and the coroutine's rebuild.
	/// </summary>
	JSON_Menus_WB.JSON_PlayerMarket_Listings	m_pConfig;
#endregion
}
}
