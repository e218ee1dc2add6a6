// Stand-in for the engine's UnityEngine.UI.VertexHelper and the mesh effects (BaseMeshEffect, Shadow, Outline): vertices and triangles kept in lists; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper : System.IDisposable
    {
        readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Vertices.Count; } }
        public int currentIndexCount { get { return m_Indices.Count; } }

        public void Clear() { m_Vertices.Clear(); m_Indices.Clear(); }

        public void AddVert(UIVertex v) { m_Vertices.Add(v); }
        /// <summary>
        /// Unity's overload also sets the normal to Vector3.back; here the normal stays zero.
        /// </summary>
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { m_Vertices.Add(new UIVertex { position = position, color = color, uv0 = uv0 }); }
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Vertices[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Vertices[i] = vertex; }
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); foreach (int i in m_Indices) stream.Add(m_Vertices[i]); }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            foreach (UIVertex v in verts) { m_Indices.Add(m_Vertices.Count); m_Vertices.Add(v); }
        }

        public void Dispose() { Clear(); }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
    }

    [RequireComponent(typeof(Graphic))]
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] bool m_UseGraphicAlpha = true;

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        /// <summary>
        /// Unity clamps each component of effectDistance to ±600; this setter stores any value.
        /// </summary>
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
        public bool useGraphicAlpha { get { return m_UseGraphicAlpha; } set { m_UseGraphicAlpha = value; } }

        /// <summary>Adds a copy of the mesh, moved by effectDistance and tinted with effectColor, under the original.</summary>
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var stream = new List<UIVertex>();
            vh.GetUIVertexStream(stream);
            var result = new List<UIVertex>();
            AddCopy(stream, result, m_EffectDistance);
            result.AddRange(stream);
            vh.Clear();
            vh.AddUIVertexTriangleStream(result);
        }

        protected void AddCopy(List<UIVertex> source, List<UIVertex> result, Vector2 offset)
        {
            foreach (UIVertex v in source)
            {
                UIVertex c = v;
                c.position = v.position + new Vector3(offset.x, offset.y, 0f);
                Color32 col = m_EffectColor;
                if (m_UseGraphicAlpha) col.a = (byte)(col.a * v.color.a / 255);
                c.color = col;
                result.Add(c);
            }
        }
    }

    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var stream = new List<UIVertex>();
            vh.GetUIVertexStream(stream);
            var result = new List<UIVertex>();
            Vector2 d = effectDistance;
            AddCopy(stream, result, d);
            AddCopy(stream, result, new Vector2(d.x, -d.y));
            AddCopy(stream, result, new Vector2(-d.x, d.y));
            AddCopy(stream, result, new Vector2(-d.x, -d.y));
            result.AddRange(stream);
            vh.Clear();
            vh.AddUIVertexTriangleStream(result);
        }
    }
}
