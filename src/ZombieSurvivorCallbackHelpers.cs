/*
 * Each helper below turns a game event into a pooled dispatch. Its static Call takes an instance
 * from ObjectPoolingSystem, stores the event arguments on it with Update, hands it to CallCallback
 * from GlobalCallbackSystem, and then releases it. The stored fields are the only state shared
 * between that static entry point and the instance override Call(callback), which reads them to
 * invoke the interface method on a listener. Update therefore has to run before CallCallback.
 * Helpers with no arguments keep an empty Update so the sequence is the same in every class.
 */
using static GlobalCallbackSystem;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Carries a zombie death to ZS_IOnZombieDied listeners. The zombie and its DeathCircumstance are
/// read from the pooled instance while one dispatch runs.
/// </summary>
public class ZS_IOnZombieDiedHelper : CallbackSystemHelperBase<ZS_IOnZombieDied>
{
    /// <summary>
    /// Set only by Update and read only by the override below, so it holds the zombie of the
    /// dispatch in progress.
    /// </summary>
    private ZS_ZombieController zombie;
    private DeathCircumstance death;

    /// <summary>
    /// Raises the event. The arguments must be stored before CallCallback because the override
    /// reads fields, not parameters. Release comes last so the instance is not given back to the
    /// pool while it is still being dispatched.
    /// </summary>
    public static void Call(ZS_ZombieController zombie, DeathCircumstance death)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnZombieDiedHelper>();
        helper.Update(zombie, death);

        CallCallback(helper);

        helper.Release();
    }

    /// <summary>
    /// Overwrites both fields on each use, so values left on this pooled instance by an earlier
    /// dispatch are replaced before the next one starts.
    /// </summary>
    public void Update(ZS_ZombieController zombie, DeathCircumstance death)
    {
        this.zombie = zombie;
        this.death = death;
    }

    /// <summary>
    /// Receives a listener of the ZS_IOnZombieDied type and forwards the stored pair unchanged.
    /// Nothing is filtered, so each listener it is given sees the same zombie and circumstance.
    /// </summary>
    public override void Call(ZS_IOnZombieDied callback)
    {
        callback.OnZombieDied(zombie, death);
    }
}


/// <summary>
/// Uses the same pooled pattern for a player death, passing the player together with an EDamageType
/// value.
/// </summary>
public class ZS_IOnPlayerDiedHelper : CallbackSystemHelperBase<ZS_IOnPlayerDied>
{
    private ZS_PlayerControl player;
    private EDamageType damageType;

    /// <summary>
    /// Acquire, fill, dispatch, release, all on one instance and in this order.
    /// </summary>
    public static void Call(ZS_PlayerControl player, EDamageType damageType)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerDiedHelper>();
        helper.Update(player, damageType);

        CallCallback(helper);

        helper.Release();
    }

    public void Update(ZS_PlayerControl player, EDamageType damageType)
    {
        this.player = player;
        this.damageType = damageType;
    }

    public override void Call(ZS_IOnPlayerDied callback)
    {
        // Passes player and damage type to OnPlayerDied in the same order Update stored them.
        callback.OnPlayerDied(player, damageType);
    }
}

/// <summary>
/// Reports a health change as a from/to pair rather than as a single difference.
/// </summary>
public class ZS_IOnPlayerChangeHealthHelper : CallbackSystemHelperBase<ZS_IOnPlayerChangeHealth>
{
    private ZS_PlayerControl playerControl;
    private float healthFrom;
    private float healthTo;
    /// <summary>
    /// Both values are passed exactly as given, with no check that they differ or fall in a range.
    /// If a caller passes 100 and 75, listeners receive 100 then 75, and a listener that wants the
    /// change works it out itself: 75 minus 100 gives -25.
    /// </summary>
    public static void Call(ZS_PlayerControl playerControl, float healthFrom, float healthTo)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerChangeHealthHelper>();
        helper.Update(playerControl, healthFrom, healthTo);

        CallCallback(helper);

