// Stands in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dClippedSprite, tk2dSpriteFromTexture): each keeps its collection, sprite id, colour, scale and size, and draws nothing.
using UnityEngine;

/// <summary>
/// A sprite of a collection. Its bounds are the sprite definition's, scaled.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		LowerLeft, LowerCenter, LowerRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		UpperLeft, UpperCenter, UpperRight
	}

	[SerializeField] private tk2dSpriteCollectionData m_pCollection;
	[SerializeField] private int m_iSpriteId;
	[SerializeField] private Color m_color = Color.white;
	[SerializeField] private Vector3 m_vScale = Vector3.one;

	public tk2dSpriteCollectionData Collection
	{
		get { return m_pCollection; }
		set { m_pCollection = value; Build(); }
	}

	public int spriteId
	{
		get { return m_iSpriteId; }
		set { m_iSpriteId = value; Build(); }
	}

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public Vector3 scale
	{
		get { return m_vScale; }
		set { m_vScale = value; Build(); }
	}

	/// <summary>
	/// Mirrored about the y axis: the x scale is negative.
	/// </summary>
	public bool FlipX
	{
		get { return m_vScale.x < 0f; }
		set { if (value != FlipX) scale = new Vector3(-m_vScale.x, m_vScale.y, m_vScale.z); }
	}

	public bool FlipY
	{
		get { return m_vScale.y < 0f; }
		set { if (value != FlipY) scale = new Vector3(m_vScale.x, -m_vScale.y, m_vScale.z); }
	}

	/// <summary>
	/// Null while the id is not one of the collection's sprites.
	/// </summary>
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (m_pCollection == null || m_iSpriteId < 0 || m_iSpriteId >= m_pCollection.spriteDefinitions.Length)
				return null;
			return m_pCollection.spriteDefinitions[m_iSpriteId];
		}
	}

	public void SetSprite(int iSpriteId)
	{
		spriteId = iSpriteId;
	}

	/// <summary>
	/// False, with the sprite unchanged, when the collection has no sprite of that name.
	/// </summary>
	public bool SetSprite(string strSpriteName)
	{
		if (m_pCollection == null)
		{
			Debug.LogError("No sprite collection to find sprite \"" + strSpriteName + "\" in");
			return false;
		}
		int iSpriteId = m_pCollection.GetSpriteIdByName(strSpriteName);
		if (iSpriteId < 0)
			return false;
		spriteId = iSpriteId;
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData pCollection, int iSpriteId)
	{
		m_pCollection = pCollection;
		spriteId = iSpriteId;
	}

	/// <summary>
	/// The sprite's material goes to its renderer; there is no mesh to build.
	/// </summary>
	public virtual void Build()
	{
		tk2dSpriteDefinition pDef = CurrentSprite;
		MeshRenderer pRenderer = GetComponent<MeshRenderer>();
		if (pDef != null && pRenderer != null && pDef.material != null)
			pRenderer.sharedMaterial = pDef.material;
	}

	public void ForceBuild()
	{
		Build();
	}

	public virtual Bounds GetBounds()
	{
		tk2dSpriteDefinition pDef = CurrentSprite;
		return pDef == null ? new Bounds(Vector3.zero, Vector3.zero) : Scaled(pDef.GetBounds());
	}

	public virtual Bounds GetUntrimmedBounds()
	{
		tk2dSpriteDefinition pDef = CurrentSprite;
		return pDef == null ? new Bounds(Vector3.zero, Vector3.zero) : Scaled(pDef.GetUntrimmedBounds());
	}

	protected Bounds Scaled(Bounds pBounds)
	{
		Vector3 vCenter = Vector3.Scale(pBounds.center, m_vScale);
		Vector3 vSize = Vector3.Scale(pBounds.size, m_vScale);
		return new Bounds(vCenter, new Vector3(Mathf.Abs(vSize.x), Mathf.Abs(vSize.y), Mathf.Abs(vSize.z)));
	}

	/// <summary>
	/// The animator on the same game object, or null.
	/// </summary>
	public tk2dSpriteAnimator GetAnimator()
	{
		return GetComponent<tk2dSpriteAnimator>();
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>
/// A nine-grid sprite stretched to its dimensions (in pixels) about its own anchor; the borders
/// are the unstretched margins.
/// </summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] private Vector2 m_vDimensions;
	[SerializeField] private Anchor m_eAnchor = Anchor.LowerLeft;

	public Vector2 dimensions
	{
		get { return m_vDimensions; }
		set { m_vDimensions = value; Build(); }
	}

	public Anchor anchor
	{
		get { return m_eAnchor; }
		set { m_eAnchor = value; Build(); }
	}

	public void SetBorders(float fLeft, float fBottom, float fRight, float fTop)
	{
		Build();
	}

	/// <summary>
	/// Until dimensions are set, the sprite takes its definition's size in pixels.
	/// </summary>
	public override void Build()
	{
		tk2dSpriteDefinition pDef = CurrentSprite;
		if (pDef != null && m_vDimensions == Vector2.zero)
			m_vDimensions = new Vector2(pDef.untrimmedBoundsData[1].x / pDef.texelSize.x, pDef.untrimmedBoundsData[1].y / pDef.texelSize.y);
		base.Build();
	}

	public override Bounds GetBounds()
	{
		tk2dSpriteDefinition pDef = CurrentSprite;
		Vector2 vTexel = pDef != null ? pDef.texelSize : Vector2.one;
		Vector2 vSize = new Vector2(m_vDimensions.x * vTexel.x, m_vDimensions.y * vTexel.y);
		Vector2 vAnchor = tk2dSpriteCollectionData.AnchorToFraction(m_eAnchor);
		Vector3 vCenter = new Vector3((0.5f - vAnchor.x) * vSize.x, (vAnchor.y - 0.5f) * vSize.y, 0f);
		return Scaled(new Bounds(vCenter, new Vector3(vSize.x, vSize.y, 0f)));
	}

	public override Bounds GetUntrimmedBounds()
	{
		return GetBounds();
	}
}

