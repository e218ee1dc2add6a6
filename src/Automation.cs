/*
 * Defines one helper class per callback interface, each of which turns a typed event into a
 * dispatch through GlobalCallbackSystem. Every helper uses the same sequence: its static Call gets
 * an instance from ObjectPoolingSystem.GetInstance, copies the event arguments into private fields
 * through Update, passes the instance to GlobalCallbackSystem.CallCallback, and then calls Release
 * on it. The Call(callback) override takes a listener of the interface type and invokes the
 * matching interface method with the stored fields, in the order they were given. No helper
 * checks, transforms or combines its arguments, so null, zero or out-of-range values reach
 * listeners unchanged. The using directive supplies Color for the network message helper.
 */
using UnityEngine;

/// <summary>
/// The player, slot and weapon fields are the helper's whole state, and they hold whatever the last
/// Update call stored.
/// </summary>
public class ZS_IOnBuyWeaponHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuyWeapon>
{
    private ZS_PlayerControl player;
    private ZS_ItemSelector.WeaponSlot itemSlot;
    private ZS_WeaponBase weaponBought;

    /// <summary>
    /// Entry point for callers. The steps must run in this order: the fields are filled before
    /// CallCallback can read them, and Release comes only after CallCallback has returned.
    /// </summary>
    public static void Call(ZS_PlayerControl player, ZS_ItemSelector.WeaponSlot itemSlot, ZS_WeaponBase weaponBought)
    {
        // Update writes every field, so any values the instance held before are overwritten before
        // dispatch.
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBuyWeaponHelper>();
        instance.Update(player, itemSlot, weaponBought);
        GlobalCallbackSystem.CallCallback(instance);
        // Release comes last so the instance is not handed back while CallCallback is still using
        // it.
        instance.Release();
    }

    /// <summary>
    /// Sets all three fields at once. A field added to this helper must also be assigned here, or
    /// dispatch would pass whatever value the instance already held.
    /// </summary>
    public void Update(ZS_PlayerControl player, ZS_ItemSelector.WeaponSlot itemSlot, ZS_WeaponBase weaponBought)
    {
        this.player = player;
        this.itemSlot = itemSlot;
        this.weaponBought = weaponBought;
    }

    /// <summary>
    /// Passes itemSlot through as received, so a listener sees exactly the WeaponSlot value the
    /// caller gave.
    /// </summary>
    public override void Call(ZS_IOnBuyWeapon callback)
    {
        callback.OnBuyWeapon(player, itemSlot, weaponBought);
    }
}
/// <summary>
/// Stores the spawned player together with the isLocal flag that the caller computed; the helper
/// does not derive isLocal itself.
/// </summary>
public class ZS_IOnPlayerSpawnedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerSpawned>
{
    private ZS_PlayerControl player;
    private bool isLocal;

    /// <summary>
    /// For example, Call(p, false) stores p and false, and every listener dispatched by
    /// CallCallback receives (p, false).
    /// </summary>
    public static void Call(ZS_PlayerControl player, bool isLocal)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerSpawnedHelper>();
        instance.Update(player, isLocal);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_PlayerControl player, bool isLocal)
    {
        this.player = player;
        this.isLocal = isLocal;
    }

    /// <summary>
    /// The boolean is forwarded as is, so listeners must branch on isLocal themselves to tell the
    /// two cases apart.
    /// </summary>
    public override void Call(ZS_IOnPlayerSpawned callback)
    {
        callback.OnPlayerSpawned(player, isLocal);
    }
}
/// <summary>
/// A single event type carries both directions of the change: entered is true or false and is
/// passed through unchanged.
/// </summary>
public class ZS_IOnBuildModeEnteredHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildModeEntered>
{
    private ZS_PlayerControl player;
    private bool entered;

    /// <summary>
    /// Both a true and a false call follow the same dispatch path. Only the stored flag differs, so
    /// one listener method handles entering and leaving.
    /// </summary>
    public static void Call(ZS_PlayerControl player, bool entered)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBuildModeEnteredHelper>();
        instance.Update(player, entered);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_PlayerControl player, bool entered)
    {
        this.player = player;
        this.entered = entered;
    }

    public override void Call(ZS_IOnBuildModeEntered callback)
    {
        callback.OnBuildModeEntered(player, entered);
    }
}
/// <summary>
/// Holds the player and the newly added ability, with no quantity. Quantity changes go through the
/// separate helper below.
/// </summary>
public class ZS_IOnNewSupportAbilityAddedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnNewSupportAbilityAdded>
{
    private ZS_PlayerControl player;
    private ZS_SupportAbility supportAbility;

