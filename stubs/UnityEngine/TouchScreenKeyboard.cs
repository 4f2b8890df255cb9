// Stand-in for the Unity engine: TouchScreenKeyboard, the device's on-screen keyboard; the host types the player's text into the open one and closes it as done (Finish).
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0
    }

    public class TouchScreenKeyboard
    {
        private static TouchScreenKeyboard s_pOpen;

        public static bool hideInput { get; set; }

        /// True while a keyboard is open.
        public static bool visible { get { return s_pOpen != null && s_pOpen.m_bActive; } }

        private bool m_bActive = true;

        public string text { get; set; }

        public bool done { get; set; }
        public bool wasCanceled { get; set; }

        public bool active
        {
            get { return m_bActive; }
            set
            {
                m_bActive = value;
                if (!value && s_pOpen == this)
                {
                    s_pOpen = null;
                }
            }
        }

        private TouchScreenKeyboard(string strText)
        {
            text = strText ?? string.Empty;
        }

        /// The host's side: the player types the text into the open keyboard and presses done; false when none is open.
        public static bool Finish(string strText)
        {
            if (!visible)
                return false;
            s_pOpen.text = strText;
            s_pOpen.done = true;
            return true;
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
        {
            s_pOpen = new TouchScreenKeyboard(text);
            return s_pOpen;
        }
    }
}
