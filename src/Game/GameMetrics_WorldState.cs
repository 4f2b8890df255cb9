/*
 * Keeps a running tally of world-state events per stat type and converts it to and from a protobuf
 * message. Increment and GetCount work on one dictionary. WriteData stores the tally as two
 * parallel lists, where the type at an index goes with the count at the same index. ReadData fills
 * the dictionary back from those lists.
 */
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;

namespace Game
{
	/// <summary>
	/// Counts of what changed in the world during one level: buildings placed, landmarks being
	/// restored, clearables removed, expansion zones unlocked.
	/// </summary>
	public class GameMetrics_WorldState
	{
		Dictionary<GameMetrics.WorldStateStatType, int> m_dct_eStatType_to_iCount = new Dictionary<GameMetrics.WorldStateStatType, int>();

		public void Increment(GameMetrics.WorldStateStatType eStatType)
		{
			m_dct_eStatType_to_iCount.IncrementValue(eStatType);
		}

		public int GetCount(GameMetrics.WorldStateStatType eStatType)
		{
			return m_dct_eStatType_to_iCount.TryGetValueOrReturnDefault(eStatType);
		}

		public ByteString WriteData(int iMode)
		{
			WorldStateMetricsData pData = new WorldStateMetricsData();
			foreach (KeyValuePair<GameMetrics.WorldStateStatType, int> kvp in m_dct_eStatType_to_iCount)
			{
				pData.KeysStatTypes.Add((int)kvp.Key);
				pData.ValuesCounts.Add(kvp.Value);
			}
			return pData.ToByteString();
		}

		public void ReadData(int iMode, ByteString pByteString)
		{
			WorldStateMetricsData pData = new WorldStateMetricsData();
			pData.MergeFrom(pByteString);
			for (int i = 0; i < pData.KeysStatTypes.Count; ++i)
			{
				// Counts for types found in the data overwrite what is held, and types not in the
				// data keep their counts. ValuesCounts must be at least as long as KeysStatTypes.
				m_dct_eStatType_to_iCount[(GameMetrics.WorldStateStatType)pData.KeysStatTypes[i]] = pData.ValuesCounts[i];
			}
		}
	}
}
