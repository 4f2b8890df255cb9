using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;

namespace RALREVAN.WB {
	/// <summary>
	/// View that contains a resource order and some simple animations.
	/// </summary>
	public class View_ResourceOrder : IDestroyable {
		#region Enums
		/// <summary>
		/// Local depth slots for the parts of the view; Resources_Max is pinned at 5 so the entries
		/// after it keep fixed values whatever Resources_Min resolves to.
		/// </summary>
		public enum LocalSpriteDepth {
			Text,
			TextOutline,
			Resources_Min,			// Allow up to four spots for rewards
			Resources_Max = 5,
			TimerIcon,
			Rectangle,
			Button,
			/// <summary>
			/// COUNT is one past Button, which LAST names as the final real depth.
			/// </summary>
			COUNT, LAST = Button
		}
		#endregion

		#region Members
		private	GameObject				m_pRootObject;							// The root of the entire view
		private RALREVANText					m_pOrderTitle;							// Description text object
		private RALREVANText					m_pRequesterTitle;						// The requester's name
		private UIResourceCostList		m_pRewards;								// The resource grid
		private Button					m_pButton;								// The clickable area
		private	tk2dSlicedSprite		m_pSprite_Background;					// We need a pointer to this so we can modify its alpha
		private	tk2dSprite				m_pSprite_ReadyIcon;					// Ready or not ready icon
		private	tk2dSprite				m_pSprite_TimerIcon;					// Timer icon used for unavailable orders

		private	ResourceOrder			m_pResourceOrder;						// The resource order
		private string					m_strOrderBoardContext;					// Which screen positions we're using
		/// <summary>
		/// Also used to place the order on the board grid and to pick its title text key, so it
		/// must be within the configured key list.
		/// </summary>
		private	int						m_iResourceOrderIndex;					// Our index of first to third
		private bool					m_bIsDisplayingAsUnavailable = false;	// Set this to true if this order is not loadable.
		#endregion

		#region Constructor
		public View_ResourceOrder( string strOrderBoardContext, int iResourceOrderIndex, ResourceOrder pResourceOrder, GameObject pParentObject, int iMinDepth ) {
			// Every sprite and text built below goes onto this render layer; the matching pop at
			// the end must stay after all creation.
			MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);

			m_strOrderBoardContext = strOrderBoardContext;
			m_iResourceOrderIndex = iResourceOrderIndex;
			m_pResourceOrder = pResourceOrder;

			// Get screen position information
			JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards pPos = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards;
			// Throws if the board context has no positioning context mapped to it.
			JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard pContextPos = pPos.PositioningContexts[pPos.OrderBoardContextToPositioningContext[m_strOrderBoardContext]];

			// Get X and Y position
			int iX = m_iResourceOrderIndex % pContextPos.NumColumns;
			// Row-major grid placement; e.g. with 3 columns, index 4 lands at column 1, row 1,
			// offset one x spacing and one y spacing from the first order.
			int iY = m_iResourceOrderIndex / pContextPos.NumColumns;
			Vector2 vPos = pContextPos.Pos_FirstResourceOrder.V2 + new Vector2( pContextPos.Spacing_ResourceOrders.V2.x * iX, pContextPos.Spacing_ResourceOrders.V2.y * iY );

			// Handle parenting and position
			m_pRootObject = MTLTK2D.Get.CreateEmptyGameObject( "Order Board", pParentObject );
			m_pRootObject.transform.SetLocalDepth( iMinDepth );
			m_pRootObject.transform.SetPositionXY( vPos );

			// Order Title
			JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard.ScreenPositions_ResourceOrderBoard_ResourceOrder pContextPos_Order = pContextPos.ResourceOrder;
			RALREVANText.JSON_TextConfig pOrderTitleTextConfig = pContextPos_Order.TextConfig_OrderTitle;
			m_pOrderTitle = new RALREVANText( pOrderTitleTextConfig, 0, m_pRootObject.transform, MTLTK2D.Get.CurrentRenderLayer, pContextPos_Order.TextKeys_OrderTitles[m_iResourceOrderIndex].LocalizeKey(), false );

