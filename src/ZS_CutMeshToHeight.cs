/*
 * Cuts this object's mesh with a horizontal plane that moves up and down over time between
 * minCutHeight and maxCutHeight. cutHeight feeds Centre, and GenerateMesh turns that point into a
 * local-space plane for CutMeshByPlane. Update applies the cut to the MeshFilter each frame, and
 * OnDrawGizmos draws both bounds, the current plane and a preview cut.
 */
using UnityEngine;

using ZS;

public class ZS_CutMeshToHeight : ZS_MonoBehaviour
{
    float cutHeight
    {
        get
        {
            // The sine of time times cutMultiplier sweeps from -1 to 1, the bounds passed here, so
            // the plane completes one cycle every 2π/cutMultiplier seconds.
            var percentage = UnityUtilities.CalculatePercentage(Mathf.Sin(Time.time * cutMultiplier), -1.0f, 1.0f, false);
            return UnityUtilities.ApplyPercentage(percentage, minCutHeight, maxCutHeight);
        }
    }

    [SerializeField]
    float scaleMultiplier = 1.0f;
    [SerializeField]
    float cutMultiplier = 1.0f;
    [SerializeField]
    [Range(0, 1.0f)]
    float alpha = 0.25f;

    [SerializeField]
    MeshFilter meshFilter;

    [SerializeField]
    Mesh originalMesh;
    Mesh modifiedMesh;
    
    [SerializeField]
    bool skipOneSide;
    [SerializeField]
    bool skipSplits;
    [SerializeField]
    float minCutHeight;
    [SerializeField]
    float maxCutHeight;
    [SerializeField]
    bool expectedSide;
    
    Vector3 Centre()
    {
        return Centre(cutHeight);
    }

    /// <summary>
    /// Keeps this object's world x and z and replaces y with height, giving a world-space point on
    /// the cut plane.
    /// </summary>
    Vector3 Centre(float height)
    {
        var position = base.transform.position;
        position.y = height;

        return position;
    }

    protected void Update()
    {
        if (originalMesh == null)
        {
            // Set once from the filter when the inspector leaves it empty, so later frames keep
            // cutting that same source mesh.
            originalMesh = meshFilter.sharedMesh;
        }
        
        if (GenerateMesh(ref modifiedMesh, originalMesh))
        {
            meshFilter.mesh = modifiedMesh;
        }
    }

    protected void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.75f);
        Gizmos.DrawCube(Centre(minCutHeight), new Vector3(10, 0.01f, 10));
        Gizmos.DrawCube(Centre(maxCutHeight), new Vector3(10, 0.01f, 10));
        
        Gizmos.color = new Color(0, 1, 0, alpha);
        Gizmos.DrawCube(Centre(), new Vector3(10, 0, 10));

        var testMesh = default(Mesh);
        if (GenerateMesh(ref testMesh, meshFilter.sharedMesh))
        {
            Gizmos.color = new Color(1, 0f, 0f, alpha);
            Gizmos.DrawMesh(testMesh, base.transform.position, base.transform.rotation, base.transform.lossyScale);
        }
    }

    bool GenerateMesh(ref Mesh outMesh, Mesh inMesh)
    {
        var transform = base.transform;

        //convert to local space
        var localNormal = transform.InverseTransformDirection(new Vector3(0, 1, 0));
        // The plane is built in world space (up axis, cut height), but the cut runs on mesh data,
        // so both are moved into the transform's local space.
        var localCentre = transform.InverseTransformPoint(Centre());

        return CutMeshByPlane.GenerateMesh(ref outMesh, inMesh, localNormal, localCentre, expectedSide);
    }
}
