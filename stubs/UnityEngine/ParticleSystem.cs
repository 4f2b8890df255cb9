// Stand-in for the Unity engine: ParticleSystem and its renderer, which keep their settings and particles; nothing is simulated or drawn.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float startSize;
        }

        private Particle[] m_ary_pParticles = new Particle[0];
        private bool m_bPlaying;

        public float startSize = 1f;
        public bool loop = true;

        public int particleCount
        {
            get { return m_ary_pParticles.Length; }
        }

        public int GetParticles(Particle[] particles)
        {
            int iCount = System.Math.Min(particles.Length, m_ary_pParticles.Length);
            System.Array.Copy(m_ary_pParticles, particles, iCount);
            return iCount;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_ary_pParticles = new Particle[size];
            System.Array.Copy(particles, m_ary_pParticles, size);
        }

        // Nothing is simulated, so a system that doesn't loop has ended as soon as it has no particles.
        public bool IsAlive()
        {
            return (m_bPlaying && loop) || m_ary_pParticles.Length > 0;
        }

        public void Play()
        {
            m_bPlaying = true;
        }

        // Nothing is simulated, so a pause changes nothing.
        public void Pause()
        {
        }

        public void Stop()
        {
            m_bPlaying = false;
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public float lengthScale = 2f;
        public float velocityScale;
    }
}
