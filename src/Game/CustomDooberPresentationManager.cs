/*
 * Builds the flying-coin doober effect for rent collection. It chooses how many coin doobers to
 * show from the amount of "sc" collected and registers the created doobers with EffectLimiter
 * before returning them.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class CustomDooberPresentationManager : RALREVAN.WB.CustomDooberPresentationManager
	{
		private static CustomDooberPresentationManager s_instance;

		public static CustomDooberPresentationManager Get
		{
			get
			{
				return CustomDooberPresentationManager.s_instance;
			}
		}

		public CustomDooberPresentationManager()
		{
			CustomDooberPresentationManager.s_instance = this;
		}

		~CustomDooberPresentationManager()
		{
			if (ReferenceEquals(CustomDooberPresentationManager.s_instance, this)) CustomDooberPresentationManager.s_instance = null;
		}

		public List<RALREVAN.TK2D.ResourceDoober> CreatePresentation_RentCollection(ResourceCollection pResources, Vector2 vPos_Spawn)
		{
			long resourceCount = pResources.GetResourceCount("sc");
			// The doober count comes from mapping the collected amount onto a curve through three
			// tuning pairs of rent amount and coin count. The cast to int drops any fraction, so
			// 7.9 becomes 7.
			int numDoobers = (int)RALREVAN.Util.Math.PositionOnInvertedExponential(resourceCount, JSONData.Get.Tuning_Game.CustomDooberPresentation_RentCollection.RentForMinCoins, JSONData.Get.Tuning_Game.CustomDooberPresentation_RentCollection.MinCoins, JSONData.Get.Tuning_Game.CustomDooberPresentation_RentCollection.RentForMidCoins, JSONData.Get.Tuning_Game.CustomDooberPresentation_RentCollection.MidCoins, JSONData.Get.Tuning_Game.CustomDooberPresentation_RentCollection.RentForMaxCoins, JSONData.Get.Tuning_Game.CustomDooberPresentation_RentCollection.MaxCoins);
			if (EffectLimiter.Get.ShouldLimitFlyingCoinsEffect())
			{
				// When the limiter says flying coins should be limited, a single doober is shown
				// for the same collected amount.
				numDoobers = 1;
			}
			List<RALREVAN.TK2D.ResourceDoober> doobers = this.CreatePresentation_Explode_Float_Seek("sc", resourceCount, numDoobers, "PeriodicBuildingResourceCollection", JSONData.Get.Tuning_WB.CustomDooberPresentation_Explode_Float_Seek_Default, vPos_Spawn);
			EffectLimiter.Get.RegisterDoobers_FlyingCoins(doobers);
			return doobers;
		}
	}
}
