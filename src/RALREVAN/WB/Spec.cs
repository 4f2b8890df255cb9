/*
 * Builds specification objects for production goods, production queues and single-slot producers
 * from string-to-string property rows keyed by column name. ProductionGoodSpec does most of the
 * work in its constructor. It reads its fields, turns the ingredient counts into a negative
 * resource transaction, and collects per-context order allowances and max levels from columns
 * whose names carry a context in parentheses. Its later queries on unlock state, allowances, hurry
 * cost and harvest amount read those fields, and some of them also consult global managers.
 * Callers fill in the estimated total production time and the computed alternate cost through
 * setters after construction. The two queue spec classes only read and expose their columns.
 */
using System.Collections.Generic;




namespace RALREVAN.WB
{

	/// <summary>
	/// One production good row, tied to the production structure ID passed in by the caller. Every
	/// raw field is assigned once in the constructor, and only the two computed fields change
	/// afterwards.
	/// </summary>
	public class ProductionGoodSpec
	{
		#region Members ////////////////////////////////////////////////////////

		// Raw variables
		private string m_strID;
		private bool m_bDisabled;
		private string m_strTextKey_Name;
		private string m_strTextKey_Description;
		private int m_iMarketID;
		private int m_iDefaultMarketValue;
		private int m_iMaxMarketValue;
		private int m_iXPAwarded;
		/// <summary>
		/// Maps ingredient ID to required count, parsed from the Ingredients text. The same counts
		/// are stored negated in m_pIngredientTransaction, so the two must stay in step if either
		/// is edited.
		/// </summary>
		Dictionary <string, int> m_dctIngredients;


		// context to permission
		Dictionary <string, int> m_dct_strContext_to_MinAllowedInOrder;
		Dictionary <string, int> m_dct_strContext_to_LowMaxAllowedInOrder;
		Dictionary <string, int> m_dct_strContext_to_HighMaxAllowedInOrder;

		/// <summary>
		/// Holds only contexts whose Max Level cell was non-empty. IsUnderMaxLevelForContext treats
		/// a lookup result of 0 as no cap.
		/// </summary>
		Dictionary <string, int> m_dct_strContext_to_MaxLevel;

		int m_iProductionTime;
		int m_iLevelRequired;
		int m_iInventoryID;
		string m_strCategory;
		float m_fBonusResourceChance;
		ResourceCollection m_pIngredientTransaction;
		ResourceCollection m_pAlternateCost;
		ResourceCollection m_pBaseReward;
		string m_strProductionStructureID;
		string m_strProductionPresentationContext;

		string m_strAudioClipContextOnQueue;
		string m_strAudioClipContextOnProduction;
		string m_strAudioClipContextProducing;
		string m_strAudioClipContextCompleted;
		string m_strHarvestAmountContext;
		int m_iRowForDebug;

		// Computed variables
		int m_iEstimatedTotalProductionTime
		= -1;
		/// <summary>
		/// Stays null until SetComputedAlternateCost is called. It is separate from
		/// m_pAlternateCost, which is read from the row.
		/// </summary>
		ResourceCollection m_pComputedAlternateCost;

		#endregion // Members



		#region Constructor ////////////////////////////////////////////////////

