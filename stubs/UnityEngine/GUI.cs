// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUIStyle, GUIUtility, TextEditor); it draws nothing.
// The text field that has the keyboard focus takes the characters of the key-down events; Ctrl+A
// selects its text, which the next character replaces.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public class TextEditor
    {
        public int cursorIndex;
        public int selectIndex;
    }

    public static class GUIUtility
    {
        private static Dictionary<KeyValuePair<Type, int>, object> s_dct_pKey_to_pState = new Dictionary<KeyValuePair<Type, int>, object>();

        public static int keyboardControl { get; set; }

        /// One state object per type and control id, made on first request.
        public static object GetStateObject(Type t, int controlID)
        {
            KeyValuePair<Type, int> pKey = new KeyValuePair<Type, int>(t, controlID);
            object pState;
            if (!s_dct_pKey_to_pState.TryGetValue(pKey, out pState))
            {
                pState = Activator.CreateInstance(t);
                s_dct_pKey_to_pState[pKey] = pState;
            }
            return pState;
        }
    }

    public static class GUI
    {
        private static string s_strNextControlName = string.Empty;
        private static string s_strFocused;

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        /// The text with the character of the current key-down event added, when the field has the focus.
        /// Ctrl+A selects the whole text (in the focused field's TextEditor), and the next character
        /// replaces the selection.
        public static string TextField(Rect position, string text)
        {
            string strName = s_strNextControlName;
            s_strNextControlName = string.Empty;
            Event pEvent = Event.current;
            if (strName != s_strFocused || pEvent.type != EventType.KeyDown)
                return text;
            TextEditor pEditor = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
            if (pEvent.keyCode == KeyCode.A && pEvent.modifiers == EventModifiers.Control)
            {
                pEditor.selectIndex = 0;
                pEditor.cursorIndex = text.Length;
                pEvent.Use();
            }
            else if (pEvent.character != '\0')
            {
                if (pEditor.selectIndex != pEditor.cursorIndex)
                    text = string.Empty;
                text += pEvent.character;
                pEditor.selectIndex = pEditor.cursorIndex = text.Length;
                pEvent.Use();
            }
            return text;
        }

        public static void SetNextControlName(string name)
        {
            s_strNextControlName = name;
        }

        public static void FocusControl(string name)
        {
            s_strFocused = name;
        }
    }
}
