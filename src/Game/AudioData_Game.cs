/*
 * Inspector-filled list of game audio clip entries. Initialize hands each entry to the shared
 * AudioData_Base registry. The static Get is valid between Awake and OnDestroy.
 */
using RALREVAN;
using RALREVAN.TK2D;

using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class AudioData_Game : BaseBehaviour
    {
        private static AudioData_Game s_instance;

        public List<AudioData_Base.AudioClipData> AudioClips;

        public static AudioData_Game Get { get { return s_instance; } }

        private void Awake()
        {
            s_instance = this;
        }

        private void OnDestroy()
        {
            s_instance = null;
        }

        /// <summary>
        /// A null list adds nothing. Entries are added in list order.
        /// </summary>
        public virtual void Initialize()
        {
            if (AudioClips != null)
                foreach (AudioData_Base.AudioClipData mData in AudioClips)
                {
                    AudioData_Base.Get.AddAudioClipData(mData);
                }
        }
    }
}
