/*
 * Holds a named tree in which each node carries a comparable value and owns a list of children.
 * Paths are arrays of child names resolved downward from this node's children, so the node a call
 * starts on is never matched itself. Adding by path creates any missing intermediate nodes with
 * default values. Lookups follow the first child with a matching name at each step, and SortTree
 * orders every level by value.
 */
using System;
using System.Collections.Generic;

namespace RALREVAN {
public class DataTree<T> : IComparable<DataTree<T>> where T : IComparable<T> {
	private string m_strName;
	private T m_tValue;
	private DataTree<T> m_pParentNode;
	private List<DataTree<T>> m_lst_pChildNodes = new List<DataTree<T>>();

	public DataTree() {
		this.m_strName = String.Empty;
		this.m_pParentNode = null;
		this.m_tValue = default(T);
	}

	/// <summary>
	/// Only records the parent; the new node is not put in the parent's child list, which
	/// AddNewNodeAtPath does separately.
	/// </summary>
	public DataTree( DataTree<T> pParentNode, string strName, T tValue ) {
		this.m_strName = strName;
		this.m_pParentNode = pParentNode;
		this.m_tValue = tValue;
	}

	public string Name { get{
		return m_strName;
	} set{
		m_strName = value;
	}}

	public T Value { get{
		return m_tValue;
	} set{
		m_tValue = value;
	}}

	public DataTree<T> ParentNode { get{
		return m_pParentNode;
	} set{
		m_pParentNode = value;
	}}

	/// <summary>
	/// Replacing the list does not reset ParentNode on the nodes in it.
	/// </summary>
	public List<DataTree<T>> ChildNodes { get{
		return m_lst_pChildNodes;
	} set{
		m_lst_pChildNodes = value;
	}}

	public bool IsRootNode { get{
		return m_pParentNode == null;
	}}

	public bool IsLeafNode { get{
		return m_lst_pChildNodes.Count == 0;
	}}

	/// <summary>
	/// Compares values only, so names play no part in SortTree's order; a null value of a reference
	/// type T throws here.
	/// </summary>
	public int CompareTo(DataTree<T> pOther) {
		return m_tValue.CompareTo(pOther.m_tValue);
	}

	public DataTree<T> AddNewNodeAtPath(T tValue, params string[] strPaths) {
		return AddNewNodeAtPath(tValue, 0, strPaths);
	}

	public DataTree<T> GetNodeAtPath(params string[] strPaths) {
		return GetNodeAtPath(0, strPaths);
	}

	public bool HasNodeAtPath(params string[] strPaths) {
		return HasNodeAtPath(0, strPaths);
	}

	public void SortTree() {
		m_lst_pChildNodes.Sort();
		foreach(DataTree<T> pChildNode in m_lst_pChildNodes) {
			pChildNode.SortTree();
		}
	}
	
	/// <summary>
	/// For "a","b" on an empty root, offset 0 finds no "a" and adds "a" with default(T), then
	/// recurses with offset 1, which adds "b" holding tValue. The last segment is added even when a
	/// sibling already has that name, so repeated calls give duplicates. An empty path indexes
	/// strPaths[0] and throws IndexOutOfRangeException.
	/// </summary>
	private DataTree<T> AddNewNodeAtPath(T tValue, int iPathOffset, params string[] strPaths) {
		if(iPathOffset < strPaths.Length - 1) {
			foreach(DataTree<T> pChildNode in m_lst_pChildNodes) {
				if(pChildNode.Name == strPaths[iPathOffset]) {
					return pChildNode.AddNewNodeAtPath(tValue, ++iPathOffset, strPaths);
				}
			}

			DataTree<T> pNewChildNode = new DataTree<T>(this, strPaths[iPathOffset], default(T));
			m_lst_pChildNodes.Add(pNewChildNode);
			return pNewChildNode.AddNewNodeAtPath(tValue, ++iPathOffset, strPaths);
		}
		else {
			DataTree<T> pNewChildNode = new DataTree<T>(this, strPaths[iPathOffset], tValue);
			m_lst_pChildNodes.Add(pNewChildNode);
			return pNewChildNode;
		}
	}

	/// <summary>
	/// Returns null when any segment has no matching child; with duplicate names only the first
	/// match's subtree is searched.
	/// </summary>
	private DataTree<T> GetNodeAtPath(int iPathOffset, params string[] strPaths) {
		if(iPathOffset < strPaths.Length - 1) {
			foreach(DataTree<T> pChildNode in m_lst_pChildNodes) {
				if(pChildNode.Name == strPaths[iPathOffset]) {
					return pChildNode.GetNodeAtPath(++iPathOffset, strPaths);
				}
			}
		}
		else {
			foreach(DataTree<T> pChildNode in m_lst_pChildNodes) {
				if(pChildNode.Name == strPaths[iPathOffset]) {
					return pChildNode;
				}
			}
		}
		return null;
	}

	private bool HasNodeAtPath(int iPathOffset, params string[] strPaths) {
		if(iPathOffset < strPaths.Length - 1) {
			foreach(DataTree<T> pChildNode in m_lst_pChildNodes) {
				if(pChildNode.Name == strPaths[iPathOffset]) {
					return pChildNode.HasNodeAtPath(++iPathOffset, strPaths);
				}
			}
		}
		else {
			foreach(DataTree<T> pChildNode in m_lst_pChildNodes) {
				if(pChildNode.Name == strPaths[iPathOffset]) {
					return true;
				}
			}
		}
		return false;
	}
}
}
