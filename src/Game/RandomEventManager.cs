/*
 * Extends the library random event manager so that collecting a good at a building whose
 * production structure is "Marina" can present a community chest. Whether a chest appears for that
 * good is decided by GameUtility, which also gives its rating. The chest starts at the building's
 * screen position and runs as a coroutine on the engine, tracked through TrackCoroutine.
 */
using UnityEngine;

using RALREVAN;

namespace Game
{
	public class RandomEventManager : RALREVAN.WB.RandomEventManager
	{
		//------------------------------------------------------------------------------------------------------------
		#region Member Data

		private static RandomEventManager s_instance;

		#endregion

		//------------------------------------------------------------------------------------------------------------
		#region De/Constructors

		public RandomEventManager() : base()
		{
			s_instance = this;
		}

		///--------------------------------------------------------------------------------------------
		~RandomEventManager()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}
		}

		///--------------------------------------------------------------------------------------------
		public static RandomEventManager Get { get { return s_instance; } }
		
		#endregion
		
		//------------------------------------------------------------------------------------------------------------
		#region Methods

		public override void Notify_GoodCollected(RALREVAN.WB.ProductionGoodSpec pGoodSpec, RALREVAN.WB.BuildingObject pBuildingObject)
		{
			// Base handling runs first for every building, marina or not.
			base.Notify_GoodCollected(pGoodSpec, pBuildingObject);
			
			// The match on the structure name is exact, and short-circuiting means the spawn check
			// runs only for marina buildings.
			if (pBuildingObject.Spec.ProductionStructure == "Marina" && GameUtility.ShouldSpawnCommunityChestFromMarina(pGoodSpec))
			{
				int nChestRating = GameUtility.GetCommunityChestRating();

				// The grid location is converted to a screen position so the chest appears over
				// the marina, with its size taken from tuning.
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(CommunityChestPresentation.Get.PresentCommunityChest(nChestRating, WorldView.Get.GetScreenPositionFromGridLocation(pBuildingObject.GridLocation.ToV2()), JSONData.Get.ScreenPositions_Game.ChestEvent.Size_Chest_FromRandomEvent.V2), string.Empty));
			}
		}
		#endregion
	} //class RandomEventManager
} //namespace Game
