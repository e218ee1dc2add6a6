/*
 * Returns the shot direction unchanged, so there is no recoil.
 */
using UnityEngine;

public class ZS_WeaponRecoilNull : ZS_WeaponRecoilControl
{
    public override ZS_Vector3 Recoil(ZS_Vector3 direction)
    {
        return direction;
    }
}