        helper.Release();
    }

    /// <summary>
    /// Writes all three fields. Keeping healthFrom and healthTo in this order is what lets a
    /// listener tell a gain from a loss.
    /// </summary>
    public void Update(ZS_PlayerControl playerControl, float healthFrom, float healthTo)
    {
        this.playerControl = playerControl;
        this.healthFrom = healthFrom;
        this.healthTo = healthTo;
    }

    public override void Call(ZS_IOnPlayerChangeHealth callback)
    {
        callback.OnPlayerChangeHealth(playerControl, healthFrom, healthTo);
    }
}

/// <summary>
/// Raises a sync request whose only payload is one PlayerIdentity.
/// </summary>
public class ZS_IOnRequestSyncHelper : CallbackSystemHelperBase<ZS_IOnRequestSync>
{
    private PlayerIdentity player;
    /// <summary>
    /// No null check is made here, so whatever identity is given reaches the listeners as is.
    /// </summary>
    public static void Call(PlayerIdentity player)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnRequestSyncHelper>();
        helper.Update(player);

        CallCallback(helper);

        helper.Release();
    }

    public void Update(PlayerIdentity player)
    {
        this.player = player;
    }

    /// <summary>
    /// Forwards the stored identity to OnRequestSync.
    /// </summary>
    public override void Call(ZS_IOnRequestSync callback)
    {
        callback.OnRequestSync(player);
    }
}
/// <summary>
/// Signals that the game has finished. There are no arguments, so the pooled instance carries no
/// fields.
/// </summary>
public class ZS_IOnGameFinishedHelper : CallbackSystemHelperBase<ZS_IOnGameFinished>
{
    public static void Call()
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnGameFinishedHelper>();
        // Update does nothing here but is still called, so the sequence matches the helpers that
        // do carry data.
        helper.Update();

        CallCallback(helper);

        helper.Release();
    }
    public void Update()
    {
    }
    /// <summary>
    /// The listener receives no data through this call. Any game state it needs has to come from
    /// somewhere other than this helper.
    /// </summary>
    public override void Call(ZS_IOnGameFinished callback)
    {
        callback.OnGameFinished();
    }
}
/// <summary>
/// Carries one player's readiness flag. Only the flag is passed; no earlier value travels with it.
/// </summary>
public class ZS_IOnPlayerReadinessChangedHelper : CallbackSystemHelperBase<ZS_IOnPlayerReadinessChanged>
{
    private PlayerIdentity playerIdentity;
    private bool isReady;
    public static void Call(PlayerIdentity playerIdentity, bool isReady)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerReadinessChangedHelper>();
        helper.Update(playerIdentity, isReady);

        CallCallback(helper);

        helper.Release();
    }
    /// <summary>
    /// Stores identity and flag together so the override can hand them over in one call.
    /// </summary>
    public void Update(PlayerIdentity playerIdentity, bool isReady)
    {
        this.playerIdentity = playerIdentity;
        this.isReady = isReady;
    }
    public override void Call(ZS_IOnPlayerReadinessChanged callback)
    {
        // Forwards identity and flag to OnPlayerReadinessChanged in that order.
        callback.OnPlayerReadinessChanged(playerIdentity, isReady);
    }
}

/// <summary>
/// Reports game over together with a ZS_Vector3 position supplied by the caller.
/// </summary>
public class ZS_IOnGameOverHelper : CallbackSystemHelperBase<ZS_IOnGameOver>
{
    private ZS_Vector3 position;
    public static void Call(ZS_Vector3 position)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnGameOverHelper>();
        helper.Update(position);

        CallCallback(helper);

        helper.Release();
    }
    /// <summary>
    /// Keeps the position on the instance until the override reads it during CallCallback.
    /// </summary>
    public void Update(ZS_Vector3 position)
    {
        this.position = position;
    }
    public override void Call(ZS_IOnGameOver callback)
    {
        callback.OnGameOver(position);
    }
}

/// <summary>
/// Announces a spawned zombie. The interface method it calls is ZombieSpawned, with no On prefix,
/// so listeners implement that exact name.
/// </summary>
public class ZS_IZombieSpawnedHelper : CallbackSystemHelperBase<ZS_IZombieSpawned>
{
    private ZS_ZombieController zombie;
    public static void Call(ZS_ZombieController zombie)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IZombieSpawnedHelper>();
        helper.Update(zombie);

