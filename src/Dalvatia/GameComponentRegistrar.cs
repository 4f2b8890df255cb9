using RALREVAN;

namespace Dalvatia
{
	/// <summary>
	/// Registers the board game's own components. Its abstract managers (board, dice, dice rolls,
	/// presentation, free parking, sprite depths, audio contexts) are registered by the game
	/// through their subclasses.
	/// </summary>
	public class GameComponentRegistrar
	{
		public static void RegisterGameComponentTypes()
		{
			RALREVANEngine.Get.RegisterGameComponentType<BoardTileSpecManager>();
			RALREVANEngine.Get.RegisterGameComponentType<JSONData>();
			RALREVANEngine.Get.RegisterGameComponentType<TileRewardManager>();
		}
	}
}
