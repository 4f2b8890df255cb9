/*
 * Builds per-cell border piece lists for a whole boolean grid, offers orthogonal adjacency and
 * direction-to-neighbour helpers for Vector2i positions, and splits a grid of categorised items
 * into connected groups. GetBorderSections visits every cell and concatenates the results of the
 * per-cell border helpers in a fixed order. GetPartitions scans the cells column by column and
 * starts a recursive flood fill in GatherPartition at each unvisited item that has a non-negative
 * category. Both methods share one visited set, so an item is taken into at most one partition.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN.Util
{
    //Some of this is Advanced.
    public partial class Grid
    {
        //Could be useful for turning a mask into a grid or for fixing a grid-based level being imported from a file.
        public static List<List<List<BorderSection>>> GetBorderSections(List<List<bool>> lst_lst_bInGrid)
        {
            // The result mirrors the input's shape, with one list per column and one empty piece
            // list per cell. It is built before any cell is filled in, so the delegate can index
            // any cell directly.
            List<List<List<BorderSection>>> lstRetVal = new List<List<List<BorderSection>>>();

            foreach (List<bool> lst in lst_lst_bInGrid)
            {
                List<List<BorderSection>> lstReturn = new List<List<BorderSection>>();
                lstRetVal.Add(lstReturn);
                for (int i = 0; i < lst.Count; ++i)
                    lstReturn.Add(new List<BorderSection>());
            }

            // This requires at least one column. The row count is read from the first column, and
            // the cell loop uses that same length for every column.
            int iColumns = lst_lst_bInGrid.Count;
            int iRows = lst_lst_bInGrid[0].Count;

            // For each cell, this appends Face if the cell is filled, then the concave, convex and
            // internal corners, then the edges. For example, an isolated filled cell ends up with
            // Face, the four concave corners and the four convex corners, and no internal corners
            // or edges.
            System.Action<int, int> AlgorithmicChains = delegate(int iOuterIndex, int iInnerIndex)
            {
                if (IsCellInGrid_This(lst_lst_bInGrid, iOuterIndex, iInnerIndex))
                    lstRetVal[iOuterIndex][iInnerIndex].Add(BorderSection.Face);
                // 1) Handle Concave Corners first:
                List<BorderSection> lstConcaveCorners = GetConcaveCornersNeeded(lst_lst_bInGrid, iOuterIndex, iInnerIndex);
                if (lstConcaveCorners.Count > 0)
                    lstRetVal[iOuterIndex][iInnerIndex].AddRange(lstConcaveCorners);

                // 2) Convex Corners Next:
                List<BorderSection> lstConvexCorners = GetConvexCornersNeeded(lst_lst_bInGrid, iOuterIndex, iInnerIndex);
                if (lstConvexCorners.Count > 0)
                    lstRetVal[iOuterIndex][iInnerIndex].AddRange(lstConvexCorners);

                // 3) Internal Corners Next:
                List<BorderSection> lstInternalCorners = GetInternalCornersNeeded(lst_lst_bInGrid, iOuterIndex, iInnerIndex);
                if (lstInternalCorners.Count > 0)
                    lstRetVal[iOuterIndex][iInnerIndex].AddRange(lstInternalCorners);

                // 4) Handle Edges Last:
                List<BorderSection> lstEdges = GetEdgesNeeded(lst_lst_bInGrid, iOuterIndex, iInnerIndex);
                if (lstEdges.Count > 0)
                    lstRetVal[iOuterIndex][iInnerIndex].AddRange(lstEdges);
            };

            for (int i = 0; i < iColumns; ++i)
                for (int j = 0; j < iRows; ++j)
                    AlgorithmicChains(i, j);
            return lstRetVal;
        }

        /// <summary>
        /// Returns true only when the positions differ by exactly one in x with equal y, or by
        /// exactly one in y with equal x. For example, (3,4) and (3,5) give true. Identical
        /// positions give false, because neither branch accepts a difference of zero.
        /// </summary>
        public static bool AreLocationsAdjacent(Vector2i vGridLocation0, Vector2i vGridLocation1, bool bDiagonalAllowed)
        {
            //Diagonal adjacency is not handled yet, so only orthogonal neighbours count.
            if (vGridLocation1.x == vGridLocation0.x)
            {
                if (vGridLocation1.y == vGridLocation0.y + 1 || vGridLocation1.y == vGridLocation0.y - 1)
                    return true;
            }
            else if (vGridLocation1.y == vGridLocation0.y)
            {
                if (vGridLocation1.x == vGridLocation0.x + 1 || vGridLocation1.x == vGridLocation0.x - 1)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Maps each of the four values to the eight-way value of the same name, and any other
        /// value falls through to Down.
        /// </summary>
        public static Direction_2D_8Way ConvertDirection2D4WayToDirection2D8Way(Direction_2D_4Way eDirection)
        {
            Direction_2D_4Way eRealDirection = eDirection;
            switch (eRealDirection)
            {
                case Direction_2D_4Way.Down:
                    return Direction_2D_8Way.Down;
                case Direction_2D_4Way.Left:
                    return Direction_2D_8Way.Left;
                case Direction_2D_4Way.Right:
                    return Direction_2D_8Way.Right;
                case Direction_2D_4Way.Up:
                    return Direction_2D_8Way.Up;
            }
            return Direction_2D_8Way.Down;
        }

        /// <summary>
        /// Both Vector2i overloads wrap x as the column and y as the row and forward to the
        /// index-based overload. This overload converts its four-way direction first.
        /// </summary>
        public static Vector2i GetAdjacentGridLocationInDirection(Vector2i vGridPos, Direction_2D_4Way eDirection)
        {
            return GetAdjacentGridLocationInDirection((Index_0or1)new Index_0(vGridPos.x), (Index_0or1)new Index_0(vGridPos.y), ConvertDirection2D4WayToDirection2D8Way(eDirection));
        }
        public static Vector2i GetAdjacentGridLocationInDirection(Vector2i vGridPos, Direction_2D_8Way eDirection)
        {
            return GetAdjacentGridLocationInDirection((Index_0or1)new Index_0(vGridPos.x), (Index_0or1)new Index_0(vGridPos.y), eDirection);
        }

        /// <summary>
        /// Applies the same offsets as the grid neighbour checks, reading each index through
        /// Index_0: up lowers the row and right raises the column. For example, column 2, row 5
        /// moving RightUp gives (3, 4). No bounds are checked, so a result can be negative or lie
        /// past the grid. A direction outside the eight cases returns a default-constructed
        /// Vector2i.
        /// </summary>
        public static Vector2i GetAdjacentGridLocationInDirection(Index_0or1 iCol, Index_0or1 iRow, Direction_2D_8Way eDirection)
        {
            Direction_2D_8Way eRealDirection = eDirection;
            switch (eRealDirection)
            {
                case Direction_2D_8Way.Up:
                    return new Vector2i(iCol.Index_0, iRow.Index_0 - 1);
                case Direction_2D_8Way.RightUp:
                    return new Vector2i(iCol.Index_0 + 1, iRow.Index_0 - 1);
                case Direction_2D_8Way.Right:
                    return new Vector2i(iCol.Index_0 + 1, iRow.Index_0);
                case Direction_2D_8Way.RightDown:
                    return new Vector2i(iCol.Index_0 + 1, iRow.Index_0 + 1);
                case Direction_2D_8Way.Down:
                    return new Vector2i(iCol.Index_0, iRow.Index_0 + 1);
                case Direction_2D_8Way.LeftDown:
                    return new Vector2i(iCol.Index_0 - 1, iRow.Index_0 + 1);
                case Direction_2D_8Way.Left:
                    return new Vector2i(iCol.Index_0 - 1, iRow.Index_0);
                case Direction_2D_8Way.LeftUp:
                    return new Vector2i(iCol.Index_0 - 1, iRow.Index_0 - 1);
            }
            return new Vector2i();
        }

        /// <summary>
        /// Implemented by grid items so that GetPartitions can group them. Items that share a
        /// non-negative category and touch orthogonally end up in the same partition.
        /// </summary>
        public interface IGridPartitionable
        {
            /// <returns> -1  if this can't be partitioned. Otherwise, the category (EX: 1 == brick type 1, 2 == brick type 2) </returns>
            int GetPartitioningCategory();
        }

        /// <summary>
        /// Returns one list per connected group, in the order in which each group's first cell is
        /// met when scanning columns and then rows. That first cell is also the first entry in its
        /// list. Items are tracked by HashSet equality, so the same object placed in several cells
        /// is taken only once. Items with a negative category never start or join a group.
        /// </summary>
        public static List<List<T>> GetPartitions<T>(List<List<T>> lst_lst_Input) where T : IGridPartitionable
        {
            var set_Visited = new HashSet<T>();

            var rtn = new List<List<T>>();
            int iInputColumns = lst_lst_Input.Count;
            for (int iColumn = 0; iColumn < iInputColumns; ++iColumn)
            {
                List<T> lst_Column = lst_lst_Input[iColumn];
                int iInputRows = lst_Column.Count;
                for (int iRow = 0; iRow < iInputRows; ++iRow)
                {
                    T gridPartitionable = lst_Column[iRow];
                    if (!set_Visited.Contains(gridPartitionable))
                    {
                        // The item is marked visited before its category is tested, so a
                        // negative-category item is also skipped if it is met again.
                        set_Visited.Add(gridPartitionable);
                        int iPartitioningCategory = gridPartitionable.GetPartitioningCategory();
                        if (iPartitioningCategory >= 0)//This IS an object (or entity) that matters for partitioning purposes (not an empty space).
                        {
                            var lst_PartitionColumn = new List<T>();
                            rtn.Add(lst_PartitionColumn);
                            lst_PartitionColumn.Add(gridPartitionable);

                            GatherPartition<T>(lst_lst_Input, lst_PartitionColumn, set_Visited, iColumn, iRow, iPartitioningCategory);
                        }
                    }
                }
            }
            return rtn;
        }
        /// <summary>
        /// A depth-first flood fill over the four orthogonal neighbours, tried in the order left,
        /// right, up, down. Each unvisited neighbour with the same category is added and the fill
        /// recurses from it. Marking a neighbour visited before recursing keeps cells from being
        /// entered twice when paths loop back.
        /// </summary>
        private static void GatherPartition<T>(List<List<T>> lst_lst_Input, List<T> lst_Partition, HashSet<T> set_Visited, int iCol, int iRow, int iPartitioningCategory) where T : IGridPartitionable
        {
            {
                //Try 'Left'.
                int iAdjacentCol = iCol - 1;
                if (iAdjacentCol >= 0)
                {
                    T AdjacentGridPartitionable = lst_lst_Input[iAdjacentCol][iRow];
                    if (!set_Visited.Contains(AdjacentGridPartitionable))
                    {
                        int iPartitioningCategoryAdjacent = AdjacentGridPartitionable.GetPartitioningCategory();
                        if (iPartitioningCategoryAdjacent == iPartitioningCategory)
                        {
                            set_Visited.Add(AdjacentGridPartitionable);
                            lst_Partition.Add(AdjacentGridPartitionable);

                            GatherPartition(lst_lst_Input, lst_Partition, set_Visited, iAdjacentCol, iRow, iPartitioningCategoryAdjacent);
                        }
                    }
                }
            }
            {
                //Try 'Right'.
                int iAdjacentCol = iCol + 1;
                if (iAdjacentCol < lst_lst_Input.Count)
                {
                    T AdjacentGridPartitionable = lst_lst_Input[iAdjacentCol][iRow];
                    if (!set_Visited.Contains(AdjacentGridPartitionable))
                    {
                        int iPartitioningCategoryAdjacent = AdjacentGridPartitionable.GetPartitioningCategory();
                        if (iPartitioningCategoryAdjacent == iPartitioningCategory)
                        {
                            set_Visited.Add(AdjacentGridPartitionable);
                            lst_Partition.Add(AdjacentGridPartitionable);

                            GatherPartition(lst_lst_Input, lst_Partition, set_Visited, iAdjacentCol, iRow, iPartitioningCategoryAdjacent);
                        }
                    }
                }
            }
            {
                //Try 'Up'.
                int iAdjacentRow = iRow - 1;
                if (iAdjacentRow >= 0)
                {
                    T AdjacentGridPartitionable = lst_lst_Input[iCol][iAdjacentRow];
                    if (!set_Visited.Contains(AdjacentGridPartitionable))
                    {
                        int iPartitioningCategoryAdjacent = AdjacentGridPartitionable.GetPartitioningCategory();
                        if (iPartitioningCategoryAdjacent == iPartitioningCategory)
                        {
                            set_Visited.Add(AdjacentGridPartitionable);
                            lst_Partition.Add(AdjacentGridPartitionable);

                            GatherPartition(lst_lst_Input, lst_Partition, set_Visited, iCol, iAdjacentRow, iPartitioningCategoryAdjacent);
                        }
                    }
                }
            }
            {
                //Try 'Down'.
                int iAdjacentRow = iRow + 1;
                if (iAdjacentRow < lst_lst_Input[iCol].Count)
                {
                    T AdjacentGridPartitionable = lst_lst_Input[iCol][iAdjacentRow];
                    if (!set_Visited.Contains(AdjacentGridPartitionable))
                    {
                        int iPartitioningCategoryAdjacent = AdjacentGridPartitionable.GetPartitioningCategory();
                        if (iPartitioningCategoryAdjacent == iPartitioningCategory)
                        {
                            set_Visited.Add(AdjacentGridPartitionable);
                            lst_Partition.Add(AdjacentGridPartitionable);

                            GatherPartition(lst_lst_Input, lst_Partition, set_Visited, iCol, iAdjacentRow, iPartitioningCategoryAdjacent);
                        }
                    }
                }
            }
        }
    }
}
