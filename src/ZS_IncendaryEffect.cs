/*
 * Damages objects inside a pooled fire area. Create sets the lifetime, scales the object by the
 * blast radius and initialises a flame container with the owning player, the damage and neutral
 * damage modifiers. Trigger enter and exit events from the collision detector on the same object
 * are forwarded to the container with the owning faction and an invalid player identity. On
 * disable the container releases what it still holds, so pooled reuse starts clean.
 */
using UnityEngine;

public class ZS_IncendaryEffect : ZS_PoolObject, ZS_IOnTriggerEnter3D, GlobalCallbackSystem.CallbackInterface, ZS_IOnTriggerExit3D
{
	// Fields
	[ SerializeField ]
	private ZS_PooledParticleSystem flameEffect;

	[ SerializeField ]
	private ZS_FlameContainer flameContainer = new ZS_FlameContainer ();

	private float blastRadius;
	private float effectDuration;
	private float damage;

	private ZS_CollisionDetection3D collisionDetection;
	private ZS_EFaction owningFaction;

	// Methods
	protected override void Awake ()
	{
		base.Awake ();

		// The collision detector must be on this same object, not on a child, or the Register
		// calls have no target.
		GetComponent ( out collisionDetection );

		collisionDetection.callbackSystem_TriggerEnter.Register ( this );
		collisionDetection.callbackSystem_TriggerExit.Register ( this );
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();

		flameContainer.ResetRefs ();
	}

	public void Create ( ZS_ConnectedPlayerObject player, ZS_EFaction owningFaction, float blastRadius, float effectDuration, float damage, float afterBurnDamage, float burnFromContact, float burnAfterContact )
	{
		this.owningFaction = owningFaction;
		this.blastRadius = blastRadius;
		this.effectDuration = effectDuration;
		this.damage = damage;

		SetLife ( effectDuration );

		// The uniform scale is the blast radius, so the trigger volume grows with it.
		transform.localScale = new ZS_Vector3 ( blastRadius );

		flameContainer.Initialise ( player, damage, gameObject, new ZS_DamageModifiers ( 1f ) );
	}

	public void CollisionDetection_OnTriggerEnter ( ZS_CollisionDetection3D thisObject, Collider other )
	{
		flameContainer.CollisionDetection_OnTriggerEnter ( other, PlayerIdentity.kInvalidPlayerIdentity, owningFaction, damage );
	}

	public void CollisionDetection_OnTriggerExit ( ZS_CollisionDetection3D thisObject, Collider other )
	{
		flameContainer.CollisionDetection_OnTriggerExit ( other, PlayerIdentity.kInvalidPlayerIdentity );
	}
}
