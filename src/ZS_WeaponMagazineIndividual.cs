/*
 * Loads ammunition a few rounds at a time instead of a whole magazine per reload. Each
 * MagazineLoaded animator event adds up to loadPerTime rounds. The animator's Reloading bool stays
 * true until the magazine is full, the stored ammo runs out, or the trigger is pressed with at
 * least one round loaded. The MagazineReloadFinished event then clears the flag and fires the
 * reload-ended callbacks.
 */
using UnityEngine;

public class ZS_WeaponMagazineIndividual : ZS_WeaponMagazine
{
    [SerializeField]
    private int loadPerTime = 1;


    public override EReloadType ReloadType => EReloadType.BulletReload;

    public override void SetTrigger(ZS_WeaponTrigger.TriggerState triggerState)
    {
        base.SetTrigger(triggerState);

        // Pressing the trigger mid-reload cancels it, as long as there is a round to fire.
        if (reloading &&
            CurrentAmmo > 0 &&
            triggerState == ZS_WeaponTrigger.TriggerState.Pressed)
        {
            StopReloading();
        }
    }

    public override void OnUnequip()
    {
        base.OnUnequip();

        SetReloading(false);
    }

    protected override void OnReload()
    {
        base.OnReload();

        SetReloading(true);
    }



    public override void OnMagazineLoaded()
    {
        // The base method is not called, so the whole-magazine refill is replaced. With a size of
        // 8, 5 loaded, loadPerTime 2 and 10 stored, the first event takes 2 (7 loaded, 8 stored)
        // and the next takes the remaining 1, which fills the magazine and stops reloading. With
        // only 1 stored, the smaller of the stored ammo and the shortfall is taken.
        int amountToLoad = MagazineSize - CurrentAmmo;
        int storedMax = StoredAmmoMax;
        int ammoToTake;
        if (StoredAmmo >= loadPerTime || storedMax == 0)
        {
            if (amountToLoad > loadPerTime)
            {
                ammoToTake = loadPerTime;
            }
            else
            {
                ammoToTake = MagazineSize - CurrentAmmo;
            }
        }
        else
        {
            if (StoredAmmo < loadPerTime)
            {
                ammoToTake = Mathf.Min(StoredAmmo, amountToLoad);
            }
            else
            {
                ammoToTake = loadPerTime;
            }
        }

        CurrentAmmo += ammoToTake;
        // A StoredAmmoMax of 0 means an infinite supply, so stored ammo is left unchanged.
        if (storedMax > 0)
            StoredAmmo -= ammoToTake;

        if (currentAmmo >= MagazineSize || (StoredAmmo <= 0 && storedMax > 0))
            StopReloading();

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnGunReloaded>.ShouldCall())
        {
            ZS_IOnGunReloadedHelper.Call(Weapon);
        }
    }

    public override void OnMagazineReloadFinished()
    {
        base.OnMagazineReloadFinished();

        SetReloading(false);

        ZS_WeaponBase weapon = Weapon;
        if (weapon.GunReloadEndedCallbacks.ShouldCall())
        {
            ZS_IOnGunReloadEndedHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnGunReloadEndedHelper>();
            helper.Update(weapon);
            weapon.GunReloadEndedCallbacks.Call(helper);
            helper.Release();
        }
    }


    private void StopReloading()
    {
        SetReloading(false);
    }

    private void SetReloading(bool isReloading)
    {
        // The field is set before the checks below, so it changes even when the animator parameter
        // cannot be updated.
        reloading = isReloading;

        ZS_WeaponBase weapon = Weapon;
        if (weapon == null)
        {
            DebugWrapper.LogException("weapon is null " + UnityUtilities.GetFullName(this), this, DebugWrapper.ErrorSeverity.Low);
            return;
        }

        ZS_ItemSelector itemSelector = weapon.ItemSelector;
        if (itemSelector == null)
        {
            DebugWrapper.LogException("itemSelector is null " + UnityUtilities.GetFullName(this), this, DebugWrapper.ErrorSeverity.Low);
            return;
        }

        AnimatorEvents animatorEvents = itemSelector.AnimatorEvents;
        if (animatorEvents == null)
        {
            DebugWrapper.LogException("animatorEvents is null " + UnityUtilities.GetFullName(this), DebugWrapper.ErrorSeverity.Low);
            return;
        }

        animatorEvents.SetBool(ref kAnimatorParam_Reloading, isReloading);
    }
}
