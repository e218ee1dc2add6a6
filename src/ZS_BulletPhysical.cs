/*
 * Drives a projectile through Unity physics. Firing sets the Rigidbody velocity, Update turns the
 * transform to face along that velocity, and FixedUpdate adds a custom gravity acceleration when
 * one replaces built-in gravity. Trigger and collision callbacks drop hits on the owner, or on
 * anything whose health delegate targets the owner, and apply the small-bullet filter. They then
 * call virtual hooks that subclasses override. Initialise can broadcast the starting velocity and
 * gravity in a pooled network message, and the OnMessage handler registered in Awake applies that
 * state on the receiving side.
 */
using UnityEngine;
using UnityEngine.Events;

public class ZS_BulletPhysical : ZS_Bullet {
    [SerializeField]
    protected Rigidbody rigidbody;

    /// <summary>
    /// Acceleration added to the velocity on each physics step while shouldUseCustomGravity is set;
    /// it is reset to zero whenever custom gravity is turned off.
    /// </summary>
    [SerializeField]
    private ZS_Vector3 customGravity;

    [SerializeField]
    private bool shouldUseCustomGravity;

    /// <summary>
    /// Applied to Rigidbody.useGravity in Awake; when true it also clears any custom gravity set in
    /// the inspector.
    /// </summary>
    [SerializeField]
    private bool shouldUseGravity;

    /// <summary>
    /// Turns on PerformSmallCheck, which ignores targets whose hitSmall.canBeHit is false.
    /// </summary>
    [SerializeField]
    private bool isThisSmall;

    /// <summary>
    /// When false, OnTriggerEnter returns without filtering or calling ShouldDoTrigger and
    /// OnTrigger.
    /// </summary>
    [SerializeField]
    private bool actOnTriggers;

    /// <summary>
    /// When false, OnCollisionEnter returns without filtering or calling ShouldDoCollision and
    /// OnCollision.
    /// </summary>
    [SerializeField]
    private bool actOnCollisions;

	private float modifierBosses;


	#region network
	/// <summary>
	/// Built in the constructor with the ThisObject source; its component is the channel used both
	/// to register OnMessage and to send the initial-state message.
	/// </summary>
	[SerializeField, HideInInspector]
	private CachedComponent<ZS_NetworkedMonoBehaviour> networkBehaviour;

	public ZS_NetworkedMonoBehaviour NetworkBehaviour {
		get {
			return (this.networkBehaviour.GetComponent);
		}
	}

	/// <summary>
	/// Carries a bullet's starting velocity and, optionally, its custom gravity to other peers.
	/// </summary>
	public class OnPhysicalBulletInitialiseMessage : InstancedGameMessage {
		private CompressedVector3 velocity = new CompressedVector3(1);
		public ZS_Vector3 Velocity {
			get {
				return (this.velocity.v);
			}
			set {
				velocity.v = value;
			}
		}

		private CompressedVector3 customGravity = new CompressedVector3(2);
		public ZS_Vector3 CustomGravity {
			get {
				return (this.customGravity.v);
			}
			set {
				customGravity.v = value;
			}
		}

		public bool ShouldUseCustomGravity;

		public OnPhysicalBulletInitialiseMessage() :
		base(EInstancedGameMessages.OnPhysicalBulletInitialise) {
		}

		public void
		Set(ZS_Vector3 velocity, bool shouldUseCustomGravity, ZS_Vector3 customGravity) {
			Velocity				= velocity;
			ShouldUseCustomGravity	= shouldUseCustomGravity;
			CustomGravity			= customGravity;
		}

		/// <summary>
		/// Parsing order is fixed: base fields, velocity, the flag, then custom gravity only when
		/// the flag is true. Both ends must agree on the flag before the gravity field. When the
		/// flag is false, CustomGravity is not parsed and keeps its prior value.
		/// </summary>
		protected override void
		OnParse(IMessageInterface parser) {
			base.OnParse(parser);

			velocity.Parse(parser);

            parser.Serialize(ref ShouldUseCustomGravity, "ShouldUseCustomGravity");
            if (ShouldUseCustomGravity) {
                customGravity.Parse(parser);
            }
		}
	}
	#endregion network


