/*
 * Wraps a tk2dSprite as an RALREVANVisual2D, built either around an existing sprite or from a JSON
 * config. The config gives an asset name, an optional position and an optional size. WasDestroyed
 * is a null check on the wrapped sprite, and each override tests it first, returning a neutral
 * value after destruction. Show, colour and alpha changes go to both the sprite and the base
 * class.
 */
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
public class RALREVANSprite : RALREVANBaseSprite
{
	//! Public Classes //
	public new class JSON_SpriteConfig : JSON_BaseSimple
	{
		public string Asset;
		public ScreenVector2 Pos;
		public ScreenVector2 Size;

		#region Constructors
		//! Constructors
		public JSON_SpriteConfig() { }

		public JSON_SpriteConfig(bool callBasePost)
		: base(callBasePost) { }
		#endregion // Constructors

		public override void Deserialize(SimpleJSON.JSONNode pNode)
		{
			Asset = pNode.GetString("Asset");
			// Missing Pos or Size nodes leave null, which the config constructor treats as not
			// set.
			Pos = pNode.GetObject_Optional<ScreenVector2>("Pos", null);
			Size = pNode.GetObject_Optional<ScreenVector2>("Size", null);
		}
	}

	//! Private //
	private tk2dSprite m_pSprite = null;

	#region Constructors
	//! Constructors
	public RALREVANSprite(tk2dSprite pSprite)
	{
		m_pSprite = pSprite;
	}

	public RALREVANSprite(JSON_SpriteConfig jConfig, float fDepth, Transform pParentTransform, string strAsset = null)
	{
		// The config's asset takes precedence; strAsset is used only when the config has none.
		m_pSprite = TK2DFactory.Get.CreateSprite(null, jConfig.Asset ?? strAsset, fDepth, pParentTransform);

		if (jConfig.Pos != null)
		{
			m_pSprite.SetPositionXY(jConfig.Pos.V2);
		}

		if (jConfig.Size != null)
		{
			// Size is applied as a scale, so the sprite spans that size.
			m_pSprite.SetScaleForSize(jConfig.Size.V2);
		}
	}
	#endregion // Constructors

	#region Properties
	//! Properties
	public tk2dSprite Sprite { get { return m_pSprite; } }
	#endregion // Properties

	#region Public Methods
	//! Public Methods
	public void SafeSetSprite(string strAsset)
	{
		if (WasDestroyed())
		{
			return;
		}

		m_pSprite.SafeSetSprite(strAsset);
	}

	public override void Destroy()
	{
		base.Destroy();
		MTLTK2D.SafeDestroy(ref m_pSprite);
	}

	public override bool WasDestroyed()
	{
		// Every other member treats a null sprite as destroyed.
		return (m_pSprite == null);
	}

	public override void SetFlip(bool bFlipped)
	{
		if (WasDestroyed())
		{
			return;
		}

		base.SetFlip(bFlipped);
		m_pSprite.FlipX = bFlipped;
	}

	public override bool SetShow(bool bShow, bool bForce = false)
	{
		if (WasDestroyed())
		{
			return (false);
		}

		// The sprite is shown or hidden only when the base accepts the change, and that result is
		// returned.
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
			// After destruction the scale query returns one, size queries return zero and
			// GetTransform returns null.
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

	public override bool AreAllAnimationsDonePlaying()
	{
		// Like the other members this checks for destruction before reading the sprite.
		if (WasDestroyed())
		{
			return (true);
		}

		// Done means there is no animator, or its animator is not playing, and the base class also
		// reports done. A destroyed sprite counts as done.
		return ((m_pSprite.GetAnimator() == null || m_pSprite.GetAnimator().Playing == false) && base.AreAllAnimationsDonePlaying());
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
