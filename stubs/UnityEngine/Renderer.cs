// Stand-in for the Unity engine: Renderer and MeshRenderer, which keep their materials and settings and draw nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_ary_pMaterials = new Material[0];
        private bool m_bInstanced;

        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;

        public Material sharedMaterial
        {
            get { return m_ary_pMaterials.Length > 0 ? m_ary_pMaterials[0] : null; }
            set
            {
                if (m_ary_pMaterials.Length == 0)
                    m_ary_pMaterials = new Material[1];
                m_ary_pMaterials[0] = value;
                m_bInstanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_ary_pMaterials.Clone(); }
        }

        /// <summary>The renderer's own copy of its first material, made on first use as the engine does.</summary>
        public Material material
        {
            get
            {
                Material pShared = sharedMaterial;
                if (pShared != null && !m_bInstanced)
                {
                    Material pInstance = new Material(pShared);
                    pInstance.name = pShared.name + " (Instance)";
                    m_ary_pMaterials[0] = pInstance;
                    m_bInstanced = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                m_bInstanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
