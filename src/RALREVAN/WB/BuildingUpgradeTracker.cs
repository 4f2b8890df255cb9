/*
 * Counts building upgrades within a time window measured against server time. Each RegisterUpgrade
 * first zeroes the count and sets a new deadline if the old one has passed, then increments and
 * requests a Misc save. The count and deadline go through restore codes, except in Lean mode.
 */
using Google.Protobuf;
namespace RALREVAN.WB {
public class BuildingUpgradeTracker : GameComponent {
    #region Members
    private static BuildingUpgradeTracker s_instance = null;

    private uint m_nNumberOfUpgrades = 0;
    /// <summary>
    /// Server-time deadline for the current window. Starting at 0 means the first registration
    /// opens a window whenever server time is positive.
    /// </summary>
    private int m_nLastTime = 0;
    #endregion

    #region Properties
    public static BuildingUpgradeTracker Get => s_instance;

    /// <summary>
    /// Reading this does not call ResetIfNeeded, so an expired count still shows until the next
    /// registration.
    /// </summary>
    public uint NumberOfUpgrades => m_nNumberOfUpgrades;
    #endregion

    public BuildingUpgradeTracker() {
        s_instance = this;
    }

    ~BuildingUpgradeTracker() {
        if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    #region Upgrades
    public void RegisterUpgrade() {
        ResetIfNeeded();

        m_nNumberOfUpgrades++;

        GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
    }
    #endregion

    #region Restore Codes
    /// <summary>
    /// Like the other managers, this is skipped in Lean mode.
    /// </summary>
    public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode) {
        if(iMode == (int)RestoreCodeMode.Lean)
            return;

        MiscContextData pContext = pMessage as MiscContextData;

        BuildingUpgradeTracker_WorldBuilderData pData = new BuildingUpgradeTracker_WorldBuilderData();
        pData.NumberOfUpgrades = m_nNumberOfUpgrades;
        pData.LastTime = m_nLastTime;

        pContext.BuildingUpgradeTrackerData = pData.ToByteString();
    }

    public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode) {
        if(iMode == (int)RestoreCodeMode.Lean)
            return;

        MiscContextData pContext = pMessage as MiscContextData;

        BuildingUpgradeTracker_WorldBuilderData pData = new BuildingUpgradeTracker_WorldBuilderData();
        pData.MergeFrom(pContext.BuildingUpgradeTrackerData);

        m_nNumberOfUpgrades = pData.NumberOfUpgrades;
        m_nLastTime = pData.LastTime;
    }
    #endregion

    #region Internal Methods
    private void ResetIfNeeded() {
        // Example: with a deadline of 500 and server time 1000, the window has ended. The count
        // drops to 0 and the deadline moves TimeResetDelay_InSeconds into the future.
        if(m_nLastTime < TimeManager.Get.GetEstimatedCurrentTimeOnServer()) {
            m_nLastTime = TimeManager.Get.GetFutureMomentFromNow(JSONData.Get.Tuning_WB.BuildingUpgradeTrackerData.TimeResetDelay_InSeconds);
            m_nNumberOfUpgrades = 0;
        }
    }
    #endregion
}
}
