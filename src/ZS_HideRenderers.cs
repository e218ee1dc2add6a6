/*
 * Each frame sizes a capsule from the parent's local position, finds overlapping objects on the
 * renderer-hiding layer and hides or restores their ZS_HideRenderersController renderers.
 * collisionList holds the controllers hidden as of last frame, and tempCollisionList collects this
 * frame's overlaps. Only controllers that are new to the set get a hide call, and only those that
 * left it get a restore call. This keeps each controller's reference count in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ZS;

public class ZS_HideRenderers : ZS_MonoBehaviour
{
    List<ZS_HideRenderersController> collisionList 
        = new List<ZS_HideRenderersController>();
    List<ZS_HideRenderersController> tempCollisionList 
        = new List<ZS_HideRenderersController>();

    [SerializeField]
    CapsuleCollider capsuleCollider;

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnEnable()
    {
        UpdateCollisions();
    }

    protected void OnDisable()
    {
        foreach (var collision in collisionList)
        {
            // Restores everything still hidden so the controllers' counts go back up before this
            // hider stops updating.
            collision.EnableRenderers(true);
        }
        collisionList.Clear();
    }

    protected void Update()
    {
        UpdatePosition();
        UpdateCollisions();
    }

    void UpdateCollisions()
    {
        var cache = ObjectPoolingSystem.GetInstance<ZS_ColliderCache>();
        var hitColliders = cache.colliders;

        var numberOfColliders = PhysicsWrapper.OverlapCapsuleNonAlloc(
            capsuleCollider, 
            hitColliders, 
            ZS_GameUtilities.GetLayerRendererHiding());

        for (var i = 0; i < numberOfColliders; i++)
        {
            var go = hitColliders[i].gameObject;
            var controller = go.GetComponent<ZS_HideRenderersController>();

            if (controller == null)
            {
                // Another hider on the layer is expected and not an error; any other object
                // without a controller is logged.
                if (go.GetComponent<ZS_HideRenderers>() == null)
                {
                    DebugWrapper.LogError("This object should contain ZS_HideRenderersController component " + go.GetFullName(), go);
                }
            }
            else
            {
                tempCollisionList.Add(controller);
            }
        }

        // All colliders were read into tempCollisionList before this point, so the pooled array
        // can be returned.
        cache.Release();

        foreach (var tempCollision in tempCollisionList)
        {
            if (!collisionList.Contains(tempCollision))
            { //only enable for the first time
                tempCollision.EnableRenderers(false);
            }
        }

        foreach (var collision in collisionList)
        {
            if (!tempCollisionList.Contains(collision))
            {
                collision.EnableRenderers(true);
            }
        }

        collisionList.Clear();
        collisionList.AddRange(tempCollisionList);
        tempCollisionList.Clear();
    }

    void UpdatePosition()
    {
        var parent = base.transform;

        // For example, a parent local position of (0, 0, 4) places this object at (0, 0, -2) and
        // makes the capsule 4 high.
        var localScale = parent.parent.localPosition;
        var deltaLocalScale = localScale * (-0.5f);
        parent.localPosition = deltaLocalScale;
        capsuleCollider.height = localScale.z;
    }
}