        CallCallback(helper);

        helper.Release();
    }
    /// <summary>
    /// Stores the single zombie reference that the override passes on.
    /// </summary>
    public void Update(ZS_ZombieController zombie)
    {
        this.zombie = zombie;
    }
    public override void Call(ZS_IZombieSpawned callback)
    {
        callback.ZombieSpawned(zombie);
    }
}

/// <summary>
/// Covers the start of a reload. The reloaded and ended stages use their own helper classes, each
/// with its own pooled type and weapon field.
/// </summary>
public class ZS_IOnGunReloadStartedHelper : CallbackSystemHelperBase<ZS_IOnGunReloadStarted>
{
    private ZS_WeaponBase weapon;
    /// <summary>
    /// Nothing here enforces an order between the reload-started, reloaded and reload-ended events;
    /// each one is raised only when its own Call is invoked.
    /// </summary>
    public static void Call(ZS_WeaponBase weapon)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnGunReloadStartedHelper>();
        helper.Update(weapon);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(ZS_WeaponBase weapon)
    {
        this.weapon = weapon;
    }
    public override void Call(ZS_IOnGunReloadStarted callback)
    {
        // Forwards the weapon to OnGunReloadStarted.
        callback.OnGunReloadStarted(weapon);
    }
}

/// <summary>
/// Reports a change in a connected player's status, pairing a ZS_GameManagerClient.ConnectedPlayer
/// with an EPlayerStatus.
/// </summary>
public class ZS_IOnPlayerConnectionChangedHelper : CallbackSystemHelperBase<ZS_IOnPlayerConnectionChanged>
{
    private ZS_GameManagerClient.ConnectedPlayer player;
    private EPlayerStatus status;
    public static void Call(ZS_GameManagerClient.ConnectedPlayer player, EPlayerStatus status)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerConnectionChangedHelper>();
        helper.Update(player, status);

        CallCallback(helper);

        helper.Release();
    }
    /// <summary>
    /// Both fields are replaced on every call, so a status from a previous dispatch cannot be
    /// paired with a new player.
    /// </summary>
    public void Update(ZS_GameManagerClient.ConnectedPlayer player, EPlayerStatus status)
    {
        this.player = player;
        this.status = status;
    }
    public override void Call(ZS_IOnPlayerConnectionChanged callback)
    {
        // Passes player and status to OnPlayerConnectionChanged.
        callback.OnPlayerConnectionChanged(player, status);
    }
}

/// <summary>
/// Enables or disables a group of HUD elements in one event by passing an array and a flag.
/// </summary>
public class ZS_IOnHudElementEnabledHelper : CallbackSystemHelperBase<ZS_IOnHudElementEnabled>
{
    /// <summary>
    /// Holds the caller's array reference, not a copy. Listeners see that same array, including any
    /// change the caller makes to it.
    /// </summary>
    private ZS_HudElement[] elementList;
    private bool enabled;
    public static void Call(ZS_HudElement[] elementList, bool enabled)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnHudElementEnabledHelper>();
        helper.Update(elementList, enabled);

        CallCallback(helper);

        helper.Release();
    }
    /// <summary>
    /// Assigning the array stores only the reference, so no per-event allocation happens here.
    /// </summary>
    public void Update(ZS_HudElement[] elementList, bool enabled)
    {
        this.elementList = elementList;
        this.enabled = enabled;
    }
    public override void Call(ZS_IOnHudElementEnabled callback)
    {
        // Hands the whole array and the flag to each listener in a single call.
        callback.OnHudElementEnabled(elementList, enabled);
    }
}

/// <summary>
/// Signals the start of the game intro. It has no payload, like the game-finished helper.
/// </summary>
public class ZS_IOnGameIntroStartedHelper : CallbackSystemHelperBase<ZS_IOnGameIntroStarted>
{
    public static void Call()
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnGameIntroStartedHelper>();
        helper.Update();

        CallCallback(helper);

