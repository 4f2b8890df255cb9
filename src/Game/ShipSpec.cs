/*
 * Holds one ship type's settings, read once in the constructor from a string property dictionary
 * and then exposed only through getters. Ship reads Uses and ResourceCode from here to count uses
 * and to look a spec up again when a save is restored.
 */
using System.Collections.Generic;
using RALREVAN;

namespace Game {
	public class ShipSpec {
		private string m_strResourceCode;
		/// <summary>
		/// Ship indexes this list by its repair count, so entry i is the number of uses granted
		/// after i repairs.
		/// </summary>
		private List<int> m_lst_iUses;
		private string m_strAssetType;
		private string m_strAssetPrefix;
		private float[] m_ary_fAngles;
		private string m_strPlaceholderText;
		private Dictionary<int, ResourceCollection> m_dct_iRepairIndex_to_pReward = new Dictionary<int, ResourceCollection>();

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="properties">Property dictionary.</param>
		public ShipSpec(Dictionary<string, string> properties) {
			m_strResourceCode = properties.GetString("Resource Code");
			m_lst_iUses = new List<int>(properties.GetIntArray("Uses"));
			m_strAssetType = properties.GetString("Asset Type");
			m_strAssetPrefix = properties.GetString("Asset Prefix");
			m_ary_fAngles = properties.GetFloatArray("Angles");
			m_strPlaceholderText = properties.GetString("Placeholder Text");
			m_dct_iRepairIndex_to_pReward = properties.GetDictionaryFromIntToResourceCollection_AllValues("Repair Reward");
		}

		public string ResourceCode {
			get {
				return m_strResourceCode;
			}
		}

		/// <summary>
		/// Returns the stored list itself, so any change a caller makes alters this spec for every
		/// ship sharing it.
		/// </summary>
		public List<int> Uses {
			get {
				return m_lst_iUses;
			}
		}

		public string AssetType {
			get {
				return m_strAssetType;
			}
		}

		public string AssetPrefix {
			get {
				return m_strAssetPrefix;
			}
		}

		public float[] Angles {
			get {
				return m_ary_fAngles;
			}
		}

		public string PlaceholderText {
			get {
				return m_strPlaceholderText;
			}
		}

		/// <summary>
		/// Will return the defined reward, or an empty reward if out of range.
		/// </summary>
		/// <param name="iRepairCount">Repair count (from 1).</param>
		public ResourceCollection GetRewardForRepair(int iRepairCount) {
			// Rewards are keyed from 0, so repair count 1 reads key 0 and count 0 looks up key -1.
			return m_dct_iRepairIndex_to_pReward.TryGetValueOrReturnDefault(iRepairCount - 1);
		}
	}
}
