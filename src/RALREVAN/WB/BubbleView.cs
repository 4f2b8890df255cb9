using UnityEngine;

namespace RALREVAN.WB
{
    /// <summary>
    /// A bubble shown over a world object. The world layer drives it through these calls; the view
    /// layer draws it.
    /// </summary>
    public abstract class BubbleView : IDestroyable
    {
        /// <summary>
        /// Called with the bubble that was touched; returns true when the touch was handled.
        /// </summary>
        public delegate bool del_Action(BubbleView pBubbleView);

        /// <summary>
        /// Called when a drag ends, with where the bubble was dropped and how long it was held.
        /// </summary>
        public delegate void del_Action_Drop(BubbleView pBubbleView, Vector2 vDropPosition, float fTimeHeld);

        public abstract void Update(float fDeltaTime);
        public abstract void RefreshLocationIndex(int iLocationIndex);
        public abstract void SetFlip(bool bFlipped);
        public abstract void PulseScale();
        public abstract void CreateGlow();
        public abstract void Hide();
        public abstract void Show();
        public abstract void Destroy();
    }
}
