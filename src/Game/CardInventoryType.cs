/*
 * Inventory kinds; NONE is -1, so Rent starts at 0 and COUNT is 3.
 */
namespace Game
{
    public enum CardInventoryType
    {
        NONE = -1,
        Rent,
        Production,
        Decorations,
        COUNT,
    }
}
