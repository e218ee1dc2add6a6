/*
 * Turns an enemy character into a one-shot bomb: when ExplodeThis is called, it breaks the body
 * apart, spawns a damaging blast with a visual effect and an optional random sound, then kills and
 * removes the zombie. Subclasses decide when to call ExplodeThis. The hasExploded flag makes the
 * sequence run at most once per enable cycle. The blast damage is scaled by a modifier that other
 * systems set through ZS_IEnemyDamageModifier.
 */
using System;
using UnityEngine;

public class ZS_CharacterExplode : ZS_MonoBehaviour, ZS_IEnemyDamageModifier
{
	public ZS_CharacterExplode()
	{
		this.faction = new CachedComponent<ZS_Faction>(this, ESourceOfCachedComponent.Self, true, true, false, false);
		this.targetZombie = new CachedComponent<ZS_ZombieController>(this, ESourceOfCachedComponent.Self, true, true, false, false);
	}

	protected void Awake()
	{
		// Clears the zombie controller's ControlDeath flag; ExplodeThis then runs the death itself
		// through BeforeDeath, KillCharacter and DestroySelf.
		this.TargetZombie.ControlDeath = false;
	}

	public ZS_Faction Faction
	{
		get
		{
			return this.faction.GetComponent;
		}
	}

	public ZS_ZombieController TargetZombie
	{
		get
		{
			return this.targetZombie.GetComponent;
		}
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected virtual void OnEnable()
	{
		// Resetting here lets an instance that is disabled and enabled again explode once more.
		this.hasExploded = false;
	}

	protected virtual void OnDisable()
	{
	}

	protected void OnDrawGizmosSelected()
	{
		// Draws a translucent red sphere plus a wire outline, both the size of the blast radius,
		// around the object.
		Gizmos.color = new Color(1f, 0f, 0f, 0.25f);
		Gizmos.DrawSphere(base.transform.position, this._blastRadius);
		Gizmos.DrawWireSphere(base.transform.position, this._blastRadius);
	}

	protected void ExplodeThis(DeathCircumstance death)
	{
		if (this.hasExploded)
		{
			return;
		}
		// The flag is set before any other work, so a second trigger does nothing, even one raised
		// while this method is still running.
		this.hasExploded = true;
		ZS_ZombieController targetZombie = this.TargetZombie;
		targetZombie.BeforeDeath(death);
		if (this.body != null)
		{
			// Scaled damage example: a blast damage of 100 with a modifier of 1.5 gives 150.
			this.body.DissassembleFromExplosion(this.explosionEpicentre.position, this._blastDamage * this.damageModifier, this._blastRadius);
		}
		Vector3 position = this.explosionEpicentre.position;
		// The blast and its effect are placed one unit below the epicentre; the sound below still
		// plays at the object's own position.
		position.y -= 1f;
		// The per-target modifiers add the current wave increases to the configured values, so the
		// blast hurts characters and buildings more as waves rise.
		ZS_GameUtilities.SpawnExplosion(false, null, this.Faction.Faction, base.gameObject, null, null, this._effectDuration, position, this._blastDamage * this.damageModifier, this._blastRadius, true, ZS_GameUtilities.FalloffDamageModel.Linear, death.ownerPlayer, this._blastDamageModifierCharacters + ZS_WaveSystemClient.GetCharacterModifierIncrease(), this._blastDamageModifierBuildings + ZS_WaveSystemClient.GetBuildingModifierIncrease(), 1f);
		ZS_GlobalPoolingSystem.SpawnPrefab<ZS_PoolObject>(this.explosionPrefab, position, Quaternion.identity, null, true);
		if (this.prefabAudioSource != null)
		{
			ZS_PooledAudioSource sound = ZS_GlobalPoolingSystem.SpawnPrefab<ZS_PooledAudioSource>(this.prefabAudioSource, base.transform.position, true);
			AudioClip audioClip = RandWrapper.Random(this.explodeAudio);
			// A spatial blend of 1 makes the sound fully 3D, so it fades with distance from the
			// blast.
			sound.AudioSource.spatialBlend = 1f;
			sound.AudioSource.clip = audioClip;
			sound.AudioSource.Play();
			// The pooled source's life is set to the clip length, so it lasts exactly as long as
			// the chosen sound.
			sound.SetLife(audioClip.length);
		}
		targetZombie.CharacterController.KillCharacter(ZS_Vector3.zero, death);
		this.TargetZombie.DestroySelf();
	}

	void ZS_IEnemyDamageModifier.ApplyDamageModifier(float modifier)
	{
		this.damageModifier = modifier;
	}

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_Faction> faction;

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_ZombieController> targetZombie;

	[SerializeField]
	[ReadOnly]
	private ZS_PoolObject explosionPrefab;

	[SerializeField]
	private DatabaseValueFloat _effectDuration;

	[SerializeField]
	private DatabaseValueFloat _blastRadius;

	[SerializeField]
	private DatabaseValueFloat _blastDamage;

	[SerializeField]
	private DatabaseValueFloat _blastDamageModifierCharacters;

	[SerializeField]
	private DatabaseValueFloat _blastDamageModifierBuildings;

	[SerializeField]
	protected bool friendlyFire;

	[SerializeField]
	private Transform explosionEpicentre;

	[SerializeField]
	private ZS_DissassembleBody body;

	[SerializeField]
	private ZS_PooledAudioSource prefabAudioSource;

	[SerializeField]
	private AudioCollection explodeAudio;

	private bool hasExploded;

	/// <summary>
	/// Stays at 1, which leaves the damage unscaled, until ApplyDamageModifier sets it.
	/// </summary>
	private float damageModifier = 1f;
}
