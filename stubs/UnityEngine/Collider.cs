// Stand-in for the Unity engine: Collider and BoxCollider, which keep their shape (there is no physics).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }
}
