/*
 * Fires an explosive physical bullet along the shot direction, then sets its detonation timing and
 * its blast radius, faction, owner and boss modifier.
 */
using UnityEngine;
public class ZS_PlaneWeaponPhysicalExplosive : ZS_PlaneWeaponPhysical
{
    [SerializeField] private ZS_BulletOnContactEffectExplosion bulletPrefab;
    [SerializeField] protected float blastRadius;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnFire(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to, bool distributeReward = false, float modifierBosses = 1)
    {
        var direction = (to - from);
        // Normalized so the recoil changes only the aim, not the bullet's speed.
        var normalizedDirection = direction.normalized;

        var explosive = FirePhysicalBullet(player, owner, bulletPrefab.OnContact, from, normalizedDirection);
        // Going by how the throwable item uses this call, the bullet detonates after 20 seconds or
        // on contact.
        explosive.SetActivationStats(20f, true);
        explosive.GetComponent<ZS_BulletOnContactEffectExplosion>().SetExplosiveStats(blastRadius, faction, owner, modifierBosses);
    }
}