        helper.Release();
    }
    /// <summary>
    /// Empty, because there is no state to store.
    /// </summary>
    public void Update()
    {
    }
    public override void Call(ZS_IOnGameIntroStarted callback)
    {
        callback.OnGameIntroStarted();
    }
}
/// <summary>
/// Asks listeners to spawn dead players. It passes no data, so each listener decides what that
/// covers.
/// </summary>
public class ZS_ISpawnDeadPlayersHelper : CallbackSystemHelperBase<ZS_ISpawnDeadPlayers>
{
    public static void Call()
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_ISpawnDeadPlayersHelper>();
        helper.Update();

        CallCallback(helper);

        helper.Release();
    }
    /// <summary>
    /// Kept empty so Call has the same three steps as the other helpers.
    /// </summary>
    public void Update()
    {
    }
    public override void Call(ZS_ISpawnDeadPlayers callback)
    {
        callback.SpawnDeadPlayers();
    }
}
/// <summary>
/// Covers the middle reload stage, the point at which the weapon counts as reloaded.
/// </summary>
public class ZS_IOnGunReloadedHelper : CallbackSystemHelperBase<ZS_IOnGunReloaded>
{
    private ZS_WeaponBase weapon;
    public static void Call(ZS_WeaponBase weapon)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnGunReloadedHelper>();
        helper.Update(weapon);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(ZS_WeaponBase weapon)
    {
        this.weapon = weapon;
    }
    /// <summary>
    /// Forwards the weapon to OnGunReloaded.
    /// </summary>
    public override void Call(ZS_IOnGunReloaded callback)
    {
        callback.OnGunReloaded(weapon);
    }
}

/// <summary>
/// Covers the end of a reload, held apart from the reload-started and reloaded helpers.
/// </summary>
public class ZS_IOnGunReloadEndedHelper : CallbackSystemHelperBase<ZS_IOnGunReloadEnded>
{
    private ZS_WeaponBase weapon;
    public static void Call(ZS_WeaponBase weapon)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnGunReloadEndedHelper>();
        helper.Update(weapon);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(ZS_WeaponBase weapon)
    {
        this.weapon = weapon;
    }
    /// <summary>
    /// Forwards the weapon to OnGunReloadEnded.
    /// </summary>
    public override void Call(ZS_IOnGunReloadEnded callback)
    {
        callback.OnGunReloadEnded(weapon);
    }
}

/// <summary>
/// Reports a refilled magazine along with whether the weapon is equipped, so listeners can tell an
/// equipped weapon from one that is not.
/// </summary>
public class ZS_IOnMagazineReplenishedHelper : CallbackSystemHelperBase<ZS_IOnMagazineReplenished>
{
    private ZS_WeaponBase weapon;
    private bool equipped;
    public static void Call(ZS_WeaponBase weapon, bool equipped)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnMagazineReplenishedHelper>();
        helper.Update(weapon, equipped);

        CallCallback(helper);

        helper.Release();
    }
    /// <summary>
    /// Stores weapon and flag together. The flag is passed through and never checked here.
    /// </summary>
    public void Update(ZS_WeaponBase weapon, bool equipped)
    {
        this.weapon = weapon;
        this.equipped = equipped;
    }
    public override void Call(ZS_IOnMagazineReplenished callback)
    {
        callback.OnMagazineReplenished(weapon, equipped);
    }
}

