/*
 * Describes one pedestrian-flow point node: its grid location, elevation, wait time in seconds,
 * spawn permission, phases, an optional merged animation graph and visual-ID lists. The protected
 * constructor converts proto data, turning pixel coordinates into grid coordinates and time text
 * into seconds. The public constructor builds a Point-type node in phase L1 with no wait and no
 * animation graph. Only the spawn permission can change after construction.
 */
#region Header

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace RALREVAN.WB
{
  //----------//
  // public   //
  //----------//

  public class WorldObjectPedFlowPointSpec : WorldObjectPedFlowNodeSpec
  {
    protected WorldObjectPedFlowPointSpec(Proto.Structure.Point pProtoPoint, Vector2i vTextureSize_4x) :
      base(new NodeID(pProtoPoint.ID))
    {
      // The pixel center coordinates are cast to int, which truncates toward zero, before the
      // pixel-to-grid conversion that uses vTextureSize_4x.
      m_vGridLocation = WorldGridMath.GetLocalGridLocationFromPixelLocation(
        vTextureSize_4x,
        new Vector2i((int)pProtoPoint.PixelCenter.X, (int)pProtoPoint.PixelCenter.Y)
      );

      // The wait text is read in the D_H_M_S format and stored as whole seconds.
      m_iWaitDuration = RALREVAN.Util.Text.GetSecondsFromTimeText(
        pProtoPoint.WaitDuration,
        RALREVAN.Util.Text.TimeFormat.D_H_M_S
      );

      m_bCanSpawnPed = pProtoPoint.CanSpawnPed;

      // Elevation is taken from the PSOID field as it stands.
      m_fElevation = pProtoPoint.PSOID;

      // Phases.
      m_lst_ePhases = new List<WorldObject.Phase>();
      int iPhaseCount = pProtoPoint.Phases.Count;
      for (int iPhase = 0; iPhase < iPhaseCount; iPhase++)
      {
        WorldObject.Phase ePhase = (WorldObject.Phase)System.Enum.Parse(
          typeof( WorldObject.Phase ),
          pProtoPoint.Phases[iPhase]
        );
        m_lst_ePhases.Add(ePhase);
      }

      // Animation Graph.
      if (pProtoPoint.AnimGraphs.Count > 0)
      {
        // Built only when the proto lists graphs. AnimGraph is otherwise null, including for every
        // point made by the public constructor.
        m_pAnimGraph = new AnimationGraph();

        iPhaseCount = pProtoPoint.AnimGraphs.Count;
        for (int iPhase = 0; iPhase < iPhaseCount; iPhase++)
        {
          Proto.Structure.AnimGraph pProtoAnimGraph = pProtoPoint.AnimGraphs[iPhase];
          // Each named graph from the constructed set is merged into this single graph, so the
          // names must already be present there.
          m_pAnimGraph.Merge(JSONData.Get.AnimGraph.ConstructedGraphs[pProtoAnimGraph.Name]);
          // Direction is overwritten on every pass, so with two entries the second entry's
          // direction is the one kept.
          m_pAnimGraph.Direction = (Direction_2D_Compass_8Way)pProtoAnimGraph.Direction;
        }
        // Rebuild runs once, after all merges are done.
        m_pAnimGraph.Rebuild();
      }
      // Enable/Disable VisualIDs.
      int iCount = pProtoPoint.EnableOnVisualIDs.Count;
      if (iCount > 0)
      {
        // The inherited lists are replaced only when the proto has entries; otherwise they keep
        // whatever the base type assigned.
        m_lst_strEnableOnVisualIDs = new List<string>();
      }
      for (int i = 0; i < iCount; i++)
      {
        m_lst_strEnableOnVisualIDs.Add(pProtoPoint.EnableOnVisualIDs[i]);
      }

      iCount = pProtoPoint.DisableOnVisualIDs.Count;
      if (iCount > 0)
      {
        m_lst_strDisableOnVisualIDs = new List<string>();
      }
      for (int i = 0; i < iCount; i++)
      {
        m_lst_strDisableOnVisualIDs.Add(pProtoPoint.DisableOnVisualIDs[i]);
      }
    }

    public WorldObjectPedFlowPointSpec(
      Vector2 vGridLocation,
      int iPointID,
      bool bCanSpawnPed,
      float fElevation
    ) :
      base(new NodeID(iPointID, WorldObjectPedFlowNodeSpec.Type.Point))
    {
      // Points made this way never wait and take part only in phase L1.
      m_iWaitDuration = 0;
      m_bCanSpawnPed = bCanSpawnPed;
      m_vGridLocation = vGridLocation;
      m_fElevation = fElevation;

      // Phases.
      m_lst_ePhases = new List<WorldObject.Phase>();
      this.m_lst_ePhases.Add(WorldObject.Phase.L1);
    }

    public Vector2 GridLocation
    {
      get { return m_vGridLocation; }
    }

    public int WaitDuration
    {
      get { return m_iWaitDuration; }
    }

    public AnimationGraph AnimGraph
    {
      get { return m_pAnimGraph; }
    }

    public bool CanSpawnPed
    {
      get { return m_bCanSpawnPed; }
    }

    public float Elevation
    {
      get { return m_fElevation; }
    }

    /// <summary>
    /// The only setter, so spawn permission can change after construction while every other value
    /// stays fixed.
    /// </summary>
    public void SetCanSpawnPed(bool bCanSpawnPed)
    {
      this.m_bCanSpawnPed = bCanSpawnPed;
    }

    //----------//
    // private  //
    //----------//

    // data members:

    Vector2 m_vGridLocation;

    int m_iWaitDuration;

    AnimationGraph m_pAnimGraph;

    bool m_bCanSpawnPed;

    float m_fElevation;
  }
}
