// Stand-in for the Unity engine: RectTransform, a Transform with a rectangle size and pivot.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>The rectangle in local space, placed around the pivot.</summary>
        public Rect rect
        {
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
                sizeDelta = new Vector2(size, sizeDelta.y);
            else
                sizeDelta = new Vector2(sizeDelta.x, size);
        }

        internal override void CopyLocalFrom(Transform pOther)
        {
            base.CopyLocalFrom(pOther);
            RectTransform pRect = pOther as RectTransform;
            if (pRect != null)
            {
                sizeDelta = pRect.sizeDelta;
                pivot = pRect.pivot;
            }
        }
    }
}