/// <summary>
/// Each options helper has the same shape: a before value and an after value of one settings type,
/// passed in that order.
/// </summary>
public class ZS_IOnOptionsChangedHelper : CallbackSystemHelperBase<ZS_IOnOptionsChanged>
{
    private OptionsContainer before;
    private OptionsContainer after;
    /// <summary>
    /// Before and after are not compared, so the event is raised even if the two are equal.
    /// </summary>
    public static void Call(OptionsContainer before, OptionsContainer after)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnOptionsChangedHelper>();
        helper.Update(before, after);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(OptionsContainer before, OptionsContainer after)
    {
        this.before = before;
        this.after = after;
    }
    public override void Call(ZS_IOnOptionsChanged callback)
    {
        // Forwards before then after, matching the order Update stored them.
        callback.OnOptionsChanged(before, after);
    }
}
/// <summary>
/// Covers window settings, using the same before/after shape as the options helper above.
/// </summary>
public class ZS_IOnWindowsOptionsChangedHelper : CallbackSystemHelperBase<ZS_IOnWindowsOptionsChanged>
{
    private WindowSettings before;
    private WindowSettings after;
    public static void Call(WindowSettings before, WindowSettings after)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnWindowsOptionsChangedHelper>();
        helper.Update(before, after);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(WindowSettings before, WindowSettings after)
    {
        this.before = before;
        this.after = after;
    }
    public override void Call(ZS_IOnWindowsOptionsChanged callback)
    {
        // Passes the two WindowSettings values to OnWindowsOptionsChanged.
        callback.OnWindowsOptionsChanged(before, after);
    }
}
/// <summary>
/// Covers graphics settings, with the same before/after order.
/// </summary>
public class ZS_IOnGraphicsOptionsChangedHelper : CallbackSystemHelperBase<ZS_IOnGraphicsOptionsChanged>
{
    private GraphicsSettings before;
    private GraphicsSettings after;
    public static void Call(GraphicsSettings before, GraphicsSettings after)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnGraphicsOptionsChangedHelper>();
        helper.Update(before, after);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(GraphicsSettings before, GraphicsSettings after)
    {
        this.before = before;
        this.after = after;
    }
    public override void Call(ZS_IOnGraphicsOptionsChanged callback)
    {
        // Passes the two GraphicsSettings values to OnGraphicsOptionsChanged.
        callback.OnGraphicsOptionsChanged(before, after);
    }
}
/// <summary>
/// Covers sound settings, with before and after of type SoundSettings.
/// </summary>
public class ZS_IOnSoundOptionsChangedHelper : CallbackSystemHelperBase<ZS_IOnSoundOptionsChanged>
{
    private SoundSettings before;
    private SoundSettings after;
    public static void Call(SoundSettings before, SoundSettings after)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnSoundOptionsChangedHelper>();
        helper.Update(before, after);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(SoundSettings before, SoundSettings after)
    {
        this.before = before;
        this.after = after;
    }
    public override void Call(ZS_IOnSoundOptionsChanged callback)
    {
        callback.OnSoundOptionsChanged(before, after);
    }
}
/// <summary>
/// Covers game settings. Before and after are stored exactly as the caller gives them.
/// </summary>
public class ZS_IOnGameOptionsChangedHelper : CallbackSystemHelperBase<ZS_IOnGameOptionsChanged>
{
    private GameSettings before;
    private GameSettings after;
    public static void Call(GameSettings before, GameSettings after)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnGameOptionsChangedHelper>();
        helper.Update(before, after);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(GameSettings before, GameSettings after)
    {
        this.before = before;
        this.after = after;
    }
    public override void Call(ZS_IOnGameOptionsChanged callback)
    {
        callback.OnGameOptionsChanged(before, after);
    }
}

/// <summary>
/// Covers control settings, using the ControlsSettings type for both values.
/// </summary>
public class ZS_IOnControlOptionsChangedHelper : CallbackSystemHelperBase<ZS_IOnControlOptionsChanged>
{
    private ControlsSettings before;
    private ControlsSettings after;
    public static void Call(ControlsSettings before, ControlsSettings after)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnControlOptionsChangedHelper>();
        helper.Update(before, after);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(ControlsSettings before, ControlsSettings after)
    {
        this.before = before;
        this.after = after;
    }
    public override void Call(ZS_IOnControlOptionsChanged callback)
    {
        // Passes the two ControlsSettings values to OnControlOptionsChanged.
        callback.OnControlOptionsChanged(before, after);
    }
}


/// <summary>
/// Reports a weapon taken out of a slot. It carries the owning ZS_ItemSelector, the WeaponSlot and
/// the weapon.
/// </summary>
public class ZS_IOnWeaponUnequippedHelper : CallbackSystemHelperBase<ZS_IOnWeaponUnequipped>
{
    private ZS_ItemSelector owner;
    private ZS_ItemSelector.WeaponSlot itemIndex;
    private ZS_WeaponBase weapon;
    public static void Call(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndex, ZS_WeaponBase weapon)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnWeaponUnequippedHelper>();
        helper.Update(owner, itemIndex, weapon);

