/*
 * Unity component that turns the 3D physics events of its GameObject into listener callbacks
 * through six pooled containers, one each for trigger and collision enter, stay and exit. A
 * listener registers on a container, which adds or enables the matching helper component and
 * registers itself with it. Unity sends the physics message to the helper, the helper calls the
 * container, and the container calls each listener with this component and the payload. While
 * recording is on, the enter and exit containers also keep CurrentTriggers and CurrentCollisions
 * up to date. The containers come from the pool in the constructor and go back to it in OnDestroy.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;
using static GlobalCallbackSystem;

public class ZS_CollisionDetection3D : ZS_MonoBehaviour
{
    [SerializeField]
    bool recordActiveTriggers = default;

    [SerializeField]
    bool recordActiveCollisions = default;

    [SerializeField]
    Collider[] ignoreCollision = default;

    /// <summary>
    /// Filled in Awake with every collider on this GameObject and its children.
    /// </summary>
    Collider[] ourColliders;
    public Collider[] OurColliders { get { return ourColliders; } }

    /// <summary>
    /// Each container implements the inner-callback interface itself, so it turns the generic
    /// payload into the call to the specific listener method.
    /// </summary>
    [Serializable]
    public class CollisionDetectionContainer_TriggerEnter3D
        : CollisionDetectionContainer<ZS_IOnTriggerEnter3D, ZS_CollisionDetection3DOnTriggerEnter, Collider>, CollisionDetectionContainer_CallbackInner<ZS_IOnTriggerEnter3D, Collider>
    {
        public override void Initialise(ZS_MonoBehaviour gameObject)
        {
            base.Initialise(gameObject);
            // CallbackStruct passes this value to every listener, so Initialise must run before
            // the first event.
            callbackInner = this; 
        }

        protected override void OnCallback(Collider collisionType)
        {
            // This runs for every trigger enter, whether or not a listener is called, so recording
            // works with no listeners registered. A collider that enters twice without exiting is
            // added twice.
            if ((owningBehaviour as ZS_CollisionDetection3D).recordActiveTriggers)
            {
                (owningBehaviour as ZS_CollisionDetection3D).CurrentTriggers.Add(collisionType);
            }
        }

        void CollisionDetectionContainer_CallbackInner<ZS_IOnTriggerEnter3D, Collider>.OnCallbackInner(ZS_IOnTriggerEnter3D callbackinterface, Collider collisionType)
        {
            // Each listener receives the owning component along with the collider.
            callbackinterface.CollisionDetection_OnTriggerEnter(owningBehaviour as ZS_CollisionDetection3D, collisionType);
        }
    }

    /// <summary>
    /// Stay events are only forwarded to listeners; without an OnCallback override they are never
    /// recorded.
    /// </summary>
    [Serializable]
    public class CollisionDetectionContainer_TriggerStay3D
        : CollisionDetectionContainer<ZS_IOnTriggerStay3D, ZS_CollisionDetection3DOnTriggerStay, Collider>, CollisionDetectionContainer_CallbackInner<ZS_IOnTriggerStay3D, Collider>
    {
        public override void Initialise(ZS_MonoBehaviour gameObject)
        {
            base.Initialise(gameObject);
            callbackInner = this;
        }
        void CollisionDetectionContainer_CallbackInner<ZS_IOnTriggerStay3D, Collider>.OnCallbackInner(ZS_IOnTriggerStay3D callbackinterface, Collider collisionType)
        {
            callbackinterface.CollisionDetection_OnTriggerStay(owningBehaviour as ZS_CollisionDetection3D, collisionType);
        }
    }

    [Serializable]
    public class CollisionDetectionContainer_TriggerExit3D
        : CollisionDetectionContainer<ZS_IOnTriggerExit3D, ZS_CollisionDetection3DOnTriggerExit, Collider>, CollisionDetectionContainer_CallbackInner<ZS_IOnTriggerExit3D, Collider>
    {
        public override void Initialise(ZS_MonoBehaviour gameObject)
        {
            base.Initialise(gameObject);
            callbackInner = this;
        }

        protected override void OnCallback(Collider collisionType)
        {
            // List.Remove drops only the first matching entry and does nothing when the collider
            // is absent, for example when recording was switched on while the collider was already
            // inside.
            if ((owningBehaviour as ZS_CollisionDetection3D).recordActiveTriggers)
            {
                (owningBehaviour as ZS_CollisionDetection3D).CurrentTriggers.Remove(collisionType);
            }
        }

        void CollisionDetectionContainer_CallbackInner<ZS_IOnTriggerExit3D, Collider>.OnCallbackInner(ZS_IOnTriggerExit3D callbackinterface, Collider collisionType)
        {
            callbackinterface.CollisionDetection_OnTriggerExit(owningBehaviour as ZS_CollisionDetection3D, collisionType);
        }
    }

    [Serializable]
    public class CollisionDetectionContainer_CollisionEnter3D
        : CollisionDetectionContainer<ZS_IOnCollisionEnter3D, ZS_CollisionDetection3DOnCollisionEnter, Collision>,
        CollisionDetectionContainer_CallbackInner<ZS_IOnCollisionEnter3D, Collision>
    {
        public override void Initialise(ZS_MonoBehaviour gameObject)
        {
            base.Initialise(gameObject);
            callbackInner = this;
        }

        protected override void OnCallback(Collision collisionType)
        {
            // Records collisionType.collider, the other object's collider, so CurrentCollisions
            // holds colliders in the same way CurrentTriggers does.
            if ((owningBehaviour as ZS_CollisionDetection3D).recordActiveCollisions)
            {
                (owningBehaviour as ZS_CollisionDetection3D).CurrentCollisions.Add(collisionType.collider);
            }
        }

        void CollisionDetectionContainer_CallbackInner<ZS_IOnCollisionEnter3D, Collision>.OnCallbackInner(ZS_IOnCollisionEnter3D callbackinterface, Collision collisionType)
        {
            callbackinterface.CollisionDetection_OnCollisionEnter(owningBehaviour as ZS_CollisionDetection3D, collisionType);
        }
    }

    [Serializable]
    public class CollisionDetectionContainer_CollisionStay3D
        : CollisionDetectionContainer<ZS_IOnCollisionStay3D, ZS_CollisionDetection3DOnCollisionStay, Collision>, CollisionDetectionContainer_CallbackInner<ZS_IOnCollisionStay3D, Collision>
    {
        public override void Initialise(ZS_MonoBehaviour gameObject)
        {
            base.Initialise(gameObject);
            callbackInner = this;
        }
        void CollisionDetectionContainer_CallbackInner<ZS_IOnCollisionStay3D, Collision>.OnCallbackInner(ZS_IOnCollisionStay3D callbackinterface, Collision collisionType)
        {
            callbackinterface.CollisionDetection_OnCollisionStay(owningBehaviour as ZS_CollisionDetection3D, collisionType);
        }
    }

    [Serializable]
    public class CollisionDetectionContainer_CollisionExit3D
        : CollisionDetectionContainer<ZS_IOnCollisionExit3D, ZS_CollisionDetection3DOnCollisionExit, Collision>, CollisionDetectionContainer_CallbackInner<ZS_IOnCollisionExit3D, Collision>
    {
        public override void Initialise(ZS_MonoBehaviour gameObject)
        {
            base.Initialise(gameObject);
            callbackInner = this;
        }

        protected override void OnCallback(Collision collisionType)
        {
            // Removes the same collider the enter container added, one entry per exit.
            if ((owningBehaviour as ZS_CollisionDetection3D).recordActiveCollisions)
            {
                (owningBehaviour as ZS_CollisionDetection3D).CurrentCollisions.Remove(collisionType.collider);
            }
        }

        void CollisionDetectionContainer_CallbackInner<ZS_IOnCollisionExit3D, Collision>.OnCallbackInner(ZS_IOnCollisionExit3D callbackinterface, Collision collisionType)
        {
            callbackinterface.CollisionDetection_OnCollisionExit(owningBehaviour as ZS_CollisionDetection3D, collisionType);
        }
    }

    /// <summary>
    /// Both lists change only while the matching Record flag is on, and the properties hand out the
    /// lists themselves, so callers can modify them too.
    /// </summary>
    List<Collider> currentTriggers = new List<Collider>();
    public List<Collider> CurrentTriggers => currentTriggers;
    List<Collider> currentCollisions = new List<Collider>();
    public List<Collider> CurrentCollisions => currentCollisions;

    public CollisionDetectionContainer_TriggerEnter3D callbackSystem_TriggerEnter = default;
    public CollisionDetectionContainer_TriggerStay3D callbackSystem_TriggerStay = default;
    public CollisionDetectionContainer_TriggerExit3D callbackSystem_TriggerExit = default;
    public CollisionDetectionContainer_CollisionEnter3D callbackSystem_CollisionEnter = default;
    public CollisionDetectionContainer_CollisionStay3D callbackSystem_CollisionStay = default;
    public CollisionDetectionContainer_CollisionExit3D callbackSystem_CollisionExit = default;

    /// <summary>
    /// Turning recording on forces the enter and exit helpers on, so the lists stay current without
    /// listeners; turning it off leaves the helpers to depend on the listener count.
    /// </summary>
    public bool RecordActiveTriggers { get { return recordActiveTriggers; } set { callbackSystem_TriggerEnter.ForceOn = callbackSystem_TriggerExit.ForceOn = recordActiveTriggers = value; } }
    public bool RecordActiveCollisions { get { return recordActiveCollisions; } set { callbackSystem_CollisionEnter.ForceOn = callbackSystem_CollisionExit.ForceOn = recordActiveCollisions = value; } }

    protected new void Awake()
    {
        // Includes this GameObject's own colliders, and the cached array is also exposed through
        // OurColliders.
        ourColliders = GetComponentsInChildren<Collider>();

        // Every cached collider is paired with each ignored one, so 4 colliders and 2 entries make
        // 8 IgnoreCollision calls; an empty array skips the loops.
        if (ignoreCollision.Length > 0)
        {
            foreach (Collider collider3d in ourColliders)
                foreach (Collider ignore in ignoreCollision)
                    Physics.IgnoreCollision(collider3d, ignore);
        }

        // Reassigning the serialized flags runs the setters, which push the inspector values into
        // the containers' ForceOn.
        RecordActiveTriggers = recordActiveTriggers;
        RecordActiveCollisions = recordActiveCollisions;
    }

    private ZS_CollisionDetection3D()
    {
        // The containers are taken from the pool here, before Awake, so they exist when the Record
        // setters in Awake use them.
        ObjectPoolingSystem.GetInstance(ref callbackSystem_TriggerEnter);
        ObjectPoolingSystem.GetInstance(ref callbackSystem_TriggerStay);
        ObjectPoolingSystem.GetInstance(ref callbackSystem_TriggerExit);
        ObjectPoolingSystem.GetInstance(ref callbackSystem_CollisionEnter);
        ObjectPoolingSystem.GetInstance(ref callbackSystem_CollisionStay);
        ObjectPoolingSystem.GetInstance(ref callbackSystem_CollisionExit);

        // Initialise binds each container to this component, whose GameObject receives the helpers
        // and which every listener receives with each event.
        callbackSystem_TriggerEnter.Initialise(this);
        callbackSystem_TriggerStay.Initialise(this);
        callbackSystem_TriggerExit.Initialise(this);
        callbackSystem_CollisionEnter.Initialise(this);
        callbackSystem_CollisionStay.Initialise(this);
        callbackSystem_CollisionExit.Initialise(this);
    }

    protected new void OnDestroy()
    {
        // Release returns each container to the pool, where OnRelease clears its listeners.
        callbackSystem_TriggerEnter.Release();
        callbackSystem_TriggerStay.Release();
        callbackSystem_TriggerExit.Release();
        callbackSystem_CollisionEnter.Release();
        callbackSystem_CollisionStay.Release();
        callbackSystem_CollisionExit.Release();

        // Setting the fields to null leaves this destroyed component with no references to the
        // pooled containers.
        callbackSystem_TriggerEnter = null;
        callbackSystem_TriggerStay = null;
        callbackSystem_TriggerExit = null;
        callbackSystem_CollisionEnter = null;
        callbackSystem_CollisionStay = null;
        callbackSystem_CollisionExit = null;
    }
}
