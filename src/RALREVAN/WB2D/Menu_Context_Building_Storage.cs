using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.Util;

namespace RALREVAN.WB2D
{
	public class Menu_Context_Building_Storage : Menu_Context_Base
	{
		//=========================
		// Local enum
		//=========================

		public enum LocalSpriteDepth
		{
			/// <summary>
			/// Depths are layered in bands from bottom to top. Each band starts one above the end
			/// of the previous one, so changing a Max shifts every band after it.
			/// </summary>
			UNSPECIFIED = -1,

			NeedleGuage_Min = 0,							// Needle guage under all resource images
			NeedleGuage_Max = 4,
			
			Scroller_Min = NeedleGuage_Max + 1,				// Scroller entries above needle guage but below resource images
			Scroller_Max = 17,

			ResourceDetails_Min = Scroller_Max + 1,			// Resource detail menu above scroller level to hide it while scrolling
			ResourceDetails_Max = 35,

			ResourceDisplay_Min = ResourceDetails_Max + 1,	// Resource cost display stuff for upgrade menu above details menu
			ResourceDisplay_Max = 39,

			// All above this are above cost display
			Text = 40,
			Text_Outline = 41,
			ButtonDecal = 42,
			Button = 43,
			ResourceDisplay_Background = 44,
			Rectangle_Front = 45,
			Rectangle_Mid = 46,
			Rectangle_Back = 47,

			Background = 48,
			
			COUNT,
			LAST = COUNT - 1,
		}

		//=========================
		// Member Data
		//=========================

		private bool						m_bShowingStorageDisplay;
		private tk2dSprite					m_pSprite_StorageIcon;
		private ResourceCollection			m_pResources_Inventory;
		protected int						m_iInventoryID;
		private List<string>				m_lst_strResourceCodes = new List<string>();
		private UIResourceCostList			m_pResourceDisplay_UpgradeCost;
		private Button						m_pButton_IncreaseStorage;
		private tk2dSprite					m_pOverlay_IncreaseStorage;
		private List<Button>				m_lst_pButtons_AddResourceOrCheckmark;	// Index matches upgrade cost resource list
		private List<tk2dSprite>			m_lst_pOverlays_AddResource;			// Index matches upgrade cost resource list
		private List<UIResourceCostList>	m_lst_pResourceDisplays_AlternateCost;	// Index matches upgrade cost resource list
		private List<tk2dSlicedSprite>		m_lst_pSprite_AltCostBackgrounds;		// Index matches upgrade cost resource list
		private Dictionary<string, ResourceCollection> m_dct_strResourceCode_pAlternateCost;
		private ResourceCollection			m_pUpgradeCost;
		private bool						m_bCanUpgrade;
		private NeedleGuage					m_pNeedleGuage;
		private GameObject					m_pGameObject_UpgradeOverlayParent;

		// Data
		private WB.JSON_Menus_WB.JSON_Context_Building_Storage m_pConfig;
		private Vector2						m_vBuildingCenterGridPos;

		//=========================
		// Accessor Methods
		//=========================

		public bool ShowingStorageDisplay
		{
			get { return m_bShowingStorageDisplay; }
		}

		public bool ShowingUpgradeDisplay
		{
			get { return !m_bShowingStorageDisplay; }
		}

		public int InventoryID
		{
			get { return m_iInventoryID; }
		}

		//=========================
		// Public Methods
		//=========================

		public override int ResolveLocalSpriteDepth( Menu_Base.LocalSpriteDepth eLocalSpriteDepth )
		{
			// Base depths with no local counterpart fall through to 0, the bottom of the needle
			// gauge band.
			switch ( eLocalSpriteDepth )
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Min: return (int)LocalSpriteDepth.Scroller_Min;
				case Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
				case Menu_Base.LocalSpriteDepth.Text: return (int)LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline: return (int)LocalSpriteDepth.Text_Outline;
				case Menu_Base.LocalSpriteDepth.ButtonDecal: return (int)LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button: return (int)LocalSpriteDepth.Button;
				case Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return (int)LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back: return (int)LocalSpriteDepth.Rectangle_Back;
				case Menu_Base.LocalSpriteDepth.Background: return (int)LocalSpriteDepth.Background;
			}

