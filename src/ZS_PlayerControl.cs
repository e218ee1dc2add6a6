/*
 * Runs a player character's gameplay state apart from raw movement input. It tracks stacking
 * disables (prisoner pounce, tentacle pull, berserker throw) by the owners applying them, and
 * eases an aim target object toward the requested aim while keeping it outside a minimum radius.
 * It regenerates health during the build phase once enough time has passed since the last damage.
 * It drives two SkillCooldown timers, berserk and invulnerability: a health drop can start
 * berserk, and on the host the damage-modifier hook can turn a lethal hit into invulnerability.
 * Each timer transition drives blink colours, audio, local aura effects and global callbacks.
 * Awake must run first, because it builds the disable table, creates the support-ability instances
 * and hooks the damage modifier. Turret attach and detach, support-ability purchases and death
 * handling are also routed through this class.
 */
using System;
using System.Collections.Generic;
using Effects;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.Profiling;
using UnityEngine.Rendering;

[RequireComponent(typeof(ZS_CharacterControl))]
public class ZS_PlayerControl : ZS_MonoBehaviour, ZS_IDisable, ZS_EffectsManager.ZS_IEffect, ZS_IOnCharacterDied, ZS_IOnPlayerBodyChanged, ZS_IEffect_Acid, ZS_IOnBerserkerThrow, ZS_IOnChangeHealth, ZS_IOnWaveStatusChanged, ZS_INunScream, ZS_IOnPlayerActivateSupportAbilityPlaneRun
{
    /// <summary>
    /// Blink colour that InvulnerabilityStateChange turns on while invulnerability is Enabled and
    /// off on any other transition.
    /// </summary>
    public static readonly Color kInvincibilityColour = Color.yellow;
    /// <summary>
    /// Blink colour that BerserkStateChange turns on while berserk is Enabled.
    /// </summary>
    public static readonly Color kBerserkColour = Color.red;

    #region Data Structures
    /// <summary>
    /// One entry per disable kind. references holds the owners currently applying that kind.
    /// SetDisable fires onDisableStart when an add makes the count 1, and onDisableEnd when a
    /// removal leaves it at 0.
    /// </summary>
    [Serializable]
    private struct DisableStruct
    {
        public Action<ZS_PlayerControl> onDisableStart;
        public Action<ZS_PlayerControl> onDisableEnd;

        /// <summary>
        /// Animator bool passed by ref to CharacterReceiver.SetDisableType; it is true while the
        /// entry has any owner.
        /// </summary>
        public AnimatorVariable animationName;
        /// <summary>
        /// Key that SetDisable compares against its disableType argument to find this entry.
        /// </summary>
        public string disableType;

        /// <summary>
        /// The same owner added twice is counted twice, and each removal drops one occurrence. A
        /// null owner is allowed; the berserker throw uses it.
        /// </summary>
        public List<ZS_IDisableOwner> references;

        public DisableStruct(string animationName, string disableType,
            Action<ZS_PlayerControl> onDisableStart=null,
            Action<ZS_PlayerControl> onDisableEnd=null)
        {
            this.onDisableStart = onDisableStart;
            this.onDisableEnd = onDisableEnd;

            this.animationName = animationName;
            this.disableType = disableType;

            // Each entry gets its own list. A default DisableStruct has a null list, which is why
            // HasActiveDisabler checks for null.
            this.references = new List<ZS_IDisableOwner>();
        }
    }
    #endregion

    #region Diving

