/*
 * Gizmo component that adds a serialized sphere radius to the shared settings.
 */
using UnityEngine;

public class ZS_OnDrawGizmos_Sphere : ZS_OnDrawGizmos
{
    [SerializeField]
    private float   radius;
}
