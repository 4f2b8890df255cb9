using System.Collections.Generic;
using UnityEngine;
using RALREVAN;

namespace Game {
	/// <summary>
	/// View for one delivery train: one TrainPart per part listed in the train's presentation
	/// config, all under one root object, plus a bounce helper on that root.
	/// </summary>
	public class RailroadTrainView : View {
		/// <summary>
		/// This is used when a train is returning.
		/// </summary>
		private const float m_fLocalReturningDepth = -1;

		/// <summary>
		/// Shared by every train view and created by the first one. Destroy never clears it, so
		/// later trains keep reusing the same parent.
		/// </summary>
		private static GameObject s_pGameObjectTrainRoot = null;

		private GameObject m_pTK2DRoot;
		private Dictionary<string, TrainPart> m_strID_to_pTrainPart;
		private RailroadTrain m_pTrain;
		private Vector2 m_vCurrentPos;
		private RALREVAN.WB2D.AnimatedViewHelper m_pMainAnimatedViewHelper;
		private VFXManager.DelayedParticleSystem m_pReturningVFX;

		/// <param name="pTrain"></param>
		public RailroadTrainView(RailroadTrain pTrain) {
			// collect important information from our input params
			m_strID_to_pTrainPart = new Dictionary<string, TrainPart>();
			m_pTrain = pTrain;
			RailroadTrainSpec pTrainSpec = pTrain.TrainSpec;

			// create a root object
			if (s_pGameObjectTrainRoot == null) {
				s_pGameObjectTrainRoot = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject("Railroad Trains", WorldView.Get.RootObject);
			}
			// The object name joins the train ID and its localized name, so it shows up readably
			// in the scene hierarchy. Nothing looks it up by this name.
			m_pTK2DRoot = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject(pTrainSpec.TrainID + " = " + pTrainSpec.TextKey_Name.LocalizeKey(), s_pGameObjectTrainRoot);

			// create the parts
			foreach(KeyValuePair<string, JSON_RailroadTrains.JSON_TrainPresentation.JSON_TrainPart> pKeyValuePair in JSONData.Get.RailroadTrains_Game.Presentations[pTrainSpec.PresentationID].TrainParts) {
				// Keys come from the config dictionary. Add throws on a duplicate key, but a
				// dictionary source cannot hold one.
				TrainPart pTrainPart = new TrainPart(pKeyValuePair.Key, pKeyValuePair.Value, m_pTK2DRoot);
				m_strID_to_pTrainPart.Add(pKeyValuePair.Key, pTrainPart);
			}

			// default values
			CurrentPosition = Vector2.zero;

			// member variables
			m_pMainAnimatedViewHelper = new RALREVAN.WB2D.AnimatedViewHelper(m_pTK2DRoot.transform, true);
			// Only CreateReturningVFX sets this. DestroyReturningVFX expects null when there is
			// nothing to stop.
			m_pReturningVFX = null;
		}

		public GameObject GameObject {
			get {
				return m_pTK2DRoot;
			}
		}

		public Vector2 CurrentPosition {
			get {
				return m_vCurrentPos;
			}
			private set {
				m_vCurrentPos = value;
			}
		}

		/// <summary>
		/// This is called to release all internal resources. After this call the object can no longer be used
		/// because it's in an unknown internal state.
		/// </summary>
		public override void Destroy() {
			// remove all events pointed to this object
			StopAllTrackedCoroutines();

			// destroy any disposable members
			RALREVANEngine.SafeDestroyAndClear<string, TrainPart>(m_strID_to_pTrainPart);
			// The parts are destroyed before the root so that each part's own child root is
			// released while its parent still exists.
			RALREVANEngine.SafeDestroy(ref m_pTK2DRoot);

			// super
			base.Destroy();
		}

		public void Hide() {
			m_pTK2DRoot.Hide();
		}

		public void Show() {
			m_pTK2DRoot.Show();
		}

		/// <summary>
		/// This is the only public way to move the train. It changes the position and then
		/// recomputes the depth of every part, so position and depth cannot drift apart.
		/// </summary>
		public void SetGridLocation(Vector2 vGridLocation) {
			// remember
			m_vCurrentPos = vGridLocation;

			// rather than deal with the local hierarchy, we store the screen position of our root object
			m_pTK2DRoot.transform.SetPositionXY(WorldView.Get.GetWorldPositionFromGridLocation(vGridLocation));

			// update our global depth
			UpdateSortingDepth();
		}