			return 0;
		}

		public void Create( int iInventoryID, Vector2 vBuildingCenterGridPos )
		{
			m_iInventoryID = iInventoryID;
			m_vBuildingCenterGridPos = vBuildingCenterGridPos;

			// Any previous displays and sprites are torn down before the new ones are built, so
			// calling Create again on an open menu does not stack duplicate UI.
			Destroy();

			// Get the config for this particular type
			m_pConfig = JSONData.Get.Menus_WB.Context_Building_Storage;

			// Create the context window
			CreateContextMenu( "Menu Context Building Storage",
				SpriteDepths.Get.Menu_StorageContextMenu_MinDepth,
				SpriteDepths.Get.Menu_StorageContextMenu_TouchInterceptor,
				m_vBuildingCenterGridPos, Vector2.zero,
				m_pConfig.MenuContextBuildingConfig );

			// Complete configuration and presentation
			FinishCreation();

			// Create the needle guage
			m_pNeedleGuage = new NeedleGuage( PositionParent,
				m_pConfig.NeedleGuageConfig,
				0.0f,
				(int)LocalSpriteDepth.NeedleGuage_Min );

			// Set the title text and icon
			SetText( "Text_Title",
				m_pConfig.TextConfig_Title,
				m_pConfig.TextKeys_Title[m_iInventoryID.ToString()].LocalizeKey() );
			m_pSprite_StorageIcon = TK2DFactory.Get.CreateSprite( null,
				m_pConfig.Assets_StorageIcons[m_iInventoryID.ToString()],
				(int)LocalSpriteDepth.Rectangle_Front,
				PositionParent.transform );
			m_pSprite_StorageIcon.SetPositionXY( m_pConfig.Pos_StorageIcon.V2 );

			// Decorative rectangles
			CreateRectangle( "Rect_TopLine", m_pConfig.RectangleConfig_TopLine,
				(int)LocalSpriteDepth.Rectangle_Front, false );
			CreateRectangle( "Rect_BottomLine", m_pConfig.RectangleConfig_BottomLine,
				(int)LocalSpriteDepth.Rectangle_Front, false );
			
			// Create the storage portion of the context window
			CreateStorageDisplay();
		}

		public override void Destroy()
		{
			// Get rid of the sub-menus
			DestroyStorageDisplay();
			DestroyUpgradeDisplay();

			// Clean self up
			MTLTK2D.SafeDestroy( ref m_pSprite_StorageIcon );
			RALREVANEngine.SafeDestroy( ref m_pNeedleGuage );
			RALREVANEngine.SafeDestroy( ref m_pGameObject_UpgradeOverlayParent );
			
			FloatingTextManager.Get.DestroyText( RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );

			base.Destroy();
		}

		public override bool ShouldCloseWhenWorldClicked()
		{
			return true;
		}

		public override void Update( float fDeltaTime )
		{
			base.Update( fDeltaTime );
		}

		public void Notify_ResourcesChanged()
		{
			if ( Showing == true )
			{
				// Only the display currently shown is refreshed. The upgrade display's lists exist
				// only while m_bShowingStorageDisplay is false.
				if ( m_bShowingStorageDisplay == true ) RefreshStorageDisplay();
				else RefreshUpgradeDisplay();
			}
		}

		public override void OnClick_Close( tk2dUIItem pItem )
		{
			Destroy();
		}

		public bool HasSufficientResourcesToUpgrade()
		{
			// Get the cost to upgrade
			ResourceCollection pResources = StorageCapacityManager.Get.GetCostToUpgrade( m_iInventoryID );

			// Make sure we can afford it
			foreach ( string strResourceCode in pResources.GetResourceCodes() )
			{
				// Check if we can afford it
				if ( ResourceManager.Get.GetResourceCount( strResourceCode, true ) < -pResources.GetResourceCount( strResourceCode ) ) return false;
			}

			return true;
		}

		//========================
		// Protected Methods
		//========================

		protected virtual bool ShouldShowScriptedPresentation()
		{
			return false;
		}

		protected virtual bool ShouldPulseUpgradeButton()
		{
			return false;
		}

		protected virtual JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetUpgradePulseConfig()
		{
			return null;
		}

