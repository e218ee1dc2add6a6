using UnityEngine;

/// <summary>
/// Abstract base for the gizmo shape components. It holds the shared gizmo settings: a colour, a
/// wireframe flag, and whether to draw always or only when selected. DrawColor lets code read and
/// change the colour.
/// </summary>
public abstract class ZS_OnDrawGizmos : ZS_MonoBehaviour
{
    [System.Serializable]
    private enum RenderMode
    {
        Always,
        Selected,
    }

    [SerializeField]
    protected Color         color = Color.white;
    [SerializeField]
    protected bool          wireframe = false;
    [SerializeField]
    private RenderMode      renderMode = RenderMode.Always;

    public Color DrawColor
    {
        get
        {
            return color;
        }
        set
        {
            color = value;
        }
    }
}
