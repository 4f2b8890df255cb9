// Stand-in for the Unity engine: Mesh and MeshFilter, which keep vertex data and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private List<int[]> m_lst_ary_iTriangles = new List<int[]> { new int[0] };

        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];

        public Color32[] colors32
        {
            get { return System.Array.ConvertAll(colors, c => (Color32)c); }
            set { colors = System.Array.ConvertAll(value, c => (Color)c); }
        }

        public int subMeshCount
        {
            get { return m_lst_ary_iTriangles.Count; }
        }

        public int[] triangles
        {
            get { return GetTriangles(0); }
            set { SetTriangles(value, 0); }
        }

        public int[] GetTriangles(int submesh)
        {
            return (int[])m_lst_ary_iTriangles[submesh].Clone();
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            m_lst_ary_iTriangles[submesh] = (int[])triangles.Clone();
        }

        /// <summary>Reorders data for drawing; with nothing drawn it leaves the mesh as it is.</summary>
        public void Optimize()
        {
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }
}
