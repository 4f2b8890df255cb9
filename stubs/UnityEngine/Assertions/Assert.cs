// Stand-in for the Unity engine: UnityEngine.Assertions, checks that log a failed assertion.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
            {
                Debug.LogError("Assertion failed: " + message);
            }
        }
    }
}
