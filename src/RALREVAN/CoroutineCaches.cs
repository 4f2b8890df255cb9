using UnityEngine;

namespace RALREVAN
{
    // Expect usage:
    // yield return CoroutineCaches.EndOfFrame;
    //
    // Instead of:
    // yield return new WaitForEndOfFrame();
    public struct CoroutineCaches
    {
        public static WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();
        /// <summary>
        /// Yielding null in a Unity coroutine waits one frame.
        /// </summary>
        public static YieldInstruction NextFrame = null;
    }
}
