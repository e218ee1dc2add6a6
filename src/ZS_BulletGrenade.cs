/*
 * Obsolete grenade bullet that falls under gravity and runs a serialized UnityEvent, either after
 * a detonation delay or on its first collision. A delayed explosion passes null as the target, and
 * a contact explosion passes the object it collided with.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[System.Obsolete]
public class ZS_BulletGrenade : ZS_BulletExplosive
{
    /// <summary>
    /// A concrete non-generic subclass is needed so Unity can serialize the UnityEvent and show it
    /// in the inspector.
    /// </summary>
    [Serializable]
    private class                       UnityAction_GameObject : UnityEvent<GameObject>
    {
        public UnityAction_GameObject() {}
    }

    [SerializeField]
    private UnityAction_GameObject      DoContactLogic;

    private float explosionDelay = 1.0f;
    private bool detonateOnContact = false;

    protected override void 	Awake()
    {
        base.Awake();
        EnableGravity(true);
    }

	private					    void		Explode()
    {
        if (DoContactLogic != null)
        {
            DoContactLogic.Invoke(null);
        }
    }

	private					    void		UpdateTimer(float time)
    {
        this.explosionDelay = time;
        Invoke("Explode", time);
    }

    public					    void		SetGrenadeStats(float detonationDelay, bool detonateOnContact = false)
    {
        // A timer is scheduled only when the delay is positive and contact detonation is off; with
        // contact on, the delay is ignored.
        if (detonationDelay > 0.0f && !detonateOnContact)
            UpdateTimer(detonationDelay);
        this.detonateOnContact = detonateOnContact;
    }

    protected override void     OnCollision(Collision collision, ZS_PhysicsProperties physicalProperties)
    {
        base.OnCollision(collision, physicalProperties);

        if (detonateOnContact && DoContactLogic != null)
        {
            DoContactLogic.Invoke(collision.gameObject);
        }
    }
}
