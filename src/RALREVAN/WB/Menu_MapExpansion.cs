/*
 * Shows the purchase menu for one map expansion zone: `Create` builds the sprites, texts, buttons
 * and cost list, and sets up one purchase row per cost resource. Each row pairs a buy button with
 * a checkmark. The buy button is priced from that resource's shortfall at open time, and the
 * prices are kept by resource code for `OnClick_AddResource`. `UpdateDisplay` swaps each row
 * between checkmark and buy button, then enables or greys the Expand button according to
 * affordability. `OnClick_Expand` unlocks the zone, pays the cost, spawns the reward and closes.
 * The constructor records the newest instance in a static field that `Get` returns.
 */
using UnityEngine;

using System.Collections.Generic;

using RALREVAN.TK2D;

namespace RALREVAN.WB
{
	public class Menu_MapExpansion : RALREVAN.TK2D.Menu_Base
	{
		/// <summary>
		/// Depths are packed into contiguous, non-overlapping bands: Scroller 0–12, ResourceDetails
		/// 13–30, ResourceDisplay 31–34, ButtonWithCost 35–43. Then come single slots from Text at
		/// 44 up to Background at 51, so COUNT is 52 and LAST is 51. Inserting or widening a member
		/// shifts every later value.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = -1,
			Scroller_Min = 0,
			Scroller_Max = Scroller_Min + 12,
			
			ResourceDetails_Min = Scroller_Max + 1,
			ResourceDetails_Max = ResourceDetails_Min + 17,
			
			ResourceDisplay_Min = ResourceDetails_Max + 1,
			ResourceDisplay_Max = ResourceDisplay_Min + 3,
			
			ButtonWithCost_Min = ResourceDisplay_Max + 1,
			ButtonWithCost_Max = ButtonWithCost_Min + 8,
			
			Text = ButtonWithCost_Max + 1,
			Text_Outline = Text + 1,
			ButtonDecal = Text_Outline + 1,
			Button = ButtonDecal + 1,
			Rectangle_Front = Button + 1,
			Rectangle_Mid = Rectangle_Front + 1,
			Rectangle_Back = Rectangle_Mid + 1,
			
			Background = Rectangle_Back + 1,
			
			COUNT = Background + 1,
			
			LAST = COUNT - 1
		}
		
		/// <summary>
		/// Assigned in the constructor, so the most recently constructed menu is the one `Get`
		/// returns.
		/// </summary>
		private static Menu_MapExpansion s_instance = null;
		
		
		
		private RALREVAN.TK2D.UIResourceCostList m_pExpandCostDisplay = null;
		
		private RALREVAN.TK2D.Button m_pButton_Expand = null;
		private tk2dSprite m_pDecal_Expand = null;
		/// <summary>
		/// Filled once in `Create` from the shortfall at that moment and never recomputed, so a
		/// price stays fixed while the menu is open.
		/// </summary>
		private Dictionary< string, ResourceCollection > m_dct_strResourceCode_pAlternateCost = null;
		
		/// <summary>
		/// Both lists are indexed in step with `m_pExpandCostDisplay.ResourceCostList`, and
		/// `UpdateNeededResourceDisplay` relies on that index match.
		/// </summary>
		private List< RALREVAN.TK2D.UIButtonWithCost > m_lst_pPurchaseResources = new List< RALREVAN.TK2D.UIButtonWithCost >();
		private List< tk2dSprite > m_lst_pCheckmarks = new List< tk2dSprite >();
		
		private tk2dSlicedSprite m_pSprite_TitleBackground = null;
		private tk2dSlicedSprite m_pSprite_InnerBackground = null;
		
		private Menu_ResourceDetails m_pResourceDetails = null;
		
		
		
		private ResourceCollection m_pExpandCost = null;
		private ResourceCollection m_pExpandReward = null;
		
		/// <summary>
		/// Records the Expand button's current enabled state, so `UpdateExpandDisplay` only
		/// switches collider and materials when affordability actually changes.
		/// </summary>
		private bool m_bCanExpand = false;
		
