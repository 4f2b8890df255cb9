// Stand-in for the Unity engine: Shader, a named placeholder (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_dct_strName_to_pShader = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>The shader of that name; one object per name.</summary>
        public static Shader Find(string name)
        {
            Shader pShader;
            if (!s_dct_strName_to_pShader.TryGetValue(name, out pShader))
            {
                pShader = new Shader();
                pShader.name = name;
                s_dct_strName_to_pShader[name] = pShader;
            }
            return pShader;
        }
    }
}
