/*
 * Moves one flying object in a straight line. The constructor stores the spawn point and asks the
 * factory for a view. Each Update advances the position by spec speed times group direction times
 * elapsed time and pushes it to the view, and Destroy releases that view.
 */
using UnityEngine;
using RALREVAN;

namespace RALREVAN.WB2D
{
    public class FlyingObject : IDestroyable
    {
        #region Internal Data
        public static string LOGCONTEXT = "FlyingObjects";
        public static string LOGCONTEXT_UPDATE = "FlyingObjects_Update";

        private FlyingObjectSpec m_pSpec = null;
        private FlyingObjectGroupData m_pGroupData = null;
        private FlyingObjectView_2D m_pView = null;
        private Vector2 m_vPosition;
        #endregion

        #region Public Interface;

        public FlyingObject(FlyingObjectSpec pSpec, FlyingObjectGroupData pGroupData, Vector2 vSpawnPoint)
        {
            m_pSpec = pSpec;
            m_pGroupData = pGroupData;
            m_vPosition = vSpawnPoint;
            m_pView = FlyingObjectFactory.Get.CreateFlyingObjectView(m_pSpec, m_pGroupData);
        }

        public Vector2 Position { get { return m_vPosition; } }

        public void Destroy()
        {
            RALREVANEngine.SafeDestroy<WB2D.FlyingObjectView_2D>(ref m_pView);
        }

        public void Update(float fDeltaTime)
        {
            // For example, speed 3, direction (1,0) and a delta of 0.5 move the object 1.5 units
            // along x. The direction's length also scales the step.
            m_vPosition += m_pSpec.Speed * m_pGroupData.Direction * fDeltaTime;
            m_pView.SetPosition(m_vPosition);
        }

        public void HandleCulling(bool bShow)
        {
            // Culling is forwarded only while a view reference is held.
            if (m_pView != null)
            {
                m_pView.HandleCulling(bShow);
            }
        }
        #endregion
    }
}
