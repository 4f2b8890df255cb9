using System.Collections.Generic;
using RALREVAN.Util;
using Mathos.Parser;
using UnityEngine;

namespace RALREVAN.WB
{
	// This is a component of the global game object.
	public class ResourceOrderGenerationManager : GameComponent
	{
		/// <summary>
		/// A rule holds weighted candidate values, plus the number of goods in an order at which
		/// the rule applies.
		/// </summary>
		class RuleConfig
		{
			public class ValueWithWeight : RALREVAN.Util.Math.WeightedObject
			{
				public int Value;
			}

			public int NumberOfGoodsToActivate;
			public int MaxValue;
			public List< ValueWithWeight > Values = new List<ValueWithWeight>();
		}

		private static ResourceOrderGenerationManager s_instance;

		public static ResourceOrderGenerationManager Get	{ get { return s_instance; } }

		float m_fLowMaxRatioOfStorageStructure;
		float m_fHighMaxRatioOfStorageStructure;
		
		float m_fMinETPTMultiplierForBuildingType;
		float m_fMaxETPTMultiplierDifferenceForBuildingType;
		float m_fMinETPTMultiplierForBuildingLevel;
		float m_fMaxETPTMultiplierDifferenceForBuildingLevel;

		/// <summary>
		/// We stop adding random goods to an order board when it's this full.
		/// </summary>
		float m_fETPTRatioCutoffToStopAddingGoodsToOrder;

		/// <summary>
		/// Rule numbers start at 1, because a zero rule number marks a continuation row.
		/// </summary>
		Dictionary<int, RuleConfig> m_dct_iRuleNumber_to_pRuleConfig = new Dictionary<int, RuleConfig>();

		/// <summary>
		/// Sorted by ETPT minutes, so the lookup can find the nearest lower and higher rows.
		/// </summary>
		SortedDictionary<int, Dictionary<int, float>> m_dct_iETPTMinutes_to_iNumUniqueItems_to_fWeight = new SortedDictionary<int, Dictionary<int, float>>();
		/// <summary>
		/// Portions are percentages of the order's total time, and each one is cumulative up to
		/// that good's index, counting from 1.
		/// </summary>
		SortedDictionary<int, Dictionary<int, Range<float>>> m_dct_iNumUniqueItems_to_iUniqueItemIndex_to_rfCumulativePortion = new SortedDictionary<int, Dictionary<int, Range<float>>>();

		/// <summary>
		/// Key is UserLevel.
		/// Value range is Absolute ETPT in SECONDS.
		/// </summary>
		SortedDictionary<int, Range<int>> m_dct_iUserLevel_to_riAbsoluteETPTRangeOfOrderInSeconds = new SortedDictionary<int,Range<int>>();

		Dictionary<string, int> m_dct_strBuildingID_to_iBaseETPTToCompleteBuildingLevel = new Dictionary<string, int>();

		/// <summary>
		/// The formula to calculate a building's multiplier for its ETPT.
		/// * Formula can be any mathematical expression.
		/// * Can contain variables that will be replaced by a value from tables
		///   on this screen or will be the output or result of another formula.
		/// </summary>
		string m_strBuildingTypeMultiplierFormula;

		/// <summary>
		/// Building ID can be the structure ID for a building, character ID for a creature,
		/// or some other kind of ID if a person or creature is the Auto-Production Point for resources.
		/// </summary>
		Dictionary<string, Dictionary<string, float>> m_dct_strBuildingID_to_strBuildingTypeMultiplierFormulaParameterName_to_fValue = new Dictionary<string, Dictionary<string, float>>();

		/// <summary>
		/// ETPT to complete level is multiplied by the value mapped by the Building Level.
		/// </summary>
		SortedDictionary<int, float> m_dct_iBuildingLevel_to_fMultETPTToCompleteBuildingLevel = new SortedDictionary<int, float>();

		MathParser m_pMathParser = new MathParser( true, true, true );

		public ResourceOrderGenerationManager()
		{
			s_instance = this;
		}

		~ResourceOrderGenerationManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		//////////////////////////////////////////////////////////////////////////
		// Methods
		//////////////////////////////////////////////////////////////////////////

