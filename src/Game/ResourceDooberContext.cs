namespace Game
{
    /// <summary>
    /// Context names for resource doobers. Most values repeat their constant names exactly, so a
    /// value found in data can be traced back by name. Exceptions include `HHPD_NUM`, whose name
    /// and value differ.
    /// </summary>
    public class ResourceDooberContext
    {
        public const string CardPackReward = "CardPackReward";
        public const string ChanceReward = "ChanceReward";
        public const string CommunityChestDisabledConsolationReward = "CommunityChestDisabledConsolationReward";
        public const string FreeParkingCarReward = "FreeParkingCarReward";
        public const string JailbirdJakeReward = "JailbirdJakeReward";
        public const string ResourceOrderReward = "ResourceOrderReward";
        /// <summary>
        /// A separate context for bonus order rewards, distinct from the plain order reward value.
        /// </summary>
        public const string ResourceOrderReward_Bonus = "ResourceOrderReward_Bonus";
        public const string IncentivizedAdReward = "IncentivizedAdReward";
        public const string PartyReward = "PartyReward";
        public const string MrMonopolyCoinCollection = "MrMonopolyCoinCollection";
        public const string RailroadOrderCost = "RailroadOrderCost";
        public const string ShipRepairHelpTaskReward = "ShipRepairHelpTaskReward";
        /// <summary>
        /// Unlike the others, the value contains the literal characters `&lt;NUM&gt;`.
        /// </summary>
        public const string HHPD_NUM = "HHPD<NUM>";
        public const string BuildingLevelUp = "BuildingLevelUp";
        /// <summary>
        /// `_Quick` gives a separate context from plain `BuildingLevelUp`, so the two can be
        /// handled differently.
        /// </summary>
        public const string BuildingLevelUp_Quick = "BuildingLevelUp_Quick";
        public const string UtilityProduction = "UtilityProduction";
        public const string HotelOrderReward = "HotelOrderReward";
        public const string TuningChangeReward = "TuningChangeReward";
        public const string PennysParcelsItemCollection = "PennysParcelsItemCollection";
        public const string BuildingUpgradeReward_TutorialPresentSC = "BuildingUpgradeReward_TutorialPresentSC";
    }
}
