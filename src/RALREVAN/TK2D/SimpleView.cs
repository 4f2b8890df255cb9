/*
 * Holds an empty root object set at a local depth, plus a stored size that nothing here applies to
 * the root, so the size only feeds layout queries; the anchor is always middle-center.
 */
using UnityEngine;

namespace RALREVAN.TK2D
{
    public class SimpleView : IView, IDestroyable
    {
        // constructor must be called at least and a size if u dont want to scale
        public SimpleView(GameObject pParent, float fLocalDepth)
        {
            m_pRoot = MTLTK2D.Get.CreateEmptyGameObject("SimpleView", pParent);
            SetLocalDepth(fLocalDepth);
        }

        #region IDestroyable
        public void Destroy()
        {
            MTLTK2D.SafeDestroy(ref m_pRoot);
        }
        #endregion // IDestroyable

        #region IView
        public Vector2 GetSize()
        {
            return m_vSize;
        }

        public void SetSize(Vector2 vSize) 
        { 
            m_vSize = vSize; 
        }
        
        public GameObject GetRoot()
        { 
            return m_pRoot; 
        }

        public void SetPositionXY(Vector2 vPosition)
        {
            m_pRoot.transform.SetPositionXY(vPosition);
        }

        public void SetLocalDepth(float fLocalDepth)
        {
            m_pRoot.transform.SetLocalDepth(fLocalDepth);
        }

        public tk2dBaseSprite.Anchor GetAnchor()
        {
            return tk2dBaseSprite.Anchor.MiddleCenter;
        }

        /// <summary>
        /// Subtracts the middle-center anchor vector from the child anchor's vector and scales the
        /// difference component-wise by the stored size, so with the default zero size every offset
        /// is zero.
        /// </summary>
        public Vector2 GetOffsetForAnchor(tk2dBaseSprite.Anchor eChildAnchorWithinThis)
        {
            Vector2 vOffset = MTLTK2D.Get.AnchorToV2(eChildAnchorWithinThis) - MTLTK2D.Get.AnchorToV2(GetAnchor());
            Vector2 vSize = GetSize();
            return new Vector2(vOffset.x * vSize.x, vOffset.y * vSize.y);
        }
        #endregion // IView
        
        #region Datamembers - Private
        private GameObject m_pRoot;
        private Vector2 m_vSize = Vector2.zero;
        #endregion // Datamembers - Private
    }
}
