/*
 * Two-state gate that shows one of two child objects, reports Open or Closed text, plays
 * rate-limited audio and keeps its state in step over the network. OnInstantiate applies the
 * serialized starting state silently and registers the BuildingGateOpen handler. Toggle goes
 * through SetState, which changes the gate locally and sends a reliable message. OnMessage applies
 * incoming changes and relays them only when running on the host.
 */
using UnityEngine;

public class ZS_BuildingGate : ZS_BuildingBase
{
    [SerializeField]
    private GameObject gateOpenState;
    [SerializeField]
    private GameObject gateCloseState;
    [SerializeField]
    private bool gateOpen;
    [SerializeField]
    private ZS_AudioController audioController;
    [SerializeField]
    private AudioCollection audioClosing;
    [SerializeField]
    private AudioCollection audioOpening;
    [SerializeField]
    private string operationText_open = "Open";
    [SerializeField]
    private string operationText_closed = "Closed";
    [SerializeField]
    private float audioBufferTime = 0.5f;
    private float lastAudioPlayed = float.MinValue;

    /// <summary>
    /// Carries only the new open flag; OnParse serializes IsOpen under the "IsOpen" key after the
    /// base fields. Instances come from the object pool and are filled with Set before sending.
    /// </summary>
    public class BuildingGateOpenMessage : InstancedGameMessage
    {
        public bool IsOpen;

        public BuildingGateOpenMessage()
            : base(EInstancedGameMessages.BuildingGateOpen)
        {
        }

        public void Set(bool isOpen)
        {
            IsOpen = isOpen;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            parser.Serialize(ref IsOpen, "IsOpen");
        }
    }

    protected override void OnInstantiate()
    {
        base.OnInstantiate();
        

        // playSound is false here, so spawning plays no audio and sends no message.
        SetState(gateOpen, false);

        this.Register<BuildingGateOpenMessage>(EInstancedGameMessages.BuildingGateOpen, OnMessage);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    override public string GetBuildingStatus()
    {
        if (gateOpen)
        {
            return operationText_open;
        }
        else
        {
            return operationText_closed;
        }
    }
    
    public void Toggle()
    {
        SetState(!gateOpen, true);
    }

    /// <summary>
    /// playSound doubles as the network flag: only sound-playing changes are sent. The host
    /// broadcasts to everyone else, and a client forwards to the server.
    /// </summary>
    public void SetState(bool state, bool playSound = true)
    {
        ChangeState(state, playSound);

        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
        // Even a sound-playing change is only sent while matchmaking reports that messages should
        // be sent.
        if (playSound && matchmaking.ShouldSendMessages)
        {
            var msg = ObjectPoolingSystem.GetInstance<BuildingGateOpenMessage>();
            msg.Set(state);

            SendNetworkMessage(matchmaking.AreWeHost ? PlatformIntegration_Networking.ESendTo.EveryoneElse : PlatformIntegration_Networking.ESendTo.ServerOnly, msg, true, EMessageReliability.Reliable);
        }
    }

    /// <summary>
    /// Applies the state and optional audio without any network send, which lets a client apply the
    /// host's relay without echoing it.
    /// </summary>
    private void ChangeState(bool state, bool playSound = true)
    {
        gateOpen = state;
        if (gateOpen)
        {
            Open(playSound);
        }
        else
        {
            Close(playSound);
        }
    }

    private void Open(bool playSound = true)
    {
        gateOpenState.SetActive(true);
        gateCloseState.SetActive(false);

        if (playSound)
        {
            PlayAudio(audioOpening);
        }
    }

    private void Close(bool playSound = true)
    {
        gateOpenState.SetActive(false);
        gateCloseState.SetActive(true);

        if (playSound)
        {
            PlayAudio(audioClosing);
        }
    }

    private void PlayAudio(AudioCollection collection)
    {
        float time = Time.time;
        // Rate limit: a clip plays only if audioBufferTime has passed since the last one, while
        // the visual change always happens. With 0.5, toggles at 10.0 and 10.3 give one sound, and
        // another at 10.6 plays again. The starting value of float.MinValue lets the first clip
        // always play.
        if (lastAudioPlayed + audioBufferTime <= time)
        {
            lastAudioPlayed = time;
            audioController.PlayOneShot(collection);
        }
    }

    private void OnMessage(BuildingGateOpenMessage message)
    {
        // The host applies a client's change and relays it to everyone else; a client applies the
        // host's relay without sending it back.
        if (PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            SetState(message.IsOpen, true);
        }
        else
        {
            ChangeState(message.IsOpen, true);
        }
    }
}
