/*
 * Keeps the particle systems under this object scaled with the world view's zoom. Awake records
 * each child system's start size, and its renderer's length and velocity scale where it has a
 * renderer, along with the world scale at that moment. Each LateUpdate passes the current world
 * scale to UpdateScale. When that scale has changed, UpdateScale sets emission values from the
 * recorded ones and multiplies live particles by the change since the last update. The recorded
 * values are read back in child order, so this relies on the same children, in the same order,
 * with the same renderers as in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class ParticleSystem_ScaledByWorld : MonoBehaviour
    {
        float m_fPrevScale;
        float m_fInitialScale;
        /// <summary>
        /// Flat list with one entry per system for start size, followed by two renderer entries
        /// when that system has a renderer, so each system takes one or three slots.
        /// </summary>
        List<float> m_lst_fInitialSizes = new List<float>();
        
        void Awake()
        {
            ParticleSystem[] pParticlesInChildren = gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (var pParticleSystem in pParticlesInChildren)
            {
                m_lst_fInitialSizes.Add(pParticleSystem.startSize);
                var pRenderer = pParticleSystem.GetComponent<ParticleSystemRenderer>();
                if (pRenderer)
                {
                    m_lst_fInitialSizes.Add(pRenderer.lengthScale);
                    m_lst_fInitialSizes.Add(pRenderer.velocityScale);
                }
            }
            m_fPrevScale = WorldView.Get.GetWorldScale();
            m_fInitialScale = m_fPrevScale;
        }

        public void LateUpdate()
        {
            UpdateScale(WorldView.Get.GetWorldScale());
        }

        void UpdateScale(float fScale)
        {
            // An unchanged scale costs nothing and leaves the previous scale as the base for the
            // next ratio.
            if (Mathf.Approximately(fScale, m_fPrevScale))
            {
                return;
            }
            // Live particles already carry the previous scale, so they take only the step ratio:
            // going from 2 to 3 gives 1.5, and a particle of size 0.4 becomes 0.6.
            float fScaleWorld = fScale / m_fPrevScale;
            m_fPrevScale = fScale;
            int iSizeIndex = 0;
            ParticleSystem[] pParticlesInChildren = gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (var pParticleSystem in pParticlesInChildren)
            {
                {
                    var scale = pParticleSystem.transform.localScale;
                    pParticleSystem.transform.localScale = new Vector3(scale.x, scale.y, scale.z * fScaleWorld);
                }
                
                // New emissions use the initial value times the scale relative to creation, not
                // the ratio, so errors do not accumulate.
                pParticleSystem.startSize = m_lst_fInitialSizes[iSizeIndex++] * (fScale / m_fInitialScale);
                var pRenderer = pParticleSystem.GetComponent<ParticleSystemRenderer>();
                if (pRenderer)
                {
                    pRenderer.lengthScale = m_lst_fInitialSizes[iSizeIndex++] * (fScale / m_fInitialScale);
                    pRenderer.velocityScale = m_lst_fInitialSizes[iSizeIndex++] * (fScale / m_fInitialScale);
                }

                // The array is sized to the current count, and the same count is passed back, so
                // every particle that was read is written back.
                int iCount = pParticleSystem.particleCount;
                ParticleSystem.Particle[] ary_pParticles = new ParticleSystem.Particle[iCount];
                pParticleSystem.GetParticles(ary_pParticles);
                for (int ii = 0; ii < iCount; ++ii)
                {
                    ary_pParticles[ii].startSize *= fScaleWorld;
                    ary_pParticles[ii].position *= fScaleWorld;
                    ary_pParticles[ii].velocity *= fScaleWorld;
                }
                pParticleSystem.SetParticles(ary_pParticles, iCount);
            }
        }
    }
}
