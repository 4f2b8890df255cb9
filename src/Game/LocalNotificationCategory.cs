/*
 * Local notification categories, implicitly numbered from NONE at 0 to AirportDeparted at 9.
 */
namespace Game
{
    public enum LocalNotificationCategory
    {
        NONE,
        BuildingCompleted,
        LandmarkRestored,
        RentReady,
        AwayAwhile,
        SourceGoodReady,
        AdvancedSourceGoodReady,
        TrainArrived,
        AirportArrived,
        AirportDeparted,
    }
}
