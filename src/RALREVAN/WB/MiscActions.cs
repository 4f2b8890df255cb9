/*
 * Holds action-name templates and plain action names as string constants inside generated-code
 * markers.
 */
namespace RALREVAN.WB
{
    public class MiscActions
    {
// MISC_ACTIONS_GENERATED_BEGIN
        public const string Action_CompleteProduction = "ProductionComplete_<STRUCTURE>_<INSTANCE>_<RESOURCE>";
        /// <summary>
        /// The angle-bracket tokens are placeholders in the text; the _General forms drop
        /// &lt;INSTANCE&gt; and keep &lt;STRUCTURE&gt; and &lt;RESOURCE&gt;.
        /// </summary>
        public const string Action_CompleteProduction_General = "ProductionComplete_<STRUCTURE>_<RESOURCE>";
        public const string Action_QueueProduction = "ProductionQueue_<STRUCTURE>_<INSTANCE>_<RESOURCE>";
        public const string Action_QueueProduction_General = "ProductionQueue_<STRUCTURE>_<RESOURCE>";
        /// <summary>
        /// From here on the names carry no placeholders.
        /// </summary>
        public const string Action_ClearedClearable = "ClearedClearable";
        public const string WorldEditor_PlacedRoads = "WorldEditor_PlacedRoads";
        public const string WorldEditor_ErasedRoad = "WorldEditor_ErasedRoad";
        public const string OpenedPlayerMarketCreateSaleMenu = "OpenedPlayerMarketCreateSaleMenu";
        public const string OpenedPlayerMarketListingsMenu = "OpenedPlayerMarketListingsMenu";
// MISC_ACTIONS_GENERATED_END
    }
}
