/*
 * An empty subclass of the JSON base type, with a parameterless constructor.
 */
namespace Game
{
	public class JSON_WorldPositions_Game : RALREVAN.Util.JSON_Base
	{
		public JSON_WorldPositions_Game()
		{
		}
	}
}
