/*
 * Ranged zombie attack that fires the weapon it holds. Awake points the aim IK solver at
 * targetTransform. AttackStart applies the zombie's damage modifier to the current weapon and
 * presses the primary trigger once, and AttackEnd releases it and then calls and clears the done
 * callback.
 */
using System;
using UnityEngine;

public class ZS_ZombieRangedAttackWeapon : ZS_ZombieRangedAttack
{
	[SerializeField]
	private RootMotion.FinalIK.AimIK aimIk;

	[SerializeField]
	private ZS_ItemSelector itemSelector;

	[SerializeField]
	private Transform targetTransform;

	private bool firing;

	protected override void Awake()
	{
		base.Awake();
		aimIk.solver.target = targetTransform;
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	public override void AttackStart(System.Action doneCallback)
	{
		base.AttackStart(doneCallback);
		itemSelector.GetCurrentWeapon().Ballistics.SetDamageModifier(DamageModifier);
		if (!firing)
		{
			firing = true;
			CharacterControl.FirePrimary(ZS_WeaponTrigger.TriggerState.Pressed);
		}
	}

	public override void AttackEnd()
	{
		base.AttackEnd();
		firing = false;
		CharacterControl.FirePrimary(ZS_WeaponTrigger.TriggerState.Released);
		if (doneCallback != null)
		{
			doneCallback();
			doneCallback = null;
		}
	}
}
