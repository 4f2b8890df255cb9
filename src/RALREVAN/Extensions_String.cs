using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN
{
	public static class Extensions_String
	{
		/// <summary>
		/// The text for the key in the current language and orientation; a key with no text comes
		/// back as it is, so it shows where the text is missing.
		/// </summary>
		public static string LocalizeKey(this string strTextKey)
		{
			string strText = LocalizedTextManager.Get.GetLocalizedText(strTextKey);
			return strText ?? strTextKey;
		}

		/// <summary>
		/// The colour that the colour map gives the key.
		/// </summary>
		public static Color ColorizeKey(this string strColorKey)
		{
			return ColorMapManager.Get.GetColor(strColorKey);
		}

		/// <summary>
		/// The member of T with this name; an unknown name throws.
		/// </summary>
		public static T ToEnum<T>(this string strValue)
		{
			return (T)Enum.Parse(typeof(T), strValue.Trim());
		}

		public static List<int> IndicesOf(this string strText, char cSearch)
		{
			List<int> lst_iIndices = new List<int>();
			for (int i = strText.IndexOf(cSearch); i >= 0; i = strText.IndexOf(cSearch, i + 1))
			{
				lst_iIndices.Add(i);
			}
			return lst_iIndices;
		}

		/// <summary>
		/// Both ends are included: "abcdef" from 1 to 3 gives "bcd".
		/// </summary>
		public static string Substring_FromTo(this string strText, int iFrom, int iTo)
		{
			return strText.Substring(iFrom, iTo - iFrom + 1);
		}

		public static string[] Split_CommaSeparated_RemoveSpaces(this string strText)
		{
			return strText.Replace(" ", string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}

		public static int GetSecondsFromTimeText(this string strTimeText, Text.TimeFormat eFormat = Text.TimeFormat.D_H_M_S)
		{
			return Text.GetSecondsFromTimeText(strTimeText, eFormat);
		}

		public static string[] GetStringArray(this string strText)
		{
			return Text.GetStringArray(strText);
		}

		public static string GetTextBetweenCharacters(this string strText, char cOpen, char cClose)
		{
			return Text.GetTextBetweenCharacters(strText, cOpen, cClose);
		}

		public static Dictionary<string, long> GetLongCountMapFromString(this string strText, bool bNegate = false)
		{
			return Text.GetLongCountMapFromString(strText, bNegate);
		}
	}
}
