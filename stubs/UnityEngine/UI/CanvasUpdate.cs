// Stand-in for the Unity engine: UnityEngine.UI.CanvasUpdate, the stages of a UI rebuild.
namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
    }
}
