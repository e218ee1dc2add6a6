/*
 * Fires numberOfShells raycast pellets per shot, each turned off the aim direction by up to
 * shotSpread degrees on both axes, and raises recoil once per shot. Total damage is scaled by the
 * shell count.
 */
using UnityEngine;

public class ZS_WeaponBalisticsShotgun : ZS_WeaponBallisticsRaycast
{
    [SerializeField]
    private int             numberOfShells = 8;
    [SerializeField]
    private float           shotSpread = 15.0f;

    public override float   TotalDamage(int level = 0)
    {
        return base.TotalDamage(level) * numberOfShells;
    }

	public override void    Fire(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to, ZS_Vector3 direction, bool distributeReward = false)
    {
        var recoil = Recoil;
        for (int i = 0; i < numberOfShells; i++)
        {
            var x = Random.Range(-1.0f, 1.0f);
            var y = Random.Range(-1.0f, 1.0f);

            // Cubing keeps the sign and the -1 to 1 range but pulls values toward 0, so pellets
            // cluster near the centre; 0.5 becomes 0.125, which is an eighth of the full spread.
            x = Mathf.Pow(x, 3);
            y = Mathf.Pow(y, 3);

            // Pitch comes from y and yaw from x; no recoil offset is applied to the direction on
            // this path.
            var direction2 = (ZS_Vector3)(Quaternion.Euler(shotSpread * y, shotSpread * x, 0.0f) * (Vector3)direction);
            FireRaytraceDirection(player, owner, faction, from, from + direction2, distributeReward);
        }
        recoil.IncreaseRecoil();
    }
}