		private int m_iZoneID = 0;
		
		/// <summary>
		/// Total absolute amount paid through alternate costs during this opening. It is reset in
		/// `Create` and reported by `LogEvent_ExpandedLand`.
		/// </summary>
		private long m_lAlternateCostSpent = 0;
		
		
		
		private JSON_Menus_WB.JSON_MapExpansion m_pConfig = null;
		
		
		
		public Menu_MapExpansion()
		{
			s_instance = this;
		}
		
		/// <summary>
		/// Translates the base menu's depth names into this menu's values. Any name without a case,
		/// including the whole ResourceDetails band, falls through to 0, which equals
		/// `Scroller_Min`.
		/// </summary>
		public override int ResolveLocalSpriteDepth( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth )
		{
			switch( eLocalSpriteDepth )
			{
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max:
				{
					return( (int)LocalSpriteDepth.Scroller_Max );
				}
				
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal:
				{
					return( (int)LocalSpriteDepth.ButtonDecal );
				}
				
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Button:
				{
					return( (int)LocalSpriteDepth.Button );
				}
				
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text:
				{
					return( (int)LocalSpriteDepth.Text );
				}
				
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text_Outline:
				{
					return( (int)LocalSpriteDepth.Text_Outline );
				}
				
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front:
				{
					return( (int)LocalSpriteDepth.Rectangle_Front );
				}
				
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid:
				{
					return( (int)LocalSpriteDepth.Rectangle_Mid );
				}
				
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back:
				{
					return( (int)LocalSpriteDepth.Rectangle_Back );
				}
				
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Background:
				{
					return( (int)LocalSpriteDepth.Background );
				}
			}
			
			return( 0 );
		}
		
		public static Menu_MapExpansion Get
		{
			get
			{
				return( s_instance );
			}
		}
		
