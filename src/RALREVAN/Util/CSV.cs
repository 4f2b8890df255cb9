using System.Collections.Generic;
using System.Text;

namespace RALREVAN.Util
{
    /// <summary>
    /// Parses CSV text, with handling for invalid CSV and checking for empty cells.
    /// </summary>

    public class CSV
    {
        public CSV() { }

        public static bool GetBool(string str)
        {
            // Trimmed and compared in lower case, so " YES " is true, while "y" or "on" are false.
            string strLower = str.Trim().ToLower();
            return strLower == "yes" || strLower == "true" || strLower == "1";
        }

        public static void ParseCSV(string strText,
            Dictionary<string, List<Dictionary<string, string>>> out_dct_lst_DataByHeaders,
            List<List<string>> out_lst_DataByRows = null,
            Dictionary<string, string> out_dct_DataByCell = null)
        {
			// The builder is passed by value, so this null never changes; each GetNextColumn call
			// makes its own builder, and only when a field has doubled quotes.
			StringBuilder pStringBuilder = null;
			if (out_dct_lst_DataByHeaders != null)
			{
				ParseCSVByHeaders(strText, out_dct_lst_DataByHeaders, pStringBuilder);
			}

			if (out_lst_DataByRows != null)
			{
				ParseCSVByRows(strText, out_lst_DataByRows, pStringBuilder);

				// By-cell depends on by-row
				if (out_dct_DataByCell != null)
				{
					ParseCSVByCell(strText, out_dct_DataByCell, out_lst_DataByRows);
				}
			}
        }

		/// <summary>
		/// The first non-comment row of each group gives the headers; each later row becomes a
		/// dictionary from header to value, added to the list for the current group.
		/// </summary>
		private static void ParseCSVByHeaders(string strText, Dictionary<string, List<Dictionary<string, string>>> out_dct_lst_DataByHeaders, StringBuilder pStringBuilder)
		{
			string strCurrentGroup = "Default";
			List<Dictionary<string, string>> lstCurrentGroupRows = null;

			List<string> lstHeaders = new List<string>();

			int iPosition = 0;
			int iMultilineComments = 0;
			bool bHasHeaders = false;
			int iRowStart;
			int iRowLength;
			while (GetNextRow(strText, ref iPosition, out iRowStart, out iRowLength))
			{
				// Tested before the single-line check, since "/// also begins with "//.
				if (IsGroupStarter(strText, iRowStart))
				{
					// A new group needs its own header row, so the next data row is read as
					// headers.
					lstHeaders.Clear();
					bHasHeaders = false;

					// The group name ends at the first comma, or at the end of the row if there is
					// none.
					int iGroupEnd = strText.IndexOf(',', iRowStart, iRowLength);
					if (iGroupEnd < 0)
					{
						iGroupEnd = iRowStart + iRowLength;
					}

					// Steps over the four characters of "///.
					iRowStart += 4;

					while (char.IsWhiteSpace(strText[iRowStart]))
					{
						iRowStart++;
					}

					// Skip EOF and quotes.
					iGroupEnd -= 2;
					while (char.IsWhiteSpace(strText[iGroupEnd]))
					{
						iGroupEnd--;
					}

					strCurrentGroup = strText.Substring_FromTo(iRowStart, iGroupEnd);
					// Clears the cached list so the next row looks the group up; a repeated group
					// name appends to its existing list.
					lstCurrentGroupRows = null;
					continue;
				}
				else if (IsCommentSingleLine(strText, iRowStart))
				{
					// Toss out this row. It's a comment. Skip single-lines without adjusting to multi-lines.
					continue;
				}
				else if (IsCommentBeginRow(strText, iRowStart))
				{
					iMultilineComments++;
				}
				else if (IsCommentEndRow(strText, iRowStart))
				{
					iMultilineComments--;
				}
				else if (iMultilineComments <= 0)
				{
					if (!bHasHeaders)
					{
						int iColPosition = iRowStart;
						string strHeaderName;
						// Get the columns (headers) from this row.
						while ((strHeaderName = GetNextColumn(strText, ref iColPosition, iRowStart + iRowLength - 1, pStringBuilder)) != null)
						{
							// Blank headers keep their position so data columns stay aligned.
							lstHeaders.Add(strHeaderName);
						}

						// A header row with only blank names is dropped, and the next row is tried
						// as the header row.
						if (!lstHeaders.Exists(s => s != string.Empty))
						{
							lstHeaders.Clear();
							// Have this skip to another row instead of assuming.
							continue;
						}

						bHasHeaders = true;
					}
					else
					{
						// Parse the data for this row.
						Dictionary<string, string> dct_DataByHeaders = new Dictionary<string, string>();

						int iColPosition = iRowStart;
						int iColNumber = 0;
						bool bHasDataInRow = false;
						// Only as many columns as there are headers are read; any extra cells in
						// the row are ignored.
						for (; iColNumber < lstHeaders.Count; iColNumber++)
						{
							string strColData = GetNextColumn(strText, ref iColPosition, iRowStart + iRowLength - 1, pStringBuilder);
							// Empty cells and cells under a blank header are left out of the row's
							// dictionary.
							if (!string.IsNullOrEmpty(strColData) && lstHeaders[iColNumber] != string.Empty)
							{
								bHasDataInRow = true;
								string strHeader = lstHeaders[iColNumber];
								// Add throws if two non-blank headers share a name and both have
								// data in the row.
								dct_DataByHeaders.Add(strHeader, strColData);
							}
						}
						// Rows with no usable cells are dropped, so a group with no data rows
						// never gets an entry.
						if (!bHasDataInRow) continue;

						if (lstCurrentGroupRows == null && !out_dct_lst_DataByHeaders.TryGetValue(strCurrentGroup, out lstCurrentGroupRows))
						{
							lstCurrentGroupRows = new List<Dictionary<string, string>>();
							out_dct_lst_DataByHeaders.Add(strCurrentGroup, lstCurrentGroupRows);
						}

						lstCurrentGroupRows.Add(dct_DataByHeaders);
					}
				}
			}
		}

