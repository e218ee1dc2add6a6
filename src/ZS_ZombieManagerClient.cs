/*
 * Keeps the client's list of zombie controllers, spawns zombies from network SpawnZombie messages
 * and kills them on RemoveZombie messages. A spawn goes from prefab lookup to a pooled instance,
 * then Setup, then OnZombieSpawned for parent, health and modifiers, and last OnZombieSpawnedPost
 * for Initialise. The list itself only changes through the static RegisterZombie and
 * UnregisterZombie, which do nothing when no singleton instance exists. Entering the build phase
 * arms a short timer, and Update then kills any zombie still alive and logs them at high severity
 * unless CancelClearZombie disarms it first.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using System.Collections.Generic;
using Invector.vCharacterController.AI;
using Invector.vCharacterController.AI.FSMBehaviour;

public class ZS_ZombieManagerClient : Singleton<ZS_ZombieManagerClient>, ZS_IOnWaveStatusChanged
{
    public class SpawnZombieMessage : InstancedGameMessage
    {
        public NetworkedPrefabID PrefabId;
        public ZS_InstanceID ZombieInstanceID;
        public ZS_Vector3 Position
        {
            get { return this.position.v; }
            set { this.position.v = value; }
        }

        public int BaseHealth;
        public int PlayerCount;
        public float DamageModifier;
        public float HealthModifier;

        /// <summary>
        /// Position reads and writes through this wrapper, so this is the value OnParse serializes.
        /// </summary>
        private CompressedVector3 position = new CompressedVector3(1);

        public SpawnZombieMessage()
            : base(EInstancedGameMessages.SpawnZombie)
        {
        }

        /// <summary>
        /// Fills every payload field in one call so the message is complete before it is parsed for
        /// sending.
        /// </summary>
        public void Set(ZS_Vector3 position, NetworkedPrefabID prefabId, ZS_InstanceID zombieInstanceID, int baseHealth, int playerCount, float damageModifier, float healthModifier)
        {
            this.Position = position;
            this.PrefabId = prefabId;
            this.ZombieInstanceID = zombieInstanceID;
            this.BaseHealth = baseHealth;
            this.PlayerCount = playerCount;
            this.DamageModifier = damageModifier;
            this.HealthModifier = healthModifier;
        }

        /// <summary>
        /// The field order here fixes the message layout, so both ends must parse position, prefab
        /// id, instance id, then the four numbers, in this order.
        /// </summary>
        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            this.position.Parse(parser);
            this.PrefabId.Parse(parser);
            this.ZombieInstanceID.Parse(parser);
            parser.Serialize(ref this.BaseHealth, "baseHealth");
            parser.Serialize(ref this.PlayerCount, "playerCount");
            parser.Serialize(ref this.DamageModifier, "damageModifier");
            parser.Serialize(ref this.HealthModifier, "healthModifier");
        }
    }

    /// <summary>
    /// Carries only the instance id; the receiver finds the zombie by matching it against each
    /// controller's InstanceID.
    /// </summary>
    public class RemoveZombieMessage : InstancedGameMessage
    {
        public ZS_InstanceID ZombieInstanceID;

        public RemoveZombieMessage()
            : base(EInstancedGameMessages.RemoveZombie)
        {
        }

        public void Set(ZS_InstanceID zombieInstanceID)
        {
            this.ZombieInstanceID = zombieInstanceID;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            this.ZombieInstanceID.Parse(parser);
        }
    }

    /// <summary>
    /// Handed out by reference through Zombies and GetZombies, so callers see and can change the
    /// live list.
    /// </summary>
    private List<ZS_ZombieController> zombies = new List<ZS_ZombieController>();

    [SerializeField, HideInInspector]
    private CachedComponent<ZS_NetworkedMonoBehaviour> networkBehaviour;

    public ZS_ZombieManagerClient()
    {
        // Built in the constructor so the cached lookup already exists when OnAwake registers the
        // message handlers through NetworkBehaviour.
        this.networkBehaviour = new CachedComponent<ZS_NetworkedMonoBehaviour>(this, CachedComponent<ZS_NetworkedMonoBehaviour>.ESourceOfCachedComponent.kOnSelt, true, true, false, false);
    }

    public ZS_NetworkedMonoBehaviour NetworkBehaviour
    {
        get { return this.networkBehaviour.GetComponent; }
    }

    private Transform zombiePoolObjects;

    public List<ZS_ZombieController> Zombies
    {
        get { return this.zombies; }
    }

    public int ZombieCount
    {
        get { return this.zombies.Count; }
    }

    /// <summary>
    /// Walks the whole list on every read; for example 5 registered zombies with 2 dead gives 3.
    /// </summary>
    public int ZombieAliveCount
    {
        get
        {
            int count = 0;
            foreach (ZS_ZombieController zombie in this.zombies)
            {
                if (!zombie.Health.IsDead)
                {
                    ++count;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// Added to Time.time when the build phase starts, so a change at time 100 arms a clear at 102.
    /// </summary>
    private const float kClearTimeout = 2f;
    /// <summary>
    /// Holds an absolute Time.time deadline; 0 means no clear is pending.
    /// </summary>
    private float clearZombies = 0f;
    private Transform zombieParent;

    protected override void OnAwake()
    {
        base.OnAwake();

        // Spawned zombies are reparented under this object, which sits under the manager in the
        // hierarchy.
        this.zombieParent = new GameObject("Zombie Parent").transform;
        this.zombieParent.SetParent(this.transform);

        // Both handlers share the name OnMessage; the generic type picks the matching overload.
        this.NetworkBehaviour.Register<SpawnZombieMessage>(EInstancedGameMessages.SpawnZombie, this.OnMessage);
        this.NetworkBehaviour.Register<RemoveZombieMessage>(EInstancedGameMessages.RemoveZombie, this.OnMessage);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Wave changes only arm the clear timer while the manager is enabled.
        GlobalCallbackSystem.RegisterCallback<ZS_IOnWaveStatusChanged>(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWaveStatusChanged>(this);
    }

    protected void Update()
    {
        // The deadline is reset before ClearZombies runs, so each armed timer fires once.
        if ((this.clearZombies != 0f) && (this.clearZombies <= Time.time))
        {
            this.clearZombies = 0f;
            this.ClearZombies();
        }
    }

    public void CancelClearZombie()
    {
        this.clearZombies = 0f;
    }

    private void OnMessage(SpawnZombieMessage message)
    {
        // An unknown prefab id is logged and nothing is spawned.
        ZS_ZombieController prefab = ZS_MultiplayerPrefabContainer.GetObject<ZS_ZombieController>(message.PrefabId);
        if (prefab == null)
        {
            Debug.LogError("Couldn't return a valid prefab");
            return;
        }

        ZS_ZombieController zombie = ZS_GlobalPoolingSystem.SpawnPrefab<ZS_ZombieController>(prefab, message.Position, true);
        // Setup runs before OnZombieSpawned and OnZombieSpawnedPost, so health and modifiers are
        // applied before Initialise; the zombies list is not touched here.
        zombie.CharacterController.Setup(message.PrefabId, message.ZombieInstanceID, PlayerIdentity.kInvalidPlayerIdentity);

        this.OnZombieSpawned(zombie, message.BaseHealth, message.PlayerCount, message.DamageModifier, message.HealthModifier);
        this.OnZombieSpawnedPost(zombie, message.BaseHealth, message.PlayerCount, message.DamageModifier, message.HealthModifier);
    }

    private void OnMessage(RemoveZombieMessage message)
    {
        ZS_InstanceID instanceId = message.ZombieInstanceID;
        // Linear search that stops at the first matching InstanceID; with no match the message has
        // no effect.
        for (int i = 0; i < this.zombies.Count; ++i)
        {
            ZS_ZombieController zombie = this.zombies[i];
            if (zombie.CharacterController.InstanceID == instanceId)
            {
                // Marked as removed, with the manager as owner and no valid player, so the death
                // is not credited to anyone.
                zombie.CharacterController.KillCharacter(ZS_Vector3.zero, new DeathCircumstance(true, this.gameObject, PlayerIdentity.kInvalidPlayerIdentity));
                break;
            }
        }
    }

    /// <summary>
    /// Adding a zombie twice is ignored, and the spawned callback only fires on the first add and
    /// only when ShouldCall allows it.
    /// </summary>
    public static void RegisterZombie(ZS_ZombieController zombie)
    {
        ZS_ZombieManagerClient instance = ZS_ZombieManagerClient.Instance;
        if (instance == null)
            return;

        if (!instance.zombies.Contains(zombie))
        {
            instance.zombies.Add(zombie);
            if (ZS_IZombieSpawnedHelper.ShouldCall())
            {
                ZS_IZombieSpawnedHelper.Call(zombie);
            }
        }
    }

    /// <summary>
    /// A zombie that is not in the list leaves it unchanged.
    /// </summary>
    public static void UnregisterZombie(ZS_ZombieController zombie)
    {
        ZS_ZombieManagerClient instance = ZS_ZombieManagerClient.Instance;
        if (instance == null)
            return;

        if (instance.zombies.Contains(zombie))
        {
            instance.zombies.Remove(zombie);
        }
    }

    /// <summary>
    /// Returns null when no manager exists, so callers must check before using the list.
    /// </summary>
    public static List<ZS_ZombieController> GetZombies()
    {
        ZS_ZombieManagerClient instance = ZS_ZombieManagerClient.Instance;
        if (instance == null)
            return null;

        return instance.zombies;
    }

    /// <summary>
    /// Sets the parent first, then base health scaled by player count, then the damage and health
    /// modifiers.
    /// </summary>
    public void OnZombieSpawned(ZS_ZombieController zombie, int baseHealth, int playerCount, float damageModifier, float healthModifier)
    {
        zombie.transform.SetParent(this.zombieParent);

        // apply the health
        zombie.ApplyHealth(baseHealth, playerCount);
        // set the damage modifier
        zombie.ApplyDamageModifier(damageModifier);
        // set the health modifier
        zombie.ApplyHealthModifier(healthModifier);
    }

    public void OnZombieSpawnedPost(ZS_ZombieController zombie, int baseHealth, int playerCount, float damageModifier, float healthModifier)
    {
        // initialise
        zombie.CharacterController.Initialise();
    }

    /// <summary>
    /// Only BuildPhase arms the timer; other states leave a pending deadline as it is, and a new
    /// BuildPhase moves it later.
    /// </summary>
    void ZS_IOnWaveStatusChanged.OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        if (waveStatus == EWaveState.BuildPhase)
        {
            // clear the zombies after a short timeout
            this.clearZombies = Time.time + kClearTimeout;
        }
    }

    /// <summary>
    /// Does nothing when every zombie is already dead. The loop runs from the end so the remaining
    /// indices stay valid if killing a zombie takes it out of the list.
    /// </summary>
    private void ClearZombies()
    {
        // clear the zombies
        if (this.ZombieAliveCount > 0)
        {
            // record the zombie types alive
            SortedSet<string> ZombieAliveTypes = new SortedSet<string>();

            // circumstance of death
            DeathCircumstance circmstance = new DeathCircumstance();
            // player stays at its default value, unlike the kInvalidPlayerIdentity used by the
            // remove message.
            circmstance.ownerPlayer = null;
            circmstance.removed = true;

            // kill each zombie still alive
            for (int i = this.zombies.Count - 1; i >= 0; --i)
            {
                // get the zombie
                var zombie = this.zombies[i];
                // get the health
                var health = zombie.Health;
                // don't clear if it's already dead
                if (health.IsDead)
                    continue;

                // record the zombie type for logging
                {
                    // The key joins name and current health, so one zombie type at two health
                    // values makes two entries, for example "Walker:50" and "Walker:80".
                    var info = $"{zombie.name}:{health.Health}";
                    // make sure we don't record the type twice
                    if (!ZombieAliveTypes.Contains(info))
                    {
                        ZombieAliveTypes.Add(info);
                    }
                }

                // kill it
                this.zombies[i].CharacterController.KillCharacter(ZS_Vector3.zero, circmstance);
            }

            // log the zombie types
            {
                // Builds a list with a trailing separator, e.g. "'A:10', 'B:20', ", and reports it
                // as a high severity exception because zombies should not still be alive when the
                // build phase clear runs.
                string types = "";
                foreach (var type in ZombieAliveTypes)
                {
                    types += $"'{type}', ";
                }
                DebugWrapper.LogException(
                    $"Zombies still alive, {types}"
                    , this, DebugWrapper.ErrorSeverity.High);
            }
        }
    }
}