		protected virtual bool ShouldPulseIncreaseStorageButton()
		{
			return false;
		}

		protected virtual JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetPulseIncreaseStorageConfig()
		{
			return null;
		}

		protected virtual void PlayAudioForStorageUpgrade()
		{
		}

		protected virtual bool ShouldDisableBackButton()
		{
			return false;
		}

		protected override void OnClick_Background( tk2dUIItem pItem )
		{
			base.OnClick_Background( pItem );
		}

		protected virtual void LogEvent_PurhasedStorageResources( ResourceCollection pCost, string strPurchasedResource )
		{
		}

		//========================
		// Private Methods
		//========================

		private void RefreshCountText()
		{
			// Get the resources that can be stored in this type of inventory
			m_lst_strResourceCodes = GameUtility.GetVisibleResourcesForInventoryID( m_iInventoryID );

			// Refresh the resources
			m_pResources_Inventory = new ResourceCollection( ResourceManager.Get.GetFullResourceCollection() );

			// Get the resource count for the inventory
			long lResourceCount = 0;
			foreach ( string strResourceCode in m_lst_strResourceCodes )
			{
				// The count is the sum over only the resources visible for this inventory, not the
				// player's whole collection.
				lResourceCount += m_pResources_Inventory.GetResourceCount( strResourceCode );
			}

			// Set the text
			StringBuilder strbText = new StringBuilder( m_pConfig.TextKey_Count.LocalizeKey() );
			// The localized template is expected to contain the <COUNT> and <MAX> tokens. A
			// missing token is simply left unreplaced.
			strbText = strbText.Replace( "<COUNT>", lResourceCount.ToString() );
			strbText = strbText.Replace( "<MAX>", StorageCapacityManager.Get.GetMaxCapacity( m_iInventoryID ).ToString() );
			SetText( "Text_Count", m_pConfig.TextConfig_CountOverMax, strbText.ToString() );

			// Update the needle
			m_pNeedleGuage.SetProgress( RALREVAN.Util.Math.GetClampedValue_0To1( (float)lResourceCount / (float)StorageCapacityManager.Get.GetMaxCapacity( m_iInventoryID ) ) );
		}

