/*
 * Receives Unity's OnTriggerStay messages and passes each Collider to the container that
 * registered itself through Register after finding or adding this component.
 */
using UnityEngine;

public class ZS_CollisionDetection3DOnTriggerStay : ZS_CollisionDetection3DBase, ZS_ICollisionDetectionHelper<Collider>
{
    ZS_ICollisionDetectionContainerHelper<Collider> callback;
    protected new void Awake()
    {
        TestColliders(true);
    }
    void OnTriggerStay(Collider c)
    {
        callback.Callback(c);
    }

    void ZS_ICollisionDetectionHelper<Collider>.Register(ZS_ICollisionDetectionContainerHelper<Collider> callback)
    {
        this.callback = callback;
    }
}
