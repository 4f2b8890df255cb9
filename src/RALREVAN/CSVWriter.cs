using System;
using System.Collections.Generic;
using System.IO;
using RALREVAN.Util;
using Math = System.Math;

namespace RALREVAN
{
    /// <summary>
    /// Collects cells in memory with 1-based rows and columns and writes them as a quoted CSV file
    /// in one pass.
    /// </summary>
    public class CSVWriter : GameComponent
    {
        private static CSVWriter s_instance;

        private string m_strPath;

        private int m_iCurrentColumn;
        private int m_iCurrentRow;
        private int m_iBaseColumn;
        private int m_iBaseRow;
        private int m_iAutoAdvanceColumn;
        private int m_iAutoAdvanceRow;

        private List<List<string>> m_lst_lst_strData = new List<List<string>>();

        public CSVWriter() :
            this(null)
        {
            // Only this constructor sets the shared instance; it has no path, so WriteFile needs
            // the path constructor.
            s_instance = this;
        }

        public CSVWriter(string strPath)
        {
            m_strPath = strPath;
            // The cursor and bases start at 1 because index 0 of each list is never written out.
            m_iCurrentColumn = 1;
            m_iCurrentRow = 1;
            m_iBaseColumn = 1;
            m_iBaseRow = 1;
            m_iAutoAdvanceColumn = 0;
            m_iAutoAdvanceRow = 0;
        }

        public static CSVWriter Get { get { return s_instance; } }
        ~CSVWriter()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Advances the current column by one.
        /// </summary>
        public void AdvanceColumn() { m_iCurrentColumn++; }

        /// <summary>
        /// Advances the current column by a certain number of columns.
        /// </summary>
        /// <param name="iNumColumns">Number of columns to advance by.</param>
        public void AdvanceColumns(int iNumColumns) { m_iCurrentColumn += iNumColumns; }

        /// <summary>
        /// Advances the current row by one.
        /// </summary>
        public void AdvanceRow() { m_iCurrentRow++; }

        /// <summary>
        /// Advances the current row by a number of rows.
        /// </summary>
        /// <param name="iNumRows">Number of rows to advance by.</param>
        public void AdvanceRows(int iNumRows) { m_iCurrentRow += iNumRows; }

        /// <summary>
        /// Returns the current column back to the base column.
        /// </summary>
        /// <param name="iBaseColumn">This optional parameter allows you to change the base column while doing the return operation.</param>
        public void ReturnToBaseColumn(int iBaseColumn = -1)
        {
            if (iBaseColumn >= 1) m_iBaseColumn = iBaseColumn;
            m_iCurrentColumn = m_iBaseColumn;
        }

        /// <summary>
        /// Returns the current row back to the base row.
        /// </summary>
        /// <param name="iBaseRow">This optional parameter allows you to change the base row while doing the return operation.</param>
        public void ReturnToBaseRow(int iBaseRow = -1)
        {
            if (iBaseRow >= 1) m_iBaseRow = iBaseRow;
            m_iCurrentRow = m_iBaseRow;
        }

        /// <summary>
        /// Defines the row and column where the CSV starts at. Bases column off current column unless otherwise specified.
        /// </summary>
        /// <param name="iBaseColumn">This optional parameter allows you to specify the base column rather than using the current column.</param>
        public void SetBaseColumn(int iBaseColumn = -1) { if (iBaseColumn >= 1) m_iBaseColumn = iBaseColumn; else m_iBaseColumn = m_iCurrentColumn; }

        /// <summary>
        /// Defines the row and column where the CSV starts at. Bases column off current row unless otherwise specified.
        /// </summary>
        /// <param name="iBaseRow">This optional parameter allows you to specify the base row rather than using the current row.</param>
        public void SetBaseRow(int iBaseRow = -1) { if (iBaseRow >= 1) m_iBaseRow = iBaseRow; else m_iBaseRow = m_iCurrentRow; }

        /// <summary>
        /// Sets the auto-advance column when adding new columns. 0 is no auto-advance.
        /// </summary>
        /// <param name="iAutoAdvanceColumn">Defines how many columns to auto-advance by when adding enw columns. 0 is no auto-advance.</param>
        public void SetAutoAdvanceColumn(int iAutoAdvanceColumn) { m_iAutoAdvanceColumn = iAutoAdvanceColumn; }

