/*
 * Abstract base that records the most recently constructed culler as the instance returned by Get.
 */
namespace RALREVAN.WB
{
	public abstract class WorldCuller : GameComponent
	{
		private static WorldCuller s_instance;
		#region Lifecycle
		public WorldCuller()
		{
			s_instance = this;
		}
		public static WorldCuller Get
		{
			get { return s_instance; }
		}
		~WorldCuller()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		#endregion
	}
}
