namespace RALREVAN.WB
{
    /// <summary>
    /// Named types to refer to inside of the game.
    /// </summary>
    public class FloatingTextID
    {
        /// <summary>
        /// Lookups use the string value, not the constant name.
        /// </summary>
        public const string InventoryFull = "InventoryFull"; // The player has completed their inventory capacity
    }
}
