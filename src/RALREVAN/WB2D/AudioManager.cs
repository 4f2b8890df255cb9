/*
 * Sets the volume of world-positioned audio clips from the distance between the centre of the view
 * and each clip's grid locations, scaled by the current zoom. Looped clips are registered per clip
 * context as a WorldAudio in a dictionary and a parallel list. Location edits and view changes
 * only mark contexts dirty. Update recomputes every dirty context once the accumulated time passes
 * the tuned VolumeUpdateTime. One-shot clips build a temporary WorldAudio and are given a single
 * volume when they start.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.WB2D
{
	/// <summary>
	/// Positional data for one clip: the grid cells it is heard from, its tuning data, and whether
	/// being near those cells makes it louder or quieter.
	/// </summary>
	public class WorldAudio
	{
		/// <summary>
		/// A set, so adding a location twice has no effect. When it is empty, the volume depends
		/// only on Inclusive and zoom (see GetWorldAudioVolume).
		/// </summary>
		public HashSet<Vector2i>	GridLocations;
		public JSON_Tuning_WB2D.JSON_Audio.JSON_WorldAudio.JSON_WorldAudioData	WorldAudioData;
		/// <summary>
		/// True means louder near a location and silent at or beyond the radius. False means the
		/// reverse. With no locations, true gives volume 0 and false gives full volume.
		/// </summary>
		public bool					Inclusive;

		public WorldAudio(JSON_Tuning_WB2D.JSON_Audio.JSON_WorldAudio.JSON_WorldAudioData pWorldAudioData, bool bInclusive, List<Vector2i> lst_vGridLocations)
		{
			// Copies the caller's list into a set, so later edits go to this object only. The list
			// must not be null, because the HashSet constructor throws on a null collection.
			GridLocations		= new HashSet<Vector2i>(lst_vGridLocations);
			Inclusive			= bInclusive;

			if ( pWorldAudioData == null )
			{
				// A context with no tuning data falls back to the shared default data.
				pWorldAudioData	= JSONData.Get.Tuning_WB2D.Audio.WorldAudio.DefaultWorldAudioData;
			}
			WorldAudioData		= pWorldAudioData;
		}
	}

	public class AudioManager : RALREVAN.WB.AudioManager
	{
		#region Singleton

		private static AudioManager s_instance = null;
		public AudioManager()
		{
			// Each construction replaces the instance that Get returns, so the most recently built
			// manager wins.
			s_instance			= this;
		}
		public static AudioManager Get
		{
			get	{ return s_instance; }
		}
		~AudioManager()
		{
			// Clears the static only if it still points here, so a finalized old instance cannot
			// wipe a newer one.
			if (ReferenceEquals(s_instance, this)) s_instance			= null;
		}
		#endregion

		#region Member Variables

		/// <summary>
		/// Accumulates frame time between timed volume refreshes. It is reset to 0 only when a
		/// refresh runs.
		/// </summary>
		private float				m_fUpdateVolumeTimer			= 0;

		// Context
		private Dictionary<int, WorldAudio>	m_dct_iAudioClipContext_to_pWorldAudio	= new Dictionary<int, WorldAudio>(ValueComparers.s_IntCompare);
		/// <summary>
		/// Keeps the same contexts as the dictionary keys, in registration order. Shutdown and
		/// Notify_WorldViewChanged walk this list by index.
		/// </summary>
		private List<int>			m_lst_iWorldAudioClipContexts	= new List<int>();
		/// <summary>
		/// Contexts whose volume must be recomputed at the next timed refresh. A set, so repeated
		/// marks in one interval cost one recompute.
		/// </summary>
		private HashSet<int>		m_set_iDirtyWorldContexts		= new HashSet<int>();

		#endregion

		public override void Shutdown()
		{
			base.Shutdown();

			for ( int ii = 0; ii < m_lst_iWorldAudioClipContexts.Count; ++ii )
			{
				StopLoopedAudio(m_lst_iWorldAudioClipContexts[ii]);
			}
			// Drops all registrations so a later session starts with no stale contexts.
			m_dct_iAudioClipContext_to_pWorldAudio.Clear();
			m_lst_iWorldAudioClipContexts.Clear();
			m_set_iDirtyWorldContexts.Clear();
		}

		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);

			// While the WB2D tuning is not loaded, the timer does not advance and no volumes are
			// refreshed.
			if ( JSONData.Get.Tuning_WB2D != null )
			{
				m_fUpdateVolumeTimer	+= fDeltaTime;
				// Strictly greater than. With VolumeUpdateTime 0.25 and 0.1 s frames, the timer
				// reads 0.1, 0.2, then 0.3, so the refresh runs on the third frame. The 0.05
				// overshoot is discarded when the timer resets to 0.
				if ( m_fUpdateVolumeTimer > JSONData.Get.Tuning_WB2D.Audio.WorldAudio.VolumeUpdateTime )
				{
					foreach ( int iAudioClipContext in m_set_iDirtyWorldContexts )
					{
						UpdateWorldAudioVolume(iAudioClipContext);
					}

					// Cleared only after the foreach, because changing a HashSet while enumerating
					// it throws.
					m_set_iDirtyWorldContexts.Clear();
					m_fUpdateVolumeTimer = 0;
				}
			}
		}

		#region Modify World Views

		/// <summary>
		/// A view change moves the view centre and scale for every clip, so all registered looped
		/// contexts are marked dirty. The actual recompute waits for the next timed refresh in
		/// Update.
		/// </summary>
		public void Notify_WorldViewChanged()
		{
			for ( int ii = 0; ii < m_lst_iWorldAudioClipContexts.Count; ++ii )
			{
				m_set_iDirtyWorldContexts.Add(m_lst_iWorldAudioClipContexts[ii]);
			}
		}

		#endregion

		#region World Audio

		/// <summary>
		/// The WorldAudio built here is not stored, so the one-shot's volume is fixed when it
		/// starts and is not touched by later view changes.
		/// </summary>
		public override void PlayOneShotWorldAudio(int iAudioClipContext, string strWorldAudioContext, List<Vector2i> lst_vGridLocations)
		{
			JSON_Tuning_WB2D.JSON_Audio.JSON_WorldAudio.JSON_WorldAudioContext pAudioContext	= JSONData.Get.Tuning_WB2D.Audio.WorldAudio.WorldAudioContexts[strWorldAudioContext];
			WorldAudio pWorldAudio																=
																							new WorldAudio(pAudioContext.WorldAudioData, pAudioContext.Inclusive, lst_vGridLocations);
			float fVolume																		= GetWorldAudioVolume(pWorldAudio, iAudioClipContext);

			PlayAudio(iAudioClipContext, fVolume, 0);
		}

		public override void PlayLoopedWorldAudio(int iAudioClipContext, string strWorldAudioContext, List<Vector2i> lst_vGridLocations = null)
		{
			// Works on a copy so that adding static locations never changes the caller's list. A
			// null argument simply contributes no locations.
			List<Vector2i> lst_vAllGridStarts = new List<Vector2i>();
			if ( lst_vGridLocations != null )
			{
				lst_vAllGridStarts.AddRange(lst_vGridLocations);
			}

            JSON_Tuning_WB2D.JSON_Audio.JSON_WorldAudio.JSON_WorldAudioContext pAudioContext	= JSONData.Get.Tuning_WB2D.Audio.WorldAudio.WorldAudioContexts[strWorldAudioContext];

			if ( m_dct_iAudioClipContext_to_pWorldAudio.ContainsKey(iAudioClipContext) == false )
			{
                // The context's static locations are added only on first registration. Later calls
                // add just the caller's locations.
                lst_vAllGridStarts.AddRange(pAudioContext.GetStaticGridLocations());

				m_dct_iAudioClipContext_to_pWorldAudio.Add(iAudioClipContext, new WorldAudio(pAudioContext.WorldAudioData, pAudioContext.Inclusive, lst_vAllGridStarts));
				m_lst_iWorldAudioClipContexts.Add(iAudioClipContext);
				// Computes the volume right away instead of waiting up to VolumeUpdateTime for the
				// timed refresh. This happens before PlayLoopedAudio is called.
				UpdateWorldAudioVolume(iAudioClipContext);

				PlayLoopedAudio(iAudioClipContext);
			}
			else
			{
				// When the context is already playing, each location is merged and marked dirty,
				// so the volume changes at the next timed refresh rather than immediately.
				for ( int ii = 0; ii < lst_vAllGridStarts.Count; ++ii )
				{
					AddGridLocationToWorldAudio(iAudioClipContext, lst_vAllGridStarts[ii]);
				}
			}
		}

		/// <summary>
		/// Clears this manager's bookkeeping when present, then always forwards to the base class.
		/// Contexts that were never registered here still reach the base stop.
		/// </summary>
		public override void StopLoopedAudio(int iAudioClipContext)
		{
			if ( m_dct_iAudioClipContext_to_pWorldAudio.ContainsKey(iAudioClipContext) == true )
			{
				m_dct_iAudioClipContext_to_pWorldAudio.Remove(iAudioClipContext);
				m_lst_iWorldAudioClipContexts.Remove(iAudioClipContext);
				m_set_iDirtyWorldContexts.Remove(iAudioClipContext);
			}

			base.StopLoopedAudio(iAudioClipContext);
		}

		public override void AddGridLocationToWorldAudio(int iAudioClipContext, Vector2i vGridLocation)
		{
			// Uses the dictionary indexer, so the context must already be registered through
			// PlayLoopedWorldAudio. Otherwise this throws KeyNotFoundException.
			m_dct_iAudioClipContext_to_pWorldAudio[iAudioClipContext].GridLocations.Add(vGridLocation);
			m_set_iDirtyWorldContexts.Add(iAudioClipContext);
		}

        public override void RemoveGridLocationFromWorldAudio(int iAudioClipContext, Vector2i vGridLocation, bool bStopIfLastLocation)
        {
            // An unregistered context is ignored here, unlike AddGridLocationToWorldAudio.
            WorldAudio pWorldAudio  = m_dct_iAudioClipContext_to_pWorldAudio.TryGetValueOrReturnDefault(iAudioClipContext);
            if (pWorldAudio != null)
            {
                pWorldAudio.GridLocations.Remove(vGridLocation);
                // Stops only when the last location is gone and the caller asked for it. An empty
                // set with the flag false keeps playing and falls back to the no-location rule:
                // silent if Inclusive, full volume otherwise.
                if (pWorldAudio.GridLocations.Count == 0 && bStopIfLastLocation != false)
                {
                    StopLoopedAudio(iAudioClipContext);
                }
                else
                {
                    m_set_iDirtyWorldContexts.Add(iAudioClipContext);
                }
            }
        }

		#endregion

		#region Internal

		/// <summary>
		/// Called only for registered contexts. StopLoopedAudio removes a context from the dirty
		/// set together with its registration, so the lookup finds a value.
		/// </summary>
		private void UpdateWorldAudioVolume(int iAudioClipContext)
		{
			WorldAudio pWorldAudio 	= m_dct_iAudioClipContext_to_pWorldAudio.TryGetValueOrReturnDefault(iAudioClipContext);
			float fVolume			= GetWorldAudioVolume(pWorldAudio, iAudioClipContext);
			SetAudioClipVolume(iAudioClipContext, fVolume);
		}

		/// <summary>
		/// Multiplies a distance factor by a zoom factor. For example, Inclusive with radius 10 and
		/// nearest location 4 cells away gives 1 - 4/10 = 0.6, and a zoom factor of 0.8 makes it
		/// 0.48. Exclusive at the same distance gives 0.4 × 0.8 = 0.32.
		/// </summary>
		private float GetWorldAudioVolume(WorldAudio pWorldAudio, int iAudioClipContext)
		{
			// This can be used to scale the world audio when zoomed in and out
			float fMinRatio	= pWorldAudio.WorldAudioData.MinVolumeRatioForMinZoom;

			// Cache this for eirficiency
			float fWorldScale	= WorldView.Get.GetWorldScale();
			float fMaxScale		= JSONData.Get.Tuning_WB.WorldView.MaxWorldScale.Float;
			float fMinScale		= JSONData.Get.Tuning_WB.WorldView.MinWorldScale.Float;
			// The zoom factor is derived from fMinRatio, 1, and the world-scale range at the
			// current scale. It multiplies both branches below.
			float fZoomScale	= Math.GetInterpolatedValue(fMinRatio, 1, fMinScale, fMaxScale, fWorldScale);

			// If this audio is static and there are no grid locations, then just play it as it is regardless of where the center of the screen is.
			if ( pWorldAudio.GridLocations.Count == 0 )
			{
				// No locations, so distance means nothing: Inclusive audio is silent and exclusive
				// audio plays at full volume, each still scaled by zoom.
				float fNonZoomedVolume	= pWorldAudio.Inclusive ? 0 : 1;
				return fNonZoomedVolume * fZoomScale;
			}
			else
			{
				Vector2 vCenterLocation		= WorldView.Get.GetPreciseGridLocationAtCenterOfView();
				Vector2 vClosestGridLocation	= GetClosestGridLocationForWorldAudio(pWorldAudio, vCenterLocation);
				// Distance in grid units, measured from the fractional grid position at the view
				// centre to the nearest location.
				float fGridDistance			= Vector2.Distance(vCenterLocation, vClosestGridLocation);

				// The hearing radius also changes with zoom, taken from the radii tuned for
				// minimum and maximum zoom.
				float fRadius				= Math.GetInterpolatedValue(pWorldAudio.WorldAudioData.GridRadiusAtMinZoom.Float, pWorldAudio.WorldAudioData.GridRadiusAtMaxZoom.Float, fMinScale, fMaxScale, fWorldScale);
				float fZoomedVolume;
				if ( pWorldAudio.Inclusive == true )
				{
					// Clamped so that distances at or beyond the radius give 0. For example,
					// distance 12 with radius 10 gives 1 - 1.2 = -0.2, which becomes 0.
					fZoomedVolume			= Mathf.Clamp01(1 - (fGridDistance / fRadius));
				}
				else // exclusive
				{
					// Grows from 0 at a location to 1 at the radius and stays 1 beyond it. For
					// example, distance 15 with radius 10 gives 1.5, which becomes 1.
					fZoomedVolume			= Mathf.Clamp01(fGridDistance / fRadius);
				}

				return fZoomedVolume * fZoomScale;
			}
		}

		/// <summary>
		/// Linear scan over every location, comparing squared distances so no square root is taken
		/// per cell. Only reached with a non-empty set, so the MaxValue sentinel is always
		/// replaced.
		/// </summary>
		private Vector2 GetClosestGridLocationForWorldAudio(WorldAudio pWorldAudio, Vector2 vCenterLocation)
		{
			Vector2 vClosestGridLocation			= new Vector2(float.MaxValue, float.MaxValue);
			float fClosestGridDistanceSquared		= float.MaxValue;

			// Determine the closest grid location
			foreach ( Vector2i vGridLocation in pWorldAudio.GridLocations )
			{
				// ToV2 turns the integer cell into a float vector so it can be compared with the
				// fractional view centre.
				float fCurrentGridDistanceSquared	= (vCenterLocation - vGridLocation.ToV2()).sqrMagnitude;
				if ( fCurrentGridDistanceSquared < fClosestGridDistanceSquared )
				{
					vClosestGridLocation		= vGridLocation.ToV2();
					fClosestGridDistanceSquared	= fCurrentGridDistanceSquared;
				}
			}

			return vClosestGridLocation;
		}

		#endregion
	}
}
