/*
 * Builds a named tree from indented text lines, one node per line, where a line one step deeper
 * than a node's line becomes that node's child. The constructor consumes lines from the list it is
 * given, takes the first as its own name and passes each child's block of lines to CreateChild.
 * CreateChild builds the child with the same constructor. Children are kept in a dictionary by
 * name that is created when the first child is added. Each child keeps its parent, so GetFullName
 * can build the dotted path that FindNode matches against.
 */
using System;
using System.Collections.Generic;

namespace RALREVAN
{
	public class StringTreeNode
	{
		// ----------------------------------------------------------------
		// constructor, destructor
		// ----------------------------------------------------------------
		public StringTreeNode(List<string> lst_strSubtree, int iCurrentIndentation = 0, int iIndentationWidth = 2)
		{
			// An empty list leaves the node with a null name and no children.
			if (lst_strSubtree.Count == 0)
				return;

			m_strName = lst_strSubtree[0].Trim();
			lst_strSubtree.RemoveAt(0);

			if (lst_strSubtree.Count > 0)
			{
				List<string> lst_strChildTree = new List<string>();
				// iIndentationWidth sets only the depth of this node's direct children;
				// CreateChild always passes 2 for deeper levels.
				int iChildIndentation = iCurrentIndentation + iIndentationWidth;

				while (lst_strSubtree.Count > 0)
				{
					string strLine = lst_strSubtree[0];
					if (strLine.Trim() == string.Empty)
					{
						lst_strSubtree.RemoveAt(0);
						continue;
					}

					int iLineIndentation = CountIndentSpaces(strLine);

					// Take the lines "root", "  a", "    b", "  c". Line a starts a block and b
					// joins it. Line c, at child depth, flushes [a, b] into a child without being
					// removed, so the next pass starts a new block with c, which is flushed after
					// the loop.
					if (iLineIndentation == iChildIndentation)
					{
						if (lst_strChildTree.Count == 0)
						{
							lst_strChildTree.Add(strLine);
							lst_strSubtree.RemoveAt(0);
						}
						else
						{
							CreateChild(lst_strChildTree, iChildIndentation);
							lst_strChildTree.Clear();
						}
					}
					else if (iLineIndentation > iChildIndentation)
					{
						// A line shallower than child depth is not taken; it ends the loop and stays in
						// the list.
						lst_strChildTree.Add(strLine);
						lst_strSubtree.RemoveAt(0);
					}
					else
						break;

				}
				if (lst_strChildTree.Count > 0)
				{
					CreateChild(lst_strChildTree, iChildIndentation);
					lst_strChildTree.Clear();
				}
			}
		}
		
		// ----------------------------------------------------------------
		// public methods
		// ----------------------------------------------------------------
		public string Name
		{
			get { return m_strName; }
		}
		
		public Dictionary<string, StringTreeNode> Children
		{
			get { return m_dct_strChildName_to_ChildNode; }
		}

		public StringTreeNode ParentNode
		{
			get { return m_pParentNode; }
		}
		
		public void SetParentNode(StringTreeNode pNode_Parent)
		{
			m_pParentNode = pNode_Parent;
		}
		
		/// <summary>
		/// Walks the tree depth-first without recursion, using a stack of pending sibling lists.
		/// Each line's prefix has one column per ancestor level, written as "|  " while that level
		/// still has siblings to print and as blanks once it is done. With bPrintOnOneLine the
		/// lines are joined and logged once; otherwise each line is logged on its own.
		/// </summary>
		public void Print(bool bPrintOnOneLine, string strContext = null)
		{
			string strOutput = string.Empty;
			
			List<List<StringTreeNode>> lst_pContext = new List<List<StringTreeNode>>();
			
			List<StringTreeNode> lst_pNode = new List<StringTreeNode>();
			lst_pNode.Add(this);
			lst_pContext.Add(lst_pNode);
			
			while (lst_pContext.Count > 0)
			{
				List<StringTreeNode> lst_pNode_Current = lst_pContext[lst_pContext.Count - 1];
				if (lst_pNode_Current.Count == 0)
				{
					lst_pContext.RemoveAt(lst_pContext.Count - 1);
					continue;
				}
				
				StringTreeNode pNode = lst_pNode_Current[0];
				lst_pNode_Current.RemoveAt(0);
				
				// build indent string
				string strIndent = string.Empty;
				for (int i=0; i<lst_pContext.Count-1; i++)
				{
					if (lst_pContext[i].Count > 0)
						strIndent += "|  ";
					else
						strIndent += "   ";
				}
				
				// print line segment
				if (bPrintOnOneLine)
					strOutput += strIndent + "+-> " + pNode.Name + "\n";
				else
					UnityEngine.Debug.Log(strIndent + "+-> " + pNode.Name);
				
				// recurse into children
				if (pNode.Children != null && pNode.Children.Count > 0)
					lst_pContext.Add( new List<StringTreeNode>(pNode.Children.Values) );
			}
			if (bPrintOnOneLine)
				UnityEngine.Debug.Log(strOutput);
		}
		
