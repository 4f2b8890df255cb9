/*
 * Describes groups of flying objects that cross the map in a line, and the data, spec and view
 * behind them. A FlyingObjectGroup waits out its spawn delay, then creates NumInGroup objects
 * through FlyingObjectFactory, spread sideways to its travel direction. Each Update it advances
 * those objects and tracks their average position. It reports progress to the manager so the next
 * group can be started, and flags itself for destruction once it has travelled far enough.
 * FlyingObjectGroupData holds one group's fixed flight values, FlyingObjectSpec supplies the
 * JSON-loaded random ranges, and FlyingObjectView_2D draws one object as a TK2D sprite or Spine
 * skeleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using RALREVAN.Util;
using RALREVAN.TK2D;
using RALREVAN.Spine;

namespace RALREVAN.WB2D
{
	#region FlyingObjectGroup
	/// <summary>
	/// One wave of flying objects sharing a spec and one flight path from SpawnPoint.
	/// </summary>
	public class FlyingObjectGroup : IDestroyable
	{
		#region Members
		private FlyingObjectSpec							m_pSpec							= null;
		private FlyingObjectGroupData						m_pGroupData					= null;
		private List<FlyingObject>							m_lst_pFlyingObjects			= new List<FlyingObject>();
		/// <summary>
		/// Counts down from the spec's delay. Objects are created only once it is below zero while
		/// the list is still empty.
		/// </summary>
		private float										m_fSpawnDelayTimer				= 0;
		/// <summary>
		/// Average position of the group's objects, truncated to a grid cell. It equals the spawn
		/// point until the objects move.
		/// </summary>
		private Vector2i									m_vGroupPosition;
		/// <summary>
		/// Once set, ShouldSpawnNextGroup returns false, so each group starts at most one
		/// successor.
		/// </summary>
		private bool										m_bSpawnedNextGroup				= false;

		#endregion

		#region FlyingObjectGroup

		public FlyingObjectGroup(FlyingObjectSpec pSpec, FlyingObjectGroupData pGroupData)
		{
			m_pSpec			= pSpec;
			m_pGroupData	= pGroupData;

			// The first objects appear only after DelayToSpawnNextGroup seconds have elapsed,
			// because the timer must drop strictly below zero.
			m_fSpawnDelayTimer	= m_pSpec.DelayToSpawnNextGroup;
			m_bSpawnedNextGroup	= false;
			m_vGroupPosition	= m_pGroupData.SpawnPoint;
		}

		public FlyingObjectSpec Spec
		{
			get { return m_pSpec; }
		}

		public List<FlyingObject> FlyingObjects
		{
			get { return m_lst_pFlyingObjects; }
		}

		#endregion
		#region IDestroyable

		public void Update(float fDeltaTime)
		{
			m_fSpawnDelayTimer	-= fDeltaTime;

			// Check if we need to spawn objects
			if ( m_lst_pFlyingObjects.Count == 0 && m_fSpawnDelayTimer < 0 )
			{
				// Because the list is then non-empty, this runs at most once per group.
				SpawnFlyingObjects();
			}

			// Update flying objects
			if ( m_lst_pFlyingObjects.Count > 0 )
			{
				Vector2 vCenter = Vector2.zero;
				// Iterates NumInGroup, not the list count. This relies on SpawnFlyingObjects
				// having added exactly NumInGroup objects.
				for ( int ii = 0; ii < m_pGroupData.NumInGroup; ++ii )
				{
					m_lst_pFlyingObjects[ii].Update(fDeltaTime);

					// Keep track of the center so we know where the current position of the group is
					vCenter += m_lst_pFlyingObjects[ii].Position;
				}
				// Plain average. For example, two objects at (10,4) and (12,6) give a centre of
				// (11,5).
				vCenter /= (float)m_pGroupData.NumInGroup;
				m_vGroupPosition = vCenter.ToV2I();
			}

			// Check if we should destroy
			if ( ShouldDestroy() )
			{
				// Only queued with the manager. The manager removes and destroys the group after
				// finishing its own update loop, so the group is not removed from a list that is
				// being walked.
				FlyingObjectManager.Get.FlagGroupForDestroy(this);
			}
		}

		public void Destroy()
		{
			// Destroys every object and empties the list.
			RALREVANEngine.SafeDestroyAndClear<FlyingObject>(m_lst_pFlyingObjects);
		}

		#endregion

		#region Get

		public bool ShouldSpawnNextGroup()
		{
			// A ratio of squared distances, so it grows with the square of progress. With
			// TravelDistance 20 (squared 400), a group 10 cells along gives 100/400 = 0.25, not
			// 0.5. The spec's threshold is compared against this value.
			float fPercentComplete = GetCurrentSqrdDistance() / m_pGroupData.SqrdTravelDistance;

			// Check if we should spawn the next group
			if ( m_bSpawnedNextGroup == false )
			{
				if ( m_pSpec.ShouldBeginSpawnNextGroup(fPercentComplete) == true )
				{
					return true;
				}
			}

			return false;
		}

		#endregion
		#region Set

		/// <summary>
		/// Called by the manager right after queuing the successor, which closes the
		/// ShouldSpawnNextGroup check for this group.
		/// </summary>
		public void SpawnedNextGroup()
		{
			m_bSpawnedNextGroup = true;
		}

		#endregion

		#region Internal

		protected virtual void SpawnFlyingObjects()
		{
			Vector2 vGroupDirection = m_pGroupData.Direction;
			// Rotates the travel direction by PI × 0.5 to get the sideways axis along which the
			// objects are lined up.
			Math.RotateVector(ref vGroupDirection, Mathf.PI * 0.5f);

			// Backs off half the average line width from the spawn point so the line is roughly
			// centred on it. For example, 4 objects with average spacing 2 start 2 × 4/2 = 4 units
			// back along the sideways axis.
			Vector2 vPosition = m_pGroupData.SpawnPoint.ToV2() - (vGroupDirection * m_pSpec.GetAverageSpacing() * ((float)m_pGroupData.NumInGroup / 2f));
			for ( int ii = 0; ii < m_pGroupData.NumInGroup; ++ii )
			{
				Vector2 vOffsetPosition = vPosition;
				// Each object is also pushed forward or back along the travel direction by a
				// random amount within ±GroupLength/2, so the line is ragged.
				vOffsetPosition += m_pGroupData.Direction * m_pSpec.GetRandomLengthOffsetFromCenter();
				FlyingObject pObject = FlyingObjectFactory.Get.CreateFlyingObject(m_pSpec, m_pGroupData, vOffsetPosition);

				m_lst_pFlyingObjects.Add(pObject);

				// Steps by a random spacing rather than the average, so the finished line is only
				// approximately centred.
				vPosition += (vGroupDirection * m_pSpec.GetRandomSpacing());
			}

			m_vGroupPosition = m_pGroupData.SpawnPoint;
		}

		/// <summary>
		/// Comparing squared values is the same as checking distance &gt; TravelDistance, without
		/// taking a square root.
		/// </summary>
		private bool ShouldDestroy()
		{
			return GetCurrentSqrdDistance() > m_pGroupData.SqrdTravelDistance;
		}

		private float GetCurrentSqrdDistance()
		{
			// Measured between integer grid cells, using the truncated group position.
			return (m_vGroupPosition - m_pGroupData.SpawnPoint).ToV2().SqrMagnitude();
		}

		#endregion
	}
	#endregion
	#region FlyingObjectGroupData

	/// <summary>
	/// Fixed values for one group's flight, chosen when the manager creates the group.
	/// </summary>
	public class FlyingObjectGroupData
	{
		private int				m_iNumInGroup				= 0;
		private Vector2			m_vDirection;
		private Vector2i		m_vSpawnPoint;
		private float			m_fTravelDistance			= 0;
		private float			m_fRotationInDegrees		= 0;
		private string			m_strAssetType				= null;
		private string			m_strAsset					= null;
		private bool			m_bFlipped					= false;
		private float			m_fSqrdTravelDistance		= 0;

		public FlyingObjectGroupData(int iNumInGroup, Vector2 vDirection, Vector2i vSpawnPoint, float fTravelDistance, float fRotation, string strAssetType, string strAsset, bool bFlipped)
		{
			m_iNumInGroup			= iNumInGroup;
			m_vDirection			= vDirection;
			m_vSpawnPoint			= vSpawnPoint;
			m_fTravelDistance		= fTravelDistance;
			m_fRotationInDegrees	= fRotation;
			m_strAssetType			= strAssetType;
			m_strAsset				= strAsset;
			m_bFlipped				= bFlipped;

			// Precomputed once because the group compares against it every frame.
			m_fSqrdTravelDistance	= m_fTravelDistance * m_fTravelDistance;
		}

		// Variables
		public int NumInGroup					{ get { return m_iNumInGroup; } }
		public Vector2 Direction				{ get { return m_vDirection; } }
		public Vector2i SpawnPoint				{ get { return m_vSpawnPoint; } }
		public float TravelDistance				{ get { return m_fTravelDistance; } }
		public float RotationInDegrees			{ get { return m_fRotationInDegrees; } }
		public string AssetType					{ get { return m_strAssetType; } }
		public string Asset						{ get { return m_strAsset; } }
		public bool Flipped						{ get { return m_bFlipped; } }
		public float SqrdTravelDistance			{ get { return m_fSqrdTravelDistance; } }
	}

	#endregion
	#region FlyingObjectSpec

	/// <summary>
	/// Tuning for one kind of flying object, read from JSON. Groups and the manager draw random
	/// counts, directions, spacing and offsets from it.
	/// </summary>
	public class FlyingObjectSpec : JSON_BaseSimple
	{
		#region JSON Structs

		/// <summary>
		/// One allowed travel direction: an angle range in degrees plus the assets and flip used
		/// when it is chosen.
		/// </summary>
		public class DirectionSpec
		{
			public							float				MinAngle;
			public							float				MaxAngle;
			public							string				AssetType		= null;
			public							string[]			Assets			= null;
			public							bool				Flipped			= false;

			public DirectionSpec()
			{
			}

			public string GetRandomAsset()
			{
				return Assets.GetRandomMember();
			}
		}

		/// <summary>
		/// Timing for a Spine object that alternates between a main animation and a periodic one.
		/// </summary>
		public class JSON_AnimationSpec
		{
			public string			MainAnimation			= null;
			public string			PeriodicAnimation		= null;
			public float			MinPeriodicDelay		= 0;
			public float			MaxPeriodicDelay		= 0;
			public float			MinPeriodicLength		= 0;
			public float			MaxPeriodicLength		= 0;
		}

		#endregion
		#region Members

		/// <summary>
		/// Chooses which sprite depth band the objects are drawn in, via GetMinGlobalDepth.
		/// </summary>
		public enum DepthContext
		{
			Low,
			High,
		}

		private string					m_strUniqueID						= null;
		private float					m_fPercentCompleteToSpawnNextGroup;
		private float					m_fDelayToSpawnNextGroup			= 0;
		private float					m_fSpeed							= 0;
		private int						m_iMinObjectsInGroup				= 0;
		private int						m_iMaxObjectsInGroup				= 0;
		private DirectionSpec[]			m_ary_pDirections					= null;
		private int						m_iMapCenterWidth					= 0;
		private int						m_iMapCenterHeight					= 0;
		private DepthContext			m_eDepthContext						= DepthContext.Low;
		private float					m_fMinObjectSpacing					= 0;
		private float					m_fMaxObjectSpacing					= 0;
		private float					m_fGroupLength						= 0;
		private JSON_AnimationSpec		m_pAnimationSpec					= null;
		private int						m_iCullingGridSize					= 0;

		#endregion

		public override void Deserialize(JSONNode pNode)
		{
			m_strUniqueID 						= pNode["UniqueID"].Value;
			m_fPercentCompleteToSpawnNextGroup	= pNode["PercentCompleteToSpawnNextGroup"].AsFloat;
			m_fDelayToSpawnNextGroup			= pNode["DelayToSpawnNextGroup"].AsFloat;
			m_fSpeed 							= pNode["Speed"].AsFloat;
			m_iMinObjectsInGroup 				= pNode["MinObjectsInGroup"].AsInt;
			m_iMaxObjectsInGroup 				= pNode["MaxObjectsInGroup"].AsInt;
			m_iMapCenterWidth					= pNode["MapCenterWidth"].AsInt;
			m_iMapCenterHeight					= pNode["MapCenterHeight"].AsInt;
			m_eDepthContext						= pNode["DepthContext"].Value.ToEnum<DepthContext>();
			m_fMinObjectSpacing					= pNode["MinObjectSpacing"].AsFloat;
			m_fMaxObjectSpacing 				= pNode["MaxObjectSpacing"].AsFloat;
			m_fGroupLength						= pNode["GroupLength"].AsFloat;
			m_iCullingGridSize					= pNode["CullingGridSize"].AsInt;

			// Direction specs
			JSONArray pJSON_DirectionSpecs		= pNode["DirectionSpecs"].AsArray;
			// The direction array is rebuilt from scratch, with one entry per JSON element and a
			// fresh Assets array per entry.
			m_ary_pDirections					= new DirectionSpec[pJSON_DirectionSpecs.Count];
			for ( int ii = 0; ii < pJSON_DirectionSpecs.Count; ++ii )
			{
				m_ary_pDirections[ii]			= new DirectionSpec();
				JSONNode pJSON_DirectionSpec	= pJSON_DirectionSpecs[ii];

				m_ary_pDirections[ii].MinAngle		= pJSON_DirectionSpec["MinAngle"].AsFloat;
				m_ary_pDirections[ii].MaxAngle		= pJSON_DirectionSpec["MaxAngle"].AsFloat;
				m_ary_pDirections[ii].AssetType		= pJSON_DirectionSpec["AssetType"].Value;

				JSONArray pJSONAssets				= pJSON_DirectionSpec["Assets"].AsArray;
				m_ary_pDirections[ii].Assets		= new string[pJSONAssets.Count];
				for ( int jj = 0; jj < pJSONAssets.Count; ++jj )
				{
					m_ary_pDirections[ii].Assets[jj]	= pJSONAssets[jj].Value;
				}

				m_ary_pDirections[ii].Flipped		= pJSON_DirectionSpec["Flipped"].AsBool;
			}

			// Animation spec
			JSONClass pJSON_AnimationSpec					= pNode["AnimationSpec"].AsObject;
			// The animation block is optional. When it is absent, m_pAnimationSpec keeps its
			// previous value, which is null the first time, and views then play no animation.
			if ( pJSON_AnimationSpec != null )
			{
				m_pAnimationSpec							= new JSON_AnimationSpec();
				m_pAnimationSpec.MainAnimation				= pJSON_AnimationSpec["MainAnimation"].Value;
				m_pAnimationSpec.PeriodicAnimation			= pJSON_AnimationSpec["PeriodicAnimation"].Value;
				m_pAnimationSpec.MinPeriodicDelay			= pJSON_AnimationSpec["MinPeriodicDelay"].AsFloat;
				m_pAnimationSpec.MaxPeriodicDelay			= pJSON_AnimationSpec["MaxPeriodicDelay"].AsFloat;
				m_pAnimationSpec.MinPeriodicLength			= pJSON_AnimationSpec["MinPeriodicLength"].AsFloat;
				m_pAnimationSpec.MaxPeriodicLength			= pJSON_AnimationSpec["MaxPeriodicLength"].AsFloat;
			}
		}

		#region Get

		public string UniqueID { get { return m_strUniqueID; } }
		public float DelayToSpawnNextGroup { get { return m_fDelayToSpawnNextGroup; } }
		public float Speed { get { return m_fSpeed; } }
		public int MapCenterWidth { get { return m_iMapCenterWidth; } }
		public int MapCenterHeight { get { return m_iMapCenterHeight; } }
		public JSON_AnimationSpec AnimationSpec { get { return m_pAnimationSpec; } }
		public int CullingGridSize { get { return m_iCullingGridSize; } }

		public bool ShouldBeginSpawnNextGroup(float fPercentCompleteOnCurrentGroup)
		{
			// Strictly greater than the threshold. The caller passes the squared-distance ratio
			// from FlyingObjectGroup.ShouldSpawnNextGroup.
			return fPercentCompleteOnCurrentGroup > m_fPercentCompleteToSpawnNextGroup;
		}

		public int GetRandomNumObjectsInGroup()
		{
			return Math.GetRandomValueInRange(m_iMinObjectsInGroup, m_iMaxObjectsInGroup);
		}

		/// <summary>
		/// Picks a random direction entry, then a random angle inside its range. It returns the
		/// angle and reports how far that angle is from the range's midpoint. For example, a range
		/// of 30 to 90 has a centre of 60, so a pick of 75 gives a delta of 15. The manager stores
		/// that delta as the group's RotationInDegrees, which the view applies to the visual.
		/// </summary>
		public float GetRandomDirectionData(out float fDeltaRotation, out string strAssetType, out string strAsset, out bool bFlipped)
		{
			DirectionSpec pDirectionSpec	= m_ary_pDirections.GetRandomMember();
			float fAngle					= Math.GetRandomValueInRange(pDirectionSpec.MinAngle, pDirectionSpec.MaxAngle);

			float fDistToCenterRotation		= (pDirectionSpec.MaxAngle - pDirectionSpec.MinAngle);
			float fCenterAngle				= pDirectionSpec.MinAngle + (fDistToCenterRotation / 2f);

			fDeltaRotation					= fAngle - fCenterAngle;
			strAssetType					= pDirectionSpec.AssetType;
			strAsset						= pDirectionSpec.GetRandomAsset();
			bFlipped						= pDirectionSpec.Flipped;

			return fAngle;
		}

		/// <summary>
		/// Base depth for the view's root object, looked up from the sprite depth table by depth
		/// context.
		/// </summary>
		public float GetMinGlobalDepth()
		{
			switch ( m_eDepthContext )
			{
				case DepthContext.Low:
				{
					return 	SpriteDepths.Get.InGame_FlyingObjects_Low_Min;
				}
				case DepthContext.High:
				{
					return SpriteDepths.Get.InGame_FlyingObjects_High_Min;
				}
				default:
				{
					return 0;
				}
			}
		}

		public float GetRandomSpacing()
		{
			return Math.GetRandomValueInRange(m_fMinObjectSpacing, m_fMaxObjectSpacing);
		}

		public float GetAverageSpacing()
		{
			float fDelta 	= m_fMaxObjectSpacing - m_fMinObjectSpacing;
			// Midpoint of the spacing range. For example, Min 1 and Max 3 give 2.
			// SpawnFlyingObjects uses it to centre the line.
			return m_fMinObjectSpacing + (fDelta / 2f);
		}

		public float GetRandomLengthOffsetFromCenter()
		{
			// Symmetric range around 0. For example, GroupLength 6 gives an offset between -3 and
			// +3.
			float fHalfLength	= m_fGroupLength / 2f;
			return Math.GetRandomValueInRange(-fHalfLength, +fHalfLength);
		}

		#endregion

	}

	#endregion
	#region FlyingObjectView_2D

	/// <summary>
	/// Visual for a single flying object: a root transform that is moved across the world, holding
	/// a sprite or skeleton that is fixed at local zero.
	/// </summary>
	public class FlyingObjectView_2D : IDestroyable
	{
		#region Members

		private FlyingObjectSpec				m_pSpec					= null;
		private FlyingObjectGroupData			m_pGroupData			= null;

		private GameObject						m_pTK2DRoot				= null;
		private RALREVANVisual2D						m_pVisual				= null;
		private IEnumerator						m_pAnimationCoroutine	= null;
        /// <summary>
        /// Tracks the current shown state so that SetShow is called only when it changes.
        /// </summary>
        private bool							m_bCulled				= false;

        /// <summary>
        /// Parent for all flying-object roots. It is created lazily by the first view under the
        /// world view's root object.
        /// </summary>
        private static GameObject				s_pGameObject_FlyingObjectRoot	= null;

		#endregion

		public FlyingObjectView_2D(FlyingObjectSpec pSpec, FlyingObjectGroupData pGroupData)
		{
			m_pSpec			= pSpec;
			m_pGroupData	= pGroupData;

            if (s_pGameObject_FlyingObjectRoot == null)
            {
                s_pGameObject_FlyingObjectRoot = MTLTK2D.Get.CreateEmptyGameObject("Flying Objects", WorldView.Get.RootObject);
            }

			// Create root
			m_pTK2DRoot	= MTLTK2D.Get.CreateEmptyGameObject("Root", s_pGameObject_FlyingObjectRoot);
			// Depth is set on the root, so the visual created under it draws in the spec's band.
			m_pTK2DRoot.transform.SetGlobalDepth(m_pSpec.GetMinGlobalDepth());

			// Create visual
			if ( m_pGroupData.AssetType == "TK2D" )
			{
				m_pVisual = new RALREVANSprite(TK2DFactory.Get.CreateSprite(null, m_pGroupData.Asset, 0, m_pTK2DRoot.transform));
			}
			else // Spine
			{
				// The skeleton asset name gets the world scale factor appended. For example, asset
				// "Bird" with factor 2 becomes "Bird_2x".
				string strAsset		= m_pGroupData.Asset + "_" + JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x + "x";
				RALREVANSkeleton2D pVisual	= new RALREVANSkeleton2D(strAsset, 0, m_pTK2DRoot.transform, "World", 8);
				m_pVisual				= pVisual;
				pVisual.StopAnimation(false);

                if ( pSpec.AnimationSpec != null )
                {
					pVisual.PlayAnimation(pSpec.AnimationSpec.MainAnimation, true, true);

                    // The coroutine is kept so that Destroy can stop it.
                    m_pAnimationCoroutine = HandleAnimation();
                    RALREVANEngine.Get.StartCoroutine(m_pAnimationCoroutine);
                }
			}

			// The visual sits at local zero. Movement is applied to the root by SetPosition.
			m_pVisual.SetPositionXY(Vector2.zero);
			m_pVisual.SetRotation(m_pGroupData.RotationInDegrees);
			m_pVisual.SetFlip(m_pGroupData.Flipped);
		}

		public RALREVANVisual2D Visual { get { return m_pVisual; } }

		#region IDestroyable

		public void Destroy()
		{
			// Stops the coroutine before destroying the visual, so it does not try to play
			// animations on a destroyed skeleton.
			RALREVANEngine.Get.SafeStopCoroutine(ref m_pAnimationCoroutine);

			m_pVisual.Destroy();
			MTLTK2D.SafeDestroy(ref m_pTK2DRoot);
		}

		#endregion
		#region Set

		public void SetPosition(Vector2 vGridLocation)
		{
			// Converts a fractional grid location to a world position and moves the root there.
			m_pTK2DRoot.transform.SetPositionXY(WorldView.Get.GetWorldPositionFromGridLocation(vGridLocation));
		}

        /// <summary>
        /// Applies show or hide only on a transition, so repeated calls with the same value do
        /// nothing.
        /// </summary>
        public void HandleCulling(bool bShow)
        {
            if (bShow == true)
            {
                if (m_bCulled == true)
                {
                    m_pVisual.SetShow(true);
                    m_bCulled = false;
                }
            }
            else
            {
                // Don't show
                if (m_bCulled == false)
                {
                    m_pVisual.SetShow(false);
                    m_bCulled = true;
                }
            }
        }

		#endregion
		#region Coroutines

		/// <summary>
		/// Repeats forever: wait a random delay, play the periodic animation, wait a random length,
		/// then return to the main animation.
		/// </summary>
		private IEnumerator HandleAnimation()
		{
			while ( true )
			{
				// Null for sprites. The coroutine is only started on the Spine path, so the null
				// checks here are guards.
				RALREVANSkeleton2D pSkeleton2D	= m_pVisual as RALREVANSkeleton2D;

				// Wait to play animation
				float fDelay	= Math.GetRandomValueInRange(m_pSpec.AnimationSpec.MinPeriodicDelay, m_pSpec.AnimationSpec.MaxPeriodicDelay);
				yield return new WaitForSeconds(fDelay);
				// Play animation
                if (pSkeleton2D != null)
                {
					pSkeleton2D.PlayAnimation(m_pSpec.AnimationSpec.PeriodicAnimation, true, false);
                }

				// Wait to play animation
				fDelay	= Math.GetRandomValueInRange(m_pSpec.AnimationSpec.MinPeriodicLength, m_pSpec.AnimationSpec.MaxPeriodicLength);
				yield return new WaitForSeconds(fDelay);
				// Play animation
                if (pSkeleton2D != null)
                {
					pSkeleton2D.PlayAnimation(m_pSpec.AnimationSpec.MainAnimation, true, false);
                }
			}
		}

		#endregion
	}

	#endregion
}
