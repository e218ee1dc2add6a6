/*
 * Keeps an aura around this character and applies a shared, slowing and damaging scream effect to
 * players inside a distance range. FixedUpdate turns distance into enter and exit events: the host
 * checks every living player, other clients check only their own local player. Entering adds a
 * reference to one non-stacking effect per player, and leaving removes it. affectedTargets records
 * each (player, effect) pair this component referenced, so disabling, this character's death or a
 * player's death can undo exactly those references. The nested effect uses the nearest active
 * owner to set slowness, damage and shake each tick, and Update scales the aura by the strongest
 * percentage among targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ZS_CharacterControl))]
public class ZS_NunScreamAttack : ZS_MonoBehaviour, ZS_IOnCharacterDied, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface, ZS_IEnemyDamageModifier, Effects.ZS_IDisableOwner, ZS_EffectsManager.ZS_IEffect, ZS_IOnPlayerDied
{
	[SerializeField] private ZS_PooledParticleSystem nunAura;
	/// <summary>
	/// Instance spawned from nunAura in OnEnable and parented here; on death it is given five
	/// seconds of life and the reference is dropped.
	/// </summary>
	ZS_PooledParticleSystem spawnedAura;
	[SerializeField]
	private RangeDatabase _auraSize;
	[SerializeField]
	private RangeDatabase _distanceRange;
	[SerializeField]
	private RangeDatabase _slowness;
	[SerializeField]
	private DatabaseValueFloat _screamDamage;
	/// <summary>
	/// Starts at 1 so Damage equals _screamDamage until ApplyDamageModifier replaces it; the new
	/// value overwrites the old one rather than multiplying it.
	/// </summary>
	float screamDamageModifier = 1;
	
	
	/// <summary>
	/// Read only when SetNunEffect builds a new effect, which stores the number, so later modifier
	/// changes do not reach effects already running.
	/// </summary>
	public float Damage { get { return _screamDamage * screamDamageModifier; } }

	/// <summary>
	/// Blocks FixedUpdate range checks after this character dies; OnEnable sets it back to false.
	/// </summary>
	private bool isDead = false;

	/// <summary>
	/// One entry per Attack call, keyed by player, holding the effect this component incremented
	/// for that player.
	/// </summary>
	List<KeyValuePair<ZS_PlayerControl, ZS_NunScreamAttack.ZS_EffectNunScream>> affectedTargets = new List<KeyValuePair<ZS_PlayerControl, ZS_EffectNunScream>>();
	ZS_ZombieController zombieController;

	protected void Awake()
	{
		GetComponent(out zombieController);
		// Registered once in Awake rather than in OnEnable, so the death callback stays attached
		// across disable and enable.
		GetComponent<ZS_CharacterControl>().callback_OnCharacterDied.Register(this);
	}

	protected override void OnValidate()
	{
		base.OnValidate();


	}

	protected void OnEnable()
	{
		// Kills any aura left from an earlier enable so two auras never stack on the same
		// character.
		if (spawnedAura != null)
        {
			spawnedAura.Kill();
        }
		spawnedAura = ZS_GlobalPoolingSystem.SpawnPrefab(nunAura, ZS_Vector3.zero, Quaternion.identity, transform);

		// Clears all tracking so a re-enabled instance starts with no targets and treats every
		// in-range player as newly entering.
		affectedTargets.Clear();
		existingPlayers.Clear();
		nextPlayers.Clear();
		isDead = false;
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerDied>.Register(this);
	}

	protected void OnDisable()
	{
		// Drops every reference this component holds before it stops ticking, so no effect keeps
		// counting it as an owner.
		DisableAllEffects();
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerDied>.Unregister(this);
	}

	protected void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.1f);
		Gizmos.DrawSphere(transform.position, _distanceRange.max);
		Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
		Gizmos.DrawWireSphere(transform.position, _distanceRange.max);
		Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.1f);
		Gizmos.DrawSphere(transform.position, _distanceRange.min);
		Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
		Gizmos.DrawWireSphere(transform.position, _distanceRange.min);
	}

	protected void Update()
	{
		if (spawnedAura != null)
        {
			// With no targets this stays 0; each target's Percentage is clamped to 0..1 before the
			// maximum is taken.
			float percMax = 0f;
			foreach (var iter in affectedTargets)
            {
				percMax = Mathf.Max(percMax, Mathf.Clamp(iter.Value.Percentage, 0.0f, 1.0f));
			}
			float scaleFactor = UnityUtilities.ApplyPercentage(percMax, _auraSize.min, _auraSize.max);
			spawnedAura.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        }
	}

	protected void FixedUpdate()
	{
		if (isDead)
			return;

		if (SingletonBase<ZS_PlayerManagerClient>.Instance == null)
		{
			return;
		}

		// Only the host evaluates every player; a client evaluates just its local player.
		if (PlatformIntegrationBase.Matchmaking.AreWeHost)
		{
			// For each player. Check if they are within range. If so, apply effect
			foreach (ZS_PlayerControl player in SingletonBase<ZS_PlayerManagerClient>.Instance.Player)
			{
				if (player.Health.IsDead)
					continue;

				Vector3 length = player.CharacterControl.transform.position - transform.position;
				bool isInRange = length.magnitude <= _distanceRange.max;
				// existingPlayers holds the players that were in range at the previous tick, so
				// comparing against it makes edge events like a trigger enter and exit.
				bool stillExists = existingPlayers.Contains(player);

				if (stillExists && !isInRange)
				{
					CollisionDetection_OnTriggerExit(player.EffectsManager);
				}
				else if (!stillExists && isInRange)
				{
					CollisionDetection_OnTriggerEnter(player, player.EffectsManager);
				}

				// In-range players are gathered in nextPlayers and swapped in after the loop, so
				// existingPlayers is not changed while Contains is still being checked. Dead
				// players are skipped, so they fall out of the list without an exit call, and
				// OnPlayerDied releases their effect.
				if (isInRange)
					nextPlayers.Add(player);
			}

			existingPlayers.Clear();
			existingPlayers.AddRange(nextPlayers);
			nextPlayers.Clear();
		}
		else
		{
			ZS_PlayerControl player = GetPlayer();
			// With no living local player the distance stays at MaxValue, so isInRange is false.
			// Null is never added to existingPlayers, so no exit call is made either.
			float distance = float.MaxValue;

			if (player != null)
			{
				distance = (player.CharacterControl.transform.position - transform.position).magnitude;
			}

			bool isInRange = distance <= _distanceRange.max;
			bool stillExists = existingPlayers.Contains(player);

			if (stillExists && !isInRange)
			{
				CollisionDetection_OnTriggerExit(player.EffectsManager);
			}
			else if (!stillExists && isInRange)
			{
				CollisionDetection_OnTriggerEnter(player, player.EffectsManager);
			}

			existingPlayers.Clear();
			if (isInRange)
				existingPlayers.Add(player);
		}
	}

	/// <summary>
	/// Returns the first player whose owner is the current one, or null when that player is dead or
	/// none matches.
	/// </summary>
	ZS_PlayerControl GetPlayer()
	{
		foreach (ZS_PlayerControl player in SingletonBase<ZS_PlayerManagerClient>.Instance.Player)
		{
			if (player.CharacterControl.Owner.IsCurrent)
			{
				if (player.Health.IsDead)
					break;

				return player;
			}
		}
		return null;
	}

	void ZS_IEnemyDamageModifier.ApplyDamageModifier(float modifier)
	{
		screamDamageModifier = modifier;
	}
	private void DisableAllEffects()
	{
		foreach (var target in affectedTargets)
		{
			// Only decrements each reference; unlike OnPlayerDied, it does not call RemoveEffect.
			target.Value.Decrement(this);
		}
		affectedTargets.Clear();
	}

	void Attack(ZS_PlayerControl player, ZS_EffectsManager effectsManager)
	{
		ZS_NunScreamAttack.ZS_EffectNunScream effect;
		// If the manager accepts a new effect, one is created; otherwise the existing non-stack
		// instance is reused, so several screamers share one effect per player.
		if(effectsManager.CanAddEffect<ZS_EffectNunScream>())
        {
			effect = SetNunEffect(effectsManager);
        }
		else
        {
			effect = effectsManager.GetNonStackEffect<ZS_EffectNunScream>();
        }
		
		effect.Increment(this);
		affectedTargets.Add(new KeyValuePair<ZS_PlayerControl, ZS_EffectNunScream>(player, effect));
    }

	ZS_EffectNunScream SetNunEffect(ZS_EffectsManager effectsManager)
    {
		// The player argument is null, so TakeDamageHelper passes null as the damage source. The
		// constructor already lists this component among the active owners.
		ZS_EffectNunScream effect = new ZS_EffectNunScream(null, Damage,_distanceRange, this, _slowness);
		effectsManager.AddEffect(effect);
		return effect;
	}

	public void CollisionDetection_OnTriggerEnter(ZS_PlayerControl player, ZS_EffectsManager effectManager)
    {
		// Players whose manager has no ZS_INunScream receivers are not attacked or recorded,
		// though FixedUpdate still tracks them as in range.
		if (effectManager.AnyReceiversFor<Effects.ZS_INunScream>())
		{
			Attack(player, effectManager);
		}
	}

	public void CollisionDetection_OnTriggerExit(ZS_EffectsManager effectManager)
	{
		if (effectManager.AnyReceiversFor<Effects.ZS_INunScream>())
        {
			ZS_EffectNunScream effect = effectManager.GetNonStackEffect<ZS_EffectNunScream>();
			// No effect on this manager means there is no reference to release.
			if (effect == null)
				return;
			
			effect.Decrement(this);

			// Each player has one shared effect, so matching by effect finds this player's entry;
			// only the first match is removed.
			for (int i = 0; i < affectedTargets.Count; i++)
			{
				if (affectedTargets[i].Value == effect)
				{
					affectedTargets.RemoveAt(i);
					break;
				}
			}
		}
	}

	void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
	{
		// The aura is left to live five more seconds and is then no longer touched by this
		// component; OnEnable spawns a fresh one.
		if (spawnedAura != null)
		{
			spawnedAura.SetLife(5.0f);
			spawnedAura = null;
		}
		isDead = true;
		DisableAllEffects();
	}

    void Effects.ZS_IDisableOwner.OnPlayerDisableCancel(MonoBehaviour owner)
    {
    }

    /// <summary>
    /// Releases this component's reference for the dead player and removes the effect from their
    /// manager once its reference count reaches zero.
    /// </summary>
    void ZS_IOnPlayerDied.OnPlayerDied(ZS_PlayerControl player, EDamageType damageType)
    {
		for (int i = 0; i < affectedTargets.Count; i++)
		{
			var target = affectedTargets[i];
			if (target.Key == player)
			{
				target.Value.Decrement(this);
				if (target.Value.RefCount == 0)
					player.EffectsManager.RemoveEffect(target.Value);

				affectedTargets.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// existingPlayers is the in-range set from the last tick; nextPlayers is scratch space the
	/// host path fills during the loop.
	/// </summary>
	List<ZS_PlayerControl> existingPlayers = new List<ZS_PlayerControl>();
	List<ZS_PlayerControl> nextPlayers = new List<ZS_PlayerControl>();


	/// <summary>
	/// One instance per player's effects manager, shared by every screamer affecting that player;
	/// activeOwners lists the components currently contributing.
	/// </summary>
	private class ZS_EffectNunScream : ZS_EffectsManager.ZS_NonStackEffect
    {
		private float screamDamage;
		private RangeDatabase distanceRange;

		private RangeDatabase slowness;
		private ZS_ConnectedPlayerObject player;
		private ZS_CharacterSlownessModifier modifier;
		public float Percentage { get; private set; }

		List<ZS_NunScreamAttack> activeOwners = new List<ZS_NunScreamAttack>();
		public ZS_EffectNunScream(ZS_ConnectedPlayerObject player, float screamDamage, RangeDatabase distanceRange, ZS_NunScreamAttack owner, RangeDatabase slowness)
        {
			this.player = player;
			this.screamDamage = screamDamage;
			this.distanceRange = distanceRange;
			this.slowness = slowness;
			this.activeOwners.Add(owner);
		}

        /// <summary>
        /// Keeps activeOwners in step with the contexts passed to the base class, so Update
        /// measures only owners that still hold a reference.
        /// </summary>
        protected override void AddContext(object context)
        {
            base.AddContext(context);

			if (context is ZS_NunScreamAttack)
				activeOwners.Add(context as ZS_NunScreamAttack);
        }
		protected override void RemoveContext(object context)
		{
			base.RemoveContext(context);

			if (context is ZS_NunScreamAttack)
				activeOwners.Remove(context as ZS_NunScreamAttack);
		}

		/// <summary>
		/// Attaches a slowness modifier starting at 1.0 to slowdown receivers, then signals
		/// ScreamStart to scream receivers.
		/// </summary>
		public override void Start(ZS_EffectsManager _ownedManager)
		{
			base.Start(_ownedManager);

			CallOn((Effects.ZS_IEffect_SlowDown effect) =>
			{
				modifier = new ZS_CharacterSlownessModifier(1.0f, effect);
				effect.SpeedModifierFromEffect(modifier);
			});

			sScreamHelper.Set(true);
			ForEach<Effects.ZS_INunScream>(sScreamHelper);
		}

		/// <summary>
		/// Reverses Start: terminates the slowness modifier and signals ScreamEnd.
		/// </summary>
		public override void End()
		{
			base.End();
			
			CallOn((Effects.ZS_IEffect_SlowDown effect) =>
			{
				effect.SpeedModiferFromEffectTerminate(modifier);
				modifier = null;
			});

			sScreamHelper.Set(false);
			ForEach<Effects.ZS_INunScream>(sScreamHelper);
		}
		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			// The nearest owner sets the strength; squared distances are compared so only the
			// winning one needs a square root.
			float minSqDist = float.PositiveInfinity;
			foreach (var owner in activeOwners)
			{
				float sqDist = (owner.transform.position - ownedManager.transform.position).sqrMagnitude;

				if (sqDist < minSqDist)
					minSqDist = sqDist;
			}

			if(minSqDist != float.PositiveInfinity)
            {
				float dist = Mathf.Sqrt(minSqDist);
				// The raw Percentage goes to the shake receivers and to the owners' aura scaling,
				// while the clamped copy drives slowness and damage.
				Percentage = UnityUtilities.CalculatePercentage(dist, distanceRange.max, distanceRange.min);
				float clampedPercutage = Mathf.Clamp(Percentage, 0.0f, 1.0f);
				
				modifier.Modifier = UnityUtilities.ApplyPercentage(clampedPercutage, slowness.max, slowness.min);

				// Scaled by deltaTime, so screamDamage is damage per second at full strength. For
				// example, 20 × 0.02 × 0.5 gives 0.2 for that tick.
				sTakeDamageHelper.Set(player, screamDamage * deltaTime * clampedPercutage);
				ForEach<Effects.ZS_IEffect_TakeDamage>(sTakeDamageHelper);

				sNunScreamHelper.Set(Percentage);
				ForEach<Effects.ZS_INunScream>(sNunScreamHelper);
			}
            else
            {
				Debug.LogError("There are no valid active owners her :(");
            }
		}

		/// <summary>
		/// Static helpers shared by all effect instances; each is Set immediately before its
		/// ForEach and is reused instead of being allocated on every call.
		/// </summary>
		private static readonly TakeDamageHelper sTakeDamageHelper = new TakeDamageHelper();
		private static readonly NunScreamHelper sNunScreamHelper = new NunScreamHelper();
		private static readonly ScreamHelper sScreamHelper = new ScreamHelper();
        private class TakeDamageHelper : ForeachHelper<Effects.ZS_IEffect_TakeDamage>
		{
			ZS_ConnectedPlayerObject player;
			float damage;

			public void Set(ZS_ConnectedPlayerObject player, float damage)
			{
				this.player = player;
				this.damage = damage;
			}
			void ForeachHelper<Effects.ZS_IEffect_TakeDamage>.Call(Effects.ZS_IEffect_TakeDamage effect)
			{
				effect.TakeDamageFromEffect(player, damage, EDamageType.Physical, EAttackType.Buffered, false);
			}
		}


		private class ScreamHelper : ForeachHelper<Effects.ZS_INunScream>
		{
			bool start;

			public void Set(bool start)
			{
				this.start = start;
			}
			void ForeachHelper<Effects.ZS_INunScream>.Call(Effects.ZS_INunScream effect)
			{
				if (start)
				{
					effect.ScreamStart();
				}
				else
				{
					effect.ScreamEnd();
				}
			}
		}

		private class NunScreamHelper : ForeachHelper<Effects.ZS_INunScream>
		{
			float perc;

			public void Set(float perc)
			{
				this.perc = perc;
			}
			void ForeachHelper<Effects.ZS_INunScream>.Call(Effects.ZS_INunScream effect)
			{
				effect.AffectWithNunScreamShake(perc);
			}
		}
	}


}
