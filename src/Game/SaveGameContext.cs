namespace Game
{
    /// <summary>
    /// Save sections, 0..23. Members take consecutive implicit values, so inserting or reordering
    /// one shifts every later value. Add new sections just before COUNT.
    /// </summary>
    public enum SaveGameContext
    {
        SaveUpgradeVersion,
        Resources,
        Time,
        AnalyticData,
        Transactions,
        WorldState,
        WorldObjects_Default,
        QueueableActions,
        Base_TrackedActions,
        Persons,
        Cars,
        ResourceOrders,
        LevelUp,
        PlayerMarket,
        Social,
        Misc,
        Misc_ForeignWorld,
        Game,
        Game_ForeignWorld,
        WorldObjects_Roads,
        WorldObjects_Static,
        WorldObjects_Clearables,
        WorldObjects_Sorted,
        Metrics,
        /// <summary>
        /// 24. One past the last section.
        /// </summary>
        COUNT,
    }
}
