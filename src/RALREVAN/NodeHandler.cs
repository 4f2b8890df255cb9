using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RALREVAN
{
	/// <summary>
	/// Parses condition text with and/or and parentheses into a binary tree of ConditionNodes.
	/// </summary>
	public class NodeHandler
	{
        #region NodeRecognitionPatterns
        //We use a greedy and lazy parenthesis thing here, with it set to greedy as much as we can.  IE (1 and 2) and (3 and 4)
	    private static string s_strPattern_AndOperator = @"\s+([Aa][Nn][Dd])\s+";
        private static string s_strPattern_OrOperator = @"\s+([Oo][Rr])\s+";
        /// <summary>
        /// The greedy inner group runs from the first "(" to the last ")", so "(a) and (b)" may
        /// match as one group first; the balance check then rejects that split.
        /// </summary>
        private static string s_strPattern_GroupingRepresentation = @"\s*\(\s*(.+)\s*\)\s*";
	    private static string s_strPattern_GreedyCaptureGroup = @"(.+)";
	    private static string s_strPattern_LazyCaptureGroup = @"(.+?)";

		//(Node1) and (Node2)
	    private static string s_strPattern_AND_LeftInParenthesis_RightInParenthesis = @"^" + s_strPattern_GroupingRepresentation + s_strPattern_AndOperator + s_strPattern_GroupingRepresentation + "$";
        private static string s_strPattern_OR_LeftInParenthesis_RightInParenthesis = @"^" + s_strPattern_GroupingRepresentation + s_strPattern_OrOperator + s_strPattern_GroupingRepresentation + "$";

	    //(Node1) and node2, node1 and (node2), lazy
		private static string s_strPattern_AND_LeftInParenthesis_RightWithoutParenthesis_Lazy = @"^" + s_strPattern_GroupingRepresentation + s_strPattern_AndOperator + s_strPattern_LazyCaptureGroup + "$";
	    private static string s_strPattern_AND_LeftWithoutParenthesis_RightInParenthesis_Lazy = @"^" + s_strPattern_LazyCaptureGroup + s_strPattern_AndOperator + s_strPattern_GroupingRepresentation + "$";

	    //(Node1) and node2, node1 and (node2), greedy
		private static string s_strPattern_AND_LeftInParenthesis_RightWithoutParenthesis_Greedy = @"^" + s_strPattern_GroupingRepresentation + s_strPattern_AndOperator + s_strPattern_GreedyCaptureGroup + "$";
	    private static string s_strPattern_AND_LeftWithoutParenthesis_RightInParenthesis_Greedy = @"^" + s_strPattern_GreedyCaptureGroup + s_strPattern_AndOperator + s_strPattern_GroupingRepresentation + "$";

	    //(Node1) or node2, node1 or (node2), lazy
	    private static string s_strPattern_OR_LeftInParenthesis_RightWithoutParenthesis_Lazy = @"^" + s_strPattern_GroupingRepresentation + s_strPattern_OrOperator + s_strPattern_LazyCaptureGroup + "$";
        private static string s_strPattern_OR_LeftWithoutParenthesis_RightInParenthesis_Lazy = @"^" + s_strPattern_LazyCaptureGroup + s_strPattern_OrOperator + s_strPattern_GroupingRepresentation + "$";

	    //(Node1) or node2, node1 or (node2), greedy
	    private static string s_strPattern_OR_LeftInParenthesis_RightWithoutParenthesis_Greedy = @"^" + s_strPattern_GroupingRepresentation + s_strPattern_OrOperator + s_strPattern_GreedyCaptureGroup + "$";
	    private static string s_strPattern_OR_LeftWithoutParenthesis_RightInParenthesis_Greedy = @"^" + s_strPattern_GreedyCaptureGroup + s_strPattern_OrOperator + s_strPattern_GroupingRepresentation + "$";

	    //node1 and node2
	    private static string s_strPattern_AND_LeftWithoutParenthesis_RightWithoutParenthesis = @"^" + s_strPattern_GreedyCaptureGroup + s_strPattern_AndOperator + s_strPattern_GreedyCaptureGroup + "$";

        //node1 or node2
        private static string s_strPattern_OR_LeftWithoutParenthesis_RightWithoutParenthesis = @"^" + s_strPattern_GreedyCaptureGroup + s_strPattern_OrOperator + s_strPattern_GreedyCaptureGroup + "$";
        #endregion //NodeRecognitionPatterns

        #region Properties
        /// <summary>
        /// Leaves are added in left to right order, because the left subtree is always built first.
        /// </summary>
        private List<ConditionNode> m_lst_pNode_Leaves = new List<ConditionNode>();
		public List<ConditionNode> Leaves
		{
			get { return m_lst_pNode_Leaves; }
		}

		private List<ConditionNode> m_lst_pNode_All = new List<ConditionNode>();
		public List<ConditionNode> AllNodes
		{
			get { return m_lst_pNode_All; }
		}
        #endregion //Properties

		#region Interface
		/// <summary>
		/// Builds the tree recursively and returns its root; every node also goes into AllNodes and
		/// leaves also go into Leaves.
		/// </summary>
		public ConditionNode CreateNode(string strCondition)
        {
			// Text is trimmed once here, so leaf conditions are stored without outer spaces.
			string strCurrentNodeCondition = strCondition.Trim();
		    string strLeftNodeCondition = string.Empty;
		    string strRightNodeCondition = string.Empty;
            ConditionNode pConditionNode = null;

            //Match against various patterns
		    Match pMatch;
            // Order matters: fully bracketed forms come first, then lazy and greedy half-bracketed
            // forms, then bare forms, and And is tried before Or at each step. "a and b or c"
            // falls to the bare And pattern and splits as "a" And "b or c".
            if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_AND_LeftInParenthesis_RightInParenthesis, out pMatch) )
            {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.And);
            }//if left is in parenthesis and right is in parenthesis
		    else if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_OR_LeftInParenthesis_RightInParenthesis, out pMatch) )
		    {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.Or);
            }//if OR, left is in parenthesis and right is in parenthesis
            else if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_AND_LeftWithoutParenthesis_RightInParenthesis_Lazy, out pMatch) )
            {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.And);
            }//if left is not in parenthesis and right is in parenthesis lazy
            else if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_AND_LeftInParenthesis_RightWithoutParenthesis_Lazy, out pMatch) )
            {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.And);
            }//if left is in parenthesis and right is not in parenthesis lazy
            else if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_OR_LeftWithoutParenthesis_RightInParenthesis_Lazy, out pMatch) )
		    {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.Or);
            }//if left is not in parenthesis and right is in parenthesis lazy
            else if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_OR_LeftInParenthesis_RightWithoutParenthesis_Lazy, out pMatch) )
		    {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.Or);
            }//if left is in parenthesis and right is not in parenthesis lazy
            else if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_AND_LeftWithoutParenthesis_RightInParenthesis_Greedy, out pMatch) )
            {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.And);
            }//if left is not in parenthesis and right is in parenthesis greedy
            else if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_AND_LeftInParenthesis_RightWithoutParenthesis_Greedy, out pMatch) )
            {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.And);
            }//if left is in parenthesis and right is not in parenthesis greedy
            else if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_OR_LeftWithoutParenthesis_RightInParenthesis_Greedy, out pMatch) )
		    {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.Or);
            }//if left is not in parenthesis and right is in parenthesis greedy
            else if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_OR_LeftInParenthesis_RightWithoutParenthesis_Greedy, out pMatch) )
		    {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.Or);
            }//if left is in parenthesis and right is not in parenthesis greedy
            else if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_AND_LeftWithoutParenthesis_RightWithoutParenthesis, out pMatch) )
            {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.And);
            }//if left is not in parenthesis and right is not in parenthesis greedy
            else if( IsMatchWithPattern(strCurrentNodeCondition, s_strPattern_OR_LeftWithoutParenthesis_RightWithoutParenthesis, out pMatch) )
            {
                strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                pConditionNode = new ConditionNode(ConditionNode.NodeType.Or);
            }//if left is not in parenthesis and right is not in parenthesis greedy
            else
            {
				//A condition wrapped whole in one pair of parenthesis is parsed from its inner text.
				if (strCurrentNodeCondition.Length > 1 && strCurrentNodeCondition[0] == '(' && strCurrentNodeCondition[strCurrentNodeCondition.Length - 1] == ')')
				{
					string strInnerCondition = strCurrentNodeCondition.Substring(1, strCurrentNodeCondition.Length - 2);
					if (AreParenthesisBalanced(strInnerCondition) && (Regex.IsMatch(strInnerCondition, s_strPattern_AndOperator) || Regex.IsMatch(strInnerCondition, s_strPattern_OrOperator)))
					{
						return CreateNode(strInnerCondition);
					}
				}

				//Not matched with any pattern. Must be a leaf node. Else, it means the condition string is ill formated.
				pConditionNode = new ConditionNode(ConditionNode.NodeType.Leaf);
			}//if it is a leaf node
			
			//Track all of the nodes
			m_lst_pNode_All.Add(pConditionNode);
			
			if ((pConditionNode.Type == ConditionNode.NodeType.Leaf)) 
			{
				//Assign handler to node
				pConditionNode.Condition = strCurrentNodeCondition;
				
				//Track only the leaves
				m_lst_pNode_Leaves.Add(pConditionNode);
			}//if this is a leaf 
			else 
			{
				//If not trailing, it's either of the below conditional statement
				ConditionNode pLeft = CreateNode(strLeftNodeCondition);
				pConditionNode.LeftNode = pLeft;
				pLeft.ParentNode = pConditionNode;

				ConditionNode pRight = CreateNode(strRightNodeCondition);
				pConditionNode.RightNode = pRight;
				pRight.ParentNode = pConditionNode;
			}//if this is not a leaf

			return pConditionNode;
		}//CreateNode

        /// <summary>
        /// A regex match only counts if both captured sides have balanced parentheses, which
        /// rejects splits made inside a bracket.
        /// </summary>
        private bool IsMatchWithPattern(string strCondition, string strPattern, out Match pMatch)
        {
            pMatch = Regex.Match(strCondition, strPattern);

            if (pMatch.Success)
            {
                // Groups 1 and 3 always exist on success, because every pattern has exactly three
                // capture groups.
                string strLeftNodeCondition = pMatch.Groups[1].Captures[0].Value;
                string strRightNodeCondition = pMatch.Groups[3].Captures[0].Value;
                if (!AreParenthesisBalanced(strLeftNodeCondition))
                {
                    return false;   //Because these left, right hypotisis is not well formed
                }
                if (!AreParenthesisBalanced(strRightNodeCondition))
                {
                    return false;   //Because these left, right hypotisis is not well formed
                }
                return true;
            }

            return false;
        }//IsMatchWithPattern

        /// <summary>
        /// For the given condition, lets make sure the left and right hypotesis are properly formed.
        /// for example, only one opening and one closing parenthesis and so on.
        /// </summary>
        private bool AreParenthesisBalanced(string strCondition)
        {
			//Our flag for matching how many open parenthesis we need
			int iOpenParenCount = 0;

			//Iterate over each character in the string
			for (int Stepper = 0; Stepper < strCondition.Length; Stepper++) 
			{
				//Check to see if we are matching in the right order
				if( iOpenParenCount < 0 )
				{
					//Because seeing ")" before any open paraentheis doesn't make any sense.
					return false;
				}//if the order of the open parenthesis doesn't make sense
				
				//Classify the current encountered character
				char cCurrentChar = strCondition[Stepper];
				switch(cCurrentChar)
				{
				case ')':
					{
						//Decrement iOpenParenCount so that when it's zero at the end of the string, we are good.
						iOpenParenCount--;

						break;
					}//Matching with an open parenthesis
				
				case '(':
					{
						//Hold out an open parenthesis in iOpenParenthesis
						iOpenParenCount++;

						break;
					}//opening parenthesis
				}//classify char
			}//Stepper
			
			//Final decision
			if (iOpenParenCount == 0) 
			{
				return true;
			}//if we found the correct number of open/closed braces
			else
			{
				return false;
			}//if we found the incorrect number of open/closed braces
		}//AreParenthesisBalanced
		#endregion //Interface
	}//NodeHandler
}//RALREVAN
