/*
 * Spawns a pooled physical bullet at the muzzle position and makes it ignore collisions with the
 * firing character's colliders. It launches the bullet with the weapon's damage and speed, then
 * records a gun-shot statistic and raises the shot callback.
 */
using UnityEngine;

public class ZS_WeaponBalisticsPhysical : ZS_WeaponBalistics
{
    [SerializeField]
    protected float                                                      bulletSpeed = 1.0f;

    protected virtual T                                                 FirePhysicalBullet<T> (ZS_ConnectedPlayerObject player, GameObject owner, T prefab, ZS_Vector3 from, ZS_Vector3 vector, float speed = float.PositiveInfinity)
                                                                                            where T : ZS_BulletPhysical
    {
        // PositiveInfinity marks that no speed was given, so the serialized bulletSpeed is used
        // instead.
        if (speed == float.PositiveInfinity)
        {
            speed = bulletSpeed;
        }
        T bullet            = ZS_GlobalPoolingSystem.SpawnPrefab<T>(prefab);

        var thisCollider    = Weapon.CharacterControl.GetComponentsInChildren<Collider>();
        var bulletCollider  = bullet.GetComponentsInChildren<Collider>();

        // Collision is turned off for every pair of character and bullet colliders, so the bullet
        // cannot hit its shooter; 10 character colliders and 3 bullet colliders make 30 calls.
        foreach (var c in thisCollider)
        {
            foreach (var c2 in bulletCollider)
            {
                Physics.IgnoreCollision(c, c2);
            }
        }

        // The position is set before FirePhyisical, so the bullet launches from the given point.
        bullet.transform.position = from;

        bullet.FirePhyisical(player, owner, vector, DamageWithCritDamage (Weapon.CurrentLevel), speed, DamageToBosses());

        var weapon = Weapon;
        if (weapon != null)
        {
            var character = weapon.CharacterControl;

            if (character != null)
            {
                ZS_StatisticTracker.Instance.AddStatistic(character.Owner, kStat_GunShot, 1);
            }
        }

		if (GlobalCallbackSystem.ShouldCall<ZS_IOnShotGun>())
		{
			ZS_IOnShotGunHelper.Call(Weapon);
		}

        return bullet;
    }
}