        /// <summary>
        /// Sets the auto-advance row when adding new rows. 0 is no auto-advance.
        /// </summary>
        /// <param name="iAutoAdvanceRow">Defines how many rows to auto-advnace by wehn adding new rows. 0 is no auto-advance.</param>
        public void SetAutoAdvanceRow(int iAutoAdvanceRow) { m_iAutoAdvanceRow = iAutoAdvanceRow; }

        /// <summary>
        /// Sets the auto-advance column and row for when adding new columns and rows.
        /// </summary>
        /// <param name="iAutoAdvanceColumn">Defines how many columns to auto-advance by when adding enw columns. 0 is no auto-advance.</param>
        /// <param name="iAutoAdvanceRow">Defines how many rows to auto-advnace by wehn adding new rows. 0 is no auto-advance.</param>
        public void SetAutoAdvance(int iAutoAdvanceColumn, int iAutoAdvanceRow)
        {
            m_iAutoAdvanceColumn = iAutoAdvanceColumn;
            m_iAutoAdvanceRow = iAutoAdvanceRow;
        }

        /// <summary>
        /// Advances one row and returns to column. Does not advance column and does not return to base row.
        /// </summary>
        /// <param name="iBaseColumn">This optional parameter defines a new base column while doing the return operation.</param>
        public void AdvanceRowAndReturnToBaseColumn(int iBaseColumn = -1) 
        {
            AdvanceRow();
            ReturnToBaseColumn(iBaseColumn);
        }

        /// <summary>
        /// Advances one column and returns to row. Doesn not advance row and does not return to the base column.
        /// </summary>
        /// <param name="iBaseRow">This optional parameter defines a new base row while doing the return operation.</param>
        public void AdvanceColumnAndReturnToBaseRow(int iBaseRow = -1) 
        {
            AdvanceColumn();
            ReturnToBaseRow(iBaseRow);
        }
        
        /// <summary>
        /// Advances a number of rows and returns to column.
        /// </summary>
        /// <param name="iNumRows">Number of rows to advance by.</param>
        /// <param name="iBaseColumn">This optional parameter defines a new base row while doing the return operation.</param>
        public void AdvanceRowsAndReturnToBaseColumn(int iNumRows, int iBaseColumn = -1) 
        {
            AdvanceRows(iNumRows);
            ReturnToBaseColumn(iBaseColumn);
        }

        /// <summary>
        /// Advances a number of columns and returns to row.
        /// </summary>
        /// <param name="iNumColumns">Number of columns to advance by.</param>
        /// <param name="iBaseRow">This optional parameter defines a new base row while doing the return operation.</param>
        public void AdvanceColumnsAndReturnToBaseRow(int iNumColumns, int iBaseRow = -1) 
        {
            AdvanceColumns(iNumColumns);
            ReturnToBaseRow(iBaseRow);
        }

        public void WriteColumn(params string[] ary_strData)
        {
            WriteCells(ary_strData);
            AdvanceColumnAndReturnToBaseRow();
        }

        public void WriteRow(params string[] ary_strData)
        {
            WriteCells(ary_strData);
            AdvanceRowAndReturnToBaseColumn();
        }

