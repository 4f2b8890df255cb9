/*
 * Turns a dictionary of text properties, keyed by fixed labels such as "Landmark ID" or "Restore
 * Time", into a landmark description that cannot change after construction. The constructor reads
 * every value once through the dictionary's typed getters, and the properties simply return the
 * stored fields. Keys read through the _Optional getters may be absent from the source data.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
	public class LandmarkSpec
	{
		private string m_strLandmarkID;
		private int m_iLevelUnlocked;
		private bool m_bRestorable;
		private string m_strLandmarkDependentOn;
		private ResourceCollection m_pRestoreCost;
		private int m_iRestoreTime;
		private ResourceCollection m_pRestoreReward;
		private string m_strLevelIcon;
		private bool m_bAllowFlyInFocus;

		/// <summary>
		/// Keys must match these labels exactly. The first three are read with non-optional
		/// getters, and the others with the _Optional variants.
		/// </summary>
		public LandmarkSpec(Dictionary<string, string> properties)
		{
			m_strLandmarkID = properties.GetString("Landmark ID");
			m_iLevelUnlocked = properties.GetInt("Level Unlocked");
			m_bRestorable = properties.GetBool("Restorable");
			m_strLandmarkDependentOn = properties.GetString_Optional("Landmark Dependent On");
			m_pRestoreCost = properties.GetResourceCollection_Optional("Restore Cost", true);
			// The time text is converted to a whole number of seconds by the getter, so
			// RestoreTime is in seconds.
			m_iRestoreTime = properties.GetSecondsFromTimeText_Optional("Restore Time");
			// The reward is read with false and the restore cost with true, so only the cost is
			// stored negated.
			m_pRestoreReward = properties.GetResourceCollection_Optional("Restore Reward", false);
			m_strLevelIcon = properties.GetString_Optional("Level Icon");
			m_bAllowFlyInFocus = properties.GetBool_Optional("Allow FlyIn Focus");
		}

		public string LandmarkID { get { return m_strLandmarkID; } }
		public int LevelUnlocked { get { return m_iLevelUnlocked; } }
		public bool Restorable { get { return m_bRestorable; } }
		public string LandmarkDependentOn { get { return m_strLandmarkDependentOn; } }
		public ResourceCollection RestoreCost { get { return m_pRestoreCost; } }
		public int RestoreTime { get { return m_iRestoreTime; } }
		public ResourceCollection RestoreReward { get { return m_pRestoreReward; } }
		public string LevelIcon { get { return m_strLevelIcon; } }
		public bool AllowFlyInFocus { get { return m_bAllowFlyInFocus; } }
	}
}
