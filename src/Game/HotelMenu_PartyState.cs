/*
 * Hotel menu party states, with NONE at 0 and COUNT at 7.
 */
namespace Game
{
    public enum HotelMenu_PartyState
    {
        NONE,
        CanHost,
        CannotHost,
        Hosting,
        Joined,
        Joinable,
        Full,
        COUNT,
    }
}
