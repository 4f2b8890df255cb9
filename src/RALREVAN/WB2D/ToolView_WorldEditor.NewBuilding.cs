/*
 * Moves a stored building back onto the map. Configure stores the building, its start cell, its
 * storage slot and whether that slot was auto or manual, and it must run before Activate, which
 * reads the building. While active, every location or flip change recomputes placeability and
 * passes it to a ToolView_RestoreBuilding. A touch that starts on the building drags it, keeping
 * the grab offset. A click elsewhere moves the building there. ConfirmPlacement hands the building
 * to BuildingStorageManager and clears its slot, and Deactivate treats an unresolved session as a
 * cancel, which destroys the building.
 */
using UnityEngine;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	#region Tool_RestoreBuilding

	public class Tool_RestoreBuilding : Tool
	{
		public Tool_RestoreBuilding()
		{
		}
		
		protected BuildingObject BuildingObject				{ get { return(m_pBuildingObject); } }
				
		//
		// Public
		//

		public virtual void Configure(BuildingObject pObject, Vector2i vInitialGridLocation, int iSelectedIndex, bool bFromAutoStorage)
		{
			// Only stores values; nothing is checked or shown until Activate.
			m_pBuildingObject		= pObject;
			m_vCurrentLocation		= vInitialGridLocation;
			m_iSelectedIndex		= iSelectedIndex;
			m_bFromAutoStorage		= bFromAutoStorage;
		}
		
		public override void Activate()
		{
			base.Activate();
			
			// Reset on every activation because Deactivate reads the confirmed and canceled flags
			// to decide whether it must cancel.
			m_bFlipped				= false;
			m_bPlacementConfirmed	= false;
			m_bPlacementCanceled	= false;
			
			// Taken once from the building; GetArtSpec, and so the footprint size, snap size and
			// flippability, all read through this index.
			m_iArtConfigIndex		= m_pBuildingObject.ArtConfigIndex;

			m_pView					= new ToolView_RestoreBuilding(m_pBuildingObject, this);
			m_pView.SetArtConfig(m_iArtConfigIndex, CanObjectBePlacedAtCurrentLocation());
			
			// Fills m_vCurrentGridAreaSize, which the placement check and the on-map tests in the
			// touch handlers use as the footprint.
			UpdateCurrentGridAreaSize();

			// A fresh session has no grab offset until the first touch down records one.
			m_vTouchOffset			= default(Vector2i);
			m_pView.SetGridLocation(m_vCurrentLocation, CanObjectBePlacedAtCurrentLocation());
			
			WorldCuller.Get.AddExemptWorldObject(m_pBuildingObject);

		}
		
		public override void Deactivate()
		{
			// Closing the tool without confirming or canceling counts as a cancel, so the building
			// is destroyed rather than left in its placing state.
			if(!m_bPlacementConfirmed && !m_bPlacementCanceled)
				CancelPlacement();
			
			// After this point any member that reads the building would dereference null, so the
			// tool must be configured again before reuse.
			m_pBuildingObject		= null;

			RALREVANEngine.SafeDestroy(ref m_pView);

			base.Deactivate();
		}

		
		/// <summary>
		/// Ends the view's placing state, then destroys the building object itself. The flag keeps
		/// Deactivate from cancelling a second time.
		/// </summary>
		public virtual void CancelPlacement()
		{
			m_pView.CancelPlacement();
			RALREVANEngine.SafeDestroy(ref m_pBuildingObject);
			m_bPlacementCanceled	= true;
		}
		
		/// <summary>
		/// Returns false with no side effects when there is no building or the current spot fails
		/// the placement check; the tool stays active so the user can move on and retry.
		/// </summary>
		public bool ConfirmPlacement()
		{
			if(m_pBuildingObject == null)
				return(false);
			
			if(CanObjectBePlacedAtCurrentLocation() == false)
			{			    
				return(false);
			}
			m_pView.ConfirmPlacement();

			// Awesome, set the building back in its place:
			BuildingView_2D pBuildingView	= m_pBuildingObject.BaseView as BuildingView_2D;
			pBuildingView.HideBubbles();
			
			// The building is restored first and its storage slot is removed afterwards; the
			// location and flip passed here are the ones the user ended with.
			BuildingStorageManager.Get.RestoreBuilding(m_pBuildingObject, m_iSelectedIndex, m_vCurrentLocation, m_bFlipped, m_bFromAutoStorage);
			
			// Auto-stored slots are removed by the building's unique ID together with the index,
			// and manual slots by the index alone.
			if(m_bFromAutoStorage == true)
				BuildingStorageManager.Get.RemoveAutoStoredObject(m_pBuildingObject.BaseSpec.UniqueWorldObjectID, m_iSelectedIndex);
			else
				BuildingStorageManager.Get.RemoveManuallyStoredObject(m_iSelectedIndex);

			EventHandler.Get.Notify_BuildingObjectRemovedFromStorage(m_pBuildingObject);
			// Set last so that Deactivate does not cancel, which would destroy the building that
			// was just restored.
			m_bPlacementConfirmed	= true;

			return(true);
		}
		
		public void FlipObject()
		{
			// Flipping swaps the footprint, so the size is recomputed before placeability is
			// tested and pushed to the view.
			m_bFlipped	= !m_bFlipped;
			UpdateCurrentGridAreaSize();
			m_pView.SetFlip(m_bFlipped, CanObjectBePlacedAtCurrentLocation());
		}
		
		public virtual bool CanFlip()
		{
			return GetArtSpec().Flippable;
		}
		
		public virtual bool CanObjectBePlacedAtCurrentLocation()
		{
			// Both tests use the current, flip-adjusted footprint: the area must pass
			// GameUtility's buildable, expanded and open check and also be free according to the
			// world editor tool.
			return(GameUtility.IsAreaBuildableExpandedAndOpen(m_vCurrentLocation, m_vCurrentGridAreaSize, m_pBuildingObject) && ToolManager.Get.GetTool<Tool_WorldEditor>().IsSpaceOpen(m_vCurrentLocation, m_vCurrentGridAreaSize));
		}
		
		#region Handle_____
		
		public override void Notify_WorldViewChanged()
		{
			m_pView.Notify_WorldViewChanged();
		}

		public override bool Handle_TouchDownAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			Vector2i vGridLocation			= new Vector2i(vPreciseGridLocation);
			// Decides whether this gesture drags the building, using the same touchable area test
			// that clicks use, for the current art, flip and art phase.
			m_bTouchStartedOnPlacingObject	= WorldGridMath_2D.IsGridLocationInTouchableAreaOfWorldObject(vGridLocation, m_vCurrentLocation, m_pBuildingObject.Spec, GetArtSpec(), m_bFlipped, m_pBuildingObject.GetCurrentArtPhase());
			
			if(m_bTouchStartedOnPlacingObject == false)
			{
				// We have to specifically set this to true if the touch was on a grabber:
				if(StructureGrabber.Get.IsCategoryOn(m_pBuildingObject.Spec.StructureGrabberCategory))
				{
					if(BuildingView_2D.IsTouchOverGrabber(vTouchLocation, m_vCurrentLocation.ToV2(), m_bFlipped, m_pBuildingObject.GetArtSpec().Size))
						m_bTouchStartedOnPlacingObject	= true;
				}
			}
			
			// Kept even when the touch misses the building. Example: building at (10,8), touch at
			// (12,9) gives an offset of (-2,-1), so a later move to (15,12) puts the building at
			// (13,11) before snapping, keeping the same cell under the finger.
			m_vTouchOffset 					= ((m_vCurrentLocation) - vGridLocation);


			// The tool consumes every touch down while active.
			return(true);						// Always touchable
		}
		
		public override bool Handle_TouchMoveAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation, out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll)
		{
			Vector2i vGridLocation		= new Vector2i(vPreciseGridLocation);

			// Only allow movement if the placing object has been touched:
			if(m_bTouchStartedOnPlacingObject == true)
			{
				// The whole footprint must stay on the map at the candidate spot; otherwise the
				// location is left unchanged, but the drag is still consumed.
				if(WorldMap.Get.IsTileRectOnMap(vGridLocation + m_vTouchOffset, m_vCurrentGridAreaSize) == true)
				{
					m_vCurrentLocation	= vGridLocation + m_vTouchOffset;
					WorldGridMath.SnapToGrid(ref m_vCurrentLocation, GetArtSpec().SnapSize);
					m_pView.SetGridLocation(m_vCurrentLocation, CanObjectBePlacedAtCurrentLocation());
				}
				
				// While the building is being dragged the user cannot pan the world view, but it
				// may auto-scroll; otherwise the touch is declined so the view pans instead.
				bAllowUserControlledWorldViewMovement	= false;
				bAllowWorldViewAutoScroll				= true;
				
				return(true);
			}
			else
			{
				bAllowUserControlledWorldViewMovement	= true;
				bAllowWorldViewAutoScroll				= false;
				
				return(false);
			}
		}
		
		public override bool Handle_TouchUpAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			// Touch up is never consumed; a drag ends without committing anything.
			return(false);
		}
		
		public override bool Handle_TouchClickAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			Vector2i vGridLocation		= new Vector2i(vPreciseGridLocation);

			// A click outside the building moves its origin straight to the clicked cell, with no
			// grab offset, as long as the footprint fits on the map there. A click on the building
			// leaves it where it is.
			if(IsGridLocationWithinPlacingObject(vGridLocation) == false && WorldMap.Get.IsTileRectOnMap(vGridLocation, m_vCurrentGridAreaSize) == true)
			{
				m_vCurrentLocation	= vGridLocation;
				WorldGridMath.SnapToGrid(ref m_vCurrentLocation, GetArtSpec().SnapSize);
				m_pView.SetGridLocation(m_vCurrentLocation, CanObjectBePlacedAtCurrentLocation());
			}
			
			return(true);
		}
		
		public override void Update(float fDeltaTime, bool bActiveTool)
		{
			// The view animates only while this is the active tool.
			if(bActiveTool == true)
				m_pView.Update(fDeltaTime);
		}
		#endregion
		
		//
		// Public
		//
		
		public bool IsGridLocationWithinPlacingObject(Vector2i vGridLocation)
		{
			return(WorldGridMath_2D.IsGridLocationInTouchableAreaOfWorldObject(vGridLocation, m_vCurrentLocation, m_pBuildingObject.Spec, GetArtSpec(), m_bFlipped, m_pBuildingObject.GetCurrentArtPhase()));
		}

		public WorldObjectArtSpec GetArtSpec()
		{
			return(m_pBuildingObject.Spec.GetArtSpec(m_iArtConfigIndex));
		}
		
		//
		// Private
		//

		private void UpdateCurrentGridAreaSize()
		{
			// A flipped building swaps width and height: a (3,2) art size becomes a (2,3)
			// footprint.
			if(m_bFlipped == true)
			{
				Vector2i	vSize		= GetArtSpec().Size;
				m_vCurrentGridAreaSize	= new Vector2i(vSize.y, vSize.x);
			}
			else
			{
				m_vCurrentGridAreaSize	= GetArtSpec().Size;
			}
		}
		
		/// <summary>
		/// Grid origin of the building. It is snapped after drags and clicks, but the value from
		/// Configure is used as given.
		/// </summary>
		private Vector2i						m_vCurrentLocation;
		private bool							m_bFlipped;
		private bool							m_bPlacementConfirmed;
		private bool							m_bPlacementCanceled;
		/// <summary>
		/// Set on touch down and read by touch moves to choose between dragging the building and
		/// panning the world view.
		/// </summary>
		private bool							m_bTouchStartedOnPlacingObject;
		
		private BuildingObject					m_pBuildingObject;
		private int								m_iArtConfigIndex;
		private Vector2i						m_vCurrentGridAreaSize;

		/// <summary>
		/// Building origin minus the touched cell, added to each move position.
		/// </summary>
		private Vector2i						m_vTouchOffset;

		private ToolView_RestoreBuilding		m_pView;
		/// <summary>
		/// Storage slot passed to the restore call and to slot removal.
		/// </summary>
		private int								m_iSelectedIndex;
		
		private bool							m_bFromAutoStorage;
	}
	#endregion
}
