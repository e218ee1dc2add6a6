/*
 * Wraps a box collider and a graph update scene on the same object. Callers change the area's path
 * penalty or its box size, and each change marks this object dirty on the nav mesh singleton so
 * the graph gets updated.
 */
using Pathfinding;
using UnityEngine;

public class ZS_GraphUpdateInterface : ZS_MonoBehaviour
{
    [SerializeField][HideInInspector] private CachedComponent<BoxCollider> boxCollider;
    [SerializeField][HideInInspector] private CachedComponent<GraphUpdateScene> graphUpdateScene;

    public BoxCollider BoxCollider => boxCollider.GetComponent;
    public GraphUpdateScene GraphUpdateScene => graphUpdateScene.GetComponent;

    public ZS_GraphUpdateInterface()
    {
        // Both cached components are taken from this object itself and are created in the
        // constructor, before any Unity callback runs.
        boxCollider = new CachedComponent<BoxCollider>(this, ESourceOfCachedComponent.FromSelf, true, true, false, false);
        graphUpdateScene = new CachedComponent<GraphUpdateScene>(this, ESourceOfCachedComponent.FromSelf, true, true, false, false);
    }

    public void SetWeight(float weight)
    {
        var navMeshInstance = ZS_NavMesh.Instance;
        if (navMeshInstance != null)
        {
            // The nav mesh turns the weight into the value used as the penalty delta; with no nav
            // mesh the penalty is left unchanged.
            int areaCode = navMeshInstance.GetAreaCode(weight);
            GraphUpdateScene.penaltyDelta = areaCode;
        }
        UpdatePath();
    }

    public void UpdateSize(ZS_Vector3 size, ZS_Vector3 pos)
    {
        var collider = this.BoxCollider;
        collider.size = size;
        // The position sets the collider's local center, not the object's transform.
        collider.center = pos;
        UpdatePath();
    }

    /// <summary>
    /// Can also be run by hand from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("UpdatePath")]
    void UpdatePath()
    {
        var navMeshInstance = ZS_NavMesh.Instance;
        if (navMeshInstance != null)
        {
            navMeshInstance.Dirty(this);
        }
    }
}
