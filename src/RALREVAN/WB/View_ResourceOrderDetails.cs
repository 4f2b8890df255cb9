/*
 * Builds and maintains the detail panel for one selected order on a resource order board, and
 * switches the panel between three states: locked, ready, and waiting or trashed. SetResourceOrder
 * reads the order from the board manager and clears the previous reward, cost and checkmark
 * displays. It then picks a state builder from the order's lock flag and its available and
 * fillable moments, and finally sets the requester title. Each state builder destroys the other
 * states' widgets, creates or reuses the trash and confirm buttons, the requester image and the
 * one shared detail background, and does its work between a push and a pop of render layer 9. The
 * owner must call Update every frame so that the countdown ticks and the pulse scale, which a
 * tracked coroutine writes into vConfirmScale, reaches the confirm button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using RALREVAN.TK2D;

namespace RALREVAN.WB
{

/// <summary>
/// Derives from View, which supplies TrackCoroutine and StopAllTrackedCoroutines; every coroutine
/// here is started through TrackCoroutine, so Destroy can stop all of them in one call.
/// </summary>
public class View_ResourceOrderDetails : View
{
	#region CONSTANTS AND ENUMERATIONS
	/// <summary>
	/// Local depths passed to the sprite and text factories. The confirm and trash buttons, their
	/// checkmarks and the texts use single values. The hurry buttons receive ButtonWithCost_Min as
	/// their starting depth.
	/// </summary>
	public enum LocalSpriteDepth
	{
		GoodDetails = 0,
		Text = 1,
		TextOutline = 2,
		ButtonDecal = 3,
		Button = 4,
		Resources_Min = 5,
		Resources_Max = 8,
		ButtonWithCost_Min = 9,
		ButtonWithCost_Max = 17,
		DetailedBackground = 18,
		FrontLayer = 19,
		BackLayer = 20,
		Rectangle = 21,

		/// <summary>
		/// LAST has the same value, 21, as Rectangle, so COUNT takes the next value, 22.
		/// </summary>
		LAST = 21,
		COUNT
	}
	#endregion

	#region MEMBERS
	// Container
	GameObject m_pRootObject;

		// Back side.
		// Resource cost grid.
		GameObject m_pOrderCostRootObject;

	// Button to cancel production
	Button m_pButton_Trash;
	// Cross to indicate "trash"
	tk2dSprite m_pDecal_Trash;

	// Button to confirm
	Button m_pButton_Confirm;
	// Checkmark to indicate "check"
	tk2dSprite m_pDecal_Confirm;

	// Detail background.
	tk2dSlicedSprite m_pDetailedBackground;
	// Detail background (hurry section).
	tk2dSlicedSprite m_pHurryTrashBackground;

	// Text that displays order locked (hardest to acquire for that order).
	RALREVANText m_pText_OrderLocked;

	// Text that displays the name of the requester of the order.
	RALREVANText m_pText_OrderRequester;

	// Text that displays unavailability message.
	RALREVANText m_pText_OrderUnavailable;

	// Timer
	RALREVANText m_pText_Timer;

	// Image that displays the requester of the order.
	tk2dSprite m_pSprite_OrderRequester;

	// Text/icon of order reward.
	UIResourceCostList m_pOrderReward;

	// Text/icon of order cost.
	UIResourceCostList m_pOrderCost;

	// Hurry trash grid
	UIButtonWithCost m_pButtonCost_HurryTrash;
	// Hurry rush grid
	UIButtonWithCost m_pButtonCost_HurryRush;
	// Hurry rush text
	UIResourceCostList m_pHurryRushCost;

	/// <summary>
	/// Checkmark sprites, one for each cost entry the player already covers. CreateReadyState
	/// builds a fresh list, and SetResourceOrder and Destroy empty it. RefreshAlpha skips the list
	/// while it is null.
	/// </summary>
	List<tk2dSprite> m_lst_pSprite_Checkmarks;

	/// <summary>
	/// Board key. It fetches the board from ResourceOrderBoardManager and keys every lookup in the
	/// positioning and asset config.
	/// </summary>
	string m_strOrderBoardContext;
	/// <summary>
	/// Index of the shown order on that board, set by SetResourceOrder. Every click handler and
	/// coroutine reads it when it runs, so each one acts on whichever order was set last.
	/// </summary>
	int m_iResourceOrderIndex;

	/// <summary>
	/// True while the confirm pulse should run. The pulse loop checks it once per cycle and each
	/// scale leg checks it every frame. The waiting state clears it, and so does a ready state that
	/// is missing resources.
	/// </summary>
	bool m_bPulseConfirm;
	/// <summary>
	/// Current confirm button scale. Handle_ScaleConfirm writes it and Update copies it onto the
	/// button. Each state builder resets it to one.
	/// </summary>
	Vector2 vConfirmScale = Vector2.one;

	/// <summary>
	/// Positioning entry resolved once in the constructor. ChangeOrderSprite reads the requester
	/// image position from it, while the state builders resolve the same entry again locally.
	/// </summary>
	JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard m_pConfig;
	#endregion

	#region CONSTRUCTORS
	/// <summary>
	/// Creates the root and the cost root under pParentObject and places both from the positioning
	/// config. It then shows the last requester image as the default look before any order is set.
	/// The board context must have entries in the positioning map and in OrderBoardInfoByContext.
	/// </summary>
	public View_ResourceOrderDetails( string strOrderBoardContext, GameObject pParentObject, int iMinDepth )
	{
		// Every widget in this view is created on render layer 9. This push is matched by the pop
		// at the end of the constructor, and each helper does its own push and pop so that the
		// nested calls stay balanced.
		MTLTK2D.Get.PushRenderLayer( 9 );

		m_strOrderBoardContext = strOrderBoardContext;

		// Root object parents all of this view's HUD.
		m_pRootObject = MTLTK2D.Get.CreateEmptyGameObject( "Resource Order Details", pParentObject );
		// The cost root is a child of the root, so the cost list, the checkmarks and the detail
		// background move with the panel.
		m_pOrderCostRootObject = MTLTK2D.Get.CreateEmptyGameObject( "Resource Order Cost", m_pRootObject );

		// Get positioning context for this order board.
		m_pConfig = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.PositioningContexts[ JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.OrderBoardContextToPositioningContext[ m_strOrderBoardContext ] ];

		// Set initial position.
		Vector2 vPosition = m_pConfig.Pos_Details.V2;
		// The root takes iMinDepth as its local depth before it is positioned.
		m_pRootObject.transform.SetLocalDepth( iMinDepth );
		m_pRootObject.transform.SetPositionXY( vPosition );

		// The cost root is placed at the configured cost background position, so the children
		// positioned under it are offset from that point.
		m_pOrderCostRootObject.transform.SetPositionXY( m_pConfig.ResourceOrderDetails.Pos_Image_ResourceCost_Background.V2 );

		// Instantiate/contextualize order sprite.
		int nDefaultSprite = JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[ m_strOrderBoardContext ].OrderRequesterImages.Length - 1;
		ChangeOrderSprite( nDefaultSprite );

		MTLTK2D.Get.PopRenderLayer();
	}
	#endregion

	#region INTERFACE
	/// <summary>
	/// Binds the panel to an order on the same board and rebuilds it. The branch order matters. The
	/// lock is checked first, so a locked order shows the locked state even when both of its
	/// moments have passed. Otherwise, both moments reached means ready, and anything else falls
	/// through to the waiting state.
	/// </summary>
	public void SetResourceOrder( int iResourceOrderIndex )
	{
		// Set members.
		m_iResourceOrderIndex = iResourceOrderIndex;
		ResourceOrder pOrder = ResourceOrderBoardManager.Get.GetOrderBoard( m_strOrderBoardContext ).GetOrder( m_iResourceOrderIndex );

		// Every branch below assigns a localized string here before RefreshDestinationText uses
		// it.
		string strDestinationName = null;

		// Destroy previous cost/reward lists.
		RALREVANEngine.SafeDestroy( ref m_pOrderReward );
		RALREVANEngine.SafeDestroy( ref m_pOrderCost );
		// Only CreateReadyState rebuilds the reward, the cost and the checkmarks, so clearing them
		// here leaves the locked and waiting states without them.
		MTLTK2D.SafeDestroyAndClear( m_lst_pSprite_Checkmarks );

		//
		// Cleanup existing time-based button state based on locking, availability, and readiness.
		//

		if ( Menu_ResourceOrderBoard.Get.OrderLocked( iResourceOrderIndex ) )
		{
			JSON_AssetMap_WB.JSON_OrderBoardInfo pOrderBoardInfo = JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[ m_strOrderBoardContext ];
			// A locked order is titled with the short unavailable text, the same text used for an
			// order that is not yet available.
			strDestinationName = Extensions_String.LocalizeKey( pOrderBoardInfo.TextKey_OrderUnavailable_Details_Short );
			// Order locked.
			CreateLockedState();
		}
		else if ( TimeManager.Get.HasMomentBeenReached( pOrder.MomentAvailable ) && TimeManager.Get.HasMomentBeenReached( pOrder.MomentFillable ) )
		{
			JSON_AssetMap_WB.JSON_OrderBoardInfo pOrderBoardInfo = JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[ m_strOrderBoardContext ];
			// The ready state titles the panel with the requester name at OrderRequesterIndex.
			// CreateReadyState uses the same index for the requester image.
			strDestinationName = Extensions_String.LocalizeKey( pOrderBoardInfo.TextKeys_OrderRequesterNames[ pOrder.OrderRequesterIndex ] );
			// Order is ready.
			CreateReadyState();
		}
		else
		{
			// The available moment is tested before the fillable one. An order whose two moments
			// both lie ahead therefore gets the unavailable text, not the unfillable one. This
			// branch runs only when at least one moment lies ahead, so one of the two cases always
			// matches.
			if ( !TimeManager.Get.HasMomentBeenReached( pOrder.MomentAvailable ) )
			{
				JSON_AssetMap_WB.JSON_OrderBoardInfo pOrderBoardInfo = JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[ m_strOrderBoardContext ];
				strDestinationName = Extensions_String.LocalizeKey( pOrderBoardInfo.TextKey_OrderUnavailable_Details_Short );
			}
			else if ( !TimeManager.Get.HasMomentBeenReached( pOrder.MomentFillable ) )
			{
				JSON_AssetMap_WB.JSON_OrderBoardInfo pOrderBoardInfo = JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[ m_strOrderBoardContext ];
				strDestinationName = Extensions_String.LocalizeKey( pOrderBoardInfo.TextKey_OrderUnfillable_Details_Short );
			}

			// Order was trashed or else is still a available/trashable (case where you select
			// trashable order, and it becomes available while open in details menu).
			CreateTrashedOrWaitState();
		}

		// The title is set after the state builder has run. The requester text is created on the
		// first call and only rewritten afterwards.
		RefreshDestinationText( strDestinationName );
	}

	/// <summary>
	/// The owner calls this every frame. The timer exists only in the waiting state, so the
	/// countdown is read again only there.
	/// </summary>
	public void Update( float fDeltaTime )
	{
		if ( m_pText_Timer != null )
		{
			RefreshTimer();
		}

		// Update the scale of the confirm button (set by a coroutine in the VC, to save view-scripting).
		if ( m_pButton_Confirm != null )
		{
			// The scale is applied every frame even when no pulse runs. vConfirmScale then stays
			// at one, so this has no visible effect.
			m_pButton_Confirm.SetScaleXY( vConfirmScale );
		}
	}

	/// <summary>
	/// Tears the panel down. It closes the resource detail popup, stops the tracked coroutines,
	/// removes the shared floating texts, destroys the widgets, and then calls the base Destroy
	/// last.
	/// </summary>
	public override void Destroy()
	{
		// Ensure detail menu is closed - noting that closing this way is a bit brute force.
		Menu_ResourceDetails pDetailMenu = Menu_ResourceDetails.Get;
		// The popup may have been opened by OnDown_Icon from a cost icon on this panel, so it is
		// closed before the icons are destroyed.
		pDetailMenu.Close();

		// Stops the pulse loop and any pending Handle_Confirm started through TrackCoroutine
		// before the buttons they touch are destroyed.
		StopAllTrackedCoroutines();

		// Cleanup all shared floating text presentation assets.

		// Hard currency spend disabled.
		FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
		// Detail for why hard currency spend is disabled.
		FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey );
		// Tap again confirmation.
		FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext );

		// Destroy lists.
		MTLTK2D.SafeDestroyAndClear( m_lst_pSprite_Checkmarks );

		// Destroy grid.
		RALREVANEngine.SafeDestroy( ref m_pButtonCost_HurryTrash );
		RALREVANEngine.SafeDestroy( ref m_pOrderCost );
		// Destroy text.
		RALREVANEngine.SafeDestroy( ref m_pText_OrderRequester );
		RALREVANEngine.SafeDestroy( ref m_pText_Timer );
		RALREVANEngine.SafeDestroy( ref m_pText_OrderUnavailable );

		// Destroy decals.
		MTLTK2D.SafeDestroy( ref m_pDecal_Trash );
		MTLTK2D.SafeDestroy( ref m_pDecal_Confirm );

		// Destroy buttons.
		MTLTK2D.SafeDestroy( ref m_pButton_Trash );
		MTLTK2D.SafeDestroy( ref m_pButton_Confirm );

		// Destroy list.
		RALREVANEngine.SafeDestroy( ref m_pOrderReward );

		// Destroy sprites.
		MTLTK2D.SafeDestroy( ref m_pSprite_OrderRequester );

		// Destroy cost root.
		MTLTK2D.SafeDestroy( ref m_pOrderCostRootObject );

		// Destroy detail background.
		MTLTK2D.SafeDestroy( ref m_pDetailedBackground );

		// Destroy time-based buttons.
		RALREVANEngine.SafeDestroy( ref m_pButtonCost_HurryRush );
		RALREVANEngine.SafeDestroy( ref m_pHurryRushCost );

		// Destroy root.
		MTLTK2D.SafeDestroy( ref m_pRootObject );

		RALREVANEngine.SafeDestroy( ref m_pText_OrderLocked );

		//
		// Cleanup unhandled floating text.
		//
		FloatingTextManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );

		// Runs after every field has been released through SafeDestroy.
		base.Destroy();
	}

	/// <summary>
	/// Fades each widget that currently exists to fAlpha. Each field is null-checked because the
	/// set of live widgets depends on the state built last. For example, the timer exists only in
	/// the waiting state and the reward list only in the ready state.
	/// </summary>
	public void RefreshAlpha( float fAlpha )
	{
		if ( m_pButton_Trash != null )
		{
			m_pButton_Trash.SetAlpha( fAlpha );
		}

		if ( m_pButton_Confirm != null )
		{
			m_pButton_Confirm.SetAlpha( fAlpha );
		}

		if ( m_pDecal_Trash != null )
		{
			m_pDecal_Trash.SetAlpha( fAlpha );
		}

		if ( m_pDecal_Confirm != null )
		{
			m_pDecal_Confirm.SetAlpha( fAlpha );
		}

		if ( m_pText_OrderRequester != null )
		{
			m_pText_OrderRequester.SetAlpha( fAlpha );
		}

		if ( m_pText_OrderUnavailable != null )
		{
			m_pText_OrderUnavailable.SetAlpha( fAlpha );
		}

		if ( m_pText_Timer != null )
		{
			m_pText_Timer.SetAlpha( fAlpha );
		}

		if ( m_pSprite_OrderRequester != null )
		{
			m_pSprite_OrderRequester.SetAlpha( fAlpha );
		}

		if ( m_pOrderReward != null )
		{
			m_pOrderReward.SetAlpha( fAlpha );
		}

		if ( m_pDetailedBackground != null )
		{
			m_pDetailedBackground.SetAlpha( fAlpha );
		}

		if ( m_pOrderCost != null )
		{
			m_pOrderCost.SetAlpha( fAlpha );
		}

		if ( m_pButtonCost_HurryTrash != null )
		{
			m_pButtonCost_HurryTrash.SetAlpha( fAlpha );
		}

		if ( m_lst_pSprite_Checkmarks != null )
		{
			// Checkmarks are standalone sprites under the cost root rather than part of the cost
			// list, so they are faded one by one.
			foreach ( tk2dSprite sprCheckmark in m_lst_pSprite_Checkmarks )
			{
				sprCheckmark.SetAlpha( fAlpha );
			}
		}

		if ( m_pButtonCost_HurryRush != null )
		{
			m_pButtonCost_HurryRush.SetAlpha( fAlpha );
		}

		if ( m_pHurryRushCost != null )
		{
			m_pHurryRushCost.SetAlpha( fAlpha );
		}
	}
	#endregion

	#region HELPERS
	//
	// Buttons.
	//
	void OnClick_Trash( tk2dUIItem pItem )
	{
		// Notifies the resource detail popup that another item was pressed. It then trashes the
		// order at once, passing the current xp level to the board, and asks the board menu to
		// refresh that order. Trash has no tap-again step and no cost.
		Menu_ResourceDetails.Get.OnClick_OtherUIItem();

		ResourceOrderBoardManager.Get.GetOrderBoard( m_strOrderBoardContext ).TrashOrder( m_iResourceOrderIndex, LevelManager.Get.GetLevel( "xp" ) );

		Menu_ResourceOrderBoard.Get.RefreshOrder( m_iResourceOrderIndex );
	}
	/// <summary>
	/// Handle_Confirm is a coroutine because the resource transaction is itself a coroutine that
	/// must finish before the order can be finalized.
	/// </summary>
	void OnClick_Confirm( tk2dUIItem pItem )
	{
		Menu_ResourceDetails.Get.OnClick_OtherUIItem();

		// Start routine.
		RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_Confirm(), string.Empty ) );
	}
	/// <summary>
	/// Pays to end the wait until MomentAvailable. With hard currency confirmation on, the first
	/// tap only shows the tap-again text and returns. A later tap that the button no longer reports
	/// as first goes on to pay.
	/// </summary>
	void OnClick_HurryTrash( tk2dUIItem pItem )
	{
		Button pButton = pItem.GetComponent<Button>();

		//
		// Confirmation is considered.
		//

		if ( ( SettingsManager.Get.HardCurrencyConfirmation ) && ( pButton.IsFirstClick() ) )
		{
			FloatingTextPresentationManager.Get.PresentText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, Extensions_String.LocalizeKey( JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey ),
			JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, pButton.transform.gameObject, 0 );

			return;
		}

		// The cost is recomputed at click time from the time that is left now. It can therefore
		// differ from the price the button has shown since it was built.
		ResourceCollection cost = GameUtility.GetCost_Hurry( "ResourceOrderBoardHurry_Trash", TimeManager.Get.GetTimeUntilMoment( ResourceOrderBoardManager.Get.GetOrderBoard( m_strOrderBoardContext ).GetOrder( m_iResourceOrderIndex ).MomentAvailable ) );

		// If can afford:
		if (ResourceManager.Get.CanAffordTransaction( cost ) )
		{
			// The board is hurried and the menu refreshed before the cost is applied.
			// Affordability was checked just above.
			ResourceOrderBoardManager.Get.GetOrderBoard( m_strOrderBoardContext ).HurryTrashOrder( m_iResourceOrderIndex );

			// Refresh order.
			Menu_ResourceOrderBoard.Get.RefreshOrder( m_iResourceOrderIndex );

			// Apply transaction.
			ResourceManager.Get.ApplyTransaction( cost );

			AudioManager.Get.PlayAudio( AudioClipContexts.Get.Hurry_General );
		}
		else
		{
			// IAP enabled means that we open the store to this cost.
			if ( FeaturesManager.Get.IsFeatureEnabled( "IAP" ) )
			{
				// The store opens on the first resource code of the cost, so the cost must hold at
				// least one code.
				Menu_ResourceStore.Get.Create( new List<string>( cost.GetResourceCodes() )[ 0 ], "Rush", "OrderBoard" );
			}
			else
			{
				JSON_IAP_Base iap = JSONData.Get.IAP_Base;
				// With IAP off, two floating texts anchored to the pressed button explain the
				// shortfall. The first is given 10 and the detail text 0 for the same argument
				// slot.
				FloatingTextPresentationManager.Get.PresentText(iap.IAPDisabled_FloatTextKey, iap.IAPDisabled_NoResourceMessage.LocalizeKey(),
					iap.IAPDisabled_FloatTextKey, pButton.transform.gameObject, 10 );

				// Show resource detail float text.
				FloatingTextPresentationManager.Get.PresentText(iap.IAPDisabled_ResourceDetail_FloatTextKey, iap.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
					iap.IAPDisabled_ResourceDetail_FloatTextKey, pButton.transform.gameObject, 0, "hc");
			}
		}
	}

	/// <summary>
	/// Pays to end the wait until MomentFillable, with the same tap-again gate and shortfall
	/// handling as the trash hurry. On success it also notifies EventHandler of the rush and logs
	/// the event with the cost. Unlike the trash hurry, it plays no sound.
	/// </summary>
	void OnClick_HurryRush( tk2dUIItem pItem )
	{
		Button pButton = pItem.GetComponent<Button>();

		//
		// Confirmation is considered.
		//

		if ( ( SettingsManager.Get.HardCurrencyConfirmation ) && ( pButton.IsFirstClick() ) )
		{
			FloatingTextPresentationManager.Get.PresentText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, Extensions_String.LocalizeKey( JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey ),
			JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, pButton.transform.gameObject, 0 );

			return;
		}

		// Same tap-again gate as the trash hurry, priced from the time left until MomentFillable
		// with the rush cost key.
		ResourceCollection cost = GameUtility.GetCost_Hurry( "ResourceOrderBoardHurry_Rush", TimeManager.Get.GetTimeUntilMoment( ResourceOrderBoardManager.Get.GetOrderBoard( m_strOrderBoardContext ).GetOrder( m_iResourceOrderIndex ).MomentFillable ) );

		// If can afford:
		if ( ResourceManager.Get.CanAffordTransaction( cost ) )
		{
			ResourceOrderBoardManager.Get.GetOrderBoard( m_strOrderBoardContext ).HurryRushOrder( m_iResourceOrderIndex );

			// The notification goes out after the board has rushed the order and before the menu
			// refresh, so listeners see the updated order.
			EventHandler.Get.Notify_ResourceOrderRushed( m_iResourceOrderIndex, m_strOrderBoardContext );

			// Refresh order.
			Menu_ResourceOrderBoard.Get.RefreshOrder( m_iResourceOrderIndex );

			// Apply transaction.
			ResourceManager.Get.ApplyTransaction( cost );

			// The event is logged after the transaction is applied, using the same cost value that
			// was paid.
			Menu_ResourceOrderBoard.Get.LogEvent_OrderRushed( cost, m_strOrderBoardContext );
		}
		else
		{
			// IAP enabled means that we open the store to this cost.
			if ( FeaturesManager.Get.IsFeatureEnabled( "IAP" ) )
			{
				Menu_ResourceStore.Get.Create( new List<string>( cost.GetResourceCodes() )[ 0 ], "Rush", "OrderBoard" );
			}
			else
			{
				JSON_IAP_Base iap = JSONData.Get.IAP_Base;
				FloatingTextPresentationManager.Get.PresentText(iap.IAPDisabled_FloatTextKey, iap.IAPDisabled_NoResourceMessage.LocalizeKey(),
					iap.IAPDisabled_FloatTextKey, pButton.transform.gameObject, 10 );

				// Show resource detail float text.
				FloatingTextPresentationManager.Get.PresentText(iap.IAPDisabled_ResourceDetail_FloatTextKey, iap.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
					iap.IAPDisabled_ResourceDetail_FloatTextKey, pButton.transform.gameObject, 0, "hc");
			}
		}
	}

	/// <summary>
	/// Attempts to pay the order's resource cost and waits for the attempt to finish. The inner
	/// coroutine fills pResult, which is read after the yield. Success finalizes the order. A
	/// Failed result with IAP off shows the two shortfall texts at the confirm button. Any other
	/// outcome does nothing here.
	/// </summary>
	IEnumerator Handle_Confirm()
	{
		// Cache this off for the duration of the coroutine.
		ResourceOrder pOrder = ResourceOrderBoardManager.Get.GetOrderBoard(m_strOrderBoardContext).GetOrder(m_iResourceOrderIndex);

		ResourceTransactionManager.ResourceTransactionResult pResult = new ResourceTransactionManager.ResourceTransactionResult();
		// TrackCoroutine wraps the transaction routine so that Destroy's StopAllTrackedCoroutines
		// also covers it.
		yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction( pOrder.ResourceCost, "Default",
		pResult, "OrderBoard" ), string.Empty ) );

		if ( pResult.State == ResourceTransactionManager.TransactionResults.Success )
		{
			// The index is read again from the field after the yield, so it is the index set most
			// recently.
			FinalizeOrder( m_iResourceOrderIndex );
		}
		else if(!FeaturesManager.Get.IsFeatureEnabled("IAP") && pResult.State == ResourceTransactionManager.TransactionResults.Failed)
		{
			JSON_IAP_Base iap = JSONData.Get.IAP_Base;

			// The texts anchor to the confirm button's game object, as the hurry handlers anchor
			// to their own buttons.
			FloatingTextPresentationManager.Get.PresentText(iap.IAPDisabled_FloatTextKey, iap.IAPDisabled_NoResourceMessage.LocalizeKey(),
				iap.IAPDisabled_FloatTextKey, m_pButton_Confirm.transform.gameObject, 10 );

			// Show resource detail float text.
			FloatingTextPresentationManager.Get.PresentText(iap.IAPDisabled_ResourceDetail_FloatTextKey, iap.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
				iap.IAPDisabled_ResourceDetail_FloatTextKey, m_pButton_Confirm.transform.gameObject, 0, "hc");
		}
	}

	void FinalizeOrder( int iOrderIndex )
	{
		// The departure notice, sent only when the simulation does not skip order presentation,
		// hands the filled order to its train before the board replaces it with the next order;
		// the order is completed before the board menu is destroyed.
		if ( !SimulationManager.Get.ShouldIgnoreResourceOrderPresentation() )
		{
			EventHandler.Get.Notify_ResourceOrderDeparting( iOrderIndex, m_strOrderBoardContext );
		}

		ResourceOrderBoardManager.Get.GetOrderBoard( m_strOrderBoardContext ).CompleteOrder( iOrderIndex );

		Menu_ResourceOrderBoard.Get.Destroy();
	}

	/// <summary>
	/// Alternates the confirm scale between one and 1.25 for as long as m_bPulseConfirm stays true.
	/// Each leg starts from the current vConfirmScale, so a leg that stopped early restarts from
	/// where it left off. Starting at one, the first leg grows to 1.25 and the second shrinks back
	/// to one.
	/// </summary>
	IEnumerator Handle_PulseConfirm()
	{
		Vector2 vLargeScale = new Vector2( 1.25f, 1.25f );

		// The flag is checked once per full cycle. When it clears, the running leg exits at its
		// next frame, the next leg exits at once, and then the loop ends.
		while ( m_bPulseConfirm )
		{
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_ScaleConfirm( vConfirmScale, vLargeScale ), string.Empty ) );
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_ScaleConfirm( vConfirmScale, Vector2.one ), string.Empty ) );
		}
	}

	/// <summary>
	/// Lerps vConfirmScale by the progressor's 0 to 1 progress, which advances by engine delta time
	/// each frame. For example, at progress 0.5 between one and 1.25 the scale is 1.125.
	/// </summary>
	IEnumerator Handle_ScaleConfirm( Vector2 vStartScale, Vector2 vEndScale )
	{
		Progressor_0to1 pProg = new Progressor_0to1( 1f );

		// Note - checking m_bPulse confirm currently within routine - but
		// we may want the pulse to be able to stop mid-scale - as
		// set up now - it'd be a "soft stop".
		while ( ( m_bPulseConfirm ) && ( !pProg.Finished ) )
		{
			pProg.Update( RALREVANEngine.Get.DeltaTime );
			vConfirmScale = Vector2.Lerp( vStartScale, vEndScale, pProg.Progress );
			yield return CoroutineCaches.NextFrame;
		}
	}

	/// <summary>
	/// Passed to the ready-state cost list. It looks up the production good from the button info
	/// stored on the pressed icon and opens the resource detail popup anchored to that icon.
	/// </summary>
	void OnDown_Icon( tk2dUIItem pItem )
	{
		ProductionGoodSpec productionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec( UIResourceCost.GetButtonInfo( pItem ) );
		Menu_ResourceDetails.Get.Create( pItem.transform, 0, productionGoodSpec.ID,
		Menu_ResourceDetails.Appearance.SimpleWithCountLinkAndTime );
	}

	/// <summary>
	/// Enables or disables both buttons together. Both buttons and both decals must already exist,
	/// because the activate and deactivate helpers dereference those fields without checks.
	/// </summary>
	void FlipButtons( JSON_AssetMap_TK2D.JSON_ButtonConfig pGoButtonConfig,
		JSON_AssetMap_TK2D.JSON_ButtonConfig pTrashButtonConfig, bool bEnabling )
	{
		if ( bEnabling )
		{
			// Enable "Confirm" - should pretty much always be enabled.
			ActivateGoButton( pGoButtonConfig );

			// Enable "Trash".
			ActivateTrashButton( pTrashButtonConfig );
		}
		else
		{
			// Disable "Confirm".
			DeactivateGoButton( pGoButtonConfig );

			// Disable "Trash".
			DeactivateTrashButton( pTrashButtonConfig );
		}
	}

	/// <summary>
	/// Builds the confirm button and its decal only when no button exists. An existing button is
	/// left unchanged, so callers set its enabled state through ActivateGoButton or
	/// DeactivateGoButton.
	/// </summary>
	void CreateGoButton( JSON_AssetMap_TK2D.JSON_ButtonConfig pGoButtonConfig, bool bEnabled )
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		string strPressedImage = pGoButtonConfig.Asset_Pressed;
		string strNormalImage = pGoButtonConfig.Asset_Normal;
		string strGoImage = pGoButtonConfig.Asset_Decal;

		if ( m_pButton_Confirm == null )
		{
			// Create button.
			m_pButton_Confirm = TK2DFactory.Get.CreateButton( null, strNormalImage, strPressedImage, null, null, (float)LocalSpriteDepth.Button, null, null, null, null, OnClick_Confirm, m_pRootObject.transform );
			m_pButton_Confirm.SetPositionXY( pGoButtonConfig.Pos.V2 );

			// Create decal.
			if ( m_pDecal_Confirm == null )
			{
				// The decal is parented to the button at local depth -1, so it moves with the
				// button and is the target of its Default animation.
				m_pDecal_Confirm = TK2DFactory.Get.CreateSprite( null, strGoImage, -1f, m_pButton_Confirm.transform );
				m_pDecal_Confirm.SetPositionXY( pGoButtonConfig.Offset_Decal.V2 );
			}

			// A disabled button has no collider and uses the alternate material on both its normal
			// sprite and its decal, matching DeactivateGoButton.
			if ( !bEnabled )
			{
				m_pButton_Confirm.DisableCollider();
				m_pButton_Confirm.GetNormalSprite().SwitchToAlternateMaterial();
				m_pDecal_Confirm.SwitchToAlternateMaterial();
			}

			// Register animation.
			m_pButton_Confirm.RegisterAnimation( "Default", m_pDecal_Confirm.transform );
		}

		MTLTK2D.Get.PopRenderLayer();
	}

	/// <summary>
	/// Same steps as CreateGoButton for the trash button, wired to OnClick_Trash.
	/// </summary>
	void CreateTrashButton( JSON_AssetMap_TK2D.JSON_ButtonConfig pTrashButtonConfig, bool bEnabled )
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		string strNormalImage = pTrashButtonConfig.Asset_Normal;
		string strPressedImage = pTrashButtonConfig.Asset_Pressed;
		string strTrashImage = pTrashButtonConfig.Asset_Decal;

		if ( m_pButton_Trash == null )
		{
			// Create button.
			m_pButton_Trash = TK2DFactory.Get.CreateButton( null, strNormalImage, strPressedImage, null, null, (float)LocalSpriteDepth.Button, null, null, null, null, OnClick_Trash, m_pRootObject.transform );
			m_pButton_Trash.SetPositionXY( pTrashButtonConfig.Pos.V2 );

			// Create decal.
			if ( m_pDecal_Trash == null )
			{
				m_pDecal_Trash = TK2DFactory.Get.CreateSprite( null, strTrashImage, -1f, m_pButton_Trash.transform );
				m_pDecal_Trash.SetPositionXY( pTrashButtonConfig.Offset_Decal.V2 );
			}

			if ( !bEnabled )
			{
				m_pButton_Trash.DisableCollider();
				m_pButton_Trash.GetNormalSprite().SwitchToAlternateMaterial();
				m_pDecal_Trash.SwitchToAlternateMaterial();
			}

			// Register animation.
			m_pButton_Trash.RegisterAnimation( "Default", m_pDecal_Trash.transform );
		}

		MTLTK2D.Get.PopRenderLayer();
	}
	/// <summary>
	/// Reverses DeactivateGoButton: it restores the collider and base materials and re-applies the
	/// pressed sprite from the config.
	/// </summary>
	void ActivateGoButton( JSON_AssetMap_TK2D.JSON_ButtonConfig pGoButtonConfig )
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		m_pButton_Confirm.EnableCollider();
		m_pButton_Confirm.GetNormalSprite().SwitchToBaseMaterial();
		m_pButton_Confirm.SetPressedSprite( pGoButtonConfig.Asset_Pressed );
		m_pDecal_Confirm.SwitchToBaseMaterial();

		MTLTK2D.Get.PopRenderLayer();
	}
	/// <summary>
	/// Changes only the collider and the materials. The pressed sprite is left as it was.
	/// </summary>
	void DeactivateGoButton( JSON_AssetMap_TK2D.JSON_ButtonConfig pGoButtonConfig )
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		m_pButton_Confirm.DisableCollider();
		m_pButton_Confirm.GetNormalSprite().SwitchToAlternateMaterial();
		m_pDecal_Confirm.SwitchToAlternateMaterial();

		MTLTK2D.Get.PopRenderLayer();
	}
	/// <summary>
	/// Trash-button counterpart of ActivateGoButton.
	/// </summary>
	void ActivateTrashButton( JSON_AssetMap_TK2D.JSON_ButtonConfig pTrashButtonConfig )
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		m_pButton_Trash.EnableCollider();
		m_pButton_Trash.GetNormalSprite().SwitchToBaseMaterial();
		m_pButton_Trash.SetPressedSprite( pTrashButtonConfig.Asset_Pressed );
		m_pDecal_Trash.SwitchToBaseMaterial();

		MTLTK2D.Get.PopRenderLayer();
	}
	/// <summary>
	/// Trash-button counterpart of DeactivateGoButton.
	/// </summary>
	void DeactivateTrashButton( JSON_AssetMap_TK2D.JSON_ButtonConfig pTrashButtonConfig )
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		m_pButton_Trash.DisableCollider();
		m_pButton_Trash.GetNormalSprite().SwitchToAlternateMaterial();
		m_pDecal_Trash.SwitchToAlternateMaterial();

		MTLTK2D.Get.PopRenderLayer();
	}

	/// <summary>
	/// Formats the time until the next unmet moment, available first and then fillable, in the
	/// D_H_M_S_Max2Fields format. Once both moments have passed, strTime stays null and the text
	/// receives null. m_pText_Timer must exist, which Update checks and CreateTrashedOrWaitState
	/// ensures.
	/// </summary>
	void RefreshTimer()
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		ResourceOrder pOrder = ResourceOrderBoardManager.Get.GetOrderBoard(m_strOrderBoardContext).GetOrder(m_iResourceOrderIndex);
		string strTime = null;
		if ( !TimeManager.Get.HasMomentBeenReached( pOrder.MomentAvailable ) )
		{
			strTime = RALREVAN.Util.Text.GetTimeText( TimeManager.Get.GetTimeUntilMoment( pOrder.MomentAvailable ), RALREVAN.Util.Text.TimeFormat.D_H_M_S_Max2Fields );
		}
		else if ( !TimeManager.Get.HasMomentBeenReached( pOrder.MomentFillable ) )
		{
			strTime = RALREVAN.Util.Text.GetTimeText( TimeManager.Get.GetTimeUntilMoment( pOrder.MomentFillable ), RALREVAN.Util.Text.TimeFormat.D_H_M_S_Max2Fields );
		}

		m_pText_Timer.SetText( strTime );

		MTLTK2D.Get.PopRenderLayer();
	}

	/// <summary>
	/// Builds the ready state. It clears the waiting and locked widgets, shows the requester image,
	/// builds the reward and cost lists, enables both buttons, and adds a checkmark to each cost
	/// entry the player already covers. The confirm pulse runs only when nothing is missing.
	/// </summary>
	void CreateReadyState()
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		ResourceOrder pOrder = ResourceOrderBoardManager.Get.GetOrderBoard( m_strOrderBoardContext ).GetOrder( m_iResourceOrderIndex );

		JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard pConfig = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.PositioningContexts[ JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.OrderBoardContextToPositioningContext[ m_strOrderBoardContext ] ];
		// The positioning context name keys the menu grid config and is put into the icon object
		// names.
		string strResourceOrderBoardPositionContext = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.OrderBoardContextToPositioningContext[ m_strOrderBoardContext ];

		//
		// Destroy various UI elements.
		//

		// Destroy floating text.
		// Hard currency spend disabled.
		FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
		// Detail for why hard currency spend is disabled.
		FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey );
		// Tap again confirmation.
		FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext );

		// The buttons are destroyed here along with the waiting and locked widgets. CreateGoButton
		// and CreateTrashButton then rebuild them rather than reusing buttons left disabled by
		// another state.
		RALREVANEngine.SafeDestroy( ref m_pText_OrderUnavailable );
		RALREVANEngine.SafeDestroy( ref m_pText_Timer );
		RALREVANEngine.SafeDestroy( ref m_pButtonCost_HurryTrash );
		MTLTK2D.SafeDestroy( ref m_pButton_Confirm );
		MTLTK2D.SafeDestroy( ref m_pDecal_Confirm );
		MTLTK2D.SafeDestroy( ref m_pButton_Trash );
		MTLTK2D.SafeDestroy( ref m_pDecal_Trash );
		MTLTK2D.SafeDestroy( ref m_pHurryTrashBackground );
		RALREVANEngine.SafeDestroy( ref m_pHurryRushCost );
		RALREVANEngine.SafeDestroy( ref m_pText_OrderLocked );

		// Also clears the shortfall and tap-again texts through FloatingTextManager.
		DestroyHurryTrashDisplay();
		DestroyHurryRushDisplay();

		// Set image.
		ChangeOrderSprite( pOrder.OrderRequesterIndex );

		// Re-instantiate display for this order.
		m_pOrderReward = new UIResourceCostList( pOrder.ResourceReward, JSONData.Get.Menus_WB.ResourceOrderBoard.Contexts[ strResourceOrderBoardPositionContext ].ResourceGrid_Details_Reward, 5,
		"Resource Order Board Details Reward Icon (<ORDER_BOARD_POSITIONING_CONTEXT>)".Replace("<ORDER_BOARD_POSITIONING_CONTEXT>", strResourceOrderBoardPositionContext), m_pRootObject.transform, false, false );

		//
		// Create recycling button for this order.
		//

		JSON_AssetMap_TK2D.JSON_ButtonConfig pTrashButtonConfig = pConfig.ResourceOrderDetails.ButtonConfig_Trash;
		// Created enabled and then activated again below, which also re-applies the pressed
		// sprite.
		CreateTrashButton( pTrashButtonConfig, true );

		//
		// Create "confirm" button for this order.
		//

		JSON_AssetMap_TK2D.JSON_ButtonConfig pGoButtonConfig = pConfig.ResourceOrderDetails.ButtonConfig_Confirm;
		CreateGoButton( pGoButtonConfig, true );

		//
		// Set button collider and material based on boolean condition.
		//

		ActivateGoButton( pGoButtonConfig );
		ActivateTrashButton( pTrashButtonConfig );

		JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pDetailedBackgroundConfig = pConfig.ResourceOrderDetails.SpriteConfig_CostBackground;
		// The shared background is reshaped to the cost background config and reparented under the
		// cost root.
		CreateDetailBackground( pDetailedBackgroundConfig, m_pOrderCostRootObject.transform );

		//
		// Cleanup and create cost/reward lists.
		//

		// Create requirements for this order.
		m_pOrderCost = new UIResourceCostList(
			pOrder.ResourceCost, JSONData.Get.Menus_WB.ResourceOrderBoard.Contexts[ strResourceOrderBoardPositionContext ].ResourceGrid_Details_Requirements, 5,
			"Resource Order Board Details Cost Icon (<ORDER_BOARD_POSITIONING_CONTEXT>)".Replace("<ORDER_BOARD_POSITIONING_CONTEXT>", strResourceOrderBoardPositionContext), m_pOrderCostRootObject.transform, false, false, ResourceManager.Get.GetFullResourceCollection(), Color.red, null, OnDown_Icon );

		//
		// Figure out what check marks need to drawn for the user.
		//

		m_lst_pSprite_Checkmarks = new List<tk2dSprite>();
		// A null result is treated below as nothing missing. Otherwise a per-code count of zero
		// also counts as covered.
		ResourceCollection missingResources = ResourceManager.Get.GetResourcesNeededToCompleteTransaction( pOrder.ResourceCost );
		foreach ( UIResourceCost resourceCost in m_pOrderCost.ResourceCostList )
		{
			// Dirty - but could be "0 diff" - missing resource providing 0 resources - may not have a need
			// to "cover".
			if ( ( missingResources == null ) || ( missingResources.GetResourceCount( resourceCost.ResourceCode ) == 0 ) )
			{
				// Checkmarks are dirty - set positions after creation - confirm if needs to be renamed.
				tk2dSprite sprCheckmark = TK2DFactory.Get.CreateSprite( null, JSONData.Get.AssetMap_WB.OrderBoardDetails.Asset_OrderCheckmark, (float)LocalSpriteDepth.Button, m_pOrderCostRootObject.transform );
				// The checkmark sits at the amount text's position plus the configured offset. For
				// example, an amount at (40, 10) with an offset of (12, -4) puts the checkmark at
				// (52, 6).
				sprCheckmark.SetPositionXY( resourceCost.Text_Amount.GetPositionXY() );
				sprCheckmark.TranslateXY( JSONData.Get.AssetMap_WB.OrderBoardDetails.Pos_OrderCheckmark.V2 );

				m_lst_pSprite_Checkmarks.Add( sprCheckmark );
			}
		}

		//
		// Trigger confirm pulse as applicable.
		//

		vConfirmScale = Vector2.one;
		// The pulse starts only if it is not already running, so rebuilding the ready state never
		// starts a second loop. When resources are missing, the flag is cleared and a running
		// pulse stops at its next check.
		if ( ( missingResources == null ) && ( !m_bPulseConfirm ) )
		{
			m_bPulseConfirm = true;
			RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_PulseConfirm(), string.Empty ) );
		}
		else if( missingResources != null )
		{
			m_bPulseConfirm = false;
		}

		MTLTK2D.Get.PopRenderLayer();
	}

	/// <summary>
	/// Builds the waiting state for an order whose available or fillable moment still lies ahead.
	/// It shows the default requester image, the long unavailable or unfillable text, disabled
	/// buttons and a countdown, plus a hurry button for whichever moment is still pending.
	/// </summary>
	void CreateTrashedOrWaitState()
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		ResourceOrder pOrder = ResourceOrderBoardManager.Get.GetOrderBoard(m_strOrderBoardContext).GetOrder(m_iResourceOrderIndex);

		JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard pConfig = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.PositioningContexts[ JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.OrderBoardContextToPositioningContext[ m_strOrderBoardContext ] ];

		//
		// Cleanup existing time-based button state profile.
		//

		// Destroy floating text.
		// Hard currency spend disabled.
		FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
		// Detail for why hard currency spend is disabled.
		FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey );
		// Tap again confirmation.
		FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext );

		// The buttons are destroyed so that the calls below rebuild them disabled. A reused button
		// from the ready state would keep its collider until FlipButtons runs.
		MTLTK2D.SafeDestroy( ref m_pButton_Confirm );
		MTLTK2D.SafeDestroy( ref m_pDecal_Confirm );
		MTLTK2D.SafeDestroy( ref m_pButton_Trash );
		MTLTK2D.SafeDestroy( ref m_pDecal_Trash );
		RALREVANEngine.SafeDestroy( ref m_pButtonCost_HurryRush );
		RALREVANEngine.SafeDestroy( ref m_pHurryRushCost );
		RALREVANEngine.SafeDestroy( ref m_pText_OrderLocked );

		// Stops the pulse loop at its next frame check, and the reset puts the button back at
		// normal scale.
		m_bPulseConfirm = false;
		vConfirmScale = Vector2.one;

		// Handle trashed.
		int nIndexTrash = JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[ m_strOrderBoardContext ].OrderRequesterImages.Length - 1;
		ChangeOrderSprite( nIndexTrash );

		// Stays null only if both moments have been reached by the time this runs.
		string strUnavailabilityText = null;

		if ( !TimeManager.Get.HasMomentBeenReached( pOrder.MomentAvailable ) )
		{
			strUnavailabilityText = Extensions_String.LocalizeKey( JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[ m_strOrderBoardContext ].TextKey_OrderUnavailable_Details_Long );
		}
		else if ( !TimeManager.Get.HasMomentBeenReached( pOrder.MomentFillable ) )
		{
			strUnavailabilityText = Extensions_String.LocalizeKey( JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[ m_strOrderBoardContext ].TextKey_OrderUnfillable_Details_Long );
		}

		// An existing unavailable text is reused, and only its string is replaced.
		if ( m_pText_OrderUnavailable == null )
		{
			m_pText_OrderUnavailable = new RALREVANText( pConfig.ResourceOrderDetails.TextConfig_Unavailable, (float)LocalSpriteDepth.Text, m_pRootObject.transform, MTLTK2D.Get.CurrentRenderLayer, strUnavailabilityText );
		}
		else
		{
			m_pText_OrderUnavailable.SetText( strUnavailabilityText );
		}

		//
		// Create recycling button for this order.
		//

		JSON_AssetMap_TK2D.JSON_ButtonConfig pTrashButtonConfig = pConfig.ResourceOrderDetails.ButtonConfig_Trash;
		CreateTrashButton( pTrashButtonConfig, false );

		//
		// Create "confirm" button for this order.
		//

		JSON_AssetMap_TK2D.JSON_ButtonConfig pGoButtonConfig = pConfig.ResourceOrderDetails.ButtonConfig_Confirm;
		CreateGoButton( pGoButtonConfig, false );

		//
		// Create order timer.
		//

		if ( m_pText_Timer == null )
		{
			// The timer is created with a single space and filled right away by RefreshTimer.
			// Update refreshes it after that.
			m_pText_Timer = new RALREVANText( pConfig.ResourceOrderDetails.TextConfig_Timer, (float)LocalSpriteDepth.Text, m_pRootObject.transform, MTLTK2D.Get.CurrentRenderLayer, " ");
		}
		RefreshTimer();

		JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pDetailedBackgroundConfig = pConfig.ResourceOrderDetails.SpriteConfig_CostBackgroundTrashed;
		// The trashed background is applied first. A hurry display created below replaces it with
		// the hurry background, because both share the one sliced sprite.
		CreateDetailBackground( pDetailedBackgroundConfig, m_pOrderCostRootObject.transform );

		//
		// Figure out whether we should be making hurry trash or hurry rush grid.
		//

		if ( !TimeManager.Get.HasMomentBeenReached( pOrder.MomentAvailable ) )
		{
			// Only one hurry display exists at a time: the other is destroyed before this one is
			// created. Each display is priced once, when it is built.
			DestroyHurryRushDisplay();
			CreateHurryTrashDisplay();
		}
		else if ( !TimeManager.Get.HasMomentBeenReached( pOrder.MomentFillable ) )
		{
			DestroyHurryTrashDisplay();
			CreateHurryRushDisplay();
		}

		//
		// Set button collider and material based on boolean condition.
		//

		FlipButtons( pConfig.ResourceOrderDetails.ButtonConfig_Confirm, pConfig.ResourceOrderDetails.ButtonConfig_Trash, false );

		MTLTK2D.Get.PopRenderLayer();
	}

	/// <summary>
	/// Builds the locked state. It clears the waiting-state widgets, shows the default requester
	/// image and disabled buttons, shows the locked text using the unavailable text layout, and
	/// applies the trashed background.
	/// </summary>
	void CreateLockedState()
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		//
		// Cleanup existing time-based button state based if it exists.
		//

		RALREVANEngine.SafeDestroy( ref m_pText_OrderUnavailable );
		// The timer is destroyed, so Update stops refreshing it.
		RALREVANEngine.SafeDestroy( ref m_pText_Timer );
		MTLTK2D.SafeDestroy( ref m_pHurryTrashBackground );
		RALREVANEngine.SafeDestroy( ref m_pButtonCost_HurryTrash );
		RALREVANEngine.SafeDestroy( ref m_pHurryRushCost );

		DestroyHurryTrashDisplay();
		DestroyHurryRushDisplay();

		// Handle trashed.
		int nIndexTrash = JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[ m_strOrderBoardContext ].OrderRequesterImages.Length - 1;
		ChangeOrderSprite( nIndexTrash );

		JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard pConfig = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.PositioningContexts[ JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.OrderBoardContextToPositioningContext[ m_strOrderBoardContext ] ];

		//
		// Create recycling button for this order.
		//

		JSON_AssetMap_TK2D.JSON_ButtonConfig pTrashButtonConfig = pConfig.ResourceOrderDetails.ButtonConfig_Trash;
		// An existing button is reused as it is, since CreateTrashButton skips existing buttons.
		// The explicit deactivate calls below are what disable the buttons in that case.
		CreateTrashButton( pTrashButtonConfig, false );

		//
		// Create "confirm" button for this order.
		//

		JSON_AssetMap_TK2D.JSON_ButtonConfig pGoButtonConfig = pConfig.ResourceOrderDetails.ButtonConfig_Confirm;
		CreateGoButton( pGoButtonConfig, false );

		DeactivateGoButton( pGoButtonConfig );
		DeactivateTrashButton( pTrashButtonConfig );

		//
		// Create order locked definition.
		//

		string strOrderLockedText = Extensions_String.LocalizeKey( JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[ m_strOrderBoardContext ].TextKey_OrderLocked );

		// The locked text keeps the string it was created with. An existing locked text is not
		// rewritten.
		if ( m_pText_OrderLocked == null )
		{
			m_pText_OrderLocked = new RALREVANText( pConfig.ResourceOrderDetails.TextConfig_Unavailable, (float)LocalSpriteDepth.Text, m_pRootObject.transform, MTLTK2D.Get.CurrentRenderLayer, strOrderLockedText );
		}

		JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pDetailedBackgroundConfig = pConfig.ResourceOrderDetails.SpriteConfig_CostBackgroundTrashed;
		CreateDetailBackground( pDetailedBackgroundConfig, m_pOrderCostRootObject.transform );

		MTLTK2D.Get.PopRenderLayer();
	}

	/// <summary>
	/// Creates the requester title from the trashed title config on first use and afterwards only
	/// replaces its string. All three states share this one text.
	/// </summary>
	void RefreshDestinationText( string strName )
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard pConfig = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.PositioningContexts[ JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.OrderBoardContextToPositioningContext[ m_strOrderBoardContext ] ];

		if ( m_pText_OrderRequester == null )
		{
			m_pText_OrderRequester = new RALREVANText( pConfig.ResourceOrderDetails.TextConfig_RequesterTitleTrashed, (float)LocalSpriteDepth.Text, m_pRootObject.transform, MTLTK2D.Get.CurrentRenderLayer, strName );
		}
		else
		{
			m_pText_OrderRequester.SetText( strName );
		}

		MTLTK2D.Get.PopRenderLayer();
	}

	/// <summary>
	/// Builds the paid button that ends the wait until MomentAvailable, priced from the remaining
	/// time when it is built. An existing button is kept with its old price, while
	/// OnClick_HurryTrash prices again on each click.
	/// </summary>
	void CreateHurryTrashDisplay()
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards pScreenPositions_ResourceOrderBoards = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards;
		JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard pConfig = pScreenPositions_ResourceOrderBoards.PositioningContexts[ pScreenPositions_ResourceOrderBoards.OrderBoardContextToPositioningContext[ m_strOrderBoardContext ] ];

		string strResourceOrderBoardPositionContext = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.OrderBoardContextToPositioningContext[ m_strOrderBoardContext ];

		if ( m_pButtonCost_HurryTrash == null)
		{
			ResourceCollection cost = GameUtility.GetCost_Hurry( "ResourceOrderBoardHurry_Trash", TimeManager.Get.GetTimeUntilMoment( ResourceOrderBoardManager.Get.GetOrderBoard( m_strOrderBoardContext ).GetOrder( m_iResourceOrderIndex ).MomentAvailable ) );
			m_pButtonCost_HurryTrash = new UIButtonWithCost( m_pRootObject, (int)LocalSpriteDepth.ButtonWithCost_Min,
				pConfig.ResourceOrderDetails.ButtonWithCostConfig_TrashRush,
				cost, "Resource Order Board Details Hurry Icon (<ORDER_BOARD_POSITIONING_CONTEXT>)".Replace("<ORDER_BOARD_POSITIONING_CONTEXT>", strResourceOrderBoardPositionContext ), OnClick_HurryTrash, this );
		}

		// The hurry background replaces whatever config the shared detail background had before.
		JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pDetailedBackgroundConfig = pConfig.ResourceOrderDetails.SpriteConfig_HurryBackground;
		CreateDetailBackground( pDetailedBackgroundConfig, m_pOrderCostRootObject.transform );

		MTLTK2D.Get.PopRenderLayer();
	}

	/// <summary>
	/// Same as CreateHurryTrashDisplay, but for the wait until MomentFillable, using the rush cost
	/// key, the HurryRush button config and OnClick_HurryRush.
	/// </summary>
	void CreateHurryRushDisplay()
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards pScreenPositions_ResourceOrderBoards = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards;
		JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard pConfig = pScreenPositions_ResourceOrderBoards.PositioningContexts[ pScreenPositions_ResourceOrderBoards.OrderBoardContextToPositioningContext[ m_strOrderBoardContext ] ];

		string strResourceOrderBoardPositionContext = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.OrderBoardContextToPositioningContext[ m_strOrderBoardContext ];

		if ( m_pButtonCost_HurryRush == null )
		{
			// Priced from the time left until MomentFillable, the same basis the rush click uses.
			ResourceCollection cost = GameUtility.GetCost_Hurry( "ResourceOrderBoardHurry_Rush", TimeManager.Get.GetTimeUntilMoment( ResourceOrderBoardManager.Get.GetOrderBoard( m_strOrderBoardContext ).GetOrder( m_iResourceOrderIndex ).MomentFillable ) );
			m_pButtonCost_HurryRush = new UIButtonWithCost( m_pRootObject, (int)LocalSpriteDepth.ButtonWithCost_Min,
				pConfig.ResourceOrderDetails.ButtonWithCostConfig_HurryRush,
				cost, "Resource Order Board Details Hurry Icon (<ORDER_BOARD_POSITIONING_CONTEXT>)".Replace("<ORDER_BOARD_POSITIONING_CONTEXT>", strResourceOrderBoardPositionContext ), OnClick_HurryRush, this );
		}

		JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pDetailedBackgroundConfig = pConfig.ResourceOrderDetails.SpriteConfig_HurryBackground;
		CreateDetailBackground( pDetailedBackgroundConfig, m_pOrderCostRootObject.transform );

		MTLTK2D.Get.PopRenderLayer();
	}

	/// <summary>
	/// Shows the image at nSelectedIndex from this context's requester image list. A null or empty
	/// entry destroys the sprite instead, so a state can show no image. The index must lie within
	/// the list.
	/// </summary>
	void ChangeOrderSprite( int nSelectedIndex )
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		string strSpriteName = JSONData.Get.AssetMap_WB.OrderBoardInfoByContext[ m_strOrderBoardContext ].OrderRequesterImages[ nSelectedIndex ];

		if ( ( strSpriteName != null ) && ( strSpriteName.Length > 0 ) )
		{
			if ( m_pSprite_OrderRequester == null )
			{
				m_pSprite_OrderRequester = TK2DFactory.Get.CreateSprite( null, strSpriteName, (float)LocalSpriteDepth.BackLayer, m_pRootObject.transform );
				// The position comes from the config the constructor cached, not from a fresh
				// lookup.
				m_pSprite_OrderRequester.SetPositionXY( m_pConfig.ResourceOrderDetails.Pos_Image_OrderRequester.V2 );
			}
			else
			{
				// Alpha is reset to full because RefreshAlpha may have faded the sprite that is
				// being reused.
				m_pSprite_OrderRequester.SetAlpha( 1f );
				m_pSprite_OrderRequester.SafeSetSprite( strSpriteName );
			}
		}
		else
		{
			MTLTK2D.SafeDestroy( ref m_pSprite_OrderRequester );
		}

		MTLTK2D.Get.PopRenderLayer();
	}

	void DestroyHurryTrashDisplay()
	{
		// Called before the rush display is built and whenever the panel leaves the waiting state.
		RALREVANEngine.SafeDestroy( ref m_pButtonCost_HurryTrash );

		// Destroy hard currency text.
		FloatingTextManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
		// Destroy tap again confirmation.
		FloatingTextManager.Get.DestroyText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext );
	}

	void DestroyHurryRushDisplay()
	{
		// Called before the trash display is built and whenever the panel leaves the waiting
		// state.
		RALREVANEngine.SafeDestroy( ref m_pButtonCost_HurryRush );

		// Destroy floating text.
		FloatingTextManager.Get.DestroyText( JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
	}

	/// <summary>
	/// One sliced background is shared by every state. The first call creates it and later calls
	/// swap its borders and sprite. Every call re-applies the parent, position, size, color and
	/// anchor from the given config, so the last call in a state decides how it looks.
	/// </summary>
	void CreateDetailBackground( JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pDetailedBackgroundConfig, Transform pParent )
	{
		MTLTK2D.Get.PushRenderLayer( 9 );

		if ( m_pDetailedBackground == null )
		{
			m_pDetailedBackground = TK2DFactory.Get.CreateSlicedSprite( null, pDetailedBackgroundConfig.Asset, pDetailedBackgroundConfig.Borders, (float)LocalSpriteDepth.DetailedBackground, pParent );
		}
		else
		{
			m_pDetailedBackground.SetBorders( pDetailedBackgroundConfig.Borders.ToBorders() );
			m_pDetailedBackground.SafeSetSprite( pDetailedBackgroundConfig.Asset );
		}

		// For safety - we set parent explicitly.
		m_pDetailedBackground.transform.SetParent( pParent );

		m_pDetailedBackground.SetPositionXY( pDetailedBackgroundConfig.Pos.V2 );
		m_pDetailedBackground.SetDimensions( pDetailedBackgroundConfig.Size.V2 );
		m_pDetailedBackground.SetColor( pDetailedBackgroundConfig.Color.ToColor() );
		m_pDetailedBackground.anchor = pDetailedBackgroundConfig.Anchor;

		MTLTK2D.Get.PopRenderLayer();
	}
	#endregion
}

} // namespace RALREVAN.WB
