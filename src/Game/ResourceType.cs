/*
 * Static class holding four airline ticket resource names; each constant's value matches its own
 * name.
 */
namespace Game
{
    public static class ResourceType
    {
        public const string AirlineTicket1 = "AirlineTicket1";

        public const string AirlineTicket2 = "AirlineTicket2";

        public const string AirlineTicket3 = "AirlineTicket3";

        public const string AirlineTicket4 = "AirlineTicket4";
    }
}
