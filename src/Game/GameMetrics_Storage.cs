/*
 * Tracks the used space of the two storages over one level, with one bucket for each capacity a
 * storage had. Notify_StoragePossiblyChanged reads the capacity and used space of storage IDs 0
 * and 1 from StorageCapacityManager, updates that capacity's lowest and highest use, and feeds its
 * AveragerOverTime with the given time. GameMetrics reads the buckets through
 * GetDistinctCapacities, GetTimeAtCapacity and GetStat. WriteData and ReadData move both stores to
 * and from the save as nested parallel key and value lists.
 */
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;

namespace Game
{
	/// <summary>
	/// The used space of each storage (0 the depot, 1 the warehouse) over one level, kept apart
	/// for each capacity the storage had: lowest, highest and time-weighted average use.
	/// </summary>
	public class GameMetrics_Storage
	{
		/// <summary>
		/// Keyed by storage ID, then capacity, then Min and Max used space; no start, end or Sum
		/// values are stored here.
		/// </summary>
		Dictionary<int, Dictionary<int, Dictionary<GameMetrics.DataSamplingType, long>>> m_dct_iStorageID_to_iCapacity_to_eSamplingType_to_iAmount = new Dictionary<int, Dictionary<int, Dictionary<GameMetrics.DataSamplingType, long>>>();
		/// <summary>
		/// Same keys as the amount store, with one averager per capacity bucket; its total time is
		/// the time spent at that capacity.
		/// </summary>
		Dictionary<int, Dictionary<int, AveragerOverTime>> m_dct_iStorageID_to_iCapacity_to_pAverager = new Dictionary<int, Dictionary<int, AveragerOverTime>>();

		/// <summary>
		/// Samples the used space of both storages at their current capacities.
		/// </summary>
		public void Notify_StoragePossiblyChanged(int iTime)
		{
			// Only IDs 0 and 1 are sampled, so other IDs give empty lists and 0.
			for (int iStorageID = 0; iStorageID <= 1; ++iStorageID)
			{
				// The capacity is read at every sample, so after an upgrade samples land in a new
				// bucket and the old bucket receives no more. Example: a depot sampled at capacity
				// 50 with 40 used, then upgraded to 100 with 40 used, ends with buckets 50 and
				// 100, each with Min and Max 40.
				int iCapacity = StorageCapacityManager.Get.GetMaxCapacity(iStorageID);
				long iUsed = StorageCapacityManager.Get.GetCurrentUsedSpace(iStorageID);
				Dictionary<GameMetrics.DataSamplingType, long> dct_Amounts = m_dct_iStorageID_to_iCapacity_to_eSamplingType_to_iAmount.TryGetValueOrInsertAndReturnNew(iStorageID).TryGetValueOrInsertAndReturnNew(iCapacity);
				// The first sample of a bucket sets both Min and Max; later samples only lower or
				// raise them.
				dct_Amounts[GameMetrics.DataSamplingType.Min] = dct_Amounts.ContainsKey(GameMetrics.DataSamplingType.Min) ? System.Math.Min(dct_Amounts[GameMetrics.DataSamplingType.Min], iUsed) : iUsed;
				dct_Amounts[GameMetrics.DataSamplingType.Max] = dct_Amounts.ContainsKey(GameMetrics.DataSamplingType.Max) ? System.Math.Max(dct_Amounts[GameMetrics.DataSamplingType.Max], iUsed) : iUsed;
				m_dct_iStorageID_to_iCapacity_to_pAverager.TryGetValueOrInsertAndReturnNew(iStorageID).TryGetValueOrInsertAndReturnNew(iCapacity).SetValue(iTime, iUsed);
			}
		}

		public List<int> GetDistinctCapacities(int iStorageID)
		{
			Dictionary<int, Dictionary<GameMetrics.DataSamplingType, long>> dct_Capacities;
			// The order follows dictionary enumeration, and GameMetrics sorts the union itself. A
			// new list is returned, so callers can change it freely.
			return m_dct_iStorageID_to_iCapacity_to_eSamplingType_to_iAmount.TryGetValue(iStorageID, out dct_Capacities) ? new List<int>(dct_Capacities.Keys) : new List<int>();
		}

		/// <summary>
		/// How long the storage had this capacity, in seconds.
		/// </summary>
		public long GetTimeAtCapacity(int iStorageID, int iCapacity)
		{
			Dictionary<int, AveragerOverTime> dct_Averagers;
			AveragerOverTime pAverager;
			if (m_dct_iStorageID_to_iCapacity_to_pAverager.TryGetValue(iStorageID, out dct_Averagers) && dct_Averagers.TryGetValue(iCapacity, out pAverager))
			{
				return pAverager.GetTotalTime();
			}
			// A storage or capacity that was never sampled has spent no time there.
			return 0;
		}