        /// <summary>
        /// This method adds a group of multi-line cells into CSV. It will then split the cells on the new lines into regular cells and write rows.
        /// </summary>
        /// <param name="ary_strData">Data for the multi-line cells to write to the CSV.</param>
        public void WriteRowsFromMultilineCells(params string[] ary_strData)
        {
            // Cache the data
            int iCachedAutoAdvanceColumn = m_iAutoAdvanceColumn;
            int iCachedAutoAdvanceRow = m_iAutoAdvanceRow;
            int iCachedBaseColumn = m_iBaseColumn;
            int iCachedBaseRow = m_iBaseRow;

            // Adjust base and auto advance parameters
            m_iBaseColumn = m_iCurrentColumn;
            m_iBaseRow = m_iCurrentRow;
            // Each multi-line cell is written down a column, one line per row.
            m_iAutoAdvanceColumn = 0;
            m_iAutoAdvanceRow = 1;

            // Write the data
            int iMaxRows = 0;
            foreach (string strMultilineCell in ary_strData)
            {
                // A "\r\n" ending leaves the '\r' in the cell.
                string[] ary_strCells = strMultilineCell.Split('\n');
                
                WriteCells(ary_strCells);
                iMaxRows = Math.Max(iMaxRows, ary_strCells.Length);
                
                AdvanceColumn();
                ReturnToBaseRow();
            }

            // Moves below the tallest cell, so cells of different heights do not overlap the next
            // write.
            ReturnToBaseColumn();
            AdvanceRows(iMaxRows);

            // Reset the cached data
            m_iAutoAdvanceColumn = iCachedAutoAdvanceColumn;
            m_iAutoAdvanceRow = iCachedAutoAdvanceRow;
            m_iBaseColumn = iCachedBaseColumn;
            m_iBaseRow = iCachedBaseRow;
        }

        /// <summary>
        /// Adds a single cell to the CSV based on column and row semantics.
        /// </summary>
        /// <param name="strData">Data that'll be printed to the CSV.</param>
        public void WriteCell(string strData) 
        {
            WriteSpecificCell(m_iCurrentColumn, m_iCurrentRow, strData);
            
            // With auto-advance 0 on both axes, writes go to the same cell each time.
            m_iCurrentColumn += m_iAutoAdvanceColumn;
            m_iCurrentRow += m_iAutoAdvanceRow;
        }

        /// <summary>
        /// Adds a series of cells to the CSV.
        /// </summary>
        /// <param name="ary_strData">Array of data that correspond to cells being added.</param>
        public void WriteCells(params string[] ary_strData) 
        {
            foreach (string strData in ary_strData)
            {
                WriteSpecificCell(m_iCurrentColumn, m_iCurrentRow, strData);

                m_iCurrentColumn += m_iAutoAdvanceColumn;
                m_iCurrentRow += m_iAutoAdvanceRow;
            }
        }

        /// <summary>
        /// Adds a series of cells to the CSV repeatedly.
        /// </summary>
        /// <param name="iRepeatCount">Number of times to repeat the sequence.</param>
        /// <param name="ary_strData">Array of data that correspond to cells being added.</param>
        public void WriteRepeatedCells(int iRepeatCount, params string[] ary_strData) 
        {
            for (int iRepeat = 0; iRepeat < iRepeatCount; iRepeat++)
            {
                WriteCells(ary_strData);
            }
        }

        /// <summary>
        /// Adds a single cell to the CSV based on the cell name, which is defined as the alphabetic column followed by the numeric row.
        /// </summary>
        /// <param name="strCellName">Name of the cell formatted by alphanumeric characters with alphabetic column followed by numeric row.</param>
        /// <param name="strData">Data that'll be printed to the CSV.</param>
        public void WriteSpecificCell(string strCellName, string strData) 
        {
            int iCellNameLength = strCellName.Length;

            int iIndex = 0;
            for (; iIndex < iCellNameLength; iIndex++)
            {
                if (char.IsDigit(strCellName[iIndex])) break;
            }

            // The column letters come before the first digit and the rest is the row, e.g. "C12"
            // gives "C" and 12.
            string strColumnName = strCellName.Substring(0, iIndex);
            string strRowNumber = strCellName.Substring(iIndex);
            WriteSpecificCell(strColumnName, strRowNumber, strData);
        }

        /// <summary>
        /// Adds a single cell to the CSV based on the cell name, which is defined as the combination of the column name and row number.
        /// </summary>
        /// <param name="strColumnName">Name of the column where the cell is located.</param>
        /// <param name="strRowName">Row "number" where the cell is located. Must be convertible to an integer with int.Parse()</param>
        /// <param name="strData">Data that'll be printed to the CSV.</param>
        public void WriteSpecificCell(string strColumnName, string strRowName, string strData) 
        { 
            WriteSpecificCell(GetColumnNumberFromName(strColumnName), int.Parse(strRowName), strData); 
        }