		public void Initialize( Dictionary<string, List<Dictionary<string, string>>> dct_lst_Data )
		{
			// Only the first row of "Global Variables" is read.
			Dictionary<string,string>	pDict_Properties_GlobalVariables		= dct_lst_Data[ "Global Variables" ][ 0 ];
			m_fLowMaxRatioOfStorageStructure									= pDict_Properties_GlobalVariables.GetFloat( "Low Max Ratio Of Storage Structure" );
			m_fHighMaxRatioOfStorageStructure									= pDict_Properties_GlobalVariables.GetFloat( "High Max Ratio Of Storage Structure" );
			m_fMinETPTMultiplierForBuildingType									= pDict_Properties_GlobalVariables.GetFloat( "Min ETPT Multiplier For Building Type" );
			m_fMaxETPTMultiplierDifferenceForBuildingType						= pDict_Properties_GlobalVariables.GetFloat( "Max ETPT Multiplier Difference For Building Type" );
			m_fMinETPTMultiplierForBuildingLevel								= pDict_Properties_GlobalVariables.GetFloat( "Min ETPT Multiplier For Building Level" );
			m_fMaxETPTMultiplierDifferenceForBuildingLevel						= pDict_Properties_GlobalVariables.GetFloat( "Max ETPT Multiplier Difference For Building Level" );
			m_fETPTRatioCutoffToStopAddingGoodsToOrder							= pDict_Properties_GlobalVariables.GetFloat( "ETPT Ratio Cutoff To Stop Adding Goods To Order" );
			m_strBuildingTypeMultiplierFormula									= pDict_Properties_GlobalVariables.GetString( "Building Type Multiplier Formula" );

			RuleConfig	pRule = null;
			foreach( var pDict_Properties in dct_lst_Data[ "House Order Variance Rules" ] )
			{
				int iRuleNumber = pDict_Properties.GetInt_Optional( "Rule Number", 0 );
				// A row with no rule number adds another value to the last rule, so the first row
				// must carry a number.
				if( iRuleNumber != 0 )
				{
					pRule = new RuleConfig();
					m_dct_iRuleNumber_to_pRuleConfig.Add( iRuleNumber, pRule );
					pRule.NumberOfGoodsToActivate = pDict_Properties.GetInt_Optional( "Number of Goods Required to Activate", 0 );
				}
				RuleConfig.ValueWithWeight	pValue = new RuleConfig.ValueWithWeight();
				pValue.Value = pDict_Properties.GetInt( "Value of X" );
				pValue.Weight = pDict_Properties.GetInt( "Weight" );
				pRule.Values.Add( pValue );
				// MaxValue starts at 0, so a rule whose values are all negative reports 0.
				pRule.MaxValue = System.Math.Max( pRule.MaxValue, pValue.Value );
			}

			foreach( var pDict_Properties in dct_lst_Data[ "Num Unique Items" ] )
			{
				int iETPT_Minutes = pDict_Properties.GetInt( "Estimated Total Production Time" );
				Dictionary<int, float>	pDct_iNumUniqueItems_to_fWeight = pDict_Properties.GetDictionaryFromIntToFloat( "Probability of Num Unique Items", 1 );
				m_dct_iETPTMinutes_to_iNumUniqueItems_to_fWeight.Add( iETPT_Minutes, pDct_iNumUniqueItems_to_fWeight );
			}

			foreach( var pDict_Properties in dct_lst_Data[ "Min and Max Cumulative Portions" ] )
			{
				int iNumTotalUniqueItems = pDict_Properties.GetInt( "Num Unique Items" );
				Dictionary<int, float>					pDct_iUniqueItemIndex_to_fMin = pDict_Properties.GetDictionaryFromIntToFloat( "Min Cumulative Portion for Unique Item", 1 );
				Dictionary<int, float>					pDct_iUniqueItemIndex_to_fMax = pDict_Properties.GetDictionaryFromIntToFloat( "Max Cumulative Portion for Unique Item", 1 );
				Dictionary<int, Range<float>>	pDct_iUniqueItemIndex_to_rfCumulativePortion = new Dictionary<int, Range<float>>( ValueComparers.s_IntCompare );
				foreach( var iUniqueItemIndex in pDct_iUniqueItemIndex_to_fMin.Keys )
				{
					float						fCumulativePortion_Min = pDct_iUniqueItemIndex_to_fMin[ iUniqueItemIndex ];
					// The max table must have every index the min table has, or the indexer
					// throws.
					float						fCumulativePortion_Max = pDct_iUniqueItemIndex_to_fMax[ iUniqueItemIndex ];
					// A negative minimum marks an index as unused for that item count, so it is
					// left out of the map.
					if( fCumulativePortion_Min < 0 ) continue;
					Range<float>				rfCumulativePortion = new Range<float>( fCumulativePortion_Min, fCumulativePortion_Max );
					pDct_iUniqueItemIndex_to_rfCumulativePortion.Add( iUniqueItemIndex, rfCumulativePortion );
				}
				m_dct_iNumUniqueItems_to_iUniqueItemIndex_to_rfCumulativePortion.Add( iNumTotalUniqueItems, pDct_iUniqueItemIndex_to_rfCumulativePortion );
			}

			foreach( var pDict_Properties in dct_lst_Data[ "User Level to ETPT" ] )
			{
				int				iUserLevel = pDict_Properties.GetInt( "User Level" );
				// ETPT ranges per user level are stored in seconds; the unique-item table is keyed
				// in minutes.
				int				iMin = pDict_Properties.GetSecondsFromTimeText( "Min Absolute ETPT of Order" );
				int				iMax = pDict_Properties.GetSecondsFromTimeText( "Max Absolute ETPT of Order" );
				m_dct_iUserLevel_to_riAbsoluteETPTRangeOfOrderInSeconds.Add( iUserLevel, new Range<int>(iMin, iMax) );
			}

			foreach( var pDict_Properties in dct_lst_Data[ "Building ID to ETPT Multiplier" ] )
			{
				string strBuildingID = pDict_Properties.GetString( "Building ID" );
				int iBaseETPTToCompleteBuildingLevel = pDict_Properties.GetSecondsFromTimeText( "Base ETPT to Complete Level" );
				m_dct_strBuildingID_to_iBaseETPTToCompleteBuildingLevel.Add( strBuildingID, iBaseETPTToCompleteBuildingLevel );
				m_dct_strBuildingID_to_strBuildingTypeMultiplierFormulaParameterName_to_fValue.Add( strBuildingID, pDict_Properties.GetDictionaryFromStringToFloat("Building Type Multiplier Formula Parameter") );
			}

			foreach( var pDict_Properties in dct_lst_Data[ "Building Level to ETPT Multiplier" ] )
			{
				int iBuildingLevel = pDict_Properties.GetInt( "Building Level" );
				float fMult = pDict_Properties.GetFloat( "Multiplier for Base ETPT to Complete Level" );
				m_dct_iBuildingLevel_to_fMultETPTToCompleteBuildingLevel.Add( iBuildingLevel, fMult );
			}
		}

