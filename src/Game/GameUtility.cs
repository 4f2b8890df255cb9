/*
 * Game-level static helpers built on `RALREVAN.WB.GameUtility`. The helpers map each board
 * property to its colour set, return fixed tuning numbers, and build per-level colour keys. They
 * also reposition a speech bubble so it stays on screen, and list inventory resources for Penny's
 * Parcels in order of how few the player holds. None of the helpers keeps state between calls. The
 * positioning and resource helpers read from singletons (`WorldView`, `WorldInput`,
 * `ResourceSpecManager`, `ProductionPipelineManager`, `ResourceManager`), which must exist when
 * they are called.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;
using Util = RALREVAN.Util;

//**********************************************************************
//**********************************************************************
namespace Game
{
	/// <summary>
	/// Shares its simple name with the base class it extends, so within `Game` the name
	/// `GameUtility` resolves to this class, and inherited static members are reachable through it.
	/// </summary>
	public class GameUtility : RALREVAN.WB.GameUtility
	{
		//**********************************************************************
		//**********************************************************************
		public static PropertySetID GetPropertySetIDFromPropertyID ( PropertyID ePropertyID )
		{
			// Groups each property into its set, for example `Prop_LtTp_2` gives `Prop_LtTp`. The
			// `BmRt` and `RtBm` sets have two members, the other lettered sets three, utilities
			// two and railroads four.
			switch ( ePropertyID )
			{
				case PropertyID.NONE: return PropertySetID.NONE;

				case PropertyID.Prop_BmRt_1:
				case PropertyID.Prop_BmRt_2: return PropertySetID.Prop_BmRt;

				case PropertyID.Prop_BmLt_1:
				case PropertyID.Prop_BmLt_2:
				case PropertyID.Prop_BmLt_3: return PropertySetID.Prop_BmLt;

				case PropertyID.Prop_LtBm_1:
				case PropertyID.Prop_LtBm_2:
				case PropertyID.Prop_LtBm_3: return PropertySetID.Prop_LtBm;

				case PropertyID.Prop_LtTp_1:
				case PropertyID.Prop_LtTp_2:
				case PropertyID.Prop_LtTp_3: return PropertySetID.Prop_LtTp;

				case PropertyID.Prop_TpLt_1:
				case PropertyID.Prop_TpLt_2:
				case PropertyID.Prop_TpLt_3: return PropertySetID.Prop_TpLt;

				case PropertyID.Prop_TpRt_1:
				case PropertyID.Prop_TpRt_2:
				case PropertyID.Prop_TpRt_3: return PropertySetID.Prop_TpRt;

				case PropertyID.Prop_RtTp_1:
				case PropertyID.Prop_RtTp_2:
				case PropertyID.Prop_RtTp_3: return PropertySetID.Prop_RtTp;

				case PropertyID.Prop_RtBm_1:
				case PropertyID.Prop_RtBm_2: return PropertySetID.Prop_RtBm;

				case PropertyID.Electric:
				case PropertyID.Water: return PropertySetID.Utilities;

				case PropertyID.RR_1:
				case PropertyID.RR_2:
				case PropertyID.RR_3:
				case PropertyID.RR_4: return PropertySetID.RR;
			}

			// Any `PropertyID` not listed in a case above also falls through to `NONE`.
			return PropertySetID.NONE;
		}

        //**********************************************************************
        //**********************************************************************
        public static int GetTimeThresholdToReturnToDock ( )
        {
            // A fixed number with no inputs; changing it changes every caller at once.
            return 30;
        }

        //**********************************************************************
        //**********************************************************************
        public static float GetShipSpeed ( )
        {
            // A constant speed; no ship or good data affects it.
            return 5f;
        }

        //**********************************************************************
        //**********************************************************************
        public static int GetCommunityChestRating ( ) 
        {
            // Always 0, whatever the game state.
            return 0;
        }

        //**********************************************************************
        //**********************************************************************
        public static bool ShouldSpawnCommunityChestFromMarina ( ProductionGoodSpec pGoodSpec )
        {
            // The probability passed to `Chance` is the constant 0f, so the outcome does not vary
            // with the good spec.
            return RALREVAN.Util.Math.Chance ( 0f );
        }

		//**********************************************************************
		//**********************************************************************
		public static int GetMaxArtLevel ( BuildingObject_Game pObject )
		{
			// Every building gets 12, whatever object is passed.
			return 12;
		}

		//**********************************************************************
		//**********************************************************************
		public static Color32 GetColorForLevel ( string strContext, int iLevel )
		{
			// Cycles levels through palette slots 1 to 8: level 1 gives 1, level 8 gives 8, level
			// 9 gives 1 again and level 11 gives 3. Because C# `%` keeps the sign of the left
			// operand, level 0 gives 0 and level -1 gives -1.
			int iPaletteIndex = ( ( iLevel - 1 ) % 8 ) + 1;
			StringBuilder strKeyBuilder = Util.Text.GetSharedStringBuilder();
			// For context `Rent` and level 11 this builds `Rent_03`. The literal `_0` assumes a
			// single-digit slot, which holds for levels 1 and up.
			strKeyBuilder.Append ( strContext ).Append ( "_0" ).Append ( iPaletteIndex.ToString() );

			// The finished key text is converted to the colour by the `ColorizeKey` extension.
			return strKeyBuilder.ToString().ColorizeKey();
		}

        //**********************************************************************
        //**********************************************************************
        public static Vector2 GetSpeechBubbleCenteringLocation ( Vector2 vDesiredGridLocation, Rect rBoundingBox )
        {
            Vector2 v2FullScreenSize = RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2;
            Rect rFullScreen = new Rect ( 0f, 0f, v2FullScreenSize.x, v2FullScreenSize.y );

            // Where the requested grid point currently appears on screen.
            Vector2 v2DesiredPosition = WorldView.Get.GetScreenPositionFromGridLocation ( vDesiredGridLocation );
            Vector2 v2CenterScreenPosition = ( RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2 / 2f );
            // The offset that would bring that point to the screen centre.
            Vector2 v2MoveFromCenterDelta = v2CenterScreenPosition - v2DesiredPosition;

            // Shifting the bubble's box by the same offset gives where the box would sit once the
            // point is centred.
            rBoundingBox.x += v2MoveFromCenterDelta.x;
            rBoundingBox.y += v2MoveFromCenterDelta.y;

            Vector2 v2BoxCorrection;
            // On failure, `IsWithinBounds` reports through the out value how far the box sticks
            // out of the full-screen rectangle.
            if ( !rBoundingBox.IsWithinBounds ( rFullScreen, out v2BoxCorrection ) )
            {
                // Moving the screen point by the correction pulls the centred view far enough that
                // the whole box fits.
                v2DesiredPosition -= v2BoxCorrection;
                // Cancels any swipe throw in progress, so a throw cannot move the view after this
                // correction.
                WorldInput.Get.SwipeThrowHandler.CancelThrow ( );
                // The adjusted screen point is turned back into a fractional grid location.
                return WorldView.Get.GetPreciseGridLocationFromScreenPosition ( v2DesiredPosition );
            }

            // The box already fits when centred on the requested point, so that point is kept
            // unchanged.
            return vDesiredGridLocation;
        }

		//**********************************************************************
		//**********************************************************************
		public static List<string> GetResourcesForPennysParcels ( int iInventoryID )
		{
			List<string> resources = new List<string> ( );

			for ( int i = 0; i < ResourceSpecManager.Get.GetNumResourceSpecs ( ); ++i )
			{
				ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec ( i );

				// Only specs in the requested inventory whose `MarketID` is not -1 are considered.
				if ( pResourceSpec.InventoryID == iInventoryID && pResourceSpec.MarketID != -1 )
				{
					ProductionGoodSpec pSpec = ProductionPipelineManager.Get.GetProductionGoodSpec ( pResourceSpec.UniqueResourceCode );
					// A resource with no production good spec is included; one with a spec is
					// included only if its category is exactly `Goods` or `Recyclables`
					// (case-sensitive).
					if ( pSpec == null || pSpec.Category == "Goods" || pSpec.Category == "Recyclables" )
					{
						resources.Add ( pResourceSpec.UniqueResourceCode );
					}
				}
			}

			// Sorts ascending by the player's current count, so the scarcest resources come first.
			// Counts are fetched again on every comparison, and `List.Sort` is not stable, so
			// resources with equal counts may come out in any order.
			resources.Sort ( delegate ( string x, string y )
			{
				return ResourceManager.Get.GetResourceCount ( x, false ).CompareTo ( ResourceManager.Get.GetResourceCount ( y, false ) );
			} );

			return resources;
		}
	}
}
