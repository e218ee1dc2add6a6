/*
 * A rocket variant of the explosive bullet: it flies without gravity, and any trigger contact runs
 * the explosion logic on the object it hit.
 */
using UnityEngine;
[System.Obsolete("Should migrate over to oncontact system")]
public class ZS_BulletRocket : ZS_BulletExplosive
{
    protected override void Awake()
    {
        base.Awake();
        EnableGravity(false);
    }

    protected override void OnTrigger(Collider collision, ZS_PhysicsProperties physicalProperties)
    {
        base.OnTrigger(collision, physicalProperties);
        DoExplosionLogic(collision.gameObject);
    }
}
