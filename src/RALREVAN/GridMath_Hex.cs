/*
 * Converts between grid cells, pixel positions and neighbour sets for square and hex layouts,
 * choosing per call among several hex variants through the grid type given to the base class. The
 * size queries (per row, per column and maximum) feed DoesGridLocationExist, which the
 * pixel-to-cell conversion and the neighbour tests use to bound their results. Hex variants set in
 * rows stagger alternate rows by half a cell horizontally; variants set in columns stagger
 * alternate columns by half a cell vertically. Row parity (or column parity) decides which side
 * the diagonal neighbours sit on. Every method reads only inherited fields, so results depend on
 * grid dimensions, origin and spacing already being set on the base.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN
{
	/// <summary>
	/// Reads m_iNumColumns, m_iNumRows, m_vPos_LeftTop, m_vPixelSpacing, m_eGridType and related
	/// flags from GridMath, and never writes them.
	/// </summary>
	public class GridMath_Hex : GridMath
	{
		public GridMath_Hex(GridType eGridType) : base(eGridType)
		{
			
		}
		
		//-------------------------------------
		//		Abstract Function Overrides
		//-------------------------------------
		
		public override int GetMaxColumns()
		{
			// The widest row sets the column maximum. With m_iNumColumns = 5, a TopIsSmall grid
			// alternates 5 and 6 columns, so it reports 6, while TopIsLarge alternates 5 and 4 and
			// reports 5.
			if( IsSquare() || IsHex_Shifted() || IsHex_Columns() || IsHex_Rows_TopIsLarge() )
				return m_iNumColumns;
			else if( IsHex_Rows_TopIsSmall() )
				return m_iNumColumns+1;
			
			// A grid type that none of these predicates accept reports zero columns.
			return 0;
		}
		
		//-------------------------------------
		//		Abstract Function Overrides
		//-------------------------------------
		
		public override int GetMaxRows()
		{
			// Mirrors GetMaxColumns on the other axis. LeftmostIsSmall columns alternate
			// m_iNumRows and m_iNumRows+1, so the maximum is one more than the stored count.
			if( IsSquare() || IsHex_Shifted() || IsHex_Rows() || IsHex_Columns_LeftmostIsLarge() )
				return m_iNumRows;
			else if( IsHex_Columns_LeftmostIsSmall() )
				return m_iNumRows+1;
			
			return 0;
		}
		
		//-------------------------------------
		//		Abstract Function Overrides
		//-------------------------------------
		
		public override int GetNumColumnsForRow(int iRow)
		{
			// Column-staggered layouts have no per-row width, so they report 0.
			// DoesGridLocationExist and the neighbour code use GetNumRowsForColumn for them
			// instead.
			if( IsHex_Columns() )
				return 0;
			
			// These layouts are rectangles, so every row has the full stored width.
			if( IsSquare() || IsHex_Shifted() )
			{
				return m_iNumColumns;
			}
			else
			{
				if( IsHex_Rows_TopIsLarge() )
				{
					// Even rows hold the full count and odd rows one fewer, e.g. 5 columns gives
					// widths 5, 4, 5, 4. In C#, -1 % 2 is -1, so row -1 counts as odd here; the
					// neighbour code calls this with y-1 = -1 and relies on a separate y >= 0
					// test.
					return (iRow % 2 == 0) ? m_iNumColumns : m_iNumColumns-1;
				}
				else if( m_eGridType == GridType.Hex_Rows_TopIsSmall )
				{
					// Even rows hold m_iNumColumns and odd rows one more, e.g. 5 gives 5, 6, 5, 6.
					return (iRow % 2 == 0) ? m_iNumColumns : m_iNumColumns+1;
				}
			}	
			
			// Reached for row-staggered types outside the two sized variants, which then count as
			// empty rows.
			return 0;
		}
		
		//-------------------------------------
		//		Abstract Function Overrides
		//-------------------------------------
		
		public override int GetNumRowsForColumn(int iColumn)
		{
			// Row-staggered layouts have no per-column height, so they report 0.
			if( IsHex_Rows() )
				return 0;
			
			if( IsSquare() || IsHex_Shifted() )
			{
				return m_iNumRows;
			}
			else
			{
				if( IsHex_Columns_LeftmostIsLarge() )
				{
					// Even columns are full height and odd columns one shorter, e.g. 4 rows gives
					// heights 4, 3, 4, 3.
					return (iColumn % 2 != 0) ? m_iNumRows-1 : m_iNumRows;
				}
				else if( IsHex_Columns_LeftmostIsSmall() )
				{
					// Odd columns gain a row, e.g. 4 rows gives 4, 5, 4, 5, which matches the
					// m_iNumRows+1 reported by GetMaxRows.
					return (iColumn % 2 != 0) ? m_iNumRows+1 : m_iNumRows;
				}
			}	
			
			return 0;
		}	
		
		//-------------------------------------
		//		Abstract Function Overrides
		//-------------------------------------
		
		public override bool DoesGridLocationExist(Vector2i vGridLocation)
		{			
			// Negative coordinates never exist, whatever the layout.
			if( vGridLocation.x >= 0 && vGridLocation.y >= 0  )
			{
				// Rectangular layouts are tested first, so they use the plain bounds even if a
				// later predicate would also accept the type.
				if( IsSquare() || IsHex_Shifted() )
				{
					return ( vGridLocation.x < m_iNumColumns && vGridLocation.y < m_iNumRows );
				}
				// The column limit depends on the row. In a TopIsLarge grid with 5 columns, (4,0)
				// exists but (4,1) does not, because row 1 holds only 4 cells.
				if( IsHex_Rows() )
				{
					return ( vGridLocation.x < GetNumColumnsForRow( vGridLocation.y ) && vGridLocation.y < m_iNumRows );
				}
				else if( IsHex_Columns() )
				{
					// The row limit depends on the column, using the same alternating heights as
					// GetNumRowsForColumn.
					return ( vGridLocation.x < m_iNumColumns && vGridLocation.y < GetNumRowsForColumn( vGridLocation.x ) );
				}
			}
			
			// Reached for negative input or for a type that matches none of the three layout
			// families.
			return false;
		}	
		
		//-------------------------------------
		//		Abstract Function Overrides
		//-------------------------------------		
		
		public override Vector2 ConvertGridLocationToPixels(Vector2 vGridLocation)
		{
			// Starts from the unstaggered position: origin plus index times spacing on each axis.
			// The stagger below adds at most half a cell on one axis.
			Vector2 vPixels = new Vector2( m_vPos_LeftTop.x + (vGridLocation.x*m_vPixelSpacing.x), m_vPos_LeftTop.y + (vGridLocation.y*m_vPixelSpacing.y) );
			
			// Odd rows move half a cell right. Example: origin (10,20), spacing (32,28), location
			// (2,1) gives (74,48), then row 1 is odd, so x becomes 90.
			if( IsHex_Rows_TopIsShiftedLeft() || IsHex_Rows_TopIsLarge() )
			{
				// The coordinate is rounded before the parity test, so fractional locations take
				// the offset of the nearest row.
				if( (Mathf.RoundToInt(vGridLocation.y) % 2) != 0 )
					vPixels.x += (0.5f*m_vPixelSpacing.x);
			}
			else if( IsHex_Rows_TopIsShiftedRight() || IsHex_Rows_TopIsSmall() )
			{
				// The opposite stagger moves even rows right instead, so row 0 sits half a cell in
				// from the origin.
				if( (Mathf.RoundToInt(vGridLocation.y) % 2) == 0 )
					vPixels.x += (0.5f*m_vPixelSpacing.x);
			}
			else if( IsHex_Columns_LeftmostIsShiftedUp() || IsHex_Columns_LeftmostIsLarge() )
			{
				// Column layouts shift odd columns down by half a cell of vertical spacing.
				if( (Mathf.RoundToInt(vGridLocation.x) % 2) != 0 )
					vPixels.y += (0.5f*m_vPixelSpacing.y);
			}
			else if( IsHex_Columns_LeftmostIsShiftedDown() || IsHex_Columns_LeftmostIsSmall() )
			{
				// Here even columns are the shifted ones, starting with column 0.
				if( (Mathf.RoundToInt(vGridLocation.x) % 2) == 0 )
					vPixels.y += (0.5f*m_vPixelSpacing.y);
			}
			
			return vPixels;
		}
		
		//-------------------------------------
		//		Abstract Function Overrides
		//-------------------------------------
			
		public override Vector2i ConvertPixelsToGridLocation(Vector2 vPixels)
		{
			// vGridLocation keeps the unrounded grid coordinates so the hit-radius test can
			// measure how far the point lies from the chosen cell's centre.
			Vector2 vGridLocation = new Vector2(0,0);
			Vector2i vCell = new Vector2i(0,0);
			
			// A square grid rounds each axis on its own, so a point nearer the seam falls into the
			// nearer cell.
			if( IsSquare() )
			{			
				vGridLocation.x = (vPixels.x-m_vPos_LeftTop.x)/m_vPixelSpacing.x;
				vGridLocation.y = (vPixels.y-m_vPos_LeftTop.y)/m_vPixelSpacing.y;
				vCell.x = Mathf.RoundToInt( vGridLocation.x );
				vCell.y = Mathf.RoundToInt( vGridLocation.y );
			}
			else if( IsHex_Rows() )
			{
				// The row is found first, because its parity decides whether the half-cell offset
				// must be removed from x before rounding.
				vGridLocation.y = (vPixels.y-m_vPos_LeftTop.y)/m_vPixelSpacing.y;
				vCell.y = Mathf.RoundToInt( vGridLocation.y );
				if( m_eGridType == GridType.Hex_Rows_TopIsShiftedLeft || m_eGridType == GridType.Hex_Rows_TopIsLarge )
				{
					// Mirrors the offset in ConvertGridLocationToPixels. Example: origin (0,0),
					// spacing (32,28), pixel (50,30) gives y = 1.07, so row 1; it is odd, so x =
					// (50-16)/32 = 1.06, so column 1.
					if( (vCell.y % 2) == 0 )
						vGridLocation.x = (vPixels.x-m_vPos_LeftTop.x)/m_vPixelSpacing.x;
					else
						vGridLocation.x = (vPixels.x-m_vPos_LeftTop.x-0.5f*m_vPixelSpacing.x)/m_vPixelSpacing.x;
					
					// If the type matches IsHex_Rows but none of the four names tested here, x
					// stays 0 and the cell column stays 0.
					vCell.x = Mathf.RoundToInt( vGridLocation.x );
				}
				else if( m_eGridType == GridType.Hex_Rows_TopIsShiftedRight || m_eGridType == GridType.Hex_Rows_TopIsSmall )
				{
					if( (vCell.y % 2) == 0 )
						vGridLocation.x = (vPixels.x-m_vPos_LeftTop.x-0.5f*m_vPixelSpacing.x)/m_vPixelSpacing.x;
					else
						vGridLocation.x = (vPixels.x-m_vPos_LeftTop.x)/m_vPixelSpacing.x;
					
					vCell.x = Mathf.RoundToInt( vGridLocation.x );
				}
			}
			else if( IsHex_Columns() )
			{
				// Column layouts reverse the order: first the column from x, then its parity
				// decides the vertical offset.
				vGridLocation.x = (vPixels.x-m_vPos_LeftTop.x)/m_vPixelSpacing.x;
				vCell.x = Mathf.RoundToInt( vGridLocation.x );
				if( m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedUp || m_eGridType == GridType.Hex_Columns_LeftmostIsLarge )
				{
					// Even columns in this variant are unshifted; odd ones have half a cell
					// subtracted before dividing.
					if( (vCell.x % 2) == 0 )
						vGridLocation.y = (vPixels.y-m_vPos_LeftTop.y)/m_vPixelSpacing.y;
					else
						vGridLocation.y = (vPixels.y-m_vPos_LeftTop.y-0.5f*m_vPixelSpacing.y)/m_vPixelSpacing.y;
					
					vCell.y = Mathf.RoundToInt( vGridLocation.y );
				}
				else if( m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedDown || m_eGridType == GridType.Hex_Columns_LeftmostIsSmall )
				{
					if( (vCell.x % 2) == 0 )
						vGridLocation.y = (vPixels.y-m_vPos_LeftTop.y-0.5f*m_vPixelSpacing.y)/m_vPixelSpacing.y;
					else
						vGridLocation.y = (vPixels.y-m_vPos_LeftTop.y)/m_vPixelSpacing.y;
					
					vCell.y = Mathf.RoundToInt( vGridLocation.y );					
				}
			}
			else
			{
				// Any type outside the three families returns (0,0) directly, before the existence
				// and radius checks, not the (-1,-1) miss value.
				return new Vector2i( 0, 0 );
			}			
			
			// The rounded cell can fall outside the grid or into the missing end cell of a short
			// row or column. Those cases fall through to the miss value.
			if( DoesGridLocationExist(vCell) )
			{
				// The distance is in cell units, not pixels, because vGridLocation was divided by
				// the spacing. A radius of 0.5 accepts the example above, since its offset (0.06,
				// 0.07) has a squared length of about 0.009, below 0.25. A radius of zero turns
				// the test off.
				if( m_fGridCell_HitDetectionRadius == 0 || (vGridLocation-new Vector2(vCell.x,vCell.y)).sqrMagnitude < m_fGridCell_HitDetectionRadius*m_fGridCell_HitDetectionRadius )
                {
                    return vCell;
                }
			}

			// (-1,-1) marks a miss. Callers should test for it rather than for (0,0), which is a
			// real cell.
			return new Vector2i(-1, -1);
		}

		//-------------------------------------
		//		Abstract Function Overrides
		//-------------------------------------	
		
		// Returns true if two grid locations are in neighboring tiles
		public override bool AreNeighbors(Vector2 vGridLocation1, Vector2 vGridLocation2)
		{	
			// Only the first location is tested for existence. The second is bounded only by the
			// comparisons within each case, and coordinates are compared with exact float
			// equality, so non-integer positions never match.
			if( DoesGridLocationExist(vGridLocation1) )
			{
				// Checks the four edge-sharing cells, then the four corner cells if diagonal
				// neighbours are enabled.
				if( IsSquare() )
				{
					if( vGridLocation2.x >= 0 && vGridLocation2.x == vGridLocation1.x-1 && vGridLocation2.y == vGridLocation1.y )
						return true;
					else if( vGridLocation2.x < m_iNumColumns && vGridLocation2.x == vGridLocation1.x+1 && vGridLocation2.y == vGridLocation1.y )
						return true;
					else if( vGridLocation2.x == vGridLocation1.x && vGridLocation2.y >= 0 && vGridLocation2.y == vGridLocation1.y+1 )
						return true;
					else if( vGridLocation2.x == vGridLocation1.x && vGridLocation2.y < m_iNumRows && vGridLocation2.y == vGridLocation1.y-1 )
						return true;
	
					else if( m_bEnableDiagonalNeighborsForSquareGrids )
					{
						if( vGridLocation2.x >= 0 && vGridLocation2.x == vGridLocation1.x-1 && vGridLocation2.y >= 0 && vGridLocation2.y == vGridLocation1.y+1 )
							return true;
						else if( vGridLocation2.x < m_iNumColumns && vGridLocation2.x == vGridLocation1.x+1 && vGridLocation2.y >= 0 && vGridLocation2.y == vGridLocation1.y+1 )
							return true;
						else if( vGridLocation2.x >= 0 && vGridLocation2.x == vGridLocation1.x-1 && vGridLocation2.y < m_iNumRows && vGridLocation2.y == vGridLocation1.y-1 )
							return true;
						else if( vGridLocation2.x < m_iNumColumns && vGridLocation2.x == vGridLocation1.x+1 && vGridLocation2.y < m_iNumRows && vGridLocation2.y == vGridLocation1.y-1 )
							return true;
					}
					
					return false;
				}
				else if( IsHex_Rows() )
				{
					// Same-row left/right and same-column up/down are neighbours in every
					// row-staggered variant. Only the two diagonals below depend on row parity.
					if( vGridLocation2.x >= 0 && vGridLocation1.x-1 == vGridLocation2.x && vGridLocation2.y == vGridLocation1.y )
						return true;
					else if( vGridLocation2.x < GetNumColumnsForRow(vGridLocation1.y) && vGridLocation1.x+1 == vGridLocation2.x && vGridLocation2.y == vGridLocation1.y )
						return true;
					else if( vGridLocation2.x < GetNumColumnsForRow(vGridLocation1.y) && vGridLocation1.x == vGridLocation2.x && vGridLocation2.y >= 0 && vGridLocation1.y-1 == vGridLocation2.y )
						return true;
					else if( vGridLocation2.x >= 0 && vGridLocation1.x == vGridLocation2.x && vGridLocation2.y < m_iNumRows && vGridLocation1.y+1 == vGridLocation2.y )
						return true;
					
					else if( m_eGridType == GridType.Hex_Rows_TopIsShiftedLeft || m_eGridType == GridType.Hex_Rows_TopIsLarge )
					{
						// The cast truncates y. In this variant even rows are unshifted, so their
						// extra diagonals lie at x-1 in the rows above and below. Example: (3,2)
						// also touches (2,1) and (2,3).
						if( (int)vGridLocation1.y % 2 == 0 )
						{		
							if( vGridLocation2.x >= 0 && vGridLocation1.x-1 == vGridLocation2.x && vGridLocation2.y >= 0 && vGridLocation1.y-1 == vGridLocation2.y )
								return true;
							else if( vGridLocation2.x >= 0 && vGridLocation1.x-1 == vGridLocation2.x && vGridLocation2.y < m_iNumRows && vGridLocation1.y+1 == vGridLocation2.y )
								return true;
						}
						else
						{
							// Odd rows are shifted right, so the extra diagonals lie at x+1. The
							// bound uses the width of the target row, since alternate rows differ
							// in length.
							if( vGridLocation2.x < GetNumColumnsForRow(vGridLocation1.y-1) && vGridLocation1.x+1 == vGridLocation2.x && vGridLocation2.y >= 0 && vGridLocation1.y-1 == vGridLocation2.y )
								return true;
							else if( vGridLocation2.x < GetNumColumnsForRow(vGridLocation1.y+1) && vGridLocation1.x+1 == vGridLocation2.x && vGridLocation2.y < m_iNumRows && vGridLocation1.y+1 == vGridLocation2.y )
								return true;
						}
					}
					else if( m_eGridType == GridType.Hex_Rows_TopIsShiftedRight || m_eGridType == GridType.Hex_Rows_TopIsSmall )
					{
						if( (int)vGridLocation1.y % 2 == 0 ) // when row is pushed to the right
						{	
							if( vGridLocation2.x < GetNumColumnsForRow(vGridLocation1.y-1) && vGridLocation1.x+1 == vGridLocation2.x && vGridLocation2.y >= 0 && vGridLocation1.y-1 == vGridLocation2.y )
								return true;
							else if( vGridLocation2.x < GetNumColumnsForRow(vGridLocation1.y+1) && vGridLocation1.x+1 == vGridLocation2.x && vGridLocation2.y < m_iNumRows && vGridLocation1.y+1 == vGridLocation2.y )
								return true;
						}
						else // when row is pushed to the left
						{			
							// Unshifted odd rows in this variant mirror the even-row case of the
							// other variant: diagonals at x-1.
							if( vGridLocation2.x >= 0 && vGridLocation1.x-1 == vGridLocation2.x && vGridLocation2.y >= 0 && vGridLocation1.y-1 == vGridLocation2.y )
								return true;
							else if( vGridLocation2.x >= 0 && vGridLocation1.x-1 == vGridLocation2.x && vGridLocation2.y < m_iNumRows && vGridLocation1.y+1 == vGridLocation2.y )
								return true;
						}
					}
				}
				else if( IsHex_Columns() )
				{
					// In column layouts, the cell directly above or below and the cell at the same
					// y in the adjacent columns always count. Column parity then picks whether the
					// remaining pair sits at y-1 or y+1.
					if( vGridLocation1.x == vGridLocation2.x && vGridLocation2.y >= 0 && vGridLocation1.y-1 == vGridLocation2.y )
						return true;
					else if( vGridLocation1.x == vGridLocation2.x && vGridLocation2.y < GetNumRowsForColumn(vGridLocation1.x) && vGridLocation1.y+1 == vGridLocation2.y )
						return true;
					else if( vGridLocation2.x >= 0 && vGridLocation1.x-1 == vGridLocation2.x && vGridLocation2.y < GetNumRowsForColumn(vGridLocation1.x-1) && vGridLocation1.y == vGridLocation2.y )
						return true;
					else if( vGridLocation2.x < m_iNumColumns && vGridLocation1.x+1 == vGridLocation2.x && vGridLocation2.y < GetNumRowsForColumn(vGridLocation1.x-1) && vGridLocation1.y == vGridLocation2.y )
						return true;
					
					else if( m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedUp || m_eGridType == GridType.Hex_Columns_LeftmostIsLarge )
					{
						// Even columns are unshifted in this variant, so the diagonal pair lies
						// one row up, at y-1, in both adjacent columns.
						if( (int)vGridLocation1.x % 2 == 0 )
						{		
							if( vGridLocation2.x >= 0 && vGridLocation1.x-1 == vGridLocation2.x && vGridLocation2.y >= 0 && vGridLocation1.y-1 == vGridLocation2.y )
								return true;
							else if( vGridLocation2.x < m_iNumColumns && vGridLocation1.x+1 == vGridLocation2.x && vGridLocation2.y >= 0 && vGridLocation1.y-1 == vGridLocation2.y )
								return true;
						}
						else
						{
							// Odd columns sit half a cell lower, so their diagonal pair lies one
							// row down, at y+1.
							if( vGridLocation2.x >= 0 && vGridLocation1.x-1 == vGridLocation2.x && vGridLocation2.y < GetNumRowsForColumn(vGridLocation1.x-1) && vGridLocation1.y+1 == vGridLocation2.y )
								return true;
							else if( vGridLocation2.x < m_iNumColumns && vGridLocation1.x+1 == vGridLocation2.x && vGridLocation2.y < GetNumRowsForColumn(vGridLocation1.x+1) && vGridLocation1.y+1 == vGridLocation2.y )
								return true;
						}
					}
					else if( m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedDown || m_eGridType == GridType.Hex_Columns_LeftmostIsSmall )
					{
						if( (int)vGridLocation1.x % 2 == 0 )
						{	
							if( vGridLocation2.x >= 0 && vGridLocation1.x-1 == vGridLocation2.x && vGridLocation2.y < GetNumRowsForColumn(vGridLocation1.x+1) && vGridLocation1.y+1 == vGridLocation2.y )
								return true;
							else if( vGridLocation2.x < m_iNumColumns && vGridLocation1.x+1 == vGridLocation2.x && vGridLocation2.y < GetNumRowsForColumn(vGridLocation1.x+1) && vGridLocation1.y+1 == vGridLocation2.y )
								return true;
						}
						else
						{			
							if( vGridLocation2.x >= 0 && vGridLocation1.x-1 == vGridLocation2.x && vGridLocation2.y >= 0 && vGridLocation1.y-1 == vGridLocation2.y )
								return true;
							else if( vGridLocation2.x < m_iNumColumns && vGridLocation1.x+1 == vGridLocation2.x && vGridLocation2.y >= 0 && vGridLocation1.y-1 == vGridLocation2.y )
								return true;
						}
					}
				}
				else
				{
					// A layout outside the three families has no neighbours.
					return false;
				}
				
				return false;
			}

			return false;
		}

        //-------------------------------------
        //		Abstract Function Overrides
        //-------------------------------------	

		public override List<Vector2i> GetNeighbors(Vector2i vGridLocation, int iMaxDistance, bool bPerimeterOnly) 
        {
            // Fresh on every call. The centre cell is never added, and each candidate is added
            // only after its own bounds test, so edge cells yield shorter lists.
            List<Vector2i> vNeighbors = new List<Vector2i>();

            // Square grids ignore iMaxDistance and bPerimeterOnly and always return the adjacent
            // ring: four cells, or eight with diagonals.
            if (IsSquare())
            {
                if (vGridLocation.x - 1 >= 0)
                    vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y));
                if (vGridLocation.x + 1 < m_iNumColumns)
                    vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y));
                if (vGridLocation.y - 1 >= 0)
                    vNeighbors.Add(new Vector2i(vGridLocation.x, vGridLocation.y - 1));
                if (vGridLocation.y + 1 < m_iNumRows)
                    vNeighbors.Add(new Vector2i(vGridLocation.x, vGridLocation.y + 1));

                // Corner cells are added after the four edge cells, so callers that need only the
                // orthogonal ones can take the first entries.
                if (m_bEnableDiagonalNeighborsForSquareGrids)
                {
                    if (vGridLocation.x - 1 >= 0 && vGridLocation.y - 1 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y - 1));
                    if (vGridLocation.x + 1 < m_iNumColumns && vGridLocation.y - 1 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y - 1));
                    if (vGridLocation.x - 1 >= 0 && vGridLocation.y + 1 < m_iNumRows)
                        vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y + 1));
                    if (vGridLocation.x + 1 < m_iNumColumns && vGridLocation.y + 1 < m_iNumRows)
                        vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y + 1));
                }
            }
            else if (IsHex_Rows())
            {
                // Each band is added when bPerimeterOnly is set and iMaxDistance equals the band
                // number, or when it is clear and iMaxDistance reaches the band. Bands stop at 3,
                // so a larger distance returns bands 1–3, or nothing in perimeter mode.
                if ((bPerimeterOnly && iMaxDistance == 1) || (!bPerimeterOnly && iMaxDistance >= 1))
                {
                    if (vGridLocation.x - 1 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y));
                    if (vGridLocation.x + 1 < GetNumColumnsForRow(vGridLocation.y))
                        vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y));
                    if (vGridLocation.x < GetNumColumnsForRow(vGridLocation.y - 1) && vGridLocation.y - 1 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x, vGridLocation.y - 1));
                    if (vGridLocation.x < GetNumColumnsForRow(vGridLocation.y + 1) && vGridLocation.y + 1 < m_iNumRows)
                        vNeighbors.Add(new Vector2i(vGridLocation.x, vGridLocation.y + 1));

                    // True for a row that is not offset relative to its neighbours: even rows in
                    // the shifted-left/TopIsLarge variants, odd rows in the others. Such rows have
                    // their diagonals at x-1, as in ConvertGridLocationToPixels.
                    bool bShiftUp = (m_eGridType == GridType.Hex_Rows_TopIsShiftedLeft || m_eGridType == GridType.Hex_Rows_TopIsLarge) && (vGridLocation.y % 2 == 0);
                    bool bShiftDown = (m_eGridType == GridType.Hex_Rows_TopIsShiftedRight || m_eGridType == GridType.Hex_Rows_TopIsSmall) && (vGridLocation.y % 2 != 0);

                    // Example: in TopIsLarge, (3,2) is an even row, so (2,1) and (2,3) are added.
                    // In (3,1), an odd row, they are (4,0) and (4,2).
                    if (bShiftUp || bShiftDown)
                    {
                        if (vGridLocation.x - 1 >= 0 && vGridLocation.y - 1 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y - 1));
                        if (vGridLocation.x - 1 >= 0 && vGridLocation.y + 1 < m_iNumRows)
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y + 1));
                    }
                    else
                    {
                        // Each target row's own width bounds the column, because alternate rows
                        // differ in length.
                        if (vGridLocation.x + 1 < GetNumColumnsForRow(vGridLocation.y - 1) && vGridLocation.y - 1 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y - 1));
                        if (vGridLocation.x + 1 < GetNumColumnsForRow(vGridLocation.y + 1) && vGridLocation.y + 1 < m_iNumRows)
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y + 1));
                    }
                }
                // Band 2 adds the cells two rows straight up and down, plus four cells in the
                // adjacent rows just beyond the band-1 diagonals.
                if ((bPerimeterOnly && iMaxDistance == 2) || (!bPerimeterOnly && iMaxDistance >= 2))
                {
                    // Two rows away there is no stagger difference, since both rows share a
                    // parity, so x carries over unchanged.
                    if (vGridLocation.y - 2 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x, vGridLocation.y - 2));
                    if (vGridLocation.y + 2 < m_iNumRows)
                        vNeighbors.Add(new Vector2i(vGridLocation.x, vGridLocation.y + 2));

                    bool bShiftUp = (m_eGridType == GridType.Hex_Rows_TopIsShiftedLeft || m_eGridType == GridType.Hex_Rows_TopIsLarge) && (vGridLocation.y % 2 == 0);
                    bool bShiftDown = (m_eGridType == GridType.Hex_Rows_TopIsShiftedRight || m_eGridType == GridType.Hex_Rows_TopIsSmall) && (vGridLocation.y % 2 != 0);

                    // The same parity flags recomputed for this band. Unshifted rows reach two
                    // left and one right (x-2, x+1); shifted rows reach one left and two right
                    // (x-1, x+2).
                    if (bShiftUp || bShiftDown)
                    {
                        if (vGridLocation.x - 2 >= 0 && vGridLocation.y - 1 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 2, vGridLocation.y - 1));
                        if (vGridLocation.x + 1 < GetNumColumnsForRow(vGridLocation.y - 1) && vGridLocation.y - 1 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y - 1));
                        if (vGridLocation.x - 2 >= 0 && vGridLocation.y + 1 < m_iNumRows)
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 2, vGridLocation.y + 1));
                        if (vGridLocation.x + 1 < GetNumColumnsForRow(vGridLocation.y + 1) && vGridLocation.y + 1 < m_iNumRows)
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y + 1));
                    }
                    else
                    {
                        if (vGridLocation.x - 1 >= 0 && vGridLocation.y - 1 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y - 1));
                        if (vGridLocation.x + 2 < GetNumColumnsForRow(vGridLocation.y - 1) && vGridLocation.y - 1 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 2, vGridLocation.y - 1));
                        if (vGridLocation.x - 1 >= 0 && vGridLocation.y + 1 < m_iNumRows)
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y + 1));
                        if (vGridLocation.x + 2 < GetNumColumnsForRow(vGridLocation.y + 1) && vGridLocation.y + 1 < m_iNumRows)
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 2, vGridLocation.y + 1));
                    }
                }
                // Band 3 takes the cells two steps along the row and the pairs two rows away at
                // x-1 and x+1. These offsets need no parity test, since rows two apart share their
                // shift.
                if ((bPerimeterOnly && iMaxDistance == 3) || (!bPerimeterOnly && iMaxDistance >= 3))
                {
                    if (vGridLocation.x - 2 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x - 2, vGridLocation.y));
                    if (vGridLocation.x + 2 < GetNumColumnsForRow(vGridLocation.y))
                        vNeighbors.Add(new Vector2i(vGridLocation.x + 2, vGridLocation.y));

                    if (vGridLocation.x - 1 >= 0 && vGridLocation.y - 2 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y - 2));
                    if (vGridLocation.x + 1 < GetNumColumnsForRow(vGridLocation.y - 2) && vGridLocation.y - 2 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y - 2));

                    if (vGridLocation.x - 1 >= 0 && vGridLocation.y + 2 < m_iNumRows)
                        vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y + 2));
                    if (vGridLocation.x + 1 < GetNumColumnsForRow(vGridLocation.y + 2) && vGridLocation.y + 2 < m_iNumRows)
                        vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y + 2));
                }
            }
            else if (IsHex_Columns())
            {
                // Column layouts follow the same banding as rows, with the axes swapped and
                // heights taken from GetNumRowsForColumn.
                if ((bPerimeterOnly && iMaxDistance == 1) || (!bPerimeterOnly && iMaxDistance >= 1))
                {
                    if (vGridLocation.y - 1 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x, vGridLocation.y - 1));
                    if (vGridLocation.y + 1 < GetNumRowsForColumn(vGridLocation.x))
                        vNeighbors.Add(new Vector2i(vGridLocation.x, vGridLocation.y + 1));
                    if (vGridLocation.x - 1 >= 0 && vGridLocation.y < GetNumRowsForColumn(vGridLocation.x - 1))
                        vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y));
                    if (vGridLocation.x + 1 < m_iNumColumns && vGridLocation.y < GetNumRowsForColumn(vGridLocation.x + 1))
                        vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y));

                    // True for an unshifted column: even in the shifted-up/LeftmostIsLarge
                    // variants, odd in the others. Its diagonals lie one row up, at y-1.
                    bool bShiftUp = (m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedUp || m_eGridType == GridType.Hex_Columns_LeftmostIsLarge) && (vGridLocation.x % 2 == 0);
                    bool bShiftDown = (m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedDown || m_eGridType == GridType.Hex_Columns_LeftmostIsSmall) && (vGridLocation.x % 2 != 0);

                    // Example: in LeftmostIsLarge, column 2 is even, so (2,4) also gets (1,3) and
                    // (3,3). Odd column 1 would get (0,5) and (2,5).
                    if (bShiftUp || bShiftDown)
                    {
                        if (vGridLocation.x - 1 >= 0 && vGridLocation.y - 1 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y - 1));
                        if (vGridLocation.x + 1 < m_iNumColumns && vGridLocation.y - 1 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y - 1));
                    }
                    else
                    {
                        // The row bound is the height of the adjacent column, which can differ by
                        // one from the current column.
                        if (vGridLocation.x - 1 >= 0 && vGridLocation.y + 1 < GetNumRowsForColumn(vGridLocation.x - 1))
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y + 1));
                        if (vGridLocation.x + 1 < m_iNumColumns && vGridLocation.y + 1 < GetNumRowsForColumn(vGridLocation.x + 1))
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y + 1));
                    }
                }
                // Band 2 adds the cells two columns left and right, plus four cells just outside
                // the band-1 diagonals in the adjacent columns.
                if ((bPerimeterOnly && iMaxDistance == 2) || (!bPerimeterOnly && iMaxDistance >= 2))
                {
                    if (vGridLocation.x - 2 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x - 2, vGridLocation.y));
                    if (vGridLocation.x + 2 < m_iNumColumns)
                        vNeighbors.Add(new Vector2i(vGridLocation.x + 2, vGridLocation.y));

                    bool bShiftUp = (m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedUp || m_eGridType == GridType.Hex_Columns_LeftmostIsLarge) && (vGridLocation.x % 2 == 0);
                    bool bShiftDown = (m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedDown || m_eGridType == GridType.Hex_Columns_LeftmostIsSmall) && (vGridLocation.x % 2 != 0);

                    // Unshifted columns reach two up and one down (y-2, y+1). Shifted columns
                    // reach one up and two down (y-1, y+2).
                    if (bShiftUp || bShiftDown)
                    {
                        if (vGridLocation.x - 1 >= 0 && vGridLocation.y - 2 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y - 2));
                        if (vGridLocation.x - 1 >= 0 && vGridLocation.y + 1 < GetNumRowsForColumn(vGridLocation.x - 1))
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y + 1));
                        if (vGridLocation.x + 1 < m_iNumColumns && vGridLocation.y - 2 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y - 2));
                        if (vGridLocation.x + 1 < m_iNumColumns && vGridLocation.y + 1 < GetNumRowsForColumn(vGridLocation.x + 1))
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y + 1));
                    }
                    else
                    {
                        if (vGridLocation.x - 1 >= 0 && vGridLocation.y - 1 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y - 1));
                        if (vGridLocation.x - 1 >= 0 && vGridLocation.y + 2 < GetNumRowsForColumn(vGridLocation.x - 1))
                            vNeighbors.Add(new Vector2i(vGridLocation.x - 1, vGridLocation.y + 2));
                        if (vGridLocation.x + 1 < m_iNumColumns && vGridLocation.y - 1 >= 0)
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y - 1));
                        if (vGridLocation.x + 1 < m_iNumColumns && vGridLocation.y + 2 < GetNumRowsForColumn(vGridLocation.x + 1))
                            vNeighbors.Add(new Vector2i(vGridLocation.x + 1, vGridLocation.y + 2));
                    }
                }
                // Band 3 takes the cells two rows up and down in the same column, and the pairs at
                // y-1 and y+1 two columns away, which share the current column's shift.
                if ((bPerimeterOnly && iMaxDistance == 3) || (!bPerimeterOnly && iMaxDistance >= 3))
                {
                    if (vGridLocation.y - 2 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x, vGridLocation.y - 2));
                    if (vGridLocation.y + 2 < GetNumRowsForColumn(vGridLocation.x))
                        vNeighbors.Add(new Vector2i(vGridLocation.x, vGridLocation.y + 2));

                    if (vGridLocation.x - 2 >= 0 && vGridLocation.y - 1 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x - 2, vGridLocation.y - 1));
                    if (vGridLocation.x - 2 >= 0 && vGridLocation.y + 1 < GetNumRowsForColumn(vGridLocation.x - 2))
                        vNeighbors.Add(new Vector2i(vGridLocation.x - 2, vGridLocation.y + 1));

                    if (vGridLocation.x + 2 < m_iNumColumns && vGridLocation.y - 1 >= 0)
                        vNeighbors.Add(new Vector2i(vGridLocation.x + 2, vGridLocation.y - 1));
                    if (vGridLocation.x + 2 < m_iNumColumns && vGridLocation.y + 1 < GetNumRowsForColumn(vGridLocation.x + 2))
                        vNeighbors.Add(new Vector2i(vGridLocation.x + 2, vGridLocation.y + 1));
                }
            }

            // Bands are appended in order 1, 2, 3, so nearer cells come before farther ones.
            return vNeighbors;
        }
	};
};
