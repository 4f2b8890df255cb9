/*
 * Loads the set of enabled feature IDs once from a features table and answers lookups against that
 * set through a single reachable instance. The set only grows, so a second Initialize adds to the
 * earlier IDs rather than replacing them.
 */
namespace RALREVAN
{
  using System;
  using System.Collections.Generic;
  using Util;

  public class FeaturesManager : GameComponent
  {
    private static FeaturesManager s_instance;

    public static FeaturesManager Get { get { return FeaturesManager.s_instance; } }

    public FeaturesManager()
    {
      s_instance = this;
    }

    ~FeaturesManager()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    /// <summary>
    /// A null table leaves every feature disabled. Otherwise the "Default" list is read, and the
    /// column is chosen by the current server branch's feature set, which a non-empty debug
    /// override replaces. Only a cell that is exactly "x" enables the feature in that row.
    /// </summary>
    public void Initialize(Dictionary<String, List<Dictionary<String, String>>> dct_lst_Features)
    {
      if (dct_lst_Features == null)
        return;

      string strServerBranch = JSONData.Get.ServerSettings.Servers[JSONData.Get.Server.ServerBranch].FeatureSet;
      if (string.IsNullOrEmpty(DebugOptions.Get.FeatureSetOverride) == false)
        strServerBranch = DebugOptions.Get.FeatureSetOverride;

      foreach (Dictionary<string, string> row in dct_lst_Features["Default"])
      {
        string strServerEnabled = row.GetString_Optional("Enabled (" + strServerBranch + ")");
        if (strServerEnabled == "x")
          m_set_strEnabledFeatures.Add(row.GetString("Feature ID"));
      }
    }

    public bool IsFeatureEnabled(string strFeatureID)
    {
      return m_set_strEnabledFeatures.Contains(strFeatureID);
    }

    /// <summary>
    /// Returns true on the first enabled ID, and false for an empty argument list.
    /// </summary>
    public bool IsAtLeastOneFeatureEnabled(params string[] ary_strFeatureIDs)
    {
      foreach (string strID in ary_strFeatureIDs)
      {
        if (m_set_strEnabledFeatures.Contains(strID))
          return true;
      }

      return false;
    }

    private HashSet<string> m_set_strEnabledFeatures = new HashSet<string>();
  }
}
