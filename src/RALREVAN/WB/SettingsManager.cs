/*
 * Keeps one bool, the hard-currency confirmation setting, and carries it in and out of restore
 * codes as a nested protobuf message. WriteToRestoreCode packs the bool and any subclass data into
 * bytes on the shared MiscContextData message, and ReadFromRestoreCode unpacks the same layout in
 * the same order; Lean mode skips both. Subclasses extend the payload by overriding
 * WriteDerivedData and ReadDerivedData as a matched pair. Toggling the setting flips the bool and
 * at once asks the saver for a save of the Misc context.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// ================================================================================================
namespace RALREVAN.WB
{
    // ================================================================================================
    public class SettingsManager : GameComponent
    {
        /// <summary>
        /// Points at the most recently constructed instance, which Get hands out; it is null until
        /// one is constructed.
        /// </summary>
        static private SettingsManager s_instance = null;
        static public SettingsManager Get { get { return s_instance; } }

        public SettingsManager() { s_instance = this; }
        /// <summary>
        /// Clears the shared reference only if it still points here, so finalizing an older
        /// instance does not wipe out a newer one.
        /// </summary>
        ~SettingsManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        
        // Module Data
        private bool m_bHardCurrencyConfirmation = false;



        // ========================================================================================
        #region Public Interface

        public bool HardCurrencyConfirmation { get { return m_bHardCurrencyConfirmation; } }
        
        // ---------------------------------------------------
        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
        }

        // ---------------------------------------------------
        public virtual void InitializeForNewGame()
        {
            // Resets the setting without requesting a save, unlike ToggleHardCurrencyConfirmation.
            m_bHardCurrencyConfirmation = false;
        }

        // ---------------------------------------------------
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // Lean mode writes nothing, so SettingsManagerData keeps whatever the message already
            // held.
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }

            MiscContextData pTypedMessage = pMessage as MiscContextData;

            // Write Manager Data
            SettingsManager_WorldBuilderData pManagerData = new SettingsManager_WorldBuilderData();
            pManagerData.HardCurrencyConfirmation = m_bHardCurrencyConfirmation;

            // Write Derived Data
            IMessage pDerived = WriteDerivedData(iMode);
            // A null result means no subclass data, so DerivedData stays unset and reads back as
            // empty bytes.
            if (pDerived != null)
            {
                pManagerData.DerivedData = pDerived.ToByteString();
            }

            // Final Data
            pTypedMessage.SettingsManagerData = pManagerData.ToByteString();
        }

        // ---------------------------------------------------
        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            // Lean mode reads nothing, so the current setting survives the restore unchanged.
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }

            MiscContextData pTypedMessage = pMessage as MiscContextData;

            // Read Manager Data
            SettingsManager_WorldBuilderData pManagerData = new SettingsManager_WorldBuilderData();
            // Parsing into a fresh message means absent fields read as defaults, so empty
            // SettingsManagerData bytes give false.
            pManagerData.MergeFrom(pTypedMessage.SettingsManagerData);

            m_bHardCurrencyConfirmation = pManagerData.HardCurrencyConfirmation;

            // Read Derived Data
            ReadDerivedData(iMode, pManagerData.DerivedData);
        }

        // --------------------------------------------------
        public void ToggleHardCurrencyConfirmation()
        {
            m_bHardCurrencyConfirmation = !m_bHardCurrencyConfirmation;

            // Each toggle requests its own save, so two quick toggles ask for two saves.
            RequestSave();
        }

        // ---------------------------------------------------
        protected void RequestSave()
        {
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
        }


        #endregion // Public Interface


        // ========================================================================================
        #region Virtual Methods

        // ---------------------------------------------------
        protected virtual IMessage WriteDerivedData(int iMode)
        {
            // The default payload is none; an override that returns a message needs a matching
            // ReadDerivedData override that parses the same message type.
            return null;
        }

        // ---------------------------------------------------
        protected virtual void ReadDerivedData(int iMode, ByteString pBytes)
        {
            
        }


        #endregion // Virtual Methods
    }
}
