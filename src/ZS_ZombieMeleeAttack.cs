/*
 * Runs a zombie's light melee attack. AttackStart and AttackEnd toggle the animator's melee bool,
 * and animator events then drive AttackStarted and AttackEnded. Those advance a per-zombie
 * animation pattern, raise the character's weight for the duration of the swing, and notify
 * listeners through two callback systems. Trigger enter and exit events from a collision detector
 * keep a list of colliders currently in reach. DoDamage hits the closest hostile one. The host
 * broadcasts pattern-index changes, and clients apply them through OnMessage, so every peer plays
 * the same swing.
 */
using System;
using UnityEngine;

public class ZS_ZombieMeleeAttack : ZS_ZombieAttack, ZS_IOnTriggerEnter3D, GlobalCallbackSystem.CallbackInterface, ZS_IOnTriggerExit3D, ZS_IZombieSpawned, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, ZS_IEnemyAttackSpeedModifier, ZS_IOnRequestSync
{
	/// <summary>
	/// Base value for the animator's AttackSpeed parameter. UpdateAttackSpeed multiplies it by
	/// attackSpeedExtraModifier before writing it.
	/// </summary>
	[UnityEngine.SerializeField]
	private DatabaseValueFloat attackSpeed;

	[UnityEngine.HeaderAttribute("Light")]
	[UnityEngine.SerializeField]
	private ZS_CollisionDetection3D collisionDetection;

	[UnityEngine.SerializeField]
	private DatabaseValueFloat attackDamageLight;

	[UnityEngine.SerializeField]
	private DatabaseValueFloat attackDamageLightCharacterMod;

	[UnityEngine.SerializeField]
	private DatabaseValueFloat attackDamageLightBuildingMod;

	/// <summary>
	/// Fired from the animator-driven AttackStarted and AttackEnded, so it follows the actual swing
	/// animation.
	/// </summary>
	public CallbackSystem<ZS_IOnZombieMeleeAttackStartEnd> OnZombieMeleeAttackStartEnd;

    /// <summary>
    /// Fired as soon as AttackStart or AttackEnd is called, before the animator reacts. The size
    /// changer listens here.
    /// </summary>
    public CallbackSystem<ZS_IOnZombieMeleeAttackStartEndCalled> OnZombieMeleeAttackStartEndCalled;
    [UnityEngine.SerializeField]
	private ZS_ZombieMeleeAttack.AttackPattern attackPattern;

	[UnityEngine.SerializeField]
	[UnityEngine.HideInInspector]
	private CachedComponent<ZS_Faction> faction;

	public ZS_ZombieMeleeAttack()
    {
		// Resolves the ZS_Faction on this same object. GetValidTarget and GetClosestTarget use it
		// to judge hostility.
		faction = new CachedComponent<ZS_Faction>(this, ESourceOfCachedComponent.This, true, true, false, false);
	}

	/// <summary>
	/// Only the damage amount is scaled by DamageModifier. The character and building modifiers
	/// below are returned unscaled.
	/// </summary>
	public float DamageLight
	{
		get
		{
			return this.attackDamageLight * this.DamageModifier;
		}
	}

	public float DamageLightCharacterMod
	{
		get
		{
			return this.attackDamageLightCharacterMod;
		}
	}

	public float DamageLightBuildingMod
	{
		get
		{
			return this.attackDamageLightBuildingMod;
		}
	}