        CallCallback(helper);

        helper.Release();
    }
    /// <summary>
    /// All three fields are overwritten together, so the slot and the weapon always come from the
    /// same call.
    /// </summary>
    public void Update(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndex, ZS_WeaponBase weapon)
    {
        this.owner = owner;
        this.itemIndex = itemIndex;
        this.weapon = weapon;
    }
    public override void Call(ZS_IOnWeaponUnequipped callback)
    {
        callback.OnWeaponUnequipped(owner, itemIndex, weapon);
    }
}
/// <summary>
/// Mirrors the unequip helper for a weapon placed into a slot, with the same three arguments.
/// </summary>
public class ZS_IOnWeaponEquippedHelper : CallbackSystemHelperBase<ZS_IOnWeaponEquipped>
{
    private ZS_ItemSelector owner;
    private ZS_ItemSelector.WeaponSlot itemIndex;
    private ZS_WeaponBase weapon;
    public static void Call(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndex, ZS_WeaponBase weapon)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnWeaponEquippedHelper>();
        helper.Update(owner, itemIndex, weapon);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndex, ZS_WeaponBase weapon)
    {
        this.owner = owner;
        this.itemIndex = itemIndex;
        this.weapon = weapon;
    }
    public override void Call(ZS_IOnWeaponEquipped callback)
    {
        // Forwards owner, slot and weapon to OnWeaponEquipped.
        callback.OnWeaponEquipped(owner, itemIndex, weapon);
    }
}
/// <summary>
/// Reports a completed change of held item as a from and a to pair, each made of a WeaponSlot and a
/// ZS_Holdableitem, plus the owner.
/// </summary>
public class ZS_IOnItemEquippedChangedHelper : CallbackSystemHelperBase<ZS_IOnItemEquippedChanged>
{
    private ZS_ItemSelector owner;
    private ZS_ItemSelector.WeaponSlot itemIndexFrom;
    private ZS_Holdableitem itemFrom;
    private ZS_ItemSelector.WeaponSlot itemIndexTo;
    private ZS_Holdableitem itemTo;
    public static void Call(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndexFrom, ZS_Holdableitem itemFrom, ZS_ItemSelector.WeaponSlot itemIndexTo, ZS_Holdableitem itemTo)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnItemEquippedChangedHelper>();
        // The five arguments keep their order from Call through Update to the override. Swapping
        // any two would hand listeners the wrong side of the change.
        helper.Update(owner, itemIndexFrom, itemFrom, itemIndexTo, itemTo);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndexFrom, ZS_Holdableitem itemFrom, ZS_ItemSelector.WeaponSlot itemIndexTo, ZS_Holdableitem itemTo)
    {
        this.owner = owner;
        this.itemIndexFrom = itemIndexFrom;
        this.itemFrom = itemFrom;
        this.itemIndexTo = itemIndexTo;
        this.itemTo = itemTo;
    }
    public override void Call(ZS_IOnItemEquippedChanged callback)
    {
        callback.OnItemEquippedChanged(owner, itemIndexFrom, itemFrom, itemIndexTo, itemTo);
    }
}
/// <summary>
/// Carries the same five arguments as the completed-change helper, but for an attempted change.
/// </summary>
public class ZS_IOnItemEquipTryChangingHelper : CallbackSystemHelperBase<ZS_IOnItemEquipTryChanging>
{
    private ZS_ItemSelector owner;
    private ZS_ItemSelector.WeaponSlot itemIndexFrom;
    private ZS_Holdableitem itemFrom;
    private ZS_ItemSelector.WeaponSlot itemIndexTo;
    private ZS_Holdableitem itemTo;
    public static void Call(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndexFrom, ZS_Holdableitem itemFrom, ZS_ItemSelector.WeaponSlot itemIndexTo, ZS_Holdableitem itemTo)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnItemEquipTryChangingHelper>();
        helper.Update(owner, itemIndexFrom, itemFrom, itemIndexTo, itemTo);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndexFrom, ZS_Holdableitem itemFrom, ZS_ItemSelector.WeaponSlot itemIndexTo, ZS_Holdableitem itemTo)
    {
        this.owner = owner;
        this.itemIndexFrom = itemIndexFrom;
        this.itemFrom = itemFrom;
        this.itemIndexTo = itemIndexTo;
        this.itemTo = itemTo;
    }
    /// <summary>
    /// Returns void, so no answer from a listener flows back through this helper to whoever raised
    /// the attempt.
    /// </summary>
    public override void Call(ZS_IOnItemEquipTryChanging callback)
    {
        callback.OnItemEquipTryChanging(owner, itemIndexFrom, itemFrom, itemIndexTo, itemTo);
    }
}
/// <summary>
/// Reports a weapon changing in a slot. It passes the owner, the slot and the new weapon, but not
/// the previous one.
/// </summary>
public class ZS_IOnWeaponChangedHelper : CallbackSystemHelperBase<ZS_IOnWeaponChanged>
{
    private ZS_ItemSelector owner;
    private ZS_ItemSelector.WeaponSlot itemSlot;
    private ZS_WeaponBase newWeapon;

