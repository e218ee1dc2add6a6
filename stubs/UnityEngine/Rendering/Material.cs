// Stand-in for the engine's UnityEngine.Material and MaterialPropertyBlock: properties kept by id and read back; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    // One property value; the kind of value is the one last set.
    internal struct MaterialProperty
    {
        public int id;
        public float number;
        public Vector4 vector;
        public Texture texture;
        public Vector4[] vectors;
    }

    // A list of property values kept in a form that copies along with its owner.
    internal static class MaterialProperties
    {
        static int IndexOf(List<MaterialProperty> props, int id) { return props.FindIndex(p => p.id == id); }

        public static MaterialProperty Get(List<MaterialProperty> props, int id)
        {
            int i = IndexOf(props, id);
            return i < 0 ? new MaterialProperty { id = id } : props[i];
        }

        public static void Set(List<MaterialProperty> props, int id, Func<MaterialProperty, MaterialProperty> change)
        {
            int i = IndexOf(props, id);
            if (i < 0) props.Add(change(new MaterialProperty { id = id }));
            else props[i] = change(props[i]);
        }

        public static bool Has(List<MaterialProperty> props, int id) { return IndexOf(props, id) >= 0; }
    }

    public class Material : Object
    {
        static readonly int kColor = Shader.PropertyToID("_Color");
        static readonly int kMainTex = Shader.PropertyToID("_MainTex");
        static readonly int kMainTexST = Shader.PropertyToID("_MainTex_ST");

        List<MaterialProperty> m_Props = new List<MaterialProperty>();
        List<string> m_Keywords = new List<string>();

        Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            globalIlluminationFlags = source.globalIlluminationFlags;
            m_Props = new List<MaterialProperty>(source.m_Props);
            m_Keywords = new List<string>(source.m_Keywords);
        }

        public Shader shader { get; set; }
        /// <summary>
        /// In this stub the queue reads -1 until something sets it, whereas Unity reports the
        /// shader's own render queue when the material does not override it.
        /// </summary>
        public int renderQueue { get; set; } = -1;
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;

        public Color color { get { return GetColor(kColor); } set { SetColor(kColor, value); } }
        public Texture mainTexture { get { return GetTexture(kMainTex); } set { SetTexture(kMainTex, value); } }

        Vector4 MainTexST { get { return MaterialProperties.Has(m_Props, kMainTexST) ? GetVector(kMainTexST) : new Vector4(1f, 1f, 0f, 0f); } }

        public Vector2 mainTextureScale
        {
            get { Vector4 st = MainTexST; return new Vector2(st.x, st.y); }
            set { Vector4 st = MainTexST; SetVector(kMainTexST, new Vector4(value.x, value.y, st.z, st.w)); }
        }

        public Vector2 mainTextureOffset
        {
            get { Vector4 st = MainTexST; return new Vector2(st.z, st.w); }
            set { Vector4 st = MainTexST; SetVector(kMainTexST, new Vector4(st.x, st.y, value.x, value.y)); }
        }

        public void SetFloat(int nameID, float value) { MaterialProperties.Set(m_Props, nameID, p => { p.number = value; return p; }); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public float GetFloat(int nameID) { return MaterialProperties.Get(m_Props, nameID).number; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }

        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetVector(int nameID, Vector4 value) { MaterialProperties.Set(m_Props, nameID, p => { p.vector = value; return p; }); }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public Vector4 GetVector(int nameID) { return MaterialProperties.Get(m_Props, nameID).vector; }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }

        public void SetColor(int nameID, Color value) { SetVector(nameID, new Vector4(value.r, value.g, value.b, value.a)); }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public Color GetColor(int nameID) { Vector4 v = GetVector(nameID); return new Color(v.x, v.y, v.z, v.w); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }

        public void SetTexture(int nameID, Texture value) { MaterialProperties.Set(m_Props, nameID, p => { p.texture = value; return p; }); }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public Texture GetTexture(int nameID) { return MaterialProperties.Get(m_Props, nameID).texture; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }

        public void SetVectorArray(int nameID, List<Vector4> values) { SetVectorArray(nameID, values.ToArray()); }
        /// <summary>
        /// Each call here stores a fresh copy at whatever length it is given; Unity instead fixes
        /// an array property's length the first time it is set and truncates later, longer arrays.
        /// </summary>
        public void SetVectorArray(int nameID, Vector4[] values) { MaterialProperties.Set(m_Props, nameID, p => { p.vectors = (Vector4[])values.Clone(); return p; }); }
        public void SetVectorArray(string name, Vector4[] values) { SetVectorArray(Shader.PropertyToID(name), values); }
        public Vector4[] GetVectorArray(int nameID) { return MaterialProperties.Get(m_Props, nameID).vectors; }

        public void EnableKeyword(string keyword) { if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

        // Blends the numbers, colours and vectors of two materials into this one; textures are not blended.
        public void Lerp(Material start, Material end, float t)
        {
            var ids = new HashSet<int>();
            foreach (MaterialProperty p in start.m_Props) ids.Add(p.id);
            foreach (MaterialProperty p in end.m_Props) ids.Add(p.id);
            foreach (int id in ids)
            {
                MaterialProperty a = MaterialProperties.Get(start.m_Props, id), b = MaterialProperties.Get(end.m_Props, id);
                MaterialProperties.Set(m_Props, id, p =>
                {
                    p.number = a.number + (b.number - a.number) * t;
                    Vector4 va = a.vector, vb = b.vector;
                    p.vector = new Vector4(va.x + (vb.x - va.x) * t, va.y + (vb.y - va.y) * t, va.z + (vb.z - va.z) * t, va.w + (vb.w - va.w) * t);
                    return p;
                });
            }
        }

        // Nothing is drawn, so there is always a pass to use.
        public bool SetPass(int pass) { return true; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal List<MaterialProperty> m_Props = new List<MaterialProperty>();

        public bool isEmpty { get { return m_Props.Count == 0; } }
        public void Clear() { m_Props.Clear(); }

        public void SetFloat(int nameID, float value) { MaterialProperties.Set(m_Props, nameID, p => { p.number = value; return p; }); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public float GetFloat(int nameID) { return MaterialProperties.Get(m_Props, nameID).number; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
    }
}
