/*
 * Supplies fixed sprite depth values for the board-game menus and their floating text. Each menu
 * gets a pair of values, a minimum depth and a higher touch-interceptor depth. The pairs sit in
 * separate, adjacent bands that do not overlap.
 */
namespace Game
{
	public class SpriteDepths_Monopoly : Dalvatia.SpriteDepths
	{
		private static SpriteDepths_Monopoly s_instance;
		/// <summary>
		/// The most recently constructed instance becomes the one returned by Get; the finalizer
		/// clears it again only if it is still that instance.
		/// </summary>
		public SpriteDepths_Monopoly() { s_instance = this; }
		/// <summary>
		/// Returns null until an instance has been constructed, and again after that instance is
		/// finalized.
		/// </summary>
		public static SpriteDepths_Monopoly Get { get { return s_instance; } }
		~SpriteDepths_Monopoly() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

		#region Dalvatia.SpriteDepths overrides
		/// <summary>
		/// This band, 2639 to 2660, begins one above the tax tile band's interceptor at 2638, so it
		/// closes the block of tile menus.
		/// </summary>
		public override int Menu_BoardTileReward_MinDepth				{ get { return 2639; } }
		public override int Menu_BoardTileReward_TouchInterceptor		{ get { return 2660; } }

		/// <summary>
		/// Purchase roll (1625 to 1656), save-your-streak (1657 to 1678) and this purse band (1679
		/// to 1717) follow one another without gaps.
		/// </summary>
		public override int Menu_FreeParkingPurse_MinDepth				{ get { return 1679; } }
		public override int Menu_FreeParkingPurse_TouchInterceptor		{ get { return 1717; } }

		public override int Menu_SaveYourStreak_MinDepth				{ get { return 1657; } }
		public override int Menu_SaveYourStreak_TouchInterceptor		{ get { return 1678; } }

		/// <summary>
		/// Pick-a-chest starts at 3259, one above take-a-chance's interceptor at 3258, so the two
		/// bands touch but never overlap.
		/// </summary>
		public override int Menu_PickAChest_MinDepth					{ get { return 3259; } }
		public override int Menu_PickAChest_TouchInterceptor			{ get { return 3302; } }
		
		public override int Menu_PurchaseRoll_MinDepth					{ get { return 1625; } }
		public override int Menu_PurchaseRoll_TouchInterceptor			{ get { return 1656; } }

		public override int Menu_TakeAChance_MinDepth					{ get { return 3218; } }
		public override int Menu_TakeAChance_TouchInterceptor			{ get { return 3258; } }

		/// <summary>
		/// The six tile menus from here on run back to back from 2452 to 2638, each starting one
		/// above the previous interceptor.
		/// </summary>
		public override int Menu_GOTile_MinDepth						{ get { return 2452; } }
		public override int Menu_GOTile_TouchInterceptor				{ get { return 2483; } }

		public override int Menu_PropertyTile_MinDepth					{ get { return 2484; } }
		public override int Menu_PropertyTile_TouchInterceptor			{ get { return 2511; } }

		public override int Menu_RailroadTile_MinDepth					{ get { return 2512; } }
		public override int Menu_RailroadTile_TouchInterceptor			{ get { return 2544; } }

		public override int Menu_SimpleBoardTile_MinDepth				{ get { return 2545; } }
		public override int Menu_SimpleBoardTile_TouchInterceptor		{ get { return 2577; } }

		public override int Menu_GoToJailTile_MinDepth					{ get { return 2578; } }
		public override int Menu_GoToJailTile_TouchInterceptor			{ get { return 2604; } }

		public override int Menu_SimpleTaxRewardTile_MinDepth			{ get { return 2605; } }
		public override int Menu_SimpleTaxRewardTile_TouchInterceptor	{ get { return 2638; } }

		/// <summary>
		/// Only a minimum depth is given here, at 2448, just under the GO tile band's start of
		/// 2452.
		/// </summary>
		public override int FloatingText_BoardGame_MinDepth				{ get { return 2448; } }
		#endregion // Monopoly.SpriteDepths overrides
	}
}
