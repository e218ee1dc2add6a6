/*
 * Holds the shared wave state (current wave, next wave, countdown, wave phase and zombie count) in
 * one singleton and mirrors each change to the other peers. Each setter stores its value locally
 * and then, only when matchmaking reports that we are host and should send messages, fills a
 * pooled message and sends it. Peers receive these through the handlers registered in OnAwake,
 * which decode the buffer and call the same setter; on a non-host peer ShouldSend is false, so the
 * value is not sent on again. Wave-phase and zombie-count changes are also published through
 * GlobalCallbackSystem, with initial-state handlers that report the current values.
 * SyncGivenPlayer pushes a snapshot to a single player, and the nested message classes define what
 * is serialized.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class ZS_WaveSystemClient : Singleton<ZS_WaveSystemClient>
{
    /// <summary>
    /// Resolved lazily from this same component (ESourceOfCachedComponent.ThisComponent), so a
    /// ZS_NetworkedMonoBehaviour is expected on the same GameObject.
    /// </summary>
    [SerializeField] [HideInInspector] private CachedComponent<ZS_NetworkedMonoBehaviour> networkedComponent;

    [SerializeField] private AudioSource waveClearedSource;

    public ZS_WaveSystemClient()
    {
        networkedComponent = new CachedComponent<ZS_NetworkedMonoBehaviour>(this,
            ESourceOfCachedComponent.ThisComponent, true, true, false, false);
    }

    /// <summary>
    /// Every send and every handler registration in this class goes through this cached lookup.
    /// </summary>
    private ZS_NetworkedMonoBehaviour NetworkedComponent => networkedComponent.GetComponent;

    private static bool ShouldSend
    {
        get
        {
            PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
            // Both conditions must hold, so a non-host peer applies received values without
            // sending them back.
            return matchmaking.ShouldSendMessages && matchmaking.AreWeHost;
        }
    }

    /// <summary>
    /// Set through SetWaveBeginAudioCollection and used only once: SetWaveBeginAudioCollection's
    /// clip plays on the next change into StartingWavePhase, after which it is cleared to null.
    /// </summary>
    public AudioCollection playOnWaveBegin { get; private set; }

    public int CurrentWave { get; private set; }

    /// <summary>
    /// Sent to all connected peers with ordered-reliable delivery, so peers apply wave numbers in
    /// the order the host set them.
    /// </summary>
    public void SetCurrentWave(int wave)
    {
        CurrentWave = wave;
        if (ShouldSend)
        {
            SetCurrentWaveMessage message = ObjectPoolingSystem.GetInstance<SetCurrentWaveMessage>();
            message.Set(CurrentWave);
            NetworkedComponent.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllConnected, message,
                true, EMessageReliability.OrderReliable);
        }
    }

    /// <summary>
    /// Starts at 1 while CurrentWave starts at the int default of 0.
    /// </summary>
    private int nextWave = 1;

    public int NextWave
    {
        get => nextWave;
        private set => nextWave = value;
    }

    public void SetNextWave(int wave)
    {
        NextWave = wave;
        if (ShouldSend)
        {
            SetNextWaveMessage message = ObjectPoolingSystem.GetInstance<SetNextWaveMessage>();
            message.Set(NextWave);
            NetworkedComponent.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllConnected, message,
                true, EMessageReliability.OrderReliable);
        }
    }

    public float NextWaveIn { get; private set; }

    /// <summary>
    /// Unlike the other setters, this uses the overload with no explicit target and default
    /// reliability, and fills the message through Update rather than Set.
    /// </summary>
    public void SetNextIn(float time)
    {
        NextWaveIn = time;
        if (ShouldSend)
        {
            SetNextWaveInMessage message = ObjectPoolingSystem.GetInstance<SetNextWaveInMessage>();
            message.Update(NextWaveIn);
            NetworkedComponent.SendNetworkMessage(message, true, EMessageReliability.Default);
        }
    }

    private EWaveState currentWaveState;
    public EWaveState CurrentWaveState => currentWaveState;


    /// <summary>
    /// The callback runs before currentWaveState is overwritten, so listeners receive the previous
    /// and the new state together; it runs even when the state does not change.
    /// </summary>
    public void SetWaveStatus(EWaveState waveStatus)
    {
        if (GlobalCallbackSystem.ShouldCall<ZS_IOnWaveStatusChanged>())
        {
            ZS_IOnWaveStatusChangedHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnWaveStatusChangedHelper>();
            helper.Update(CurrentWave, NextWave, currentWaveState, waveStatus);
            GlobalCallbackSystem.CallCallback<ZS_IOnWaveStatusChanged>(helper);
            helper.Release();
        }

        // Side effects fire only on an actual change, so setting the same state twice does not
        // replay the wave-begin sound.
        if (waveStatus != currentWaveState)
        {
            switch (waveStatus)
            {
                case EWaveState.StartOfTheGame:
                    break;
                case EWaveState.BuildPhase:
                    break;
                case EWaveState.WavePhase:
                    break;
                // Only this state has an action: it plays one random clip from playOnWaveBegin
                // once and then clears it, so the clip is not heard again until a new collection
                // is set.
                case EWaveState.StartingWavePhase:
                    if (playOnWaveBegin != null)
                    {
                        // The index comes from RandWrapper.RandomExclusive with bounds 0 and the
                        // collection length.
                        waveClearedSource.PlayOneShot(playOnWaveBegin[RandWrapper.RandomExclusive(0, playOnWaveBegin.Length)]);
                        playOnWaveBegin = null;
                    }
                    break;
                default:
                    // An unrecognised state throws here, before it is stored or sent.
                    throw new ArgumentException();
            }
        }

        // Stored only after the switch, so the callback above and the change test both compare
        // against the old value.
        currentWaveState = waveStatus;

        if (ShouldSend)
        {
            SetCurrentWaveStatusMessage message = ObjectPoolingSystem.GetInstance<SetCurrentWaveStatusMessage>();
            message.Set(currentWaveState);
            NetworkedComponent.SendNetworkMessage(message, true, EMessageReliability.OrderReliable);
        }
    }

    public int ZombieCount { get; private set; }

    /// <summary>
    /// The value is stored first, so both the callback helper and the network message carry the new
    /// count; listeners are notified even if the count is unchanged.
    /// </summary>
    public void SetTotalZombieCount(int count)
    {
        ZombieCount = count;

        if (GlobalCallbackSystem.ShouldCall<ZS_IOnZombieCountChanged>())
        {
            ZS_IOnZombieCountChangedHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnZombieCountChangedHelper>();
            helper.Update(ZombieCount);
            GlobalCallbackSystem.CallCallback(helper);
            helper.Release();
        }

        if (ShouldSend)
        {
            SetTotalZombiesCountMessage message = ObjectPoolingSystem.GetInstance<SetTotalZombiesCountMessage>();
            message.Set(ZombieCount);
            NetworkedComponent.SendNetworkMessage(message, true, EMessageReliability.OrderReliable);
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        // Disabled so the wave-cleared sound plays only when OnWaveEnd calls Play.
        waveClearedSource.playOnAwake = false;
        // All seven wave message types route to the single dispatcher OnMessage(PlayerIdentity,
        // ...), which switches on the message id.
        NetworkedComponent.Register<SetCurrentWaveMessage>(EInstancedGameMessages.WaveSystem_CurrentWave, OnMessage);
        NetworkedComponent.Register<SetNextWaveMessage>(EInstancedGameMessages.WaveSystem_NextWave, OnMessage);
        NetworkedComponent.Register<SetNextWaveInMessage>(EInstancedGameMessages.WaveSystem_NextWaveIn, OnMessage);
        NetworkedComponent.Register<SetCurrentWaveStatusMessage>(EInstancedGameMessages.WaveSystem_CurrentWaveStatus,
            OnMessage);
        NetworkedComponent.Register<SetTotalZombiesCountMessage>(EInstancedGameMessages.WaveSystem_TotalZombieCount,
            OnMessage);
        NetworkedComponent.Register<OnWaveEndMessage>(EInstancedGameMessages.WaveSystem_OnWaveEnd, OnMessage);
        NetworkedComponent.Register<SetWaveBeginAudioCollectionMessage>(EInstancedGameMessages.WaveSystem_SetWaveBeginAudioCollection, OnMessage);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Registered on enable and removed on disable, so the initial-state handlers are only in
        // place while this component is enabled.
        GlobalCallbackSystem.AddInitialState<ZS_IOnWaveStatusChanged>(OnWaveStatusChanged_initial);
        GlobalCallbackSystem.AddInitialState<ZS_IOnZombieCountChanged>(OnZombieCountChanged_initial);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GlobalCallbackSystem.RemoveInitialState<ZS_IOnWaveStatusChanged>(OnWaveStatusChanged_initial);
        GlobalCallbackSystem.RemoveInitialState<ZS_IOnZombieCountChanged>(OnZombieCountChanged_initial);
    }

    /// <summary>
    /// Always returns zero, whatever the wave.
    /// </summary>
    public static float GetCharacterModifierIncrease()
    {
        return 0f;
    }

    public static float GetBuildingModifierIncrease()
    {
        // Grows linearly with the current wave: wave 10 gives 10 × 0.025 = 0.25.
        return Singleton<ZS_WaveSystemClient>.Instance.CurrentWave * 0.025f;
    }


    private void OnZombieCountChanged_initial(ZS_IOnZombieCountChanged target)
    {
        target.OnZombieCountChanged(ZombieCount);
    }

    private void OnWaveStatusChanged_initial(ZS_IOnWaveStatusChanged callback)
    {
        // CurrentWaveState is passed as both the old and the new state, since this reports the
        // current state rather than a transition.
        callback.OnWaveStatusChanged(CurrentWave, NextWave, CurrentWaveState, CurrentWaveState);
    }

    /// <summary>
    /// Plays locally on every peer that calls it; the host also tells peers, whose handler calls
    /// back into this method, where ShouldSend is false.
    /// </summary>
    public void OnWaveEnd()
    {
        waveClearedSource.Play();

        if (ShouldSend)
        {
            // A new message instance is created here instead of taking one from the pool, and the
            // second argument is false where the other sends pass true.
            NetworkedComponent.SendNetworkMessage(new OnWaveEndMessage(), false, EMessageReliability.OrderReliable);
        }
    }

    public void OnZombieSpawned(ZS_ZombieController zombie, int baseHealth, int playerCount, float damageModifier,
        float healthModifier)
    {
        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
        // Offline play and the host both use the server-side manager; only a connected non-host
        // peer uses the client manager.
        if (!matchmaking.IsConnected || matchmaking.AreWeHost)
        {
            ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, baseHealth, playerCount, damageModifier,
                healthModifier);
        }
        else
        {
            ZS_ZombieManagerClient.Instance.OnZombieSpawned(zombie, baseHealth, playerCount, damageModifier,
                healthModifier);
            // On the client the spawn is handled in two calls, OnZombieSpawned then
            // OnZombieSpawnedPost, with the same arguments.
            ZS_ZombieManagerClient.Instance.OnZombieSpawnedPost(zombie, baseHealth, playerCount, damageModifier,
                healthModifier);
        }
    }

    public float CashRewardForWave(int wave)
    {
        // Forwards to the server singleton, so ZS_WaveSystemServer must exist on any peer that
        // calls this.
        return Singleton<ZS_WaveSystemServer>.Instance.CashRewardForWave(wave);
    }

    public static void GetZombieCount(int wave, out int countNormal, out int countSpecial)
    {
        // The player count comes from ZS_ServerManagment, so the split depends on how many players
        // are connected when called.
        Singleton<ZS_LevelInformationObject>.Instance.GetZombieCount(wave,
            Singleton<ZS_ServerManagment>.Instance.GetConnectedPlayerCount(), out countNormal, out countSpecial);
    }

    public static void GetZombieCount(int wave, out int countNormal, out int countSpecial, out int countBoss)
    {
        Singleton<ZS_LevelInformationObject>.Instance.GetZombieCount(wave,
            Singleton<ZS_ServerManagment>.Instance.GetConnectedPlayerCount(), out countNormal, out countSpecial,
            out countBoss);
    }

    /// <summary>
    /// Linear up to wave 8, then exponential from the wave-8 value. Wave 0 gives 150 and wave 8
    /// gives 150 + 800 = 950. Wave 9 gives 950 × 1.1^1 = 1045.
    /// </summary>
    public static int GetBaseZombieHealth(int wave)
    {
        if (wave < 9)
            return 150 + wave * 100;

        int m = GetBaseZombieHealth(8);

        // The exponent is capped at 100, so every wave from 108 upward returns the same health as
        // wave 108.
        wave = Mathf.Min(wave - 8, 100);
        //use a 1.1 ^ wave
        float f = Mathf.Pow(1.1f, wave);
        return Mathf.RoundToInt(m * f);
    }

    /// <summary>
    /// Logs waves 0 to 49 but labels each with i + 1, so the line "wave 1" shows
    /// GetBaseZombieHealth(0).
    /// </summary>
    [NUnit.Framework.Test]
    public void PrintHealth()
    {
        string log = "";
        for (int i = 0; i < 50; i++)
        {
            int health = GetBaseZombieHealth(i);
            log += string.Format("wave {0} = {1}\n", i + 1, health);
        }

        Debug.Log(log);
    }

    /// <summary>
    /// Decodes the buffer into the message type matching messageType and hands it to the typed
    /// overload; an id without a case throws NotImplementedException naming that id.
    /// </summary>
    private void OnMessage(PlayerIdentity playerIdentity, EInstancedGameMessages messageType,
        PlatformIntegration_Networking.NetworkDataBuffer buffer)
    {
        switch (messageType)
        {
            case EInstancedGameMessages.WaveSystem_CurrentWave:
                OnMessage(NetworkMessage.GetMessage<SetCurrentWaveMessage>(buffer));
                break;

            case EInstancedGameMessages.WaveSystem_NextWave:
                OnMessage(NetworkMessage.GetMessage<SetNextWaveMessage>(buffer));
                break;

            case EInstancedGameMessages.WaveSystem_NextWaveIn:
                OnMessage(NetworkMessage.GetMessage<SetNextWaveInMessage>(buffer));
                break;

            case EInstancedGameMessages.WaveSystem_CurrentWaveStatus:
                OnMessage(NetworkMessage.GetMessage<SetCurrentWaveStatusMessage>(buffer));
                break;

            case EInstancedGameMessages.WaveSystem_TotalZombieCount:
                OnMessage(NetworkMessage.GetMessage<SetTotalZombiesCountMessage>(buffer));
                break;

            case EInstancedGameMessages.WaveSystem_OnWaveEnd:
                OnMessage(NetworkMessage.GetMessage<OnWaveEndMessage>(buffer));
                break;

            case EInstancedGameMessages.WaveSystem_SetWaveBeginAudioCollection:
                OnMessage(NetworkMessage.GetMessage<SetWaveBeginAudioCollectionMessage>(buffer));
                break;

            default:
                throw new NotImplementedException(messageType.ToString());
        }
    }

    /// <summary>
    /// Each typed handler just calls the matching setter, which applies the value and, on a
    /// non-host peer, does not send it on.
    /// </summary>
    public void OnMessage(SetCurrentWaveMessage message)
    {
        SetCurrentWave(message.WaveIndex);
    }

    public void OnMessage(SetNextWaveMessage message)
    {
        SetNextWave(message.NextWaveIndex);
    }

    public void OnMessage(SetNextWaveInMessage message)
    {
        SetNextIn(message.NextWaveIn);
    }

    public void OnMessage(SetCurrentWaveStatusMessage message)
    {
        SetWaveStatus(message.CurrentWaveStatus);
    }

    public void OnMessage(SetTotalZombiesCountMessage message)
    {
        SetTotalZombieCount(message.TotalZombieCount);
    }

    public void OnMessage(OnWaveEndMessage message)
    {
        OnWaveEnd();
    }

    /// <summary>
    /// Sends straight to one player without checking ShouldSend, in the order state, current wave,
    /// next wave, zombie count. NextWaveIn and the wave-begin audio collection are not part of this
    /// snapshot.
    /// </summary>
    public void SyncGivenPlayer(PlayerIdentity player)
    {
        SetCurrentWaveStatusMessage waveStatus = ObjectPoolingSystem.GetInstance<SetCurrentWaveStatusMessage>();
        waveStatus.Set(currentWaveState);
        NetworkedComponent.SendNetworkMessage(player, waveStatus, true, EMessageReliability.OrderReliable);

        SetCurrentWaveMessage currentWave = ObjectPoolingSystem.GetInstance<SetCurrentWaveMessage>();
        currentWave.Set(CurrentWave);
        NetworkedComponent.SendNetworkMessage(player, currentWave, true, EMessageReliability.OrderReliable);

        SetNextWaveMessage nextWave = ObjectPoolingSystem.GetInstance<SetNextWaveMessage>();
        nextWave.Set(NextWave);
        NetworkedComponent.SendNetworkMessage(player, nextWave, true, EMessageReliability.OrderReliable);

        SetTotalZombiesCountMessage count = ObjectPoolingSystem.GetInstance<SetTotalZombiesCountMessage>();
        count.Set(ZombieCount);
        NetworkedComponent.SendNetworkMessage(player, count, true, EMessageReliability.OrderReliable);
    }

    /// <summary>
    /// Each message class passes its own id to the base constructor and serializes its fields after
    /// the base fields in OnParse.
    /// </summary>
    public class SetCurrentWaveMessage : InstancedGameMessage
    {
        public int WaveIndex;

        public SetCurrentWaveMessage() : base(EInstancedGameMessages.WaveSystem_CurrentWave)
        {
        }

        public void Set(int waveIndex)
        {
            WaveIndex = waveIndex;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            // The field is passed by ref, so the parser can assign it as well as read it.
            parser.Serialize(ref WaveIndex, "WaveIndex");
        }
    }

    public class SetNextWaveMessage : InstancedGameMessage
    {
        public int NextWaveIndex;

        public SetNextWaveMessage() : base(EInstancedGameMessages.WaveSystem_NextWave)
        {
        }

        public void Set(int nextWaveIndex)
        {
            NextWaveIndex = nextWaveIndex;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            parser.Serialize(ref NextWaveIndex, "NextWaveIndex");
        }
    }

    public class SetNextWaveInMessage : InstancedGameMessage
    {
        public float NextWaveIn;

        public SetNextWaveInMessage() : base(EInstancedGameMessages.WaveSystem_NextWaveIn)
        {
        }

        public void Set(float nextWaveIn)
        {
            NextWaveIn = nextWaveIn;
        }

        /// <summary>
        /// Same effect as Set; SetNextIn calls this one.
        /// </summary>
        public void Update(float nextWaveIn)
        {
            NextWaveIn = nextWaveIn;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            parser.Serialize(ref NextWaveIn, "NextWaveIn");
        }
    }

    public class SetCurrentWaveStatusMessage : InstancedGameMessage
    {
        /// <summary>
        /// The state is carried as a single byte, so a state value that does not fit in a byte
        /// would not round-trip through the cast.
        /// </summary>
        private byte currentWaveStatus;

        public EWaveState CurrentWaveStatus
        {
            get => (EWaveState) currentWaveStatus;
            set => currentWaveStatus = (byte) value;
        }

        public SetCurrentWaveStatusMessage() : base(EInstancedGameMessages.WaveSystem_CurrentWaveStatus)
        {
        }

        public void Set(EWaveState currentWaveStatus)
        {
            CurrentWaveStatus = currentWaveStatus;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            parser.Serialize(ref currentWaveStatus, "CurrentWaveStatus");
        }
    }


    public class SetTotalZombiesCountMessage : InstancedGameMessage
    {
        public int TotalZombieCount;

        public SetTotalZombiesCountMessage() : base(EInstancedGameMessages.WaveSystem_TotalZombieCount)
        {
        }

        public void Set(int totalZombieCount)
        {
            TotalZombieCount = totalZombieCount;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            parser.Serialize(ref TotalZombieCount, "TotalZombieCount");
        }
    }

    /// <summary>
    /// Carries no fields; only its message id tells the receiver to run OnWaveEnd.
    /// </summary>
    public class OnWaveEndMessage : InstancedGameMessage
    {
        public OnWaveEndMessage() : base(EInstancedGameMessages.WaveSystem_OnWaveEnd)
        {
        }
    }
    
    /// <summary>
    /// Stored for the next change into StartingWavePhase; the host check uses
    /// AreWeHostAndShouldSendMessages instead of ShouldSend.
    /// </summary>
    public void SetWaveBeginAudioCollection(AudioCollection playOnWaveBegin)
    {
        this.playOnWaveBegin = playOnWaveBegin;

        if (PlatformIntegrationBase.Matchmaking.AreWeHostAndShouldSendMessages)
        {
            var message = ObjectPoolingSystem.GetInstance<SetWaveBeginAudioCollectionMessage>();
            message.Set(playOnWaveBegin);
            NetworkedComponent.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllConnected, message, true, EMessageReliability.OrderReliable);
        }
    }

    private void OnMessage(SetWaveBeginAudioCollectionMessage message)
    {
        SetWaveBeginAudioCollection(message.Audio);
    }
    
    public class SetWaveBeginAudioCollectionMessage : InstancedGameMessage
    {
        /// <summary>
        /// Only a prefab id goes over the network, and each peer turns it back into its own
        /// AudioCollection through ZS_MultiplayerPrefabContainer.
        /// </summary>
        private NetworkedPrefabID prefabId;

        public AudioCollection Audio
        {
            // Looked up on every read, so the result depends on the container holding an object
            // for this id.
            get => ZS_MultiplayerPrefabContainer.GetObject<AudioCollection>(prefabId);
            set => prefabId = ZS_MultiplayerPrefabContainer.GetPrefabID(value);
        }

        public SetWaveBeginAudioCollectionMessage() : base(EInstancedGameMessages.WaveSystem_SetWaveBeginAudioCollection)
        {
            
        }

        public void Set(AudioCollection audio)
        {
            Audio = audio;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            // Parsed by the id itself rather than through parser.Serialize as the other messages
            // do.
            prefabId.Parse(parser);
        }
    }
}