    [SerializeField] private Diving diving = new Diving()
                                             {
                                                 diveDistance = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f),
                                                 isDiving = true,
                                                 duration = 1,
                                                 distance = 1,
                                                 diveLeft = 0.0f
                                             };

    [Serializable]
    private struct Diving
    {
        #region Fields
        [Tooltip("Defines the distance(0.0-1.0) the character is gonna travel during it's dive")]
        public AnimationCurve diveDistance;

        [Tooltip("Time it takes to take the entire dive")]
        public float duration;
        [Tooltip("Distance to travel throughout the dive")]
        public float distance;

        [HideInInspector] public float diveLeft;
        [HideInInspector] public bool isDiving;

        #endregion
    }

    #endregion

    public bool IsDiving => false;

    private string playerName = "Player";
    public string PlayerName => playerName;

    [SerializeField] private float movementSpeed = 1f;

    /// <summary>
    /// The base speed is multiplied by the movement-speed skill value for the owning player. For
    /// example, a base of 1 with a skill value of 1.5 gives 1.5.
    /// </summary>
    public float MovementSpeed => movementSpeed * skillIncreaseMovementSpeed.Value(CharacterControl.Owner);

    [SerializeField] private float sprintingModifier = 2f;
    public float SprintingModifier => sprintingModifier;

    [SerializeField] private Transform gunTransform;
    public Transform GunTransform => gunTransform;

    private bool isDead;

    #region Disabler enumeration

    /// <summary>
    /// Returns true as soon as any disable kind has at least one owner. Entries that Awake has not
    /// yet built are skipped through the null check.
    /// </summary>
    public bool HasActiveDisabler()
    {
        for (int i = 0; i < disableTracker.Length; i++)
        {
            if (this.disableTracker[i].references != null && this.disableTracker[i].references.Count > 0)
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Support Abilities

    /// <summary>
    /// Holds at most one instance per item name: both SupportAbilityBought and
    /// ActivateSupportAbility match entries by ItemName(). Instances are parented under this
    /// player.
    /// </summary>
    private List<ZS_SupportAbility> supportAbilities = new List<ZS_SupportAbility>();
    public List<ZS_SupportAbility> SupportAbilities => this.supportAbilities;

    #endregion

    #region Skills

    [SerializeField] private ZS_Skill_BerserkHelper      skillBerserk                  = new ZS_Skill_BerserkHelper(true);
    /// <summary>
    /// Gives the base max health used by UpdateMaxHealth before the per-ten-waves bonus is added.
    /// </summary>
    [SerializeField] private ZS_Skill_IncreaseHelper     skillIncreasedHealth          = new ZS_Skill_IncreaseHelper(true, 100f);
    [SerializeField] private ZS_Skill_IncreaseHelper     skillIncreaseMovementSpeed    = new ZS_Skill_IncreaseHelper(true, 1f);
    [SerializeField] private ZS_Skill_InvulnerabilityHelper      skillInvulnerability          = new ZS_Skill_InvulnerabilityHelper(true);
    /// <summary>
    /// Value added to max health once for each full 10 waves, as computed in UpdateMaxHealth.
    /// </summary>
    [SerializeField] private ZS_Skill_IncreaseHelper     skillIncreaseMaxHealthForWaves = new ZS_Skill_IncreaseHelper(true, 0);
    /// <summary>
    /// Read in OnPlayerBodyChanged and stored as Health.DamageModifier.
    /// </summary>
    [SerializeField] private ZS_Skill_IncreaseHelper     skillIncreasedArmour          = new ZS_Skill_IncreaseHelper(false, 1f);

    #endregion

    #region Targeting
    /// <summary>
    /// Divisor for the per-frame lerp factor. With 0.1 and a frame time of 0.02 s, the target moves
    /// 20% of the remaining gap each frame.
    /// </summary>
    [SerializeField] private float    targetObjectMovementDampness = 0.1f;
    /// <summary>
    /// Smoothed position that Update writes to targetObject each frame.
    /// </summary>
    private                  ZS_Vector3 targetObjectPosition         = ZS_Vector3.zero;

    /// <summary>
    /// Raw aim point set by SetTargetObjectTo. Update eases toward it, and the plane-run handler
    /// uses it directly.
    /// </summary>
    protected ZS_Vector3 actualTargetObjectPosition { get; private set; }

    /// <summary>
    /// Radius around centreTransform that the aim point is not allowed to enter. A point inside it
    /// is flattened to the centre's height and pushed out to exactly this distance.
    /// </summary>
    [SerializeField] private float minDistanceToAim = 2f;

    [SerializeField] private Transform targetObject;
    #endregion

    #region Components
    [SerializeField][HideInInspector] private CachedComponent<ZS_CharacterControl> characterControl;

    public ZS_CharacterControl CharacterControl => characterControl.GetComponent;

    public ZS_CharacterMaterialBlink CharacterMaterialBlink => characterMaterialBlink.GetComponent;

    [SerializeField][HideInInspector] private CachedComponent<ZS_CharacterMaterialBlink> characterMaterialBlink;

    /// <summary>
    /// The CachedComponent wrappers are created here, at construction, so the property getters have
    /// a wrapper to read before Awake runs.
    /// </summary>
    public ZS_PlayerControl()
    {
        characterControl = new CachedComponent<ZS_CharacterControl>(this, ESourceOfCachedComponent.Self, true, true, false, false);
        characterMaterialBlink = new CachedComponent<ZS_CharacterMaterialBlink>(this, ESourceOfCachedComponent.Self, true, true, false, false);
    }

    public ZS_Health Health
    {
        get
        {
            return CharacterControl.Health;
        }
    }

    public AnimatorEvents AnimatorEvents
    {
        get { return CharacterControl.AnimatorEvents; }
    }

    [SerializeField] private ZS_EquipmentSelector equipmentSelector;

    public ZS_EquipmentSelector EquipmentSelector
    {
        get
        {
            return this.equipmentSelector;
        }
    }

    public ZS_ItemSelector ItemSelection
    {
        get
        {
            return CharacterControl.ItemSelection;
        }
    }

    public ZS_EffectsManager EffectsManager
    {
        get
        {
            return CharacterControl.EffectsManager;
        }
    }

    /// <summary>
    /// Set from the body in OnPlayerBodyChanged. Until it is set, Update logs an exception and
    /// skips aiming each frame.
    /// </summary>
    private Transform centreTransform;

    #endregion

    #region Control

    /// <summary>
    /// When true, FixedUpdate sends zero movement every physics step. It does not skip idle
    /// healing.
    /// </summary>
    private bool stopped;

    public bool Stopped
    {
        get
        {
            return this.stopped;
        }
        set
        {
            this.stopped = value;
        }
    }

    #endregion

    #region Turret Stuff
    /// <summary>
    /// Set by EnterTurret and cleared by ExitTurret; a non-null value means the player is on that
    /// turret.
    /// </summary>
    protected ZS_BuildingUsableTurret activeTurret;

    public bool IsOnTurret => activeTurret != null;

    public GlobalLocalCallbackSystem<ZS_IOnPlayerStateChangeTurret> OnPlayerStateChangeTurret;
    #endregion

    #region Health issues

    #region Idle Healing

    [SerializeField] private IdleHealing idleHealing;
    [Serializable]
    class IdleHealing
    {
        public ZS_PooledParticleSystem prefabHealingEffect;

        [NonSerialized]
        public ZS_PooledParticleSystem healingEffect;

        [NonSerialized]
        public bool healing;
        /// <summary>
        /// Stamped with Time.time on each health drop in OnChangeHealth. FixedUpdate compares it
        /// against Time.fixedTime plus delayUntilHealing.
        /// </summary>
        [NonSerialized]
        public float lastDamageTaken;

        public ZS_AudioController healingSoundController;

        /// <summary>
        /// Health restored per second while healing. At a fixed step of 0.02 s, 10 per second adds
        /// 0.2 per step.
        /// </summary>
        public float healingRatePerSecond = 10;
        public float delayUntilHealing = 10;
        public float lowHealthPitch = 1f;
        public float healingPitch = 2f;

        /// <summary>
        /// Health at or below this value makes the low-health cue audible, but only while not
        /// idle-healing.
        /// </summary>
        public float lowHealthThreshold = 25f;
    };
#endregion

    #endregion

    #region Special Skills And Cooldowns

    /// <summary>
    /// These read the one sound controller shared by the healing cue and the low-health cue.
    /// </summary>
    public bool IsHealingSoundBeingPlayed => this.idleHealing.healingSoundController.IsPlayingAndAudible;
    public float CurrentHealingSoundPosition => this.idleHealing.healingSoundController.Position;
    public float CurrentHealingSoundLength => this.idleHealing.healingSoundController.Length;

    public bool IsInElevator { get; internal set; }

    #region Berserk Helper
    public ZS_Skill_Berserk BerserkSkill
    {
        get
        {
            return skillBerserk.Skill;
        }
    }

    public ZS_Skill_BerserkHelper.Values BerserkSkillValues(PlayerIdentity owner)
    {
        return skillBerserk.Value(owner);
    }

    public bool BerserkModeWaitingCooldown => this.berserkCooldown.isCooldown;
    public SkillCooldown BerserkCooldown
    {
        get
        {
            return berserkCooldown;
        }
    }
    #endregion

    #region Invulnerability Helper
    public ZS_Skill_Invulnerability InvulnerabilitySkill
    {
        get
        {
            return skillInvulnerability.Skill;
        }
    }

    public ZS_Skill_InvulnerabilityHelper.Values InvulnerabilitySkillValues(PlayerIdentity owner)
    {
        return skillInvulnerability.Value(owner);
    }

    public bool InvulnerableWaitingCooldown => this.invulnerableCooldown.isCooldown;
    public SkillCooldown InvulnerableCooldown
    {
        get
        {
            return invulnerableCooldown;
        }
    }
    #endregion

    #region Cooldown Control
    /// <summary>
    /// Timeline of a timed skill: active from timeStart to timeEnd, then cooling down until
    /// timeCooldown. isEnabled outranks isCooldown when CurrentState is read.
    /// </summary>
    [Serializable]
    public struct SkillCooldown
    {
        public float timeStart;
        public float timeEnd;
        public float timeCooldown;
        public bool isEnabled;
        public bool isCooldown;

        public enum EState
        {
            Enabled,
            Cooldown,
            None,
        }

        public EState CurrentState
        {
            get
            {
                if (isEnabled)
                {
                    return EState.Enabled;
                }
                else if (isCooldown)
                {
                    return EState.Cooldown;
                }
                return EState.None;
            }
        }

        /// <summary>
        /// Makes at most one transition per call. Example: enabled at t=10 with a 5 s run time and
        /// a 20 s cooldown gives timeEnd 15 and timeCooldown 35. A call at t=16 returns Cooldown
        /// and a call at t=36 returns None. Ending the active phase uses &lt;=, but ending the
        /// cooldown needs a strictly later time.
        /// </summary>
        public EState Update()
        {
            var currState = this.CurrentState;

            switch (currState)
            {
                case EState.Enabled:
                    if (this.timeEnd <= Time.time)
                    {
                        this.isCooldown = true;
                        this.isEnabled = false;
                        return EState.Cooldown;
                    }
                    break;
                case EState.Cooldown:
                    if (Time.time > this.timeCooldown)
                    {
                        this.isCooldown = false;
                        return EState.None;
                    }

                    break;
            }
            return currState;
        }

        /// <summary>
        /// With enable false, only isEnabled is cleared. isCooldown and the times are left as they
        /// were, so the state becomes Cooldown or None depending on isCooldown.
        /// </summary>
        public void Enable(bool enable, float startTime, float runTime, float cooldown)
        {
            this.isEnabled = enable;
            if (enable)
            {
                this.timeStart = startTime;
                this.timeEnd = this.timeStart + runTime;
                this.timeCooldown = this.timeEnd + cooldown;
            }
        }

        /// <summary>
        /// Sets both flags straight from the requested state and restarts the timeline at
        /// Time.time, even when the requested state is None.
        /// </summary>
        public void SetState(EState state, float runTime, float cooldown)
        {
            this.isEnabled = state == EState.Enabled;
            this.isCooldown = state == EState.Cooldown;

            this.timeStart = Time.time;
            this.timeEnd = this.timeStart + runTime;
            this.timeCooldown = this.timeEnd + cooldown;
        }
    }

    [SerializeField] private AudioCollection audioCollectionBerserk;
    [SerializeField] private AudioCollection audioCollectionInvcibility;
    [SerializeField] private ZS_AudioController ultiAudioController;

    /// <summary>
    /// Both timers start with both flags false, which reads as None, so Update does not tick them
    /// until a skill is applied.
    /// </summary>
    private SkillCooldown berserkCooldown;
    private SkillCooldown invulnerableCooldown;

    #endregion
    #endregion

    #region static AnimatorProperties
    /// <summary>
    /// Animator parameters passed by ref to the animator helpers when death and turret use change.
    /// </summary>
    private static AnimatorVariable kAnimatorIsDead = "IsDead";
    private static AnimatorVariable kAnimatorIsUsingTurret = "IsUsingTurret";
    #endregion

    #region Interface Methods

    #region CallbackSystem
    public CallbackSystem<ZS_IOnPlayerGetDisabled> OnPlayerGetDisabled;
    public CallbackSystem<ZS_IOnPlayerActivateSupportAbilityPlaneRun> OnPlayerActivateSupportAbilityPlaneRun;
    #endregion

    #region ZS_IDisable
    /// <summary>
    /// Exactly three kinds. Awake fills every index, and SetDisable only handles the disableType
    /// strings stored here.
    /// </summary>
    private DisableStruct[] disableTracker = new DisableStruct[3];

    #region MonoBehaviour Methods
    /// <summary>
    /// The disable table is built before registering as a ZS_IDisable receiver, so any SetDisable
    /// call that arrives already finds its entries.
    /// </summary>
    protected virtual void Awake()
    {
        this.disableTracker[0] = new DisableStruct("IsPrisonerDisable", "prisoner-pounce", this.OnPrisonerDisableStart, this.OnPrisonerDisableEnd);
        this.disableTracker[1] = new DisableStruct("IsTentacleDisable", "tentacle-pull", this.OnTentacleDisableStart, this.OnTentacleDisableEnd);
        this.disableTracker[2] = new DisableStruct("IsBerserkerThrow", "berserker_throw", this.OnThrowingDisableStart, this.OnThrowingDisableEnd);

        EffectsManager.RegisterReceiver<ZS_IDisable>(this);

        // Each globally known support ability is added with quantity 0. Later purchases therefore
        // take the increment branch of SupportAbilityBought instead of creating new instances.
        var supportAbilities = ZS_GlobalList.GetAllSupportAbilities();
        foreach (var ability in supportAbilities)
        {
            SupportAbilityBought(ability, 0);
        }

        CharacterControl.OnPlayerBodyChanged.Register(this);
        OnPlayerActivateSupportAbilityPlaneRun.Register(this);

        this.EffectsManager.RegisterReceiver<ZS_IEffect_Acid>(this);
        this.EffectsManager.RegisterReceiver<ZS_IOnBerserkerThrow>(this);

        // Every incoming damage value passes through OnApplyHealthModifier before it is applied.
        this.Health.ApplyDamageModifier = this.OnApplyHealthModifier;
    }

    protected virtual void OnEnable()
    {
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnWaveStatusChanged>.Register(this);
        ZS_PlayerManagerClient.RegisterPlayer(this);

        Health.OnHealthChanged.Register(this);
        CharacterControl.callback_OnCharacterDied.Register(this);

        // A pooled healing particle effect is spawned under the player on each enable. Its local
        // position and rotation are reset to the player's origin.
        this.idleHealing.healingEffect = ZS_GlobalPoolingSystem.SpawnPrefab<ZS_PooledParticleSystem>(this.idleHealing.prefabHealingEffect, this.transform);
        this.idleHealing.healingEffect.transform.localPosition = Vector3.zero;
        this.idleHealing.healingEffect.transform.localRotation = Quaternion.identity;

        this.EffectsManager.RegisterReceiver<ZS_INunScream>(this);
    }

    /// <summary>
    /// Also called directly from OnCharacterDied, so a dead player leaves the wave, player-manager,
    /// death and nun-scream callbacks straight away.
    /// </summary>
    protected virtual void OnDisable()
    {
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnWaveStatusChanged>.Unregister(this);
        ZS_PlayerManagerClient.UnregisterPlayer(this);

        CharacterControl.callback_OnCharacterDied.Unregister(this);
        this.EffectsManager.UnregisterReceiver<ZS_INunScream>(this);

        // Aura effects are screen effects, so they are cleared only when this player is the local
        // one.
        if(CharacterControl.Owner.IsCurrent)
            DisableAuraEffects();
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    /// <summary>
    /// Idle healing starts in the build phase once health is below full and delayUntilHealing has
    /// passed since the last damage. For example, with a 10 s delay and damage at t=30, healing
    /// starts at t=40. Leaving the build phase or reaching full health stops it.
    /// </summary>
    protected void FixedUpdate()
    {
        var health = Health;
        if (health.IsDead)
        {
            return;
        }

        if (Stopped)
        {
            CharacterControl.MovePlayer(ZS_Vector2.zero);
        }

        if (ZS_WaveSystemClient.Instance.CurrentWaveState == EWaveState.BuildPhase && health.HealthPerc < 1f)
        {
            if (!idleHealing.healing)
            {
                if (Time.fixedTime >= idleHealing.lastDamageTaken + idleHealing.delayUntilHealing)
                {
                    HealingEffectStart();
                }
            }
        }
        else if (idleHealing.healing)
        {
            HealingEffectStop();
        }

        // This also runs in the same step that HealingEffectStart sets healing, so the first tick
        // heals immediately.
        if (idleHealing.healing)
        {
            health.Heal(Time.fixedDeltaTime * idleHealing.healingRatePerSecond);
        }
    }

    /// <summary>
    /// Reports the transition under the current player's identity, and passes zero run time and
    /// cooldown because only the state changed.
    /// </summary>
    private void UpdateInvulnerAbility()
    {
        var prevState = this.invulnerableCooldown.CurrentState;
        var newState = this.invulnerableCooldown.Update();

        if (prevState != newState)
        {
            InvulnerabilityStateChange(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity, prevState, newState, 0, 0);
        }
    }

    /// <summary>
    /// Passes zero damage, run time and cooldown, so an Enabled-to-Cooldown transition calls
    /// EnableBerserkMode(false, 0).
    /// </summary>
    private void UpdateBerserkAbility()
    {
        var prevState = this.berserkCooldown.CurrentState;
        var newState = this.berserkCooldown.Update();

        if (prevState != newState)
        {
            BerserkStateChange(prevState, newState, 0, 0, 0);
        }
    }

    /// <summary>
    /// The local owner advances both cooldowns. The host also advances a remote player's
    /// invulnerability, since the host is the one that triggers it.
    /// </summary>
    protected virtual void Update()
    {
        var owner = this.CharacterControl.Owner;
        if (owner.IsCurrent)
        {
            if (this.berserkCooldown.CurrentState != SkillCooldown.EState.None)
                UpdateBerserkAbility();

            if (this.invulnerableCooldown.CurrentState != SkillCooldown.EState.None)
                UpdateInvulnerAbility();

        }
        else if(PlatformIntegrationBase.Matchmaking.AreWeHost && invulnerableCooldown.CurrentState != SkillCooldown.EState.None)
        {
            UpdateInvulnerAbility();
        }

        


        // Everything below moves the aim target. It is skipped for a dead or missing health, and
        // when either transform is not yet assigned.
        ZS_Health health = Health;
        if (health == null || health.IsDead)
        {
            return;
        }


        if (this.centreTransform == null)
        {
            DebugWrapper.LogException("centreTransform  == null");
            return;
        }

        if (this.targetObject == null)
        {
            DebugWrapper.LogException("targetObject  == null");
            return;
        }

        // Example: with the centre at (0,1,0), a raw aim of (0.5,0,0) and a radius of 2, the aim
        // is flattened to (0.5,1,0) and pushed out to (2,1,0).
        var targetPos = actualTargetObjectPosition;
        ZS_Vector3 currentPos = this.centreTransform.position;
        if ((currentPos - targetPos).magnitude <= minDistanceToAim)
        {
            targetPos.y = currentPos.y;
            targetPos = currentPos - (currentPos - targetPos).normalized * minDistanceToAim;
        }

        // Lerp changes targetObjectPosition in place, using a factor of frame time divided by the
        // dampness.
        this.targetObjectPosition.Lerp(targetPos, Time.deltaTime / this.targetObjectMovementDampness);

        // The check is repeated after smoothing because the interpolated point can pass through
        // the radius even when both ends lie outside it.
        if ((currentPos - this.targetObjectPosition).magnitude <= minDistanceToAim)
        {
            this.targetObjectPosition.y = currentPos.y;
            this.targetObjectPosition = currentPos - (currentPos - this.targetObjectPosition).normalized * minDistanceToAim;
        }

        this.targetObject.position = this.targetObjectPosition;
    }
    #endregion
    #endregion

    /// <summary>
    /// Shared start action for all three disable kinds: the held item is put away and any turret is
    /// forcibly left.
    /// </summary>
    private void OnDisableCommonStart(ZS_PlayerControl player)
    {
        this.CharacterControl.ItemSelection.UnEquip();

        if (IsOnTurret)
        {
            this.activeTurret.ForceDetach();
        }
    }

    /// <summary>
    /// isDead is set in OnCharacterDied, so a disable that ends after death does not re-equip the
    /// item.
    /// </summary>
    private void OnDisableCommonEnd(ZS_PlayerControl player)
    {
        if (!this.isDead)
        {
            this.CharacterControl.ItemSelection.Equip();
        }
    }

    /// <summary>
    /// Each disable kind has its own start and end delegates in the table, but all three currently
    /// forward to the common actions.
    /// </summary>
    private void OnTentacleDisableStart(ZS_PlayerControl player)
    {
        OnDisableCommonStart(player);
    }

    private void OnTentacleDisableEnd(ZS_PlayerControl player)
    {
        OnDisableCommonEnd(player);
    }

    private void OnThrowingDisableStart(ZS_PlayerControl player)
    {
        OnDisableCommonStart(player);
    }

    private void OnThrowingDisableEnd(ZS_PlayerControl player)
    {
        OnDisableCommonEnd(player);
    }


    private void OnPrisonerDisableStart(ZS_PlayerControl player)
    {
        OnDisableCommonStart(player);
    }

    private void OnPrisonerDisableEnd(ZS_PlayerControl player)
    {
        OnDisableCommonEnd(player);
    }


    #region Dive Functionality
    public void Dive()
    {
    }
    #endregion

    #region Targeting Functionality
    /// <summary>
    /// Only the raw aim is stored here; Update eases the visible target toward it each frame.
    /// </summary>
    public void SetTargetObjectTo(ZS_Vector3 position)
    {
        this.actualTargetObjectPosition = position;
    }
    #endregion

    /// <summary>
    /// Finds the owned instance with the same item name, activates it, and lowers its quantity by
    /// one. It then reports the before and after quantities, but only if a listener wants the
    /// callback.
    /// </summary>
    public void ActivateSupportAbility(ZS_SupportAbility prefab)
    {
        ZS_SupportAbility ability = null;

        foreach (var item in this.supportAbilities)
        {
            if (item.ItemName() == prefab.ItemName())
            {
                ability = item;
                break;
            }
        }

        ability.Activate();

        var prevValue = ability.Quantity;
        ability.IncreaseQuantityBy(-1);
        var afterValue = ability.Quantity;

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnSupportAbilityQuantityChanged>.ShouldCall())
        {
            ZS_IOnSupportAbilityQuantityChangedHelper.Call(this, ability, prevValue, afterValue);
        }
    }

    /// <summary>
    /// The plane run is made at the player's aim, its strip heading the way the player faces.
    /// </summary>
    void ZS_IOnPlayerActivateSupportAbilityPlaneRun.OnPlayerActivateSupportAbilityPlaneRun(ZS_SupportAbilityPlaneRun supportAbility)
    {
        ZS_PlaneRun planeRun = Instantiate(supportAbility.PlaneRunPrefab);
        planeRun.SetStartPosition(CharacterControl.OwningPlayer, actualTargetObjectPosition);
        planeRun.SetTargetPosition(actualTargetObjectPosition + (ZS_Vector3)transform.forward);
        planeRun.StartBarrage();
    }

    /// <summary>
    /// If an instance with the prefab's item name exists, its quantity is raised and the change is
    /// reported; for example, buying 3 when holding 2 reports 2 to 5. Otherwise a new instance is
    /// created, parented here, initialised with quantityBought, and announced.
    /// </summary>
    public void SupportAbilityBought(ZS_SupportAbility prefab, int quantityBought)
    {
        bool addNew = true;
        ZS_SupportAbility saveSpot = null;
        foreach (var item in this.supportAbilities)
        {
            if (item.ItemName() == prefab.ItemName())
            {
                saveSpot = item;
                addNew = false;
                break;
            }
        }

        if (addNew)
        {
            var instance = UnityEngine.Object.Instantiate(prefab);

            instance.transform.SetParent(this.transform);
            instance.Initialise(this.CharacterControl.OwningPlayer, this, quantityBought);
            this.supportAbilities.Add(instance);

            if(GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnNewSupportAbilityAdded>.ShouldCall())
                ZS_IOnNewSupportAbilityAddedHelper.Call(this, instance);
        }
        else
        {
            var beforeValue = saveSpot.Quantity;
            saveSpot.IncreaseQuantityBy(quantityBought);

            if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnSupportAbilityQuantityChanged>.ShouldCall())
            {
                ZS_IOnSupportAbilityQuantityChangedHelper.Call(this, saveSpot, beforeValue, saveSpot.Quantity);
            }
        }
    }

    /// <summary>
    /// Items aim from the gun transform's position toward the given target.
    /// </summary>
    public void UpdateCurrentItem(ZS_Vector3 target)
    {
        this.CharacterControl.UpdateCurrentItem(this.GunTransform.position, target);
    }

    /// <summary>
    /// Returns true only for BuildPhase. A missing wave system, and every other state including
    /// unlisted ones, give false.
    /// </summary>
    public static bool IsBuildPhase()
    {
        ZS_WaveSystemClient system = ZS_WaveSystemClient.Instance;
        if (system == null)
        {
            return false;
        }

        switch (system.CurrentWaveState)
        {
            case EWaveState.StartOfTheGame:
            case EWaveState.StartingWavePhase:
            case EWaveState.WavePhase:
                {
                    return false;
                }
            case EWaveState.BuildPhase:
                {
                    return true;
                }
        }

        return false;
    }

    /// <summary>
    /// Toggling the GameObject runs OnDisable or OnEnable. Hiding unregisters the callbacks, and
    /// showing registers them again and spawns a fresh healing effect.
    /// </summary>
    public void ShowPlayer(bool show)
    {
        this.gameObject.SetActive(show);
    }

    #region ZS_IOnCharacterDied
    /// <summary>
    /// The death callback is shared, so events for other characters are ignored.
    /// </summary>
    void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
    {
        if (character != CharacterControl)
        {
            return;
        }

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerDied>.ShouldCall())
        {
            var dmgInfo = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerDiedHelper>();
            dmgInfo.Update(this, damageType);

            GlobalCallbackSystem.CallCallback<ZS_IOnPlayerDied>(dmgInfo);

            dmgInfo.Release();
        }

        // The healing effect is stopped and unparented so it is not destroyed along with the
        // player five seconds later.
        idleHealing.healingEffect.Stop();
        idleHealing.healingEffect.SetLife(1);
        idleHealing.healingEffect.transform.SetParent(null);

        // The assignment sets isDead and passes true to the animator in one step. isDead stops
        // OnDisableCommonEnd from re-equipping.
        this.AnimatorEvents.SetBool(ref kAnimatorIsDead, this.isDead = true);

        Destroy(gameObject, 5f);

        CharacterControl.EnablePhysics(false);

        if (CharacterControl.Owner.IsCurrent)
            DisableAuraEffects();

        OnDisable();
    }

    /// <summary>
    /// Turns off all five persistent aura effects that this class can enable; the one-shot damage
    /// flash is not among them.
    /// </summary>
    private void DisableAuraEffects()
    {
        AuraAPI.Effect_Acid(false);
        AuraAPI.Effect_Witch(false);
        AuraAPI.Effect_HealthRecover(false);
        AuraAPI.Effect_Berserk(false);
        AuraAPI.Effect_Invulnerability(false);
    }
    #endregion

    #region ZS_IDisable
    /// <summary>
    /// Example: pounces from A then B give counts 1 (start fires) and 2. Removing A leaves 1, and
    /// removing B leaves 0 (end fires). Any removal that leaves the list empty fires the end
    /// callback. The animator bool and OnSetDisable run on every call, not only on transitions.
    /// </summary>
    public void SetDisable(ZS_IDisableOwner owner, bool isEnabled, string disableType)
    {
        for (int i = 0; i < this.disableTracker.Length; i++)
        {
            if (this.disableTracker[i].disableType == disableType)
            {
                // The struct is copied out, updated, and written back below, so the table holds
                // the final field values.
                var tmp = this.disableTracker[i];
                if (isEnabled)
                {
                    tmp.references.Add(owner);
                }
                else
                {
                    tmp.references.Remove(owner);
                }

                switch (tmp.references.Count)
                {
                    case 0:
                        if (!isEnabled && tmp.onDisableEnd != null)
                        {
                            tmp.onDisableEnd.Invoke(this);
                        }
                        break;
                    case 1:
                        if (isEnabled && tmp.onDisableStart != null)
                        {
                            tmp.onDisableStart.Invoke(this);
                        }
                        break;
                }

                this.CharacterControl.CharacterReceiver.SetDisableType(ref tmp.animationName, tmp.references.Count > 0);
                this.OnSetDisable(tmp.references.Count > 0, tmp.disableType);

                this.disableTracker[i] = tmp;
                return;
            }
        }

        // An unknown disableType changes nothing; it only logs a warning.
        Debug.LogWarning("Object of '" + this.GetFullName() + "' does not deal with disableType of '" + disableType + "'");
    }

    /// <summary>
    /// The pooled info object goes back to the pool right after Call returns.
    /// </summary>
    protected virtual void OnSetDisable(bool isEnabled, string disableType)
    {
        if (this.OnPlayerGetDisabled.ShouldCall())
        {
            var disableInfo = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerGetDisabledHelper>();

            disableInfo.Update(isEnabled, disableType);
            this.OnPlayerGetDisabled.Call(disableInfo);

            disableInfo.Release();
        }
    }

    /// <summary>
    /// Asks every owner to cancel, and removes a disable with no owner (a berserker throw) itself.
    /// The loop only ends if OnPlayerDisableCancel eventually removes that owner through
    /// SetDisable; otherwise it spins forever on references[0].
    /// </summary>
    public void ResetDisables()
    {
        for (int i = 0; i < this.disableTracker.Length; i++)
        {
            if (this.disableTracker[i].references.Count > 0)
            {
                while (this.disableTracker[i].references.Count > 0)
                {
                    var owner = this.disableTracker[i].references[0];
                    if (owner != null)
                        owner.OnPlayerDisableCancel(this);
                    else
                        this.SetDisable(null, false, this.disableTracker[i].disableType);
                }
            }
        }
    }
    #endregion

    #region ZS_IOnPlayerBodyChanged

    /// <summary>
    /// A new body brings a new aim centre and new armour, which becomes the damage modifier. Max
    /// health is then recomputed for the current wave.
    /// </summary>
    void ZS_IOnPlayerBodyChanged.OnPlayerBodyChanged(ZS_CharacterControl characterControl, ZS_PlayerBodyInfo playerBody)
    {
        this.centreTransform = playerBody.Centre;

        var armour = this.skillIncreasedArmour.Value(this.CharacterControl.Owner);
        this.Health.DamageModifier = armour;

        this.UpdateMaxHealth(ZS_WaveSystemClient.Instance.CurrentWave);
    }

    /// <summary>
    /// Example: base 100, a per-step bonus of 25 and wave 23 give divWave 2 and a max health of
    /// 150. Waves below 10, and -1 through integer truncation, add nothing. SetMaxHealth is only
    /// called when the value differs or has never been set.
    /// </summary>
    protected void UpdateMaxHealth(int wave)
    {
        var owner = this.CharacterControl.Owner;
        float maxHealth = this.skillIncreasedHealth.Value(owner);

        int divWave = wave / 10;
        float toAdd = skillIncreaseMaxHealthForWaves.Value(owner);
        maxHealth += toAdd * divWave;

        if (Health.MaxHealth != maxHealth || !Health.IsMaxHealthSet)
        {
            Health.SetMaxHealth(maxHealth);
        }
    }
    #endregion

    #region ZS_IOnWaveStatusChanged
    /// <summary>
    /// Build and starting phases size health for the coming wave, and other phases for the current
    /// one. One is subtracted before the call, so BuildPhase with nextWave 11 gives
    /// UpdateMaxHealth(10), one bonus step.
    /// </summary>
    void ZS_IOnWaveStatusChanged.OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        int updateFor = 0;
        switch (waveStatus)
        {
            case EWaveState.StartOfTheGame:
            case EWaveState.WavePhase:
                updateFor = currentWave;
                break;
            case EWaveState.BuildPhase:
            case EWaveState.StartingWavePhase:
                updateFor = nextWave;
                break;

            default:
                updateFor = currentWave;
                DebugWrapper.LogException($"Unhandled value {waveStatus}");
                break;
        }

        this.UpdateMaxHealth(updateFor - 1);
    }
    #endregion

    /// <summary>
    /// Refuses, with a logged error and false, when this player already has a turret or the turret
    /// is occupied. On success the forced-detach handler is hooked before attaching, the turret
    /// pose is set, listeners are told, and the item is put away.
    /// </summary>
    public virtual bool EnterTurret(ZS_BuildingUsableTurret turret)
    {
        if (activeTurret != null)
        {
            Debug.LogError("There already is an active turrent");
            return false;
        }

        if (turret.Player != null)
        {
            Debug.LogError("There is already a player on the turrent");
            return false;
        }

        turret.OnForceDetach = PlayerForcefullyDetached;

        activeTurret = turret;
        turret.AttachPlayer(this);

        this.CharacterControl.CharacterReceiver.SetBool(ref kAnimatorIsUsingTurret, true);

        if (OnPlayerStateChangeTurret.ShouldCall())
        {
            var info = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerStateChangeTurretHelper>();
            info.Update(this, turret, true);

            this.OnPlayerStateChangeTurret.Call(info);

            info.Release();
        }

        this.CharacterControl.ItemSelection.UnEquip();

        return true;
    }

    /// <summary>
    /// Only the active turret can be left. activeTurret is cleared before DetachPlayer, so a nested
    /// ExitTurret reached during detaching finds no active turret and returns. Leaving re-equips
    /// the item.
    /// </summary>
    public virtual void ExitTurret(ZS_BuildingUsableTurret turret)
    {
        if (this.activeTurret!= null && this.activeTurret == turret)
        {
            this.activeTurret = null;
            turret.DetachPlayer(this);

            this.CharacterControl.CharacterReceiver.SetBool(ref kAnimatorIsUsingTurret, false);

            if (OnPlayerStateChangeTurret.ShouldCall())
            {
                var info = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerStateChangeTurretHelper>();
                info.Update(this, turret, false);

                this.OnPlayerStateChangeTurret.Call(info);
                info.Release();
            }

            this.CharacterControl.ItemSelection.Equip();
        }
    }

    /// <summary>
    /// Installed as the turret's OnForceDetach in EnterTurret.
    /// </summary>
    private void PlayerForcefullyDetached(ZS_BuildingUsableTurret turret)
    {
        ExitTurret(turret);
    }

    #region ZS_IEffect_Acid
    /// <summary>
    /// The acid aura is a local screen effect, so only the local player's instance toggles it.
    /// </summary>
    void ZS_IEffect_Acid.AcidDamageStarted(ZS_ConnectedPlayerObject player)
    {

        if (CharacterControl.Owner.IsCurrent)
            AuraAPI.Effect_Acid(true);
    }

    void ZS_IEffect_Acid.AcidDamageEnded(ZS_ConnectedPlayerObject player)
    {
        if (CharacterControl.Owner.IsCurrent)
            AuraAPI.Effect_Acid(false);
    }

    void ZS_IEffect_Acid.AcidDamage(ZS_ConnectedPlayerObject player, float damage, float modifierCharacter, float modifierBuilding)
    {
    }

    #endregion

    #region ZS_IOnBerserkerThrow
    /// <summary>
    /// A thrown player has no owner object, so the throw adds and removes a null owner. Its start
    /// and end calls must pair up for the count to return to zero.
    /// </summary>
    void ZS_IOnBerserkerThrow.OnBerserkerThrowStart()
    {
        this.SetDisable(null, true, "berserker_throw");
    }

    void ZS_IOnBerserkerThrow.OnBerserkerThrowEnd()
    {
        this.SetDisable(null, false, "berserker_throw");
    }
    #endregion

    #region ZS_INunScream
    void ZS_INunScream.AffectWithNunScreamShake(float shakeStrength)
    {
    }

    void ZS_INunScream.ScreamStart()
    {
        if(this.CharacterControl.Owner.IsCurrent)
            AuraAPI.Effect_Witch(true);
    }

    void ZS_INunScream.ScreamEnd()
    {
        if(this.CharacterControl.Owner.IsCurrent)
            AuraAPI.Effect_Witch(false);
    }
    #endregion

    #region ZS_IOnChangeHealth
    /// <summary>
    /// A player who dies while on a turret leaves it first. Every change is then forwarded to
    /// player-health listeners.
    /// </summary>
    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction,
	float damage, float healthFrom, float healthTo, EDamageType damageType, UnityEngine.GameObject ownerObject, OnHealthChangeInfo info)
    {
        if (isDead && IsOnTurret)
            ExitTurret(activeTurret);

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerChangeHealth>.ShouldCall())
            ZS_IOnPlayerChangeHealthHelper.Call(this, healthFrom, healthTo);


        // A drop in health cancels idle healing, restarts the healing delay, and may trigger
        // berserk. Berserk starts only for the local owner, only when it is neither active nor
        // cooling down, and only when the new health is at or below the skill threshold; for
        // example, a threshold of 30 and a drop from 45 to 25 triggers it.
        if (healthFrom > healthTo)
        {
            if (CharacterControl.Owner.IsCurrent)
                AuraAPI.Effect_TakeDamageZombie();

            // Healing is stopped inline instead of through HealingEffectStop, so the low-health
            // branch below sets the sound volume and pitch.
            if (idleHealing.healing)
            {
                idleHealing.healingEffect.Stop();
                idleHealing.healing = false;
                AuraAPI.Effect_HealthRecover(false);
            }

            idleHealing.lastDamageTaken = Time.time;
            
            var owner = this.CharacterControl.Owner;

            var berserkValues = this.skillBerserk.Value(owner);
            if (!this.berserkCooldown.isEnabled
                && !this.berserkCooldown.isCooldown
                && owner.IsCurrent
                && berserkValues.enabled
                && healthTo <= berserkValues.health
                )
            {
                this.OnBerserkApplied(true, berserkValues.damage, berserkValues.timeout, berserkValues.cooldown);
            }
        }

        // Outside healing, the shared sound plays at full volume with the low-health pitch at or
        // below the threshold, and is muted above it. This runs for heals as well as drops.
        if (!idleHealing.healing)
        {
            if (idleHealing.lowHealthThreshold >= healthTo) 
            {
                idleHealing.healingSoundController.SetTargetVolume(1);
                idleHealing.healingSoundController.SetTargetPitch(idleHealing.lowHealthPitch);
            }
            else 
            {
                idleHealing.healingSoundController.SetTargetVolume(0f);
                idleHealing.healingSoundController.SetTargetPitch(idleHealing.lowHealthPitch);
            }
        }
    }

    /// <summary>
    /// Returns the damage to apply. float.MaxValue and any damage on a non-host pass through
    /// unchanged. Active invulnerability blocks everything, and damage below current health passes.
    /// Damage equal to or above current health is lethal. In that case, if the skill is enabled and
    /// not cooling down, health is lifted to the skill's life limit and invulnerability starts.
    /// Example: health 20, damage 35, life limit 50 heals 30, applies 0 damage, and invulnerability
    /// begins.
    /// </summary>
    private float OnApplyHealthModifier(float health, float damage)
    {
        if (damage == float.MaxValue)
        {
            return damage;
        }

        if (!PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            return damage;
        }

        if (this.invulnerableCooldown.isEnabled)
        {
            return 0;
        }

        if (health > damage)
        {
            return damage;
        }

        var owner = this.CharacterControl.Owner;
        var invulnValues = this.skillInvulnerability.Value(owner);
        if (!invulnValues.enabled)
        {
            return damage;
        }

        if (invulnerableCooldown.isCooldown)
        {
            return damage;
        }

        // Healing by the difference moves health from its current value to the life limit returned
        // by ValueLifeLimit.
        Health.Heal(this.skillInvulnerability.ValueLifeLimit(owner) - health);
        OnInvulnerabilityApplied(true, invulnValues.setActiveFor, invulnValues.cooldown);
        return 0;
    }

    /// <summary>
    /// Starts the timer at the current time, and only reports when CurrentState actually changes,
    /// for example from None to Enabled.
    /// </summary>
    protected void OnInvulnerabilityApplied(bool isApplied, float runTime, float cooldown)
    {
        var before = this.invulnerableCooldown.CurrentState;

        this.invulnerableCooldown.Enable(isApplied, Time.time, runTime, cooldown);

        var after = this.invulnerableCooldown.CurrentState;
        if (before != after)
            InvulnerabilityStateChange(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity, before, after, runTime, cooldown);
    }

    /// <summary>
    /// Same pattern as invulnerability, but damage is passed through so BerserkStateChange can pass
    /// it to the item selector.
    /// </summary>
    protected void OnBerserkApplied(bool isApplied, float damage, float runTime, float cooldown)
    {
        var before = this.berserkCooldown.CurrentState;

        this.berserkCooldown.Enable(isApplied, Time.time, runTime, cooldown);

        var after = this.berserkCooldown.CurrentState;
        if (before != after)
            BerserkStateChange(before, after, damage, runTime, cooldown);
    }

    /// <summary>
    /// Runs on every transition. Only a change to Enabled turns the blink on and plays the sound,
    /// and a transition out of Cooldown also raises the recharged callback.
    /// </summary>
    protected virtual void InvulnerabilityStateChange(PlayerIdentity sender, SkillCooldown.EState before, SkillCooldown.EState after, float runTime, float cooldown)
    {
        var enabled = after == SkillCooldown.EState.Enabled;

        this.CharacterMaterialBlink.EnableBlink(enabled, kInvincibilityColour);

        if (enabled)
        {
            ultiAudioController.PlayOneShot(audioCollectionInvcibility);
        }

        if (CharacterControl.Owner.IsCurrent)
            AuraAPI.Effect_Invulnerability(enabled);

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnInvincibilityModeChanged>.ShouldCall())
        {
            ZS_IOnInvincibilityModeChangedHelper.Call(this, enabled);
        }

        if (before == SkillCooldown.EState.Cooldown && GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnInvincibilityModeRecharged>.ShouldCall())
        {
            ZS_IOnInvincibilityModeRechargedHelper.Call(this);
        }
    }

    /// <summary>
    /// Besides the shared visual, audio and callback steps, berserk mode is switched on the item
    /// selector with the given damage.
    /// </summary>
    protected virtual void BerserkStateChange(SkillCooldown.EState before, SkillCooldown.EState after, float damage, float runTime, float cooldown)
    {
        var enabled = after == SkillCooldown.EState.Enabled;

        this.CharacterMaterialBlink.EnableBlink(enabled, kBerserkColour);

        if (enabled)
        {
            ultiAudioController.PlayOneShot(audioCollectionBerserk);
        }

        if (CharacterControl.Owner.IsCurrent)
            AuraAPI.Effect_Berserk(enabled);

        this.ItemSelection.EnableBerserkMode(after == SkillCooldown.EState.Enabled, damage);

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBerserkModeChanged>.ShouldCall())
        {
            ZS_IOnBerserkModeChangedHelper.Call(this, enabled);
        }

        if (before == SkillCooldown.EState.Cooldown && GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBerserkModeRecharged>.ShouldCall())
        {
            ZS_IOnBerserkModeRechargedHelper.Call(this);
        }
    }

    /// <summary>
    /// Forces the timer into the given state with a timeline that restarts now, for a state decided
    /// elsewhere. It reports only if the state actually changed.
    /// </summary>
    protected void ApplyInvulnerabilityState(PlayerIdentity sender, SkillCooldown.EState after, float runTime, float cooldown)
    {
        var before = this.invulnerableCooldown.CurrentState;

        this.invulnerableCooldown.SetState(after, runTime, cooldown);

        if (before != after)
            InvulnerabilityStateChange(sender, before, after, runTime, cooldown);
    }

    protected void ApplyBerserkState(SkillCooldown.EState after, float damage, float runTime, float cooldown)
    {
        var before = this.berserkCooldown.CurrentState;

        this.berserkCooldown.SetState(after, runTime, cooldown);

        if (before != after)
            BerserkStateChange(before, after, damage, runTime, cooldown);
    }

    /// <summary>
    /// Switches the shared sound controller to the healing pitch at full volume, replacing any
    /// low-health cue.
    /// </summary>
    private void HealingEffectStart()
    {
        this.idleHealing.healingEffect.Play();
        this.idleHealing.healing = true;
        AuraAPI.Effect_HealthRecover(true);
        idleHealing.healingSoundController.SetTargetVolume(1); 
        idleHealing.healingSoundController.SetTargetPitch(idleHealing.healingPitch);
    }

    /// <summary>
    /// Mutes the shared sound. OnChangeHealth turns it back on at the next health change if health
    /// is low.
    /// </summary>
    private void HealingEffectStop()
    {
        this.idleHealing.healingEffect.Stop();
        this.idleHealing.healing = false;
        AuraAPI.Effect_HealthRecover(false);
        idleHealing.healingSoundController.SetTargetVolume(0f); 
        idleHealing.healingSoundController.SetTargetPitch(idleHealing.healingPitch);
    }

    public virtual void ForceUpdatePosition()
    {
    }

    /// <summary>
    /// Forwards the initial state for the given player to the character control and the item
    /// selector.
    /// </summary>
    public void UpdateInitialState(PlayerIdentity player)
    {
        this.CharacterControl.UpdateInitialState(player);
        this.ItemSelection.UpdateInitialState(player);
    }
    #endregion
    #endregion

}
