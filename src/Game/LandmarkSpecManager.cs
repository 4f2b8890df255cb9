/*
 * Extends the base landmark spec manager with a shared instance and feature gating. After the base
 * loads the specs, every landmark that passes IsLandmarkAvailable is registered as a level-up
 * reward, as a resource and as two icon assets. Availability is decided by landmark ID, and any ID
 * not listed there falls back to the base rule.
 */
using System.Collections.Generic;

using RALREVAN.WB;
using RALREVAN;


namespace Game 
{

    public class LandmarkSpecManager : RALREVAN.WB.LandmarkSpecManager
    {
        /// <summary>
        /// Each construction replaces the shared instance. The finalizer clears it only when it
        /// still points at the dying object, so a newer instance is not lost when an older one is
        /// collected.
        /// </summary>
        private static LandmarkSpecManager s_instance = null;
        public LandmarkSpecManager()
        {
            s_instance = this;
        }


        ~LandmarkSpecManager()
        {
            if (object.ReferenceEquals(s_instance, this))
            {
                s_instance = null;
            }
        }


        public static LandmarkSpecManager Get { get { return s_instance; } }


#region Initialization


        public override void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Landmarks)
        {
            base.Initialize(dct_lst_Landmarks);


			foreach (RALREVAN.WB.LandmarkSpec pSpec in LandmarkSpecs.Values) 
			{
				if (IsLandmarkAvailable(pSpec.LandmarkID))
				{
					// One unit of the landmark's own ID, granted under "xp" at the level the spec
					// unlocks at.
					RALREVAN.ResourceCollection pResources = new RALREVAN.ResourceCollection(pSpec.LandmarkID, 1);
					LevelRewardsManager.Get.RegisterRewardForLevel(pSpec.LevelUnlocked, "xp", pResources);

					// Registered under category "Landmark" with the card doober priority from game
					// tuning.
					ResourceSpecManager.Get.RegisterResource(pSpec.LandmarkID, null, null, -1, -1, -1, -1, -1, null, "Landmark", 
					                                         JSONData.Get.Tuning_Game.DooberCreationPriority.CardPriority, -1, null);

					ResourceSpecManager.Get.RegisterAsset(pSpec.LevelIcon, pSpec.LandmarkID, "Level Up Reward Icon", false);
					// The same LevelIcon is registered for two asset roles, level-up reward and
					// doober.
					ResourceSpecManager.Get.RegisterAsset(pSpec.LevelIcon, pSpec.LandmarkID, "Doober Icon", false);
				}
			}
        }


        protected override bool IsLandmarkAvailable(string strLandmarkID)
        {
			// Marina and Shipyard share the single "MarinaAndShipyard" flag, so both turn on or
			// off together.
			if (strLandmarkID == "Airport")
			{
				return FeaturesManager.Get.IsFeatureEnabled("Airport");
			}
			else if (strLandmarkID == "Marina" ||
					strLandmarkID == "Shipyard")
			{
				return FeaturesManager.Get.IsFeatureEnabled("MarinaAndShipyard");
			}
			else if (strLandmarkID == "Mailbox")
			{
				return FeaturesManager.Get.IsFeatureEnabled("Mailbox");
			}
			else if (strLandmarkID == "FarmersMarket")
			{
				return FeaturesManager.Get.IsFeatureEnabled("FarmersMarket");
			}	
			else if (strLandmarkID == "Museum")
			{
				return FeaturesManager.Get.IsFeatureEnabled("Museum");
			}
			else
			{
				return base.IsLandmarkAvailable(strLandmarkID);
			}
        }


#endregion


    }

}
