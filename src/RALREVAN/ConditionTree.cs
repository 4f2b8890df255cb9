/*
 * Stores a boolean condition as a binary tree of And, Or and Leaf nodes, where each operator's
 * truth value is derived from its two children. SetTruthValueAndPropagateToAncestors sets a node's
 * value and recomputes its ancestors only while values keep changing, then reports whether the
 * root flipped. JoinTrees places two trees under a new operator, and GetReducedTree cuts the tree
 * down to the false nodes that still keep it from being true. PrintTree logs the tree with each
 * node's value.
 */
namespace RALREVAN
{
  public class ConditionTree
  {
    public ConditionNode RootNode;
    public System.Collections.Generic.List<ConditionNode> LeafNodes;
    public System.Collections.Generic.List<ConditionNode> AllNodes;
    /// <summary>
    /// NodeHandler builds the nodes from the string; the tree keeps the root it returns and takes
    /// over its leaf and node lists.
    /// </summary>
    public ConditionTree(string strCondition)
    {
      NodeHandler pNodeHandler;
      pNodeHandler = new NodeHandler();
      RootNode = pNodeHandler.CreateNode(strCondition);
      LeafNodes = pNodeHandler.Leaves;
      AllNodes = pNodeHandler.AllNodes;
    }
    private ConditionTree() { }
    public bool TruthValue { get { return RootNode.TruthValue; } }
    /// <summary>
    /// Hangs both roots under a new eOperator node and computes that node's value from them. The
    /// joined tree reuses the first child's LeafNodes and AllNodes lists and appends the second
    /// child's to them, so those lists are shared rather than copied. Both caller references are
    /// set to null.
    /// </summary>
    public static ConditionTree JoinTrees(ref ConditionTree pChildTree1, ref ConditionTree pChildTree2, ConditionNode.NodeType eOperator)
    {
      ConditionTree pJoinedTree;
      pJoinedTree = new ConditionTree();
      pJoinedTree.RootNode = new ConditionNode(eOperator);
      pJoinedTree.RootNode.LeftNode = pChildTree1.RootNode;
      pJoinedTree.RootNode.LeftNode.ParentNode = pJoinedTree.RootNode;
      pJoinedTree.RootNode.RightNode = pChildTree2.RootNode;
      pJoinedTree.RootNode.RightNode.ParentNode = pJoinedTree.RootNode;
      pJoinedTree.LeafNodes = pChildTree1.LeafNodes;
      pJoinedTree.LeafNodes.AddRange(pChildTree2.LeafNodes);
      pJoinedTree.AllNodes = pChildTree1.AllNodes;
      pJoinedTree.AllNodes.AddRange(pChildTree2.AllNodes);
      pJoinedTree.UpdateTruthValueOfNodeFromChildrenAndPropagateToAncestors(pJoinedTree.RootNode);
      pChildTree1 = null;
      pChildTree2 = null;
      return pJoinedTree;
    }
    /// <summary>
    /// Prints depth first, each node before its left child and then its right, using a stack whose
    /// entries hold the siblings still to print at each depth. For each ancestor depth a line gets
    /// "|  " while that depth has siblings to come, and blanks otherwise. Or(A, B), where A has
    /// child C, prints "+- Or[F]", "   +- A[F]", "   |  +- C[F]", "   +- B[F]".
    /// </summary>
    public static void PrintTree(ConditionNode pNode_Root, bool bPrintOneString)
    {
      if(pNode_Root == null)
      { return; }
      System.Collections.Generic.List<ConditionNode> lst_pNode;
      System.Collections.Generic.List<System.Collections.Generic.List<ConditionNode>> lst_lst_pNode;
      lst_pNode = new System.Collections.Generic.List<ConditionNode>();
      lst_pNode.Add(pNode_Root);
      lst_lst_pNode = new System.Collections.Generic.List<System.Collections.Generic.List<ConditionNode>>();
      lst_lst_pNode.Add(lst_pNode);
      string strOneString;
      System.Collections.Generic.List<ConditionNode> lst_pNextLayer;
      int i;
      System.Text.StringBuilder pStringPrefix;
      string strPrintThis;
      strOneString = "\n";
      while(0 < lst_lst_pNode.Count)
      {
        lst_pNode = lst_lst_pNode[lst_lst_pNode.Count - 1];
        if(0 == lst_pNode.Count)
        {
          lst_lst_pNode.RemoveAt(lst_lst_pNode.Count - 1);
          continue;
        }
        pNode_Root = lst_pNode[0];
        lst_pNode.RemoveAt(0);
        pStringPrefix = Util.Text.GetSharedStringBuilder();
        for(i = 0; i < lst_lst_pNode.Count - 1; i++)
        { pStringPrefix.Append(0 >= lst_lst_pNode[i].Count ? "   " : "|  "); }
        strPrintThis = pStringPrefix.Append("+- ").Append(pNode_Root.Type != ConditionNode.NodeType.Leaf ? pNode_Root.Type.ToString() : pNode_Root.Condition).Append("[").Append(!pNode_Root.TruthValue ? "F" : "T").Append("]").ToString();
        if(bPrintOneString) { strOneString += (strPrintThis + "\n"); }
        else { UnityEngine.Debug.Log(strPrintThis); }
        // Pushed even when empty; the next pass pops it.
        lst_pNextLayer = new System.Collections.Generic.List<ConditionNode>();
        if(null != pNode_Root.LeftNode) { lst_pNextLayer.Add(pNode_Root.LeftNode); }
        if(null != pNode_Root.RightNode) { lst_pNextLayer.Add(pNode_Root.RightNode); }
        lst_lst_pNode.Add(lst_pNextLayer);
      }
      if(bPrintOneString) { UnityEngine.Debug.Log(strOneString); }
    }
    /// <summary>
    /// Returns false if the value is unchanged; otherwise it stores the value and recomputes the
    /// ancestors, returning true only if the root's value changed. With root And(A true, B false),
    /// setting B true makes the And true and returns true.
    /// </summary>
    public bool SetTruthValueAndPropagateToAncestors(ConditionNode pNode, bool bValue)
    {
      if(bValue == pNode.TruthValue) { return false; }
      bool bTruthValueOld;
      bTruthValueOld = pNode.TruthValue;
      pNode.TruthValue = bValue;
      if(pNode.IsRoot()) { return bTruthValueOld != pNode.TruthValue; }
      return UpdateTruthValueOfNodeFromChildrenAndPropagateToAncestors(pNode.ParentNode);
    }
    /// <summary>
    /// ReduceNode rewires this tree's own nodes, so this tree changes too. The lists are filled
    /// from the kept nodes in HashSet order; a root that is already true gives a null root and
    /// empty lists.
    /// </summary>
    public ConditionTree GetReducedTree()
    {
      System.Collections.Generic.HashSet<ConditionNode> set_pNode_All;
      ConditionNode pRootNode;
      ConditionTree pTree;
      set_pNode_All = new System.Collections.Generic.HashSet<ConditionNode>();
      pRootNode = ReduceNode(RootNode, set_pNode_All);
      pTree = new ConditionTree();
      pTree.RootNode = pRootNode;
      pTree.LeafNodes = new System.Collections.Generic.List<ConditionNode>();
      pTree.AllNodes = new System.Collections.Generic.List<ConditionNode>();
      ConditionNode pNode;
      foreach(ConditionNode pNode_Inner in set_pNode_All)
      {
        pNode = pNode_Inner;
        pTree.AllNodes.Add(pNode);
        if(ConditionNode.NodeType.Leaf == pNode.Type) { pTree.LeafNodes.Add(pNode); }
      }
      return pTree;
    }
    public ConditionNode ReduceNode(ConditionNode pNode) { return ReduceNode(pNode, null); }
    /// <summary>
    /// Returns the false part of the subtree, or null for a true node. A false And whose children
    /// are both false keeps both. If one child is true, the reduced other child replaces the And
    /// and takes over its parent link, so And(A true, B false) becomes B. A false Or keeps both
    /// children, and a false Leaf is kept as is.
    /// </summary>
    private ConditionNode ReduceNode(ConditionNode pNode, System.Collections.Generic.HashSet<ConditionNode> set_pNode_All)
    {
      ConditionNode pReducedNode;
      if(pNode.TruthValue) { return null; }
      switch(pNode.Type)
      {
      default:
        return null;

      case ConditionNode.NodeType.And:
        if(!pNode.LeftNode.TruthValue && !pNode.RightNode.TruthValue)
        {
          pNode.LeftNode = ReduceNode(pNode.LeftNode, set_pNode_All);
          pNode.RightNode = ReduceNode(pNode.RightNode, set_pNode_All);
          if(null != set_pNode_All) { set_pNode_All.Add(pNode); }
          return pNode;
        }
        else if(pNode.LeftNode.TruthValue)
        {
          pReducedNode = pNode.ParentNode;
          pNode = ReduceNode(pNode.RightNode, set_pNode_All);
          pNode.ParentNode = pReducedNode;
          if(null != set_pNode_All) { set_pNode_All.Add(pNode); }
          return pNode;
        }
        else if(pNode.RightNode.TruthValue)
        {
          pReducedNode = pNode.ParentNode;
          pNode = ReduceNode(pNode.LeftNode, set_pNode_All);
          pNode.ParentNode = pReducedNode;
          if(null != set_pNode_All) { set_pNode_All.Add(pNode); }
          return pNode;
        }
        return null;

      case ConditionNode.NodeType.Or:
        if(pNode.LeftNode.TruthValue || pNode.RightNode.TruthValue) { return null; }
        pNode.LeftNode = ReduceNode(pNode.LeftNode, set_pNode_All);
        pNode.RightNode = ReduceNode(pNode.RightNode, set_pNode_All);
        if(null != set_pNode_All) { set_pNode_All.Add(pNode); }
        return pNode;

      case ConditionNode.NodeType.Leaf:
        if(null != set_pNode_All) { set_pNode_All.Add(pNode); }
        return pNode;
      }
    }
    /// <summary>
    /// Recomputes an And or Or from its children (any other type computes false). Only if the value
    /// changed does it store the value and move on to the parent. Returns true when the change
    /// reached the root, and false at the first node whose value stays the same.
    /// </summary>
    private bool UpdateTruthValueOfNodeFromChildrenAndPropagateToAncestors(ConditionNode pNode)
    {
      bool bTruthValueOld;
      bool bTruthValueNew;
      bool bContinueUpTree;
      bTruthValueOld = pNode.TruthValue;
      bTruthValueNew = false;
      switch(pNode.Type)
      {
      case ConditionNode.NodeType.And:
        bTruthValueNew = pNode.LeftNode.TruthValue && pNode.RightNode.TruthValue;
        break;

      case ConditionNode.NodeType.Or:
        bTruthValueNew = pNode.LeftNode.TruthValue || pNode.RightNode.TruthValue;
        break;
      }
      bContinueUpTree = bTruthValueOld != bTruthValueNew;
      if(bContinueUpTree)
      {
        pNode.TruthValue = bTruthValueNew;
        return null == pNode.ParentNode || UpdateTruthValueOfNodeFromChildrenAndPropagateToAncestors(pNode.ParentNode);
      }
      return false;
    }
  }
}
