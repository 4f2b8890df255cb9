/*
 * Coroutine-driven handler for what happens once the player's piece stops on a board tile.
 * Handle_TileReward takes the reward cached on BoardGamePresentation or computes one with
 * GetTileReward and caches it back. It then opens the menu matching the current tile and yields a
 * frame at a time until that menu stops showing. Tiles for which GetTileReward yields null take
 * separate branches for chance, community chest, free parking and the two taxes.
 */
using RALREVAN;
using RALREVAN.TK2D;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dalvatia
{
	public class TileRewardManager : GameComponent
	{
		public TileRewardManager()
		{
			s_instance = this;
		}
		~TileRewardManager()
		{
			// Clears the static only if it still refers to this instance, so a newer manager stays
			// registered.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		private static TileRewardManager s_instance = null;
		public static TileRewardManager Get
		{
			get { return s_instance; }
		}

		/// <summary>
		/// Runs as a coroutine, so a caller that yields on it resumes only after the chosen menu
		/// has closed. bAutoCollect reaches only the generic reward menu, and
		/// bPassingGoButDidNotLandOn only picks which GO presentation state is set.
		/// </summary>
		public IEnumerator Handle_TileReward( bool bSentToJail, bool bAutoCollect, bool bPassingGoButDidNotLandOn )
		{
			ResourceCollection pReward = null;
			// The cached reward is used only in this state; in any other state it is replaced by a
			// freshly computed one.
			if( BoardGamePresentation.Get.GetState() == BoardGamePresentation.State.FinishedMovingAndHaveNotGrantedTileRewardsYet )
			{
				pReward = BoardGamePresentation.Get.GetCurrentTileReward();
			}
			// A zeroed reward counts as missing and is recomputed; the result, even null, is
			// written back so later reads of the current tile reward agree.
			if( (pReward == null) || ( pReward.IsZeroed() ) )
			{
				pReward = GetTileReward( bSentToJail );
				BoardGamePresentation.Get.SetCurrentTileReward( pReward );
			}

			if( pReward != null )
			{
				// Each specialised menu needs its config block; when it is null the branch is
				// skipped, and a property or GO reward falls through to the generic
				// Menu_BoardTileReward.
				if( BoardManager.Get.IsOnPropertyTile() && (JSONData.Get.Menus.PropertyTile != null) )
				{
					string strID = JSONData.Get.BoardGame.BoardTiles[BoardManager.Get.GetCurrentBoardTileIndex()];
					BoardGamePresentation.Get.Notify_TierRewardsFullyProcessed();
					Menu_PropertyTile.Get.Create( pReward, strID );
					// The do-while yields at least one frame before testing Showing, so even a
					// menu that closes at once delays the caller by a frame.
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_PropertyTile.Get.Showing );
				}
				else if( BoardManager.Get.IsOnGo() && (JSONData.Get.Menus.GOTile != null) )
				{
					if( bPassingGoButDidNotLandOn )
					{
						BoardGamePresentation.Get.SetState( BoardGamePresentation.State.ShowingGORewardsWhilePassing );
					}
					else
					{
						BoardGamePresentation.Get.SetState( BoardGamePresentation.State.ShowingGORewardsWhileLandedOn );
					}
					Menu_GOTile.Get.Create( pReward );
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_GOTile.Get.Showing );
				}
				else if( BoardManager.Get.IsOnRailroadTile() && (JSONData.Get.Menus.RailroadTile != null) )
				{
					Menu_RailroadTile.Get.Create( pReward );
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_RailroadTile.Get.Showing );
				}
				else if( BoardManager.Get.IsOnElectricCompany() && (JSONData.Get.Menus.SimpleBoardTile != null) )
				{
					Menu_SimpleBoardTile.Get.Create( Menu_SimpleBoardTile.SimpleBoardType.Electric, pReward );
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_SimpleBoardTile.Get.Showing );
				}
				else if( BoardManager.Get.IsOnWaterWorks() && (JSONData.Get.Menus.SimpleBoardTile != null) )
				{
					Menu_SimpleBoardTile.Get.Create( Menu_SimpleBoardTile.SimpleBoardType.Water, pReward );
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_SimpleBoardTile.Get.Showing );
				}
				else if( BoardManager.Get.IsOnJustVisiting() && (JSONData.Get.Menus.SimpleBoardTile != null) )
				{
					Menu_SimpleBoardTile.Get.Create( Menu_SimpleBoardTile.SimpleBoardType.JustVisiting, pReward );
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_SimpleBoardTile.Get.Showing );
				}
				else
				{
					// Reached by any reward whose tile has no specialised menu here, including a
					// reward chosen through bSentToJail when none of the tile checks above match.
					BoardGamePresentation.Get.Notify_TierRewardsFullyProcessed();
					Menu_BoardTileReward.Get.Create( pReward, bAutoCollect );
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_BoardTileReward.Get.Showing );
				}
			}
			else if( BoardManager.Get.IsOnChanceTile() )
			{
				// With no reward, the tile type alone decides the interaction; these menus are
				// created without a reward argument.
				Menu_TakeAChance.Get.Create();
				do
				{
					yield return CoroutineCaches.NextFrame;
				}
				while( Menu_TakeAChance.Get.Showing );
			}
			else if( BoardManager.Get.IsOnCommunityChestTile() )
			{
				Menu_PickAChest.Get.Create();
				do
				{
					yield return CoroutineCaches.NextFrame;
				}
				while( Menu_PickAChest.Get.Showing );
			}
			else if( BoardManager.Get.IsOnFreeParking() )
			{
				if( JSONData.Get.Menus.SimpleTaxRewardTile != null )
				{
					BoardGamePresentation.Get.SetState( BoardGamePresentation.State.ShowingFreeParking );
					Menu_SimpleTaxRewardTile.Get.Create( Menu_SimpleTaxRewardTile.TaxRewardType.FreeParking, null );
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_SimpleTaxRewardTile.Get.Showing );
				}
				else
				{
					// Without the tax-tile config nothing is created; the loop just waits while
					// Menu_FreeParkingPurse reports Showing, still yielding at least one frame.
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_FreeParkingPurse.Get.Showing );
				}
			}
			else if( BoardManager.Get.IsOnLuxuryTax() )
			{
				ResourceCollection pAmountToAddToFreeParking = EconomyManager.Get.GetResourceCollection( "DiceRoll_FreeParkingDonation_LuxuryTax" );
				if( JSONData.Get.Menus.SimpleTaxRewardTile != null )
				{
					Menu_SimpleTaxRewardTile.Get.Create( Menu_SimpleTaxRewardTile.TaxRewardType.LuxuryTax, pAmountToAddToFreeParking );
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_SimpleTaxRewardTile.Get.Showing );
				}
				else
				{
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_FreeParkingPurse.Get.Showing );
				}
			}
			else if( BoardManager.Get.IsOnIncomeTax() )
			{
				ResourceCollection pAmountToAddToFreeParking = EconomyManager.Get.GetResourceCollection( "DiceRoll_FreeParkingDonation_IncomeTax" );
				if( JSONData.Get.Menus.SimpleTaxRewardTile != null )
				{
					Menu_SimpleTaxRewardTile.Get.Create( Menu_SimpleTaxRewardTile.TaxRewardType.IncomeTax, pAmountToAddToFreeParking );
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_SimpleTaxRewardTile.Get.Showing );
				}
				else
				{
					do
					{
						yield return CoroutineCaches.NextFrame;
					}
					while( Menu_FreeParkingPurse.Get.Showing );
				}
			}
			else
			{
				// Any other tile with no reward just pauses two seconds before the coroutine ends.
				yield return new WaitForSeconds( 2f );
			}
		}

		/// <summary>
		/// The first match wins: property, railroad, the jail flag, just visiting, electric, water
		/// works, then GO, so a property or railroad reward takes precedence over bSentToJail. For
		/// a property with 2 houses and 0 hotels, the lookup gets TILEID set to the tile's ID,
		/// NUM_HOUSES 2 and NUM_HOTELS 0. Every other tile returns null.
		/// </summary>
		private ResourceCollection GetTileReward( bool bSentToJail )
		{
			if( BoardManager.Get.IsOnPropertyTile() )
			{
				BoardManager.PropertyTileInfo pInfo = BoardManager.Get.GetPropertyTileInfo( BoardManager.Get.GetCurrentBoardTileIndex() );
				Dictionary<string,object> pSubstitutions = new Dictionary<string,object>();
				pSubstitutions.Add( "TILEID", JSONData.Get.BoardGame.BoardTiles[BoardManager.Get.GetCurrentBoardTileIndex()] );
				pSubstitutions.Add( "NUM_HOUSES", pInfo.NumHouses );
				pSubstitutions.Add( "NUM_HOTELS", pInfo.NumHotels );
				return EconomyManager.Get.GetResourceCollection( "DiceRoll_PropertyTileReward", pSubstitutions );
			}
			else if( BoardManager.Get.IsOnRailroadTile() )
			{
				return EconomyManager.Get.GetResourceCollection( "DiceRoll_RailroadReward" );
			}
			else if( bSentToJail )
			{
				return EconomyManager.Get.GetResourceCollection( "DiceRoll_GoingToJailReward" );
			}
			else if( BoardManager.Get.IsOnJustVisiting() )
			{
				return EconomyManager.Get.GetResourceCollection( "DiceRoll_JustVisiting" );
			}
			else if( BoardManager.Get.IsOnElectricCompany() )
			{
				return EconomyManager.Get.GetResourceCollection( "DiceRoll_ElectricCompany" );
			}
			else if( BoardManager.Get.IsOnWaterWorks() )
			{
				return EconomyManager.Get.GetResourceCollection( "DiceRoll_WaterWorks" );
			}
			else if( BoardManager.Get.IsOnGo() )
			{
				return EconomyManager.Get.GetResourceCollection( "DiceRoll_PassingGoReward" );
			}

			return null;
		}
	}
}
