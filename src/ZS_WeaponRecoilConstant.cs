/*
 * Applies a fixed recoil amount to every shot, using the shared random yaw spread.
 */
using UnityEngine;

public class ZS_WeaponRecoilConstant : ZS_WeaponRecoilControl
{
    [SerializeField]
    private float recoil = 1;

    
    public override ZS_Vector3 Recoil(ZS_Vector3 direction)
    {
        return CalculateRecoil(direction, recoil);
    }
}
