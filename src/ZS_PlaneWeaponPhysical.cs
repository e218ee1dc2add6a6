/*
 * Adds damage and bullet speed settings, plus a helper that spawns a pooled physical bullet at a
 * point and launches it along a vector.
 */
using UnityEngine;
public class ZS_PlaneWeaponPhysical : ZS_PlaneWeaponBase
{
    [SerializeField] private float damage = 10;
    [SerializeField] private float bulletSpeed = 1;

    protected T FirePhysicalBullet<T>(ZS_ConnectedPlayerObject player, GameObject owner, T prefab, ZS_Vector3 from, ZS_Vector3 vector) where T : ZS_BulletPhysical
    {
        // Spawned with no parent, then placed at the start point.
        T bullet = ZS_GlobalPoolingSystem.SpawnPrefab(prefab, (Transform)null, true);
        bullet.transform.position = from;
        bullet.FirePhyisical(player, owner, vector, damage, bulletSpeed, 1f);

        return bullet;
    }
}
