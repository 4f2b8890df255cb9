/*
 * Names of ambient world audio contexts; each value matches its constant name.
 */
namespace Game
{
	public class WorldAudioContexts
	{
		public const string Ambient_Forest = "Ambient_Forest";
		public const string Ambient_Suburban = "Ambient_Suburban";
		public const string Ambient_Beach = "Ambient_Beach";
	}
}
