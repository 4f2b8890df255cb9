/*
 * Owns the current shipment for one port and replaces it as each one ends. Update advances the
 * shipment and ships it when it has expired, or when it was marked shipped and GetTimeSinceShipped
 * reaches 10. Shipping clears unfinished help tasks and spawns the next shipment after the port's
 * tuned gap, minus any overrun past expiry. Every replacement or time change reschedules the
 * arrival and departing local notifications through the port manager, with delays measured from
 * TimeManager's current moment, and then requests a ResourceOrders save.
 */
using System;
using Math = System.Math;
using System.Collections.Generic;
using RALREVAN.Util;
namespace RALREVAN.WB {
  ///<summary>Class that stores the outgoing Shipment for a given Port</summary>
  public class TimedCargoShipmentPort {
    private string m_strPortContext = null;
    private int m_iPortID = 0;
    private TimedCargoShipment m_pCurrentShipment = null;
    public TimedCargoShipment CurrentShipment => m_pCurrentShipment;
    public int PortID => m_iPortID;
    public TimedCargoShipmentPort(string strPortContext, int iPortID) {
      m_strPortContext = strPortContext;
      m_iPortID = iPortID;
      // The first shipment is available right away.
      SpawnNextShipment(true);
    }
    public TimedCargoShipmentPort(int iMode, TimedCargoShipmentPort_WorldBuilderData pData) {
      ReadData(iMode, pData);
    }
    public TimedCargoShipmentPort_WorldBuilderData WriteData(int iMode) {
      TimedCargoShipmentPort_WorldBuilderData pData = new TimedCargoShipmentPort_WorldBuilderData();
      pData.PortContext = m_strPortContext;
      pData.PortID = m_iPortID;
      pData.CurrentShipment = m_pCurrentShipment.WriteData(iMode);
      return pData;
    }
    public void ReadData(int iMode, TimedCargoShipmentPort_WorldBuilderData pData) {
      m_strPortContext = pData.PortContext;
      m_iPortID = pData.PortID;
      m_pCurrentShipment = new TimedCargoShipment(iMode, pData.CurrentShipment);
      // Only the notifications are rescheduled here; the loaded shipment's timeline stays as
      // saved.
      if (m_pCurrentShipment.IsAvailable()) {
        // An unset expiry is started by the next Update, a full duration from now.
        TimedCargoShipmentPortManager.Get.LocalNotification_ShipmentDeparting(m_strPortContext, m_pCurrentShipment.MomentExpires == 0 ? m_pCurrentShipment.DurationAvailable : m_pCurrentShipment.MomentExpires - TimeManager.Get.GetCurrentMoment());
      } else {
        TimedCargoShipmentPortManager.Get.LocalNotification_ShipmentArrived(m_strPortContext, m_pCurrentShipment.MomentAvailable - TimeManager.Get.GetCurrentMoment());
      }
    }
    public void Update(float fDeltaTime) {
      m_pCurrentShipment.Update(fDeltaTime);
      // Outside the home world ShipShipment changes nothing, so an expired shipment is retried on
      // every Update until the player is home.
      if (m_pCurrentShipment.HasExpired()) {
        ShipShipment();
      } else if (m_pCurrentShipment.Shipped && m_pCurrentShipment.GetTimeSinceShipped() >= 10) {
        ShipShipment();
      }
    }
    public void TrashShipment() {
      // Uses the full tuned gap with no credit for overrun, unlike ShipShipment.
      int iTimeBetweenShipments = Text.GetSecondsFromTimeText(JSONData.Get.Tuning_WB.TimedCargoPorts[m_strPortContext].TimeBetweenShipments, Text.TimeFormat.D_H_M_S);
      m_pCurrentShipment = TimedCargoShipmentSpawner.Get.SpawnNewShipment(m_strPortContext, TimeManager.Get.GetFutureMomentFromNow(iTimeBetweenShipments));
      TimedCargoShipmentPortManager.Get.LocalNotification_ShipmentArrived(m_strPortContext, m_pCurrentShipment.MomentAvailable - TimeManager.Get.GetCurrentMoment());
      TimedCargoShipmentPortManager.Get.LocalNotification_ShipmentDeparting(m_strPortContext, m_pCurrentShipment.MomentAvailable + m_pCurrentShipment.DurationAvailable - TimeManager.Get.GetCurrentMoment());
      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
    }
    public void HurryNextShipment() {
      m_pCurrentShipment.Hurry();
      TimedCargoShipmentPortManager.Get.LocalNotification_CancelShipmentArriving(m_strPortContext);
      // Hurry set the expiry a full duration from now, so departure is exactly DurationAvailable
      // away.
      TimedCargoShipmentPortManager.Get.LocalNotification_ShipmentDeparting(m_strPortContext, m_pCurrentShipment.DurationAvailable);
      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
    }
    public void ShipShipment() {
      // Time already past expiry is taken off the next gap so shipments stay on the tuned
      // schedule. Example: a gap of 3600 with expiry 600 ago gives the next shipment in 3000;
      // expiry 5000 ago clamps to 0, so it is available now.
      int iLeftOverTimeFromPreviousExpiration = 0;
      if (m_pCurrentShipment.HasExpired()) {
        iLeftOverTimeFromPreviousExpiration = m_pCurrentShipment.GetTimeSinceExpiration();
      }
      if (GameLogic.Get.IsInHomeWorld()) {
        List<string> arrHelpTaskIDs = new List<string>();
        foreach (TimedCargoParcel pParcel in m_pCurrentShipment.Parcels) {
          // Only help tasks of parcels that are still unfilled are destroyed.
          if (pParcel.HelpTaskID != null && !pParcel.Filled) {
            arrHelpTaskIDs.Add(pParcel.HelpTaskID);
          }
        }
        if (arrHelpTaskIDs.Count > 0) {
          SocialHelpManager.Get.DestroyUncompletedHelpTasks(arrHelpTaskIDs);
        }
        SpawnNextShipment(false, iLeftOverTimeFromPreviousExpiration);
        EventHandler.Get.Notify_ActionOccurred("CompleteCargoShipment", 1L, false, false);
      }
    }
    private void SpawnNextShipment(bool bAvailableInstantly, int iLeftOverTimeFromPreviousExpiration = 0) {
      int iShipmentAvailableAt;
      if (bAvailableInstantly) {
        iShipmentAvailableAt = 0;
      } else {
        int iTimeBetweenShipments = Text.GetSecondsFromTimeText(JSONData.Get.Tuning_WB.TimedCargoPorts[m_strPortContext].TimeBetweenShipments, Text.TimeFormat.D_H_M_S);
        iShipmentAvailableAt = Math.Max(0, iTimeBetweenShipments - iLeftOverTimeFromPreviousExpiration);
      }
      // Turns the delay into an absolute moment; a delay of 0 makes the shipment available now.
      iShipmentAvailableAt = TimeManager.Get.GetFutureMomentFromNow(iShipmentAvailableAt);
      m_pCurrentShipment = TimedCargoShipmentSpawner.Get.SpawnNewShipment(m_strPortContext, iShipmentAvailableAt);
      int iShipmentExistsFor = m_pCurrentShipment.DurationAvailable;
      // The arrival delay is the available moment minus now; the departure delay adds the
      // shipment's duration on top.
      TimedCargoShipmentPortManager.Get.LocalNotification_ShipmentArrived(m_strPortContext, iShipmentAvailableAt - TimeManager.Get.GetCurrentMoment());
      TimedCargoShipmentPortManager.Get.LocalNotification_ShipmentDeparting(m_strPortContext, iShipmentExistsFor + iShipmentAvailableAt - TimeManager.Get.GetCurrentMoment());
      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
    }
  }
}
