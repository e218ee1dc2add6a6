/*
 * A usable item that throws a pooled physical bullet. It spawns the bullet at the start point,
 * stops it from colliding with the thrower's colliders, launches it with this item's damage and
 * speed, and sets how it detonates.
 */
using UnityEngine;
public class ZS_ThrowableItem : ZS_UsableItem
{
    [SerializeField] private float damage = 10;
    [SerializeField] private bool detonateOnContact;
    [SerializeField] private float detonationDelay = 5;
    [SerializeField] protected float bulletSpeed = 1;

    /// <summary>
    /// A speed of positive infinity means the item's own bulletSpeed is used.
    /// </summary>
    protected ZS_BulletOnContact FirePhysicalBullet(ZS_ConnectedPlayerObject player, ZS_BulletOnContact prefab, ZS_Vector3 from, ZS_Vector3 vector, float speed = float.PositiveInfinity)
    {
        var bullet = this.FirePhysicalBulletBase(player, prefab, from, vector, speed);
        // Sets when the bullet detonates: after the delay, or on contact if that flag is on.
        bullet.SetActivationStats(detonationDelay, detonateOnContact);
        return bullet;
    }

    private T FirePhysicalBulletBase<T>(ZS_ConnectedPlayerObject player, T prefab, ZS_Vector3 from, ZS_Vector3 vector, float speed = float.PositiveInfinity) where T : ZS_BulletPhysical
    {
        if (speed == float.PositiveInfinity)
        {
            speed = bulletSpeed;
        }
        T bullet = ZS_GlobalPoolingSystem.SpawnPrefab(prefab, from, true);
        var colliders = CharacterControl.GetComponentsInChildren<Collider>();
        var colliders2 = bullet.GetComponentsInChildren<Collider>();
        // Every pair of thrower and bullet colliders is ignored, so 3 character colliders and 2
        // bullet colliders make 6 pairs, and the bullet cannot hit its thrower as it leaves.
        foreach (var collider in colliders)
        {
            foreach (var collider2 in colliders2)
            {
                Physics.IgnoreCollision(collider, collider2);
            }
        }
        bullet.FirePhyisical(player, CharacterControl.gameObject, vector, damage, speed, 1f);
        return bullet;
    }
}
