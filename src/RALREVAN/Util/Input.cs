/*
 * Wraps UnityEngine.Input, which has to be named in full because this class shadows it inside the
 * namespace. It adds a per-frame guard on key presses and reports mouse positions divided by a
 * settable scale factor.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN.Util
{
    public class Input
    {
        //Exactness matters here.
        private static Dictionary<KeyCode, int> s_dct_eKeyCode_to_iLastFrameDown = new Dictionary<KeyCode, int>();

        /// <summary>
        /// Returns true at most once per key per frame. The first call in a frame records
        /// Time.frameCount, and any later call in that same frame sees the match and returns false.
        /// </summary>
        public static bool GetKeyDown(KeyCode eKeyCode)
        {
            if (UnityEngine.Input.GetKeyDown(eKeyCode))
            {
                //Ensure that we haven't said "GetKeyDown" already for this exact frame.
                int iLastFrameDown;
                if (s_dct_eKeyCode_to_iLastFrameDown.TryGetValue(eKeyCode, out iLastFrameDown))
                {
                    if (iLastFrameDown == Time.frameCount)
                        return false;
                }
                s_dct_eKeyCode_to_iLastFrameDown[eKeyCode] = Time.frameCount;
                //Let Unity do it's thing like normal the rest of the time.
                return true;
            }
            return false;
        }

        private static Vector2 s_vMousePositionScaleFactor = new Vector2(1, 1);
        public static Vector2 MousePositionScaleFactor { set { s_vMousePositionScaleFactor = value; } }

        /// <summary>
        /// Flips y so that 0 is the top of the screen, then divides both axes by the scale factor.
        /// ReflectedMousePosition flips x instead and keeps y.
        /// </summary>
        public static Vector2 MousePosition
        {
            get { return new Vector2(UnityEngine.Input.mousePosition.x / s_vMousePositionScaleFactor.x, (UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y) / s_vMousePositionScaleFactor.y); }
        }
        public static Vector2 ReflectedMousePosition
        {
            get { return new Vector2((UnityEngine.Screen.width - UnityEngine.Input.mousePosition.x) / s_vMousePositionScaleFactor.x, UnityEngine.Input.mousePosition.y / s_vMousePositionScaleFactor.y); }
        }
    }
}
