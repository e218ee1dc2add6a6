/*
 * Serves as the base for recoil parts that turn a shot direction into a spread direction.
 */
using UnityEngine;

public abstract class ZS_WeaponRecoilControl : ZS_WeaponPart
{
    public abstract ZS_Vector3 Recoil(ZS_Vector3 direction);

    public virtual void IncreaseRecoil() { }

    protected ZS_Vector3 CalculateRecoil(ZS_Vector3 direction, float recoil)
    {
        // Scales by 1000 and picks a random yaw of up to that many degrees either way around Y, so
        // a recoil of 0.002 gives up to 2 degrees on each side.
        float amount = recoil * 1000;
        float randomYAngle = RandWrapper.Random(-amount, amount);
        return (ZS_Vector3)(Quaternion.Euler(0, randomYAngle, 0) * (Vector3)direction);
    }
}
