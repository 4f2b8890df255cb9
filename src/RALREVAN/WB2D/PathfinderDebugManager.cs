/*
 * Draws the pathfinding routes of people and cars as red line segments under one root object
 * attached to the world view. Segments are kept per person or per car, so a new route replaces the
 * old one. Nothing is built while ShowPaths is false. Update creates the root lazily once the
 * world view root exists, using the current visibility.
 */
using System.Collections.Generic;

using UnityEngine;

using RALREVAN;
using RALREVAN.Util;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;

namespace RALREVAN.WB2D
{
	public class PathfinderDebugManager : RALREVAN.WB.PathfinderDebugManager
	{
		private static PathfinderDebugManager s_instance;
		protected GameObject						m_pRoot;


		public PathfinderDebugManager()
		{
			s_instance = this;
		}
		public static new PathfinderDebugManager	Get				{ get { return s_instance; } }
		~PathfinderDebugManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}


		public override bool ShowPaths
		{
			get
			{
				return m_bShowPaths;
			}
			set
			{
				// Setting the flag also shows or hides the whole root, so all existing segments
				// appear or vanish together.
				m_bShowPaths = value;
				m_pRoot.SetShow( m_bShowPaths );
			}
		}


		public override void	Initialize()
		{
		}

		public override void	SetPedestrianPaths( Person pPerson, List< Vector2 > lst_gridLocations )
		{
			//Don't build paths for pedestrians since that could be 200 calls a pop
			if ( m_bShowPaths == false )
			{
				return;
			}

			//Remove old path for the passed-in person if it exists
			if ( m_hash_lst_PersonPaths.ContainsKey( pPerson ) == true )
			{
				var pLst_LineSegments = m_hash_lst_PersonPaths[ pPerson ];
				RALREVANEngine.SafeDestroyAndClear( pLst_LineSegments );
			}

			// Each consecutive pair of grid points gives at most one segment, so five points give
			// up to four segments.
			if ( lst_gridLocations != null )
			{
				var pLst_LineSegments = new List< LineSegment >();
				for ( int i=1; i<lst_gridLocations.Count; ++i )
				{
                    Vector2 pos1 = WorldView.Get.GetWorldPositionFromGridLocation(lst_gridLocations[i - 1]);
                    Vector2 pos2 = WorldView.Get.GetWorldPositionFromGridLocation(lst_gridLocations[i]);

					// Points that map to the same world position are skipped, which also keeps the
					// direction vector in the segment helper from having zero length.
					if ( pos1 != pos2 )
					{
                        var pLineSegment = CreateLineSegmentWithOffsetToLocalRight(pos1, pos2, Color.red, Color.red, 0, 5, m_pRoot);
						pLst_LineSegments.Add( pLineSegment );
					}
				}

				//Assing the new path to the hash using the passed-in person as a key
				m_hash_lst_PersonPaths[ pPerson ] = pLst_LineSegments;
			}
		}

		public override void	SetCarPaths( Car pCar, List< Vector2 > lst_gridLocations )
		{
			//Don't build paths for cars since that could be 200 calls a pop
			if ( m_bShowPaths == false )
			{
				return;
			}

			//Remove old path for the passed-in car if it exists
			if ( m_has_lst_CarPaths.ContainsKey( pCar ) == true )
			{
				List< LineSegment >	pLst_LineSegments = m_has_lst_CarPaths[ pCar ];
				RALREVANEngine.SafeDestroyAndClear( pLst_LineSegments );
			}

			// Unlike the pedestrian version, a null location list still writes an entry, storing
			// null for this car.
			List< LineSegment >	pLst_CarLineSegments = null;
			if ( lst_gridLocations != null )
			{
				pLst_CarLineSegments = new List< LineSegment >();
				for ( int i=1; i<lst_gridLocations.Count; ++i )
				{
                    Vector2 pos1 = WorldView.Get.GetWorldPositionFromGridLocation(lst_gridLocations[i - 1]);
                    Vector2 pos2 = WorldView.Get.GetWorldPositionFromGridLocation(lst_gridLocations[i]);

					if ( pos1 != pos2 )
					{
                        var pLineSegment = CreateLineSegmentWithOffsetToLocalRight(pos1, pos2, Color.red, Color.red, 0, 5, m_pRoot);
						pLst_CarLineSegments.Add( pLineSegment );
					}
				}
			}

			//Assing the new path to the hash using the passed-in car as a key. 
			//Should be null if we stalled pathfinding...
			m_has_lst_CarPaths[ pCar ] = pLst_CarLineSegments;
		}

		public override void	Update( float fDeltaTime )
		{
            // The root can only be made once the world view root exists; checking every frame
            // means it is created on the first update after that happens.
            if (WorldView.Get.RootObject != null && m_pRoot == null)
            {
                m_pRoot = MTLTK2D.Get.CreateEmptyGameObject("PathfinderDebugManager", null);
                m_pRoot.gameObject.transform.SetParent(WorldView.Get.RootObject.gameObject.transform, true);
                m_pRoot.SetShow(m_bShowPaths);
            }
		}

		#region Util

		private LineSegment		CreateLineSegmentWithOffsetToLocalRight( Vector2 vStartingPosition, Vector2 vEndingPosition, Color colorBorder, Color colorFill, float fOffset, float fWidth, GameObject pGameObject_Parent )
		{
			Vector2 vDirection = vEndingPosition - vStartingPosition;
			// Normalizes the direction, then rotates it a quarter turn about Z to get the
			// perpendicular used for the side offset.
			Vector2 vUnitDirection = vDirection / vDirection.magnitude;
			Math.RotateVectorAroundZ( ref vUnitDirection, Mathf.PI * 0.5f );
			// Both callers pass an offset of 0, which makes this the zero vector, so segments run
			// exactly between the two points.
			Vector2 vOffset = vUnitDirection * fOffset;
			return new LineSegment( vStartingPosition + vOffset, vEndingPosition + vOffset, colorBorder, colorFill, fWidth, SpriteDepths.Get.InGame_PathfindingDebugger, pGameObject_Parent );
		}

		#endregion
	}
}
