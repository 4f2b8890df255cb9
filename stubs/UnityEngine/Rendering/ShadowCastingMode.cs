// Stand-in for the Unity engine: UnityEngine.Rendering.ShadowCastingMode (kept by renderers; nothing is drawn).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}