		/// <summary>
		/// The doobers start at CurrentPosition, which is a grid position. That is why the
		/// transaction uses the Grid position type. Bounce runs as each resource arrives, and the
		/// train's Notify_BeginDeparture runs once the whole transaction ends.
		/// </summary>
		public void Perform_DooberCollection(ResourceCollection pDoobersToCollect) {
			RALREVAN.TK2D.DooberTransactionManager.DooberTransactionCreationSpec pDooberTransactionCreationSpec = new RALREVAN.TK2D.DooberTransactionManager.DooberTransactionCreationSpec(pDoobersToCollect,
																																					CurrentPosition,
																																					JSONData.Get.Menus_WB.Context_Building_Upgrade.Delay_BetweenResourceDoobers,
																																					"Upgrade Doober End",
																																					"Upgrade Doober Shadow",
																																					"RailroadOrderCost",
																																					RALREVAN.TK2D.DooberTransaction.DooberPositionType.Grid
																																				   );

			// present an appropriate animation after delivery, and then go back to returning
			RALREVAN.TK2D.DooberTransactionManager.Get.CreateDooberTransaction(pDooberTransactionCreationSpec,
																	  Bounce,
																	  null,
																	  m_pTrain.Notify_BeginDeparture,
																	  null
																	 );
		}

		public void Update(float fDeltaTime) {
			m_pMainAnimatedViewHelper.Update(fDeltaTime);
		}

		public void PlayDisappearVFX() {
			VFXManager.RALREVANParticleSystem pParticleSystem = VFXManager.Get.CreateVFX(m_pTrain.TrainSpec.DisappearVFX, m_pTK2DRoot.transform, new Vector2(0, 0));
			VFXManager.Get.RegisterVFX(pParticleSystem);
		}

		public void CreateReturningVFX() {
			// The VFX sits at a fixed local depth of -1 under the train root, so it sorts relative
			// to the train.
			m_pReturningVFX = VFXManager.Get.CreateDelayedVFX(m_pTrain.TrainSpec.ReturningVFX, m_pTK2DRoot.transform, new Vector2(0, 0), m_fLocalReturningDepth);
			// CreateDelayedVFX can return null, for example when no returning VFX is configured.
			// Only a created effect is registered, and DestroyReturningVFX skips null.
			if (m_pReturningVFX != null) {
				VFXManager.Get.RegisterVFX(m_pReturningVFX);
			}
		}

		public void DestroyReturningVFX() {
			if (m_pReturningVFX != null) {
				// The reference is cleared after the stop, so a second call does nothing.
				m_pReturningVFX.ForceStop();
				m_pReturningVFX = null;
			}
		}

		public void RunIdlePresentation() {
			StartPresentation(JSONData.Get.RailroadTrains_Game.Presentations[m_pTrain.TrainSpec.PresentationID].IdleState);
		}

		public void RunFulfillOrderPresentation() {
			StartPresentation(JSONData.Get.RailroadTrains_Game.Presentations[m_pTrain.TrainSpec.PresentationID].FulfillOrderState);
		}

		public void RunLeavePresentation() {
			StartPresentation(JSONData.Get.RailroadTrains_Game.Presentations[m_pTrain.TrainSpec.PresentationID].LeaveState);
		}

		public void RunReturnPresentation() {
			StartPresentation(JSONData.Get.RailroadTrains_Game.Presentations[m_pTrain.TrainSpec.PresentationID].ReturnState);
		}

		public void RunStoppingPresentation() {
			StartPresentation(JSONData.Get.RailroadTrains_Game.Presentations[m_pTrain.TrainSpec.PresentationID].StoppingState);
		}

		public void RunIdleReturnedPresentation() {
			StartPresentation(JSONData.Get.RailroadTrains_Game.Presentations[m_pTrain.TrainSpec.PresentationID].IdleReturnedState);
		}

		public void RunCollectionPresentation() {
			StartPresentation(JSONData.Get.RailroadTrains_Game.Presentations[m_pTrain.TrainSpec.PresentationID].CollectionState);
		}

		/// <returns>True, if the view has completed its internal presentation.</returns>
		public bool IsCurrentPresentationFinished() {
			// Every part must report finished. With no parts this returns true straight away.
			foreach (KeyValuePair<string, TrainPart> pKeyValuePair in m_strID_to_pTrainPart) {
				if (!pKeyValuePair.Value.IsCurrentPresentationFinished()) {
					return false;
				}
			}

			return true;
		}