    public static void Call(ZS_PlayerControl player, ZS_SupportAbility supportAbility)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnNewSupportAbilityAddedHelper>();
        instance.Update(player, supportAbility);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_PlayerControl player, ZS_SupportAbility supportAbility)
    {
        this.player = player;
        this.supportAbility = supportAbility;
    }

    /// <summary>
    /// Forwards the exact ZS_SupportAbility reference given to Call, so a listener can compare it
    /// by reference with abilities it already tracks.
    /// </summary>
    public override void Call(ZS_IOnNewSupportAbilityAdded callback)
    {
        callback.OnNewSupportAbilityAdded(player, supportAbility);
    }
}
/// <summary>
/// Carries both the old and the new count rather than a difference, so each listener computes any
/// change itself.
/// </summary>
public class ZS_IOnSupportAbilityQuantityChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnSupportAbilityQuantityChanged>
{
    private ZS_PlayerControl player;
    private ZS_SupportAbility supportAbility;
    private int oldValue;
    private int newValue;

    /// <summary>
    /// For example, Call(p, a, 3, 2) stores oldValue 3 and newValue 2, and listeners receive (p, a,
    /// 3, 2). No delta of -1 is computed, and equal values are not filtered out.
    /// </summary>
    public static void Call(ZS_PlayerControl player, ZS_SupportAbility supportAbility, int oldValue, int newValue)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnSupportAbilityQuantityChangedHelper>();
        instance.Update(player, supportAbility, oldValue, newValue);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    /// <summary>
    /// Assigns the four fields in parameter order. Swapping oldValue and newValue here would
    /// reverse every reported change without any error.
    /// </summary>
    public void Update(ZS_PlayerControl player, ZS_SupportAbility supportAbility, int oldValue, int newValue)
    {
        this.player = player;
        this.supportAbility = supportAbility;
        this.oldValue = oldValue;
        this.newValue = newValue;
    }

    public override void Call(ZS_IOnSupportAbilityQuantityChanged callback)
    {
        callback.OnSupportAbilityQuantityChanged(player, supportAbility, oldValue, newValue);
    }
}
/// <summary>
/// Unlike most helpers in this file, it stores no player. The single ZS_SupportAbilityPlaneRun
/// reference is the only data sent to listeners.
/// </summary>
public class ZS_IOnPlayerActivateSupportAbilityPlaneRunHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerActivateSupportAbilityPlaneRun>
{
    private ZS_SupportAbilityPlaneRun supportAbility;

    public static void Call(ZS_SupportAbilityPlaneRun supportAbility)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerActivateSupportAbilityPlaneRunHelper>();
        instance.Update(supportAbility);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_SupportAbilityPlaneRun supportAbility)
    {
        this.supportAbility = supportAbility;
    }

    /// <summary>
    /// Listeners receive the ability object itself, so any player or position data must be read
    /// from it.
    /// </summary>
    public override void Call(ZS_IOnPlayerActivateSupportAbilityPlaneRun callback)
    {
        callback.OnPlayerActivateSupportAbilityPlaneRun(supportAbility);
    }
}
/// <summary>
/// Stores a flag and a string label. The string is passed through without comparison, so any value,
/// including null, reaches listeners.
/// </summary>
public class ZS_IOnPlayerGetDisabledHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerGetDisabled>
{
    private bool disabled;
    private string disableType;

    /// <summary>
    /// For example, Call(true, s) delivers (true, s), and Call(false, s) delivers (false, s)
    /// through the same path.
    /// </summary>
    public static void Call(bool disabled, string disableType)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerGetDisabledHelper>();
        instance.Update(disabled, disableType);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(bool disabled, string disableType)
    {
        this.disabled = disabled;
        this.disableType = disableType;
    }

    public override void Call(ZS_IOnPlayerGetDisabled callback)
    {
        callback.OnPlayerGetDisabled(disabled, disableType);
    }
}
/// <summary>
/// Combines the player, the turret and the direction of the state change in one event. Entered true
/// and false share this single helper.
/// </summary>
public class ZS_IOnPlayerStateChangeTurretHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerStateChangeTurret>
{
    private ZS_PlayerControl playerControl;
    private ZS_BuildingUsableTurret turret;
    private bool entered;

