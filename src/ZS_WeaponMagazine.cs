/*
 * Tracks a weapon's loaded and stored ammunition and runs its reload cycle. Magazine sizes and
 * reload times come from per-level database tables scaled by the owning player's skills. A reload
 * starts in Reload, which sets the reloading flag and triggers the weapon animator. The animator's
 * MagazineLoaded event arrives through the item selector's AnimatorEvents and moves rounds from
 * stored ammo into the magazine, then fires the reload callbacks. Subclasses override OnReload,
 * OnMagazineLoaded and OnMagazineReloadFinished to change how rounds are loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ZS_WeaponMagazine : ZS_WeaponPart
{
    public enum EDisplayType
    {
        MinMax,
        Percentage
    }

    /// <summary>
    /// These are the animator event names this part subscribes to while equipped, plus the
    /// Reloading bool parameter that subclasses set.
    /// </summary>
    protected static AnimatorVariable kAnimatorEvent_MagazineLoaded = (AnimatorVariable)"MagazineLoaded";
    protected static AnimatorVariable kAnimatorEvent_MagazineReloadFinished = (AnimatorVariable)"MagazineReloadFinished";
    protected static AnimatorVariable kAnimatorParam_Reloading = (AnimatorVariable)"Reloading";


    public const int kInfiniteAmmo = int.MinValue;


    [SerializeField]
    private float startReloadTime = 0.1f;

    [SerializeField]
    private float endReloadTime = 0.1f;

    [SerializeField]
    private DatabaseValuesFloat reloadTimes;

    [SerializeField]
    private DatabaseValuesInt magazineSizes;

    [SerializeField]
    private ZS_WeaponMagazine.EDisplayType displayType;

    /// <summary>
    /// Holds the rounds in the magazine; it is filled to MagazineSize on initialisation and lowered
    /// by one on each Fired call.
    /// </summary>
    protected int currentAmmo;


    /// <summary>
    /// In this class it is set by OnReload and cleared when the magazine reports loaded or the part
    /// is unequipped; while it is set, Loaded returns false.
    /// </summary>
    protected bool reloading;


    [SerializeField]
    private DatabaseValuesInt storedAmmoMaxs;

    [SerializeField]
    private ZS_Skill_IncreaseHelper skillMagazineSize = new ZS_Skill_IncreaseHelper(true, 1f);

    [SerializeField]
    private ZS_Skill_IncreaseHelper skillReloadFaster = new ZS_Skill_IncreaseHelper(false, 1f);

    [SerializeField]
    private ZS_Skill_EnabledHelper skillUnlimitedAmmoSupply = default;



    /// <summary>
    /// Stops the animator handlers from being subscribed twice, or unsubscribed when none were
    /// added.
    /// </summary>
    private bool listeningForEvents;


    public virtual EReloadType ReloadType => EReloadType.MagazineReload;

    /// <summary>
    /// Scales the table value by the reload skill, using the owning player's identity or, with no
    /// owner, the matchmaking's current player; for example, 2.0 seconds with a skill value of 0.8
    /// gives 1.6. Without a weapon the raw table value is returned.
    /// </summary>
    public float ReloadTimes(int level)
    {
        ZS_WeaponBase weapon = Weapon;
        if (weapon != null)
        {
            return reloadTimes[level] * skillReloadFaster.Value(weapon.OwningPlayer ? weapon.OwningPlayer.PlayerIdentity : PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity);
        }
        return this.reloadTimes[level];
    }

    public float ReloadTimes()
    {
        ZS_WeaponBase weapon = Weapon;
        return ReloadTimes(weapon == null ? 0 : weapon.CurrentLevel);
    }

    public int MagazineSizes(int level)
    {
        // Rounds down after scaling, so a base size of 30 with a skill value of 1.1 gives 33.
        return Mathf.FloorToInt(magazineSizes[level] * skillMagazineSize.Value(WeaponInterface.OwnerIdenty));
    }

    public int MagazineSize
    {
        get
        {
            ZS_WeaponBase weapon = Weapon;
            return MagazineSizes(weapon != null ? weapon.CurrentLevel : 0);
        }
    }

    public float StartReloadTime => ReloadTimes();

    public float EndReloadTime => ReloadTimes();

    public ZS_WeaponMagazine.EDisplayType DisplayType => this.displayType;

    public int StoredAmmoMax
    {
        get
        {
            // An active unlimited-supply skill reports 0, which IsInfinite treats as endless
            // stored ammo.
            PlayerIdentity myIdentity = WeaponInterface.OwnerIdenty;
            if (skillUnlimitedAmmoSupply.Value(myIdentity))
                return 0;

            return storedAmmoMaxs[WeaponInterface.Level];
        }
    }

    public int StoredAmmo { get; protected set; }



    public float StoredAmmoPerc => (float)StoredAmmo / (float)StoredAmmoMax;

    public bool IsReloading => this.reloading;

    /// <summary>
    /// Reading the count forces Initialise first, so a caller that runs before Start sees a filled
    /// magazine instead of 0.
    /// </summary>
    public int CurrentAmmo
    {
        get
        {
            Initialise();
            return currentAmmo;
        }
        protected set
        {
            currentAmmo = value;
        }
    }

    public bool IsInfinite => StoredAmmoMax <= 0;



    protected override void OnInitialise()
    {
        base.OnInitialise();

        // MagazineSize and StoredAmmoMax read the weapon's level and the owner's skills at this
        // moment, so the starting counts reflect whatever those are when initialisation first
        // runs.
        currentAmmo = MagazineSize;
        StoredAmmo = StoredAmmoMax;
    }

    public override void OnEquipped()
    {
        base.OnEquipped();

        if (Weapon != null)
        {
            ListenForEvents(Weapon.ItemSelector);
        }
    }

    public override void OnUnequip()
    {
        base.OnUnequip();

        // Clearing the flag stops an interrupted reload from leaving Loaded false when the weapon
        // is equipped again.
        if (IsReloading)
        {
            reloading = false;
        }

        ZS_ItemSelector itemSelector = Weapon.ItemSelector;
        UnlistenForEvents(itemSelector);
    }

    public void ReplenishMags(float magazines)
    {
        int prev = StoredAmmo;
        // Adds whole rounds only: with a magazine of 30, replenishing 1.5 magazines adds 45, while
        // 0.01 magazines floors to 0 and leaves the count unchanged.
        StoredAmmo += Mathf.FloorToInt(MagazineSize * magazines);

        // The replenished callback fires only when the count actually changed; the weapon's
        // equipped state is passed as the local-player flag.
        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnMagazineReplenished>.ShouldCall() && StoredAmmo != prev)
        {
            ZS_WeaponBase weapon = Weapon;
            bool localPlayer = weapon.IsEquipped;
            ZS_IOnMagazineReplenishedHelper.Call(weapon, localPlayer);
        }
    }

    public override void AssignedCharacterController(ZS_ConnectedPlayerObject player, ZS_CharacterControl controller, ZS_ItemSelector itemSelector)
    {
        base.AssignedCharacterController(player, controller, itemSelector);

        // Drops any existing subscription through the given selector and subscribes again, so the
        // handlers end up attached once to this selector's animator events.
        UnlistenForEvents(itemSelector);
        ListenForEvents(itemSelector);
    }

    private void ListenForEvents(ZS_ItemSelector itemSelector)
    {
        if (!listeningForEvents && itemSelector != null)
        {
            listeningForEvents = true;

            AnimatorEvents animatorEvents = itemSelector.AnimatorEvents;
            animatorEvents.ListenForEvent(kAnimatorEvent_MagazineLoaded.VariableName, MagazineLoaded);
            animatorEvents.ListenForEvent(kAnimatorEvent_MagazineReloadFinished.VariableName, MagazineReloadFinished);
        }
    }

    private void UnlistenForEvents(ZS_ItemSelector itemSelector)
    {
        if (listeningForEvents && itemSelector != null)
        {
            listeningForEvents = false;

            AnimatorEvents animatorEvents = itemSelector.AnimatorEvents;
            animatorEvents.UnlistenForEvent(kAnimatorEvent_MagazineLoaded.VariableName, MagazineLoaded);
            animatorEvents.UnlistenForEvent(kAnimatorEvent_MagazineReloadFinished.VariableName, MagazineReloadFinished);
        }
    }

    public bool Loaded()
    {
        return !IsReloading && currentAmmo > 0;
    }

    public void Fired()
    {
        currentAmmo -= 1;
    }

    public bool DoesNeedReloading()
    {
        // An empty magazine needs reloading only when there is stored ammo to take or the supply
        // is infinite.
        return currentAmmo <= 0 && (StoredAmmo > 0 || IsInfinite);
    }

    public void Reload()
    {
        // Repeated requests during a reload are ignored, so the animation and the start callbacks
        // are not triggered twice.
        if (reloading)
        {
            return;
        }

        OnReload();
    }

    /// <summary>
    /// Refills at once, without the animation, the reloading flag or any reload callbacks.
    /// </summary>
    public void ForceReload()
    {
        RefillLogic();
    }


    private void MagazineLoaded()
    {
        OnMagazineLoaded();
    }

    private void MagazineReloadFinished()
    {
        OnMagazineReloadFinished();
    }

    protected virtual void OnReload()
    {
        reloading = true;

        ZS_WeaponBase weapon = Weapon;
        if (weapon != null)
        {
            weapon.ItemSelector.WeaponAnimator.Trigger_Reload();

            if (weapon.GunReloadStartedCallbacks.ShouldCall())
            {
                // The pooled helper is fetched, filled with the weapon, passed to the callbacks
                // and then returned to the pool.
                ZS_IOnGunReloadStartedHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnGunReloadStartedHelper>();
                helper.Update(weapon);
                weapon.GunReloadStartedCallbacks.Call(helper);
                helper.Release();
            }
        }
    }

    public virtual void OnMagazineLoaded()
    {
        // Cleared before refilling, so Loaded can report true as soon as the rounds are added.
        reloading = false;

        ZS_WeaponBase weapon = Weapon;

        RefillLogic();

        if (weapon != null)
        {
            if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnGunReloaded>.ShouldCall())
                ZS_IOnGunReloadedHelper.Call(weapon);


            if (weapon.GunReloadEndedCallbacks.ShouldCall())
            {
                ZS_IOnGunReloadEndedHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnGunReloadEndedHelper>();
                helper.Update(weapon);
                weapon.GunReloadEndedCallbacks.Call(helper);
                helper.Release();
            }

        }
    }


    private void RefillLogic()
    {
        // An infinite supply tops the magazine up without touching StoredAmmo.
        if (IsInfinite)
        {
            currentAmmo = MagazineSize;
        }
        else
        {
            // Takes the smaller of the shortfall and the stored ammo. With a size of 30, 12 loaded
            // and 10 stored, 10 rounds move over, leaving 22 loaded and 0 stored; with 50 stored,
            // 18 move over, leaving 30 and 32.
            int storedAmmoNeeded = this.MagazineSize - this.currentAmmo;
            int ammoToFill;
            if (storedAmmoNeeded < this.StoredAmmo)
            {
                ammoToFill = storedAmmoNeeded;
            }
            else
            {
                ammoToFill = this.StoredAmmo;
            }

            currentAmmo += ammoToFill;
            StoredAmmo -= ammoToFill;
        }
    }

    /// <summary>
    /// Hook for the animator's MagazineReloadFinished event; nothing happens here by default.
    /// </summary>
    public virtual void OnMagazineReloadFinished()
    {
    }

    public bool CanReload()
    {
        // True whenever the magazine is short of full, whether or not any stored ammo remains.
        return currentAmmo < MagazineSize;
    }
}
