/*
 * Declares the listener contracts for game events: a component implements one of these interfaces
 * and receives the call when the event is raised through GlobalCallbackSystem, which is imported
 * statically so GlobalCallbackInterface and LocalCallbackInterface need no prefix. Most contracts
 * are global; the two melee-attack pairs are local. Many pass values from both sides of a change,
 * so a listener can work out the difference without storing the old state itself.
 */
using static GlobalCallbackSystem;

/// <summary>
/// Game-wide callbacks raised through the helpers named after each interface (ZS_I...Helper).
/// </summary>

#region Waves and zombies

/// <summary>
/// The wave numbers and the states on both sides of the change are passed, so a listener can react
/// to one transition only.
/// </summary>
public interface ZS_IOnWaveStatusChanged : GlobalCallbackInterface
{
	void OnWaveStatusChanged(int currentWave, int nextWave,
		EWaveState previousWaveStatus, EWaveState waveStatus);
}

public interface ZS_IOnZombieDied : GlobalCallbackInterface
{
	void OnZombieDied(ZS_ZombieController zombie, DeathCircumstance death);
}

public interface ZS_IZombieSpawned : GlobalCallbackInterface
{
	void ZombieSpawned(ZS_ZombieController zombie);
}

public interface ZS_IOnZombieCountChanged : GlobalCallbackInterface
{
	/// <summary>
	/// Only the new count is passed, so a listener that needs the change must keep the previous
	/// value itself.
	/// </summary>
	void OnZombieCountChanged(int newCount);
}

public interface ZS_IOnZombiesKilledCountChanged : GlobalCallbackInterface
{
	/// <summary>
	/// before and after give the change for one player; for example, 4 and 6 mean the count rose by
	/// 2.
	/// </summary>
	void OnZombiesKilledCountChanged(PlayerIdentity player, int before,
		int after);
}

/// <summary>
/// Local to one zombie's melee attack: the attack itself starting and ending.
/// </summary>
public interface ZS_IOnZombieMeleeAttackStartEnd : LocalCallbackInterface
{
	/// <summary>
	/// Start and end sit together in one interface, so an implementer must provide both methods
	/// even if it only uses one.
	/// </summary>
	void OnZombieMeleeAttackStart();
	void OnZombieMeleeAttackEnd();
}

/// <summary>
/// Local to one zombie's melee attack: the start and end being requested, before they take effect.
/// </summary>
public interface ZS_IOnZombieMeleeAttackStartEndCalled : LocalCallbackInterface
{
	/// <summary>
	/// This is kept apart from ZS_IOnZombieMeleeAttackStartEnd so that a listener can take the
	/// requests without also receiving the attack itself.
	/// </summary>
	void OnZombieMeleeAttackStartCalled();
	void OnZombieMeleeAttackEndCalled();
}
#endregion

#region Players

public interface ZS_IOnPlayerSpawned : GlobalCallbackInterface
{
	/// <summary>
	/// One event covers every player, local or not, and isLocal lets a listener filter.
	/// </summary>
	void OnPlayerSpawned(ZS_PlayerControl player, bool isLocal);
}

/// <summary>
/// The same event reports being disabled and enabled again, told apart by disabled.
/// </summary>
public interface ZS_IOnPlayerGetDisabled : GlobalCallbackInterface
{
	/// <summary>
	/// disableType is a free string, so the sender and the listener must agree on its exact values.
	/// </summary>
	void OnPlayerGetDisabled(bool disabled, string disableType);
}

public interface ZS_IOnPlayerReadinessChanged : GlobalCallbackInterface
{
	void OnPlayerReadinessChanged(PlayerIdentity playerIdentity, bool isReady);
}

/// <summary>
/// entered is true when the player takes the turret and false when leaving it.
/// </summary>
public interface ZS_IOnPlayerStateChangeTurret : GlobalCallbackInterface
{
	void OnPlayerStateChangeTurret(ZS_PlayerControl playerControl,
		ZS_BuildingUsableTurret turret, bool entered);
}

public interface ZS_IOnPlayerExitElevator : GlobalCallbackInterface
{
	void OnPlayerExitElevator(ZS_PlayerControl player,
		ZS_ElevatorSystemLift lift);
}

public interface ZS_IOnSwitchSpectator : GlobalCallbackInterface
{
	void OnSwitchSpectator(ZS_PlayerControl nextPlayer);
}

public interface ZS_ISpawnDeadPlayers : GlobalCallbackInterface
{
	void SpawnDeadPlayers();
}

