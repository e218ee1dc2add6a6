/*
 * Gizmo component that adds a serialized cube size to the shared settings.
 */
using UnityEngine;

public class ZS_OnDrawGizmos_Cube : ZS_OnDrawGizmos
{
    [SerializeField]
    private ZS_Vector3  size;
}
