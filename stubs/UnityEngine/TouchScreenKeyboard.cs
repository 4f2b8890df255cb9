// Stand-in for the Unity engine: TouchScreenKeyboard, the device's on-screen keyboard; the host types into the open one.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7
    }

    public class TouchScreenKeyboard
    {
        private static TouchScreenKeyboard s_pOpen;

        public static bool hideInput { get; set; }

        /// True while a keyboard is open.
        public static bool visible { get { return s_pOpen != null && s_pOpen.m_bActive; } }

        /// The keyboard that is open, for the host to type into; null when none is.
        public static TouchScreenKeyboard opened { get { return visible ? s_pOpen : null; } }

        private bool m_bActive = true;

        public string text { get; set; }
        public TouchScreenKeyboardType type { get; private set; }

        /// The host sets done when the player confirms the text, wasCanceled when the player backs out.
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

        private TouchScreenKeyboard(string strText, TouchScreenKeyboardType eType)
        {
            text = strText ?? string.Empty;
            type = eType;
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
        {
            s_pOpen = new TouchScreenKeyboard(text, keyboardType);
            return s_pOpen;
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            return Open(text, keyboardType, true);
        }

        public static TouchScreenKeyboard Open(string text)
        {
            return Open(text, TouchScreenKeyboardType.Default, true);
        }
    }
}