			// Rewards
			if( TimeManager.Get.HasMomentBeenReached( pResourceOrder.MomentAvailable ) && TimeManager.Get.HasMomentBeenReached( pResourceOrder.MomentFillable ) && !Menu_ResourceOrderBoard.Get.OrderLocked(m_iResourceOrderIndex) && !Menu_ResourceOrderBoard.Get.OrderQueuedForReturn(m_iResourceOrderIndex) ) {
				JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pBackgroundConfig = pContextPos.SpriteConfig_OrderBackground;
				string sOrderBoard = pPos.OrderBoardContextToPositioningContext[m_strOrderBoardContext];
				m_bIsDisplayingAsUnavailable = false;

				// We only show the rewards if the order is available
				m_pSprite_Background = TK2DFactory.Get.CreateSlicedSprite( null, pBackgroundConfig.Asset, pBackgroundConfig.Borders, (int)LocalSpriteDepth.Rectangle, m_pRootObject.transform );
				m_pSprite_Background.anchor = pBackgroundConfig.Anchor;
				m_pSprite_Background.SetDimensions( pBackgroundConfig.Size.V2 );
				m_pSprite_Background.SetPositionXY( pBackgroundConfig.Pos.V2 );
				m_pSprite_Background.SetColor( pBackgroundConfig.Color.ToColor() );

				// Rewards
				m_pRewards = new UIResourceCostList( m_pResourceOrder.ResourceReward, JSONData.Get.Menus_WB.ResourceOrderBoard.Contexts[sOrderBoard].ResourceGrid_Order, 2, "Resource Order Board Icon (<ORDER_BOARD_POSITIONING_CONTEXT>)".Replace( "<ORDER_BOARD_POSITIONING_CONTEXT>", sOrderBoard ), m_pRootObject.transform );

				bool bOrderCanBeFilled = ResourceManager.Get.CanAffordTransaction( pResourceOrder.ResourceCost );
				if( bOrderCanBeFilled ) {
					JSON_AssetMap_TK2D.JSON_SpriteConfig pReadyIconSpriteConfig = pContextPos.SpriteConfig_ReadyIcon;
					// One depth step below the background so the ready icon sorts against it.
					m_pSprite_ReadyIcon = TK2DFactory.Get.CreateSprite( null, pReadyIconSpriteConfig.Asset, (int)LocalSpriteDepth.Rectangle - 1, m_pRootObject.transform );
					m_pSprite_ReadyIcon.SetPositionXY( pReadyIconSpriteConfig.Pos.V2 );
					m_pSprite_ReadyIcon.SetColor( pReadyIconSpriteConfig.Color.ToColor() );
				}
			} else if( Menu_ResourceOrderBoard.Get.OrderLocked(m_iResourceOrderIndex) ) {
				// Order has been trashed
				m_bIsDisplayingAsUnavailable = false;

				CreateLockedDisplay();
			} else {
				// Order is simply unavailable at this time
				m_bIsDisplayingAsUnavailable = true;

				CreateLockedDisplay();
			}

			// The button, so nobody gets in the way of the Menu_Resource's touch controls
			// Note: this already takes into account the button's anchor when it calculates the world space touch zone, so set 0, 0 as the local top left.
			m_pButton = StandardWidgets.Get.CreateSlicedButton( null, (int)LocalSpriteDepth.Button, null, OnClick, m_pRootObject.transform, tk2dBaseSprite.Anchor.UpperLeft, Vector2.zero, pContextPos.SpriteConfig_OrderBackground.Size.V2, true, false );
			// Fully transparent so the button only catches touches and never draws over the order.
			m_pButton.SetAlpha( 0 );

			MTLTK2D.Get.PopRenderLayer();
		} // View_ResourceOrder
		#endregion

		#region Public Interface
		/// <summary>
		/// True only when the order is shown as waiting on time or return, not when it is locked.
		/// </summary>
		public bool IsDisplayingAsUnavailable {
			get { return m_bIsDisplayingAsUnavailable; }
		}

		/// <summary>
		/// Destroy this class and all related objects
		/// </summary>
		public void Destroy() {
			RALREVANEngine.SafeDestroy( ref m_pOrderTitle );
			RALREVANEngine.SafeDestroy( ref m_pRewards );
			RALREVANEngine.SafeDestroy( ref m_pRequesterTitle );
			MTLTK2D.SafeDestroy( ref m_pButton );
			MTLTK2D.SafeDestroy( ref m_pSprite_Background );
			MTLTK2D.SafeDestroy( ref m_pRootObject );
			MTLTK2D.SafeDestroy( ref m_pSprite_ReadyIcon );
			RALREVANEngine.SafeDestroy( ref m_pRootObject );
			MTLTK2D.SafeDestroy( ref m_pSprite_ReadyIcon );
			MTLTK2D.SafeDestroy( ref m_pSprite_TimerIcon );
		} // Destroy