        /// <summary>
        /// Adds a single cell to the CSV based on the cell name, which is defined as the combination of the column name and row number.
        /// </summary>
        /// <param name="strColumnName">Name of the column where the cell is located.</param>
        /// <param name="iRowNumber">Row "number" where the cell is located.</param>
        /// <param name="strData">Data that'll be printed to the CSV.</param>
        public void WriteSpecificCell(string strColumnName, int iRowNumber, string strData) 
        { 
            WriteSpecificCell(GetColumnNumberFromName(strColumnName), iRowNumber, strData); 
        }

        /// <summary>
        /// Adds a single cell to the CSV.
        /// </summary>
        /// <param name="iColumnNumber">Column number where this cell is located. Starts at 1.</param>
        /// <param name="strRowName">Row "number" where the cell is located. Must be convertable to an integer with int.Parse()</param>
        /// <param name="strData">Data that'll be printed to the CSV.</param>
        public void WriteSpecificCell(int iColumnNumber, string strRowName, string strData) 
        { 
            WriteSpecificCell(iColumnNumber, int.Parse(strRowName), strData); 
        }

        /// <summary>
        /// Adds a single cell to the CSV.
        /// </summary>
        /// <param name="iColumnNumber">Column number where this cell is located. Starts at 1.</param>
        /// <param name="iRowNumber">Row number where this cell is located. Starts at 1.</param>
        /// <param name="strData">Data that'll be printed to the CSV.</param>
        public void WriteSpecificCell(int iColumnNumber, int iRowNumber, string strData) 
        {
            // Sized to index+1 so the 1-based number indexes directly; the gaps are left null.
            m_lst_lst_strData.ExpandToSize(iRowNumber + 1);
            List<string> lst_strRowCells = m_lst_lst_strData[iRowNumber];
            if (lst_strRowCells == null)
            {
                lst_strRowCells = new List<string>();
                m_lst_lst_strData[iRowNumber] = lst_strRowCells;
            }
            
            lst_strRowCells.ExpandToSize(iColumnNumber + 1);
            lst_strRowCells[iColumnNumber] = strData;
        }

        /// <summary>
        /// Writes the csv file to the local drive at the path specified on the constructor. Only operates with max row.
        /// </summary>
        public void WriteFile()
        {
            StreamWriter pCSVWriter = new StreamWriter(m_strPath);

            int iMaxRow = m_lst_lst_strData.Count;
            // Starts at 1 so the unused index 0 is skipped; empty rows still write a blank line.
            for (int iRow = 1; iRow < iMaxRow; iRow++)
            {
                List<string> lst_strRowData = m_lst_lst_strData[iRow];
                if (lst_strRowData != null)
                {
                    int iMaxColumn = lst_strRowData.Count;
                    for (int iColumn = 1; iColumn < iMaxColumn; iColumn++)
                    {
                        // Values are quoted and inner quotes are doubled; a null cell is
                        // written as "".
                        pCSVWriter.Write("\"" + (lst_strRowData[iColumn] ?? "").Replace("\"", "\"\"") + "\"");
                        if (iColumn < (iMaxColumn - 1)) pCSVWriter.Write(",");
                    }
                }

                if (iRow < (iMaxRow - 1)) pCSVWriter.WriteLine();
            }

            // Not in a using block, so the file stays open if a write throws.
            pCSVWriter.Close();
        }

        /// <summary>
        /// Gets the number of a column from a column name. First letter is the most significant.
        /// Returns 1 based number.
        /// </summary>
        private int GetColumnNumberFromName(string strColumnName)
        {
            strColumnName = strColumnName.ToUpperInvariant();

            int iColumnNumber = 0;
            for (int i = 0; i < strColumnName.Length; ++i)
            {
                iColumnNumber *= 26;                                            // Offsets the new letter by shifting it up
                // E.g. "AB" gives 1*26 + 2 = 28; letters only, with no check on other characters.
                iColumnNumber += (strColumnName[i] - 'A' + 1);                  // Need the +1 because we're one-based.
            }

            return iColumnNumber;
        }
    }
}