		/// <param name="iResourceIndex">Index of the resource being added into the stock pile.</param>
		/// <param name="pParams">This function takes no params.</param>
		private void Bounce(int iResourceIndex, params object[] pParams) {
			// Each arriving resource restarts the same bounce, so many doobers produce many
			// bounces.
			m_pMainAnimatedViewHelper.RunAnimation(JSONData.Get.RailroadTrains_Game.BounceAnimationConfig);
		}

		/// <summary>
		/// Update the depth for all sub-parts.
		/// </summary>
		private void UpdateSortingDepth() {
			foreach (KeyValuePair<string, TrainPart> pKeyValuePair in m_strID_to_pTrainPart) {
				pKeyValuePair.Value.UpdateSortingDepth(m_vCurrentPos, m_pTrain);
			}
		}

		/// <param name="pPresentation">Presentation to run.</param>
		private void StartPresentation(JSON_RailroadTrains.JSON_TrainPresentation.JSON_StatePresentation pPresentation) {
			foreach (KeyValuePair<string, TrainPart> pKeyValuePair in m_strID_to_pTrainPart) {
				pKeyValuePair.Value.StartPresentation(pPresentation);
			}
		}

		/// <summary>
		/// One Spine skeleton that plays a queue of animations in order. Each animation's
		/// completion callback starts the next one.
		/// </summary>
		public class TrainAsset : IDestroyable {
			private RALREVAN.Spine.RALREVANSkeleton2D m_pSkeleton2D;
			private List<JSON_RailroadTrains.JSON_TrainPresentation.JSON_StatePresentation.JSON_Animation> m_lst_pAnimations = new List<JSON_RailroadTrains.JSON_TrainPresentation.JSON_StatePresentation.JSON_Animation>();
			private int m_iAnimationIndex;
			private bool m_bFinishedCurrentPresentation;

			/// <param name="strAsset">Spine asset.</param>
			/// <param name="fDepth">Local depth (micro).</param>
			/// <param name="pParentTransform">The grid object we should attach to.</param>
			public TrainAsset(string strAsset, float fDepth, Transform pParentTransform) {
				// The skeleton is placed at the parent's origin. Ordering within the train comes
				// only from local depth.
				m_pSkeleton2D = new RALREVAN.Spine.RALREVANSkeleton2D(strAsset, fDepth, pParentTransform, "World", 8);
				m_pSkeleton2D.SetPositionXY(Vector2.zero);
			}

			public bool FinishedCurrentPresentation {
				get {
					return m_bFinishedCurrentPresentation;
				}
			}

			public void Destroy() {
				// clean up
				RALREVANEngine.SafeDestroy(ref m_pSkeleton2D);
			}

			/// <param name="lst_pAnimations">List of animations to play (in queue).</param>
			public void StartPresentation(List<JSON_RailroadTrains.JSON_TrainPresentation.JSON_StatePresentation.JSON_Animation> lst_pAnimations) {
				m_iAnimationIndex = 0;
				// The caller's list is kept by reference. TrainPart passes a fresh copy each time,
				// so changing this list cannot touch the config.
				m_lst_pAnimations = lst_pAnimations;
				m_bFinishedCurrentPresentation = false;

				// clear out the skeleton
				m_pSkeleton2D.StopAnimation(false);

				// run any necessary animations
				if (m_lst_pAnimations != null) {
					// The first animation plays here. Every later one is started from
					// AnimationCompletionHandler.
					m_pSkeleton2D.PlayAnimation(
						m_lst_pAnimations[0].Animation,
						true,
						m_lst_pAnimations[0].Looping,
						AnimationCompletionHandler
					);
				}
			}

			/// <param name="fDepth">New local depth. Use small deltas.</param>
			public void SetLocalDepth(float fDepth) {
				m_pSkeleton2D.SetLocalDepth(fDepth);
			}

			/// <summary>
			/// Called each time a Spine animation completes. We are continuing through a queue.
			/// </summary>
			private void AnimationCompletionHandler() {
				// move to the next animation
				m_iAnimationIndex++;

				// do we have another iteration?
				if (m_iAnimationIndex < m_lst_pAnimations.Count) {
					// we have another state to proceed to - add it to the existing queue
					m_pSkeleton2D.PlayAnimation(
						m_lst_pAnimations[m_iAnimationIndex].Animation,
						true,
						m_lst_pAnimations[m_iAnimationIndex].Looping,
						AnimationCompletionHandler
					);
				}
				else {
					// we are done with the overall animation
					m_bFinishedCurrentPresentation = true;
				}
			}
		}

