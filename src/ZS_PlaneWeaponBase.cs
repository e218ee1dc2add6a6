/*
 * A weapon for planes, drones and buildings. Fire decides whether this machine fires for real or
 * only plays effects, and both paths run the same trigger logic. On a press with ammo and
 * permission it raises a start event once, then on each call after the fire delay it fires and
 * moves to the next barrel. A release, or permission being withdrawn, raises an end event. The
 * real path also applies recoil, calls OnFire for subclasses to spawn shots, uses up magazine
 * ammo, starts an automatic reload through the external update callback, and notifies out-of-ammo
 * listeners.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(ZS_WeaponRecoilControl))]
public class ZS_PlaneWeaponBase : ZS_MonoBehaviour, ZS_IWeaponBase, IOnExternalUpdate
{
    /// <summary>
    /// The magazine is looked up on this object; the building and drone are looked up on a parent
    /// and decide which player owns the weapon.
    /// </summary>
    [SerializeField][HideInInspector] private CachedComponent<ZS_WeaponMagazine> magazine;
    [SerializeField][HideInInspector] private CachedComponent<ZS_BuildingBase> building;
    [SerializeField][HideInInspector] private CachedComponent<ZS_DroneController> drone;
    public ZS_WeaponMagazine Magazine => magazine.GetComponent;
    public ZS_BuildingBase Building => building.GetComponent;
    public ZS_DroneController Drone => drone.GetComponent;

    /// <summary>
    /// Fetched in Awake; the required-component attribute keeps it present.
    /// </summary>
    ZS_WeaponRecoilControl recoil;
    [SerializeField] FireRate fireRateStruct;
    /// <summary>
    /// When set, trigger start and end events still fire but no shots are taken.
    /// </summary>
    bool isFiringBlocked;
    /// <summary>
    /// Must hold at least one entry, since the index wraps modulo its length after each shot and
    /// the barrel transforms are read from it.
    /// </summary>
    [SerializeField] GunBarrel[] gunBarrels;
    int barrelIndex;
    ZS_Behaviour_Base[] weaponBehaviours;
    /// <summary>
    /// Kept between calls so the start and end events run only when the trigger state changes.
    /// </summary>
    ZS_WeaponTrigger.TriggerState currentTriggerState = ZS_WeaponTrigger.TriggerState.Released;
    [SerializeField] private bool allowFriendlyFire = true;
    public CallbackSystem<ZS_IOnPlaneWeaponOutOfAmmo> OnPlaneWeaponOutOfAmmo;
    /// <summary>
    /// Every controller must allow firing; with none, firing is allowed.
    /// </summary>
    ZS_IWeaponFireController[] fireControllers;

    public ZS_PlaneWeaponBase()
    {
        magazine = new CachedComponent<ZS_WeaponMagazine>(this, ESourceOfCachedComponent.FromSelf, false, true, false, false);
        building = new CachedComponent<ZS_BuildingBase>(this, ESourceOfCachedComponent.FromParent, false, true, false, false);
        drone = new CachedComponent<ZS_DroneController>(this, ESourceOfCachedComponent.FromParent, false, true, false, false);
    }

    /// <summary>
    /// Falls back to the drone's owner only when no parent building exists; with neither present
    /// (a support plane's weapon) no player owns it.
    /// </summary>
    PlayerIdentity ZS_IWeaponBase.OwnerIdenty
    {
        get
        {
            return (Building != null ? Building.Owner : Drone != null ? Drone.Owner : PlayerIdentity.kInvalidPlayerIdentity);
        }
    }
    /// <summary>
    /// The weapon always reports level 0.
    /// </summary>
    int ZS_IWeaponBase.Level => 0;

    public float FireRateModifier
    {
        // Not supported here; both reading and writing throw NotSupportedException.
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    public bool IsFiringBlocked
    {
        get
        {
            return isFiringBlocked;
        }
        set
        {
            isFiringBlocked = value;
        }
    }

    /// <summary>
    /// Follows the current barrel, so after a shot it already points at the next one.
    /// </summary>
    public Transform GunBarrelConstraintTransform => gunBarrels[barrelIndex].gunBarrelConstraintTransform;

    public Transform BulletEjectConstraintTransform => gunBarrels[barrelIndex].bulletEjectConstraintTransform;

    public Transform MagazineEjectConstraint => null;

    /// <summary>
    /// Time at which an automatic reload completes; 0 means no reload is pending.
    /// </summary>
    float reloadFinish;
    [SerializeField] bool autoReload;
    [SerializeField] private ExternalUpdate externalUpdate;
    /// <summary>
    /// When set, only the host fires for real, whoever owns the weapon.
    /// </summary>
    [SerializeField] private bool treatAsHostFires;
    [System.Serializable]
    class FireRate
    {
        public DatabaseValuesFloat _fireDelay;
        /// <summary>
        /// Uses the first database value as the delay between shots.
        /// </summary>
        public float FireDelay => _fireDelay[0];
        /// <summary>
        /// Time after which the next shot is allowed.
        /// </summary>
        [ReadOnly] public float nextShotAvailable;
    }
    [System.Serializable]
    struct GunBarrel
    {
        public Transform gunBarrelConstraintTransform;
        public Transform bulletEjectConstraintTransform;
    }
    protected virtual void Awake()
    {
        GetComponent(out recoil);
        // Behaviours on this object and its children all receive the weapon's named events.
        weaponBehaviours = GetComponentsInChildren<ZS_Behaviour_Base>();
        GetComponents(ref fireControllers);
    }

    /// <summary>
    /// Called by the external update component only while this weapon is registered, which is only
    /// during an automatic reload.
    /// </summary>
    void IOnExternalUpdate.OnExternalUpdate()
    {
        ReloadMechanism();
    }

    void ReloadMechanism()
    {
        // Example: a 2 second reload started at time 10 sets reloadFinish to 12, so calls at 11.5
        // return here and the first call at 12 or later completes it.
        if (reloadFinish <= 0)
            return;

        if (reloadFinish > Time.time)
            return;

        // Unregisters first, so updates stop until the next automatic reload registers again.
        externalUpdate.SetCallback(this, false);

        reloadFinish = 0;
        var lMagazine = Magazine;
        if (lMagazine != null)
        {
            lMagazine.OnMagazineLoaded();
            lMagazine.OnMagazineReloadFinished();
        }
    }

    /// <summary>
    /// Passes the event name to every child behaviour in turn.
    /// </summary>
    protected void ExecuteWeaponEvent(string eventName)
    {
        foreach (var behaviour in weaponBehaviours)
        {
            behaviour.OnEvent(eventName);
        }
    }

    bool IsFiringAllowed()
    {
        foreach (var fireController in fireControllers)
        {
            if (!fireController.IsFiringAllowed())
            {
                return false;
            }
        }
        return true;
    }

    public void Fire(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to, ZS_WeaponTrigger.TriggerState triggerState, bool distributeReward = false, float modifierBosses = 1)
    {
        // Only the machine chosen here runs FireProper; every other machine runs FireFake, so
        // effects play without shots or ammo use. An owner with no player never fires for real.
        bool doProperFire;

        //Fire has to happen in either of those situations:
        //1. Our weapons are treated as host fires (Bots and such)
        //2. owner is not defined, and we are host (Weapons, not belonging to anyone, such as Grenade Launcher and such)
        //3. player is defined, and it IS us (Weapon that belong at the moment to us)

        if (treatAsHostFires)
        {
            doProperFire = PlatformIntegrationBase.Matchmaking.AreWeHost;
        }
        else
        {
            if (owner == null)
            {
                if (PlatformIntegrationBase.Matchmaking.AreWeHost)
                {
                    doProperFire = true;
                }
                else
                {
                    doProperFire = false;
                }
            }
            else
            {
                if (player != null)
                {
                    if (player.PlayerIdentity.IsCurrent)
                    {
                        doProperFire = true;
                    }
                    else
                    {
                        doProperFire = false;
                    }
                }
                else
                {
                    doProperFire = false;
                }
            }
        }

        if (doProperFire)
        {
            FireProper(player, owner, faction, from, to, triggerState, distributeReward, modifierBosses);
        }
        else
        {
            FireFake(triggerState);
        }
    }

    /// <summary>
    /// Follows the same trigger logic as FireProper but only raises events: no recoil, no OnFire
    /// call and no ammo use.
    /// </summary>
    void FireFake(ZS_WeaponTrigger.TriggerState triggerState)
    {
        if (triggerState == ZS_WeaponTrigger.TriggerState.Pressed)
        {
            // With no ammo nothing changes, so a burst that ran dry still gets its end event when
            // the trigger is released.
            if (CanFire())
            {
                if (IsFiringAllowed())
                {
                    if (triggerState != currentTriggerState)
                    {
                        ExecuteWeaponEventFireStart();
                        currentTriggerState = triggerState;
                    }

                    bool canFire = !isFiringBlocked;

                    if (canFire)
                    {
                        // The time must be strictly past nextShotAvailable before another shot
                        // fires.
                        if (Time.time <= fireRateStruct.nextShotAvailable)
                            return;


                        var fireDelay = fireRateStruct.FireDelay;
                        // A delay of 0 leaves nextShotAvailable as it is, so once time has passed
                        // it every call fires. Example: a 0.2 delay at time 5 sets it to 5.2, so a
                        // call at 5.1 returns and a call at 5.25 fires.
                        if (fireDelay != 0)
                        {
                            fireRateStruct.nextShotAvailable = Time.time + fireDelay;
                        }
                        ExecuteWeaponEventFire();

                        // With two barrels the index runs 0, 1, 0, 1.
                        barrelIndex = (barrelIndex + 1) % gunBarrels.Length;
                    }
                }
                else
                {
                    // Permission withdrawn during a burst ends it once and resets the trigger so a
                    // later press starts again.
                    if (currentTriggerState == ZS_WeaponTrigger.TriggerState.Pressed)
                    {
                        ExecuteWeaponEventFireEnd();
                        currentTriggerState = ZS_WeaponTrigger.TriggerState.Released;
                    }
                }
            }
        }
        else
        {
            // A release raises the end event only if a burst was running.
            if (currentTriggerState == ZS_WeaponTrigger.TriggerState.Pressed)
            {
                ExecuteWeaponEventFireEnd();
                currentTriggerState = triggerState;
            }
        }
    }

    void FireProper(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to, ZS_WeaponTrigger.TriggerState triggerState, bool distributeReward = false, float modifierBosses = 1)
    {
        //The fire will trigger on every logic refresh, as long the currentTriggerState is kept at Pressed state
        if (triggerState == ZS_WeaponTrigger.TriggerState.Pressed)
        {
            if (CanFire())
            {
                if (IsFiringAllowed())
                {
                    if (triggerState != currentTriggerState)
                    {
                        OnFireStart();
                        currentTriggerState = triggerState;
                    }

                    bool canFire = !isFiringBlocked;

                    if (canFire)
                    {
                        if (Time.time <= fireRateStruct.nextShotAvailable)
                            return;


                        var fireDelay = fireRateStruct.FireDelay;
                        if (fireDelay != 0)
                        {
                            fireRateStruct.nextShotAvailable = Time.time + fireDelay;
                        }
                        var direction = (to - from);
                        // The recoiled direction becomes the target handed to OnFire, measured
                        // from the same start point.
                        direction = recoil.Recoil(direction);

                        //Actual fire happens here
                        OnFire(player, owner, faction, from, from + direction, distributeReward, modifierBosses);


                        barrelIndex = (barrelIndex + 1) % gunBarrels.Length;


                        var lMagazine = Magazine;
                        // The Unity object check treats a destroyed magazine as missing.
                        bool hasMagazine = lMagazine;
                        if (hasMagazine)
                        {
                            lMagazine.Fired();
                            // Out-of-ammo handling runs only when this shot emptied the magazine
                            // and no reload is already running.
                            if (lMagazine.CurrentAmmo == 0 && !lMagazine.IsReloading)
                            {
                                if (autoReload)
                                {
                                    if (externalUpdate == null)
                                    {
                                        Debug.LogWarning("ExternalUpdate is not assigned, we'll create one");
                                        // Added on demand, because the automatic reload is
                                        // completed through its callback.
                                        externalUpdate = GetOrAddComponent<ExternalUpdate>();
                                    }
                                    externalUpdate.SetCallback(this, true);
                                    var timeReload = lMagazine.ReloadTimes();
                                    // The magazine's reload starts now; ReloadMechanism finishes
                                    // it once this time has passed.
                                    reloadFinish = Time.time + timeReload;
                                    lMagazine.Reload();
                                }

                                // Listeners hear about the empty magazine whether or not automatic
                                // reload is on.
                                if (OnPlaneWeaponOutOfAmmo.ShouldCall())
                                {
                                    OnPlaneWeaponOutOfAmmo.Call((callback) => { callback.OnPlaneWeaponOutOfAmmo(this); });
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (currentTriggerState == ZS_WeaponTrigger.TriggerState.Pressed)
                    {
                        OnFireEnd();
                        currentTriggerState = ZS_WeaponTrigger.TriggerState.Released;
                    }
                }
            }
        }
        else
        {
            if (currentTriggerState == ZS_WeaponTrigger.TriggerState.Pressed)
            {
                OnFireEnd();
                currentTriggerState = triggerState;
            }
        }
    }

    /// <summary>
    /// The default only raises the Fire event; the raytrace subclass calls this, while the
    /// explosive subclass replaces it without calling it.
    /// </summary>
    protected virtual void OnFire(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to, bool distributeReward = false, float modifierBosses = 1)
    {
        ExecuteWeaponEventFire();
    }

    protected virtual void OnFireStart()
    {
        ExecuteWeaponEventFireStart();
    }

    protected virtual void OnFireEnd()
    {
        ExecuteWeaponEventFireEnd();
    }

    void ExecuteWeaponEventFire()
    {
        ExecuteWeaponEvent("Fire");
    }

    void ExecuteWeaponEventFireStart()
    {
        ExecuteWeaponEvent("Fire_FireStart");
    }

    void ExecuteWeaponEventFireEnd()
    {
        ExecuteWeaponEvent("Fire_FireEnd");
    }


    public bool CanFire()
    {
        ZS_WeaponMagazine lMagazine = Magazine;
        // A weapon without a magazine can always fire.
        return (lMagazine == null || lMagazine.CurrentAmmo > 0) ? true : false;
    }

    public bool CanReload()
    {
        ZS_WeaponMagazine lMagazine = Magazine;
        // Without a magazine this is always true; otherwise only an empty magazine qualifies, and
        // only when stored ammo remains or StoredAmmoMax is 0.
        return (lMagazine == null || (lMagazine.CurrentAmmo == 0 && (lMagazine.StoredAmmo > 0 || lMagazine.StoredAmmoMax == 0))) ? true : false;
    }

    /// <summary>
    /// Reloads at once, with no timer, unlike the automatic reload in FireProper.
    /// </summary>
    public void Reload()
    {
        var lMagazine = Magazine;
        if (lMagazine == null)
            return;
        lMagazine.Reload();
        lMagazine.OnMagazineLoaded();
        lMagazine.OnMagazineReloadFinished();
    }
}