	public ZS_Faction Faction
	{
		get
		{
			return this.faction.GetComponent;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Animator events are only hooked when a pattern is used. The index message is registered
		// either way, so clients can still receive host updates.
		if (this.attackPattern.applyPattern)
		{
			AnimatorEvents animatorEvents = base.CharacterControl.AnimatorEvents;
			animatorEvents.ListenForEvent("Attack_Started", new UnityEngine.Events.UnityAction(this.AttackStarted));
			animatorEvents.ListenForEvent("Attack_Ended", new UnityEngine.Events.UnityAction(this.AttackEnded));
		}
		base.CharacterControl.Register<ZS_ZombieMeleeAttack.OnAttackIndexChangedMessage>(EInstancedGameMessages.MeleeAttackIndexChanged, new UnityEngine.Events.UnityAction<ZS_ZombieMeleeAttack.OnAttackIndexChangedMessage>(this.OnMessage));
	}

	/// <summary>
	/// Running product of every ApplyAttackSpeedModifier call since the last OnEnable.
	/// </summary>
	private float attackSpeedExtraModifier = 1f;

	protected void Start()
	{
		if (this.attackPattern.applyPattern)
		{
			this.ApplyPatternIndex();
		}
		if (this.collisionDetection != null)
		{
			this.collisionDetection.callbackSystem_TriggerEnter.Register(this);
			this.collisionDetection.callbackSystem_TriggerExit.Register(this);
		}
		// Covers zombies that already exist when this starts. Ones spawned later are handled by
		// ZombieSpawned.
		foreach (ZS_ZombieController zs_ZombieController in SingletonBase<ZS_ZombieManagerClient>.Instance.Zombies)
		{
			this.IgnoreCollisions(zs_ZombieController, this.collisionDetection);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Dropping accumulated modifiers on re-enable means a pooled zombie does not inherit a
		// previous life's speed changes.
		this.attackSpeedExtraModifier = 1f;
		this.UpdateAttackSpeed();
		// Only the stored index is reset here. The animator's AttackIndex changes at the next
		// ApplyPatternIndex call.
		this.attackPattern.patternIndex = 0;
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IZombieSpawned>.Register(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnRequestSync>.Register(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IZombieSpawned>.Unregister(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnRequestSync>.Unregister(this);
		// A disabled attack must not leave the animator in the attack state. Any pending
		// doneCallback is dropped without being invoked.
		base.CharacterControl.CharacterReceiver.Bool_MeleeAttack(false);
		this.doneCallback = null;
		this.ActiveTargets.Clear();
	}

	private void UpdateAttackSpeed()
	{
		base.CharacterControl.AnimatorEvents.SetFloat(ref ZS_ZombieMeleeAttack.kAnimatorAttackSpeed, this.attackSpeed * this.attackSpeedExtraModifier);
	}

	void ZS_IEnemyAttackSpeedModifier.ApplyAttackSpeedModifier(float modifier)
	{
		// Modifiers stack multiplicatively. For example, with attackSpeed 1.2, two calls with 0.5
		// give 1.2 × 0.25 = 0.3.
		this.attackSpeedExtraModifier *= modifier;
		this.UpdateAttackSpeed();
	}

	void ZS_IZombieSpawned.ZombieSpawned(ZS_ZombieController zombie)
    {
		IgnoreCollisions(zombie, collisionDetection);
	}

	/// <summary>
	/// Makes every known collider of the given zombie ignore every collider of our detector, so
	/// other zombies never enter activeTargets. It skips the work if there is no detector or either
	/// zombie is dead.
	/// </summary>
	private void IgnoreCollisions(ZS_ZombieController zombie, ZS_CollisionDetection3D collisionDetection)
	{
		if (collisionDetection == null || zombie.Health.IsDead || base.CharacterControl.Health.IsDead)
		{
			return;
		}
		foreach (Collider zombieCollider in zombie.KnownColliders)
		{
			foreach (Collider collider in collisionDetection.OurColliders)
			{
				UnityEngine.Physics.IgnoreCollision(zombieCollider, collider, true);
			}
		}
	}

	public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<UnityEngine.Collider, ZS_PhysicsProperties>> ActiveTargets
	{
		get
		{
			return this.activeTargets;
		}
	}

	void ZS_IOnTriggerEnter3D.CollisionDetection_OnTriggerEnter(ZS_CollisionDetection3D thisObject, Collider other)
	{
		// Only colliders whose GameObject carries ZS_PhysicsProperties are tracked. Nothing
		// prevents the same collider being added twice.
		ZS_PhysicsProperties component = other.gameObject.GetComponent<ZS_PhysicsProperties>();
		if (component != null)
		{
			this.activeTargets.Add(new System.Collections.Generic.KeyValuePair<Collider, ZS_PhysicsProperties>(other, component));
		}
	}

	void ZS_IOnTriggerExit3D.CollisionDetection_OnTriggerExit(ZS_CollisionDetection3D thisObject, Collider other)
	{
		// Removes just the first entry for this collider, then stops.
		for (int i = 0; i < this.activeTargets.Count; i++)
		{
			if (this.activeTargets[i].Key == other)
			{
				this.activeTargets.RemoveAt(i);
				return;
			}
		}
	}

	private void ApplyPatternIndex()
    {
		// The wrapped value is written back, so the index that is stored, sent to clients and used
		// to read pattern are all the same.
		attackPattern.patternIndex = attackPattern.patternIndex.WrapNumber(0, attackPattern.pattern.Length);
		var attackAnimIndex = attackPattern.pattern[attackPattern.patternIndex];
		this.CharacterControl.AnimatorEvents.SetInt(ref ZS_ZombieMeleeAttack.kAnimatorAttackIndex, attackAnimIndex);
		// Subclasses receive the animation value taken from pattern, not the pattern index.
		OnApplyPatternIndex(attackAnimIndex);
	}

	protected virtual void OnApplyPatternIndex(int index)
	{
	}

	protected virtual void AttackStarted()
	{
		// Advance before applying, so each new swing plays the next entry of the pattern.
		this.attackPattern.patternIndex++;
		this.ApplyPatternIndex();
		if (PlatformIntegrationBase.Matchmaking.AreWeHostAndShouldSendMessages)
		{
			ZS_ZombieMeleeAttack.OnAttackIndexChangedMessage instance = ObjectPoolingSystem.GetInstance<ZS_ZombieMeleeAttack.OnAttackIndexChangedMessage>();
			instance.Set(this.attackPattern.patternIndex);
			base.CharacterControl.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Clients, instance, true, EMessageReliability.Reliable);
		}
		// SetWeight's return value is kept so AttackEnded can restore it after the swing.
		this.previousWeight = base.CharacterControl.SetWeight(this.attackingWeight);
		if (this.OnZombieMeleeAttackStartEnd.ShouldCall())
		{
			ZS_OnZombieMeleeAttackStartHelper instance2 = ObjectPoolingSystem.GetInstance<ZS_OnZombieMeleeAttackStartHelper>();
			instance2.Update();
			this.OnZombieMeleeAttackStartEnd.Call(instance2);
			instance2.Release();
		}
	}

	protected virtual void AttackEnded()
	{
		base.CharacterControl.SetWeight(this.previousWeight);
		// Cleared so a stray second AttackEnded has no stored weight left to restore.
		this.previousWeight = 0f;
		if (this.OnZombieMeleeAttackStartEnd.ShouldCall())
		{
			ZS_OnZombieMeleeAttackEndHelper instance = ObjectPoolingSystem.GetInstance<ZS_OnZombieMeleeAttackEndHelper>();
			instance.Update();
			this.OnZombieMeleeAttackStartEnd.Call(instance);
			instance.Release();
		}
	}

	protected virtual void Attack(ZS_PhysicsProperties physics, ZS_HealthDelegate target)
	{
		// The hit direction points from this zombie towards the target, normalized. Both modifiers
		// gain the current wave's increases on top of the configured values.
		target.TakeDamage(null, this.DamageLight, (target.transform.position - base.transform.position).normalized, EDamageType.Physical, base.gameObject, EAttackType.Direct, false, this.DamageLightCharacterMod + ZS_WaveSystemClient.GetCharacterModifierIncrease(), this.DamageLightBuildingMod + ZS_WaveSystemClient.GetBuildingModifierIncrease(), 1f);
	}

	/// <summary>
	/// Also exposed in the inspector's context menu. It does nothing and returns false outside play
	/// mode.
	/// </summary>
	[ContextMenu("AttackStart")]
	public bool AttackStart()
    {
		if (Application.isPlaying)
		{
			if (this.OnZombieMeleeAttackStartEndCalled.ShouldCall())
			{
				ZS_OnZombieMeleeAttackStartCalledHelper instance = ObjectPoolingSystem.GetInstance<ZS_OnZombieMeleeAttackStartCalledHelper>();
				instance.Update();
				this.OnZombieMeleeAttackStartEndCalled.Call(instance);
				instance.Release();
			}
			ZS_AnimationCharacterReceiver characterReceiver = base.CharacterControl.CharacterReceiver;
			// Listeners are notified before the animator bool is set, so the size changer can
			// enlarge the hitbox first.
			this.attacking = true;
			characterReceiver.Bool_MeleeAttack(true);
			return true;
		}
		return false;
	}

	[ContextMenu("AttackEnd")]
	public bool AttackEnd()
	{
		if (Application.isPlaying)
		{
			if (this.OnZombieMeleeAttackStartEndCalled.ShouldCall())
			{
				ZS_OnZombieMeleeAttackEndCalledHelper instance = ObjectPoolingSystem.GetInstance<ZS_OnZombieMeleeAttackEndCalledHelper>();
				instance.Update();
				this.OnZombieMeleeAttackStartEndCalled.Call(instance);
				instance.Release();
			}
			base.CharacterControl.CharacterReceiver.Bool_MeleeAttack(false);
			if (this.doneCallback != null)
			{
				this.doneCallback();
				this.doneCallback = null;
			}
		}
		return false;
	}

	/// <summary>
	/// The callback is stored only when the attack actually started, that is, in play mode.
	/// </summary>
	public void AttackStart(Action doneCallback)
	{
		if (this.AttackStart())
		{
			this.doneCallback = doneCallback;
		}
	}

	public override void OnBehaviourExit(string state)
	{
		base.OnBehaviourExit(state);
		// Leaving the "attack" behaviour state ends the attack. This clears the animator bool and
		// fires any stored doneCallback.
		if (state == "attack")
		{
			this.AttackEnd();
		}
	}

	/// <summary>
	/// Only the closest hostile target that has a Health is hit. Nothing happens if no target in
	/// reach qualifies.
	/// </summary>
	public override void DoDamage()
    {
		ZS_PhysicsProperties closestTarget = GetClosestTarget();
		if (closestTarget != null && closestTarget.Health != null)
		{
			ZS_HealthDelegate health = closestTarget.Health;
			Attack(closestTarget, health);
		}
	}

	/// <summary>
	/// Returns the first hostile entry in list order, not the nearest. Entries whose collider was
	/// destroyed, or whose properties or faction are missing, are skipped.
	/// </summary>
	public ZS_PhysicsProperties GetValidTarget()
	{
		ZS_PhysicsProperties result = null;
		ZS_EFaction faction = this.Faction.Faction;
		foreach (System.Collections.Generic.KeyValuePair<Collider, ZS_PhysicsProperties> keyValuePair in this.ActiveTargets)
		{
			if (!(keyValuePair.Key == null))
			{
				ZS_PhysicsProperties value = keyValuePair.Value;
				if (!(value == null))
				{
					ZS_Faction faction2 = value.Faction;
					if (!(faction2 == null))
					{
						bool flag = false;
						if (ZS_FactionManager.Attitude(faction, faction2.Faction) == ZS_EFactionAttitude.Hostile)
						{
							result = value;
							flag = true;
						}
						if (flag)
						{
							break;
						}
					}
				}
			}
		}
		return result;
	}

	public ZS_PhysicsProperties GetClosestTarget()
    {
		ZS_PhysicsProperties result = null;
		float closestDistance = float.MaxValue;
		ZS_EFaction faction = this.Faction.Faction;
		foreach (System.Collections.Generic.KeyValuePair<Collider, ZS_PhysicsProperties> keyValuePair in this.ActiveTargets)
		{
			// Unity's overloaded == treats destroyed colliders as null, so stale entries left in
			// the list are passed over.
			if (!(keyValuePair.Key == null))
			{
				ZS_PhysicsProperties value = keyValuePair.Value;
				if (!(value == null) && !(value.Faction == null) && ZS_FactionManager.Attitude(faction, value.Faction.Faction) == ZS_EFactionAttitude.Hostile)
				{
					// Straight-line distance between transform positions, not collider bounds.
					float magnitude = (base.transform.position - value.transform.position).magnitude;
					// Strict less-than, so on equal distance the earlier entry in activeTargets
					// wins.
					if (magnitude < closestDistance)
					{
						closestDistance = magnitude;
						result = value;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Sends the current index only to the requesting player, letting a late joiner match the
	/// host's pattern position.
	/// </summary>
	void ZS_IOnRequestSync.OnRequestSync(PlayerIdentity player)
	{
		ZS_ZombieMeleeAttack.OnAttackIndexChangedMessage instance = ObjectPoolingSystem.GetInstance<ZS_ZombieMeleeAttack.OnAttackIndexChangedMessage>();
		instance.Set(this.attackPattern.patternIndex);
		base.CharacterControl.SendNetworkMessage(player, instance, true, EMessageReliability.Reliable);
	}

	private void OnMessage(ZS_ZombieMeleeAttack.OnAttackIndexChangedMessage message)
	{
		// The host's index replaces ours and is applied immediately, wrapping included.
		this.attackPattern.patternIndex = message.Index;
		this.ApplyPatternIndex();
	}

	private static AnimatorVariable kAnimatorAttackIndex = "AttackIndex";

	private static AnimatorVariable kAnimatorAttackSpeed = "AttackSpeed";

	private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Collider, ZS_PhysicsProperties>> activeTargets = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Collider, ZS_PhysicsProperties>>();

    [UnityEngine.SerializeField]
    private float attackingWeight = 1000000f;
	private float previousWeight;

	/// <summary>
	/// Pooled network message that carries the pattern index from host to clients.
	/// </summary>
	private class OnAttackIndexChangedMessage : InstancedGameMessage
	{
		public int Index
		{
			get
			{
				return this.index;
			}
			set
			{
				// Only the low 8 bits of the index are stored and sent. For example, 257 becomes
				// 1.
				this.index = (byte)value;
			}
		}

		public OnAttackIndexChangedMessage() : base(EInstancedGameMessages.MeleeAttackIndexChanged)
		{
		}

		public void Set(int index)
		{
			this.Index = index;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			parser.Serialize(ref this.index, "index");
		}

		private byte index;
	}

    /// <summary>
    /// Per-attack animation sequence. patternIndex is not serialized, so it exists only at runtime
    /// and is reset in OnEnable.
    /// </summary>
    [Serializable]
	private struct AttackPattern
	{
		public bool applyPattern;
		public int[] pattern;
		[NonSerialized]
		public int patternIndex;
	}
}
