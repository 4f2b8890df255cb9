/*
 * Shows a pop-up menu for one player-market sale slot, with two actions: advertise the sale, or
 * trash it for a cost. Create builds every sprite, text and button from the JSON menu config and
 * the slot's SaleInfo, and Destroy tears them down. While the menu is showing, Update swaps the
 * paid "hurry" ad button for the free ad button once an ad becomes available, and it keeps the
 * countdown text current. Each click starts a coroutine that PlayerMarketManager tracks, and those
 * coroutines report back through PostPlaceAd or HandlePostCancelOffering, which close the menu.
 * Buttons are greyed out and lose their colliders whenever PlayerMarketManager reports a pending
 * action for this slot's index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
	public class Menu_PlayerMarket_EditSale : RALREVAN.TK2D.Menu_Base
	{
		//  Constructor
		public Menu_PlayerMarket_EditSale()
		{
			// The most recently constructed instance becomes the one that Get returns.
			s_instance = this;
		}

		//  Static initalization fix to address lack of BeforeFieldInit flag.
		static Menu_PlayerMarket_EditSale()
		{

		}

		/// <summary>
		/// Returns the last constructed instance, or null once the finalizer of that instance has
		/// run.
		/// </summary>
		public static Menu_PlayerMarket_EditSale Get
		{
			get { return s_instance; }
		}

		/// <summary>
		/// Clears the static reference only if it still points at this object, so a newer instance
		/// that has already replaced it is left in place.
		/// </summary>
		~Menu_PlayerMarket_EditSale()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		/// <summary>
		/// Local depth slots, where a lower value is closer to the camera. The explicit values give
		/// Scroller 0 to 12, Checkmark 13, ButtonWithCost 14 to 22, ButtonDecal 23, Button 24, Text
		/// 25, Text_Outline 26, Rectangle_Front to Rectangle_Back 27 to 29, and Background 30, so
		/// COUNT is 31 and LAST is 30.
		/// </summary>
		public enum LocalSpriteDepth
		{
			/// <summary>
			/// A value of -1 keeps the default one below the first real depth.
			/// </summary>
			UNSPECIFIED = -1,

			Scroller_Min = 0,
			Scroller_Max = 12,

			Checkmark,

			/// <summary>
			/// The 14 to 22 range is handed to UIButtonWithCost as its starting depth. Entries must
			/// not be inserted between Checkmark and this range, or the values will shift.
			/// </summary>
			ButtonWithCost_Min = 14,
			ButtonWithCost_Max = 22,

			/// <summary>
			/// Chained to ButtonWithCost_Max, so the entries that follow continue from 23 without
			/// explicit values.
			/// </summary>
			ButtonDecal = ButtonWithCost_Max + 1,
			Button,
			Text,
			Text_Outline,
			Rectangle_Front,
			Rectangle_Mid,
			Rectangle_Back,
			Background,

			COUNT,
			LAST = COUNT - 1
		}

		/// <summary>
		/// Translates the base menu's generic depth names into this menu's numeric layout. Any name
		/// without a case, including UNSPECIFIED, falls back to Scroller_Min, which is 0.
		/// </summary>
		public override int ResolveLocalSpriteDepth( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth )
		{
			switch( eLocalSpriteDepth )
			{
				case ( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Min ) : { return ( int ) LocalSpriteDepth.Scroller_Min; }

				case ( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max ) : { return ( int ) LocalSpriteDepth.Scroller_Max; }

				case ( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal ) : { return ( int ) LocalSpriteDepth.ButtonDecal; }

				case ( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Button ) : { return ( int ) LocalSpriteDepth.Button; }

				case ( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text ) : { return ( int ) LocalSpriteDepth.Text; }

				case ( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text_Outline ) : { return ( int ) LocalSpriteDepth.Text_Outline; }

				case ( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front ) : { return ( int ) LocalSpriteDepth.Rectangle_Front; }

				case ( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid ) : { return ( int ) LocalSpriteDepth.Rectangle_Mid; }

				case ( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back ) : { return ( int ) LocalSpriteDepth.Rectangle_Back; }

				case ( RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Background ) : { return ( int ) LocalSpriteDepth.Background; }

				default: { return ( int ) LocalSpriteDepth.Scroller_Min; }
			}
		}

		/// <summary>
		/// Builds the whole menu for the given storefront slot. Because it calls Destroy first,
		/// calling it again on an open menu rebuilds the menu instead of stacking a second set of
		/// objects. Every object created here is made while the AboveBlur render layer is pushed,
		/// and the matching pop is the last step.
		/// </summary>
		public virtual void Create( MenuEntry_Storefront_StoreSlot pStoreEntry )
		{
			//  Make sure that we are in a usable state: clear out the old state if necessary, etc.
			Destroy();

			//  Mark which TK2D render layer we are using, and push it onto the stack.
			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer( (int)RenderLayer.AboveBlur );

            // The config holds every asset name, position and text key used below, and later
            // helpers read it again, so it must be set before anything else.
            m_pConfig = JSONData.Get.Menus_WB.PlayerMarket_EditSale;

			// The slot must be stored before the texts are set, because they read its SaleInfo.
			// Update, RefreshButtonState and the click handlers also read it.
			m_pStoreEntry = pStoreEntry;

			// The base Create sets up the root objects, including PositionParent and Background.
			// Every later call parents to PositionParent or anchors to Background, so this call
			// must come first.
			Create
			(
				//  Object Name
				"Menu PlayerMarket EditSale",

				//  The depth value that the ButtonWithCost background minus 1 is (hilited slot).
				SpriteDepths.Get.Menu_PlayerMarket_EditSale_MinDepth,

				//  The depth value for the TouchInterceptor (for the world behind this Menu)
				SpriteDepths.Get.Menu_PlayerMarket_EditSale_TouchInterceptor,

				m_pConfig.MenuConfig
			);

			//  The 'Close' button.
			m_pButton_Close = RALREVAN.TK2D.TK2DFactory.Get.CreateButton
			(
				null,                                    //  Object Name override.

				m_pConfig.ButtonConfig_Close.Asset_Normal,   //  Sprite Asset Name for the normal appearance.
				m_pConfig.ButtonConfig_Close.Asset_Pressed,  //  Sprite Asset Name for the pressed appearance.
				null,
				null,
				( float )LocalSpriteDepth.Button,      //  TK2D Sprite depth (zero is the closest to the camera).
				null,
				null,
				null,
				null,
				OnClick_Close,                           //  Delegate to call when touched.
				PositionParent.transform                 //  GameObject to parent to.
			);
			// The button and its decal share the config position, and the decal adds its own
			// offset on top.
			m_pButton_Close.SetPositionXY( m_pConfig.ButtonConfig_Close.Pos.V2 );

			m_pButtonDecal_Close = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite
			(
				null,
				m_pConfig.ButtonConfig_Close.Asset_Decal,
				( float )LocalSpriteDepth.ButtonDecal,
				PositionParent.transform
			);
			m_pButtonDecal_Close.SetScaleXY( m_pConfig.ButtonConfig_Close.Asset_Decal_Scale );
			m_pButtonDecal_Close.SetPositionXY( m_pConfig.ButtonConfig_Close.Pos.V2 + m_pConfig.ButtonConfig_Close.Offset_Decal.V2 );
			// Registers the decal transform under the button's "Default" animation, which ties the
			// separate decal sprite to the button.
			m_pButton_Close.RegisterAnimation( "Default", m_pButtonDecal_Close.transform, false, false );

			//  Text on the top-left background.
			SetText
			(
				"Offering_Count",
				m_pConfig.TextConfig_OfferingCount,
				m_pConfig.TextKey_Quantity.LocalizeKey().Replace( "<QUANTITY>", m_pStoreEntry.SaleInfo.Quantity.ToString() )
			);

			//  Text on the top-right background.
			SetText
			(
				"Cost_Amount",
				m_pConfig.TextConfig_CostAmount,
				m_pStoreEntry.SaleInfo.Price.ToString()
			);

			//  Resource icon, in the middle of the background on the left.
			string sResourceCode = ResourceSpecManager.Get.GetResourceSpecFromMarketID( pStoreEntry.SaleInfo.MarketID ).UniqueResourceCode;
			// The icon asset comes from the resource spec that matches the sale's MarketID, looked
			// up under the "Edit Sale Item Icon" context.
			m_pSprite_Offering = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite
			(
				null,
				ResourceSpecManager.Get.GetAsset( sResourceCode, "Edit Sale Item Icon" ),
				( float )LocalSpriteDepth.Rectangle_Front,
				PositionParent.transform
			);
			// Sits at Rectangle_Front depth, so it draws in front of the offering background,
			// which uses Rectangle_Back.
			m_pSprite_Offering.SetPositionXY( m_pConfig.Pos_OfferingResourceIcon.V2 );

			//  Price icon, in the middle of the background on the right.
			m_pSprite_CostIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite
			(
				null,
				ResourceSpecManager.Get.GetAsset( "sc", "Edit Sale Price Icon" ),
				( float )LocalSpriteDepth.Rectangle_Front,
				PositionParent.transform
			);
			// The price icon always uses the fixed resource code "sc", whatever resource the sale
			// is priced in.
			m_pSprite_CostIcon.SetPositionXY( m_pConfig.Pos_OfferingCostIcon.V2 );

			//  - Background for the left of the top three status areas
			m_pSprite_OfferingBackground = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedSprite
			(
				null,
				m_pConfig.SpriteConfig_OfferingBackground.Asset,
				m_pConfig.SpriteConfig_OfferingBackground.Borders,
				( float )LocalSpriteDepth.Rectangle_Back,
				PositionParent.transform
			);
			// A sliced sprite is stretched to the configured size, and its borders keep their
			// configured widths.
			m_pSprite_OfferingBackground.SetDimensions( m_pConfig.SpriteConfig_OfferingBackground.Size.V2 );
			// The anchor is set before the position, so the configured position is measured from
			// that anchor.
			m_pSprite_OfferingBackground.anchor = m_pConfig.SpriteConfig_OfferingBackground.Anchor;
			m_pSprite_OfferingBackground.SetPositionXY( m_pConfig.SpriteConfig_OfferingBackground.Pos.V2 );

			//  The advertising controls, only while the sale is not yet advertised.
			if (!m_pStoreEntry.SaleInfo.Advertised)
			{
				// CreateAdDisplay shows either the free ad button or the paid hurry button. It is
				// skipped entirely for a sale that is already advertised.
				CreateAdDisplay();
			}

			//  Cost of Trash: from EconomyManager to generate ResourceCollection.
			m_pTrashCost = EconomyManager.Get.GetResourceCollection( "PlayerMarket_EditSale_Trash", null, true, false );

			//  Trash button: ButtonWithCost
			m_pButtonWithCost_Trash = new RALREVAN.TK2D.UIButtonWithCost
			(
				PositionParent,
				( int ) LocalSpriteDepth.ButtonWithCost_Min,
				m_pConfig.ButtonWithCostConfig_Trash,
				m_pTrashCost,
				"Edit Sale Trash Cost Icon",
				OnClick_Trash,
				this
			);
			// Greys the trash button out straight away if this slot already has a pending market
			// action when the menu opens.
			RefreshButtonState( m_pButtonWithCost_Trash.ButtonObject, m_pButtonWithCost_Trash.BackgroundButtonObject );

			// Matches the push at the top of Create.
			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Also runs at the start of every Create, so the menu can be rebuilt. Coroutines are
		/// stopped first, so none of them touches objects that are about to be destroyed.
		/// </summary>
		public override void Destroy()
		{
			StopAllTrackedCoroutines();

			// Removes any "IAP disabled" and "tap again to confirm" floating texts that the click
			// handlers may have left on screen.
			RALREVAN.TK2D.FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
			RALREVAN.TK2D.FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey );

			RALREVAN.TK2D.FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext );
			
			RALREVANEngine.SafeDestroy( ref m_pButtonWithCost_Trash );
			// The hurry button may exist or not, depending on ad availability. The calls here work
			// in either case.
			RALREVANEngine.SafeDestroy( ref m_pButtonWithCost_Hurry );

			//  TK2D objects...
			RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref m_pSprite_Offering );
			RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref m_pSprite_CostIcon );

			RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref m_pSprite_OfferingBackground );

			//  Ad Stuff...
			RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref m_pSprite_AdEnabled );

			// Ad objects exist only for an unadvertised sale once an ad is available.
			RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref m_pButtonDecal_Ad );
			RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref m_pButton_Ad );

			//  Remove remaining tk2d objects.
			RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref m_pButtonDecal_Close );
			RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref m_pButton_Close );

			// The same keys are also cleared from FloatingTextManager, as well as from
			// FloatingTextPresentationManager above.
			RALREVAN.TK2D.FloatingTextManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
			RALREVAN.TK2D.FloatingTextManager.Get.DestroyText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext);

			//  Clean up extra memory...
			m_pStoreEntry = null;

			// The base teardown runs last, after every child parented to PositionParent has been
			// released.
			base.Destroy();
		}

		//  Called when the Menu is open, and the user clicks the world, and the Menu's TouchInterceptor is touched.
		public override bool ShouldCloseWhenWorldClicked()
		{
			// Any tap on the world outside the menu closes it.
			return ( true );
		}

		public override void Update( float fDeltaTime )
		{
			// The base update runs first, so this menu's refresh below sees the current base
			// state.
			base.Update( fDeltaTime );

			// Nothing is refreshed while the menu is hidden, or when the slot has no SaleInfo.
			if( ( Showing ) && ( m_pStoreEntry.SaleInfo != null ) )
			{
				if( !m_pStoreEntry.SaleInfo.Advertised )
				{
					// The ad can become available while the menu is open, for example once the
					// countdown ends. The swap happens only once, because afterwards the hurry
					// button is null.
					if ( PlayerMarketManager.Get.IsAdAvailable() )
					{
						if ( m_pButtonWithCost_Hurry != null )
						{
							//  Replace the Hurry button with the ad buttons.
							RALREVANEngine.SafeDestroy( ref m_pButtonWithCost_Hurry );
							// The countdown texts belong to the hurry state and are cleared along
							// with its button.
							DestroyAdTimer();

							CreateAdEnabledSprite();
							CreateAdDescription();
							CreateAdButton();
						}
					}
					else
					{
						// Rebuilds the countdown text every frame, so the remaining time stays
						// current while no ad is available.
						RefreshAdTimer();
					}
				}

				// Runs every frame, so the buttons re-enable as soon as PlayerMarketManager clears
				// the slot's pending action.
				RefreshAllButtonStates();
			}
		}

		/// <summary>
		/// Called from outside when sale data changes. The menu closes only once the sale it shows
		/// has been marked Sold.
		/// </summary>
		public void Notify_SaleUpdate()
		{
			if( ( Showing ) && ( m_pStoreEntry != null ) && ( m_pStoreEntry.SaleInfo != null ) && ( m_pStoreEntry.SaleInfo.Sold ) )
			{
				Close();
			}
		}

		public override void OnClick_Close( tk2dUIItem pItem ) { Close(); }

		/// <summary>
		/// Picks one of two layouts. If an ad is free now, it shows the checkmark, the description
		/// and the ad button. Otherwise it shows the paid hurry button and the countdown text.
		/// </summary>
		private void CreateAdDisplay()
		{
			if( PlayerMarketManager.Get.IsAdAvailable() )
			{
				CreateAdEnabledSprite();
				CreateAdDescription();
				CreateAdButton();
			}
			else
			{
				CreateHurryAdButton();
				RefreshAdTimer();
			}
		}

		/// <summary>
		/// Shared click handler for both the ad button and the hurry button. A free ad is placed at
		/// once. A paid hurry needs a confirming second tap when HardCurrencyConfirmation is on,
		/// and then an affordability check. On success, the place-ad coroutine is started.
		/// </summary>
		private void OnClick_CreateAd( tk2dUIItem pItem )
        {
            bool bCanPlaceAd = false;
            ResourceCollection pResourceCollection = null;
            // Availability is checked again at click time, not taken from which button was
            // pressed.
            if (PlayerMarketManager.Get.IsAdAvailable())
            {
                bCanPlaceAd = true;
            }
            else
            {
                if (SettingsManager.Get.HardCurrencyConfirmation)
                {
                    // IsFirstClick is evaluated on whichever button was tapped, so the two-tap
                    // confirmation is tracked for each button.
                    RALREVAN.TK2D.Button pButtonWell = pItem.GetComponent<RALREVAN.TK2D.Button>();

                    if (pButtonWell.IsFirstClick())
                    {
                        // A temporary anchor for the floating text. It is placed through the
                        // clicked button and then moved under PositionParent. Transform.SetParent
                        // with one argument keeps the world position.
                        GameObject pGameObject = new GameObject();

                        if (pButtonWell == m_pButton_Ad)
                        {
                            pGameObject.transform.SetParent(m_pButton_Ad.transform);
                        }
                        else
                        {
                            pGameObject.transform.SetParent(m_pButtonWithCost_Hurry.ButtonObject.transform);
                        }

                        pGameObject.transform.SetPositionXY(0, 0);
                        pGameObject.transform.SetLocalDepth(0);
                        pGameObject.transform.SetParent(PositionParent.transform);

                        RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText
                        (
                            JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,                 //  _strFloatTextKey
                            JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(),   //  _strText
                            JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,                 //  _strContext
                            pGameObject,                                                      //  _pAnchorGameObject
                            0,                                                                //  _nCountDownFromSeconds
                            null,                                                             //  _strResourceCode
                            null,                                                             //  _pDelegate_OnAnimateComplete
                            null,                                                             //  _pDelegate_OnCountDownComplete
                            null,                                                             //  _pDelegate_OnFirstClickComplete
                            null,                                                             //  _pDelegate_OnDecayComplete
                            null                                                              //  _pDelegate_OnClick
                        );

                        // The first tap only shows the prompt, and the ad is placed on the second
                        // tap.
                        return;
                    }
                }

                // The hurry cost is recomputed from the remaining time at the moment of the click.
                pResourceCollection = GameUtility.GetCost_Hurry("PlayerMarket_Ad", PlayerMarketManager.Get.GetTimeUntilAdAvailable());

                if (ResourceManager.Get.CanAffordTransaction(pResourceCollection, false))
                {
                    bCanPlaceAd = true;
                }
                else
                {
                    if (FeaturesManager.Get.IsFeatureEnabled("IAP"))
                    {
                        // Opens the resource store on the first resource code in the cost
                        // collection.
                        Menu_ResourceStore.Get.Create(new List<string>(pResourceCollection.GetResourceCodes())[0], "Rush", "PlayerMarketAd");
                    }
                    else
                    {
                        // With IAP disabled, two floating texts anchored to the menu background
                        // explain the shortage. The first counts down from 10, and the second
                        // names the first missing resource code.
                        JSON_IAP_Base pJSON_IAP_Base = JSONData.Get.IAP_Base;
                        RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText
                        (
                            pJSON_IAP_Base.IAPDisabled_FloatTextKey,                                                        //  _strFloatTextKey
                            pJSON_IAP_Base.IAPDisabled_NoResourceMessage.LocalizeKey(),                                     //  _strText
                            pJSON_IAP_Base.IAPDisabled_FloatTextKey,                                                        //  _strContext
                            Background.transform.gameObject,                                                                //  _pAnchorGameObject
                            10,                                                                                             //  _nCountDownFromSeconds
                            null                                                                                            //  _strResourceCode
                        );
                        RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText
                        (
                            pJSON_IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey,                                         //  _strFloatTextKey
                            pJSON_IAP_Base.IAPDisabled_ResourceDetailMessage.LocalizeKey(),                                 //  _strText
                            pJSON_IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey,                                         //  _strContext
                            Background.transform.gameObject,                                                                //  _pAnchorGameObject
                            0,                                                                                              //  _nCountDownFromSeconds
                            new List<string>( pResourceCollection.GetResourceCodes() ) [ 0 ]                                //  _strResourceCode
                        );
                    }
                }
            }

            // pResourceCollection is still null when the ad was free, so Handle_PlaceAd gets no
            // charge in that case.
            if (bCanPlaceAd)
            {
                // The start position is the menu background position plus the hurry button's root
                // offset, which is the button's place on screen.
                Vector2 vStartPosition = m_pConfig.MenuConfig.Pos_Background.V2 + m_pConfig.ButtonWithCostConfig_HurryAd.Pos_Root.V2;
                // Unity runs a coroutine up to its first yield inside StartCoroutine, so
                // RefreshAllButtonStates right after it can already see a pending action that the
                // coroutine set before that yield.
                RALREVANEngine.Get.StartCoroutine( PlayerMarketManager.Get.TrackCoroutine( PlayerMarketManager.Get.Handle_PlaceAd( m_pStoreEntry.SaleInfo, m_pStoreEntry.Index, vStartPosition, pResourceCollection, PostPlaceAd ) ) );
                RefreshAllButtonStates();
            }
        }

		//  New SaleInfo has been patched.
		private void PostPlaceAd( PlayerMarketSaleInfo pSaleInfo, bool bSuccess )
		{
			// Callback from Handle_PlaceAd. If the storefront is no longer showing, this does
			// nothing and the menu stays as it is.
			if( Menu_PlayerMarket_Storefront.Get.Showing )
			{
				if( ( bSuccess ) && ( m_pStoreEntry != null ) )
				{
					//  Update the store entry with the new SaleInfo, and perform the ANI_UPDATE_STATUS
					m_pStoreEntry.SetSaleInfo( pSaleInfo );
					// The slot takes the patched SaleInfo before it animates, so the animation
					// shows the advertised state.
					m_pStoreEntry.AnimateForChange();
				}

				//  Close our menu...
				Close();
            }
        }

		/// <summary>
		/// The null guard keeps this from creating a second checkmark if it is called again from
		/// Update after CreateAdDisplay.
		/// </summary>
		private void CreateAdEnabledSprite()
		{
			if( m_pSprite_AdEnabled == null )
			{
				// This helper pushes and pops the render layer itself, because it can run from
				// Update, outside Create.
				RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer( (int)RenderLayer.AboveBlur );
				m_pSprite_AdEnabled = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite
				(
					null,
					m_pConfig.Asset_AdvertiseCheckmark,
					( float ) LocalSpriteDepth.Checkmark,
					PositionParent.transform
				);
				m_pSprite_AdEnabled.SetPositionXY( m_pConfig.Pos_AdvertiseCheckmark.V2 );
				RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
			}
		}

		/// <summary>
		/// The hurry price is fixed from the remaining time when the button is built. The button's
		/// state is refreshed even if the button already existed.
		/// </summary>
		private void CreateHurryAdButton()
		{
			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer( (int)RenderLayer.AboveBlur );

			//  Create Cost of Ad...
			if (m_pButtonWithCost_Hurry == null)
			{
				// Uses the same ButtonWithCost depth range as the trash button, and
				// OnClick_CreateAd as its handler.
				m_pButtonWithCost_Hurry = new RALREVAN.TK2D.UIButtonWithCost
				(
					PositionParent,
					( int ) LocalSpriteDepth.ButtonWithCost_Min,
					m_pConfig.ButtonWithCostConfig_HurryAd,
					GameUtility.GetCost_Hurry( "PlayerMarket_Ad", PlayerMarketManager.Get.GetTimeUntilAdAvailable() ),
					"Create Sale Hurry Ad Cost Icon",
					OnClick_CreateAd,
					this
				);
			}
			RefreshButtonState( m_pButtonWithCost_Hurry.ButtonObject, m_pButtonWithCost_Hurry.BackgroundButtonObject );

			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Sets the label and the countdown text under fixed names, so repeated calls from Update
		/// overwrite the same entries. The remaining time is formatted with at most two day, hour,
		/// minute or second fields and substituted for "&lt;TIME&gt;".
		/// </summary>
		private void RefreshAdTimer()
		{
			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer( (int)RenderLayer.AboveBlur );

			//  You may also choose to
			SetText
			(
				"Text_HurryAd",
				m_pConfig.TextConfig_HurryAd,
				m_pConfig.TextKey_HurryAd.LocalizeKey()
			);

			string sTimeText = Util.Text.GetTimeText( PlayerMarketManager.Get.GetTimeUntilAdAvailable(), Util.Text.TimeFormat.D_H_M_S_Max2Fields );
			SetText
			(
				"Text_AdTimer",
				m_pConfig.TextConfig_AdTimer,
				m_pConfig.TextKey_AdTimer.LocalizeKey().Replace( "<TIME>", sTimeText )
			);

			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Clears the two texts set by RefreshAdTimer, using the same names.
		/// </summary>
		private void DestroyAdTimer()
		{
			ClearText( "Text_HurryAd" );
			ClearText( "Text_AdTimer" );
		}

		/// <summary>
		/// Adds the ad description text under the name "Text_Ad", with its own render-layer push
		/// and pop, because it can run from Update.
		/// </summary>
		private void CreateAdDescription()
		{
			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer( (int)RenderLayer.AboveBlur );
			SetText
			(
				"Text_Ad",
				m_pConfig.TextConfig_Ad,
				m_pConfig.TextKey_Ad.LocalizeKey()
			);
			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Removes the text set by CreateAdDescription.
		/// </summary>
		private void DestroyAdDescription()
		{
			ClearText( "Text_Ad" );
		}

		/// <summary>
		/// Creates the ad button and its decal. Unlike the checkmark helper, it has no null guard,
		/// so callers run it only when the hurry button is being replaced or on first build.
		/// </summary>
		private void CreateAdButton()
		{
			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer( (int)RenderLayer.AboveBlur );
			//  The Ad button.
			m_pButton_Ad = RALREVAN.TK2D.TK2DFactory.Get.CreateButton
			(
				null,                                    //  Object Name override.

				m_pConfig.ButtonConfig_Ad.Asset_Normal,   //  Sprite Asset Name for the normal appearance.
				m_pConfig.ButtonConfig_Ad.Asset_Pressed,  //  Sprite Asset Name for the pressed appearance.
				null,
				null,
				( float )LocalSpriteDepth.Button,      //  TK2D Sprite depth (zero is the closest to the camera).
				null,
				null,
				null,
				null,
				OnClick_CreateAd,                        //  Delegate to call when touched.
				PositionParent.transform                 //  GameObject to parent to.
			);
			m_pButton_Ad.SetPositionXY( m_pConfig.ButtonConfig_Ad.Pos.V2 );

			//  Use the appropriate decal!
			m_pButtonDecal_Ad = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite
			(
				null,
				m_pConfig.ButtonConfig_Ad.Asset_Decal,
				( float )LocalSpriteDepth.ButtonDecal,
				PositionParent.transform
			);
			m_pButtonDecal_Ad.SetPositionXY( m_pConfig.ButtonConfig_Ad.Pos.V2 + m_pConfig.ButtonConfig_Ad.Offset_Decal.V2 );
			m_pButton_Ad.RegisterAnimation( "Default", m_pButtonDecal_Ad.transform, false, false );

			//  Refresh
			RefreshButtonState( m_pButton_Ad, null );
			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// With confirmation on, the first tap shows a "tap again" prompt. Otherwise, or on the
		/// second tap, it checks the trash cost. If the player can afford it, it disables all
		/// action buttons and cancels the sale. If not, it opens the store or shows the
		/// IAP-disabled texts.
		/// </summary>
		private void OnClick_Trash( tk2dUIItem pItem )
		{
			RALREVAN.TK2D.Button pButtonWell = pItem.GetComponent< RALREVAN.TK2D.Button >();
			if( ( SettingsManager.Get.HardCurrencyConfirmation ) && ( pButtonWell.IsFirstClick() ) )
			{
				GameObject pGameObject = new GameObject();
				// The same temporary-anchor positioning as OnClick_CreateAd, using the trash
				// button as the reference.
				pGameObject.transform.SetParent( m_pButtonWithCost_Trash.ButtonObject.transform );
				pGameObject.transform.SetPositionXY( 0, 0 );
				pGameObject.transform.SetLocalDepth( 0 );
				pGameObject.transform.SetParent( PositionParent.transform );

				RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText
				(
					JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,            //  _strFloatTextKey
					JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(),          //  _strText
					JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,            //  _strContext
					pGameObject,                                                 //  _pAnchorGameObject
					0,                                                           //  _nCountDownFromSeconds
					null,                                                        //  _strResourceCode
					null,                                                        //  _pDelegate_OnAnimateComplete
					null,                                                        //  _pDelegate_OnCountDownComplete
					null,                                                        //  _pDelegate_OnFirstClickComplete
					null,                                                        //  _pDelegate_OnDecayComplete
					null                                                         //  _pDelegate_OnClick
				);
			}
			else
			{
				//  Work with the Trash button itself, whichever item was clicked.
				pButtonWell = m_pButtonWithCost_Trash.ButtonObject;

				// The disabled look is applied immediately, before the cancel coroutine starts, so
				// a quick second tap on any action button has no collider to hit.
				if( ResourceManager.Get.CanAffordTransaction( m_pTrashCost, false ) )
				{
					pButtonWell.GetNormalSprite().SwitchToAlternateMaterial();
					pButtonWell.GetPressedSprite().SwitchToAlternateMaterial();
					pButtonWell.DisableCollider();

					if( m_pButton_Ad != null )
					{
						m_pButton_Ad.GetNormalSprite().SwitchToAlternateMaterial();
						m_pButton_Ad.GetPressedSprite().SwitchToAlternateMaterial();
						m_pButton_Ad.DisableCollider();
					}

					if( m_pButtonWithCost_Hurry != null )
					{
						m_pButtonWithCost_Hurry.ButtonObject.GetNormalSprite().SwitchToAlternateMaterial();
						m_pButtonWithCost_Hurry.ButtonObject.GetPressedSprite().SwitchToAlternateMaterial();
						m_pButtonWithCost_Hurry.ButtonObject.DisableCollider();
					}

					// The cancel coroutine takes the trash cost and reports back through
					// HandlePostCancelOffering.
					CancelOffering( m_pStoreEntry );
				}
				else
				{
					if( FeaturesManager.Get.IsFeatureEnabled( "IAP" ) )
					{
						List< string > pResources = new List< string >( m_pTrashCost.GetResourceCodes() );
						// Opens the store on the first resource code of the trash cost, with the
						// "MissingResources" and "TrashSale" context strings.
						Menu_ResourceStore.Get.Create( pResources[ 0 ], "MissingResources", "TrashSale");
					}
					else
					{
						//  Disabled IAP, give them some floating text explaining why...
						JSON_IAP_Base pGlobalIAP = JSONData.Get.IAP_Base;
						RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText
						(
							pGlobalIAP.IAPDisabled_FloatTextKey,                                    //  _strFloatTextKey
							pGlobalIAP.IAPDisabled_NoResourceMessage.LocalizeKey(),         //  _strText
							pGlobalIAP.IAPDisabled_FloatTextKey,                                    //  _strContext
							pButtonWell.transform.gameObject,                                       //  _pAnchorGameObject
							10,                                                                     //  _nCountDownFromSeconds
							null                                                                    //  _strResourceCode
						);
						// This detail text always uses the fixed resource code "hc", not a code
						// taken from m_pTrashCost.
						RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText
						(
							pGlobalIAP.IAPDisabled_ResourceDetail_FloatTextKey,                     //  _strFloatTextKey
							pGlobalIAP.IAPDisabled_ResourceDetailMessage.LocalizeKey(),     //  _strText
							pGlobalIAP.IAPDisabled_ResourceDetail_FloatTextKey,                     //  _strContext
							pButtonWell.transform.gameObject,                                       //  _pAnchorGameObject
							0,                                                                      //  _nCountDownFromSeconds
							"hc"                                                                    //  _strResourceCode
						);
					}
				}
			}
		}

		/// <summary>
		/// The start position is the menu background position plus the trash button's root offset.
		/// RefreshAllButtonStates then picks up any pending action the coroutine has already
		/// registered.
		/// </summary>
		private void CancelOffering( MenuEntry_Storefront_StoreSlot pEntry )
		{
			Vector2 vStartPosition = m_pConfig.MenuConfig.Pos_Background.V2 + m_pConfig.ButtonWithCostConfig_Trash.Pos_Root.V2;
			RALREVANEngine.Get.StartCoroutine( PlayerMarketManager.Get.TrackCoroutine( PlayerMarketManager.Get.Handle_CancelSale( pEntry, vStartPosition, m_pTrashCost, HandlePostCancelOffering) ) );
			RefreshAllButtonStates();
		}

		/// <summary>
		/// Callback from Handle_CancelSale. It acts only while the storefront menu is showing, and
		/// otherwise leaves this menu open.
		/// </summary>
		private void HandlePostCancelOffering( MenuEntry_Storefront_StoreSlot pEntry, bool bCancelSucceeded )
		{
			if( Menu_PlayerMarket_Storefront.Get.Showing )
			{
				if( bCancelSucceeded )
				{
					// A successful cancel clears the slot's SaleInfo, so Refresh redraws it as
					// empty before the change animation plays.
					pEntry.SetSaleInfo( null );
					pEntry.Refresh();
					pEntry.AnimateForChange();
				}

				Close();
			}
		}

		/// <summary>
		/// Uses PlayerMarketManager's pending action for this slot index as a lock. Any action
		/// other than NONE gives both sprites their alternate material and disables the collider.
		/// NONE restores the base material and enables input. The background button's collider
		/// follows the same rule but its sprites are left alone.
		/// </summary>
		private void RefreshButtonState( RALREVAN.TK2D.Button pButton, RALREVAN.TK2D.Button pBackgroundButton )
		{
			if( PlayerMarketManager.Get.GetPendingAction( m_pStoreEntry.Index ) != PlayerMarketManager.PlayerMarketAction.NONE )
			{
				pButton.GetNormalSprite().SwitchToAlternateMaterial();
				pButton.GetPressedSprite().SwitchToAlternateMaterial();
				pButton.DisableCollider();

				if( pBackgroundButton != null )
				{
					pBackgroundButton.DisableCollider();
				}
			}
			else
			{
				pButton.GetNormalSprite().SwitchToBaseMaterial();
				pButton.GetPressedSprite().SwitchToBaseMaterial();
				pButton.EnableCollider();

				if( pBackgroundButton != null )
				{
					pBackgroundButton.EnableCollider();
				}
			}
		}

		/// <summary>
		/// Refreshes only the buttons that currently exist. The hurry button and the ad button are
		/// never both present, because Update destroys the hurry button before creating the ad
		/// button.
		/// </summary>
		private void RefreshAllButtonStates()
		{
			if( m_pButtonWithCost_Trash != null )
			{
				RefreshButtonState( m_pButtonWithCost_Trash.ButtonObject, m_pButtonWithCost_Trash.BackgroundButtonObject );
			}
			
			if( m_pButtonWithCost_Hurry != null )
			{
				RefreshButtonState( m_pButtonWithCost_Hurry.ButtonObject, m_pButtonWithCost_Hurry.BackgroundButtonObject );
			}
			
			if( m_pButton_Ad != null )
			{
				RefreshButtonState( m_pButton_Ad, null );
			}
		}

        /// <summary>
        /// Matches the signature of HandlePostCancelOffering, which is passed to Handle_CancelSale.
        /// </summary>
        public delegate void del_PostCancelOffering( MenuEntry_Storefront_StoreSlot pEntry, bool bCancelSucceeded );

		/// <summary>
		/// Matches the signature of PostPlaceAd, which is passed to Handle_PlaceAd.
		/// </summary>
		public delegate void del_PostPlaceAd( PlayerMarketSaleInfo pSaleInfo, bool bSuccess );

		//  Properties
		private static Menu_PlayerMarket_EditSale s_instance;

		/// <summary>
		/// Loaded in Create from JSONData and read by every helper that builds or positions an
		/// object.
		/// </summary>
		private JSON_Menus_WB.JSON_PlayerMarket_EditSale m_pConfig;

		/// <summary>
		/// The storefront slot being edited. Its Index keys the pending-action lookup, and Destroy
		/// sets it to null.
		/// </summary>
		private MenuEntry_Storefront_StoreSlot m_pStoreEntry;

		private RALREVAN.TK2D.Button       m_pButton_Close;
		private tk2dSprite            m_pButtonDecal_Close;

		/// <summary>
		/// Exists only while an unadvertised sale has a free ad available.
		/// </summary>
		private RALREVAN.TK2D.Button       m_pButton_Ad;
		private tk2dSprite            m_pButtonDecal_Ad;
		private tk2dSprite            m_pSprite_AdEnabled;

		private tk2dSlicedSprite      m_pSprite_OfferingBackground;
		private tk2dSprite            m_pSprite_Offering;
		private tk2dSprite            m_pSprite_CostIcon;

		/// <summary>
		/// Exists whenever the menu is built.
		/// </summary>
		private RALREVAN.TK2D.UIButtonWithCost m_pButtonWithCost_Trash;
		/// <summary>
		/// Exists only while no ad is available for an unadvertised sale. Update destroys it once
		/// an ad becomes available.
		/// </summary>
		private RALREVAN.TK2D.UIButtonWithCost m_pButtonWithCost_Hurry;

		/// <summary>
		/// Set once in Create and shared by the trash button, the affordability check and the
		/// cancel coroutine.
		/// </summary>
		private ResourceCollection    m_pTrashCost;
	}
}
