/*
 * Describes a grid of cells, square or one of eight hex layouts, by its type, column and row
 * counts, top-left pixel position, spacing, hit radius and a diagonal-neighbour flag. Geometric
 * queries such as cell existence, grid-to-pixel conversion and neighbour lookup each have a single
 * virtual method that returns a neutral value here (0, false, a zero vector or null). The other
 * overloads only convert argument types and forward to that virtual, so a subclass overrides one
 * method per query. JSONSpec copies every field out and back through SerializeTo and
 * DeserializeFrom.
 */
using RALREVAN.Util;

using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN
{
	public class GridMath : RALREVAN.Util.Serializable
	{
		/// <summary>
		/// With INVALID set to -1, the implicit values give Square 0, the four row layouts 1 to 4,
		/// and the four column layouts 5 to 8.
		/// </summary>
		public enum GridType
		{
			INVALID = -1,

			Square,

			//rows
			Hex_Rows_TopIsShiftedLeft,
			Hex_Rows_TopIsShiftedRight,
			Hex_Rows_TopIsSmall,
			Hex_Rows_TopIsLarge,

			//columns
			Hex_Columns_LeftmostIsShiftedUp,
			Hex_Columns_LeftmostIsShiftedDown,
			Hex_Columns_LeftmostIsSmall,
			Hex_Columns_LeftmostIsLarge,
		}

		public class JSONSpec : JSON_Base
		{
			public GridType					eGridType;
			public int						iNumColumns;
			public int						iNumRows;
			public Vector2					vPos_LeftTop;
			public Vector2					vSpacing;
			public float					fGridCell_HitDetectionRadius;
			public bool						bEnableDiagonalNeighborsForSquareGrids;

			public void Serialize(GridMath pGridMath)
			{
				pGridMath.SerializeTo(this);
			}
			public void Deserialize(GridMath pGridMath)
			{
				pGridMath.DeserializeFrom(this);
			}
		}

		/// <summary>
		/// The type stays INVALID only if INVALID is passed to the constructor or read back from a
		/// spec.
		/// </summary>
		protected GridType				m_eGridType = GridType.INVALID; //GridType_Square, etc
		protected int					m_iNumColumns;
		protected int					m_iNumRows;
		protected Vector2				m_vPos_LeftTop = new Vector2(0, 0);
		protected Vector2				m_vPixelSpacing = new Vector2(0, 0);
		protected float					m_fGridCell_HitDetectionRadius;
		/// <summary>
		/// This flag has no property, so it can be set only through DeserializeFrom.
		/// </summary>
		protected bool					m_bEnableDiagonalNeighborsForSquareGrids;


		/// <summary>
		/// Only the type is set here; counts, position, spacing and radius stay zero until the
		/// properties are set or a spec is deserialized.
		/// </summary>
		public GridMath(GridType eGridType)
		{
			m_eGridType = eGridType;

		}


		public GridType Type
		{
			get
			{
				return m_eGridType;
			}
		}
		public int NumColumns
		{
			get
			{
				return m_iNumColumns;
			}
			set
			{
				m_iNumColumns = value;
			}
		}
		public int NumRows
		{
			get
			{
				return m_iNumRows;
			}
			set
			{
				m_iNumRows = value;
			}
		}
		public Vector2 Pos_LeftTop
		{
			get
			{
				return m_vPos_LeftTop;
			}
			set
			{
				m_vPos_LeftTop = value;
			}
		}
		public Vector2 Spacing
		{
			get
			{
				return m_vPixelSpacing;
			}
			set
			{
				m_vPixelSpacing = value;
			}
		}
		public float GridCell_HitDetectionRadius
		{
			get
			{
				return m_fGridCell_HitDetectionRadius;
			}
			set
			{
				m_fGridCell_HitDetectionRadius = value;
			}
		}



		/// <summary>
		/// The argument must really be a JSONSpec; any other JSON_Base type makes the cast throw
		/// InvalidCastException. DeserializeFrom follows the same rule.
		/// </summary>
		public void SerializeTo(JSON_Base jBaseValue)
		{
			JSONSpec jSpec = (JSONSpec)jBaseValue;
			jSpec.eGridType = m_eGridType;
			jSpec.iNumColumns = m_iNumColumns;
			jSpec.iNumRows = m_iNumRows;
			jSpec.vPos_LeftTop = m_vPos_LeftTop;
			jSpec.vSpacing = m_vPixelSpacing;
			jSpec.fGridCell_HitDetectionRadius = m_fGridCell_HitDetectionRadius;
			jSpec.bEnableDiagonalNeighborsForSquareGrids = m_bEnableDiagonalNeighborsForSquareGrids;
		}
		public void DeserializeFrom(JSON_Base jBaseValue)
		{
			JSONSpec jSpec = (JSONSpec)jBaseValue;
			m_eGridType = jSpec.eGridType;
			m_iNumColumns = jSpec.iNumColumns;
			m_iNumRows = jSpec.iNumRows;
			m_vPos_LeftTop = jSpec.vPos_LeftTop;
			m_vPixelSpacing = jSpec.vSpacing;
			m_fGridCell_HitDetectionRadius = jSpec.fGridCell_HitDetectionRadius;
			m_bEnableDiagonalNeighborsForSquareGrids = jSpec.bEnableDiagonalNeighborsForSquareGrids;
		}



		public virtual int GetMaxColumns()
		{
			return 0;
		}
		public virtual int GetMaxRows()
		{
			return 0;
		}

		/// <summary>
		/// The (int) cast truncates toward zero, so 2.9 asks about row 2 and -0.5 asks about row 0.
		/// </summary>
		public int GetNumColumnsForRow(float fRow)
		{
			return GetNumColumnsForRow((int)fRow);
		}
		public virtual int GetNumColumnsForRow(int iRow)
		{
			return 0;
		}

		public int GetNumRowsForColumn(float fColumn)
		{
			return GetNumRowsForColumn((int)fColumn);
		}
		public virtual int GetNumRowsForColumn(int iColumn)
		{
			return 0;
		}

		public bool IsSquare()
		{
			return m_eGridType == GridType.Square;
		}
		/// <summary>
		/// Any of the eight hex members match, while INVALID and Square do not; IsHex_Rows and
		/// IsHex_Columns each split this set in half.
		/// </summary>
		public bool IsHex()
		{
			return m_eGridType == GridType.Hex_Rows_TopIsShiftedLeft
				|| m_eGridType == GridType.Hex_Rows_TopIsShiftedRight
				|| m_eGridType == GridType.Hex_Rows_TopIsSmall
				|| m_eGridType == GridType.Hex_Rows_TopIsLarge
				|| m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedUp
				|| m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedDown
				|| m_eGridType == GridType.Hex_Columns_LeftmostIsSmall
				|| m_eGridType == GridType.Hex_Columns_LeftmostIsLarge;
		}
		public bool IsHex_Rows_TopIsLarge()
		{
			return m_eGridType == GridType.Hex_Rows_TopIsLarge;
		}
		public bool IsHex_Rows_TopIsSmall()
		{
			return m_eGridType == GridType.Hex_Rows_TopIsSmall;
		}
		public bool IsHex_Rows_TopIsShiftedLeft()
		{
			return m_eGridType == GridType.Hex_Rows_TopIsShiftedLeft;
		}
		public bool IsHex_Rows_TopIsShiftedRight()
		{
			return m_eGridType == GridType.Hex_Rows_TopIsShiftedRight;
		}
		public bool IsHex_Columns_LeftmostIsLarge()
		{
			return m_eGridType == GridType.Hex_Columns_LeftmostIsLarge;
		}
		public bool IsHex_Columns_LeftmostIsSmall()
		{
			return m_eGridType == GridType.Hex_Columns_LeftmostIsSmall;
		}
		public bool IsHex_Columns_LeftmostIsShiftedUp()
		{
			return m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedUp;
		}
		public bool IsHex_Columns_LeftmostIsShiftedDown()
		{
			return m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedDown;
		}
		public bool IsHex_Rows()
		{
			return m_eGridType == GridType.Hex_Rows_TopIsShiftedLeft
				|| m_eGridType == GridType.Hex_Rows_TopIsShiftedRight
				|| m_eGridType == GridType.Hex_Rows_TopIsSmall
				|| m_eGridType == GridType.Hex_Rows_TopIsLarge;
		}
		public bool IsHex_Columns()
		{
			return m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedUp
				|| m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedDown
				|| m_eGridType == GridType.Hex_Columns_LeftmostIsSmall
				|| m_eGridType == GridType.Hex_Columns_LeftmostIsLarge;
		}
		/// <summary>
		/// Only the four shifted layouts match, two row-based and two column-based; the Small and
		/// Large layouts do not.
		/// </summary>
		public bool IsHex_Shifted()
		{
			return m_eGridType == GridType.Hex_Rows_TopIsShiftedLeft
				|| m_eGridType == GridType.Hex_Rows_TopIsShiftedRight
				|| m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedUp
				|| m_eGridType == GridType.Hex_Columns_LeftmostIsShiftedDown;
		}



		/// <summary>
		/// Fractional coordinates are truncated toward zero, so (1.7, 3.2) checks cell (1, 3).
		/// </summary>
		public bool DoesGridLocationExist(Vector2 vGridLocation)
		{
			return DoesGridLocationExist(new Vector2i((int)vGridLocation.x, (int)vGridLocation.y));
		}
		public bool DoesGridLocationExist(int iColumn, int iRow)
		{
			return DoesGridLocationExist(new Vector2i(iColumn, iRow));
		}
		public virtual bool DoesGridLocationExist(Vector2i vGridLocation)
		{
			return false;
		}



		/// <summary>
		/// Integer cells are widened to Vector2 so the one virtual conversion also accepts
		/// fractional grid positions.
		/// </summary>
		public Vector2 ConvertGridLocationToPixels(Vector2i vGridLocation)
		{
			return ConvertGridLocationToPixels(new Vector2(vGridLocation.x, vGridLocation.y));
		}
		public Vector2 ConvertGridLocationToPixels(int iGridLocX, int iGridLocY)
		{
			return ConvertGridLocationToPixels(new Vector2(iGridLocX, iGridLocY));
		}
		public virtual Vector2 ConvertGridLocationToPixels(Vector2 vGridLocation)
		{
			return new Vector2(0, 0);
		}


		public Vector2i ConvertPixelsToGridLocation(Vector2i vPixels)
		{
			return ConvertPixelsToGridLocation(new Vector2(vPixels.x, vPixels.y));
		}
		public Vector2i ConvertPixelsToGridLocation(int iPixelX, int iPixelY)
		{
			return ConvertPixelsToGridLocation(new Vector2(iPixelX, iPixelY));
		}
		public Vector2i ConvertPixelsToGridLocation(float fPixelX, float fPixelY)
		{
			return ConvertPixelsToGridLocation(new Vector2(fPixelX, fPixelY));
		}
		/// <summary>
		/// Every pixel overload lands here, and this class maps every point to cell (0, 0).
		/// </summary>
		public virtual Vector2i ConvertPixelsToGridLocation(Vector2 vPixels)
		{
			return new Vector2i(0, 0);
		}




		/// <summary>
		/// These overloads widen integer cells to Vector2, so a subclass sees fractional input and
		/// overrides only the Vector2 form.
		/// </summary>
		public bool AreNeighbors(Vector2i vGridLocation1, Vector2i vGridLocation2)
		{
			return AreNeighbors(new Vector2(vGridLocation1.x, vGridLocation1.y), new Vector2(vGridLocation2.x, vGridLocation2.y));
		}
		public bool AreNeighbors(Vector2i vGridLocation1, Vector2 vGridLocation2)
		{
			return AreNeighbors(new Vector2(vGridLocation1.x, vGridLocation1.y), vGridLocation2);
		}
		public bool AreNeighbors(Vector2 vGridLocation1, Vector2i vGridLocation2)
		{
			return AreNeighbors(vGridLocation1, new Vector2(vGridLocation2.x, vGridLocation2.y));
		}
		public virtual bool AreNeighbors(Vector2 vGridLocation1, Vector2 vGridLocation2)
		{
			return false;
		}
		/// <summary>
		/// Unlike AreNeighbors, this overload narrows the other way: the float location is
		/// truncated to an integer cell before forwarding.
		/// </summary>
		public List<Vector2i> GetNeighbors(Vector2 vGridLocation, int iMaxDistance, bool bPerimeterOnly)
		{
			return GetNeighbors(new Vector2i((int)vGridLocation.x, (int)vGridLocation.y), iMaxDistance, bPerimeterOnly);
		}
		/// <summary>
		/// This class returns null instead of an empty list, so callers reaching the base must
		/// handle null.
		/// </summary>
		public virtual List<Vector2i> GetNeighbors(Vector2i vGridLocation, int iMaxDistance, bool bPerimeterOnly)
		{
			return null;
		}



	}
}
