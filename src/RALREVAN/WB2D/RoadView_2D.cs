/*
 * Builds and manages the 2D visuals for one road tile: a base sprite, decal and crosswalk sprites,
 * transition sprites toward neighboring roads, and debug overlays for pedestrian and traffic flow.
 * The constructor creates a shared static "Roads" parent once, then a per-road root with a
 * "Decals" child, and builds the base sprite unless visuals are suppressed. Pedestrian and traffic
 * overlay drawing is handed to two helper views that attach to this root. Crosswalks are tracked
 * per connection so each connection holds at most one. Update refreshes intersection state sprites
 * while the traffic helper reports them as shown.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB2D
{
  /// <summary>
  /// Creates visual per Object. There may be one or many visuals for a single object type.
  /// </summary>
  public class RoadView_2D : RALREVAN.WB.RoadView, IDestroyable, RALREVAN.WB.WorldObjectView
  {
    #region Constants.
    /// <summary>
    /// Added to the shared road depth when the base sprite is created, so the base is offset by
    /// this amount from other sprites placed at road depth.
    /// </summary>
    private const float m_fDepthBetweenBaseAndSides = .1f;
    #endregion

    #region Variables.
    /// <summary>
    /// The object in scene that all visuals for this view should be instantiated under.
    /// </summary>
    private GameObject m_pRootObject;
    
    /// <summary>
    /// Every decal made through CreateDecal, crosswalks included; the Color setter tints each of
    /// them along with the base sprite, and RemoveCrosswalk takes entries back out.
    /// </summary>
    private List<tk2dSprite> m_lst_pChildSprites = new List<tk2dSprite>();

    /// <summary>
    /// Holds at most one crosswalk sprite per connection; CreateCrosswalk removes an existing entry
    /// before adding a new one.
    /// </summary>
    private Dictionary<RALREVAN.WB.SpecConnections, tk2dSprite> m_dct_eConnection_to_pCrosswalkSprite = new Dictionary<RALREVAN.WB.SpecConnections, tk2dSprite>();

    /// <summary>
    /// Handles all visual elements pertaining to pedestrian navigation.
    /// </summary>
    private PedFlowView_2D m_pPedFlowView = new PedFlowView_2D();
    /// <summary>
    /// Draws traffic positions, points, connections and intersection states; its
    /// IsShowingIntersectionStates flag decides whether Update refreshes them each frame.
    /// </summary>
    private RoadFlowView_2D m_pRoadFlowView = new RoadFlowView_2D();

    /// <summary>
    /// Parent for decals not placed on the ground; SetMacroSortingDepth gives it the macro depth
    /// while the road root gets the ground depth.
    /// </summary>
    private GameObject m_pDecalParent;
    /// <summary>
    /// Sprites made by CreateTransitionAssetIfApplicable; destroyed and cleared at the start of
    /// each CreateTransitions call and in Destroy.
    /// </summary>
    private List<tk2dSprite> m_lst_pSprites_Transitions = new List<tk2dSprite>();

    /// <summary>
    /// Static root object to hold all roads in the scene under.
    /// </summary>
    private static GameObject s_pGameObject_RoadRoot;

    /// <summary>
    /// The sprite for the ground "base". This is for easy swapping/iterating in the future.
    /// </summary>
    private tk2dSprite m_pSprite_Main;
    #endregion

    #region Setup
    public RoadView_2D(RALREVAN.WB.RoadSpec pSpec)
    {
      // The shared parent is made once, under WorldView.Get.RootObject, so that root must exist
      // when the first road view is built; later roads reuse it.
      if (s_pGameObject_RoadRoot == null)
      {
        s_pGameObject_RoadRoot = MTLTK2D.Get.CreateEmptyGameObject("Roads", WorldView.Get.RootObject);
      }
      m_pRootObject = MTLTK2D.Get.CreateEmptyGameObject("RoadView", s_pGameObject_RoadRoot);

      // Decals that are not on the ground hang under this child, placed at (0,0) so their offsets
      // measure from the road root's origin.
      m_pDecalParent = MTLTK2D.Get.CreateEmptyGameObject("Decals", m_pRootObject);
      m_pDecalParent.transform.SetPositionXY(0, 0);

      // Must be set before CreateVisuals, which reads the spec's art and flip flag.
      m_pSpec = pSpec;

      // With visuals suppressed no base sprite is created, and Color, Show and Hide all use
      // m_pSprite_Main.
      if (RALREVAN.WB.RoadView.SuppressVisuals == false)
      {
        CreateVisuals();
      }
    }
    #endregion

    #region Interface: RALREVAN.WB.RoadView
    public Color Color
    {
      set
      {
        // Tints the base sprite and every decal, crosswalks included; transition sprites are not
        // in this list and keep their color.
        m_pSprite_Main.SetColor(value);
        foreach (tk2dSprite pSprite in m_lst_pChildSprites)
        {
          pSprite.SetColor(value);
        }
      }
    }
    public override void CreateVisuals()
    {
      // Uses only the first art asset of the default art spec, at road depth plus the base offset,
      // under the road root.
      m_pSprite_Main = TK2DFactory.Get.CreateSprite(null, m_pSpec.DefaultArtSpec.ArtAssetSpecs[0].Asset, RALREVAN.WB.RoadView.GetRoadDepth() + m_fDepthBetweenBaseAndSides, GetParentObject().transform);
      m_pSprite_Main.SetPositionXY(0, 0);
      m_pSprite_Main.FlipX = m_pSpec.Flipped;
    }

    /// <summary>
    /// Ground decals go under the road root at depth 0; others go under the Decals parent with a
    /// depth taken from their grid position. In both cases the decal is scaled into position,
    /// tinted, and added to the child list so later Color changes reach it.
    /// </summary>
    public tk2dSprite CreateDecal(string strDecalAsset, Vector2 vPixelLocation_4x, Color pColor, bool bOnGround = false)
    {
      tk2dSprite pDecal;
      if(bOnGround)
      {
        pDecal = TK2DFactory.Get.CreateSprite(null, strDecalAsset, 0, m_pRootObject.transform);
      }
      else
      {
        pDecal = TK2DFactory.Get.CreateSprite(null, strDecalAsset, 0, m_pDecalParent.transform);
        // Converts the 4x pixel location, taken relative to a zero origin, into a local grid
        // location for the depth calculation.
        Vector2 vLocalGridLocation = RALREVAN.WB.WorldGridMath.GetLocalGridLocationFromPixelLocation(Vector2i.zero, vPixelLocation_4x.ToV2I());
        // The x+y sum is set against the range 0 to twice RoadSize, so depth is interpolated by
        // how far across the road the decal lies. With RoadSize 4 the range is 0 to 8, and a decal
        // at local grid (1, 2) sits 3/8 of the way.
        float fAdditionalDepth = vLocalGridLocation.x + vLocalGridLocation.y;
        float fDepth = RALREVAN.Util.Math.GetInterpolatedValue(JSONData.Get.Tuning_WB.DepthSeparationForDebugPedFlow,
                                                      RALREVAN.WB.RoadView.GetRoadDepth(),
                                                      0,
                                                      RALREVAN.WB.RoadDataManager.Get.RoadSize * 2, // X + Y                                             
                                                      fAdditionalDepth,
                                                      true);
        pDecal.SetLocalDepth(fDepth);
      }
      // Offsets are given at 4x, so they are scaled by a quarter of the world scale factor's x.
      // With a factor of 2, (40, 20) becomes (20, 10).
      pDecal.SetPositionXY(vPixelLocation_4x * (JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x / 4.0f));
      pDecal.SetColor(pColor);
      m_lst_pChildSprites.Add(pDecal);
      return pDecal;
    }

    public override void CreateTransitions(RALREVAN.WB.RoadSpec pNeighbor_N, RALREVAN.WB.RoadSpec pNeighbor_E, RALREVAN.WB.RoadSpec pNeighbor_S, RALREVAN.WB.RoadSpec pNeighbor_W)
    {
      // Earlier transition sprites are destroyed first so repeated calls do not stack them; each
      // of the four sides is then tried in turn.
      MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_Transitions);
      CreateTransitionAssetIfApplicable(pNeighbor_N, "N", "S");
      CreateTransitionAssetIfApplicable(pNeighbor_E, "E", "W");
      CreateTransitionAssetIfApplicable(pNeighbor_W, "W", "E");
      CreateTransitionAssetIfApplicable(pNeighbor_S, "S", "N");
    }

    public GameObject GetParentObject()
    {
      return m_pRootObject;
    }
    public void SetMacroSortingDepth(int iMacroSortingDepth, bool bPushGroundLayersToBack = true)
    {
      // The root always goes to the ground depth, and only the Decals parent takes the macro
      // sorting depth.
      m_pRootObject.transform.SetGlobalDepth(SpriteDepths.Get.InGame_Ground);
      m_pDecalParent.transform.SetGlobalDepth(iMacroSortingDepth);
    }

    public void Show()
    {
      // Show and Hide act only on the base sprite; decals, crosswalks and transitions keep their
      // state.
      m_pSprite_Main.Show();
    }

    public void Hide()
    {
      m_pSprite_Main.Hide();
    }

    public void SetViewPositionFromGridLocationAndFlipStatus(Vector2i vGridLocation, bool bFlipped)
    {
      // Stored because the traffic overlays and UpdateIntersectionStates read it, so this must run
      // before them.
      m_vGridLocation = vGridLocation;
      GetParentObject().transform.SetPositionXY(WorldView.Get.GetWorldPositionFromGridLocation(vGridLocation));
    }

    public void Notify_Selected() { }
    public void Notify_Deselected() { }
    public void Notify_BeingPlaced(bool bCanPlaceHere) { }
    public void Notify_DoneBeingPlaced() { }
    public void Notify_UniqueObjectHeldOver() { }
    public void Notify_UniqueObjectHeldOver_Finished() { }
    public void Notify_UniqueWorldObjectBegan() { }
    public void Notify_UniqueWorldObjectEnded() { }
    public void Update(float fDeltaTime)
    {
      // Intersection state sprites are refreshed only while the traffic helper reports them as
      // shown.
      if(m_pRoadFlowView.IsShowingIntersectionStates)
      {
        UpdateIntersectionStates();
      }
    }
    public void Destroy()
    {
      // Transitions and the base sprite are destroyed before the helper views and the root object
      // that parents them.
      MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_Transitions);
      MTLTK2D.SafeDestroy(ref m_pSprite_Main);

      m_lst_pChildSprites = null;
      m_pPedFlowView.Destroy();
      m_pRoadFlowView.Destroy();
      MTLTK2D.SafeDestroy(ref m_pRootObject);
    }

    public void ShowPedFlowPoints(RALREVAN.WB.WorldObjectPedFlowSpec pWorldObjectPedFlowSpec)
    {
      // Pedestrian point overlays always use the points of phase L1.
      m_pPedFlowView.ShowPedFlowPoints(pWorldObjectPedFlowSpec.GetPointsForPhase(RALREVAN.WB.WorldObject.Phase.L1), GetParentObject());
    }

    public void HidePedFlowPoints()
    {
      m_pPedFlowView.HidePedFlowPoints();
    }

    public void ShowPedFlowPointFlags(RALREVAN.WB.WorldObjectPedFlowSpec pWorldObjectPedFlowSpec)
    {
      m_pPedFlowView.ShowPedFlowPointFlags(pWorldObjectPedFlowSpec.GetPointsForPhase(RALREVAN.WB.WorldObject.Phase.L1), GetParentObject());
    }

    public void HidePedFlowPointFlags()
    {
      m_pPedFlowView.HidePedFlowPointFlags();
    }

    public void ShowPedFlowPaths_PointToPoint(RALREVAN.WB.WorldObjectPedFlowSpec pWorldObjectPedFlowSpec, RALREVAN.WB.WorldObject_Walkable pWorldObject_Walkable)
    {
      // Paths come from the walkable object's active paths rather than from the pedestrian flow
      // spec.
      m_pPedFlowView.ShowPedFlowPaths_PointSpecToPointSpec(pWorldObject_Walkable.GetActivePaths(), GetParentObject());
    }

    public void HidePedFlowPaths_PointToPoint()
    {
      m_pPedFlowView.HidePedFlowPaths_PointSpecToPointSpec();
    }

    public void ShowPedFlowPaths_PointToCrossing(RALREVAN.WB.WorldObjectPedFlowSpec pWorldObjectPedFlowSpec, RALREVAN.WB.WorldObject_Walkable pWorldObject_Walkable)
    {
      m_pPedFlowView.ShowPedFlowPaths_PointSpecToCrossingSpec(pWorldObject_Walkable.GetActivePaths(), GetParentObject());
    }

    public void HidePedFlowPaths_PointToCrossing()
    {
      m_pPedFlowView.HidePedFlowPaths_PointSpecToCrossingSpec();
    }

    public void ShowPedFlowConnectedCrossings(RALREVAN.WB.WorldObjectPedFlowSpec pWorldObjectPedFlowSpec, RALREVAN.WB.WorldObject_Walkable pWorldObject_Walkable)
    {
      m_pPedFlowView.ShowConnectedCrossing(pWorldObjectPedFlowSpec, pWorldObject_Walkable, GetParentObject());
    }

    public void HidePedFlowConnectedCrossings()
    {
      m_pPedFlowView.HideConnectedCrossing();
    }

    public void ShowCrossingSegments(RALREVAN.WB.WorldObject_Walkable pWorldObject_Walkable)
    {
      m_pPedFlowView.ShowCrossingSegments(pWorldObject_Walkable, GetParentObject());
    }

    public void HideCrossingSegments()
    {
      m_pPedFlowView.HideCrossingSegments();
    }

    public void ShowPositions(RALREVAN.WB.TrafficPointData pTrafficData)
    {
      // The traffic overlays place their sprites using m_vGridLocation, so the view position must
      // be set first.
      m_pRoadFlowView.ShowRoadPositions(pTrafficData, m_vGridLocation, GetParentObject());
    }

    public void ShowPoint(RALREVAN.WB.RoadFlowManager.RoadPoint pPoint, bool bIsEnd = false)
    {
      m_pRoadFlowView.ShowRoadPoint(pPoint, m_vGridLocation, GetParentObject(), bIsEnd);
    }

    public void ShowCustom(Vector2 vPosition)
    {
      m_pRoadFlowView.ShowCustomPoint(vPosition, m_vGridLocation, GetParentObject());
    }

    public void HidePositions()
    {
      m_pRoadFlowView.HideRoadPositions();
    }

    public void ShowConnections(Dictionary<RALREVAN.WB.SpecConnections, RALREVAN.WB.RoadObject> dct_eConnection_to_pNeighbor, RALREVAN.WB.RoadObject pRoad)
    {
      m_pRoadFlowView.ShowRoadConnections(dct_eConnection_to_pNeighbor, pRoad, GetParentObject());
    }

    public void HideConnections()
    {
      m_pRoadFlowView.HideRoadConnections();
    }

    public void ShowIntersectionStates(RALREVAN.WB.TrafficPointData pTrafficData)
    {
      m_pRoadFlowView.ShowIntersectionStates(pTrafficData, Spec, GetParentObject());
    }

    public void UpdateIntersectionStates()
    {
      // Looks up whatever world object covers this view's grid location and reads its traffic
      // points. That location must hold a RoadObject, because the as-cast result is dereferenced
      // directly.
      RALREVAN.WB.TrafficPointData pTrafficData = (WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(m_vGridLocation) as RALREVAN.WB.RoadObject).TrafficPoints;
      m_pRoadFlowView.UpdateIntersectionStates(pTrafficData, Spec, GetParentObject());
    }

    public void HideIntersectionStates(RALREVAN.WB.TrafficPointData pTrafficData)
    {
      m_pRoadFlowView.HideIntersectionStates(pTrafficData);
    }

    /// <summary>
    /// Chooses orientation S for north and south and W for east and west, picks the tuned offset
    /// for the side, and with bOffset shifts it by the centered offset with per-side signs. For
    /// example, South with offset (10, 20), centered offset (3, 4) and multipliers (1, 1) gives
    /// (13, 24); North with the same numbers and multipliers (-1, -1) gives (7, 16).
    /// </summary>
    public override void CreateCrosswalk(RALREVAN.WB.SpecConnections eConnection, bool bOffset)
    {
      // An existing crosswalk on this connection is removed so the old sprite is not left behind
      // when the map entry is overwritten.
      if(m_dct_eConnection_to_pCrosswalkSprite.ContainsKey(eConnection))
      {
        RemoveCrosswalk(eConnection);
      }

      string strOrientation;
      float[] ary_fPositionPixelOffset;
      int[] ary_fOiginOffsetMultiplier;
      
      if(eConnection == RALREVAN.WB.SpecConnections.North || eConnection == RALREVAN.WB.SpecConnections.South)
      {
        strOrientation = "S";
        if(eConnection == RALREVAN.WB.SpecConnections.North)
        {
          ary_fPositionPixelOffset = JSONData.Get.Tuning_WB2D.Crosswalks.NorthPixelOffset_4x;
          ary_fOiginOffsetMultiplier = new int[] { -1, -1 };
        }
        else
        {
          ary_fPositionPixelOffset = JSONData.Get.Tuning_WB2D.Crosswalks.SouthPixelOffset_4x;
          ary_fOiginOffsetMultiplier = new int[] { 1, 1 };
        }
      }
      else
      {
        strOrientation = "W";
        if(eConnection == RALREVAN.WB.SpecConnections.East)
        {
          ary_fPositionPixelOffset = JSONData.Get.Tuning_WB2D.Crosswalks.EastPixelOffset_4x;
          ary_fOiginOffsetMultiplier = new int[] { 1, -1 };
        }
        else
        {
          ary_fPositionPixelOffset = JSONData.Get.Tuning_WB2D.Crosswalks.WestPixelOffset_4x;
          ary_fOiginOffsetMultiplier = new int[] { -1, 1 };
        }

      }

      // The asset name is the tuned prefix with the orientation letter appended.
      string strAssetName = JSONData.Get.Tuning_WB2D.Crosswalks.AssetPrefix + strOrientation;
      Vector2 vPixelOffset;
      if(bOffset)
      {
        float[] ary_fCenterOffet = JSONData.Get.Tuning_WB2D.Crosswalks.CenteredPixelOffset_4x;          
        vPixelOffset = new Vector2(ary_fPositionPixelOffset[0] + ary_fCenterOffet[0] * ary_fOiginOffsetMultiplier[0],
                                   ary_fPositionPixelOffset[1] + ary_fCenterOffet[1] * ary_fOiginOffsetMultiplier[1]);
      }
      else
      {
        vPixelOffset = new Vector2(ary_fPositionPixelOffset[0], ary_fPositionPixelOffset[1]);
      }

      // Made as a ground decal, so it sits under the road root at depth 0 rather than under the
      // Decals parent, and it is still tinted by the Color setter.
      tk2dSprite pCrosswalkSprite = CreateDecal(strAssetName, vPixelOffset, Color.white, true);
      
      m_dct_eConnection_to_pCrosswalkSprite[eConnection] = pCrosswalkSprite;
    }

    /// <summary>
    /// Does nothing when the connection has no crosswalk. Otherwise the sprite is taken out of the
    /// child list before it is destroyed, so Color no longer reaches it.
    /// </summary>
    public override void RemoveCrosswalk(RALREVAN.WB.SpecConnections eConnection)
    {
      tk2dSprite pCrosswalk;      
      if(m_dct_eConnection_to_pCrosswalkSprite.TryGetValue(eConnection, out pCrosswalk))
      {
        m_lst_pChildSprites.Remove(pCrosswalk);
        MTLTK2D.SafeDestroy(ref pCrosswalk);
        m_dct_eConnection_to_pCrosswalkSprite.Remove(eConnection);
      }
    }

    /// <summary>
    /// A sprite is added only when a transition map exists, a neighbor is present and this road
    /// connects in that direction. The asset is looked up by this road's ID prefix, then by
    /// direction, then by the neighbor's ID prefix, and any missing step leaves no sprite.
    /// </summary>
    private void CreateTransitionAssetIfApplicable(RALREVAN.WB.RoadSpec pNeighbor, string strDirection, string strOppositeDirection)
    {
      bool bAssetSpecExists_Road = JSONData.Get.AssetMap_WB2D.RoadTransitions != null;
      bool bNeighborWasNull = pNeighbor == null;
      bool bHasConnectionDirection = Spec.HasConnectionDirection(strDirection);
      if (bAssetSpecExists_Road && bNeighborWasNull == false && bHasConnectionDirection)
      {
        Dictionary<string, JSON_AssetMap_WB2D.JSON_RoadTransition> pDictionaryForRoadType = JSONData.Get.AssetMap_WB2D.RoadTransitions.TryGetValueOrReturnDefault(Spec.UniqueWorldObjectID_Prefix);
        if (pDictionaryForRoadType != null)
        {
          JSON_AssetMap_WB2D.JSON_RoadTransition pSpecForDirection = pDictionaryForRoadType.TryGetValueOrReturnDefault(strDirection);
          if (pSpecForDirection != null)
          {
            string strAssetName = pSpecForDirection.RoadTypeToAsset.TryGetValueOrReturnDefault(pNeighbor.UniqueWorldObjectID_Prefix);
            if (strAssetName != null)
            {
              tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(null, strAssetName, 0, GetParentObject().transform);
              pSprite.SetPositionXY(Vector2.zero);
              // Uses the global road-transition depth rather than a depth relative to the road
              // root.
              pSprite.SetGlobalDepth(SpriteDepths.Get.InGame_RoadTransitions);
              m_lst_pSprites_Transitions.Add(pSprite);
              // The flip comes from the per-direction transition entry, not from the road spec's
              // own flip flag.
              pSprite.FlipX = pSpecForDirection.Flip;
            }
          }
        }
      }
    }
    #endregion
  }
}
