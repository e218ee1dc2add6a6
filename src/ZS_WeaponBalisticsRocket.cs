/*
 * Fires a rocket straight along the recoiled aim direction, armed to detonate on contact or after
 * a 5 second delay, whichever comes first.
 */
using UnityEngine;

public class ZS_WeaponBalisticsRocket : ZS_WeaponBalisticsPhysicalExplosive
{
    public override void Fire(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to, ZS_Vector3 direction, bool distributeReward = false)
    {
        var recoil = Recoil;
        direction = recoil.Recoil(direction);
        FireExplosive(player, owner, faction, from, direction, 5.0f, true);
        recoil.IncreaseRecoil();
    }
}
