/*
 * Gives a bullet's contact an explosion. When activated, it spawns an explosion at the bullet's
 * position and then kills the bullet. The explosion uses the contact's damage and the stored
 * radius, faction, owner and boss modifier. SetExplosiveStats stores those values. When
 * initialisation is asked to send messages, the radius and faction go out in a network message,
 * and the receiving copies apply them through OnMessage with no owner. Awake registers that
 * handler and makes sure five explosion effects are pooled.
 */
using UnityEngine;

public sealed class ZS_BulletOnContactEffectExplosion : ZS_BulletOnContactEffect
{
    [SerializeField]
    private float blastRadius = 10f;
    [SerializeField]
    private ZS_PooledAudioAndParticleSystem explosionEffect;

    /// <summary>
    /// Faction, owner and boss modifier keep their defaults until SetExplosiveStats runs; as a
    /// float field, modifierBosses starts at zero.
    /// </summary>
    private ZS_EFaction faction;
    private GameObject owner;
    private float modifierBosses;

    protected override void Awake()
    {
        base.Awake();
        // Registering in Awake lets remote copies pick up the radius and faction sent by the
        // owning side.
        NetworkBehaviour.Register<BulletOnContactEffectExplosionMessage>(EInstancedGameMessages.BulletOnContactEffectExplosionInitialise, OnMessage);
        ZS_GlobalPoolingSystem.EnsurePrefabs(explosionEffect, 5);
    }

    protected override void OnInitialise(bool shouldSendMessages)
    {
        base.OnInitialise(shouldSendMessages);
        // The message carries blastRadius and faction as they are at this moment, so
        // SetExplosiveStats has to run before initialisation for the values to be sent.
        if (shouldSendMessages)
        {
            OnInitialiseNetworkStuff();
        }
    }

    public override void Activate(GameObject hitObject)
    {
        base.Activate(hitObject);
        ZS_GameManagerClient.ConnectedPlayer playerObj;
        // Without a game manager client, the error is logged and the explosion still spawns, with
        // no player credited.
        if (!SingletonBase<ZS_GameManagerClient>.Instance) { DebugWrapper.LogException("No game manager client"); playerObj = null; }
        else playerObj = SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(NetworkBehaviour.Owner);
        // Self damage is on and falloff is linear; characters and buildings take full damage,
        // while bosses are scaled by modifierBosses.
        ZS_GameUtilities.SpawnExplosion(
            spawnDecal: true, player: playerObj == null ? null : playerObj.connectedPlayer.player, faction,
            source: gameObject, hitObject, prefab: explosionEffect, position: transform.position, damage: OnContact.damage,
            blastRadius, damageSelf: true, ZS_GameUtilities.FalloffDamageModel.Linear, owner: owner, modifierCharacters: 1f, modifierBuildings: 1f,
            modifierBosses);
        OnContact.Kill();
    }

    public void SetExplosiveStats(float radius, ZS_EFaction faction, GameObject owner, float modifierBosses = 1f)
    {
        this.faction = faction;
        this.blastRadius = radius;
        this.owner = owner;
        this.modifierBosses = modifierBosses;
    }

    public class BulletOnContactEffectExplosionMessage : InstancedGameMessage
    {
        public float BlastRadius;
        byte faction;
        /// <summary>
        /// The faction travels as a byte and is cast both ways, so only values that fit in a byte
        /// survive the round trip.
        /// </summary>
        public ZS_EFaction Faction { get { return (ZS_EFaction)faction; } set { faction = (byte)value; } }

        public BulletOnContactEffectExplosionMessage() : base(EInstancedGameMessages.BulletOnContactEffectExplosionInitialise) { }

        public void Set(float blastRadius, ZS_EFaction faction)
        {
            BlastRadius = blastRadius;
            Faction = faction;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            parser.Serialize(ref BlastRadius, "blastRadius");
            parser.Serialize(ref faction, 2, "faction");
        }
    }

    void OnInitialiseNetworkStuff()
    {
        // The message comes from the object pool and is filled with the current stats before
        // sending.
        BulletOnContactEffectExplosionMessage message = ObjectPoolingSystem.GetInstance<BulletOnContactEffectExplosionMessage>();
        message.Set(blastRadius, faction);
        NetworkBehaviour.SendNetworkMessage(message);
    }

    void OnMessage(BulletOnContactEffectExplosionMessage message)
    {
        // With the default parameter, this also sets modifierBosses to 1 on the receiving side.
        SetExplosiveStats(message.BlastRadius, message.Faction, null); // owner can't be networked so just pass in null
    }

}
