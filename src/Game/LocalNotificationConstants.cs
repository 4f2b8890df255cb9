/*
 * Notification name strings are compile-time constants on a struct with no instance fields, so
 * each is read through the type name and its text is copied into the code that uses it.
 */
namespace Game
{
    public struct LocalNotificationConstants
    {
        public const string Airport_Arrived = "Airport_Arrived";

        public const string Airport_Departed = "Airport_Departed";

        public const string Ship_Ready = "Ship_Ready";

        public const string Ship_Return = "Ship_Return";

        public const string Source_GoodReady = "<NAME>";

        /// <summary>
        /// BuildingComplete has the same text as LandmarkRestored, so the two cannot be told apart
        /// by their strings alone.
        /// </summary>
        public const string BuildingComplete = "<NAME>_<ID>";

        public const string Rent_Ready = "Rent_Ready";

        public const string AwayAwhile = "AwayAwhile_<ID>";

        public const string Debug_Delayed = "Debug_Delayed";

        public const string Debug_Immediate = "Debug_Immediate";

        public const string Debug_Badge = "Debug_Badge";

        public const string VideoAd = "VideoAd";

        public const string PartyEnded = "PartyEnded";

        public const string Train_Arrived = "Train_<ID>";

        public const string LandmarkRestored = "<NAME>_<ID>";

        /// <summary>
        /// Localized_Plural is the only value here that starts with an underscore.
        /// </summary>
        public const string Localized_Plural = "_PLURAL";
    }
}
