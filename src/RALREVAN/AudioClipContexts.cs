namespace RALREVAN
{
	/// <summary>
	/// Defines AudioClip context values that can be used by the server. <para/>
	/// 
	/// To extend, provide a sub-class implementation that defines a public static AudioClipContexts Get{ get { return s_instance; } }.
	/// </summary>
	public abstract class AudioClipContexts : GameComponent
	{
		/// <summary>
		/// These are context IDs supplied by the subclass. Base code only reads them through Get.
		/// </summary>
		public abstract int Button_OnClick_Default { get; }

		public abstract int Menu_Open_Default { get; }
		public abstract int Menu_Close_Default { get; }
		public abstract int BonusReward { get; }

		private static AudioClipContexts s_instance;

		#region OBJECT

		/**********************************************/
		/**                 OBJECT                   **/
		/********************************************/

		public AudioClipContexts()
		{
			// Only the last subclass constructed is reachable through Get.
			s_instance = this;
		}

		~AudioClipContexts()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static AudioClipContexts Get
		{
			get
			{
				return s_instance;
			}
		}

		#endregion
	}
}
