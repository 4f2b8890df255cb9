/*
 * Builds a straight segment from up to two sliced sprites, a border and a fill.
 * DetermineTexturesFromColors picks them from the two colours' alpha and whether the colours are
 * equal. Both sprites share the start position, angle, length and width. Either may be absent, so
 * every later use checks for null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.TK2D
{
public class LineSegment : IDestroyable
{
	//! Private //
	private tk2dSlicedSprite m_pSprite_Border;
	private tk2dSlicedSprite m_pSprite_Fill;

	#region IDestroyable Methods
	//! IDestroyable Methods
	public void Destroy()
	{
		MTLTK2D.SafeDestroy(ref m_pSprite_Border);
		MTLTK2D.SafeDestroy(ref m_pSprite_Fill);
	}
	#endregion // IDestroyable Methods

	#region Constructors
	//! Constructors
	public LineSegment(Vector2 vStartingPosition, Vector2 vEndingPosition, Color pColor_Border, Color pColor_Fill, float fWidth, float fDepth, GameObject pGameObject_Parent)
	{
		string strBorderTexture, strFillTexture;
		// Either name may come back null, and then that sprite is not created.
		DetermineTexturesFromColors(pColor_Border, pColor_Fill, out strBorderTexture, out strFillTexture);

		if (strBorderTexture != null)
		{
			m_pSprite_Border = TK2DFactory.Get.CreateSlicedSprite(null, strBorderTexture, JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, fDepth, pGameObject_Parent.transform);
			// With a middle-left anchor the sprite grows from the start point along its rotated x
			// axis, so setting its width to the distance makes it reach the end point.
			m_pSprite_Border.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
		}

		if (strFillTexture != null)
		{
			m_pSprite_Fill = TK2DFactory.Get.CreateSlicedSprite(null, strFillTexture, JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, fDepth, pGameObject_Parent.transform);
			m_pSprite_Fill.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
		}

		Vector2 v = (vEndingPosition - vStartingPosition);
		float fDistance = v.magnitude;
		float fAngleRadians = Mathf.Atan2(v.y, v.x);
		// For example, start (0,0) and end (30,40) give a length of 50 and an angle of about 53.13
		// degrees.
		float fAngle = Mathf.Rad2Deg * fAngleRadians;

		if (m_pSprite_Fill != null)
		{
			m_pSprite_Fill.Rotate_Degrees(fAngle);
			m_pSprite_Fill.SetPositionXY(vStartingPosition);
			m_pSprite_Fill.SetDimensions(new Vector2(fDistance, fWidth));
			m_pSprite_Fill.SetColor(pColor_Fill);
		}

		if (m_pSprite_Border != null)
		{
			m_pSprite_Border.Rotate_Degrees(fAngle);
			m_pSprite_Border.SetPositionXY(vStartingPosition);
			m_pSprite_Border.SetDimensions(new Vector2(fDistance, fWidth));
			m_pSprite_Border.SetColor(pColor_Border);
		}
	}
	#endregion // Constructors

	#region Public Methods
	//! Public Methods
	public void SetBorders1x(List<float> lst_fBorders_Border, List<float> lst_fBorders_Fill)
	{
		// Each list is applied only when both it and its sprite exist, so passing null leaves that
		// side unchanged.
		if (m_pSprite_Border != null && lst_fBorders_Border != null)
		{
			m_pSprite_Border.SetBorders(lst_fBorders_Border);
		}

		if (m_pSprite_Fill != null && lst_fBorders_Fill != null)
		{
			m_pSprite_Fill.SetBorders(lst_fBorders_Fill);
		}
	}
	#endregion // Public Methods

	#region Private Methods
	//! Private Methods
	private void DetermineTexturesFromColors(Color pColor_Border, Color pColor_Fill, out string strBorderTexture, out string strFillTexture)
	{
		// A visible border equal to the fill gives one solid border sprite and no fill. A visible
		// border that differs gives an outlined border, plus a fill sprite only if the fill is
		// visible. A fully transparent border gives just a fill, if the fill is visible. Both
		// transparent gives no sprites.
		strBorderTexture = null;
		strFillTexture = null;

		if (pColor_Border.a != 0)
		{
			if (pColor_Fill == pColor_Border)
			{
				strBorderTexture = JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_UpperCenter;
			}
			else
			{
				strBorderTexture = JSONData.Get.AssetMap_TK2D.Shared.TransparentSquare_WhiteBorder_UpperLeft;

				if (pColor_Fill.a != 0)
				{
					strFillTexture = JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_TransparentBorder_UpperLeft;
				}
			}
		}
		else if (pColor_Fill.a != 0)
		{
			strFillTexture = JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_TransparentBorder_UpperLeft;
		}
	}
	#endregion // Private Methods
}
} // end namespace
