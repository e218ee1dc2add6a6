/*
 * Turns a building into a barbed wire trap. When a collider with physics properties and an effects
 * manager enters its trigger, the building attaches or reuses a non-stacking effect on that
 * manager that slows the target and, depending on faction rules, damages it over time. Each entry
 * is stored as a pooled BarbedWire record in activeEffects. Exits, manager disables, building
 * disable and death remove records and decrement the effect. FixedUpdate walks the records to
 * drive a contact sound and self-damage, and the child animation is told when the list becomes
 * non-empty or empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_BuildingBarbedWire : ZS_BuildingBase, ZS_IOnTriggerEnter3D, GlobalCallbackSystem.CallbackInterface, ZS_IOnTriggerExit3D, ZS_IOnEffectManagerDisable
{
	/// <summary>
	/// Effect placed on a target's effects manager. Because it is non-stacking, later entries into
	/// a manager that already holds one reuse it instead of creating another.
	/// </summary>
	[System.Serializable]
	private class ZS_BarbedWire_Effect : ZS_EffectsManager.ZS_NonStackEffect
	{
		private ZS_BuildingBarbedWire barbedWire;
		private float damage;
		private float speed;
		private ZS_ConnectedPlayerObject player;
		private bool distributeReward;

		/// <summary>
		/// Holds one slowness modifier per slow-down receiver reached in Start, so End can
		/// terminate exactly the modifiers this effect created.
		/// </summary>
		private List<ZS_CharacterSlownessModifier> modifiers = new List<ZS_CharacterSlownessModifier>();
		/// <summary>
		/// Fixed at construction. The building's FixedUpdate reads it to decide whether the wire
		/// also hurts itself.
		/// </summary>
		public bool DoDamage { get; private set; }

		public ZS_BarbedWire_Effect(ZS_ConnectedPlayerObject player, ZS_BuildingBarbedWire barbedWire, float damage, float speed, bool doDamage, bool distributeReward)
		{
			this.player = player;
			this.barbedWire = barbedWire;
			this.damage = damage;
			this.speed = speed;
			this.DoDamage = doDamage;
			this.distributeReward = distributeReward;
		}

		/// <summary>
		/// These helpers are static and shared by every effect instance, so each call site loads
		/// its own data with Set immediately before ForEach.
		/// </summary>
		private static readonly ForeachHelper_SlowDownEnd kSlowDownEndHelper = new ForeachHelper_SlowDownEnd();
		private static readonly ForeachHelper_SlowDownStart kSlowDownStartHelper = new ForeachHelper_SlowDownStart();

		/// <summary>
		/// Creates a modifier at the configured speed for each slow-down receiver, hands it to that
		/// receiver and records it in modifiers.
		/// </summary>
		public override void Start(ZS_EffectsManager _ownedManager)
		{
			base.Start(_ownedManager);

			kSlowDownStartHelper.Set(speed, modifiers);
			ForEach(kSlowDownStartHelper);
		}

		/// <summary>
		/// Undoes Start: for each slow-down receiver, it terminates the modifier owned by that
		/// receiver and drops it from modifiers.
		/// </summary>
		public override void End()
		{
			base.End();

			kSlowDownEndHelper.Set(modifiers);
			ForEach(kSlowDownEndHelper);
		}

		private class ForeachHelper_SlowDownEnd : ForeachHelper<Effects.ZS_IEffect_SlowDown>
		{
			void ForeachHelper<Effects.ZS_IEffect_SlowDown>.Call(Effects.ZS_IEffect_SlowDown effect)
			{
				foreach (ZS_CharacterSlownessModifier modifier in modifiers)
				{
					if (modifier.Owner == effect)
					{
						modifier.Terminate();
						// Removing from the list being enumerated only works because the break
						// leaves before the enumerator advances; continuing the loop would make
						// List throw.
						modifiers.Remove(modifier);
						break;
					}
				}
			}

			private List<ZS_CharacterSlownessModifier> modifiers;

			public void Set(List<ZS_CharacterSlownessModifier> modifiers)
			{
				this.modifiers = modifiers;
			}
		}

		private class ForeachHelper_SlowDownStart : ForeachHelper<Effects.ZS_IEffect_SlowDown>
		{
			void ForeachHelper<Effects.ZS_IEffect_SlowDown>.Call(Effects.ZS_IEffect_SlowDown effect)
			{
				// The receiver is given to the modifier with the speed, and End later matches
				// modifiers by Owner against that same receiver.
				ZS_CharacterSlownessModifier modifier = new ZS_CharacterSlownessModifier(speed, effect);
				effect.SpeedModifierFromEffect(modifier);
				modifiers.Add(modifier);
			}

			private float speed;
			private List<ZS_CharacterSlownessModifier> modifiers;

			public void Set(float speed, List<ZS_CharacterSlownessModifier> modifiers)
			{
				this.speed = speed;
				this.modifiers = modifiers;
			}
		}

		private static readonly TakeDamageFromEffectHelper sHelper = new TakeDamageFromEffectHelper();

		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			// Damage is a per-second rate scaled by frame time, so 20 per second over a 0.05 s
			// update deals 1. A zero or negative rate skips the damage call.
			float damageToDeal = damage * deltaTime;
			if (DoDamage && damageToDeal > 0.0f)
			{
				// Deals buffered physical damage credited to the wire's owning player, with reward
				// distribution as configured.
				sHelper.Set(player, damageToDeal, EDamageType.Physical, EAttackType.Buffered, distributeReward);
				ForEach(sHelper);
			}
		}

		private class TakeDamageFromEffectHelper : ForeachHelper<Effects.ZS_IEffect_TakeDamage>
		{
			private ZS_ConnectedPlayerObject player;
			private float damage;
			private EDamageType damageType;
			private EAttackType attackType;
			private bool distributeReward;

			public void Set(ZS_ConnectedPlayerObject player, float damage, EDamageType damageType, EAttackType attackType, bool distributeReward)
			{
				this.player = player;
				this.damage = damage;
				this.damageType = damageType;
				this.attackType = attackType;
				this.distributeReward = distributeReward;
			}

			void ForeachHelper<Effects.ZS_IEffect_TakeDamage>.Call(Effects.ZS_IEffect_TakeDamage callback)
			{
				callback.TakeDamageFromEffect(player, damage, damageType, attackType, distributeReward);
			}
		}
	}

	/// <summary>
	/// Pooled record of one trigger entry: the manager that entered, the effect applied to it, and
	/// movement tracking that FixedUpdate uses to decide whether the contact sound plays.
	/// </summary>
	[System.Serializable]
	private class BarbedWire : PooledObject
	{
		public ZS_Vector2 lastPos;
		public ZS_EffectsManager manager;
		public ZS_BuildingBarbedWire.ZS_BarbedWire_Effect effect;

		/// <summary>
		/// Captured in Set so log messages can still name the manager after its object is
		/// destroyed.
		/// </summary>
		public string managerName;
		/// <summary>
		/// Counts consecutive FixedUpdate steps in which this entry was seen still. Once it reaches
		/// 5, the entry no longer counts as contact.
		/// </summary>
		public int notMovedSize;

		public void Set(ZS_Vector3 lastPos, ZS_EffectsManager manager, ZS_BuildingBarbedWire.ZS_BarbedWire_Effect effect)
		{
			// Only the horizontal XZ position is kept, so vertical motion never counts as
			// movement.
			this.lastPos = lastPos.XZ;
			this.manager = manager;
			this.effect = effect;
			this.managerName = manager.name;
			this.notMovedSize = 0;
		}
	}

	[SerializeField, HideInInspector] private CachedComponent<ZS_BuildingBarbedWireAnimation> barbedWireAnimation;
	private ZS_BuildingBarbedWireAnimation BarbedWireAnimation => barbedWireAnimation.GetComponent;

	/// <summary>
	/// When false, only targets whose faction is Zombie are damaged; every other target is still
	/// slowed.
	/// </summary>
	[SerializeField] private bool friendlyFire = true;
	[SerializeField] private ZS_CollisionDetection3D collisionDetection;
	[SerializeField] private DatabaseValueFloat _damagePerSecond;
	[SerializeField] private DatabaseValueFloat _slowModifier;
	[SerializeField] private DatabaseValueFloat _selfDamagePerSecond;
	[SerializeField] private DatabaseValueBool distributeReward;
	[SerializeField] private ZS_AudioController inContactSound;

	private static AnimatorVariable kAnimatorInContact = "InContact";
	/// <summary>
	/// Holds one record per trigger entry, so a manager entering through several colliders can have
	/// several records pointing at the same effect.
	/// </summary>
	private List<BarbedWire> activeEffects = new List<BarbedWire>();

	public ZS_BuildingBarbedWire()
	{
		barbedWireAnimation = new CachedComponent<ZS_BuildingBarbedWireAnimation>(this, ESourceOfCachedComponent.GetComponentInChildren, true, true, false, false);
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		GlobalCallbackSystem.OnEffectManagerDisable.Register(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		// Each record gives back the count it added on entry and returns to the pool before the
		// list is cleared.
		foreach (BarbedWire activeEffect in activeEffects)
		{
			activeEffect.effect.Decrement(this);
			activeEffect.Release();
		}
		activeEffects.Clear();
		GlobalCallbackSystem.OnEffectManagerDisable.Unregister(this);
	}

	protected override void OnInstantiate()
	{
		base.OnInstantiate();
		if (collisionDetection != null)
		{
			collisionDetection.callbackSystem_TriggerEnter.Register(this);
			collisionDetection.callbackSystem_TriggerExit.Register(this);
		}
	}

	protected void FixedUpdate()
	{
		// doDamage means at least one scanned record carries a damaging effect; inContact means
		// some target counts as moving against the wire this step.
		bool doDamage = false;
		bool inContact = false;
		int size = activeEffects.Count;

		// remove any that dont exist any more and check if should do damage
		for (int i = 0; i < size; i++)
		{
			BarbedWire activeEffect = activeEffects[i];
			if (activeEffect == null)
			{
				DebugWrapper.LogException("A effect has been deleted somehow");
				activeEffects.RemoveAt(i);
				i--;
				size--;
			}
			else if (activeEffect.manager == null)
			{
				DebugWrapper.LogException($"A manager has been deleted somehow, this is the original name for it '{activeEffect.managerName}'", DebugWrapper.ErrorSeverity.Recoverable);
				activeEffects.RemoveAt(i);
				i--;
				size--;
			}
			else if (activeEffect.effect == null)
			{
				DebugWrapper.LogException($"A effects effect has been deleted somehow, this is the original name for it '{activeEffect.managerName}'");
				activeEffects.RemoveAt(i);
				i--;
				size--;
			}
			else if (activeEffect.effect.DoDamage)
			{
				doDamage = true;
				break;
			}
		}

		for (int i = 0; i < size; i++)
		{
			BarbedWire activeEffect = activeEffects[i];

			ZS_Vector2 pos = ((ZS_Vector3)activeEffect.manager.transform.position).XZ;

			// update is moving
			bool isMoving = (pos - activeEffect.lastPos).sqrMagnitude <= 0.000001f;
			// isMoving is true when the target shifted at most 0.001 units from lastPos (0.000001
			// squared). Such a still target keeps counting as contact for up to 5 steps. A target
			// that moved further resets its counter, counts as contact and updates lastPos. Once
			// one record sets inContact, the remaining records are not evaluated this step.
			if (!inContact)
			{
				if (isMoving)
				{
					if (activeEffect.notMovedSize < 5)
					{
						inContact = true;
						activeEffect.notMovedSize++;
					}
				}
				else
				{
					activeEffect.notMovedSize = 0;
					inContact = true;
					activeEffect.lastPos = pos;
				}
			}
		}

		if (inContactSound)
		{
			bool playing = inContactSound.IsPlaying;
			// The sound is only started or stopped when its state disagrees with inContact, so a
			// sound that is already playing is not restarted every step.
			if (inContact != playing)
			{
				if (inContact)
				{
					inContactSound.Play();
				}
				else
				{
					inContactSound.Stop();
				}
			}
		}

		if (doDamage)
		{
			// Self-damage per fixed step: at 10 per second and a 0.02 s fixed step, the wire loses
			// 0.2 health.
			float damageSelf = (float)_selfDamagePerSecond * Time.fixedDeltaTime;
			if (damageSelf > 0.0f)
			{
				Health.TakeDamage(null, damageSelf, ZS_Vector3.zero, EDamageType.Physical, gameObject, EAttackType.Buffered);
			}
		}
	}

	protected override void OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		base.OnChangeHealth(player, targetHealth, isDead, direction, damage, healthFrom, healthTo, damageType, ownerObject, info);

		// On death, records are dropped as in OnDisable, but here a missing effect is tolerated.
		if(isDead)
		{
			foreach (BarbedWire activeEffect in activeEffects)
			{
				if (activeEffect.effect != null)
				{
					activeEffect.effect.Decrement(this);
				}
				activeEffect.Release();
			}

			activeEffects.Clear();
		}
	}

	/// <summary>
	/// Targets without physics properties or an effects manager are ignored. With friendly fire
	/// off, a target with no faction is logged and gets nothing.
	/// </summary>
	public void CollisionDetection_OnTriggerEnter(ZS_CollisionDetection3D thisObject, Collider other)
	{
		// if other is a thing, else return
		if (other == null)
		{
			DebugWrapper.LogException("other is null");
			return;
		}

		ZS_PhysicsProperties otherProperties = other.GetComponent<ZS_PhysicsProperties>();
		if (otherProperties == null)
		{
			return;
		}

		// Add barbed wire slow down effect to that thing
		ZS_EffectsManager manager = otherProperties.EffectsManager;
		if (manager == null)
		{
			return;
		}

		ZS_BarbedWire_Effect barbedWireEffect;

		// When the manager already has a wire effect, that effect is reused with its original
		// damage and slow settings, and only its count grows.
		if (manager.CanAddEffect<ZS_BarbedWire_Effect>())
		{
			bool doDamage = true;

			if (!friendlyFire)
			{
				ZS_Faction faction = otherProperties.Faction;
				if (faction == null)
				{
					DebugWrapper.LogException("faction is null on object " + UnityUtilities.GetFullName(other));
					return;
				}

				doDamage = faction.Faction == ZS_EFaction.Zombie;
			}


			barbedWireEffect = new ZS_BarbedWire_Effect(OwningPlayer, this, (float)_damagePerSecond, (float)_slowModifier, doDamage, (bool)distributeReward);
			manager.AddEffect(barbedWireEffect);
		}
		else
		{
			barbedWireEffect = manager.GetNonStackEffect<ZS_BarbedWire_Effect>();
		}

		// Every entry increments once, matching the single Decrement made when its record is
		// removed.
		barbedWireEffect.Increment(this);

		BarbedWire newInst = ObjectPoolingSystem.GetInstance<BarbedWire>();
		newInst.Set(manager.transform.position, manager, barbedWireEffect);
		activeEffects.Add(newInst);

		// Only the first record switches the animation on; UpdateActiveEffects switches it off
		// once the list is empty.
		if (activeEffects.Count == 1)
		{
			BarbedWireAnimation.SetAnimationInContact(true);
		}
	}

	/// <summary>
	/// Finds the wire effect on the leaving target's manager and removes every record that uses it
	/// at once.
	/// </summary>
	public void CollisionDetection_OnTriggerExit(ZS_CollisionDetection3D thisObject, Collider other)
	{
		ZS_PhysicsProperties otherProperties = other.GetComponent<ZS_PhysicsProperties>();
		if (otherProperties != null)
		{
			ZS_EffectsManager manager = otherProperties.EffectsManager;
			if (manager)
			{
				ZS_BarbedWire_Effect barbedWireEffect = manager.GetNonStackEffect<ZS_BarbedWire_Effect>();
				if (barbedWireEffect != null)
				{
					RemoveEffect(barbedWireEffect);
				}
			}
		}

		// Called even when nothing was removed, so the animation state is always rechecked.
		UpdateActiveEffects();
	}

	/// <summary>
	/// Removes all records bound to the effect, decrementing once per record and returning each to
	/// the pool. Index and length step back after each removal.
	/// </summary>
	private void RemoveEffect(ZS_BarbedWire_Effect effect)
	{
		int length = activeEffects.Count;

		for (int i = 0; i < length; i++)
		{
			BarbedWire activeEffect = activeEffects[i];
			if (activeEffect.effect == effect)
			{
				activeEffect.effect.Decrement(this);
				activeEffects.RemoveAt(i);
				activeEffect.Release();
				i--;
				length--;
				continue;
			}
		}

		UpdateActiveEffects();
	}

	/// <summary>
	/// Runs the same sweep keyed by manager, triggered when an effects manager reports it is being
	/// disabled.
	/// </summary>
	private void RemoveManager(ZS_EffectsManager manager)
	{
		int length = activeEffects.Count;

		for (int i = 0; i < length; i++)
		{
			BarbedWire activeEffect = activeEffects[i];
			if (activeEffect.manager == manager)
			{
				activeEffect.effect.Decrement(this);
				activeEffects.RemoveAt(i);
				activeEffect.Release();
				i--;
				length--;
				continue;
			}
		}

		UpdateActiveEffects();
	}

	private void UpdateActiveEffects()
	{
		if (activeEffects.Count == 0)
		{
			BarbedWireAnimation.SetAnimationInContact(false);
		}
	}

	void ZS_IOnEffectManagerDisable.OnEffectManagerDisable(ZS_EffectsManager manager)
	{
		RemoveManager(manager);
	}
}
