/*
 * Turns the results held in a GameMetrics object into one timestamped CSV report for a batch of
 * game simulations. WriteData creates a CSVWriter and then calls a fixed sequence of private
 * section writers. Each section moves the writer's cursor below the previous section, sets its
 * auto-advance mode, and writes a title, header rows and usually one row per level, taking every
 * value as a ready-made string from the metrics. All sections share the one writer and its cursor
 * state, so each picks up where the previous one stopped and resets the cursor at its own start.
 * The per-level rows cover the starting level up to, but not including, the desired level.
 * WriteFile is called once, after the last section.
 */
using System;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;

namespace Game
{
    /// <summary>
    /// Holds the metrics it reports on and the writer it fills. The writer only exists once
    /// WriteData has started, so every Write_ method relies on being called from inside WriteData.
    /// </summary>
    public class SimulationOutput
    {
        /// <summary>
        /// Source of every value and of the level bounds used by all sections. It is set once by
        /// the constructor and only read after that.
        /// </summary>
        private GameMetrics         m_pMetrics      = null;
        /// <summary>
        /// Null until WriteData runs. Each WriteData call replaces it with a new writer for a new
        /// file, so calling a private section method before WriteData would dereference null.
        /// </summary>
        private CSVWriter           m_pCSVWriter    = null;

        /// <summary>
        /// Only stores the reference. Values are read when WriteData runs, so the report reflects
        /// the state of the metrics at that time.
        /// </summary>
        public SimulationOutput( GameMetrics pMetrics )
        {
            m_pMetrics = pMetrics;
        }

        /// <summary>
        /// Writes the whole report. Sections appear in the CSV in the order of these calls, and
        /// many are called more than once with a single setting changed, such as per-level then
        /// cumulative, so related tables sit next to each other. Reordering, adding or removing
        /// calls changes the file layout but needs no change elsewhere, because each section
        /// positions itself relative to the end of the previous one.
        /// </summary>
        public void WriteData()
        {
            // The file name carries the local time down to the second, e.g. a run at 14:05:09
            // gives a name ending in -140509.csv, placed in ../SimulationOutput relative to the
            // working directory. Two runs started within the same second produce the same path.
            m_pCSVWriter = new CSVWriter(string.Format("../SimulationOutput/Sim_{0}.csv", string.Format("{0:yyyy-MM-dd-HHmmss}", DateTime.Now)));

            // General
            Write_GeneralStats();

            // Time
            Write_TimeSummary(GameMetrics.TimeDisplayType.Float);
            // The second pass writes the same time table again with values rendered as formatted
            // strings instead of minutes, and its title reads 'formatted'.
            Write_TimeSummary(GameMetrics.TimeDisplayType.FormattedString);

            // Production goods collected
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumHarvested, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.Standalone);
            // Each pair of calls writes the same statistic twice as separate tables, first per
            // level and then cumulative.
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumHarvested, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.Standalone);