		public float GetLowMaxRatioOfStorageStructure()
		{
			return m_fLowMaxRatioOfStorageStructure;
		}

		public float GetHighMaxRatioOfStorageStructure()
		{
			return m_fHighMaxRatioOfStorageStructure;
		}

		public float GetETPTRatioCutoffToStopAddingGoodsToOrder()
		{
			return m_fETPTRatioCutoffToStopAddingGoodsToOrder;
		}

		public int GetNumberOfGoodsAtWhichRuleActivates( int iRuleNumber )
		{
			return m_dct_iRuleNumber_to_pRuleConfig[ iRuleNumber ].NumberOfGoodsToActivate;
		}

		/// <summary>
		/// Returns a random (weighted) valid value for the rule.
		/// </summary>
		/// <param name="iRuleNumber"></param>
		/// <returns></returns>
		public int GetRandomValueForRule( int iRuleNumber )
		{
			List<RuleConfig.ValueWithWeight> lst = m_dct_iRuleNumber_to_pRuleConfig[ iRuleNumber ].Values;
			int i = RALREVAN.Util.Math.GetRandomIndexForWeightedObjects( lst, null );
			return lst[i].Value;
		}

		/// <summary>
		/// Returns a maximum valid value for the rule.
		/// </summary>
		/// <param name="iRuleNumber"></param>
		/// <returns></returns>
		public int GetMaxValueForRule( int iRuleNumber )
		{
			return m_dct_iRuleNumber_to_pRuleConfig[ iRuleNumber ].MaxValue;
		}

