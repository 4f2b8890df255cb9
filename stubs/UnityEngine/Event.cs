// Stand-in for the Unity engine: Event, the GUI event being handled; with no GUI input the current one stays a layout event.
namespace UnityEngine
{
    public enum EventType
    {
        KeyDown = 4,
        Layout = 8
    }

    public class Event
    {
        private static Event s_pCurrent = new Event();

        public static Event current
        {
            get { return s_pCurrent; }
        }

        public EventType type = EventType.Layout;
        public KeyCode keyCode = KeyCode.None;
    }
}