		/// <summary>
		/// Select this order
		/// </summary>
		public void Select() {
			MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
			JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards pOrderScreenPositions_Root = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards;
			JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard pOrderBoardPositions = pOrderScreenPositions_Root.PositioningContexts[pOrderScreenPositions_Root.OrderBoardContextToPositioningContext[m_strOrderBoardContext]];
			// m_pSprite_Background is created on every constructor branch, so this assumes a
			// constructed view.
			m_pSprite_Background.SafeSetSprite( pOrderBoardPositions.Asset_SelectedBackground );
			MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Deselect this order
		/// </summary>
		public void Deselect() {
			MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
			JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards pOrderScreenPositions_Root = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards;
			JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard pOrderBoardPositions = pOrderScreenPositions_Root.PositioningContexts[pOrderScreenPositions_Root.OrderBoardContextToPositioningContext[m_strOrderBoardContext]];
			// Uses the same priority as the constructor: locked first, then reached moments,
			// otherwise the locked-style background. The return-queue check is not repeated here.
			if( Menu_ResourceOrderBoard.Get.OrderLocked(m_iResourceOrderIndex) ) {
				m_pSprite_Background.SafeSetSprite( pOrderBoardPositions.SpriteConfig_TrashedOrderBackground.Asset );
			} else if( TimeManager.Get.HasMomentBeenReached( m_pResourceOrder.MomentAvailable ) && TimeManager.Get.HasMomentBeenReached( m_pResourceOrder.MomentFillable ) ) {
				m_pSprite_Background.SafeSetSprite( pOrderBoardPositions.SpriteConfig_OrderBackground.Asset );
			} else {
				m_pSprite_Background.SafeSetSprite( pOrderBoardPositions.SpriteConfig_TrashedOrderBackground.Asset );
			}
			MTLTK2D.Get.PopRenderLayer();
		} // Deselect

		/// <summary>
		/// Refresh the rate of alpha for the order background, the buy button, etc.
		/// </summary>
		/// <param name="fAlpha">The new alpha</param>
		public void RefreshAlpha( float fAlpha ) {
			// Each part is null-checked because the rewards exist only on the available branch.
			if( m_pSprite_Background != null ) m_pSprite_Background.SetAlpha( fAlpha );
			if( m_pRequesterTitle != null ) m_pRequesterTitle.SetAlpha( fAlpha );
			if( m_pOrderTitle != null ) m_pOrderTitle.SetAlpha( fAlpha );
			if( m_pRewards != null ) m_pRewards.SetAlpha( fAlpha );
		}
		#endregion
		#region Event Handlers
		private void OnClick( tk2dUIItem pItem ) {
			// Reports the index rather than the order, so the board resolves which order was
			// picked.
			Menu_ResourceOrderBoard.Get.Notify_SelectedOrder( m_iResourceOrderIndex );
		}
		#endregion
		#region Private Interface
		/// <summary>
		/// Sets up and creates the locked display for the order
		/// </summary>
		private void CreateLockedDisplay() {
			JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards pOrderScreenPositions_Root = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards;
			JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard pOrderBoardPositions = pOrderScreenPositions_Root.PositioningContexts[pOrderScreenPositions_Root.OrderBoardContextToPositioningContext[m_strOrderBoardContext]];

			// Order background
			JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pLockedBackgroundConfig = pOrderBoardPositions.SpriteConfig_TrashedOrderBackground;
			m_pSprite_Background = TK2DFactory.Get.CreateSlicedSprite( null, pLockedBackgroundConfig.Asset, pLockedBackgroundConfig.Borders, (int)LocalSpriteDepth.Rectangle, m_pRootObject.transform );
			m_pSprite_Background.anchor = pLockedBackgroundConfig.Anchor;
			m_pSprite_Background.SetDimensions( pLockedBackgroundConfig.Size.V2 );
			m_pSprite_Background.SetPositionXY( pLockedBackgroundConfig.Pos.V2 );
			m_pSprite_Background.SetColor( pLockedBackgroundConfig.Color.ToColor() );

			// Order requester
			RALREVANEngine.SafeDestroy( ref m_pRequesterTitle );

			// Timer icon
			JSON_AssetMap_TK2D.JSON_SpriteConfig pLargeTimerSpriteConfig = pOrderBoardPositions.SpriteConfig_LargeTimer;
			// Used for both locked and timed orders; rewards and the ready icon are not built on
			// this path.
			m_pSprite_TimerIcon = TK2DFactory.Get.CreateSprite( null, pLargeTimerSpriteConfig.Asset, (int)LocalSpriteDepth.TimerIcon, m_pRootObject.transform );
			m_pSprite_TimerIcon.SetPositionXY( pLargeTimerSpriteConfig.Pos.V2 );
			m_pSprite_TimerIcon.SetColor( pLargeTimerSpriteConfig.Color.ToColor() );
		} // LockedDisplay
		#endregion
	} // !class View_ResourceOrder
} // !namespace -- RALREVAN.WB
