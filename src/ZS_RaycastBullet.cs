/*
 * Simulates a hitscan shot and its visible tracer. FireRaycast casts one ray against the physical
 * layer and walks the hits nearest first. It applies force and damage under penetration, faction
 * and caliber rules, and schedules hit reactions delayed by distance over speed so they appear
 * when the tracer reaches them. It then either draws a tracer up to where the ray stopped, through
 * FireInternal, or kills the bullet at once. The tracer is a two-point LineRenderer whose tail and
 * head advance by speed each frame in LateUpdate.
 */
using System.Collections;
using UnityEngine;

public
class
ZS_RaycastBullet : ZS_Bullet {
	/// <summary>
	/// The numeric value of each caliber is used as an index into the per-caliber damage table of
	/// ZS_PhysicsProperties, so member order matters.
	/// </summary>
	public enum EBulletCaliber {
        Small,
        Medium,
        Large,
	}

	[SerializeField]
	private LineRenderer 	lineRenderer;
	[SerializeField]
	private float			speed = 1.0f;
    [SerializeField]
    private float           tracerLength = 1.0f;

	/// <summary>
	/// Distance the tracer head has moved since firing; totalDistance is how far it may go before
	/// the head stops.
	/// </summary>
	private float           distanceTraveled;
	private float           totalDistance;

	/// <summary>
	/// Unit direction of the shot; tracerStart is the world point the tracer is measured from.
	/// </summary>
	private Vector3         vector;
	private Vector3         tracerStart; 
    [SerializeField]
    private EBulletCaliber  bulletCaliber;
    public EBulletCaliber BulletCaliber {
        get {
            return(this.bulletCaliber);
        }
    }

    /// <summary>
    /// Property ID resolved once, so the per-shot SetColor avoids a string lookup.
    /// </summary>
    private static readonly int kEmissionColor = Shader.PropertyToID("_EmissionColor");

	protected override
	void
	Awake() {
		base.Awake();

		lineRenderer.positionCount = 2;

		// A per-bullet copy of the material, so setting the emission color of one tracer does not
		// recolor others sharing the asset.
		lineRenderer.material = Instantiate(lineRenderer.material);
	}

	protected
    void
    LateUpdate() {
        distanceTraveled += speed * Time.deltaTime;
        UpdateLineRenderer();
    }

    private
    void
    UpdateLineRenderer() {
        // The tail trails the head by tracerLength, and the head stops at totalDistance. With a
        // total of 10 and tracerLength 1, at 6 traveled the segment runs from 5 to 6; at 11 it
        // runs from 10 to 10 and vanishes.
        float offset = Mathf.Max(0.0f, distanceTraveled - this.tracerLength);
        float end = Mathf.Min(totalDistance, distanceTraveled);
        lineRenderer.SetPosition(0, tracerStart + (offset * vector));
        lineRenderer.SetPosition(1, tracerStart + (end * vector));
    }

	private
	Color
	SetAlpha(Color color, float alpha) {
		color.a = alpha;
		return (color);
	}

    private
    void
    FireInternal(ZS_ConnectedPlayerObject player, GameObject owner, 
                 ZS_Vector3 from, ZS_Vector3 to, 
                 Color color)
    {
		Fire(player, owner);

        distanceTraveled = 0.0f;
		tracerStart = from;
        ZS_Vector3 dir = to - from;
        vector = dir.normalized;

        this.totalDistance = dir.magnitude;

		lineRenderer.material.SetColor(kEmissionColor, color);
        // Position 0 is the tail, so the line fades from transparent at the tail to opaque at the
        // head.
        lineRenderer.startColor = SetAlpha(color, 0.0f);
		lineRenderer.endColor = SetAlpha(color, 1.0f);

        // Life lasts until the tail reaches the end. A total of 10, tracerLength 1 and speed 20
        // give (10 + 1) / 20 = 0.55 s, matching the zero-length segment above.
        float lifetime = this.totalDistance / speed;
        lifetime += tracerLength / speed;
		SetLife(lifetime);
 
  		// Draws the first frame immediately, so the tracer is visible before the next LateUpdate.
  		UpdateLineRenderer();
	}

	public
	void
	FireNetworked(ZS_Vector3 from, ZS_Vector3 to, Color color) {
		// Draws a tracer only; with no raycast and no player or owner passed, nothing is damaged.
		FireInternal(null, null, from, to, color);
	}

    public
    float
    FireRaycast(ZS_ConnectedPlayerObject        player,
                GameObject                      owner,
                ZS_EFaction                     owningFaction,
                ZS_Vector3                      from,
                ZS_Vector3                      to,
                float                           damage,
                float                           range,
                uint                            penetrateCount,
                float                           penetrationReduction,
                Color                           colour,
                bool                            visibleBullet = true,
		        bool                            visibleHit = true,
				bool							distributeReward = false,
                float                           modifierBosses = 1.0f) {

        // Hits on the owner or any of its children are ignored, so the shooter cannot hit itself.
        Transform rootTransform = (owner != null) ? (owner.transform) : (null);

        ZS_Vector3 dir = to - from;
        dir.Normalize();
        Ray ray = new Ray(from, dir);

        int layerMask = ZS_GameUtilities.GetLayerPhysical();
        ZS_RaycastCache raycastCache = ObjectPoolingSystem.GetInstance<ZS_RaycastCache>();
        // Hits are written into the cache's array, so at most its length are reported.
        // RaycastNonAlloc does not order its results, hence the sort before the nearest-first
        // walk.
        int numHits = Physics.RaycastNonAlloc(ray, raycastCache.hits, range, layerMask);
        raycastCache.SortByDistance(numHits);

        // Halved after each target that takes damage: a damage of 100 gives 100, then 50, then 25.
        float dmgReduction = 1.0f;

        // Where the tracer will end; it stays at range if the loop never stops early.
        float hitRange = range;
        uint numHit = 0U;
        ZS_Vector3 force = ZS_Vector3.zero;
        if (numHits > 0) {
            // Impulse direction scaled by the full damage. It is not reduced by dmgReduction and
            // is applied even to targets that turn out to be dead.
            force = dir * damage;
        }
        for (int i = 0; i < numHits; i++) {
            RaycastHit raycastHit = raycastCache.hits[i];
            if ((rootTransform == null) || (raycastHit.transform.IsChildOf(rootTransform) == false)) {
                // Trigger colliders are passed over and the ray continues.
                if (raycastHit.collider.isTrigger == false) {
                    ZS_PhysicsProperties physicalProperties = raycastHit.collider.GetComponent<ZS_PhysicsProperties>();
                    if (physicalProperties == null) {
                        // After logging, the ray continues past such a collider.
                        DebugWrapper.LogException("All of the physical objects need to have ZS_PhysicsProperties associated with them, [" + raycastHit.collider.GetFullName() + "] is missing it", this);
                    }
                    else if (physicalProperties.hitSmall.canBeHit == true) {
                        ZS_HealthDelegate targetHealthDelegate = physicalProperties.Health;

                        if (raycastHit.rigidbody != null) {
                            raycastHit.rigidbody.AddForceAtPosition(force, raycastHit.point);
                        }

                        float currDamage = damage * dmgReduction;
                        if (targetHealthDelegate != null && targetHealthDelegate.TargetHealth) {
                            bool isDead = targetHealthDelegate.TargetHealth.IsDead;
                            if (isDead == false && visibleHit == true) {
                                float dly = raycastHit.distance / speed;
                                StartCoroutine(PerformHit(dly, physicalProperties, raycastHit.point, raycastHit.normal));
                            }

                            // Dead targets receive force but no damage, statistic or penetration
                            // count, and they do not stop the ray.
                            if (isDead == true) continue;
                            
                            if (player != null) {
                                SingletonBase<ZS_StatisticTracker>.Instance.AddStatistic(player.PlayerIdentity, "shot_hit", 1);
                            }

                            // A target that is immune to this caliber stops the ray at its surface
                            // without taking damage.
                            if (physicalProperties.CanBeDamagedByBulletCaliber(this.bulletCaliber) == false) {
                                hitRange = raycastHit.distance;
                                break;
                            }
                            bool canBeDamagedByFaction = true;
                            // Only a Friendly attitude blocks damage, and only when the target
                            // disallows friendly fire; Neutral and Hostile targets are damaged.
                            if (physicalProperties.FriendlyFire == false && physicalProperties.Faction != null) {
                                ZS_EFactionAttitude attitude = physicalProperties.Faction.GetAttitude(owningFaction);
                                if (attitude == ZS_EFactionAttitude.Neutral) {}
                                else if (attitude == ZS_EFactionAttitude.Friendly) { canBeDamagedByFaction = false; }
                                else if (attitude == ZS_EFactionAttitude.Hostile) {}
                            }

                            if (canBeDamagedByFaction == true) {
                                targetHealthDelegate.TakeDamage(player, currDamage, dir, EDamageType.Physical, owner, EAttackType.Direct, distributeReward, modifierBosses: modifierBosses);
                                dmgReduction *= 0.5f;
                            }
                            
                            // Friendly targets that took no damage still count toward penetration.
                            // With penetrateCount 0 the first living target stops the ray; with 2
                            // the third one does.
                            numHit++;
                            if (numHit > penetrateCount) {
                                hitRange = raycastHit.distance;
                                break;
                            }
                            continue;
                        }
                        else {
                            // A target without health ends the ray. Its reaction is shown when the
                            // caliber can damage it, and otherwise only when visibleHit is set.
                            if (physicalProperties.CanBeDamagedByBulletCaliber(this.bulletCaliber)) {
                                float dly = raycastHit.distance / speed;
                                StartCoroutine(PerformHit(dly, physicalProperties, raycastHit.point, raycastHit.normal));
                            }
                            else if(visibleHit == true) {
                                float dly = raycastHit.distance / speed;
                                StartCoroutine(PerformHit(dly, physicalProperties, raycastHit.point, raycastHit.normal));
                            }
                        }

                        hitRange = raycastHit.distance;
                        break;
                    }
                }
            }
        }
        // Release happens after the loop; the raycastHit values were copied out, so nothing reads
        // the cache afterwards.
        raycastCache.Release();

        // With a visible bullet the return value is the distance where the ray stopped; otherwise
        // the bullet is killed and -1 is returned.
        if (visibleBullet == true) {
            FireInternal(player, owner, from, from + (dir * hitRange), colour);
            return(hitRange);
        }

        Kill();
        return(-1.0f);
    }

	private
	IEnumerator
	PerformHit(float delay, ZS_PhysicsProperties physicsProperties, ZS_Vector3 hitPoint, ZS_Vector3 hitNormal) {
		// The delay is hit distance over speed, for example 10 / 20 = 0.5 s, which is when the
		// tracer head reaches the point. When a tracer is drawn, such delays never exceed the
		// lifetime set for the same shot.
		yield return (new WaitForSeconds(delay));
		PerformHit(physicsProperties, hitPoint, hitNormal);
	}

	private
	void
	PerformHit(ZS_PhysicsProperties physicsProperties, ZS_Vector3 hitPoint, ZS_Vector3 hitNormal) {
		ZS_HitReactionManager.CreateHitReaction(physicsProperties, bulletCaliber, hitPoint, hitNormal);
	}
}
