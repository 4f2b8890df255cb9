/*
 * Maps a rectangular grid of cells (spaces, not intersections) to and from pixel positions and
 * answers adjacency questions about its cells. A cell maps to pixels linearly from m_vPos_LeftTop
 * with a fixed per-cell spacing, and the reverse conversion rounds back to the nearest cell,
 * optionally requiring the point to fall within a hit radius of that cell. Adjacency is four-way
 * by default; EnableDiagonalsAsNeighbors adds the four corner cells to both AreNeighbors and
 * GetNeighbors. Grid size, origin, spacing and hit radius are read from the GridMath base.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;

// NOTE: This class defines a grid of column x row spaces, NOT intersections


// ////////////////////////////////////////////////////////////////////////////
namespace RALREVAN
{
    public class GridMath_Square : GridMath
    {
        public GridMath_Square() : base(GridMath.GridType.Square)
        {
        }

        /// <summary>
        /// The flag is read each time AreNeighbors or GetNeighbors runs, so toggling it changes
        /// later results immediately.
        /// </summary>
        public void EnableDiagonalsAsNeighbors()
        {
            m_bEnableDiagonalNeighborsForSquareGrids = true;
        }
        public void DisableDiagonalsAsNeighbors()
        {
            m_bEnableDiagonalNeighborsForSquareGrids = false;
        }


        public override int GetMaxColumns()
        {
            return m_iNumColumns;
        }

        public override int GetMaxRows()
        {
            return m_iNumRows;
        }

        /// <summary>
        /// Every row has the same number of columns, so the row argument is not consulted; the same
        /// holds for rows per column below.
        /// </summary>
        public override int GetNumColumnsForRow(int iRow)
        {
            return m_iNumColumns;
        }

        public override int GetNumRowsForColumn(int iColumn)
        {
            return m_iNumRows;
        }

        /// <summary>
        /// Valid cells run from 0 to count minus 1 on each axis; in a 3 by 2 grid, (2,1) exists but
        /// (3,1) and (0,-1) do not.
        /// </summary>
        public override bool DoesGridLocationExist(Vector2i vGridLocation)
        {
            return (vGridLocation.x >= 0 &&
                    vGridLocation.y >= 0 &&
                    vGridLocation.x < m_iNumColumns &&
                    vGridLocation.y < m_iNumRows);
        }

        /// <summary>
        /// Cell (0,0) lands exactly on m_vPos_LeftTop; with left-top (10,20) and spacing (32,32),
        /// cell (2,1) gives (10+64, 20+32) = (74,52).
        /// </summary>
        public override Vector2 ConvertGridLocationToPixels(Vector2 vGridLocation)
        {
            return new Vector2(m_vPos_LeftTop.x + (vGridLocation.x*m_vPixelSpacing.x),
                               m_vPos_LeftTop.y + (vGridLocation.y*m_vPixelSpacing.y));
        }

        public override Vector2i ConvertPixelsToGridLocation(Vector2 vPixels)
        {
            Vector2 vGridLocation_Actual = new Vector2(0.0f, 0.0f);
            Vector2i vGridLocation_Desired = new Vector2i(0, 0);
            // The fractional grid coordinate is kept for the hit test; with left-top (10,20),
            // spacing 32 and pixel (80,55), it is (2.1875, 1.09375), which rounds to cell (2,1).
            vGridLocation_Actual.x = (vPixels.x - m_vPos_LeftTop.x) / m_vPixelSpacing.x;
            vGridLocation_Actual.y = (vPixels.y - m_vPos_LeftTop.y) / m_vPixelSpacing.y;
            vGridLocation_Desired.x = Mathf.RoundToInt(vGridLocation_Actual.x);
            vGridLocation_Desired.y = Mathf.RoundToInt(vGridLocation_Actual.y);

            // A rounded location off the grid skips the hit test and falls through to the (-1,-1)
            // result.
            if(DoesGridLocationExist(vGridLocation_Desired))
            {
                // Perform the hit detection (if necessary)
                if (m_fGridCell_HitDetectionRadius == 0.0f ||
                    (vGridLocation_Actual - new Vector2(vGridLocation_Desired.x, vGridLocation_Desired.y)).sqrMagnitude < (m_fGridCell_HitDetectionRadius * m_fGridCell_HitDetectionRadius))
                {
                    // The hit radius is in cell units because it is compared with the fractional
                    // offset; in the example above the squared offset is about 0.044, inside a
                    // radius of 0.5 (0.25 squared), while a radius of 0 accepts any point that
                    // rounds into a cell.
                    return vGridLocation_Desired;
                }
            }

            // (-1,-1) marks no cell; it fails DoesGridLocationExist, so callers can test the
            // result with that method.
            return new Vector2i(-1, -1);
        }

        // Assuming Chess Coordinates, where origin==0,0 and we start from the full board.
        public override bool AreNeighbors(Vector2 vGridLocation1, Vector2 vGridLocation2)
        {
            // Both locations must lie on the grid before any offset is compared.
            if(!DoesGridLocationExist(vGridLocation1) || !DoesGridLocationExist(vGridLocation2))
            {
                return false;
            }

            // Offsets are compared with exact float equality, so only whole-cell steps of exactly
            // one on a single axis match; a location is never its own neighbor.
            if(vGridLocation2.x == (vGridLocation1.x-1.0f) &&
               vGridLocation2.y == vGridLocation1.y)
            {
                return true;
            }
            if(vGridLocation2.x == (vGridLocation1.x+1.0f) &&
               vGridLocation2.y == vGridLocation1.y)
            {
                return true;
            }
            if(vGridLocation2.x == vGridLocation1.x &&
               vGridLocation2.y == (vGridLocation1.y+1.0f))
            {
                return true;
            }
            if(vGridLocation2.x == vGridLocation1.x &&
               vGridLocation2.y == (vGridLocation1.y-1.0f))
            {
                return true;
            }


            // Only diagonal offsets remain past this point, and they count only while diagonals
            // are enabled.
            if(!m_bEnableDiagonalNeighborsForSquareGrids)
            {
                return false;
            }

            // Each diagonal case needs an offset of exactly one on both axes; for example,
            // location1 (3,2) and location2 (2,3) match this first case.
            if (vGridLocation2.x >= 0.0f && vGridLocation2.x == (vGridLocation1.x - 1.0f) &&
                vGridLocation2.y >= 0.0f && vGridLocation2.y == (vGridLocation1.y + 1.0f))
            {
                return true;
            }
            if (vGridLocation2.x < m_iNumColumns && vGridLocation2.x == (vGridLocation1.x + 1.0f) &&
                vGridLocation2.y >= 0.0f         && vGridLocation2.y == (vGridLocation1.y + 1.0f))
            {
                return true;
            }
            if (vGridLocation2.x >= 0.0f && vGridLocation2.x == (vGridLocation1.x - 1.0f) &&
                vGridLocation2.y < m_iNumRows && vGridLocation2.y == (vGridLocation1.y - 1.0f))
            {
                return true;
            }
            if (vGridLocation2.x < m_iNumColumns && vGridLocation2.x == (vGridLocation1.x + 1.0f) &&
                vGridLocation2.y < m_iNumRows  && vGridLocation2.y == (vGridLocation1.y - 1.0f))
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Returns only immediately adjacent cells in a fixed order: left, right, y-1, y+1, then
        /// the four corners when diagonals are on. Cells beyond an edge are skipped, so with
        /// diagonals a corner cell yields 3 entries and an interior cell 8; without them, 2 and 4.
        /// </summary>
        public override List<Vector2i> GetNeighbors(Vector2i vGridLocation, int iMaxDistance, bool bPerimeterOnly)
        {
            List<Vector2i> lst_vNeighborLocations = new List<Vector2i>();

            if (vGridLocation.x - 1 >= 0)
            {
                lst_vNeighborLocations.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y));
            }

            if (vGridLocation.x + 1 < m_iNumColumns)
            {
                lst_vNeighborLocations.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y));
            }

            if (vGridLocation.y - 1 >= 0)
            {
                lst_vNeighborLocations.Add(new Vector2i(vGridLocation.x, vGridLocation.y - 1));
            }

            if (vGridLocation.y + 1 < m_iNumRows)
            {
                lst_vNeighborLocations.Add(new Vector2i(vGridLocation.x, vGridLocation.y + 1));
            }


            // The TL/TR/BL/BR labels treat y-1 as the top row, matching the pixel mapping that
            // steps y away from m_vPos_LeftTop.
            if (m_bEnableDiagonalNeighborsForSquareGrids)
            {
                // TL
                if (vGridLocation.x - 1 >= 0 && vGridLocation.y - 1 >= 0)
                {
                    lst_vNeighborLocations.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y - 1));
                }

                // TR
                if (vGridLocation.x + 1 < m_iNumColumns && vGridLocation.y - 1 >= 0)
                {
                    lst_vNeighborLocations.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y - 1));
                }

                // BL
                if (vGridLocation.x - 1 >= 0 && vGridLocation.y + 1 < m_iNumRows)
                {
                    lst_vNeighborLocations.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y + 1));
                }

                // BR
                if (vGridLocation.x + 1 < m_iNumColumns && vGridLocation.y + 1 < m_iNumRows)
                {
                    lst_vNeighborLocations.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y + 1));
                }
            }


            // A new list is built on each call, so callers may change it freely.
            return lst_vNeighborLocations;
        }
    }
}