	private Rigidbody rigidBody;
	
    public                               ZS_CharacterControl CharacterControl  {get; private set;}
    public                               float               damage            {get; private set;}

    /// <summary>
    /// Reports the custom vector when it is enabled and Physics.gravity otherwise, regardless of
    /// whether Rigidbody.useGravity is on.
    /// </summary>
    public ZS_Vector3 Gravity {
        get {
            if (shouldUseCustomGravity) return(customGravity);
            return((ZS_Vector3)Physics.gravity);
        }
    }

	/// <summary>
	/// The cached component field is set up here rather than in Awake; its constructor flags are
	/// passed through unchanged.
	/// </summary>
	public ZS_BulletPhysical() {
		networkBehaviour = new CachedComponent<ZS_NetworkedMonoBehaviour>(this, ESourceOfCachedComponent.ThisObject, true, true, false, false);
	}

    protected override
	void
	Awake() {
		base.Awake();

        // Runs before anything else reads gravity state, so a true shouldUseGravity wins over a
        // shouldUseCustomGravity set in the inspector.
        EnableGravity(shouldUseGravity);

		GetComponent(out rigidBody);

		// Registration happens once per instance; OnMessage then applies each
		// OnPhysicalBulletInitialise message received through this networked behaviour.
		NetworkBehaviour.Register<OnPhysicalBulletInitialiseMessage>(EInstancedGameMessages.OnPhysicalBulletInitialise, OnMessage);
	}

	protected
	void
	Update() {
		if (IsDead == false) {
			// Keeps the bullet's forward axis on its flight direction while gravity bends the
			// path.
			transform.LookAt(transform.position + rigidbody.velocity.normalized);
		}
	}

	protected
	void
	FixedUpdate() {
        if ((IsDead == false) && (shouldUseCustomGravity == true)) {
            // Manual Euler step: with customGravity (0,-5,0) and a fixed step of 0.02 s, each
            // physics tick lowers the vertical velocity by 0.1.
            rigidbody.velocity += (Vector3)customGravity * Time.fixedDeltaTime;
        }
    }

	protected
	void
	OnTriggerEnter(Collider collision) {
        if (actOnTriggers == true) {
            // With no owner the comparison is against null, which no collider's GameObject equals,
            // so nothing is filtered here.
            GameObject owner = (this.owner == null) ? (null) : (this.owner.gameObject);
            if (collision.gameObject == owner) return;

			var physicalProperties = collision.gameObject.GetComponent<ZS_PhysicsProperties>();
			var health = (physicalProperties != null) ? (physicalProperties.Health) : (null);
            // Also skips colliders on other GameObjects whose health delegate points back to the
            // owner.
            if (health && health.TargetGameObject == owner) return;

            // Subclasses can veto the hit in ShouldDoTrigger before OnTrigger runs.
            if (ShouldDoTrigger(collision, physicalProperties)) {
                OnTrigger(collision, physicalProperties);
            }
        }
    }

	protected
	void
	OnCollisionEnter(Collision collision) {
        // Applies the same owner and health-target filtering as the trigger path, but for solid
        // collisions.
        if (actOnCollisions == true) {
            GameObject owner = (this.owner == null) ? (null) : (this.owner.gameObject);
            if (collision.gameObject == owner) return;

            var physicalProperties = collision.gameObject.GetComponent<ZS_PhysicsProperties>();
            var health = (physicalProperties != null) ? (physicalProperties.Health) : (null);
            if (health && health.TargetGameObject == owner) return;

            if (ShouldDoCollision(collision, physicalProperties)) {
                OnCollision(collision, physicalProperties);
            }
        }
    }

	public
	void
	Initialise(bool shouldSendMessages) {
		OnInitialise(shouldSendMessages);
	}