public interface ZS_IOnRequestSync : GlobalCallbackInterface
{
	void OnRequestSync(PlayerIdentity player);
}

public interface ZS_IOnServerStartGame : GlobalCallbackInterface
{
	void OnServerStartGame(ZS_LevelInformation levelInformation);
}

public interface ZS_IOnScoreChanged : GlobalCallbackInterface
{
	/// <summary>
	/// from and to are whole ZS_Score values for the same connected player.
	/// </summary>
	void OnScoreChanged(ZS_GameManagerClient.ConnectedPlayer player,
		ZS_Score from, ZS_Score to);
}

public interface ZS_IOnXPChanged : GlobalCallbackInterface
{
	void OnXPChanged(PlayerIdentity player, float newAmount);
}

public interface ZS_IOnSupportAbilityQuantityChanged : GlobalCallbackInterface
{
	/// <summary>
	/// oldValue and newValue are given for one ability of one player; for example, 3 to 2 is a drop
	/// of one.
	/// </summary>
	void OnSupportAbilityQuantityChanged(ZS_PlayerControl player,
		ZS_SupportAbility supportAbility, int oldValue, int newValue);
}

public interface ZS_IShowScoreTab : GlobalCallbackInterface
{
	void ShowScoreTab(bool show);
}

public interface ZS_IOnShowShop : GlobalCallbackInterface
{
	void OnShowShop(ZS_PlayerControl player, bool show);
}
#endregion

#region Weapons and items

public interface ZS_IOnShotGun : GlobalCallbackInterface
{
	void OnShotGun(ZS_WeaponBase weapon);
}

public interface ZS_IOnWeaponChanged : GlobalCallbackInterface
{
	/// <summary>
	/// Unlike the equip and unequip events, this passes only the incoming weapon.
	/// </summary>
	void OnWeaponChanged(ZS_ItemSelector owner,
		ZS_ItemSelector.WeaponSlot itemSlot, ZS_WeaponBase newWeapon);
}

public interface ZS_IOnWeaponEquipped : GlobalCallbackInterface
{
	void OnWeaponEquipped(ZS_ItemSelector owner,
		ZS_ItemSelector.WeaponSlot itemIndex, ZS_WeaponBase weapon);
}

public interface ZS_IOnWeaponUnequipped : GlobalCallbackInterface
{
	void OnWeaponUnequipped(ZS_ItemSelector owner,
		ZS_ItemSelector.WeaponSlot itemIndex, ZS_WeaponBase weapon);
}

public interface ZS_IOnWeaponLevelChanged : GlobalCallbackInterface
{
	/// <summary>
	/// Levels from both sides let a listener tell a rise from a fall, for example 2 to 3.
	/// </summary>
	void OnWeaponLevelChanged(PlayerIdentity playerIdentity,
		ZS_WeaponBase weapon, int previousLevel, int newLevel);
}

public interface ZS_IOnUsableItemChanged : GlobalCallbackInterface
{
	void OnUsableItemChanged(ZS_ItemSelector owner, ZS_UsableItem newItem);
}
#endregion

#region Game state, statistics, scenes and options

public interface ZS_IOnSlowMoChanged : GlobalCallbackInterface
{
	/// <summary>
	/// Only the new speed is passed, not the one before it.
	/// </summary>
	void OnSlowMoChanged(float gameSpeed);
}

public interface ZS_IOnStatisticChanged : GlobalCallbackInterface
{
	void OnStatisticChanged(string statName, int before, int after);
}

public interface ZS_IOnStatisticChangedForPlayer : GlobalCallbackInterface
{
	/// <summary>
	/// This has the same before and after pair as ZS_IOnStatisticChanged, plus the player it
	/// belongs to; statName is a free string that both sides must spell alike.
	/// </summary>
	void OnStatisticChangedForPlayer(PlayerIdentity player, string statName,
		int before, int after);
}

public interface ZS_IOnPreLoadingNewScene : GlobalCallbackInterface
{
	void OnPreLoadingNewScene();
}

public interface ZS_IOnPostLoadingNewScene : GlobalCallbackInterface
{
	void OnPostLoadingNewScene();
}

public interface ZS_IOnSoundOptionsChanged : GlobalCallbackInterface
{
	/// <summary>
	/// Whole settings from both sides are passed, so a listener can compare only the fields it
	/// uses.
	/// </summary>
	void OnSoundOptionsChanged(SoundSettings before, SoundSettings after);
}

public interface ZS_IOnWindowsOptionsChanged : GlobalCallbackInterface
{
	void OnWindowsOptionsChanged(WindowSettings before, WindowSettings after);
}
#endregion
