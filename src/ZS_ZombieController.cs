/*
 * Drives a pooled zombie's life cycle around its character control: animation set-up, network sync
 * of those values, hit reactions, health scaling and death. Awake and Start register callbacks,
 * animator events and a network message handler. The host, or an offline game, rolls the walk
 * index, movement aggressiveness and initial speed, applies them locally and broadcasts them,
 * while other peers apply the same values from SetZombieAnimationValuesMessage. Death runs through
 * BeforeDeath and then one of four endings: an explosion effect, instant removal, a ragdoll, or a
 * death animation whose "OnDie" event sinks the body before Kill returns it to the pool. OnEnable
 * undoes the death changes so a reused instance starts fresh.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using RootMotion.FinalIK;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.Rendering;

/// <summary>
/// A zombie component built on a poolable object; it reacts to death, health, speed-modifier and
/// body-change callbacks from its character control.
/// </summary>
[RequireComponent(typeof(ZS_CharacterControl))]
public class ZS_ZombieController : ZS_PoolObject, ZS_IOnCharacterDied, ZS_IOnChangeHealth, ZS_IOnBehaviourEnter, ZS_IOnBehaviourExit, ZS_IOnCharacterSpeedModifierChanged, ZS_IOnPlayerBodyChanged
{
    [Header("Zombie Controller Parameters")]
    [SerializeField]
    private LocalisedString zombieName = "ZOMBIE.DEFAULT.NAME";
    [SerializeField]
    private EZombieType zombieType = EZombieType.InvalidZombieType;
    [SerializeField]
    private int nrWalkingAnimations = 1;
    [SerializeField]
    private int nrDeathAnimations = 1;
    [SerializeField]
    private float speedMultiplier = 1.0f;
    [SerializeField]
    private Vector2 initialRangeMovementAggression = new Vector2(0.0f, 1.0f);
    private bool controlDeath = true;
    /// <summary>
    /// Minimum number of seconds between two hit-reaction triggers; damage arriving inside this
    /// window plays no hit animation.
    /// </summary>
    [SerializeField]
    private float hitReactionPause = 5.0f;

    [field: System.NonSerialized]
    public bool CanBeRewarded = true;
    
    [SerializeField, HideInInspector] private CachedComponent<ZS_CharacterControl> characterController = new CachedComponent<ZS_CharacterControl>(true);
    public ZS_CharacterControl CharacterController => characterController.GetComponent;

    [SerializeField, HideInInspector] private CachedComponent<ZS_Health> health = new CachedComponent<ZS_Health>(true);
    public ZS_Health Health => health.GetComponent;

    [SerializeField, HideInInspector] private CachedComponent<ZS_AIPathFinder> pathFinder = new CachedComponent<ZS_AIPathFinder>(true);
    private ZS_AIPathFinder PathFinder => pathFinder.GetComponent;

    [SerializeField, HideInInspector] private CachedComponent<ZS_AIBehaviourManager> aiBehaviourManager = new CachedComponent<ZS_AIBehaviourManager>(false);
    private ZS_AIBehaviourManager AiBehaviourManager => aiBehaviourManager.GetComponent;

    [SerializeField, HideInInspector] private CachedComponent<ZS_AIMonoBehaviourZombieManager> aiMonoBehaviourZombieManager = new CachedComponent<ZS_AIMonoBehaviourZombieManager>(true);
    private ZS_AIMonoBehaviourZombieManager AIMonoBehaviourZombieManager => aiMonoBehaviourZombieManager.GetComponent;
    
    private ZS_CharacterControl targetControl;

    public EZombieType ZombieType => zombieType;

    public AnimatorEvents AnimatorEvents => CharacterController.AnimatorEvents;

    /// <summary>
    /// Animator parameter that selects which of the nrWalkingAnimations walk cycles plays.
    /// </summary>
    public static AnimatorVariable kAnimatorWalkIndex = "WalkIndex";

    [SerializeField]
    private Collider[] knownColliders;

    public Collider[] KnownColliders => knownColliders;

    private ZS_ZombieAttack[] attacks;

    /// <summary>
    /// Time.time of the last hit reaction; starting at 0 lets the first hit react once Time.time
    /// reaches hitReactionPause.
    /// </summary>
    private float lastHitReaction;

    public static AnimatorVariable kAnimatorDeathIndex = "DeathIndex";

    public static AnimatorVariable kAnimatorDeathType = "DeathType";

    [ReadOnly]
    [SerializeField]
    private RagdollUtility ragdollUtility;

    [SerializeField]
    private ZS_PlayerBodyInfo bodyToCreate;

    private ZS_BloodAndMeatSpawner bloodAndMeatSpawner;
    private ZS_BloodSplatSpawner bloodSplatSpawner;

    [SerializeField]
    private ZS_PoolObject deathOnExplosionEffect;
    [SerializeField]
    private AudioCollection deathSounds;
    [SerializeField]
    private AudioSource audioSource;

    [SerializeField]
    private DatabaseValueFloat baseHealthModifier;
    [SerializeField]
    private DatabaseValueFloat healthModifierPerPlayer;
    
    public string ZombieName => zombieName;

    /// <summary>
    /// Setting this adds or removes the died callback on the character control, but only when the
    /// value actually changes, so a registration is never doubled. The early return keeps the
    /// unregister call from running straight after a register.
    /// </summary>
    public bool ControlDeath
    {
        get { return controlDeath; }
        set
        {
            if(controlDeath != value)
            {
                controlDeath = value;
                if(controlDeath)
                {
                    CharacterController.callback_OnCharacterDied.Register(this);
                    return;
                }
                CharacterController.callback_OnCharacterDied.Unregister(this);
            }
        }
    }

    /// <summary>
    /// The last values applied by SetAnimationValues, kept so UpdateInitialState can resend them
    /// later without rolling new ones.
    /// </summary>
    private int currentWalkIndex;
    private float currentMovementAggressivness;
    private float currentInitialMovementSpeed;
    [SerializeField]
    private GameObject pathfindingObject;

    private ZS_IDissolve[] dissolveComponents;

    /// <summary>
    /// Network message that carries the host's rolled animation values to other peers; OnMessage
    /// applies it through SetAnimationValues.
    /// </summary>
    public class SetZombieAnimationValuesMessage : InstancedGameMessage
    {
        public uint WalkIndex;
        public float MovementAggressivness;
        public float InitialMovementSpeed;

        public SetZombieAnimationValuesMessage() :
            base(EInstancedGameMessages.SetZombieAnimationValues)
        {

        }

        public void Set(int walkIndex, float movementAggressivness, float initialMovementSpeed)
        {
            WalkIndex = (uint)walkIndex;
            MovementAggressivness = movementAggressivness;
            InitialMovementSpeed = initialMovementSpeed;
        }

        /// <summary>
        /// Both floats are serialized against a 0 to 1 range, which matches how they are produced
        /// in UpdateAnimVals.
        /// </summary>
        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            parser.Serialize(ref WalkIndex, 3);
            parser.Serialize(ref MovementAggressivness, 0.0f, 1.0f, 8);
            parser.Serialize(ref InitialMovementSpeed, 0.0f, 1.0f, 8);
        }
    }

    /// <summary>
    /// Gathers attack components and the optional blood spawners, then subscribes to the character
    /// control's speed-modifier, initialise, network-message and body-changed events.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        GetComponents(ref attacks);

        GetComponentInChildren(ref bloodAndMeatSpawner, false);
        GetComponentInChildren(ref bloodSplatSpawner, false);

        var characterController = CharacterController;

        characterController.OnCharacterSpeedModifierChanged.Register(this);

        characterController.OnInitialiseCallback.AddListener(OnInitialiseCallback);

        characterController.Register<SetZombieAnimationValuesMessage>(EInstancedGameMessages.SetZombieAnimationValues, OnMessage);

        characterController.OnPlayerBodyChanged.Register(this);
    }

    /// <summary>
    /// When a body prefab is assigned, it is built and the field cleared, so a second call takes
    /// the else branch. Without one, the existing body's transform hierarchy is optimised when its
    /// info asks for it.
    /// </summary>
    [ContextMenu("Create Body")]
    public void CreateZombieBody()
    {
        if(bodyToCreate != null)
        {
            CharacterController.CreateBody(bodyToCreate);
            bodyToCreate = null;
        }
        else
        {
            var bodyInfo = CharacterController.BodyInfo;
            if(bodyInfo.ShouldOptimise)
                AnimatorUtility.OptimizeTransformHierarchy(bodyInfo.transform.parent.gameObject, null);
        }
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        if(deathSounds != null)
        {
            int nrDeathSounds = deathSounds.Length;
        }
    }

    // Use this for initialization
    protected void Start ()
    {
        // Starts the animator-event wiring after the body exists; "DoMeleeDamage" shares the
        // DoDamage handler, and 100 explosion effects are ensured in the global pool.
        CreateZombieBody();
        Health.OnHealthChanged.Register(this);
        AnimatorEvents.ListenForEvent("OnDie", FinishedDeath);
        AnimatorEvents.ListenForEvent("DoDamage", DoDamage);
        AnimatorEvents.ListenForEvent("DoDamageHeavy", DoDamageHeavy);
        AnimatorEvents.ListenForEvent("DoMeleeDamage", DoDamage);
        
        ZS_GlobalPoolingSystem.EnsurePrefabs(deathOnExplosionEffect, 100);
        dissolveComponents = this.GetComponentsInChildren<ZS_IDissolve>();
    }

    /// <summary>
    /// Runs on each activation from the pool, so every change made at death is reversed here.
    /// </summary>
    protected void OnEnable()
    {
        ZS_ZombieManagerClient.RegisterZombie(this);

        if(controlDeath)
        {
            CharacterController.callback_OnCharacterDied.Register(this);
        }
        
        // Resets the animator object, which FinishedDeathLater moves down by deathSinkDepth, back
        // onto the root; EnableStuff(true) then turns back on the colliders and physics that
        // BeforeDeath switched off.
        var animatorEvents = CharacterController.AnimatorEvents;
        animatorEvents.transform.localPosition = Vector3.zero;
        EnableStuff(true);
        // Its AI turned itself off at the zombie's death.
        AIMonoBehaviourZombieManager.IsAIEnabled = true;
    }

    /// <summary>
    /// The died callback is removed whatever ControlDeath is set to.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        ZS_ZombieManagerClient.UnregisterZombie(this);
        CharacterController.callback_OnCharacterDied.Unregister(this);
    }

    private void OnInitialiseCallback()
    {
        var owner = CharacterController.Owner;

        // Pathfinding runs only when this peer is the current owner or no owner is valid; on death
        // it is switched off again.
        pathfindingObject.SetActive(owner.IsCurrent || owner.IsInvalid);

        UpdateAnimVals();
    }

    void ZS_IOnPlayerBodyChanged.OnPlayerBodyChanged(ZS_CharacterControl characterControl, ZS_PlayerBodyInfo playerBody)
    {
        var connectionManager = PlatformIntegrationBase.Matchmaking;

        // Re-rolls the animation values only for a valid instance and only when offline or
        // hosting; other peers receive the host's values through the network message.
        if(CharacterController.InstanceID.IsValid())
        {
            if(!connectionManager.IsConnected || (connectionManager.AreWeHost))
            {
                UpdateAnimVals();
            }
        }
    }

    private void UpdateAnimVals()
    {
        UpdateSpeedMultiplier();

        // Falls back to wave 0 when no wave system instance exists.
        int wave = SingletonBase<ZS_WaveSystemClient>.Instance != null? SingletonBase<ZS_WaveSystemClient>.Instance.CurrentWave: 0;

        // Walk index is drawn from 0 up to nrWalkingAnimations exclusive, so a count of 1 always
        // gives 0. Initial speed is drawn between the percentages computed for the current wave
        // and the next one.
        SetAnimationValues(RandWrapper.RandomExclusive(0, nrWalkingAnimations),
                           RandWrapper.Random(initialRangeMovementAggression.x, initialRangeMovementAggression.y),
                           RandWrapper.Random(UnityUtilities.CalculatePercentage(wave, 0.0f, 1.0f, true), UnityUtilities.CalculatePercentage(wave + 1, 0.0f, 1.0f, true)));
    }

    /// <summary>
    /// The assignments inside the calls store the values in the current fields, so
    /// UpdateInitialState sends exactly what was just applied.
    /// </summary>
    private void SetAnimationValues(int walkIndex, float movementAggressivness, float initialMovementSpeed)
    {
        AnimatorEvents.SetInt(kAnimatorWalkIndex, currentWalkIndex = walkIndex );
        CharacterController.CharacterReceiver.SetMovementAggressivness(currentMovementAggressivness = movementAggressivness);
        CharacterController.CharacterReceiver.SetMovementSpeed(currentInitialMovementSpeed = initialMovementSpeed);

        UpdateInitialState();
    }

    /// <summary>
    /// Broadcasts the stored values to all peers, only when this peer is the host and should send
    /// messages.
    /// </summary>
    public void UpdateInitialState()
    {
        if (PlatformIntegrationBase.Matchmaking.AreWeHostAndShouldSendMessages)
        {
            var message = ObjectPoolingSystem.GetInstance<SetZombieAnimationValuesMessage>();
            message.Set(currentWalkIndex, currentMovementAggressivness, currentInitialMovementSpeed);
            CharacterController.SendNetworkMessage(message);
        }
    }

    /// <summary>
    /// Sends the character's state and the stored animation values to one player instead of to
    /// everyone.
    /// </summary>
    public void UpdateInitialState(PlayerIdentity playerIdentity)
    {
        CharacterController.UpdateInitialState(playerIdentity);

        if (PlatformIntegrationBase.Matchmaking.AreWeHostAndShouldSendMessages)
        {
            var message = ObjectPoolingSystem.GetInstance<SetZombieAnimationValuesMessage>();
            message.Set(currentWalkIndex, currentMovementAggressivness, currentInitialMovementSpeed);
            CharacterController.SendNetworkMessage(playerIdentity, message);
        }
    }

    private void OnMessage(SetZombieAnimationValuesMessage message)
    {
        SetAnimationValues((int)message.WalkIndex, message.MovementAggressivness, message.InitialMovementSpeed);
    }


    /// <summary>
    /// Same handling as the registered died callback, for callers when ControlDeath is false and
    /// the callback is not registered.
    /// </summary>
    public void OnCharacterDiedExternal(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
    {
        OnCharacterDiedInternal(character, direction, damageType, death);
    }

    void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
    {
        OnCharacterDiedInternal(character, direction, damageType, death);
    }

    private void OnCharacterDiedInternal(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
    {
        // Died callbacks for other characters are ignored.
        if(character != CharacterController)
            return;

        pathfindingObject.SetActive(false);

        // Runs before every ending below, including the early returns, so colliders, registration,
        // notifications, score and sound are handled in all of them.
        BeforeDeath(death);

        if ( damageType == EDamageType.Explosion && deathOnExplosionEffect != null )
        {
            // The effect is spawned at ground height (y = 0), not at the zombie's current height.
            var position = transform.position;
            position.y = 0.0f;

            // zoom dat blood spray out of rockets!
            ZS_GlobalPoolingSystem.SpawnPrefab(deathOnExplosionEffect, position);
            DestroySelf();
            return;
        }

        if ( bloodAndMeatSpawner != null )
        {
            bloodAndMeatSpawner.Explode();
        }

        // The splat is raised to half the character height, for example 0.9 for a height of 1.8,
        // before exploding along the hit direction.
        if ( bloodSplatSpawner != null && CommonGameSettings<ZS_GameSettings>.Instance.enableZombieMeatChunks )
        {
            bloodSplatSpawner.transform.localPosition = new Vector3(0.0f, CharacterController.CharacterHeight * 0.5f, 0.0f);
            bloodSplatSpawner.Explode(direction);
        }

        // With the death-animation graphics option off, the zombie is returned to the pool at
        // once, skipping dissolve, ragdoll and animation.
        if ( !GlobalOptionsManager.CurrentOptions.graphicsSettings.playZombieAnimationOnDeath )
        {
            DestroySelf();
            return;
        }

        // A lazer will not destroy a zombie fully!
        if ( damageType == EDamageType.Laser && dissolveComponents != null )
        {
            foreach(var idissolve in dissolveComponents)
                idissolve.StartDissolve();
        }

        // A ragdoll death removes the zombie after a fixed 5 seconds; the animation path below
        // relies instead on the "OnDie" animator event reaching FinishedDeath.
        if ( ragdollUtility != null)
        {
            ragdollUtility.EnableRagdoll();
            Invoke( nameof(DestroySelf), 5.0f );
        }
        else
        {
            // Death index is chosen from 0 up to nrDeathAnimations exclusive, and the damage type
            // is passed to the animator as an integer death type.
            CharacterController.AnimatorEvents.SetInt(kAnimatorDeathIndex, RandWrapper.RandomExclusive(0, nrDeathAnimations));
            CharacterController.CharacterReceiver.Trigger_Die();
            CharacterController.AnimatorEvents.SetInt(kAnimatorDeathType, (int)damageType);
            CharacterController.CharacterReceiver.Bool_Dead(true);
        }
    }
    
    /// <summary>
    /// Kill comes from the pool base class, so this returns the object to the pool.
    /// </summary>
    public void DestroySelf()
    {
        Kill();
    }
    
    /// <summary>
    /// Player damage notifications go out before the hit-reaction check, so the pause throttles
    /// only the animation. For example, with a pause of 5 and a reaction at 10 s, hits before 15 s
    /// play no hit animation.
    /// </summary>
    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        if(player != null && GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerDoDamageToZombie>.ShouldCall())
        {
            ZS_IOnPlayerDoDamageToZombieHelper.Call(player, this, targetHealth, damage, healthFrom, healthTo, damageType, info);
        }

        if ( lastHitReaction + hitReactionPause <= Time.time )
        {
            lastHitReaction = Time.time;
            CharacterController.CharacterReceiver.Trigger_Hit();
        }
    }

    /// <summary>
    /// Filled on the first EnableStuff call with the child colliders found at that moment and
    /// reused afterwards.
    /// </summary>
    private Collider[] colliders;

    private void EnableStuff(bool shouldEnable)
    {
        if(colliders == null)
        {
            colliders = this.GetComponentsInChildren<Collider>();
        }

        var charControl = CharacterController;

        foreach(var collider in colliders)
        {
            collider.enabled = shouldEnable;
        }

        charControl.EnablePhysics(shouldEnable);
    }

    /// <summary>
    /// Turns off collisions and physics and leaves the zombie manager before notifying death
    /// listeners.
    /// </summary>
    public void BeforeDeath(DeathCircumstance death)
    {

        EnableStuff(false);

        ZS_ZombieManagerClient.UnregisterZombie(this);


        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnZombieDied>.ShouldCall())
        {
            ZS_IOnZombieDiedHelper.Call(this, death);
        }

        // Kill credit goes only to a valid player and only when the death is not a removal;
        // removals also skip the death sound.
        if (!death.removed && death.player != PlayerIdentity.kInvalidPlayerIdentity)
        {
            SingletonBase<ZS_GameManagerClient>.Instance.ZombieKilled(death.player, 1);
        }

        if(deathSounds != null && deathSounds.Length > 0 && !death.removed)
        {
            int randomDeathSound = RandWrapper.RandomExclusive(0, deathSounds.Length);
            AudioClip deathSound = deathSounds[randomDeathSound];

            audioSource.PlayOneShot(deathSound);
        }
    }

    /// <summary>
    /// Invoked by the "OnDie" animator event registered in Start.
    /// </summary>
    public void FinishedDeath()
    {
        StartCoroutine(FinishedDeathLater());
    }

    /// <summary>
    /// The body waits 1 second, then sinks 2 units over 5 seconds, before it is removed.
    /// </summary>
    private const float deathInitialWait = 1.0f;
    private const float deathSinkTime = 5.0f;
    private const float deathSinkDepth = 2.0f;

    private float deathLater_startTime;
    private float deathLater_endTime;
    private float deathLater_time;
    private ZS_Vector3 deathLater_startPosition;
    private ZS_Vector3 deathLater_endPosition;
    /// <summary>
    /// Times and positions are stored in fields, so only one sink can be tracked at a time.
    /// </summary>
    private IEnumerator FinishedDeathLater()
    {
        yield return new WaitForSeconds(deathInitialWait);
        
        deathLater_startTime = Time.time;
        deathLater_endTime = deathLater_startTime + deathSinkTime;
        deathLater_startPosition = CharacterController.AnimatorEvents.transform.position;
        deathLater_endPosition = new ZS_Vector3(deathLater_startPosition.x, deathLater_startPosition.y - deathSinkDepth, deathLater_startPosition.z);
        

        // Each frame the loop samples Time.time and stops once it reaches the end time. For
        // example, with a start y of 0, 2.5 seconds into the sink the fraction is 0.5 and y is -1.
        while((deathLater_time = Time.time) < deathLater_endTime)
        {
            float lerpPercentage = UnityUtilities.CalculatePercentage(deathLater_time, deathLater_startTime, deathLater_endTime, false);

            var newPos = Vector3.Lerp(deathLater_startPosition, deathLater_endPosition, lerpPercentage);

            CharacterController.AnimatorEvents.transform.position = newPos;

            yield return null;
        }

        // The pool object is killed only after the full sink has run.
        DestroySelf();
    }

    /// <summary>
    /// Forwards the animator's damage event to every ZS_ZombieAttack on this object, as collected
    /// in Awake.
    /// </summary>
    public void DoDamage()
    {
        foreach(ZS_ZombieAttack attack in attacks)
        {
            attack.DoDamage();
        }
    }

    public void DoDamageHeavy()
    {
        foreach(ZS_ZombieAttack attack in attacks)
        {
            attack.DoDamageHeavy();
        }
    }

    public void OnBehaviourEnter(string state)
    {
        if(state == "Death")
        {

        }
    }

    public void OnBehaviourExit(string state)
    {
        if(state == "Death")
        {

        }
    }

    /// <summary>
    /// Worked example: baseHealth 100, 3 players, healthModifierPerPlayer 0.5 and
    /// baseHealthModifier 1.2 give a multiplier of 1 + 2 × 0.5 = 2, so total health is 100 × 1.2 ×
    /// 2 = 240. A single player gives a multiplier of exactly 1.
    /// </summary>
    public void ApplyHealth(int baseHealth, int playerCount)
    {
        float playerCountMultiplier = 1.0f + (playerCount- 1) * healthModifierPerPlayer;

        float totalHealth = baseHealth * baseHealthModifier * playerCountMultiplier;

        Health.SetMaxHealth(totalHealth, totalHealth);
    }

    public static AnimatorVariable kAnimatorSpeedMultiplier = "SpeedMultiplier";

    /// <summary>
    /// The animator speed is the serialized multiplier times the character's current modifier, for
    /// example 1.2 × 0.5 = 0.6; it is recomputed whenever the modifier-changed callback fires.
    /// </summary>
    private void UpdateSpeedMultiplier()
    {
        AnimatorEvents.SetFloat( kAnimatorSpeedMultiplier, speedMultiplier * CharacterController.SpeedModifier());
    }

    void ZS_IOnCharacterSpeedModifierChanged.OnCharacterSpeedModifierChanged()
    {
        UpdateSpeedMultiplier();
    }

    /// <summary>
    /// Child components are searched on every call, so implementers added after Awake also receive
    /// the modifier.
    /// </summary>
    public void ApplyDamageModifier(float modifier)
    {
        foreach (var damageModifier in GetComponentsInChildren<ZS_IEnemyDamageModifier>())
        {
            damageModifier.ApplyDamageModifier(modifier);
        }
    }

    public void ApplyAttackSpeedModifier(float modifier)
    {
        foreach (var speedModifier in GetComponentsInChildren<ZS_IEnemyAttackSpeedModifier>())
        {
            speedModifier.ApplyAttackSpeedModifier(modifier);
        }
    }

    public void ApplyHealthModifier(float modifier)
    {
        foreach (var healthModifier in GetComponentsInChildren<ZS_IEnemyHealthModifier>())
        {
            healthModifier.ApplyHealthModifier(modifier);
        }
    }
}
