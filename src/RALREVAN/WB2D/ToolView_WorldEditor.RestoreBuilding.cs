/*
 * Shows a building while it is being restored. It reuses the building's own world object view and
 * marks it as being placed with a can-place flag. It positions the view from the grid location and
 * flip state, and it owns a context menu that ToolFactory creates for the tool.
 * Tool_RestoreBuilding pushes each location, flip or art config change together with the latest
 * placeability, and every such call notifies the world view again and refreshes the menu's confirm
 * button. Destroy releases only the menu, because the world object view belongs to the building.
 */
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	#region ToolView_RestoreBuilding
	
	public class ToolView_RestoreBuilding : IDestroyable
	{
		public ToolView_RestoreBuilding(BuildingObject pBuilding, Tool_RestoreBuilding pTool)
		{
			m_pTool				= pTool;

			m_pBuildingSpec		= pBuilding.Spec;
			m_pWorldObjectView	= pBuilding.BaseView;
			
			// The view starts out marked as placeable; the real result arrives with the tool's
			// first SetArtConfig or SetGridLocation call.
			m_pWorldObjectView.Notify_BeingPlaced(true);
			m_pWorldObjectView.SetMacroSortingDepth(0, false);

			// The menu is built here, so later CreateContextMenu calls only take effect if the
			// factory returned null.
			CreateContextMenu();
		}
		
		protected BuildingSpec			BuildingSpec	{ get { return m_pBuildingSpec; } }
		
		public ToolContextMenu_RestoreBuilding	ContextMenu		{ get { return m_pContextMenu; } }
		
		//
		// Public
		//
		
		public void CancelPlacement()
		{
			// Confirming and canceling end the placing state in the same way here; what differs is
			// handled by the tool.
			m_pWorldObjectView.Notify_DoneBeingPlaced();
		}
		
		public void ConfirmPlacement()
		{
			m_pWorldObjectView.Notify_DoneBeingPlaced();
		}

		public void SetArtConfig(int iArtConfigIndex, bool bCanPlaceHere)
		{
			BuildingView_2D	pBuildingView_2D		= m_pWorldObjectView as BuildingView_2D;
			m_iArtConfigIndex						= iArtConfigIndex;
			
			m_pWorldObjectView.Notify_BeingPlaced(bCanPlaceHere);
	
			// Uses the stored grid location, which holds whatever SetGridLocation last set, and
			// its default value before the first call.
			pBuildingView_2D.SetArtConfig(m_vGridLocation, m_iArtConfigIndex, true);
			if(!bCanPlaceHere)
				CreateContextMenu();

			if(m_pContextMenu != null)
				m_pContextMenu.UpdateConfirmButtonStatus(bCanPlaceHere);
		}
		
		public void SetGridLocation(Vector2i vGridLocation, bool bCanPlaceHere)
		{
			m_vGridLocation	= vGridLocation;
			
			// Position depends on both location and flip, which is why the flip state is kept here
			// as well.
			m_pWorldObjectView.SetViewPositionFromGridLocationAndFlipStatus(m_vGridLocation, m_bFlipped);
			m_pWorldObjectView.Notify_BeingPlaced(bCanPlaceHere);
			if(!bCanPlaceHere)
				CreateContextMenu();
				
			// The menu follows the building's grid origin and mirrors placeability on its confirm
			// button.
			if(m_pContextMenu != null)
			{
				m_pContextMenu.SetPosition(m_vGridLocation.ToV2());
				m_pContextMenu.UpdateConfirmButtonStatus(bCanPlaceHere);
			}
		}
		
		public void Update(float fDeltaTime)
		{
			m_pWorldObjectView.Update(fDeltaTime);
			
			if(m_pContextMenu != null)
				m_pContextMenu.Update(fDeltaTime);
		}
		
		#region IDestroyable
		
		public void Destroy()
		{
			RALREVANEngine.SafeDestroy(ref m_pContextMenu);
			// Only drops the reference, because the world object view is owned by the building
			// rather than by this class.
			m_pWorldObjectView = null;
		}
		
		#endregion
		
		public void Notify_WorldViewChanged()
		{
			if(m_pContextMenu != null)
			{
				m_pContextMenu.SetPosition(m_vGridLocation.ToV2());
				// The world view changing moves the menu's grid anchor on screen, so it is placed
				// again before being notified.
				m_pContextMenu.Notify_WorldViewChanged();
			}
		}
	
		public void SetFlip(bool bFlipped, bool bCanPlaceHere)
		{
			// The view is positioned again because the view position comes from both the grid
			// location and the flip state.
			m_bFlipped	= bFlipped;
			
			m_pWorldObjectView.SetViewPositionFromGridLocationAndFlipStatus(m_vGridLocation, m_bFlipped);
			m_pWorldObjectView.Notify_BeingPlaced(bCanPlaceHere);
			if(!bCanPlaceHere)
				CreateContextMenu();
			
			if(m_pContextMenu != null)
				m_pContextMenu.UpdateConfirmButtonStatus(bCanPlaceHere);
		}
		
		//
		// Private
		//

		private void CreateContextMenu()
		{
			// Builds the menu at most once; whether Flip is offered is fixed by the tool's CanFlip
			// at the moment of creation.
			if(m_pContextMenu == null)
				m_pContextMenu = ToolFactory.Get.CreateToolContextMenu_RestoreBuilding(m_pTool, m_pTool.CanFlip());
		}

		private BuildingSpec				m_pBuildingSpec;
		private WorldObjectView				m_pWorldObjectView;
		private ToolContextMenu_RestoreBuilding	m_pContextMenu;
		private Vector2i					m_vGridLocation;
		private bool						m_bFlipped = false;
		private int							m_iArtConfigIndex;

		private Tool_RestoreBuilding		m_pTool;
	}
	#endregion
}
