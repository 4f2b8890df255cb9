// Stand-in for the Unity engine: AudioSource, which keeps its clip, volume and play state; no sound is made.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool m_bPlaying;
        private bool m_bPaused;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        /// <summary>A looping source plays until stopped; a single play ends at once, as its clip has no length.</summary>
        public bool isPlaying
        {
            get { return m_bPlaying && !m_bPaused && clip != null && loop; }
        }

        public void Play()
        {
            m_bPlaying = true;
            m_bPaused = false;
        }

        public void Pause()
        {
            m_bPaused = true;
        }

        public void UnPause()
        {
            m_bPaused = false;
        }

        public void Stop()
        {
            m_bPlaying = false;
            m_bPaused = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}
