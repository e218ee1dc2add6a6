/*
 * Raises the base Fire event, then fires a raycast shot along the normalized direction from start
 * to target using the ballistics component on this object.
 */
using UnityEngine;
public class ZS_PlaneWeaponRaytrace : ZS_PlaneWeaponBase
{
    ZS_WeaponBallisticsRaycast ballistic;

    protected override void Awake()
    {
        base.Awake();

        GetComponent(out ballistic);
    }

    protected override void OnFire(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to, bool distributeReward = false, float modifierBosses = 1)
    {
        // A fixed 1 is passed for the boss modifier, and the ballistics call below takes none.
        base.OnFire(player, owner, faction, from, to, distributeReward, 1);
        ballistic.Fire(player, owner, faction, from, to, (to - from).normalized, distributeReward);
    }
}
