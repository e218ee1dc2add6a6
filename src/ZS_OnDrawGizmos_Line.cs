/*
 * Gizmo component that stores two serialized Vector3 endpoints, from and to.
 */
using UnityEngine;

public class ZS_OnDrawGizmos_Line : ZS_OnDrawGizmos
{
    [SerializeField]
    private Vector3     from;
    [SerializeField]
    private Vector3     to;
}