    public static void Call(ZS_PlayerControl playerControl, ZS_BuildingUsableTurret turret, bool entered)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerStateChangeTurretHelper>();
        instance.Update(playerControl, turret, entered);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    /// <summary>
    /// All three fields are replaced on each call, so a stale turret from an earlier event cannot
    /// leak into a later dispatch.
    /// </summary>
    public void Update(ZS_PlayerControl playerControl, ZS_BuildingUsableTurret turret, bool entered)
    {
        this.playerControl = playerControl;
        this.turret = turret;
        this.entered = entered;
    }

    public override void Call(ZS_IOnPlayerStateChangeTurret callback)
    {
        callback.OnPlayerStateChangeTurret(playerControl, turret, entered);
    }
}
/// <summary>
/// Stores two strings and a UnityEngine Color. Color is a struct, so the stored field is a copy of
/// the value given to Call.
/// </summary>
public class ZS_IOnNetworkMessageReceivedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnNetworkMessageReceived>
{
    private string owner;
    private string message;
    private Color color;

    /// <summary>
    /// The message text and owner are forwarded exactly as received; no formatting or colour
    /// conversion happens here.
    /// </summary>
    public static void Call(string owner, string message, Color color)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnNetworkMessageReceivedHelper>();
        instance.Update(owner, message, color);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(string owner, string message, Color color)
    {
        this.owner = owner;
        this.message = message;
        this.color = color;
    }

    /// <summary>
    /// Argument order is owner, message, color, the same order Call takes, so listeners receive the
    /// values in the order callers wrote them.
    /// </summary>
    public override void Call(ZS_IOnNetworkMessageReceived callback)
    {
        callback.OnNetworkMessageReceived(owner, message, color);
    }
}
/// <summary>
/// Holds only a show flag. The same helper handles both showing and hiding.
/// </summary>
public class ZS_IShowScoreTabHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IShowScoreTab>
{
    private bool show;

    /// <summary>
    /// For example, Call(true) followed by Call(false) produces two separate dispatches, each with
    /// its own flag value.
    /// </summary>
    public static void Call(bool show)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IShowScoreTabHelper>();
        instance.Update(show);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(bool show)
    {
        this.show = show;
    }

    public override void Call(ZS_IShowScoreTab callback)
    {
        callback.ShowScoreTab(show);
    }
}
/// <summary>
/// Stores a single state string that is passed through unchanged. The exit helper below mirrors
/// this one with a different listener type.
/// </summary>
public class ZS_IOnBehaviourEnterHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBehaviourEnter>
{
    private string state;

    /// <summary>
    /// Enter and exit events use separate helper types, so a listener registered for one interface
    /// is dispatched only through that helper's CallCallback.
    /// </summary>
    public static void Call(string state)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBehaviourEnterHelper>();
        instance.Update(state);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(string state)
    {
        this.state = state;
    }

    public override void Call(ZS_IOnBehaviourEnter callback)
    {
        callback.OnBehaviourEnter(state);
    }
}
/// <summary>
/// Same shape as the enter helper, but its Call override invokes OnBehaviourExit on
/// ZS_IOnBehaviourExit listeners.
/// </summary>
public class ZS_IOnBehaviourExitHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBehaviourExit>
{
    private string state;

    public static void Call(string state)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBehaviourExitHelper>();
        instance.Update(state);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(string state)
    {
        this.state = state;
    }

    /// <summary>
    /// Receives the same string that was passed to Call, so listeners can match it against the
    /// string reported on enter.
    /// </summary>
    public override void Call(ZS_IOnBehaviourExit callback)
    {
        callback.OnBehaviourExit(state);
    }
}
/// <summary>
/// Pairs a player with a selected building. A null building is stored and forwarded like any other
/// value.
/// </summary>
public class ZS_IOnBuildingSelectedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingSelected>
{
    private ZS_PlayerControl player;
    private ZS_BuildingBase building;

    public static void Call(ZS_PlayerControl player, ZS_BuildingBase building)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBuildingSelectedHelper>();
        instance.Update(player, building);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_PlayerControl player, ZS_BuildingBase building)
    {
        this.player = player;
        this.building = building;
    }

    /// <summary>
    /// Forwards both references untouched; the helper performs no lookup of the building.
    /// </summary>
    public override void Call(ZS_IOnBuildingSelected callback)
    {
        callback.OnBuildingSelected(player, building);
    }
}
/// <summary>
/// Keyed by PlayerIdentity rather than ZS_PlayerControl, so listeners get the identity object
/// passed by the caller.
/// </summary>
public class ZS_IOnWeaponLevelChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnWeaponLevelChanged>
{
    private PlayerIdentity playerIdentity;
    private ZS_WeaponBase weapon;
    private int previousLevel;
    private int newLevel;

