/*
 * Directed graph whose nodes and edges carry data of types N and E and are looked up by string ID.
 * Nodes and edges sit in two ID dictionaries. A third map, from source node ID to an inner map of
 * target node ID to edge ID, gives each node's outgoing neighbors. The constructor and
 * AddDirectedEdge keep that map in step with the edges, and GetNeighborNodes reads it.
 */
namespace RALREVAN
{
  public class Graph<N,E>
  {
    /// <summary>
    /// An edge refers to its end nodes only by their IDs, not by node objects.
    /// </summary>
    public class Edge<T>
    {
      private T m_pData;
      private string m_strID;
      private string m_strNode_From;
      private string m_strNode_To;
      public Edge(string strID, string strNode_From, string strNode_To, T pData)
      {
        m_strID = strID;
        m_pData = pData;
        m_strNode_From = strNode_From;
        m_strNode_To = strNode_To;
      }
      public T Data { get { return m_pData; } set { m_pData = value; } }
      public string ID { get { return m_strID; } }
      public string Node_From { get { return m_strNode_From; } }
      public string Node_To { get { return m_strNode_To; } }
    }
    public class Node<T>
    {
      private T m_pData;
      private string m_strID;
      public Node(string strID, T pData)
      {
        m_strID = strID;
        m_pData = pData;
      }
      public T Data { get { return m_pData; } set { m_pData = value; } }
      public string ID { get { return m_strID; } }
    }
    /// <summary>
    /// IDs must be unique: Dictionary.Add throws on a repeated node or edge ID.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, Node<N>> m_dct_strID_to_pNodes;
    private System.Collections.Generic.Dictionary<string, Edge<E>> m_dct_strID_to_pEdges;
    //  <Node_From, <Node_To, Edge>> ;
    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> m_dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID;
    public Graph()
    : this(null, null, null) { }
    /// <summary>
    /// Fills the node and edge dictionaries from the lists; a null list counts as empty.
    /// </summary>
    public Graph(System.Collections.Generic.List<Node<N>> lst_pNodes,
                 System.Collections.Generic.List<Edge<E>> lst_pEdges,
                 System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID)
    {
      m_dct_strID_to_pNodes = new System.Collections.Generic.Dictionary<string, Node<N>>();
      if(null != lst_pNodes)
      {
        foreach(Node<N> pNode in lst_pNodes)
        { m_dct_strID_to_pNodes.Add(pNode.ID, pNode); }
      }
      m_dct_strID_to_pEdges = new System.Collections.Generic.Dictionary<string, Edge<E>>();
      if(null != lst_pEdges)
      {
        foreach(Edge<E> pEdge in lst_pEdges)
        { m_dct_strID_to_pEdges.Add(pEdge.ID, pEdge); }
      }
      // A given map is stored by reference, not copied and not checked against the edges.
      // Otherwise the map is built from the edges, which allows one edge per ordered node pair,
      // because a second edge from A to B throws on Add.
      if(null == dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID)
      {
        m_dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>();
        if(null != lst_pEdges)
        {
          foreach(Edge<E> pEdge in lst_pEdges)
          {
            if(!m_dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID.ContainsKey(pEdge.Node_From))
            { m_dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID.Add(pEdge.Node_From, new System.Collections.Generic.Dictionary<string, string>()); }
            m_dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID[pEdge.Node_From].Add(pEdge.Node_To, pEdge.ID);
          }
        }
      }
      else { m_dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID = dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID; }
    }
    /// <summary>
    /// Each read copies the values into a new list, so changing the returned list leaves the graph
    /// as it is; NodeCount makes such a copy too.
    /// </summary>
    public System.Collections.Generic.List<Node<N>> Nodes { get { return new System.Collections.Generic.List<Node<N>>(m_dct_strID_to_pNodes.Values); } }
    public System.Collections.Generic.List<Edge<E>> Edges { get { return new System.Collections.Generic.List<Edge<E>>(m_dct_strID_to_pEdges.Values); } }
    public int NodeCount { get { return Nodes.Count; } }
    public void AddNode(Node<N> pNode) { m_dct_strID_to_pNodes.Add(pNode.ID, pNode); }
    /// <summary>
    /// Node IDs aren't checked here, so an edge may name nodes that haven't been added.
    /// </summary>
    public void AddDirectedEdge(Edge<E> pEdge)
    {
      m_dct_strID_to_pEdges.Add(pEdge.ID, pEdge);
      // Creates the source's inner map on its first outgoing edge; a second edge between the same
      // two nodes in the same direction throws.
      if(m_dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID.ContainsKey(pEdge.Node_From))
      {
        System.Collections.Generic.Dictionary<string, string> dct_strNodeIDTo_To_strEdgeID;
        dct_strNodeIDTo_To_strEdgeID = m_dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID[pEdge.Node_From];
        dct_strNodeIDTo_To_strEdgeID.Add(pEdge.Node_To, pEdge.ID);
      }
      else
      {
        System.Collections.Generic.Dictionary<string, string> dct_strNodeIDTo_To_strEdgeID;
        dct_strNodeIDTo_To_strEdgeID = new System.Collections.Generic.Dictionary<string, string>();
        dct_strNodeIDTo_To_strEdgeID.Add(pEdge.Node_To, pEdge.ID);
        m_dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID.Add(pEdge.Node_From, dct_strNodeIDTo_To_strEdgeID);
      }
    }
    public bool ContainsNode(Node<N> pNode) { return ContainsNode(pNode.ID); }
    public bool ContainsNode(string strID) { return m_dct_strID_to_pNodes.ContainsKey(strID); }
    public bool ContainsEdge(Edge<E> pEdge) { return ContainsEdge(pEdge.ID); }
    public bool ContainsEdge(string strID) { return m_dct_strID_to_pEdges.ContainsKey(strID); }
    public bool TryGetNode(string strID, out Node<N> pNode)
    {
      if(ContainsNode(strID)) { pNode = m_dct_strID_to_pNodes[strID]; return true; }
      pNode = null; return false;
    }
    public bool TryGetEdge(string strID, out Edge<E> pEdge)
    {
      if(ContainsEdge(strID)) { pEdge = m_dct_strID_to_pEdges[strID]; return true; }
      pEdge = null; return false;
    }
    /// <summary>
    /// Lists the targets of pNode's outgoing edges, and returns an empty list for a node without
    /// any. Each target ID must have been added as a node, or the lookup throws.
    /// </summary>
    public System.Collections.Generic.List<Node<N>> GetNeighborNodes(Node<N> pNode)
    {
      System.Collections.Generic.List<Node<N>> lst_pNeighborNode;
      lst_pNeighborNode = new System.Collections.Generic.List<Node<N>>();
      if(IsNodeConnected(pNode.ID))
      {
        foreach(System.Collections.Generic.KeyValuePair<string, string> kvp in m_dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID[pNode.ID])
        { lst_pNeighborNode.Add(m_dct_strID_to_pNodes[kvp.Key]); }
      }
      return lst_pNeighborNode;
    }
    private bool IsNodeConnected(Node<N> pNode) { return IsNodeConnected(pNode.ID); }
    private bool IsNodeConnected(string strID) { return m_dct_strNodeIDFrom_To_dct_strNodeIDTo_To_strEdgeID.ContainsKey(strID); }
  }
}
