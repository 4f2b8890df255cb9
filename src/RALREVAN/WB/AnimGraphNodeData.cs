/*
 * Records an animation name and whether the node is a starting node and an ending node. All three
 * values are fixed in the constructor and exposed read-only.
 */
namespace RALREVAN.WB
{
    public class AnimGraphNodeData
    {
        //-----------------------------------------------------------------------------
        // PRIVATE Property
        //-----------------------------------------------------------------------------
        private string m_strAnimationName;
        /// <summary>
        /// The starting and ending flags are independent, so one node can be both.
        /// </summary>
        private bool m_bIsStartingNode;
        private bool m_bIsEndingNode;


        //-----------------------------------------------------------------------------
        // PUBLIC Functions
        //-----------------------------------------------------------------------------
        public AnimGraphNodeData(string strAnimationName, bool bIsStartingNode, bool bIsEndingNode)
        {
            m_strAnimationName = strAnimationName;
            m_bIsStartingNode = bIsStartingNode;
            m_bIsEndingNode = bIsEndingNode;
        }
        
        public string AnimationName
        {
            get { return m_strAnimationName; }
        }
        public bool IsStartingNode
        {
            get { return m_bIsStartingNode; }
        }
        public bool IsEndingNode
        {
            get { return m_bIsEndingNode; }
        }
    }
}
