/*
 * Watches the screen orientation every frame and passes changes on to MTLTK2D and RALREVANEngine.
 * Nothing is checked until MTLTK2D has a parent object. Once it does, a change from the stored
 * orientation, or a pending initial notification, makes Update store the new orientation,
 * recompute IsLandscape and notify MTLTK2D before RALREVANEngine. CacheDeviceOrientation records
 * the current orientation right away and schedules that initial notification.
 */
using UnityEngine;
using System;
#region MTLTK2D
using RALREVAN.TK2D;
#endregion //MTLTK2D


namespace RALREVAN.TK2D
{
    /// <summary>
    /// Orientation handler that notifies both MTLTK2D and RALREVANEngine of orientation changes
    /// </summary>
    public class DeviceOrientationHandler : RALREVAN.DeviceOrientationHandler
    {

        #region Public_Member_Functions - STANDARD HEADER

        public DeviceOrientationHandler()
        {
            s_instance = this;
        }
        ~DeviceOrientationHandler()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion //Public_Member_Functions


        #region Public_Member_Properties - STANDARD HEADER

        public static DeviceOrientationHandler Get
        {
            get { return s_instance; }
        }
        #endregion //Public_Member_Properties


        #region GameComponent


        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            // While there is no parent object, the stored orientation is not updated, so a change
            // during that time is detected on the first frame after the parent appears.
            if (MTLTK2D.Get.ParentObject != null)
            {
                UnityEngine.ScreenOrientation CurrentOrientation = UnityEngine.Screen.orientation;
                if (m_eOrientation != CurrentOrientation || m_bOrientationNeedsToBeInitialized)
                {
                    // Cleared before notifying, so one scheduled initialization produces exactly
                    // one round of notifications.
                    m_bOrientationNeedsToBeInitialized = false;

                    m_eOrientation = CurrentOrientation;
                    // IsLandscape is updated before either notification, so listeners read the new
                    // value.
                    IsLandscape = QueryLandscape();

                    //TK2D route
                    MTLTK2D.Get.Notify_DeviceOrientationChanged();

                    //RALREVANEngine route
                    RALREVANEngine.Get.Notify_DeviceOrientationChanged();
                }
            }
        }
        #endregion //GameComponent



        #region Public_Methods
        public void CacheDeviceOrientation()
        {
            m_eOrientation = UnityEngine.Screen.orientation;
            IsLandscape = QueryLandscape();

            //Schedule an event to process after the next frame update, to ensure that RALREVAN world components have actually had 1 frame
            m_bOrientationNeedsToBeInitialized = true;
        }
        #endregion //Public_Methods



        #region Private_Methods
        private Boolean QueryLandscape()
        {
            // A square screen counts as landscape. A 1080 by 1920 screen is portrait and 1920 by
            // 1080 is landscape.
            return UnityEngine.Screen.width >= UnityEngine.Screen.height;
        }
        #endregion //Private_Methods


        #region Private_Members

        private static DeviceOrientationHandler s_instance;

        private Boolean m_bOrientationNeedsToBeInitialized = false;
        #endregion //Private_Members
    }
}
