/*
 * Collects sprites as tk2d batched-sprite entries and bakes them into one static mesh under a
 * container object. It can also write that container's mesh hierarchy out as Wavefront OBJ text.
 * Sprites are queued by AddSprite, or made by CreateSprite and queued later, and reach the mesh
 * only when Build copies the list into the tk2dStaticSpriteBatcher; SetColor then recolors the
 * resulting mesh. The OBJ path runs BeginExport, then ProcessTransform depth-first, then
 * MeshToString for each mesh, with a vertex counter shared across meshes so face indices stay
 * global to the file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.TK2D
{
	public class SpriteBatcher : IDestroyable
	{
		/// <summary>
		/// The depth becomes the z of every sprite this batcher places. Collider generation is
		/// switched off here and again in Build, so the baked mesh gets no collider.
		/// </summary>
		public SpriteBatcher(float fDepth, GameObject pParent, bool bAssumeSameAtlasForAll)
		{
			m_fDepth = fDepth;
            m_bAssumeSameAtlasForAll = bAssumeSameAtlasForAll;

            m_pContainer = MTLTK2D.Get.CreateEmptyGameObject("StaticSpriteBatcher", pParent);
			m_pContainer.layer = MTLTK2D.Get.CurrentRenderLayer;
			m_pBatcher = m_pContainer.AddComponent<tk2dStaticSpriteBatcher>();
			m_pBatcher.SetFlag(tk2dStaticSpriteBatcher.Flags.GenerateCollider, false);
            m_nStartIndices = 0;
		}

		public GameObject gameObject
		{
			get
			{
				return m_pContainer;
			}
		}

        public void AddSprite(string strAtlasName, string strTextureName, Vector2 vPosition, float fRotation)
		{
            if (strAtlasName == null || strAtlasName == string.Empty)
                strAtlasName = MTLTK2D.Get.GetAtlasNameFromTextureName(strTextureName, true);

			var pSprite = new tk2dBatchedSprite();

			// When all sprites share one atlas, only the first call looks it up. Otherwise every
			// call looks it up and overwrites the cache, so the sprite id below is resolved
			// against the same collection the sprite was given.
			if (m_bAssumeSameAtlasForAll && m_pCachedSpriteCollectionData != null)
				pSprite.spriteCollection = m_pCachedSpriteCollectionData;
            else
                pSprite.spriteCollection = m_pCachedSpriteCollectionData = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);

			pSprite.spriteId = m_pCachedSpriteCollectionData.GetSpriteIdByName(strTextureName);
            // The input y is negated: (10, 20) becomes (10, -20, depth).
            pSprite.position = new Vector3(vPosition.x, -vPosition.y, m_fDepth);
			// Rotation is mirrored too, so an input of 90 turns the sprite by -90 degrees about z.
			pSprite.rotation.eulerAngles = new Vector3(0.0f, 0.0f, -fRotation);
			
			m_lst_pBatchedSprites.Add(pSprite);
		}

		public void AddSprite(tk2dBatchedSprite _sprite)
		{
			m_lst_pBatchedSprites.Add(_sprite);
		}
		
		/// <summary>
		/// Replaces the batcher's whole sprite array with the list, so every entry queued since
		/// construction is baked, because the list is never cleared. UpdateMatrices runs on the
		/// freshly assigned entries before Build bakes them.
		/// </summary>
		public void Build()
		{
			m_pBatcher.batchedSprites = m_lst_pBatchedSprites.ToArray();
			m_pBatcher.SetFlag(tk2dStaticSpriteBatcher.Flags.GenerateCollider, false);
			m_pBatcher.UpdateMatrices();
			m_pBatcher.Build();
		}
		
		public void Destroy()
		{
			UnityEngine.Object.DestroyObject(m_pContainer.gameObject);
		}
		
		/// <summary>
		/// Writes one color into every vertex of the batcher's mesh. Mesh.colors32 hands back a
		/// copy, so the array is filled and assigned back for the change to take effect; it only
		/// affects the mesh present when called, so call it after Build.
		/// </summary>
		public void SetColor(Color color)
		{
			Color32[] colors = m_pBatcher.mesh.colors32;
			
			for(int i = 0, iCount = colors.Length; i < iCount; ++i)
				colors[i] = color;
			
			m_pBatcher.mesh.colors32 = colors;
		}

        /// <summary>
        /// Uses the same atlas resolution, coordinate flips and depth as AddSprite, but returns the
        /// entry without queuing it; pass it to AddSprite(tk2dBatchedSprite) to include it in the
        /// next Build. It still updates the atlas cache.
        /// </summary>
        public tk2dBatchedSprite CreateSprite(string strAtlasName, string strTextureName, Vector2 vPosition, float fRotation)
		{
            if (strAtlasName == null || strAtlasName == string.Empty)
                strAtlasName = MTLTK2D.Get.GetAtlasNameFromTextureName(strTextureName, true);

            var pSprite = new tk2dBatchedSprite();

            if (m_bAssumeSameAtlasForAll && m_pCachedSpriteCollectionData != null)
                pSprite.spriteCollection = m_pCachedSpriteCollectionData;
            else
                pSprite.spriteCollection = m_pCachedSpriteCollectionData = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);

            pSprite.spriteId = m_pCachedSpriteCollectionData.GetSpriteIdByName(strTextureName);
            pSprite.position = new Vector3(vPosition.x, -vPosition.y, m_fDepth);
            pSprite.rotation.eulerAngles = new Vector3(0.0f, 0.0f, -fRotation);

            return pSprite;
		}

        public string CreateObjPrefab(string prefabName, string filePath)
        {
            return string.Empty;
        }

        /// <summary>
        /// Writes a comment header with the prefab name and the current date and time, then one
        /// group line named after the container, then every mesh found under the container.
        /// </summary>
        void BeginExport(string prefabName, StreamWriter streamWriter)
        {
            streamWriter.Write("#" + prefabName + ".obj" + "\n#" +
                    System.DateTime.Now.ToLongDateString() + "\n#" + System.DateTime.Now.ToLongTimeString() +
                    "\n#" + "------------------" + "\n\n");

            Transform transform = gameObject.transform;

                streamWriter.Write("g " + transform.name + "\n");
                ProcessTransform(transform, streamWriter);
        }

        /// <summary>
        /// Each transform gets a comment header and, if it has a MeshFilter, its mesh; then its
        /// children are visited in order.
        /// </summary>
        void ProcessTransform(Transform transform, StreamWriter streamWriter)
        {
            streamWriter.Write("#" + transform.name + "\n#" + "---------------" + "\n");

            // If this transform has a mesh filter
            MeshFilter meshFilter = transform.GetComponent<MeshFilter>();
            if (meshFilter)
            {
                // Create Mesh String
                MeshToString(meshFilter, transform, streamWriter);
            }

            // Begin Process all Children
            for (int i = 0; i < transform.childCount; i++)
                ProcessTransform(transform.GetChild(i), streamWriter);
        }

        void MeshToString(MeshFilter meshFilter, Transform transform, StreamWriter streamWriter)
        {
            int nStartVertexIndex = 0;

            Mesh mesh = meshFilter.sharedMesh;

            // A filter with no mesh writes only a marker and leaves the shared vertex offset
            // unchanged.
            if (!mesh)
            {
                streamWriter.Write("####Error####");
                return;
            }

            mesh.Optimize();

            var materials = meshFilter.GetComponent<Renderer>().sharedMaterials;

            materials[0].shader = Shader.Find("tk2d/BlendVertexColor");

            foreach (Vector3 vertex in mesh.vertices)
            {
                // Vertices are written in world space, so each mesh keeps its placement in the
                // hierarchy; the counter records how many vertices this mesh adds.
                Vector3 v = transform.TransformPoint(vertex);
                nStartVertexIndex++;
                streamWriter.Write(string.Format("v {0} {1} {2}\n", v.x, v.y, v.z));
            }
            streamWriter.Write("\n");

            foreach (Vector2 uv in mesh.uv)
            {
                Vector3 v3 = uv;
                streamWriter.Write(string.Format("vt {0} {1}\n", v3.x, v3.y));
            }

            for (int material = 0; material < mesh.subMeshCount; material++)
            {
                streamWriter.Write("\n");
                streamWriter.Write("usemtl " + materials[material].name + "\n");
                streamWriter.Write("usemap " + materials[material].name + "\n");

                //get triangles
                int [] triangles = mesh.GetTriangles(material);
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    // OBJ indices are 1-based and count across the whole file, so each index gets
                    // 1 plus the vertices of earlier meshes. With 4 vertices written before, local
                    // triangle (0,1,2) becomes f 5/5/5 6/6/6 7/7/7. The same number fills the
                    // position, texture and normal slots.
                    streamWriter.Write(string.Format("f {0}/{0}/{0} {1}/{1}/{1} {2}/{2}/{2}\n",
                        triangles[i] + 1 + m_nStartIndices, 
                        triangles[i + 1] + 1 + m_nStartIndices,
						triangles[i + 2] + 1 + m_nStartIndices));
                }
            }

            // Advances the offset so the next mesh's faces point past this mesh's vertices.
            m_nStartIndices += nStartVertexIndex;
        }

        float m_fDepth;
        GameObject m_pContainer;
        tk2dStaticSpriteBatcher m_pBatcher;
        List<tk2dBatchedSprite> m_lst_pBatchedSprites = new List<tk2dBatchedSprite>();
        bool m_bAssumeSameAtlasForAll;
        /// <summary>
        /// Holds the last atlas looked up, shared by AddSprite and CreateSprite.
        /// </summary>
        tk2dSpriteCollectionData m_pCachedSpriteCollectionData;
        /// <summary>
        /// Running vertex count for OBJ face indices. It is set to zero only in the constructor, so
        /// it keeps growing across exports.
        /// </summary>
        int m_nStartIndices;
	}
}
