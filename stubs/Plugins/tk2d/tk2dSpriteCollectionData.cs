// Stands in for 2D Toolkit's sprite collections (tk2dSpriteCollectionData, tk2dSpriteDefinition, tk2dSpriteCollectionSize, tk2dSystem): sprite names, ids and sizes, built from TexturePacker data; no meshes or UVs.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The pixels per world unit of a collection.
/// </summary>
public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter = 100f;

	public static tk2dSpriteCollectionSize PixelsPerMeter(float fPixelsPerMeter)
	{
		tk2dSpriteCollectionSize pSize = new tk2dSpriteCollectionSize();
		pSize.pixelsPerMeter = fPixelsPerMeter;
		return pSize;
	}
}

/// <summary>
/// One sprite of a collection: its name, material and its trimmed and untrimmed boxes in the
/// sprite's local space (y up, origin at the sprite's anchor). Each box is stored as
/// { center, size }.
/// </summary>
public class tk2dSpriteDefinition
{
	public string name;
	public Material material;
	public Vector3[] boundsData = new Vector3[] { Vector3.zero, Vector3.zero };
	public Vector3[] untrimmedBoundsData = new Vector3[] { Vector3.zero, Vector3.zero };
	public Vector2 texelSize = Vector2.one;	//	World units per pixel.

	public Bounds GetBounds()
	{
		return new Bounds(boundsData[0], boundsData[1]);
	}

	public Bounds GetUntrimmedBounds()
	{
		return new Bounds(untrimmedBoundsData[0], untrimmedBoundsData[1]);
	}

	/// <summary>
	/// A sprite of untrimmed size (fWidth, fHeight) whose trimmed part is the rect at
	/// (fTrimX, fTrimY, fTrimWidth, fTrimHeight) measured from the source's top left, all in
	/// pixels, anchored at vAnchor (0..1 across, 0..1 downward).
	/// </summary>
	internal static tk2dSpriteDefinition Create(string strName, float fWidth, float fHeight, float fTrimX, float fTrimY, float fTrimWidth, float fTrimHeight,
		Vector2 vAnchor, float fPixelsPerMeter)
	{
		float fScale = 1f / fPixelsPerMeter;
		tk2dSpriteDefinition pDef = new tk2dSpriteDefinition();
		pDef.name = strName;
		pDef.texelSize = new Vector2(fScale, fScale);
		float fLeft = -vAnchor.x * fWidth, fTop = vAnchor.y * fHeight;
		pDef.untrimmedBoundsData[0] = new Vector3((fLeft + fWidth * 0.5f) * fScale, (fTop - fHeight * 0.5f) * fScale, 0f);
		pDef.untrimmedBoundsData[1] = new Vector3(fWidth * fScale, fHeight * fScale, 0f);
		pDef.boundsData[0] = new Vector3((fLeft + fTrimX + fTrimWidth * 0.5f) * fScale, (fTop - fTrimY - fTrimHeight * 0.5f) * fScale, 0f);
		pDef.boundsData[1] = new Vector3(fTrimWidth * fScale, fTrimHeight * fScale, 0f);
		return pDef;
	}
}

