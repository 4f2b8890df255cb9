/*
 * A paged view of draggable ship action buttons (Salvage and Help) bound to one ship. `Create`
 * stores the ship, then builds the base view from the ship context config with a release callback.
 * Each button's enabled state is asked of the ship. Releasing a button acts only when its drop
 * point lands near that same ship.
 */
using UnityEngine;
using RALREVAN.TK2D;
using RALREVAN.WB2D;

//**********************************************************************
//**********************************************************************
namespace Game
{
	public class View_Paged_DraggableEntries_ShipActions : View_Paged_DraggableEntries_Base
	{
		/// <summary>
		/// The button index is compared with these values, and the same index selects the asset
		/// entry, so entry 0 of the config is treated as Salvage and entry 1 as Help.
		/// </summary>
		public enum ButtonType { Salvage, Help };

		/// <summary>
		/// Read by `IsEnabled` and the release handler, so it must be set by `Create` before either
		/// runs.
		/// </summary>
		Ship m_pShip;

		//**************************************
		//**************************************
		public View_Paged_DraggableEntries_ShipActions()
		{}

		//**************************************
		//**************************************
		public void Create ( int iNumEntriesToShow, int iDepth_Min, GameObject pParentObject, Ship pShip )
		{
			m_pShip = pShip;
			// Passes the release handler to the base `Create`; the three null arguments are left
			// unset here.
			Create ( iNumEntriesToShow, iDepth_Min, pParentObject, JSONData.Get.Menus_Game.Context_Ship.ViewConfig, null, null, null, OnRelease_DraggableEntry );
		}
		
		//**************************************
		//**************************************
		protected override bool IsEnabled ( int iButtonIndex )
		{
			if ( iButtonIndex == ( int )ButtonType.Salvage )
			{
				return m_pShip.CanSalvage ( );
			}
			else if ( iButtonIndex == ( int )ButtonType.Help )
			{
				return m_pShip.CanAskForHelp ( );
			}
			
			// Any index beyond the two known actions is shown disabled.
			return false;
		}

		//**************************************
		//**************************************
		protected override bool IsDraggable ( int iButtonIndex )
		{
			// Every entry can be dragged, including disabled ones.
			return true;
		}

		//**************************************
		//**************************************
		protected override string GetEnabledButtonAsset ( int iButtonIndex )
		{
			// Indexes the config by button index, so the config needs an entry for each index
			// shown.
			return JSONData.Get.Menus_Game.Context_Ship.Assets_Entries [ iButtonIndex ].Normal;
		}

		//**************************************
		//**************************************
		protected override string GetDisabledButtonAsset ( int iButtonIndex )
		{
			return JSONData.Get.Menus_Game.Context_Ship.Assets_Entries [ iButtonIndex ].Normal;
		}
		
		//**************************************
		//**************************************
		void OnRelease_DraggableEntry ( int iEntryIndex )
		{
			Button pButton = Entries [ iEntryIndex ].Button;
			
			// The drop position is in screen space and is turned into a fractional grid location
			// before looking up a ship.
			Vector2 v2GridPos = WorldView.Get.GetPreciseGridLocationFromScreenPosition ( pButton.DropPosition );
			Ship pShip = ShipManager.Get.GetShipNearTouchedGridLocation ( v2GridPos );
			// Dropping on a different ship, or where no ship is found, does nothing.
			if ( pShip == m_pShip )
			{
				if ( iEntryIndex == ( int )ButtonType.Salvage )
				{
					Tool_ShipClicker pTool = ToolManager.Get.GetTool<Tool_ShipClicker> ( );
					// Salvage is handed to the ship clicker tool instead of being done here.
					pTool.Notify_SalvageShip ( m_pShip );
				}
				else if ( iEntryIndex == ( int )ButtonType.Help )
				{
					MenuClickHandler.Get.Handle_FlagShipForHelp ( m_pShip );
					// After flagging the ship for help, the active tools are deactivated.
					ToolManager.Get.DeactivateActiveTools ( );
				}
			}
		}
	}
}