    /// <summary>
    /// For example, Call(id, w, 1, 2) sends previousLevel 1 and newLevel 2. A call where both
    /// levels are equal is still dispatched.
    /// </summary>
    public static void Call(PlayerIdentity playerIdentity, ZS_WeaponBase weapon, int previousLevel, int newLevel)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnWeaponLevelChangedHelper>();
        instance.Update(playerIdentity, weapon, previousLevel, newLevel);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(PlayerIdentity playerIdentity, ZS_WeaponBase weapon, int previousLevel, int newLevel)
    {
        this.playerIdentity = playerIdentity;
        this.weapon = weapon;
        this.previousLevel = previousLevel;
        this.newLevel = newLevel;
    }

    /// <summary>
    /// The four values keep their parameter order, which matches the order of the listener method's
    /// arguments.
    /// </summary>
    public override void Call(ZS_IOnWeaponLevelChanged callback)
    {
        callback.OnWeaponLevelChanged(playerIdentity, weapon, previousLevel, newLevel);
    }
}
/// <summary>
/// Stores one ZS_ZombieController reference, which is passed to listeners unchanged.
/// </summary>
public class ZS_IOnBossSpawnedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBossSpawned>
{
    private ZS_ZombieController boss;

    public static void Call(ZS_ZombieController boss)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBossSpawnedHelper>();
        instance.Update(boss);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_ZombieController boss)
    {
        this.boss = boss;
    }

    public override void Call(ZS_IOnBossSpawned callback)
    {
        callback.OnBossSpawned(boss);
    }
}
/// <summary>
/// Holds two controllers: the parent, stored first, and the new boss. Both are forwarded in that
/// order.
/// </summary>
public class ZS_IOnBossSplitSpawnedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBossSplitSpawned>
{
    private ZS_ZombieController parent;
    private ZS_ZombieController boss;

    public static void Call(ZS_ZombieController parent, ZS_ZombieController boss)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBossSplitSpawnedHelper>();
        instance.Update(parent, boss);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    /// <summary>
    /// Parent and boss have the same type, so swapping them here or at a call site compiles without
    /// complaint but misreports which controller is which.
    /// </summary>
    public void Update(ZS_ZombieController parent, ZS_ZombieController boss)
    {
        this.parent = parent;
        this.boss = boss;
    }

    public override void Call(ZS_IOnBossSplitSpawned callback)
    {
        callback.OnBossSplitSpawned(parent, boss);
    }
}
/// <summary>
/// Carries a ZS_BossHealthElement rather than a controller, so listeners receive the element object
/// the caller supplied.
/// </summary>
public class ZS_IOnBossDiedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBossDied>
{
    private ZS_BossHealthElement element;

    public static void Call(ZS_BossHealthElement element)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBossDiedHelper>();
        instance.Update(element);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_BossHealthElement element)
    {
        this.element = element;
    }

    public override void Call(ZS_IOnBossDied callback)
    {
        callback.OnBossDied(element);
    }
}
/// <summary>
/// Has no fields, so every dispatch of this event is identical.
/// </summary>
public class ZS_IForcePlayerSpectatorHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IForcePlayerSpectator>
{
    public static void Call()
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IForcePlayerSpectatorHelper>();
        instance.Update();
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    /// <summary>
    /// Has nothing to store, so calling it changes no state. Call's sequence still invokes it
    /// before CallCallback.
    /// </summary>
    public void Update()
    {
        
    }

    /// <summary>
    /// Invokes ForcePlayerSpectator with no arguments; all context must come from the listener's
    /// own state.
    /// </summary>
    public override void Call(ZS_IForcePlayerSpectator callback)
    {
        callback.ForcePlayerSpectator();
    }
}
/// <summary>
/// Stores the player to switch to. A null nextPlayer is forwarded unchanged.
/// </summary>
public class ZS_IOnSwitchSpectatorHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnSwitchSpectator>
{
    private ZS_PlayerControl nextPlayer;