		/// <summary>
		/// The finalizer clears the instance unless a newer menu has since replaced it.
		/// </summary>
		~Menu_MapExpansion()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		public void Create( int iZoneID )
		{
			m_iZoneID = iZoneID;
			m_bCanExpand = true;
			
			m_lAlternateCostSpent = 0;
			
			// The push here is balanced by the pop at the end of `Create`, and everything built in
			// between is made while this layer is active.
			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer( 9 );
			
			
			m_pConfig = JSONData.Get.Menus_WB.MapExpansion;
			
			
			
			// Tears down any elements from a previous opening before rebuilding. The purchase and
			// checkmark lists are emptied, so the new rows start again at index 0.
			Destroy();
			
			Create( "Menu Map Expansion",
					SpriteDepths.Get.Menu_MapExpansion_MinDepth, SpriteDepths.Get.Menu_MapExpansion_TouchInterceptor,
					m_pConfig.MenuConfig );
			
			TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pConfig_Sprite = m_pConfig.SpriteConfig_TitleBackground;
			m_pSprite_TitleBackground = TK2D.TK2DFactory.Get.CreateSlicedSprite( null, pConfig_Sprite.Asset, pConfig_Sprite.Borders, (float)LocalSpriteDepth.Rectangle_Back, PositionParent.transform );
			m_pSprite_TitleBackground.anchor = pConfig_Sprite.Anchor;
			m_pSprite_TitleBackground.SetDimensions( pConfig_Sprite.Size.V2 );
			m_pSprite_TitleBackground.SetPositionXY( pConfig_Sprite.Pos.V2 );
			m_pSprite_TitleBackground.SetColor( pConfig_Sprite.Color.ToColor() );
			
			SetText( "Text_Title", m_pConfig.TextConfig_Title, m_pConfig.TextKey_Title.LocalizeKey() );
			SetText( "Text_Description", m_pConfig.TextConfig_Description, m_pConfig.TextKey_Description.LocalizeKey() );
			
			pConfig_Sprite = m_pConfig.SpriteConfig_InnerBackground;
			m_pSprite_InnerBackground = TK2D.TK2DFactory.Get.CreateSlicedSprite( null, pConfig_Sprite.Asset, pConfig_Sprite.Borders, (float)LocalSpriteDepth.Rectangle_Back, PositionParent.transform );
			m_pSprite_InnerBackground.anchor = pConfig_Sprite.Anchor;
			m_pSprite_InnerBackground.SetDimensions( pConfig_Sprite.Size.V2 );
			m_pSprite_InnerBackground.SetPositionXY( pConfig_Sprite.Pos.V2 );
			m_pSprite_InnerBackground.SetColor( pConfig_Sprite.Color.ToColor() );
			
			
			CreateButton(	"Button_Close", m_pConfig.ButtonConfig_Close,
							OnClick_Close );
			
			m_pButton_Expand = CreateButton(	"Button_Expand", m_pConfig.ButtonConfig_Expand,
												OnClick_Expand );
			m_pDecal_Expand = GetButtonDecal( "Button_Expand" );
			
			
			
			
			// A copy of the player's current resources, which the cost list receives together with
			// `Color.red`.
			ResourceCollection pResources = new ResourceCollection( ResourceManager.Get.GetFullResourceCollection() );
			
			m_pExpandCost = WorldMapExpansionManager.Get.GetExpandCost( m_iZoneID );
			m_pExpandReward = WorldMapExpansionManager.Get.GetExpandReward( m_iZoneID );
			
			// A null result means nothing is missing; the loop below and `OnClick_AddResource`
			// both treat it that way.
			ResourceCollection pAmountMissing = ResourceManager.Get.GetResourcesNeededToCompleteTransaction( m_pExpandCost );
			
			m_pExpandCostDisplay = new RALREVAN.TK2D.UIResourceCostList( m_pExpandCost,
																	m_pConfig.ResourceGrid_Cost, (int)LocalSpriteDepth.ResourceDisplay_Min, "Expansion Cost Icon",
																	PositionParent.transform,
																	false,
																	false,
																	pResources, Color.red,
																	null,
																	OnDown_Icon );
			
			m_dct_strResourceCode_pAlternateCost = new Dictionary< string, ResourceCollection >();
			// Builds one purchase row per cost resource. Each row is offset by
			// `Spacing_PurchaseResources` times its index, so the third row (index 2) sits at the
			// root position plus twice the spacing.
			for( int iIndex = 0; iIndex < m_pExpandCostDisplay.ResourceCostList.Count; ++iIndex )
			{
				string strResourceCode = m_pExpandCostDisplay.ResourceCostList[ iIndex ].ResourceCode;
				
				ResourceCollection pShortfall = new ResourceCollection();
				long lValueMissing = 0;
				
				if( pAmountMissing != null )
				{
					lValueMissing = pAmountMissing.GetResourceCount( strResourceCode );
				}
				
				// The shortfall holds only this one resource, so its alternate cost prices just
				// that resource. A resource with nothing missing still gets a count of 0 and a
				// dictionary entry.
				pShortfall.SetResourceCount( strResourceCode, lValueMissing );
				
				ResourceCollection pAlternateCost = GameUtility.GetAlternateCost( pShortfall );
				// `Dictionary.Add` throws if the same resource code appears twice in the cost
				// list.
				m_dct_strResourceCode_pAlternateCost.Add( strResourceCode, pAlternateCost );
				
				RALREVAN.TK2D.UIButtonWithCost pAddResource = new RALREVAN.TK2D.UIButtonWithCost(	PositionParent,
																						(int)LocalSpriteDepth.ButtonWithCost_Min,
																						m_pConfig.ButtonWithCost_PurchaseResources, pAlternateCost,
																						"Expansion Add Resource Cost Icon",
																						OnClick_AddResource, this );
				pAddResource.SetPositionXY( m_pConfig.ButtonWithCost_PurchaseResources.Pos_Root.V2 + (m_pConfig.Spacing_PurchaseResources.V2 * iIndex) );
				
				// The resource code becomes the button name. The same info goes on both the
				// foreground and background button, so a click on either resolves to this row's
				// dictionary key.
				Menu_Base.ButtonInfo pButtonInfo = new Menu_Base.ButtonInfo( strResourceCode );
				pAddResource.ButtonObject.ButtonInfo = pButtonInfo;
				pAddResource.BackgroundButtonObject.ButtonInfo = pButtonInfo;
				
				m_lst_pPurchaseResources.Add( pAddResource );
				
				tk2dSprite pCheckmark = TK2D.TK2DFactory.Get.CreateSprite( null, m_pConfig.Asset_Icon_HaveResources, (int)LocalSpriteDepth.ButtonDecal, PositionParent.transform );
				pCheckmark.SetPositionXY( m_pConfig.ButtonWithCost_PurchaseResources.Pos_Background.V2 + (m_pConfig.Spacing_PurchaseResources.V2 * iIndex) );
				m_lst_pCheckmarks.Add( pCheckmark );
				
				// Sets the row's first checkmark-or-button state now that both list entries exist
				// for this index.
				UpdateNeededResourceDisplay( iIndex );
			}
			
			// Because `m_bCanExpand` was set true above, this call changes the button only when
			// the cost is currently unaffordable.
			UpdateExpandDisplay();
			
			
			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
		}
		
