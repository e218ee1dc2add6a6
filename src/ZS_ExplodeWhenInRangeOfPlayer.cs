/*
 * Makes a character blow up when a player comes near. Awake sizes the detection trigger's sphere
 * collider to detectionRannge and registers for trigger-enter and character-death callbacks. When
 * a collider whose health belongs to a player-controlled object enters while this character is
 * alive, it spawns an explosion with explosionDamage over explosionRange and then kills its own
 * character. The death callback sets isDead, so later triggers are ignored.
 */
using UnityEngine;

public class ZS_ExplodeWhenInRangeOfPlayer : ZS_MonoBehaviour, ZS_IOnTriggerEnter3D, GlobalCallbackSystem.CallbackInterface, ZS_IOnCharacterDied, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface
{
	[SerializeField]
	private ZS_ExplosiveEffect explosion;

	[SerializeField]
	private ZS_CollisionDetection3D explosionDetectionRange;

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_Faction> faction;

	[SerializeField]
	private float detectionRannge = 5f;

	[SerializeField]
	private float explosionRange = 10f;

	[SerializeField]
	private float explosionDamage = 50f;

	/// <summary>
	/// Set only by the death callback; while true, triggers do nothing.
	/// </summary>
	private bool isDead;

	public ZS_Faction Faction => faction.GetComponent;

	protected void Awake()
	{
		// The trigger radius comes from detectionRannge; without a SphereCollider a warning is
		// logged and the collider's existing size stays.
		SphereCollider component = explosionDetectionRange.GetComponent<SphereCollider>();
		if (component != null)
		{
			component.radius = detectionRannge;
		}
		else
		{
			UnityEngine.Debug.LogWarning("Unable to find a SphereCollider on the explosionRange " + explosionDetectionRange.GetFullName());
		}
		explosionDetectionRange.callbackSystem_TriggerEnter.Register(this);
		GetComponent<ZS_CharacterControl>().callback_OnCharacterDied.Register(this);
	}

	protected void OnDrawGizmosSelected()
	{
		// Red spheres show the explosion range; green spheres show the detection range.
		Gizmos.color = new Color(1f, 0f, 0f, 0.1f);
		Gizmos.DrawSphere(base.transform.position, explosionRange);
		Gizmos.color = new Color(1f, 0f, 0f, 1f);
		Gizmos.DrawWireSphere(base.transform.position, explosionRange);
		Gizmos.color = new Color(0f, 1f, 0f, 0.1f);
		Gizmos.DrawSphere(base.transform.position, detectionRannge);
		Gizmos.color = new Color(0f, 1f, 0f, 1f);
		Gizmos.DrawWireSphere(base.transform.position, detectionRannge);
	}

	public void CollisionDetection_OnTriggerEnter(ZS_CollisionDetection3D thisObject, Collider other)
	{
		if (!isDead)
		{
			ZS_PhysicsProperties component = other.GetComponent<ZS_PhysicsProperties>();
			// Only colliders whose health target has a ZS_PlayerControl set off the explosion.
			if ((bool)component && (bool)component.Health && (bool)component.Health.TargetGameObject.GetComponent<ZS_PlayerControl>())
			{
				ZS_GameUtilities.SpawnExplosion(spawnDecal: true, null, Faction.Faction, base.gameObject, null, explosion, 0.5f, base.transform.position, explosionDamage, explosionRange);
				// Kills its own character after exploding; once the death callback runs, isDead
				// blocks any repeat.
				GetComponent<ZS_CharacterControl>().KillCharacter(ZS_Vector3.up, new DeathCircumstance(removed: false, base.gameObject, PlayerIdentity.kInvalidPlayerIdentity));
			}
		}
	}

	void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
	{
		isDead = true;
	}
}
