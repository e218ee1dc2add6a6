/*
 * Gives a player's character a single drone and keeps it the same on every client. When the local
 * player's body changes and the drone skill is enabled, a drone is created above this object and
 * an InitialiseDroneMessage is sent to everyone else. Each receiver builds the same drone in
 * CreateDrone. A player who requests a sync later is sent the current drone at its present
 * position. The drone is destroyed when this manager's character dies.
 */
using Messaging.Messages;
using UnityEngine;
using ZS_Messaging;

public class ZS_DroneManager : ZS_MonoBehaviour, ZS_IOnPlayerBodyChanged, ZS_IOnCharacterDied, GlobalCallbackSystem.GlobalCallbackInterface, ZS_IOnRequestSync
{
    #region Properties

    [SerializeField]
    [HideInInspector]
    private CachedComponent<ZS_CharacterControl> characterControl;
    [SerializeField]
    private ZS_AIMonoBehaviourDroneManager dronePrefab;
    [SerializeField]
    private ZS_Skill_EnabledHelper skillDrone;

    /// <summary>
    /// Resolved from this object, and used for every registration and network send.
    /// </summary>
    private ZS_CharacterControl CharacterControl { get { return characterControl.GetComponent; } }

    private ZS_AIMonoBehaviourDroneManager droneInstance;

    public ZS_DroneManager()
    {
        characterControl = new CachedComponent<ZS_CharacterControl>(this, ESourceOfCachedComponent.GetComponent, true, true, false, false);
    }

    #endregion // Properties

    #region Messages

    public class InitialiseDroneMessage : InstancedGameMessage
    {
        public InitialiseDroneMessage() : base(kMessage) { }

        public void Set(NetworkedPrefabID prefabID, ZS_InstanceID playerID, PlayerIdentity owner, Vector3 position)
        {
            this.PrefabID = prefabID;
            this.PlayerID = playerID;
            this.OwningPlayer = owner;
            this.Position = position;
        }

        public NetworkedPrefabID PrefabID;
        public ZS_InstanceID PlayerID;
        public PlayerIdentity OwningPlayer;
        public Vector3 Position
        {
            get { return (Vector3)position.v; }
            set { position.v = (ZS_Vector3)value; }
        }
        private CompressedVector3 position = new CompressedVector3(1);

        public const EInstancedGameMessages kMessage = EInstancedGameMessages.Drone_Initialise;

        /// <summary>
        /// Fields are parsed in this order: prefab, player id, owner, position.
        /// </summary>
        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            PrefabID.Parse(parser);
            PlayerID.Parse(parser);
            OwningPlayer.Parse(parser);
            position.Parse(parser);
        }
    }

    #endregion

    #region Hooks

    protected void Awake()
    {
        // The registrations are made in Awake and go through the character's own callbacks and
        // message channel.
        CharacterControl.OnPlayerBodyChanged.Register(this);
        CharacterControl.callback_OnCharacterDied.Register(this);
        CharacterControl.Register<InitialiseDroneMessage>(InitialiseDroneMessage.kMessage, OnMessage);
    }

    protected void OnEnable()
    {
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnRequestSync>.Register(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnRequestSync>.Unregister(this);
    }

    #endregion // Hooks

    #region Callback Interface

    void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
    {
        // Deaths of any other character are ignored.
        if (CharacterControl != character)
            return;

        if (droneInstance == null)
            return;

        Destroy(droneInstance.gameObject);
        droneInstance = null;
    }

    void ZS_IOnRequestSync.OnRequestSync(PlayerIdentity player)
    {
        if (droneInstance != null)
        {
            // Sends the drone's current position rather than its spawn position, so a late joiner
            // sees it where it is now.
            var drone = droneInstance.DroneController;
            var message = ObjectPoolingSystem.GetInstance<InitialiseDroneMessage>();
            message.Set(drone.PrefabId, drone.InstanceID, drone.Owner, drone.transform.position);
            // Addressed only to the player who asked.
            CharacterControl.SendNetworkMessage(player, message);
        }
    }

    void ZS_IOnPlayerBodyChanged.OnPlayerBodyChanged(ZS_CharacterControl characterControl, ZS_PlayerBodyInfo playerBody)
    {
        PlayerIdentity player = characterControl.Owner;

        // Only the local player's client spawns a drone, and only when the drone skill value is
        // true, with false as its default.
        if (player.IsCurrent && skillDrone.Value(player, false))
        {
            var position = transform.position;
            // The drone appears above this object at the height it keeps while following.
            position.y += dronePrefab.flyAboveTarget;

            ZS_InstanceID instanceId = ZS_InstanceID.GetCurrentPlayerID();
            NetworkedPrefabID dronePrefabId = ZS_MultiplayerPrefabContainer.GetPrefabID(dronePrefab);

            // Create it there
            CreateDrone(dronePrefabId, instanceId, player, position);

            // Send message to other computers
            if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
            {
                var message = ObjectPoolingSystem.GetInstance<InitialiseDroneMessage>();
                message.Set(dronePrefabId, instanceId, player, position);

                characterControl.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllButYourself, message);
            }
        }
    }

    private void CreateDrone(NetworkedPrefabID prefabID, ZS_InstanceID playerID, PlayerIdentity owner, Vector3 position)
    {
        var prefab = ZS_MultiplayerPrefabContainer.GetObject<ZS_AIMonoBehaviourDroneManager>(prefabID);
        // An unknown prefab id logs an error and leaves any existing drone in place.
        if (prefab == null)
        {
            DebugWrapper.LogException($"Invalid instance {prefabID}");
            return;
        }

        // Any earlier drone is destroyed before the reference is replaced.
        if (droneInstance != null)
            Destroy(droneInstance.gameObject);
        // Spawned with no rotation, so the drone's aim axes start from world forward.
        droneInstance = GameObject.Instantiate(prefab, position, Quaternion.identity);
        var controller = droneInstance.DroneController;
        // The drone is set up with its network identity before SetManager gives it a movement
        // target.
        controller.Setup(prefabID, playerID, owner);
        controller.SetManager(this);
    }

    void OnMessage(InitialiseDroneMessage message)
    {
        // Remote clients use the sender's prefab id, instance id, owner and position, so every
        // copy of the drone matches.
        CreateDrone(message.PrefabID, message.PlayerID, message.OwningPlayer, message.Position);
    }

    #endregion // Callback Interface
}
