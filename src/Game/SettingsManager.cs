/*
 * Stores a vault deed detail toggle and nine notification toggles on top of the base settings
 * manager, and persists them. InitializeForNewGame runs the base setup, then turns the vault
 * toggle off and every notification on. Each Toggle method flips one flag and calls RequestSave.
 * WriteDerivedData copies all ten flags into a SettingsManagerData protobuf message.
 * ReadDerivedData merges bytes into a fresh message and copies the same ten fields back, so the
 * two methods must list the same fields.
 */
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;
using UnityEngine;

namespace Game
{
    public class SettingsManager : global::RALREVAN.WB.SettingsManager
    {
        // *** Singleton ***
        private static SettingsManager s_instance;

        public SettingsManager()
        {
            // The latest constructed instance becomes the one returned by Get.
            s_instance = this;
        }

        static SettingsManager() { }

        public static SettingsManager Get
        {
            get { return s_instance; }
        }

        ~SettingsManager()
        {
            // Leaves the shared reference alone if a newer instance has already replaced it.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #region Members

        // toggles
        private bool m_bVaultDeedDetail;
        // notify
        private bool m_bNotification_BuildingComplete;
        /// <summary>
        /// Every notification flag is true after a new game. Afterwards it changes only through its
        /// Toggle method or through ReadDerivedData.
        /// </summary>
        private bool m_bNotification_LandmarkRestored;
        private bool m_bNotification_RentReady;
        private bool m_bNotification_AwayAwhile;
        private bool m_bNotification_SourceGoodReady;
        private bool m_bNotification_AdvancedSourceGoodReady;
        private bool m_bNotification_TrainArrived;
        private bool m_bNotification_AirportArrived;
        private bool m_bNotification_AirportDeparted;

        #endregion

        #region Getters

        /// <summary>
        /// The getters are read-only. A flag changes only through its Toggle method, which also
        /// requests a save, or through loading.
        /// </summary>
        public bool VaultDeedDetail { get { return m_bVaultDeedDetail; } }
        public bool NotificationBuildingComplete { get { return m_bNotification_BuildingComplete; } }
        public bool NotificationLandmarkRestored { get { return m_bNotification_LandmarkRestored; } }
        public bool NotificationRentReady { get { return m_bNotification_RentReady; } }
        public bool NotificationAwayAwhile { get { return m_bNotification_AwayAwhile; } }
        public bool NotificationSourceGoodReady { get { return m_bNotification_SourceGoodReady; } }
        public bool NotificationAdvancedSourceGoodReady { get { return m_bNotification_AdvancedSourceGoodReady; } }
        public bool NotificationTrainArrived { get { return m_bNotification_TrainArrived; } }
        public bool NotificationAirportArrived { get { return m_bNotification_AirportArrived; } }
        public bool NotificationAirportDeparted { get { return m_bNotification_AirportDeparted; } }

        #endregion


        #region Methods

        #region  Init
        public override void InitializeForNewGame()
        {
            // The base setup runs first, so these defaults are applied after whatever it sets.
            base.InitializeForNewGame();
            // Vault deed detail starts off, unlike the notifications, which all start on.
            m_bVaultDeedDetail = false;
            // notifications
            m_bNotification_BuildingComplete = true;
            m_bNotification_LandmarkRestored = true;
            m_bNotification_RentReady = true;
            m_bNotification_AwayAwhile = true;
            m_bNotification_SourceGoodReady = true;
            m_bNotification_AdvancedSourceGoodReady = true;
            m_bNotification_TrainArrived = true;
            m_bNotification_AirportArrived = true;
            m_bNotification_AirportDeparted = true;
        }

        #endregion

        #region Toggles

        public void ToggleVaultDeedDetail()
        {
            m_bVaultDeedDetail = !m_bVaultDeedDetail;
            // Every toggle requests a save right after flipping, so the new value is available to
            // WriteDerivedData when the save happens.
            RequestSave();
        }

        public void ToggleNotificationBuildingComplete()
        {
            m_bNotification_BuildingComplete = !m_bNotification_BuildingComplete;
            RequestSave();
        }
        public void ToggleNotificationLandmarkRestored()
        {
            m_bNotification_LandmarkRestored = !m_bNotification_LandmarkRestored;
            RequestSave();
        }
        public void ToggleNotificationRentReady()
        {
            m_bNotification_RentReady = !m_bNotification_RentReady;
            RequestSave();
        }
        public void ToggleNotificationAwayAwhile()
        {
            m_bNotification_AwayAwhile = !m_bNotification_AwayAwhile;
            RequestSave();
        }
        public void ToggleNotificationSourceGoodReady()
        {
            m_bNotification_SourceGoodReady = !m_bNotification_SourceGoodReady;
            RequestSave();
        }
        public void ToggleNotificationAdvancedSourceGoodReady()
        {
            m_bNotification_AdvancedSourceGoodReady = !m_bNotification_AdvancedSourceGoodReady;
            RequestSave();
        }
        public void ToggleNotificationTrainArrived()
        {
            m_bNotification_TrainArrived = !m_bNotification_TrainArrived;
            RequestSave();
        }
        public void ToggleNotificationAirportArrived()
        {
            m_bNotification_AirportArrived = !m_bNotification_AirportArrived;
            RequestSave();
        }
        public void ToggleNotificationAirportDeparted()
        {
            m_bNotification_AirportDeparted = !m_bNotification_AirportDeparted;
            RequestSave();
        }

        #endregion

        #region Read/Write

        /// <summary>
        /// iMode is not consulted; the same ten fields are written in every mode.
        /// </summary>
        protected override Google.Protobuf.IMessage WriteDerivedData(int iMode)
        {
            // A new message is built on each call, so nothing from an earlier write carries over.
            SettingsManagerData pDerivedSettingsManagerData = new SettingsManagerData();
            pDerivedSettingsManagerData.VaultDeedDetail = m_bVaultDeedDetail;
            pDerivedSettingsManagerData.NotificationBuildingComplete = m_bNotification_BuildingComplete;
            pDerivedSettingsManagerData.NotificationLandmarkRestored = m_bNotification_LandmarkRestored;
            pDerivedSettingsManagerData.NotificationRentReady = m_bNotification_RentReady;
            pDerivedSettingsManagerData.NotificationAwayAwhile = m_bNotification_AwayAwhile;
            pDerivedSettingsManagerData.NotificationSourceGoodReady = m_bNotification_SourceGoodReady;
            pDerivedSettingsManagerData.NotificationAdvancedSourceGoodReady = m_bNotification_AdvancedSourceGoodReady;
            pDerivedSettingsManagerData.NotificationTrainArrived = m_bNotification_TrainArrived;
            pDerivedSettingsManagerData.NotificationAirportArrived = m_bNotification_AirportArrived;
            pDerivedSettingsManagerData.NotificationAirportDeparted = m_bNotification_AirportDeparted;
            return pDerivedSettingsManagerData;
        }

        protected override void ReadDerivedData(int iMode, Google.Protobuf.ByteString pBytes)
        {
            SettingsManagerData pMessage = new SettingsManagerData();
            // Merging into a new message means a bool field absent from the bytes reads as the
            // protobuf default, false. A flag missing from saved data therefore comes back off,
            // not at its new-game default of on.
            pMessage.MergeFrom(pBytes);
            // iMode is ignored here as well. Every field is read back in the same order it is
            // written.
            m_bVaultDeedDetail = pMessage.VaultDeedDetail;
            m_bNotification_BuildingComplete = pMessage.NotificationBuildingComplete;
            m_bNotification_LandmarkRestored = pMessage.NotificationLandmarkRestored;
            m_bNotification_RentReady = pMessage.NotificationRentReady;
            m_bNotification_AwayAwhile = pMessage.NotificationAwayAwhile;
            m_bNotification_SourceGoodReady = pMessage.NotificationSourceGoodReady;
            m_bNotification_AdvancedSourceGoodReady = pMessage.NotificationAdvancedSourceGoodReady;
            m_bNotification_TrainArrived = pMessage.NotificationTrainArrived;
            m_bNotification_AirportArrived = pMessage.NotificationAirportArrived;
            m_bNotification_AirportDeparted = pMessage.NotificationAirportDeparted;
        }

        #endregion
        #endregion

    }
}
