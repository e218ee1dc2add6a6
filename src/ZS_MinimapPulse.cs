/*
 * Draws a circle outline around a root transform. Awake builds a radius-1 circle in the line
 * renderer's local space, and the circle's size comes from scaling this transform by
 * currentScanDistance. Create sets the root and resets the distance to zero, and callers then call
 * UpdateCircle whenever the distance changes.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ZS_MinimapPulse : ZS_MonoBehaviour
{
    [SerializeField]
    private LineRenderer lineRenderer;

    private Transform root;

    public float currentScanDistance
    {
        get;
        set;
    }

    protected void Awake()
    {
        CreatePoints(lineRenderer, 1f, 360);
        // Local-space points let the transform's position and scale move and resize the whole
        // circle.
        lineRenderer.useWorldSpace = false;
        lineRenderer.loop = true;
        lineRenderer.receiveShadows = false;
        lineRenderer.allowOcclusionWhenDynamic = false;
        lineRenderer.shadowCastingMode = ShadowCastingMode.Off;
    }

    protected void OnDrawGizmosSelected()
    {
        if (root != null)
        {
            Gizmos.color = new Color(0, 0, 1, 0.5f);
            Gizmos.DrawSphere(root.position, currentScanDistance);
        }
    }

    public void UpdateCircle()
    {
        // Needs Create to have set root first.
        transform.position = root.position;
        // The points are built at radius 1, so this scale is what sets the drawn size.
        transform.localScale = (Vector3)new ZS_Vector3(currentScanDistance);
    }

    public void Create(Transform root)
    {
        this.root = root;

        currentScanDistance = 0f;

        UpdateCircle();
    }

    private static void CreatePoints(LineRenderer line, float radius, int segments)
    {
        float x;
        float y;
        float z = 0f;

        float angle = 0f;

        // Uses segments + 1 points so the last one lands back on the first at 360 degrees; with
        // 360 segments that gives 361 points one degree apart in the local XY plane.
        line.positionCount = segments + 1;

        for (int i = 0; i < (segments + 1); i++)
        {
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * radius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * radius;

            line.SetPosition(i, new Vector3(x, y, z));

            angle += (360f / segments);
        }
    }
}