		private void CreateStorageDisplay()
		{
			m_bShowingStorageDisplay = true;

			// Upgrade button transitions to upgrade display
			Button pButton = CreateButton( "Button_Upgrade", m_pConfig.ButtonConfig_Upgrade, OnClick_Upgrade );
			SetText( "Text_UpgradeButton", m_pConfig.TextConfig_UpgradeButton,
				m_pConfig.TextKey_UpgradeButton.LocalizeKey() );

			if ( ShouldPulseUpgradeButton() == true )
			{
				// Start the pulse
				JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pConfig = GetUpgradePulseConfig();
				StartAnimateView( pButton.transform, pConfig );
				StartAnimateView( GetText( "Text_UpgradeButton" ).transform, pConfig );
			}

			// The button text is registered with the button's default animation so it moves along
			// with the button when pressed.
			GetButton( "Button_Upgrade" ).RegisterAnimation( "Default",
				GetText( "Text_UpgradeButton" ).transform, false );

			// Refresh the storage display
			RefreshStorageDisplay();

			// Scripted presentation?
			if ( ShouldShowScriptedPresentation() == true && m_pConfig.ScriptedPresentationConfig_Storage != null )
			{
				CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_Storage );
			}
		}

		private void DestroyStorageDisplay()
		{
			// The text's animation is stopped only when the button exists, since both are created
			// together in CreateStorageDisplay.
			if ( GetButton( "Button_Upgrade" ) != null )
			{
				StopAnimateView( GetButton( "Button_Upgrade" ).transform );
				StopAnimateView( GetText( "Text_UpgradeButton" ).transform );
			}

			DestroyButton( "Button_Upgrade" );

			DestroyScrollableMenu( "Scrollable_Resources" );
			ClearText( "Text_UpgradeButton" );
		}

		private void RefreshStorageDisplay()
		{
			// Refresh the count text
			RefreshCountText();

			// The scroller is rebuilt on every refresh rather than updated in place. Entries are
			// created lazily through CreateEntry, for a count of m_lst_strResourceCodes.Count.
			DestroyScrollableMenu( "Scrollable_Resources" );
			ScrollableMenu pScrollableMenu = CreateScrollableMenu( "Scrollable_Resources",
				m_pConfig.ScrollableMenuConfig, null, null, OnUp_Entry, OnDown_Entry, null, null, null );
			pScrollableMenu.EnableContentClipping( CreateEntry, m_lst_strResourceCodes.Count );
			pScrollableMenu.SetBorderColor( Color.clear );
		}

		private void CreateUpgradeDisplay()
		{
			m_bShowingStorageDisplay = false;
			m_bCanUpgrade = true;

			// Back button transitions to storage display
			Button pButton = CreateButton( "Button_Back", m_pConfig.ButtonConfig_Back, OnClick_Back );
			// A disabled back button keeps the player on the upgrade display. It is greyed out
			// with the alternate material and its collider is removed.
			if ( ShouldDisableBackButton() == true )
			{
				pButton.GetNormalSprite().SwitchToAlternateMaterial();
				pButton.DisableCollider();
			}

			SetText( "Text_BackButton", m_pConfig.TextConfig_BackButton,
				m_pConfig.TextKey_BackButton.LocalizeKey() );
			pButton.RegisterAnimation( "Default",
				GetText( "Text_BackButton" ).transform, false );

			// Increase storage button
			m_pButton_IncreaseStorage = CreateButton( "Button_IncreaseStorage",
				m_pConfig.ButtonConfig_IncreaseStorage,
				OnClick_IncreaseStorage );

			// The overlay sits under its own parent at the button's position and is placed at zero
			// inside it. That parent is what gets registered with the button's press animation.
			m_pGameObject_UpgradeOverlayParent = MTLTK2D.Get.CreateEmptyGameObject( "Animated", PositionParent );
			m_pGameObject_UpgradeOverlayParent.transform.SetPositionXY( m_pButton_IncreaseStorage.GetPositionXY() );
			m_pOverlay_IncreaseStorage = TK2DFactory.Get.CreateSprite( null,
				m_pConfig.Asset_Overlay_IncreaseStorage,
				(int)LocalSpriteDepth.ButtonDecal,
				m_pGameObject_UpgradeOverlayParent.transform );
			m_pOverlay_IncreaseStorage.SetPositionXY( Vector2.zero );

			if ( ShouldPulseIncreaseStorageButton() == true )
			{
				// Start the pulse
				StartAnimateView( m_pButton_IncreaseStorage.transform, GetPulseIncreaseStorageConfig() );
				StartAnimateView( m_pOverlay_IncreaseStorage.transform, GetPulseIncreaseStorageConfig() );
			}

			m_pButton_IncreaseStorage.RegisterAnimation( "Default",
				m_pGameObject_UpgradeOverlayParent.transform, false );
			SetText( "Text_StorageIncrease", m_pConfig.TextConfig_StorageIncrease,
				m_pConfig.TextKey_StorageIncrease.LocalizeKey().Replace( "<MAX>",
					StorageCapacityManager.Get.GetNextMaxCapacity( m_iInventoryID ).ToString() ) );

			// Resource cost display
			m_pUpgradeCost = StorageCapacityManager.Get.GetCostToUpgrade( m_iInventoryID );
			m_pResourceDisplay_UpgradeCost = new UIResourceCostList( m_pUpgradeCost,
				m_pConfig.ResourceGrid_StorageUpgradeCost,
				(int)LocalSpriteDepth.ResourceDisplay_Min,
				"Storage Upgrade Cost Icon", PositionParent.transform, false, false,
				ResourceManager.Get.GetFullResourceCollection() );

			// Now prepare to add in the alternate icon pattern
			m_lst_pButtons_AddResourceOrCheckmark = new List<Button>();
			m_dct_strResourceCode_pAlternateCost = new Dictionary<string, ResourceCollection>();
			m_lst_pResourceDisplays_AlternateCost = new List<UIResourceCostList>();
			m_lst_pSprite_AltCostBackgrounds = new List<tk2dSlicedSprite>();
			m_lst_pOverlays_AddResource = new List<tk2dSprite>();

			// Get the resources needed
			ResourceCollection pResourcesNeededForUpgrade = ResourceManager.Get.GetResourcesNeededToCompleteTransaction( m_pUpgradeCost );

			// Add in the buttons and resource displays
			for ( int i = 0; i < m_pResourceDisplay_UpgradeCost.ResourceCostList.Count; ++i )
			{
				// Get the resource code
				string strResourceCode = m_pResourceDisplay_UpgradeCost.ResourceCostList[i].ResourceCode;

				// Create it
				Button pImage = TK2DFactory.Get.CreateButton( null,
					m_pConfig.ButtonConfig_AddResource.Asset_Normal,
					m_pConfig.ButtonConfig_AddResource.Asset_Pressed,
					null, null,
					(int)LocalSpriteDepth.Button,
					null,
					null, null, null,
					OnClick_AddResource, PositionParent.transform );

				// Track it
				pImage.ButtonInfo = new Menu_Base.ButtonInfo( strResourceCode );
				m_lst_pButtons_AddResourceOrCheckmark.Add( pImage );

				// Indicator overlay
				tk2dSprite pOverlay = TK2DFactory.Get.CreateSprite( null,
					m_pConfig.Asset_Overlay_AddResource,
					(int)LocalSpriteDepth.ButtonDecal,
					PositionParent.transform );
				pOverlay.SetPositionXY( m_pConfig.ButtonConfig_AddResource.Pos.V2 + m_pConfig.Offset_AddResource.V2 * i );
				m_lst_pOverlays_AddResource.Add( pOverlay );

				// Register base anim stuff
				pImage.RegisterAnimation( "Default", pOverlay.transform, false );

				// Create the resource collection needed to complete transaction
				ResourceCollection pCost = new ResourceCollection();
				long lAmount = 0;
				// A null shortfall collection leaves the amount at zero. The row still gets a
				// button and an alternate-cost entry, and RefreshNeededResourceDisplay then
				// decides whether it shows as a checkmark.
				if ( pResourcesNeededForUpgrade != null ) lAmount = pResourcesNeededForUpgrade.GetResourceCount( strResourceCode );
				pCost.SetResourceCount( strResourceCode, lAmount );

				// Get the alternate cost for it
				ResourceCollection pAlternateCost = GameUtility.GetAlternateCost( pCost );

				// Track it
				m_dct_strResourceCode_pAlternateCost.Add( strResourceCode, pAlternateCost );

				// Resource display
				UIResourceCostList pResourceCost = new UIResourceCostList( pAlternateCost,
					m_pConfig.ResourceGrid_AlternateCost, -7,
					"Storage Upgrade Add Resource Cost Icon", pImage.transform, false, false );
				m_lst_pResourceDisplays_AlternateCost.Add( pResourceCost );

				// Background
				tk2dSlicedSprite pBackground = TK2DFactory.Get.CreateSlicedSprite( null, m_pConfig.Asset_AltCost_Background,
					null, (int)LocalSpriteDepth.ResourceDisplay_Background,
					PositionParent.transform );
				pBackground.anchor = m_pConfig.Anchor_AltCost_Background;
				pBackground.SetDimensions( m_pConfig.Size_AltCost_Background.V2 );
				pBackground.SetPositionXY( m_pConfig.Pos_AltCost_Background.V2 );
				pBackground.TranslateXY( m_pConfig.Offset_AddResource.V2 * i );
				m_lst_pSprite_AltCostBackgrounds.Add( pBackground );

				// Refresh check / add button image
				RefreshNeededResourceDisplay( i );
			}

			// Refresh stuff
			RefreshIncreaseStorageDisplay();
			RefreshCountText();

			// Scripted presentation?
			if ( ShouldShowScriptedPresentation() == true && m_pConfig.ScriptedPresentationConfig_Upgrade != null )
			{
				CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_Upgrade );
			}
		}

		private void DestroyUpgradeDisplay()
		{
			// The overlay's animation is stopped only when the button exists, as both are created
			// together in CreateUpgradeDisplay.
			if ( m_pButton_IncreaseStorage != null )
			{
				StopAnimateView( m_pButton_IncreaseStorage.transform );
				StopAnimateView( m_pOverlay_IncreaseStorage.transform );
			}
			
			FloatingTextPresentationManager.Get.DestroyText( RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
			FloatingTextPresentationManager.Get.DestroyText( RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey );
			FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext );
			DestroyButton( "Button_Back" );
			DestroyButton( "Button_IncreaseStorage" );
			ClearText( "Text_BackButton" );
			ClearText( "Text_StorageIncrease" );
			
			MTLTK2D.SafeDestroy( ref m_pOverlay_IncreaseStorage );
			RALREVANEngine.SafeDestroy( ref m_pGameObject_UpgradeOverlayParent );
			RALREVANEngine.SafeDestroyAndClear( m_lst_pResourceDisplays_AlternateCost );
			MTLTK2D.SafeDestroyAndClear( m_lst_pSprite_AltCostBackgrounds );
			RALREVANEngine.SafeDestroy( ref m_pResourceDisplay_UpgradeCost );
			MTLTK2D.SafeDestroyAndClear( m_lst_pButtons_AddResourceOrCheckmark );
			MTLTK2D.SafeDestroyAndClear( m_lst_pOverlays_AddResource );
		}

		//================
		// Local Methods
		//================

		private void RefreshNeededResourceDisplay( int iIndex )
		{
			// Get the result data
			string strResourceCode = m_pResourceDisplay_UpgradeCost.ResourceCostList[iIndex].ResourceCode;
			Vector2 vPos;
			string strSpriteName;
			// Costs are negative, so a cost of -50 wood is met once 50 or more wood is owned. When
			// it is met, the add button turns into a disabled checkmark and the alternate-cost
			// display, its background and its overlay are destroyed.
			if ( ResourceManager.Get.GetResourceCount( strResourceCode ) >= -m_pUpgradeCost.GetResourceCount( strResourceCode ) )
			{
				vPos = m_pConfig.Pos_Checkmark.V2;
				strSpriteName = m_pConfig.ButtonConfig_AddResource.Asset_Disabled;
				m_lst_pButtons_AddResourceOrCheckmark[iIndex].DisableCollider();
				m_lst_pButtons_AddResourceOrCheckmark[iIndex].UnregisterAnimation();

				// Destroy extra stuff
				UIResourceCostList pResourceDisplay = m_lst_pResourceDisplays_AlternateCost[iIndex];
				tk2dSlicedSprite pBackground = m_lst_pSprite_AltCostBackgrounds[iIndex];
				tk2dSprite pOverlay = m_lst_pOverlays_AddResource[iIndex];

				// SafeDestroy takes the local copies by ref, so the list slots keep their old
				// references. Later refreshes of this index reach the same branch and call
				// SafeDestroy on them again.
				RALREVANEngine.SafeDestroy( ref pResourceDisplay );
				MTLTK2D.SafeDestroy( ref pBackground );
				MTLTK2D.SafeDestroy( ref pOverlay );
			}
			else
			{
				strSpriteName = m_pConfig.ButtonConfig_AddResource.Asset_Normal;
				vPos = m_pConfig.ButtonConfig_AddResource.Pos.V2;
				m_lst_pButtons_AddResourceOrCheckmark[iIndex].EnableCollider();
			}
			// Each row is offset by its index. With an offset of (0,-40), row 2 sits 80 units
			// below row 0, matching the overlay and background placed in CreateUpgradeDisplay.
			vPos += m_pConfig.Offset_AddResource.V2 * iIndex;
			
			// Apply the result data
			m_lst_pButtons_AddResourceOrCheckmark[iIndex].SetNormalSprite( strSpriteName );
			m_lst_pButtons_AddResourceOrCheckmark[iIndex].SetPositionXY( vPos );
		}

		private void RefreshIncreaseStorageDisplay()
		{
			// Determine if can upgrade
			if ( ResourceManager.Get.CanAffordTransaction( m_pUpgradeCost ) == true )
			{
				// m_bCanUpgrade starts as true in CreateUpgradeDisplay, so the button's materials
				// and collider are changed only when the affordability actually flips. A call
				// while already unaffordable does nothing.
				if ( m_bCanUpgrade == false )
				{
					m_bCanUpgrade = true;
					m_pButton_IncreaseStorage.EnableCollider();
					m_pButton_IncreaseStorage.GetNormalSprite().SwitchToBaseMaterial();
					m_pOverlay_IncreaseStorage.SwitchToBaseMaterial();
				}
			}
			else
			{
				if ( m_bCanUpgrade == true )
				{
					m_bCanUpgrade = false;
					m_pButton_IncreaseStorage.DisableCollider();
					m_pButton_IncreaseStorage.GetNormalSprite().SwitchToAlternateMaterial();
					m_pOverlay_IncreaseStorage.SwitchToAlternateMaterial();
				}
			}
		}

		private void RefreshUpgradeDisplay()
		{
			// Refresh the needed resource diplays
			for ( int i = 0; i < m_pResourceDisplay_UpgradeCost.ResourceCostList.Count; ++i )
			{
				RefreshNeededResourceDisplay( i );
			}
			
			// Refresh the upgrade button
			RefreshIncreaseStorageDisplay();

			// Refresh the count
			RefreshCountText();

			// Refresh the amounts
			if ( m_pResourceDisplay_UpgradeCost != null && m_pUpgradeCost != null )
			{
				m_pResourceDisplay_UpgradeCost.UpdateValues( m_pUpgradeCost, ResourceManager.Get.GetFullResourceCollection() );
			}
		}

		//==============================================
		// ScrollableMenu Creation
		//==============================================

		private void CreateEntry( ScrollableMenu pScrollableMenu, int iEntryIndex )
		{
			// iEntryIndex indexes m_lst_strResourceCodes, which RefreshCountText refreshes just
			// before the scroller is built.
			string strResourceCode = m_lst_strResourceCodes[iEntryIndex];
			new MenuEntry_Storage_Resource( pScrollableMenu, strResourceCode,
				m_pResources_Inventory.GetResourceCount( strResourceCode ) );
		}

		//========================
		// UI Event Methods
		//========================

		private void OnDown_Entry( int iIndex )
		{
			ScrollableMenu pScrollableMenu = GetScrollableMenu( "Scrollable_Resources" );
			if ( pScrollableMenu != null )
			{
                (pScrollableMenu.Entries[iIndex] as MenuEntry_Storage_Resource).OnDown_Entry();
			}
		}

		private void OnUp_Entry( int iIndex ) 
		{
			ScrollableMenu pScrollableMenu = GetScrollableMenu( "Scrollable_Resources" );
			if ( pScrollableMenu != null )
			{
				Menu_ResourceDetails.Get.Close();
			}
		}

		private void OnClick_Upgrade( tk2dUIItem pItem )
		{
			// Remove overlay
			StopScriptedPresentation();

			// The storage display is torn down before the upgrade display is built, since the two
			// share the content area.
			DestroyStorageDisplay();
			CreateUpgradeDisplay();

			// Notify
			WB.TutorialManager.Get.Notify_UpgradeButtonInStorageMenuClicked( m_iInventoryID );
		}

		private void OnClick_IncreaseStorage( tk2dUIItem pItem )
		{
			// The building is read from the active interaction tool before DeactivateActiveTools
			// runs below. The cast result is dereferenced without a null check when the VFX is
			// placed.
			BuildingObject pBuilding = ToolManager.Get.GetTool<Tool_InteractWithObject>().WorldObject as BuildingObject;

			// Run the action
			StorageCapacityManager.Get.Upgrade( m_iInventoryID );
			// This transaction is applied after Upgrade. Both use the cost captured when the
			// upgrade display was built, not a freshly queried cost.
			ResourceManager.Get.ApplyTransaction( m_pUpgradeCost );
			ToolManager.Get.DeactivateActiveTools();
			
			JSON_Tuning_WB2D.JSON_Context_Storage pConfig = JSONData.Get.Tuning_WB2D.ContextStorage;
			VFXManager.DelayedParticleSystem pParticles = VFXManager.Get.CreateDelayedVFX
			(
				pConfig.VFX_UpgradeContext,
				pBuilding.BaseView.GetParentObject().transform,
				pConfig.Offset_VFXUpgrade.V2
			);
			if ( pParticles != null ) VFXManager.Get.RegisterVFX( pParticles );

			// Play the audio
			PlayAudioForStorageUpgrade();

			FloatingTextPresentationManager.Get.PresentText( "Menu_Context_Building_Storage_StorageIncreased",
				m_pConfig.TextKey_FloatingText_StorageIncrease.LocalizeKey().Replace( "<AMOUNT>", StorageCapacityManager.Get.GetMaxCapacity( m_iInventoryID ).ToString() ),
				"Menu_Context_Building_Storage_StorageIncreased",
				WorldView.Get.FloatingWorldTextRoot,
				WorldView.Get.GetWorldPositionFromGridLocation( m_vBuildingCenterGridPos ),
				SpriteDepths.Get.InGame_FloatingTextMinDepth );
		}

		private void OnClick_Back( tk2dUIItem pItem )
		{
			// Remove overlay
			StopScriptedPresentation();

			// Revert to storage display
			DestroyUpgradeDisplay();
			// This is the reverse of OnClick_Upgrade. The upgrade-side UI and its floating texts
			// are removed before the storage display is rebuilt.
			CreateStorageDisplay();
		}

		private void OnClick_AddResource( tk2dUIItem pItem )
		{
			// Extract the data from the clicked button
			Button pButton = pItem.GetComponent<Button>();
			string strResourceCode = (pButton.ButtonInfo as Menu_Base.ButtonInfo).ButtonName;

			if ( SettingsManager.Get.HardCurrencyConfirmation == true )
			{
				// When hard-currency confirmation is on, the first tap only shows a "tap again"
				// prompt and returns. The purchase happens on the next tap.
				if ( pButton.IsFirstClick() == true )
				{
					FloatingTextPresentationManager.Get.PresentText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,
						JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(),
						JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, pButton.transform.transform.gameObject, 0 );
					return;
				}
			}

			// Get the alterante for the clicked button
			ResourceCollection pAlternateCost = m_dct_strResourceCode_pAlternateCost[strResourceCode];

			// Make sure we can afford it, and take it if we can
			if ( ResourceManager.Get.CanAffordTransaction( pAlternateCost ) == true )
			{
				ResourceManager.Get.ApplyTransaction( pAlternateCost );

				// Log event
				LogEvent_PurhasedStorageResources( pAlternateCost, strResourceCode );
			}
			else
			{
				// See if purchasing is available
				if ( FeaturesManager.Get.IsFeatureEnabled( "IAP" ) == true )
				{
					EventHandler.Get.Notify_ClickInWorld();
					// The store opens on the first resource code of the alternate cost. This
					// throws if that cost has no codes.
					RALREVAN.WB.Menu_ResourceStore.Get.Create( new List<string>( pAlternateCost.GetResourceCodes() )[0],
						"MissingResources", "StorageExpansion", false );
				}
				else
				{
					var pConfig = RALREVAN.JSONData.Get.IAP_Base;
					FloatingTextPresentationManager.Get.PresentText( pConfig.IAPDisabled_FloatTextKey,
						pConfig.IAPDisabled_NoResourceMessage.LocalizeKey(),
						pConfig.IAPDisabled_FloatTextKey, pButton.transform.transform.gameObject, 10 );
					FloatingTextPresentationManager.Get.PresentText( pConfig.IAPDisabled_ResourceDetail_FloatTextKey,
						pConfig.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
						pConfig.IAPDisabled_ResourceDetail_FloatTextKey,
						pButton.transform.transform.gameObject, 0, "hc" );
				}

				// Done
				return;
			}
			

			// Indicate we have the resource now
			ResourceCollection pResourcesNeededForUpgrade = ResourceManager.Get.GetResourcesNeededToCompleteTransaction( m_pUpgradeCost );
			// The alternate cost has just been paid, so the shortfall for this resource is
			// credited directly. This makes the row satisfy its check on the refresh below.
			ResourceManager.Get.AddResourceCount( strResourceCode, pResourcesNeededForUpgrade.GetResourceCount( strResourceCode ) );
			
			// Refresh
			m_pResourceDisplay_UpgradeCost.UpdateValues( m_pUpgradeCost, ResourceManager.Get.GetFullResourceCollection() );
			RefreshUpgradeDisplay();
		}
	}
}
