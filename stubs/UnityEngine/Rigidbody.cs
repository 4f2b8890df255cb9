// Stand-in for the Unity engine: Rigidbody, which keeps its settings (there is no physics).
namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public bool isKinematic;
    }
}