		public long GetStat(int iStorageID, int iCapacity, GameMetrics.DataSamplingType eDataSamplingType)
		{
			if (eDataSamplingType == GameMetrics.DataSamplingType.Average)
			{
				Dictionary<int, AveragerOverTime> dct_Averagers;
				AveragerOverTime pAverager;
				if (m_dct_iStorageID_to_iCapacity_to_pAverager.TryGetValue(iStorageID, out dct_Averagers) && dct_Averagers.TryGetValue(iCapacity, out pAverager))
				{
					return pAverager.GetCurrentAverage();
				}
				return 0;
			}

			Dictionary<int, Dictionary<GameMetrics.DataSamplingType, long>> dct_Capacities;
			Dictionary<GameMetrics.DataSamplingType, long> dct_Amounts;
			if (m_dct_iStorageID_to_iCapacity_to_eSamplingType_to_iAmount.TryGetValue(iStorageID, out dct_Capacities) && dct_Capacities.TryGetValue(iCapacity, out dct_Amounts))
			{
				// Sampling types other than Min and Max are never stored and give 0.
				return dct_Amounts.TryGetValueOrReturnDefault(eDataSamplingType);
			}
			return 0;
		}

		public ByteString WriteData(int iMode)
		{
			StorageMetricsData pData = new StorageMetricsData();
			foreach (KeyValuePair<int, Dictionary<int, Dictionary<GameMetrics.DataSamplingType, long>>> kvp_Storage in m_dct_iStorageID_to_iCapacity_to_eSamplingType_to_iAmount)
			{
				// At each level of nesting, keys and values go into parallel lists at the same
				// index, which ReadData pairs by index. Sampling types are saved as their enum
				// numbers.
				pData.KeysStorageIDToCapacityDataSampling.Add(kvp_Storage.Key);
				StorageCapacitySamplingData pCapacities = new StorageCapacitySamplingData();
				foreach (KeyValuePair<int, Dictionary<GameMetrics.DataSamplingType, long>> kvp_Capacity in kvp_Storage.Value)
				{
					pCapacities.KeysCapacityToDataSamplingAmounts.Add(kvp_Capacity.Key);
					SamplingTypeToValueData pAmounts = new SamplingTypeToValueData();
					foreach (KeyValuePair<GameMetrics.DataSamplingType, long> kvp_Amount in kvp_Capacity.Value)
					{
						pAmounts.DataSamplingTypes.Add((int)kvp_Amount.Key);
						pAmounts.Values.Add(kvp_Amount.Value);
					}
					pCapacities.ValuesCapacityToDataSamplingAmounts.Add(pAmounts);
				}
				pData.ValuesStorageIDToCapacityDataSampling.Add(pCapacities);
			}
			foreach (KeyValuePair<int, Dictionary<int, AveragerOverTime>> kvp_Storage in m_dct_iStorageID_to_iCapacity_to_pAverager)
			{
				pData.KeysStorageIDToCapacityAveraging.Add(kvp_Storage.Key);
				StorageCapacityAveragingData pCapacities = new StorageCapacityAveragingData();
				foreach (KeyValuePair<int, AveragerOverTime> kvp_Capacity in kvp_Storage.Value)
				{
					pCapacities.KeysCapacityToAveragingInfo.Add(kvp_Capacity.Key);
					pCapacities.ValuesCapacityToAveragingInfo.Add(kvp_Capacity.Value.WriteData(iMode));
				}
				pData.ValuesStorageIDToCapacityAveraging.Add(pCapacities);
			}
			return pData.ToByteString();
		}

		public void ReadData(int iMode, ByteString pByteString)
		{
			StorageMetricsData pData = new StorageMetricsData();
			pData.MergeFrom(pByteString);
			for (int i = 0; i < pData.KeysStorageIDToCapacityDataSampling.Count; ++i)
			{
				// Loaded entries are merged into the existing stores, overwriting matching
				// sampling types and keeping the rest.
				Dictionary<int, Dictionary<GameMetrics.DataSamplingType, long>> dct_Capacities = m_dct_iStorageID_to_iCapacity_to_eSamplingType_to_iAmount.TryGetValueOrInsertAndReturnNew(pData.KeysStorageIDToCapacityDataSampling[i]);
				StorageCapacitySamplingData pCapacities = pData.ValuesStorageIDToCapacityDataSampling[i];
				for (int j = 0; j < pCapacities.KeysCapacityToDataSamplingAmounts.Count; ++j)
				{
					Dictionary<GameMetrics.DataSamplingType, long> dct_Amounts = dct_Capacities.TryGetValueOrInsertAndReturnNew(pCapacities.KeysCapacityToDataSamplingAmounts[j]);
					SamplingTypeToValueData pAmounts = pCapacities.ValuesCapacityToDataSamplingAmounts[j];
					for (int k = 0; k < pAmounts.DataSamplingTypes.Count; ++k)
					{
						dct_Amounts[(GameMetrics.DataSamplingType)pAmounts.DataSamplingTypes[k]] = pAmounts.Values[k];
					}
				}
			}
			for (int i = 0; i < pData.KeysStorageIDToCapacityAveraging.Count; ++i)
			{
				// Each capacity's averager is created if missing and then reads its own saved
				// state.
				Dictionary<int, AveragerOverTime> dct_Averagers = m_dct_iStorageID_to_iCapacity_to_pAverager.TryGetValueOrInsertAndReturnNew(pData.KeysStorageIDToCapacityAveraging[i]);
				StorageCapacityAveragingData pCapacities = pData.ValuesStorageIDToCapacityAveraging[i];
				for (int j = 0; j < pCapacities.KeysCapacityToAveragingInfo.Count; ++j)
				{
					dct_Averagers.TryGetValueOrInsertAndReturnNew(pCapacities.KeysCapacityToAveragingInfo[j]).ReadData(iMode, pCapacities.ValuesCapacityToAveragingInfo[j]);
				}
			}
		}
	}
}
