/*
 * Explodes the zombie when its character dies, unless the death is marked as removed. In that case
 * the zombie's game object is destroyed without a blast.
 */
using System;
using UnityEngine;

public class ZS_CharacterExplodeOnDeath : ZS_CharacterExplode, ZS_IOnCharacterDied, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
	protected override void OnEnable()
	{
		base.OnEnable();
		this.TargetZombie.CharacterController.callback_OnCharacterDied.Register(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		this.TargetZombie.CharacterController.callback_OnCharacterDied.Unregister(this);
	}

	void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
	{
		// A removed death skips the blast, damage and effects and only destroys the object.
		if (!death.removed)
		{
			this.ExplodeThis(death);
			return;
		}
		UnityEngine.Object.Destroy(this.TargetZombie.gameObject);
	}
}
