using System.Collections.Generic;
using RALREVAN;

namespace Dalvatia
{
	/// <summary>
	/// The board game's audio clips, set on the scene object; Initialize copies them into the
	/// shared audio data.
	/// </summary>
	public class AudioData_Monopoly : BaseBehaviour
	{
		private static AudioData_Monopoly s_instance;

		public List<AudioData_Base.AudioClipData> AudioClips;

		public static AudioData_Monopoly Get { get { return s_instance; } }

		private void Awake()
		{
			s_instance = this;
		}

		private void OnDestroy()
		{
			s_instance = null;
		}

		public void Initialize()
		{
			if (AudioClips != null)
			{
				foreach (AudioData_Base.AudioClipData pData in AudioClips)
				{
					AudioData_Base.Get.AddAudioClipData(pData);
				}
			}
		}
	}
}
