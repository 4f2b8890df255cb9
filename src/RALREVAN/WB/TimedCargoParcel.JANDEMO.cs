/*
 * Holds one requirement of a cargo shipment: a resource code, a quantity, a reward, whether it was
 * filled, an optional help task id and any alternate cost spent. It round-trips through
 * TimedCargoParcel_WorldBuilderData. Each state change asks the game saver to save the
 * ResourceOrders context.
 */
namespace RALREVAN.WB {
  ///<summary>Represents a required resource and quantity within a shipment</summary>
  public class TimedCargoParcel {
    private string m_strResourceCode = null;
    private int m_iQuantity = 0;
    private ResourceCollection m_pReward = null;
    private bool m_bFilled = false;
    private string m_strHelpTaskID = null;
    private long m_lAlternateCostSpent = 0L;
    public string ResourceCode => m_strResourceCode;
    public int Quantity => m_iQuantity;
    public ResourceCollection Reward => m_pReward;
    public bool Filled => m_bFilled;
    public string HelpTaskID => m_strHelpTaskID;
    public long AlternateCostSpent => m_lAlternateCostSpent;
    public TimedCargoParcel(string strResourceCode, int iQuantity, ResourceCollection pReward) {
      m_strResourceCode = strResourceCode;
      m_iQuantity = iQuantity;
      m_pReward = pReward;
    }
    public TimedCargoParcel(int iMode, TimedCargoParcel_WorldBuilderData pData) {
      ReadData(iMode, pData);
    }
    public TimedCargoParcel_WorldBuilderData WriteData(int iMode) {
      TimedCargoParcel_WorldBuilderData pData = new TimedCargoParcel_WorldBuilderData();
      pData.ResourceCode = m_strResourceCode;
      pData.Quantity = m_iQuantity;
      // Reward is written through its own WriteData, so it must be set before saving.
      pData.Reward = m_pReward.WriteData(iMode);
      pData.Filled = m_bFilled;
      // A null help task id is stored as an empty string, and ReadData maps it back to null, so
      // HelpTaskID != null checks still hold after a reload.
      pData.HelpTaskID = m_strHelpTaskID ?? string.Empty;
      pData.AlternateCostSpent = m_lAlternateCostSpent;
      return pData;
    }
    public void ReadData(int iMode, TimedCargoParcel_WorldBuilderData pData) {
      m_strResourceCode = pData.ResourceCode;
      m_iQuantity = pData.Quantity;
      m_pReward = new ResourceCollection(iMode, pData.Reward);
      m_bFilled = pData.Filled;
      m_strHelpTaskID = pData.HelpTaskID == string.Empty ? null : pData.HelpTaskID;
      m_lAlternateCostSpent = pData.AlternateCostSpent;
    }
    /// <summary>
    /// The spent cost replaces any earlier value rather than adding to it; calling with no argument
    /// records zero.
    /// </summary>
    public void MarkAsFilled(long lAlternateCostSpent = 0L) {
      m_lAlternateCostSpent = lAlternateCostSpent;
      m_bFilled = true;
      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
    }
    public void MarkAsHelpable(string strHelpTaskID) {
      m_strHelpTaskID = strHelpTaskID;
      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
    }
    /// <summary>
    /// Clearing the id means ShipShipment no longer collects this parcel's help task for
    /// destruction.
    /// </summary>
    public void MarkAsUnhelpable() {
      m_strHelpTaskID = null;
      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
    }
  }
}