		/// <summary>
		/// The maps are allocated first because the column loop adds to them. For each column
		/// starting with "Min Allowed In Order (ctx)", the loop also reads "Low Max Allowed In
		/// Order (ctx)" and "High Max Allowed In Order (ctx)" by building those exact names, so
		/// each such context needs all three columns. A second column that yields the same context
		/// makes Dictionary.Add throw.
		/// </summary>
		public ProductionGoodSpec
		(Dictionary <string, string> properties,
		 string strProductionStructureID,
		 int iRow_ForDebug)
		{
			m_dct_strContext_to_MinAllowedInOrder = new Dictionary<string, int>();
			m_dct_strContext_to_LowMaxAllowedInOrder = new Dictionary<string, int>();
			m_dct_strContext_to_HighMaxAllowedInOrder = new Dictionary<string, int>();
			m_dct_strContext_to_MaxLevel = new Dictionary<string, int>();
	

			// Kept only so RowForDebug can report which source row produced this spec.
			m_iRowForDebug = iRow_ForDebug;
			m_strProductionStructureID = strProductionStructureID; // We need this to make it clear that production structure the good is associated with.
			m_strTextKey_Name = properties.GetString
				("Text Key : Name");
			m_strTextKey_Description = properties.GetString
				("Text Key : Description");
			m_strProductionPresentationContext = properties.GetString_Optional
				("Production Presentation Context");

			// The Production Good ID.
			m_strID = properties.GetString
				("Production Good ID");
			m_bDisabled = properties.GetBool_Optional
				("Disabled");

			// Market value stuff.
			m_iMarketID = properties.GetInt
				("Market ID");
			m_iDefaultMarketValue = properties.GetInt_Optional
				("Default Market Value", 0);
			m_iMaxMarketValue = properties.GetInt_Optional
				("Max Market Value", 0);
			m_iXPAwarded = properties.GetInt_Optional
				("XP Awarded", 0);

			// Used later by GetAmountCreatedForLevel to look up the harvested amount per level.
			m_strHarvestAmountContext = properties.GetString_Optional
				("Harvest Amount Context");

			// Load Ingredients.
			string strIngredients = properties.GetString_Optional
				("Ingredients");
			// The foreach below iterates this result to build the ingredient transaction.
			m_dctIngredients = RALREVAN.Util.Text.GetIntCountMapFromString
				(strIngredients, false);
			
			// The time text is converted to whole seconds, which is the unit ProductionTime
			// exposes.
			m_iProductionTime = properties.GetSecondsFromTimeText_Optional
				("Production Time");
			m_iLevelRequired = properties.GetInt
				("Level Required");
			m_iInventoryID = properties.GetInt
				("Inventory ID");

			// ProductionCategory
			m_strCategory = properties.GetString
				("Category");
			// Bonus Resource Chance
			m_fBonusResourceChance = properties.GetFloat
				("Bonus Resource Chance");

			// Ingredient Cost Transaction.
			m_pIngredientTransaction = new ResourceCollection();
			// Builds the cost as a deduction. An ingredient with count 3 is stored in the
			// collection as -3.
			foreach (var pIngredient in m_dctIngredients)
			{
				m_pIngredientTransaction.SetResourceCount(pIngredient.Key, -pIngredient.Value);
			}

			// Alternate Cost.
			m_pAlternateCost = properties.GetResourceCollection
				("Alternate Cost", true);

			
			// Grab the rewards.
			m_pBaseReward = new ResourceCollection();
			// SC Reward.
			m_pBaseReward.SetResourceCount("sc", properties.GetInt_Optional
				("Base SC Reward", 0));
			// XP
			m_pBaseReward.SetResourceCount("xp", properties.GetInt_Optional
				("Base XP Reward", 0));

			// Load the sub-part segments.
			foreach (var pair in properties)
			{
				// Load the minimum allowed in order keys.
				if (pair.Key.StartsWith("Min Allowed In Order"))
				{
					// Get the context for the segment.
					string strContextKey = RALREVAN.Util.Text.GetTextBetweenCharacters
						(pair.Key, '(', ')');

					// Grab the cost.
					m_dct_strContext_to_MinAllowedInOrder.Add(strContextKey,
					properties.GetInt("Min Allowed In Order (" + strContextKey + ")"));

					// Grab the low max allowed.
					m_dct_strContext_to_LowMaxAllowedInOrder.Add(strContextKey,
					properties.GetInt("Low Max Allowed In Order (" + strContextKey + ")"));

					// Grab the high max allowed.
					m_dct_strContext_to_HighMaxAllowedInOrder.Add(strContextKey,
					properties.GetInt("High Max Allowed In Order (" + strContextKey + ")"));
				}
				else if( pair.Key.StartsWith( "Max Level" ) )
				{
					// Get the context.
					string strContextKey = RALREVAN.Util.Text.GetTextBetweenCharacters
						(pair.Key, '(', ')');

					// If the value is empty, then we ignore it, what would we do with an emtpy value?
					if ( string.IsNullOrEmpty(pair.Value ) == false )
					{
						// The value is re-read by its full column name instead of using
						// pair.Value. Columns with an empty cell are skipped, so those contexts
						// fall back to the no-cap rule.
						m_dct_strContext_to_MaxLevel.Add(strContextKey,
							properties.GetInt( "Max Level (" + strContextKey + ")"));
					}
				}
			}


			// Assign the clip contexts.
			m_strAudioClipContextOnQueue = properties.GetString_Optional
				("Audio Clip Context On Queue");
			// The audio context columns are all read through the optional getter and are not used
			// anywhere else in this class.
			m_strAudioClipContextOnProduction = properties.GetString_Optional
				("Audio Clip Context On Production");
			m_strAudioClipContextProducing = properties.GetString_Optional
				("Audio Clip Context Producing");
			m_strAudioClipContextCompleted = properties.GetString_Optional
				("Audio Clip Context Completed");
		}

