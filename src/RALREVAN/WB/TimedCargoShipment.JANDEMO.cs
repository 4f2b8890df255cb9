/*
 * Tracks one timed cargo shipment: its parcels, its reward, its remaining help count and a
 * timeline of moments read from TimeManager. A shipment becomes available at MomentAvailable. Its
 * expiry moment stays 0, meaning unset, until either the first Update at or after that moment or a
 * Hurry call sets it DurationAvailable ahead of the current time. Update also sets the arrival
 * flag once, when the port manager allows it, playing the arrival sound and requesting a save. The
 * list of distinct parcel resource codes is rebuilt whenever the parcel array is set, by the
 * constructor or by ReadData.
 */
using System;
using System.Collections.Generic;
namespace RALREVAN.WB {
  ///<summary>Class that contains multiple Timed Cargo Parcel items</summary>
  public class TimedCargoShipment {
    private int m_iUniqueID = 0;
    private int m_iMomentAvailable = 0;
    private int m_iDurationAvailable = 0;
    /// <summary>
    /// 0 means no expiry has been set yet; HasExpired and Update both test for it.
    /// </summary>
    private int m_iMomentExpires = 0;
    private int m_iMomentShipped = 0;
    private TimedCargoParcel[] m_ary_pParcels = null;
    private ResourceCollection m_pReward = null;
    private bool m_bShipped = false;
    private int m_iNumHelpsRemaining = 0;
    private bool m_bHasArrived = false;
    /// <summary>
    /// Distinct parcel resource codes in first-seen order, derived from the parcels and not saved.
    /// </summary>
    private string[] m_ary_strUniqueParcelResources = null;
    public int UniqueID => m_iUniqueID;
    public int MomentAvailable => m_iMomentAvailable;
    public int DurationAvailable => m_iDurationAvailable;
    public int MomentExpires => m_iMomentExpires;
    public int MomentShipped => m_iMomentShipped;
    public TimedCargoParcel[] Parcels => m_ary_pParcels;
    public ResourceCollection Reward => m_pReward;
    public bool Shipped => m_bShipped;
    public string[] UniqueParcelResources => m_ary_strUniqueParcelResources;
    public TimedCargoShipment(int iUniqueID, TimedCargoParcel[] ary_pParcels, ResourceCollection pReward, int iMomentAvailable, int iDurationAvailable, int iNumHelpsAllowed) {
      m_iUniqueID = iUniqueID;
      m_ary_pParcels = ary_pParcels;
      m_pReward = pReward;
      m_iMomentAvailable = iMomentAvailable;
      m_iDurationAvailable = iDurationAvailable;
      m_iNumHelpsRemaining = iNumHelpsAllowed;
      m_bHasArrived = false;
      CalculateUniqueParcelResources();
    }
    public TimedCargoShipment(int iMode, TimedCargoShipment_WorldBuilderData pData) {
      ReadData(iMode, pData);
    }
    public TimedCargoShipment_WorldBuilderData WriteData(int iMode) {
      TimedCargoShipment_WorldBuilderData pData = new TimedCargoShipment_WorldBuilderData();
      pData.UniqueID = m_iUniqueID;
      pData.MomentAvailable = m_iMomentAvailable;
      pData.DurationAvailable = m_iDurationAvailable;
      pData.MomentExpires = m_iMomentExpires;
      pData.MomentShipped = m_iMomentShipped;
      pData.NumHelpsRemaining = m_iNumHelpsRemaining;
      pData.Shipped = m_bShipped;
      pData.Reward = m_pReward.WriteData(iMode);
      pData.HasArrived = m_bHasArrived;
      for (int i = 0; i < m_ary_pParcels.Length; i += 1) {
        pData.Parcels.Add(m_ary_pParcels[i].WriteData(iMode));
      }
      return pData;
    }
    public void ReadData(int iMode, TimedCargoShipment_WorldBuilderData pData) {
      m_iUniqueID = pData.UniqueID;
      m_iMomentAvailable = pData.MomentAvailable;
      m_iDurationAvailable = pData.DurationAvailable;
      m_iMomentExpires = pData.MomentExpires;
      m_iMomentShipped = pData.MomentShipped;
      m_iNumHelpsRemaining = pData.NumHelpsRemaining;
      m_bShipped = pData.Shipped;
      m_pReward = new ResourceCollection(iMode, pData.Reward);
      m_bHasArrived = pData.HasArrived;
      // Parcels are rebuilt before CalculateUniqueParcelResources is called, because it reads
      // them.
      m_ary_pParcels = new TimedCargoParcel[pData.Parcels.Count];
      for (int i = 0; i < pData.Parcels.Count; i += 1) {
        m_ary_pParcels[i] = new TimedCargoParcel(iMode, pData.Parcels[i]);
      }
      CalculateUniqueParcelResources();
    }
    /// <summary>
    /// Makes the shipment available now and restarts the expiry a full duration from now,
    /// overwriting any expiry already set.
    /// </summary>
    public void Hurry() {
      m_iMomentAvailable = TimeManager.Get.GetEstimatedCurrentTimeOnServer();
      CalculateExpirationTime();
      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
    }
    public void Update(float fDeltaTime) {
      if (!m_bHasArrived && TimedCargoShipmentPortManager.Get.CanShipmentArrive() && TimeManager.Get.HasMomentBeenReached(m_iMomentAvailable)) {
        m_bHasArrived = true;
        AudioManager.Get.PlayAudio(AudioClipContexts.Get.TimedCargo_Arriving);
        GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
      }
      // Expiry counts from the first Update that sees the available moment reached, not from
      // MomentAvailable itself, so a shipment first updated late still gets its full duration.
      // Example: with a duration of 3600 and the first such Update at moment 5000, MomentExpires
      // becomes 8600.
      bool bExpireTimeIsUnset = m_iMomentExpires == 0;
      if (bExpireTimeIsUnset && TimeManager.Get.HasMomentBeenReached(m_iMomentAvailable)) {
        CalculateExpirationTime();
      }
    }
    public bool HasExpired() {
      bool bExpireTimeIsUnset = m_iMomentExpires == 0;
      // An unset expiry never counts as expired, so the port keeps the shipment until Update has
      // set one.
      if (bExpireTimeIsUnset) {
        return false;
      }
      return TimeManager.Get.HasMomentBeenReached(m_iMomentExpires);
    }
    public int GetTimeSinceExpiration() {
      return TimeManager.Get.GetTimeSinceMoment(m_iMomentExpires, false);
    }
    public int GetTimeSinceShipped() {
      return TimeManager.Get.GetTimeSinceMoment(m_iMomentShipped, false);
    }
    public bool IsAvailable() {
      return TimeManager.Get.HasMomentBeenReached(m_iMomentAvailable) && !HasExpired();
    }
    /// <summary>
    /// Does not request a save itself; the port's Update ships the shipment once
    /// GetTimeSinceShipped reaches 10.
    /// </summary>
    public void MarkAsShipped() {
      m_bShipped = true;
      m_iMomentShipped = TimeManager.Get.GetEstimatedCurrentTimeOnServer();
    }
    public int GetNumHelpsRemaining() {
      return m_iNumHelpsRemaining;
    }
    public void DecrementHelpsRemaining() {
      m_iNumHelpsRemaining -= 1;
    }
    private void CalculateExpirationTime() {
      m_iMomentExpires = TimeManager.Get.GetFutureMomentFromNow(m_iDurationAvailable);
      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
    }
    /// <summary>
    /// Example: parcels wood, stone, wood give [wood, stone]. The parcel array must not be null
    /// here.
    /// </summary>
    private void CalculateUniqueParcelResources() {
      List<string> arr_strUniqueResources = new List<string>();
      foreach (TimedCargoParcel pParcel in m_ary_pParcels) {
        if (!arr_strUniqueResources.Contains(pParcel.ResourceCode)) {
          arr_strUniqueResources.Add(pParcel.ResourceCode);
        }
      }
      m_ary_strUniqueParcelResources = arr_strUniqueResources.ToArray();
    }
  }
}
