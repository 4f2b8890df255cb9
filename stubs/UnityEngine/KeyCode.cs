// Stand-in for the Unity engine: KeyCode, the keys of a keyboard and the mouse buttons.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        A = 97,
        T = 116,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        Mouse0 = 323
    }
}
