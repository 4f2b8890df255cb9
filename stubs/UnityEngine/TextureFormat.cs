// Stand-in for the Unity engine: the texture pixel formats and wrap modes.
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        PVRTC_RGBA4 = 33,
        ATC_RGBA8 = 36,
        ETC2_RGBA8 = 47,
        ASTC_RGBA_4x4 = 54
    }

    public enum TextureWrapMode
    {
        Clamp = 1
    }
}
