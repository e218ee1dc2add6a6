using UnityEngine;

/// <summary>
/// Gizmo component with selection-highlight settings: an on/off toggle, a colour defaulting to red
/// and a sphere radius of 0.1.
/// </summary>
public class ZS_OnDrawGizmos_LinesToEachChild : ZS_OnDrawGizmos
{
    [SerializeField]
    private bool    showSelection = true;
    [SerializeField]
    private Color   selectionColor = Color.red;
    [SerializeField]
    private float   selectionSphereRadius = 0.1f;
}
