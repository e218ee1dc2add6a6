/*
 * Contracts for event listeners: each interface here declares one or two void methods. Most derive
 * from GlobalCallbackInterface, LocalCallbackInterface or CallbackInterface, which the using
 * static directive lets the code name without a GlobalCallbackSystem prefix. A class joins an
 * event by implementing the matching interface. Because every member returns void, data flows into
 * the listener only through the arguments. Many methods pass before/after or from/to pairs, so one
 * call gives a listener both the old and the new state. A few interfaces, such as the day-state
 * and enemy-modifier ones, derive from no callback base.
 */
using static GlobalCallbackSystem;

using UnityEngine;

#region GlobalCallbackInterfaces

public interface ZS_IOnEffectManagerDisable : GlobalCallbackInterface
{
	/// <summary>
	/// The manager is passed in, so a listener attached to several managers can tell which one
	/// raised the call.
	/// </summary>
	void OnEffectManagerDisable(ZS_EffectsManager manager);
}

public interface ZS_IOnEnableNightvision : GlobalCallbackInterface
{
	/// <summary>
	/// isEnabled carries the nightvision state, so one method handles both switching on and
	/// switching off.
	/// </summary>
	void OnEnableNightvision(ZS_CharacterControl characterControl,
		bool isEnabled);
}

public interface ZS_IOnGameIntroStarted : GlobalCallbackInterface
{
	void OnGameIntroStarted();
}

public interface ZS_IOnGameGoingToStart : GlobalCallbackInterface
{
	void OnGameGoingToStart();
}

public interface ZS_IOnGameFinished : GlobalCallbackInterface
{
	void OnGameFinished();
}

public interface ZS_IOnEnableHUD : GlobalCallbackInterface
{
	void OnEnableHUD(bool enable);
}

public interface ZS_IOnPauseGame : GlobalCallbackInterface
{
	/// <summary>
	/// A single bool covers both directions, so implementers must branch on pausing rather than
	/// assume a pause.
	/// </summary>
	void OnPauseGame(bool pausing);
}

public interface ZS_IOnLevelLoadingPendingChange : GlobalCallbackInterface
{
	void OnLevelLoadingPendingChange(bool isPending);
}

public interface ZS_IOnLevelIndexChanged : GlobalCallbackInterface
{
	/// <summary>
	/// before and after are the old and new level indices, so a listener can compare them directly,
	/// for example 2 to 3.
	/// </summary>
	void OnLevelIndexChanged(int before, int after);
}

/// <summary>
/// Takes the same before/after pair as OnLevelIndexChanged but sits on its own interface, so a
/// listener can take the pending notice, the final change, or both.
/// </summary>
public interface ZS_IOnLevelIndexChangePending : GlobalCallbackInterface
{
	void OnLevelIndexChangePending(int before, int after);
}

public interface ZS_IOnGameOptionsChanged : GlobalCallbackInterface
{
	/// <summary>
	/// Both settings objects arrive together, so a listener can compare them without keeping its
	/// own copy of the previous state.
	/// </summary>
	void OnGameOptionsChanged(GameSettings before, GameSettings after);
}

public interface ZS_IOnGraphicsOptionsChanged : GlobalCallbackInterface
{
	void OnGraphicsOptionsChanged(GraphicsSettings before,
		GraphicsSettings after);
}

public interface ZS_IOnControlOptionsChanged : GlobalCallbackInterface
{
	void OnControlOptionsChanged(ControlsSettings before,
		ControlsSettings after);
}

public interface ZS_IOnOptionsChanged : GlobalCallbackInterface
{
	/// <summary>
	/// This is the OptionsContainer-wide pair; a class that implements it and the narrower game,
	/// graphics or control interfaces gets each call separately.
	/// </summary>
	void OnOptionsChanged(OptionsContainer before,
		OptionsContainer after);
}

public interface ZS_IOnPlayerConnectionChanged : GlobalCallbackInterface
{
	/// <summary>
	/// ConnectedPlayer is a type nested in ZS_GameManagerClient; status is the EPlayerStatus
	/// reported for that player.
	/// </summary>
	void OnPlayerConnectionChanged(
		ZS_GameManagerClient.ConnectedPlayer player,
		EPlayerStatus status);
}

public interface ZS_IOnPlayerChangeHealth : GlobalCallbackInterface
{
	/// <summary>
	/// Old and new health are both given, so the change is healthTo minus healthFrom; for example,
	/// 80 to 55 is a loss of 25.
	/// </summary>
	void OnPlayerChangeHealth(ZS_PlayerControl playerControl,
		float healthFrom,
		float healthTo);
}

public interface ZS_IOnPlayerDied : GlobalCallbackInterface
{
	void OnPlayerDied(ZS_PlayerControl player, EDamageType damageType);
}

