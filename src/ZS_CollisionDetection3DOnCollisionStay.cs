/*
 * Receives Unity's OnCollisionStay messages and passes each Collision to the container that
 * registered itself through Register after finding or adding this component.
 */
using UnityEngine;

public class ZS_CollisionDetection3DOnCollisionStay : ZS_CollisionDetection3DBase, ZS_ICollisionDetectionHelper<Collision>
{
    ZS_ICollisionDetectionContainerHelper<Collision> callback;
    protected new void Awake()
    {
        TestColliders(false);
    }
    void OnCollisionStay(Collision c)
    {
        callback.Callback(c);
    }

    void ZS_ICollisionDetectionHelper<Collision>.Register(ZS_ICollisionDetectionContainerHelper<Collision> callback)
    {
        this.callback = callback;
    }
}
