/*
 * Holds per-platform scene asset data: each platform name maps to a list of atlas names and a
 * texture-to-atlas name map. ClearJsonData releases the whole map once it is no longer needed.
 */
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
    public class JSON_LoadSceneData_TK2D : JSON_Base
    {
        public Dictionary<string, JSON_AssetData> PlatformName_to_AssetData;

        public void ClearJsonData()
        {
            PlatformName_to_AssetData = null;
        }

        public class JSON_AssetData
        {
            public string[] AtlasNames;
            public Dictionary<string, string> TextureNames_to_AtlasNames;
        }
    }
}