            // Production goods auctioned
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumAuctioned, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.Standalone);
            // Auction amounts use only the CountQuantities counting mode, like the harvest tables
            // above.
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumAuctioned, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.Standalone);

            // House order production goods
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnHouseOrders, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.Standalone);
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnHouseOrders, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.Standalone);
            // The CountAppearances variants, titled 'appearances' instead of 'amounts', are
            // requested only for the two order stat types. That gives four house-order tables here
            // against two each for harvest and auction.
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnHouseOrders, GameMetrics.ProductionGoodCountingType.CountAppearances, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.Standalone);
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnHouseOrders, GameMetrics.ProductionGoodCountingType.CountAppearances, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.Standalone);

            // Railroad order production goods
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnRailroadOrders, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.Standalone);
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnRailroadOrders, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.Standalone);
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnRailroadOrders, GameMetrics.ProductionGoodCountingType.CountAppearances, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.Standalone);
            // Railroad orders follow the same four combinations as house orders, so the standalone
            // block writes twelve tables in total.
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnRailroadOrders, GameMetrics.ProductionGoodCountingType.CountAppearances, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.Standalone);

            // Production goods collected (by production structure)
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumHarvested, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);
            // The same twelve combinations are now repeated with consolidation set to
            // ByProductionStructure, so each of these tables is keyed by production structure ID
            // instead of good ID.
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumHarvested, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);

            // Production goods auctioned (by production structure)
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumAuctioned, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumAuctioned, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);

            // House order production goods (by production structure)
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnHouseOrders, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnHouseOrders, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnHouseOrders, GameMetrics.ProductionGoodCountingType.CountAppearances, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);
            // As in the standalone block, only the order stat types get CountAppearances tables in
            // this consolidated block.
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnHouseOrders, GameMetrics.ProductionGoodCountingType.CountAppearances, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);

            // Railroad order production goods (by production structure)
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnRailroadOrders, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnRailroadOrders, GameMetrics.ProductionGoodCountingType.CountQuantities, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnRailroadOrders, GameMetrics.ProductionGoodCountingType.CountAppearances, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);
            // Last of the twenty-four production-good tables; the order-count tables follow.
            Write_ProductionGoodStats(GameMetrics.ProductionGoodStatType.NumSpentOnRailroadOrders, GameMetrics.ProductionGoodCountingType.CountAppearances, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.ProductionGoodConsolidationType.ByProductionStructure);

            // Number of house orders filled
            Write_NumberOfHouseOrdersFilled();

            // Number of railroad orders filled
            Write_NumberOfRailroadOrdersFilled();

            // Entries by popularity
            // Production structures
            Write_EntriesByPopularity(GameMetrics.PopularityType.ProductionStructures_RequiredByHouseOrders_ByLevel);
            // Only by-level variants are requested for the two order-requirement popularity
            // tables; there is no all-levels summary for them.
            Write_EntriesByPopularity(GameMetrics.PopularityType.ProductionStructures_RequiredByRailroadOrders_ByLevel);
            // Rent structures
            Write_EntriesByPopularity(GameMetrics.PopularityType.RentStructures_Placed_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.RentStructures_FinishedConstruction_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.RentStructures_AvailableForPurchase_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.RentStructures_StillConstructing_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.RentStructures_Summary_ByLevel);
            // The AllLevels variant writes a single 'All Levels' row instead of one row per level,
            // keyed by the desired level.
            Write_EntriesByPopularity(GameMetrics.PopularityType.RentStructures_Summary_AllLevels);
            // Production structures
            Write_EntriesByPopularity(GameMetrics.PopularityType.ProductionStructures_Placed_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.ProductionStructures_FinishedConstruction_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.ProductionStructures_AvailableForPurchase_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.ProductionStructures_StillConstructing_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.ProductionStructures_Summary_ByLevel);
            // Production structures get the same six popularity views as rent structures, in the
            // same order.
            Write_EntriesByPopularity(GameMetrics.PopularityType.ProductionStructures_Summary_AllLevels);
            // Landmarks
            Write_EntriesByPopularity(GameMetrics.PopularityType.Landmarks_StartedRestoration_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.Landmarks_FinishedRestoration_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.Landmarks_AvailableForRestoration_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.Landmarks_StillRestoring_ByLevel);
            Write_EntriesByPopularity(GameMetrics.PopularityType.Landmarks_Summary_ByLevel);
            // Landmarks use restoration states in place of construction states, again ending with
            // a by-level and an all-levels summary.
            Write_EntriesByPopularity(GameMetrics.PopularityType.Landmarks_Summary_AllLevels);
            // Buildings
            Write_EntriesByPopularity(GameMetrics.PopularityType.Buildings_Summary_ByLevel);
            // Building summaries come last among the popularity tables, as one by-level and one
            // all-levels table.
            Write_EntriesByPopularity(GameMetrics.PopularityType.Buildings_Summary_AllLevels);

            // World State
            Write_WorldState();

            // Currency values
            Write_Currency();

            // Storage
            Write_Storage(0);
            // Storage ID 0 produces the depot table and ID 1 the warehouse table. The same method
            // builds both, and the ID selects the title and header text.
            Write_Storage(1);

            // Rare drops
            Write_RareDrops(GameMetrics.DataAccumulationType.PerLevel);
            // Rare drops are written per level and then cumulative, each as its own table.
            Write_RareDrops(GameMetrics.DataAccumulationType.Cumulative);

            // House Order rewards
            Write_HouseOrderRewards();

            // Railroad Order rewards
            Write_RailroadOrderRewards();

            // Currency Breakdown
            Write_CurrencyBreakdown("sc");
            // 'sc' and 'xp' are the only codes Write_CurrencyBreakdown fills with values; any
            // other code would give a table of level labels only.
            Write_CurrencyBreakdown("xp");

            // Called only here, after every section has been written through the same writer.
            m_pCSVWriter.WriteFile();
        }

        /// <summary>
        /// Writes four label/value rows describing the run settings. The ending level shown is the
        /// desired level. The per-level tables below stop one short of it, so their last row is
        /// labelled '(desired-1)-(desired)'.
        /// </summary>
        private void Write_GeneralStats()
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Each WriteRow call puts a label and its value in adjacent cells and then
            // auto-advances one row.
            m_pCSVWriter.WriteRow(new string[] { "Starting Level", m_pMetrics.GetStartingLevel().ToString() });
            m_pCSVWriter.WriteRow(new string[] { "Ending Level", m_pMetrics.GetDesiredLevel().ToString() });
            m_pCSVWriter.WriteRow(new string[] { "Num Simulations", m_pMetrics.GetNumSimulations().ToString() });
            // The last setting row; the next section repositions the cursor itself, so no trailing
            // advance is needed.
            m_pCSVWriter.WriteRow(new string[] { "Attention Span", m_pMetrics.GetAttentionSpan().ToString() });
        }

        /// <summary>
        /// Writes one time table: a title, a row of six category labels, a row of Min/Average/Max
        /// headers repeated six times, then one row per level with eighteen values. The eighteen
        /// values follow the header order: tracking type Total, Screen, Rest; within each,
        /// per-level then cumulative; within each of those, Min, Average, Max.
        /// </summary>
        private void Write_TimeSummary( GameMetrics.TimeDisplayType eTimeDisplayType )
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Title row
            m_pCSVWriter.WriteRow( new string[] { string.Format( "Time summary ({0}):", ((eTimeDisplayType == GameMetrics.TimeDisplayType.Float) ? "minutes" : "formatted") ) } );

            // Category row
            m_pCSVWriter.AdvanceColumn();
            // The stride of three matches the three sample columns under each category, so the six
            // labels land over their own Min/Average/Max groups. For example, 'Total cumulative'
            // sits over value columns four to six.
            m_pCSVWriter.SetAutoAdvanceColumn(3);
            // Category order must stay in step with the order of GetTimeInfo calls in each level
            // row.
            m_pCSVWriter.WriteRow( new string[] { "Total per level", "Total cumulative", "Screen per level", "Screen cumulative", "Rest per level", "Rest cumulative" } );
            
            // Header row
            m_pCSVWriter.AdvanceColumn();
            // Back to single-column steps for the eighteen header cells, six categories times
            // three samples.
            m_pCSVWriter.SetAutoAdvanceColumn(1);
            // Six repetitions, one per category on the row above. Changing the number of
            // categories means changing this count, the category row and the values in each level
            // row together.
            m_pCSVWriter.WriteRepeatedCells( 6, new string[] { "Min", "Average", "Max" } );
            // Returns to the base column on the next row so each level row starts with its label
            // at the left edge.
            m_pCSVWriter.AdvanceRowAndReturnToBaseColumn(-1);

            // Iterate over level range, write every stat
            for( int i = m_pMetrics.GetStartingLevel(); i < m_pMetrics.GetDesiredLevel(); i++ )
            {
                // Advance and auto return
                m_pCSVWriter.WriteCell(string.Format("Level {0}-{1}", i, (i + 1)));

                // Write stat row
                m_pCSVWriter.WriteRow( new string[]
                    { 
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Total, GameMetrics.DataAccumulationType.PerLevel,   GameMetrics.DataSamplingType.Min ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Total, GameMetrics.DataAccumulationType.PerLevel,   GameMetrics.DataSamplingType.Average ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Total, GameMetrics.DataAccumulationType.PerLevel,   GameMetrics.DataSamplingType.Max ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Total, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Min ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Total, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Average ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Total, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Max ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Screen, GameMetrics.DataAccumulationType.PerLevel,   GameMetrics.DataSamplingType.Min ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Screen, GameMetrics.DataAccumulationType.PerLevel,   GameMetrics.DataSamplingType.Average ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Screen, GameMetrics.DataAccumulationType.PerLevel,   GameMetrics.DataSamplingType.Max ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Screen, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Min ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Screen, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Average ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Screen, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Max ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Rest,   GameMetrics.DataAccumulationType.PerLevel,   GameMetrics.DataSamplingType.Min ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Rest,   GameMetrics.DataAccumulationType.PerLevel,   GameMetrics.DataSamplingType.Average ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Rest,   GameMetrics.DataAccumulationType.PerLevel, GameMetrics.DataSamplingType.Max ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Rest,   GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Min ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Rest,   GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Average ),
                        m_pMetrics.GetTimeInfo( i, eTimeDisplayType, GameMetrics.TimeTrackingType.Rest,   GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Max ) 
                    } );
            }
        }

        /// <summary>
        /// Writes one production-good table for one combination of stat, counting, accumulation and
        /// consolidation. It builds the title from the four settings and gathers the goods unlocked
        /// below the desired level. It keeps only those in the 'Goods' category and, when
        /// consolidating, collapses them to their production structures. It then writes, for each
        /// entry, a label plus one averaged value per level, and finally the level labels.
        /// </summary>
        private void Write_ProductionGoodStats( GameMetrics.ProductionGoodStatType eProductionGoodStatType, GameMetrics.ProductionGoodCountingType eProductionGoodCountingType,
            GameMetrics.DataAccumulationType eDataAccumulationType, GameMetrics.ProductionGoodConsolidationType eProductionGoodConsolidationType )
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Title row
            string strProductionGoodsCountType;
            // The title fragment depends on stat and counting type. For example, NumHarvested with
            // CountQuantities gives 'harvest amounts', and NumSpentOnHouseOrders with
            // CountAppearances gives 'house order appearances'.
            if (eProductionGoodStatType == GameMetrics.ProductionGoodStatType.NumSpentOnHouseOrders)
            {
                strProductionGoodsCountType = "house order " + ((eProductionGoodCountingType == GameMetrics.ProductionGoodCountingType.CountQuantities) ? "amounts" : "appearances");
            }
            else if (eProductionGoodStatType == GameMetrics.ProductionGoodStatType.NumSpentOnRailroadOrders)
            {
                strProductionGoodsCountType = "railroad order " + ((eProductionGoodCountingType == GameMetrics.ProductionGoodCountingType.CountQuantities) ? "amounts" : "appearances");
            }
            else if (eProductionGoodStatType == GameMetrics.ProductionGoodStatType.NumHarvested)
            {
                strProductionGoodsCountType = "harvest " + ((eProductionGoodCountingType == GameMetrics.ProductionGoodCountingType.CountQuantities) ? "amounts" : "appearances");
            }
            else if (eProductionGoodStatType == GameMetrics.ProductionGoodStatType.NumAuctioned)
            {
                strProductionGoodsCountType = "auction " + ((eProductionGoodCountingType == GameMetrics.ProductionGoodCountingType.CountQuantities) ? "amounts" : "appearances");
            }
            else
            {
                // Any other stat type leaves the fragment empty, so the title reads 'Average total
                // production good  (per level):' with two spaces.
                strProductionGoodsCountType = string.Empty;
            }

            // Example: NumAuctioned, CountQuantities, Cumulative, ByProductionStructure gives
            // 'Average total production good auction amounts (by production structure)
            // (cumulative):'.
            m_pCSVWriter.WriteRow( new string[] { string.Format( "Average total production good {0}{1} ({2}):", strProductionGoodsCountType, ((eProductionGoodConsolidationType == GameMetrics.ProductionGoodConsolidationType.ByProductionStructure) ? " (by production structure)" : string.Empty), ((eDataAccumulationType == GameMetrics.DataAccumulationType.PerLevel) ? "per level" : "cumulative") ) } );

            // Write rows with column offset
            m_pCSVWriter.AdvanceColumn();
            // Fixing the base column and row at the cell after the title lets the per-entry loop
            // and the level-label pass below return to this same position.
            m_pCSVWriter.SetBaseColumn(-1);
            m_pCSVWriter.SetBaseRow(-1);
            // Auto advance changes from stepping rows to stepping columns, the reverse of the
            // setting made at the start of this method, for the cells written below.
            m_pCSVWriter.SetAutoAdvance(0, 1);

            // Collects good unlocks for levels 1 up to the desired level minus one. It starts at
            // level 1 rather than the starting level, so goods unlocked before the simulated range
            // still get an entry. Goods first unlocked at the desired level are left out.
            List<string> allProductionGoodsThatCanBeUnlocked = new List<string>();
            for (int iLevel = 1; iLevel < m_pMetrics.GetDesiredLevel(); iLevel++)
            {
                List<string> productionGoodsUnlockedAtLevel = ProductionPipelineManager.Get.GetProductionGoodsUnlockedForLevel(iLevel);
                // Levels with no unlock list return null and are skipped, adding nothing.
                if (productionGoodsUnlockedAtLevel != null)
                {
                    allProductionGoodsThatCanBeUnlocked.AddRange(productionGoodsUnlockedAtLevel);
                }
            }

            // Remove materials from the list, we only want goods
            foreach (string productionGoodID in new List<string>(allProductionGoodsThatCanBeUnlocked))
            {
                // The loop enumerates a copy of the list because removing items from the list
                // being enumerated would make the enumerator throw. Each ID is looked up to read
                // its category.
                ProductionGoodSpec productionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(productionGoodID);
                // Exact, case-sensitive comparison: only specs whose Category equals 'Goods' stay
                // in the list.
                if (productionGoodSpec.Category != "Goods")
                {
                    allProductionGoodsThatCanBeUnlocked.Remove(productionGoodID);
                }
            }

            // Remove duplicate production structures if necessary
            if (eProductionGoodConsolidationType == GameMetrics.ProductionGoodConsolidationType.ByProductionStructure)
            {
                // In ByProductionStructure mode, the good IDs are replaced by the IDs of the
                // structures that make them, keeping first-seen order and dropping repeats. For
                // example, goods A, B, C made by structures S1, S1, S2 become S1, S2.
                List<string> pCopyOfAllProductionGoodsThatCanBeUnlocked = new List<string>(allProductionGoodsThatCanBeUnlocked);
                // Cleared after copying so the same list now collects structure IDs. From here on,
                // its entries are good IDs or structure IDs depending on the mode, and the writing
                // loop below must treat them accordingly.
                allProductionGoodsThatCanBeUnlocked.Clear();
                foreach (string productionGoodID in pCopyOfAllProductionGoodsThatCanBeUnlocked)
                {
                    ProductionGoodSpec productionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(productionGoodID);
                    // The Contains check is what keeps each structure to a single entry even when
                    // it makes several goods.
                    if (!allProductionGoodsThatCanBeUnlocked.Contains(productionGoodSpec.ProductionStructureID))
                    {
                        allProductionGoodsThatCanBeUnlocked.Add(productionGoodSpec.ProductionStructureID);
                    }
                }
            }

            // Write stat rows based on the production goods we found
            foreach (string productionGoodID in allProductionGoodsThatCanBeUnlocked)
            {
                // Which spec supplies the label depends on what the list holds. In Standalone mode
                // it is the good's own spec. Otherwise it is the first good spec of the structure,
                // whose LevelRequired then stands for the whole structure.
                ProductionGoodSpec productionGoodSpec = (eProductionGoodConsolidationType == GameMetrics.ProductionGoodConsolidationType.Standalone) ? ProductionPipelineManager.Get.GetProductionGoodSpec(productionGoodID) : ProductionPipelineManager.Get.GetProductionStructureSpec(productionGoodID).GoodSpecs[0];

                // Labels read like 'ID (L3)', built from the entry ID and the LevelRequired of the
                // chosen spec.
                m_pCSVWriter.WriteCell(string.Format("{0} (L{1})", productionGoodID, productionGoodSpec.LevelRequired));
                // One value per level of the simulated range, so each entry gets desired minus
                // starting values; levels 2 to 5, for example, give three values.
                for (int i = m_pMetrics.GetStartingLevel(); i < m_pMetrics.GetDesiredLevel(); i++)
                {
                    // Write stat cells
                    m_pCSVWriter.WriteCell( m_pMetrics.GetAverageStatsForGood( i, productionGoodID, eProductionGoodStatType, eDataAccumulationType, eProductionGoodCountingType, eProductionGoodConsolidationType ) );
                }
                // Resets the cursor to the fixed base row and moves one column on before the next
                // entry, so every entry starts from the same row.
                m_pCSVWriter.ReturnToBaseRow(-1);
                m_pCSVWriter.AdvanceColumn();
            }

            // Write column header labels
            m_pCSVWriter.ReturnToBaseColumn(1);
            m_pCSVWriter.AdvanceRow();
            for (int i = m_pMetrics.GetStartingLevel(); i < m_pMetrics.GetDesiredLevel(); i++)
            {
                // One label per level, matching the number of values written for each entry above.
                m_pCSVWriter.WriteCell(string.Format("Level {0}-{1}", i, (i + 1)));
            }
        }

        /// <summary>
        /// Writes house-order fill counts. There are two categories, per level and cumulative, each
        /// with Min/Average/Max, so each level row has six values in that order.
        /// </summary>
        private void Write_NumberOfHouseOrdersFilled()
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Title row
            m_pCSVWriter.WriteRow(new string[] { "Number of house orders filled:" });

            // Category row
            m_pCSVWriter.AdvanceColumn();
            // A stride of three places each of the two category labels above its three-column
            // group of samples.
            m_pCSVWriter.SetAutoAdvanceColumn(3);
            m_pCSVWriter.WriteRow( new string[] { "Num per level", "Num cumulative" } );

            // Header row
            m_pCSVWriter.AdvanceColumn();
            m_pCSVWriter.SetAutoAdvanceColumn(1);
            // Two repetitions for the two categories. The resulting six header cells must equal
            // the number of values in each level row.
            m_pCSVWriter.WriteRepeatedCells( 2, new string[] { "Min", "Average", "Max" } );
            // Returns to the base column on the next row so the level loop starts its rows at the
            // left edge.
            m_pCSVWriter.AdvanceRowAndReturnToBaseColumn(-1);

            // Iterate over level range, write every stat
            for( int i = m_pMetrics.GetStartingLevel(); i < m_pMetrics.GetDesiredLevel(); i++ )
            {
                // Advance and auto return
                m_pCSVWriter.WriteCell(string.Format("Level {0}-{1}", i, (i + 1)));

                // Write stat row
                m_pCSVWriter.WriteRow( new string[] { 
                    m_pMetrics.GetNumberOfHouseOrdersFilled( i, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.DataSamplingType.Min ),
                    m_pMetrics.GetNumberOfHouseOrdersFilled( i, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.DataSamplingType.Average ),
                    m_pMetrics.GetNumberOfHouseOrdersFilled( i, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.DataSamplingType.Max ),
                    m_pMetrics.GetNumberOfHouseOrdersFilled( i, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Min ),
                    m_pMetrics.GetNumberOfHouseOrdersFilled( i, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Average ),
                    m_pMetrics.GetNumberOfHouseOrdersFilled( i, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Max ) } );
            }
        }

        /// <summary>
        /// Same layout as the house-order table, reading railroad order fill counts instead.
        /// </summary>
        private void Write_NumberOfRailroadOrdersFilled()
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Title row
            m_pCSVWriter.WriteRow(new string[] { "Number of railroad orders filled:" });

            // Category row
            m_pCSVWriter.AdvanceColumn();
            // A stride of three aligns the two category labels with their Min/Average/Max groups,
            // as in the house-order table.
            m_pCSVWriter.SetAutoAdvanceColumn( 3 );
            m_pCSVWriter.WriteRow( new string[] { "Num per level", "Num cumulative" } );

            // Header row
            m_pCSVWriter.AdvanceColumn();
            m_pCSVWriter.SetAutoAdvanceColumn(1);
            // Two groups of three headers for the six values per level row.
            m_pCSVWriter.WriteRepeatedCells(2, new string[] { "Min", "Average", "Max" } );
            m_pCSVWriter.AdvanceRowAndReturnToBaseColumn(-1);

            // Iterate over level range, write every stat
            for( int i = m_pMetrics.GetStartingLevel(); i < m_pMetrics.GetDesiredLevel(); i++ )
            {
                // Advance and auto return
                m_pCSVWriter.WriteCell(string.Format("Level {0}-{1}", i, (i + 1)));

                // Write stat row
                m_pCSVWriter.WriteRow( new string[] { 
                    m_pMetrics.GetNumberOfRailroadOrdersFilled( i, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.DataSamplingType.Min ),
                    m_pMetrics.GetNumberOfRailroadOrdersFilled( i, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.DataSamplingType.Average ),
                    m_pMetrics.GetNumberOfRailroadOrdersFilled( i, GameMetrics.DataAccumulationType.PerLevel, GameMetrics.DataSamplingType.Max ),
                    m_pMetrics.GetNumberOfRailroadOrdersFilled( i, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Min ),
                    m_pMetrics.GetNumberOfRailroadOrdersFilled( i, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Average ),
                    m_pMetrics.GetNumberOfRailroadOrdersFilled( i, GameMetrics.DataAccumulationType.Cumulative, GameMetrics.DataSamplingType.Max ) } );
            }
        }

        /// <summary>
        /// Writes a ranked table for one popularity type. The switch chooses the title, and the
        /// header holds 'Set'/'%' pairs sized to the most entries a row can have. Then one row per
        /// level lists entries with their counts, or a single row for the all-levels types.
        /// </summary>
        private void Write_EntriesByPopularity( GameMetrics.PopularityType ePopularityType )
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Title row
            bool bIsAllLevelStats = false;
            // Types not listed in this switch write no title row, but the header and level rows
            // below are still written.
            switch( ePopularityType )
            {
                // Production structures
                case GameMetrics.PopularityType.ProductionStructures_RequiredByHouseOrders_ByLevel:
                    // Apart from the all-levels cases, the cases differ only in title text; the
                    // data source is always the popularity type passed in.
                    m_pCSVWriter.WriteRow( new string[] { "Production Structure Sets required by all filled House Orders by popularity:" } );
                    break;
                case GameMetrics.PopularityType.ProductionStructures_RequiredByRailroadOrders_ByLevel:
                    m_pCSVWriter.WriteRow( new string[] { "Production Structure Sets required by all filled Railroad Orders by popularity:" } );
                    break;
                // Rent structures
                case GameMetrics.PopularityType.RentStructures_Placed_ByLevel:
                    m_pCSVWriter.WriteRow( new string[] { "Houses and Hotels placed this level (by popularity):" } );
                    break;
                case GameMetrics.PopularityType.RentStructures_FinishedConstruction_ByLevel:
                    m_pCSVWriter.WriteRow( new string[] { "Houses and Hotels that finished construction this level (by popularity):" } );
                    break;
                case GameMetrics.PopularityType.RentStructures_AvailableForPurchase_ByLevel:
                    m_pCSVWriter.WriteRow( new string[] { "Houses and Hotels available for purchase (by popularity):" } );
                    break;
                case GameMetrics.PopularityType.RentStructures_StillConstructing_ByLevel:
                    m_pCSVWriter.WriteRow( new string[] { "Houses and Hotels still constructing at level end (by popularity):" } );
                    break;
                case GameMetrics.PopularityType.RentStructures_Summary_ByLevel:
                    m_pCSVWriter.WriteRow( new string[] { "Houses and Hotels summary (by popularity):" } );
                    break;
                case GameMetrics.PopularityType.RentStructures_Summary_AllLevels:
                    m_pCSVWriter.WriteRow( new string[] { "Houses and Hotels summary (by popularity) (all levels):" } );
                    // The four AllLevels types set this flag, which narrows the level range below
                    // to a single pass.
                    bIsAllLevelStats = true;
                    break; 
                // Production structures
                case GameMetrics.PopularityType.ProductionStructures_Placed_ByLevel:
                    m_pCSVWriter.WriteRow(new string[] { "Production Structures placed this level (by popularity):" });
                    break;
                case GameMetrics.PopularityType.ProductionStructures_FinishedConstruction_ByLevel:
                    m_pCSVWriter.WriteRow(new string[] { "Production Structures that finished construction this level (by popularity):" });
                    break;
                case GameMetrics.PopularityType.ProductionStructures_AvailableForPurchase_ByLevel:
                    m_pCSVWriter.WriteRow(new string[] { "Production Structures available for purchase (by popularity):" });
                    break;
                case GameMetrics.PopularityType.ProductionStructures_StillConstructing_ByLevel:
                    m_pCSVWriter.WriteRow(new string[] { "Production Structures still constructing at level end (by popularity):" });
                    break;
                case GameMetrics.PopularityType.ProductionStructures_Summary_ByLevel:
                    m_pCSVWriter.WriteRow(new string[] { "Production Structures summary (by popularity):" });
                    break;
                case GameMetrics.PopularityType.ProductionStructures_Summary_AllLevels:
                    m_pCSVWriter.WriteRow(new string[] { "Production Structures summary (by popularity) (all levels):" });
                    // Same flag as the rent-structure summary; the production-structure all-levels
                    // table is also a single row.
                    bIsAllLevelStats = true;
                    break; 
                // Landmarks
                case GameMetrics.PopularityType.Landmarks_StartedRestoration_ByLevel:
                    m_pCSVWriter.WriteRow( new string[] { "Landmarks that started restoration this level (by popularity):" } );
                    break;
                case GameMetrics.PopularityType.Landmarks_FinishedRestoration_ByLevel:
                    m_pCSVWriter.WriteRow( new string[] { "Landmarks that finished restoration (by popularity):" } );
                    break;
                case GameMetrics.PopularityType.Landmarks_AvailableForRestoration_ByLevel:
                    m_pCSVWriter.WriteRow( new string[] { "Landmarks available for restoration (by popularity):" } );
                    break;
                case GameMetrics.PopularityType.Landmarks_StillRestoring_ByLevel:
                    m_pCSVWriter.WriteRow( new string[] { "Landmarks still restoring (by popularity):" } );
                    break;
                case GameMetrics.PopularityType.Landmarks_Summary_ByLevel:
                    m_pCSVWriter.WriteRow(new string[] { "Landmarks summary (by popularity):" });
                    break;
                case GameMetrics.PopularityType.Landmarks_Summary_AllLevels:
                    m_pCSVWriter.WriteRow( new string[] { "Landmarks summary (by popularity) (all levels):" } );
                    // Landmarks follow the same single-row rule for their all-levels summary.
                    bIsAllLevelStats = true;
                    break;
                // All buildings
                case GameMetrics.PopularityType.Buildings_Summary_ByLevel:
                    m_pCSVWriter.WriteRow( new string[] { "All buildings summary (by popularity):" } );
                    break;
                case GameMetrics.PopularityType.Buildings_Summary_AllLevels:
                    m_pCSVWriter.WriteRow( new string[] { "All buildings summary (by popularity) (all levels):" } );
                    // The last all-levels case; every AllLevels type in this switch sets the flag.
                    bIsAllLevelStats = true;
                    break;
            }

            // Category row
            m_pCSVWriter.AdvanceColumn();
            // Header width comes from the metrics' maximum entry count. Rows with fewer entries
            // stop short of the last header pairs, and a count of zero writes no header cells.
            int iMaxEntries = m_pMetrics.GetMaxEntriesForPopularityType( ePopularityType );
            // Two header cells per entry, matching the name/count pair that each entry adds to a
            // row.
            m_pCSVWriter.WriteRepeatedCells( iMaxEntries, new string[] { "Set", "%" } );
            m_pCSVWriter.AdvanceRow();
            // Moves back to the base column so each row's label lines up under the title rather
            // than under the headers.
            m_pCSVWriter.ReturnToBaseColumn(-1);

            // By-level types run from the starting level to the desired level minus one,
            // inclusive. All-levels types run once, with the desired level as the key. For
            // example, starting 2 and desired 5 give by-level rows for 2, 3 and 4, and one
            // all-levels row for 5.
            int iLevelMin = (bIsAllLevelStats == false) ? m_pMetrics.GetStartingLevel() : m_pMetrics.GetDesiredLevel();
            // For all-levels types the maximum equals the minimum, so the loop body runs exactly
            // once.
            int iLevelMax = (bIsAllLevelStats == false) ? (m_pMetrics.GetDesiredLevel() - 1) : iLevelMin;
            for( int iLevel = iLevelMin; iLevel <= iLevelMax; iLevel++ )
            {
                // Row cells are collected first and written in one call, so row length varies per
                // level as 1 + 2 × that level's entry count.
                List<string> pRowValues = new List<string>();

                // Write label
                if( bIsAllLevelStats )
                {
                    // The all-levels row carries a fixed label instead of a level range.
                    pRowValues.Add("All Levels");
                }
                else
                {
                    // By-level rows use the same 'Level n-(n+1)' label as every other per-level
                    // table.
                    pRowValues.Add(string.Format("Level {0}-{1}", iLevel, (iLevel + 1)));
                }
                
                // Write values based on the range of existing entries, in descending order
                int iNumEntries = m_pMetrics.GetNumEntriesForPopularityType( ePopularityType, iLevel );
                for( int iEntry = 0; iEntry < iNumEntries; iEntry++ )
                {
                    // Get entry
                    string strCount = string.Empty;
                    // Returns the entry name and passes its count back through strCount, which is
                    // initialised only because it is used as an out argument.
                    string strEntry = m_pMetrics.GetNthMostPopularEntryForPopularityType( ePopularityType, iLevel, iEntry, out strCount );

                    // Add to row values
                    pRowValues.Add( strEntry );
                    // The count goes in the cell after its entry, under the '%' header.
                    pRowValues.Add( strCount );
                }

                // Write full row
                m_pCSVWriter.WriteRowsFromMultilineCells( pRowValues.ToArray() );
            }
        }

        /// <summary>
        /// Writes twelve world-state values per level, each a single number rather than
        /// Min/Average/Max. Placement and availability columns read cumulative values. Clearables
        /// and expansion zones are written both per level and cumulative. The cell order must match
        /// the twelve header labels.
        /// </summary>
        private void Write_WorldState()
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Title row
            m_pCSVWriter.WriteRow(new string[] { "World state:" });

            // Category row
            m_pCSVWriter.AdvanceColumn();

            // Header row
            m_pCSVWriter.WriteRow( new string[] { 
                "Houses placed (cumulative)", "Houses available",
                "Hotels placed (cumulative)", "Hotels available",
                "Production Structures placed (cumulative)", "Production Structures available",
                "Landmark restores started (cumulative)", "Landmarks available",
                "Clearables removed (per level)", "Clearables removed (cumulative)",
                "Expansion Zones unlocked (per level)", "Expansion Zones unlocked (cumulative)" } );

            // Iterate over level range, write every stat
            for( int i = m_pMetrics.GetStartingLevel(); i < m_pMetrics.GetDesiredLevel(); i++ )
            {
                // Advance and auto return
                m_pCSVWriter.WriteCell(string.Format("Level {0}-{1}", i, (i + 1)));

                // Write stat row
                // 
                // Use average in lieu of max/min since world state is consistent
                // across every simulation, world state is based on the depiction 
                // of the whole world at a given level, not individual atomic actions
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.HousesPlaced, GameMetrics.DataAccumulationType.Cumulative ) );
                // Every 'available' stat is requested with Cumulative accumulation, like the
                // placed counts next to it.
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.HousesAvailable, GameMetrics.DataAccumulationType.Cumulative ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.HotelsPlaced, GameMetrics.DataAccumulationType.Cumulative ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.HotelsAvailable, GameMetrics.DataAccumulationType.Cumulative ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.ProductionStructuresPlaced, GameMetrics.DataAccumulationType.Cumulative ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.ProductionStructuresAvailable, GameMetrics.DataAccumulationType.Cumulative ) );
                // LandmarksRestoringOrRestored fills the 'Landmark restores started (cumulative)'
                // column.
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.LandmarksRestoringOrRestored, GameMetrics.DataAccumulationType.Cumulative ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.LandmarksAvailable, GameMetrics.DataAccumulationType.Cumulative ) );
                // Clearables and expansion zones take two cells each, per level then cumulative,
                // as their headers list.
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.ClearablesRemoved, GameMetrics.DataAccumulationType.PerLevel ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.ClearablesRemoved, GameMetrics.DataAccumulationType.Cumulative ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.ExpansionZonesUnlocked, GameMetrics.DataAccumulationType.PerLevel ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetWorldStateStat( i, GameMetrics.WorldStateStatType.ExpansionZonesUnlocked, GameMetrics.DataAccumulationType.Cumulative ) );
                
                // Continue on the next row of the csv
                m_pCSVWriter.AdvanceRow();
                // Returning to the base column puts the next level label at the left edge of the
                // table.
                m_pCSVWriter.ReturnToBaseColumn(-1);
            }
        }

        /// <summary>
        /// Writes SC then HC currency samples per level: start, low, average, high and end. That is
        /// ten cells per row, in header order.
        /// </summary>
        private void Write_Currency()
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Title row
            m_pCSVWriter.WriteRow(new string[] { "Currency:" });

            // Category row
            m_pCSVWriter.AdvanceColumn();

            // Header row
            m_pCSVWriter.WriteRow( new string[] { 
                "SC Level Start", "SC Low", "SC Average", "SC High", "SC Level End",
                "HC Level Start", "HC Low", "HC Average", "HC High", "HC Level End" } );

            // Iterate over level range, write every stat
            for( int i = m_pMetrics.GetStartingLevel(); i < m_pMetrics.GetDesiredLevel(); i++ )
            {
                // Advance and auto return
                m_pCSVWriter.WriteCell(string.Format("Level {0}-{1}", i, (i + 1)));

                // Write stat row
                m_pCSVWriter.WriteCell( m_pMetrics.GetCurrencyStat( i, "sc", GameMetrics.DataSamplingType.LevelStart ) );
                // Min and Max sampling fill the 'Low' and 'High' columns.
                m_pCSVWriter.WriteCell( m_pMetrics.GetCurrencyStat( i, "sc", GameMetrics.DataSamplingType.Min ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetCurrencyStat( i, "sc", GameMetrics.DataSamplingType.Average ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetCurrencyStat( i, "sc", GameMetrics.DataSamplingType.Max ) );
                // LevelEnd closes the five SC cells; the HC cells follow on the same row.
                m_pCSVWriter.WriteCell( m_pMetrics.GetCurrencyStat( i, "sc", GameMetrics.DataSamplingType.LevelEnd ) );

                // The HC block repeats the same five samplings with the 'hc' code.
                m_pCSVWriter.WriteCell( m_pMetrics.GetCurrencyStat( i, "hc", GameMetrics.DataSamplingType.LevelStart ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetCurrencyStat( i, "hc", GameMetrics.DataSamplingType.Min ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetCurrencyStat( i, "hc", GameMetrics.DataSamplingType.Average ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetCurrencyStat( i, "hc", GameMetrics.DataSamplingType.Max ) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetCurrencyStat( i, "hc", GameMetrics.DataSamplingType.LevelEnd ) );
                
                // Continue on the next row of the csv
                m_pCSVWriter.AdvanceRow();
                // Resets to the base column for the next level row.
                m_pCSVWriter.ReturnToBaseColumn(-1);
            }
        }

        /// <summary>
        /// Writes a depot table for ID 0 or a warehouse table for any other ID. Runs in one batch
        /// can reach different capacities, so each level gets one row per distinct capacity, with
        /// its prevalence and Min/Average/Max.
        /// </summary>
        private void Write_Storage( int iStorageID )
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);
            
            // Title row
            if( iStorageID == 0 )
            {
                m_pCSVWriter.WriteRow(new string[] { "Depot storage:" });
            }
            else
            {
                // Any non-zero ID gets this title, but only ID 1 gets a header row below.
                m_pCSVWriter.WriteRow(new string[] { "Warehouse storage:" });
            }

            // Category row
            m_pCSVWriter.AdvanceColumn();

            // Header row
            if( iStorageID == 0 )
            {
                m_pCSVWriter.WriteRow( new string[] { 
                    "Depot Capacity", "Depot Capacity Prevalence", "Depot Low", "Depot Average", "Depot High" } );
            }
            else if( iStorageID == 1 )
            {
                m_pCSVWriter.WriteRow( new string[] { 
                    "Warehouse Capacity", "Warehouse Capacity Prevalence", "Warehouse Low", "Warehouse Average", "Warehouse High" } );
            }

            // Iterate over level range, write every stat
            for( int iLevel = m_pMetrics.GetStartingLevel(); iLevel < m_pMetrics.GetDesiredLevel(); iLevel++)
            {
                // Every capacity value may be different for a set of simulations
                List<int> storageCapacities = m_pMetrics.GetDistinctStorageCapacities( iLevel, iStorageID );
                // An empty capacity list writes no rows for that level, including its label.
                int numStorageCapacities = storageCapacities.Count;
                for( int i = 0; i < numStorageCapacities; i++)
                {
                    // Use base column + level for first column, then no return for subsequent rows with different storage amounts
                    int iStorageCapacity = storageCapacities[i];
                    // Only the first capacity row carries the level label. For example, capacities
                    // 50 and 75 at level 4 give rows starting 'Level 4-5',50 and then '',75.
                    m_pCSVWriter.WriteCell( ((i == 0) ? string.Format("Level {0}-{1}", iLevel, (iLevel + 1)) : string.Empty) );
                    m_pCSVWriter.WriteCell( iStorageCapacity.ToString() );
                    // Prevalence and the three samples are all asked for this specific capacity,
                    // so they describe only the runs that reached it.
                    m_pCSVWriter.WriteCell( m_pMetrics.GetStorageCapacityPrevalence( iLevel, iStorageID, iStorageCapacity ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetStorageStat( iLevel, iStorageID, iStorageCapacity, GameMetrics.DataSamplingType.Min ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetStorageStat( iLevel, iStorageID, iStorageCapacity, GameMetrics.DataSamplingType.Average ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetStorageStat( iLevel, iStorageID, iStorageCapacity, GameMetrics.DataSamplingType.Max ) );
                    
                    // Continue on the next row of the csv
                    m_pCSVWriter.AdvanceRow();
                    // Each capacity ends its own row, so a level with three capacities takes three
                    // rows.
                    m_pCSVWriter.ReturnToBaseColumn(-1);
                }
            }
        }

        /// <summary>
        /// Writes nineteen rare-drop columns per level. Each column sums one resource code over
        /// harvest and rent-collection rewards only. The accumulation mode selects per-level or
        /// cumulative sums and the title.
        /// </summary>
        private void Write_RareDrops( GameMetrics.DataAccumulationType eDataAccumulationType )
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Title row
            if( eDataAccumulationType == GameMetrics.DataAccumulationType.PerLevel )
            {
                m_pCSVWriter.WriteRow(new string[] { "Rare drops (per level):" });
            }
            else
            {
                m_pCSVWriter.WriteRow(new string[] { "Rare drops (cumulative):" });
            }

            // Category row
            m_pCSVWriter.AdvanceColumn();

            // Header row
            m_pCSVWriter.WriteRow( new string[] { 
                "Depot Upgrade", "Warehouse Upgrade", "Map Expansion", "Clearable Tools",
                "HC", "TopHat", "GoldPocketWatch", "Cane", "Monocle", "Mustache", "Bowtie",
                "Stock", "Bond", "Contract", 
                "ClearableTool01", "ClearableTool02", "ClearableTool03", "ClearableTool04", "ClearableTool05" } );

            // Iterate over level range, write every stat
            for( int i = m_pMetrics.GetStartingLevel(); i < m_pMetrics.GetDesiredLevel(); i++ )
            {
                // Advance and auto return
                m_pCSVWriter.WriteCell(string.Format("Level {0}-{1}", i, (i + 1)));

                // Write stat row
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "DepotUpgrade", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})  );
                // Each cell builds its own two-element reward-type array, so only drops from
                // GoodHarvest and RentCollection are counted.
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "WarehouseUpgrade", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})  );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "MapExpansion", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})  );
                // 'ClearableTool' fills the 'Clearable Tools' column, separately from the five
                // numbered tool codes written at the end of the row.
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "ClearableTool", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})  );
                // Here 'hc' is counted as a drop from these two reward types, not as the balance
                // sampled in Write_Currency.
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "hc", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})  );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "TopHat", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})  );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "GoldPocketWatch", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})  );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "Cane", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})          );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "Monocle", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})       );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "Mustache", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})      );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "Bowtie", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})        );
                // Stock, Bond and Contract occupy the three columns after the seven item codes, as
                // the header lists them.
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "Stock", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})         );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "Bond", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})           );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "Contract", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2]{GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection})        );
                // The five numbered tool codes fill the last five columns, giving nineteen cells
                // to match the nineteen headers.
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "ClearableTool01", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection}) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "ClearableTool02", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection}) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "ClearableTool03", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection}) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "ClearableTool04", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection}) );
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount(i, "ClearableTool05", GameMetrics.DataSamplingType.Sum, eDataAccumulationType, new GameMetrics.RewardType[2] {GameMetrics.RewardType.GoodHarvest, GameMetrics.RewardType.RentCollection}) );

                // Continue on the next row of the csv
                m_pCSVWriter.AdvanceRow();
                // Resets to the base column for the next level row.
                m_pCSVWriter.ReturnToBaseColumn(-1);
            }
        }

        /// <summary>
        /// Writes the average SC and XP reward per level, counting only house-order fills and using
        /// per-level accumulation.
        /// </summary>
        private void Write_HouseOrderRewards()
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Title row
            m_pCSVWriter.WriteRow( new string[] { "House Order Rewards:" } );

            // Category row
            m_pCSVWriter.AdvanceColumn();

            // Header row
            m_pCSVWriter.WriteRow( new string[] { "Average SC Reward", "Average XP Reward" } );

            // Iterate over level range, write every stat
            for (int i = m_pMetrics.GetStartingLevel(); i < m_pMetrics.GetDesiredLevel(); i++)
            {
                // Advance and auto return
                m_pCSVWriter.WriteCell(string.Format("Level {0}-{1}", i, (i + 1)));

                // Write stat row
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, "sc", GameMetrics.DataSamplingType.Average, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.HouseOrderFill } ) );
                // XP uses the same sampling and reward filter as the SC cell before it.
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, "xp", GameMetrics.DataSamplingType.Average, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.HouseOrderFill } ) );
                
                // Continue on the next row of the csv
                m_pCSVWriter.AdvanceRow();
                m_pCSVWriter.ReturnToBaseColumn(-1);
            }
        }

        /// <summary>
        /// Same layout as the house-order rewards table, with RailroadOrderFill as the only reward
        /// type.
        /// </summary>
        private void Write_RailroadOrderRewards()
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Title row
            m_pCSVWriter.WriteRow( new string[] { "Railroad Order Rewards:" } );

            // Category row
            m_pCSVWriter.AdvanceColumn();

            // Header row
            m_pCSVWriter.WriteRow( new string[] { "Average SC Reward", "Average XP Reward" } );

            // Iterate over level range, write every stat
            for (int i = m_pMetrics.GetStartingLevel(); i < m_pMetrics.GetDesiredLevel(); i++)
            {
                // Advance and auto return
                m_pCSVWriter.WriteCell(string.Format("Level {0}-{1}", i, (i + 1)));

                // Write stat row
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, "sc", GameMetrics.DataSamplingType.Average, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.RailroadOrderFill } ) );
                // XP is averaged over railroad-order fills only, like the SC cell.
                m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, "xp", GameMetrics.DataSamplingType.Average, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.RailroadOrderFill } ) );
                
                // Continue on the next row of the csv
                m_pCSVWriter.AdvanceRow();
                m_pCSVWriter.ReturnToBaseColumn(-1);
            }
        }

        /// <summary>
        /// Writes per-level sums of one resource split by reward source: five columns for 'sc' and
        /// nine for 'xp'. Any other code writes no title or header, and its rows hold only the
        /// level labels.
        /// </summary>
        private void Write_CurrencyBreakdown( string strResourceCode )
        {
            // Advance three rows
            m_pCSVWriter.AdvanceRowsAndReturnToBaseColumn(2, 1);

            // Auto advance one row after every write action
            m_pCSVWriter.SetAutoAdvance(1, 0);

            // Title row
            if( strResourceCode == "sc" )
            {
                // Titles are chosen by exact string comparison on the resource code.
                m_pCSVWriter.WriteRow( new string[] { "SC Breakdown:" } );
            }
            else if( strResourceCode == "xp" )
            {
                m_pCSVWriter.WriteRow( new string[] { "XP Breakdown:" } );
            }

            // Category row
            m_pCSVWriter.AdvanceColumn();

            // Header row
            if( strResourceCode == "sc" )
            {
                // The SC header order must match the five cells written for 'sc' below.
                m_pCSVWriter.WriteRow( new string[] { "House Orders", "Railroad Orders", "Airport Orders", "Rent Collection", "Level Up" } );
            }
            else if( strResourceCode == "xp" )
            {
                // The XP header order must match the nine cells below. For example, 'Goods
                // Harvesting' is GoodHarvest and 'Unlock Map Expansion' is ExpansionZoneUnlock.
                m_pCSVWriter.WriteRow( new string[] { "House Orders", "Railroad Orders", "Airport Orders", "Goods Harvesting", "Construction", "Restoration", "Clear Clearable", "Unlock Map Expansion", "Achievements" } );
            }

            // Iterate over level range, write every stat
            for (int i = m_pMetrics.GetStartingLevel(); i < m_pMetrics.GetDesiredLevel(); i++)
            {
                // Advance and auto return
                m_pCSVWriter.WriteCell(string.Format("Level {0}-{1}", i, (i + 1)));

                // Write stat row
                if( strResourceCode == "sc" )
                {
                    // Each cell sums one reward type for this level, so a column adds up one
                    // source of income.
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.HouseOrderFill } ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.RailroadOrderFill } ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.AirportOrderFill } ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.RentCollection } ) );
                    // LevelUp appears only in the SC breakdown.
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.LevelUp } ) );
                }
                else if( strResourceCode == "xp" )
                {
                    // The XP branch shares its first three reward types with SC, then adds six
                    // XP-only sources.
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.HouseOrderFill } ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.RailroadOrderFill } ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.AirportOrderFill } ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.GoodHarvest } ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.Construction } ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.Restoration } ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.ClearClearable } ) );
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.ExpansionZoneUnlock } ) );
                    // Achievement fills the last of the nine XP columns.
                    m_pCSVWriter.WriteCell( m_pMetrics.GetResourceCollectedCount( i, strResourceCode, GameMetrics.DataSamplingType.Sum, GameMetrics.DataAccumulationType.PerLevel, new GameMetrics.RewardType[1] { GameMetrics.RewardType.Achievement } ) );
                }
                
                // Continue on the next row of the csv
                m_pCSVWriter.AdvanceRow();
                // Resets to the base column for the next level row.
                m_pCSVWriter.ReturnToBaseColumn(-1);
            }
        }
    }
}
