using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.WB;
using RALREVAN.TK2D;
using static RALREVAN.WB.JSON_Menus_WB;

namespace RALREVAN.WB2D
{
    /// <summary>
    /// Context menu for production buildings with a multi-slot queue; goods dropped on the building
    /// or the queue are queued, and the queue's slots preview where the good would go.
    /// </summary>
    public class Menu_Context_Building_ProductionQueue : Menu_Context_Building_Production_Base
    {
        #region Implementation

        #region Public Members

        #region Properties

        protected UIQueueSlotList QueueSlotList
        {
            get
            {
                return m_pQueueSlotList;
            }
        }

        protected GameObject QueueParent
        {
            get
            {
                return m_pParentObject_Queue;
            }
        }

		#endregion

		#region API

		public override void Create( ProductionStructure pProductionStructure, WorldObject pWorldObject, JSON_View_Paged_DraggableEntries pViewConfig = null )
		{
			base.Create( pProductionStructure, pWorldObject );

		    if( m_pParentObject_Queue == null )
		    {
			    m_pParentObject_Queue = MTLTK2D.Get.CreateEmptyGameObject("Production Queue", PositionParent );
			    // Multiplying the parent's local position by -1 cancels its offset, so the queue
			    // root sits at the configured position relative to the menu origin and not
			    // relative to the parent.
			    m_pParentObject_Queue.transform.SetPositionXY( PositionParent.transform.GetLocalPositionXY() * -1f + JSONData.Get.Menus_WB.Context_Building_ProductionQueue.Pos_QueueRoot.V2 );
		    }

		    // Created on every Create, even when the queue parent already exists, so the slot list
		    // always matches the current structure.
		    m_pQueueSlotList = CreateUIQueueSlotList();

			FinishCreation();
		}

		public override void Destroy()
		{
			// Coroutines are stopped first so that a pending queue attempt cannot touch the slot
			// list after it has been destroyed.
			StopAllTrackedCoroutines();
			RALREVANEngine.SafeDestroy(ref m_pQueueSlotList);
			MTLTK2D.SafeDestroy(ref m_pParentObject_Queue);

			// Clears any "IAP disabled" hint left over from this menu so that it does not linger
			// after the menu closes.
			FloatingTextManager.Get.DestroyText( RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );

			base.Destroy();
		}

		public override void Update( float fDeltaTime )
		{
			base.Update( fDeltaTime );

			m_pQueueSlotList.Update( fDeltaTime );
		}

		public override void Notify_ProductionGoodFinished( RALREVAN.WB.ProductionStructure pProductionStructure )
		{
		    base.Notify_ProductionGoodFinished( pProductionStructure );

		    // The notification can come from other structures, so the slots are refreshed only for
		    // the one this menu shows.
		    if( Structure == pProductionStructure )
		    {
				RefreshQueueSlotList();
		    }
		}

		public virtual void RefreshQueueSlotList()
		{
			if( m_pQueueSlotList != null )
			{
				m_pQueueSlotList.RefreshQueueSlots();
			}
		}

		#endregion

		#endregion

		#region Protected Members

		/// <summary>
		/// Both hints are anchored to the parent of the slot that was tried, so they appear next to
		/// that slot and not at the menu root.
		/// </summary>
		protected override void HandleIAPDisabled( int iQueueSlot )
		{
			JSON_IAP_Base iapConfig = RALREVAN.JSONData.Get.IAP_Base;

			FloatingTextPresentationManager.Get.PresentText( iapConfig.IAPDisabled_FloatTextKey,
				iapConfig.IAPDisabled_NoResourceMessage.LocalizeKey(),
				iapConfig.IAPDisabled_FloatTextKey,
				m_pQueueSlotList.GetQueueSlot( iQueueSlot ).Parent,
				10 );

			FloatingTextPresentationManager.Get.PresentText( iapConfig.IAPDisabled_ResourceDetail_FloatTextKey,
				iapConfig.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
				iapConfig.IAPDisabled_ResourceDetail_FloatTextKey,
				m_pQueueSlotList.GetQueueSlot( iQueueSlot ).Parent, 
				0,
				"hc" );					
		}
			
		protected virtual UIQueueSlotList_Building_Production CreateUIQueueSlotList()
		{
			return new UIQueueSlotList_Building_Production( Structure,
				m_pParentObject_Queue.transform, ResolveLocalSpriteDepth( LocalSpriteDepth.Queue_Min ) );
		}

