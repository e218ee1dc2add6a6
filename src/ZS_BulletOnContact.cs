/*
 * Physical bullet that activates its sibling ZS_BulletOnContactEffect after a timer or on its
 * first trigger or collision contact, and replicates that activation. Only the owning client
 * activates locally: it marks the bullet dead, cancels any pending timer, sends its position in a
 * reliable message, then runs the effect. Other clients receive the message, move the bullet to
 * the sent position and run the same effect with no target. SetActivationStats must be called
 * after spawning to arm the timer or contact detonation.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(ZS_NetworkedMonoBehaviour))]
public class ZS_BulletOnContact : ZS_BulletPhysical
{
    private bool                                detonateOnContact;

    /// <summary>
    /// Network message that carries the bullet's position at the moment of activation.
    /// </summary>
    public class OnBulletOnContactActiveMessage : InstancedGameMessage
    {
        public          ZS_Vector3				Position
                            { get { return position.v; } set { position.v = value; } }

        private         CompressedVector3		position = new CompressedVector3(1);

        public OnBulletOnContactActiveMessage() : base(EInstancedGameMessages.OnBulletOnContactActive)
        {
        }

        public 		    void				    Set(ZS_Vector3 position)
        {
            this.Position		    = position;
        }

        protected override void 		        OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            this.position.Parse(parser);
        }
    }

    [SerializeField, HideInInspector]
    private CachedComponent<ZS_BulletOnContactEffect>       effect;

    public ZS_BulletOnContactEffect                         Effect
                                                                { get { return effect.GetComponent; } }

    public ZS_BulletOnContact()
    {
        effect = new CachedComponent<ZS_BulletOnContactEffect>(this);
    }

    protected override void 	                        Awake()
    {
        base.Awake();

		// Registered in Awake, so incoming activation messages for this object are routed to
		// OnMessage.
		NetworkBehaviour.Register<OnBulletOnContactActiveMessage>(EInstancedGameMessages.OnBulletOnContactActive, OnMessage);
    }

    protected override void                     OnTrigger(Collider collider, ZS_PhysicsProperties physicalProperties)
    {
        base.OnTrigger(collider, physicalProperties);

        // IsDead is set on the first activation, so any later contact is ignored.
        if (detonateOnContact && !IsDead)
        {
            ActivateObject(collider.gameObject);
        }
    }

    protected override void                     OnCollision(Collision collision, ZS_PhysicsProperties physicalProperties)
    {
        base.OnCollision(collision, physicalProperties);

        // Collisions follow the same rule as triggers: a live bullet with contact detonation
        // activates on the object it hit.
        if (detonateOnContact && !IsDead)
        {
            ActivateObject(collision.gameObject);
        }
    }

    private					                    void		UpdateTimer(float time)
    {
        Invoke("TimedActivation", time);
    }

    public					                    void		SetActivationStats(float detonationDelay, bool detonateOnContact)
    {
        // A positive delay arms the timer even when contact detonation is also on. Whichever comes
        // first wins, because activation cancels the timer and sets IsDead.
        if (detonationDelay > 0.0f)
        {
            UpdateTimer(detonationDelay);
        }
        else if (!detonateOnContact)
        {
            // A delay of 0 with no contact detonation leaves the bullet no way to activate, so the
            // case is logged as a minor error.
            DebugWrapper.LogException("This bullet will never explode, the detonation time is 0 and it's not gonna detonate on contact " + this.GetFullName(), DebugWrapper.ErrorSeverity.Minor);
        }
        this.detonateOnContact = detonateOnContact;
    }

    private                                     void        TimedActivation()
    {
        // Timed activation has no hit object, so the effect receives null.
        ActivateObject(null);
    }

    private                                     void        ActivateObject(GameObject target)
    {
        // Non-owners stop here; they activate only through OnMessage.
        if (!NetworkBehaviour.Owner.IsCurrent)
        {
            return;
        }

        ActivateObjectInternal(target);
    }

    private                                     void        ActivateObjectInternal(GameObject target)
    {
        // Order matters: IsDead blocks further contacts, and CancelInvoke stops a pending timer
        // before the message is sent and the effect runs.
        IsDead = true;
        CancelInvoke("TimedActivation");
        
        OnActivateObject(target);
        Effect.Activate(target);
    }

    private                                     void        OnActivateObject(GameObject target)
    {
        // OnMessage also reaches this method on non-owners, so the ownership check here stops them
        // from sending the message back out.
        if (Platform.Matchmaking.ShouldSendMessages)
        {
            if (NetworkBehaviour.Owner.IsCurrent)
            {
                var message = ObjectPoolingSystem.GetInstance<OnBulletOnContactActiveMessage>();
                message.Set(transform.position);
				NetworkBehaviour.SendNetworkMessage(message, true, EMessageReliability.Reliable);
            }
        }
    }

	private					                        void			OnMessage(OnBulletOnContactActiveMessage message)
    {
        // The sent position replaces the local one, so the effect spawns where the owner activated
        // it; the target is null because no object is sent.
        transform.position = message.Position;
        ActivateObjectInternal(null);
    }
}
