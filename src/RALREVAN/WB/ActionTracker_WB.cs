namespace RALREVAN.WB
{
	/// <summary>
	/// Game-specific tracker whose only change is deciding home-world status through GameLogic.
	/// </summary>
	public class ActionTracker_WB : ActionTracker
	{
		// This is the pubilc accessor for the singleton
		public static ActionTracker_WB Get { get { return s_instance; } }
		
		// make sure static cannot be called directly
		static ActionTracker_WB() { }
		
		~ActionTracker_WB()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		// Construction / Destruction
		public ActionTracker_WB()
		{
			s_instance = this;
		}
		
		/// <summary>
		/// Rules in the base tracker that depend on the home world follow GameLogic here.
		/// </summary>
		protected override bool IsInHomeWorld()
		{ return GameLogic.Get.IsInHomeWorld(); }
		
		// static variables
		private static ActionTracker_WB s_instance;
	}
}
