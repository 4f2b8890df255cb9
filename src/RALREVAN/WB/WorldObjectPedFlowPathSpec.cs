/*
 * Describes one pedestrian-flow path as a weighted object. It holds an ordered array of node
 * specs, the phases it belongs to, a Linear or Circular shape, and visual-ID lists that switch it
 * on or off. It is built either from a proto path or from a start and end node through
 * SharedConstructor. The proto path's node entries are resolved against per-type node lists the
 * caller has already built. After construction the class offers only read access plus IsEnabled,
 * which reads the visual-ID lists that only the proto constructor fills.
 */
#region Header

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace RALREVAN.WB
{
  //--------//
  // public //
  //--------//

  public class WorldObjectPedFlowPathSpec : RALREVAN.Util.Math.WeightedObject
  {
    /// <summary>
    /// Resolves the proto path into existing node references, so every node it names must already
    /// be in ary_lst_pNodeSpecs. The shape is always Linear here, and no radius or control point is
    /// set.
    /// </summary>
    public WorldObjectPedFlowPathSpec(
      Proto.Structure.Path pProtoPath,
      List<WorldObjectPedFlowNodeSpec>[] ary_lst_pNodeSpecs
    )
    {
      int iPhaseCount = pProtoPath.Phases.Count;

      m_lst_ePhases = new List<WorldObject.Phase>(iPhaseCount);

      for (int i = 0; i < iPhaseCount; i++)
      {
        // Enum.Parse is case-sensitive and throws if a phase string is not a member name of
        // WorldObject.Phase, so one bad entry aborts construction.
        WorldObject.Phase ePhase = (WorldObject.Phase)System.Enum.Parse(
          typeof(WorldObject.Phase),
          pProtoPath.Phases[i]
        );

        m_lst_ePhases.Add(ePhase);
      }

      int iNodeCount = pProtoPath.Nodes.Count;
      m_ary_pNodes = new WorldObjectPedFlowNodeSpec[iNodeCount];

      for (int i = 0; i < iNodeCount; i++)
      {
        WorldObjectPedFlowNodeSpec.NodeID pNodeID =
          new WorldObjectPedFlowNodeSpec.NodeID(pProtoPath.Nodes[i]);

        // The outer array is indexed by node type and each inner list by id, so a list's index
        // must equal its node's id. For example, a node whose type casts to 1 with id 3 is read
        // from ary_lst_pNodeSpecs[1][3].
        WorldObjectPedFlowNodeSpec pNodeSpec = ary_lst_pNodeSpecs[(int)pNodeID.type][pNodeID.id];

        m_ary_pNodes[i] = pNodeSpec;
      }

      Weight = pProtoPath.Weight;
      m_ePathType = PathSpecType.Linear;

      // Enable/Disable VisualIDs.
      iNodeCount = pProtoPath.EnableOnVisualIDs.Count;
      // Proto order is kept and duplicates are copied as they are; a duplicate only makes
      // IsEnabled test the same id twice.
      for (int i = 0; i < iNodeCount; i++)
      {
        m_lst_strEnableOnVisualIDs.Add(pProtoPath.EnableOnVisualIDs[i]);
      }

      iNodeCount = pProtoPath.DisableOnVisualIDs.Count;
      for (int i = 0; i < iNodeCount; i++)
      {
        m_lst_strDisableOnVisualIDs.Add(pProtoPath.DisableOnVisualIDs[i]);
      }
    }

    /// <summary>
    /// Linear path of exactly two nodes; Radius and ControlPoint stay null.
    /// </summary>
    public WorldObjectPedFlowPathSpec(
      WorldObjectPedFlowNodeSpec pNodeStart,
      WorldObjectPedFlowNodeSpec pNodeEnd,
      int iWeight = 1,
      bool bCrossesRoad = false
    )
    {
      // Delegate construction.
      SharedConstructor(pNodeStart, pNodeEnd, PathSpecType.Linear, iWeight, bCrossesRoad);
    }

    /// <summary>
    /// Circular path between two nodes. The radius and grid-space control point are stored after
    /// SharedConstructor, and this is the only constructor that makes Radius and ControlPoint
    /// non-null.
    /// </summary>
    public WorldObjectPedFlowPathSpec(
      WorldObjectPedFlowNodeSpec pNodeStart,
      WorldObjectPedFlowNodeSpec pNodeEnd,
      float fRadius,
      Vector2 vGridLocation_ControlPoint,
      int iWeight = 1,
      bool bCrossesRoad = false
    )
    {
      // Delegate initialization.
      SharedConstructor(pNodeStart, pNodeEnd, PathSpecType.Circular, iWeight, bCrossesRoad);

      // Optional data.
      m_fRadius = fRadius;
      m_vGridLocation_ControlPoint = vGridLocation_ControlPoint;
    }

    // Properties:

    public WorldObjectPedFlowNodeSpec StartingNode
    {
      get { return m_ary_pNodes[0]; }
    }

    public WorldObjectPedFlowNodeSpec EndingNode
    {
      // Reads the last array element; like StartingNode, it throws if a proto path listed no
      // nodes.
      get { return m_ary_pNodes[m_ary_pNodes.Length - 1]; }
    }

    public WorldObjectPedFlowNodeSpec[] Nodes
    {
      get { return m_ary_pNodes; }
    }

    public bool CrossesRoad
    {
      get { return m_bCrossesRoad; }
    }

    public List<WorldObject.Phase> Phases
    {
      get { return m_lst_ePhases; }
    }

    public PathSpecType PathType
    {
      get { return m_ePathType; }
    }

    /// <summary>
    /// Null for every Linear path, so check PathType or HasValue before use.
    /// </summary>
    public float? Radius
    {
      get { return m_fRadius; }
    }

    public Vector2? ControlPoint
    {
      get { return m_vGridLocation_ControlPoint; }
    }

    //---------//
    // methods //
    //---------//

    /// <summary>
    /// We assume that we want a lazy evaluation and that early aborts need no stats to be generated.
    /// It has the effect that if a disable is encountered, it doesn't bother figuring out if an
    /// enable would also be satisfied.
    /// </summary>
    public bool IsEnabled(HashSet<string> set_strActiveVisualIds)
    {
      // Disables win over enables. With disable list {A}, enable list {B} and active set {A, B},
      // the loop below returns false before the enable list is read.
      int iCount = m_lst_strDisableOnVisualIDs.Count;
      if (set_strActiveVisualIds != null)
      {
        // Lazy evaluation.  Assume nothing further needs to happen if you are going to be disabled.
        for (int i = 0; i < iCount; i++)
        {
          if (set_strActiveVisualIds.Contains(m_lst_strDisableOnVisualIDs[i]))
          {
            return false;
          }
        }
      }

      iCount = m_lst_strEnableOnVisualIDs.Count;
      if (iCount == 0)
      {
        // We may have it so the path is always enabled unless overriden by a VisualID specific disable.
        return true;
      }

      // A null active set disables any path that has enable ids, since none of them can match.
      if (set_strActiveVisualIds != null)
      {
        for (int i = 0; i < iCount; i++)
        {
          if (set_strActiveVisualIds.Contains(m_lst_strEnableOnVisualIDs[i]))
          {
            return true;
          }
        }
      }

      // We found that you cannot be enabled.
      return false;
    }

    //-----------------//
    // private section //
    //-----------------//

    // types:

    public enum PathSpecType
    {
      Linear,
      Circular,
    };

    // data members:

    WorldObjectPedFlowNodeSpec[] m_ary_pNodes;

    bool m_bCrossesRoad;

    PathSpecType m_ePathType;

    // optional data members:

    float? m_fRadius;
    Vector2? m_vGridLocation_ControlPoint;

    /// <summary>
    /// Allocated at declaration because the proto constructor appends to them without allocating,
    /// and IsEnabled reads their Count on every path whichever constructor built it.
    /// </summary>
    private List<string> m_lst_strEnableOnVisualIDs = new List<string>();
    private List<string> m_lst_strDisableOnVisualIDs = new List<string>();
    List<WorldObject.Phase> m_lst_ePhases;

    // methods:

    private void SharedConstructor(
      WorldObjectPedFlowNodeSpec pNodeStart,
      WorldObjectPedFlowNodeSpec pNodeEnd,
      PathSpecType ePathType,
      int iWeight,
      bool bCrossesRoad
    )
    {
      // Start and end become elements 0 and 1, which StartingNode and EndingNode read.
      m_ary_pNodes = new WorldObjectPedFlowNodeSpec[]{
        pNodeStart,
        pNodeEnd,
      };

      Weight = iWeight;

      m_bCrossesRoad = bCrossesRoad;

      m_ePathType = ePathType;

      // Paths built without a proto take part only in phase L1.
      m_lst_ePhases = new List<WorldObject.Phase>(1);
      m_lst_ePhases.Add(WorldObject.Phase.L1);
    }
  }
}
