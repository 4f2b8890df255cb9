/*
 * Works out, for one cell of a column-major boolean occupancy grid, which border tile pieces that
 * cell needs, and returns them as BorderSection values. Every cell lookup goes through
 * IsCellInGrid, which treats out-of-range or unset cells as empty. The eight direction helpers
 * shift the column and row by one before that check, with row minus one being up and column plus
 * one being right. Four static helpers each test one family of pieces (concave corners, convex
 * corners, internal corners and edges) from the cell's own flag and its neighbours, and each
 * returns a fresh list. They share no state, so they can be called in any order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN.Util
{
    /// <summary>
    /// This is used for generating 2D tile-based borders. Use it to track what sublocations of a 9-tile-mergeable tile or a 6-tile-mergeable it needs.
    /// Could also generically be used for stacking 2D materials/tiles/transparencies/textures.
    /// </summary>
    public partial class Grid
    {
        /// <summary>
        /// The values fall into groups: one Face, four edges, and then four each of convex,
        /// concave, concave-outer and internal corners, each named for the side or corner of the
        /// cell it sits on.
        /// </summary>
        public enum BorderSection
        {
            //Ordering important to make 'SFA' IndexOf() happy:  Face comes first, then Edges, then Corners.
            Face,
            Edge_Horiz_LeftTop,
            Edge_Horiz_LeftBottom,
            Edge_Vert_LeftTop,
            Edge_Vert_RightTop,

            Corner_Convex_LeftTop,
            Corner_Convex_LeftBottom,
            Corner_Convex_RightTop,
            Corner_Convex_RightBottom,

            Corner_Concave_LeftTop,
            Corner_Concave_LeftBottom,
            Corner_Concave_RightTop,
            Corner_Concave_RightBottom,

            Corner_Concave_Outer_LeftTop,
            Corner_Concave_Outer_LeftBottom,
            Corner_Concave_Outer_RightTop,
            Corner_Concave_Outer_RightBottom,

            Corner_Internal_LeftTop,
            Corner_Internal_LeftBottom,
            Corner_Internal_RightTop,
            Corner_Internal_RightBottom,
        }

        /// <summary>
        /// Returns true only when both indices fall inside the grid and the stored flag is set.
        /// Columns may differ in length, because the row bound is checked against the addressed
        /// column's own count. The short-circuit order matters: the bound tests must pass before
        /// the indexer runs, so (-1, 0) or (Count, 0) yields false instead of throwing.
        /// </summary>
        private static bool IsCellInGrid(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow)
        {
            if (iColumn < 0 || iRow < 0)//Guaranteed generalizability on subsquent if.
                return false;
            return iColumn < lst_lst_bInGrid.Count && iRow < lst_lst_bInGrid[iColumn].Count && lst_lst_bInGrid[iColumn][iRow];
        }

        private static bool IsCellInGrid_This(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow) { return IsCellInGrid(lst_lst_bInGrid, iColumn, iRow) && lst_lst_bInGrid[iColumn][iRow]; }
        /// <summary>
        /// Each helper moves one step: up is row - 1, down is row + 1, left is column - 1 and right
        /// is column + 1. For example, a cell at (2, 3) asks RightUp about (3, 2), and any
        /// neighbour off the grid counts as empty.
        /// </summary>
        private static bool IsCellInGrid_Up(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow) { int iCol = iColumn, iRw = iRow - 1; return IsCellInGrid(lst_lst_bInGrid, iCol, iRw) && lst_lst_bInGrid[iCol][iRw]; }
        private static bool IsCellInGrid_RightUp(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow) { int iCol = iColumn + 1, iRw = iRow - 1; return IsCellInGrid(lst_lst_bInGrid, iCol, iRw) && lst_lst_bInGrid[iCol][iRw]; }
        private static bool IsCellInGrid_Right(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow) { int iCol = iColumn + 1, iRw = iRow; return IsCellInGrid(lst_lst_bInGrid, iCol, iRw) && lst_lst_bInGrid[iCol][iRw]; }
        private static bool IsCellInGrid_RightDown(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow) { int iCol = iColumn + 1, iRw = iRow + 1; return IsCellInGrid(lst_lst_bInGrid, iCol, iRw) && lst_lst_bInGrid[iCol][iRw]; }
        private static bool IsCellInGrid_Down(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow) { int iCol = iColumn, iRw = iRow + 1; return IsCellInGrid(lst_lst_bInGrid, iCol, iRw) && lst_lst_bInGrid[iCol][iRw]; }
        private static bool IsCellInGrid_LeftDown(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow) { int iCol = iColumn - 1, iRw = iRow + 1; return IsCellInGrid(lst_lst_bInGrid, iCol, iRw) && lst_lst_bInGrid[iCol][iRw]; }
        private static bool IsCellInGrid_Left(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow) { int iCol = iColumn - 1, iRw = iRow; return IsCellInGrid(lst_lst_bInGrid, iCol, iRw) && lst_lst_bInGrid[iCol][iRw]; }
        private static bool IsCellInGrid_LeftUp(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow) { int iCol = iColumn - 1, iRw = iRow - 1; return IsCellInGrid(lst_lst_bInGrid, iCol, iRw) && lst_lst_bInGrid[iCol][iRw]; }

        /// <summary>
        /// For an empty cell, this adds an outer concave corner for each pair of filled orthogonal
        /// neighbours that meet at a corner, whatever the diagonal cell between them holds. For
        /// example, an empty (1,1) with (1,0) above and (2,1) to the right filled gives only
        /// Corner_Concave_Outer_RightTop.
        /// </summary>
        private static List<BorderSection> GetConcaveCornersNeeded(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow)
        {
            List<BorderSection> lst_rtn = new List<BorderSection>();
            if (!IsCellInGrid_This(lst_lst_bInGrid, iColumn, iRow))
            {
                {
                    if (IsCellInGrid_Up(lst_lst_bInGrid, iColumn, iRow) && IsCellInGrid_Right(lst_lst_bInGrid, iColumn, iRow))
                        lst_rtn.Add(BorderSection.Corner_Concave_Outer_RightTop);
                }
                {
                    if (IsCellInGrid_Left(lst_lst_bInGrid, iColumn, iRow) && IsCellInGrid_Up(lst_lst_bInGrid, iColumn, iRow))
                        lst_rtn.Add(BorderSection.Corner_Concave_Outer_LeftTop);
                }
                {
                    if (IsCellInGrid_Down(lst_lst_bInGrid, iColumn, iRow) && IsCellInGrid_Left(lst_lst_bInGrid, iColumn, iRow))
                        lst_rtn.Add(BorderSection.Corner_Concave_Outer_LeftBottom);
                }
                {
                    if (IsCellInGrid_Right(lst_lst_bInGrid, iColumn, iRow) && IsCellInGrid_Down(lst_lst_bInGrid, iColumn, iRow))
                        lst_rtn.Add(BorderSection.Corner_Concave_Outer_RightBottom);
                }
            }
            else
            {
                // A filled cell always receives all four concave corners, and its neighbours are
                // not consulted.
                lst_rtn.Add(BorderSection.Corner_Concave_RightTop);
                lst_rtn.Add(BorderSection.Corner_Concave_LeftTop);
                lst_rtn.Add(BorderSection.Corner_Concave_LeftBottom);
                lst_rtn.Add(BorderSection.Corner_Concave_RightBottom);
            }
            return lst_rtn;
        }

        /// <summary>
        /// Only filled cells get convex corners, and empty cells return an empty list. A corner is
        /// added when both orthogonal neighbours on that corner and the diagonal between them are
        /// empty. An isolated filled cell gets all four corners. In a horizontal row of three
        /// filled cells, the middle cell gets none and the left end gets only LeftTop and
        /// LeftBottom.
        /// </summary>
        private static List<BorderSection> GetConvexCornersNeeded(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow)
        {
            List<BorderSection> lst_rtn = new List<BorderSection>();
            if (IsCellInGrid_This(lst_lst_bInGrid, iColumn, iRow))
            {
                //Handle outside (Convex) Corners:
                {
                    //Corner_Convex_RightTop
                    if (!(IsCellInGrid_Up(lst_lst_bInGrid, iColumn, iRow) || IsCellInGrid_RightUp(lst_lst_bInGrid, iColumn, iRow) ||
                        IsCellInGrid_Right(lst_lst_bInGrid, iColumn, iRow)))
                    {
                        lst_rtn.Add(BorderSection.Corner_Convex_RightTop);
                    }
                }
                {
                    //Corner_Convex_LeftTop
                    if (!(IsCellInGrid_Left(lst_lst_bInGrid, iColumn, iRow) || IsCellInGrid_LeftUp(lst_lst_bInGrid, iColumn, iRow) ||
                        IsCellInGrid_Up(lst_lst_bInGrid, iColumn, iRow)))
                    {
                        lst_rtn.Add(BorderSection.Corner_Convex_LeftTop);
                    }
                }
                {
                    //Corner_Convex_LeftBottom
                    if (!(IsCellInGrid_Down(lst_lst_bInGrid, iColumn, iRow) || IsCellInGrid_LeftDown(lst_lst_bInGrid, iColumn, iRow) ||
                        IsCellInGrid_Left(lst_lst_bInGrid, iColumn, iRow)))
                    {
                        lst_rtn.Add(BorderSection.Corner_Convex_LeftBottom);
                    }
                }
                {
                    //Corner_Convex_RightBottom
                    if (!(IsCellInGrid_Right(lst_lst_bInGrid, iColumn, iRow) || IsCellInGrid_RightDown(lst_lst_bInGrid, iColumn, iRow) ||
                        IsCellInGrid_Down(lst_lst_bInGrid, iColumn, iRow)))
                    {
                        lst_rtn.Add(BorderSection.Corner_Convex_RightBottom);
                    }
                }
            }
            return lst_rtn;
        }

        /// <summary>
        /// For a filled cell, each internal corner is added when any of the three neighbours
        /// touching that corner is filled, so only an isolated cell gets none. For an empty cell,
        /// the same two-neighbour test as the outer concave corners is applied, but Internal values
        /// are recorded, so such a cell receives both kinds.
        /// </summary>
        private static List<BorderSection> GetInternalCornersNeeded(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow)
        {
            //I'd expect to hit this once or twice given my algorithm, since we don't have full 8x8 fidelity.
            List<BorderSection> lst_rtn = new List<BorderSection>();
            if (IsCellInGrid_This(lst_lst_bInGrid, iColumn, iRow))
            {
                //Handle inside (Internal) Corners:
                {
                    //Corner_Internal_LeftTop
                    if (IsCellInGrid_Left(lst_lst_bInGrid, iColumn, iRow) || 
                        IsCellInGrid_Up(lst_lst_bInGrid, iColumn, iRow) || IsCellInGrid_LeftUp(lst_lst_bInGrid, iColumn, iRow))
                    {
                        lst_rtn.Add(BorderSection.Corner_Internal_LeftTop);
                    }
                }
                {
                    //Corner_Internal_RightTop
                    if (IsCellInGrid_Right(lst_lst_bInGrid, iColumn, iRow) || 
                        IsCellInGrid_Up(lst_lst_bInGrid, iColumn, iRow) || IsCellInGrid_RightUp(lst_lst_bInGrid, iColumn, iRow))
                    {
                        lst_rtn.Add(BorderSection.Corner_Internal_RightTop);
                    }
                }
                {
                    //Corner_Internal_LeftBottom
                    if (IsCellInGrid_Left(lst_lst_bInGrid, iColumn, iRow) ||
                        IsCellInGrid_Down(lst_lst_bInGrid, iColumn, iRow) || IsCellInGrid_LeftDown(lst_lst_bInGrid, iColumn, iRow))
                    {
                        lst_rtn.Add(BorderSection.Corner_Internal_LeftBottom);
                    }
                }
                {
                    //Corner_Internal_RightBottom
                    if (IsCellInGrid_Right(lst_lst_bInGrid, iColumn, iRow) ||
                        IsCellInGrid_Down(lst_lst_bInGrid, iColumn, iRow) || IsCellInGrid_RightDown(lst_lst_bInGrid, iColumn, iRow))
                    {
                        lst_rtn.Add(BorderSection.Corner_Internal_RightBottom);
                    }
                }
            }
            else
            {
                {
                    if (IsCellInGrid_Up(lst_lst_bInGrid, iColumn, iRow) && IsCellInGrid_Right(lst_lst_bInGrid, iColumn, iRow))
                        lst_rtn.Add(BorderSection.Corner_Internal_RightTop);
                }
                {
                    if (IsCellInGrid_Left(lst_lst_bInGrid, iColumn, iRow) && IsCellInGrid_Up(lst_lst_bInGrid, iColumn, iRow))
                        lst_rtn.Add(BorderSection.Corner_Internal_LeftTop);
                }
                {
                    if (IsCellInGrid_Down(lst_lst_bInGrid, iColumn, iRow) && IsCellInGrid_Left(lst_lst_bInGrid, iColumn, iRow))
                        lst_rtn.Add(BorderSection.Corner_Internal_LeftBottom);
                }
                {
                    if (IsCellInGrid_Right(lst_lst_bInGrid, iColumn, iRow) && IsCellInGrid_Down(lst_lst_bInGrid, iColumn, iRow))
                        lst_rtn.Add(BorderSection.Corner_Internal_RightBottom);
                }
            }
            return lst_rtn;
        }

        /// <summary>
        /// Only filled cells get edges, and only for runs that continue left or upward.
        /// Edge_Horiz_LeftTop is added when the left neighbour is filled while the up and up-left
        /// cells are empty. For example, in a row of three filled cells with nothing above or
        /// below, the middle and right cells each get Edge_Horiz_LeftTop and Edge_Horiz_LeftBottom,
        /// and the left end gets none.
        /// </summary>
        private static List<BorderSection> GetEdgesNeeded(List<List<bool>> lst_lst_bInGrid, int iColumn, int iRow)
        {
            List<BorderSection> lst_rtn = new List<BorderSection>();
            if (IsCellInGrid_This(lst_lst_bInGrid, iColumn, iRow))
            {
                {
                    //Edge_Horiz_LeftTop
                    if ((IsCellInGrid_Left(lst_lst_bInGrid, iColumn, iRow) && !IsCellInGrid_LeftUp(lst_lst_bInGrid, iColumn, iRow)
                        && !IsCellInGrid_Up(lst_lst_bInGrid, iColumn, iRow)))
                    {
                        lst_rtn.Add(BorderSection.Edge_Horiz_LeftTop);
                    }
                }
                {
                    //Edge_Horiz_LeftBottom
                    if ((IsCellInGrid_Left(lst_lst_bInGrid, iColumn, iRow) && !IsCellInGrid_LeftDown(lst_lst_bInGrid, iColumn, iRow)
                        && !IsCellInGrid_Down(lst_lst_bInGrid, iColumn, iRow)))
                    {
                        lst_rtn.Add(BorderSection.Edge_Horiz_LeftBottom);
                    }
                }
                {
                    //Edge_Vert_LeftTop
                    if ((IsCellInGrid_Up(lst_lst_bInGrid, iColumn, iRow) && !IsCellInGrid_Left(lst_lst_bInGrid, iColumn, iRow)
                        && !IsCellInGrid_LeftUp(lst_lst_bInGrid, iColumn, iRow)))
                    {
                        // The vertical pair mirrors the horizontal one: the cell above must be
                        // filled and the two cells on that side, next to it and diagonally above,
                        // must be empty. In a lone vertical column, every cell below the top one
                        // therefore gets both vertical edges.
                        lst_rtn.Add(BorderSection.Edge_Vert_LeftTop);
                    }
                }
                {
                    //Edge_Vert_RightTop
                    if ((IsCellInGrid_Up(lst_lst_bInGrid, iColumn, iRow) && !IsCellInGrid_Right(lst_lst_bInGrid, iColumn, iRow)
                        && !IsCellInGrid_RightUp(lst_lst_bInGrid, iColumn, iRow)))
                    {
                        lst_rtn.Add(BorderSection.Edge_Vert_RightTop);
                    }
                }
            }
            return lst_rtn;
        }

    }
}
