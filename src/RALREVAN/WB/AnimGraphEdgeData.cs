/*
 * Gives a graph edge an integer weight by setting the Weight inherited from
 * Util.Math.WeightedObject.
 */
using System;


namespace RALREVAN.WB
{
    public class AnimGraphEdgeData : Util.Math.WeightedObject
    {
        //-----------------------------------------------------------------------------
        // PUBLIC Functions
        //-----------------------------------------------------------------------------
        public AnimGraphEdgeData(int iWeight)
        {
            this.Weight = iWeight;
        }
    }
}
