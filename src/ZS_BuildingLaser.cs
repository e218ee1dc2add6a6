/*
 * Laser fence stretched between two placement points that damages zombies entering its trigger and
 * pays for the damage out of its own health. InitialiseSpecial places the end pieces, scales the
 * centre pieces and spreads copies of the decorations along the span; SpecialCount sets both the
 * width and the damage multiplier. On the host, a trigger enter damages the zombie, sends a
 * FireMessage to the other machines and deducts the cost from the laser's health. The message and
 * a successful hit both set playAttackSound, which FixedUpdate turns into one attack sound.
 */
using UnityEngine;

public class ZS_BuildingLaser : ZS_BuildingBase, ZS_IOnTriggerEnter3D, GlobalCallbackSystem.CallbackInterface
{
    [SerializeField]
    private ZS_CollisionDetection3D collisionDetection;
    [SerializeField]
    private DatabaseValueFloatNew damagePerSecond;

    [SerializeField]
    private DatabaseValueBoolNew distributeRewards;

    [SerializeField]
    private ZS_AudioController audioSource;
    [SerializeField]
    private AudioCollection audioIdle;
    [SerializeField]
    private AudioCollection audioAttack;
    private bool playAttackSound;

    [SerializeField]
    private Transform[] leftTransforms;
    [SerializeField]
    private Transform[] rightTransforms;
    [SerializeField]
    private Transform[] centreTransforms;

    [SerializeField]
    private Sizeables[] sizeables;

