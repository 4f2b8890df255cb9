/*
 * String constants grouped into three holder classes: achievement action names, other action names
 * and feature names. The classes have no methods or state; each member is a `const string`, so C#
 * copies the literal into every place that uses it when that code is compiled. A changed value
 * therefore reaches other assemblies only after they are rebuilt. Code that compares or stores
 * these strings sees the value, not the constant's name, and several values here differ from their
 * names.
 */
namespace Game
{
    /// <summary>
    /// Achievement action identifiers. Most values repeat the name after the `Action_` prefix, but
    /// some do not, so search by value when tracing where an action string ends up.
    /// </summary>
    public class AchievementActions 
    { 
        public const string Action_CompleteRentOrders = "CompleteRentOrders";
        public const string Action_CompleteShipOrders = "CompleteShipOrders";
        public const string Action_UpgradeRentStructure = "UpgradeRentStructure";
        public const string Action_PlaneShipmentChain = "PlaneShipmentChain";
        public const string Action_BuildProductionStructures = "BuildProductionStructures";
        public const string Action_BuildHouses = "BuildHouses";
        public const string Action_BuildHotels = "BuildHotels";
        /// <summary>
        /// Singular name, plural value: the string is `RepairShips`.
        /// </summary>
        public const string Action_RepairShip = "RepairShips";
        public const string Action_SpeedConstruction = "SpeedConstruction";
        /// <summary>
        /// The value is `BuildShips`, not anything containing `CollectGood`; renaming the constant
        /// leaves the value unchanged.
        /// </summary>
        public const string Action_CollectGood_Ships = "BuildShips";
        /// <summary>
        /// The value `ImportFurniture` names a different verb than the constant.
        /// </summary>
        public const string Action_CollectGood_Furniture = "ImportFurniture";
        /// <summary>
        /// The value is `CatchSeafood`.
        /// </summary>
        public const string Action_CollectGood_Seafood = "CatchSeafood";
        public const string Action_Rolled = "Rolled";
        public const string Action_BoardGame_PassGo = "PassGo";
        public const string Action_BoardGame_LandOnFreeParking = "LandOnFreeParking";
        /// <summary>
        /// Singular constant name, plural value `LandOnRailroads`.
        /// </summary>
        public const string Action_BoardGame_LandOnRailroad = "LandOnRailroads";
        public const string Action_BoardGame_GoToJail = "GoToJail";
        public const string Action_BoardGame_ClickFreeParkingCar = "ClickFreeParkingCar";
        public const string Action_BoardGame_ClickJailbirdJake = "ClickJailbirdJake";
        public const string Action_Collect_Collectible = "CollectCollectibles";
        /// <summary>
        /// The constant mentions a gift, but the value is `SendCollectibles`.
        /// </summary>
        public const string Action_Social_SendGift = "SendCollectibles";
        public const string Action_Building_CollectRent = "CollectRent";
        public const string Action_Building_PlaceDecorations = "PlaceDecorations";
        /// <summary>
        /// The `CollectGood_` constants for seeds and drywall carry `Produce...` values.
        /// </summary>
        public const string Action_CollectGood_Seeds = "ProduceSeeds";
        public const string Action_CollectGood_Drywall = "ProduceDrywall";
        public const string Action_ProduceGreenhouse = "ProduceGreenhouse";
        public const string Action_Building_CollectRentInTime = "CollectRentInTime";
        public const string Action_Building_CollectGoodsInTime = "CollectGoodsInTime";
        public const string Action_Chance_OpenEnvelope = "OpenChanceEnvelopes";
    }

    /// <summary>
    /// Other action identifiers. `Collect_StarterRewards` uses an underscore, unlike the camel-case
    /// values in the other classes, so match it exactly.
    /// </summary>
    public class MiscActions
    {
        public const string Action_CollectStarterRewards = "Collect_StarterRewards";
        public const string Action_EnterDiceRoll = "EnterDiceRoll";
        public const string Action_EnterWorldEditor = "EnterWorldEditor";
        public const string Action_FacebookConnectTapped = "FacebookConnectTapped";
    }
    
    /// <summary>
    /// Feature identifiers. Each value is spelled exactly like its constant name.
    /// </summary>
    public class Features
    {
        public const string Airport = "Airport";
        public const string MarinaAndShipyard = "MarinaAndShipyard";
        public const string Mailbox = "Mailbox";
        public const string FarmersMarket = "FarmersMarket";
        public const string Museum = "Museum";
        public const string JailbirdJake = "JailbirdJake";
        public const string ConstructionHelp = "ConstructionHelp";
        public const string Parties = "Parties";
        public const string TravelTickets = "TravelTickets";
        public const string NoteGifting = "NoteGifting";
        public const string SocialMenu_RecentHelpers = "SocialMenu_RecentHelpers";
        public const string SocialMenu_Help = "SocialMenu_Help";
        public const string BuildingStorage = "BuildingStorage";
        public const string FacebookLikePost = "FacebookLikePost";
        public const string CountryClub = "CountryClub";
        public const string GolfCourse = "GolfCourse";
        public const string FoodChain = "FoodChain";
        public const string Penny = "Penny";
        public const string Jogger = "Jogger";
        public const string CumulativeFreeParking = "CumulativeFreeParking";
    }
}
