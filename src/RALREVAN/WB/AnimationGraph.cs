/*
 * Specializes StateGraph with string-array node data and integer edge data, adds a compass
 * direction, and gives Traverse a default chooser.
 */
using System;
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public class AnimationGraph : StateGraph<string[], int>
    {
        public AnimationGraph()
        {
        }

        public AnimationGraph(
            List<StateGraph<string[], int>.Node> lst_pNodes, 
            List<StateGraph<string[], int>.Edge> lst_pEdges)
            : base(
                lst_pNodes, 
                lst_pEdges)
        {
        }

        public Direction_2D_Compass_8Way Direction { get; set; }
        
        /// <summary>
        /// Passes Util.Math.GetRandomIndexForWeights as the chooser for the base Traverse.
        /// </summary>
        public List<string[]> Traverse(string strStart, string strEnd)
        {
            return Traverse(strStart, strEnd, Util.Math.GetRandomIndexForWeights);
        }
    }
}
