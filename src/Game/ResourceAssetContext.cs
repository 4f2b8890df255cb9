/*
 * String constants naming render layers and resource asset contexts. The render layers come as
 * blur and never-blur pairs, each in perspective and orthographic forms. The asset contexts are
 * labels for icons on cards, the HUD, events and rewards. Values are compared as plain strings, so
 * two constants with one value cannot be told apart.
 */
namespace Game
{
	public class RenderLayer
	{
		public const string Cinematic_Blur_Persp = "Cinematic_Blur_Persp";
		public const string Cinematic_NeverBlur_Persp = "Cinematic_NeverBlur_Persp";
		public const string Cinematic_Blur_Ortho = "Cinematic_Blur_Ortho";
		public const string Cinematic_NeverBlur_Ortho = "Cinematic_NeverBlur_Ortho";
	}

    public class ResourceAssetContext
    {
        public const string Icon_SmallCard_BuildCost = "Small Card Icon";
        public const string Icon_LargeCard_BuildCost = "Large Card Icon";
		/// <summary>
		/// The visiting and normal HUD wallet constants share the value `HUD Icon`, so a lookup by
		/// value treats them as the same context.
		/// </summary>
		public const string Icon_HUD_Visiting_Wallet = "HUD Icon";
		public const string Icon_HUD_Wallet = "HUD Icon";
		/// <summary>
		/// The value is `Chance Event`, with no `Icon` suffix; the chest constant below has the
		/// same form.
		/// </summary>
		public const string Icon_ChanceEvent_AdditionalEnvelopeCost = "Chance Event";
		public const string Icon_ChestEvent_AdditionalChestCost = "Chest Event";
		public const string Icon_Museum_SetReward = "Museum Set Reward";
		public const string Icon_ChanceReward = "Chance Reward Icon";
		public const string Icon_CommunityChestDisabled_Reward = "Community Chest Disabled Reward";
		public const string Icon_FreeParkingCar_Reward = "Free Parking Car Reward Icon";
		public const string Icon_FreeParkingCar_Locked = "Free Parking Car Locked Icon";
		public const string Icon_JailbirdJake_Reward = "Jailbird Jake Reward Icon";
		public const string Icon_VisiteeBar = "Visitee Bar Icon";
		public const string Icon_HotelOrderReward = "Hotel Order Reward Icon";
		public const string Icon_BuildingStorageCost = "Building Storage Increase Cost";
		public const string Icon_IncentivizedAdsReward = "Incentivized Ads Rewards Icon";
        public const string Icon_TuningChange_Reward = "Tuning Change Reward Icon";
        public const string Icon_PennysParcels_HireCost = "Penny's Parcels Hire Cost Icon";
        public const string Icon_PennysParcels_ChooseSearchItem = "Penny's Parcels Choose Search Item";
    }
}