		public string GetFullName()
		{
			// For node b under a under root this gives "root.a.b"; the path is rebuilt through the
			// parents on every call.
			return (m_pParentNode == null ? string.Empty : m_pParentNode.GetFullName() + ".") + m_strName;
		}

		/// <summary>
		/// At each node, depth-first, compares the full name from the root (not a path relative to
		/// this node) and returns the first match or null.
		/// </summary>
		public StringTreeNode FindNode(string strFullName)
		{
			if (GetFullName() == strFullName)
				return this;

			if (m_dct_strChildName_to_ChildNode != null)
			{
				foreach (KeyValuePair<string, StringTreeNode> pair in m_dct_strChildName_to_ChildNode)
				{
					StringTreeNode node = pair.Value.FindNode(strFullName);
					if (node != null)
						return node;
				}
			}

			return null;
		}
		
		public List<string> GetChildNames()
		{
			List<string> names = new List<string>();
			if (m_dct_strChildName_to_ChildNode != null)
			{
				foreach (KeyValuePair<string, StringTreeNode> pair in m_dct_strChildName_to_ChildNode)
				{
					names.Add(pair.Value.Name);
				}
			}
			return names;
		}

		public void AddChild(StringTreeNode pNode)
		{
			if (m_dct_strChildName_to_ChildNode == null)
				m_dct_strChildName_to_ChildNode = new Dictionary<string, StringTreeNode>();

			// Dictionary.Add throws on a name already present, and the parent link is then left
			// unset.
			m_dct_strChildName_to_ChildNode.Add(pNode.Name, pNode);
			pNode.m_pParentNode = this;
		}

		// ----------------------------------------------------------------
		// private methods
		// ----------------------------------------------------------------
		private void CreateChild(List<string> lst_strChildTree, int iChildIndentation)
		{
			// A name containing "|" gives one sibling per alias, each built from its own copy of
			// the block so all get the same subtree; "a|b" yields children a and b. The parts are
			// not trimmed. Adding a name already among the children throws ArgumentException.
			string strChildName = lst_strChildTree[0].Trim();
			string[] aliases = strChildName.Split('|');

			if (aliases.Length > 1)
			{
				// create all aliases siblings
				StringTreeNode[] pChildNodes = new StringTreeNode[aliases.Length];
				for (int i=0; i<aliases.Length; i++)
				{
					List<string> lstCopy = new List<string>(lst_strChildTree);
					pChildNodes[i] = new StringTreeNode(lstCopy, iChildIndentation, 2);
					pChildNodes[i].m_strName = aliases[i];

					pChildNodes[i].m_pParentNode = this;

					if (m_dct_strChildName_to_ChildNode == null)
						m_dct_strChildName_to_ChildNode = new Dictionary<string, StringTreeNode>();
					m_dct_strChildName_to_ChildNode.Add(aliases[i], pChildNodes[i]);
				}
				lst_strChildTree.Clear();
			}
			else
			{
				StringTreeNode pChildNode = new StringTreeNode(lst_strChildTree, iChildIndentation, 2);
				pChildNode.SetParentNode(this);
				
				if (m_dct_strChildName_to_ChildNode == null)
					m_dct_strChildName_to_ChildNode = new Dictionary<string, StringTreeNode>();
				m_dct_strChildName_to_ChildNode.Add(strChildName, pChildNode);
			}
		}
		
		/// <summary>
		/// Counts leading spaces only, so a tab ends the count; a line of only spaces gives 0.
		/// </summary>
		private int CountIndentSpaces(string strText)
		{
			string strText_TrimmedEnd = strText.TrimEnd(' ');
			
			int iIndentWidth = 0;
			if (strText_TrimmedEnd.Length > 0)
			{
				for (int i=0; i<strText_TrimmedEnd.Length; i++)
				{
					char c = strText_TrimmedEnd[i];
					if (c == ' ')
						iIndentWidth += 1;
					else
						break;
				}
			}
			return iIndentWidth;
		}

		// ----------------------------------------------------------------
		// private member variable
		// ----------------------------------------------------------------
		string m_strName;
		Dictionary<string, StringTreeNode> m_dct_strChildName_to_ChildNode;
		StringTreeNode m_pParentNode;
	};
}