public interface ZS_IOnDeathCountChanged : GlobalCallbackInterface
{
	/// <summary>
	/// The player is keyed by PlayerIdentity rather than ZS_PlayerControl, and deaths is the count
	/// itself rather than a change in it.
	/// </summary>
	void OnDeathCountChanged(PlayerIdentity player, int deaths);
}

public interface ZS_IOnMagazineReplenished : GlobalCallbackInterface
{
	/// <summary>
	/// equipped lets a listener treat the weapon in hand differently from the others.
	/// </summary>
	void OnMagazineReplenished(ZS_WeaponBase weapon, bool equipped);
}

/// <summary>
/// Reload started, reload ended and reloaded are three separate interfaces, so a listener
/// implements only the stages it needs.
/// </summary>
public interface ZS_IOnGunReloadStarted : GlobalCallbackInterface
{
	void OnGunReloadStarted(ZS_WeaponBase weapon);
}

public interface ZS_IOnGunReloadEnded : GlobalCallbackInterface
{
	void OnGunReloadEnded(ZS_WeaponBase weapon);
}

public interface ZS_IOnGunReloaded : GlobalCallbackInterface
{
	void OnGunReloaded(ZS_WeaponBase weapon);
}

public interface ZS_IOnNewSupportAbilityAdded : GlobalCallbackInterface
{
	void OnNewSupportAbilityAdded(ZS_PlayerControl player,
		ZS_SupportAbility supportAbility);
}

public interface ZS_IOnPlayerActivateSupportAbilityPlaneRun :
	GlobalCallbackInterface
{
	void OnPlayerActivateSupportAbilityPlaneRun(
		ZS_SupportAbilityPlaneRun supportAbility);
}

public interface ZS_IOnNetworkMessageReceived : GlobalCallbackInterface
{
	void OnNetworkMessageReceived(string owner, string message,
		Color color);
}

public interface ZS_IOnHudElementEnabled : GlobalCallbackInterface
{
	/// <summary>
	/// Takes an array, so one call switches a whole group of HUD elements together.
	/// </summary>
	void OnHudElementEnabled(ZS_HudElement[] elementList, bool enabled);
}

public interface ZS_IOnCashChanged : GlobalCallbackInterface
{
	/// <summary>
	/// Cash arrives as a from/to pair of ZS_ResourceCash values for one ConnectedPlayer.
	/// </summary>
	void OnCashChanged(ZS_GameManagerClient.ConnectedPlayer player,
		ZS_ResourceCash from, ZS_ResourceCash to);
}

public interface ZS_IOnEnableFreeCam : GlobalCallbackInterface
{
	void OnEnableFreeCam(bool freeCam);
}

public interface ZS_IOnGameOver : GlobalCallbackInterface
{
	/// <summary>
	/// The position is a ZS_Vector3, not a UnityEngine Vector3.
	/// </summary>
	void OnGameOver(ZS_Vector3 position);
}

public interface ZS_IOnBuildModeEntered : GlobalCallbackInterface
{
	void OnBuildModeEntered(ZS_PlayerControl player, bool entered);
}

public interface ZS_IOnCanEnterBuildMode : GlobalCallbackInterface
{
	void OnCanEnterBuildMode(bool canEnter);
}

public interface ZS_IOnBuildModeExtraRepairDeselected : GlobalCallbackInterface
{
	void OnBuildModeExtraRepairDeselected();
}

public interface ZS_IOnBuildModeExtraDestroyDeselected : GlobalCallbackInterface
{
	void OnBuildModeExtraDestroyDeselected();
}

/// <summary>
/// This interface holds two methods, so an implementer must supply both the repair and the destroy
/// handler; each receives forAll.
/// </summary>
public interface ZS_IOnBuildModeExtraPressed : GlobalCallbackInterface
{
	void OnBuildModeExtraPressedRepair(bool forAll);
	void OnBuildModeExtraPressedDestroy(bool forAll);
}

public interface ZS_IOnBuildingRegistered : GlobalCallbackInterface
{
	/// <summary>
	/// The building and its floor arrive together; unregistering uses the same signature, so a
	/// listener can mirror one call with the other.
	/// </summary>
	void OnBuildingRegistered(ZS_BuildingBase building, int floor);
}

public interface ZS_IOnBuildingUnregistered : GlobalCallbackInterface
{
	void OnBuildingUnregistered(ZS_BuildingBase building, int floor);
}

public interface ZS_IOnBuildingSelected : GlobalCallbackInterface
{
	void OnBuildingSelected(ZS_PlayerControl player,
		ZS_BuildingBase building);
}

public interface ZS_IOnCanShowShop : GlobalCallbackInterface
{
	void OnCanShowShop(bool canShow);
}

public interface ZS_IOnBuildingIconPressed : GlobalCallbackInterface
{
	void OnBuildingIconPressed(ZS_Placement placement);
}

