// Stand-in for the Unity engine: AudioClip, a placeholder sound (no samples are decoded, nothing plays).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length
        {
            get { return 0f; }
        }
    }
}
