/*
 * Tracks each player's in-match state on this machine (cash, score, kills, deaths, readiness) and
 * dispatches received network messages to built-in handlers, to networked components by instance
 * id, and to extra registered listeners. Player records are created when the server management
 * reports a connection. When this machine is host, a record is restored from a capped history of
 * departed players and saved back to that history on disconnect. Cash, score and kill changes all
 * pass through virtual change methods that store the new value and then raise global callbacks
 * with the before and after values. Awake starts a coroutine that ticks every registered networked
 * behaviour at a fixed interval while connected, and game setup runs either through
 * StartFromMainMenu or, with no menu manager present, straight from Awake. A nested serializable
 * helper can fly a camera along a timeline and write per-frame timings to a JSON file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton that receives player-died and wave-status callbacks through explicit interface
/// members, each forwarding to a protected virtual method, so subclasses change behaviour by
/// overriding those virtuals.
/// </summary>
public class ZS_GameManagerClient : Singleton<ZS_GameManagerClient>, ZS_IOnPlayerDied, ZS_IOnWaveStatusChanged
{
	#region Components

	/// <summary>
	/// Cached lookup of the networked behaviour that sits on this same component's object;
	/// serialized but hidden in the inspector.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	CachedComponent<ZS_NetworkedMonoBehaviour> networkedBehaviour;

	public ZS_NetworkedMonoBehaviour NetworkedBehaviour
	{
		get
		{
			return networkedBehaviour.GetComponent;
		}
	}

	/// <summary>
	/// The cache is built in the constructor, so it exists before Unity runs any Awake or OnEnable
	/// on this component.
	/// </summary>
	public ZS_GameManagerClient()
	{
		networkedBehaviour = new CachedComponent<ZS_NetworkedMonoBehaviour>(
			(Behaviour)this,
			ESourceOfCachedComponent.This,
			true,
			true);
	}

	#endregion

	#region Holder classes

	/// <summary>
	/// Per-player record for the current match. connectedPlayer links it to the server management's
	/// entry; it is null until OnPlayerConnected assigns it and again after a host-side disconnect,
	/// and IsHost, IsCurrent and BodyInfo dereference it without a check.
	/// </summary>
	public class ConnectedPlayer
	{
		public ZS_ServerManagment.ConnectedPlayerInformation connectedPlayer;
		/// <summary>
		/// Cash and score are stored in Encrypted.Float32 form and converted on each access, so
		/// every read builds a new ZS_ResourceCash or ZS_Score and changing a returned value does
		/// not change the stored one.
		/// </summary>
		Encrypted.Float32 encryptedCash;
		Encrypted.Float32 encryptedScore;
		public float xp;
		public int deaths;
		public int killCount;
		public bool ready;

		public ZS_ResourceCash cash
		{
			get
			{
				return new ZS_ResourceCash((float)encryptedCash);
			}
			set
			{
				encryptedCash = new Encrypted.Float32(value.Value);
			}
		}

		public ZS_Score score
		{
			get
			{
				return new ZS_Score((float)encryptedScore);
			}
			set
			{
				encryptedScore = new Encrypted.Float32(value.Value);
			}
		}

		public bool IsHost
		{
			get
			{
				return connectedPlayer.host;
			}
		}

		public bool IsCurrent
		{
			get
			{
				return connectedPlayer.current;
			}
		}

		public ZS_PlayerBodyInfo BodyInfo
		{
			get
			{
				return connectedPlayer.player.BodyInfo;
			}
		}

		/// <summary>
		/// A fresh player starts with zero in every field and not ready; OnPlayerConnected then
		/// replaces the cash with the difficulty's starting cash.
		/// </summary>
		public ConnectedPlayer()
		{
			this.connectedPlayer = null;
			this.cash = new ZS_ResourceCash(0.0f);
			this.score = new ZS_Score(0.0f);
			this.xp = 0.0f;
			this.deaths = 0;
			this.ready = false;
			this.killCount = 0;
		}

		/// <summary>
		/// Restores a returning player from a host-side snapshot: cash, score, deaths and kill
		/// count carry over, while xp and readiness start again from zero and false.
		/// </summary>
		public ConnectedPlayer(OldConnectedPlayer connected)
		{
			this.connectedPlayer = null;
			this.cash = connected.cash;
			this.score = connected.score;
			this.xp = 0.0f;
			this.deaths = connected.deaths;
			this.ready = false;
			this.killCount = connected.killCount;
		}
	}

	/// <summary>
	/// Snapshot the host keeps after a player leaves, matched by identity when someone reconnects
	/// so that their cash, score, kills and deaths come back.
	/// </summary>
	public class OldConnectedPlayer
	{
		public PlayerIdentity player;
		public ZS_ResourceCash cash;
		public ZS_Score score;
		public int killCount;
		public int deaths;

		/// <summary>
		/// Reads connected.connectedPlayer.identity, so it has to be built before that link is
		/// cleared, which is the order OnPlayerDisconnected uses.
		/// </summary>
		public OldConnectedPlayer(ConnectedPlayer connected)
		{
			player = connected.connectedPlayer.identity;
			cash = connected.cash;
			score = connected.score;
			killCount = connected.killCount;
			deaths = connected.deaths;
		}
	}

	#endregion

	/// <summary>
	/// Live records in connection order; CurrentPlayer, GetPlayer and GetConnectedPlayer all search
	/// it front to back.
	/// </summary>
	protected List<ConnectedPlayer> connectedPlayers = new List<ConnectedPlayer>();
    /// <summary>
    /// Host-only history of departed players, oldest first. The capacity is one above the cap
    /// because an add in OnPlayerDisconnected can take the count to 21 before the trim brings it
    /// back to 20.
    /// </summary>
    protected List<OldConnectedPlayer> oldConnectedPlayers = new List<OldConnectedPlayer>(kMaxOldConnections + 1);
    const int kMaxOldConnections = 20;

    [SerializeField]
    ZS_BenchmarkingComponent benchmarkingComponent;
    [SerializeField]
    ZS_PoliceCar introPoliceCar;
    [SerializeField]
    ZS_CCTV cctvSetup;
    /// <summary>
    /// Seconds between game over and RestartLevel, converted to float when the Invoke is scheduled.
    /// </summary>
    [SerializeField]
    DatabaseValueFloat restartDelay;
    /// <summary>
    /// Only used by OnAwakeGame, which initialises it when it has to create a server itself.
    /// </summary>
    [SerializeField]
    ZS_LevelInformationObject defaultLevelInformationObject;

	/// <summary>
	/// Pending delayed respawn: while isSpawnDelayed is set, Update compares Time.time with
	/// spawnDelayedAt and fires SpawnDeadPlayers once.
	/// </summary>
	protected bool isSpawnDelayed = false;
	protected float spawnDelayedAt = 0.0f;

	/// <summary>
	/// Set by InitialiseGameStuff. OnEnable re-subscribes to player connect events only after this
	/// is true, and OnPlayerDied ignores deaths while it is false.
	/// </summary>
	protected bool gameStarted = false;
	protected bool isPaused = false;

	/// <summary>
	/// Gates the distribute option of ScoreAdd and CashAdd; when false, income always goes to the
	/// named player alone.
	/// </summary>
	[SerializeField]
	DatabaseValueBool allowDistributeIncome;

    /// <summary>
    /// Running total for this match across all players. It grows only on the host, in ZombieKilled,
    /// and is not rebuilt from snapshots.
    /// </summary>
    protected int totalKilledZombies = 0;

    #region NetworkMessages

    public class UnityEvent_NetworkDataBuffer : UnityEvent<PlatformIntegration_Networking.NetworkDataBuffer> { }
	/// <summary>
	/// Extra listeners per message id, keyed by the byte value of EGameMessages; CallMessage
	/// invokes them after its built-in handling of the same message.
	/// </summary>
	Dictionary<byte, UnityEvent_NetworkDataBuffer> networkedMessages = new Dictionary<byte, UnityEvent_NetworkDataBuffer>();

    /// <summary>
    /// A non-host client sends this to the server once its game scene is up, carrying the scene
    /// name; CallMessage hands the name to the server management, which decides whether to sync
    /// that player.
    /// </summary>
    public class PlayerLoadedMessage : GameMessage
    {
        public string levelName;

        public PlayerLoadedMessage()
            : base(EGameMessages.PlayerLoaded)
        {
        }

        public void Set(string levelName)
        {
            this.levelName = levelName;
        }

        /// <summary>
        /// The base parse handles the shared message part first, and the level name follows under
        /// the key LevelName.
        /// </summary>
        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            parser.Serialize(ref levelName, "LevelName");
        }
    }

	#endregion

	public bool IsGameStarted
	{
		get
		{
			return gameStarted;
		}
	}

	public bool IsPaused
	{
		get 
		{ 
			return this.isPaused; 
		}
		set 
		{ 
			this.isPaused = value; 
		}
	}

	/// <summary>
	/// True when an active ZS_MenuManager exists. It runs a scene search on every read, and Awake
	/// and Start each read it once to choose the menu path or the standalone path.
	/// </summary>
	bool startedFromMainMenu
	{
		get
		{
			return FindObjectOfType<ZS_MenuManager>() != null;
		}
	}

    /// <summary>
    /// levelFloorIndex is the floor in effect and nextFloorIndex the requested one; both start at
    /// kStartingLevel (0), and isChangingFloors is true between a request for a different floor and
    /// ChangeFloorIndexFinished.
    /// </summary>
    const int kStartingLevel = 0;
    int levelFloorIndex = kStartingLevel;
    bool isChangingFloors = false;
    int nextFloorIndex;

    /// <summary>
    /// Interval in seconds between network ticks. A single WaitForSeconds built from it is reused
    /// by every wait in NetworkTick instead of creating a new one each tick.
    /// </summary>
    public const float kNetworkTickRate = 0.1f;
    static readonly WaitForSeconds kNetworkTick = new WaitForSeconds(kNetworkTickRate);

	/// <summary>
    /// Gets the total killed zombies by all players.
    /// </summary>
    /// <value>The total killed zombies.</value>
    public int TotalKilledZombies
    {
		get { return this.totalKilledZombies; }
    }

    /// <summary>
    /// Counted on each read over live records only, so departed players never count as ready.
    /// </summary>
    public int PlayerReadyCount
    {
        get
        {
            int readyCount = 0;

            foreach (ConnectedPlayer currentPlayer in connectedPlayers)
            {
                if (currentPlayer.ready)
                {
                    readyCount++;
                }
            }

            return readyCount;
        }
    }

    public int LevelFloorIndex
    {
		get { return this.levelFloorIndex; }
    }

    public bool IsChangingFloors
    {
		get { return this.isChangingFloors; }
		}

    public int NextFloorIndex
    {
		get { return this.nextFloorIndex; }
		}

    /// <summary>
    /// Records a requested floor and raises a pending callback with the current and requested
    /// index; repeating the request already pending does nothing. Example: at floor 0,
    /// ChangeFloorIndex(2) sets next to 2 and the flag to true; a later ChangeFloorIndex(0) sets
    /// next back to 0, clears the flag, and still raises a pending callback from 0 to 0.
    /// </summary>
    public virtual void ChangeFloorIndex(int floor)
    {
        if (floor == nextFloorIndex)
        {
            return;
        }

        nextFloorIndex = floor;
        isChangingFloors = nextFloorIndex != levelFloorIndex;

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnLevelIndexChangePending>.ShouldCall())
        {
            ZS_IOnLevelIndexChangePendingHelper.Call(levelFloorIndex, nextFloorIndex);
        }
    }

    /// <summary>
    /// Commits the pending floor by moving nextFloorIndex into levelFloorIndex, then reports the
    /// old and new index. When no different floor is pending it returns early and leaves
    /// isChangingFloors as it was.
    /// </summary>
    public virtual void ChangeFloorIndexFinished()
    {
        if (levelFloorIndex == nextFloorIndex)
        {
            return;
        }

        isChangingFloors = false;

        int oldLevel = levelFloorIndex;
        levelFloorIndex = nextFloorIndex;

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnLevelIndexChanged>.ShouldCall())
        {
            ZS_IOnLevelIndexChangedHelper.Call(oldLevel, nextFloorIndex);
        }
    }

    /// <summary>
    /// Finds a live record by identity. The invalid identity returns null at once; a search that
    /// finds no match logs a warning and returns null. Each record in the list needs its
    /// connectedPlayer link set for the comparison.
    /// </summary>
    public ConnectedPlayer GetConnectedPlayer(PlayerIdentity player)
    {
        if (player == PlayerIdentity.kInvalidPlayerIdentity)
            return null;

        foreach (ConnectedPlayer currentPlayer in connectedPlayers)
        {
            if (currentPlayer.connectedPlayer.identity == player)
            {
                return currentPlayer;
            }
        }

        Debug.LogWarning(string.Format("Failed to find {0} player", player));
        return null;
    }

    /// <summary>
    /// Returns the live list itself rather than a copy, so callers see later adds and removes, and
    /// any change they make alters this manager's list directly.
    /// </summary>
    public List<ConnectedPlayer> GetConnectedPlayers()
    {
        return connectedPlayers;
    }

    #region NetworkedMessageCode

    /// <summary>
    /// Creates the event for a message id on first registration and adds the callback to it;
    /// CallMessage invokes it for every received message of that id.
    /// </summary>
    public void RegisterNetworkedMessageCallback(
		EGameMessages message, 
		UnityAction<PlatformIntegration_Networking.NetworkDataBuffer> callback)
	{
		UnityEvent_NetworkDataBuffer unityEvent;

		if (!networkedMessages.TryGetValue((byte)message, out unityEvent))
		{
			unityEvent = new UnityEvent_NetworkDataBuffer();
			networkedMessages[(byte)message] = unityEvent;
		}

		unityEvent.AddListener(callback);
	}

	/// <summary>
	/// Removing from an id that was never registered does nothing, and an event once created stays
	/// in the dictionary even after its last listener is removed.
	/// </summary>
	public void UnregisterNetworkedMessageCallback(
		EGameMessages message, 
		UnityAction<PlatformIntegration_Networking.NetworkDataBuffer> callback)
	{
		UnityEvent_NetworkDataBuffer unityEvent;

		if (networkedMessages.TryGetValue((byte)message, out unityEvent))
		{
			unityEvent.RemoveListener(callback);
		}
	}

	/// <summary>
	/// Dispatches one received buffer by its game message type and then fires any extra listeners
	/// registered for that type. It returns true in every case, including unhandled types, which
	/// are only logged as errors.
	/// </summary>
	public bool CallMessage(
		PlayerIdentity player,
		PlatformIntegration_Networking.NetworkDataBuffer buffer) 
	{
		EGameMessages messageID = GameMessage.GetGameType(buffer);

		switch (messageID) 
		{
		case EGameMessages.PlayerLoaded:
			{
				// Parses the level name and reports this sender as loaded; a sync of that player
				// follows only when PlayerLoaded returns true.
				PlayerLoadedMessage message = NetworkMessage.GetMessage<PlayerLoadedMessage>(buffer);

				if (ZS_ServerManagment.Instance.PlayerLoaded(player, message.levelName))
				{
					ZS_ServerManagment.SyncPlayer(player);
				}
			}
		break;

	    // An instanced message carries a sub-type and an instance id. Every networked behaviour
	    // registered under that id gets the message in list order, and an id with no entry is
	    // dropped without a log.
	    case EGameMessages.InstancedMessage:
		{
			EInstancedGameMessages instancedType;         
			ZS_InstanceID instanceId;

			InstancedGameMessage.GetInstanceTypeAndID(
				buffer,
				out instancedType,
				out instanceId);

			List<ZS_NetworkedMonoBehaviour> monoBehaviours;

			if (ZS_NetworkComponentContainer.sSortedIds.TryGetValue(instanceId, out monoBehaviours))
			{
				for (int i = 0; i < monoBehaviours.Count; ++i)
				{
					monoBehaviours[i].OnMessage(player, instancedType, buffer);
				}
			}
		}
		break;

		case EGameMessages.DummyData:
			// Dummy data reaches the dummy data UI only when an instance exists; otherwise only
			// the extra listeners see it.
			ZS_DummyDataUI dummyDataUI = ZS_DummyDataUI.Instance;

			if (dummyDataUI != null)
			{
				dummyDataUI.DataReceived(buffer);
			}
		break;

		default:
				Debug.LogError(string.Format("Unhandled message type {0}", messageID));
		break;
		}

		UnityEvent_NetworkDataBuffer unityEvent;

		if (networkedMessages.TryGetValue((byte)messageID, out unityEvent))
		{
			unityEvent.Invoke(buffer);
		}

		return true;
	}	

    #endregion

	/// <summary>
	/// Returns the first live record whose server entry has its current flag set, or null when none
	/// has.
	/// </summary>
	public ConnectedPlayer CurrentPlayer
	{
		get 
		{
			foreach(ConnectedPlayer connectedPlayer in connectedPlayers)
			{
				if (connectedPlayer.IsCurrent)
				{
					return connectedPlayer;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Matches by player object reference rather than identity. A null object returns null straight
	/// away, and a search that finds no match also returns null, without logging.
	/// </summary>
	public ConnectedPlayer GetPlayer(ZS_ConnectedPlayerObject player)
	{		
		if (player == null)
		{
			return null;
		}

		foreach(ConnectedPlayer connectedPlayer in connectedPlayers)
		{
			if (connectedPlayer.connectedPlayer.player == player)
			{
				return connectedPlayer;
			}
		}

		return null;
	}

    /// <summary>
    /// A player counts as alive only with a server entry, a control and health above zero percent.
    /// The cash and score methods return early when this is false, so no income is booked once
    /// everyone is down.
    /// </summary>
    bool IsAnyPlayerAlive()
    {
        foreach (ConnectedPlayer player in this.connectedPlayers)
        {
            if (player.connectedPlayer == null || player.connectedPlayer.player.control == null || player.connectedPlayer.player.control.Health.HealthPerc <= 0.0f)
                continue;

            return true;
        }

        return false;
    }

    /// <summary>
    /// These subscriptions mirror those removed in OnDisable. The player connect and disconnect
    /// listeners are added here only after the game has started, because InitialiseGameStuff adds
    /// them the first time; this restores them after a disable and re-enable during a match.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        PlatformIntegrationInstance.Matchmaking.OnServerCreated.AddListener(OnServerCreated);
        PlatformIntegrationInstance.Matchmaking.OnServerJoined.AddListener(OnServerJoined);

        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerDied>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnWaveStatusChanged>(this);

        if (gameStarted && ZS_ServerManagment.Instance != null)
        {
            ZS_ServerManagment.Instance.event_OnPlayerConnected.AddListener(OnPlayerConnected);
            ZS_ServerManagment.Instance.event_OnPlayerDisconnected.AddListener(OnPlayerDisconnected);
        }

        InputWrapper.CursorLockState = CursorLockMode.Confined;
    }

    /// <summary>
    /// Removes the initial-state provider so connection listeners registered later are no longer
    /// replayed from this object. It removes the server player listeners whenever a server
    /// management exists and releases the cursor confinement set in OnEnable.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        GlobalCallbackSystem.RemoveInitialState<ZS_IOnPlayerConnectionChanged>(OnPlayerConnectionChangedInitial);

        PlatformIntegrationInstance.Matchmaking.OnServerCreated.RemoveListener(OnServerCreated);
        PlatformIntegrationInstance.Matchmaking.OnServerJoined.RemoveListener(OnServerJoined);

        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerDied>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWaveStatusChanged>(this);

        if (ZS_ServerManagment.Instance != null)
        {
            ZS_ServerManagment.Instance.event_OnPlayerConnected.RemoveListener(OnPlayerConnected);
            ZS_ServerManagment.Instance.event_OnPlayerDisconnected.RemoveListener(OnPlayerDisconnected);
        }

        InputWrapper.CursorLockState = CursorLockMode.None;
    }

    /// <summary>
    /// Fires the delayed respawn once its time has come. The flag is cleared before
    /// SpawnDeadPlayers runs, so a new delay can be scheduled from inside the spawn.
    /// </summary>
    protected virtual void Update()
    {
        if (isSpawnDelayed)
        {
            if (Time.time >= spawnDelayedAt)
            {
                isSpawnDelayed = false;
                spawnDelayedAt = 0.0f;

                SpawnDeadPlayers();
            }
        }
    }

    void OnServerCreated()
    {
    }

    void OnServerJoined()
    {
    }

    /// <summary>
    /// Draws the benchmark camera path in the editor while this object is selected.
    /// </summary>
    protected void OnDrawGizmosSelected()
	{
		benchmarkingComponent.OnDrawGizmosSelected();
	}

    /// <summary>
    /// Starts the network tick first. With a menu manager present it only prepares the menu view
    /// and waits for StartFromMainMenu; otherwise it sets up the game at once as a fresh start.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();

        StartCoroutine(NetworkTick());

        if (startedFromMainMenu)
            OnAwakeMenu();
        else
        {
            Debug.LogError("This should never be called during an actual build");
            OnAwakeGame(true);
        }
    }

    /// <summary>
    /// Hides the intro car and turns the CCTV setup on while the menu is showing.
    /// </summary>
    void OnAwakeMenu()
    {
        if (this.introPoliceCar != null)
        {
            this.introPoliceCar.gameObject.SetActive(false);
        }

        if (this.cctvSetup != null)
        {
            this.cctvSetup.Activate(true);
        }
    }

    /// <summary>
    /// Standalone setup. If no server management exists, it creates one on a new GameObject and
    /// forces the default level information to initialise before reading the level and difficulty
    /// from ZS_LevelInformationObject.Instance. It then creates a public server named after this
    /// object and runs the shared setup.
    /// </summary>
    void OnAwakeGame(bool fromStart)
    {
		if (cctvSetup != null)
		{
			cctvSetup.Activate(false);
		}

        // Create the server since we aren't using the main menu
        if (ZS_ServerManagment.Instance == null)
        {
            ZS_ServerManagment serverManager = (new GameObject("ServerManager")).AddComponent<ZS_ServerManagment>();
            serverManager.verbose = true; 

            defaultLevelInformationObject.ForceInit();

            serverManager.CreateServer(
                this.name,
                "",
                EServerPermission.Public,
                ZS_LevelInformationObject.Instance.LevelInformation,
                ZS_LevelInformationObject.Instance.Difficulty);
        }

        this.InitialiseGameStuff(fromStart);
    }

    /// <summary>
    /// Shared setup for both start paths. It marks the level as played, subscribes to server
    /// events, and then replays every player already connected through OnPlayerConnected so earlier
    /// joiners get records. It registers the initial-state provider, sets gameStarted, resets the
    /// server wave info to 0, starts the benchmark, and runs the intro only when fromStart is true.
    /// </summary>
    void InitialiseGameStuff(bool fromStart)
    {
        ZS_LevelInformationObject.Instance.LevelInformation.NotifyPlayed();

		ZS_ServerManagment.Instance.event_OnServerForceClose.AddListener(OnServerForcedClose);

		ZS_ServerManagment.Instance.event_OnPlayerConnected.AddListener(OnPlayerConnected);
		ZS_ServerManagment.Instance.event_OnPlayerDisconnected.AddListener(OnPlayerDisconnected);

		foreach(ZS_ServerManagment.ConnectedPlayerInformation playerInformation in ZS_ServerManagment.Instance.GetConnectedPlayers())
		{
			OnPlayerConnected(playerInformation);
		}
        
		// Listeners that register later receive one Connected call for each current player through
		// OnPlayerConnectionChangedInitial.
		GlobalCallbackSystem.AddInitialState<ZS_IOnPlayerConnectionChanged>(OnPlayerConnectionChangedInitial);

		this.gameStarted = true;
		
		ZS_ServerManagment.UpdateServerWaveInfo(0);

		benchmarkingComponent.OnAwake(this);

        if (fromStart)
        {
            this.StartCoroutine(this.PerformGameIntro());
        }
    }

	/// <summary>
	/// Follows the same split as OnAwake: the menu path reports the scene as loaded, and the
	/// standalone path starts the wave system and announces the level.
	/// </summary>
	protected void Start()
    {
        if (startedFromMainMenu)
        {
            OnStartMenu();
        }
        else
        {
            Debug.LogError("This should never be called during an actual build");
            OnStartGame();
        }
    }

    /// <summary>
    /// On the host, the load is recorded directly with the server management and every initial
    /// zombie spawner in the scene starts. A non-host client sends a pooled PlayerLoadedMessage to
    /// the server and then, if a local server management exists, sends its skill tree to everyone.
    /// </summary>
    void OnStartMenu()
    {
        PlatformIntegration_Matchmaking matchMaking = PlatformIntegrationInstance.Matchmaking;

        if (matchMaking.AreWeHost)
        {
            if (ZS_ServerManagment.Instance != null)
            {
                Scene currentScene = ZS_SceneManager.ActiveGameScene();
                ZS_ServerManagment.Instance.PlayerLoaded(matchMaking.CurrentPlayerIdentity, currentScene.name);
            }

            ZS_SpawnInitialZombie[] initialZombies = FindObjectsOfType<ZS_SpawnInitialZombie>();

            for (int i = 0; i < initialZombies.Length; ++i)
            {
                initialZombies[i].StartSpawning();
            }
        }
        else
        {
            Scene currentScene = ZS_SceneManager.ActiveGameScene();

            PlayerLoadedMessage message = ObjectPoolingSystem.GetInstance<PlayerLoadedMessage>();

            message.Set(currentScene.name);

            PlatformIntegrationInstance.Networking.SendMessage(
                PlatformIntegration_Networking.ESendTo.Server,
                message);

            // Released right after the send, which hands the pooled message back for its next use.
            message.Release();

            if (ZS_ServerManagment.Instance != null)
            {
                ZS_ServerManagment.Instance.SendSkillTreeToEveryone();
            }
        }
    }

    /// <summary>
    /// Standalone start: marks the wave system as started, announces the level information to
    /// server-start listeners, and reports a floor change from kStartingLevel to nextFloorIndex,
    /// which is still 0 unless ChangeFloorIndex ran earlier.
    /// </summary>
    void OnStartGame()
    {
        ZS_WaveSystemServer.Instance.SetGameStarted();

		if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnServerStartGame>.ShouldCall())
		{
			ZS_IOnServerStartGameHelper.Call(ZS_LevelInformationObject.Instance.LevelInformation);
		}

		if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnLevelIndexChanged>.ShouldCall())
		{
			ZS_IOnLevelIndexChangedHelper.Call(kStartingLevel, this.nextFloorIndex);
		}
	}

	/// <summary>
	/// A forced server close leaves the match through the same Exit as a normal quit.
	/// </summary>
	void OnServerForcedClose()
	{
		Exit();
	}

    /// <summary>
    /// Runs for the life of this component. While an instance exists and matchmaking reports a
    /// connection, it waits one tick and then calls NetworkTick on each registered behaviour that
    /// asks for it; otherwise it checks again next frame. The connection is checked before the
    /// wait, so one tick can still run after a disconnect during that wait.
    /// </summary>
    IEnumerator NetworkTick()
	{
        while (true) 
		{
            if (ZS_GameManagerClient.Instance != null && PlatformIntegrationInstance.Matchmaking.IsConnected)
            {
                yield return kNetworkTick;

                // To prevent a crash when a monoBehaviour is destroyed we navigate through the list backwards. This way we prevent navigating a list that has been
                // changed because an element was removed at a lower index.
                for (int i = ZS_NetworkComponentContainer.sNetworkedInstanceList.Count - 1; i >= 0; --i)
                {
					// Perform guarantee that the list hasn't been put out of it's boundaries somehow.
					if (i < ZS_NetworkComponentContainer.sNetworkedInstanceList.Count)
					{
						ZS_NetworkedMonoBehaviour networkedBehaviour = ZS_NetworkComponentContainer.sNetworkedInstanceList[i];

						if (networkedBehaviour.ShouldDoNetworkTick) networkedBehaviour.NetworkTick();
					}
                }
            }
            else 
			{
                yield return null;
            }
        }
	}

	/// <summary>
	/// Initial-state replay for one newly registered connection listener: each live record is
	/// reported as Connected to that callback alone.
	/// </summary>
	void OnPlayerConnectionChangedInitial(ZS_IOnPlayerConnectionChanged callback)
	{
		foreach(ConnectedPlayer connectedPlayer in connectedPlayers)
		{
			callback.OnPlayerConnectionChanged(connectedPlayer, EPlayerStatus.Connected);
		}
	}

    /// <summary>
    /// Announces the intro, then either waits for the active police car's intro to finish or waits
    /// one frame and, on the host, spawns the players itself. The music controller starts after
    /// either branch.
    /// </summary>
    IEnumerator PerformGameIntro()
    {
		if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnGameIntroStarted>.ShouldCall())
		{
			ZS_IOnGameIntroStartedHelper.Call();
		}

        if (this.introPoliceCar != null && this.introPoliceCar.gameObject.activeInHierarchy)
        {
            yield return this.introPoliceCar.PerformIntro();
        }
        else
        {
            yield return null;

            if (PlatformIntegrationInstance.Matchmaking.AreWeHost)
            {
                this.SpawnDeadPlayers();
            }
        }

        FindObjectOfType<ZS_IngameMusicController>().StartPlayer();
    }

	/// <summary>
	/// Entry point for the menu path once the level is shown. It turns the CCTV off, shows the
	/// intro car only for a fresh start, records the host's own load if needed, and then runs the
	/// shared setup.
	/// </summary>
	public void StartFromMainMenu(bool fromStart)
	{
		if (cctvSetup != null)
		{
			cctvSetup.Activate(false);
		}

		if (introPoliceCar != null && fromStart)
		{
			introPoliceCar.gameObject.SetActive(true);
		}

		// A server made after this level loaded (the benchmark list's) has not heard that the host has it loaded.
		PlatformIntegration_Matchmaking matchMaking = PlatformIntegrationInstance.Matchmaking;
		if (matchMaking.AreWeHost && ZS_ServerManagment.Instance.GetConnectedPlayer(matchMaking.CurrentPlayerIdentity).isLoaded == false)
		{
			ZS_ServerManagment.Instance.PlayerLoaded(matchMaking.CurrentPlayerIdentity, ZS_SceneManager.ActiveGameScene().name);
		}
        
        InitialiseGameStuff(fromStart);
	}

	/// <summary>
	/// Creates the record for a newly reported player. The host first looks for a snapshot with the
	/// same identity and restores it; otherwise the player starts fresh with the difficulty's
	/// starting cash. After the record is added and announced, the host pushes cash and score as
	/// changes from zero, and kills only when non-zero, so listeners receive restored values; for
	/// example, a returning player holding 250 cash raises a change from 0 to 250.
	/// </summary>
	void OnPlayerConnected(ZS_ServerManagment.ConnectedPlayerInformation player)
	{
		ConnectedPlayer currentConnectedPlayer = null;
        PlatformIntegration_Matchmaking matchmaking;

        if (PlatformIntegrationInstance.Matchmaking.AreWeHost)
        {
            foreach (OldConnectedPlayer currentPlayer in oldConnectedPlayers)
            {
                if (currentPlayer.player == player.identity)
                {
                    currentConnectedPlayer = new ConnectedPlayer(currentPlayer);

                    // The removal inside the foreach is followed directly by break, so the
                    // enumerator is never advanced over the changed list.
                    oldConnectedPlayers.Remove(currentPlayer);

                    break;
                }
            }
        }

		if (currentConnectedPlayer == null)
		{
			currentConnectedPlayer = new ConnectedPlayer();
			currentConnectedPlayer.cash = ZS_LevelInformationObject.Instance.GetDifficulty().StartingCash;
		}

		currentConnectedPlayer.connectedPlayer = player;		
		
		connectedPlayers.Add(currentConnectedPlayer);

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerConnectionChanged>.ShouldCall())
        {
            ZS_IOnPlayerConnectionChangedHelper.Call(currentConnectedPlayer, EPlayerStatus.Connected);
        }

        matchmaking = PlatformIntegrationInstance.Matchmaking;

        if (matchmaking.AreWeHost)
        {
            OnCashChanged(currentConnectedPlayer, new ZS_ResourceCash(0.0f), currentConnectedPlayer.cash, EAttackType.Direct);
            OnScoreChanged(currentConnectedPlayer, new ZS_Score(0.0f), currentConnectedPlayer.score, EAttackType.Direct);

            if (currentConnectedPlayer.killCount != 0)
                ZombieKilledChange(currentConnectedPlayer, 0, currentConnectedPlayer.killCount);
        }
    }

	/// <summary>
	/// Looks the player up by object reference and announces the disconnect while the record is
	/// still whole. On the host, it saves a snapshot and clears the record's link, then trims the
	/// history from the front, so with the cap of 20 a 21st departure drops the oldest snapshot.
	/// Every machine then removes the record from the live list.
	/// </summary>
	void OnPlayerDisconnected(ZS_ServerManagment.ConnectedPlayerInformation player)
	{
		ConnectedPlayer connectedPlayer = GetPlayer(player.player);

		if (connectedPlayer == null)
		{
			DebugWrapper.LogException("The given player has not been registerd, something f'ed up");
			return;
		}        

		if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerConnectionChanged>.ShouldCall())
		{
			ZS_IOnPlayerConnectionChangedHelper.Call(connectedPlayer, EPlayerStatus.Disconnected);
		}

        if (PlatformIntegrationInstance.Matchmaking.AreWeHost)
        {
            oldConnectedPlayers.Add(new OldConnectedPlayer(connectedPlayer));

            connectedPlayer.connectedPlayer = null;

            while (oldConnectedPlayers.Count > kMaxOldConnections)
            {
                oldConnectedPlayers.RemoveAt(0);
            }
        }

        connectedPlayers.Remove(connectedPlayer);		
	}
		    
	/// <summary>
	/// Respawning is done entirely by ZS_ISpawnDeadPlayers listeners; this only raises that
	/// callback when anyone listens.
	/// </summary>
	public void SpawnDeadPlayers()
	{
		if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_ISpawnDeadPlayers>.ShouldCall())
		{
			ZS_ISpawnDeadPlayersHelper.Call();
		}
	}

    /// <summary>
    /// Decides who shares distributed income. A record with no server entry or no player object is
    /// excluded. A player with no control, or one who is dead, is excluded unless they are the
    /// owner, so the earner always gets a share; with a dead owner and two living players, all
    /// three count.
    /// </summary>
    bool AllowPlayerForThis(ConnectedPlayer connectedPlayer, ZS_ConnectedPlayerObject owner)
    {
        if (connectedPlayer.connectedPlayer == null) return false;
        if (connectedPlayer.connectedPlayer.player == null) return false;

        if (connectedPlayer.connectedPlayer.player.control == null || connectedPlayer.connectedPlayer.player.control.Health.IsDead)
            if (connectedPlayer.connectedPlayer.player != owner)
            {
                return false;
            }

        return true;
    }

    /// <summary>
    /// Without distribution, or when the database flag forbids it, the whole score goes to player.
    /// With distribution, the share is computed once from the count of allowed players and then
    /// credited to each of them through ScoreAddInternal.
    /// </summary>
    public virtual void ScoreAdd(ZS_ConnectedPlayerObject player, ZS_Score score, EAttackType attackType = EAttackType.Direct, bool distribute = false)
    {
        if (IsAnyPlayerAlive() == false)
            return;

        if (distribute && ((bool)allowDistributeIncome))
        {
            int playerCount = 0;

            foreach (ConnectedPlayer currentPlayer in connectedPlayers)
            {
                if (AllowPlayerForThis(currentPlayer, player))
                    playerCount++;
            }

            // The score is converted to float before the division, so 100 shared by 3 players
            // gives each about 33.33 rather than a truncated 33.
            ZS_Score addScore = new ZS_Score((float)score / playerCount);

            foreach (ConnectedPlayer currentPlayer in connectedPlayers)
            {
                if (AllowPlayerForThis(currentPlayer, player))
                    ScoreAddInternal(currentPlayer.connectedPlayer.player, addScore, attackType);
            }
        }
        else
        {
            ScoreAddInternal(player, score, attackType);
        }
    }

    /// <summary>
    /// Resolves the record by object; if none is found it logs an error and stops, otherwise it
    /// sends the sum through OnScoreChanged so listeners see the before and after values.
    /// </summary>
    void ScoreAddInternal(ZS_ConnectedPlayerObject player, ZS_Score score, EAttackType attackType)
    {
        ConnectedPlayer connectedPlayer = GetPlayer(player);

        if (connectedPlayer == null)
        {
            Debug.LogError("Failed to find a given player");
            return;
        }

        ZS_Score cachedScore = connectedPlayer.score;
        ZS_Score newScore = cachedScore + score;

        OnScoreChanged(connectedPlayer, cachedScore, newScore, attackType);
    }

    /// <summary>
    /// Unlike CashRemove, this has no balance check and returns nothing; like the add methods, it
    /// does nothing when no player is alive.
    /// </summary>
    public virtual void ScoreRemove(ZS_ConnectedPlayerObject player, ZS_Score score, EAttackType attackType = EAttackType.Direct)
    {
        if (IsAnyPlayerAlive() == false)
            return;

        ConnectedPlayer connectedPlayer = GetPlayer(player);

        if (connectedPlayer == null)
        {
            Debug.LogError("Failed to find a given player");
            return;
        }

		ZS_Score cachedScore = connectedPlayer.score;
		ZS_Score newScore = cachedScore - score;

        OnScoreChanged(connectedPlayer, cachedScore, newScore, attackType);
    }

    /// <summary>
    /// Stores the new score first, then, if anyone listens, fills a pooled helper with the player
    /// and the before and after values, calls the listeners and returns the helper to the pool. An
    /// override that skips the base leaves the stored score unchanged.
    /// </summary>
    protected virtual void OnScoreChanged(ConnectedPlayer player, ZS_Score before, ZS_Score after, EAttackType attackType = EAttackType.Direct)
    {
        player.score = after;

		if (GlobalCallbackSystem.ShouldCall<ZS_IOnScoreChanged>())
		{
			ZS_IOnScoreChangedHelper scoreChanged = ObjectPoolingSystem.GetInstance<ZS_IOnScoreChangedHelper>();
			scoreChanged.Update(player, before, after);
			GlobalCallbackSystem.CallCallback<ZS_IOnScoreChanged>(scoreChanged);
			scoreChanged.Release();
		}
    }

    /// <summary>
    /// Uses the same split rules as ScoreAdd, applied to cash: 100 cash shared by four allowed
    /// players credits 25 to each through CashAddInternal.
    /// </summary>
    public virtual void CashAdd(ZS_ConnectedPlayerObject player, ZS_ResourceCash cash, EAttackType attackType = EAttackType.Direct, bool distribute = false)
    {
        if (IsAnyPlayerAlive() == false)
            return;

        if (distribute && ((bool)allowDistributeIncome))
        {
            int playerCount = 0;

            foreach (ConnectedPlayer currentPlayer in connectedPlayers)
            {
                if (AllowPlayerForThis(currentPlayer, player))
                    playerCount++;
            }

            ZS_ResourceCash addCash = new ZS_ResourceCash((float)cash / playerCount);

            foreach (ConnectedPlayer currentPlayer in connectedPlayers)
            {
                if (AllowPlayerForThis(currentPlayer, player))
                    CashAddInternal(currentPlayer.connectedPlayer.player, addCash, attackType);
            }
        }
        else
        {
            CashAddInternal(player, cash, attackType);
        }
    }

    /// <summary>
    /// Resolves the record by object, logs an error when none is found, and otherwise routes the
    /// new total through OnCashChanged.
    /// </summary>
    void CashAddInternal(ZS_ConnectedPlayerObject player, ZS_ResourceCash cash, EAttackType attackType)
    {
        ConnectedPlayer connectedPlayer = GetPlayer(player);

        if (connectedPlayer == null)
        {
            Debug.LogError("Failed to find a given player");
            return;
        }

        ZS_ResourceCash cachedCash = connectedPlayer.cash;
        ZS_ResourceCash newCash = cachedCash + cash;

        OnCashChanged(connectedPlayer, cachedCash, newCash, attackType);
    }

    /// <summary>
    /// Spends cash only when the balance covers it: holding 40, removing 50 returns false and
    /// changes nothing, while removing 40 leaves 0 and returns true. It also returns false when no
    /// player is alive or the player is unknown.
    /// </summary>
    public virtual bool CashRemove(ZS_ConnectedPlayerObject player, ZS_ResourceCash cash, EAttackType attackType = EAttackType.Direct)
    {
        if (IsAnyPlayerAlive() == false)
            return false;

        ConnectedPlayer connectedPlayer = GetPlayer(player);

        if (connectedPlayer == null)
        {
            Debug.LogError("Failed to find a given player");
            return false;
        }

        ZS_ResourceCash cachedCash = connectedPlayer.cash;

        if (cachedCash < cash) return false;

        ZS_ResourceCash newCash = cachedCash - cash;

        OnCashChanged(connectedPlayer, cachedCash, newCash, attackType);
        return true;
    }

    /// <summary>
    /// Every cash change in this class ends here: the new value is stored, then cash listeners get
    /// the before and after values.
    /// </summary>
    protected virtual void OnCashChanged(ConnectedPlayer player, ZS_ResourceCash before, ZS_ResourceCash after, EAttackType attackType = EAttackType.Direct)
    {
        player.cash = after;

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnCashChanged>.ShouldCall())
        {
            ZS_IOnCashChangedHelper.Call(player, before, after);
        }
    }

    /// <summary>
    /// Exits back to main menu
    /// </summary>
    public static void Exit()
    {
        // Game-finished listeners run first, while the server management is still connected. The
        // force-close listener is removed before the disconnect so a close reported during it does
        // not re-enter Exit, and the main menu scene loads whether or not a server management
        // existed.
        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnGameFinished>.ShouldCall())
        {
            ZS_IOnGameFinishedHelper.Call();
        }

        ZS_ServerManagment serverManager = ZS_ServerManagment.Instance;

        if (serverManager != null)
        {
            ZS_GameManagerClient gameManager = ZS_GameManagerClient.Instance;

            if (gameManager != null)
            {
                serverManager.event_OnServerForceClose.RemoveListener(gameManager.OnServerForcedClose);
            }

            serverManager.ClientDisconnect();
        }
        else
        {
            DebugWrapper.LogException("serverManager == null");
        }

        ZS_SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// The interface member only forwards to the protected virtual, so subclasses override
    /// OnPlayerDied rather than this.
    /// </summary>
    void ZS_IOnPlayerDied.OnPlayerDied(ZS_PlayerControl player, EDamageType damageType)
    {
        this.OnPlayerDied(player, damageType);
    }

    /// <summary>
    /// Ignored until the game has started. It checks every player known to the player manager, not
    /// the records kept here; when none is alive it announces game over at the dying player's
    /// position and schedules RestartLevel after restartDelay seconds. Invoke finds RestartLevel by
    /// its name as a string, so renaming that method also requires changing the string.
    /// </summary>
    protected virtual void OnPlayerDied(ZS_PlayerControl player, EDamageType damageType)
    {
        if (IsGameStarted)
        {
            bool isSomeoneAlive = false;

            foreach (ZS_PlayerControl currentPlayer in ZS_PlayerManagerClient.GetAllPlayers())
            {
                if (currentPlayer.Health.IsDead == false)
                {
                    isSomeoneAlive = true;
                    break;
                }
            }

            if (isSomeoneAlive == false)
            {
                if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnGameOver>.ShouldCall())
                {
                    ZS_IOnGameOverHelper.Call(player.transform.position);
                }

                this.Invoke("RestartLevel", (float)restartDelay);
            }
        }
    }

    protected void RestartLevel()
    {
        Exit();
    }

    /// <summary>
    /// Schedules one respawn the given number of seconds from now. While one is pending, further
    /// calls are ignored, so the first request's time stands rather than being pushed back.
    /// </summary>
    protected void SpawnDeadPlayersDelayed(float delayed = 1.0f)
    {
        if (isSpawnDelayed)
        {
            return;
        }

        isSpawnDelayed = true;
        spawnDelayedAt = Time.time + delayed;
    }

    /// <summary>
    /// Forwards to the protected virtual so subclasses can override the wave handling.
    /// </summary>
    void ZS_IOnWaveStatusChanged.OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        this.OnWaveStatusChanged(currentWave, nextWave, previousWaveStatus, waveStatus);
    }

    /// <summary>
    /// Acts only when the status really changes and only on the host: entering a wave phase
    /// unreadies all players, and entering a build phase schedules a respawn one second later;
    /// every other state does nothing.
    /// </summary>
    protected virtual void OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        if (previousWaveStatus != waveStatus)
        {
            if (PlatformIntegrationInstance.Matchmaking.AreWeHost == false) return;

            switch (waveStatus)
            {
                case EWaveState.WavePhase:
                    {
                        this.UnreadyAllPlayers();
                        break;
                    }
                case EWaveState.BuildPhase:
                    {
                        this.SpawnDeadPlayersDelayed();
                        break;
                    }
            }
        }
    }

    protected virtual void UnreadyAllPlayers()
    {
    }

    /// <summary>
    /// Toggles the ready for a single player
    /// </summary>
    public virtual void ToggleReady(ZS_ConnectedPlayerObject playerObject)
    {
        // A null object only logs a warning and returns, while a non-null object with no matching
        // record throws; the lookup is by identity through GetConnectedPlayer.
        if (playerObject == null)
        {
            Debug.LogWarning("null playerObject provided");
            return;
        }

        ConnectedPlayer connectedPlayer = GetConnectedPlayer(playerObject.PlayerIdentity);

        if (connectedPlayer != null)
        {
            this.OnToggleReady(connectedPlayer, !connectedPlayer.ready);
        }
        else
        {
            throw new System.Exception("Couldn't find a player container");
        }
    }

    /// <summary>
    /// Sets readiness on the record and reports it by identity to readiness listeners.
    /// </summary>
    protected virtual void OnToggleReady(ConnectedPlayer connectedPlayer, bool ready)
    {
        connectedPlayer.ready = ready;

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerReadinessChanged>.ShouldCall())
        {
            ZS_IOnPlayerReadinessChangedHelper.Call(connectedPlayer.connectedPlayer.identity, ready);
        }
    }

    /// <summary>
    /// Host-only; unknown players are ignored without touching the total. Example: a player at 7
    /// kills reporting 3 raises the match total by 3 and reports a change from 7 to 10.
    /// </summary>
    public void ZombieKilled(PlayerIdentity player, int killed)
    {
        if (!PlatformIntegrationInstance.Matchmaking.AreWeHost) return;

        ConnectedPlayer connectedPlayer = GetConnectedPlayer(player);

        if (connectedPlayer == null) return;

        this.totalKilledZombies += killed;

        this.ZombieKilledChange(connectedPlayer, connectedPlayer.killCount, connectedPlayer.killCount + killed);
    }

    /// <summary>
    /// Stores the new count and then notifies listeners by identity; OnPlayerConnected also uses it
    /// to restore a returning player's count.
    /// </summary>
    protected virtual void ZombieKilledChange(ConnectedPlayer player, int before, int after)
    {
        player.killCount = after;

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnZombiesKilledCountChanged>.ShouldCall())
        {
            ZS_IOnZombiesKilledCountChangedHelper.Call(player.connectedPlayer.identity, before, after);
        }
    }

    /// <summary>
    /// Serializable wrapper around an optional benchmark configured in the inspector. Game setup
    /// calls OnAwake once, and the editor calls OnDrawGizmosSelected.
    /// </summary>
    [System.Serializable]
	public class ZS_BenchmarkingComponent
	{
		[SerializeField]
		BenchmarkingState benchmarkingState;

		/// <summary>
		/// A state with testing enabled is prepared and started at once. A state with testing
		/// disabled is set to null, so later calls here and in OnDrawGizmosSelected skip it.
		/// </summary>
		public void OnAwake(MonoBehaviour mono)
		{
			if (benchmarkingState != null)
			{
				if (benchmarkingState.TestBenchmarking)
					benchmarkingState.Awake(mono);
				else
					benchmarkingState = null;
			}

			if (benchmarkingState != null)
			{
				benchmarkingState.Start();
			}
		}

		public void OnDrawGizmosSelected()
		{
			if (benchmarkingState != null && benchmarkingState.TestBenchmarking)
			{
				benchmarkingState.OnDrawGizmosSelected();
			}	
		}

		/// <summary>
		/// Holds the camera timeline, the transform it moves and the per-frame samples gathered
		/// while the flight runs.
		/// </summary>
		[System.Serializable]
		class BenchmarkingState
		{
			[SerializeField]
			bool testBenchmarking;
			[SerializeField]
			CinematicCameraTimeline cameraPlacement;
			[SerializeField]
			Transform cameraTarget;

			Queue<BenchmarkStats.FrameInfo> frameInfo;
			MonoBehaviour targetMono;
			bool performingBenchmark;
			
			public bool TestBenchmarking
			{
				get
				{
					return testBenchmarking;
				}
			}

			/// <summary>
			/// Creates the sample queue, deactivates the object holding the intro control script,
			/// and keeps the MonoBehaviour that will run the coroutines.
			/// </summary>
			public void Awake(MonoBehaviour mono)
			{
				frameInfo = new Queue<BenchmarkStats.FrameInfo>();

				FindObjectOfType<ZS_IntroControlScript>().gameObject.SetActive(false);

				targetMono = mono;
			}

			/// <summary>
			/// Spawns players through the same callback SpawnDeadPlayers uses, then starts the
			/// camera flight followed by the sampling loop on the stored MonoBehaviour.
			/// </summary>
			public void Start()
			{
				if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_ISpawnDeadPlayers>.ShouldCall())
				{
					ZS_ISpawnDeadPlayersHelper.Call();
				}

				targetMono.StartCoroutine(PerformBenchmarkSteps());
				targetMono.StartCoroutine(PerformBenchmarkGathering());
			}

			IEnumerator PerformBenchmarkSteps()
			{
				// Flies the camera target along the timeline until it reports done. The flag is set
				// before the first yield, so the gathering started right after sees it.
				performingBenchmark = true;
				float startTime = Time.time;
				// UpdateAnimation gets the seconds elapsed since the flight began and returns true
				// once the timeline is done; the target moves one step per frame.
				while (!cameraPlacement.UpdateAnimation(Time.time - startTime, cameraTarget))
				{
					yield return null;
				}
				performingBenchmark = false;
			}

			/// <summary>
			/// Takes one sample per frame until the flight clears its flag, then averages the
			/// deltas, copies the queue into an array in order, and writes one JSON file. Example:
			/// deltas of 0.02, 0.03 and 0.01 give totalFrames 3 and averageDelta 0.02.
			/// </summary>
			IEnumerator PerformBenchmarkGathering()
			{
				// Whole seconds since the Unix epoch in UTC, taken when sampling starts; the value
				// stamps the results and is part of the file name.
				System.TimeSpan sinceUTC = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1);
				int currentWorldTime = ((int)sinceUTC.TotalSeconds);
				float startTime = Time.time;

				while (performingBenchmark)
				{
					BenchmarkStats.FrameInfo info = new BenchmarkStats.FrameInfo()
					{
						frameDelta = Time.deltaTime,
						time = Time.time - startTime
					};

					frameInfo.Enqueue(info);

					yield return null;
				}

				float averageDelta = 0.0f;

				foreach (BenchmarkStats.FrameInfo info in frameInfo)
					averageDelta += info.frameDelta;

				averageDelta /= frameInfo.Count;

				BenchmarkStats.FrameInfo[] benchmarkInfoArr = new BenchmarkStats.FrameInfo[frameInfo.Count];

				int i = 0;

				foreach (BenchmarkStats.FrameInfo info in frameInfo)
					benchmarkInfoArr[i++] = info;

				BenchmarkStats stats = new BenchmarkStats()
				{
					totalFrames = frameInfo.Count,
					averageDelta = averageDelta,
					deviceModel = SystemInfo.deviceModel,
					graphicsDeviceName = SystemInfo.graphicsDeviceName,
					graphicsMemorySize = SystemInfo.graphicsMemorySize,
					operatingSystem = SystemInfo.operatingSystem,
					operatingSystemFamily = SystemInfo.operatingSystemFamily,
					processorCount = SystemInfo.processorCount,
					processorFrequency = SystemInfo.processorFrequency,
					processorType = SystemInfo.processorType,
					systemMemorySize = SystemInfo.systemMemorySize,
					frames = benchmarkInfoArr,
					timeAndDate = currentWorldTime,
					graphics = GlobalOptionsManager.CurrentOptions.graphicsSettings,
					windowSettings = GlobalOptionsManager.CurrentOptions.windowSettings,
					resolutionWidth = Screen.width,
					resolutionHeight = Screen.height,
					isEditor = false
				};

				// The file goes into a benchmark-results folder relative to the process working
				// directory, which is created on first use. Its name combines the start timestamp
				// with the device identifier, so two runs on one device get different names only
				// if they start in different seconds.
				string fileName = stats.GetName(targetMono.gameObject.scene);
				string jsontext = JsonUtility.ToJson(stats, true);

				if (!System.IO.Directory.Exists("benchmark-results"))
				{
					System.IO.Directory.CreateDirectory("benchmark-results");
				}

				System.IO.File.WriteAllText("benchmark-results/" + fileName + ".benchmark", jsontext);
			}

			/// <summary>
			/// Previews the flight by sampling the timeline once per second and drawing blue lines
			/// raised 10 units. It draws nothing if the timeline is done at time 0; otherwise it
			/// stops after the sample that reports done or after 100 segments, whichever comes
			/// first.
			/// </summary>
			public void OnDrawGizmosSelected()
			{
				float time = 0.0f;
				ZS_Vector3 prev = ZS_Vector3.zero;
				ZS_Vector3 cur = ZS_Vector3.zero;
				ZS_Vector3 target = ZS_Vector3.zero;

				if (cameraPlacement.UpdateAnimation(time, false, ref prev, ref target))
					return;

				time += 1.0f;
				int count = 0;

				Gizmos.color = Color.blue;

				ZS_Vector3 offset = new ZS_Vector3(0.0f, 10.0f, 0.0f);

				while(true)
				{
					bool done = cameraPlacement.UpdateAnimation(time, false, ref cur, ref target);

					Gizmos.DrawLine(prev + offset, cur + offset);

					prev = cur;
					time += 1.0f;
					count++;

					if (done)
						break;

					if (count >= 100)
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// Written with JsonUtility, so only its public serializable fields reach the file. frames
	/// holds each sample's time since sampling began and its frame delta.
	/// </summary>
	[System.Serializable]
	public struct BenchmarkStats
	{
		public int totalFrames;
		public float averageDelta;

		public string graphicsDeviceName;
		public int graphicsMemorySize;
		public string operatingSystem;
		public OperatingSystemFamily operatingSystemFamily;
		public int processorCount;
		public int processorFrequency;
		public string processorType;
		public string deviceModel;
		public int systemMemorySize;
		public int timeAndDate;
		public int resolutionWidth;
		public int resolutionHeight;
		public WindowSettings windowSettings;
		public GraphicsSettings graphics;
		public bool isEditor;

		[System.Serializable]
		public struct FrameInfo
		{
			public float time;
			public float frameDelta;
		}

		public FrameInfo[] frames;

		/// <summary>
		/// The name is built from timeAndDate and SystemInfo.deviceUniqueIdentifier in the form
		/// benchmark-timestamp-identifier.
		/// </summary>
		public string GetName(Scene scene)
		{
			return string.Format(
				"benchmark-{0}-{1}",
				timeAndDate,
				SystemInfo.deviceUniqueIdentifier);
		}
	}
}
