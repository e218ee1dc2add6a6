/*
 * Physical bullet that can explode. SetExplosiveStats stores the blast radius, and
 * DoExplosionLogic spawns an explosion at the bullet's position with linear damage falloff, then
 * kills the bullet.
 */
using UnityEngine;

public class ZS_BulletExplosive : ZS_BulletPhysical
{
    [SerializeField]
    private ZS_ExplosiveEffect          explosionEffect;
    [SerializeField]
    private float                       explosionEffectDuration = 1.0f;

    private float                       blastRadius;

    protected override void 	        Awake()
    {
        base.Awake();
    }

    protected void					    PerformExplosion(GameObject target)
    {
        // The explosion uses the bullet's current damage and the radius from SetExplosiveStats; if
        // that method was never called, the radius stays 0.
        ZS_GameUtilities.SpawnExplosion(
            true,
            OwningPlayer,
            CharacterControl.GetFaction,
            gameObject,
            target,
            explosionEffect,
            explosionEffectDuration,
            transform.position,
            this.damage,
            blastRadius,
            true,
            ZS_GameUtilities.FalloffDamageModel.Linear,
            null,
            1.0f,
            1.0f,
            1.0f);
    }

    public                              void                DoExplosionLogic(GameObject collision)
    {
        PerformExplosion(collision);
        Kill();
    }

    /// <summary>
    /// ZS_WeaponBalisticsPhysicalExplosive calls this after spawning, so each shot gets the
    /// launcher's radius.
    /// </summary>
    public                              void                SetExplosiveStats(float radius)
    {
        this.blastRadius = radius;
    }
}
