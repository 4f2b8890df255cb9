/*
 * Reads typed members out of SimpleJSON nodes. Every required read goes through GetNode, which
 * turns a missing member into a KeyNotFoundException naming the key. Optional reads check Has and
 * return a default instead. Lists, objects and dictionaries share private walkers that apply a
 * per-item reader. ReadObject is the one place where nested objects are created and filled.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN
{
	/// <summary>
	/// Typed reads of the members of a JSON object. The plain getters throw when the key is
	/// missing or null; the _Optional ones give the default instead. Objects are built with new T()
	/// and filled by their own Deserialize.
	/// </summary>
	public static class Extensions_SimpleJSON
	{
		public static JSONNode GetNode(this JSONNode pNode, string strKey)
		{
			JSONNode pChild = pNode[strKey];
			// This == is JSONNode's overloaded operator, the same test Has uses, so GetNode and
			// Has always agree on what counts as present.
			if (pChild == null)
			{
				throw new KeyNotFoundException("JSON key '" + strKey + "' is missing");
			}
			return pChild;
		}

		private static bool Has(JSONNode pNode, string strKey)
		{
			return pNode[strKey] != null;
		}

		// ----------------------------------------------------------------
		// Values
		// ----------------------------------------------------------------
		public static string GetString(this JSONNode pNode, string strKey)
		{
			return pNode.GetNode(strKey).Value;
		}

		public static string GetString_Optional(this JSONNode pNode, string strKey, string strDefault = null)
		{
			return Has(pNode, strKey) ? pNode[strKey].Value : strDefault;
		}

		public static int GetInt(this JSONNode pNode, string strKey)
		{
			return pNode.GetNode(strKey).AsInt;
		}

		public static float GetFloat(this JSONNode pNode, string strKey)
		{
			return pNode.GetNode(strKey).AsFloat;
		}

		public static float GetFloat_Optional(this JSONNode pNode, string strKey, float fDefault = 0.0f)
		{
			return Has(pNode, strKey) ? pNode[strKey].AsFloat : fDefault;
		}

		public static bool GetBool(this JSONNode pNode, string strKey)
		{
			return pNode.GetNode(strKey).AsBool;
		}

		public static bool GetBool_Optional(this JSONNode pNode, string strKey, bool bDefault = false)
		{
			return Has(pNode, strKey) ? pNode[strKey].AsBool : bDefault;
		}

		/// <summary>
		/// The member's name, or its number.
		/// </summary>
		public static T GetEnum<T>(this JSONNode pNode, string strKey)
		{
			// Trim removes padding, but Enum.Parse is case-sensitive and throws ArgumentException
			// on an unknown name. It also accepts a number in text form such as "2", even when no
			// member has that value.
			return (T)Enum.Parse(typeof(T), pNode.GetString(strKey).Trim());
		}

		public static T GetEnum_Optional<T>(this JSONNode pNode, string strKey, T eDefault)
		{
			// Only the key's presence is tested: a present key with a bad name still throws
			// instead of giving eDefault.
			return Has(pNode, strKey) ? pNode.GetEnum<T>(strKey) : eDefault;
		}

		// ----------------------------------------------------------------
		// Arrays and lists
		// ----------------------------------------------------------------
		public static JSONArray GetArray(this JSONNode pNode, string strKey)
		{
			return pNode.GetNode(strKey).AsArray;
		}

		private static List<V> GetList<V>(JSONNode pNode, string strKey, Func<JSONNode, V> delRead)
		{
			List<V> lst = new List<V>();
			// Items are read in array order, so the list keeps the JSON order.
			foreach (JSONNode pChild in pNode.GetArray(strKey))
			{
				lst.Add(delRead(pChild));
			}
			return lst;
		}

		public static List<string> GetStringList(this JSONNode pNode, string strKey)
		{
			return GetList(pNode, strKey, pChild => pChild.Value);
		}

		public static string[] GetStringArray(this JSONNode pNode, string strKey)
		{
			return pNode.GetStringList(strKey).ToArray();
		}

		public static string[] GetStringArray_Optional(this JSONNode pNode, string strKey)
		{
			// The optional list and array getters give null, not an empty collection, when the key
			// is absent.
			return Has(pNode, strKey) ? pNode.GetStringArray(strKey) : null;
		}

		public static List<int> GetIntList(this JSONNode pNode, string strKey)
		{
			return GetList(pNode, strKey, pChild => pChild.AsInt);
		}

		public static List<int> GetIntList_Optional(this JSONNode pNode, string strKey)
		{
			return Has(pNode, strKey) ? pNode.GetIntList(strKey) : null;
		}

		public static int[] GetIntArray(this JSONNode pNode, string strKey)
		{
			return pNode.GetIntList(strKey).ToArray();
		}

		public static int[] GetIntArray_Optional(this JSONNode pNode, string strKey)
		{
			return Has(pNode, strKey) ? pNode.GetIntArray(strKey) : null;
		}

		public static List<float> GetFloatList(this JSONNode pNode, string strKey)
		{
			return GetList(pNode, strKey, pChild => pChild.AsFloat);
		}

		/// <summary>
		/// A colour as its RGBA numbers, 0 to 255.
		/// </summary>
		public static List<int> GetColor_Optional(this JSONNode pNode, string strKey)
		{
			return pNode.GetIntList_Optional(strKey);
		}

		// ----------------------------------------------------------------
		// Objects
		// ----------------------------------------------------------------
		private static T ReadObject<T>(JSONNode pChild) where T : JSON_BaseSimple, new()
		{
			T pObject = new T();
			// Deserialize always runs on a freshly built object, so no state carries over between
			// reads. A pDefault passed to GetObject_Optional is returned as it is, not copied.
			pObject.Deserialize(pChild);
			return pObject;
		}

		public static T GetObject<T>(this JSONNode pNode, string strKey) where T : JSON_BaseSimple, new()
		{
			return ReadObject<T>(pNode.GetNode(strKey));
		}

		public static T GetObject_Optional<T>(this JSONNode pNode, string strKey, T pDefault = null) where T : JSON_BaseSimple, new()
		{
			return Has(pNode, strKey) ? pNode.GetObject<T>(strKey) : pDefault;
		}

		public static T[] GetObjectArray<T>(this JSONNode pNode, string strKey) where T : JSON_BaseSimple, new()
		{
			// The method group ReadObject<T> serves as the per-item reader.
			return GetList(pNode, strKey, ReadObject<T>).ToArray();
		}

		public static T[] GetObjectArray_Optional<T>(this JSONNode pNode, string strKey) where T : JSON_BaseSimple, new()
		{
			return Has(pNode, strKey) ? pNode.GetObjectArray<T>(strKey) : null;
		}

		public static List<T> GetObjectList_Optional<T>(this JSONNode pNode, string strKey) where T : JSON_BaseSimple, new()
		{
			return Has(pNode, strKey) ? GetList(pNode, strKey, ReadObject<T>) : null;
		}

		// ----------------------------------------------------------------
		// Dictionaries
		// ----------------------------------------------------------------
		private static Dictionary<string, V> GetDictionary<V>(JSONNode pNode, string strKey, Func<JSONNode, V> delRead)
		{
			Dictionary<string, V> dct = new Dictionary<string, V>();
			foreach (KeyValuePair<string, JSONNode> kvp in pNode.GetNode(strKey).AsObject)
			{
				// Keys are assigned by indexer, so the returned Dictionary makes no promise to
				// keep the JSON's member order.
				dct[kvp.Key] = delRead(kvp.Value);
			}
			return dct;
		}

		private static List<V> ReadList<V>(JSONNode pArray, Func<JSONNode, V> delRead)
		{
			List<V> lst = new List<V>();
			foreach (JSONNode pChild in pArray.AsArray)
			{
				lst.Add(delRead(pChild));
			}
			return lst;
		}

		public static Dictionary<string, string> GetStringToStringDictionary(this JSONNode pNode, string strKey)
		{
			return GetDictionary(pNode, strKey, pChild => pChild.Value);
		}

		public static Dictionary<string, string> GetStringToStringDictionary_Optional(this JSONNode pNode, string strKey, Dictionary<string, string> dctDefault = null)
		{
			return Has(pNode, strKey) ? pNode.GetStringToStringDictionary(strKey) : dctDefault;
		}

		public static Dictionary<string, int[]> GetStringToIntArrayDictionary(this JSONNode pNode, string strKey)
		{
			// Each value must be an array, so {"a": [1, 2]} gives "a" → {1, 2}.
			return GetDictionary(pNode, strKey, pChild => ReadList(pChild, pItem => pItem.AsInt).ToArray());
		}

		public static Dictionary<string, Vector2> GetStringToVector2Dictionary(this JSONNode pNode, string strKey)
		{
			// Only the first two items of each value are read: {"p": [3, 4.5, 9]} gives "p" → (3,
			// 4.5).
			return GetDictionary(pNode, strKey, pChild => new Vector2(pChild[0].AsFloat, pChild[1].AsFloat));
		}

		public static Dictionary<string, T> GetStringToObjectDictionary<T>(this JSONNode pNode, string strKey) where T : JSON_BaseSimple, new()
		{
			return GetDictionary(pNode, strKey, ReadObject<T>);
		}

		public static Dictionary<string, T[]> GetStringToObjectArrayDictionary<T>(this JSONNode pNode, string strKey) where T : JSON_BaseSimple, new()
		{
			return GetDictionary(pNode, strKey, pChild => ReadList(pChild, ReadObject<T>).ToArray());
		}

		/// <summary>
		/// An object whose keys are numbers: { "0": 0, "0.5": 0.8, "1": 1 }.
		/// </summary>
		public static SortedDictionary<float, float> GetSortedFloatToFloatDictionary_Optional(this JSONNode pNode, string strKey)
		{
			// The check comes first because the loop below indexes pNode directly instead of going
			// through GetNode.
			if (!Has(pNode, strKey))
			{
				return null;
			}
			SortedDictionary<float, float> sdct = new SortedDictionary<float, float>();
			foreach (KeyValuePair<string, JSONNode> kvp in pNode[strKey].AsObject)
			{
				// Keys parse with the invariant culture, so "0.5" is one half on any locale. The
				// SortedDictionary keeps keys ascending, giving 0, 0.5, 1 whatever the JSON order.
				// "1" and "1.0" land on the same key, and the later one wins.
				sdct[float.Parse(kvp.Key, System.Globalization.CultureInfo.InvariantCulture)] = kvp.Value.AsFloat;
			}
			return sdct;
		}
	}
}
