/*
 * Receives acid notifications for its object and turns each frame's acid tick into damage on the
 * health delegate. It also plays the optional acid sound when acid starts and stops it when acid
 * ends.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_EffectsManager))]
public class ZS_AcidEffectDamage : ZS_MonoBehaviour, Effects.ZS_IEffect_Acid, ZS_EffectsManager.ZS_IEffect
{
	private ZS_EffectsManager manager;
	private ZS_HealthDelegate health;

	[SerializeField]
	private AudioSource acidSound;

	// Methods
	protected void Awake ()
	{
		GetComponent ( out health );
		GetComponent ( out manager );
		// Registering with the effects manager is what routes the acid effect's start, update and
		// end calls here. Without it, this component never takes damage.
		manager.RegisterReceiver<Effects.ZS_IEffect_Acid> ( this );
	}

	void Effects.ZS_IEffect_Acid.AcidDamage ( ZS_ConnectedPlayerObject player, float damage, float modifierCharacter, float modifierBuilding )
	{
		// The actual damage will be scaled with Time.deltaTime with basically the acid that ect
		health.TakeDamage ( player, damage, ZS_Vector3.zero, EDamageType.Acid, null, EAttackType.Buffered, false, modifierCharacter, modifierBuilding );
	}

	void Effects.ZS_IEffect_Acid.AcidDamageStarted ( ZS_ConnectedPlayerObject player )
	{
		if ( acidSound )
		{
			acidSound.Play ();
		}
	}

	void Effects.ZS_IEffect_Acid.AcidDamageEnded ( ZS_ConnectedPlayerObject player )
	{
		if ( acidSound )
		{
			acidSound.Stop ();
		}
	}
}
