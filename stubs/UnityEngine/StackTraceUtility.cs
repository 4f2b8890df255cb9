// Stand-in for the Unity engine: StackTraceUtility, the calling code's stack as text.
namespace UnityEngine
{
    public static class StackTraceUtility
    {
        public static string ExtractStackTrace()
        {
            return new System.Diagnostics.StackTrace(1, true).ToString();
        }
    }
}
