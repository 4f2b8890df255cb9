/*
 * Holds the tuning rules for one port, read from table rows. The constructor takes the port
 * context and the sc and xp reward multipliers, and ParseRow adds one config per user level. The
 * getters clamp the requested level down to the highest level parsed and look up that level's
 * config. Every requested level at or below that maximum must therefore have its own row. Example:
 * with rows for levels 1 to 20, a request for level 35 uses level 20.
 */
using System;
using Math = System.Math;
using System.Collections.Generic;
using RALREVAN.Util;
namespace RALREVAN.WB {
  ///<summary>Class that is used for defining the rules of a Port</summary>
  public class TimedCargoShipmentPortSpec {
    private class LevelConfig {
      public List<int> EstimatedTotalProductionTimes = null;
      public int NumParcelsPerResource = 0;
      public int MinCountPerParcel = 0;
      public int MaxCountPerParcel = 0;
    }
    private string m_strPortContext = null;
    /// <summary>
    /// Only sc and xp have entries; other codes get whatever TryGetValueOrReturnDefault returns for
    /// a missing key.
    /// </summary>
    private Dictionary<string, float> m_dct_strResourceCode_to_fMultiplier = null;
    private Dictionary<int, LevelConfig> m_dct_iUserLevel_to_LevelConfig = null;
    private int m_iMaxUserLevel = 0;
    public string PortContext => m_strPortContext;
    public float GetResourceRewardMultiplier(string strResourceCode) {
      return m_dct_strResourceCode_to_fMultiplier.TryGetValueOrReturnDefault(strResourceCode);
    }
    public TimedCargoShipmentPortSpec(Dictionary<string, string> properties) {
      m_strPortContext = properties.GetString("Timed Cargo Shipment Port Context");
      m_dct_strResourceCode_to_fMultiplier = new Dictionary<string, float>();
      m_dct_strResourceCode_to_fMultiplier.Add("sc", properties.GetFloat("SC Reward Multiplier"));
      m_dct_strResourceCode_to_fMultiplier.Add("xp", properties.GetFloat("XP Reward Multiplier"));
      m_dct_iUserLevel_to_LevelConfig = new Dictionary<int, LevelConfig>(ValueComparers.s_IntCompare);
    }
    public void ParseRow(Dictionary<string, string> properties) {
      LevelConfig pLevelConfig = new LevelConfig();
      int iUserLevel = properties.GetInt("User Level");
      // Times are read by index from 0 to Count-1, so the indices must run contiguously from 0 or
      // the dictionary lookup throws.
      Dictionary<int, int> dct_iIndex_to_iTime = properties.GetDictionaryFromIntToSeconds("Estimated Total Production Time", 0);
      pLevelConfig.EstimatedTotalProductionTimes = new List<int>();
      int iCount = dct_iIndex_to_iTime.Count;
      for (int i = 0; i < iCount; i += 1) {
        pLevelConfig.EstimatedTotalProductionTimes.Add(dct_iIndex_to_iTime[i]);
      }
      pLevelConfig.MinCountPerParcel = properties.GetInt("Min Count Per Parcel");
      pLevelConfig.MaxCountPerParcel = properties.GetInt("Max Count Per Parcel");
      pLevelConfig.NumParcelsPerResource = properties.GetInt("Num Parcels Per Resource");
      // Add throws if the same user level appears in two rows.
      m_dct_iUserLevel_to_LevelConfig.Add(iUserLevel, pLevelConfig);
      m_iMaxUserLevel = Math.Max(m_iMaxUserLevel, iUserLevel);
    }
    /// <summary>
    /// One production time is listed per unique resource, so their count is the number of distinct
    /// resources.
    /// </summary>
    public int GetNumUniqueResources(int iUserLevel) {
      iUserLevel = Math.Min(iUserLevel, m_iMaxUserLevel);
      LevelConfig pLevelConfig = m_dct_iUserLevel_to_LevelConfig[iUserLevel];
      return pLevelConfig.EstimatedTotalProductionTimes.Count;
    }
    public int GetEstimatedTotalProductionTime(int iUserLevel, int iUniqueResourceIndex) {
      iUserLevel = Math.Min(iUserLevel, m_iMaxUserLevel);
      LevelConfig pLevelConfig = m_dct_iUserLevel_to_LevelConfig[iUserLevel];
      // The index must be below GetNumUniqueResources for the same level.
      return pLevelConfig.EstimatedTotalProductionTimes[iUniqueResourceIndex];
    }
    public int GetMinCountPerParcel(int iUserLevel) {
      iUserLevel = Math.Min(iUserLevel, m_iMaxUserLevel);
      LevelConfig pLevelConfig = m_dct_iUserLevel_to_LevelConfig[iUserLevel];
      return pLevelConfig.MinCountPerParcel;
    }
    public int GetMaxCountPerParcel(int iUserLevel) {
      iUserLevel = Math.Min(iUserLevel, m_iMaxUserLevel);
      LevelConfig pLevelConfig = m_dct_iUserLevel_to_LevelConfig[iUserLevel];
      return pLevelConfig.MaxCountPerParcel;
    }
    public int GetNumParcelsPerResource(int iUserLevel) {
      iUserLevel = Math.Min(iUserLevel, m_iMaxUserLevel);
      LevelConfig pLevelConfig = m_dct_iUserLevel_to_LevelConfig[iUserLevel];
      return pLevelConfig.NumParcelsPerResource;
    }
  }
}
