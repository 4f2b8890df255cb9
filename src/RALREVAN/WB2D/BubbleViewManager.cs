using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.WB2D;

namespace RALREVAN.WB2D
{
    // Tracks which finger ids are authorized by bubbles and the touch group they belong to.
    // @warning maintain requirement: ensure this class is last in the order of creation
    public class BubbleViewManager : GameComponent
    {
        #region static Get

        /// <summary>
        /// Set by the constructor and cleared by the finalizer, so Get returns the most recently
        /// constructed instance.
        /// </summary>
        private static BubbleViewManager s_instance;

        public BubbleViewManager()
        {
            s_instance = this;
        }

        /// <summary>
        /// @warning maintenance required: ensure this is the last class in the order of creation
        /// </summary>
        public static BubbleViewManager Get
        {
            get { return s_instance; }
        }

        ~BubbleViewManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #endregion

        // Clear active group when this touch id goes away.
        private HashSet<int> m_set_AuthorizedFingerIDs = new HashSet<int>();
        /// <summary>
        /// This returns the live set, so a caller that changes it changes what the manager tracks.
        /// </summary>
        public HashSet<int> AuthorizedFingerIDs { get { return m_set_AuthorizedFingerIDs; } }

        private HashSet<int> m_set_FullyAuthorizedFingerIDs = new HashSet<int>();
        public HashSet<int> FullyAuthorizedFingerIDs { get { return m_set_FullyAuthorizedFingerIDs; } }

        private string m_strActiveTouchGroup;

        // This serves as a mapping from touch ID to the total distance the finger
        // has moved.
        private Dictionary<int, float> m_dct_iTouchID_to_fDistanceMoved = new Dictionary<int, float>(ValueComparers.s_IntCompare);
        public Dictionary<int, float> TouchID_to_DistanceMoved { get { return m_dct_iTouchID_to_fDistanceMoved; } }

        // Some bubbles need movability, but others don't. Whether a touch should
        // suppress world panning is stored here, so that panning knows about the
        // priority when both pans and drag-able bubbles occupy the same space.
        private Dictionary<int, bool> m_dct_iTouchID_to_bSuppressWorldPan = new Dictionary<int, bool>(ValueComparers.s_IntCompare);

        /// <summary>
        /// Every public entry point resolves the finger id first, so all lookups use the same key.
        /// </summary>
        public bool IsFingerIDActive(int iFingerID)
        {
            iFingerID = ResolveFingerID(iFingerID);

            return m_set_AuthorizedFingerIDs.Contains(iFingerID);
        }

        public bool IsTouchGroupActive(string strTouchGroup)
        {
            return !string.IsNullOrEmpty(strTouchGroup) && m_strActiveTouchGroup == strTouchGroup;
        }

        public bool ShouldSuppressWorldPan(int iFingerID)
        {
            iFingerID = ResolveFingerID(iFingerID);

            // The authorized check comes first, so the dictionary is only indexed for fingers that
            // went down on a bubble; the suppress entry is never removed on touch up, which keeps
            // this lookup from throwing.
            return IsFingerIDActive(iFingerID) && m_dct_iTouchID_to_bSuppressWorldPan[iFingerID];
        }

        // strTouchGroup, anything such as the current world id in multiplayer.
        // bSuppressWorldPan, not every touch over a finger-responder should suppress world panning.
        // For example dragging a person while panning the world does make sense.
        //
        // A later OnDragOverBubble is only handled if its strTouchGroup belongs to the
        // original OnDownBubble touch group.
        public void OnDownBubble(int iFingerID, string strTouchGroup, bool bSuppressWorldPan, out int iResolvedFingerID)
        {
            // Pressing down again with the same finger resets its distance to zero and replaces
            // the active group, so only the latest group is active.
            iFingerID = ResolveFingerID(iFingerID);

            m_set_AuthorizedFingerIDs.Add(iFingerID);
            m_dct_iTouchID_to_fDistanceMoved[iFingerID] = 0;
            m_dct_iTouchID_to_bSuppressWorldPan[iFingerID] = bSuppressWorldPan;
            m_strActiveTouchGroup = strTouchGroup;

            iResolvedFingerID = iFingerID;
        }

        public void OnDragOverBubble(int iFingerID, string strTouchGroup, out bool bHandleDrag)
        {
            iFingerID = ResolveFingerID(iFingerID);

            // Both the finger and the group must match; a drag onto a bubble of another group is
            // ignored.
            bHandleDrag = m_set_AuthorizedFingerIDs.Contains(iFingerID) && m_strActiveTouchGroup == strTouchGroup;
        }

        public void Notify_WorldInput_TouchUp(int iFingerID)
        {
            iFingerID = ResolveFingerID(iFingerID);

            // RALREVANGestureManager -> OnFingerUp
            m_set_AuthorizedFingerIDs.Remove(iFingerID);
            m_set_FullyAuthorizedFingerIDs.Remove(iFingerID);
            m_dct_iTouchID_to_fDistanceMoved.Remove(iFingerID);
            // Lifting any finger clears the group, even while other authorized fingers remain
            // down.
            m_strActiveTouchGroup = null;
        }

        // RALREVANGestureManager -> PanStarted and PanContinued (not fired on a touchup)
        public void Notify_WorldInput_TouchDisplacement(Vector2 vTouchLocation, Vector2 vTouchDisplacement, int iFingerID)
        {
            iFingerID = ResolveFingerID(iFingerID);

            // Only fingers registered by OnDownBubble accumulate distance, as the total path
            // length rather than the net displacement.
            if (m_dct_iTouchID_to_fDistanceMoved.ContainsKey(iFingerID))
            {
                m_dct_iTouchID_to_fDistanceMoved[iFingerID] += vTouchDisplacement.magnitude;
            }

            // This is so that the touch doesn't have to be released from a production good, but instead can
            // track back and forth across touch groups.
            if (m_strActiveTouchGroup == "ProductionGood")
            {
                // While a goods drag is active, any building under the finger has its first goods
                // bubble collected, so sweeping the finger across buildings collects from each
                // without lifting it.
                Vector2i v2iGridLocation = WorldView.Get.GetGridLocationFromScreenPosition(vTouchLocation);
                RALREVAN.WB.WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(v2iGridLocation, false);
                RALREVAN.WB.BuildingObject pBuildingObject = pWorldObject as RALREVAN.WB.BuildingObject;
                if (pBuildingObject != null)
                {
                    var lProductionGoodBubbles = pBuildingObject.GetAllProductionGoodBubbles();
                    if (lProductionGoodBubbles != null && lProductionGoodBubbles.Count > 0)
                    {
                        pBuildingObject.TryCollect_Bubble_ProductionGood(lProductionGoodBubbles[0].BubbleView);
                    }
                }
            }
        }

        /// <summary>
        /// Currently the id is returned unchanged; it is the single place where finger ids get
        /// mapped.
        /// </summary>
        private static int ResolveFingerID(int iFingerID)
        {
            return iFingerID;
        }
    }
} // end namespace
