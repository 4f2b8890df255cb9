// Stands in for 2D Toolkit's static sprite batcher (tk2dStaticSpriteBatcher, tk2dBatchedSprite): builds one mesh of a quad per batched sprite, with their colours; nothing draws it.
using System;
using UnityEngine;

/// <summary>
/// One sprite of a batch, placed relative to the batcher.
/// </summary>
public class tk2dBatchedSprite
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public Vector3 position = Vector3.zero;
	public Quaternion rotation = Quaternion.identity;
	public Vector3 localScale = Vector3.one;
	public Color color = Color.white;
}

public class tk2dStaticSpriteBatcher : MonoBehaviour
{
	[Flags]
	public enum Flags
	{
		GenerateCollider = 1
	}

	public tk2dBatchedSprite[] batchedSprites = new tk2dBatchedSprite[0];
	public Mesh mesh;

	private Flags m_eFlags = Flags.GenerateCollider;
	private Vector3[] m_ary_vCorners = new Vector3[0];	//	Each sprite's four corners, relative to the batcher.

	public void SetFlag(Flags eFlag, bool bSet)
	{
		m_eFlags = bSet ? (m_eFlags | eFlag) : (m_eFlags & ~eFlag);
	}

	/// <summary>
	/// Places each sprite's trimmed box by its scale, rotation and position.
	/// </summary>
	public void UpdateMatrices()
	{
		m_ary_vCorners = new Vector3[batchedSprites.Length * 4];
		for (int i = 0; i < batchedSprites.Length; ++i)
		{
			tk2dBatchedSprite pSprite = batchedSprites[i];
			Bounds pBounds = pSprite.spriteCollection.spriteDefinitions[pSprite.spriteId].GetBounds();
			Vector3 vMin = pBounds.min, vMax = pBounds.max;
			Vector3[] ary_vLocal = new Vector3[]
			{
				new Vector3(vMin.x, vMin.y, 0f), new Vector3(vMax.x, vMin.y, 0f),
				new Vector3(vMin.x, vMax.y, 0f), new Vector3(vMax.x, vMax.y, 0f)
			};
			for (int j = 0; j < 4; ++j)
				m_ary_vCorners[i * 4 + j] = pSprite.position + pSprite.rotation * Vector3.Scale(ary_vLocal[j], pSprite.localScale);
		}
	}

	/// <summary>
	/// The batch's mesh: two triangles and one colour per sprite corner. With GenerateCollider a
	/// box collider is fitted around it.
	/// </summary>
	public void Build()
	{
		if (m_ary_vCorners.Length != batchedSprites.Length * 4)
			UpdateMatrices();
		Color[] ary_colors = new Color[m_ary_vCorners.Length];
		int[] ary_iTriangles = new int[batchedSprites.Length * 6];
		for (int i = 0; i < batchedSprites.Length; ++i)
		{
			for (int j = 0; j < 4; ++j)
				ary_colors[i * 4 + j] = batchedSprites[i].color;
			int[] ary_iQuad = new int[] { 0, 2, 1, 2, 3, 1 };
			for (int j = 0; j < 6; ++j)
				ary_iTriangles[i * 6 + j] = i * 4 + ary_iQuad[j];
		}
		if (mesh == null)
			mesh = new Mesh();
		mesh.vertices = m_ary_vCorners;
		mesh.colors = ary_colors;
		mesh.triangles = ary_iTriangles;

		MeshFilter pFilter = GetComponent<MeshFilter>();
		if (pFilter != null)
			pFilter.sharedMesh = mesh;
		if ((m_eFlags & Flags.GenerateCollider) != 0)
		{
			BoxCollider pCollider = GetComponent<BoxCollider>();
			if (pCollider == null)
				pCollider = gameObject.AddComponent<BoxCollider>();
			Vector3 vMin = m_ary_vCorners.Length > 0 ? m_ary_vCorners[0] : Vector3.zero, vMax = vMin;
			foreach (Vector3 vCorner in m_ary_vCorners)
			{
				vMin = Vector3.Min(vMin, vCorner);
				vMax = Vector3.Max(vMax, vCorner);
			}
			pCollider.center = (vMin + vMax) * 0.5f;
			pCollider.size = vMax - vMin;
		}
	}
}
