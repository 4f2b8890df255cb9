/*
 * Interact tool that selects a world object, owns that object's context menu and relays game
 * events to it. Configure stores the target and the center flag. Activate then marks the object
 * selected, creates the menu through the tool factory and places it at the footprint center, and
 * Deactivate undoes these steps. The Can* checks drive the menu's priority choice, and each
 * refuses while the world editor menu is showing.
 */
using UnityEngine;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	public class Tool_InteractWithObject : RALREVAN.WB.Tool_InteractWithObject
	{
		//----------------------
		#region Members
		private ToolContextMenu_InteractWithObject		m_pContextMenu;
		private bool									m_bCenteOnObject;
		#endregion


		//----------------------
		#region Properties
		public ToolContextMenu_InteractWithObject ContextMenu { get { return m_pContextMenu; } }
		public bool CenterOnObject { get { return m_bCenteOnObject; } }
		#endregion


		//----------------------
		#region Construction and Destruction
		public Tool_InteractWithObject()
		: base()
		{
		}
		#endregion


		//----------------------
		#region Tool_InteractWithObject Methods
		public override void Configure( WorldObject pWorldObject, bool bCenterOnObject = false )
		{
			// Only stores fields; nothing is shown until Activate, so Configure must run first.
			m_pWorldObject = pWorldObject;
			m_bCenteOnObject = bCenterOnObject;
		}
		#endregion


		//----------------------
		#region Tool Methods
		public override void Activate()
		{
			base.Activate();

			m_pWorldObject.Notify_Selected();

			m_pContextMenu = ToolFactory.Get.CreateToolContextMenu_InteractWithObject(this);
			m_pContextMenu.UpdateLocationBasedOnCenterOfObject( WorldGridMath.GetCenterGridLocation(m_pWorldObject.GridLocation, m_pWorldObject.GetArtSpec().Size ) );
		}

		public override void Deactivate()
		{
			// Deselects before dropping the object, then destroys the menu, and only then lets the
			// base tool finish; after InvalidateObject the deselect notification is skipped.
			if( m_pWorldObject != null )
			{
				m_pWorldObject.Notify_Deselected();
				m_pWorldObject = null;
			}

			RALREVANEngine.SafeDestroy<ToolContextMenu_InteractWithObject>(ref m_pContextMenu);

			base.Deactivate();
		}

		public override void Update( float fDeltaTime , bool bActiveTool )
		{
			// Menu updates, including the hurry cost refresh, happen only while this is the active
			// tool.
			if( bActiveTool == true )
			{
				m_pContextMenu.Update( fDeltaTime );
			}
		}
		#endregion


		//----------------------
		#region Event Notifications
		public override void Notify_WorldViewChanged()
		{
			// The stored center is updated, and a showing menu repositioned, before the menu hears
			// of the view change.
			if( m_pWorldObject != null )
			{
				m_pContextMenu.UpdateLocationBasedOnCenterOfObject( WorldGridMath.GetCenterGridLocation(m_pWorldObject.GridLocation, m_pWorldObject.GetArtSpec().Size ) );
				m_pContextMenu.Notify_WorldViewChanged();
			}
		}

		public override bool AllowResourceDooberCollectionToCancelTool()
		{
			return true;
		}

		public override bool AllowModalPopupsWhileActive()
		{
			// Want this to allow for uniques that otherwise wouldn't be able to be activated
			return (true);
		}

        public override void Notify_WorldObjectChangedState(WorldObject pWorldObject)
        {
            // Recreate the context menu unless the object is a restored landmark
            if (m_pWorldObject == pWorldObject)
            {
                // Events for other objects, or for non-building objects, leave the menu untouched.
                BuildingObject pBuilding = pWorldObject as BuildingObject;
                if (pBuilding != null)
                {
                    if (string.IsNullOrEmpty(pBuilding.Spec.LandmarkStructure) == false && pBuilding.IsRestored() == true)
                    {
                        // Do Nothing
                    }
                    else
                    {
                        m_pContextMenu.RefreshForObjectStateChange();
                    }
                }
            }
        }

		public void Notify_ProductionGoodFinished( RALREVAN.WB.ProductionStructure pProductionStructure )
		{
			// These forwarders expect Activate to have created the menu; the context menu then
			// filters by its own menu type.
			m_pContextMenu.Notify_ProductionGoodFinished(pProductionStructure);
		}

		public void Notify_ProductionGoodQueued( RALREVAN.WB.ProductionStructure pProductionStructure )
		{
			m_pContextMenu.Notify_ProductionGoodQueued(pProductionStructure);
		}

		public void Notify_ResourcesChanged()
		{
			m_pContextMenu.Notify_ResourcesChanged();
		}

		public void Notify_SocialUserEventChanged( int iEventType )
		{
			m_pContextMenu.Notify_SocialUserEventChanged(iEventType);
		}
		#endregion

		
		//----------------------
		#region Tool_InteractWithObject Methods
		public virtual bool CanHurryObject()
		{
			// Don't allow resources to be pulled if the Landmark Browser is up
			if (Menu_WorldEditor.Get.Showing)
			{
				return(false);
			}

			// Each Can* check follows this pattern: false while the editor is open or when the
			// object is not a building, otherwise the building's own answer.
			BuildingObject pBuilding = m_pWorldObject as BuildingObject;
			return(pBuilding != null && pBuilding.CanHurry());
		}

		public virtual bool CanUpgradeObject()
		{
			// Don't allow resources to be pulled if the Landmark Browser is up
			if (Menu_WorldEditor.Get.Showing)
			{
				return(false);
			}

			BuildingObject pBuilding = m_pWorldObject as BuildingObject;
			return( pBuilding != null && pBuilding.CanUpgrade() );
		}

		public virtual bool CanObjectProduce()
		{
			// Don't allow resources to be pulled if the Landmark Browser is up
			if (Menu_WorldEditor.Get.Showing)
			{
				return(false);
			}

			BuildingObject pBuilding = m_pWorldObject as BuildingObject;
			return( pBuilding != null && pBuilding.CanProduce() );
		}

		public virtual bool CanObjectFulfillInteractiveDecoration()
		{
			// Don't allow resources to be pulled if the Landmark Browser is up
			if (Menu_WorldEditor.Get.Showing)
			{
				return(false);
			}

			BuildingObject pBuilding = m_pWorldObject as BuildingObject;
			return(pBuilding != null && pBuilding.CanFulfillInteractiveDecoration());
		}

		public void InvalidateObject()
		{
			// With the object cleared, Deactivate skips Notify_Deselected and
			// Notify_WorldViewChanged does nothing.
			m_pWorldObject = null;
		}
		#endregion
	}
}
