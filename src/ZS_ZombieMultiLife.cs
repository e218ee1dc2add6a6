/*
 * Lets a zombie fake its death up to numberOfRevives times before really dying. On each fatal
 * health change it either plays FakeDeath, disables physics and the listed behaviours and uses up
 * a life, or, once lives reach numberOfRevives, reports the death itself. It must report it
 * because OnEnable turns off the automatic death handling. The animator's OnGetUp event restores
 * everything, heals to full and stacks another set of damage, attack speed and movement modifiers.
 * Both counters are sent to a player requesting sync, and the receiving copy reapplies one
 * modifier set per get-up.
 */
using UnityEngine;

public class ZS_ZombieMultiLife : ZS_MonoBehaviour, ZS_IOnChangeHealth, ZS_IOnRequestSync
{
    /// <summary>
    /// Each count is held as uint and the int properties cast on every get and set.
    /// </summary>
    private class OnSetCurrentLifeMessage : InstancedGameMessage
    {
        private uint life;
        private uint getUp;

        public int Life
        {
            get
            {
                return (int) life;
            }

            set
            {
                life = (uint) value;
            }
        }

        public int GetUp
        {
            get
            {
                return (int) getUp;
            }
            set
            {
                getUp = (uint) value;
            }
        }

        public OnSetCurrentLifeMessage() : base(EInstancedGameMessages.MultiLife_SetCurrentLife)
        {
        }

        public void Set(int life, int getUp)
        {
            Life = life;
            GetUp = getUp;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            
            // The order of these two calls defines the message layout: life first, then getUp.
            parser.Serialize(ref life, 4, "life");
            parser.Serialize(ref getUp, 4, "getUp");
        }
    }

    [SerializeField] [ReadOnly] [ParentComponent] private CachedComponent<ZS_CharacterControl> characterControl;
    [SerializeField] [ReadOnly] [ParentComponent] private CachedComponent<ZS_ZombieController> zombieController;

    /// <summary>
    /// Fake deaths allowed before a real one; 0 makes the first death real.
    /// </summary>
    [SerializeField] private int numberOfRevives;
    /// <summary>
    /// Fake deaths used so far; compared against numberOfRevives on each fatal hit.
    /// </summary>
    private int currentLife = 0;
    /// <summary>
    /// Completed get-ups, each of which has applied one BoostStats.
    /// </summary>
    private int currentGetUpCount = 0;

    [SerializeField] private AudioCollection respawnSound;
    [SerializeField] private ZS_AudioController respawnAudioController;

    [SerializeField]
    private DatabaseValueFloatNew damageModifier;

    [ SerializeField]
    private DatabaseValueFloatNew speedModifier;

    [SerializeField]
    private DatabaseValueFloatNew attackSpeedModifier;

    [SerializeField] private MonoBehaviour[] componentsToToggle;

    private ZS_CharacterControl CharacterControl { get { return characterControl.GetComponent; } }

    private ZS_ZombieController ZombieController { get { return zombieController.GetComponent; } }

    private static AnimatorVariable sAnimatorVariableFakeDeath = "FakeDeath";

    protected void Awake()
    {
        // Registered once in Awake, unlike the health and sync callbacks, which follow enable and
        // disable.
        CharacterControl.AnimatorEvents.ListenForEvent("OnGetUp", OnGetUp);

        CharacterControl.Register<OnSetCurrentLifeMessage>(EInstancedGameMessages.MultiLife_SetCurrentLife, this.OnMessage);
    }

    protected void OnEnable()
    {
        // Counters restart on every enable, so the zombie gets its full set of revives again.
        currentLife = 0;
        currentGetUpCount = 0;
        // Both flags hand death handling to OnChangeHealth, which chooses between a fake and a
        // real death.
        CharacterControl.ShouldCallCharacterDied = false;
        ZombieController.ControlDeath = false;
        ZombieController.Health.OnHealthChanged.Register(this);

        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnRequestSync>.Register(this);
    }

    protected void OnDisable()
    {
        ZombieController.Health.OnHealthChanged.Unregister(this);

        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnRequestSync>.Unregister(this);
    }

    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        if (!isDead)
        {
            return;
        }

        // Example: with numberOfRevives 2, the first death takes currentLife 0 to 1 and the second
        // 1 to 2, both fake; the third finds 2 >= 2 and is real.
        if (currentLife >= numberOfRevives)
        {
            // Uses the invalid identity when no player caused the damage.
            DeathCircumstance circumstance = new DeathCircumstance(false, ownerObject, player != null ? player.PlayerIdentity : PlayerIdentity.kInvalidPlayerIdentity);
            CharacterControl.NotifyOfCharacterDeath(direction, damageType, circumstance);
            ZombieController.OnCharacterDiedExternal(CharacterControl, direction, damageType, circumstance);
        }
        else
        {
            ++currentLife;

            CharacterControl.AnimatorEvents.SetTrigger(ref sAnimatorVariableFakeDeath);
            // Physics and behaviours stay off until the animator fires OnGetUp.
            CharacterControl.EnablePhysics(false);
            EnableBehaviours(false);
        }
    }

    private void EnableBehaviours(bool shouldEnable)
    {
        foreach (MonoBehaviour behaviour in componentsToToggle)
        {
            if (behaviour == null)
            {
                continue;
            }
            behaviour.enabled = shouldEnable;
        }
    }

    private void OnGetUp()
    {
        EnableBehaviours(true);
        ZS_CharacterControl charControl = CharacterControl;
        charControl.EnablePhysics(true);
        // Counted before boosting so a sync sent afterwards includes this boost.
        ++currentGetUpCount;
        BoostStats();

        ZS_Health health = charControl.Health;
        // Healing by MaxHealth fills health from whatever level it was left at.
        health.Heal(health.MaxHealth);

        if (respawnAudioController != null && respawnSound != null)
        {
            respawnAudioController.PlayOneShot(respawnSound);
        }
    }

    /// <summary>
    /// Each call adds another set of modifiers, so boosts stack with every get-up.
    /// </summary>
    private void BoostStats()
    {
        ZombieController.ApplyDamageModifier(damageModifier);
        ZombieController.ApplyAttackSpeedModifier(attackSpeedModifier);
        CharacterControl.AddSpeedModifier(new ZS_CharacterSlownessModifier(speedModifier));
    }

    /// <summary>
    /// Replays one BoostStats per reported get-up; for example GetUp 2 applies the modifiers twice
    /// on this copy.
    /// </summary>
    private void OnMessage(OnSetCurrentLifeMessage message)
    {
        currentLife = message.Life;
        currentGetUpCount = message.GetUp;

        for (int i = 0; i < currentGetUpCount; ++i)
        {
            BoostStats();
        }
    }

    void ZS_IOnRequestSync.OnRequestSync(PlayerIdentity player)
    {
        OnSetCurrentLifeMessage messageOut = ObjectPoolingSystem.GetInstance<OnSetCurrentLifeMessage>();
        messageOut.Set(currentLife, currentGetUpCount);
        // Sent only to the player that asked for sync.
        CharacterControl.SendNetworkMessage(player, messageOut, true);
    }
}