		/// <summary>
		/// No comment or group rows are filtered here: every row with a non-empty cell is added,
		/// and all-empty rows are dropped, so list positions can differ from line positions in the
		/// text.
		/// </summary>
		private static void ParseCSVByRows(string strText, List<List<string>> lst_DataByRows, StringBuilder pStringBuilder)
		{
			int iPosition = 0;
			int iRowStart;
			int iRowLength;
			while(GetNextRow(strText, ref iPosition, out iRowStart, out iRowLength))
			{
				int iColNumber = 0;
				List<string> lstCurrentColumnData = null;

				int iColPosition = iRowStart;
				string strColData;
				while ((strColData = GetNextColumn(strText, ref iColPosition, iRowStart + iRowLength - 1, pStringBuilder)) != null)
				{
					// Empty cells are stored only as padding before a later non-empty cell, so
					// trailing empty cells are dropped.
					if (strColData != string.Empty)
					{
						if (lstCurrentColumnData == null)
						{
							lstCurrentColumnData = new List<string>();
						}

						// Add extra nulls if the last cell (or cells) was empty
						if (lstCurrentColumnData.Count < iColNumber)
						{
							if (lstCurrentColumnData.Capacity < (iColNumber + 1))
							{
								lstCurrentColumnData.Capacity = (iColNumber + 1);
							}

							do
							{
								lstCurrentColumnData.Add(null);
							} while (lstCurrentColumnData.Count < iColNumber);
						}

						// Add the data
						lstCurrentColumnData.Add(strColData);
					}
					iColNumber++;
				}

				if (lstCurrentColumnData != null)
				{
					lst_DataByRows.Add(lstCurrentColumnData);
				}
			}
		}