		#endregion // Constructor



		#region Properties /////////////////////////////////////////////////////

		public string ID
		{ get { return m_strID; } }
		public bool Disabled //! If this is disabled the good cannot be queued up.
		{ get { return m_bDisabled; } }

		public string TextKey_Name
		{ get { return m_strTextKey_Name; } }
		public string TextKey_Description
		{ get { return m_strTextKey_Description; } }
		public int MarketID
		{ get { return m_iMarketID; } }
		public int DefaultMarketValue
		{ get { return m_iDefaultMarketValue; } }
		public int MaxMarketValue
		{ get { return m_iMaxMarketValue; } }
		public int XPAwarded
		{ get { return m_iXPAwarded; } }
		/// <summary>
		/// Returns the same dictionary instance this spec holds, so edits through it change the
		/// spec but do not update IngredientTransaction.
		/// </summary>
		public Dictionary<string, int> Ingredients
		{ get { return m_dctIngredients; } }
		public int ProductionTime
		{ get { return m_iProductionTime; } }
		public int LevelRequired
		{ get { return m_iLevelRequired; } }
		public int InventoryID
		{ get { return m_iInventoryID; } }
		public string Category
		{ get { return m_strCategory; } }
		public float BonusResourceChance
		{ get { return m_fBonusResourceChance; } }
		public ResourceCollection IngredientTransaction
		{ get { return m_pIngredientTransaction; } }
		public ResourceCollection AlternateCost
		{ get { return m_pAlternateCost; } }
		/// <summary>
		/// Always holds entries for "sc" and "xp", because both are set even when their optional
		/// columns fall back to 0.
		/// </summary>
		public ResourceCollection BaseReward
		{ get { return m_pBaseReward; } }

		public string ProductionStructureID
		{ get { return m_strProductionStructureID; } }
		public string ProductionPresentationContext
		{ get { return m_strProductionPresentationContext; } }

		public string AudioClipContextOnQueue
		{ get { return m_strAudioClipContextOnQueue; } }
		public string AudioClipContextOnProduction
		{ get { return m_strAudioClipContextOnProduction; } }
		public string AudioClipContextProducing
		{ get { return m_strAudioClipContextProducing; } }
		public string AudioClipContextCompleted
		{ get { return m_strAudioClipContextCompleted; } }
		/// <summary>
		/// Reads -1 until SetEstimatedTotalProductionTime has been called; check
		/// HasEstimatedTotalProductionTimeBeenSet first.
		/// </summary>
		public int EstimatedTotalProductionTimeInSeconds
		{ get { return m_iEstimatedTotalProductionTime; } }
		public int RowForDebug
		{ get { return m_iRowForDebug; } }

		#endregion // Properties






		public bool HasEstimatedTotalProductionTimeBeenSet()
		{
			return (m_iEstimatedTotalProductionTime >= 0);
		}

		public void SetEstimatedTotalProductionTime( int iSeconds )
		{
			m_iEstimatedTotalProductionTime = iSeconds;
		}

		#region Cached Cost Helpers ////////////////////////////////////////////