    /// <summary>
    /// Width in cells equals SpecialCount, falling back to 1 when it is zero; for example,
    /// SpecialCount 4 gives (4,1).
    /// </summary>
    override public Vector2 BuildingSize
    {
        get
        {
            if (SpecialCount != 0)
            {
                return new Vector2(SpecialCount, 1f);
            }
            else
            {
                return new Vector2(1f, 1f);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        collisionDetection.callbackSystem_TriggerEnter.Register(this);

        this.Register<FireMessage>(EInstancedGameMessages.BuildingTesla_Fire, OnMessage);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        ObjectAssigned(collisionDetection, "collisionDetection");
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (audioSource != null)
        {
            audioSource.Play(audioIdle);
        }
        playAttackSound = false;
    }

    protected void FixedUpdate()
    {
        // The flag is consumed once per physics step, so several hits within one step play a
        // single attack sound.
        if (playAttackSound)
        {
            playAttackSound = false;
            if (audioSource != null)
            {
                audioSource.PlayOneShot(audioAttack);
            }
        }
    }

    protected override void UpdateHealthObject(MeshRenderer healthIndicator)
    {
        base.UpdateHealthObject(healthIndicator);

        Transform t = healthIndicator.transform;
        Vector3 scale = t.localScale;
        // Stretches the health indicator along local x to match the span count.
        scale.x = SpecialCount;
        t.localScale = scale;
    }

    public override void InitialiseSpecial(ZS_Vector3 worldPositionFrom, ZS_Vector3 worldPositionTo, int count)
    {
        base.InitialiseSpecial(worldPositionFrom, worldPositionTo, count);
        ZS_Vector3 dif = worldPositionTo - worldPositionFrom;
        float size = dif.magnitude;
        ZS_Vector3 dir = dif / size;

        // The centre span is the distance plus one snap, for example distance 4 with SnapTo 1
        // gives 5. The end pieces are pushed half a snap outward along their local x.
        float centreSize = size + ZS_BuildingManager.SnapTo;
        float halfSnap = ZS_BuildingManager.SnapTo * 0.5f;
        foreach (Transform tLeft in leftTransforms)
        {
            tLeft.position = worldPositionFrom;
            Vector3 p = tLeft.localPosition;
            p.x -= halfSnap;
            tLeft.localPosition = p;
        }

        foreach (Transform tRight in rightTransforms)
        {
            tRight.position = worldPositionTo;
            Vector3 p = tRight.localPosition;
            p.x += halfSnap;
            tRight.localPosition = p;
        }

        foreach (Transform tCenter in centreTransforms)
        {
            Vector3 p = tCenter.localScale;
            p.x = centreSize;
            tCenter.localScale = p;
        }

        foreach(Sizeables sizeable in sizeables)
        {
            // Copies are spaced at equal fractions of centreSize, measured from worldPositionFrom.
            // For example, centreSize 5 with everyNInstances 2 gives 2.5, which RoundToInt rounds
            // to the even value 2. outOf is then 3, placing copies at about 1.67 and 3.33.
            int noToGenerate = Mathf.RoundToInt(centreSize / sizeable.everyNInstances);
            int outOf = noToGenerate + 1;

            for(int i = 0; i < noToGenerate; ++i)
            {
                float atPoint = centreSize / outOf * (i + 1);

                Transform t;
                // The first position reuses the existing template object; later ones are
                // instantiated under the same parent.
                if (i == 0)
                {
                    t = sizeable.prefab;
                }
                else
                {
                    t = Instantiate(sizeable.prefab, sizeable.prefab.parent);
                }

                Vector3 localPos = t.localPosition;
                t.position = worldPositionFrom + (dir * atPoint);
                Vector3 localPost = t.localPosition;
                // The copy follows the line in x and z but keeps its original local height.
                t.localPosition = new Vector3(localPost.x, localPos.y, localPost.z);
            }
        }
    }

    void ZS_IOnTriggerEnter3D.CollisionDetection_OnTriggerEnter(ZS_CollisionDetection3D thisObject, Collider other)
    {
        if (!PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            return;
        }

        ZS_ZombieController zombie = GetZombie(other);
        if (zombie == null)
        {
            return;
        }

        // Damage scales with the laser's remaining health, so its health acts as a budget. For
        // example, with damagePerSecond 2 and SpecialCount 3 the total is 6, and 10 health gives
        // 60 desired damage. A zombie with 25 health takes 25, and the laser loses 25/6, about
        // 4.17. A SpecialCount of 0 gives zero damage, so nothing happens.
        float totalDamagePerSecond = damagePerSecond * SpecialCount;
        float desiredDamage = Health.Health * totalDamagePerSecond;

        bool distributeRewards = this.distributeRewards;
        ZS_Health health = zombie.Health;
        // Capping at the zombie's remaining health means the laser is only charged for damage the
        // zombie can absorb.
        float canTakeDamage = Mathf.Min(health.Health, desiredDamage);
        if (canTakeDamage > 0f)
        {
            // |= keeps the flag set if a message or earlier hit already set it during this step.
            playAttackSound |= health.TakeDamage(OwningPlayer, canTakeDamage, ZS_Vector3.zero, EDamageType.Laser, gameObject, EAttackType.Buffered, distributeRewards);
            var msg = ObjectPoolingSystem.GetInstance<FireMessage>();
            msg.Set();
            // The message is sent whenever damage is attempted, whatever TakeDamage returned.
            SendNetworkMessage(PlatformIntegration_Networking.ESendTo.EveryoneElse, msg, true, EMessageReliability.Reliable);

            float healthUsed = canTakeDamage / totalDamagePerSecond;
            if (healthUsed > 0f)
            {
                Health.TakeDamage(null, healthUsed, ZS_Vector3.zero, EDamageType.Unknown, gameObject, EAttackType.Buffered, false);
            }
        }
        
    }

    /// <summary>
    /// Follows collider, then ZS_PhysicsProperties, then the health delegate, then the target
    /// health, and looks for ZS_ZombieController there. Any missing link gives null.
    /// </summary>
    private ZS_ZombieController GetZombie(Collider other)
    {
        if (other == null)
        {
            return null;
        }

        ZS_PhysicsProperties properties = other.GetComponent<ZS_PhysicsProperties>();
        if (properties == null)
        {
            return null;
        }

        ZS_HealthDelegate hd = properties.Health;
        if (hd == null)
        {
            return null;
        }

        ZS_Health health = hd.TargetHealth;
        if (health == null)
        {
            return null;
        }

        return health.GetComponent<ZS_ZombieController>();
    }

    [System.Serializable]
    private struct Sizeables
    {
        public Transform prefab;
        public int everyNInstances;
    }

    /// <summary>
    /// Carries no fields and Set does nothing; its arrival alone tells the other machines to play
    /// the attack sound.
    /// </summary>
    public class FireMessage : InstancedGameMessage
    {
        public FireMessage() :
            base(EInstancedGameMessages.BuildingTesla_Fire)
        {

        }

        public void Set()
        {

        }
    }
    private void OnMessage(FireMessage message)
    {
        playAttackSound = true;
    }
}
