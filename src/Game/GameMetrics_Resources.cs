/*
 * Tallies resources collected under each reward type in two parallel tables: the amounts received
 * per resource code, and how many collection events included that code. Notify_ResourcesCollected
 * feeds both tables at once for every code in a collection, and GetCollectedCount reads both back
 * as a sum or a per-event average. WriteData and ReadData carry the two tables through a protobuf
 * message as parallel key and value lists. ReadData fills the tables with Dictionary.Add, which
 * throws on a key already present, so it needs tables that do not yet hold the reward types being
 * read.
 */
using System.Collections.Generic;

using Google.Protobuf;

using RALREVAN;

namespace Game
{
	public class GameMetrics_Resources
	{
		/// <summary>
		/// Group names mapped to their member codes. GetCollectedCount looks its argument up here
		/// first, so asking for "MapExpansion" totals Stock, Bond and Contract together. Any string
		/// not found here counts as a single resource code.
		/// </summary>
		static Dictionary<string, List<string>> s_dct_strGroupName_to_lst_strResourceCodes = new Dictionary<string, List<string>>()
		{
			{ "DepotUpgrade", new List<string>()
				{
					"TopHat", "GoldPocketWatch", "Cane"
				}
			},
			{ "WarehouseUpgrade", new List<string>()
				{
					"Monocle", "Mustache", "Bowtie"
				}
			},
			{ "MapExpansion", new List<string>()
				{
					"Stock", "Bond", "Contract"
				}
			},
			{ "ClearableTool", new List<string>()
				{
					"ClearableTool01", "ClearableTool02", "ClearableTool03", "ClearableTool04", "ClearableTool05"
				}
			}
		};


		Dictionary<GameMetrics.RewardType, Dictionary<string, long>> m_dct_eRewardType_to_strResourceCode_to_iAmount = new Dictionary<GameMetrics.RewardType, Dictionary<string, long>>();
		/// <summary>
		/// Event counts per code, used as the divisor for the Average sampling type.
		/// </summary>
		Dictionary<GameMetrics.RewardType, Dictionary<string, long>> m_dct_eRewardType_to_strResourceCode_to_iOccurrences = new Dictionary<GameMetrics.RewardType, Dictionary<string, long>>();


		/// <summary>
		/// Each reward type becomes an int key, and its inner table goes into the values list at
		/// the same index. ReadData relies on that index pairing to rebuild the tables.
		/// </summary>
		public ByteString WriteData(int iMode)
		{
			ResourcesMetricsData oMetricsData = new ResourcesMetricsData();

			foreach ( KeyValuePair<GameMetrics.RewardType, Dictionary<string, long>> kvp_eRewardType_dct_amounts in m_dct_eRewardType_to_strResourceCode_to_iAmount )
			{
				oMetricsData.KeysRewardTypesToResourceCodeAmounts.Add( ( int )kvp_eRewardType_dct_amounts.Key );

				ResourceCodeToValueData oResourceCodeToValueData = new ResourceCodeToValueData();
				// Codes and values are appended together, so index j in ResourceCodes always
				// matches index j in Values.
				foreach ( KeyValuePair<string, long> kvp_strResourceCode_v_iAmount in kvp_eRewardType_dct_amounts.Value )
				{
					oResourceCodeToValueData.ResourceCodes.Add( kvp_strResourceCode_v_iAmount.Key );
					oResourceCodeToValueData.Values.Add( kvp_strResourceCode_v_iAmount.Value );
				}

				oMetricsData.ValuesRewardTypesToResourceCodeAmounts.Add( oResourceCodeToValueData );
			}

			foreach ( KeyValuePair<GameMetrics.RewardType, Dictionary<string, long>> kvp_eRewardType_dct_occurrences in m_dct_eRewardType_to_strResourceCode_to_iOccurrences )
			{
				oMetricsData.KeysRewardTypesToResourceCodeOccurrences.Add( ( int )kvp_eRewardType_dct_occurrences.Key );

				ResourceCodeToValueData oResourceCodeToValueData = new ResourceCodeToValueData();
				foreach ( KeyValuePair<string, long> kvp_strResourceCode_v_iOccurrences in kvp_eRewardType_dct_occurrences.Value )
				{
					oResourceCodeToValueData.ResourceCodes.Add( kvp_strResourceCode_v_iOccurrences.Key );
					oResourceCodeToValueData.Values.Add( kvp_strResourceCode_v_iOccurrences.Value );
				}

				oMetricsData.ValuesRewardTypesToResourceCodeOccurrences.Add( oResourceCodeToValueData );
			}


			return oMetricsData.ToByteString();
		}
		public void ReadData(int iMode, ByteString pByteString)
		{
			ResourcesMetricsData oMetricsData = new ResourcesMetricsData();
			oMetricsData.MergeFrom( pByteString );


			// Index i pairs each key with its values entry, the same order WriteData produced.
			for ( int i = 0; i < oMetricsData.KeysRewardTypesToResourceCodeAmounts.Count; ++i )
			{
				GameMetrics.RewardType eRewardType = ( GameMetrics.RewardType )oMetricsData.KeysRewardTypesToResourceCodeAmounts[i];
				m_dct_eRewardType_to_strResourceCode_to_iAmount.Add( eRewardType, new Dictionary<string, long>() );

				ResourceCodeToValueData oResourceCodeToValueData = oMetricsData.ValuesRewardTypesToResourceCodeAmounts[i];
				for ( int j = 0; j < oResourceCodeToValueData.ResourceCodes.Count; ++j )
				{
					string strResourceCode = oResourceCodeToValueData.ResourceCodes[j];
					long iAmount = oResourceCodeToValueData.Values[j];
					m_dct_eRewardType_to_strResourceCode_to_iAmount[eRewardType].Add( strResourceCode, iAmount );
				}
			}

			for ( int i = 0; i < oMetricsData.KeysRewardTypesToResourceCodeOccurrences.Count; ++i )
			{
				GameMetrics.RewardType eRewardType = ( GameMetrics.RewardType )oMetricsData.KeysRewardTypesToResourceCodeOccurrences[i];
				m_dct_eRewardType_to_strResourceCode_to_iOccurrences.Add( eRewardType, new Dictionary<string, long>() );

				ResourceCodeToValueData oResourceCodeToValueData = oMetricsData.ValuesRewardTypesToResourceCodeOccurrences[i];
				for ( int j = 0; j < oResourceCodeToValueData.ResourceCodes.Count; ++j )
				{
					string strResourceCode = oResourceCodeToValueData.ResourceCodes[j];
					long iOccurrences = oResourceCodeToValueData.Values[j];
					m_dct_eRewardType_to_strResourceCode_to_iOccurrences[eRewardType].Add( strResourceCode, iOccurrences );
				}
			}
		}

