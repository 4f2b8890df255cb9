/*
 * Extends the interactive decoration manager with two steps. Initialize loads one bird skeleton
 * asset for each animation angle listed in the jogger tuning. CheckPersonRestore runs the base
 * check, then walks every registered decoration and creates, attaches and registers a person for
 * each slot the restore left empty.
 */
using Spine.Unity;

using UnityEngine;

using AssetBundles;

using RALREVAN;
using RALREVAN.WB;


using System.Collections.Generic;
using RALREVAN.TK2D;
using RALREVAN.Util;
namespace Game {
	public class InteractiveDecorationStructureManager : RALREVAN.WB.InteractiveDecorationStructureManager {
		private static InteractiveDecorationStructureManager s_instance;

		private SkeletonDataAsset[] m_ary_pAssets;

		public InteractiveDecorationStructureManager() {
			s_instance = this;
		}

		public static InteractiveDecorationStructureManager Get {
			get {
				return s_instance;
			}
		}

		~InteractiveDecorationStructureManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		public override void Initialize() {
			base.Initialize();

			JSON_Tuning_Game.JSON_Interactive_Persons.JSON_Jogger pJogger;
			pJogger = JSONData.Get.Tuning_Game.Interactive_Persons.Jogger;

			m_ary_pAssets = new SkeletonDataAsset[pJogger.BirdAnimationAngles.Length];

			// Each array index matches the same index in BirdAnimationAngles, and the angle's
			// string form goes into the asset name.
			for(int i = 0; i < m_ary_pAssets.Length; ++i) {
				string sAngle = GameUtility.AngleToString(pJogger.BirdAnimationAngles[i]);

				string sAssetName = string.Format("Animal_Bird_Small-M01_001{0}_4x", sAngle);

				SkeletonDataAsset pSkeletonDataAsset;
				pSkeletonDataAsset = AssetBundleManager.LoadAsset("spine", sAssetName) as SkeletonDataAsset;

				// Requesting the skeleton data here builds it during initialization rather than at
				// first use.
				pSkeletonDataAsset.GetSkeletonData(false);

				m_ary_pAssets[i] = pSkeletonDataAsset;
			}
		}
		public override void CheckPersonRestore() {
			base.CheckPersonRestore();

			List<RALREVAN.WB.InteractiveDecorationStructure> pStructureList;
			// The loop walks a copy of the dictionary's values, not the dictionary itself.
			pStructureList = new List<RALREVAN.WB.InteractiveDecorationStructure>(m_dct_iUniqueID_to_pStructure.Values);

			// With InteractiveDecoartions excluded from Restore Persons, any persons part of an
			// interactive decoration that was empty before restore will now not exist. This iterates through
			// and creates any that are missing after Restore.
			for(int i = 0; i < pStructureList.Count; ++i) {
				RALREVAN.WB.InteractiveDecorationStructure pInteractiveDecorationStructure;
				pInteractiveDecorationStructure = pStructureList[i];

				for(int j = 0; j < pInteractiveDecorationStructure.InteractiveDecorationPersons.Length; ++j) {
					RALREVAN.WB.InteractiveDecorationStructure.InteractiveDecorationInfo pInfo;
					pInfo = pInteractiveDecorationStructure.InteractiveDecorationPersons[j];

					// Null slots and slots that already hold a person are skipped, so running this
					// again creates no duplicates.
					if(pInfo == null ||
						pInfo.PersonObject != null) {
						continue;
					}

					WorldObjectPedFlowPointSpec pPedSpawn = null;
					// A ped spawn point inside the decoration's own building is preferred.
					// Otherwise the walkable node closest to the building's grid location is used,
					// and if that node is not a point spec the cast leaves the spawn null.
					if(WalkableAreaManager.Get.TryGetRandomPedSpawnPointInWorldObject(pInteractiveDecorationStructure.BuildingObject, out pPedSpawn) == false) {
						WorldObject_Walkable pClosestPedWorldObject;
						WorldObjectPedFlowNodeSpec pPedFlowNode;
						WalkableAreaManager.Get.TryGetClosestWalkableObjectAndPoint(pInteractiveDecorationStructure.BuildingObject.GridLocation.ToV2(), out pClosestPedWorldObject, out pPedFlowNode);
						pPedSpawn = pPedFlowNode as WorldObjectPedFlowPointSpec;
					}

					// A random person spec is picked from those listed for this decoration's spec
					// ID.
					PersonSpec pPersonSpec = PersonSpecManager.Get.GetPersonSpecsForInteractiveDecoration(pInteractiveDecorationStructure.Spec.UniqueID).GetRandomMember();

					Person pPerson = PersonFactory.Get.CreatePerson(pPersonSpec, pInteractiveDecorationStructure.BuildingObject, pPedSpawn);

					// Attaching with index j ties the person to this exact slot of the decoration.
					pPerson.AttachToInteractiveDecorationStructure(pInteractiveDecorationStructure.UniqueInstanceID, j);

					PersonManager.Get.RegisterPerson(pPerson, (int)(pPersonSpec as PersonSpec_Game).PersonType);

					// Storing the person in the slot marks it as filled for later checks.
					pInfo.PersonObject = pPerson;
				}
			}
		}
	}
}
