// Stand-in for the engine's UnityEngine.Renderer and its kinds: materials, shadow and probe settings and property blocks kept; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        bool m_Instanced;
        List<MaterialProperty> m_Block = new List<MaterialProperty>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// In this stub "visible" means only enabled and active in the hierarchy; in Unity it means
        /// some camera currently renders the object.
        /// </summary>
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public bool allowOcclusionWhenDynamic { get; set; } = true;

        // The world box of what the renderer shows, or a point at the transform when it shows nothing.
        public Bounds bounds { get { return PhysicsMath.TransformBounds(LocalBounds, transform.localToWorldMatrix); } }

        internal virtual Bounds LocalBounds { get { return MeshBounds(GetComponent<MeshFilter>()?.sharedMesh); } }

        internal static Bounds MeshBounds(Mesh mesh) { return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero); }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }

        // The first read of material or materials gives this renderer its own copies, as the engine does.
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }

        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { m_Instanced = true; sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { m_Instanced = true; sharedMaterials = value; }
        }

        /// <summary>
        /// Passing null here throws, because the stub reads its list, whereas Unity takes null to
        /// clear the renderer's block.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = new List<MaterialProperty>(properties.m_Props); }

        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.m_Props = new List<MaterialProperty>(m_Block); }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool forceMatrixRecalculationPerRender { get; set; }
        internal override Bounds LocalBounds { get { return MeshBounds(sharedMesh); } }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        internal override Bounds LocalBounds { get { return sprite != null ? sprite.bounds : base.LocalBounds; } }
    }
}