		/// <summary>
		/// Get the number of goods this order will be composed of.
		/// 
		/// "Num Unique Items"
		/// "Estimated Total Production Time"
		/// "Probability of Num Unique Items 1" ...
		/// </summary>
		/// <param name="iETPT_Minutes"></param>
		/// <returns></returns>
		public int GetRandomNumUniqueItemsFromEstimatedTotalProductionTime( int iETPT_Minutes )
		{
			// A low of -1 means no table row lies below the request yet.
			int						iETPTMinutes_Low = -1;
			int						iETPTMinutes_High = -1;
			Dictionary<int,float>	dct_iNumUniqueItems_to_fWeight = null;

			foreach( var KVP in m_dct_iETPTMinutes_to_iNumUniqueItems_to_fWeight )
			{
				//
				// We have an exact match! Use that.
				//
				if( KVP.Key == iETPT_Minutes )
				{
					dct_iNumUniqueItems_to_fWeight = KVP.Value;
					break;
				}
				//
				// Haven't found a high ETPT yet.
				// Keep track of our Low and High.
				//
				if( KVP.Key < iETPT_Minutes )
				{
					iETPTMinutes_Low = KVP.Key;
				}
				//
				// We went past a value we want.
				// Copy and average out the Low and High values
				// mapped in the config (could have multiple indices).
				//
				else
				{
					// Between two rows, each weight is the plain average of the neighbours, not
					// weighted by distance. For example, weights 2 at 30 min and 4 at 60 min give
					// 3 for 45 min.
					iETPTMinutes_High = KVP.Key;
					if( iETPTMinutes_Low == -1 )
					{
						// A request below the first row uses the lowest row.
						dct_iNumUniqueItems_to_fWeight = KVP.Value;
						break;
					}
					dct_iNumUniqueItems_to_fWeight = new Dictionary<int,float>(ValueComparers.s_IntCompare);
					foreach( var iNumUniqueItems in KVP.Value.Keys )
					{
						dct_iNumUniqueItems_to_fWeight.Add(
							iNumUniqueItems,
							0.5f * ( KVP.Value[ iNumUniqueItems ] + m_dct_iETPTMinutes_to_iNumUniqueItems_to_fWeight[ iETPTMinutes_Low ][ iNumUniqueItems ] ) );
					}
					break;
				}
			}

			if( dct_iNumUniqueItems_to_fWeight == null )
			{
				// A request past the last row uses the highest row.
				dct_iNumUniqueItems_to_fWeight = m_dct_iETPTMinutes_to_iNumUniqueItems_to_fWeight[ iETPTMinutes_Low ];
			}

			return RALREVAN.Util.Math.GetRandomKeyForWeights( dct_iNumUniqueItems_to_fWeight );
		}

		/// <summary>
		/// The calculated Max and Min values here are for a specific index, do not need to handle the interpolation of the values as each index is discrete with each NumUniqueItems value.
		/// </summary>
		/// <param name="iNumTotalUniqueItems"></param>
		/// <param name="iNumUniqueItemsAlreadyChosen"></param>
		/// <param name="iTotalMinutes"></param>
		/// <param name="iMinutesAlreadyClaimed"></param>
		/// <returns></returns>
		public Range<int> GetMinAndMaxMinutesForPortion( int iNumTotalUniqueItems, int iNumUniqueItemsAlreadyChosen, int iTotalMinutes, int iMinutesAlreadyClaimed )
		{
			// The portion index counts from 1, so the next good to pick is already-chosen + 1.
			var	rfCumulativePortion = m_dct_iNumUniqueItems_to_iUniqueItemIndex_to_rfCumulativePortion[ iNumTotalUniqueItems ][ iNumUniqueItemsAlreadyChosen + 1 ];
			// Portions are percentages. For example, a range of 40 to 60 with 100 minutes total
			// and 30 already claimed gives 10 to 30.
			int	iMinAllNew = (int)( rfCumulativePortion.Min / 100f * iTotalMinutes );
			int	iMaxAllNew = (int)( rfCumulativePortion.Max / 100f * iTotalMinutes );
			// This is clamped at 0 so a good never gets negative minutes once earlier goods have
			// taken past this good's cumulative share.
			return new Range<int>(
				System.Math.Max( 0, iMinAllNew - iMinutesAlreadyClaimed ),
				System.Math.Max( 0, iMaxAllNew - iMinutesAlreadyClaimed ) );
		}

