/*
 * Holds deserialized atlas settings: AtlasConfigs maps a key to an array of AtlasConfig entries,
 * each giving an atlas name, its texture and data paths, an AtlasScope saying where it is loaded
 * from, and drawing options. CleanupInitializationData sets the whole map to null, so it must run
 * only after every reader has finished with it.
 */
using RALREVAN.Util;
using System.Collections.Generic;

namespace RALREVAN.TK2D
{
    public class JSON_AtlasConfigData : JSON_Base
    {
        public Dictionary<string, AtlasConfig[]> AtlasConfigs;

        #region Post-Deserialization Processing

        public void CleanupInitializationData()
        {
            AtlasConfigs = null;
        }

        #endregion // Post-Deserialization Processing

        public class AtlasConfig : JSON_Base
        {
            public string AtlasName;
            public string AtlasPath_Texture;
            public string AtlasPath_Data;
            public bool AutoLoad;

            public string DynamicLoadKey;
            public AtlasScope AtlasScope;
            public string AssetBundleName;

            public bool AdditiveBlending;
            public bool GrayScale;
            public string ColorProfile;
        }

        public enum AtlasScope
        {
            Resources, // Atlases contained in /Resources/ directory
            SceneFile, // Atlases loaded from the SceneFile
            AssetBundle, // Atlases contained in an AssetBundle
            Other, // Atlases stored somewhere else
        }
    }
}
