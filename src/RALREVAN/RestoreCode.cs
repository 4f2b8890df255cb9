/*
 * Serializes values into a flat byte code and reads them back, using protobuf's CodedOutputStream
 * and CodedInputStream without field tags. A reader must therefore call the Get methods in exactly
 * the order, and with the same types, that the writer used for the Put methods. The one-argument
 * constructor builds a writer whose bytes come out of GetCode, and the byte-array constructor
 * builds a reader. Strings carry a presence flag, and collections are written as an Int32 count
 * followed by their items. Typed Get calls go through GetValue, which can cache one value so it
 * can be peeked at and then read again.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN 
{
	/// <summary>
	/// An instance is either a writer or a reader. The writer constructor leaves the input null and
	/// the reader constructor leaves the stream and output null, so calling the other side's
	/// methods throws.
	/// </summary>
	public class RestoreCode
	{
		// ----------------------------------------------------------------
		// Constructor
		public RestoreCode(int iMode)
		{
			m_pStream = new MemoryStream();
			m_pOutput = new Google.Protobuf.CodedOutputStream(m_pStream);
			// Mode is only stored and handed back through the Mode property; the class itself
			// never reads it.
			m_iMode = iMode;
		}
		
		public RestoreCode(Byte[] code, int iMode)
		{
			// An empty array still gives a working reader; HasData reports false for it.
			m_bHasData = code.Length > 0;
			m_pInput = new Google.Protobuf.CodedInputStream(code);
			m_iMode = iMode;
		}
		
		public int Mode
		{
			get { return m_iMode; }
		}
		
		// ----------------------------------------------------------------
		// Write
		// ----------------------------------------------------------------
		public void PutString(String str)
		{
			// A false flag alone stands for null, and a true flag is followed by the string, which
			// is how GetString can hand back null.
			if (str == null)
				PutBool(false);
			else 
			{
				PutBool(true);
				m_pOutput.WriteString(str);
			}
		}
		
		public void PutUInt64(UInt64 i)
		{
			m_pOutput.WriteUInt64(i);
		}
		
		public void PutInt64(Int64 i)
		{
			m_pOutput.WriteInt64(i);
		}
		
		public void PutInt32(Int32 i)
		{
			m_pOutput.WriteInt32(i);
		}
		
		public void PutUInt32(UInt32 i)
		{
			m_pOutput.WriteUInt32(i);
		}
		
		/// <summary>
		/// Int16 and sbyte are widened and written as Int32 varints; GetInt16 and GetInt8 read an
		/// Int32 and cast it back, so a value that fits its type comes back unchanged.
		/// </summary>
		public void PutInt16(Int16 i)
		{
			m_pOutput.WriteInt32(i);
		}
		
		public void PutInt8(sbyte i)
		{
			m_pOutput.WriteInt32(i);
		}
		
		public void PutBool(bool b)
		{
			m_pOutput.WriteBool(b);
		}
		
		public void PutFloat(float f)
		{
			m_pOutput.WriteFloat(f);
		}
		
		public void PutDouble(double d)
		{
			m_pOutput.WriteDouble(d);
		}
		
		public void PutBytes(Byte[] bytes)
		{
			// UnsafeWrap wraps the array without copying, so changing it before GetCode can
			// change what gets written.
			m_pOutput.WriteBytes(Google.Protobuf.UnsafeByteOperations.UnsafeWrap(bytes));
		}
		
		public void PutMessage(Google.Protobuf.IMessage pMessage)
		{
			// The length prefix lets ReadMessage in GetMessage know where this message ends, so
			// values put after it can still be read in order.
			m_pOutput.WriteLength(pMessage.CalculateSize());
			pMessage.WriteTo(m_pOutput);
		}
		
		public void PutDictionary_StringToString(Dictionary<string, string> dct)
		{
			// The count comes first, then each key and value in enumeration order;
			// GetDictionary_StringToString reads back the same layout.
			PutInt32(dct.Count);
			foreach (KeyValuePair<String, String> kvp in dct)
			{
				PutString(kvp.Key);
				PutString(kvp.Value);
			}
		}
		
		public void PutDictionary_StringToInt(Dictionary<string, int> dct)
		{
			PutInt32(dct.Count);
			foreach (KeyValuePair<String, int> kvp in dct)
			{
				PutString(kvp.Key);
				PutInt32(kvp.Value);
			}
		}
		
		public void PutDictionary_IntToInt(Dictionary<int, int> dct)
		{
			PutInt32(dct.Count);
			foreach (KeyValuePair<int, int> kvp in dct)
			{
				PutInt32(kvp.Key);
				PutInt32(kvp.Value);
			}
		}
		
		public void PutList_String(IList<String> list)
		{
			PutInt32(list.Count);
			foreach (String s in list)
				PutString(s);
		}
		
		public void PutList_Int32(IList<Int32> list)
		{
			PutInt32(list.Count);
			foreach (Int32 i in list)
				PutInt32(i);
		}

		public void PutSet_String(HashSet<String> set)
		{
			PutInt32(set.Count);
			foreach (String s in set)
				PutString(s);
		}
		
		public void PutSet_Int32(HashSet<Int32> set)
		{
			PutInt32(set.Count);
			foreach (Int32 i in set)
				PutInt32(i);
		}
		
		public void PutVector2i(Vector2i v)
		{
			PutInt32(v.x);
			PutInt32(v.y);
		}
		
		public void PutVector2(Vector2 v)
		{
			PutFloat(v.x);
			PutFloat(v.y);
		}
		
		public Byte[] GetCode()
		{
			// Flush moves buffered bytes from the coded stream into the MemoryStream before it is
			// copied; without it the tail of the data could be missing. The stream is then
			// disposed, so GetCode is called once, after the last Put.
			m_pOutput.Flush();
			Byte[] data = m_pStream.ToArray();
			m_pStream.Dispose();
			return data;
		}
		
		// ----------------------------------------------------------------
		// Read
		// ----------------------------------------------------------------
		public bool HasData
		{
			get
			{
				return m_bHasData;
			}
		}
		
		/// <summary>
		/// Passing bPeek true reads the value and keeps it cached, so the next typed Get returns
		/// the same value without advancing the input.
		/// </summary>
		public string GetString(bool bPeek = false)
		{
			Func<String> reader = delegate()
			{
				if (m_pInput.ReadBool())
					return m_pInput.ReadString();
				return null;
				};
			return GetValue(reader, bPeek);
		}
		
		public UInt64 GetUInt64(bool bPeek = false)
		{
			Func<UInt64> reader = delegate()
			{ return m_pInput.ReadUInt64(); };
			return GetValue(reader, bPeek);
		}
		
		public Int64 GetInt64(bool bPeek = false)
		{
			Func<Int64> reader = delegate()
			{ return m_pInput.ReadInt64(); };
			return GetValue(reader, bPeek);
		}
		
		public Int32 GetInt32(bool bPeek = false)
		{
			Func<Int32> reader = delegate()
			{ return m_pInput.ReadInt32(); };
			return GetValue(reader, bPeek);
		}
		
		public UInt32 GetUInt32(bool bPeek = false)
		{
			Func<UInt32> reader = delegate()
			{ return m_pInput.ReadUInt32(); };
			return GetValue(reader, bPeek);
		}

		public Int16 GetInt16(bool bPeek = false)
		{
			Func<Int16> reader = delegate()
			{ return (Int16)m_pInput.ReadInt32(); };
			return GetValue(reader, bPeek);
		}
		
		public sbyte GetInt8(bool bPeek = false)
		{
			Func<sbyte> reader = delegate()
			{ return (sbyte)m_pInput.ReadInt32(); };
			return GetValue(reader, bPeek);
		}

		public bool GetBool(bool bPeek = false)
		{
			Func<bool> reader = delegate()
			{ return m_pInput.ReadBool(); };
			return GetValue(reader, bPeek);
		}
		
		public float GetFloat(bool bPeek = false)
		{
			Func<float> reader = delegate()
			{ return m_pInput.ReadFloat(); };
			return GetValue(reader, bPeek);
		}
		
		public double GetDouble(bool bPeek = false)
		{
			Func<double> reader = delegate()
			{ return m_pInput.ReadDouble(); };
			return GetValue(reader, bPeek);
		}
		
		public Byte[] GetBytes()
		{
			// Reads straight from the input rather than through GetValue. A value peeked just
			// before stays cached and is what the next typed Get returns.
			return m_pInput.ReadBytes().ToByteArray();
		}
		
		public T GetMessage<T>() where T : Google.Protobuf.IMessage, new()
		{
			// For reference types default(T) is null, so a new instance is built; ReadMessage then
			// fills it.
			T message = default(T) == null ? new T() : default(T);
			// Reads the length prefix and stops at the end of this message, so later reads
			// continue after it.
			m_pInput.ReadMessage(message);
			return message;
		}
		
		public Dictionary<String, String> GetDictionary_StringToString()
		{
			Dictionary<String, String> dct = new Dictionary<string, string>();
			int iCount = GetInt32();
			for (int i = 0; i < iCount; i++)
			{
				string strKey = GetString();
				string strValue = GetString();
				// Entries are stored with the indexer in stream order, so a repeated key keeps its
				// last value. A null key, written for a null string, makes the Dictionary indexer
				// throw.
				dct[strKey] = strValue;
			}
			return dct;
		}
		
		public Dictionary<string, int> GetDictionary_StringToInt()
		{
			Dictionary<String, int> dct = new Dictionary<string, int>();
			int iCount = GetInt32();
			for (int i = 0; i < iCount; i++)
			{
				string strKey = GetString();
				int iValue = GetInt32();
				dct[strKey] = iValue;
			}
			return dct;
		}
		
		public Dictionary<int, int> GetDictionary_IntToInt()
		{
			Dictionary<int, int> dct = new Dictionary<int, int>(RALREVAN.Util.ValueComparers.s_IntCompare);
			int iCount = GetInt32();
			for (int i = 0; i < iCount; i++)
			{
				Int32 iKey = GetInt32();
				Int32 iValue = GetInt32();
				dct[iKey] = iValue;
			}
			
			return dct;
		}
		
		public List<string> GetList_String()
		{
			int iSize = GetInt32();
			List<String> lst = new List<string>(iSize);
			for (int i = 0; i < iSize; i++)
			{
				String strData = GetString();
				lst.Add(strData);
			}
			return lst;
		}
		
		public List<int> GetList_Int32()
		{
			int iSize = GetInt32();
			List<Int32> lst = new List<int>(iSize);
			for (int i = 0; i < iSize; i++)
			{
				Int32 strData = GetInt32();
				lst.Add(strData);
			}
			return lst;
		}
		
		/// <summary>
		/// Fills an existing list in place. Take inPlace holding 3 items. A stream count of 5
		/// throws unless truncateExtra is set, in which case 3 items are filled and the other 2 are
		/// read and dropped. A count of 1 throws unless clearMissing is set, in which case index 0
		/// is filled and indices 1 and 2 are set to null.
		/// </summary>
		public void GetList_String(IList<String> inPlace, bool truncateExtra = false, bool clearMissing = false)
		{
			int iSize = GetInt32();
			if (iSize < inPlace.Count && !clearMissing)
				throw new Exception(String.Format("Save mismatch, expecting {0} items, only {1} items received", inPlace.Count, iSize));
			if (iSize > inPlace.Count && !truncateExtra)
				throw new Exception(String.Format("Save mismatch, expecting {0} items, {1} items received", inPlace.Count, iSize));
			int iMinItems = Math.Min(iSize, inPlace.Count);
			int iIndex = 0;
			for (; iIndex < iMinItems; iIndex++)
				inPlace[iIndex] = GetString();
			// Skipped strings are still read so the input ends up after the whole list.
			for (; iIndex < iSize; iIndex++)
				GetString();
			iIndex = iSize;
			while (iIndex < inPlace.Count)
			{
				inPlace[iIndex] = null;
				iIndex++;
			}
		}
		
		public HashSet<String> GetSet_String()
		{
			HashSet<String> set = new HashSet<string>();
			int iCount = GetInt32();
			// Duplicate strings from the stream collapse into one set entry.
			for (int i = 0; i < iCount; i++)
				set.Add(GetString());
			return set;
		}
		
		public HashSet<int> GetSet_Int32()
		{
			HashSet<Int32> set = new HashSet<int>();
			int iCount = GetInt32();
			for (int i = 0; i < iCount; i++)
				set.Add(GetInt32());
			return set;
		}
		
		public Vector2i GetVector2i()
		{
			Int32 x = GetInt32();
			Int32 y = GetInt32();
			return new Vector2i(x, y);
		}
		
		public Vector2 GetVector2()
		{
			float x = GetFloat();
			float y = GetFloat();
			return new Vector2(x, y);
		}
		
		/// <summary>
		/// Holds at most one cached value. When the previous call peeked, the cached object is
		/// returned and nothing is read; otherwise reader runs and its result is cached. The flag
		/// then takes this call's bPeek, so GetInt32(true) followed by GetInt32() yields the same
		/// number twice from one read. The cached object is cast to T, so the call after a peek
		/// must ask for the same type.
		/// </summary>
		T GetValue<T>(Func<T> reader, bool bPeek)
		{
			T val;
			if (m_bPeeked)
				val = (T)m_pPeekObject;
			else
			{
				val = reader();
				m_pPeekObject = val;
			}
			
			m_bPeeked = bPeek;
			return val;
		}

		// ----------------------------------------------------------------
		// private member variables
		int m_iMode;
		
		// writing
		MemoryStream m_pStream;
		Google.Protobuf.CodedOutputStream m_pOutput;
		
		// reading
		Google.Protobuf.CodedInputStream m_pInput;
		/// <summary>
		/// Boxed result of the last read, reused while m_bPeeked is set.
		/// </summary>
		object m_pPeekObject;
		bool m_bPeeked;
		bool m_bHasData;
	};
};
