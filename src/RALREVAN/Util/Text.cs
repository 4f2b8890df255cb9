using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace RALREVAN.Util
{
	/// <summary>
	/// Text helpers: time texts, number formats, and the small list and map formats that the
	/// balance sheets write inside one cell.
	/// </summary>
	public static class Text
	{
		/// <summary>
		/// HH_MM_SS is "01:30:00" (a space may stand for the colon). D_H_M_S is "1d 2h 30m 5s",
		/// any part left out; a bare number counts as seconds. The Max2Fields form writes only the
		/// two largest parts, and Days_Hours_Minutes_Seconds spells the units out.
		/// </summary>
		public enum TimeFormat
		{
			HH_MM_SS,
			D_H_M_S,
			D_H_M_S_Max2Fields,
			Days_Hours_Minutes_Seconds,
		}

		/// <summary>
		/// One term of a signed sum such as "Dawn + 01:00:00 - Delay".
		/// </summary>
		public class PlusOrMinusWithText
		{
			public bool Plus;
			public string Text;
		}

		private const int k_iSecondsPerMinute = 60;
		private const int k_iSecondsPerHour = 60 * 60;
		private const int k_iSecondsPerDay = 60 * 60 * 24;

		private static StringBuilder s_pSharedStringBuilder = new StringBuilder();

		/// <summary>
		/// One builder for short-lived use, handed back empty; whatever a caller built before is
		/// gone.
		/// </summary>
		public static StringBuilder GetSharedStringBuilder()
		{
			Clear(s_pSharedStringBuilder);
			return s_pSharedStringBuilder;
		}

		public static void Clear(StringBuilder pStringBuilder)
		{
			pStringBuilder.Length = 0;
		}

		// ----------------------------------------------------------------
		// Time
		// ----------------------------------------------------------------
		public static int GetSecondsFromTimeText(string strTimeText, TimeFormat eFormat = TimeFormat.D_H_M_S)
		{
			if (string.IsNullOrEmpty(strTimeText))
			{
				return 0;
			}
			if (eFormat == TimeFormat.HH_MM_SS)
			{
				string[] ary_strFields = strTimeText.Split(new char[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
				int iSeconds = 0;
				foreach (string strField in ary_strFields)
				{
					iSeconds = iSeconds * 60 + int.Parse(strField, CultureInfo.InvariantCulture);
				}
				// Fewer than three fields are read as the leading ones: "01:30" is an hour and a
				// half.
				for (int i = ary_strFields.Length; i < 3; ++i)
				{
					iSeconds *= 60;
				}
				return iSeconds;
			}

			int iTotal = 0;
			// The tuning writes durations as D:HH:MM:SS; the last field is the seconds.
			if (strTimeText.IndexOf(':') >= 0)
			{
				int[] ary_iUnitSeconds = { k_iSecondsPerDay, k_iSecondsPerHour, k_iSecondsPerMinute, 1 };
				string[] ary_strFields = strTimeText.Split(':');
				for (int i = 0; i < ary_strFields.Length; ++i)
				{
					iTotal += int.Parse(ary_strFields[i], CultureInfo.InvariantCulture) * ary_iUnitSeconds[4 - ary_strFields.Length + i];
				}
				return iTotal;
			}
			foreach (string strToken in strTimeText.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				char cUnit = char.ToLowerInvariant(strToken[strToken.Length - 1]);
				int iUnitSeconds = cUnit == 'd' ? k_iSecondsPerDay : cUnit == 'h' ? k_iSecondsPerHour : cUnit == 'm' ? k_iSecondsPerMinute : 1;
				string strNumber = char.IsDigit(cUnit) ? strToken : strToken.Substring(0, strToken.Length - 1);
				iTotal += (int)(float.Parse(strNumber, CultureInfo.InvariantCulture) * iUnitSeconds);
			}
			return iTotal;
		}

		public static string GetTimeText(int iSeconds, TimeFormat eFormat)
		{
			iSeconds = System.Math.Max(0, iSeconds);
			int iDays = iSeconds / k_iSecondsPerDay;
			int iHours = (iSeconds % k_iSecondsPerDay) / k_iSecondsPerHour;
			int iMinutes = (iSeconds % k_iSecondsPerHour) / k_iSecondsPerMinute;
			int iSecs = iSeconds % k_iSecondsPerMinute;

			if (eFormat == TimeFormat.HH_MM_SS)
			{
				return string.Format("{0:00}:{1:00}:{2:00}", iDays * 24 + iHours, iMinutes, iSecs);
			}

			bool bLongUnits = eFormat == TimeFormat.Days_Hours_Minutes_Seconds;
			int iMaxFields = eFormat == TimeFormat.D_H_M_S_Max2Fields ? 2 : 4;
			int[] ary_iValues = { iDays, iHours, iMinutes, iSecs };
			string[] ary_strUnits = bLongUnits ? new string[] { " Days", " Hours", " Minutes", " Seconds" } : new string[] { "d", "h", "m", "s" };

			StringBuilder pBuilder = new StringBuilder();
			int iFields = 0;
			for (int i = 0; i < ary_iValues.Length && iFields < iMaxFields; ++i)
			{
				// Leading zero parts are left out; once a part is written the next ones follow.
				if (ary_iValues[i] == 0 && iFields == 0)
				{
					continue;
				}
				if (ary_iValues[i] != 0)
				{
					if (pBuilder.Length > 0)
					{
						pBuilder.Append(' ');
					}
					pBuilder.Append(ary_iValues[i]).Append(ary_strUnits[i]);
				}
				++iFields;
			}
			if (pBuilder.Length == 0)
			{
				pBuilder.Append(0).Append(ary_strUnits[3]);
			}
			return pBuilder.ToString();
		}

		/// <summary>
		/// A UTC date written "YYYY_MM_DD", optionally followed by "_HH_MM_SS", as seconds since
		/// 1970.
		/// </summary>
		public static int GetTimestampFromTimeText(string strTimeText)
		{
			string[] ary_strFields = strTimeText.Split('_');
			int[] ary_iFields = new int[6];
			for (int i = 0; i < ary_iFields.Length && i < ary_strFields.Length; ++i)
			{
				ary_iFields[i] = int.Parse(ary_strFields[i], CultureInfo.InvariantCulture);
			}
			DateTime pTime = new DateTime(ary_iFields[0], ary_iFields[1], ary_iFields[2], ary_iFields[3], ary_iFields[4], ary_iFields[5], DateTimeKind.Utc);
			return (int)(pTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		/// <summary>
		/// "Dawn + 01:00:00 - Delay" gives +Dawn, +01:00:00, -Delay. The first term is a plus
		/// unless it starts with a minus.
		/// </summary>
		public static List<PlusOrMinusWithText> Tokenize_PlusAndMinuses(string strText)
		{
			List<PlusOrMinusWithText> lst_pTerms = new List<PlusOrMinusWithText>();
			bool bPlus = true;
			int iStart = 0;
			for (int i = 0; i <= strText.Length; ++i)
			{
				if (i < strText.Length && strText[i] != '+' && strText[i] != '-')
				{
					continue;
				}
				string strTerm = strText.Substring(iStart, i - iStart).Trim();
				if (strTerm.Length > 0)
				{
					lst_pTerms.Add(new PlusOrMinusWithText { Plus = bPlus, Text = strTerm });
				}
				if (i < strText.Length)
				{
					bPlus = strText[i] == '+';
				}
				iStart = i + 1;
			}
			return lst_pTerms;
		}

		// ----------------------------------------------------------------
		// Numbers
		// ----------------------------------------------------------------
		/// <summary>
		/// 1234567 gives "1,234,567".
		/// </summary>
		public static string ConvertToStringWithDecimalSeparators(long iValue)
		{
			return iValue.ToString("N0", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Below ten thousand the number is written out; above, it is cut to K, M or B with one
		/// decimal: 25300 gives "25.3K".
		/// </summary>
		public static string GetAbbreviatedNumber(long iValue)
		{
			long iAbs = System.Math.Abs(iValue);
			if (iAbs < 10000)
			{
				return ConvertToStringWithDecimalSeparators(iValue);
			}
			string[] ary_strSuffixes = { "K", "M", "B" };
			double dValue = iValue / 1000.0;
			int iSuffix = 0;
			while (System.Math.Abs(dValue) >= 1000.0 && iSuffix < ary_strSuffixes.Length - 1)
			{
				dValue /= 1000.0;
				++iSuffix;
			}
			return (System.Math.Floor(dValue * 10.0) / 10.0).ToString("0.#", CultureInfo.InvariantCulture) + ary_strSuffixes[iSuffix];
		}

		public static float TryParseFloatOrReturnDefault(string strValue, float fDefault = 0.0f)
		{
			float fValue;
			return float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) ? fValue : fDefault;
		}

		// ----------------------------------------------------------------
		// Lists and maps in one cell
		// ----------------------------------------------------------------
		/// <summary>
		/// "a, b,c" gives { "a", "b", "c" }.
		/// </summary>
		public static string[] GetStringArray(string strText)
		{
			if (string.IsNullOrEmpty(strText))
			{
				return new string[0];
			}
			string[] ary_strItems = strText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			List<string> lst_strItems = new List<string>(ary_strItems.Length);
			foreach (string strItem in ary_strItems)
			{
				string strTrimmed = strItem.Trim();
				if (strTrimmed.Length > 0)
				{
					lst_strItems.Add(strTrimmed);
				}
			}
			return lst_strItems.ToArray();
		}

		/// <summary>
		/// The non-blank lines, trimmed at their end only: a line keeps its indentation (the debug
		/// menu's tree is read from it).
		/// </summary>
		public static List<string> GetLines(string strText)
		{
			List<string> lst_strLines = new List<string>();
			foreach (string strLine in strText.Split('\n'))
			{
				string strTrimmed = strLine.TrimEnd();
				if (strTrimmed.Trim().Length > 0)
				{
					lst_strLines.Add(strTrimmed);
				}
			}
			return lst_strLines;
		}

		/// <summary>
		/// The text after the first cOpen and before the next cClose; null when either is missing.
		/// "Rent(sc)" with '(' and ')' gives "sc".
		/// </summary>
		public static string GetTextBetweenCharacters(string strText, char cOpen, char cClose)
		{
			int iOpen = strText.IndexOf(cOpen);
			if (iOpen < 0)
			{
				return null;
			}
			int iClose = strText.IndexOf(cClose, iOpen + 1);
			if (iClose < 0)
			{
				return null;
			}
			return strText.Substring(iOpen + 1, iClose - iOpen - 1);
		}

		/// <summary>
		/// "happy: face_happy, sad: face_sad" gives { happy: face_happy, sad: face_sad }.
		/// </summary>
		public static Dictionary<string, string> GetDictionaryFromStringToString(string strText)
		{
			Dictionary<string, string> dct = new Dictionary<string, string>();
			foreach (string strPair in GetStringArray(strText))
			{
				int iColon = strPair.IndexOf(':');
				dct[strPair.Substring(0, iColon).Trim()] = strPair.Substring(iColon + 1).Trim();
			}
			return dct;
		}

		/// <summary>
		/// The form ResourceCollection.ToString writes: "100sc, 5 xp" gives { sc: 100, xp: 5 }.
		/// Counts of one code add up; bNegate turns every count around.
		/// </summary>
		public static Dictionary<string, long> GetLongCountMapFromString(string strText, bool bNegate = false)
		{
			Dictionary<string, long> dct = new Dictionary<string, long>();
			foreach (string strItem in GetStringArray(strText))
			{
				int iCodeStart = 0;
				while (iCodeStart < strItem.Length && (char.IsDigit(strItem[iCodeStart]) || (iCodeStart == 0 && (strItem[0] == '-' || strItem[0] == '+'))))
				{
					++iCodeStart;
				}
				long iCount = long.Parse(strItem.Substring(0, iCodeStart), CultureInfo.InvariantCulture);
				string strCode = strItem.Substring(iCodeStart).Trim();
				long iExisting;
				dct.TryGetValue(strCode, out iExisting);
				dct[strCode] = iExisting + (bNegate ? -iCount : iCount);
			}
			return dct;
		}

		public static Dictionary<string, int> GetIntCountMapFromString(string strText, bool bNegate = false)
		{
			Dictionary<string, int> dct = new Dictionary<string, int>();
			foreach (KeyValuePair<string, long> kvp in GetLongCountMapFromString(strText, bNegate))
			{
				dct[kvp.Key] = (int)kvp.Value;
			}
			return dct;
		}

		/// <summary>
		/// Expands { "coin_{0:00}", "1", "3" } into { "coin_01", "coin_02", "coin_03" }.
		/// </summary>
		public static void PopulateStringArrayFromPattern(ref string[] ary_strPattern)
		{
			string strFormat = ary_strPattern[0];
			int iFirst = int.Parse(ary_strPattern[1], CultureInfo.InvariantCulture);
			int iLast = int.Parse(ary_strPattern[2], CultureInfo.InvariantCulture);
			string[] ary_strExpanded = new string[iLast - iFirst + 1];
			for (int i = iFirst; i <= iLast; ++i)
			{
				ary_strExpanded[i - iFirst] = string.Format(CultureInfo.InvariantCulture, strFormat, i);
			}
			ary_strPattern = ary_strExpanded;
		}
	}
}
