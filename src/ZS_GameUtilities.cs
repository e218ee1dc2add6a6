/*
 * Layer masks, a pooled bullet spawn and explosion handling for combat code. SpawnExplosion deals
 * full damage to a directly hit object. It then deals falloff damage to every other living target
 * an overlap sphere finds, skipping friendly factions through FriendlyFireCheck, and pushes
 * rigidbodies away through PushBackExplosion. Each call clears and refills two static buffers, a
 * collider array and a list of handled targets, so calls must not overlap. SpawnExplosionDelayed
 * defers the same work through a coroutine, and the non-generic overload also starts the spawned
 * effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Use this to make damage calculations easier
/// </summary>
public static class ZS_GameUtilities
{
    /// <summary>
    /// Masks are bitfields built once, when the class is first used, so each getter is only a field
    /// read. Listing several layer names in one mask lets a single physics query hit any of them.
    /// </summary>
    private static readonly int kPhysicalAimable = LayerMask.GetMask("AimableSurface", "AimablePhysicalSurface", "AimablePhysicalNavigationSurface");
    private static readonly int kPhysicalInteractible = LayerMask.GetMask("InteractibleSurface");
    private static readonly int kPhysicalMask = LayerMask.GetMask("PhysicalSurface", "AimablePhysicalSurface", "AimablePhysicalNavigationSurface");
    private static readonly int kPhysicalAndNavMeshObstacleMask = LayerMask.GetMask("PhysicalSurface", "AimablePhysicalSurface", "AimablePhysicalNavigationSurface", "NavMeshObstacle");
	private static readonly int kPhysicalAndNavMeshObstacleAndExtraMask = LayerMask.GetMask("PhysicalSurface", "AimablePhysicalSurface", "AimablePhysicalNavigationSurface", "NavMeshObstacle", "Extra");
    private static readonly int kExtraMask = LayerMask.GetMask("Extra");
    /// <summary>
    /// Unlike the Mask fields, this holds a layer index from NameToLayer, which is -1 when no layer
    /// has that name. Shift it (1 &lt;&lt; index) before using it as a query mask.
    /// </summary>
    private static readonly int kExtraLayer = LayerMask.NameToLayer("Extra");
	private static readonly int kNavMeshObstacleMask = LayerMask.GetMask("NavMeshObstacle");
	/// <summary>
	/// This is a layer index, not a mask, so compare it with GameObject.layer or shift it before
	/// masking.
	/// </summary>
	private static readonly int kNavMeshObstacleIndex = LayerMask.NameToLayer("NavMeshObstacle");
	/// <summary>
	/// This is the mask the explosion damage query uses: the three physical layers plus
	/// PhysicalSpecialSurface.
	/// </summary>
	private static readonly int kPhysicalSpecialMask = LayerMask.GetMask("PhysicalSurface", "AimablePhysicalSurface", "AimablePhysicalNavigationSurface", "PhysicalSpecialSurface");
    private static readonly int kBuildingPartsMask = LayerMask.GetMask("BuildingParts");
	private static readonly int kPhysicalNavigationCollision = LayerMask.GetMask("NavigationCollision");
	private static readonly int kPhysicalRendererHiding = LayerMask.GetMask("RendererHiding");
	private static readonly int kBuildingBlockerLayer = LayerMask.NameToLayer("BuildingBlocker");
	private static readonly int kBuildingBlockerMask = LayerMask.GetMask("BuildingBlocker");

    public static int GetLayerAimable() { return kPhysicalAimable; }
    public static int GetLayerInteractible() { return kPhysicalInteractible; }
    public static int GetLayerPhysical() { return kPhysicalMask; }
    public static int GetLayerPhysicalAndNavMeshObstacle() { return kPhysicalAndNavMeshObstacleMask; }
	public static int GetLayerPhysicalAndNavMeshObstacleAndExtra() { return kPhysicalAndNavMeshObstacleAndExtraMask; }
    public static int GetExtraMask() { return kExtraMask; }
    /// <summary>
    /// Returns the index for the same layer whose bit GetExtraMask returns; for example, index 8
    /// corresponds to mask 1 &lt;&lt; 8 = 256.
    /// </summary>
    public static int GetExtraLayer() { return kExtraLayer; }
	public static int GetLayerMeshObstacle() { return kNavMeshObstacleMask; }
	public static int GetLayerIndexNavMeshObstacle() { return kNavMeshObstacleIndex; }
	public static int GetLayerPhysicalSpecial() { return kPhysicalSpecialMask; }
	public static int GetLayerBuildingParts() { return kBuildingPartsMask; }
	public static int GetLayerNavigationCollision() { return kPhysicalNavigationCollision; }
	public static int GetLayerRendererHiding() { return kPhysicalRendererHiding; }
	public static int GetBuildingBlockerLayer() { return kBuildingBlockerLayer; }
	public static int GetBuildingBlockerMask() { return kBuildingBlockerMask; }

    public static T ShootSmallBulletRayCast<T>(T bulletPrefab) where T : ZS_Bullet
    {
        // Takes an instance from the pool with no parent and returns it as is, so the caller must
        // position and fire it.
        return ZS_GlobalPoolingSystem.SpawnPrefab(bulletPrefab, (Transform)null, true);
    }

    public static void ShootLargeBulletRayCast(GameObject owner)
    {
        Debug.LogError("NotImplemented");
    }

    public static void ShootSmallBulletPhysical(GameObject owner)
    {
        Debug.LogError("NotImplemented");
    }

    public static void ShootLargeBulletPhysical(GameObject owner)
    {
        Debug.LogError("NotImplemented");
    }

    /// <summary>
    /// Works like the generic overload, but once the instance exists it is started with
    /// effectDuration and range. If prefab is null, no instance is spawned and StartExplosive is
    /// skipped, but damage and push-back still happen.
    /// </summary>
    public static ZS_ExplosiveEffect SpawnExplosion(bool spawnDecal, ZS_ConnectedPlayerObject player, ZS_EFaction owningFaction, GameObject source, GameObject hitObject, ZS_ExplosiveEffect prefab, float effectDuration, ZS_Vector3 position, float damage, float range, bool damageSelf = true,
        FalloffDamageModel falloffModel = FalloffDamageModel.Linear, GameObject owner = null, float modifierCharacters = 1.0f, float modifierBuildings = 1.0f, float modifierBosses = 1.0f)
    {
        ZS_ExplosiveEffect explosionInstance = SpawnExplosion<ZS_ExplosiveEffect>(spawnDecal, player, owningFaction, source, hitObject, prefab, position, damage, range, damageSelf, falloffModel, owner, modifierCharacters, modifierBuildings, modifierBosses);
        if (explosionInstance != null)
        {
            explosionInstance.StartExplosive(effectDuration, range);
        }

        return explosionInstance;
    }


    /// <summary>
    /// Falloff curve shapes used by FalloffApply, which has worked values for each.
    /// </summary>
    public enum FalloffDamageModel
    {
        Linear,
        SquaredQuick,
        SquaredLong
    }

    #region Calculation Function

    /// <summary>
    /// Maps a distance within range to a multiplier that is 1 at the centre and 0 at the edge. For
    /// range 5 and distance 2: Linear gives 1 - 0.4 = 0.6, SquaredQuick gives 0.6² = 0.36, and
    /// SquaredLong gives 1 - 0.4² = 0.84. Beyond range, Linear and SquaredLong go negative
    /// (distance 6 gives -0.2 and -0.44) while SquaredQuick rises again to 0.04, so callers must
    /// keep distance &lt;= range, as SpawnExplosion does.
    /// </summary>
    public static float FalloffApply(FalloffDamageModel falloffModel, float distance, float range)
    {
        float damageMod = 0;

        /**
         * Note that linear and squared will make damage DEALT OVER TIME the same, while squared long
         * will produce less damage OVER TIME
         */
        switch (falloffModel)
        {
            case FalloffDamageModel.Linear:
                damageMod = 1 - distance / range;
                break;
            case FalloffDamageModel.SquaredQuick:
                damageMod = 1 - distance / range;
                damageMod = Mathf.Pow(damageMod, 2);
                break;
            case FalloffDamageModel.SquaredLong:
                damageMod = 1 - Mathf.Pow(distance / range, 2);
                break;
            default:
                // An enum value with no case here throws instead of dealing zero damage.
                throw new ArgumentOutOfRangeException("Given falloff model has not dealt with");
        }

        return damageMod;
    }



    /// <summary>
    /// Returns false only when three things hold: the target forbids friendly fire, the attacker's
    /// faction is not None, and the target's faction treats the attacker's faction as Friendly.
    /// Every other path allows the hit, including Hostile, Neutral and a missing target faction.
    /// </summary>
    private static bool FriendlyFireCheck(ZS_PhysicsProperties physics, ZS_EFaction owningFaction)
    {
        bool friendlyFireCheck = true;
        
        // no attacking friendlies
        if (!physics.FriendlyFire && owningFaction != ZS_EFaction.None)
        {
            ZS_Faction targetFaction = physics.Faction;
            // A target that has physics but no faction is logged and still damaged, because
            // friendlyFireCheck stays true.
            if (targetFaction != null)
            {
                ZS_EFactionAttitude attitude = targetFaction.GetAttitude(owningFaction);
                switch (attitude)
                {
                    case ZS_EFactionAttitude.Hostile:
                        friendlyFireCheck = true;
                        break;
                    case ZS_EFactionAttitude.Neutral:
                        friendlyFireCheck = true;
                        break;
                    case ZS_EFactionAttitude.Friendly:
                        friendlyFireCheck = false;
                        break;
                    default:
                        // An attitude outside the three handled values throws instead of silently
                        // allowing or blocking the hit.
                        throw new NotImplementedException(attitude.ToString());
                }
            }
            else
            {
                DebugWrapper.LogException(string.Format("This object has receive a friendly fire check, it has a physics property object but it has no faction, weird {0}, activeInHierarchy={1}, activeSelf={2}", UnityUtilities.GetFullName(physics), physics.gameObject.activeInHierarchy, physics.gameObject.activeSelf), physics);
            }
        }

        return friendlyFireCheck;
    }


    #endregion

    #region Collider-Trigger Functions

    /// <summary>
    /// Runs the explosion later on the ZS_GameManagerClient singleton's coroutine runner, so that
    /// object must exist and stay active until the delay ends. The generic overload is used, so
    /// damage modifiers stay at 1 and the spawned instance is not returned.
    /// </summary>
    public static void SpawnExplosionDelayed<T>(float delay, bool spawnDecal, ZS_ConnectedPlayerObject player, ZS_EFaction owningFaction, GameObject source, GameObject hitObject, T prefab, ZS_Vector3 position, float damage, float range, bool damageSelf = true,
        FalloffDamageModel falloffModel = FalloffDamageModel.Linear, GameObject owner = null) where T : ZS_PoolObject
    {
        SingletonBase<ZS_GameManagerClient>.Instance.StartCoroutine(SpawnExplosionDelayedCoroutine(delay, spawnDecal, player, owningFaction, source, hitObject, prefab, position, damage, range, damageSelf, falloffModel, owner));
    }

    private static IEnumerator SpawnExplosionDelayedCoroutine<T>(float delay, bool spawnDecal, ZS_ConnectedPlayerObject player, ZS_EFaction owningFaction, GameObject source, GameObject hitObject, T prefab, ZS_Vector3 position, float damage, float range, bool damageSelf = true,
        FalloffDamageModel falloffModel = FalloffDamageModel.Linear, GameObject owner = null) where T : ZS_PoolObject
    {
        // A zero delay still waits one frame, so the explosion happens after the caller's frame
        // rather than within it.
        if (delay == 0)
        {
            yield return null;
        }
        else
        {
            yield return new WaitForSeconds(delay);
        }

        SpawnExplosion(spawnDecal, player, owningFaction, source, hitObject, prefab, position, damage, range, damageSelf, falloffModel, owner);
    }
    
    /// <summary>
    /// The steps run in this order: reset the handled-target list, place the decal, damage the
    /// direct hit, damage the rest through the overlap sphere, push back using the same collider
    /// results, then run a second query for building parts. Returns the pooled effect, or null when
    /// prefab is null.
    /// </summary>
    public static T SpawnExplosion<T>(bool spawnDecal, ZS_ConnectedPlayerObject player, ZS_EFaction owningFaction, GameObject source, GameObject hitObject, T prefab, ZS_Vector3 position, float damage, float range, bool damageSelf = true, 
        FalloffDamageModel falloffModel = FalloffDamageModel.Linear, GameObject owner = null, float modifierCharacters = 1.0f, float modifierBuildings = 1.0f, float modifierBosses = 1.0f) where T : ZS_PoolObject
    {
        // The list is static and shared between calls; without clearing it, targets from the
        // previous explosion would be skipped.
        sTakeDamageList.Clear();
        
        if(spawnDecal)
        {
            SingletonBase<ZS_WorldDecalManager>.Instance.AddExplosionDecal(position, range);
        }

        // Give to hitObject also (if we are damaging) insures that you get rocket jumped to higher heights
        ZS_PhysicsProperties hitPhysics = hitObject != null ? hitObject.GetComponent<ZS_PhysicsProperties>() : null;
        // The directly hit object takes the full damage with no falloff, however far its pivot is
        // from position.
        if (hitPhysics != null)
        {
            ZS_HealthDelegate hitObjectHealth = hitPhysics.Health;
            if (hitObjectHealth != null && !hitObjectHealth.IsDeadBase)
            {
                // no attacking friendlies
                if (FriendlyFireCheck(hitPhysics, owningFaction))
                {
                    // The direction passed here runs from the hit object's position toward the
                    // explosion point.
                    hitObjectHealth.TakeDamage(player, damage, (position - hitPhysics.transform.position).normalized, EDamageType.Explosion, owner, EAttackType.Direct, false, modifierCharacters, modifierBuildings, modifierBosses);
                }
                
                // The object is recorded even when the friendly fire check blocked the hit, so the
                // sphere pass cannot damage it either.
                sTakeDamageList.Add(hitObjectHealth.TargetGameObject);
            }
        }

        // Adding source to the list makes the sphere pass treat it as already handled. This only
        // matches when source is the same GameObject that its health reports as TargetGameObject.
        if (!damageSelf)
        {
            sTakeDamageList.Add(source);
        }

        int layers = GetLayerPhysicalSpecial();
        // Fills the shared 1024-slot buffer. Colliders beyond that are not returned, and count
        // says how many slots are valid for this call.
        int count = Physics.OverlapSphereNonAlloc(position, range, sCachedColliders, layers);
        for (int i = 0; i < count; ++i)
        {
            ZS_PhysicsProperties targetPhysics = sCachedColliders[i].GetComponent<ZS_PhysicsProperties>();
            if (targetPhysics == null)
            {
                continue;
            }

            ZS_HealthDelegate health = targetPhysics.Health;
            if (health != null && !health.IsDeadBase)
            {
                // Targets are deduplicated by the health's target object, so a character with
                // several colliders inside the sphere is damaged once.
                GameObject targetGameObject = targetPhysics.Health.TargetGameObject;

                if (!sTakeDamageList.Contains(targetGameObject))
                {
                    // The target is added before the range and faction checks, so one that fails
                    // them is not reconsidered through another of its colliders.
                    sTakeDamageList.Add(targetGameObject);
                    
                    // actual distance to target
                    ZS_Vector3 vToTarget = targetGameObject.transform.position - position;
                    // Distance is measured to the target's transform position, not its collider. A
                    // collider can overlap the sphere while its pivot lies outside range, and then
                    // the target takes no damage.
                    var distance = vToTarget.magnitude;
                    
                    if (distance <= range && FriendlyFireCheck(targetPhysics, owningFaction))
                    {
                        float damageMod = FalloffApply(falloffModel, distance, range);
                        // For example, damage 100, range 5, the Linear model and a target 2 units
                        // away give 100 × 0.6 = 60.
                        float finalDamage = damage * damageMod;

                        // A target exactly at range gets a multiplier of 0 and is skipped here.
                        if (finalDamage > 0)
                        {
                            // Below 0.01 units the vector is too short to normalize, since a zero
                            // length would divide by zero, so a zero direction is passed instead.
                            health.TakeDamage(player, finalDamage, distance < 0.01f ? ZS_Vector3.zero : vToTarget.normalized, EDamageType.Explosion, owner, EAttackType.Direct, false, modifierCharacters, modifierBuildings, modifierBosses);
                        }
                    }
                }
            }
        }
        
        // push back objects
        PushBackExplosion(sCachedColliders, count, source, position, range, damage);
        
        // second push back objects which are building parts and should not take damage
        layers = GetLayerBuildingParts();
        // This query overwrites the buffer the damage pass used, which is why the first push-back
        // must run before it. Building parts are pushed with a fixed 1000 instead of the damage
        // value and are never damaged here.
        count = Physics.OverlapSphereNonAlloc(position, range, sCachedColliders, layers);
        PushBackExplosion(sCachedColliders, count, source, position, range, 1000.0f);

        if (prefab != null)
        {
            // The effect spawns at the explosion point with no rotation and no parent, after all
            // damage and forces have been applied.
            return ZS_GlobalPoolingSystem.SpawnPrefab(prefab, position, Quaternion.identity, (Transform)null, true);
        }
        return null;
    }
    
    /// <summary>
    /// Pushes each collider's rigidbody away from position with force damage × (1 - distance /
    /// range)², applied at the collider's closest point so off-centre hits also add spin. For
    /// damage 100, range 5 and a closest point 2.5 away, the force is 100 × 0.25 = 25. A rigidbody
    /// with several colliders in the list is pushed once per collider.
    /// </summary>
    private static void PushBackExplosion(Collider[] colliders, int count, GameObject source, ZS_Vector3 position, float range, float damage)
    {
        // push back
        for (int i = 0; i < count; ++i)
        {
            Collider target = colliders[i];
            var rigidBody = target.attachedRigidbody;
            // Colliders without a rigidbody cannot be pushed, and the source's own body is never
            // pushed, even when damageSelf is true.
            if (rigidBody == null || source == rigidBody.gameObject)
            {
                continue;
            }
            
            ZS_Vector3 closestPointToObject = (ZS_Vector3)target.ClosestPoint(position);
            
            ZS_Vector3 v = closestPointToObject - position;
            float distance = v.magnitude;
            // ClosestPoint returns position itself when position lies inside the collider, which
            // makes the vector zero. Pushing straight up at full strength keeps normalized from
            // producing NaN.
            if (distance <= 0.0f)
            {
                v = ZS_Vector3.up;
            }

            float a = 1 - (distance / range);
            // At or beyond range the factor is zero or negative. Squaring a negative factor would
            // turn it back into a push, so these colliders are skipped.
            if (a <= 0.0f)
            {
                continue;
            }

            float mod = a * a;
            float pushForce = damage * mod;
            // AddForceAtPosition uses ForceMode.Force by default, so the change in velocity
            // depends on the body's mass and the physics step.
            rigidBody.AddForceAtPosition(v.normalized * pushForce, closestPointToObject);
        }
    }
    #endregion

    #region Utility functions

    /// <summary>
    /// Returns the transform if the names are the same
    /// </summary>
    public static Transform Find(this Transform t, string name, bool inactive)
    {
        // With inactive true, this walks the hierarchy depth first: it checks t itself, then each
        // child in order, and returns the first exact name match at any depth, or null. With
        // inactive false, it calls the built-in Transform.Find, which does not check t itself and
        // treats name as a child name or slash-separated path.
        if (inactive)
        {
            if (t.name == name)
            {
                return t;
            }
            else
            {
                // Enumerating a Transform yields its direct children whether or not they are
                // active.
                foreach (var obj in t)
                {
                    Transform ret = Find(obj as Transform, name, inactive);
                    if (ret != null)
                    {
                        return ret;
                    }
                }

                return null;
            }
        }
        else
        {
            // This extension takes three arguments, so the one-argument call resolves to
            // Transform's own Find rather than recursing.
            return t.Find(name);
        }
    }
    #endregion

    /// <summary>
    /// Scratch buffers shared by every SpawnExplosion call. A call made while another is still
    /// iterating them would clear and overwrite that call's state.
    /// </summary>
    private static Collider[] sCachedColliders = new Collider[1024];
    private static List<GameObject> sTakeDamageList = new List<GameObject>(50);
}
