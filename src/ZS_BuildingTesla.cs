using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Rendering;
using static PlatformIntegration_Networking;

/// <summary>
/// Only the host decides when to charge and whom to strike; clients replay the sound and lightning
/// from network messages.
/// </summary>
public class ZS_BuildingTesla : ZS_BuildingBase
{
    [Header("Tesla")]
    [SerializeField]
    private Transform attackCentre;
    [SerializeField]
    private DatabaseValueIntNew attackCount;
    [SerializeField]
    private DatabaseValueFloatNew attackRange;
    [SerializeField]
    private DatabaseValueFloatNew attackDamage;
    [SerializeField]
    private DatabaseValueFloatNew attackChargingTime;
    [SerializeField]
    private DatabaseValueBoolNew distributeReward;
    [SerializeField]
    private ZS_ProEffectLightning lightningPrefab;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioCollection chargingSound;
    [SerializeField]
    private AudioCollection attackingSound;
    [SerializeField]
    private AudioCollection loopSound;

    private bool isCharging;
    private float chargingTime;

    public override float RadiusShownDistance
    {
        get
        {
            return attackRange;
        }
    }
    public override float RadiusShownMinAngle
    {
        get
        {
            return 0.0f;
        }
    }
    public override float RadiusShownMaxAngle
    {
        get
        {
            return 360.0f;
        }
    }

    private Vector3 CentrePoint
    {
        get
        {
            return attackCentre.position;
        }
    }

    /// <summary>
    /// Static scratch lists are shared by every tesla; this holds because Fire fills and clears
    /// them within a single call.
    /// </summary>
    private static List<ZS_ZombieController> sZombieCache_Temp = new List<ZS_ZombieController>();
    private static List<ZS_ZombieController> sZombieCache_ToAttack = new List<ZS_ZombieController>();

    protected override void Awake()
    {
        base.Awake();

        Register<StartChargingMessage>(EInstancedGameMessages.Tesla_StartCharging, OnMessage);
        Register<FireMessage>(EInstancedGameMessages.Tesla_Fire, OnMessage);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Two lightning effects per possible target are kept pooled so a strike does not
        // instantiate during play.
        ZS_GlobalPoolingSystem.EnsurePrefabs(lightningPrefab, attackCount * 2);

        if(loopSound != null && audioSource != null)
        {
            loopSound.Play(audioSource);
        }
    }

    protected void Update()
    {
        // Clients never start charging on their own; they follow the host's StartChargingMessage.
        if (!PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            return;
        }

        if(isCharging)
        {
            // Fires once the configured charging time has passed since charging began, whether or
            // not zombies remain in range.
            if(chargingTime + (float)attackChargingTime <= Time.time)
            {
                Fire();
            }
        }
        else
        {
            List<ZS_ZombieController> zombies = SingletonBase<ZS_ZombieManagerClient>.Instance.Zombies;
            if (zombies.Count > 0)
            {
                // Squared range avoids a square root per zombie, e.g. a range of 5 compares
                // against 25.
                float attackRangeSqr = attackRange.value;
                attackRangeSqr *= attackRangeSqr;

                Vector3 centrePoint = CentrePoint;
                foreach (ZS_ZombieController zombie in zombies)
                {
                    if (zombie == null || zombie.Health.IsDead)
                    {
                        continue;
                    }

                    float distSqr = (centrePoint - zombie.transform.position).sqrMagnitude;
                    if (distSqr < attackRangeSqr)
                    {
                        StartCharging();
                        // One zombie in range is enough to begin charging.
                        break;
                    }
                }
            }
        }
    }

