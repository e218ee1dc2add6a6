/*
 * Heavy ground-impact variant of the zombie melee attack. On top of the base heavy hit,
 * DoDamageHeavy spawns a pooled explosion at an epicentre transform. The explosion deals
 * DamageHeavy with linear falloff over impactRange. It can also add a temporary particle effect
 * and a camera shake. Awake readies the explosion prefab in the global pool. The editor gizmo
 * shows the impact range as nested spheres.
 */
using System;
using UnityEngine;

public class ZS_ZombieMeleeImpactAttack : ZS_ZombieMeleeThrowingAttack
{
	[UnityEngine.HeaderAttribute("Heavy")]
	[SerializeField] private DatabaseValueFloat attackDamageHeavy;
	[SerializeField] private DatabaseValueFloat attackDamageHeavyCharacterMod;
	[SerializeField] private DatabaseValueFloat attackDamageHeavyBuildingMod;

    [SerializeField]
	private ZS_PooledAudioAndParticleSystem explosivePrefab;
	[SerializeField]
	private Transform attackImpactEpicentre;
	[SerializeField]
	private DatabaseValueFloat impactRange;
	[SerializeField]
	private ZS_EngageCameraShake heavyHitCameraShake;
	[SerializeField]
	private RFX4_EffectSettings particleEffect;
	public float DamageHeavy
	{
		get
		{
			// Only the damage is scaled by DamageModifier. The heavy character and building
			// modifiers are returned as configured.
			return this.attackDamageHeavy * this.DamageModifier;
		}
	}

	public float DamageHeavyCharacterMod
	{
		get
		{
			return this.attackDamageHeavyCharacterMod;
		}
	}

	public float DamageHeavyBuildingMod
	{
		get
		{
			return this.attackDamageHeavyBuildingMod;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Asks the global pool to ensure instances of explosivePrefab, with a count of 4, before
		// any impact happens.
		ZS_GlobalPoolingSystem.EnsurePrefabs<ZS_PooledAudioAndParticleSystem>(this.explosivePrefab, 4);
	}

	/// <summary>
	/// Finds the transform stored under id in the player body's collection and returns its
	/// ZS_CollisionDetection3D. It logs an error and returns null when either the transform or the
	/// component is missing.
	/// </summary>
	private static ZS_CollisionDetection3D GetCollisionFromBody(string id, ZS_PlayerBodyInfo playerBody)
	{
		Transform fromCollection = playerBody.GetFromCollection(id);
		if (fromCollection != null)
		{
			ZS_CollisionDetection3D component = fromCollection.gameObject.GetComponent<ZS_CollisionDetection3D>();
			if (component != null)
			{
				return component;
			}
			Debug.LogError("Object doesn't have ZS_CollisionDetection3D MonoBehaviour " + playerBody.GetFullName<ZS_PlayerBodyInfo>());
		}
		else
		{
			Debug.LogError("No transform by the id of " + id);
		}
		return null;
	}

	public override void DoDamageHeavy()
	{
		base.DoDamageHeavy();
		// The base heavy hit runs first. The explosion then applies area damage around the
		// epicentre, with wave increases added to both modifiers, and is set not to loop.
		ZS_GameUtilities.SpawnExplosion<ZS_PooledAudioAndParticleSystem>(false, null, this.Faction.Faction, base.gameObject, null, this.explosivePrefab, this.attackImpactEpicentre.position, this.DamageHeavy, this.impactRange, false, ZS_GameUtilities.FalloffDamageModel.Linear, null, this.DamageHeavyCharacterMod + ZS_WaveSystemClient.GetCharacterModifierIncrease(), this.DamageHeavyBuildingMod + ZS_WaveSystemClient.GetBuildingModifierIncrease(), 1f).Looped(false);
		if ((bool)particleEffect)
        {
			// The spawned particle effect is not pooled. It is destroyed 1.5 seconds after being
			// created.
			UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate<RFX4_EffectSettings>(particleEffect, attackImpactEpicentre.position, Quaternion.identity), 1.5f);
		}
		if (heavyHitCameraShake != null)
		{
			heavyHitCameraShake.Engage();
		}
	}

	protected void OnDrawGizmosSelected()
	{
		if (this.attackImpactEpicentre != null)
		{
			Color red = Color.blue;
			Color red2 = Color.red;
			float num = this.impactRange;
			// Draws five spheres, halving the radius each time and lerping colour from blue to red
			// with t = i/4. For example, impactRange 8 gives radii 8, 4, 2, 1 and 0.5.
			for (int i = 0; i < 5; i++)
			{
				float max = (float)i / 4f;
				Color color = Color.Lerp(red, red2, max);
				float radius = num;
				Gizmos.color = color;
				Gizmos.DrawWireSphere(this.attackImpactEpicentre.position, radius);
				num *= 0.5f;
			}
			Gizmos.color = Color.red;
			// Redraws the full-range sphere in red so the outer edge stands out.
			Gizmos.DrawWireSphere(this.attackImpactEpicentre.position, this.impactRange);
		}
	}
}
