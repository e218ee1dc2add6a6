/*
 * Singleton that tracks each player's upgrade level per weapon and keeps those levels in step over
 * the network, with the host as authority. A local upgrade call checks the level limits and the
 * player's cash. The host then charges and applies the upgrade itself, while a client sends a
 * request that the host runs through the same path. Applying a level stores it and notifies
 * level-changed listeners, and on the host it also broadcasts a WeaponUpgradeMessage that clients
 * apply without checks. When a player disconnects, the host parks that player's levels and
 * restores them when the player connects again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ZS_UpgradeManager : Singleton<ZS_UpgradeManager>, ZS_IOnPlayerConnectionChanged
{
    /// <summary>
    /// Sent from a client to the host to ask for an upgrade. The host repeats the full limit and
    /// cash check when it receives the request.
    /// </summary>
    public class RequestWeaponUpgradeMessage : InstancedGameMessage
    {
        public PlayerIdentity Player;
        public NetworkedPrefabID WeaponID;
        public int Level;

        public RequestWeaponUpgradeMessage()
            : base(EInstancedGameMessages.WeaponUpgrades_Request)
        {
        }

        public void Set(PlayerIdentity player, NetworkedPrefabID weaponID, int level)
        {
            Player = player;
            WeaponID = weaponID;
            Level = level;
        }

        /// <summary>
        /// The order here is the serialized order: player, then weapon id, then level. Both ends
        /// run this same OnParse.
        /// </summary>
        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            Player.Parse(parser);
            WeaponID.Parse(parser);
            parser.Serialize(ref Level, "Level");
        }
    }

    /// <summary>
    /// Sent by the host after the upgrade has been paid for. Receivers store the level directly.
    /// </summary>
    public class WeaponUpgradeMessage : InstancedGameMessage
    {
        public PlayerIdentity Player;
        public NetworkedPrefabID WeaponID;
        public int Level;

        public WeaponUpgradeMessage()
            : base(EInstancedGameMessages.WeaponUpgrades_UpgradeWeapon)
        {
        }

        public void Set(PlayerIdentity player, NetworkedPrefabID weaponID, int level)
        {
            Player = player;
            WeaponID = weaponID;
            Level = level;
        }

        /// <summary>
        /// Uses the same field order as the request message.
        /// </summary>
        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            Player.Parse(parser);
            WeaponID.Parse(parser);
            parser.Serialize(ref Level, "Level");
        }
    }

    [SerializeField]
    [HideInInspector]
    private CachedComponent<ZS_NetworkedMonoBehaviour> networkBehaviour;
    public ZS_NetworkedMonoBehaviour NetworkBehaviour
    {
        get
        {
            return networkBehaviour.GetComponent;
        }
    }

    /// <summary>
    /// Live levels keyed by the pair of player and weapon object. A pair with no entry counts as
    /// level 0, and weapons received by id must resolve to the same object for their keys to match.
    /// </summary>
    private Dictionary< KeyValuePair< PlayerIdentity, ZS_WeaponBase >, int >    weaponUpgrades = new Dictionary<KeyValuePair<PlayerIdentity, ZS_WeaponBase>, int>();
    /// <summary>
    /// Holds disconnected players' levels on the host until that player connects again.
    /// </summary>
    private Dictionary< KeyValuePair< PlayerIdentity, ZS_WeaponBase >, int >    oldWeaponUpgrades = new Dictionary<KeyValuePair<PlayerIdentity, ZS_WeaponBase>, int>();

    public ZS_UpgradeManager()
        : base()
    {
        this.networkBehaviour = new CachedComponent<ZS_NetworkedMonoBehaviour>(this, true);
    }

    /// <summary>
    /// Looks up the level for the local player's identity.
    /// </summary>
    public static int Currentlevel(ZS_WeaponBase weapon)
    {
        return Currentlevel(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity, weapon);
    }

    /// <summary>
    /// Returns 0 both when no manager exists and when the pair has no entry, so every weapon starts
    /// at level 0.
    /// </summary>
    public static int Currentlevel(PlayerIdentity player, ZS_WeaponBase weapon)
    {
        if (ZS_UpgradeManager.Instance == null)
        {
            return 0;
        }

        int level;
        if (ZS_UpgradeManager.Instance.weaponUpgrades.TryGetValue(new KeyValuePair<PlayerIdentity, ZS_WeaponBase>(player, weapon), out level) == true)
        {
            return level;
        }

        return 0;
    }

    /// <summary>
    /// Unlike Currentlevel, this requires an Instance to exist.
    /// </summary>
    public static void UpgradeLevel(PlayerIdentity player, ZS_WeaponBase weapon, int level)
    {
        ZS_UpgradeManager.Instance.UpgradeLevelInternal(player, weapon, level);
    }



    protected override void OnAwake()
    {
        base.OnAwake();

        // Both handlers are named OnMessage and are told apart by their message type.
        this.NetworkBehaviour.Register<RequestWeaponUpgradeMessage>(EInstancedGameMessages.WeaponUpgrades_Request, OnMessage);
        this.NetworkBehaviour.Register<WeaponUpgradeMessage>(EInstancedGameMessages.WeaponUpgrades_UpgradeWeapon, OnMessage);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Connection changes are only tracked while the component is enabled.
        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerConnectionChanged>(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerConnectionChanged>(this);
    }

    /// <summary>
    /// Sends every stored level, for all players, to one player as separate messages, and sends
    /// nothing when the table is empty. The receiver applies each message through UpgradeWeaponNow.
    /// </summary>
    public void SyncGivenPlayer(PlayerIdentity player)
    {
        foreach( var kvp in this.weaponUpgrades )
        {
            WeaponUpgradeMessage message = ObjectPoolingSystem.GetInstance<WeaponUpgradeMessage>();

            message.Set(kvp.Key.Key, ZS_MultiplayerPrefabContainer.GetPrefabID(kvp.Key.Value), kvp.Value);

            NetworkBehaviour.SendNetworkMessage(player, message, true);
        }
    }

    private void UpgradeLevelInternal(PlayerIdentity player, ZS_WeaponBase weapon, int level)
    {
        int currentLevel = Currentlevel(player, weapon);
        // A target level at or below the current one does nothing, so repeated or stale requests
        // have no effect.
        if (currentLevel >= level)
        {
            return;
        }

        // Rejects the request when the weapon is already at its cap or the target goes past the
        // cap. With MaxLevels 3, target levels up to 3 are allowed.
        if (weapon.MaxLevels <= currentLevel || level > weapon.MaxLevels)
        {
            return;
        }

        // The result is used without a null check, so the player must be known to the game
        // manager.
        var connectedPlayer = ZS_GameManagerClient.Instance.GetConnectedPlayer(player);

        // The cost covers every level climbed, and UpgradeCost takes a zero-based index. For
        // example, going from 1 to 3 gives UpgradeCost(2) here plus UpgradeCost(1) from the loop,
        // which are the costs of levels 3 and 2.
        var cost = weapon.UpgradeCost(level - 1);
        for (int skippedLevel = currentLevel + 1; skippedLevel < level; ++skippedLevel)
        {
            cost += weapon.UpgradeCost(skippedLevel - 1);
        }
        // This early check uses local cash data. On the host, the CashRemove result below decides
        // whether the upgrade is applied.
        if (connectedPlayer.cash.Value < cost)
        {
            return;
        }

        if (PlatformIntegrationBase.Matchmaking.AreWeHost == true)
        {
            // The level is applied only when the cash removal succeeds.
            if (ZS_GameManagerClient.Instance.CashRemove(connectedPlayer.connectedPlayer.player, cost, EAttackType.Direct) == true)
            {
                UpgradeWeaponNow(player, weapon, level);
            }
        }
        else
        {
            // A client changes nothing locally. Its level arrives later, when the host broadcasts
            // a WeaponUpgradeMessage.
            RequestWeaponUpgradeMessage message = ObjectPoolingSystem.GetInstance<RequestWeaponUpgradeMessage>();
            message.Set(player, ZS_MultiplayerPrefabContainer.GetPrefabID(weapon), level);

            NetworkBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Host, message, true);
        }
    }

    /// <summary>
    /// Stores the level without any checks, even when it is lower than before. Listeners receive
    /// the previous value, which is 0 when the pair had no entry.
    /// </summary>
    private void UpgradeWeaponNow(PlayerIdentity player, ZS_WeaponBase weapon, int level)
    {
        var key = new KeyValuePair<PlayerIdentity, ZS_WeaponBase>(player, weapon);

        int old;
        if (ZS_UpgradeManager.Instance.weaponUpgrades.TryGetValue(key, out old) == false)
        {
            old = 0;
        }

        ZS_UpgradeManager.Instance.weaponUpgrades[key] = level;
        if (ZS_IOnWeaponLevelChangedHelper.ShouldCall() == true)
        {
            ZS_IOnWeaponLevelChangedHelper.Call(player, weapon, old, level);
        }

        var matchmaking = PlatformIntegrationBase.Matchmaking;
        // Only the host rebroadcasts, so a client applying a received message does not echo it
        // back out.
        if (matchmaking.ShouldSendMessages == true && matchmaking.AreWeHost == true)
        {
            WeaponUpgradeMessage message = ObjectPoolingSystem.GetInstance<WeaponUpgradeMessage>();
            message.Set(player, ZS_MultiplayerPrefabContainer.GetPrefabID(weapon), level);

            NetworkBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllOtherClients, message, true);
        }
    }

    /// <summary>
    /// Handles a client's request, which is sent to the host. An unknown weapon id is logged and
    /// the request is dropped.
    /// </summary>
    private void OnMessage(RequestWeaponUpgradeMessage message)
    {
        var weapon = ZS_MultiplayerPrefabContainer.GetObject<ZS_WeaponBase>(message.WeaponID);
        if (weapon == null)
        {
            DebugWrapper.LogException("The given weapon id does not exist");
            return;
        }

        this.UpgradeLevelInternal(message.Player, weapon, message.Level);
    }

    /// <summary>
    /// Applies the level sent by the host without limit or cash checks.
    /// </summary>
    private void OnMessage(WeaponUpgradeMessage message)
    {
        var weapon = ZS_MultiplayerPrefabContainer.GetObject<ZS_WeaponBase>(message.WeaponID);
        if (weapon == null)
        {
            DebugWrapper.LogException("The given weapon id does not exist");
            return;
        }

        this.UpgradeWeaponNow(message.Player, weapon, message.Level);
    }

    /// <summary>
    /// Static scratch list, needed because entries cannot be removed from a dictionary while it is
    /// being enumerated. It is cleared before and after each use.
    /// </summary>
    private static List< KeyValuePair<PlayerIdentity, ZS_WeaponBase> >  toRemoveList = new List<KeyValuePair<PlayerIdentity, ZS_WeaponBase>>();
    void ZS_IOnPlayerConnectionChanged.OnPlayerConnectionChanged(ZS_GameManagerClient.ConnectedPlayer player, EPlayerStatus status)
    {
        var matchmaking = PlatformIntegrationBase.Matchmaking;
        if (matchmaking.AreWeHost == true)
        {
            switch (status)
            {
                case EPlayerStatus.Connected:
                    toRemoveList.Clear();

                    PlayerIdentity playerIdentity = player.connectedPlayer.identity;
                    // When a player connects, only that player's parked entries move back into the
                    // live table and are rebroadcast to the other clients. Other players' parked
                    // entries stay parked.
                    foreach (var kvp in oldWeaponUpgrades)
                    {
                        var theKey = kvp.Key;
                        var identity = theKey.Key;
                        if (identity == playerIdentity)
                        {
                            toRemoveList.Add(kvp.Key);
                            weaponUpgrades[kvp.Key] = kvp.Value;

                            //Send to other remotes
                            WeaponUpgradeMessage message = ObjectPoolingSystem.GetInstance<WeaponUpgradeMessage>();
                            message.Set(playerIdentity, ZS_MultiplayerPrefabContainer.GetPrefabID(kvp.Key.Value), kvp.Value);

                            NetworkBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllOtherClients, message, true);
                        }
                    }

                    // Removal happens after the enumeration has finished.
                    foreach (var key in toRemoveList)
                    {
                        oldWeaponUpgrades.Remove(key);
                    }
                    toRemoveList.Clear();

                    break;
                // When a player disconnects, that player's levels are copied into
                // oldWeaponUpgrades, replacing any older parked value for the same pair, and then
                // removed from the live table.
                case EPlayerStatus.Disconnected:
                    toRemoveList.Clear();

                    PlayerIdentity playerIdentity2 = player.connectedPlayer.identity;
                    foreach (var kvp in weaponUpgrades)
                    {
                        var theKey = kvp.Key;
                        var identity = theKey.Key;
                        if (identity == playerIdentity2)
                        {
                            toRemoveList.Add(kvp.Key);
                            oldWeaponUpgrades[kvp.Key] = kvp.Value;
                        }
                    }

                    foreach (var key in toRemoveList)
                    {
                        weaponUpgrades.Remove(key);
                    }
                    toRemoveList.Clear();

                    break;
                default:
                    // Any status other than Connected or Disconnected throws.
                    throw new ArgumentException();
            }
        }
        else
        {
            // A client only drops a leaving player's levels. If the player returns, the host's
            // rebroadcast on reconnect restores them.
            switch (status)
            {
                case EPlayerStatus.Disconnected:
                    toRemoveList.Clear();

                    PlayerIdentity playerIdentity = player.connectedPlayer.identity;
                    foreach (var kvp in weaponUpgrades)
                    {
                        var theKey = kvp.Key;
                        var identity = theKey.Key;
                        if (identity == playerIdentity)
                        {
                            toRemoveList.Add(kvp.Key);
                        }
                    }

                    foreach (var key in toRemoveList)
                    {
                        weaponUpgrades.Remove(key);
                    }
                    toRemoveList.Clear();
                    break;
                case EPlayerStatus.Connected:
                    break;
                default:
                    throw new ArgumentException();
            }
        }
    }
}