public interface ZS_IOnBuyWeapon : GlobalCallbackInterface
{
	/// <summary>
	/// WeaponSlot is a type nested in ZS_ItemSelector.
	/// </summary>
	void OnBuyWeapon(ZS_PlayerControl player,
		ZS_ItemSelector.WeaponSlot itemSlot, ZS_WeaponBase weaponBought);
}

public interface ZS_IOnItemEquipTryChanging : GlobalCallbackInterface
{
	/// <summary>
	/// Takes the same parameters as OnItemEquippedChanged: the owner plus the slot and item on each
	/// side of the change.
	/// </summary>
	void OnItemEquipTryChanging(ZS_ItemSelector owner,
		ZS_ItemSelector.WeaponSlot itemIndexFrom,
		ZS_Holdableitem itemFrom, ZS_ItemSelector.WeaponSlot itemIndexTo,
		ZS_Holdableitem itemTo);
}

public interface ZS_IOnItemEquippedChanged : GlobalCallbackInterface
{
	void OnItemEquippedChanged(ZS_ItemSelector owner,
		ZS_ItemSelector.WeaponSlot itemIndexFrom,
		ZS_Holdableitem itemFrom, ZS_ItemSelector.WeaponSlot itemIndexTo,
		ZS_Holdableitem itemTo);
}

public interface ZS_IOnPlayerEnterElevator : GlobalCallbackInterface
{
	void OnPlayerEnterElevator(ZS_PlayerControl player,
		ZS_ElevatorSystemLift lift);
}

/// <summary>
/// Derives from LocalCallbackInterface, unlike the global interfaces around it.
/// </summary>
public interface ZS_IOnPlayerBodyChanged : LocalCallbackInterface
{
	void OnPlayerBodyChanged(ZS_CharacterControl characterControl,
		ZS_PlayerBodyInfo playerBody);
}

public interface ZS_IOnChangeLightMode : GlobalCallbackInterface
{
	void OnChangeLightMode(ELightMode lightMode);
}

public interface ZS_IOnInvincibilityModeChanged : GlobalCallbackInterface
{
	/// <summary>
	/// The Changed interfaces carry the mode's bool state; the matching Recharged interfaces pass
	/// only the player.
	/// </summary>
	void OnInvincibilityModeChanged(ZS_PlayerControl player,
		bool isEnabled);
}

public interface ZS_IOnInvincibilityModeRecharged : GlobalCallbackInterface
{
	void OnInvincibilityModeRecharged(ZS_PlayerControl player);
}

public interface ZS_IOnBerserkModeChanged : GlobalCallbackInterface
{
	void OnBerserkModeChanged(ZS_PlayerControl player, bool isEnabled);
}

public interface ZS_IOnBerserkModeRecharged : GlobalCallbackInterface
{
	void OnBerserkModeRecharged(ZS_PlayerControl player);
}

public interface ZS_IOnBossSpawned : GlobalCallbackInterface
{
	void OnBossSpawned(ZS_ZombieController boss);
}

public interface ZS_IOnBossSplitSpawned : GlobalCallbackInterface
{
	/// <summary>
	/// parent and boss are both ZS_ZombieController, so the source and the new split arrive in one
	/// call.
	/// </summary>
	void OnBossSplitSpawned(ZS_ZombieController parent,
		ZS_ZombieController boss);
}

public interface ZS_IOnBossDied : GlobalCallbackInterface
{
	/// <summary>
	/// Takes a ZS_BossHealthElement, not the ZS_ZombieController that OnBossSpawned receives.
	/// </summary>
	void OnBossDied(ZS_BossHealthElement element);
}

public interface ZS_IMallLevelShaderSwapperEnable : GlobalCallbackInterface
{
	/// <summary>
	/// shouldEnable and index travel together; the method name has no On prefix.
	/// </summary>
	void MallLevelShaderSwapperEnable(bool shouldEnable, int index);
}

public interface ZS_IOnEquipmentBought : GlobalCallbackInterface
{
	void OnEquipmentBought(ZS_BuyableEquipment equipment);
}

public interface ZS_IOnPlaneWeaponOutOfAmmo : LocalCallbackInterface
{
	void OnPlaneWeaponOutOfAmmo(ZS_PlaneWeaponBase weapon);
}

public interface ZS_IOnBehaviourChanged : LocalCallbackInterface
{
	/// <summary>
	/// The method is BehaviourChanged, with no On prefix; current and next are both ZS_AIBehaviour.
	/// </summary>
	void BehaviourChanged(ZS_AIBehaviour current, ZS_AIBehaviour next);
}

public interface ZS_IOnBehaviourEnter : GlobalCallbackInterface
{
	/// <summary>
	/// Enter and exit report the state as a string, so listeners must compare states by text.
	/// </summary>
	void OnBehaviourEnter(string state);
}

