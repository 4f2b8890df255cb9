namespace Game
{
	/// <summary>
	/// The tools' priorities, in the order ToolManager registers them: a touch goes to the inactive
	/// tools from the lowest number up, so a person in front of a building is picked first.
	/// </summary>
	public enum eTool
	{
		PersonClicker,
		RailroadTrainClicker,
		ShipClicker,
		ObjectClicker,
		LockedZoneClicker,
		InteractWithObject,
		PlaceObject,
		WorldEditor,
		PlacePerson,
		CarClicker,
		PlaceCard,
		Tool_RestoreBuilding,
	}

	/// <summary>
	/// The tutorial's own tools, numbered after every eTool so that they never share a priority
	/// and take a touch only when no other tool has.
	/// </summary>
	public static class Tuts
	{
		public enum eTools
		{
			Tool_WorldClicker = 100,
		}
	}
}
