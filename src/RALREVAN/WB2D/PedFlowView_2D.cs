/*
 * Draws debug overlays of pedestrian-flow data into a 2D view: flow points with ID labels, flag
 * markers showing each point's ID and elevation, point-to-point paths (straight or arcs), paths
 * from points to crossing ends, crossing-to-point links for a walkable object, and crossing
 * segments. Each visual is placed by converting grid locations through
 * WorldView.Get.GetWorldDisplacementFromGridDisplacement and layered with a depth from
 * GetFloatDepth. Each Show method fills its own list only while that list is empty, so calling it
 * again does nothing until the matching Hide destroys and clears the list. Destroy runs all six
 * Hide methods.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.Util;

namespace RALREVAN.WB2D
{
	public class PedFlowView_2D : IDestroyable
	{
		#region Debug Pedestrian Flow
		/// <summary>
		/// Parallel to the label list below: entry n of each belongs to the nth point spec passed
		/// to ShowPedFlowPoints.
		/// </summary>
		private List<tk2dSlicedSprite> m_lst_pSprite_PedFlowPoints = new List<tk2dSlicedSprite>();
		private List<RALREVANText> m_lst_pText_PedFlowPointLabels = new List<RALREVANText>();
		
		/// <summary>
		/// One container per flag; its pole, point sprite, flag background and text are created
		/// under it and tracked only through it.
		/// </summary>
		private List<GameObject> m_lst_pGameObject_PointSpecs = new List<GameObject>();
		
		/// <summary>
		/// Path containers from both the linear and the circular builder; segments and labels live
		/// under them.
		/// </summary>
		private List<GameObject> m_lst_pGameObject_Paths_PointSpecToPointSpec = new List<GameObject>();
		
		/// <summary>
		/// Two segments per point/crossing pair, one to each end of the crossing.
		/// </summary>
		private List<LineSegment> m_lst_pLineSegment_Paths_PointSpecToCrossingSpec = new List<LineSegment>();
		
		/// <summary>
		/// Filled together with the segment list below by ShowConnectedCrossing, one label per
		/// segment.
		/// </summary>
		private List<RALREVANText> m_lst_pText_ConnectedCrossingLabels = new List<RALREVANText>();
		private List<LineSegment> m_lst_pLineSegment_ConnectedCrossings = new List<LineSegment>();
		
		private List<LineSegment> m_lst_pLineSegment_CrossingSegments = new List<LineSegment>();

		/// <summary>
		/// GetFloatDepth turns (int)value + 1 into a depth multiplier, so the order of these values
		/// sets the relative layering of the overlay parts.
		/// </summary>
		public enum LocalSpriteDepth
		{
			Label = 0,
			LabelBackground,
			Point,
			Path,
			CrossingSegment,
			COUNT,
			LAST = CrossingSegment,
		}

		/// <summary>
		/// Creates one square per point spec at its world position, coloured by CanSpawnPed, with
		/// the point's ID as a label at the same position.
		/// </summary>
		public void ShowPedFlowPoints(List<WorldObjectPedFlowPointSpec> lst_pPointSpecs, GameObject pGameObject_Parent)
		{
			// Non-empty list means the points are already shown; the input is ignored until
			// HidePedFlowPoints clears it.
			if (m_lst_pSprite_PedFlowPoints.Count == 0)
			{
				foreach (WorldObjectPedFlowPointSpec pPointSpec in lst_pPointSpecs)
				{
					tk2dSlicedSprite pSprite = TK2DFactory.Get.CreateSlicedSprite(string.Empty, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_BlackBorder_MiddleCenter, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, GetFloatDepth(LocalSpriteDepth.Point), pGameObject_Parent.transform);
					pSprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
					pSprite.SetPositionXY(WorldView.Get.GetWorldDisplacementFromGridDisplacement(pPointSpec.GridLocation));
					pSprite.SetDimensions(JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Size_Point.V2);

					if (pPointSpec.CanSpawnPed)
					{
						pSprite.SetColor(JSONData.Get.AssetMap_WB2D.PedFlowView2D.Point.Color_CanSpawnPedestrians.ToColor());
					}
					else
					{
						pSprite.SetColor(JSONData.Get.AssetMap_WB2D.PedFlowView2D.Point.Color_Default.ToColor());
					}
					
					m_lst_pSprite_PedFlowPoints.Add(pSprite);
					
					RALREVANText pText = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, GetFloatDepth(LocalSpriteDepth.Label), pGameObject_Parent.transform, MTLTK2D.Get.CurrentRenderLayer, pPointSpec.ID.ToString());
					pText.SetPositionXY(WorldView.Get.GetWorldDisplacementFromGridDisplacement(pPointSpec.GridLocation));
					// Resizes the square to the label's size, replacing the Size_Point dimensions
					// set above, so the square frames the ID text.
					pSprite.SetDimensions(pText.GetSize());
					
					m_lst_pText_PedFlowPointLabels.Add(pText);
				}
			}
		}
		
		public void HidePedFlowPoints()
		{
			// Sprites and labels are released through different helpers, but both lists end up
			// cleared, which re-enables ShowPedFlowPoints.
			MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_PedFlowPoints);
			RALREVANEngine.SafeDestroyAndClear(m_lst_pText_PedFlowPointLabels);
		}

		/// <summary>
		/// Creates, per point spec, a container holding a point square, a pole line running 800
		/// units down to a flag, and a flag box with the ID and elevation; flags of points sharing
		/// an x coordinate are stacked so they do not cover each other.
		/// </summary>
		public void ShowPedFlowPointFlags(List<WorldObjectPedFlowPointSpec> lst_pPointSpecs, GameObject pGameObject_Parent)
		{
			if (m_lst_pGameObject_PointSpecs.Count == 0)
			{
				// Maps a point's world x to the extra vertical offset for the next flag at that x;
				// keys are matched with ValueComparers.s_FloatCompare.
				Dictionary<float, float> dic_FlagX_FlagYOffset = new Dictionary<float, float>(ValueComparers.s_FloatCompare);

				foreach (WorldObjectPedFlowPointSpec pPointSpec in lst_pPointSpecs)
				{
					GameObject pGameObject_Flag = MTLTK2D.Get.CreateEmptyGameObject(string.Format("PointSpec : {0}", pPointSpec.ID), pGameObject_Parent);
					// The container sits at XY zero, so its children are placed using the world
					// positions computed from grid locations.
					pGameObject_Flag.transform.SetPositionXY(Vector2.zero);

					Vector2 vPoint = WorldView.Get.GetWorldDisplacementFromGridDisplacement(pPointSpec.GridLocation);
					float fX = vPoint.x;
					float fY = dic_FlagX_FlagYOffset.TryGetValueOrInsertAndReturnNew(fX);

					// The flag sits 800 units below the point, shifted further by the offset
					// stored for this x column.
					Vector2 vFlag = vPoint + new Vector2(0.0f, -800.0f + fY);
					
					tk2dSlicedSprite pSprite_Point = TK2DFactory.Get.CreateSlicedSprite(string.Empty, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_BlackBorder_MiddleCenter, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, GetFloatDepth(LocalSpriteDepth.Point), pGameObject_Flag.transform);
					pSprite_Point.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
					pSprite_Point.SetPositionXY(vPoint);
					pSprite_Point.SetDimensions(JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Size_Point.V2);

					if (pPointSpec.CanSpawnPed)
					{
						pSprite_Point.SetColor(JSONData.Get.AssetMap_WB2D.PedFlowView2D.Point.Color_CanSpawnPedestrians.ToColor());
					}
					else
					{
						pSprite_Point.SetColor(JSONData.Get.AssetMap_WB2D.PedFlowView2D.Point.Color_Default.ToColor());
					}

					// One random colour per flag, shared by the pole and the flag background so
					// each flag can be traced back to its point.
					Color pColorAlpha = new List<int>()
					{
						RALREVAN.Util.Math.GetRandomValueInRange(0, 255),
						RALREVAN.Util.Math.GetRandomValueInRange(0, 255),
						RALREVAN.Util.Math.GetRandomValueInRange(0, 255),
						225,
					}.ToColor();
					Color pColor = pColorAlpha;
					
					// The pole uses width 4 and the Point depth, from the point to the flag.
					LineSegment pSegment = new LineSegment(vPoint, vFlag, pColor, pColor, 4.0f, GetFloatDepth(LocalSpriteDepth.Point), pGameObject_Flag);
					pSegment.SetBorders1x(new List<float>(){0.0f, 0.0f, 0.0f, 0.0f}, new List<float>(){0.0f, 0.0f, 0.0f, 0.0f});

					tk2dSlicedSprite pSprite_Flag = TK2DFactory.Get.CreateSlicedSprite(string.Empty, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_BlackBorder_MiddleCenter, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, GetFloatDepth(LocalSpriteDepth.LabelBackground), pGameObject_Flag.transform);
					pSprite_Flag.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
					pSprite_Flag.SetPositionXY(vFlag);
					pSprite_Flag.SetColor(pColor);
					
					// Text is the ID padded with two spaces each side, then the elevation with one
					// decimal on a second line.
					RALREVANText pText_Flag = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, GetFloatDepth(LocalSpriteDepth.Label), pGameObject_Flag.transform, MTLTK2D.Get.CurrentRenderLayer, string.Format("  {0}  \n{1:F1}", pPointSpec.ID, pPointSpec.Elevation));
					pText_Flag.SetPositionXY(vFlag);
					// The flag box takes the text's size so it backs the whole label.
					pSprite_Flag.SetDimensions(pText_Flag.GetSize());
					
					// Lowers the offset for the next flag in this column by 1.5 label heights,
					// rounded. With a stored offset of 0 and a label 20 high, this flag sits 800
					// below its point, the offset becomes -30, and the next flag at that x sits
					// 830 below.
					fY -= Mathf.Round(1.5f * pText_Flag.GetSize().y);
					dic_FlagX_FlagYOffset[fX] = fY;

					m_lst_pGameObject_PointSpecs.Add(pGameObject_Flag);
				}
			}
		}
		
		public void HidePedFlowPointFlags()
		{
			RALREVANEngine.SafeDestroyAndClear(m_lst_pGameObject_PointSpecs);
		}
		
		/// <summary>
		/// Pairs each node with the one before it, walking each path from its last node to its
		/// first; only pairs where both nodes are point specs are drawn, as a Linear or a Circular
		/// path. Other path types draw nothing.
		/// </summary>
		public void ShowPedFlowPaths_PointSpecToPointSpec(List<WorldObjectPedFlowPathSpec> lst_pPathSpecs, GameObject pGameObject_Parent)
		{
			if (m_lst_pGameObject_Paths_PointSpecToPointSpec.Count == 0)
			{
				foreach (WorldObjectPedFlowPathSpec pPathSpec in lst_pPathSpecs)
				{
					// Stops at i = 1 because Nodes[i - 1] is needed; a path with fewer than two
					// nodes adds nothing.
					for (int i = pPathSpec.Nodes.Length - 1; i > 0; --i)
					{
						WorldObjectPedFlowNodeSpec pNodeSpec_Start = pPathSpec.Nodes[i];
						WorldObjectPedFlowNodeSpec pNodeSpec_End = pPathSpec.Nodes[i - 1];

						if (pNodeSpec_End is WorldObjectPedFlowPointSpec && pNodeSpec_Start is WorldObjectPedFlowPointSpec)
						{
							if (pPathSpec.PathType == WorldObjectPedFlowPathSpec.PathSpecType.Linear)
							{
								CreatePedFlowPaths_Linear(pGameObject_Parent, pNodeSpec_Start, pNodeSpec_End);
							}
							else if (pPathSpec.PathType == WorldObjectPedFlowPathSpec.PathSpecType.Circular)
							{
								// Radius and ControlPoint are nullable; .Value throws
								// InvalidOperationException if a Circular path lacks either.
								CreatePedFlowPaths_Circular(pGameObject_Parent, pNodeSpec_Start as WorldObjectPedFlowPointSpec, pNodeSpec_End as WorldObjectPedFlowPointSpec, pPathSpec.Radius.Value, pPathSpec.ControlPoint.Value);
							}
						}
					}
				}
			}
		}
		
		public void HidePedFlowPaths_PointSpecToPointSpec()
		{
			RALREVANEngine.SafeDestroyAndClear(m_lst_pGameObject_Paths_PointSpecToPointSpec);
		}
		
		/// <summary>
		/// For every adjacent node pair that joins a point and a crossing, in either order, draws
		/// two lines from the point to the crossing's two ends in one random colour.
		/// </summary>
		public void ShowPedFlowPaths_PointSpecToCrossingSpec(List<WorldObjectPedFlowPathSpec> lst_pPathSpecs, GameObject pGameObject_Parent)
		{
			if (m_lst_pLineSegment_Paths_PointSpecToCrossingSpec.Count == 0)
			{
				foreach (WorldObjectPedFlowPathSpec pPathSpec in lst_pPathSpecs)
				{
					for (int i = pPathSpec.Nodes.Length - 1; i > 0; --i)
					{
						WorldObjectPedFlowNodeSpec pNodeSpec_Start = pPathSpec.Nodes[i];
						WorldObjectPedFlowNodeSpec pNodeSpec_End = pPathSpec.Nodes[i - 1];

						// A new colour is made for every node pair, including pairs that draw
						// nothing.
						Color pColor = new Color(RALREVAN.Util.Math.GetRandomValueInRange(0.0f, 1.0f), RALREVAN.Util.Math.GetRandomValueInRange(0.0f, 1.0f), RALREVAN.Util.Math.GetRandomValueInRange(0.0f, 1.0f));
						pColor.a = 200.0f;
						
						if (pNodeSpec_End is WorldObjectPedFlowPointSpec && pNodeSpec_Start is WorldObjectPedFlowCrossingSpec)
						{
							WorldObjectPedFlowPointSpec pPointSpec = pNodeSpec_End as WorldObjectPedFlowPointSpec;
							WorldObjectPedFlowCrossingSpec pCrossingSpec = pNodeSpec_Start as WorldObjectPedFlowCrossingSpec;
							
							// A crossing whose two ends are the same grid location gets no lines.
							if (pCrossingSpec.GridLocation1 != pCrossingSpec.GridLocation2)
							{
								LineSegment pSegment1 = CreateLineSegmentWithOffsetToLocalRight(WorldView.Get.GetWorldDisplacementFromGridDisplacement(pPointSpec.GridLocation), WorldView.Get.GetWorldDisplacementFromGridDisplacement(pCrossingSpec.GridLocation1), pColor, pColor, 0.0f, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_PathWithCrossing.V2.x, pGameObject_Parent);
								LineSegment pSegment2 = CreateLineSegmentWithOffsetToLocalRight(WorldView.Get.GetWorldDisplacementFromGridDisplacement(pPointSpec.GridLocation), WorldView.Get.GetWorldDisplacementFromGridDisplacement(pCrossingSpec.GridLocation2), pColor, pColor, 0.0f, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_PathWithCrossing.V2.x, pGameObject_Parent);

								m_lst_pLineSegment_Paths_PointSpecToCrossingSpec.Add(pSegment1);
								m_lst_pLineSegment_Paths_PointSpecToCrossingSpec.Add(pSegment2);
							}
						}
						else if (pNodeSpec_End is WorldObjectPedFlowCrossingSpec && pNodeSpec_Start is WorldObjectPedFlowPointSpec)
						{
							WorldObjectPedFlowCrossingSpec pCrossingSpec = pNodeSpec_End as WorldObjectPedFlowCrossingSpec;
							WorldObjectPedFlowPointSpec pPointSpec = pNodeSpec_Start as WorldObjectPedFlowPointSpec;
							
							if (pCrossingSpec.GridLocation1 != pCrossingSpec.GridLocation2)
							{
								LineSegment pSegment1 = CreateLineSegmentWithOffsetToLocalRight(WorldView.Get.GetWorldDisplacementFromGridDisplacement(pPointSpec.GridLocation), WorldView.Get.GetWorldDisplacementFromGridDisplacement(pCrossingSpec.GridLocation1), pColor, pColor, 0.0f, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_PathWithCrossing.V2.x, pGameObject_Parent);
								LineSegment pSegment2 = CreateLineSegmentWithOffsetToLocalRight(WorldView.Get.GetWorldDisplacementFromGridDisplacement(pPointSpec.GridLocation), WorldView.Get.GetWorldDisplacementFromGridDisplacement(pCrossingSpec.GridLocation2), pColor, pColor, 0.0f, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_PathWithCrossing.V2.x, pGameObject_Parent);

								m_lst_pLineSegment_Paths_PointSpecToCrossingSpec.Add(pSegment1);
								m_lst_pLineSegment_Paths_PointSpecToCrossingSpec.Add(pSegment2);
							}
						}
					}
				}
			}
		}
		
		public void HidePedFlowPaths_PointSpecToCrossingSpec()
		{
			RALREVANEngine.SafeDestroyAndClear(m_lst_pLineSegment_Paths_PointSpecToCrossingSpec);
		}

		/// <summary>
		/// For each crossing index i of the walkable that is active, draws a line from each of its
		/// crossing locations to the ending point of every active path that starts at that
		/// crossing, with the label "C" plus i at the point end.
		/// </summary>
		public void ShowConnectedCrossing(WorldObjectPedFlowSpec pWorldObjectPedFlowSpec, WorldObject_Walkable pWorldObject_Walkable, GameObject pGameObject_Parent)
		{
			if (m_lst_pLineSegment_ConnectedCrossings.Count == 0)
			{
				for (int i = 0; i < pWorldObject_Walkable.ConnectedCrossings.Count; ++i)
				{
					// Null entries are skipped; their index still advances, so labels keep the
					// walkable's own crossing numbering.
					List<WorldObject_Walkable.CrossingData> lst_CrossingData = pWorldObject_Walkable.ConnectedCrossings[i];
					if (lst_CrossingData != null)
					{
						foreach (WorldObject_Walkable.CrossingData pCrossingData in lst_CrossingData)
						{
							WorldObjectPedFlowCrossingSpec pCrossingSpec = null;
							// Looks the crossing up by index i, so every entry of the same list
							// repeats the same crossing and paths; only CrossingLocation differs
							// between them.
							if (pWorldObject_Walkable.TryGetActiveCrossing(i, out pCrossingSpec))
							{
								List<WorldObjectPedFlowPathSpec> lst_pPathSpecs = pWorldObject_Walkable.GetActivePathsFromStartingNode(pCrossingSpec.ID);
								foreach (WorldObjectPedFlowPathSpec pPathSpec in lst_pPathSpecs)
								{
									if (pPathSpec.EndingNode is WorldObjectPedFlowPointSpec)
									{
										WorldObjectPedFlowPointSpec pPointSpec = pPathSpec.EndingNode as WorldObjectPedFlowPointSpec;
										
										// The crossing location is first taken from world to the
										// walkable's local grid space, then converted to a display
										// position like the point.
										Vector2 vLocation_Start = WorldView.Get.GetWorldDisplacementFromGridDisplacement(pWorldObject_Walkable.WorldToLocal(pCrossingData.CrossingLocation));
										Vector2 vLocation_End = WorldView.Get.GetWorldDisplacementFromGridDisplacement(pPointSpec.GridLocation);
										
										LineSegment pSegment = CreateLineSegmentWithOffsetToLocalRight(vLocation_Start, vLocation_End, JSONData.Get.AssetMap_WB2D.PedFlowView2D.Path.Path_CrossingToPoint.Color_Border.ToColor(), JSONData.Get.AssetMap_WB2D.PedFlowView2D.Path.Path_CrossingToPoint.Color_Fill.ToColor(), 0.0f, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x, pGameObject_Parent);
										m_lst_pLineSegment_ConnectedCrossings.Add(pSegment);
										
										RALREVANText pText = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, GetFloatDepth(LocalSpriteDepth.Label), pGameObject_Parent.transform, MTLTK2D.Get.CurrentRenderLayer, string.Format("C{0}", i));
										// Labels for several crossings that reach the same point
										// are placed at the same spot.
										pText.SetPositionXY(vLocation_End);
										m_lst_pText_ConnectedCrossingLabels.Add(pText);
									}
								}
							}
						}
					}
				}
			}
		}
		
		public void HideConnectedCrossing()
		{
			RALREVANEngine.SafeDestroyAndClear(m_lst_pLineSegment_ConnectedCrossings);
			RALREVANEngine.SafeDestroyAndClear(m_lst_pText_ConnectedCrossingLabels);
		}

		/// <summary>
		/// Draws one segment between the two grid locations of each active crossing of the
		/// walkable, at the CrossingSegment depth.
		/// </summary>
		public void ShowCrossingSegments(WorldObject_Walkable pWalkable, GameObject pGameObject_Parent)
		{
			if (m_lst_pLineSegment_CrossingSegments.Count == 0)
			{
				foreach (WorldObjectPedFlowCrossingSpec pCrossingSpec in pWalkable.GetActiveCrossings())
				{
					LineSegment pSegment = new LineSegment(WorldView.Get.GetWorldDisplacementFromGridDisplacement(pCrossingSpec.GridLocation1), WorldView.Get.GetWorldDisplacementFromGridDisplacement(pCrossingSpec.GridLocation2),
					                                       JSONData.Get.AssetMap_WB2D.PedFlowView2D.CrossingSegment.Color_Border.ToColor(), JSONData.Get.AssetMap_WB2D.PedFlowView2D.CrossingSegment.Color_Fill.ToColor(),
					                                       JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_CrossingSegment.V2.x, GetFloatDepth(LocalSpriteDepth.CrossingSegment), pGameObject_Parent);
					m_lst_pLineSegment_CrossingSegments.Add(pSegment);
				}
			}
		}
		
		public void HideCrossingSegments()
		{
			RALREVANEngine.SafeDestroyAndClear(m_lst_pLineSegment_CrossingSegments);
		}
		
		/// <summary>
		/// Each Hide empties its list, so after Destroy any Show method draws afresh.
		/// </summary>
		public void Destroy()
		{
            HidePedFlowPoints();
            HideConnectedCrossing();
            HidePedFlowPointFlags();
            HidePedFlowPaths_PointSpecToPointSpec();
            HidePedFlowPaths_PointSpecToCrossingSpec();
            HideCrossingSegments();
		}
		#endregion
		
		#region Private
		/// <summary>
		/// Scales the tuned debug depth separation by the micro-depths per world object and a layer
		/// factor of ((int)eDepth + 1) / 5 + 1. Label gives 1.2, LabelBackground 1.4, Point 1.6,
		/// Path 1.8 and CrossingSegment 2.0.
		/// </summary>
		private float GetFloatDepth(LocalSpriteDepth eDepth)
		{
			return JSONData.Get.Tuning_WB.DepthSeparationForDebugPedFlow * Sorting.Get.NumMicroDepthsPerWorldObject * (((int)eDepth + 1) / 5.0f + 1);
		}

		/// <summary>
		/// Builds a LineSegment at the Path depth, moved sideways by fOffset along the unit vector
		/// perpendicular to the line. Start and end must differ: with equal points the magnitude is
		/// zero and the direction becomes NaN.
		/// </summary>
		private LineSegment CreateLineSegmentWithOffsetToLocalRight(Vector2 vStartingPosition, Vector2 vEndingPosition, Color colorBorder, Color colorFill, float fOffset, float fWidth, GameObject pGameObject_Parent)
		{
			Vector2 vDifference = vEndingPosition - vStartingPosition;
			Vector2 vNormalized = vDifference / vDifference.magnitude;
			// A quarter turn about Z turns the line direction into its perpendicular; fOffset 0
			// leaves the line where it is.
			RALREVAN.Util.Math.RotateVectorAroundZ(ref vNormalized, (float)System.Math.PI / 2.0f);
			Vector2 vDisplacement = vNormalized * fOffset;
			
			return new LineSegment(vStartingPosition + vDisplacement, vEndingPosition + vDisplacement, colorBorder, colorFill, fWidth, GetFloatDepth(LocalSpriteDepth.Path), pGameObject_Parent);
		}
		
		/// <summary>
		/// Draws one straight offset segment between two point specs, with each end labelled by its
		/// node ID, all under one named container.
		/// </summary>
		private void CreatePedFlowPaths_Linear(GameObject pGameObject_Parent, WorldObjectPedFlowNodeSpec pNodeSpec_End, WorldObjectPedFlowNodeSpec pNodeSpec_Start)
		{
			WorldObjectPedFlowPointSpec pPointSpec_Start = pNodeSpec_Start as WorldObjectPedFlowPointSpec;
			WorldObjectPedFlowPointSpec pPointSpec_End = pNodeSpec_End as WorldObjectPedFlowPointSpec;
			
			Vector2 vLocation_Start = WorldView.Get.GetWorldDisplacementFromGridDisplacement(pPointSpec_Start.GridLocation);
			Vector2 vLocation_End = WorldView.Get.GetWorldDisplacementFromGridDisplacement(pPointSpec_End.GridLocation);
			
			// The container is named after both node IDs so each path can be picked out in the
			// scene hierarchy.
			GameObject pGameObject_Path = MTLTK2D.Get.CreateEmptyGameObject(string.Format("PathSpec : {0} -> {1}", pNodeSpec_Start.ID, pNodeSpec_End.ID), pGameObject_Parent);
			pGameObject_Path.transform.SetPositionXY(Vector2.zero);
			
			// Offset_PathFromPoint shifts the line sideways, so paths running both ways between
			// two points draw side by side.
			CreateLineSegmentWithOffsetToLocalRight(vLocation_Start, vLocation_End, JSONData.Get.AssetMap_WB2D.PedFlowView2D.Path.Path_PointToPoint.Color_Border.ToColor(), JSONData.Get.AssetMap_WB2D.PedFlowView2D.Path.Path_PointToPoint.Color_Fill.ToColor(), JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Offset_PathFromPoint.V2.x, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x, pGameObject_Path);

			RALREVANText pText_Start = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, GetFloatDepth(LocalSpriteDepth.Label), pGameObject_Path.transform, MTLTK2D.Get.CurrentRenderLayer, pNodeSpec_Start.ID.ToString());
			pText_Start.SetPositionXY(vLocation_Start);
			
			RALREVANText pText_End = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, GetFloatDepth(LocalSpriteDepth.Label), pGameObject_Path.transform, MTLTK2D.Get.CurrentRenderLayer, pNodeSpec_End.ID.ToString());
			pText_End.SetPositionXY(vLocation_End);
			
			// Only the container is tracked; the segment and both labels were created under it.
			m_lst_pGameObject_Paths_PointSpecToPointSpec.Add(pGameObject_Path);
		}

		/// <summary>
		/// Draws the circular arc between two point specs as ten offset straight segments, plus a
		/// yellow square at the circle centre.
		/// </summary>
		private void CreatePedFlowPaths_Circular(GameObject pGameObject_Parent, WorldObjectPedFlowPointSpec pPointSpec_End, WorldObjectPedFlowPointSpec pPointSpec_Start, float fRadius, Vector2 vGridLocation_ControlPoint)
		{
			GameObject pGameObject_Path = MTLTK2D.Get.CreateEmptyGameObject(string.Format("PathSpec : {0} -> {1}", pPointSpec_Start.ID, pPointSpec_End.ID), pGameObject_Parent);
			pGameObject_Path.transform.SetPositionXY(Vector2.zero);

			// Uses the same centre calculation as the circular walk, so the drawn arc follows the
			// route the walk computes from the same radius and control point.
			Vector2 vCenter = PersonAction_Walk_CircularCurve.CalculateCenterForCirclePath(pPointSpec_Start.GridLocation, pPointSpec_End.GridLocation, fRadius, vGridLocation_ControlPoint);
			
			tk2dSlicedSprite pSprite_Point = TK2DFactory.Get.CreateSlicedSprite(string.Empty, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_BlackBorder_MiddleCenter, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, GetFloatDepth(LocalSpriteDepth.Point), pGameObject_Path.transform);
			pSprite_Point.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			pSprite_Point.SetPositionXY(WorldView.Get.GetWorldDisplacementFromGridDisplacement(vCenter));
			pSprite_Point.SetDimensions(JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Size_Point.V2);
			pSprite_Point.SetColor(Color.yellow);

			// Atan2 returns angles in (-pi, pi]. The arc sweeps the shorter way around the circle,
			// as the walk does. For example, Start = pi/2 and End = 0 sweeps clockwise in steps
			// of -pi/20.
			float fTheta_Start = Mathf.Atan2(pPointSpec_Start.GridLocation.y - vCenter.y, pPointSpec_Start.GridLocation.x - vCenter.x);
			float fTheta_End = Mathf.Atan2(pPointSpec_End.GridLocation.y - vCenter.y, pPointSpec_End.GridLocation.x - vCenter.x);
			// Keeps the sweep within pi. With Start = 3pi/4 and End = -3pi/4 the difference is
			// -3pi/2, so End becomes 5pi/4 and the arc turns pi/2 counterclockwise through pi
			// instead of 3pi/2 clockwise.
			if (fTheta_End - fTheta_Start > Mathf.PI)
			{
				fTheta_End -= 2.0f * Mathf.PI;
			}
			else if (fTheta_End - fTheta_Start < -Mathf.PI)
			{
				fTheta_End += 2.0f * Mathf.PI;
			}
			
			// Ten steps sample eleven angles, from fTheta_Start at i = 0 to fTheta_End at i = 10.
			int iCount = 10;
			float fTheta_Step = (fTheta_End - fTheta_Start) / iCount;
			
			Vector2 vLocation_Start = Vector2.zero;
			Vector2 vLocation_End = Vector2.zero;
			for (int i = 0; i <= iCount; ++i)
			{
				float fTheta = fTheta_Start + i * fTheta_Step;
				
				if (i == 0)
				{
					// The first sample only seeds the start point; segments begin with the second
					// sample.
					vLocation_Start = PersonAction_Walk_CircularCurve.CalculateGridLocationFromAngle(fTheta, fRadius, vCenter);
				}
				else
				{
					// Points are computed in grid space on the circle and converted to display
					// positions per segment.
					vLocation_End = PersonAction_Walk_CircularCurve.CalculateGridLocationFromAngle(fTheta, fRadius, vCenter);
					
					Vector2 vPosition_Start = WorldView.Get.GetWorldDisplacementFromGridDisplacement(vLocation_Start);
					Vector2 vPosition_End = WorldView.Get.GetWorldDisplacementFromGridDisplacement(vLocation_End);
					
					CreateLineSegmentWithOffsetToLocalRight(vPosition_Start, vPosition_End, JSONData.Get.AssetMap_WB2D.PedFlowView2D.Path.Path_PointToPoint.Color_Border.ToColor(), JSONData.Get.AssetMap_WB2D.PedFlowView2D.Path.Path_PointToPoint.Color_Fill.ToColor(), JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Offset_PathFromPoint.V2.x, JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Width_Path.V2.x, pGameObject_Path);
					
					// The end of this segment becomes the start of the next, so the pieces join
					// end to end.
					vLocation_Start = vLocation_End;
				}
			}
			
			m_lst_pGameObject_Paths_PointSpecToPointSpec.Add(pGameObject_Path);
		}
		#endregion
	}
}