		/// <summary>
		/// Besides the debug override, this uses the player's "xp" level. Above LevelRequired the
		/// good is unlocked and below it is locked. At exactly LevelRequired it is unlocked only if
		/// no level-up is queued or the level-up menu is showing. Example: LevelRequired 5, player
		/// level 5, level-up queued and menu hidden, so it returns false.
		/// </summary>
		public bool IsUnlocked()
		{
			if ( DebugOptions.Get.AllGoodsUnlocked )
			{
				return true;
			}

			int iLevel = LevelManager.Get.GetLevel("xp", false);
			if( iLevel > LevelRequired )
			{
				return true;
			}
			else if( iLevel == LevelRequired )
			{
				if( LevelUpManager.Get.HasQueuedLevelUp() == false ) // No level up to come, we're unlocked.
				{
					return true;
				}
				
				if( Menu_LevelUp.Get.Showing ) // Level up will be shown and we are showing, we're unlocked.
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A plain comparison that ignores the debug flag and any pending level-up. With
		/// LevelRequired 5, level 5 returns true and level 4 returns false.
		/// </summary>
		public bool IsUnlockedForLevel(int iLevel)
		{
			return (iLevel >= LevelRequired);
		}



		/// <summary>
		/// The cap is exclusive. With a max level of 10 for a context, level 9 returns true and
		/// level 10 returns false. A lookup of 0 returns true for any level.
		/// </summary>
		public bool IsUnderMaxLevelForContext(int iLevel, string strContext)
		{
			// Default value indicates that there is no limit.
			if( m_dct_strContext_to_MaxLevel.TryGetValueOrReturnDefault( strContext ) == 0 )
			{
				return true;
			}
			else
			{
				return iLevel < m_dct_strContext_to_MaxLevel.TryGetValueOrReturnDefault( strContext );
			}

		}

		#endregion // Cached Cost Helpers



		#region Allowance Getters //////////////////////////////////////////////

		/// <summary>
		/// Reads the minimum allowed in an order from the map filled from "Min Allowed In Order
		/// (ctx)" columns.
		/// </summary>
		public int GetMinAllowedInOrder(string strContext)
		{
			return m_dct_strContext_to_MinAllowedInOrder.TryGetValueOrReturnDefault(strContext);
		}

		/// <summary>
		/// Returns the high maximum, not the low one, so this is the upper bound of
		/// GetRandomMaxAllowedInOrder's range.
		/// </summary>
		public int GetMaxAllowedInOrder(string strContext)
		{
			return m_dct_strContext_to_HighMaxAllowedInOrder.TryGetValueOrReturnDefault(strContext);
		}

		/// <summary>
		/// Picks a maximum between the low and high values stored for the context, so repeated
		/// calls can return different limits.
		/// </summary>
		public int GetRandomMaxAllowedInOrder(string strContext)
		{
			return RALREVAN.Util.Math.GetRandomValueInRange
			(m_dct_strContext_to_LowMaxAllowedInOrder.TryGetValueOrReturnDefault(strContext),
			 m_dct_strContext_to_HighMaxAllowedInOrder.TryGetValueOrReturnDefault(strContext));
		}

		#endregion // Allowance Getters



		#region Cost Calculation Helpers ///////////////////////////////////////

		/// <summary>
		/// Uses none of this good's data. The cost depends only on the remaining time and the fixed
		/// "ProductionStructure" key.
		/// </summary>
		public ResourceCollection GetHurryCost(int iTimeRemaining)
		{
			return GameUtility.GetCost_Hurry("ProductionStructure", iTimeRemaining);
		}

		/// <summary>
		/// Stores the reference as given, so later changes to that collection show through
		/// GetComputedAlternateCost.
		/// </summary>
		public void SetComputedAlternateCost(ResourceCollection pComputedAlternateCost)
		{
			m_pComputedAlternateCost = pComputedAlternateCost;
		}
		
		public ResourceCollection GetComputedAlternateCost()
		{
			return m_pComputedAlternateCost;
		}

		#endregion // Cost Calculation Helpers


		#region Misc Utility Helpers ///////////////////////////////////////////

		/// <summary>
		/// Delegates to the pipeline manager with this good's harvest amount context, so goods
		/// sharing a context get the same amounts.
		/// </summary>
		public int GetAmountCreatedForLevel( int iLevel )
		{
			return ProductionPipelineManager.Get.GetAmountOfGoodCreatedForLevel(
				m_strHarvestAmountContext, iLevel );
		}

		#endregion // Misc Utility Helpers

	} // ProductionGoodSpec class






	/// <summary>
	/// Queue configuration for one context: slot counts, expansion costs, whether queued items run
	/// in parallel, and free slots.
	/// </summary>
	public class ProductionQueueSpec
	{
		#region Members ////////////////////////////////////////////////////////

		string m_strContextID
		;
		int m_iStartingQueueSlots
		;
		int m_iMaxQueueSlots
		;
		ResourceCollection m_pFirstExpandCost
		;
		ResourceCollection m_pExpandCostIncrement
		;
		float m_fExpandCostPercentageIncrease
		;
		bool m_bQueueRunsInParallel
		;
		string m_strQueuePositioningContext
		;
		int m_iNumFreeSlots
		;

		#endregion // Members



		#region Constructor ////////////////////////////////////////////////////

		public ProductionQueueSpec(Dictionary <string, string> properties)
		{
			m_strContextID = properties.GetString("Context");
			m_iStartingQueueSlots = properties.GetInt("Starting Queue Slots");
			m_iMaxQueueSlots = properties.GetInt("Max Queue Slots");
			// Both expand-cost columns and the percentage increase use optional getters, while the
			// other columns use the plain getters.
			m_pFirstExpandCost = properties.GetResourceCollection_Optional("First Expand Cost", true);
			m_pExpandCostIncrement = properties.GetResourceCollection_Optional("Expand Cost Increment", true);
			m_fExpandCostPercentageIncrease = properties.GetFloat_Optional("Expand Cost Percentage Increase");
			m_bQueueRunsInParallel = properties.GetBool("Queue Runs In Parallel");
			m_strQueuePositioningContext = properties.GetString("Queue Positioning Context");
			m_iNumFreeSlots = properties.GetInt("Num Free Slots");
		}

		/// <summary>
		/// The parameterless constructor gives a one-slot queue that cannot grow. Every other field
		/// keeps its type default: null strings and collections, 0 free slots, and no parallel
		/// running.
		/// </summary>
		public ProductionQueueSpec()
		{
			// Allocate a fake one.
			m_iStartingQueueSlots = 1;
			m_iMaxQueueSlots = 1;
		}

		#endregion // Constructor



		#region Properties /////////////////////////////////////////////////////

		public string ContextID
		{ get { return m_strContextID; } }
		public int StartingQueueSlots
		{ get { return m_iStartingQueueSlots; } }
		public int MaxQueueSlots
		{ get { return m_iMaxQueueSlots; } }
		public ResourceCollection FirstExpandCost
		{ get { return m_pFirstExpandCost; } }
		public ResourceCollection ExpandCostIncrement
		{ get { return m_pExpandCostIncrement; } }
		public float ExpandCostPercentageIncrease
		{ get { return m_fExpandCostPercentageIncrease; } }
		public bool QueueRunsInParallel
		{ get { return m_bQueueRunsInParallel; } }
		public string QueuePositioningContext
		{ get { return m_strQueuePositioningContext; } }
		public int NumFreeSlots
		{ get { return m_iNumFreeSlots; } }

		#endregion // Properties

	} // ProductionQueueSpec class





	/// <summary>
	/// Holds the context and the collection-tool asset name for a producer with a single slot.
	/// </summary>
	public class ProductionSingleSlotSpec
	{
		#region Members ////////////////////////////////////////////////////////

		string m_strContextID
		;
		string m_strAsset_CollectionTool
		;

		#endregion // Members



		#region Constructor ////////////////////////////////////////////////////

		public ProductionSingleSlotSpec(Dictionary <string, string> properties)
		{
			m_strContextID = properties.GetString("Context");
			m_strAsset_CollectionTool = properties.GetString("Collection Tool Asset");
		}

		/// <summary>
		/// Leaves both strings null.
		/// </summary>
		public ProductionSingleSlotSpec()
		{
		}

		#endregion // Constructor



		#region Properties /////////////////////////////////////////////////////

		public string ContextID
		{ get { return m_strContextID; } }
		public string Asset_CollectionTool
		{ get { return m_strAsset_CollectionTool; } }

		#endregion // Properties

	} // ProductionSingleSlotSpec class



} // RALREVAN.WB namespace