    public static void Call(ZS_PlayerControl nextPlayer)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnSwitchSpectatorHelper>();
        instance.Update(nextPlayer);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_PlayerControl nextPlayer)
    {
        this.nextPlayer = nextPlayer;
    }

    public override void Call(ZS_IOnSwitchSpectator callback)
    {
        callback.OnSwitchSpectator(nextPlayer);
    }
}
/// <summary>
/// Holds one float speed value for slow-motion changes.
/// </summary>
public class ZS_IOnSlowMoChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnSlowMoChanged>
{
    private float gameSpeed;

    /// <summary>
    /// For example, Call(0.5f) stores 0.5, and each listener receives exactly 0.5. There is no
    /// clamping, so 0 or negative values also reach listeners.
    /// </summary>
    public static void Call(float gameSpeed)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnSlowMoChangedHelper>();
        instance.Update(gameSpeed);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(float gameSpeed)
    {
        this.gameSpeed = gameSpeed;
    }

    public override void Call(ZS_IOnSlowMoChanged callback)
    {
        callback.OnSlowMoChanged(gameSpeed);
    }
}
/// <summary>
/// Reports a kill count change for a PlayerIdentity with before and after values rather than an
/// increment.
/// </summary>
public class ZS_IOnZombiesKilledCountChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnZombiesKilledCountChanged>
{
    private PlayerIdentity player;
    private int before;
    private int after;

    /// <summary>
    /// For example, Call(id, 10, 11) delivers before 10 and after 11. Listeners wanting the number
    /// of new kills compute after minus before, which is 1 here.
    /// </summary>
    public static void Call(PlayerIdentity player, int before, int after)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnZombiesKilledCountChangedHelper>();
        instance.Update(player, before, after);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(PlayerIdentity player, int before, int after)
    {
        this.player = player;
        this.before = before;
        this.after = after;
    }

    public override void Call(ZS_IOnZombiesKilledCountChanged callback)
    {
        callback.OnZombiesKilledCountChanged(player, before, after);
    }
}
/// <summary>
/// Stores a single permission flag and forwards it unchanged.
/// </summary>
public class ZS_IOnCanEnterBuildModeHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnCanEnterBuildMode>
{
    private bool canEnter;

    public static void Call(bool canEnter)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnCanEnterBuildModeHelper>();
        instance.Update(canEnter);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(bool canEnter)
    {
        this.canEnter = canEnter;
    }

    public override void Call(ZS_IOnCanEnterBuildMode callback)
    {
        callback.OnCanEnterBuildMode(canEnter);
    }
}
/// <summary>
/// Forwards the ZS_LevelInformation reference given to Call. The helper neither reads nor copies
/// its contents.
/// </summary>
public class ZS_IOnServerStartGameHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnServerStartGame>
{
    private ZS_LevelInformation levelInformation;

    public static void Call(ZS_LevelInformation levelInformation)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnServerStartGameHelper>();
        instance.Update(levelInformation);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_LevelInformation levelInformation)
    {
        this.levelInformation = levelInformation;
    }

    public override void Call(ZS_IOnServerStartGame callback)
    {
        callback.OnServerStartGame(levelInformation);
    }
}
/// <summary>
/// The pausing flag covers both directions: true and false calls share this helper and path.
/// </summary>
public class ZS_IOnPauseGameHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPauseGame>
{
    private bool pausing;

    public static void Call(bool pausing)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnPauseGameHelper>();
        instance.Update(pausing);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(bool pausing)
    {
        this.pausing = pausing;
    }

    public override void Call(ZS_IOnPauseGame callback)
    {
        callback.OnPauseGame(pausing);
    }
}
/// <summary>
/// Stores the ZS_Placement reference that the caller associates with the pressed icon.
/// </summary>
public class ZS_IOnBuildingIconPressedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingIconPressed>
{
    private ZS_Placement placement;

    public static void Call(ZS_Placement placement)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBuildingIconPressedHelper>();
        instance.Update(placement);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_Placement placement)
    {
        this.placement = placement;
    }

    public override void Call(ZS_IOnBuildingIconPressed callback)
    {
        callback.OnBuildingIconPressed(placement);
    }
}
/// <summary>
/// Has no fields. The dispatch depends only on which listeners CallCallback reaches for this
/// interface.
/// </summary>
public class ZS_IOnBuildModeExtraRepairDeselectedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildModeExtraRepairDeselected>
{
    public static void Call()
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBuildModeExtraRepairDeselectedHelper>();
        instance.Update();
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update()
    {
        
    }

