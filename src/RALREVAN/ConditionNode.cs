/*
 * Represents one node of a binary condition tree: an And or Or node that joins LeftNode and
 * RightNode, or a Leaf that carries Condition text, with a truth value set from outside.
 */
namespace RALREVAN
{
	public class ConditionNode
	{
        public enum NodeType
        {
            Or,
            And,
            Leaf,
        }//Node_Type

        #region Properties
        private bool m_bTruthValue;

		public bool IsRoot()
	    {
	        return ParentNode == null;
        }//Is Root

        private NodeType m_eNodeType;
        public NodeType Type
	    {
            get { return m_eNodeType; }
        }//Type
			
		public bool TruthValue
	    {
	        get { return m_bTruthValue; }
	        set { m_bTruthValue = value; }
        }//TruthValue

        public string Condition { get; set; }
        
        public ConditionNode LeftNode { get; set; }
			
		public ConditionNode RightNode { get; set; }
		
		public ConditionNode ParentNode { get; set; }
        #endregion //Properties

        #region Interface
        /// <summary>
        /// The node type is fixed here, and Type has no setter, so a node never changes kind.
        /// </summary>
        public ConditionNode(NodeType eType)
	    {
	        m_eNodeType = eType;
	    }//ConditionNode
        #endregion //Interface
    }//ConditionNode
}//RALREVAN
