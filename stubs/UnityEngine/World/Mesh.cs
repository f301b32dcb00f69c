// Stand-in for Unity's UnityEngine.Mesh, CombineInstance and MeshFilter (CoreModule): vertex and triangle data only; CombineMeshes joins them moved by the matrices.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private int[] m_Triangles = new int[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        // Replaces this mesh by the instances' meshes, vertices moved by each transform; null meshes are skipped.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            foreach (CombineInstance part in combine)
            {
                if (part.mesh == null)
                {
                    continue;
                }
                int offset = vertices.Count;
                foreach (Vector3 v in part.mesh.m_Vertices)
                {
                    vertices.Add(useMatrices ? part.transform.MultiplyPoint(v) : v);
                }
                foreach (int index in part.mesh.m_Triangles)
                {
                    triangles.Add(index + offset);
                }
            }
            m_Vertices = vertices.ToArray();
            m_Triangles = triangles.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }
}
