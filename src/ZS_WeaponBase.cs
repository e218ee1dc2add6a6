using UnityEngine;
using System.Collections.Generic;
using Debug = DebugWrapper;
using UnityEngine.Events;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class ZS_WeaponBase : ZS_Holdableitem, ZS_IWeaponBase, ZS_IOnSlowMoChanged, ZS_IOnWeaponLevelChanged
{
	public class UnityEvent_bool : UnityEvent<bool>
	{

	}


	[SerializeField, HideInInspector]
	private CachedComponent<ZS_WeaponRecoilControl> recoilControl;

	[SerializeField, HideInInspector]
	private CachedComponent<ZS_WeaponBalistics> ballistics;

	[SerializeField, HideInInspector]
	private CachedComponent<ZS_WeaponTrigger> trigger;

	[SerializeField, HideInInspector]
	private CachedComponent<ZS_WeaponMagazine> magazine;


	[SerializeField, EnumFlag]
	private ZS_ItemSelector.WeaponMask itemMask;

	public CallbackSystem<ZS_IOnShotGun> GunShotCallbacks;
	public GlobalLocalCallbackSystem<ZS_IOnGunReloadStarted> GunReloadStartedCallbacks;
	public GlobalLocalCallbackSystem<ZS_IOnGunReloadEnded> GunReloadEndedCallbacks;

	public Transform helperBarrelEnd;
	public Transform helperBulletEject;
	public Transform helperMagazineEject;

	private ZS_SetPositionAndRotationFromTarget gunBarrelConstraint;
	private ZS_SetPositionAndRotationFromTarget bulletEjectConstraint;
	private ZS_SetPositionAndRotationFromTarget magazineEjectConstraint;

	private float fireRateModifier = 1f;

	public const float kMinFireRateModifier = 20f;
	public const float kMaxFireRateModifier = 20f;

	[SerializeField]
	private DatabaseValuesFloat upgradeCosts;

	public static ZS_WeaponBase InstantiateWeapon(ZS_WeaponBase prefab, Transform parent = null)
	{
		var obj = Instantiate(prefab, parent);
		obj.OrigPrefab = prefab;
		return obj;
	}


	public ZS_WeaponRecoilControl RecoilControl { get { return recoilControl.GetComponent; } }
	public ZS_WeaponBalistics Ballistics { get { return ballistics.GetComponent; } }
	public ZS_WeaponTrigger Trigger { get { return trigger.GetComponent; } }
	public ZS_WeaponMagazine Magazine { get { return magazine.GetComponent; } }

	public ZS_ItemSelector.WeaponMask ItemMask { get { return itemMask; } }

	public Transform GunBarrelConstraintTransform { get { return gunBarrelConstraint.transform; } }
	public Transform BulletEjectConstraintTransform { get { return bulletEjectConstraint.transform; } }
	public Transform MagazineEjectConstraint { get { return magazineEjectConstraint.transform; } }


	float ZS_IWeaponBase.FireRateModifier
	{
		get
		{
			return fireRateModifier;
		}
		set
		{
			fireRateModifier = Mathf.Clamp(value, 0.001f, 2f);
			UpdateFireRate();
		}
	}

	private float aimedGunAt = 0;
	private const float aimingToIdleTime = 5f;
	private bool aimingGun;
	private bool shotMade;

	private ZS_WeaponBase origPrefab;
	public ZS_WeaponBase OrigPrefab
	{
		get
		{
			return origPrefab == null ? this : origPrefab;
		}
		set
		{
			origPrefab = value;

			UpdateTierMaterials();
		}
	}

	private bool isDefault;
	public bool IsDefaultWeapon
	{
		get
		{ return isDefault; }
		set
		{ isDefault = value; }
	}


	[SerializeField]
	private DatabaseValuesBool applyColourTints;
	[SerializeField]
	private DatabaseValuesColour tierColourTints;

	[SerializeField]
	private DatabaseValueInt maxLevels;
	private int currentLevel = 0;

	public int MaxLevels
	{
		get
		{
			return maxLevels.value;
		}
	}
	public int CurrentLevel
	{
		get
		{
			if (OwningPlayer == null)
				return ZS_UpgradeManager.Currentlevel(OrigPrefab);
			return currentLevel;
		}
	}
	int ZS_IWeaponBase.Level { get { return CurrentLevel; } }

	[SerializeField]
	private float upgradeWindowDistance = 0f;
	public float UpgradeWindowDistance
	{
		get
		{
			return upgradeWindowDistance;
		}
	}

	public bool IsFiringBlocked { get; set; } = false;

	PlayerIdentity ZS_IWeaponBase.OwnerIdenty
	{
		get
		{
			return OwningPlayer != null ? OwningPlayer.PlayerIdentity : PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity;
		}
	}

	public ZS_WeaponBase()
	{
		recoilControl = new CachedComponent<ZS_WeaponRecoilControl>(this, ESourceOfCachedComponent.Self, true, true, false, false);
		ballistics = new CachedComponent<ZS_WeaponBalistics>(this, ESourceOfCachedComponent.Self, true, true, false, false);
		trigger = new CachedComponent<ZS_WeaponTrigger>(this, ESourceOfCachedComponent.Self, true, true, false, false);
		magazine = new CachedComponent<ZS_WeaponMagazine>(this, ESourceOfCachedComponent.Self, true, true, false, false);
	}

	protected override void OnOwnerSet(ZS_ConnectedPlayerObject owningPlayer)
	{
		base.OnOwnerSet(owningPlayer);
		if (owningPlayer == null)
			currentLevel = 0;
		else
			currentLevel = ZS_UpgradeManager.Currentlevel(owningPlayer.PlayerIdentity, OrigPrefab);
	}

	protected override void Awake()
	{
		base.Awake();
		listOfEvents = GetComponents<ZS_Behaviour_Base>();
		UpdateFireAndReloadSpeedVariables();

		GetComponents<ZS_IWeaponFireController>(out fireControllers);
	}

	public int UpgradeCost()
	{
		return UpgradeCost(CurrentLevel);
	}
	public int UpgradeCost(int level)
	{
		if (level < 0 || level >= upgradeCosts.Length)
		{
			UnityEngine.Debug.LogError(string.Format("Asking for a invalid level {0}, current possible upgrades {1}, {2}", level, upgradeCosts.Length, this.GetFullName()), this);
			return int.MaxValue;
		}

		return Mathf.CeilToInt(upgradeCosts[level]);
	}



	public override void AssignCharacterController(ZS_ConnectedPlayerObject player, ZS_CharacterControl controller, ZS_ItemSelector itemSelector, AnimatorEvents animatorEvents)
	{
		base.AssignCharacterController(player, controller, itemSelector, animatorEvents);

		RecoilControl.AssignedCharacterController(player, controller, itemSelector);
		Ballistics.AssignedCharacterController(player, controller, itemSelector);
		Trigger.AssignedCharacterController(player, controller, itemSelector);
		Magazine.AssignedCharacterController(player, controller, itemSelector);
	}

	private void UpdateFireAndReloadSpeedVariables()
	{
		// are values below zero but one of them isn't
		if (animationSpeedFiring > 0f || animationSpeedReload > 0f || animationSpeedReloadStart > 0f || animationSpeedReloadEnd > 0f)
			return;

		var overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();
		overrideController.GetOverrides(overrides);

		RetrieveAnimatorOverrideValue(overrides, "Empty_weapon_fire", ref animationSpeedFiring);
		RetrieveAnimatorOverrideValue(overrides, "Empty_weapon_reload", ref animationSpeedReload);
		RetrieveAnimatorOverrideValue(overrides, "Empty_weapon_start_reload", ref animationSpeedReloadStart);
		RetrieveAnimatorOverrideValue(overrides, "Empty_weapon_end_reload", ref animationSpeedReloadEnd);

	}

	private static void RetrieveAnimatorOverrideValue(List<KeyValuePair<AnimationClip, AnimationClip>> overrides, string id, ref float outVal)
	{
		foreach (var kvpair in overrides)
		{
			if (kvpair.Value != null && kvpair.Key.name == id)
			{
				outVal = kvpair.Value.length;
				return;
			}
		}
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnSlowMoChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnWeaponLevelChanged>(this);

		var owner = this.OwningPlayer;
		if (owner == null)
			return;
		var org = this.OrigPrefab;
		if (org == null)
			return;

		currentLevel = ZS_UpgradeManager.Currentlevel(owner.PlayerIdentity, org);
	}
	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnSlowMoChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnWeaponLevelChanged>(this);
	}
	protected void Update()
	{
		if (aimedGunAt > 0)
		{
			if (shotMade)
			{
				var timeToBegin = aimedGunAt + aimingToIdleTime;
				if (Time.time >= timeToBegin)
				{
					aimedGunAt = 0;
					SetAimGun(false);
					shotMade = false;
				}
			}
		}

		var count = tierMaterials.Length;
		if (count > 0)
		{
			var time = Time.time;
			for (int i = 0; i < count; ++i)
			{
				ref var it = ref tierMaterials[i];
				it.Update(time);
			}
		}
	}

	public override bool IsAvailable(ZS_PlayerControl activePlayer)
	{
		var selection = activePlayer.ItemSelection;

		var weapon = selection.GetWeapon(ZS_ItemSelector.WeaponSlot.Slot_1);
		if (weapon != null && weapon.ItemName() == ItemName())
			return false;

		weapon = selection.GetWeapon(ZS_ItemSelector.WeaponSlot.Slot_2);
		if (weapon != null && weapon.ItemName() == ItemName())
			return false;

		weapon = selection.GetWeapon(ZS_ItemSelector.WeaponSlot.Slot_3);
		if (weapon != null && weapon.ItemName() == ItemName())
			return false;

		return true;
	}

	[System.Serializable]
	struct WeaponTierMaterials
	{
		public MeshRenderer[] meshRenderers;
		public BundledObject_Material tier1;
		/// <summary>
		/// Get/Set Colour property
		/// </summary>
		[SerializeField]
		private DatabaseValueString colourName;
		[System.NonSerialized]
		public float startTime;
		[System.NonSerialized]
		public float endTime;
		[System.NonSerialized]
		public Material currentMaterial;
		[System.NonSerialized]
		public Material nextMaterial;

		private Material Mat(int level, ZS_WeaponBase weapon)
		{
			Material original = Object.Instantiate(tier1.Object);

			if (weapon.applyColourTints[level] && colourName != "")
			{
				original.SetColor(colourName, weapon.tierColourTints[level]);
			}

			return original;
		}

		public void SetLevel(int level, ZS_WeaponBase weapon)
		{
			if (currentMaterial == null)
			{
				currentMaterial = Mat(level, weapon);
				SetMaterial(currentMaterial);
			}
			else
			{
				if (nextMaterial != null)
					SetMaterial(currentMaterial = nextMaterial);

				nextMaterial = Mat(level, weapon);

				var time = Time.time;

				startTime = time;
				endTime = startTime + 0.25f;
			}
		}

		private void SetMaterial(Material m)
		{
			foreach (var it in meshRenderers)
				it.material = m;
		}

		public void Update(float time)
		{
			if (currentMaterial != null && nextMaterial != null)
			{
				var per = UnityUtilities.CalculatePercentage(time, startTime, endTime, false);
				if (per >= 1)
				{
					SetMaterial(nextMaterial);
					currentMaterial = nextMaterial;
					nextMaterial = null;
				}
				else
				{
					foreach (var it in meshRenderers)
					{
						it.material.Lerp(currentMaterial, nextMaterial, per);
					}
				}
			}
		}
	}


	[SerializeField]
	WeaponTierMaterials[] tierMaterials;

	private ZS_Behaviour_Base[] listOfEvents;
	private ZS_IWeaponFireController[] fireControllers;

	public float UnequipTime;
	public float EquipTime;

	private static AnimatorVariable kAnimatorAimGunName = "AimGun";
	private static AnimatorVariable kAnimatorFiring = "Firing";
	private static AnimatorVariable kReloadType_magazine = "ReloadTypeMagazine";
	private static AnimatorVariable kReloadType_bullet = "ReloadTypeBullet";
	private static AnimatorVariable kReloadMultiplier = "ReloadSpeedMultiplier";
	private static AnimatorVariable kReloadMultiplierStart = "StartReloadSpeedMultiplier";
	private static AnimatorVariable kReloadMultiplierEnd = "EndReloadSpeedMultiplier";

	private float animationSpeedReload = -1f;
	private float animationSpeedReloadStart = -1f;
	private float animationSpeedReloadEnd = -1f;
	private float animationSpeedFiring = -1f;


	[SerializeField]
	private float editor_Preview_CameraSize = 1f;

	[SerializeField]
	private Vector2Int editor_Preview_TextureQuality = new Vector2Int(512, 512);

	[SerializeField]
	private ZS_Vector3 editor_Preview_translation;

	[SerializeField]
	private ZS_Vector3 editor_Preview_rotation = new ZS_Vector3(0f, 0f, 0f);

	[SerializeField]
	private ZS_Vector3 editor_Preview_scale = Vector3.one;

	[SerializeField]
	private float editor_Preview_LightIntensity = 1f;

	public const string kDryFireEvent = "DryFire";
	public const string kFireEvent = "Fire";

	public const string kFireStartEvent = "Fire_FireStart";
	public const string kFireEndEvent = "Fire_FireEnd";

	public const string kReloadEvent = "Reload";
	public const string kReloadUnloadEvent = "Reload_Unload";
	public const string kReloadLoadEvent = "Reload_Load";
	public const string kReloadCockEvent = "Reload_Cock";

	private const string kEquipEvent = "Equip";
	public const string kEquipGrabEvent = "Equip_Grab";

	public UnityEventGCLess OnReloadCallback;
	public UnityEvent_bool AimChangeCallback = new UnityEvent_bool();

	ZS_Vector3 targetLocation;

	public void SetTargetLocation(ZS_Vector3 target)
	{
		targetLocation = target;
	}

	public override void OnEquipped()
	{
		base.OnEquipped();
		aimedGunAt = 0f;
		ItemSelector.WeaponAnimator.OverrideController(OverrideController);
		SetAimGun(false);
		SetFire(false);
		ItemSelector.Trigger_Draw();
		UpdateReloadSpeed();
		UpdateFireRate();
		UpdateTierMaterials();

		if (listOfEvents != null)
		{
			foreach (var eve in listOfEvents)
				eve.OnEquipped();
		}

		Ballistics.OnEquipped();
		RecoilControl.OnEquipped();
		Trigger.OnEquipped();
		Magazine.OnEquipped();
	}

	public override void OnUnequip()
	{
		base.OnUnequip();
		aimedGunAt = 0f;
		SetAimGun(false);

		Ballistics.OnUnequip();
		RecoilControl.OnUnequip();
		Trigger.OnUnequip();
		Magazine.OnUnequip();

		if (listOfEvents != null)
		{
			foreach (var eve in listOfEvents)
				eve.OnUnequip();
		}
	}

	public void EnableBerserkMode(bool enable, float damage)
	{
		var bal = Ballistics;
		if (bal != null)
			bal.EnableBerserkMode(enable, damage);
	}

	private void UpdateFireRate()
	{
		var wep = this.ItemSelector;
		if (wep == null)
			return;

		UpdateFireAndReloadSpeedVariables();
		var selector = wep.WeaponAnimator;
		var fireSpeed = animationSpeedFiring / Trigger.ShotDelay();

		fireSpeed *= fireRateModifier;
		selector.SetTargetFireSpeed(fireSpeed);

	}
	private void UpdateReloadSpeed()
	{
		var wep = this.ItemSelector;
		if (wep == null)
			return;

		UpdateFireAndReloadSpeedVariables();

		var animEvent = wep.AnimatorEvents;

		animEvent.SetBool(kReloadType_magazine, false);

		float slowMoAffect = 1f;

		if( SingletonBase<ZS_SlowMoManager>.Instance != null )
		{
			slowMoAffect = 1f / SingletonBase<ZS_SlowMoManager>.Instance.CurrentTimeScale;
		}

		switch (Magazine.ReloadType)
		{
			case EReloadType.MagazineReload:
				var r = animationSpeedReload / Magazine.ReloadTimes();
				animEvent.SetFloat(kReloadMultiplier, r * slowMoAffect);
				animEvent.SetBool(kReloadType_magazine, true);
				animEvent.SetBool(kReloadType_bullet, false);
				break;
			case EReloadType.BulletReload:
				animEvent.SetFloat(kReloadMultiplier, animationSpeedReload / Magazine.ReloadTimes() * slowMoAffect);
				animEvent.SetFloat(kReloadMultiplierStart, animationSpeedReloadStart / Magazine.StartReloadTime * slowMoAffect);
				animEvent.SetFloat(kReloadMultiplierEnd, animationSpeedReloadEnd / Magazine.EndReloadTime * slowMoAffect);

				animEvent.SetBool(kReloadType_bullet, true);
				animEvent.SetBool(kReloadType_magazine, false);
				break;
			default:
				throw new System.NotImplementedException(Magazine.ReloadType.ToString());
		}

	}

	public virtual void FirePrimary(ZS_WeaponTrigger.TriggerState triggerState)
	{
		SetTrigger(triggerState);

		switch (triggerState)
		{
			case ZS_WeaponTrigger.TriggerState.Pressed:
				aimedGunAt = 0f;
				if (!aimingGun)
				{
					SetAimGun(true);
				}
				SetFire(true);
				break;
			case ZS_WeaponTrigger.TriggerState.Released:
				Ballistics.FireReleased();
				aimedGunAt = Time.time;
				StoppingLogic();
				break;
			default:
				throw new System.NotImplementedException();
		}
	}
	public virtual void FireSecondary(ZS_WeaponTrigger.TriggerState triggerState)
	{
	}
	private void SetTrigger(ZS_WeaponTrigger.TriggerState triggerState)
	{
		RecoilControl.SetTrigger(triggerState);
		Ballistics.SetTrigger(triggerState);
		Trigger.SetTrigger(triggerState);
		Magazine.SetTrigger(triggerState);
	}

	private bool IsFiringAllowed()
	{
		foreach (var controller in fireControllers)
		{
			if (!controller.IsFiringAllowed())
				return false;
		}

		return true;
	}

	public void OnEvent_Fire()
	{
		if (!IsEquipped)
			return;

		var trig = Trigger;
		var mag = Magazine;

		if (trig.ShouldStop() && shotMade)
			return;

		if (!trig.CanFire())
			return;
		if (!mag.Loaded())
			return;

		if (!IsFiringAllowed())
			return;
		var rot = GunBarrelConstraintTransform;
		trig.Trigger();
		mag.Fired();
		var balistics = Ballistics;
		balistics.PreFire();
		if (OwningPlayer.PlayerIdentity.IsCurrent)
		{
			var theCharacterControl = CharacterControl;
			balistics.Fire(OwningPlayer, theCharacterControl.gameObject, theCharacterControl.GetFaction, rot.position, targetLocation, rot.forward);
		}

		OnEvent_FireInternal();
	}
	private void OnEvent_FireInternal()
	{
		if (!shotMade)
			shotMade = true;

		if (listOfEvents != null)
		{
			foreach (var eve in listOfEvents)
				eve.OnEvent(kFireEvent);
		}
	}
	public void OnEvent_DryFire()
	{
		if (listOfEvents != null)
		{
			foreach (var eve in listOfEvents)
				eve.OnEvent(kDryFireEvent);
		}
	}
	public void OnEvent_Reload()
	{
		if (listOfEvents != null)
		{
			foreach (var eve in listOfEvents)
				eve.OnEvent(kReloadEvent);
		}
	}
	public void OnEventState_Reload(string state)
	{
		if (listOfEvents != null)
		{
			var DryFire = "Reload_" + state;
			foreach (var eve in listOfEvents)
				eve.OnEvent(DryFire);
		}
	}

	public void OnEventState_Equip(string state)
	{
		if (listOfEvents != null)
		{
			var DryFire = "Equip_" + state;
			foreach (var eve in listOfEvents)
				eve.OnEvent(DryFire);
		}
	}

	public void OnEventState_Fire(string state)
	{
		if (listOfEvents != null)
		{
			var DryFire = "Fire_" + state;
			foreach (var eve in listOfEvents)
				eve.OnEvent(DryFire);
		}
	}

	private void StoppingLogic()
	{
		var trig = Trigger;
		var mag = Magazine;

		var stop = false;
		var reload = false;

		if (mag.DoesNeedReloading())
		{
			reload = true;
			stop = true;
		}
		else if (mag.StoredAmmo == 0 && mag.CurrentAmmo == 0 && !Magazine.IsInfinite)
		{
			stop = true;
		}
		else if (trig.ShouldStop() && shotMade)
		{
			stop = true;
		}

		if (stop)
		{
			SetFire(false);
			Ballistics.FireReleased();
		}

		if (reload)
		{
			Reload();
		}
	}

	public override bool CanReload()
	{
		return Magazine.IsInfinite || Magazine.StoredAmmo > 0;
	}
	public void ForceReload()
	{
		var mag = this.Magazine;
		if (!mag.IsReloading && mag.CanReload())
			mag.ForceReload();
	}
	public override void Reload()
	{
		base.Reload();
		OnReloadCallback.Invoke();

		var mag = Magazine;
		if (!mag.IsReloading && mag.CanReload())
			mag.Reload();
		Ballistics.FireReleased();
	}

	public void SetAimGun(bool aim)
	{
		aimingGun = aim;
		this.AnimatorEvents.SetBool(kAnimatorAimGunName, aim);
		AimChangeCallback.Invoke(aimingGun);
	}

	private void SetFire(bool firing)
	{
		this.AnimatorEvents.SetBool(kAnimatorFiring, firing);
	}

	public float GetStat_Damage(int level)
	{
		return Ballistics.TotalDamage(level);
	}
	public int GetStat_MaxAmmo(int level)
	{
		return Magazine.MagazineSizes(level);
	}
	public float GetStat_ReloadSpeed(int level)
	{
		return Magazine.ReloadTimes(level);
	}
	public float GetStat_ShotsPerSecond(int level)
	{
		return Trigger.ShotsPerSecond(level);
	}
	public float GetStat_Range(int level)
	{
		return Ballistics.Range(level);
	}

	private static void UpdateConstraint(Transform helperTransform, ZS_SetPositionAndRotationFromTarget newConstraint, ref ZS_SetPositionAndRotationFromTarget oldConstraint)
	{
		if (newConstraint == null)
		{
			Debug.LogException("newConstraint can't be null, fix it", Debug.ErrorSeverity.Forced);
			return;
		}

		if (helperTransform != null)
		{
			oldConstraint = newConstraint;
			oldConstraint.Target = helperTransform;
			oldConstraint.constraintActive = true;
		}
		else
		{
			oldConstraint = null;
			newConstraint.constraintActive = false;
		}
	}


	public void ApplyConstraints(ZS_SetPositionAndRotationFromTarget gunBarrelConstraint, ZS_SetPositionAndRotationFromTarget bulletEjectConstraint, ZS_SetPositionAndRotationFromTarget magazineEjectConstraint)
	{
		UpdateConstraint(helperBarrelEnd, gunBarrelConstraint, ref this.gunBarrelConstraint);
		UpdateConstraint(helperBulletEject, bulletEjectConstraint, ref this.bulletEjectConstraint);
		UpdateConstraint(helperMagazineEject, magazineEjectConstraint, ref this.magazineEjectConstraint);

	}

	void ZS_IOnSlowMoChanged.OnSlowMoChanged(float gameSpeed)
	{
		UpdateReloadSpeed();
	}

	void ZS_IOnWeaponLevelChanged.OnWeaponLevelChanged(PlayerIdentity playerIdentity, ZS_WeaponBase weapon, int previousLevel, int newLevel)
	{
		if (weapon != this.OrigPrefab)
			return;

		var owner = this.OwningPlayer;

		if (owner != null && owner.PlayerIdentity != playerIdentity)
			return;

		currentLevel = newLevel;
		if (this.ItemSelector != null)
		{
			UpdateReloadSpeed();
			UpdateFireRate();
		}
		UpdateTierMaterials();
	}

	private void UpdateTierMaterials()
	{
		int count = tierMaterials.Length;

		if (count > 0)
		{
			var currentLevel = CurrentLevel;
			for (int i = 0; i < count; ++i)
			{
				ref var it = ref tierMaterials[i];
				it.SetLevel(currentLevel, this);
			}
		}

	}
}
