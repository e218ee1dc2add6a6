using UnityEngine;

/// <summary>
/// Spit projectile that passes through zombies so enemy spit only affects non-zombie targets.
/// </summary>
public class ZS_BulletOnContactSpitter : ZS_BulletOnContact
{
    /// <summary>
    /// Without physics properties or health the hit counts, so walls and props still stop the spit;
    /// a trigger without physics properties (an acid pool, a melee reach) is no hit.
    /// </summary>
    private bool ShouldDoCommon(Collider collider, ZS_PhysicsProperties physicalProperties)
    {
        if (collider.isTrigger && physicalProperties == null)
            return false;
        if (physicalProperties != null && physicalProperties.Health != null)
        {
            GameObject hitGo = physicalProperties.Health.TargetGameObject;
            if (hitGo != null && hitGo.GetComponent<ZS_ZombieController>() != null)
                return false;

        }
        return true;
    }

    protected override bool ShouldDoCollision(Collision collision, ZS_PhysicsProperties physicalProperties) => base.ShouldDoCollision(collision, physicalProperties) && ShouldDoCommon(collision.collider, physicalProperties);
    protected override bool ShouldDoTrigger(Collider collider, ZS_PhysicsProperties physicalProperties) => base.ShouldDoTrigger(collider, physicalProperties) && ShouldDoCommon(collider, physicalProperties);
}
