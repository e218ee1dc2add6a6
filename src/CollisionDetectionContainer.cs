/*
 * Abstract container for one kind of Unity physics event that connects a set of registered
 * listeners to a helper component on the owning behaviour's GameObject. Register and Unregister
 * change the listener set and then attach, enable or disable that helper. The helper forwards each
 * message to Callback, which runs the OnCallback hook and then hands the payload to every listener
 * through a reused CallbackStruct and the subclass's callbackInner. Initialise must run before
 * Register or ForceOn, because the helper is looked up on the owner's GameObject.
 */
using System;
using NUnit.Framework;
using UnityEngine;

[Serializable]
public abstract class CollisionDetectionContainer<CallbackInterface, BehaviourInterface, CollisionType>
    : PooledObject,
        ZS_ICollisionDetectionContainerHelper<CollisionType>
    where CallbackInterface : class, GlobalCallbackSystem.CallbackInterface
    where BehaviourInterface : MonoBehaviour, ZS_ICollisionDetectionHelper<CollisionType>
{
    CallbackSystem<CallbackInterface> callbackSystem;

    [SerializeField]
    BehaviourInterface behaviourInterface;

    protected CollisionDetectionContainer_CallbackInner<CallbackInterface, CollisionType> callbackInner;

    protected ZS_MonoBehaviour owningBehaviour;

    private bool forceOn = false;
    /// <summary>
    /// Setting this to true keeps the helper attached and enabled even when no listener is
    /// registered.
    /// </summary>
    public bool ForceOn { get { return forceOn; } set { forceOn = value; CheckCreate(); } }

    public virtual void Initialise(ZS_MonoBehaviour owningBehaviour)
    {
        this.owningBehaviour = owningBehaviour;
    }
    protected override void OnRelease()
    {
        base.OnRelease();
        callbackSystem.Clear();
    }
    public void Register(CallbackInterface callback)
    {
        callbackSystem.Register(callback);
        CheckCreate();
    }
    public void Unregister(CallbackInterface callback)
    {
        callbackSystem.Unregister(callback);
        CheckDelete();
    }
    /// <summary>
    /// Finds or adds the helper when it is needed and enables it, otherwise disables it, then
    /// registers this container with any helper it holds so that physics messages reach Callback.
    /// </summary>
    void CheckCreate()
    {
        if (forceOn || callbackSystem.AnyActiveCallbacks())
        {
            if (behaviourInterface == null)
            {
                GameObject gameObject = owningBehaviour.gameObject;
                behaviourInterface = gameObject.GetComponent<BehaviourInterface>();
                if (behaviourInterface == null)
                {
                    behaviourInterface = gameObject.AddComponent<BehaviourInterface>();
                }
            }
            behaviourInterface.enabled = true;
        }
        else if (behaviourInterface != null)
            if (behaviourInterface.enabled)
                behaviourInterface.enabled = false;

        if (behaviourInterface != null) behaviourInterface.Register(this);
    }
    /// <summary>
    /// Once neither ForceOn nor a listener needs the helper, disables it and drops the reference;
    /// the component stays on the GameObject, so CheckCreate finds it again with GetComponent.
    /// </summary>
    void CheckDelete()
    {
        if (behaviourInterface != null)
        {
            if (!forceOn && !callbackSystem.AnyActiveCallbacks())
            {
                behaviourInterface.enabled = false;
                behaviourInterface = null;
            }
            else if (!behaviourInterface.enabled)
            {
                behaviourInterface.enabled = true;
            }
        }
    }
    void ZS_ICollisionDetectionContainerHelper<CollisionType>.Callback(CollisionType collision)
    {
        // The hook runs before the listener check, so subclass bookkeeping happens even when no
        // listener is called.
        OnCallback(collision);

        if (callbackSystem.ShouldCall())
        {
            callbackStruct.callbackInner = callbackInner;
            callbackStruct.tempCollision = collision;
            callbackSystem.Call(callbackStruct);
        }
    }
    protected virtual void OnCallback(CollisionType collisionType)
    {
    }

    /// <summary>
    /// One instance serves every event of this container; its fields are overwritten on each call,
    /// so no new object is made per message.
    /// </summary>
    CallbackStruct callbackStruct = new CallbackStruct();
    public class CallbackStruct : ICallbackSystemStruct<CallbackInterface>
    {
        public CollisionType tempCollision;
        public CollisionDetectionContainer_CallbackInner<CallbackInterface, CollisionType> callbackInner;

        void ICallbackSystemStruct<CallbackInterface>.Call(CallbackInterface callbackInterface)
        {
            callbackInner.OnCallbackInner(callbackInterface, tempCollision);
        }
    }
}
