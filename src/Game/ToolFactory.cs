/*
 * Replaces the two tool context-menu creation methods so they build the context-menu types from
 * this namespace instead of the library's.
 */
using RALREVAN.TK2D;
using RALREVAN.WB2D;

namespace Game
{
	public class ToolFactory : RALREVAN.WB2D.ToolFactory
	{
		private static ToolFactory s_instance;
		public ToolFactory() { s_instance = this; }
		public static ToolFactory Get { get { return s_instance; } }
		~ToolFactory() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

		#region RALREVAN.WB2D.ToolFactory overrides
		/// <summary>
		/// Calling code expects the library's base type, so it accepts this namespace's subclass.
		/// </summary>
		public override RALREVAN.WB2D.ToolContextMenu_InteractWithObject CreateToolContextMenu_InteractWithObject(RALREVAN.WB2D.Tool_InteractWithObject pTool)
		{
			return new ToolContextMenu_InteractWithObject(pTool);
		}
		
		public override RALREVAN.WB2D.ToolContextMenu_PlaceObject CreateToolContextMenu_PlaceObject(RALREVAN.WB2D.Tool_PlaceObject pTool, bool bAllowFlip, bool bAllowCycleArt, bool bDisableCycleArt, bool bAllowSell, bool bAllowStore)
		{
			// All five flags are passed on unchanged and in the same order.
			return new ToolContextMenu_PlaceObject(pTool, bAllowFlip, bAllowCycleArt, bDisableCycleArt, bAllowSell, bAllowStore);
		}
		#endregion // RALREVAN.WB2D.ToolFactory overrides
	}
}
