/*
 * Unity component that receives OnTriggerStay2D messages and passes each Collider2D to its
 * callback delegate, implementing the helper interface for 2D trigger containers.
 */
using System;
using UnityEngine;

public class ZS_CollisionDetection2DOnTriggerStay : ZS_CollisionDetection2DBase, ZS_ICollisionDetectionHelper<Collider2D>
{
    Action<Collider2D> callback;
    protected new void Awake() { }
    void OnTriggerStay2D(Collider2D c)
    {
        callback(c);
    }

    void ZS_ICollisionDetectionHelper<Collider2D>.Register(ZS_ICollisionDetectionContainerHelper<Collider2D> collisionType)
    {
    }
}
