/*
 * Extends the library resource manager with two game hooks that run after the base bookkeeping.
 * Setting the count of "sc" or "hc" tells the current level's currency metrics that currency may
 * have been earned. Adding a positive amount of a resource that has a collectible spec reports a
 * "CollectCollectibles" action with that amount to the event handler.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;

namespace Game
{
	public class ResourceManager : RALREVAN.WB.ResourceManager
	{
		//------------------------------------------------------------------------------------------------------------
		#region Member Data

		private static ResourceManager s_instance;

		#endregion 

		//------------------------------------------------------------------------------------------------------------
		#region De/Constructors

		public ResourceManager()
			: base()
		{
			s_instance = this;
		}
		
		///--------------------------------------------------------------------------------------------
		~ResourceManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		///--------------------------------------------------------------------------------------------
		public static ResourceManager Get { get { return s_instance; } }
		#endregion

		//------------------------------------------------------------------------------------------------------------
		#region Overloads

		public override void SetResourceCount(string strResourceCode, long iAmount, bool bAlwaysHomeWorld = false)
		{
			// The base update runs first, so the metrics see the new count.
			base.SetResourceCount(strResourceCode, iAmount, bAlwaysHomeWorld);

			// Only SetResourceCount notifies the currency metrics; AddResourceCount does not, even
			// for these codes.
			if (strResourceCode == "sc" || strResourceCode == "hc")
				GameMetricsManager.Get.Metrics.CurrentLevelMetrics.Metrics_Currency.Notify_CurrencyPossiblyEarned();
		}

		public override void AddResourceCount(string strResourceCode, long iAmount, bool bAlwaysHomeWorld = false)
		{
			base.AddResourceCount(strResourceCode, iAmount, bAlwaysHomeWorld);

			// Zero or negative amounts are never reported, and the spec is looked up on every add.
			if (CollectibleSpecManager.Get.GetCollectibleSpec(strResourceCode) != null 
				&& iAmount > 0 )
				EventHandler.Get.Notify_ActionOccurred("CollectCollectibles", iAmount, false, false);
		}
		#endregion

	} //class ResourceManager
} //namespace Game