		public override void Destroy()
		{
			// Also closes the details popup and removes the floating texts this menu can show,
			// before the owned sprites and rows are released.
			Menu_ResourceDetails.Get.Close();
			
			TK2D.FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
			TK2D.FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey );
			
			TK2D.FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext );
			
			TK2D.MTLTK2D.SafeDestroy< tk2dSlicedSprite >( ref m_pSprite_InnerBackground );
			TK2D.MTLTK2D.SafeDestroy< tk2dSlicedSprite >( ref m_pSprite_TitleBackground );
			
			RALREVANEngine.SafeDestroy< TK2D.UIResourceCostList >( ref m_pExpandCostDisplay );
			
			RALREVANEngine.SafeDestroy< Menu_ResourceDetails >( ref m_pResourceDetails );
			
			TK2D.FloatingTextManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
			RALREVANEngine.SafeDestroyAndClear< TK2D.UIButtonWithCost >( m_lst_pPurchaseResources );
			
			TK2D.MTLTK2D.SafeDestroyAndClear< tk2dSprite >( m_lst_pCheckmarks );
			
			base.Destroy();
		}
		
		public override bool ShouldCloseWhenWorldClicked()
		{
			return( true );
		}
		
		public override void Update( float fDeltaTime )
		{
			base.Update( fDeltaTime );
		}
		
		/// <summary>
		/// Applies the shared alpha to the backgrounds, the cost list and each checkmark, then to
		/// whatever the base class manages.
		/// </summary>
		protected override void RefreshAlpha()
		{
			if( m_pSprite_TitleBackground != null )
			{
				m_pSprite_TitleBackground.SetAlpha( Alpha );
			}
			
			if( m_pExpandCostDisplay != null )
			{
				m_pExpandCostDisplay.SetAlpha( Alpha );
			}
			
			for( int iIndex = 0; iIndex < m_lst_pCheckmarks.Count; ++iIndex )
			{
				m_lst_pCheckmarks[ iIndex ].SetAlpha( Alpha );
			}
			
			if( m_pSprite_InnerBackground != null )
			{
				m_pSprite_InnerBackground.SetAlpha( Alpha );
			}
			
			base.RefreshAlpha();
		}
		
		public override void OnClick_Close( tk2dUIItem pItem )
		{
			Close();
		}
		
		protected override void OnClick_Background( tk2dUIItem pItem )
		{
			base.OnClick_Background( pItem );
			
			Menu_ResourceDetails.Get.OnClick_OtherUIItem();
		}

        /// <summary>
        /// Empty hook called after an alternate-cost purchase succeeds; a subclass can override it
        /// to record the event.
        /// </summary>
        protected virtual void LogEvent_PurchasedExpansionResource(ResourceCollection pCost, string strResource)
        {
        }

        /// <summary>
        /// Empty hook called after the zone is unlocked, with the zone id and the alternate amount
        /// spent during this opening.
        /// </summary>
        protected virtual void LogEvent_ExpandedLand(int iExpansionID, long lAlternateCostSpent)
        {
        }
		
		
		
		
		private void UpdateNeededResourceDisplay( int iIndex )
		{
			string strResource = m_pExpandCostDisplay.ResourceCostList[ iIndex ].ResourceCode;
			
			long lValue = ResourceManager.Get.GetResourceCount( strResource );
			// Cost amounts are stored negative, so negating one gives the amount needed. For
			// example, a cost of -50 with 50 held gives 50 >= 50, which counts as enough.
			bool bHasValue = ( lValue >= -m_pExpandCost.GetResourceCount( strResource ) );
			
			if( bHasValue )
			{
				m_lst_pCheckmarks[ iIndex ].Show();
				
				// The collider is disabled before hiding and enabled after showing, so a hidden
				// buy button never accepts clicks.
				m_lst_pPurchaseResources[ iIndex ].DisableCollider();
				m_lst_pPurchaseResources[ iIndex ].Hide();
			}
			else
			{
				m_lst_pCheckmarks[ iIndex ].Hide();
				
				m_lst_pPurchaseResources[ iIndex ].Show();
				m_lst_pPurchaseResources[ iIndex ].EnableCollider();
			}
		}
		
		private void UpdateExpandDisplay()
		{
			
			TK2D.MTLTK2D.Get.PushRenderLayer( 9 );
			
			// Affordability is checked against the full expansion cost, not per resource.
			if( ResourceManager.Get.CanAffordTransaction( m_pExpandCost ) )
			{
				if( m_bCanExpand == false )
				{
					m_bCanExpand = true;
					
					m_pButton_Expand.EnableCollider();
					m_pButton_Expand.GetNormalSprite().SwitchToBaseMaterial();
					m_pDecal_Expand.SwitchToBaseMaterial();
				}
			}
			else
			{
				if( m_bCanExpand == true )
				{
					m_bCanExpand = false;
					
					m_pButton_Expand.DisableCollider();
					m_pButton_Expand.GetNormalSprite().SwitchToAlternateMaterial();
					m_pDecal_Expand.SwitchToAlternateMaterial();
				}
			}
			
			TK2D.MTLTK2D.Get.PopRenderLayer();
		}
		
		private void UpdateDisplay()
		{
			//Update the missing resource display, effecting which icons are shown
			for( int iIndex = 0; iIndex < m_pExpandCostDisplay.ResourceCostList.Count; ++iIndex )
			{
				UpdateNeededResourceDisplay( iIndex );
			}
			
			//Update the Expand button, effecting which material it uses
			UpdateExpandDisplay();
		}
		
		
		
		/// <summary>
		/// No affordability check is done here; the Expand button's collider is disabled in
		/// `UpdateExpandDisplay` whenever the cost cannot be met.
		/// </summary>
		private void OnClick_Expand( tk2dUIItem pItem )
		{
			Menu_ResourceDetails.Get.OnClick_OtherUIItem();
			
			// The zone is unlocked before the cost is applied and the reward doobers are spawned,
			// and the menu closes last.
			WorldMapExpansionManager.Get.UnlockZone( m_iZoneID );
			
			//Purchase the land
			ResourceManager.Get.ApplyTransaction( m_pExpandCost );
			
			//Reward the purchase
			ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation( m_pConfig.Pos_Spawn_ExpandReward.V2, m_pExpandReward, "MapExpansionReward" );
			
			//Audio
			AudioManager.Get.PlayAudio( AudioClipContexts.Get.Expansion_Purchase );
			
			MetricsManager.Get.Notify_UnlockedExpansionZone( m_iZoneID, m_pExpandReward );
			LogEvent_ExpandedLand(m_iZoneID, m_lAlternateCostSpent);
			
			//Just close me - we got what we came for
			Close();
		}
		
		private void OnClick_AddResource( tk2dUIItem pItem )
		{
			Menu_ResourceDetails.Get.OnClick_OtherUIItem();
			
			RALREVAN.TK2D.Button pButton = pItem.GetComponent< RALREVAN.TK2D.Button >();
			string strButtonName = ( (RALREVAN.TK2D.Menu_Base.ButtonInfo)pButton.ButtonInfo ).ButtonName;
			
			// When confirmation is enabled, the first tap only shows a "tap again" text and
			// returns; the purchase goes ahead on a later tap.
			if( SettingsManager.Get.HardCurrencyConfirmation &&
				pButton.IsFirstClick() )
			{
			    TK2D.FloatingTextPresentationManager.Get.PresentText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,
																		JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(),
					                                                    JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,
					                                                    pButton.transform.gameObject );
			    return;
			}
			
			
			
			// Every row's button name was added as a key in `Create`, so this lookup finds the
			// price fixed when the menu opened.
			ResourceCollection pAlternateCost = m_dct_strResourceCode_pAlternateCost[ strButtonName ];
			
			// Nothing is missing any more, so the row is stale and nothing is bought.
			if( ResourceManager.Get.GetResourcesNeededToCompleteTransaction( m_pExpandCost ) == null )
			{
				UpdateDisplay();
				return;
			}
			
			if( ResourceManager.Get.CanAffordTransaction( pAlternateCost ) )
			{
				ResourceManager.Get.ApplyTransaction( pAlternateCost );
				
				//Track Tremor
				m_lAlternateCostSpent += System.Math.Abs( pAlternateCost.GetResourceCountOfOnlyResource() );
				
				LogEvent_PurchasedExpansionResource(pAlternateCost, strButtonName);
			}
			else
			{
				// If the player cannot pay the alternate cost, the menu closes and opens the store
				// on the first resource code of that cost. When the IAP feature is off, two
				// floating texts are shown on the button instead and the menu stays open.
				if( FeaturesManager.Get.IsFeatureEnabled( "IAP" ) )
				{
					Close();
					
					string strResource = new List< string >( pAlternateCost.GetResourceCodes() )[ 0 ];
					Menu_ResourceStore.Get.Create( strResource, "MissingResources", "MapExpansion" );
				}
				else
				{
					JSON_IAP_Base pConfig = JSONData.Get.IAP_Base;
					TK2D.FloatingTextPresentationManager.Get.PresentText(	pConfig.IAPDisabled_FloatTextKey, pConfig.IAPDisabled_NoResourceMessage.LocalizeKey(),
																			pConfig.IAPDisabled_FloatTextKey,
																			pButton.transform.gameObject, 10 );
					TK2D.FloatingTextPresentationManager.Get.PresentText(	pConfig.IAPDisabled_ResourceDetail_FloatTextKey, pConfig.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
																			pConfig.IAPDisabled_ResourceDetail_FloatTextKey,
																			pButton.transform.gameObject, 0, "hc" );
				}
				
				return;
			}
			
			//Transaction has been applied, now we take credit for what is being given
			ResourceCollection pMissingResources = ResourceManager.Get.GetResourcesNeededToCompleteTransaction( m_pExpandCost );
			ResourceManager.Get.AddResourceCount( strButtonName, pMissingResources.GetResourceCount( strButtonName ) );
			
			//Totally have that value
			TK2D.MTLTK2D.Get.PushRenderLayer( 9 );
			// Refreshes the cost list's values against the new totals under the same render layer
			// used when it was built.
			m_pExpandCostDisplay.UpdateValues( m_pExpandCost, ResourceManager.Get.GetFullResourceCollection() );
			TK2D.MTLTK2D.Get.PopRenderLayer();
			
			
			//Update the display
			UpdateDisplay();
		}
		
		/// <summary>
		/// Pressing a cost icon opens the details popup at the start of the ResourceDetails band,
		/// 13, above the Scroller band's 0–12.
		/// </summary>
		private void OnDown_Icon( tk2dUIItem pItem )
		{
			Menu_ResourceDetails.Get.Create( pItem.transform, (int)LocalSpriteDepth.ResourceDetails_Min,
												TK2D.UIResourceCost.GetButtonInfo( pItem ), Menu_ResourceDetails.Appearance.SimpleWithCount,
												null );
		}
	}
}
