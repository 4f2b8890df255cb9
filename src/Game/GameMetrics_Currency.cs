/*
 * Keeps per-currency samples for one level. The owning GameMetrics calls
 * Notify_CurrencyPossiblyEarned whenever the world may have changed. Each call reads the current
 * amounts from ResourceManager, updates the stored start, end, lowest and highest values, and
 * feeds an AveragerOverTime stamped with TimeManager's current moment. GetStat answers from those
 * two stores, and WriteData and ReadData carry both to and from the save as parallel key and value
 * lists.
 */
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;

namespace Game
{
	/// <summary>
	/// The soft and hard currency over one level: the amount at the level's start and end, the
	/// lowest and highest amount, and the time-weighted average.
	/// </summary>
	public class GameMetrics_Currency
	{
		/// <summary>
		/// Only these two codes are sampled; stats for any other code come out as 0.
		/// </summary>
		static readonly string[] s_ary_strCurrencyCodes = new string[] { "sc", "hc" };

		/// <summary>
		/// Per resource code, the amounts for LevelStart, LevelEnd, Min and Max. Average lives in
		/// the averagers, and Sum is never stored.
		/// </summary>
		Dictionary<string, Dictionary<GameMetrics.DataSamplingType, long>> m_dct_strResourceCode_to_eSamplingType_to_iAmount = new Dictionary<string, Dictionary<GameMetrics.DataSamplingType, long>>();
		Dictionary<string, AveragerOverTime> m_dct_strResourceCode_to_pAverager = new Dictionary<string, AveragerOverTime>();

		/// <summary>
		/// Samples the currency amounts now; the first sample of a level is its start amount and
		/// every sample is the end amount so far.
		/// </summary>
		public void Notify_CurrencyPossiblyEarned()
		{
			foreach (string strResourceCode in s_ary_strCurrencyCodes)
			{
				long iAmount = ResourceManager.Get.GetResourceCount(strResourceCode);
				Dictionary<GameMetrics.DataSamplingType, long> dct_Amounts = m_dct_strResourceCode_to_eSamplingType_to_iAmount.TryGetValueOrInsertAndReturnNew(strResourceCode);
				// The first sample of a level also seeds Min and Max, so the comparisons below
				// start from a real amount rather than from 0.
				if (!dct_Amounts.ContainsKey(GameMetrics.DataSamplingType.LevelStart))
				{
					dct_Amounts[GameMetrics.DataSamplingType.LevelStart] = iAmount;
					dct_Amounts[GameMetrics.DataSamplingType.Min] = iAmount;
					dct_Amounts[GameMetrics.DataSamplingType.Max] = iAmount;
				}
				dct_Amounts[GameMetrics.DataSamplingType.Min] = System.Math.Min(dct_Amounts[GameMetrics.DataSamplingType.Min], iAmount);
				dct_Amounts[GameMetrics.DataSamplingType.Max] = System.Math.Max(dct_Amounts[GameMetrics.DataSamplingType.Max], iAmount);
				dct_Amounts[GameMetrics.DataSamplingType.LevelEnd] = iAmount;

				// Gives the averager the amount at the current moment; the averager itself does
				// the time weighting.
				m_dct_strResourceCode_to_pAverager.TryGetValueOrInsertAndReturnNew(strResourceCode).SetValue(TimeManager.Get.GetCurrentMoment(), iAmount);
			}
		}

		public long GetStat(string strResourceCode, GameMetrics.DataSamplingType eDataSamplingType)
		{
			if (eDataSamplingType == GameMetrics.DataSamplingType.Average)
			{
				AveragerOverTime pAverager;
				return m_dct_strResourceCode_to_pAverager.TryGetValue(strResourceCode, out pAverager) ? pAverager.GetCurrentAverage() : 0;
			}

			Dictionary<GameMetrics.DataSamplingType, long> dct_Amounts;
			if (m_dct_strResourceCode_to_eSamplingType_to_iAmount.TryGetValue(strResourceCode, out dct_Amounts))
			{
				// A sampling type that was never stored, such as Sum, gives 0.
				return dct_Amounts.TryGetValueOrReturnDefault(eDataSamplingType);
			}
			return 0;
		}

		public ByteString WriteData(int iMode)
		{
			CurrencyMetricsData pData = new CurrencyMetricsData();
			foreach (KeyValuePair<string, Dictionary<GameMetrics.DataSamplingType, long>> kvp in m_dct_strResourceCode_to_eSamplingType_to_iAmount)
			{
				// Keys and values go into parallel lists at the same index, and ReadData pairs
				// them by index.
				pData.KeysResourceCodesToDataSamplingAmounts.Add(kvp.Key);
				SamplingTypeToValueData pAmounts = new SamplingTypeToValueData();
				foreach (KeyValuePair<GameMetrics.DataSamplingType, long> kvp_Amount in kvp.Value)
				{
					// Sampling types are saved as their enum numbers, so reordering
					// DataSamplingType changes the meaning of saved data.
					pAmounts.DataSamplingTypes.Add((int)kvp_Amount.Key);
					pAmounts.Values.Add(kvp_Amount.Value);
				}
				pData.ValuesResourceCodesToDataSamplingAmounts.Add(pAmounts);
			}
			foreach (KeyValuePair<string, AveragerOverTime> kvp in m_dct_strResourceCode_to_pAverager)
			{
				pData.KeysResourceCodesToAveragingInfo.Add(kvp.Key);
				pData.ValuesResourceCodesToAveragingInfo.Add(kvp.Value.WriteData(iMode));
			}
			return pData.ToByteString();
		}

		public void ReadData(int iMode, ByteString pByteString)
		{
			CurrencyMetricsData pData = new CurrencyMetricsData();
			pData.MergeFrom(pByteString);
			for (int i = 0; i < pData.KeysResourceCodesToDataSamplingAmounts.Count; ++i)
			{
				// Loaded amounts overwrite matching entries and leave other stored ones in place.
				Dictionary<GameMetrics.DataSamplingType, long> dct_Amounts = m_dct_strResourceCode_to_eSamplingType_to_iAmount.TryGetValueOrInsertAndReturnNew(pData.KeysResourceCodesToDataSamplingAmounts[i]);
				SamplingTypeToValueData pAmounts = pData.ValuesResourceCodesToDataSamplingAmounts[i];
				for (int j = 0; j < pAmounts.DataSamplingTypes.Count; ++j)
				{
					dct_Amounts[(GameMetrics.DataSamplingType)pAmounts.DataSamplingTypes[j]] = pAmounts.Values[j];
				}
			}
			for (int i = 0; i < pData.KeysResourceCodesToAveragingInfo.Count; ++i)
			{
				m_dct_strResourceCode_to_pAverager.TryGetValueOrInsertAndReturnNew(pData.KeysResourceCodesToAveragingInfo[i]).ReadData(iMode, pData.ValuesResourceCodesToAveragingInfo[i]);
			}
		}
	}
}