		public void Notify_ResourcesCollected( ResourceCollection pResources, GameMetrics.RewardType eRewardType )
		{
			// A null collection records nothing and leaves both tables unchanged.
			if ( pResources != null )
			{
				foreach ( string strResourceCode in pResources.GetResourceCodes() )
				{
					// Both tables are touched for the same reward type and code. This keeps every
					// code that has an amount also present in the occurrences table, which the
					// Average in GetCollectedCount relies on.
					m_dct_eRewardType_to_strResourceCode_to_iAmount
						.TryGetValueOrInsertAndReturnNew( eRewardType )
						.AdjustValue( strResourceCode, pResources.GetResourceCount( strResourceCode ) );
					m_dct_eRewardType_to_strResourceCode_to_iOccurrences
						.TryGetValueOrInsertAndReturnNew( eRewardType )
						.IncrementValue( strResourceCode );
				}
			}
		}

		public long GetCollectedCount( string strResourceCode, GameMetrics.DataSamplingType eDataSamplingType, params GameMetrics.RewardType[] ary_eRewardTypes )
		{
			// A group name expands to its member codes; any other string is queried as itself.
			if ( !s_dct_strGroupName_to_lst_strResourceCodes.TryGetValue( strResourceCode, out List<string> lst_strResourceCodes ) )
			{
				lst_strResourceCodes = new List<string>() { strResourceCode };
			}

			long iAmount = 0;
			long iOccurrences = 0;
			// Totals are summed over every requested reward type and every member code. An empty
			// reward type list therefore yields 0 for either sampling type.
			foreach ( GameMetrics.RewardType eRewardType in ary_eRewardTypes )
			{
				foreach ( string _strResourceCode in lst_strResourceCodes )
				{
					iAmount += m_dct_eRewardType_to_strResourceCode_to_iAmount.TryGetValueOrInsertAndReturnNew( eRewardType ).TryGetValueOrReturnDefault( _strResourceCode );
					iOccurrences += m_dct_eRewardType_to_strResourceCode_to_iOccurrences.TryGetValueOrInsertAndReturnNew( eRewardType ).TryGetValueOrReturnDefault( _strResourceCode );
				}
			}


			if ( eDataSamplingType == GameMetrics.DataSamplingType.Sum )
			{
				return iAmount;
			}
			else if ( eDataSamplingType == GameMetrics.DataSamplingType.Average )
			{
				// The average uses integer division and truncates: an amount of 7 over 2
				// occurrences returns 3. With no occurrences it returns 0 instead of dividing by
				// zero.
				if ( iOccurrences > 0 )
				{
					return iAmount / iOccurrences;
				}
				else
				{
					return 0;
				}
			}
			else
			{
				// Any sampling type other than Sum or Average yields 0.
				return 0;
			}
		}
	}
}