		/// <summary>
		/// "User Level"
		/// "Min Absolute ETPT of Order"
		/// "Max Absolute ETPT of Order"
		/// </summary>
		public Range<int> GetETPTRangeOfOrder( int iUserLevel, string strBuildingID, int iBuildingLevel )
		{
			Range<int>	riETPT_User_Prev;
			Range<int>	riETPT_User_Next;
			float		fInterpolant;
			bool		bIsPrevSet;
			bool		bIsNextSet;
			m_dct_iUserLevel_to_riAbsoluteETPTRangeOfOrderInSeconds.GetInterpInfo( iUserLevel,out riETPT_User_Prev,out riETPT_User_Next,out fInterpolant,out bIsPrevSet,out bIsNextSet );

			// Min and max seconds are interpolated on their own between the user-level rows on
			// each side.
			float		fMinETPTSeconds_User = RALREVAN.Util.Math.GetInterpolatedValue( (float)riETPT_User_Prev.Min, (float)riETPT_User_Next.Min, fInterpolant, false );
			float		fMaxETPTSeconds_User = RALREVAN.Util.Math.GetInterpolatedValue( (float)riETPT_User_Prev.Max, (float)riETPT_User_Next.Max, fInterpolant, false );

			int			iBuildingTypeRating = GetRating_BuildingID( strBuildingID );
			int			iMaxBuildingTypeRating = GetMaxRating_BuildingID();
			float		fMultiplier_BuildingType = GetMultiplier_BuildingIDOrLevel( iBuildingTypeRating, iMaxBuildingTypeRating, m_fMinETPTMultiplierForBuildingType, m_fMaxETPTMultiplierDifferenceForBuildingType );

			int			iBuildingLevelRating = GetRating_BuildingLevel( strBuildingID, iBuildingLevel );
			int			iMaxBuildingLevelRating = GetMaxRating_BuildingLevel( strBuildingID );
			float		fMultiplier_BuildingLevel = GetMultiplier_BuildingIDOrLevel( iBuildingLevelRating, iMaxBuildingLevelRating, m_fMinETPTMultiplierForBuildingLevel, m_fMaxETPTMultiplierDifferenceForBuildingLevel );

			// Variables are cleared on each call, because the parser is shared and building
			// parameters would otherwise leak between buildings.
			m_pMathParser.LocalVariables.Clear();

			// Throws for a building ID that has no "Building ID to ETPT Multiplier" row.
			foreach( var KVP in m_dct_strBuildingID_to_strBuildingTypeMultiplierFormulaParameterName_to_fValue[ strBuildingID ] )
			{
				m_pMathParser.LocalVariables.Add( KVP.Key, (decimal)KVP.Value );
			}

			m_pMathParser.LocalVariables.Add( "USER_LEVEL", iUserLevel );

			float fMultiplier_Formula = (float)m_pMathParser.Parse( m_strBuildingTypeMultiplierFormula );

			//
			// The formula result is relative to the user's max ETPT in minutes.
			//
			fMultiplier_Formula /= ( fMaxETPTSeconds_User / 60f );

			//
			// Clamp the formula multiplier so that it stays between 0 and 1.
			//
			if( fMultiplier_Formula < 0 || fMultiplier_Formula > 1 )
			{
				fMultiplier_Formula = Mathf.Clamp01(fMultiplier_Formula);
			}

			return new Range<int>( (int)( fMinETPTSeconds_User * fMultiplier_BuildingType * fMultiplier_BuildingLevel * fMultiplier_Formula ), (int)( fMaxETPTSeconds_User * fMultiplier_BuildingType * fMultiplier_BuildingLevel * fMultiplier_Formula ) );
		}

