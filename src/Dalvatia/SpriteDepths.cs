/*
 * Abstract component that hands out integer sprite depths for the board game's menus. Each menu
 * gets a minimum depth and a separate touch-interceptor depth, and floating board-game text gets
 * one minimum depth. A concrete subclass supplies the values, and constructing it registers that
 * instance as the shared one returned by Get.
 */
using UnityEngine;

namespace Dalvatia
{
	public abstract class SpriteDepths : RALREVAN.GameComponent
	{
		public abstract int	Menu_BoardTileReward_MinDepth				{ get; }
		public abstract int	Menu_BoardTileReward_TouchInterceptor		{ get; }

		public abstract int	Menu_FreeParkingPurse_MinDepth				{ get; }
		public abstract int	Menu_FreeParkingPurse_TouchInterceptor		{ get; }

		public abstract int	Menu_SaveYourStreak_MinDepth				{ get; }
		public abstract int	Menu_SaveYourStreak_TouchInterceptor		{ get; }

		public abstract int	Menu_PickAChest_MinDepth					{ get; }
		public abstract int	Menu_PickAChest_TouchInterceptor			{ get; }

		public abstract int	Menu_PurchaseRoll_MinDepth					{ get; }
		public abstract int	Menu_PurchaseRoll_TouchInterceptor			{ get; }

		public abstract int	Menu_TakeAChance_MinDepth					{ get; }
		public abstract int	Menu_TakeAChance_TouchInterceptor			{ get; }

		public abstract int	Menu_GOTile_MinDepth						{ get; }
		public abstract int	Menu_GOTile_TouchInterceptor				{ get; }

		public abstract int	Menu_PropertyTile_MinDepth					{ get; }
		public abstract int	Menu_PropertyTile_TouchInterceptor			{ get; }

		public abstract int	Menu_RailroadTile_MinDepth					{ get; }
		public abstract int	Menu_RailroadTile_TouchInterceptor			{ get; }

		public abstract int Menu_SimpleBoardTile_MinDepth				{ get; }
		public abstract int Menu_SimpleBoardTile_TouchInterceptor		{ get; }

		public abstract int Menu_GoToJailTile_MinDepth					{ get; }
		public abstract int Menu_GoToJailTile_TouchInterceptor			{ get; }

		public abstract int Menu_SimpleTaxRewardTile_MinDepth			{ get; }
		public abstract int Menu_SimpleTaxRewardTile_TouchInterceptor	{ get; }

		public abstract int FloatingText_BoardGame_MinDepth				{ get; }

		public SpriteDepths()
		{
			// The most recently constructed instance is the one Get returns; Get returns null
			// until some subclass has been constructed.
			s_instance = this;
		}
		~SpriteDepths()
		{
			// Clears the static only if it still points at this object, so finalizing an older
			// instance never unregisters a newer one.
			if (object.ReferenceEquals(s_instance, this))
			{
				s_instance = null;
			}
		}

		private static SpriteDepths s_instance = null;
		public static SpriteDepths Get
		{
			get { return s_instance; }
		}
	}
}
