/*
 * Holds one level's gameplay metrics (five sub-metric objects, two order counters, five building
 * lists and two three-level count tables) and turns them into a protobuf byte string and back.
 * WriteData passes iMode to each sub-metric's own WriteData, stores buildings by their
 * UniqueInstanceID and flattens each nested dictionary into parallel key and value lists. ReadData
 * walks the same message in the same layout, passing iMode to each sub-metric's ReadData, turning
 * IDs back into buildings through WorldObjectOrganizer and rebuilding the dictionaries entry by
 * entry. Both methods must agree on the field layout for a saved byte string to read back.
 */
namespace Game {
	using System.Collections.Generic;
	using Google.Protobuf;
	using Google.Protobuf.Collections;
	using RALREVAN.WB;

	/// <summary>
	/// Class meant to collect certain metrics in a single location.
	/// </summary>
	public class LevelMetrics {
		//
		//	Member Variables
		//

		public GameMetrics_Currency					Metrics_Currency = new GameMetrics_Currency();
		public GameMetrics_Resources				Metrics_Resources = new GameMetrics_Resources();
		public GameMetrics_Storage					Metrics_Storage = new GameMetrics_Storage();
		public GameMetrics_Time						Metrics_Time = new GameMetrics_Time();
		public GameMetrics_WorldState				Metrics_WorldState = new GameMetrics_WorldState();

		/// <summary>
		/// Plain counters copied straight into and out of the saved message.
		/// </summary>
		public int									NumHouseOrdersFilled;
		public int									NumRailroadOrdersFilled;
		/// <summary>
		/// The five building lists hold live objects but are saved only as UniqueInstanceIDs, so an
		/// entry survives a round trip only if its ID can be looked up again at load time.
		/// </summary>
		public List< BuildingObject >				RentStructuresPlaced = new List< BuildingObject >();
		public List< BuildingObject >				ProductionStructuresPlaced = new List< BuildingObject >();
		public List< BuildingObject >				BuildingsFinishedConstruction = new List< BuildingObject >();
		public List< BuildingObject >				LandmarksStartedRestoration = new List< BuildingObject >();
		public List< BuildingObject >				LandmarksFinishedRestoration = new List< BuildingObject >();

		/// <summary>
		/// Counts keyed by stat type, then by counting type, then by a good's string ID. WriteData
		/// flattens this to parallel lists and ReadData rebuilds it with Add, so it must not
		/// already hold those keys before ReadData.
		/// </summary>
		public Dictionary< GameMetrics.ProductionGoodStatType, Dictionary< GameMetrics.ProductionGoodCountingType, Dictionary< string, long > >>	m_dct_eStatType_to_eCountingType_to_strGoodID_to_iCount = new Dictionary< GameMetrics.ProductionGoodStatType, Dictionary< GameMetrics.ProductionGoodCountingType, Dictionary< string, long >>>();
		/// <summary>
		/// Same three-level shape as the goods table, but the innermost key is a production
		/// structure's string ID. It is saved with the same message types, and the structure IDs go
		/// into the ResourceCodes field.
		/// </summary>
		public Dictionary< GameMetrics.ProductionGoodStatType, Dictionary< GameMetrics.ProductionGoodCountingType, Dictionary< string, long > >>	m_dct_eStatType_to_eCountingType_to_strProductionStructureID_to_iCount = new Dictionary< GameMetrics.ProductionGoodStatType, Dictionary< GameMetrics.ProductionGoodCountingType, Dictionary< string, long >>>();
	



		//
		//	Interface
		//

