/*
 * Ship restore states, implicitly numbered: Ocean 0, Dock 1, Returning 2.
 */
namespace Game
{
    public enum ShipRestoreState
    {
        Ocean,
        Dock,
        Returning,
    }
}