    private void StartCharging()
    {
        isCharging = true;
        chargingTime = Time.time;

        if (chargingSound != null && audioSource != null)
        {
            chargingSound.PlayOneShot(audioSource);
        }

        // Only the host broadcasts, so a client running this from a message does not echo it back.
        if (PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            StartChargingMessage message = ObjectPoolingSystem.GetInstance<StartChargingMessage>();
            message.Set();
            SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllButSelf, message);
        }
    }

    private void Fire()
    {
        isCharging = false;
        chargingTime = 0.0f;

        if(attackingSound != null && audioSource != null)
        {
            attackingSound.PlayOneShot(audioSource);
        }

        List<ZS_ZombieController> allZombies = SingletonBase<ZS_ZombieManagerClient>.Instance.Zombies;

        int attackAmount = attackCount;

        sZombieCache_Temp.Clear();
        sZombieCache_Temp.EnsureCapacity(allZombies.Count);
        sZombieCache_Temp.AddRange(allZombies);
                
        sZombieCache_ToAttack.Clear();
        sZombieCache_ToAttack.EnsureCapacity(attackAmount);
        float attackRangeSqr = attackRange.value;
        attackRangeSqr *= attackRangeSqr;

        Vector3 centrePoint = CentrePoint;
        // Picks random distinct zombies until attackCount targets are found or the candidates run
        // out; each pick is removed so none is hit twice.
        while (sZombieCache_ToAttack.Count != attackAmount && sZombieCache_Temp.Count != 0)
        {
            int index = sZombieCache_Temp.RandomIndex();
            ZS_ZombieController zombie = sZombieCache_Temp[index];

            if (zombie != null && !zombie.Health.IsDead)
            {
                float distSqr = (centrePoint - zombie.transform.position).sqrMagnitude;
                if (distSqr < attackRangeSqr)
                {
                    sZombieCache_ToAttack.Add(zombie);
                }
            }

            // Out-of-range and dead picks are removed too, so the loop always ends.
            sZombieCache_Temp.RemoveAt(index);
        }

        // When nothing is in range the charge is spent with no damage and no message sent.
        if (sZombieCache_ToAttack.Count > 0)
        {
            float damage = attackDamage;
            bool shouldDistributeIncome = distributeReward;
            foreach (ZS_ZombieController zombie in sZombieCache_ToAttack)
            {
                zombie.Health.TakeDamage(ZS_PlaceableObject.OwningPlayerGlobal(Owner), damage, default, EDamageType.Electricity, gameObject, EAttackType.Direct, shouldDistributeIncome, damageMultiplier: 1.0f, healthMultiplier: 1.0f, damageTakenMultiplier: 1.0f);
                ZS_GlobalPoolingSystem.SpawnPrefab(lightningPrefab).PerformLightning(centrePoint, zombie.CharacterController.TargetPoint);
            }

            // The host sends the struck IDs with positions so clients draw the same bolts.
            if (PlatformIntegrationBase.Matchmaking.AreWeHost)
            {
                FireMessage message = ObjectPoolingSystem.GetInstance<FireMessage>();
                message.Set(sZombieCache_ToAttack);
                SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllButSelf, message);
            }
        }

        sZombieCache_Temp.Clear();
        sZombieCache_ToAttack.Clear();
    }

    private void OnMessage(StartChargingMessage message)
    {
        StartCharging();
    }

    private void OnMessage(FireMessage message)
    {
        // Clients reset their charging state here since Update returns early for them and never
        // calls Fire.
        isCharging = false;
        chargingTime = 0.0f;

        if (attackingSound != null && audioSource != null)
        {
            attackingSound.PlayOneShot(audioSource);
        }

        Vector3 centrePoint = CentrePoint;
        // Lightning only; damage is applied solely on the host.
        foreach (KeyValuePair<ZS_InstanceID, CompressedVector3> pair in message.List)
        {
            Vector3 endPosition;

            ZS_NetworkedMonoBehaviour networkedObject = ZS_NetworkComponentContainer.GetNetworkedObject(pair.Key);
            if(networkedObject == null)
            {
                // Use raw compressed position
                endPosition = pair.Value.v;
            }
            else
            {
                ZS_ZombieController zombie = networkedObject.GetComponent<ZS_ZombieController>();
                if(zombie == null)
                {
                    // Use raw compressed position
                    endPosition = pair.Value.v;
                }
                else
                {
                    // Our local target point for a better accuracy
                    endPosition = zombie.CharacterController.TargetPoint;
                }
            }

            ZS_GlobalPoolingSystem.SpawnPrefab(lightningPrefab).PerformLightning(centrePoint, endPosition);
        }
    }

    private class StartChargingMessage : InstancedGameMessage
    {
        public StartChargingMessage() : base(EInstancedGameMessages.Tesla_StartCharging)
        {
        }

        public void Set()
        {
        }
    }

    private class FireMessage : InstancedGameMessage
    {
        /// <summary>
        /// Each entry pairs a zombie's network ID with its position at strike time, used when the
        /// ID no longer resolves locally.
        /// </summary>
        public List<KeyValuePair<ZS_InstanceID, CompressedVector3>> List = new List<KeyValuePair<ZS_InstanceID, CompressedVector3>>();

        public FireMessage() : base(EInstancedGameMessages.Tesla_Fire)
        {

        }

        public void Set(List<ZS_ZombieController> list)
        {
            List.Clear();
            List.EnsureCapacity(list.Count);

            foreach (ZS_ZombieController controller in list)
            {
                CompressedVector3 endPosition = new CompressedVector3(2)
                {
                    v = controller.transform.position
                };

                List.Add(new KeyValuePair<ZS_InstanceID, CompressedVector3>(controller.CharacterController.InstanceID, endPosition));
            }
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            if (parser.IsReading)
            {
                List.Clear();

                int size = 0;
                // The count is written with 8 bits, so at most 255 targets survive serialization.
                parser.Serialize(ref size, 8, "size");
                List.EnsureCapacity(size);

                for (int n = 0; n < size; ++n)
                {
                    ZS_InstanceID id = new ZS_InstanceID();
                    CompressedVector3 endPosition = new CompressedVector3(2);

                    // Reads must stay in the same order as writes below: ID then position.
                    id.Parse(parser);
                    endPosition.Parse(parser);

                    List.Add(new KeyValuePair<ZS_InstanceID, CompressedVector3>(id, endPosition));
                }
            }
            else
            {
                int size = List.Count;
                parser.Serialize(ref size, 8, "size");

                for(int n = 0; n < size; ++n)
                {
                    KeyValuePair<ZS_InstanceID, CompressedVector3> pair = List[n];
                    pair.Key.Parse(parser);
                    pair.Value.Parse(parser);
                }
            }
        }
    }
}
