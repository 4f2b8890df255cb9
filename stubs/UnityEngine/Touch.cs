// Stand-in for the Unity engine: Touch and TouchPhase, one finger on the screen as the host reports it.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        /// Screen pixels, y measured from the bottom.
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }
}
