/*
 * Holds one audio group's enabled flag, a persistent volume, a separate temporary volume and a set
 * of registered integer audio-clip contexts. Enable, Disable, ToggleEnable and SetVolume each ask
 * AudioManager.Get to save after changing state, while SetTempVolume only stores its value.
 * Contexts are kept in a set, so registering the same context twice leaves a single entry.
 */
using System;
using System.Collections.Generic;


namespace RALREVAN
{
    // Note: Currently there is no C# implementation of SFXGroups because the enumeration
    //       capabilities of their GOC is currently lacking and is slated for re-implementation
    public class AudioGroup
    {
        private float m_fVolume;
        private float m_fTempVolume;
        private bool m_bEnabled;
        private HashSet<int> m_set_RegisteredAudioClipContexts = new HashSet<int>();



        public AudioGroup()
        {
            m_bEnabled = true;
            m_fVolume = 1.0f;
            m_fTempVolume = 1.0f;
        }
        /// <summary>
        /// The temporary volume starts at 1 here too, whatever volume is passed; only the
        /// persistent volume and the enabled flag come from the arguments.
        /// </summary>
        public AudioGroup(float fVolume, bool bEnabled)
        {
            m_fVolume = fVolume;
            m_bEnabled = bEnabled;
            m_fTempVolume = 1.0f;
        }


        public bool IsEnabled
        {
            get { return m_bEnabled; }
        }
        public float Volume
        {
            get { return m_fVolume; }
        }
        public float TempVolume
        {
            get { return m_fTempVolume; }
        }
        /// <summary>
        /// Returns the live set rather than a copy, so adding or removing through it changes what
        /// IsAudioClipContextRegistered reports.
        /// </summary>
        public HashSet<int> AudioClipContexts
        {
            get { return m_set_RegisteredAudioClipContexts; }
        }



        public void RegiserAudioClipContext(int iAudioClipContext)
        {
            m_set_RegisteredAudioClipContexts.Add(iAudioClipContext);
        }
        public bool IsAudioClipContextRegistered(int iAudioClipContext)
        {
            return m_set_RegisteredAudioClipContexts.Contains(iAudioClipContext);
        }

        public void Enable()
        {
            m_bEnabled = true;

            AudioManager.Get.RequestSave();
        }

        public void Disable()
        {
            m_bEnabled = false;

            AudioManager.Get.RequestSave();
        }

        public void ToggleEnable()
        {
            m_bEnabled = !m_bEnabled;

            AudioManager.Get.RequestSave();
        }

        public void SetVolume(float fVolume)
        {
            m_fVolume = fVolume;

            AudioManager.Get.RequestSave();
        }

        /// <summary>
        /// No save is requested here, unlike SetVolume, so this value changes only in memory.
        /// </summary>
        public void SetTempVolume(float fTempVolume)
        {
            m_fTempVolume = fTempVolume;
        }
    }
}
