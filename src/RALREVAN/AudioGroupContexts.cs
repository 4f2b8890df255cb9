namespace RALREVAN
{
	/// <summary>
	/// Defines AudioMixer Group should be used to route a particular clip.
	/// </summary>
	public abstract class AudioGroupContexts : GameComponent
	{
		/// <summary>
		/// These are group IDs supplied by the subclass.
		/// </summary>
		public abstract int Music { get; }
		public abstract int SFX { get; }

		private static AudioGroupContexts s_instance;

		#region OBJECT

		/**********************************************/
		/**                 OBJECT                   **/
		/********************************************/

		public AudioGroupContexts()
		{
			// Only the last subclass constructed is reachable through Get.
			s_instance = this;
		}

		~AudioGroupContexts()
		{
			if (object.ReferenceEquals(s_instance, this))
				s_instance = null;
		}

		public static AudioGroupContexts Get
		{
			get
			{
				return s_instance;
			}
		}

		#endregion
	}
}
