// Stand-in for the Unity engine: Event, the GUI event being handled; the host may set the current one.
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
        Used = 12
    }

    public class Event
    {
        private static Event s_pCurrent = new Event();

        public static Event current
        {
            get { return s_pCurrent; }
            set { s_pCurrent = value ?? new Event(); }
        }

        public EventType type = EventType.Layout;
        public KeyCode keyCode = KeyCode.None;
        public char character;
        public Vector2 mousePosition;

        public void Use()
        {
            type = EventType.Used;
        }
    }
}
