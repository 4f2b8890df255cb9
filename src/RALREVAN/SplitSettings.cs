/*
 * Sets this device's split number and split region once per run, keeping them sticky by saving
 * them to persistent data the first time. Initialize must finish as a coroutine before SplitNumber
 * and SplitRegion are read. The values are applied in order: stored or newly made values first,
 * then debug overrides, then next-run overrides, so the last enabled source wins.
 */
using System.Collections;
using Google.Protobuf;
using RALREVAN.Util;
using static RALREVAN.ServerCommunication;
using UnityEngine;


namespace RALREVAN
{
  public class SplitSettings : GameComponent
  {
    private static SplitSettings s_instance;
    private int m_iSplitNumber;
    private string m_strSplitRegion;
    public SplitSettings()
    {
      s_instance = this;
    }
    static SplitSettings()
    {
    }
    public static SplitSettings Get
    {
      get { return s_instance; }
    }
    ~SplitSettings()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }
    public int SplitNumber { get { return m_iSplitNumber; } }
    public string SplitRegion { get { return m_strSplitRegion; } }

    public IEnumerator Initialize()
    {
      // Get Sticky split settings from PersistentDataManager
      if (PersistentDataManager.Get.Data.SplitNumber >= 0)
      {
        // A stored SplitNumber of zero or more means settings were saved before; a negative one
        // means none exist yet.
        m_iSplitNumber = PersistentDataManager.Get.Data.SplitNumber;
        m_strSplitRegion = PersistentDataManager.Get.Data.SplitRegion;
      }

      // Make new sticky split settings
      else
      {
        // generate new split number
        m_iSplitNumber = Math.GetRandomValueInRange(0, 99);

        // Consult server for Split Region
        MTXManager pMTXManager = MTXManager.Get;
        // The region is MTXManager's store region, so the update has to finish before StoreRegion
        // is read.
        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pMTXManager.UpdateStoreRegion()));
        m_strSplitRegion = pMTXManager.StoreRegion;

        // save them in persistant data manager
        PersistentDataManager.Get.Data.SplitNumber = m_iSplitNumber;
        PersistentDataManager.Get.Data.SplitRegion = m_strSplitRegion;
        // Saved at once so the sticky values exist even if the run ends before a regular save.
        PersistentDataManager.Get.ForceImmediateSave();
      }

      // Debug Overrides to offered to change Split Settings for pre production testing
      if (DebugOptions.Get.SplitNumberOverride >= 0)
      {
        // Overrides change only the in-memory values; the stored sticky settings stay as saved.
        m_iSplitNumber = DebugOptions.Get.SplitNumberOverride;
      }

      if (!string.IsNullOrEmpty(DebugOptions.Get.SplitRegionOverride))
      {
        m_strSplitRegion = DebugOptions.Get.SplitRegionOverride;
      }

      // Overrides stored for the next run
      if (PersistentDataManager.Get.Data.OverrideDataForNextRun != null)
      {
        if (PersistentDataManager.Get.Data.OverrideDataForNextRun.OverrideEnabled_SplitRegion)
        {
          m_strSplitRegion = PersistentDataManager.Get.Data.OverrideDataForNextRun.SplitRegion;
        }

        if (PersistentDataManager.Get.Data.OverrideDataForNextRun.OverrideEnabled_SplitNumber)
        {
          m_iSplitNumber = PersistentDataManager.Get.Data.OverrideDataForNextRun.SplitNumber;
        }
      }
    }
  }
}