		public ByteString	WriteData( int iMode ) {
			LevelMetricsData pData = new LevelMetricsData();

			// Each sub-metric builds its own nested message for the given iMode; this method only
			// places it in the matching field.
			pData.CurrencyMetricsData = Metrics_Currency.WriteData( iMode );
			pData.ResourcesMetricsData = Metrics_Resources.WriteData( iMode );
			pData.StorageMetricsData = Metrics_Storage.WriteData( iMode );
			pData.TimeMetricsData = Metrics_Time.WriteData( iMode );
			pData.WorldStateMetricsData = Metrics_WorldState.WriteData( iMode );

			pData.NumHouseOrdersFilled = NumHouseOrdersFilled;
			pData.NumRailroadOrdersFilled = NumRailroadOrdersFilled;

			// Only each building's ID is written, in list order.
			for( int i = 0; i < RentStructuresPlaced.Count; ++i ) {
				pData.RentStructuresPlaced.Add( RentStructuresPlaced[i].UniqueInstanceID );
			}

			for( int i = 0; i < ProductionStructuresPlaced.Count; ++i ) {
				pData.ProductionStructuresPlaced.Add( ProductionStructuresPlaced[i].UniqueInstanceID );
			}

			for( int i = 0; i < BuildingsFinishedConstruction.Count; ++i ) {
				pData.BuildingsFinishedConstruction.Add( BuildingsFinishedConstruction[i].UniqueInstanceID );
			}

			for( int i = 0; i < LandmarksStartedRestoration.Count; ++i ) {
				pData.LandmarksStartedRestoration.Add( LandmarksStartedRestoration[i].UniqueInstanceID );
			}

			for( int i = 0; i < LandmarksFinishedRestoration.Count; ++i ) {
				pData.LandmarksFinishedRestoration.Add( LandmarksFinishedRestoration[i].UniqueInstanceID );
			}

			// Each stat type goes to one list and its table to a parallel list at the same index,
			// because ReadData pairs Keys[i] with Values[i]. Example: stat type S holding counting
			// type C with {"a":3,"b":5} writes keys [(int)S] and one entry whose keys are [(int)C]
			// and whose single value has ResourceCodes ["a","b"] and Values [3,5].
			foreach( KeyValuePair< GameMetrics.ProductionGoodStatType, Dictionary< GameMetrics.ProductionGoodCountingType, Dictionary< string, long > > > pProductionGoodStatData in m_dct_eStatType_to_eCountingType_to_strGoodID_to_iCount ) {
				pData.KeysProductionGoodStatTypeToProductionGoodData.Add( (int)pProductionGoodStatData.Key );

				ProductionGoodStatTypeToValueData pEntryData = new ProductionGoodStatTypeToValueData();
				foreach( KeyValuePair< GameMetrics.ProductionGoodCountingType, Dictionary< string, long > > pCountType in pProductionGoodStatData.Value ) {
					pEntryData.KeysProductionGoodCountingTypeToEntryData.Add( (int)pCountType.Key );

					ResourceCodeToValueData pCountData = new ResourceCodeToValueData();
					foreach( KeyValuePair< string, long > pCountData_Entry in pCountType.Value ) {
						// Code and value are added together, so index k in ResourceCodes matches
						// index k in Values.
						pCountData.ResourceCodes.Add( pCountData_Entry.Key );
						pCountData.Values.Add( pCountData_Entry.Value );
					}

					pEntryData.ValuesProductionGoodCountingTypeToEntryData.Add( pCountData );
				}

				pData.ValuesProductionGoodStatTypeToProductionGoodData.Add( pEntryData );
			}

			// Same flattening as above, written to the structure-data key and value lists.
			foreach( KeyValuePair< GameMetrics.ProductionGoodStatType, Dictionary< GameMetrics.ProductionGoodCountingType, Dictionary< string, long > > > pProductionStructureStatData in m_dct_eStatType_to_eCountingType_to_strProductionStructureID_to_iCount ) {
				pData.KeysProductionGoodStatTypeToProductionStructureData.Add( (int)pProductionStructureStatData.Key );

				ProductionGoodStatTypeToValueData pEntryData = new ProductionGoodStatTypeToValueData();
				foreach( KeyValuePair< GameMetrics.ProductionGoodCountingType, Dictionary< string, long > > pCountType in pProductionStructureStatData.Value ) {
					pEntryData.KeysProductionGoodCountingTypeToEntryData.Add( (int)pCountType.Key );

					ResourceCodeToValueData pCountData = new ResourceCodeToValueData();
					foreach( KeyValuePair< string, long > pCountData_Entry in pCountType.Value ) {
						pCountData.ResourceCodes.Add( pCountData_Entry.Key );
						pCountData.Values.Add( pCountData_Entry.Value );
					}

					pEntryData.ValuesProductionGoodCountingTypeToEntryData.Add( pCountData );
				}

				pData.ValuesProductionGoodStatTypeToProductionStructureData.Add( pEntryData );
			}

			// Serializes the filled message to its protobuf wire bytes.
			return pData.ToByteString();
		}

