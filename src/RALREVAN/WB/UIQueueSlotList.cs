using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.TK2D;

namespace RALREVAN.WB {
	/// <summary>
	/// Abstract list of production queue slots; subclasses supply the slot count, the queue and the
	/// slot factory, and this class keeps the per-slot and combined touch areas in step with the
	/// slots.
	/// </summary>
	public abstract class UIQueueSlotList : IDestroyable {
		#region Members
		private Rect					m_pQueueTouchArea;							// The touchable area of this queue (the sum of the touch zones of the slots)
		private List<UIQueueSlot>		m_lst_pQueueSlots = new List<UIQueueSlot>();// List of the queue slots
		/// <summary>
		/// Holds one Rect per slot in slot order, so an index valid for GetQueueSlot is valid here
		/// too once RefreshQueueSlots has run.
		/// </summary>
		private List<Rect>				m_lst_pQueueTouchAreas = new List<Rect>();	// List of the queue touch areas
		private	JSON_QueueDisplays_WB.JSON_QueueConfig m_pQueueConfig;			    // The dimensions of the queue slots
		#endregion

		#region Abstracts
		abstract public int GetNumQueueSlotsToDisplay();									// The number of queue slots to display
		public abstract ActionQueue GetActionQueue();										// The action queue tied to this list

		#region Events
		abstract public void HandlePurchase();												// Attempts to make a purchase for another queue
		abstract public void HandleComplete( int iQueueIndex );								// Handle a completion of the action at the specified queue
		abstract public void HandleHurry( int iQueueIndex );								// Attempt to hurry the action at the specified queue
		#endregion

		#region Costs
		abstract public ResourceCollection GetExpandCost(out bool bIsFree);					// Gets the purchase cost to add a new queue
		abstract public ResourceCollection GetHurryCost(int iQueueIndex, out bool bIsFree);	// Gets the cost to hurry the completion of an action at the specified queue index
		#endregion

		abstract protected UIQueueSlot CreateNewQueueSlot( int iQueueIndex );				// Create a new queue slot
		#endregion

		#region Constructor
		public UIQueueSlotList( JSON_QueueDisplays_WB.JSON_QueueConfig pQueueConfig ) {
			m_pQueueConfig = pQueueConfig;
		}
		#endregion

		#region Public Interface
		public Rect QueueTouchArea { get { return m_pQueueTouchArea; } }
		public JSON_QueueDisplays_WB.JSON_QueueConfig QueueConfig { get { return m_pQueueConfig; } }

		public void Update( float fDeltaTime ) {
			for( int i = 0, ni = m_lst_pQueueSlots.Count; i < ni; i++ )
				m_lst_pQueueSlots[i].Update( fDeltaTime );
		}
		public void Destroy() {
			// Clears the slot list but leaves the touch areas as they were, so
			// GetQueueSlotTouchArea can still return rects for slots that no longer exist.
			RALREVANEngine.SafeDestroyAndClear( m_lst_pQueueSlots );
		}

		public Rect GetQueueSlotTouchArea( int iQueueIndex ) {
			// Throws if the index is outside the list; before the first RefreshQueueSlots the list
			// is empty.
			return m_lst_pQueueTouchAreas[iQueueIndex];
		}

		/// <summary>
		/// Refresh queue slot information and queue touch areas
		/// </summary>
		public void RefreshQueueSlots() {
			// Declared outside the loop so the same counter doubles as the index of the slot just
			// added.
			int iQueueSlotIndex = 0;							// The current queue slot index
			int iNumQueueSlotsToDisplay = GetNumQueueSlotsToDisplay();

			// Create all the queue slots we need
			RALREVANEngine.SafeDestroyAndClear( m_lst_pQueueSlots );	// Remove all existing slots

			for( ; iQueueSlotIndex < iNumQueueSlotsToDisplay; iQueueSlotIndex++ ) {
				m_lst_pQueueSlots.Add( CreateNewQueueSlot( iQueueSlotIndex ) );		// Add new slot
				// Refresh runs through the list index, which matches the loop counter only because
				// the list was emptied just above.
				m_lst_pQueueSlots[iQueueSlotIndex].Refresh();						// Refresh its data
			}

			// Must run after every slot is created and refreshed, since it reads each slot's
			// position and size.
			CalculateQueueTouchAreas();
		}

