using System.Collections.Generic;

namespace RALREVAN.WB
{
	// This class a singleton object, attached as a component
	public class AudioData_WB : BaseBehaviour
	{
		// This is the pubilc accessor for the singleton
		public static AudioData_WB Get { get { return s_instance; } }
		private static AudioData_WB s_instance;
		
		public List<AudioData_Base.AudioClipData> AudioClips;
		
		// make sure static cannot be called directly
		static AudioData_WB() { }
		
		private void Awake()
		{
			s_instance = this;
		}
		
		private void OnDestroy()
		{
			s_instance = null;
		}

		/// <summary>
		/// Registers this component's clips with the shared audio data; a null list registers
		/// nothing, and calling twice adds each clip again.
		/// </summary>
		public virtual void Initialize ()
		{
			if (null == AudioClips)
				return;
			foreach (AudioData_Base.AudioClipData clip in AudioClips)
				AudioData_Base.Get.AddAudioClipData(clip);
		}
	}
}
