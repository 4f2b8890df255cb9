// Stands in for the SimpleJSON library: a tree of JSON nodes read by key and index, parsed with System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	/// <summary>
	/// A node of a parsed JSON document. A key or index that is not there gives a node that equals
	/// null, whose Value is empty and whose AsInt, AsFloat and AsBool are 0 and false.
	/// </summary>
	public abstract class JSONNode : IEnumerable<JSONNode>
	{
		public virtual JSONNode this[string strKey]
		{
			get { return JSONMissing.s_pInstance; }
		}

		public virtual JSONNode this[int iIndex]
		{
			get { return JSONMissing.s_pInstance; }
		}

		/// <summary>
		/// The text of a string, number or boolean ("5", "true"); "null" for a JSON null; empty for
		/// an object, an array or a missing node.
		/// </summary>
		public virtual string Value
		{
			get { return string.Empty; }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		/// <summary>
		/// True for a missing key or index and for a JSON null.
		/// </summary>
		internal virtual bool IsNullOrMissing
		{
			get { return false; }
		}

		public int AsInt
		{
			get
			{
				double dValue = AsDouble;
				return (dValue >= int.MaxValue) ? int.MaxValue : (dValue <= int.MinValue) ? int.MinValue : (int)dValue;
			}
		}

		public float AsFloat
		{
			get { return (float)AsDouble; }
		}

		public double AsDouble
		{
			get
			{
				double dValue;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
				{
					return dValue;
				}
				return 0.0;
			}
		}

		public bool AsBool
		{
			get
			{
				bool bValue;
				if (bool.TryParse(Value, out bValue))
				{
					return bValue;
				}
				return AsDouble != 0.0;
			}
		}

		/// <summary>
		/// This node as an array; a missing node or a JSON null gives a new empty array, any other
		/// kind of node gives null.
		/// </summary>
		public JSONArray AsArray
		{
			get
			{
				if (this is JSONArray)
				{
					return (JSONArray)this;
				}
				return IsNullOrMissing ? new JSONArray() : null;
			}
		}

		/// <summary>
		/// This node as an object; a missing node or a JSON null gives a new empty object, any other
		/// kind of node gives null.
		/// </summary>
		public JSONClass AsObject
		{
			get
			{
				if (this is JSONClass)
				{
					return (JSONClass)this;
				}
				return IsNullOrMissing ? new JSONClass() : null;
			}
		}

		/// <summary>
		/// The child nodes: the elements of an array, the values of an object.
		/// </summary>
		public virtual IEnumerable<JSONNode> Childs
		{
			get { yield break; }
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return Childs.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Childs.GetEnumerator();
		}

		/// <summary>
		/// The node written as JSON text.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			WriteTo(sb);
			return sb.ToString();
		}

		internal abstract void WriteTo(StringBuilder sb);

		internal static void WriteString(StringBuilder sb, string strText)
		{
			sb.Append(System.Text.Json.JsonSerializer.Serialize(strText));
		}

		public static implicit operator string(JSONNode pNode)
		{
			return (ReferenceEquals(pNode, null) || pNode.IsNullOrMissing) ? null : pNode.Value;
		}

		public static implicit operator JSONNode(string strValue)
		{
			return (strValue == null) ? JSONValue.CreateNull() : JSONValue.CreateString(strValue);
		}

		/// <summary>
		/// A node equals null when it is missing or a JSON null, equals a string when its Value is
		/// that string, and otherwise equals only itself.
		/// </summary>
		public static bool operator ==(JSONNode pNode, object pOther)
		{
			bool bNodeNull = ReferenceEquals(pNode, null) || pNode.IsNullOrMissing;
			if (pOther == null)
			{
				return bNodeNull;
			}
			if (ReferenceEquals(pNode, null))
			{
				return false;
			}
			if (pOther is string)
			{
				return (pNode is JSONValue) && pNode.Value == (string)pOther;
			}
			JSONNode pOtherNode = pOther as JSONNode;
			if (pOtherNode != null && bNodeNull)
			{
				return pOtherNode.IsNullOrMissing;
			}
			return ReferenceEquals(pNode, pOther);
		}

		public static bool operator !=(JSONNode pNode, object pOther)
		{
			return !(pNode == pOther);
		}

		public static bool operator ==(JSONNode pNode, string strOther)
		{
			return pNode == (object)strOther;
		}

		public static bool operator !=(JSONNode pNode, string strOther)
		{
			return !(pNode == (object)strOther);
		}

		public override bool Equals(object pOther)
		{
			return this == pOther;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	/// <summary>
	/// A JSON array.
	/// </summary>
	public class JSONArray : JSONNode
	{
		private List<JSONNode> m_lst_pItems = new List<JSONNode>();

		public override JSONNode this[int iIndex]
		{
			get
			{
				if (iIndex < 0 || iIndex >= m_lst_pItems.Count)
				{
					return JSONMissing.s_pInstance;
				}
				return m_lst_pItems[iIndex];
			}
		}

		public override int Count
		{
			get { return m_lst_pItems.Count; }
		}

		public override IEnumerable<JSONNode> Childs
		{
			get { return m_lst_pItems; }
		}

		public void Add(JSONNode pItem)
		{
			m_lst_pItems.Add(pItem);
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_lst_pItems.Count; ++i)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				m_lst_pItems[i].WriteTo(sb);
			}
			sb.Append(']');
		}
	}

	/// <summary>
	/// A JSON object; its keys keep the order of the text. Enumerating it gives key and value pairs.
	/// </summary>
	public class JSONClass : JSONNode
	{
		private OrderedDictionary<string, JSONNode> m_dct_strKey_to_pNode = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string strKey]
		{
			get
			{
				JSONNode pNode;
				if (strKey != null && m_dct_strKey_to_pNode.TryGetValue(strKey, out pNode))
				{
					return pNode;
				}
				return JSONMissing.s_pInstance;
			}
		}

		public override JSONNode this[int iIndex]
		{
			get
			{
				if (iIndex < 0 || iIndex >= m_dct_strKey_to_pNode.Count)
				{
					return JSONMissing.s_pInstance;
				}
				return m_dct_strKey_to_pNode.GetAt(iIndex).Value;
			}
		}

		public override int Count
		{
			get { return m_dct_strKey_to_pNode.Count; }
		}

		public override IEnumerable<JSONNode> Childs
		{
			get { return m_dct_strKey_to_pNode.Values; }
		}

		/// <summary>
		/// Sets the key; a key that is already there takes the new value.
		/// </summary>
		public void Add(string strKey, JSONNode pItem)
		{
			m_dct_strKey_to_pNode[strKey] = pItem;
		}

		public new IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			return m_dct_strKey_to_pNode.GetEnumerator();
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('{');
			bool bFirst = true;
			foreach (KeyValuePair<string, JSONNode> kvp in m_dct_strKey_to_pNode)
			{
				if (!bFirst)
				{
					sb.Append(',');
				}
				bFirst = false;
				WriteString(sb, kvp.Key);
				sb.Append(':');
				kvp.Value.WriteTo(sb);
			}
			sb.Append('}');
		}
	}

	/// <summary>
	/// A string, number, boolean or null.
	/// </summary>
	internal sealed class JSONValue : JSONNode
	{
		private enum Kind { String, Number, Boolean, Null }

		private readonly Kind m_eKind;
		private readonly string m_strValue;

		private JSONValue(Kind eKind, string strValue)
		{
			m_eKind = eKind;
			m_strValue = strValue;
		}

		public static JSONValue CreateString(string strValue) { return new JSONValue(Kind.String, strValue); }
		public static JSONValue CreateNumber(string strRawNumber) { return new JSONValue(Kind.Number, strRawNumber); }
		public static JSONValue CreateBoolean(bool bValue) { return new JSONValue(Kind.Boolean, bValue ? "true" : "false"); }
		public static JSONValue CreateNull() { return new JSONValue(Kind.Null, "null"); }

		public override string Value
		{
			get { return m_strValue; }
		}

		internal override bool IsNullOrMissing
		{
			get { return m_eKind == Kind.Null; }
		}

		internal override void WriteTo(StringBuilder sb)
		{
			if (m_eKind == Kind.String)
			{
				WriteString(sb, m_strValue);
			}
			else
			{
				sb.Append(m_strValue);
			}
		}
	}

	/// <summary>
	/// What a key or index that is not there reads as.
	/// </summary>
	internal sealed class JSONMissing : JSONNode
	{
		internal static readonly JSONMissing s_pInstance = new JSONMissing();

		internal override bool IsNullOrMissing
		{
			get { return true; }
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append("null");
		}
	}
}
