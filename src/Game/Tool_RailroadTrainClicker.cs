using Game;
using RALREVAN.WB;

namespace Game
{
	/// <summary>
	/// Opens a train's menu on tap; SetClickedTrain must run before Activate, which dereferences
	/// m_pTrain.
	/// </summary>
	public class Tool_RailroadTrainClicker : Tool
	{
		#region Public Functions
		
		public override void Activate()
		{
			if (AnalyticDataManager.Get.FirstAction)
			{
				AnalyticDataManager.Get.FirstAction = false;
				AnalyticDataManager.Get.LogEvent_FirstAction("TappedTrain","Train:<NAME>".Replace("<NAME>",m_pTrain.TrainSpec.TrainID));
			}
			
			base.Activate();
			
			m_pTrain.Notify_Clicked();
		}
		
		public void SetClickedTrain(RailroadTrain pTrain)
		{
			m_pTrain=pTrain;
		}
		
		#endregion
		#region Input
		
		public override bool Handle_TouchDownAtGridLocation_WhenInactive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
		{
			return false;	// Not handled	// Return true if handled
		}
		
		public override bool Handle_TouchClickAtGridLocation_WhenInactive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
		{
			// The nearest train whose centre lies within the tuned touch radius of the tap is
			// taken; a tap away from every train finds none.
			RailroadTrain pTrain=RailroadTrainManager.Get.GetClosestTrain(vPreciseGridLocation);
			if (pTrain!=null)
			{
				// Away from the home world the tap is not handled, letting other tools see it.
				if (GameLogic.Get.IsInHomeWorld())
				{
					// Other tools are closed first so only this train's tool is active.
					ToolManager.Get.DeactivateActiveTools();
					
					ToolManager.Get.GetTool<Tool_RailroadTrainClicker>().SetClickedTrain(pTrain);
					ToolManager.Get.ActivateTool<Tool_RailroadTrainClicker>();
					return true;
				}
			}
			
			return false;	// Not handled	// Return true if handled
		}

		public override bool Handle_TouchDownAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
		{
			return false;	// Not handled	// Return true if handled
		}
		
		public override bool Handle_TouchMoveAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation, out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll)
		{
			bAllowUserControlledWorldViewMovement=false;	// Actual movement of the selected thing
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
			
			m_pTrain = null;
		}
		
		/// <summary>
		/// Lets train taps be checked while visiting, where the home-world test then ignores them.
		/// </summary>
		public override bool AllowInactiveFunctionsWhenVisiting()
		{
			return true;
		}
		#endregion
		#region Private Data
		private RailroadTrain m_pTrain=null;
		#endregion
	}
}
