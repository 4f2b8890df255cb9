/*
 * Groups string constants used as lookup keys for resource presentation. ResourceAssetContext
 * names icon assets, such as the extra-scratch cost icon the take-a-chance menu passes to its
 * purchase button. ResourceDooberContext names the reason a doober is created, such as
 * TakeAChanceReward. Because these are const, their values are compiled into every caller that
 * uses them.
 */
namespace Dalvatia
{
    public class ResourceAssetContext
    {
        public const string Icon_TakeAChance_AdditionalScratcherCost = "Take A Chance Additional Scratcher Cost Icon";
        public const string Icon_PickAChest_AdditionalChestCost = "Pick A Chest Additional Chest Cost Icon";
        public const string Icon_DiceRoll_HurryCost = "Hurry Roll Cost Icon";
        public const string Icon_CumulativeFreeparking_SaveYourStreakCost = "Save Your Streak Cost Icon";

        public const string Icon_DailyReward      = "Free Parking Car Daily Reward Icon";
        public const string Icon_GOReward = "GO Rewards Icon";
        public const string Icon_BoardGame_TileReward = "Board Game Tile Reward";
        public const string Icon_FreeParking_TileReward = "Free Parking Tile Reward Icon";

    }

    /// <summary>
    /// Each value names why a doober was spawned; the take-a-chance menu passes TakeAChanceReward.
    /// </summary>
    public class ResourceDooberContext
    {
        public const string PassingGoReward = "PassingGoReward";
        public const string BoardTileReward = "BoardTileReward";
        public const string Board_TaxDonation = "Board_TaxDonation";
        public const string Board_FreeParkingCollection = "Board_FreeParkingCollection";
        public const string TakeAChanceReward = "TakeAChanceReward";
        public const string PickAChestReward = "PickAChestReward";
        public const string RailroadTileReward = "RailroadTileReward";
        public const string UtilityTileReward = "UtilityTileReward";
    }
}
