/*
 * Extends the client player manager with network messages for the host-driven respawn and for
 * forcing a player into spectator mode. After the base setup in OnAwake, it registers handlers for
 * both message types on the networked behaviour. When the base class finishes spawning dead
 * players, it broadcasts a respawn message to the other peers, whose handler starts the same spawn
 * path through the game manager.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using static PlatformIntegration_Networking;

using static ZS_GameManagerClient;

public class ZS_PlayerManagerServer : ZS_PlayerManagerClient
{
    public class OnSpawnDeadPlayersMessage : InstancedGameMessage
    {
        public OnSpawnDeadPlayersMessage() : base((EInstancedGameMessages)((byte)EInstancedGameMessages.PlayerManager_OnSpawnDeadPlayers))
        {

        }
    }

    public class SetPlayerSpectatorMessage : InstancedGameMessage
    {
        public SetPlayerSpectatorMessage() : base((EInstancedGameMessages)((byte)EInstancedGameMessages.PlayerManager_SetPlayerSpectator))
        {

        }

        public void Set()
        {

        }
    }

    #region Monobehaviour functions
    protected override void OnAwake()
    {
        base.OnAwake();
        // The handler is chosen by the OnMessage overload that matches each message type.
        NetworkedMonoBehaviour.Register<OnSpawnDeadPlayersMessage>((EInstancedGameMessages)((byte)EInstancedGameMessages.PlayerManager_OnSpawnDeadPlayers), OnMessage);
        NetworkedMonoBehaviour.Register<SetPlayerSpectatorMessage>((EInstancedGameMessages)((byte)EInstancedGameMessages.PlayerManager_SetPlayerSpectator), OnMessage);
    }
    #endregion

    /// <summary>
    /// Nothing is sent during the build phase, for an unknown player, or when the player already
    /// has a control object; otherwise that player alone is told to start spectating.
    /// </summary>
    public void SyncGivenPlayer(PlayerIdentity player)
    {
        if (ZS_WaveSystemClient.Instance.CurrentWaveState == EWaveState.BuildPhase)
        {
            return;
        }

        ConnectedPlayer connectedPlayer = ZS_GameManagerClient.Instance.GetConnectedPlayer(player);

        if (connectedPlayer == null)
        {
            return;
        }
        if (connectedPlayer.connectedPlayer.player.control != null)
        {
            return;
        }

        SetPlayerSpectatorMessage message = ObjectPoolingSystem.GetInstance<SetPlayerSpectatorMessage>();
        message.Set();
        NetworkedMonoBehaviour.SendNetworkMessage(player, message);
    }

    protected override void OnSpawnDeadPlayers()
    {
        base.OnSpawnDeadPlayers();

        // The message is broadcast only when the matchmaking layer allows outgoing messages.
        if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
        {
            OnSpawnDeadPlayersMessage message = ObjectPoolingSystem.GetInstance<OnSpawnDeadPlayersMessage>();
            NetworkedMonoBehaviour.SendNetworkMessage(ESendTo.Others, message);
        }
    }

    /// <summary>
    /// Receiving peers run the respawn through the game manager rather than calling the base spawn
    /// directly.
    /// </summary>
    private void OnMessage(OnSpawnDeadPlayersMessage message)
    {
        ZS_GameManagerClient.Instance.SpawnDeadPlayers();
    }

    private void OnMessage(SetPlayerSpectatorMessage message)
    {
        // Spectating is forced only if the helper reports that it should be.
        if (ZS_IForcePlayerSpectatorHelper.ShouldCall())
        {
            ZS_IForcePlayerSpectatorHelper.Call();
        }
    }
}
