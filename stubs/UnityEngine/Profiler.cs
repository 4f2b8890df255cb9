// Stand-in for the Unity engine: Profiler, the engine's frame profiler (nothing is sampled).
namespace UnityEngine
{
    public static class Profiler
    {
        public static int maxNumberOfSamplesPerFrame { get; set; }
    }
}
