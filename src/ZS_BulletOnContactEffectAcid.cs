/*
 * Contact effect that spawns a pooled ZS_AcidEffect2 at the bullet's position with the stored
 * range, duration and damage, then starts the bullet's destroy sequence through DestroySelf. When
 * initialised with message sending on, it sends those stats to other clients in a reliable
 * message, and the receivers apply them through SetAcidStats.
 */
using UnityEngine;
using UnityEngine.Events;

public class ZS_BulletOnContactEffectAcid : ZS_BulletOnContactEffect
{
    [SerializeField]
    private ZS_AcidEffect2                      acidEffect;

    private float                               acidRange;
    private float                               duration;
    private float                               damage;

    protected override void                     Awake()
    {
        base.Awake();

        // Registered in Awake, so stats sent by the sending side reach OnMessage on other clients.
        NetworkBehaviour.Register<BulletOnContactEffectAcidInitialiseMessage>(EInstancedGameMessages.BulletOnContactEffectAcidInitialise, OnMessage);
    }

    protected override 	void 		            OnInitialise(bool shouldSendMessages)
    {
        base.OnInitialise(shouldSendMessages);

        // The message carries whatever SetAcidStats stored before this call, so the stats must be
        // set before Initialise runs.
        if (shouldSendMessages)
        {
            OnInitialiseNetworkStuff();
        }
    }

    public override void                        Activate(GameObject hitObject)
    {
        base.Activate(hitObject);

        var effect = ZS_GlobalPoolingSystem.SpawnPrefab(acidEffect, transform.position, Quaternion.identity, null);
        effect.Create(null, acidRange, duration, damage);

        // DestroySelf rather than Kill lets any ZS_BulletDestroy components on the object finish
        // before the bullet is removed.
        DestroySelf();
    }

    public                                      void            SetAcidStats(float acidRange, float duration, float damage)
    {
        this.acidRange          = acidRange;
        this.duration           = duration;
        this.damage             = damage;
    }

    //! Replication

    public class BulletOnContactEffectAcidInitialiseMessage : InstancedGameMessage
    {
        public          float                   AcidRange;
        public          float                   Duration;
        public          float                   Damage;

        public BulletOnContactEffectAcidInitialiseMessage() : base(EInstancedGameMessages.BulletOnContactEffectAcidInitialise)
        {
        }

        public 		    void				    Set(float acidRange, float duration, float damage)
        {
            AcidRange   = acidRange;
            Duration    = duration;
            Damage      = damage;
        }

        protected override void 		        OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            // The three fields are serialized in this fixed order, each under its own name.
            parser.Serialize(ref this.AcidRange, "AcidRange");
            parser.Serialize(ref this.Duration, "Duration");
            parser.Serialize(ref this.Damage, "Damage");
        }
    }

    private                                     void            OnInitialiseNetworkStuff()
    {
        var message = ObjectPoolingSystem.GetInstance<BulletOnContactEffectAcidInitialiseMessage>();
        message.Set(acidRange, duration, damage);
        NetworkBehaviour.SendNetworkMessage(message, true, EMessageReliability.Reliable);
    }

    private                                     void            OnMessage(BulletOnContactEffectAcidInitialiseMessage message)
    {
        // Damage is forced to 0 here, so acid spawned on a receiving client deals no damage there;
        // only the sender's copy uses the real value.
        SetAcidStats(message.AcidRange, message.Duration, 0.0f);
    }
}
