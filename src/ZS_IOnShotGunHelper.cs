using UnityEngine;

/// <summary>
/// Broadcasts that a weapon fired. A pooled helper carries the weapon reference through
/// GlobalCallbackSystem.CallCallback and is released afterwards.
/// </summary>
public class ZS_IOnShotGunHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnShotGun> {

    private ZS_WeaponBase weapon;
    public static void Call (ZS_WeaponBase weapon) {
        ZS_IOnShotGunHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnShotGunHelper> ();
        helper.Update (weapon);
        GlobalCallbackSystem.CallCallback (helper);
        helper.Release ();
    }
    public void Update (ZS_WeaponBase weapon) {
        this.weapon = weapon;
    }
    /// <summary>
    /// Hands the stored weapon to each callback.
    /// </summary>
    public override void Call (ZS_IOnShotGun callback) {
        callback.OnShotGun (weapon);
    }
}
