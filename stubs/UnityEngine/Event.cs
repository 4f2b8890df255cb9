// Stand-in for the Unity engine: Event, the GUI event being handled. Outside the key events the
// host feeds (Event.KeyDown), handled in the next frame's OnGUI, the current one is a layout event.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType
    {
        KeyDown = 4,
        Layout = 8,
        Used = 12
    }

    public enum EventModifiers
    {
        None = 0,
        Control = 2
    }

    public class Event
    {
        private static Event s_pCurrent = new Event();
        private static readonly Queue<Event> s_pFed = new Queue<Event>();

        public static Event current
        {
            get { return s_pCurrent; }
        }

        public EventType type = EventType.Layout;
        public KeyCode keyCode = KeyCode.None;
        // The character a key typed ('\0' for a key such as Return or the arrows).
        public char character;
        public EventModifiers modifiers;

        public void Use()
        {
            type = EventType.Used;
        }

        /// <summary>The host's key press: a key-down event in the next frame's OnGUI.</summary>
        public static Event KeyDown(KeyCode keyCode, char character = '\0', EventModifiers modifiers = EventModifiers.None)
        {
            Event pEvent = new Event { type = EventType.KeyDown, keyCode = keyCode, character = character, modifiers = modifiers };
            s_pFed.Enqueue(pEvent);
            return pEvent;
        }

        // Makes the next fed event the current one; else the current one is a layout event and
        // the answer false.
        internal static bool Next()
        {
            s_pCurrent = s_pFed.Count > 0 ? s_pFed.Dequeue() : new Event();
            return s_pCurrent.type != EventType.Layout;
        }
    }
}
