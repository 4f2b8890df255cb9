/*
 * Matches context strings against a pattern with typed variables and picks the best match for a
 * given set of variable values. The constructor parses pattern segments of the form <name:Exact>
 * or <name:ThresholdN>, builds a regex with one capture per variable, and records a fallback form
 * of the pattern. AddPotentialMatchingContext is called once per known context; it records that
 * context's captured values when it matches. GetMatchingContext can then keep candidates whose
 * exact variables are equal to the inputs and whose threshold values do not exceed them, breaking
 * ties by the largest threshold values in priority order. A pattern without delimiters is treated
 * as a single constant context.
 */
namespace RALREVAN
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;

	public class ThresholdPatternMatcher
	{
		List<string>																		m_lst_strVariables_Exact = new List<string>();
		/// <summary>
		/// Threshold variable names keyed by priority. SortedDictionary enumerates them in
		/// ascending priority, and a duplicate priority makes the constructor throw.
		/// </summary>
		SortedDictionary<int, string>														m_dct_iPriority_to_strVariable_Threshold = new SortedDictionary<int, string>();
		string																				m_strConstantContext;
		List<string>																		m_lst_strAllVariables_LeftToRight = new List<string>();
		/// <summary>
		/// For each matching context, the value captured for each variable name.
		/// </summary>
		Dictionary<string, Dictionary<string, string>>										m_dct_strContext_to_strVariable_to_strValue = new Dictionary<string, Dictionary<string, string>>();
		string																				m_strFallbackContextForNonConstantPattern;
		Regex																				m_regex;
		const string																		sc_strExact = "Exact";
		const string																		sc_strThreshold = "Threshold";
		const char																			sc_cLeftDelimiter = '<';
		const char																			sc_cRightDelimiter = '>';
		const char																			sc_cSeparator = ':';
		const string																		sc_strLeftDelimiter = "<";
		const string																		sc_strRightDelimiter = ">";

		/// <summary>
		/// Length of the word "Threshold", so the rest of a type such as "Threshold2" is the
		/// priority.
		/// </summary>
		const int																			sc_iThresholdWordLength = 9;
		const string																		sc_strRegExReplaceableSection = @"(\w+)";



		public ThresholdPatternMatcher(string strPattern)
		{
			List<int> lst_iIndices_LeftDelimiters = strPattern.IndicesOf(sc_cLeftDelimiter);
			List<int> lst_iIndices_RightDelimiters = strPattern.IndicesOf(sc_cRightDelimiter);
			Debug_VerifyDelimiterConsistency(lst_iIndices_LeftDelimiters, lst_iIndices_RightDelimiters);

			int iDelimiters = lst_iIndices_LeftDelimiters.Count;
			if(iDelimiters > 0)
			{
				string strTentativeNewRegEx = strPattern;
				m_strFallbackContextForNonConstantPattern = strPattern;

				for(int i = 0; i < iDelimiters; i++)
				{
					int iLeftDelimiterIdx = lst_iIndices_LeftDelimiters[i];
					int iRightDelimiterIdx = lst_iIndices_RightDelimiters[i];
					// The text between the i-th pair of delimiters is split at the first colon
					// into name and type. Left and right delimiters are paired by their order.
					string strVariableContent = strPattern.Substring(iLeftDelimiterIdx + 1, iRightDelimiterIdx - iLeftDelimiterIdx - 1);
					int iSeparatorIdx = strVariableContent.IndexOf(sc_cSeparator);
					string strVariableName = strVariableContent.Substring(0, iSeparatorIdx);
					string strVariableType = strVariableContent.Substring(iSeparatorIdx + 1);

					m_lst_strAllVariables_LeftToRight.Add(strVariableName);

					if(strVariableType == sc_strExact)
					{
						m_lst_strVariables_Exact.Add(strVariableName);
					}
					else
					{
						// Example: "Threshold2" gives priority 2. A suffix that fails to parse
						// gives priority 0.
						string strPriority = strVariableType.Substring(sc_iThresholdWordLength);
						int iPriority;
						bool bSuccess_Int32TryParse = Int32.TryParse(strPriority, out iPriority);
						m_dct_iPriority_to_strVariable_Threshold.Add(iPriority, strVariableName);
					}

					// Each variable segment becomes a \w+ capture group. For example,
					// "Screen-<W:Threshold1>-<H:Threshold2>" becomes "Screen-(\w+)-(\w+)".
					strTentativeNewRegEx = strTentativeNewRegEx.Replace(sc_cLeftDelimiter + strVariableContent + sc_cRightDelimiter, sc_strRegExReplaceableSection);

					// Each variable keeps its delimiters with an empty name between them. The
					// example above becomes "Screen-<>-<>".
					m_strFallbackContextForNonConstantPattern = m_strFallbackContextForNonConstantPattern.Replace(sc_cLeftDelimiter + strVariableContent + sc_cRightDelimiter,
																												sc_cLeftDelimiter + string.Empty + sc_cRightDelimiter);
				}

				m_regex = new Regex(strTentativeNewRegEx);
			}
			else
			{
				// With no delimiters, the whole pattern is a fixed context, and IsConstant reports
				// true.
				m_strConstantContext = strPattern;
			}
		}

		/// <summary>
		/// Returns whether the context fits the pattern. A matching constant context gets an empty
		/// value map, and a matching regex context gets one entry per variable.
		/// </summary>
		public bool AddPotentialMatchingContext(string strContext)
		{
			if(m_strConstantContext != null)
			{
				bool bIsMatchingContext = (m_strConstantContext == strContext);
				if(bIsMatchingContext == true)
				{
					var dct_strVariableName_to_strValue = m_dct_strContext_to_strVariable_to_strValue.TryGetValueOrInsertAndReturnNew(strContext);
				}

				return bIsMatchingContext;
			}

			Match m = m_regex.Match(strContext);
			if(m.Success == true)
			{
				int iGroups = m.Groups.Count;
				for(int i = 1; i < iGroups; i++)
				{
					var dct_strVariableName_to_strValue = m_dct_strContext_to_strVariable_to_strValue.TryGetValueOrInsertAndReturnNew(strContext);
					// Capture group i belongs to the i-th variable from the left, because the
					// groups were created in that order.
					dct_strVariableName_to_strValue.Add(m_lst_strAllVariables_LeftToRight[i - 1], m.Groups[i].Captures[0].ToString());
				}

				return true;
			}
			
			return false;
		}

		public bool IsConstant()
		{
			return (m_strConstantContext != null);
		}

		public string GetFallbackContextForNonConstantPattern()
		{
			return m_strFallbackContextForNonConstantPattern;
		}

		/// <summary>
		/// For a constant pattern, returns the constant context. Otherwise returns the best
		/// registered context for the given variable values, or null when none qualifies or a tie
		/// remains after the last priority. bMissingVariable is true only when an Exact variable is
		/// absent from the input.
		/// </summary>
		public string GetMatchingContext(Dictionary<string, string> dct_strVariableName_to_strValue, out bool bMissingVariable)
		{
			if(m_strConstantContext != null)
			{
				bMissingVariable = false;
				return m_strConstantContext;
			}

			List<string> lst_strCandidates = new List<string>(m_dct_strContext_to_strVariable_to_strValue.Keys);

			// Candidates whose value differs from the input for any Exact variable are removed.
			// The index steps back after each removal so no entry is skipped.
			foreach(string strVariableName in m_lst_strVariables_Exact)
			{
				string strValue = dct_strVariableName_to_strValue.TryGetValueOrReturnDefault(strVariableName);
				if(strValue == null)
				{
					bMissingVariable = true;
					return null;
				}

				int iCandidates = lst_strCandidates.Count;
				for(int i = 0; i < iCandidates; i++)
				{
					if(m_dct_strContext_to_strVariable_to_strValue[lst_strCandidates[i]][strVariableName] != strValue)
					{
						lst_strCandidates.RemoveAt(i);
						i--;
						iCandidates--;
					}
				}
			}
			bMissingVariable = false;

			// Threshold variables must all be present in the input and parse as integers; the
			// dictionary indexer throws otherwise. A candidate stays only if its value is at most
			// the input's. For example, with W=900 and H=700, "Screen-1024-768" is dropped and
			// "Screen-800-600" is kept.
			foreach(var kvp in m_dct_iPriority_to_strVariable_Threshold)
			{
				string strVariableName = kvp.Value;
				int iVariableValue = Int32.Parse(dct_strVariableName_to_strValue[strVariableName]);

				int iCandidates = lst_strCandidates.Count;
				for(int i = 0; i < iCandidates; i++)
				{
					if(Int32.Parse(m_dct_strContext_to_strVariable_to_strValue[lst_strCandidates[i]][strVariableName]) > iVariableValue)
					{
						lst_strCandidates.RemoveAt(i);
						i--;
						iCandidates--;
					}
				}
			}

			if(lst_strCandidates.Count == 0)
			{
				return null;
			}
			if(lst_strCandidates.Count == 1)
			{
				return lst_strCandidates[0];
			}

			// Ties are broken one threshold variable at a time, in ascending priority order, by
			// keeping only the candidates with the highest value. For example, with
			// "Screen-800-600" and "Screen-800-480", W ties at 800, then H picks 600.
			foreach(var kvp in m_dct_iPriority_to_strVariable_Threshold)
			{
				string strVariableName = kvp.Value;

				int iMax = Int32.MinValue;
				List<string> lst_strNewValidCandidates = new List<string>();

				int iCandidates = lst_strCandidates.Count;
				for(int i = 0; i < iCandidates; i++)
				{
					string strCandidate = lst_strCandidates[i];
					int iContent = Int32.Parse(m_dct_strContext_to_strVariable_to_strValue[strCandidate][strVariableName]);

					if(iContent >= iMax)
					{
						if(iContent > iMax)
						{
							lst_strNewValidCandidates.Clear();
							iMax = iContent;
						}

						lst_strNewValidCandidates.Add(strCandidate);
					}
				}

				lst_strCandidates = lst_strNewValidCandidates;

				if(lst_strCandidates.Count == 0)
				{
					return null;
				}
				if(lst_strCandidates.Count == 1)
				{
					return lst_strCandidates[0];
				}
			}

			// Reached when several candidates share every threshold value.
			return null;
		}

		void Debug_VerifyDelimiterConsistency(List<int> lst_iIndices_LeftDelimiters, List<int> lst_iIndices_RightDelimiters)
		{
		}
	}
}
