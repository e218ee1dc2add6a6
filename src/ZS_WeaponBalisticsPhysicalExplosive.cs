/*
 * Fires explosive bullets from a ZS_BulletOnContactEffectExplosion prefab. FireExplosive spawns
 * the prefab's ZS_BulletOnContact through the base path and arms its delay and contact settings.
 * It then gives the effect the blast radius, faction, owner and boss damage, and registers the
 * shot with ZS_RaycastBulletManager. The FirePhysicalBullet override also gives the radius to any
 * ZS_BulletExplosive.
 */
using UnityEngine;

public class ZS_WeaponBalisticsPhysicalExplosive : ZS_WeaponBalisticsPhysical
{
    [SerializeField]
    protected float                                         blastRadius;
    [SerializeField]
    private ZS_BulletOnContactEffectExplosion               bulletPrefab;

    protected ZS_BulletOnContactEffectExplosion         BulletPrefab
                                                            { get { return bulletPrefab; } }

    protected override void                             OnInitialise()
    {
        base.OnInitialise();

        ZS_GlobalPoolingSystem.EnsurePrefabs(bulletPrefab.OnContact, 2);
    }

    protected override T                                FirePhysicalBullet<T>(ZS_ConnectedPlayerObject player, GameObject owner, T prefab, ZS_Vector3 from, ZS_Vector3 vector, float speed = float.PositiveInfinity)
    {
        var item = base.FirePhysicalBullet(player, owner, prefab, from, vector, speed);
        // The as cast gives null for bullets that are not ZS_BulletExplosive, and those get no
        // radius.
        var bullet = item as ZS_BulletExplosive;
        if (bullet != null)
        {
            bullet.SetExplosiveStats(blastRadius);
        }

        return item;
    }

    protected void                                      FireExplosive(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 vector, float detonationDelay, bool detonateOnContact)
    {
        var bullet          = FirePhysicalBullet(player, owner, bulletPrefab.OnContact, from, vector, bulletSpeed);
        bullet.SetActivationStats(detonationDelay, detonateOnContact);
        // GetComponent finds the effect on the spawned instance; the bulletPrefab field refers to
        // the prefab, not this instance.
        var effect          = bullet.GetComponent<ZS_BulletOnContactEffectExplosion>();
        effect.SetExplosiveStats(blastRadius, faction, owner, DamageToBosses());

        // player.PlayerIdentity is read here, so this path needs a non-null player.
        ZS_RaycastBulletManager.Instance.Create(bulletPrefab, player.PlayerIdentity, effect, from);
    }
}
