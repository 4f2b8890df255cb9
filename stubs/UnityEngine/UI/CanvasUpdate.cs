// Stand-in for the Unity engine: UnityEngine.UI.CanvasUpdate, the stages of a UI rebuild.
namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5
    }
}
