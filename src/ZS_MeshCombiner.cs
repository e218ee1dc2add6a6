/*
 * Provides the data structures and UV helpers used to merge meshes by material. SubMesh collects
 * vertex attributes, triangle indices and up to eight UV channels for one material.
 * RenderingMaterial is a value key that treats two materials as equal when their shader, float
 * properties, keywords and global illumination flags match. Awake and OnValidate both call Apply,
 * so it runs when the object loads and again on every inspector edit.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_MeshCombiner : MonoBehaviour
{
    #region Class

    /// <summary>
    /// Accumulates the geometry for one material: vertex, normal and tangent lists, triangle
    /// indices and eight UV channel lists. All lists start empty, not null.
    /// </summary>
    class SubMesh
    {
        public Material material;
        public Color albedoColor;
        public Color emissionColor;
        public List<Vector3> vertices = new List<Vector3>();
        public List<Vector3> normals = new List<Vector3>();
        public List<Vector4> tangents = new List<Vector4>();
        public List<int> triangles = new List<int>();
        public List<Vector2> uv1 = new List<Vector2>();
        public List<Vector2> uv2 = new List<Vector2>();
        public List<Vector2> uv3 = new List<Vector2>();
        public List<Vector2> uv4 = new List<Vector2>();
        public List<Vector2> uv5 = new List<Vector2>();
        public List<Vector2> uv6 = new List<Vector2>();
        public List<Vector2> uv7 = new List<Vector2>();
        public List<Vector2> uv8 = new List<Vector2>();
    }

    #endregion
    #region Struct

    /// <summary>
    /// Equals and GetHashCode are overridden together so that matching render settings count as the
    /// same key in hashed collections.
    /// </summary>
    private struct RenderingMaterial
    {
        public Shader shader;
        public List<System.Collections.Generic.KeyValuePair<string, float>> floatArray;
        public string[] shaderKeywords;
        public MaterialGlobalIlluminationFlags globalIlluminationFlags;

        public override int GetHashCode()
        {
            // Classic 17/23 hash mixing. After the shader step the value is 17 * 23 + shaderHash =
            // 391 + shaderHash. Integer overflow wraps silently because C# arithmetic is unchecked
            // by default.
            int cashCode = 17;

            cashCode = cashCode * 23 + shader.GetHashCode();
            foreach (System.Collections.Generic.KeyValuePair<string, float> item in floatArray)
            {
                cashCode = cashCode * 23 + item.Key.GetHashCode();
                cashCode = cashCode * 23 + item.Value.GetHashCode();
            }

            foreach (string item in shaderKeywords)
            {
                cashCode = cashCode * 23 + item.GetHashCode();
            }

            cashCode = cashCode * 23 + globalIlluminationFlags.GetHashCode();

            return cashCode;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is RenderingMaterial))
            {
                return false;
            }

            RenderingMaterial other = (RenderingMaterial)obj;
            if (shader != other.shader)
            {
                return false;
            }

            // Equal counts plus a Contains check for each pair make this comparison ignore the
            // order of the float properties.
            if (floatArray.Count != other.floatArray.Count)
            {
                return false;
            }

            foreach (System.Collections.Generic.KeyValuePair<string, float> item in floatArray)
            {
                if (!other.floatArray.Contains(item))
                {
                    return false;
                }
            }

            if (shaderKeywords.Length != other.shaderKeywords.Length)
            {
                return false;
            }

            // Keywords are compared position by position, so the same keywords in a different
            // order are not equal.
            for (int i = 0; i < shaderKeywords.Length; i++)
            {
                if (shaderKeywords[i] != other.shaderKeywords[i])
                {
                    return false;
                }
            }

            if (globalIlluminationFlags != other.globalIlluminationFlags)
            {
                return false;
            }

            return true;
        }
    }

    #endregion

    [SerializeField]
    private MeshFilter meshFilter;
    [SerializeField]
    private MeshRenderer meshRenderer;

    [SerializeField]
    private MeshFilter thisMeshFilter;
    [SerializeField]
    private MeshRenderer thisMeshRenderer;

    protected void Awake()
    {
        Apply();
    }

    protected void OnValidate()
    {
        Apply();
    }

    [ContextMenu("Apply")]
    public void Apply()
    {
    }

    /// <summary>
    /// Maps UVs in the 0..1 range into the rectangle from (minx, miny) to (maxx, maxy). For
    /// example, with minx 0.5, maxx 1 and uv.x 0.2, the result is 0.5 + 0.5 * 0.2 = 0.6.
    /// </summary>
    private static void AdjustUV(List<Vector2> uvs, float minx, float maxx, float miny, float maxy)
    {
        for (int i = 0; i < uvs.Count; i++)
        {
            Vector2 uv = uvs[i];
            uv.x = minx + ((maxx - minx) * uv.x);
            uv.y = miny + ((maxy - miny) * uv.y);
            // Vector2 is a struct, so the changed copy must be written back into the list.
            uvs[i] = uv;
        }
    }

    private static void AddUV(Vector2[] oldUVs, List<Vector2> newUVs, int currentIndex)
    {
        // A mesh without this channel has an empty array, so the new list stays empty instead of
        // going out of range.
        if (oldUVs.Length > 0)
        {
            newUVs.Add(oldUVs[currentIndex]);
        }
    }
}
