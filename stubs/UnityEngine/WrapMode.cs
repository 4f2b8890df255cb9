// Stand-in for the Unity engine: WrapMode, how a curve or animation continues past its ends.
namespace UnityEngine
{
    public enum WrapMode
    {
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }
}
