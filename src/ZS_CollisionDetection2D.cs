/*
 * Unity component that routes the 2D physics events of its GameObject into six callback
 * containers, one each for trigger and collision enter, stay and exit. Each nested class only
 * fixes the listener interface, the helper component and the payload type, which is Collider2D for
 * triggers and Collision2D for collisions. Awake switches off collisions against the listed
 * colliders and pushes the inspector's recording flags into the containers.
 */
using System.Collections.Generic;
using UnityEngine;
using static GlobalCallbackSystem;

public class ZS_CollisionDetection2D : ZS_MonoBehaviour
{
    [SerializeField]
    bool recordActiveTriggers = default;

    [SerializeField]
    bool recordActiveCollisions = default;

    [SerializeField]
    Collider2D[] ignoreCollision = default;

    [System.Serializable]
    public class CollisionDetectionContainer_TriggerEnter2D
        : CollisionDetectionContainer<ZS_IOnTriggerEnter2D, ZS_CollisionDetection2DOnTriggerEnter, Collider2D> { }

    [System.Serializable]
    public class CollisionDetectionContainer_TriggerStay2D
        : CollisionDetectionContainer<ZS_IOnTriggerStay2D, ZS_CollisionDetection2DOnTriggerStay, Collider2D> { }

    [System.Serializable]
    public class CollisionDetectionContainer_TriggerExit2D
        : CollisionDetectionContainer<ZS_IOnTriggerExit2D, ZS_CollisionDetection2DOnTriggerExit, Collider2D> { }

    [System.Serializable]
    public class CollisionDetectionContainer_CollisionEnter2D
        : CollisionDetectionContainer<ZS_IOnCollisionEnter2D, ZS_CollisionDetection2DOnCollisionEnter, Collision2D> { }

    [System.Serializable]
    public class CollisionDetectionContainer_CollisionStay2D
        : CollisionDetectionContainer<ZS_IOnCollisionStay2D, ZS_CollisionDetection2DOnCollisionStay, Collision2D> { }

    [System.Serializable]
    public class CollisionDetectionContainer_CollisionExit2D
        : CollisionDetectionContainer<ZS_IOnCollisionExit2D, ZS_CollisionDetection2DOnCollisionExit, Collision2D> { }

    public List<Collider2D> currentTriggers = new List<Collider2D>();
    public List<Collider2D> currentCollisions = new List<Collider2D>();

    public CollisionDetectionContainer_TriggerEnter2D callbackSystem_TriggerEnter = default;
    public CollisionDetectionContainer_TriggerStay2D callbackSystem_TriggerStay = default;
    public CollisionDetectionContainer_TriggerExit2D callbackSystem_TriggerExit = default;
    public CollisionDetectionContainer_CollisionEnter2D callbackSystem_CollisionEnter = default;
    public CollisionDetectionContainer_CollisionStay2D callbackSystem_CollisionStay = default;
    public CollisionDetectionContainer_CollisionExit2D callbackSystem_CollisionExit = default;

    /// <summary>
    /// The chained assignment stores the flag and sets ForceOn on both the enter and exit
    /// containers, so their helpers stay attached while recording is on.
    /// </summary>
    public bool RecordActiveTriggers { get { return recordActiveTriggers; } set { callbackSystem_TriggerEnter.ForceOn = callbackSystem_TriggerExit.ForceOn = recordActiveTriggers = value; } }
    public bool RecordActiveCollisions { get { return recordActiveCollisions; } set { callbackSystem_CollisionEnter.ForceOn = callbackSystem_CollisionExit.ForceOn = recordActiveCollisions = value; } }

    /// <summary>
    /// Because the constructor is private, code outside this class cannot create the component with
    /// new.
    /// </summary>
    private ZS_CollisionDetection2D()
    {
    }

    protected new void Awake()
    {
        // GetComponentsInChildren includes the colliders on this GameObject, and every one is
        // paired with each ignored collider, so 3 colliders and 2 ignored entries make 6 calls.
        Collider2D[] collider2Ds = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D collider2d in collider2Ds)
        {
            foreach (Collider2D ignore in ignoreCollision)
            {
                Physics2D.IgnoreCollision(collider2d, ignore);
            }
        }

        // Reassigning the serialized values runs the setters, so the containers' ForceOn matches
        // the inspector settings.
        RecordActiveTriggers = recordActiveTriggers;
        RecordActiveCollisions = recordActiveCollisions;
    }
}
