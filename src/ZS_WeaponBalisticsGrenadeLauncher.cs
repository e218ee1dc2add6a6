/*
 * Fires explosive bullets on an arc. It solves a firing vector from the target point, the bullet
 * speed and the prefab's gravity, applies recoil, and fires with the configured detonation delay
 * and contact setting.
 */
using UnityEngine;

public class ZS_WeaponBalisticsGrenadeLauncher : ZS_WeaponBalisticsPhysicalExplosive
{
    [SerializeField]
    private float detonationDelay = 5.0f;
    [SerializeField]
    private bool directAttack = true;
    [SerializeField]
    private bool detonateOnContact;

	public override void Fire(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to, ZS_Vector3 direction, bool distributeReward = false)
    {
        var recoil = Recoil;
        // The y component of gravity is negated before it is passed to the solver.
        var dir = ZS_ZombieRangedAttackVomit.GetFiringVector(from, to, bulletSpeed, -BulletPrefab.OnContact.Gravity.y, directAttack);
        dir = recoil.Recoil(dir);
        FireExplosive(player, owner, faction, from, dir, detonationDelay, detonateOnContact);
        // Recoil grows only after the shot, so the current shot uses the recoil as it stood before
        // firing.
        recoil.IncreaseRecoil();
    }
}
