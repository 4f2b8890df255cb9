/*
 * Draws a line graph as tk2d sprites under one child object. SetDimensions stores the plotting
 * area, value range, point count, thickness and line colour. CreateFromPoints must come after it,
 * because every position it computes is read from those fields. Each data value goes through
 * GetScreenPosFromValue; CreatePoint then adds a point sprite, and CreateLine adds a sprite
 * joining it to the next value. The two sprite lists hold everything created, and Destroy releases
 * them together with the parent object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.TK2D
{
public class LineGraph : IDestroyable
{
	//! Public //
	public enum LocalSpriteDepth
	{
		Points,
		Lines,

		COUNT,
		/// <summary>
		/// COUNT is 2, so LAST resolves to 1, the Lines entry.
		/// </summary>
		LAST = COUNT - 1,
	}

	//! Public Classes //
	public class AssetsData
	{
		//! Public //
		public string Point;
		public string Line;

		public List<int> Color_Point;
		public List<int> Color_Line;

		//! Constructor //
		public AssetsData()
		{
		}
	}

	//! Private //
	private GameObject m_pGameObject_Parent = null;
	private AssetsData m_pAssets = null;

	private List<tk2dSprite> m_lst_pSprites_Points = new List<tk2dSprite>();
	private List<tk2dSprite> m_lst_pSprites_Lines = new List<tk2dSprite>();

	/// <summary>
	/// Points are drawn at this depth and lines at one above it.
	/// </summary>
	private int m_iMinimumSortingDepth = -1;

	// Dimensions //
	private Vector2 m_vSize_Area;
	private float m_fMaxValue;
	private float m_fMinValue;
	private int m_iNumDataPoints;

	private float m_fLineThickness;

	private bool m_bDimensionsSet = false;

	private Color m_vColor;

	#region IDestroyable Methods
	//! IDestroyable Methods
	public void Destroy()
	{
		// The sprite lists are released before the parent object that their sprites are parented
		// to.
		MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_Points);
		MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_Lines);
		MTLTK2D.SafeDestroy(ref m_pGameObject_Parent);
	}
	#endregion // IDestroyable Methods

	#region Constructors
	//! Constructors
	public LineGraph(GameObject pGameObject_Parent, AssetsData pAssets, int iMinimumSortingDepth)
	{
		m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject("Line Graph", pGameObject_Parent);

		m_pAssets = pAssets;

		m_iMinimumSortingDepth = iMinimumSortingDepth;
	}
	#endregion // Constructors

	#region Properties
	//! Properties
	public Transform transform { get { return m_pGameObject_Parent.transform; } }
	#endregion // Properties

	#region Public Methods
	//! Public Methods
	public void SetDimensions(Vector2 vSize_Area, float fMaxValue, float fMinValue, int iNumDataPoints, float fLineThickness, Color vColor)
	{
		m_vSize_Area = vSize_Area;
		m_fMaxValue = fMaxValue;
		m_fMinValue = fMinValue;
		m_iNumDataPoints = iNumDataPoints;
		m_fLineThickness = fLineThickness;
		m_bDimensionsSet = true;
		m_vColor = vColor;
	}

	public void CreateFromPoints(List<Vector2> lst_vValues)
	{
		// Every value gets a point and each pair of neighbours gets a line, so N values give N
		// points and N-1 lines. An empty list creates nothing, and calling this again adds to the
		// sprites already made.
		for (int i = 0, imax = lst_vValues.Count; i < imax; i++)
		{
			CreatePoint(GetScreenPosFromValue(lst_vValues[i]));

			if (i != (imax - 1))
			{
				CreateLine(GetScreenPosFromValue(lst_vValues[i]), GetScreenPosFromValue(lst_vValues[i + 1]));
			}
		}
	}

	public void Show()
	{
		m_pGameObject_Parent.Show();
	}

	public void Hide()
	{
		m_pGameObject_Parent.Hide();
	}
	#endregion // Public Methods

	#region Private Methods
	//! Private Methods
	private void CreatePoint(Vector2 vScreenPos)
	{
		tk2dSprite pSprite_Point = TK2DFactory.Get.CreateSprite(null, m_pAssets.Point, m_iMinimumSortingDepth, m_pGameObject_Parent.transform);
		pSprite_Point.SetPositionXY(vScreenPos);
		// Points take their colour from the assets list, while lines use the colour passed to
		// SetDimensions.
		pSprite_Point.SetColor(m_pAssets.Color_Point.ToColor());
		pSprite_Point.SetScaleForSize(m_fLineThickness, m_fLineThickness);

		m_lst_pSprites_Points.Add(pSprite_Point);
	}

	private void CreateLine(Vector2 vScreenPosBegin, Vector2 vScreenPosEnd)
	{
		tk2dSprite pSprite_Line = TK2DFactory.Get.CreateSprite(null, m_pAssets.Line, (m_iMinimumSortingDepth + 1), m_pGameObject_Parent.transform);

		Vector2 v = vScreenPosEnd - vScreenPosBegin;
		float fDistance = v.magnitude;
		float fAngleRadians = Mathf.Atan2(v.y, v.x);
		float fAngle = Mathf.Rad2Deg * fAngleRadians;

		pSprite_Line.Rotate_Degrees(fAngle);
		// The sprite is centred on the midpoint of the two ends, rotated to the segment angle and
		// scaled to the segment length by the thickness. For example, (0,0) to (30,40) gives
		// length 50 at about 53.13 degrees, centred on (15,20).
		pSprite_Line.SetPositionXY(vScreenPosBegin + (v / 2));
		pSprite_Line.SetScaleForSize(new Vector2(fDistance, m_fLineThickness));
		pSprite_Line.SetColor(m_vColor);

		m_lst_pSprites_Lines.Add(pSprite_Line);
	}

	private Vector2 GetScreenPosFromValue(Vector2 vValue)
	{
		Vector2 vScreenPos = Vector2.zero;

		// The area width is split into NumDataPoints-1 gaps, so x is treated as a data index. For
		// example, width 200 with 5 points gives 50 per step, and index 2 lands at 100.
		float fDistanceAmongX = m_vSize_Area.x / (m_iNumDataPoints - 1);

		vScreenPos.x = Mathf.Round(fDistanceAmongX * vValue.x);

		float fLerper = 0;

		if (m_fMaxValue != 0)
		{
			// The min is subtracted from the y value before dividing by the span; e.g. y 5, max
			// 10, min 0 gives 0.5, and the result is clamped to 0..1.
			fLerper = (vValue.y - m_fMinValue) / (m_fMaxValue - m_fMinValue);
			fLerper = RALREVAN.Util.Math.GetClampedValue_0To1(fLerper);
		}

		// Y is flipped, so the maximum maps to 0 and the minimum to the full area height; with
		// height 100 and a lerp of 0.5 the point sits at 50. When the max is 0 the lerp stays 0
		// and every point gets y equal to the area height.
		vScreenPos.y = m_vSize_Area.y - Mathf.Round(fLerper * m_vSize_Area.y);

		return vScreenPos;
	}
	#endregion // Private Methods
}
} // end namespace
