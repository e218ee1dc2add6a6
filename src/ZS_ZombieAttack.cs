/*
 * Base for zombie attacks that ends the current attack when the animator leaves the "attack"
 * state, through the child animator receiver's exit callbacks registered while the component is
 * enabled. Enabling resets the damage modifier to 1 and disabling sets it to 0. Modifiers applied
 * in between multiply together.
 */
using System;
using UnityEngine;

public abstract class ZS_ZombieAttack : ZS_MonoBehaviour, ZS_IOnBehaviourExit, ZS_IEnemyDamageModifier
{
	protected ZS_CharacterControl CharacterControl => characterControl.GetComponent;

	[SerializeField, HideInInspector]
	private CachedComponent<ZS_CharacterControl> characterControl;

	protected Action doneCallback;
	protected bool attacking;

	public float DamageModifier => damageModifier;
	private float damageModifier;

	public ZS_ZombieAttack()
	{
		characterControl = new CachedComponent<ZS_CharacterControl>(this, ESourceOfCachedComponent.Self, true, true, false, false);
	}

	protected virtual void Awake()
	{}

	protected virtual void OnEnable()
	{
		damageModifier = 1.0f;

		var animatorReceiver = GetComponentInChildren<ZS_ZombieAnimatorReceiver>();
		if (animatorReceiver != null)
		{
			animatorReceiver.ExitBehaviourCallbacks.Register(this);
		}
	}

	protected virtual void OnDisable()
	{
		damageModifier = 0.0f;

		var animatorReceiver = GetComponentInChildren<ZS_ZombieAnimatorReceiver>();
		if (animatorReceiver != null)
		{
			animatorReceiver.ExitBehaviourCallbacks.Unregister(this);
		}
	}

	// ZS_IEnemyDamageModifier
	void ZS_IEnemyDamageModifier.ApplyDamageModifier(float modifier)
	{
		// A modifier of 0 means the component is disabled, so a modifier arriving then is logged
		// and the product stays 0.
		if (damageModifier == 0.0f)
		{
			DebugWrapper.LogException(
				"The damageModifier is 0.0f, that's bad timing somewhere",
				this,
				DebugWrapper.ErrorSeverity.Warning
			);
		}

		// Modifiers stack by multiplying. For example, 1.0 × 1.5 × 0.5 gives 0.75.
		damageModifier *= modifier;
	}
	// ~ZS_IEnemyDamageModifier

	public virtual void DoDamage()
	{
	}

	public virtual void DoDamageHeavy()
	{
	}

	public virtual void OnBehaviourExit(string state)
	{
		// Any state name other than "attack" only logs a warning.
		if (state == "attack")
		{
			AttackHasEnded();
		}
		else
		{
			Debug.LogWarning("Trying to deal with unknown state '" + state + "'");
		}
	}

	protected void AttackHasEnded()
	{
		if (doneCallback == null)
		{
			attacking = false;
			return;
		}

		// The callback runs while attacking is still true and is then cleared, so it fires once
		// per attack.
		doneCallback();

		attacking = false;
		doneCallback = null;
	}
}
