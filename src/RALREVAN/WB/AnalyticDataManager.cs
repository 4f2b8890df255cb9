namespace RALREVAN.WB
{
	using RALREVAN;

	/// <summary>
	/// Registers itself as the game-specific singleton; the new Get hides the base accessor, so use
	/// this type to reach it.
	/// </summary>
	public class AnalyticDataManager : RALREVAN.AnalyticDataManager
	{
		// This is the pubilc accessor for the singleton
		public static new AnalyticDataManager Get { get { return s_instance; } }

		// make sure static cannot be called directly
		static AnalyticDataManager() { }
		
		~AnalyticDataManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		// Construction / Destruction
		public AnalyticDataManager()
		{
			s_instance = this;
		}

		// static variables
		private static AnalyticDataManager s_instance;
	}
}
