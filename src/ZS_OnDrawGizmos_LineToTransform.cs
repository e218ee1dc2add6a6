/*
 * Gizmo component that stores a single serialized target Transform, named to.
 */
using UnityEngine;

public class ZS_OnDrawGizmos_LineToTransform : ZS_OnDrawGizmos
{
    [SerializeField]
    private Transform   to;
}
