// Stand-in for the Unity engine: Input, the keys, mouse and touches of the current frame, fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static HashSet<KeyCode> s_set_eKeysHeld = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_set_eKeysHeld_LastFrame = new HashSet<KeyCode>();
        private static List<Touch> s_lst_Touches = new List<Touch>();
        private static Vector3 s_vMousePosition = Vector3.zero;

        //========================================================================
        // The host's side: once a frame, BeginFrame, then what the player does in that frame.

        /// Starts a new frame of input: the held keys become last frame's, and the touches of the last frame go.
        public static void BeginFrame()
        {
            s_set_eKeysHeld_LastFrame = new HashSet<KeyCode>(s_set_eKeysHeld);
            s_lst_Touches.Clear();
        }

        /// Presses (true) or releases (false) a key; mouse buttons are KeyCode.Mouse0 and up.
        public static void SetKey(KeyCode eKey, bool bHeld)
        {
            if (bHeld)
            {
                s_set_eKeysHeld.Add(eKey);
            }
            else
            {
                s_set_eKeysHeld.Remove(eKey);
            }
        }

        public static void SetMouseButton(int iButton, bool bHeld)
        {
            SetKey(KeyCode.Mouse0 + iButton, bHeld);
        }

        /// Screen pixels, y measured from the bottom.
        public static void SetMousePosition(Vector3 vPosition)
        {
            s_vMousePosition = vPosition;
        }

        /// Adds a touch to the current frame.
        public static void AddTouch(Touch pTouch)
        {
            s_lst_Touches.Add(pTouch);
        }

        //========================================================================
        // The game's side.

        public static bool GetKeyDown(KeyCode key) { return s_set_eKeysHeld.Contains(key) && !s_set_eKeysHeld_LastFrame.Contains(key); }

        public static Vector3 mousePosition { get { return s_vMousePosition; } }

        public static int touchCount { get { return s_lst_Touches.Count; } }

        public static Touch GetTouch(int index)
        {
            return s_lst_Touches[index];
        }
    }
}
