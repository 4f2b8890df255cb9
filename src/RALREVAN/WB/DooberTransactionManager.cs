/*
 * Adapts the TK2D doober transaction manager for this game. It registers the newest instance as a
 * static singleton and sends marker placement, meaning the ground offset and starting grid height
 * for a marker type and ground, to GameUtility, so the marker placement rules live in that one
 * utility.
 */
using UnityEngine;


using RALREVAN.TK2D;
using static RALREVAN.Util.Math;

namespace RALREVAN.WB
{
    /// <summary>
    /// Singleton subclass: each construction replaces the instance that Get returns.
    /// </summary>
    public class DooberTransactionManager : RALREVAN.TK2D.DooberTransactionManager
    {
        //===============================================================================
        // CLASS INITIALIZATION
        //===============================================================================
        #region Class initialization
        static DooberTransactionManager s_instance = null;
        /// <summary>
        /// Null until an instance has been constructed.
        /// </summary>
        public static DooberTransactionManager Get { get { return DooberTransactionManager.s_instance; } }
        #endregion

        //===============================================================================
        // CONSTRUCTION, DESTRUCTION
        //===============================================================================
        #region Construction, Destruction
        public DooberTransactionManager() { DooberTransactionManager.s_instance = this; }
        /// <summary>
        /// Clears the static only if it still refers to this instance, so a newer instance stays
        /// registered.
        /// </summary>
        ~DooberTransactionManager() { if (ReferenceEquals(DooberTransactionManager.s_instance, this)) DooberTransactionManager.s_instance = null; }
        #endregion

        //===============================================================================
        // NOTIFICATIONS
        //===============================================================================
        #region Notifications

        #endregion

        //===============================================================================
        // OPERATION
        //===============================================================================
        #region Operation
        public override void GetGridLocationAndHeightForMarker(Vector2 vCurrentPosition, string strMarkerType, string strMarkerGround,
            out Vector2 vGroundOffset, out float fStart_GridHeight)
        { GameUtility.GetGridLocationAndHeightForMarker(vCurrentPosition, strMarkerType, strMarkerGround, out vGroundOffset, out fStart_GridHeight); }
        #endregion

        //===============================================================================
        // COMMAND PROCESSING
        //===============================================================================
        #region Command Procesing
        #endregion
    }
}
