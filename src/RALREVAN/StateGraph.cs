/*
 * Holds a directed graph of named nodes and edges carrying data, and finds a path between two
 * nodes by asking a caller-supplied handler to pick among edges at each step. AddNodes indexes
 * nodes by name into PathNode objects and attaches each edge to its source. Rebuild then records,
 * for every edge, the set of node names reachable through it, and Traverse follows only edges
 * whose set contains the target. Merge adds another graph's nodes and edges but leaves the new
 * edges' Destinations unset, so Rebuild must run after it and before Traverse.
 */
using System;
using System.Collections.Generic;

namespace RALREVAN
{
	public class StateGraph<T, U>
	{
		public class Node
		{
			public Node(string name, T data)
			{
				Name = name;
				Data = data;
			}
			
			public string Name;
			public T Data;
		};
		
		public class Edge
		{
			public Edge(string from, string to, T data, U conditionData)
			{
				From = from;
				To = to;
				Data = data;
				ConditionData = conditionData;
			}
			
			public string From;
			public string To;
			public T Data;
			public U ConditionData;
		};
		
		// ----------------------------------------------------------------
		// Constructor
		// ----------------------------------------------------------------
		public StateGraph()
		{
			m_lst_pNodes = new List<Node>();
			m_lst_pEdges = new List<Edge>();
		}
		
		public StateGraph(List<Node> lst_pNodes, List<Edge> lst_pEdges)
		{
			m_lst_pNodes = lst_pNodes;
			m_lst_pEdges = lst_pEdges;
			AddNodes(lst_pNodes, lst_pEdges, false);
			Rebuild();	
		}
		
		// ----------------------------------------------------------------
		// Public methods
		// ----------------------------------------------------------------
		public void Merge(StateGraph<T, U> pOther)
		{
			m_lst_pNodes.AddRange(pOther.m_lst_pNodes);
			m_lst_pEdges.AddRange(pOther.m_lst_pEdges);
			AddNodes(pOther.m_lst_pNodes, pOther.m_lst_pEdges, false);
		}

		public List<T> Traverse(string strStart, string strEnd, Func<IList<U>, int> pEdgeHandler)
		{
			// Take edges A to B and B to C: Traverse("A", "C", h) returns the data of edge A-B,
			// then of edge B-C, then of node C. The start node's own data is not included, and
			// when start equals end only that node's data is returned.
			PathNode pCurrent = m_dct_strName_to_pPath[strStart];
			List<T> lst_pPath = new List<T>();
			
			while (pCurrent.Current.Name != strEnd)
			{
				List<U> conditions = new List<U>();
				List<PathNodeData> options = new List<PathNodeData>();
				foreach (PathNodeData data in pCurrent.NextPaths)
				{
					if (data.Destinations.Contains(strEnd))
					{
						conditions.Add(data.EdgeConditionData);
						options.Add(data);
					}
				}
				
				// The handler gets the condition data of each qualifying edge in NextPaths order
				// and returns an index into that list, and the edge at that index is taken. If no
				// edge qualifies or the index is out of range, indexing options throws.
				int iEdgeIndex = pEdgeHandler(conditions);
				lst_pPath.Add(options[iEdgeIndex].EdgeData);
				pCurrent = options[iEdgeIndex].Path;
			}
			lst_pPath.Add(pCurrent.Current.Data);
			return lst_pPath;
		}
		
		public void Rebuild()
		{
			foreach (KeyValuePair<string, PathNode> pair in m_dct_strName_to_pPath)
			{
				string currentNode = pair.Key;
				foreach (PathNodeData data in pair.Value.NextPaths)
				{
					data.Destinations = GetDestinations(currentNode, data);
					// Visited flags are cleared after each edge's search so the next edge's search
					// can walk the whole graph again.
					foreach (KeyValuePair<string, PathNode> pairToReset in m_dct_strName_to_pPath)
					{
						foreach (PathNodeData dataToReset in pairToReset.Value.NextPaths)
						{
							dataToReset.Visited = false;
						}
					}
				}
			}
		}
		
		public bool Contains(string strNode)
		{
			return m_dct_strName_to_pPath.ContainsKey(strNode);
		}
		
		public System.Collections.Generic.IEnumerable<string> GetNodes()
		{
			return m_dct_strName_to_pPath.Keys;
		}
		
		// ----------------------------------------------------------------
		// Private methods
		// ----------------------------------------------------------------
		void AddNodes(List<Node> lst_pNodes, List<Edge> lst_pEdges, bool bCheckExisting)
		{
			foreach (Node pNode in lst_pNodes)
			{
				PathNode pPath;
				bool bContainsPath = m_dct_strName_to_pPath.TryGetValue(pNode.Name, out pPath);
				// When a name is already present, the node is skipped, so the first node with a
				// given name wins.
				if (!bContainsPath)
				{
					m_dct_strName_to_pPath.Add(pNode.Name, new PathNode(pNode));
				}
			}
					
			foreach (Edge edge in lst_pEdges)
			{
				// An edge whose From or To name is not a known node makes the dictionary lookup
				// throw KeyNotFoundException.
				m_dct_strName_to_pPath[edge.From].NextPaths.Add(new PathNodeData(m_dct_strName_to_pPath[edge.To], edge.Data, edge.ConditionData));
			}
		}
		
		/// <summary>
		/// Walks depth-first from the edge's target and collects every reachable name, including
		/// the target itself. Visited marks edges, so each edge is followed at most once per search
		/// and cycles end. Edges leading back into strStart are not followed, though the starting
		/// edge's own target is added even when it is strStart.
		/// </summary>
		HashSet<string> GetDestinations(string strStart, PathNodeData pNodeData)
		{
			pNodeData.Visited = true;
			PathNode pPath = pNodeData.Path;

			HashSet<string> pDestinations = new HashSet<string>();
			pDestinations.Add(pPath.Current.Name);
			foreach (PathNodeData nextNodeData in pPath.NextPaths)
			{
				if (nextNodeData.Visited == false && nextNodeData.Path.Current.Name != strStart)
					pDestinations.UnionWith(GetDestinations(strStart, nextNodeData));
			}
			return pDestinations;
		}
		
		private class PathNodeData
		{
			public PathNodeData(PathNode pPath, T pEdgeData, U pEdgeConditionData)
			{
				Path = pPath;
				EdgeData = pEdgeData;
				EdgeConditionData = pEdgeConditionData;
				Visited = false;
			}
			
			public PathNode Path;
			public T EdgeData;
			public U EdgeConditionData;
			public HashSet<string> Destinations;
			public bool Visited;
		};
		
		private class PathNode
		{
			public PathNode(Node pNode)
			{
				Current = pNode;
			}
			
			public Node Current;
			public List<PathNodeData> NextPaths = new List<PathNodeData>();
		};
		
		// ----------------------------------------------------------------
		// Private member variable
		// ----------------------------------------------------------------
		List<Node> m_lst_pNodes;
		List<Edge> m_lst_pEdges;
		Dictionary<string, PathNode> m_dct_strName_to_pPath = new Dictionary<string, PathNode>();
	};
}
