/*
 * Holds the tuning for one resource order board: board-wide values read in the constructor, and
 * per-user-level settings added one row at a time through ParseRow. Rows that leave Num Orders or
 * a reward multiplier blank inherit the value from the highest level parsed so far. Every
 * per-level getter clamps the requested level to that highest level before the lookup. Fillable
 * delays are keyed by order slot index rather than by level, and ResourceOrderBoard reads them
 * with the departing and arriving thresholds during its countdowns.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
   public class ResourceOrderBoardSpec
   {
      public ResourceOrderBoardSpec(Dictionary<string, string> properties)
      {
         m_strOrderBoardContext = properties.GetString("Resource Order Board Context"); // required property

         m_dct_iUserLevel_to_LevelConfig = new Dictionary<int, LevelConfig>(Util.ValueComparers.s_IntCompare);
         // Maps order slot index to a delay in seconds and replaces the empty dictionary made by
         // the field initializer.
         m_dct_iOrderIndex_to_iFillableTimeDelay = properties.GetDictionaryFromIntToSeconds("Fillable Time Delay", 0);
         m_iDepartingTimeThreshold = properties.GetSecondsFromTimeText("Departing Time Threshold");
         m_iArrivingTimeThreshold = properties.GetSecondsFromTimeText("Arriving Time Threshold");
         m_ary_strOrderCategories = properties.GetStringArray("Order Categories");
      }

      private class LevelConfig
      {
         public int NumOrders;
         public int MinEstimatedTotalProductionTime;
         public int MaxEstimatedTotalProductionTime;
         public int TargetMaxItems;
         public int MaxDifferentItems;
         public int TrashTime;
         public Dictionary<string, float> ResourceCode_to_Multiplier; // resource code --> value multiplier
      }

      /// <summary>
      /// Expects the first row to fill Num Orders and both multipliers: a blank looks up
      /// m_iMaxUserLevel in the level map, and with nothing stored yet that throws
      /// KeyNotFoundException. For example, after a level 1 row with Num Orders 3, a level 2 row
      /// left blank gets 3.
      /// </summary>
      public void ParseRow(Dictionary<string, string> properties)
      {
         LevelConfig config = new LevelConfig();
         config.ResourceCode_to_Multiplier = new Dictionary<string, float>();

         int iUserLevel = properties.GetInt("User Level");

         if (IsPropertySetForThisLevel(properties, "Num Orders"))
         {
            config.NumOrders = properties.GetInt("Num Orders");
         }
         else
         {
            config.NumOrders = m_dct_iUserLevel_to_LevelConfig[m_iMaxUserLevel].NumOrders;
         }
         // These fields have no fallback and are read from every row.
         config.MinEstimatedTotalProductionTime = properties.GetSecondsFromTimeText("Min Estimated Total Production Time");
         config.MaxEstimatedTotalProductionTime = properties.GetSecondsFromTimeText("Max Estimated Total Production Time");
         config.TargetMaxItems = properties.GetInt("Target Max Items");
         config.MaxDifferentItems = properties.GetInt("Max Different Items");
         config.TrashTime = properties.GetSecondsFromTimeText("Trash Time");

         float fRewardMultipler;
         if (IsPropertySetForThisLevel(properties, "SC Reward Multiplier"))
         {
            fRewardMultipler = properties.GetFloat("SC Reward Multiplier");
         }
         else
         {
            fRewardMultipler = m_dct_iUserLevel_to_LevelConfig[m_iMaxUserLevel].ResourceCode_to_Multiplier["sc"];
         }
         // Only the "sc" and "xp" codes are ever stored in the multiplier map.
         config.ResourceCode_to_Multiplier.Add("sc", fRewardMultipler);

         if (IsPropertySetForThisLevel(properties, "XP Reward Multiplier"))
         {
            fRewardMultipler = properties.GetFloat("XP Reward Multiplier");
         }
         else
         {
            fRewardMultipler = m_dct_iUserLevel_to_LevelConfig[m_iMaxUserLevel].ResourceCode_to_Multiplier["xp"];
         }
         config.ResourceCode_to_Multiplier.Add("xp", fRewardMultipler);

         // Add throws ArgumentException when a User Level appears twice.
         m_dct_iUserLevel_to_LevelConfig.Add(iUserLevel, config);
         // Rows given out of order still inherit from the highest level: level 5 followed by level
         // 3 makes level 3's blanks copy level 5.
         m_iMaxUserLevel = System.Math.Max(m_iMaxUserLevel, iUserLevel);
      }

      private bool IsPropertySetForThisLevel(Dictionary<string, string> properties, string strProperty)
      {
         // Null and empty both count as unset.
         return !string.IsNullOrEmpty(properties.GetString_Optional(strProperty));
      }
      // Accessors /////////////////

      public string OrderBoardContext
      {
         get { return m_strOrderBoardContext; }
      }

      public int DepartingTimeThreshold
      {
         get { return m_iDepartingTimeThreshold; }
      }

      public int ArrivingTimeThreshold
      {
         get { return m_iArrivingTimeThreshold; }
      }

      public string[] OrderCategories
      {
         get { return m_ary_strOrderCategories; }
      }

      // Utilities /////////////////

      public int GetNumOrders(int iUserLevel)
      {
         // Levels above the highest row fall back to it, e.g. 15 becomes 10 when rows run from 1
         // to 10. Levels below the lowest row, or inside a gap, are not adjusted and throw
         // KeyNotFoundException; the getters below clamp the same way.
         iUserLevel = System.Math.Min(iUserLevel, m_iMaxUserLevel);
         LevelConfig config = m_dct_iUserLevel_to_LevelConfig[iUserLevel];
         return config.NumOrders;
      }
      public int GetTrashTime(int iUserLevel)
      {
         iUserLevel = System.Math.Min(iUserLevel, m_iMaxUserLevel);
         LevelConfig config = m_dct_iUserLevel_to_LevelConfig[iUserLevel];
         return config.TrashTime;
      }

      public float GetResourceRewardMultiplier(string strResourceCode, int iUserLevel)
      {
         iUserLevel = System.Math.Min(iUserLevel, m_iMaxUserLevel);
         LevelConfig config = m_dct_iUserLevel_to_LevelConfig[iUserLevel];
         // Codes other than sc and xp have no entry and get TryGetValueOrReturnDefault's result.
         return config.ResourceCode_to_Multiplier.TryGetValueOrReturnDefault(strResourceCode);
      }

      public int GetRandomProductionTime(int iUserLevel)
      {
         iUserLevel = System.Math.Min(iUserLevel, m_iMaxUserLevel);
         LevelConfig config = m_dct_iUserLevel_to_LevelConfig[iUserLevel];
         // Picks between the level's min and max estimated production times, both in seconds.
         return Util.Math.GetRandomValueInRange(config.MinEstimatedTotalProductionTime, config.MaxEstimatedTotalProductionTime);
      }

      public int GetTargetMaxItems(int iUserLevel)
      {
         iUserLevel = System.Math.Min(iUserLevel, m_iMaxUserLevel);
         LevelConfig config = m_dct_iUserLevel_to_LevelConfig[iUserLevel];
         return config.TargetMaxItems;
      }

      public int GetMaxDifferentItems(int iUserLevel)
      {
         iUserLevel = System.Math.Min(iUserLevel, m_iMaxUserLevel);
         LevelConfig config = m_dct_iUserLevel_to_LevelConfig[iUserLevel];
         return config.MaxDifferentItems;
      }

      public int GetFillableTimeDelay(int iOrderIndex)
      {
         // Keyed by slot index only; the user level plays no part.
         return m_dct_iOrderIndex_to_iFillableTimeDelay.TryGetValueOrReturnDefault(iOrderIndex);
      }

      // Fields /////////////////

      private string m_strOrderBoardContext;
      private Dictionary<int, LevelConfig> m_dct_iUserLevel_to_LevelConfig;
      /// <summary>
      /// Starts at 0 and rises with each parsed row; ParseRow's fallbacks and every getter's clamp
      /// read it.
      /// </summary>
      private int m_iMaxUserLevel;
      private int m_iDepartingTimeThreshold;
      private int m_iArrivingTimeThreshold;
      private string[] m_ary_strOrderCategories;
      private Dictionary<int, int> m_dct_iOrderIndex_to_iFillableTimeDelay = new Dictionary<int, int>(Util.ValueComparers.s_IntCompare);
   }
}