public class tk2dClippedSprite : tk2dBaseSprite
{
}

/// <summary>
/// Makes a one-sprite collection from a texture, anchored as asked, and shows it through the
/// sprite on the same game object.
/// </summary>
public class tk2dSpriteFromTexture : MonoBehaviour
{
	public Texture texture;
	public tk2dSpriteCollectionSize spriteCollectionSize = new tk2dSpriteCollectionSize();
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;

	private tk2dSpriteCollectionData m_pCollection;

	public tk2dBaseSprite GetSprite()
	{
		tk2dBaseSprite pSprite = GetComponent<tk2dBaseSprite>();
		if (pSprite == null)
			pSprite = gameObject.AddComponent<tk2dSprite>();
		return pSprite;
	}

	public void Create(tk2dSpriteCollectionSize pSize, Texture pTexture, tk2dBaseSprite.Anchor eAnchor)
	{
		spriteCollectionSize = pSize;
		texture = pTexture;
		anchor = eAnchor;
		ForceBuild();
	}

	public void ForceBuild()
	{
		if (m_pCollection != null)
			Destroy(m_pCollection.gameObject);
		m_pCollection = null;
		if (texture == null)
			return;

		m_pCollection = new GameObject("SpriteFromTexture " + texture.name).AddComponent<tk2dSpriteCollectionData>();
		Material pMaterial = new Material(Shader.Find("tk2d/BlendVertexColor"));
		pMaterial.mainTexture = texture;
		tk2dSpriteDefinition pDef = tk2dSpriteDefinition.Create(texture.name, texture.width, texture.height, 0f, 0f, texture.width, texture.height,
			tk2dSpriteCollectionData.AnchorToFraction(anchor), spriteCollectionSize.pixelsPerMeter);
		pDef.material = pMaterial;
		m_pCollection.spriteDefinitions = new tk2dSpriteDefinition[] { pDef };
		m_pCollection.material = pMaterial;
		m_pCollection.materials = new Material[] { pMaterial };
		m_pCollection.textures = new Texture[] { texture };
		GetSprite().SetSprite(m_pCollection, 0);
	}

	void OnDestroy()
	{
		if (m_pCollection != null)
			Destroy(m_pCollection.gameObject);
	}
}