		/// <summary>
		/// Updates the preview in the next free slot while a good is dragged. In parallel queues,
		/// hovering an empty slot starts queueing at once; in serial queues only a preview is shown
		/// until release.
		/// </summary>
		protected override void UpdateWhileDraggingEntry( Vector2 vDragPosition, int iEntryIndex, bool bIsCollection = false )
		{
		    base.UpdateWhileDraggingEntry( vDragPosition, iEntryIndex, bIsCollection );

			// The page offset turns a per-page entry index into a global good index. For example,
			// entry 2 on page 1 with 6 buttons per page gives 2 + 6 * 1 = 8.
			int iProductionGoodIndex = iEntryIndex + View_DraggableEntries.ViewConfig.MaxButtonsPerPage * View_DraggableEntries.CurrentPageIndex;
		    WB.ProductionGoodSpec pProductionGoodSpec = View_DraggableEntries.GetProductionGoodSpec( iEntryIndex );

			int iNextAvailableSlot = m_pQueueSlotList.GetNextAvailableQueueSlot();
			bool bDraggingOverFootprint = !View_DraggableEntries.IsCurrentlyActiveEntryInBackground();

			// A negative value means the queue is full, and then no preview is changed.
			if( iNextAvailableSlot >= 0 )
			{
				UIQueueSlot pQueueSlot = m_pQueueSlotList.GetQueueSlot( iNextAvailableSlot );

				int iQueueSlotIndexOverWhichScreenPositionIsDraggedOntoQueue = GetQueueSlotAtScreenPosition( vDragPosition );
				// The hit index must also be below the action queue's slot count, because the
				// touch test can match displayed slots beyond it.
				bool bDraggedOntoQueue = iQueueSlotIndexOverWhichScreenPositionIsDraggedOntoQueue >= 0 && iQueueSlotIndexOverWhichScreenPositionIsDraggedOntoQueue < m_pQueueSlotList.GetActionQueue().GetNumQueueSlots();

				if( bDraggedOntoQueue  )
				{
					if( m_pQueueSlotList.GetActionQueue().RunsInParallel )
					{
						// Only empty slots take a drop. This can run on every drag update, so each
						// frame over an empty slot starts another queue attempt.
						if( m_pQueueSlotList.GetActionQueue().GetQueueSlot( iQueueSlotIndexOverWhichScreenPositionIsDraggedOntoQueue ).QueueableAction == null )
						{
							RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_AttemptQueueGood( Structure, iEntryIndex, iProductionGoodIndex, iQueueSlotIndexOverWhichScreenPositionIsDraggedOntoQueue ), string.Empty));
						}
					}
					else
					{
						pQueueSlot.PreviewAction( new ProductionAction( pProductionGoodSpec ) );
					}
				}
				else if( IsScreenPositionOverBuilding( vDragPosition ) && bDraggingOverFootprint )
				{
					pQueueSlot.PreviewAction( new ProductionAction( pProductionGoodSpec ) );
				}
				else
				{
					// Clears the preview when the drag leaves both the queue and the building.
					pQueueSlot.PreviewAction( null );
				}
			}

	    }

		protected override void OnTouchRelease_DraggableEntry( int iEntryIndex )
		{
			Button pButton = View_DraggableEntries.Entries[ iEntryIndex ].Button;

			int iNextAvailableSlot = m_pQueueSlotList.GetNextAvailableQueueSlot();

			if( iNextAvailableSlot >= 0 )
			{
				UIQueueSlot pQueueSlot = m_pQueueSlotList.GetQueueSlot( iNextAvailableSlot );
				// The preview is cleared before the drop is handled, so it never stays behind
				// after release.
				pQueueSlot.PreviewAction( null );
			}

			bool bDraggingOverFootprint = !View_DraggableEntries.IsCurrentlyActiveEntryInBackground();

			// Parallel queues are excluded from the queue-area drop because they already queued
			// while dragging.
			if( ( IsScreenPositionOverBuilding( pButton.DragPosition ) && bDraggingOverFootprint ) || 
				( GetQueueSlotAtScreenPosition( pButton.DragPosition ) >= 0 ) && !m_pQueueSlotList.GetActionQueue().RunsInParallel )
			{
				int iProductionGoodIndex = iEntryIndex + View_DraggableEntries.CurrentPageIndex * View_DraggableEntries.ViewConfig.MaxButtonsPerPage;

				// A full queue shows floating text centred on the building's footprint, half its
				// art size from its grid origin.
				if( Structure.AvailableToQueue() )
				{
					RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_AttemptQueueGood( Structure, iEntryIndex, iProductionGoodIndex, m_pQueueSlotList.GetNextAvailableQueueSlot() ), string.Empty));
				}
				else
				{
					FloatingTextPresentationManager.Get.PresentText("QueueFull",
						"Queue Full!", "QueueFull", WorldView.Get.FloatingWorldTextRoot, 0);
					FloatingTextManager.Get.GetText("QueueFull").SetPositionXY( Object.BaseView.GetParentObject().transform.GetLocalPositionXY() + WorldView.Get.GetPixelDisplacementFromGridDisplacement( Object.GetArtSpec().Size.V2F() * .5f ) );
				}
			}

			base.OnTouchRelease_DraggableEntry( iEntryIndex );
		}

		protected override void QueueProductionGood( ProductionStructure pProductionStructure, int iProductionGoodIndex, int iQueueIndex )
		{
			// The override's own Structure is passed instead of the argument, so the good always
			// goes to this menu's structure.
			base.QueueProductionGood( Structure, iProductionGoodIndex, iQueueIndex );
			RefreshQueueSlotList();
		}

		/// <summary>
		/// Grows the base touch area to also cover the queue's area, shifted into menu space, so
		/// that touches on the queue do not count as outside the menu.
		/// </summary>
		protected override Rect GetWholeTouchArea()
		{
			Vector2 v2QueueDimensions = m_pQueueSlotList.QueueTouchArea.size;
			Vector2 v2QueueOffset = GetLocalPosition() + m_pParentObject_Queue.transform.GetLocalPositionXY();

			Rect rQueueTouchArea = new Rect(m_pQueueSlotList.QueueTouchArea.x + v2QueueOffset.x, m_pQueueSlotList.QueueTouchArea.y + v2QueueOffset.y,
				v2QueueDimensions.x, v2QueueDimensions.y);

			Rect rDraggableEntriesTouchArea = base.GetWholeTouchArea();

			if( rQueueTouchArea.xMin < rDraggableEntriesTouchArea.xMin ) rDraggableEntriesTouchArea.xMin = rQueueTouchArea.xMin;
			if( rQueueTouchArea.xMax > rDraggableEntriesTouchArea.xMax ) rDraggableEntriesTouchArea.xMax = rQueueTouchArea.xMax;
			if( rQueueTouchArea.yMin < rDraggableEntriesTouchArea.yMin ) rDraggableEntriesTouchArea.yMin = rQueueTouchArea.yMin;
			if( rQueueTouchArea.yMax > rDraggableEntriesTouchArea.yMax ) rDraggableEntriesTouchArea.yMax = rQueueTouchArea.yMax;

			return rDraggableEntriesTouchArea;
		}

		#endregion

		#region Implementation

		#region Private Members

		private GameObject m_pParentObject_Queue;
		private UIQueueSlotList_Building_Production m_pQueueSlotList;

		bool IsScreenPositionOverBuilding( Vector2 vScreenPosition )
		{
			return WorldGridMath_2D.IsGridLocationInTouchableAreaOfWorldObject(
				WorldView.Get.GetGridLocationFromScreenPosition( vScreenPosition ), Object.GridLocation,
				Object.BaseSpec, Object.GetArtSpec(), Object.Flipped, Object.GetCurrentArtPhase() );
		}

		/// <summary>
		/// Returns the slot index under a screen position, or -1. The position is moved into
		/// queue-root space and the touch rects are scaled by the root scale to match what is
		/// shown. A serial queue counts as one area, and a hit there returns 0.
		/// </summary>
		int GetQueueSlotAtScreenPosition( Vector2 vScreenPosition )
		{
			Vector2 v2Position = vScreenPosition - GetPositionRoot() - PositionParent.transform.GetLocalPositionXY() - m_pParentObject_Queue.transform.GetLocalPositionXY();
			float fScale = JSONData.Get.Menus_WB.Context_Building_Production_Base.RootScale.V2.x;

			if( m_pQueueSlotList.GetActionQueue().RunsInParallel )
			{
				int iNumQueueSLotsToDisplay = m_pQueueSlotList.GetNumQueueSlotsToDisplay();

				for( int i = 0; i < iNumQueueSLotsToDisplay; i++ )
				{
					Rect rect = new Rect( m_pQueueSlotList.GetQueueSlotTouchArea( i ) );
					rect.position *= fScale;
					rect.size *= fScale;

					if( rect.Contains( v2Position ) )
					{
						return i;
					}
				}
			}
			else
			{
				Rect rect = new Rect( m_pQueueSlotList.QueueTouchArea );
				rect.position *= fScale;
				rect.size *= fScale;

				return ( rect.Contains( v2Position ) ) ? 0 : -1;
			}

			return -1;
		}

		#endregion

		#endregion

		#endregion
	}
}
