/*
 * Registers this game's tools under integer ids once the base manager is initialized, and
 * otherwise defers to the base manager.
 */
using RALREVAN.TK2D;
using RALREVAN.WB2D;

namespace Game
{
	public class ToolManager : RALREVAN.WB2D.ToolManager
	{
		private static ToolManager s_instance;
		public ToolManager() { s_instance = this; }
		public static ToolManager Get { get { return s_instance; } }
		~ToolManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

		#region RALREVAN.WB2D.ToolManager overrides
		public override void Initialize() 
		{
			// The base setup runs before any of the game's tools are registered.
			base.Initialize();

			RegisterTool((int)eTool.PersonClicker, new Tool_PersonClicker());
			RegisterTool((int)eTool.RailroadTrainClicker, new Tool_RailroadTrainClicker());
			RegisterTool((int)eTool.ShipClicker, new Tool_ShipClicker());
			RegisterTool((int)eTool.ObjectClicker, new Tool_ObjectClicker());
			RegisterTool((int)eTool.LockedZoneClicker, new Tool_LockedZoneClicker());
			RegisterTool((int)eTool.InteractWithObject, new Tool_InteractWithObject());
			RegisterTool((int)eTool.PlaceObject, new Tool_PlaceObject());
			RegisterTool((int)eTool.WorldEditor, new Tool_WorldEditor());
			RegisterTool((int)eTool.PlacePerson, new Tool_PlacePerson());
			// The car clicker, world clicker and restore-building tools use the library classes
			// directly rather than subclasses from this namespace.
			RegisterTool((int)eTool.CarClicker, new RALREVAN.WB2D.Tool_CarClicker());
			// This id comes from the Tuts.eTools enum instead of eTool, but it is still cast to
			// int, so it lands in the same id space as the rest.
			RegisterTool((int)Tuts.eTools.Tool_WorldClicker, new RALREVAN.WB.Tool_WorldClicker());
			RegisterTool((int)eTool.PlaceCard, new Tool_PlaceCard());
			RegisterTool((int)eTool.Tool_RestoreBuilding, new RALREVAN.WB2D.Tool_RestoreBuilding());
		}

		/// <summary>
		/// Only forwards to the base implementation and adds no behavior.
		/// </summary>
		public override void ActivateTool<T>() 
		{
			base.ActivateTool<T>();
		}
		#endregion // RALREVAN.WB2D.ToolManager overrides
	}
}