public interface ZS_IOnBehaviourExit : GlobalCallbackInterface
{
	void OnBehaviourExit(string state);
}

public interface ZS_IForcePlayerSpectator : GlobalCallbackInterface
{
	void ForcePlayerSpectator();
}

/// <summary>
/// Derives from no callback interface; the enter method takes the time of day being entered and the
/// exit method the one being left.
/// </summary>
public interface ZS_IDayStateChanged
{
	void DayStateChanged_Enter(
		UniStormSystem.CurrentTimeOfDayEnum to);

	void DayStateChanged_Exit(
		UniStormSystem.CurrentTimeOfDayEnum from);
}

public interface ZS_IOnReplaceGameMaster : GlobalCallbackInterface
{
	void OnReplaceGameMaster(ZS_GameMaster gameMaster);
}

public interface ZS_IOnChangeHealth : LocalCallbackInterface
{
	/// <summary>
	/// The widest signature here: target health, death flag, direction, damage, old and new health,
	/// damage type, owner object and an OnHealthChangeInfo all arrive in one call.
	/// </summary>
	void OnChangeHealth(ZS_ConnectedPlayerObject player,
		ZS_Health targetHealth, bool isDead, ZS_Vector3 direction,
		float damage, float healthFrom, float healthTo,
		EDamageType damageType, GameObject ownerObject,
		OnHealthChangeInfo info);
}

public interface
	ZS_IOnChangeArmour : LocalCallbackInterface
{
	void OnChangeArmour(ZS_Health targetHealth, float armourFrom,
		float armourTo);
}

public interface ZS_IOnPlayerDoDamageToZombie :
	GlobalCallbackInterface
{
	/// <summary>
	/// Carries the same health data as OnChangeHealth plus the zombie, but no direction, death flag
	/// or owner object.
	/// </summary>
	void OnPlayerDoDamageToZombie(ZS_ConnectedPlayerObject player,
		ZS_ZombieController zombie, ZS_Health targetHealth, float damage,
		float healthFrom, float healthTo, EDamageType damageType,
		OnHealthChangeInfo info);
}

public interface ZS_IOnSetItemBurning : LocalCallbackInterface
{
	/// <summary>
	/// isBuring carries the item's burning state.
	/// </summary>
	void OnSetItemBurning(ZS_Holdableitem item, bool isBuring);
}

public interface ZS_IOnCollisionEnter3D : CallbackInterface
{
	/// <summary>
	/// The 3D and 2D collision interfaces share method names and differ only in parameter types, so
	/// a class implementing both gets overloads chosen by Collision versus Collision2D.
	/// </summary>
	void CollisionDetection_OnCollisionEnter(
		ZS_CollisionDetection3D thisObject,
		Collision other);
}

public interface ZS_IOnCollisionEnter2D : CallbackInterface
{
	void CollisionDetection_OnCollisionEnter(
		ZS_CollisionDetection2D thisObject,
		Collision2D other);
}

public interface ZS_IOnCollisionExit3D : CallbackInterface
{
	void CollisionDetection_OnCollisionExit(ZS_CollisionDetection3D thisObject,
		Collision other);
}

public interface ZS_IOnCollisionExit2D : CallbackInterface
{
	void CollisionDetection_OnCollisionExit(ZS_CollisionDetection2D thisObject,
		Collision2D other);
}

public interface ZS_IOnCollisionStay3D : CallbackInterface
{
	void CollisionDetection_OnCollisionStay(ZS_CollisionDetection3D thisObject,
		Collision other);
}

public interface ZS_IOnCollisionStay2D : CallbackInterface
{
	void CollisionDetection_OnCollisionStay(ZS_CollisionDetection2D thisObject,
		Collision2D other);
}

public interface ZS_IOnCharacterDied : GlobalCallbackInterface
{
	/// <summary>
	/// death is a DeathCircumstance passed alongside direction and damage type.
	/// </summary>
	void OnCharacterDied(ZS_CharacterControl character,
		ZS_Vector3 direction, EDamageType damageType,
		DeathCircumstance death);
}

public interface ZS_IOnCharacterSpeedModifierChanged :
	LocalCallbackInterface
{
	/// <summary>
	/// Takes no arguments, so a listener must get the new speed modifier some other way.
	/// </summary>
	void OnCharacterSpeedModifierChanged();
}

/// <summary>
/// The three enemy modifier interfaces derive from no callback base, and each takes a single float
/// modifier.
/// </summary>
public interface ZS_IEnemyAttackSpeedModifier
{
	void ApplyAttackSpeedModifier(float modifier);
}

public interface ZS_IEnemyDamageModifier
{
	void ApplyDamageModifier(float modifier);
}

public interface ZS_IEnemyHealthModifier
{
	void ApplyHealthModifier(float modifier);
}
#endregion
