// Stand-in for the Unity engine: Material, which keeps its shader, texture, colour and named properties; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, Color> m_dct_strName_to_Color = new Dictionary<string, Color>();
        private Dictionary<string, Texture> m_dct_strName_to_pTexture = new Dictionary<string, Texture>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            CopyPropertiesFromMaterial(source);
            name = source.name;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string name, Color value)
        {
            m_dct_strName_to_Color[name] = value;
        }

        /// <summary>An unset colour reads as white, as a fresh material's tint does.</summary>
        public Color GetColor(string name)
        {
            Color cValue;
            return m_dct_strName_to_Color.TryGetValue(name, out cValue) ? cValue : Color.white;
        }

        public void SetTexture(string name, Texture value)
        {
            m_dct_strName_to_pTexture[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture pTexture;
            return m_dct_strName_to_pTexture.TryGetValue(name, out pTexture) ? pTexture : null;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            shader = mat.shader;
            m_dct_strName_to_Color = new Dictionary<string, Color>(mat.m_dct_strName_to_Color);
            m_dct_strName_to_pTexture = new Dictionary<string, Texture>(mat.m_dct_strName_to_pTexture);
        }

        internal override Object CloneAsset()
        {
            Material pClone = new Material(this);
            pClone.name = name + "(Clone)";
            return pClone;
        }
    }
}
