/*
 * Marks an area where building is blocked on a given floor, with a flag to switch the boundary
 * off. During editor validation it logs an error if there is no collider, and it forces the
 * building-blocker layer and the static flag, warning when it has to change either.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ZS_BuildingBlocker : ZS_MonoBehaviour
{
    [SerializeField]
    private bool isBoundaryEnabled = true;

    [SerializeField]
    private int floorIndex = 0;
    public int FloorIndex
    {
        get { return floorIndex; }
    }

    public bool IsBoundaryEnabled
    {
        get { return isBoundaryEnabled; }
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if (GetComponent<Collider>() == null)
        {
            DebugWrapper.LogError("Missing collider, " + this.GetFullName() + " needs to have a collider", this);
        }

        if (gameObject.layer != ZS_GameUtilities.GetBuildingBlockerLayer())
        {
            Debug.LogWarning("Object " + this.GetFullName() + " should be on building blocker layer", this);
            gameObject.layer = ZS_GameUtilities.GetBuildingBlockerLayer();
        }

        if (gameObject.isStatic == false)
        {
            Debug.LogWarning("Object " + this.GetFullName() + " should be static", this);
            gameObject.isStatic = true;
        }
    }
}