		public void			ReadData( int iMode, ByteString pByteString ) {
			LevelMetricsData pData = new LevelMetricsData();
			// MergeFrom fills a freshly created message, so its contents come only from
			// pByteString.
			pData.MergeFrom( pByteString );

			// iMode is passed through unchanged to each sub-metric, in the same order WriteData
			// uses.
			Metrics_Currency.ReadData( iMode, pData.CurrencyMetricsData );
			Metrics_Resources.ReadData( iMode, pData.ResourcesMetricsData );
			Metrics_Storage.ReadData( iMode, pData.StorageMetricsData );
			Metrics_Time.ReadData( iMode, pData.TimeMetricsData );
			Metrics_WorldState.ReadData( iMode, pData.WorldStateMetricsData );

			NumHouseOrdersFilled = pData.NumHouseOrdersFilled;
			NumRailroadOrdersFilled = pData.NumRailroadOrdersFilled;

			// Lists are appended to, not cleared, so entries already present stay. An ID whose
			// lookup does not give a BuildingObject makes the as cast yield null, and that entry
			// is skipped, so a list can come back shorter than it was saved.
			for( int i = 0; i < pData.RentStructuresPlaced.Count; ++i ) {
				BuildingObject pBuilding = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID( pData.RentStructuresPlaced[i] ) as RALREVAN.WB.BuildingObject;
				if( pBuilding != null ) {
					RentStructuresPlaced.Add( pBuilding );
				}
			}

			for( int i = 0; i < pData.ProductionStructuresPlaced.Count; ++i ) {
				BuildingObject pBuilding = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID( pData.ProductionStructuresPlaced[i] ) as RALREVAN.WB.BuildingObject;
				if( pBuilding != null ) {
					ProductionStructuresPlaced.Add( pBuilding );
				}
			}

			for( int i = 0; i < pData.BuildingsFinishedConstruction.Count; ++i ) {
				BuildingObject pBuilding = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID( pData.BuildingsFinishedConstruction[i] ) as RALREVAN.WB.BuildingObject;
				if( pBuilding != null ) {
					BuildingsFinishedConstruction.Add( pBuilding );
				}
			}

			for( int i = 0; i < pData.LandmarksStartedRestoration.Count; ++i ) {
				BuildingObject pBuilding = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID( pData.LandmarksStartedRestoration[i] ) as RALREVAN.WB.BuildingObject;
				if( pBuilding != null ) {
					LandmarksStartedRestoration.Add( pBuilding );
				}
			}

			for( int i = 0; i < pData.LandmarksFinishedRestoration.Count; ++i ) {
				BuildingObject pBuilding = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID( pData.LandmarksFinishedRestoration[i] ) as RALREVAN.WB.BuildingObject;
				if( pBuilding != null ) {
					LandmarksFinishedRestoration.Add( pBuilding );
				}
			}

			// The saved int is cast back to the enum without a range check, so a value with no
			// named member still becomes a key. Dictionary.Add throws ArgumentException if a stat
			// type, counting type or string ID is already present, whether from a duplicate in the
			// data or from an entry already in the dictionary.
			for( int i = 0; i < pData.KeysProductionGoodStatTypeToProductionGoodData.Count; ++i ) {
				int iProductionGoodStatType = pData.KeysProductionGoodStatTypeToProductionGoodData[i];
				GameMetrics.ProductionGoodStatType eProductionGoodStatType = (GameMetrics.ProductionGoodStatType)iProductionGoodStatType;

				m_dct_eStatType_to_eCountingType_to_strGoodID_to_iCount.Add( eProductionGoodStatType, new Dictionary< GameMetrics.ProductionGoodCountingType, Dictionary< string, long > >() );

				// Taken at the same index i as its key. The writer keeps both lists the same
				// length, and a shorter value list would make this index out of range.
				ProductionGoodStatTypeToValueData pEntryData = pData.ValuesProductionGoodStatTypeToProductionGoodData[i];
				for( int j = 0; j < pEntryData.KeysProductionGoodCountingTypeToEntryData.Count; ++j ) {
					int iResourceCountingType = pEntryData.KeysProductionGoodCountingTypeToEntryData[j];
					GameMetrics.ProductionGoodCountingType eResourceCountingType = (GameMetrics.ProductionGoodCountingType)iResourceCountingType;

					m_dct_eStatType_to_eCountingType_to_strGoodID_to_iCount[eProductionGoodStatType].Add( eResourceCountingType, new Dictionary<string, long>() );

					ResourceCodeToValueData pCountData = pEntryData.ValuesProductionGoodCountingTypeToEntryData[j];
					for( int k = 0; k < pCountData.ResourceCodes.Count; ++k ) {
						// Values[k] is read at the index of ResourceCodes[k], so it depends on the
						// two lists being built in step.
						m_dct_eStatType_to_eCountingType_to_strGoodID_to_iCount[eProductionGoodStatType][eResourceCountingType].Add( pCountData.ResourceCodes[k], pCountData.Values[k] );
					}
				}
			}

			// Mirrors the loop above for the structure-ID table.
			for( int i = 0; i < pData.KeysProductionGoodStatTypeToProductionStructureData.Count; ++i ) {
				int iProductionGoodStatType = pData.KeysProductionGoodStatTypeToProductionStructureData[i];
				GameMetrics.ProductionGoodStatType eProductionGoodStatType = (GameMetrics.ProductionGoodStatType)iProductionGoodStatType;

				m_dct_eStatType_to_eCountingType_to_strProductionStructureID_to_iCount.Add( eProductionGoodStatType, new Dictionary< GameMetrics.ProductionGoodCountingType, Dictionary< string, long > >() );

				ProductionGoodStatTypeToValueData pEntryData = pData.ValuesProductionGoodStatTypeToProductionStructureData[i];
				for( int j = 0; j < pEntryData.KeysProductionGoodCountingTypeToEntryData.Count; ++j ) {
					int iResourceCountingType = pEntryData.KeysProductionGoodCountingTypeToEntryData[j];
					GameMetrics.ProductionGoodCountingType eResourceCountingType = (GameMetrics.ProductionGoodCountingType)iResourceCountingType;

					m_dct_eStatType_to_eCountingType_to_strProductionStructureID_to_iCount[eProductionGoodStatType].Add( eResourceCountingType, new Dictionary<string, long>() );

					ResourceCodeToValueData pCountData = pEntryData.ValuesProductionGoodCountingTypeToEntryData[j];
					for( int k = 0; k < pCountData.ResourceCodes.Count; ++k ) {
						m_dct_eStatType_to_eCountingType_to_strProductionStructureID_to_iCount[eProductionGoodStatType][eResourceCountingType].Add( pCountData.ResourceCodes[k], pCountData.Values[k] );
					}
				}
			}
		}
	}
}
