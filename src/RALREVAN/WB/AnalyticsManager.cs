namespace RALREVAN.WB
{
	/// <summary>
	/// Game-specific analytics singleton; the new Get hides the base accessor and points at the
	/// last one constructed.
	/// </summary>
	public class AnalyticsManager : RALREVAN.AnalyticsManager
	{
		// This is the pubilc accessor for the singleton
		public static new AnalyticsManager Get { get { return s_instance; } }
		
		// make sure static cannot be called directly
		static AnalyticsManager() { }
		
		~AnalyticsManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		// Construction / Destruction
		public AnalyticsManager()
		{
			s_instance = this;
		}
		
		// static variables
		private static AnalyticsManager s_instance;
	}
}
