/*
 * Adds size-driven scaling to a 2D visual. Subclasses report their current size, and the scale
 * methods set the transform's local scale so that reported size maps to a target size.
 */
using UnityEngine;

namespace RALREVAN.TK2D
{
public abstract class RALREVANBaseSprite : RALREVANVisual2D
{
	#region Abstract Methods
	//! Abstract Methods
	public abstract Vector2 GetSize();
	public abstract float GetWidth();
	public abstract float GetHeight();
	#endregion // Abstract Methods

	#region Public Methods
	//! Public Methods
	public void SetScaleForSize(Vector2 vSize)
	{
		SetScaleForSize(vSize.x, vSize.y);
	}

	public virtual void SetScaleForSize(float fWidth, float fHeight)
	{
		Vector2 vCurrentSize = GetSize();
		
		// Scale is target size divided by current size; a reported 32 by 16 sprite asked for 64 by
		// 8 gets (2, 0.5, 1). The z scale is reset to 1.
		GetTransform().localScale = new Vector3(fWidth / vCurrentSize.x, fHeight / vCurrentSize.y, 1.0f);
	}

	//! Scaling Based on X
	public virtual void SetScaleXForWidth(float fWidth)
	{
		Vector2 vCurrentSize = GetSize();

		// Only x changes; the current y scale is kept, and SetScaleYForHeight mirrors this for y.
		GetTransform().localScale = new Vector3(fWidth / vCurrentSize.x, GetTransform().localScale.y, 1.0f);
	}
	public virtual void SetScaleYForHeight(float fHeight)
	{
		Vector2 vCurrentSize = GetSize();

		GetTransform().localScale = new Vector3(GetTransform().localScale.x, fHeight / vCurrentSize.y, 1.0f);
	}
	#endregion // Public Methods
}
} // end namespace
