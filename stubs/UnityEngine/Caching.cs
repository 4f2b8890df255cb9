// Stand-in for the Unity engine: Caching, which downloaded asset bundle versions are kept (for this run).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Caching
    {
        private static HashSet<string> s_set_strCachedVersions = new HashSet<string>();

        public static bool ready { get { return true; } }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            lock (s_set_strCachedVersions)
            {
                return s_set_strCachedVersions.Contains(url + "#" + hash);
            }
        }

        internal static void MarkAsCached(string url, Hash128 hash)
        {
            lock (s_set_strCachedVersions)
            {
                s_set_strCachedVersions.Add(url + "#" + hash);
            }
        }
    }
}