		/// <summary>
		/// Get the specified queue slot
		/// </summary>
		/// <param name="iQueueSlotIndex">Queue slot index</param>
		/// <returns>The queue slot</returns>
		public UIQueueSlot GetQueueSlot( int iQueueSlotIndex ) {
			return m_lst_pQueueSlots[iQueueSlotIndex];
		}
		#endregion
		#region Private Interface
		/// <summary>
		/// Determines the touch zones of each individual queue slot, as well as the larger combined queue area.
		/// </summary>
		private void CalculateQueueTouchAreas() {
			// Cleared first so an empty slot list leaves no stale rects; in that case the combined
			// area also keeps its previous value.
			m_lst_pQueueTouchAreas.Clear();

			// Check for an empty collection
			if( m_lst_pQueueSlots.Count == 0 ) {
				return;
			}

			// Add the first queue area
			Vector2 vPos1 = m_lst_pQueueSlots[0].GetPosition();
			Vector2 vPos2;
			Vector2 vSize = m_lst_pQueueSlots[0].GetSize();
			// Rects here grow toward larger x and y, so position plus size gives the far corner;
			// e.g. position (10, 20) and size (50, 30) gives (60, 50).
			vPos2 = vPos1 + vSize;
			m_lst_pQueueTouchAreas.Add( new Rect( vPos1.x, vPos1.y, vSize.x, vSize.y ) );
			// Seeded from the first slot so that the min/max tests below only ever widen the
			// bounds.
			Vector2 vCombinedTopLeft = vPos1;
			Vector2 vCombinedBottomRight = vPos2;

			// Add all remaining queue slots
			for( int i = 1; i < m_lst_pQueueSlots.Count; i++ ) {
				vPos1 = m_lst_pQueueSlots[i].GetPosition();
				vSize = m_lst_pQueueSlots[i].GetSize();
				vPos2 = vPos1 + vSize;

				m_lst_pQueueTouchAreas.Add( new Rect( vPos1.x, vPos1.y, vSize.x, vSize.y ) );

				if( vPos1.x < vCombinedTopLeft.x ) vCombinedTopLeft.x = vPos1.x;
				if( vPos1.y < vCombinedTopLeft.y ) vCombinedTopLeft.y = vPos1.y;
				if( vPos2.x > vCombinedBottomRight.x ) vCombinedBottomRight.x = vPos2.x;
				if( vPos2.y > vCombinedBottomRight.y ) vCombinedBottomRight.y = vPos2.y;
			}

			// Add the hurry areas
			if( m_lst_pQueueSlots.Count > 0 ) {
				// Only the first slot's hurry button is folded into the combined area; other
				// slots' hurry buttons are not added.
				vPos1 = m_lst_pQueueSlots[0].GetHurryButtonPosition_TopLeft();
				vPos2 = vPos1 + m_lst_pQueueSlots[0].GetHurryButtonSize();

				if( vPos1.x < vCombinedTopLeft.x ) vCombinedTopLeft.x = vPos1.x;
				if( vPos1.y < vCombinedTopLeft.y ) vCombinedTopLeft.y = vPos1.y;
				if( vPos2.x > vCombinedBottomRight.x ) vCombinedBottomRight.x = vPos2.x;
				if( vPos2.y > vCombinedBottomRight.y ) vCombinedBottomRight.y = vPos2.y;
			}

			// Calculate combined size
			Vector2 vCombinedSize = new Vector2( vCombinedBottomRight.x - vCombinedTopLeft.x, vCombinedBottomRight.y - vCombinedTopLeft.y );

			// Add border to combined area
			vCombinedTopLeft -= m_pQueueConfig.Size_QueueAreaBorder.V2;
			// The border is subtracted from the top-left once and added twice to the size so it
			// pads both sides; e.g. border (4, 4) turns width 100 into 108, starting 4 units
			// further left.
			vCombinedSize += m_pQueueConfig.Size_QueueAreaBorder.V2 * 2;

			// Complete assembly
			m_pQueueTouchArea = new Rect( vCombinedTopLeft.x, vCombinedTopLeft.y, vCombinedSize.x, vCombinedSize.y );
		}
		#endregion
	} // !Class UIQueueSlotList
} // !Namespace