/// <summary>
/// A set of sprite definitions sharing a texture; sprite ids are indices into spriteDefinitions.
/// </summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Material material;
	public Material[] materials = new Material[0];
	public Texture[] textures = new Texture[0];

	private Dictionary<string, int> m_dct_strName_to_iId;

	/// <summary>
	/// -1, with an error, when no sprite has that name.
	/// </summary>
	public int GetSpriteIdByName(string strName)
	{
		if (m_dct_strName_to_iId == null)
		{
			m_dct_strName_to_iId = new Dictionary<string, int>();
			for (int i = 0; i < spriteDefinitions.Length; ++i)
			{
				if (spriteDefinitions[i] != null && spriteDefinitions[i].name != null && !m_dct_strName_to_iId.ContainsKey(spriteDefinitions[i].name))
					m_dct_strName_to_iId.Add(spriteDefinitions[i].name, i);
			}
		}
		int iId;
		if (strName != null && m_dct_strName_to_iId.TryGetValue(strName, out iId))
			return iId;
		Debug.LogError("Sprite \"" + strName + "\" not found in collection \"" + name + "\"");
		return -1;
	}

	/// <summary>
	/// Lets go of the textures; the definitions stay.
	/// </summary>
	public void UnloadTextures()
	{
		foreach (Texture pTexture in textures)
		{
			if (pTexture != null)
				Resources.UnloadAsset(pTexture);
		}
		textures = new Texture[0];
		if (material != null)
			material.mainTexture = null;
	}

	/// <summary>
	/// A new collection, on a game object of its own, from TexturePacker's 2D Toolkit export:
	/// lines "key:value", sprites separated by "~"; per sprite "n:name", "r:x,y,w,h" (its rect in
	/// the texture), "o:x,y" (the trimmed rect's offset in the source, from its top left),
	/// "s:w,h" (the untrimmed source size) and "R" when it is stored rotated. Each entry of
	/// lst_strAnchors is { name suffix, anchor name }: a sprite whose name ends with the suffix
	/// takes that anchor; the others are anchored at their middle centre.
	/// </summary>
	public static tk2dSpriteCollectionData CreateFromTexturePacker(tk2dSpriteCollectionSize pSize, string strTexturePackerData, Texture pTexture, List<string[]> lst_strAnchors)
	{
		List<tk2dSpriteDefinition> lst_pDefs = new List<tk2dSpriteDefinition>();
		string strName = null;
		float[] ary_fRect = null, ary_fOffset = null, ary_fSource = null;
		bool bRotated = false;
		Material pMaterial = new Material(Shader.Find("tk2d/BlendVertexColor"));
		pMaterial.mainTexture = pTexture;

		Action finishSprite = () =>
		{
			if (strName != null && ary_fRect != null)
			{
				float fTrimWidth = bRotated ? ary_fRect[3] : ary_fRect[2];
				float fTrimHeight = bRotated ? ary_fRect[2] : ary_fRect[3];
				float fSourceWidth = ary_fSource != null ? ary_fSource[0] : fTrimWidth;
				float fSourceHeight = ary_fSource != null ? ary_fSource[1] : fTrimHeight;
				float fOffsetX = ary_fOffset != null ? ary_fOffset[0] : 0f;
				float fOffsetY = ary_fOffset != null ? ary_fOffset[1] : 0f;
				tk2dSpriteDefinition pDef = tk2dSpriteDefinition.Create(strName, fSourceWidth, fSourceHeight, fOffsetX, fOffsetY, fTrimWidth, fTrimHeight,
					AnchorFor(strName, lst_strAnchors), pSize.pixelsPerMeter);
				pDef.material = pMaterial;
				lst_pDefs.Add(pDef);
			}
			strName = null;
			ary_fRect = ary_fOffset = ary_fSource = null;
			bRotated = false;
		};

		foreach (string strRawLine in strTexturePackerData.Split('\n'))
		{
			string strLine = strRawLine.Trim();
			if (strLine == "~")
			{
				finishSprite();
				continue;
			}
			if (strLine == "R")
			{
				bRotated = true;
				continue;
			}
			int iColon = strLine.IndexOf(':');
			if (iColon < 0)
				continue;
			string strKey = strLine.Substring(0, iColon), strValue = strLine.Substring(iColon + 1);
			switch (strKey)
			{
				case "n": finishSprite(); strName = strValue; break;
				case "r": ary_fRect = ParseNumbers(strValue); break;
				case "o": ary_fOffset = ParseNumbers(strValue); break;
				case "s": ary_fSource = ParseNumbers(strValue); break;
			}
		}
		finishSprite();

		GameObject pGameObject = new GameObject("SpriteCollection");
		tk2dSpriteCollectionData pData = pGameObject.AddComponent<tk2dSpriteCollectionData>();
		pData.spriteDefinitions = lst_pDefs.ToArray();
		pData.material = pMaterial;
		pData.materials = new Material[] { pMaterial };
		pData.textures = new Texture[] { pTexture };
		return pData;
	}

	private static float[] ParseNumbers(string strValue)
	{
		string[] ary_strParts = strValue.Split(',');
		float[] ary_fNumbers = new float[ary_strParts.Length];
		for (int i = 0; i < ary_strParts.Length; ++i)
			ary_fNumbers[i] = float.Parse(ary_strParts[i].Trim(), CultureInfo.InvariantCulture);
		return ary_fNumbers;
	}

	/// <summary>
	/// The anchor as 0..1 across and 0..1 downward.
	/// </summary>
	internal static Vector2 AnchorToFraction(tk2dBaseSprite.Anchor eAnchor)
	{
		int iAnchor = (int)eAnchor;
		return new Vector2((iAnchor % 3) * 0.5f, 1f - (iAnchor / 3) * 0.5f);
	}

	private static Vector2 AnchorFor(string strSpriteName, List<string[]> lst_strAnchors)
	{
		if (lst_strAnchors != null)
		{
			foreach (string[] ary_strAnchor in lst_strAnchors)
			{
				if (ary_strAnchor.Length >= 2 && strSpriteName.EndsWith(ary_strAnchor[0], StringComparison.Ordinal))
					return AnchorToFraction((tk2dBaseSprite.Anchor)Enum.Parse(typeof(tk2dBaseSprite.Anchor), ary_strAnchor[1]));
			}
		}
		return AnchorToFraction(tk2dBaseSprite.Anchor.MiddleCenter);
	}
}

public static class tk2dSystem
{
	/// <summary>
	/// A ready-made collection (or other asset) from Resources under "tk2d/": the asset itself,
	/// or the component of that type on a loaded game object. Null when there is none.
	/// </summary>
	public static T LoadResourceByName<T>(string strName) where T : UnityEngine.Object
	{
		UnityEngine.Object pAsset = Resources.Load("tk2d/" + strName);
		if (pAsset is T)
			return (T)pAsset;
		GameObject pGameObject = pAsset as GameObject;
		if (pGameObject != null)
			return pGameObject.GetComponent(typeof(T)) as T;
		return null;
	}
}
