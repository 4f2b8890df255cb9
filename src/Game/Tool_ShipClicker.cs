/*
 * Handles taps on ships. In the home world a tap opens a ship context menu through this tool. In
 * another player's non-NPC world, a tap on a helpable ship runs a help-task repair. Once active,
 * the tool lets the view pan and keeps the menu placed as the view changes; deactivation clears
 * the ship and destroys the menu.
 */
using System.Collections;
using RALREVAN;
using RALREVAN.WB;
using static RALREVAN.ServerCommunication;

namespace Game
{
	public class Tool_ShipClicker : Tool
	{
		#region Public Functions
		
		public override void Activate()
		{
			if (AnalyticDataManager.Get.FirstAction)
			{
				AnalyticDataManager.Get.FirstAction = false;
				AnalyticDataManager.Get.LogEvent_FirstAction("TappedShip","Ship:<NAME>".Replace("<NAME>",m_pShip.Spec.ResourceCode));
			}
			
			base.Activate();
			
			// Alert
			m_pContextMenu_Ship = new Menu_Context_Ship();
			// Configure must have set m_pShip before activation, as both the analytics tag and the
			// menu use it.
			m_pContextMenu_Ship.Create(m_pShip);
		}
		
		public void Configure(Ship pShip)
		{
			m_pShip = pShip;
		}
		
		#endregion
		#region Input
		
		public override bool Handle_TouchDownAtGridLocation_WhenInactive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
		{
			return false;	// Not handled	// Return true if handled
		}
		
		public override bool Handle_TouchClickAtGridLocation_WhenInactive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
		{
			// Taps are ignored while the world editor menu is showing.
			if (Menu_WorldEditor.Get.Showing)
				return false;

			// Check for ship clicking
			Ship pShip=ShipManager.Get.GetShipNearTouchedGridLocation(vPreciseGridLocation);
			if (pShip!=null)
			{
				if (GameLogic.Get.IsInHomeWorld())
				{
					ToolManager.Get.DeactivateActiveTools();
					
					ToolManager.Get.GetTool<Tool_ShipClicker>().Configure(pShip);
					ToolManager.Get.ActivateTool<Tool_ShipClicker>();
				}
				else if (!GameLogic.Get.IsInNPCWorld())
				{
					if (pShip.IsHelpable())
					{
						// Repair the ship
						RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_RepairShip(pShip),string.Empty));
					}
				}
				// Any tap on a ship is reported as handled, even in an NPC world or on a ship that
				// is not helpable.
				return true;	// Handled
			}
			
			return false;	// Not handled	// Return true if handled
		}

		public override bool Handle_TouchDownAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
		{
			return false;	// Not handled	// Return true if handled
		}
		
		public override bool Handle_TouchMoveAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation, out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll)
		{
			bAllowUserControlledWorldViewMovement=true;	// Actual movement of the selected thing
			bAllowWorldViewAutoScroll=false;				// If world view centers on selection
			return false;	// Not handled	// Return true if handled
		}
		
		public override bool Handle_TouchUpAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
		{
			return false;	// Not handled	// Return true if handled
		}
		
		public override void Deactivate()
		{
			base.Deactivate();
			
			m_pShip = null;

			RALREVANEngine.SafeDestroy<Menu_Context_Ship>(ref m_pContextMenu_Ship);
		}
		
		public override void Notify_WorldViewChanged()
		{
			base.Notify_WorldViewChanged();
			
			if (m_pContextMenu_Ship != null)
			{
				m_pContextMenu_Ship.UpdatePosition();
			}
		}
		
		/// <summary>
		/// Deactivating after salvage also destroys the context menu.
		/// </summary>
		public void Notify_SalvageShip(Ship pShip)
		{
			ShipManager.Get.SalvageShip(pShip);
			
			ToolManager.Get.DeactivateActiveTools();
		}
		
		public override bool AllowInactiveFunctionsWhenVisiting()
		{
			return true;
		}
		#endregion
		#region Private Functions
		
		/// <summary>
		/// Waits for the help task to complete on the server. Only when the response checks out
		/// does it repair the ship and drop the repair reward for the current RepairCount. It also
		/// notifies the spawn manager for friend resources.
		/// </summary>
		IEnumerator Handle_RepairShip(Ship pShip)
		{
			GenericResponse result = new GenericResponse();
			
			// Do the task
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialHelpManager.Get.CompleteHelpTask(result,pShip.HelpTaskID,1000000),string.Empty));
			
			if (SocialHelpManager.Get.CheckHelpTaskResponse(result,false))
			{
				// Repair the ship
				ShipManager.Get.RepairShip(pShip);
				
				// Drop some resources
				ResourceDooberManager.Get.CreateResourceDoobersAtGridLocation(pShip.View.Position,0f,pShip.Spec.GetRewardForRepair(pShip.RepairCount),"ShipRepairHelpTaskReward");
				
				// Drop some resources for friends
				RandomResourceSpawnManager.Get.Notify_HelpTaskCompleted(1000000,pShip.View.Position,0f);
			}
		}
		#endregion
		#region Private Data
		private Ship m_pShip;
		private Menu_Context_Ship m_pContextMenu_Ship;
		#endregion
	}
}
