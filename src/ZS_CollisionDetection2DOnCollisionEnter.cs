/*
 * Unity component that receives OnCollisionEnter2D messages and passes each Collision2D to its
 * callback delegate, implementing the helper interface for 2D collision containers.
 */
using System;
using UnityEngine;

public class ZS_CollisionDetection2DOnCollisionEnter : ZS_CollisionDetection2DBase, ZS_ICollisionDetectionHelper<Collision2D>
{
    Action<Collision2D> callback;
    protected new void Awake() { }
    void OnCollisionEnter2D(Collision2D c)
    {
        callback(c);
    }

    void ZS_ICollisionDetectionHelper<Collision2D>.Register(ZS_ICollisionDetectionContainerHelper<Collision2D> collisionType)
    {
    }
}