        private static void ParseCSVByCell(string strText, Dictionary<string, string> out_dct_DataByCell, List<List<string>> lst_DataByRows)
        {
            // The label row is the position in the row list plus one, not the line number in the
            // text, because empty rows were dropped.
            for (int iRowFromOne = 0; iRowFromOne < lst_DataByRows.Count; iRowFromOne++)
            {
                List<string> lstCurrentColumn = lst_DataByRows[iRowFromOne];
                for (int iColFromZero = 0; iColFromZero < lstCurrentColumn.Count; iColFromZero++)
                {
                    int iCol = iColFromZero + 1;
                    string strColumnLabel = string.Empty;
                    string strCellLabel = string.Empty;
                    // Turns the 1-based column into letters, least significant first. For 28: (27
                    // % 26) = 1 gives B and (28 - 1) / 26 = 1, then 0 gives A and (1 - 0) / 26 =
                    // 0, so the label is AB.
                    while (iCol > 0)
                    {
                        int iColumnSubLabel = ((iCol - 1) % 26);
                        strColumnLabel = System.Convert.ToChar(65 + iColumnSubLabel) + strColumnLabel;
                        iCol = ((iCol - iColumnSubLabel) / 26);
                    }

                    strCellLabel = strColumnLabel + (iRowFromOne + 1);
                    // Padding nulls are stored as null values; Add throws if a label repeats.
                    out_dct_DataByCell.Add(strCellLabel, lstCurrentColumn[iColFromZero]);
                }
            }
        }

		private static bool IsCommentBeginRow(string strText, int iPosition)
		{
			return SubstringEquals(strText, "\"/*", iPosition);
		}

		private static bool IsCommentEndRow(string strRow, int iPosition)
		{
			return SubstringEquals(strRow, "\"*/", iPosition);
		}
		
		private static bool IsCommentSingleLine(string strRow, int iPosition)
		{
			return SubstringEquals(strRow, "\"//", iPosition);
		}

		private static bool IsGroupStarter(string strRow, int iPosition)
		{
			return SubstringEquals(strRow, "\"///", iPosition);
		}

