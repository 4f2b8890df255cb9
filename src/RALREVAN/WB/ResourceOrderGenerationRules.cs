namespace RALREVAN.WB
{
    /// <summary>
    /// Rule numbers of the order generation table whose values bound the order histories: rule 4
    /// checks orders removed in the world, rule 5 orders created in the world and rule 6 orders
    /// created at one building.
    /// </summary>
    public static class ResourceOrderGenerationRules
    {
        public const int MAX_WORLD_REMOVAL_ORDER_HISTORY = 4;
        public const int MAX_WORLD_CREATION_ORDER_HISTORY = 5;
        public const int MAX_BUILDING_CREATION_ORDER_HISTORY = 6;
    }
}