    public override void Call(ZS_IOnBuildModeExtraRepairDeselected callback)
    {
        callback.OnBuildModeExtraRepairDeselected();
    }
}
/// <summary>
/// Same fieldless shape as the repair helper above, but it targets
/// ZS_IOnBuildModeExtraDestroyDeselected listeners.
/// </summary>
public class ZS_IOnBuildModeExtraDestroyDeselectedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildModeExtraDestroyDeselected>
{
    public static void Call()
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBuildModeExtraDestroyDeselectedHelper>();
        instance.Update();
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update()
    {
        
    }

    public override void Call(ZS_IOnBuildModeExtraDestroyDeselected callback)
    {
        callback.OnBuildModeExtraDestroyDeselected();
    }
}
/// <summary>
/// Carries the level index before and after the change. The pending helper below uses the same two
/// fields.
/// </summary>
public class ZS_IOnLevelIndexChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnLevelIndexChanged>
{
    private int before;
    private int after;

    /// <summary>
    /// For example, Call(0, 1) delivers before 0 and after 1. The indices are not range-checked
    /// here, so a negative or equal pair is forwarded too.
    /// </summary>
    public static void Call(int before, int after)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnLevelIndexChangedHelper>();
        instance.Update(before, after);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(int before, int after)
    {
        this.before = before;
        this.after = after;
    }

    public override void Call(ZS_IOnLevelIndexChanged callback)
    {
        callback.OnLevelIndexChanged(before, after);
    }
}
/// <summary>
/// Same data as the changed helper but a separate listener interface, so listeners choose the
/// pending or the changed event by the interface they implement.
/// </summary>
public class ZS_IOnLevelIndexChangePendingHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnLevelIndexChangePending>
{
    private int before;
    private int after;

    public static void Call(int before, int after)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnLevelIndexChangePendingHelper>();
        instance.Update(before, after);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(int before, int after)
    {
        this.before = before;
        this.after = after;
    }

    public override void Call(ZS_IOnLevelIndexChangePending callback)
    {
        callback.OnLevelIndexChangePending(before, after);
    }
}
/// <summary>
/// Pairs a player with a lift. The exit helper below holds the same two fields for the reverse
/// event.
/// </summary>
public class ZS_IOnPlayerEnterElevatorHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerEnterElevator>
{
    private ZS_PlayerControl player;
    private ZS_ElevatorSystemLift lift;

    public static void Call(ZS_PlayerControl player, ZS_ElevatorSystemLift lift)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerEnterElevatorHelper>();
        instance.Update(player, lift);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_PlayerControl player, ZS_ElevatorSystemLift lift)
    {
        this.player = player;
        this.lift = lift;
    }

    public override void Call(ZS_IOnPlayerEnterElevator callback)
    {
        callback.OnPlayerEnterElevator(player, lift);
    }
}
/// <summary>
/// Mirrors the enter helper, but its Call override invokes OnPlayerExitElevator instead.
/// </summary>
public class ZS_IOnPlayerExitElevatorHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerExitElevator>
{
    private ZS_PlayerControl player;
    private ZS_ElevatorSystemLift lift;

    public static void Call(ZS_PlayerControl player, ZS_ElevatorSystemLift lift)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerExitElevatorHelper>();
        instance.Update(player, lift);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_PlayerControl player, ZS_ElevatorSystemLift lift)
    {
        this.player = player;
        this.lift = lift;
    }

    public override void Call(ZS_IOnPlayerExitElevator callback)
    {
        callback.OnPlayerExitElevator(player, lift);
    }
}
/// <summary>
/// Stores a building together with an integer floor value supplied by the caller. The helper does
/// not compute or validate the floor.
/// </summary>
public class ZS_IOnBuildingRegisteredHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingRegistered>
{
    private ZS_BuildingBase building;
    private int floor;

    /// <summary>
    /// For example, Call(b, 2) delivers (b, 2). Negative or zero floors are forwarded without
    /// checks.
    /// </summary>
    public static void Call(ZS_BuildingBase building, int floor)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBuildingRegisteredHelper>();
        instance.Update(building, floor);
        GlobalCallbackSystem.CallCallback(instance);
        instance.Release();
    }

    public void Update(ZS_BuildingBase building, int floor)
    {
        this.building = building;
        this.floor = floor;
    }

    /// <summary>
    /// Forwards the building first and the floor second, the same order Call received them.
    /// </summary>
    public override void Call(ZS_IOnBuildingRegistered callback)
    {
        callback.OnBuildingRegistered(building, floor);
    }
}
