namespace RALREVAN.WB
{
	/// <summary>
	/// FlyInManager moves the camera around the world.
	/// </summary>
	public abstract class FlyInManager : GameComponent
	{
		static FlyInManager s_instance = null;
		static public FlyInManager Get { get { return s_instance; } }

		public FlyInManager()
		{
			s_instance = this;
		}
		
		/// <summary>
		/// Clears the shared instance on finalization, unless a newer instance has replaced it.
		/// </summary>
		~FlyInManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		public abstract void SaveCurrentViewLocationAndZoom();
	}
}