		/// <summary>
		/// One logical train part. It has a renderer-less root object with one TrainAsset per
		/// configured asset ID under it.
		/// </summary>
		public class TrainPart : IDestroyable {
			private Dictionary<string, TrainAsset> m_dct_strAssetID_to_pAsset = new Dictionary<string, TrainAsset>();
			private string m_strID;
			private JSON_RailroadTrains.JSON_TrainPresentation.JSON_TrainPart m_pConfig;
			private GameObject m_pRootObject;

			/// <param name="strID">Part ID.</param>
			/// <param name="pConfig">Initial part configuration.</param>
			/// <param name="pParentObject">Parent object (grid object).</param>
			public TrainPart(string strID, JSON_RailroadTrains.JSON_TrainPresentation.JSON_TrainPart pConfig, GameObject pParentObject) {
				m_strID = strID;
				m_pConfig = pConfig;

				// root object
				m_pRootObject = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject(m_strID, pParentObject);

				// rebuild our local hierarchy
				foreach (KeyValuePair<string, ScreenString> pKeyValuePair in m_pConfig.Assets) {
					// Every asset starts at local depth 0. UpdateSortingDepth sets the real depths
					// after the first SetGridLocation.
					TrainAsset pTrainAsset = new TrainAsset(pKeyValuePair.Value.String, 0, m_pRootObject.transform);
					m_dct_strAssetID_to_pAsset.Add(pKeyValuePair.Key, pTrainAsset);
				}
			}

			public void Destroy() {
				// clean up
				RALREVANEngine.SafeDestroyAndClear<string, TrainAsset>(m_dct_strAssetID_to_pAsset);
				RALREVANEngine.SafeDestroy(ref m_pRootObject);
			}

			/// <param name="pPresentation">Holds the thing you want to present.</param>
			public void StartPresentation(JSON_RailroadTrains.JSON_TrainPresentation.JSON_StatePresentation pPresentation) {
				// Assets missing from this state are not restarted. They keep their previous
				// animation and their previous finished flag, which still counts toward
				// IsCurrentPresentationFinished.
				foreach (KeyValuePair<string, TrainAsset> pKeyValuePair in m_dct_strAssetID_to_pAsset) {
					// is this part part of our presentation?
					if (pPresentation.AssetAnimations.ContainsKey(pKeyValuePair.Key)) {
						// start this asset
						pKeyValuePair.Value.StartPresentation(new List<JSON_RailroadTrains.JSON_TrainPresentation.JSON_StatePresentation.JSON_Animation>(pPresentation.AssetAnimations[pKeyValuePair.Key]));
					}
				}
			}

			/// <returns>True, if all member parts have completed their presentations.</returns>
			public bool IsCurrentPresentationFinished() {
				foreach (KeyValuePair<string, TrainAsset> pKeyValuePair in m_dct_strAssetID_to_pAsset) {
					if (!pKeyValuePair.Value.FinishedCurrentPresentation) {
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Update our internal depth based on a trains depth value.
			/// </summary>
			/// <param name="vCurrentPosition">Current position.</param>
			/// <param name="pTrain">Object managing our internal state.</param>
			public void UpdateSortingDepth(Vector2 vCurrentPosition, RailroadTrain pTrain) {
				// query our rendering depth
				float fGlobal, fLocal;
				// The train returns the part's macro (global) and micro (local) depth for the
				// current position.
				pTrain.GetMacroAndMicroDepth(m_strID, vCurrentPosition, out fGlobal, out fLocal);
				// set the global car depth (not important to establish a local depth, as this object has no renderers)
				m_pRootObject.transform.SetGlobalDepth(fGlobal);

				// recurse to our children
				int iExtraDepth = 0;
				// The order follows dictionary enumeration, and each asset gets 0.1 less depth
				// than the one before. With fLocal = 2, three assets get 2, 1.9 and 1.8.
				foreach (KeyValuePair<string, TrainAsset> pKeyValuePair in m_dct_strAssetID_to_pAsset) {
					// this actually seems to control the orderering - for whatever reason it has to be negative
					pKeyValuePair.Value.SetLocalDepth(fLocal - (iExtraDepth * 0.1f));

					// emulate the pre-change additional depth
					iExtraDepth++;
				}
			}
		}
	}
}