	/// <summary>
	/// Broadcasts only when shouldSendMessages is true. The message reads the Rigidbody's current
	/// velocity, so this should run after FirePhyisical has set it.
	/// </summary>
	protected virtual
	void
	OnInitialise(bool shouldSendMessages) {
		if (shouldSendMessages) {
			UpdateInitialState();
		}
	}

	private
	bool
	PerformSmallCheck(Collider collider, ZS_PhysicsProperties physicalProperties) {
        // Targets without ZS_PhysicsProperties pass; only an explicit hitSmall.canBeHit of false
        // blocks a small bullet.
        if (physicalProperties != null && (physicalProperties.hitSmall.canBeHit == false)) {
            return(false);
        }
        return(true);
    }

    protected virtual
    bool
    ShouldDoCollision(Collision collision, ZS_PhysicsProperties physicalProperties) {
        if (isThisSmall && (PerformSmallCheck(collision.collider, physicalProperties) == false)) {
            return(false);
        }
        return(true);
    }

    protected virtual
    bool
    ShouldDoTrigger(Collider collider, ZS_PhysicsProperties physicalProperties) {
        if (isThisSmall && (PerformSmallCheck(collider, physicalProperties) == false)) {
            return(false);
        }
        return(true);
    }

    protected virtual
    void
    OnTrigger(Collider collision, ZS_PhysicsProperties physicalProperties) {
	}

    protected virtual
    void
    OnCollision(Collision collision, ZS_PhysicsProperties physicalProperties) {
    }

    public
    void
    FirePhyisical(ZS_ConnectedPlayerObject player, GameObject owner, ZS_Vector3 _direction, float _damage, float _bulletSpeed, float modifierBosses = 1.0f) {
		this.modifierBosses = modifierBosses;
        Fire(player, owner);

        CharacterControl = owner.GetComponent<ZS_CharacterControl>();

        damage = _damage;
		ZS_Vector3 direction = _direction.normalized;
		ZS_Vector3 velocity = direction * _bulletSpeed;
		transform.LookAt(transform.position + velocity);

		rigidbody.velocity = velocity;
	}

    protected
    void
    EnableGravity(bool enable) {
        // Turning built-in gravity on also clears custom gravity, so the two never apply together;
        // turning it off leaves custom gravity as it was.
        rigidbody.useGravity = enable;
        if (enable == true) {
            DisableCustomGravity();
        }
    }

    public
    void
    EnableCustomGravity(bool enabled, ZS_Vector3 gravity) {
        // Disabling custom gravity re-enables built-in gravity rather than leaving the bullet
        // weightless.
        EnableGravity(!enabled);
        if (enabled == true) {
            EnableCustomGravity(gravity);
        }
        else {
            DisableCustomGravity();
        }
    }

    private
    void
    EnableCustomGravity(ZS_Vector3 gravity) {
        customGravity = gravity;
        shouldUseCustomGravity = true;
    }

    private
    void
    DisableCustomGravity() {
        customGravity = ZS_Vector3.zero;
        shouldUseCustomGravity = false;
    }

    private
    void
    UpdateInitialState() {
		// The message comes from the pool and is filled from the live Rigidbody and gravity fields
		// at send time.
		OnPhysicalBulletInitialiseMessage message = ObjectPoolingSystem.GetInstance<OnPhysicalBulletInitialiseMessage>();
		message.Set(rigidbody.velocity, shouldUseCustomGravity, customGravity);
		NetworkBehaviour.SendNetworkMessage(message, true);
	}
	
	private
	void
	OnMessage(OnPhysicalBulletInitialiseMessage message) {
		// Applies the sender's state; built-in gravity is turned off when custom gravity is used,
		// otherwise it is left as set in Awake.
		rigidbody.velocity = message.Velocity;
		if (message.ShouldUseCustomGravity) {
			EnableGravity(false);
			EnableCustomGravity(message.CustomGravity);
		}
		else {
			DisableCustomGravity();
		}
	}
}