		/// <summary>
		/// "Base ETPT to Complete Level"
		/// "Building Level"
		/// "Multiplier for Base ETPT to Complete Level"
		/// </summary>
		public int GetETPTToCompleteLevel( string strBuildingID, int iBuildingLevel )
		{
			// An unknown building gets a base of 0, so the result is 0.
			int iBaseETPTToCompleteBuildingLevel = m_dct_strBuildingID_to_iBaseETPTToCompleteBuildingLevel.TryGetValueOrReturnDefault( strBuildingID );

			float fInterpolant;
			float fMultiplier_ETPTToCompleteBuildingLevel_Prev;
			float fMultiplier_ETPTToCompleteBuildingLevel_Next;
			bool bIsPrevSet;
			bool bIsNextSet;
			m_dct_iBuildingLevel_to_fMultETPTToCompleteBuildingLevel.GetInterpInfo( iBuildingLevel,out fMultiplier_ETPTToCompleteBuildingLevel_Prev,out fMultiplier_ETPTToCompleteBuildingLevel_Next,out fInterpolant,out bIsPrevSet,out bIsNextSet );

			float fMultiplier_ETPTToCompleteBuildingLevel = RALREVAN.Util.Math.GetInterpolatedValue( fMultiplier_ETPTToCompleteBuildingLevel_Prev, fMultiplier_ETPTToCompleteBuildingLevel_Next, fInterpolant, false );

			// For example, a base of 3600 s with multiplier 1.5 gives 5400 s, truncated toward
			// zero.
			int iMaxETPTToCompleteBuildingLevel = (int)( (float)iBaseETPTToCompleteBuildingLevel * fMultiplier_ETPTToCompleteBuildingLevel );
			return iMaxETPTToCompleteBuildingLevel;
		}

		/// <summary>
		/// How to get the rating for the ROOM ITSELF; derived classes can define it.
		/// </summary>
		protected virtual int GetRating_BuildingID( string strBuildingID )
		{
			return 1;
		}

		/// <summary>
		/// How to get the max rating for all ROOMS; derived classes can define it.
		/// </summary>
		protected virtual int GetMaxRating_BuildingID()
		{
			return 1;
		}

		/// <summary>
		/// How to get the rating for the LEVEL of the room; derived classes can define it.
		/// </summary>
		protected virtual int GetRating_BuildingLevel( string strBuildingID, int iBuildingLevel )
		{
			return 1;
		}

		/// <summary>
		/// How to get the max rating for ALL LEVELS of the room; derived classes can define it.
		/// </summary>
		protected virtual int GetMaxRating_BuildingLevel( string strBuildingID )
		{
			return 1;
		}

		//////////////////////////////////////////////////////////////////////////

		float GetMultiplier_BuildingIDOrLevel( int iRating_BuildingIDOrLevel, int iMaxRating_BuildingIDOrLevel, float fMinMultiplier, float fMaxMultiplierDifference )
		{
			if( iRating_BuildingIDOrLevel == iMaxRating_BuildingIDOrLevel ) return 1;
			if( iRating_BuildingIDOrLevel > iMaxRating_BuildingIDOrLevel )
			{
				//
				// A rating above the max is treated like the max.
				//
				return 1;
			}

			// This takes the larger of two results: an interpolated table value, and 1 minus a
			// fixed step for each rating below the max. For example, a rating 2 below max with a
			// step of 0.1 gives 0.8 from the step part.
			float fFromPercentageTable = RALREVAN.Util.Math.GetInterpolatedValue( fMinMultiplier, 1f, 1f, (float)iMaxRating_BuildingIDOrLevel, (float)iRating_BuildingIDOrLevel, true );
			float fFromDifferenceOperation = 1f - ( ( iMaxRating_BuildingIDOrLevel - iRating_BuildingIDOrLevel ) * fMaxMultiplierDifference );
			float fResult = Mathf.Max( fFromPercentageTable, fFromDifferenceOperation );

			return fResult;
		}
	} // class ResourceOrderGenerationManager
} // namespace RALREVAN.WB