    public static void Call(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemSlot, ZS_WeaponBase newWeapon)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnWeaponChangedHelper>();
        helper.Update(owner, itemSlot, newWeapon);

        CallCallback(helper);

        helper.Release();
    }
    /// <summary>
    /// Stores the three arguments read by OnWeaponChanged.
    /// </summary>
    public void Update(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemSlot, ZS_WeaponBase newWeapon)
    {
        this.owner = owner;
        this.itemSlot = itemSlot;
        this.newWeapon = newWeapon;
    }
    public override void Call(ZS_IOnWeaponChanged callback)
    {
        callback.OnWeaponChanged(owner, itemSlot, newWeapon);
    }
}
/// <summary>
/// Reports a new usable item for an owner. It carries only the new item, not the one it replaced.
/// </summary>
public class ZS_IOnUsableItemChangedHelper : CallbackSystemHelperBase<ZS_IOnUsableItemChanged>
{
    private ZS_ItemSelector owner;
    private ZS_UsableItem newItem;

    public static void Call(ZS_ItemSelector owner, ZS_UsableItem newItem)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnUsableItemChangedHelper>();
        helper.Update(owner, newItem);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(ZS_ItemSelector owner, ZS_UsableItem newItem)
    {
        this.owner = owner;
        this.newItem = newItem;
    }
    public override void Call(ZS_IOnUsableItemChanged callback)
    {
        // Forwards owner and new item to OnUsableItemChanged.
        callback.OnUsableItemChanged(owner, newItem);
    }
}
/// <summary>
/// Shows or hides the shop for one player, with the bool choosing which.
/// </summary>
public class ZS_IOnShowShopHelper : CallbackSystemHelperBase<ZS_IOnShowShop>
{
    private ZS_PlayerControl player;
    private bool show;
    public static void Call(ZS_PlayerControl player, bool show)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnShowShopHelper>();
        helper.Update(player, show);

        CallCallback(helper);

        helper.Release();
    }
    /// <summary>
    /// Stores player and flag. Showing and hiding share this one event and differ only in the flag.
    /// </summary>
    public void Update(ZS_PlayerControl player, bool show)
    {
        this.player = player;
        this.show = show;
    }
    public override void Call(ZS_IOnShowShop callback)
    {
        callback.OnShowShop(player, show);
    }
}
/// <summary>
/// Broadcasts whether the shop may be shown at all. It carries no player, so the flag is the whole
/// payload.
/// </summary>
public class ZS_IOnCanShowShopHelper : CallbackSystemHelperBase<ZS_IOnCanShowShop>
{
    private bool canShow;
    public static void Call(bool canShow)
    {
        var helper = ObjectPoolingSystem.GetInstance<ZS_IOnCanShowShopHelper>();
        helper.Update(canShow);

        CallCallback(helper);

        helper.Release();
    }
    public void Update(bool canShow)
    {
        this.canShow = canShow;
    }
    public override void Call(ZS_IOnCanShowShop callback)
    {
        // Passes the flag to OnCanShowShop.
        callback.OnCanShowShop(canShow);
    }
}
