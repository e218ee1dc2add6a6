using Unity.Profiling;
using UnityEngine;

// Sub-components for the CollisionDetection. These can be added to gameobjects in the CollisionDetection component, but do not reference it directly
public class ZS_CollisionDetection3DOnCollisionEnter : ZS_CollisionDetection3DBase, ZS_ICollisionDetectionHelper<Collision>
{
    ZS_ICollisionDetectionContainerHelper<Collision> callback;
    /// <summary>
    /// Non-trigger events are expected here, so the check asks for colliders with isTrigger off.
    /// </summary>
    protected new void Awake()
    {
        TestColliders(false);
    }
    /// <summary>
    /// Throws if the event fires before Register has set callback.
    /// </summary>
    void OnCollisionEnter(Collision c)
    {
        callback.Callback(c);
    }

    void ZS_ICollisionDetectionHelper<Collision>.Register(ZS_ICollisionDetectionContainerHelper<Collision> callback)
    {
        this.callback = callback;
    }
}
