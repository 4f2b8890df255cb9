using RALREVAN;
using RALREVAN.Util;
using RALREVAN.WB2D;

namespace Game
{
    /// <summary>
    /// Custom BuildingConstructionHelpManager for the game.
    /// </summary>
    public class BuildingConstructionHelpManager : RALREVAN.WB2D.BuildingConstructionHelpManager
    {
        private static BuildingConstructionHelpManager s_instance;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BuildingConstructionHelpManager() : base()
        {
            s_instance = this;
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static BuildingConstructionHelpManager() { }

        /// <summary>
        /// Returns a reference to the singleton instance of this class.
        /// </summary>
        public static BuildingConstructionHelpManager Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BuildingConstructionHelpManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Pushes a notification about building construction being helped.
        /// </summary>
        protected override void PushNotification_HelpedConstruction()
        {
            RALREVANAppNotificationManager.NotificationData pNotification = new RALREVANAppNotificationManager.NotificationData
                ( JSONData.Get.Tuning_WB.AppNotificationData.TextKey_ConstructionHelped.LocalizeKey(), -1, -1, false, null );
            RALREVANAppNotificationManager.Get.PushNotification( pNotification );
        }
    }
}