		private static bool SubstringEquals(string str, string strSubstring, int iIndex)
		{
			// Returns false when the pattern would run past the end of the text.
			if (str.Length < (strSubstring.Length + iIndex))
			{
				return false;
			}

			for (int iChar = 0; iChar < strSubstring.Length; iChar++)
			{
				if (str[iIndex + iChar] != strSubstring[iChar])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Finds the next row starting at iPosition, returning its start and its length without the
		/// line terminator, and moves iPosition past it; it returns false once the text is used up
		/// or is null.
		/// </summary>
		private static bool GetNextRow(string strText, ref int iPosition, out int iStart, out int iLength)
		{
			iStart = iPosition;			// Start at the last character processed.
			if (strText != null && iPosition < strText.Length)
			{
				bool bInText = false;
				bool bFoundNewLine = false;
				do
				{
					char iChar = strText[iPosition++];
					switch (iChar)
					{
					case '\"':
						// Newlines between an odd number of quotes belong to a quoted field and do
						// not end the row.
						bInText = !bInText;
						break;
					case '\n':
					case '\r':
						if (!bInText)
						{
							bFoundNewLine = true;
						}
						break;
					}
				} while (!bFoundNewLine && iPosition < strText.Length);

				// For "a\r\nb", the \r ends the first row with iPosition at 2, giving length 2 - 0
				// - 1 = 1.
				iLength = bFoundNewLine ? (iPosition - iStart) - 1 : (iPosition - iStart);	// Subtract 1 to handle the eol character
				// Skips the \n after \r so a CRLF ending does not make an empty row; the next row
				// in the example starts at 3.
				if (iPosition < strText.Length && strText[iPosition] == '\n') iPosition++;

				return true;
			}
			else
			{
				iLength = 0;
				return false;
			}
		}

		/// <summary>
		/// Reads one field from iPosition up to the inclusive iLastPosition and moves past its
		/// comma. It returns null when the row is used up, so a row ending in a comma yields no
		/// trailing empty field.
		/// </summary>
		private static string GetNextColumn(string strText, ref int iPosition, int iLastPosition, StringBuilder pStringBuilder)
		{
			if (iPosition > iLastPosition)
			{
				return null;
			}

			int iTotalQuotesFound = 0;					//Number of single quote found
			int iCommasFound = 0;						//Number of commas found
			int iCharactersInsideParenthesis = 0;		// Number of quote charactern inside parenthenis  

			// Searching starting Position is the last comma placed or the first character
			int iFirstPosition = iPosition;

			//Search ending Position is the new line or the last character
			bool bInOpenQuote = false;					//Whether or not inside open quotes (")
			int iEndPosition = iFirstPosition;
			char cChar;
			while (iPosition <= iLastPosition)
			{
				cChar = strText[iPosition++];
				// Commas inside an open quote do not end the field.
				if (cChar == ',' && iCharactersInsideParenthesis == 0)		// this is to check that comma is not inside parenthesis
				{
					break;
				}

				if (cChar == '"')
				{
					iTotalQuotesFound++;
					if (bInOpenQuote)
					{
						iCharactersInsideParenthesis--;
						bInOpenQuote = false;
					}
					else
					{
						iCharactersInsideParenthesis++;						// increment the number of chats inside parenthenis
						bInOpenQuote = true;								// Next one is an end quote.
					}
				}

				if (cChar == ',')
				{
					iCommasFound++;
				}

				iEndPosition++;
			}

			// Steps back to the field's last character; a field that begins with a comma ends one
			// before it starts, giving length 0.
			iEndPosition--;

			int iCurrentColumnStringLength = (iEndPosition - iFirstPosition) + 1;
			if (iCurrentColumnStringLength <= 0)
			{
				return string.Empty;
			}

			// Cut off surrounding quotes (if they exist).
			bool bHasSurroundingQuotes = false;
			// Only a field that begins and ends with a quote is unquoted and has its inner doubled
			// quotes collapsed; other fields are returned as written.
			if (strText[iFirstPosition] == '\"' && strText[iEndPosition] == '\"')
			{
				iFirstPosition++;
				iEndPosition--;
				bHasSurroundingQuotes = true;
			}

			// Loop and build the output.
			int iIndex = iFirstPosition;
			bInOpenQuote = false;
			while (iIndex <= iEndPosition)
			{
				cChar = strText[iIndex++];
				if (bHasSurroundingQuotes && cChar == '\"')
				{
					// The second quote of each pair is the one copied; text up to the first quote
					// is appended and the start moves past the pair. For a""b this builds a" and
					// the tail adds b, giving a"b.
					if (bInOpenQuote)
					{
						if (pStringBuilder == null)
						{
							pStringBuilder = new StringBuilder((iEndPosition - iFirstPosition) + 1);
						}

						pStringBuilder.Append(strText, iFirstPosition, (iIndex - iFirstPosition) - 1);
						iFirstPosition = iIndex;
					}

					bInOpenQuote = !bInOpenQuote;
				}
			}

			if (pStringBuilder != null)
			{
				pStringBuilder.Append(strText, iFirstPosition, (iEndPosition - iFirstPosition) + 1);
				return pStringBuilder.ToString();
			}

			return strText.Substring(iFirstPosition, (iEndPosition - iFirstPosition) + 1);
		}

        /// <summary>
        /// Used to test the data came out correctly from the parsing
        /// </summary>
        private static void PrintParsedCSVData(List<Dictionary<string, string>> lstCSVData)
        {
            string strGroupData = string.Empty;
            int iGroupRow = 0;
            foreach (Dictionary<string, string> dct_CSVRow in lstCSVData)
            {
                int iColumn = 0;
                foreach (KeyValuePair<string, string> kvpColumn in dct_CSVRow)
                {
                    if (iColumn > 0)
                    {
                        strGroupData += " ";
                    }
                    strGroupData += kvpColumn.Value;
                    iColumn++;
                }
                strGroupData += "\n";
                iGroupRow++;
            }
        }
    }
}
