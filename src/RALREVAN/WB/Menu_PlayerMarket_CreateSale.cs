/*
 * Runs the player-market screen where the player picks an owned resource, sets a quantity and a
 * price, and posts it to the selected storefront slot, with an optional advert. Create builds
 * tabs, needle gauge, sprites and ad controls, then calls ChooseResource(null) to reset the
 * values. The plus and minus buttons and Update's hold-to-repeat loop feed AdjustCurrentValue,
 * which clamps through GetMinValue and GetMaxValue and redraws through RefreshValueDisplay.
 * Quantity, price and button state live in dictionaries keyed by PlusMinusContext. Closing is
 * deferred: callbacks set m_bShouldCloseMenu, and Update calls Close at the end of a frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RALREVAN.Util;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
	public class Menu_PlayerMarket_CreateSale : Menu_Base
    {
        #region Constructor/Defaults

        /// <summary>
        /// Points at the most recently constructed menu and is read through Get; the finalizer
        /// clears it only if it still points at the object being collected.
        /// </summary>
        private static Menu_PlayerMarket_CreateSale s_instance;

        private JSON_Menus_WB.JSON_PlayerMarket_CreateSale m_pConfig;
        /// <summary>
        /// Resource codes for the current inventory tab, in the order the scrollable menu shows
        /// them, so an entry index from OnClick_Resource or CreateEntry indexes this list directly;
        /// ShowResourcesForInventoryID replaces it on each tab change.
        /// </summary>
        private List<string> m_lst_strResourceCodes;
        private NeedleGuage m_pNeedleGuage;
        private UIButtonWithCost m_pUIButtonWithCost_Hurry;
        private tk2dSlicedSprite m_pSprite_NeedleGuageBackground;
        private tk2dSlicedSprite m_pSprite_ScrollerBackground;
        private tk2dSprite m_pSprite_AdEnabled;
        private tk2dSlicedSprite m_pSprite_DetailsBox;
        private tk2dSprite m_pSprite_SelectedResource;
        private tk2dSprite m_pSprite_PriceIcon;
        private int m_iCurrentInventoryID;
        /// <summary>
        /// Null means nothing is chosen; ChooseResource then resets both values to 1, and
        /// RefreshValueDisplay and RefreshCreateSaleButton grey out the plus, minus and create-sale
        /// buttons.
        /// </summary>
        private string m_strCurrentlySelectedResourceCode;
        /// <summary>
        /// Set once the advert wait has been paid off with OnClick_HurryAd, and passed as the paid
        /// flag when the sale is submitted; only Create resets it.
        /// </summary>
        private bool m_bPurchasedAd;
        /// <summary>
        /// Callbacks raise this instead of closing at once, so Close runs at the end of Update
        /// after the rest of the frame's work.
        /// </summary>
        private bool m_bShouldCloseMenu;
        /// <summary>
        /// Maps each inventory ID parsed from the config tab keys to its tab button, so
        /// OnClick_InventoryTab can restack the old and new tabs.
        /// </summary>
        private Dictionary<int, RALREVAN.TK2D.Button> m_dct_iInventoryID_to_pButton = new Dictionary<int, RALREVAN.TK2D.Button>(ValueComparers.s_IntCompare);
        private Dictionary<PlusMinusContext, RALREVAN.TK2D.Button> m_dct_eContext_to_pButton_Plus = new Dictionary<PlusMinusContext, RALREVAN.TK2D.Button>();
        private Dictionary<PlusMinusContext, RALREVAN.TK2D.Button> m_dct_eContext_to_pButton_Minus = new Dictionary<PlusMinusContext, RALREVAN.TK2D.Button>();
        private Dictionary<PlusMinusContext, tk2dSlicedSprite> m_dct_eContext_to_pBackground = new Dictionary<PlusMinusContext, tk2dSlicedSprite>();
        /// <summary>
        /// Current quantity and price, kept as long so the scaling in AdjustCurrentValue and the
        /// clamps can go past int range; OnClick_CreateSale casts them to uint when submitting.
        /// </summary>
        private Dictionary<PlusMinusContext, long> m_dct_eContext_to_iCurrentValue = new Dictionary<PlusMinusContext, long>();
        /// <summary>
        /// Hold state for the Quantity and Price buttons only; Update reads both entries every
        /// frame, so Create must fill them before Update runs.
        /// </summary>
        private Dictionary<PlusMinusContext, PlusMinusButtonState> m_dct_ePlusMinusContext_to_pButtonState = new Dictionary<PlusMinusContext, PlusMinusButtonState>();

        public Menu_PlayerMarket_CreateSale()
            : base()
        {
            s_instance = this;
        }

        /// <summary>
        /// Depth slots for this menu's sprites, from the scroller range at 0 up to deselected tabs
        /// at 36; COUNT is one past the largest value.
        /// </summary>
        public enum LocalSpriteDepth
        {
			UNSPECIFIED = -1,
			
            Scroller_Min = 0,
            Scroller_Max = 12,

            NeedleGuage_Min = 13,
            NeedleGuage_Max = 17,

            ButtonWithCost_Min = 18,
            ButtonWithCost_Max = 26,

            Checkmark = 27,

            ButtonDecal = 28,

			Button = 29,

			Text = 30,
			Text_Outline = 31,

			Rectangle_Front = 32,
			Rectangle_Mid = 33,
			Rectangle_Back = 34,

			Background = 35,
			
			Tab_Deselected = 36,

			COUNT = 37,
			LAST = Tab_Deselected
        }

        private enum PlusMinusContext
        {
            NONE = 0,
            Quantity = 1,
            Price = 2
        }

        /// <summary>
        /// Tracks one held plus or minus button: Direction is +1, -1 or 0 when released,
        /// DurationHeld counts time since the press, and TimeSincePreviousAdjust builds up toward
        /// the next repeated step.
        /// </summary>
        private class PlusMinusButtonState
        {
            public int Direction;
            public float DurationHeld;
            public float TimeSincePreviousAdjust;
            public bool AppliedChange;
        }

        /// <summary>
        /// Translates the base menu's shared depth names into this menu's slots; any name not
        /// listed, including Scroller_Min, falls through the default case to 0.
        /// </summary>
        public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                default:
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Min:
                    return 0;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max:
                    return (int)Menu_PlayerMarket_CreateSale.LocalSpriteDepth.Scroller_Max;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal:
                    return (int)Menu_PlayerMarket_CreateSale.LocalSpriteDepth.ButtonDecal;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Button:
                    return (int)Menu_PlayerMarket_CreateSale.LocalSpriteDepth.Button;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text:
                    return (int)Menu_PlayerMarket_CreateSale.LocalSpriteDepth.Text;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text_Outline:
                    return (int)Menu_PlayerMarket_CreateSale.LocalSpriteDepth.Text_Outline;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front:
                    return (int)Menu_PlayerMarket_CreateSale.LocalSpriteDepth.Rectangle_Front;

				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid:
					return (int)Menu_PlayerMarket_CreateSale.LocalSpriteDepth.Rectangle_Mid;

				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back:
					return (int)Menu_PlayerMarket_CreateSale.LocalSpriteDepth.Rectangle_Back;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Background:
                    return (int)Menu_PlayerMarket_CreateSale.LocalSpriteDepth.Background;
            }
        }

		public static Menu_PlayerMarket_CreateSale Get
        {
            get
            {
                return s_instance;
            }
        }
        /// <summary>
        /// The finalizer clears the static instance when this object is collected, but not
        /// if a newer instance has since replaced it.
        /// </summary>
        ~Menu_PlayerMarket_CreateSale()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion

        #region Create/Destroy/Update
        /// <summary>
        /// Destroy runs first so a second Create rebuilds from an empty state instead of stacking a
        /// second set of sprites and buttons. The render layer pushed here is popped at the end,
        /// and helpers called later from callbacks push the same layer themselves.
        /// </summary>
        public virtual void Create()
        {
            Destroy();
			
			m_bPurchasedAd = false;

			MTLTK2D.Get.PushRenderLayer(9);
			
            m_pConfig = JSONData.Get.Menus_WB.PlayerMarket_CreateSale;

            Create("Menu PlayerMarket CreateSale",
                   SpriteDepths.Get.Menu_PlayerMarket_CreateSale_MinDepth,
                   SpriteDepths.Get.Menu_PlayerMarket_CreateSale_TouchInterceptor,
                   m_pConfig.MenuConfig);

			int iDefaultVisibleInventoryID = -1;
			
			m_strCurrentlySelectedResourceCode = null;

			// These must exist before the first Update, which indexes the dictionary for both
			// contexts without checking.
			m_dct_ePlusMinusContext_to_pButtonState[PlusMinusContext.Quantity] = new PlusMinusButtonState();
			m_dct_ePlusMinusContext_to_pButtonState[PlusMinusContext.Price] = new PlusMinusButtonState();

			List<RALREVAN.TK2D.Button> lst_Buttons = new List<RALREVAN.TK2D.Button>();

			// Each config key is parsed as an integer inventory ID. A key that is not numeric
			// makes Int32.Parse throw, and two keys that parse to the same ID make Dictionary.Add
			// throw.
			foreach(var pair in m_pConfig.InventoryTabs)
			{
				RALREVAN.TK2D.Button _pButton = CreateButton("Button_Tab_" + pair.Key,
				                                        pair.Value,
				                                        OnClick_InventoryTab);

				int iInventoryID = Int32.Parse(pair.Key);
				_pButton.ButtonInfo = iInventoryID;

				m_dct_iInventoryID_to_pButton.Add(iInventoryID, _pButton);

				lst_Buttons.Add(_pButton);

				// The first tab keeps its normal depth and becomes the default; every later tab is
				// pushed to Tab_Deselected.
				if(iDefaultVisibleInventoryID == -1) //get the first id
				{
					iDefaultVisibleInventoryID = iInventoryID;
				}
				else
				{
					_pButton.SetLocalDepth((int)LocalSpriteDepth.Tab_Deselected);
				}
			}

			// The gauge is created before ShowResourcesForInventoryID because that call reaches
			// RefreshStorage, which sets the gauge's progress.
			m_pNeedleGuage = new NeedleGuage(PositionParent,
			                                 m_pConfig.NeedleGuageConfig,
			                                 0.0f,
			                                 (int)LocalSpriteDepth.NeedleGuage_Min);
			
			RALREVAN.TK2D.Button.MakeRadioButtons(lst_Buttons);
			// Indexes the first tab, so a config with no inventory tabs throws here.
			lst_Buttons[0].SetRadioToggleStateToPressed();

			m_iCurrentInventoryID = iDefaultVisibleInventoryID;
			ShowResourcesForInventoryID(iDefaultVisibleInventoryID);

			// Besides clearing the selection, this first call creates the quantity and price
			// backgrounds, the plus and minus buttons and the create-sale button, since
			// RefreshValueDisplay and RefreshCreateSaleButton build them lazily.
			ChooseResource(null);

			//Create Buttons
			CreateButton("Button_Close",
			             m_pConfig.ButtonConfig_Close,
			             OnClick_Close);

			//Create Sprites
			m_pSprite_NeedleGuageBackground = TK2DFactory.Get.CreateSlicedSprite(null,
			                                                                     m_pConfig.SpriteConfig_NeedleGuageBackground.Asset,
			                                                                     m_pConfig.SpriteConfig_NeedleGuageBackground.Borders,
			                                                                     (int) LocalSpriteDepth.Rectangle_Front,
			                                                                     PositionParent.transform);
			m_pSprite_NeedleGuageBackground.SetDimensions(m_pConfig.SpriteConfig_NeedleGuageBackground.Size.V2);
			m_pSprite_NeedleGuageBackground.anchor = m_pConfig.SpriteConfig_NeedleGuageBackground.Anchor;
			m_pSprite_NeedleGuageBackground.SetPositionXY(m_pConfig.SpriteConfig_NeedleGuageBackground.Pos.V2);
			
			m_pSprite_DetailsBox = TK2DFactory.Get.CreateSlicedSprite(null,
			                                                          m_pConfig.SpriteConfig_SelectedBackground.Asset,
			                                                          m_pConfig.SpriteConfig_SelectedBackground.Borders,
			                                                          (int) LocalSpriteDepth.Rectangle_Back,
			                                                          PositionParent.transform);
			m_pSprite_DetailsBox.SetDimensions(m_pConfig.SpriteConfig_SelectedBackground.Size.V2);
			m_pSprite_DetailsBox.anchor = m_pConfig.SpriteConfig_SelectedBackground.Anchor;
			m_pSprite_DetailsBox.SetPositionXY(m_pConfig.SpriteConfig_SelectedBackground.Pos.V2);

			//Create Stuffs
			m_pSprite_PriceIcon = TK2DFactory.Get.CreateSprite(null,
			                                                   ResourceSpecManager.Get.GetAsset("sc", "Create Sale Price Icon"),
			                                                   (int) LocalSpriteDepth.Rectangle_Front,
			                                                   PositionParent.transform);
			m_pSprite_PriceIcon.SetPositionXY(m_pConfig.Pos_PriceIcon.V2);

			SetText("Text_PriceTitle",
			        m_pConfig.TextConfig_SellTitle,
			        "Set Price:");


			m_pSprite_ScrollerBackground = TK2DFactory.Get.CreateSlicedSprite(null,
			                                                                  m_pConfig.SpriteConfig_ScrollableBackground.Asset,
			                                                                  m_pConfig.SpriteConfig_ScrollableBackground.Borders,
			                                                                  (int) LocalSpriteDepth.Rectangle_Back,
			                                                                  PositionParent.transform);
			m_pSprite_ScrollerBackground.SetDimensions(m_pConfig.SpriteConfig_ScrollableBackground.Size.V2);
			m_pSprite_ScrollerBackground.anchor = m_pConfig.SpriteConfig_ScrollableBackground.Anchor;
			m_pSprite_ScrollerBackground.SetPositionXY(m_pConfig.SpriteConfig_ScrollableBackground.Pos.V2);
			
			// If an advert can be placed now, the toggle button is shown with its checkmark
			// already on; otherwise the hurry button and countdown appear, and Update swaps them
			// once the ad becomes available.
			if(PlayerMarketManager.Get.IsAdAvailable())
			{
				CreateToggleAdButton();
				CreateAdEnabledSprite();
				CreateAdDescription();
			}
			else
			{
				CreateHurryAdButton();
				RefreshAdTimer();
			}
			
			MTLTK2D.Get.PopRenderLayer();
			
			ActionTracker.Get.TrackAction("OpenedPlayerMarketCreateSaleMenu", 1);
        }

        /// <summary>
        /// Stops tracked coroutines and removes floating texts before freeing sprites. Field
        /// references are nulled through SafeDestroy, and the context dictionaries are cleared so
        /// the lazy creation in RefreshValueDisplay starts fresh after the next Create.
        /// </summary>
        public override void Destroy()
        {
			StopAllTrackedCoroutines();

			FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
			FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);
			FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext);
			
			MTLTK2D.SafeDestroy(ref m_pSprite_NeedleGuageBackground);
			RALREVANEngine.SafeDestroy(ref m_pNeedleGuage);
            MTLTK2D.SafeDestroy(ref m_pSprite_SelectedResource);
            MTLTK2D.SafeDestroy(ref m_pSprite_DetailsBox);
            MTLTK2D.SafeDestroy(ref m_pSprite_AdEnabled);
			RALREVANEngine.SafeDestroy(ref m_pUIButtonWithCost_Hurry);

			MTLTK2D.SafeDestroyAndClear(m_dct_eContext_to_pBackground);

			MTLTK2D.SafeDestroy(ref m_pSprite_PriceIcon);

			MTLTK2D.SafeDestroy(ref m_pSprite_ScrollerBackground);

			m_dct_ePlusMinusContext_to_pButtonState.Clear();

			m_strCurrentlySelectedResourceCode = null;

			m_dct_eContext_to_pButton_Plus.Clear();
			m_dct_eContext_to_pButton_Minus.Clear();

			m_dct_iInventoryID_to_pButton.Clear();

            FloatingTextManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
            
            base.Destroy();
        }
        public override bool ShouldCloseWhenWorldClicked()
        {
            return true;
        }
        public override void Update(float fDeltaTime)
        {
			base.Update(fDeltaTime);

            // Hold-to-repeat: after the press, nothing repeats until DurationHeld reaches
            // PlusMinusInitialHoldDelay. From then on, each time TimeSincePreviousAdjust reaches
            // PlusMinusAdjustStepDelay, one step is applied, sized by the config from the hold
            // duration. If the step delay were 0.1 and frames were 0.06 apart, the accumulator
            // would go 0.06, 0.12 (step, leaves 0.02), 0.08, 0.14 (step, leaves 0.04). Subtracting
            // the delay instead of zeroing keeps the long-run rate steady.
            if(Showing)
            {
                foreach (PlusMinusContext eContext in Enum.GetValues(typeof(PlusMinusContext)))
                {
					if(eContext == PlusMinusContext.NONE)
						continue;

					PlusMinusButtonState pState = m_dct_ePlusMinusContext_to_pButtonState[eContext];
					
                    if (pState.Direction != 0)
                    {
                        pState.DurationHeld += fDeltaTime;

                        if (pState.DurationHeld >= m_pConfig.PlusMinusInitialHoldDelay)
                        {
                            pState.TimeSincePreviousAdjust += fDeltaTime;

							if(pState.TimeSincePreviousAdjust >= m_pConfig.PlusMinusAdjustStepDelay)
							{
								int iAdjustment = m_pConfig.GetAdjustAmountFromHoldDuration(pState.DurationHeld);
								AdjustCurrentValue(eContext, iAdjustment * pState.Direction);

								pState.AppliedChange = true;

								pState.TimeSincePreviousAdjust -= m_pConfig.PlusMinusAdjustStepDelay;
							}
                        }
                    }
                }

				// A live hurry button while an ad is available means availability just arrived, so
				// the hurry UI is swapped for the toggle, checkmark and description once.
				// Otherwise the countdown text is rebuilt every frame.
				if(PlayerMarketManager.Get.IsAdAvailable())
				{
					//We turned on ad this frame, so kill hurry button
					if(m_pUIButtonWithCost_Hurry != null)
					{
						RALREVANEngine.SafeDestroy(ref m_pUIButtonWithCost_Hurry);
						
						DestroyAdTimer();
						
						CreateToggleAdButton();
						CreateAdEnabledSprite();
						CreateAdDescription();
					}
				}
				else
				{
					RefreshAdTimer();
				}

				// Re-evaluated every frame because a pending storefront action for the selected
				// slot can start or finish while this menu is open.
				RefreshCreateSaleButton();
            }

			// Checked even when the menu is not showing, so a close requested by a callback is
			// never dropped.
			if(m_bShouldCloseMenu)
			{
				m_bShouldCloseMenu = false;
				Close();
			}
        }

        /// <summary>
        /// Applies the menu's Alpha to each sprite and widget held in this class's own fields that
        /// currently exists, plus every quantity and price background, before the base call.
        /// </summary>
        protected override void RefreshAlpha()
        {
			if(m_pNeedleGuage != null)
				m_pNeedleGuage.SetAlpha(Alpha);

			if(m_pSprite_NeedleGuageBackground != null)
				m_pSprite_NeedleGuageBackground.SetAlpha(Alpha);

            if (m_pSprite_SelectedResource != null)
                m_pSprite_SelectedResource.SetAlpha(Alpha);

            if (m_pSprite_DetailsBox != null)
                m_pSprite_DetailsBox.SetAlpha(Alpha);

            if (m_pSprite_AdEnabled != null)
                m_pSprite_AdEnabled.SetAlpha(Alpha);

            if (m_pUIButtonWithCost_Hurry != null)
                m_pUIButtonWithCost_Hurry.SetAlpha(Alpha);

			foreach(var pair in m_dct_eContext_to_pBackground)
                pair.Value.SetAlpha(Alpha);

			if(m_pSprite_PriceIcon != null)
				m_pSprite_PriceIcon.SetAlpha(Alpha);

			if(m_pSprite_ScrollerBackground != null)
				m_pSprite_ScrollerBackground.SetAlpha(Alpha);

			base.RefreshAlpha();
        }
		
		/// <summary>
		/// Empty here; as a protected virtual method it can be overridden to record the hurry
		/// purchase with its cost and the selected resource code.
		/// </summary>
		protected virtual void LogEvent_AdPurchased(ResourceCollection pCost, string strResourceGivenAd)
		{
		}

        #region Callbacks
        /// <summary>
        /// The create button's collider is turned off first so repeated taps in the same frames
        /// cannot send a second request before the deferred close.
        /// </summary>
        private void OnClick_CreateSale(tk2dUIItem pItem)
        {
			Button _pCreateButton = GetButton("Button_CreateSale");
			if(_pCreateButton != null)
				_pCreateButton.DisableCollider();
			
			// The ad flag is read from whether the checkmark sprite exists. When it does, the
			// advert is used up: the toggle and checkmark are removed and the hurry button and
			// countdown return.
			bool bAd = m_pSprite_AdEnabled != null;
            //if ad is checked
            if (bAd)
			{
				//remove from screen
                DestroyButton("Button_Ad");
                MTLTK2D.SafeDestroy(ref m_pSprite_AdEnabled);

                CreateHurryAdButton();

				RefreshAdTimer();
				DestroyAdDescription();
			}
			
			//Close actual menu after send request. This helps us avoid weird stuff like
			//trying to apply multiple market actions to item in storefront
			m_bShouldCloseMenu = true;

            AudioManager.Get.PlayAudio(AudioClipContexts.Get.PlayerMarket_PostedItem);

            //request backend create our sale
            string strResourceCode = m_strCurrentlySelectedResourceCode;
            // Values are read into locals before starting the coroutine, so the request carries
            // what was on screen at the moment of the click.
            int position = Menu_PlayerMarket_Storefront.Get.GetSelectedSlotIndex();
            uint quantity = (uint) m_dct_eContext_to_iCurrentValue[PlusMinusContext.Quantity];
            uint price = (uint) m_dct_eContext_to_iCurrentValue[PlusMinusContext.Price];
            
			bool bPaid = m_bPurchasedAd;
			
			// The price bounds are computed from the current resource and quantity and sent along
			// with the price itself.
			long lMinValue = GetMinValue(PlusMinusContext.Price);
			long lMaxValue = GetMaxValue(PlusMinusContext.Price);

			RALREVANEngine.Get.StartCoroutine(PlayerMarketManager.Get.TrackCoroutine(PlayerMarketManager.Get.Handle_CreateSale(strResourceCode,
			                                                                                                              position,
			                                                                                                              quantity,
			                                                                                                              price,
			                                                                                                              bAd,
			                                                                                                              bPaid,
			                                                                                                              lMinValue,
			                                                                                                              lMaxValue),
			                                                                                     string.Empty));
			
			// Runs right after the coroutine is started, without waiting for it to finish.
			Menu_PlayerMarket_Storefront.Get.Notify_SaleCreated(position);
        }
        private void OnClick_Close(tk2dUIItem pItem)
        {
			m_bShouldCloseMenu = true;
        }
        private void OnClick_InventoryTab(tk2dUIItem pItem)
        {
            // ButtonInfo was set to the integer inventory ID in Create. Tapping the tab already
            // shown does nothing, so the selection is not reset.
            int iNewInventoryID = (int)pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo;

            if (m_iCurrentInventoryID != iNewInventoryID)
            {
				// The old tab drops to Tab_Deselected depth and the new one takes the normal
				// Button depth, then the resource list and selection are rebuilt for the new
				// inventory.
				m_dct_iInventoryID_to_pButton [m_iCurrentInventoryID].SetLocalDepth ((int)LocalSpriteDepth.Tab_Deselected);

                m_iCurrentInventoryID = iNewInventoryID;
                
				m_dct_iInventoryID_to_pButton [m_iCurrentInventoryID].SetLocalDepth ((int)LocalSpriteDepth.Button);
                ShowResourcesForInventoryID(iNewInventoryID);
				ChooseResource(null);
            }
        }

        private void OnClick_Resource(int iEntryIndex)
        {
			ChooseResource(m_lst_strResourceCodes[iEntryIndex]);
        }

        /// <summary>
        /// A press applies one step right away if the value is below its maximum, then arms the
        /// hold state that Update uses to repeat. The context comes from ButtonInfo, which
        /// RefreshValueDisplay reassigns on every refresh.
        /// </summary>
        private void OnDown_Plus(tk2dUIItem pItem)
        {
			PlusMinusContext ePlusMinusContext = (PlusMinusContext)pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo;

			if(m_dct_eContext_to_iCurrentValue[ePlusMinusContext] < GetMaxValue(ePlusMinusContext))
				AdjustCurrentValue(ePlusMinusContext, 1);

			m_dct_ePlusMinusContext_to_pButtonState[ePlusMinusContext].Direction = 1;
			m_dct_ePlusMinusContext_to_pButtonState[ePlusMinusContext].DurationHeld = 0.0f;
			m_dct_ePlusMinusContext_to_pButtonState[ePlusMinusContext].TimeSincePreviousAdjust = 0.0f;
			m_dct_ePlusMinusContext_to_pButtonState[ePlusMinusContext].AppliedChange = false;
        }
        private void OnUp_Plus(tk2dUIItem pItem)
        {
			PlusMinusContext ePlusMinusContext = (PlusMinusContext)pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo;

			m_dct_ePlusMinusContext_to_pButtonState[ePlusMinusContext].Direction = 0;
        }
        /// <summary>
        /// Mirror of OnDown_Plus: one immediate step down if above the minimum, then Direction -1
        /// for repeats. The timers are zeroed so the initial hold delay starts again on each press.
        /// </summary>
        private void OnDown_Minus(tk2dUIItem pItem)
        {
			PlusMinusContext ePlusMinusContext = (PlusMinusContext)pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo;
			
			if(m_dct_eContext_to_iCurrentValue[ePlusMinusContext] > GetMinValue(ePlusMinusContext))
				AdjustCurrentValue(ePlusMinusContext, -1);

            m_dct_ePlusMinusContext_to_pButtonState[ePlusMinusContext].Direction = -1;
			m_dct_ePlusMinusContext_to_pButtonState[ePlusMinusContext].DurationHeld = 0.0f;
			m_dct_ePlusMinusContext_to_pButtonState[ePlusMinusContext].TimeSincePreviousAdjust = 0.0f;
			m_dct_ePlusMinusContext_to_pButtonState[ePlusMinusContext].AppliedChange = false;
        }
        private void OnUp_Minus(tk2dUIItem pItem)
        {
			PlusMinusContext ePlusMinusContext = (PlusMinusContext)pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo;
			
            m_dct_ePlusMinusContext_to_pButtonState[ePlusMinusContext].Direction = 0;
        }

        /// <summary>
        /// The checkmark sprite is the ad-enabled state itself; toggling creates or destroys it,
        /// and OnClick_CreateSale reads it back.
        /// </summary>
        private void OnClick_ToggleAd(tk2dUIItem pItem)
        {
            if (m_pSprite_AdEnabled == null)
            {
				CreateAdEnabledSprite();
            }
            else
            {
                MTLTK2D.SafeDestroy(ref m_pSprite_AdEnabled);
            }
        }

        /// <summary>
        /// The cost is computed from the time left until an ad is available. With hard-currency
        /// confirmation on, the first tap only shows a "tap again" prompt and the second tap goes
        /// on.
        /// </summary>
        private void OnClick_HurryAd(tk2dUIItem pItem)
        {
            ResourceCollection pCost = GameUtility.GetCost_Hurry("PlayerMarket_Ad", PlayerMarketManager.Get.GetTimeUntilAdAvailable());

            RALREVAN.TK2D.Button _pHurryButton = pItem.GetComponent<RALREVAN.TK2D.Button>();
            if(SettingsManager.Get.HardCurrencyConfirmation &&
               _pHurryButton.IsFirstClick())
            {
                FloatingTextPresentationManager.Get.PresentText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,
                                                                JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(),
                                                                JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,
                                                                _pHurryButton.transform.gameObject,
                                                                0);
            }
            else
            {
                FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext);

                // When affordable, the cost is applied, the hurry UI is swapped for the ad toggle
                // with the checkmark on, the manager is told of the hurry, a spend animation
                // starts from the hurry button's position, and m_bPurchasedAd is set for the later
                // sale request.
                if (ResourceManager.Get.CanAffordTransaction(pCost, false))
                {
                    ResourceManager.Get.ApplyTransaction(pCost, false);

                    RALREVANEngine.SafeDestroy(ref m_pUIButtonWithCost_Hurry);
					
                    CreateToggleAdButton();
                    CreateAdEnabledSprite();
					
                    DestroyAdTimer();

                    CreateAdDescription();

                    PlayerMarketManager.Get.Notify_AdHurried();

					//flyin
					DooberTransactionManager.DooberTransactionCreationSpec pSpec = new DooberTransactionManager.DooberTransactionCreationSpec(pCost,
					                                                                                                                          m_pConfig.MenuConfig.Pos_Background.V2 + m_pConfig.ButtonWithCostConfig_Hurry.Pos_Root.V2,
					                                                                                                                          0.3f,
					                                                                                                                          "Upgrade Doober End",
					                                                                                                                          "Upgrade Doober Shadow",
					                                                                                                                          "SpentHC_Screen",
					                                                                                                                          DooberTransaction.DooberPositionType.Screen);
					
					DooberTransactionManager.Get.CreateDooberTransaction(pSpec);

					LogEvent_AdPurchased(pCost, m_strCurrentlySelectedResourceCode);
					
					m_bPurchasedAd = true;
                }
                else if (FeaturesManager.Get.IsFeatureEnabled("IAP"))
                {
                    Menu_ResourceStore.Get.Create(new List<string>(pCost.GetResourceCodes())[0],
                                                  "Rush",
                                                  "PlayerMarketAd",
                                                  false);
                }
                else
                {
                    JSON_IAP_Base pConfig = JSONData.Get.IAP_Base;
					
                    FloatingTextPresentationManager.Get.PresentText(pConfig.IAPDisabled_FloatTextKey,
                                                                    pConfig.IAPDisabled_NoResourceMessage.LocalizeKey(),
                                                                    pConfig.IAPDisabled_FloatTextKey,
                                                                    _pHurryButton.transform.gameObject,
                                                                    10);
                    FloatingTextPresentationManager.Get.PresentText(pConfig.IAPDisabled_ResourceDetail_FloatTextKey,
                                                                    pConfig.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
                                                                    pConfig.IAPDisabled_ResourceDetail_FloatTextKey,
                                                                    _pHurryButton.transform.gameObject,
                                                                    0,
                                                                    "hc");
                }
            }

        }
		#endregion

		#region Internal Functions
		/// <summary>
		/// Guarded by the null check so callers that may run more than once, such as Create and the
		/// Update swap, never make a second checkmark.
		/// </summary>
		private void CreateAdEnabledSprite()
        {
            if (m_pSprite_AdEnabled == null)
            {
				MTLTK2D.Get.PushRenderLayer(9);

                m_pSprite_AdEnabled = TK2DFactory.Get.CreateSprite(null,
				                                                   m_pConfig.Asset_Checkmark,
				                                                   (int) LocalSpriteDepth.Checkmark,
                                                                   PositionParent.transform);
				
				m_pSprite_AdEnabled.SetPositionXY(m_pConfig.Pos_Checkmark.V2);

				MTLTK2D.Get.PopRenderLayer();
            }
        }

        /// <summary>
        /// The cost shown is taken once at creation from the time remaining then.
        /// </summary>
        private void CreateHurryAdButton()
        {
            if (m_pUIButtonWithCost_Hurry == null)
            {
				MTLTK2D.Get.PushRenderLayer(9);

                m_pUIButtonWithCost_Hurry =
                    new UIButtonWithCost(this.PositionParent,
                                         (int)LocalSpriteDepth.ButtonWithCost_Min,
                                         m_pConfig.ButtonWithCostConfig_Hurry,
                                         GameUtility.GetCost_Hurry("PlayerMarket_Ad", PlayerMarketManager.Get.GetTimeUntilAdAvailable()),
                                         "Create Sale Hurry Ad Cost Icon",
                                         OnClick_HurryAd,
                                         this);

				MTLTK2D.Get.PopRenderLayer();
            }

        }
		
		/// <summary>
		/// Rebuilds the hurry caption and countdown, putting the remaining wait as HH:MM:SS in
		/// place of the &lt;TIME&gt; token; Update calls this every frame while no ad is available.
		/// </summary>
		private void RefreshAdTimer()
        {
			MTLTK2D.Get.PushRenderLayer(9);

			SetText("Text_HurryAd",
			        m_pConfig.TextConfig_HurryAd,
			        m_pConfig.TextKey_HurryAd.LocalizeKey());

			string strTimerText = Text.GetTimeText(PlayerMarketManager.Get.GetTimeUntilAdAvailable(), Text.TimeFormat.HH_MM_SS);
            SetText("Text_Timer",
			        m_pConfig.TextConfig_AdTimer,
                    m_pConfig.TextKey_AdTimer.LocalizeKey().Replace("<TIME>", strTimerText));

			MTLTK2D.Get.PopRenderLayer();
		}

        private void DestroyAdTimer()
        {
			ClearText("Text_HurryAd");
            ClearText("Text_Timer");
        }

        private void CreateAdDescription()
        {
			MTLTK2D.Get.PushRenderLayer(9);

			SetText("Text_Ad",
			        m_pConfig.TextConfig_AdDescription,
			        m_pConfig.TextKey_Ad.LocalizeKey());

			MTLTK2D.Get.PopRenderLayer();
        }

        private void DestroyAdDescription()
        {
			ClearText("Text_Ad");
        }

        /// <summary>
        /// After the button is rebuilt, its "Default" animation is registered on the decal's
        /// transform so the decal keeps animating with the button.
        /// </summary>
        private void CreateToggleAdButton()
        {
			MTLTK2D.Get.PushRenderLayer(9);
			
			CreateButton ("Button_Ad",
			              m_pConfig.ButtonConfig_Advertise,
			              OnClick_ToggleAd);

			//make sure button decal is still the same
			GetButton("Button_Ad").RegisterAnimation("Default",
			                                         GetButtonDecal("Button_Ad").transform);

			MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// A price step just moves the price within its bounds. A quantity step also rescales the
        /// price by the new quantity over the old one, rounding up when growing and down when
        /// shrinking. With quantity 10 and price 55, +1 gives 11 and 55 × 1.1 = 60.5, rounded to
        /// 61; -1 gives 9 and 49.5, rounded to 49. The ratio uses the quantity after clamping, so a
        /// step blocked at a bound leaves the price as it was.
        /// </summary>
        private void AdjustCurrentValue(PlusMinusContext ePlusMinusContext, int iAdjustment)
        {
            if (ePlusMinusContext == PlusMinusContext.Price)
            {
                m_dct_eContext_to_iCurrentValue[PlusMinusContext.Price] += iAdjustment;
                ClampValue(PlusMinusContext.Price);

                RefreshValueDisplay(PlusMinusContext.Price);
            }
            else
            {
                long lCurrentInvenValue = m_dct_eContext_to_iCurrentValue[PlusMinusContext.Quantity];

                long lOutQuantity = lCurrentInvenValue + iAdjustment;
                m_dct_eContext_to_iCurrentValue[PlusMinusContext.Quantity] = lOutQuantity;
                ClampValue(PlusMinusContext.Quantity);
                lOutQuantity = m_dct_eContext_to_iCurrentValue[PlusMinusContext.Quantity];

                RefreshValueDisplay(PlusMinusContext.Quantity);

                long lCurrentPriceValue = m_dct_eContext_to_iCurrentValue[PlusMinusContext.Price];

                double dOutPrice = lCurrentPriceValue * (lOutQuantity / (double)lCurrentInvenValue);
                long lOutPrice = (iAdjustment <= 0) ?
                                     Convert.ToInt64(System.Math.Floor(dOutPrice)) :
                                     Convert.ToInt64(System.Math.Ceiling(dOutPrice));

                m_dct_eContext_to_iCurrentValue[PlusMinusContext.Price] = lOutPrice;
                // The price is clamped after the quantity has changed because the price ceiling is
                // MaxMarketValue times the current quantity.
                ClampValue(PlusMinusContext.Price);

                RefreshValueDisplay(PlusMinusContext.Price);
            }
        }

        /// <summary>
        /// Choosing the resource already selected returns early, but null always passes so it can
        /// force a reset. For a real resource, quantity starts at half the player's count (40 owned
        /// gives 20) and is clamped first, then price starts at DefaultMarketValue times that
        /// quantity and is clamped against the ceiling that quantity sets.
        /// </summary>
        private void ChooseResource(string strResourceCode)
        {
            if (m_strCurrentlySelectedResourceCode == strResourceCode &&
                strResourceCode != null)
			{
                return;
			}
            
            m_strCurrentlySelectedResourceCode = strResourceCode;

			MTLTK2D.Get.PushRenderLayer(9);
            
            MTLTK2D.SafeDestroy(ref m_pSprite_SelectedResource);
            
            if (m_strCurrentlySelectedResourceCode != null)
            {
                m_pSprite_SelectedResource = TK2DFactory.Get.CreateSprite(null,
				                                                          ResourceSpecManager.Get.GetAsset(m_strCurrentlySelectedResourceCode,
				                                                                                            "Create Sale Item Icon"),
				                                                          (int) LocalSpriteDepth.Rectangle_Front,
                                                                          PositionParent.transform);
                m_pSprite_SelectedResource.SetPositionXY(m_pConfig.Pos_SelectedResource_Icon.V2);
            }

            // With no resource both values are set to 1 and left unclamped, since the bounds only
            // make sense for a chosen resource.
            m_dct_eContext_to_iCurrentValue[PlusMinusContext.Quantity] =
                (m_strCurrentlySelectedResourceCode == null) ?
                    ((long)1) :
                    ResourceManager.Get.GetResourceCount(m_strCurrentlySelectedResourceCode, false) / 2;
            
            if(m_strCurrentlySelectedResourceCode != null)
                ClampValue(PlusMinusContext.Quantity);
            
            RefreshValueDisplay(PlusMinusContext.Quantity);

            m_dct_eContext_to_iCurrentValue[PlusMinusContext.Price] =
                (m_strCurrentlySelectedResourceCode == null) ?
                ((long) 1) :
                ResourceSpecManager.Get.GetResourceSpec(m_strCurrentlySelectedResourceCode).DefaultMarketValue * m_dct_eContext_to_iCurrentValue [PlusMinusContext.Quantity];

            if(m_strCurrentlySelectedResourceCode != null)
                ClampValue(PlusMinusContext.Price);
            
            RefreshValueDisplay(PlusMinusContext.Price);
            
            RefreshCreateSaleButton();
            
			MTLTK2D.Get.PopRenderLayer();
        }
        /// <summary>
        /// Redraws one context's text, then creates its background and plus and minus buttons the
        /// first time they are needed. Each button is greyed out with the alternate material and
        /// has its collider turned off when the value is at that bound or nothing is chosen; here
        /// bEnable is true in exactly that case.
        /// </summary>
        private void RefreshValueDisplay(PlusMinusContext ePlusMinusContext)
        {
			long lCurrentValue = m_dct_eContext_to_iCurrentValue[ePlusMinusContext];

			MTLTK2D.Get.PushRenderLayer(9);

			JSON_AssetMap_TK2D.JSON_ButtonConfig pButtonConfig_Plus;
			JSON_AssetMap_TK2D.JSON_ButtonConfig pButtonConfig_Minus;
			
			if (ePlusMinusContext == PlusMinusContext.Quantity)
			{
				SetText("Text_Quantity",
				        m_pConfig.TextConfig_ResourceQuantity,
				        ((m_strCurrentlySelectedResourceCode != null) ?
				             m_pConfig.TextKey_Quantity.LocalizeKey().Replace("<QUANTITY>", lCurrentValue.ToString()) :
				             string.Empty));
                
                pButtonConfig_Plus = m_pConfig.ButtonConfig_PlusQuantity;
                pButtonConfig_Minus = m_pConfig.ButtonConfig_MinusQuantity;
			}
			else
			{
                // The price is shown with decimal separators, or "0" while no resource is chosen
                // even though the stored value is then 1.
                string strPrice = (m_strCurrentlySelectedResourceCode != null) ?
                                      Text.ConvertToStringWithDecimalSeparators(lCurrentValue) :
                                      "0";

				SetText("Text_Price",
				        m_pConfig.TextConfig_ResourcePrice,
				        m_pConfig.TextKey_Price.LocalizeKey().Replace("<PRICE>", strPrice));

                pButtonConfig_Plus = m_pConfig.ButtonConfig_PlusPrice;
                pButtonConfig_Minus = m_pConfig.ButtonConfig_MinusPrice;
			}
			
			tk2dSlicedSprite pBackgroundSprite = m_dct_eContext_to_pBackground.TryGetValueOrReturnDefault(ePlusMinusContext);
			if(pBackgroundSprite == null)
			{
                JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pSpriteConfig;
                if (ePlusMinusContext == PlusMinusContext.Quantity)
                {
                    pSpriteConfig = m_pConfig.SpriteConfig_QuantityBackground;
                }
                else
                {
                    pSpriteConfig = m_pConfig.SpriteConfig_PriceBackground;
                }

                pBackgroundSprite = TK2DFactory.Get.CreateSlicedSprite(null,
				                                             pSpriteConfig.Asset,
				                                             pSpriteConfig.Borders,
				                                             (int) LocalSpriteDepth.Rectangle_Back,
				                                             PositionParent.transform);
                pBackgroundSprite.SetDimensions(pSpriteConfig.Size.V2);
                pBackgroundSprite.anchor = pSpriteConfig.Anchor;
                pBackgroundSprite.SetPositionXY(pSpriteConfig.Pos.V2);

                m_dct_eContext_to_pBackground[ePlusMinusContext] = pBackgroundSprite;
			}
			
			RALREVAN.TK2D.Button pButtonPlus = m_dct_eContext_to_pButton_Plus.TryGetValueOrReturnDefault(ePlusMinusContext);
			RALREVAN.TK2D.Button pButtonMinus = m_dct_eContext_to_pButton_Minus.TryGetValueOrReturnDefault(ePlusMinusContext);
			
			bool bMinButtonDetected = lCurrentValue <= GetMinValue(ePlusMinusContext);
			bool bMaxButtonDetected = lCurrentValue >= GetMaxValue(ePlusMinusContext);
			
			if(pButtonPlus == null)
			{
				m_dct_eContext_to_pButton_Plus[ePlusMinusContext] = CreateButton("Button_Plus_" + ePlusMinusContext.ToString(),
				                                                                 pButtonConfig_Plus,
				                                                                 null,
				                                                                 OnDown_Plus,
				                                                                 OnUp_Plus);
				pButtonPlus = m_dct_eContext_to_pButton_Plus[ePlusMinusContext];
			}

			//Need to also update the ui state of the button
			bool bEnable = bMaxButtonDetected || (m_strCurrentlySelectedResourceCode == null);
			if(bEnable)
			{
                pButtonPlus.GetNormalSprite().SwitchToAlternateMaterial();
			}
			else
			{
                pButtonPlus.GetNormalSprite().SwitchToBaseMaterial();
            }

			m_dct_eContext_to_pButton_Plus[ePlusMinusContext].SetColliderEnable(!bEnable);
			// ButtonInfo is set again on every refresh so the press and release handlers can
			// recover the context from the tapped button.
			m_dct_eContext_to_pButton_Plus[ePlusMinusContext].ButtonInfo = ePlusMinusContext;

			if(pButtonMinus == null)
			{
				m_dct_eContext_to_pButton_Minus[ePlusMinusContext] = CreateButton("Button_Minus_" + ePlusMinusContext.ToString(),
				                                                                  pButtonConfig_Minus,
				                                                                  null,
				                                                                  OnDown_Minus,
				                                                                  OnUp_Minus);
				pButtonMinus = m_dct_eContext_to_pButton_Minus[ePlusMinusContext];
			}

			//Need to also update the ui state of the button
			bEnable = bMinButtonDetected || (m_strCurrentlySelectedResourceCode == null);
			if(bEnable)
			{
                pButtonMinus.GetNormalSprite().SwitchToAlternateMaterial();
			}
			else
			{
                pButtonMinus.GetNormalSprite().SwitchToBaseMaterial();
            }

			m_dct_eContext_to_pButton_Minus[ePlusMinusContext].SetColliderEnable(!bEnable);
			m_dct_eContext_to_pButton_Minus[ePlusMinusContext].ButtonInfo = ePlusMinusContext;
			
			MTLTK2D.Get.PopRenderLayer();
        }
        /// <summary>
        /// ButtonInfo on the create-sale button holds a bool for whether it is currently live, set
        /// true at creation. Materials and response are changed only when the needed state differs
        /// from that flag. The button should be live only when a resource is chosen and the
        /// selected storefront slot has no pending market action.
        /// </summary>
        private void RefreshCreateSaleButton()
        {
			MTLTK2D.Get.PushRenderLayer(9);
			
			RALREVAN.TK2D.Button pCreateSaleButton = GetButton("Button_CreateSale");
			if(pCreateSaleButton == null)
			{
				pCreateSaleButton = CreateButton("Button_CreateSale",
				                                 m_pConfig.ButtonConfig_CreateSale,
				                                 OnClick_CreateSale);
				
				pCreateSaleButton.ButtonInfo = true;
			}
			
            tk2dSprite pCreateButtonSprite = GetButtonDecal("Button_CreateSale");

			int iSelectedStorefrontSlot = Menu_PlayerMarket_Storefront.Get.GetSelectedSlotIndex();
			bool bShouldBeEnabled = (m_strCurrentlySelectedResourceCode != null) &&
				 									  (PlayerMarketManager.Get.GetPendingAction(iSelectedStorefrontSlot) == PlayerMarketManager.PlayerMarketAction.NONE);
			bool bCurrentlyEnabled = (bool)pCreateSaleButton.ButtonInfo;
			
            if (bShouldBeEnabled &&
                !bCurrentlyEnabled)
            {
				pCreateSaleButton.GetNormalSprite().SwitchToBaseMaterial();
				pCreateSaleButton.GetPressedSprite().SwitchToBaseMaterial();

				pCreateSaleButton.EnableResponse();
                pCreateSaleButton.ButtonInfo = true;
				pCreateButtonSprite.SwitchToBaseMaterial();
            }
            else if (!bShouldBeEnabled)
            {
                if (bCurrentlyEnabled)
                {
					pCreateSaleButton.GetNormalSprite().SwitchToAlternateMaterial();
					pCreateSaleButton.GetPressedSprite().SwitchToAlternateMaterial();
					
					pCreateSaleButton.DisableResponse();
                    pCreateSaleButton.ButtonInfo = false;
					pCreateButtonSprite.SwitchToAlternateMaterial();
                }
            }
			
			MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// The previous scroller is destroyed before the list is replaced, so indexes from the old
        /// menu never reach the new list. Entries are built lazily through CreateEntry with content
        /// clipping, and the storage text and gauge are refreshed for the same inventory.
        /// </summary>
        private void ShowResourcesForInventoryID(int iInventoryID)
        {
            DestroyScrollableMenu("Resources");

            m_lst_strResourceCodes = GameUtility.GetResourcesForMarket(iInventoryID);
            
			MTLTK2D.Get.PushRenderLayer(9);
            
            ScrollableMenu pScrollableMenu = CreateScrollableMenu("Resources",
                                                                  m_pConfig.ScrollableMenuConfig,
				                                                  OnClick_Resource, null, null);
            
			MTLTK2D.Get.PopRenderLayer();

            pScrollableMenu.EnableContentClipping(CreateEntry, m_lst_strResourceCodes.Count);

			RefreshStorage(iInventoryID);
        }

        /// <summary>
        /// Builds one row from the resource code at this index and the player's current count; the
        /// entry is constructed against pScrollableMenu and not kept here.
        /// </summary>
        private void CreateEntry(ScrollableMenu pScrollableMenu, int iEntryIndex)
        {
			MTLTK2D.Get.PushRenderLayer(9);
			
            string strResourceCode = m_lst_strResourceCodes[iEntryIndex];

            MenuEntry_CreateSaleInventory pEntry =
                new MenuEntry_CreateSaleInventory(pScrollableMenu,
                                                  strResourceCode,
                                                  ResourceManager.Get.GetResourceCount(strResourceCode, false));
            
			MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// The quantity floor comes from config and the price floor from the game-wide minimum sale
        /// value; neither depends on the selected resource.
        /// </summary>
        private long GetMinValue(PlusMinusContext ePlusMinusContext)
        {
			if(ePlusMinusContext == PlusMinusContext.Quantity)
			{
				return m_pConfig.MinQuantity;
			}

            return GameUtility.GetMinimumSaleValue();
        }
        /// <summary>
        /// The quantity ceiling is the smaller of the config maximum and what the player owns, and
        /// the price ceiling is the resource's MaxMarketValue times the current quantity. Both are
        /// 1 when nothing is chosen.
        /// </summary>
        private long GetMaxValue(PlusMinusContext ePlusMinusContext)
        {
			if(ePlusMinusContext == PlusMinusContext.Quantity)
			{
				if(m_strCurrentlySelectedResourceCode != null)
				{
                    return System.Math.Min(m_pConfig.MaxQuantity, 
					                ResourceManager.Get.GetResourceCount(m_strCurrentlySelectedResourceCode, false));

                }

                return 1; //default for null resource
			}
			else
			{
				if(m_strCurrentlySelectedResourceCode == null)
					return 1;
				
				return ResourceSpecManager.Get.GetResourceSpec(m_strCurrentlySelectedResourceCode).MaxMarketValue *
				       m_dct_eContext_to_iCurrentValue[PlusMinusContext.Quantity];
			}
        }

        /// <summary>
        /// The floor is applied first and the ceiling second, so when the floor is above the
        /// ceiling the ceiling wins. Owning 0 of a resource with MinQuantity 1 gives Max(1, v) = 1,
        /// then Min(0, 1) = 0.
        /// </summary>
        private void ClampValue(PlusMinusContext ePlusMinusContext)
        {
			long lCurrentValue = m_dct_eContext_to_iCurrentValue[ePlusMinusContext];
			lCurrentValue = System.Math.Max(GetMinValue(ePlusMinusContext), lCurrentValue);
			lCurrentValue = System.Math.Min(GetMaxValue(ePlusMinusContext), lCurrentValue);

			m_dct_eContext_to_iCurrentValue[ePlusMinusContext] = lCurrentValue;
        }
		
		/// <summary>
		/// Sums the counts of all owned resources whose spec belongs to this inventory, minus
		/// amounts still held in award-on-spawn doobers, and fills the storage text's
		/// &lt;STORAGE&gt;, &lt;COUNT&gt; and &lt;MAX&gt; tokens.
		/// </summary>
		private void RefreshStorage(int iInventoryID)
		{
			//Need to find out which storage container we're using so we can display text appropriate
			ResourceCollection pTotalResources = ResourceManager.Get.GetFullResourceCollection(true);
			ResourceCollection pToAddLater = ResourceDooberManager.Get.GetTotalResourcesOfAllAwardOnSpawnDoobers();

			long lFoundCount = 0;
			foreach(string strResourceCode in pTotalResources.GetResourceCodes())
			{
				ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec(strResourceCode);

				//This is storage that is ocnsidered valid for this particular container
				//Add count of each of these
				if(pResourceSpec.InventoryID == iInventoryID)
				{
					lFoundCount += pTotalResources.GetResourceCount(strResourceCode);
					lFoundCount -= pToAddLater.GetResourceCount(strResourceCode); //check for pending doobers
				}
			}

			int iMaxCapacity = StorageCapacityManager.Get.GetMaxCapacity(iInventoryID, false);
			string strInventoryName = JSONData.Get.AssetMap_WB.InventoryPopupIndicators[iInventoryID.ToString()].TextConfig_Name.TextKey.LocalizeKey();

			StringBuilder pStorageText = new StringBuilder(m_pConfig.TextKey_Storage.LocalizeKey());
			pStorageText = pStorageText.Replace("<STORAGE>", strInventoryName);
			pStorageText = pStorageText.Replace("<COUNT>", lFoundCount.ToString());
			pStorageText = pStorageText.Replace("<MAX>", iMaxCapacity.ToString());

			SetText("Text_Storage",
			        m_pConfig.TextConfig_Storage,
			        pStorageText.ToString());
		
			// The gauge shows filled storage as a fraction clamped to 0..1; 150 stored in a
			// capacity of 200 gives 0.75, and anything over capacity shows as 1.
			m_pNeedleGuage.SetProgress(RALREVAN.Util.Math.GetClampedValue_0To1((float)lFoundCount / (float)iMaxCapacity));
		}
        #endregion
        #endregion
    }
}
