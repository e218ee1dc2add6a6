// Stand-in for the engine's UnityEngine.Mesh and MeshFilter: vertices, indices and bounds kept; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Vector3[] m_Normals = new Vector3[0];
        int[][] m_Indices = { new int[0] };
        MeshTopology[] m_Topology = { MeshTopology.Triangles };

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public int vertexCount { get { return m_Vertices.Length; } }

        public int[] triangles { get { return GetIndices(0); } set { SetIndices(value, MeshTopology.Triangles, 0); } }

        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }

        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])value.Clone(); } }

        public int subMeshCount
        {
            get { return m_Indices.Length; }
            set
            {
                System.Array.Resize(ref m_Indices, value);
                System.Array.Resize(ref m_Topology, value);
                for (int i = 0; i < value; i++) m_Indices[i] = m_Indices[i] ?? new int[0];
            }
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_UV = new Vector2[0];
            m_Normals = new Vector3[0];
            m_Indices = new[] { new int[0] };
            m_Topology = new[] { MeshTopology.Triangles };
            bounds = default;
        }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }

        public void SetVertices(Vector3[] inVertices) { vertices = inVertices; }

        // Only the first channel is kept.
        public void SetUVs(int channel, Vector2[] uvs) { if (channel == 0) m_UV = (Vector2[])uvs.Clone(); }

        public void SetTriangles(List<int> triangles, int submesh) { SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh); }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            // A submesh index past the end here grows the submesh count, and the indices are not
            // checked against the vertex count; Unity reports an error for an out-of-range submesh
            // instead.
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            m_Indices[submesh] = (int[])indices.Clone();
            m_Topology[submesh] = topology;
        }

        public int[] GetIndices(int submesh) { return (int[])m_Indices[submesh].Clone(); }

        public MeshTopology GetTopology(int submesh) { return m_Topology[submesh]; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                min = PhysicsMath.Min(min, v);
                max = PhysicsMath.Max(max, v);
            }
            bounds = PhysicsMath.FromMinMax(min, max);
        }

        /// <summary>
        /// The body is empty, so the normals stay as they were; Unity works them out from the
        /// triangles and vertices.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Instanced;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }

        // The first read gives this filter its own copy of the shared mesh, as the engine does.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Instanced = true; }
                if (!m_Instanced)
                {
                    m_Mesh = Instantiate(m_Mesh);
                    m_Instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }
}
