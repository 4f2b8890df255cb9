using UnityEngine;

namespace RALREVAN.TK2D
{
/// <summary>
/// Same wrapper shape as RALREVANSprite but around a sprite built from a texture; calls after
/// Destroy do nothing.
/// </summary>
public class RALREVANSpriteFromTexture : RALREVANBaseSprite
{
	//! Private //
	private tk2dSpriteFromTexture m_pSprite = null;

	#region Constructors
	//! Constructors
	public RALREVANSpriteFromTexture(tk2dSpriteFromTexture pSprite)
	{
		m_pSprite = pSprite;
	}
	#endregion // Constructors

	#region Public Methods
	//! Public Methods
	public override void Destroy()
	{
		base.Destroy();
		MTLTK2D.SafeDestroy(ref m_pSprite);
	}

	public override bool WasDestroyed()
	{
		return (m_pSprite == null);
	}

	/// <summary>
	/// Flipping has no effect here, and the base flip state is not updated either.
	/// </summary>
	public override void SetFlip(bool bFlipped)
	{
		
	}

	public override bool SetShow(bool bShow, bool bForce = false)
	{
		if (WasDestroyed())
		{
			return (false);
		}

		if (base.SetShow(bShow, bForce))
		{
			m_pSprite.SetShow(bShow);
			return (true);
		}

		return (false);
	}

	public override void SetScaleXY(Vector2 vScale)
	{
		if (WasDestroyed())
		{
			return;
		}

		m_pSprite.SetScaleXY(vScale);
	}

	public override Vector2 GetScaleXY()
	{
		if (WasDestroyed())
		{
			return Vector2.one;
		}

		return (m_pSprite.GetScaleXY());
	}

	public override void SetColor(Color color)
	{
		if (WasDestroyed())
		{
			return;
		}

		// The sprite colour is set before the base records it, matching the order in
		// RALREVANSprite.
		m_pSprite.SetColor(color);
		base.SetColor(color);
	}

	public override void SetAlpha(float fAlpha)
	{
		if (WasDestroyed())
		{
			return;
		}

		m_pSprite.SetAlpha(fAlpha);
		base.SetAlpha(fAlpha);
	}

	public override Transform GetTransform()
	{
		if (WasDestroyed())
		{
			return null;
		}

		return m_pSprite.transform;
	}

	public override Vector2 GetSize()
	{
		if (WasDestroyed())
		{
			return Vector2.zero;
		}

		return (m_pSprite.GetSize());
	}

	public override float GetWidth()
	{
		if (WasDestroyed())
		{
			return (0);
		}

		return (m_pSprite.GetWidth());
	}

	public override float GetHeight()
	{
		if (WasDestroyed())
		{
			return (0);
		}

		return (m_pSprite.GetHeight());
	}
	#endregion // Public Methods
}
} // end namespace
