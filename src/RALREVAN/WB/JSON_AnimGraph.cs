/*
 * Holds animation graphs as read, then turns each one into a runnable AnimationGraph.
 * PostReadOrganize copies every node's ID and animation array, and every edge's endpoints,
 * animations and weight, into StateGraph<string[], int> nodes and edges. It then drops the raw
 * form, so after it runs only ConstructedGraphs is usable.
 */
using System;
using System.Collections.Generic;

using RALREVAN.Util;

namespace RALREVAN.WB
{
	public class JSON_AnimGraph:JSON_Base
	{
		public class AnimGraph_Node:JSON_Base
		{
			public string ID;
			public string[] Animations;
		}
		
		public class AnimGraph_Edge:JSON_Base
		{
			public string[] Animations;
			public string NodeID_From;
			public string NodeID_To;
            public int Weight;
		}
		
		public class AnimGraph_Graph:JSON_Base
		{
			public List<string> Directions;
			public List<AnimGraph_Node> Nodes;
			public List<AnimGraph_Edge> Edges;
		}

        public Dictionary<string, AnimGraph_Graph> Graphs;
        /// <summary>
        /// Filled only by PostReadOrganize and keyed the same as Graphs; keys are unique because
        /// Graphs is itself a dictionary, so the Add below cannot hit a duplicate.
        /// </summary>
        public Dictionary<string, AnimationGraph> ConstructedGraphs;

        public override void PostReadOrganize()
        {
            // The base step runs first so that anything JSON_Base organizes is in place before the
            // graphs are converted.
            base.PostReadOrganize();

            ConstructedGraphs = new Dictionary<string, AnimationGraph>();

            foreach (KeyValuePair<string, AnimGraph_Graph> KeyGraphPair in Graphs)
            {
                // The lists are presized to the raw counts because each raw node and edge becomes
                // exactly one converted entry, in the same order.
                List<StateGraph<string[], int>.Node> ConvertedNodes = new List<StateGraph<string[], int>.Node>(KeyGraphPair.Value.Nodes.Count);
                foreach (AnimGraph_Node Node_ in KeyGraphPair.Value.Nodes)
                {
                    ConvertedNodes.Add(new StateGraph<string[], int>.Node(Node_.ID, Node_.Animations));
                }

                List<StateGraph<string[], int>.Edge> ConvertedEdges = new List<StateGraph<string[], int>.Edge>(KeyGraphPair.Value.Edges.Count);
                foreach (AnimGraph_Edge Edge_ in KeyGraphPair.Value.Edges)
                {
                    // The int type argument of StateGraph carries the edge Weight; the node
                    // payload is the string array of animations.
                    ConvertedEdges.Add(new StateGraph<string[], int>.Edge(Edge_.NodeID_From, Edge_.NodeID_To, Edge_.Animations, Edge_.Weight));
                }

                ConstructedGraphs.Add(KeyGraphPair.Key, new AnimationGraph(ConvertedNodes, ConvertedEdges));
            }

            // Releasing the raw graphs means this must run once per read: a second call would
            // reach the foreach with Graphs null and throw.
            Graphs = null;
        }
    }
}
