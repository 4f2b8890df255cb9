/*
 * Turns the text cells of one data row into typed values. The plain getters index the row
 * directly, so a missing column throws KeyNotFoundException. The _Optional getters test
 * ContainsKey first, so a cell that is present but malformed still throws. Numbers always parse
 * with the invariant culture, so "1.5" reads the same on every device locale. The numbered-column
 * readers first collect the raw strings by index, then pass every value through one converter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN
{
	/// <summary>
	/// Typed reads of one row of a balance sheet, as CSV.ParseCSV hands it over: column name to
	/// cell text, with empty cells left out. The plain getters throw when the cell is missing; the
	/// _Optional ones give a default. A cell may hold a list ("a, b, c"), a map ("a: 1, b: 2") or
	/// a resource count map ("100sc, 5xp"); a list of resource collections is split by '|'.
	/// Indexed values stand in numbered columns: "Upgrade Time 2", "Upgrade Time 3", ...
	/// </summary>
	public static class Extensions_PropertiesDictionary
	{
		/// <summary>
		/// Splitting on '|' with RemoveEmptyEntries drops empty pieces. So "100sc, 5xp|200sc" gives
		/// two collections, and a trailing '|' adds nothing.
		/// </summary>
		private static readonly char[] sc_ary_cCollectionSeparators = { '|' };

		/// <summary>
		/// A column the row leaves empty has no entry, and reads as null.
		/// </summary>
		public static string GetString(this Dictionary<string, string> properties, string strName)
		{
			// Unlike the other plain getters, this one never throws on a missing column, so
			// callers must check for null.
			return properties.GetString_Optional(strName);
		}

		public static string GetString_Optional(this Dictionary<string, string> properties, string strName, string strDefault = null)
		{
			string strValue;
			return properties.TryGetValue(strName, out strValue) ? strValue : strDefault;
		}

		public static int GetInt(this Dictionary<string, string> properties, string strName)
		{
			// NumberStyles.Integer allows surrounding whitespace and a leading sign but no
			// thousands separator, so "1,000" throws FormatException.
			return int.Parse(properties[strName], NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public static int GetInt_Optional(this Dictionary<string, string> properties, string strName, int iDefault = 0)
		{
			// Only the column's presence is tested: a present cell that fails to parse throws
			// instead of giving iDefault.
			return properties.ContainsKey(strName) ? properties.GetInt(strName) : iDefault;
		}

		public static long GetLong(this Dictionary<string, string> properties, string strName)
		{
			return long.Parse(properties[strName], NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public static float GetFloat(this Dictionary<string, string> properties, string strName)
		{
			// NumberStyles.Float with the invariant culture takes '.' as the decimal point and
			// allows an exponent, so "2.5e3" gives 2500. A cell written as "2,5" throws.
			return float.Parse(properties[strName], NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public static float GetFloat_Optional(this Dictionary<string, string> properties, string strName, float fDefault = 0.0f)
		{
			return properties.ContainsKey(strName) ? properties.GetFloat(strName) : fDefault;
		}

		public static float? GetNullableFloat_Optional(this Dictionary<string, string> properties, string strName)
		{
			// The nullable result lets callers tell an absent column apart from an explicit 0.
			return properties.ContainsKey(strName) ? properties.GetFloat(strName) : (float?)null;
		}

		public static bool GetBool(this Dictionary<string, string> properties, string strName)
		{
			return CSV.GetBool(properties[strName]);
		}

		public static bool GetBool_Optional(this Dictionary<string, string> properties, string strName, bool bDefault = false)
		{
			return properties.ContainsKey(strName) ? properties.GetBool(strName) : bDefault;
		}

		public static T GetEnum<T>(this Dictionary<string, string> properties, string strName)
		{
			return properties[strName].ToEnum<T>();
		}

		public static int GetSecondsFromTimeText(this Dictionary<string, string> properties, string strName)
		{
			return Text.GetSecondsFromTimeText(properties[strName], Text.TimeFormat.D_H_M_S);
		}

		public static int GetSecondsFromTimeText_Optional(this Dictionary<string, string> properties, string strName, int iDefault = 0)
		{
			return properties.ContainsKey(strName) ? properties.GetSecondsFromTimeText(strName) : iDefault;
		}

		public static Color GetColor(this Dictionary<string, string> properties, string strName)
		{
			// The cell is an int list such as "255, 128, 0, 255", which ToColor turns into the
			// colour.
			return properties.GetIntArray(strName).ToColor();
		}

		public static Color GetColor_Optional(this Dictionary<string, string> properties, string strName)
		{
			// An absent column gives Color.white, not default(Color), which is transparent black.
			return properties.ContainsKey(strName) ? properties.GetColor(strName) : Color.white;
		}

		public static Vector2i GetVector2i(this Dictionary<string, string> properties, string strNameX, string strNameY)
		{
			// Reads two separate columns, and both are required.
			return new Vector2i(properties.GetInt(strNameX), properties.GetInt(strNameY));
		}

		public static Vector2? GetVector2_Optional(this Dictionary<string, string> properties, string strName)
		{
			float[] ary_fValues = properties.GetFloatArray_Optional(strName);
			// The cell needs at least two numbers: a single value throws IndexOutOfRangeException,
			// and any numbers past the second are ignored.
			return ary_fValues == null ? (Vector2?)null : new Vector2(ary_fValues[0], ary_fValues[1]);
		}

		/// <summary>
		/// A missing or empty value gives a tree of one empty condition, which is always met.
		/// </summary>
		public static ConditionTree GetConditionTree(this Dictionary<string, string> properties, string strName)
		{
			// The ?? turns a missing column into an empty string before the tree is built.
			return new ConditionTree(properties.GetString_Optional(strName) ?? string.Empty);
		}

		// ----------------------------------------------------------------
		// Lists
		// ----------------------------------------------------------------
		public static string[] GetStringArray(this Dictionary<string, string> properties, string strName)
		{
			return Text.GetStringArray(properties[strName]);
		}

		// An absent column reads as no items, as an empty cell does: the callers go through the array.
		public static string[] GetStringArray_Optional(this Dictionary<string, string> properties, string strName)
		{
			return properties.ContainsKey(strName) ? properties.GetStringArray(strName) : new string[0];
		}

		public static string[] GetArrayOfStrings(this Dictionary<string, string> properties, string strName)
		{
			return properties.GetStringArray(strName);
		}

		public static string[] GetArrayOfStrings_Optional(this Dictionary<string, string> properties, string strName)
		{
			return properties.GetStringArray_Optional(strName);
		}

		public static int[] GetIntArray(this Dictionary<string, string> properties, string strName)
		{
			// Array.ConvertAll parses every item first, so one item that does not parse throws and
			// no partial array is returned.
			return Array.ConvertAll(properties.GetStringArray(strName), str => int.Parse(str, NumberStyles.Integer, CultureInfo.InvariantCulture));
		}

		public static int[] GetIntArray_Optional(this Dictionary<string, string> properties, string strName)
		{
			// Unlike GetStringArray_Optional, an absent column gives null here.
			// GetVector2_Optional relies on that null (through the float version) to return no
			// vector.
			return properties.ContainsKey(strName) ? properties.GetIntArray(strName) : null;
		}

		public static float[] GetFloatArray(this Dictionary<string, string> properties, string strName)
		{
			return Array.ConvertAll(properties.GetStringArray(strName), str => float.Parse(str, NumberStyles.Float, CultureInfo.InvariantCulture));
		}

		public static float[] GetFloatArray_Optional(this Dictionary<string, string> properties, string strName)
		{
			return properties.ContainsKey(strName) ? properties.GetFloatArray(strName) : null;
		}

		public static Dictionary<string, float> GetDictionaryFromStringToFloat(this Dictionary<string, string> properties, string strName)
		{
			Dictionary<string, float> dct = new Dictionary<string, float>();
			foreach (KeyValuePair<string, string> kvp in Text.GetDictionaryFromStringToString(properties[strName]))
			{
				// Each value is parsed as an invariant-culture float, so "a: 1, b: 2.5" gives a →
				// 1 and b → 2.5.
				dct[kvp.Key] = float.Parse(kvp.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			return dct;
		}

		// ----------------------------------------------------------------
		// Resource collections
		// ----------------------------------------------------------------
		public static ResourceCollection GetResourceCollection(this Dictionary<string, string> properties, string strName, bool bIsCost)
		{
			// bIsCost goes unchanged to the new collection.
			return new ResourceCollection(Text.GetLongCountMapFromString(properties[strName]), bIsCost);
		}

		public static ResourceCollection GetResourceCollection_Optional(this Dictionary<string, string> properties, string strName, bool bIsCost)
		{
			// An absent column gives null here, whereas GetListOfResourceCollections gives an
			// empty list.
			return properties.ContainsKey(strName) ? properties.GetResourceCollection(strName, bIsCost) : null;
		}

		public static ResourceCollection[] GetResourceCollectionArray(this Dictionary<string, string> properties, string strName, bool bIsCost)
		{
			return properties.GetListOfResourceCollections(strName, bIsCost).ToArray();
		}

		public static List<ResourceCollection> GetListOfResourceCollections(this Dictionary<string, string> properties, string strName, bool bIsCost = false)
		{
			List<ResourceCollection> lst_pCollections = new List<ResourceCollection>();
			// Using the optional read means a missing column gives an empty list instead of
			// throwing. bIsCost is applied to every collection in the cell.
			string strValue = properties.GetString_Optional(strName);
			if (strValue != null)
			{
				foreach (string strCollection in strValue.Split(sc_ary_cCollectionSeparators, StringSplitOptions.RemoveEmptyEntries))
				{
					lst_pCollections.Add(new ResourceCollection(Text.GetLongCountMapFromString(strCollection), bIsCost));
				}
			}
			return lst_pCollections;
		}

		// ----------------------------------------------------------------
		// Numbered columns
		// ----------------------------------------------------------------
		/// <summary>
		/// The columns "strName N" from N = iFirstIndex up to the first one missing.
		/// </summary>
		private static Dictionary<int, string> GetIndexedValues(Dictionary<string, string> properties, string strName, int iFirstIndex)
		{
			Dictionary<int, string> dct = new Dictionary<int, string>();
			string strValue;
			// The loop stops at the first gap. With columns "Upgrade Time 2", "Upgrade Time 3" and
			// "Upgrade Time 5" and iFirstIndex 2, only 2 and 3 are read. Empty cells are left out
			// of the row, so an empty cell also ends the run.
			for (int i = iFirstIndex; properties.TryGetValue(strName + " " + i, out strValue); ++i)
			{
				dct[i] = strValue;
			}
			return dct;
		}

		/// <summary>
		/// Every column "strName N", whatever the numbers.
		/// </summary>
		private static Dictionary<int, string> GetAllIndexedValues(Dictionary<string, string> properties, string strName)
		{
			Dictionary<int, string> dct = new Dictionary<int, string>();
			// Regex.Escape keeps characters such as '.' or '(' in strName literal. The ^ and $
			// anchors stop "Unlock 2 Extra" from matching "Unlock". Gaps are allowed, so "Unlock
			// 1" and "Unlock 7" both match.
			Regex pPattern = new Regex("^" + Regex.Escape(strName) + " (\\d+)$");
			foreach (KeyValuePair<string, string> kvp in properties)
			{
				Match pMatch = pPattern.Match(kvp.Key);
				if (pMatch.Success)
				{
					// "Unlock 01" and "Unlock 1" both parse to 1, and whichever the row enumerates
					// last wins. A digit run too long for an int throws OverflowException.
					dct[int.Parse(pMatch.Groups[1].Value, CultureInfo.InvariantCulture)] = kvp.Value;
				}
			}
			return dct;
		}

		private static Dictionary<int, V> ConvertValues<V>(Dictionary<int, string> dct_iIndex_to_strValue, Func<string, V> delConvert)
		{
			Dictionary<int, V> dct = new Dictionary<int, V>();
			foreach (KeyValuePair<int, string> kvp in dct_iIndex_to_strValue)
			{
				// Every value is converted right away, so one bad cell throws and no dictionary is
				// returned.
				dct[kvp.Key] = delConvert(kvp.Value);
			}
			return dct;
		}

		public static Dictionary<int, string> GetDictionaryFromIntToString(this Dictionary<string, string> properties, string strName, int iFirstIndex)
		{
			return GetIndexedValues(properties, strName, iFirstIndex);
		}

		public static Dictionary<int, string> GetDictionaryFromIntToString_AllValues(this Dictionary<string, string> properties, string strName)
		{
			return GetAllIndexedValues(properties, strName);
		}

		public static Dictionary<int, float> GetDictionaryFromIntToFloat(this Dictionary<string, string> properties, string strName, int iFirstIndex)
		{
			return ConvertValues(GetIndexedValues(properties, strName, iFirstIndex), str => float.Parse(str, NumberStyles.Float, CultureInfo.InvariantCulture));
		}

		public static Dictionary<int, int> GetDictionaryFromIntToSeconds(this Dictionary<string, string> properties, string strName, int iFirstIndex)
		{
			return ConvertValues(GetIndexedValues(properties, strName, iFirstIndex), str => Text.GetSecondsFromTimeText(str, Text.TimeFormat.D_H_M_S));
		}

		public static Dictionary<int, ConditionTree> GetDictionaryFromIntToConditionTree(this Dictionary<string, string> properties, string strName, int iFirstIndex)
		{
			return ConvertValues(GetIndexedValues(properties, strName, iFirstIndex), str => new ConditionTree(str));
		}

		public static Dictionary<int, bool> GetDictionaryFromIntToBool_AllValues(this Dictionary<string, string> properties, string strName)
		{
			return ConvertValues(GetAllIndexedValues(properties, strName), CSV.GetBool);
		}

		public static Dictionary<int, ResourceCollection> GetDictionaryFromIntToResourceCollection_AllValues(this Dictionary<string, string> properties, string strName, bool bIsCost = false, bool bNegate = false)
		{
			// bNegate goes to the count parser and bIsCost to each collection built from it.
			return ConvertValues(GetAllIndexedValues(properties, strName), str => new ResourceCollection(Text.GetLongCountMapFromString(str, bNegate), bIsCost));
		}
	}
}
