/*
 * Sets off the base explosion when any of four things happens to the zombie: damage from
 * electricity, the start or end of its melee attack, a slow-down effect landing on it, or its
 * death. Listeners are registered in OnEnable and removed in OnDisable, so the triggers fire only
 * while the component is enabled. Several triggers can fire close together, but the base
 * hasExploded flag makes every call after the first do nothing.
 */
using Effects;
using UnityEngine;

public class ZS_CharacterExplodeOnContact : ZS_CharacterExplode, ZS_IOnChangeHealth, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface, ZS_IOnZombieMeleeAttackStartEnd, ZS_IEffect_SlowDown, ZS_EffectsManager.ZS_IEffect, ZS_IOnCharacterDied, GlobalCallbackSystem.GlobalCallbackInterface
{
	public ZS_CharacterExplodeOnContact()
	{
		this.meleeAttack = new CachedComponent<ZS_ZombieMeleeAttack>(this, ESourceOfCachedComponent.Self, true, true, false, false);
		this.effectManager = new CachedComponent<ZS_EffectsManager>(this, ESourceOfCachedComponent.Self, true, true, false, false);
	}

	public ZS_ZombieMeleeAttack MeleeAttack
	{
		get
		{
			return this.meleeAttack.GetComponent;
		}
	}

	public ZS_EffectsManager EffectManager
	{
		get
		{
			return this.effectManager.GetComponent;
		}
	}

	protected override void OnEnable()
	{
		// The base call comes first so that hasExploded is cleared before any trigger can fire.
		base.OnEnable();
		this.EffectManager.RegisterReceiver<ZS_IEffect_SlowDown>(this);
		this.TargetZombie.CharacterController.Health.OnHealthChanged.Register(this);
		this.TargetZombie.CharacterController.callback_OnCharacterDied.Register(this);
		this.MeleeAttack.OnZombieMeleeAttackStartEnd.Register(this);
	}

	/// <summary>
	/// Removes exactly the four listeners OnEnable added, so a disabled or pooled instance gets no
	/// more triggers.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		this.EffectManager.UnregisterReceiver<ZS_IEffect_SlowDown>(this);
		this.TargetZombie.CharacterController.Health.OnHealthChanged.Unregister(this);
		this.TargetZombie.CharacterController.callback_OnCharacterDied.Unregister(this);
		this.MeleeAttack.OnZombieMeleeAttackStartEnd.Unregister(this);
	}

	void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		// Ignores damage this object caused itself, so its own blast cannot set it off a second
		// time through this path.
		if (ownerObject == base.gameObject)
		{
			return;
		}
		if (damageType != EDamageType.Electricity)
		{
			return;
		}
		// Credits the explosion to the damaging object and its player, or to the invalid identity
		// when no player is given.
		this.ExplodeThis(new DeathCircumstance(false, ownerObject, (player != null) ? player.PlayerIdentity : PlayerIdentity.kInvalidPlayerIdentity));
	}

	void ZS_IOnZombieMeleeAttackStartEnd.OnZombieMeleeAttackStart()
	{
		// Self-caused and with no player, so the zombie explodes as soon as it begins a melee
		// attack.
		this.ExplodeThis(new DeathCircumstance(false, base.gameObject, PlayerIdentity.kInvalidPlayerIdentity));
	}

	void ZS_IOnZombieMeleeAttackStartEnd.OnZombieMeleeAttackEnd()
	{
		// Also explodes at the end of the attack; if the start already set it off, the hasExploded
		// guard makes this call do nothing.
		this.ExplodeThis(new DeathCircumstance(false, base.gameObject, PlayerIdentity.kInvalidPlayerIdentity));
	}

	void ZS_IEffect_SlowDown.SpeedModifierFromEffect(ZS_CharacterSlownessModifier modifier)
	{
		// Any slow-down effect makes it explode at once; the matching end-of-effect call below
		// does nothing.
		this.ExplodeThis(new DeathCircumstance(false, base.gameObject, PlayerIdentity.kInvalidPlayerIdentity));
	}

	void ZS_IEffect_SlowDown.SpeedModiferFromEffectTerminate(ZS_CharacterSlownessModifier modifier)
	{
	}

	void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
	{
		// Passes the original death details through, so the kill stays credited to whoever caused
		// it.
		this.ExplodeThis(death);
	}

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_ZombieMeleeAttack> meleeAttack;

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_EffectsManager> effectManager;
}
