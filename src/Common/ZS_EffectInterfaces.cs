using UnityEngine;

public partial class ZS_EffectsManager
{
	/// <summary>
	/// Marks a receiver of effects; receivers register with RegisterReceiver under one of the
	/// interfaces below and are reached by effects through ForEach of that interface.
	/// </summary>
	public interface ZS_IEffect
	{
	}
}

namespace Effects
{
	/// <summary>
	/// Started and ended once per acid exposure; AcidDamage comes in between with the damage and the
	/// multipliers for characters and buildings.
	/// </summary>
	public interface ZS_IEffect_Acid : ZS_EffectsManager.ZS_IEffect
	{
		void AcidDamageStarted(ZS_ConnectedPlayerObject player);
		void AcidDamageEnded(ZS_ConnectedPlayerObject player);
		void AcidDamage(ZS_ConnectedPlayerObject player, float damage,
			float modifierCharacter, float modifierBuilding);
	}

	/// <summary>
	/// BurnDirect while inside the flames, AfterBurn once out of them; PauseBurning and StopBurning
	/// end the flames shown.
	/// </summary>
	public interface ZS_IEffect_Burn : ZS_EffectsManager.ZS_IEffect
	{
		void BurnDirect(ZS_ConnectedPlayerObject player, float damage,
			ZS_PooledParticleSystem prefab, ZS_DamageModifiers damageModifiers);
		void AfterBurn(ZS_ConnectedPlayerObject player, float damage,
			ZS_DamageModifiers damageModifiers);
		void PauseBurning();
		void StopBurning();
	}

	/// <summary>
	/// The modifier handed over is the one to take back on terminate.
	/// </summary>
	public interface ZS_IEffect_SlowDown : ZS_EffectsManager.ZS_IEffect
	{
		void SpeedModifierFromEffect(ZS_CharacterSlownessModifier modifier);
		void SpeedModiferFromEffectTerminate(ZS_CharacterSlownessModifier modifier);
	}

	public interface ZS_IEffect_TakeDamage : ZS_EffectsManager.ZS_IEffect
	{
		void TakeDamageFromEffect(ZS_ConnectedPlayerObject player, float damage,
			EDamageType damageType, EAttackType attackType, bool distributeReward);
	}

	public interface ZS_INunScream : ZS_EffectsManager.ZS_IEffect
	{
		void AffectWithNunScreamShake(float shakeStrength);
		void ScreamStart();
		void ScreamEnd();
	}

	public interface ZS_IOnBerserkerThrow : ZS_EffectsManager.ZS_IEffect
	{
		void OnBerserkerThrowStart();
		void OnBerserkerThrowEnd();
	}

	/// <summary>
	/// Reference-counted disables of a player, one count per disableType; owner is the one asked
	/// to cancel through ZS_IDisableOwner.
	/// </summary>
	public interface ZS_IDisable : ZS_EffectsManager.ZS_IEffect
	{
		void SetDisable(ZS_IDisableOwner owner, bool isEnabled, string disableType);
	}

	/// <summary>
	/// Whatever holds a player disabled; asked to let go, it must end the disable through SetDisable.
	/// </summary>
	public interface ZS_IDisableOwner
	{
		void OnPlayerDisableCancel(MonoBehaviour owner);
	}
}
