/*
 * Runs the host-room lobby panel. Creating, quick-joining or joining a room goes through
 * CommonServer, which builds a fresh ZS_ServerManagment on a new GameObject and subscribes to its
 * events. After that, panel requests raised through ListenForEvent are forwarded to server calls,
 * and server callbacks are sent back out as ZS_HostRoomEvent messages through CallEvent. The
 * shared state is the `server` reference and `isCreatedValid`, which together drive the
 * loadAfterCreation transition. When the local player is host, level and difficulty changes are
 * saved to UserData so the next CreateServer reuses them. The server subscription ends on
 * deactivation, on server close or when the game is about to start.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class ZS_MainMenu_HostRoom : ZS_MainMenuPanel
{
    /// <summary>
    /// Invoked last in OnServerEvent_GonnaStartGame, after the client game manager has been started
    /// from the main menu.
    /// </summary>
    [SerializeField] private UnityEvent onGameStart;
    /// <summary>
    /// Null until CommonServer runs; only ListenForEvents, UnlistenForEvents, OnRequestStartGame
    /// and Disconnect check it for null.
    /// </summary>
    private ZS_ServerManagment server;
    [SerializeField] private CanvasGroupTransition menuTransition;
    /// <summary>
    /// Set true by CreateServer or by the first OnPlayerConnected, and set false by a successful
    /// JoinServer; OnCreatedValidChanged turns it into UI state.
    /// </summary>
    private bool isCreatedValid;
    [SerializeField] private CanvasGroupTransition loadAfterCreation;

    [SerializeField] private CanvasGroupTransition mapLocked;

    /// <summary>
    /// Subscribes the panel-side request events, each of which forwards to one server call or
    /// toggle further down.
    /// </summary>
    protected override void OnInitialse()
    {
        base.OnInitialse();
        ListenForEvent<ZS_HostRoomEvent_RequestPermissionChanged>(OnRequestPermissionChanged);
        ListenForEvent<ZS_HostRoomEvent_RequestLevelChanged>(OnRequestLevelChanged);
        ListenForEvent<ZS_HostRoomEvent_RequestMessageSend>(OnRequestMessageSend);
        ListenForEvent<ZS_HostRoomEvent_ReadyButtonPressed>(OnReadyButtonPressed);
        ListenForEvent<ZS_HostRoomEvent_RequestCharacterChange>(OnRequestCharacterChange);
        ListenForEvent<ZS_HostRoomEvent_RequestDifficultyChanged>(OnRequestDifficultyChanged);
        ListenForEvent<ZS_HostRoomEvent_RequestInvitePlayer>(OnRequestInvitePlayer);
        ListenForEvent<ZS_HostRoomEvent_RequestStartGame>(OnRequestStartGame);
    }

    /// <summary>
    /// Removes only the server listeners; the request handlers subscribed in OnInitialse stay
    /// registered.
    /// </summary>
    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        UnlistenForEvents();
    }

    /// <summary>
    /// No-op when no server exists yet. It is called only from CommonServer, right after the server
    /// component is created, so every subscription targets that instance.
    /// </summary>
    private void ListenForEvents()
    {
        if (server == null)
        {
            return;
        }

        //listen to server events
        server.event_GonnaStartGame.AddListener(OnServerEvent_GonnaStartGame);
        server.event_OnLevelChanged.AddListener(OnServerEvent_OnLevelChanged);
        server.event_OnPermissionChanged.AddListener(OnServerEvent_OnPermissionChanged);
        server.event_OnPlayerDisconnected.AddListener(OnServerEvent_OnPlayerDisconnected);
        server.event_OnPlayerConnected.AddListener(OnServerEvent_OnPlayerConnected);
        server.event_OnServerCreated.AddListener(OnServerEvent_OnServerCreated);
        server.event_OnMessageReceived.AddListener(OnServerEvent_OnMessageReceived);
        server.event_OnPlayerReadinessChanged.AddListener(OnServerEvent_OnPlayerReadinessChanged);
        server.event_OnCharacterChanged.AddListener(OnServerEvent_OnBodyTypeChanged);
        server.event_OnServerClose.AddListener(OnServerEvent_OnServerClose);
        server.event_OnDifficultyChanged.AddListener(OnServerEvent_OnDifficultyChanged);
        server.event_OnServerForceClose.AddListener(OnServerEvent_OnForceClose);
        server.event_OnSkillTreeReceived.AddListener(OnServerEvent_OnSkillTreeReceived);
        server.event_OnPlayerOwnershipChanges.AddListener(OnServerEvent_OnPlayerOwnershipChanges);
    }

    /// <summary>
    /// Mirrors ListenForEvents handler for handler, because RemoveListener has to be given the same
    /// delegate targets to detach them; afterwards the panel ignores this server until CommonServer
    /// runs again.
    /// </summary>
    private void UnlistenForEvents()
    {
        if (server == null)
        {
            return;
        }

        //stop listening to server events
        server.event_GonnaStartGame.RemoveListener(OnServerEvent_GonnaStartGame);
        server.event_OnLevelChanged.RemoveListener(OnServerEvent_OnLevelChanged);
        server.event_OnPermissionChanged.RemoveListener(OnServerEvent_OnPermissionChanged);
        server.event_OnPlayerDisconnected.RemoveListener(OnServerEvent_OnPlayerDisconnected);
        server.event_OnPlayerConnected.RemoveListener(OnServerEvent_OnPlayerConnected);
        server.event_OnServerCreated.RemoveListener(OnServerEvent_OnServerCreated);
        server.event_OnMessageReceived.RemoveListener(OnServerEvent_OnMessageReceived);
        server.event_OnPlayerReadinessChanged.RemoveListener(OnServerEvent_OnPlayerReadinessChanged);
        server.event_OnCharacterChanged.RemoveListener(OnServerEvent_OnBodyTypeChanged);
        server.event_OnServerClose.RemoveListener(OnServerEvent_OnServerClose);
        server.event_OnDifficultyChanged.RemoveListener(OnServerEvent_OnDifficultyChanged);
        server.event_OnServerForceClose.RemoveListener(OnServerEvent_OnForceClose);
        server.event_OnSkillTreeReceived.RemoveListener(OnServerEvent_OnSkillTreeReceived);
        server.event_OnPlayerOwnershipChanges.RemoveListener(OnServerEvent_OnPlayerOwnershipChanges);
    }

    /// <summary>
    /// Every call makes a new "ServerManager" GameObject and a new component, replaces `server` and
    /// subscribes to it. It then hides menuTransition instantly; OnServerEvent_OnServerCreated
    /// animates it back in. If menuTransition is missing, the listeners are already attached when
    /// the error is logged.
    /// </summary>
    private void CommonServer()
    {
        GameObject serverManagementInstance = new GameObject("ServerManager");
        server = serverManagementInstance.AddComponent<ZS_ServerManagment>();
        server.verbose = true;

        ListenForEvents();

        if (menuTransition == null)
        {
            DebugWrapper.LogException("menuTransition is null " + this.GetFullName(),
                DebugWrapper.ErrorSeverity.Critical);
            return;
        }

        menuTransition.EnableInstantly(false);
    }

    private void CreateServer(string name, string password, EServerPermission permission)
    {
        CommonServer();
        // lastSelectedMap and lastSelectedDifficulty are the values the host handlers below write
        // back, so a new room opens on the last choices.
        UserData userData = SimpleSingleton<UserDataManager>.Instance.UserData;
        server.CreateServer(name, password, permission, userData.lastSelectedMap, userData.lastSelectedDifficulty);
        // A host counts as valid straight away, without waiting for a player-connected event.
        isCreatedValid = true;
        OnCreatedValidChanged();
    }

    private void QuickJoinServer()
    {
        CommonServer();
        server.QuickJoin();
    }

    /// <summary>
    /// Returns the server's join result. On false, Disconnect raises StateRestart and tells the
    /// server to disconnect. On true, validity drops to false so loadAfterCreation is hidden until
    /// the first OnPlayerConnected.
    /// </summary>
    public bool JoinServer(ulong serverId, string password)
    {
        CommonServer();
        bool joining = server.JoinServer(serverId, password);
        if (!joining)
        {
            Disconnect();
            return joining;
        }

        isCreatedValid = false;
        OnCreatedValidChanged();

        return joining;
    }

    /// <summary>
    /// Broadcasts the new validity first. False hides loadAfterCreation at once, and true fades it
    /// in.
    /// </summary>
    private void OnCreatedValidChanged()
    {
        CallEvent(new ZS_HostRoomEvent_CreationValidy(isCreatedValid));
        if (!isCreatedValid)
        {
            loadAfterCreation.EnableInstantly(false);
            return;
        }

        loadAfterCreation.Enable(true);
    }

    /// <summary>
    /// Opens the platform's friend-invite dialog.
    /// </summary>
    private void OnRequestInvitePlayer(ZS_HostRoomEvent_RequestInvitePlayer invitePlayer)
    {
        PlatformIntegrationBase.Matchmaking.ExternalInviteFriend();
    }

    private void OnRequestDifficultyChanged(ZS_HostRoomEvent_RequestDifficultyChanged difficultyChanged)
    {
        server.AdminChangeDifficulty(difficultyChanged.difficulty);
    }

    private void OnRequestCharacterChange(ZS_HostRoomEvent_RequestCharacterChange request)
    {
        server.ClientChangeCharacter(request.characterIndex);
    }

    private void OnRequestPermissionChanged(ZS_HostRoomEvent_RequestPermissionChanged permissionChanged)
    {
        server.AdminChangePermissions(permissionChanged.permission);
    }

    private void OnRequestLevelChanged(ZS_HostRoomEvent_RequestLevelChanged levelChanged)
    {
        server.AdminChangeLevel(levelChanged.level);
    }

    private void OnRequestMessageSend(ZS_HostRoomEvent_RequestMessageSend message)
    {
        server.ClientSendMessage(message.message);
    }

    /// <summary>
    /// Toggles the local player's readiness: NotReady becomes Ready and Ready becomes NotReady. Any
    /// other status is logged as critical and nothing is sent.
    /// </summary>
    private void OnReadyButtonPressed(ZS_HostRoomEvent_ReadyButtonPressed playerReady)
    {
        ZS_ConnectedPlayerObject currentPlayer = server.GetCurrentPlayer(false);
        ZS_ServerManagment.CurrentPlayerStatus status = server.GetPlayerReadyStatus(currentPlayer);
        switch (status)
        {
            case ZS_ServerManagment.CurrentPlayerStatus.NotReady:
                server.ClientReadyPlayer(ZS_ServerManagment.CurrentPlayerStatus.Ready);
                break;
            case ZS_ServerManagment.CurrentPlayerStatus.Ready:
                server.ClientReadyPlayer(ZS_ServerManagment.CurrentPlayerStatus.NotReady);
                break;
            default:
                DebugWrapper.LogException(String.Format("readyStatus of {0} not implemented", status),
                    DebugWrapper.ErrorSeverity.Critical);
                break;
        }
    }

    /// <summary>
    /// Each guard returns silently. A start needs a client game manager instance, a server, a
    /// selected level that is loaded, a server that has not started yet, every player ready, and
    /// the local player as matchmaking host.
    /// </summary>
    private void OnRequestStartGame(ZS_HostRoomEvent_RequestStartGame startGame)
    {
        if (ReferenceEquals(SingletonBase<ZS_GameManagerClient>.Instance, null))
        {
            return;
        }

        if (server == null)
        {
            return;
        }

        if (server.CurrentLevel == null)
        {
            //level hasn't been determined yet
            //or no level is selected.
            return;
        }

        if (!server.CurrentLevel.IsLoaded())
        {
            return;
        }

        if (!server.HasServerStarted && server.AllPlayersReady() && PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            server.AdminStartGame();
        }
    }

    /// <summary>
    /// Looks up the connected player through the ZS_ServerManagment singleton, not through the
    /// `server` field.
    /// </summary>
    private void OnServerEvent_OnPlayerOwnershipChanges(PlayerIdentity player)
    {
        CallEvent(new ZS_HostRoomEvent_OnPlayerOwnershipChanges(player,
            SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayer(player)));
    }

    private void OnServerEvent_OnSkillTreeReceived(PlayerIdentity player)
    {
        CallEvent(new ZS_HostRoomEvent_OnSkillTreeReceived(player));
    }

    /// <summary>
    /// Clears chat first. If a game is running it exits through ZS_GameManagerClient.Exit.
    /// Otherwise it leaves through the menu manager's back-button path, and only calls Disconnect
    /// directly when no ZS_MenuManager is found.
    /// </summary>
    private void OnServerEvent_OnForceClose()
    {
        CallEvent(new ZS_HostRoomEvent_ClearChatHistory());

        //check if we are still in game -> EXIT to characterSelect
        if (SingletonBase<ZS_GameManagerClient>.Instance != null &&
            SingletonBase<ZS_GameManagerClient>.Instance.IsGameStarted)
        {
            ZS_GameManagerClient.Exit();
        }
        else
        {
            //otherwise: disconnect from server and return to main menu
            ZS_MenuManager manager = Object.FindObjectOfType<ZS_MenuManager>();
            if (manager != null)
            {
                manager.HostRoomBackButtonPressed();
            }
            else
            {
                Disconnect();
            }
        }
    }

    private void OnServerEvent_OnServerClose()
    {
        // Unsubscribes before raising the events so no further callbacks from this server reach
        // the panel.
        UnlistenForEvents();
        CallEvent(new ZS_HostRoomEvent_ClearChatHistory());
        CallEvent(new ZS_HostRoomEvent_ServerClosed());
    }

    /// <summary>
    /// The order matters: unsubscribe, run the global start callbacks while the menu scenes still
    /// exist, make sure a ZS_LevelInformationObject exists and fill it, unload other scenes, then
    /// start the client and raise onGameStart.
    /// </summary>
    private void OnServerEvent_GonnaStartGame(ZS_LevelInformation levelInformation,
        ZS_LevelInformation.Difficulty difficulty, bool fromStart)
    {
        UnlistenForEvents();

        //before loading (-> new scenes) call all global callbacks
        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnServerStartGame>.ShouldCall())
        {
            ZS_IOnServerStartGameHelper.Call(levelInformation);
        }

        if (SingletonBase<ZS_LevelInformationObject>.Instance == null)
        {
            //create our levelInformation
            GameObject levelInformationContainer = new GameObject("LevelInformationObject");
            levelInformationContainer.AddComponent<ZS_LevelInformationObject>();
        }

        // Runs right after the object may have been created, reading it back through
        // SingletonBase.Instance.
        SingletonBase<ZS_LevelInformationObject>.Instance.Set(levelInformation, levelInformation.waveInformation,
            difficulty);

        //unload all scenes except current level ; if we've loaded the level earlier
        for (int i = 0, len = ZS_SceneManager.GetActiveSceneCount(); i < len; i++)
        {
            Scene scene = ZS_SceneManager.GetActiveScene(i);
            if (scene.name != levelInformation.level)
            {
                ZS_SceneManager.UnloadScene(scene.name);
            }
        }


        SingletonBase<ZS_GameManagerClient>.Instance.StartFromMainMenu(fromStart);

        onGameStart.Invoke();
    }

    private void OnServerEvent_OnLevelChanged(ZS_LevelInformation level)
    {
        // Only the host saves the map choice, as an index into ZS_GlobalList.GetAllLevels(). If
        // the level is not in that list, index stays 0. For example, levels [A, B, C] with B
        // selected saves 1.
        bool areWeTheHost = PlatformIntegrationBase.Matchmaking.AreWeHost;
        if (areWeTheHost)
        {
            //store the last selected map
            int index = 0;
            ZS_LevelInformation[] availableLevels = ZS_GlobalList.GetAllLevels();
            for (int i = 0; i < availableLevels.Length; i++)
            {
                if (availableLevels[i] == level)
                {
                    index = i;
                    break;
                }
            }

            UserData userData = SimpleSingleton<UserDataManager>.Instance.UserData;
            userData.lastSelectedMap = index;
            SimpleSingleton<UserDataManager>.Instance.UpdateSaveData(userData);
        }

        CallEvent(new ZS_HostRoomEvent_OnLevelChanged(level));

        //load background level (for CCTV)
        //we want to cache this level
        //so we can't have the client to auto unload cached levels
        SingletonBase<ZS_CCTVPending>.Instance.LoadBackgroundLevel(level.name, true, !areWeTheHost);
        // The locked overlay is shown when the local player does not own the level.
        mapLocked.Enable(!level.IsOwned);

    }

    private void OnServerEvent_OnPermissionChanged(EServerPermission permission)
    {
        CallEvent(new ZS_HostRoomEvent_OnPermissionChanged(permission));
    }

    private void OnServerEvent_OnPlayerDisconnected(ZS_ServerManagment.ConnectedPlayerInformation player)
    {
        CallEvent(new ZS_HostRoomEvent_OnPlayerLeft(player.player));
    }

    /// <summary>
    /// For a joiner, the first connected player flips validity on. Each joining player then gets a
    /// joined event, a readiness event with the all-ready flag false, and a character event with
    /// its current BodyType.
    /// </summary>
    private void OnServerEvent_OnPlayerConnected(ZS_ServerManagment.ConnectedPlayerInformation player)
    {
        if (!isCreatedValid)
        {
            isCreatedValid = true;
            OnCreatedValidChanged();
        }

        CallEvent(new ZS_HostRoomEvent_OnPlayerJoined(player.player, player.current, player.host));
        CallEvent(new ZS_HostRoomEvent_OnPlayerReadinessChanged(player, false));
        CallEvent(new ZS_HostRoomEvent_OnCharacterChange(player.player, player.player.BodyType));
    }

    /// <summary>
    /// Counterpart to the EnableInstantly(false) in CommonServer.
    /// </summary>
    private void OnServerEvent_OnServerCreated()
    {
        menuTransition.Enable(true);
        CallEvent(new ZS_HostRoomEvent_OnCreatedServer());
    }

    private void OnServerEvent_OnMessageReceived(string owner, string message, Color color)
    {
        CallEvent(new ZS_HostRoomEvent_OnMessageReceived(owner, message, color));
    }

    private void OnServerEvent_OnPlayerReadinessChanged(
        ZS_ServerManagment.ConnectedPlayerInformation connectionStatus)
    {
        // Passes the changed player together with the server's current all-players-ready result.
        CallEvent(new ZS_HostRoomEvent_OnPlayerReadinessChanged(connectionStatus, server.AllPlayersReady()));
    }

    /// <summary>
    /// Only the local player's choice is saved as lastSelectedCharacter. Every player's BodyType is
    /// updated before the change is broadcast.
    /// </summary>
    private void OnServerEvent_OnBodyTypeChanged(ZS_ServerManagment.ConnectedPlayerInformation player, int value)
    {
        if (player.identity.IsCurrent)
        {
            UserData userData = SimpleSingleton<UserDataManager>.Instance.UserData;
            userData.lastSelectedCharacter = value;
            SimpleSingleton<UserDataManager>.Instance.UpdateSaveData(userData);
        }

        player.player.BodyType = value;
        CallEvent(new ZS_HostRoomEvent_OnCharacterChange(player.player, value));
    }

    private void OnServerEvent_OnRandomise(int index)
    {
        // Raises the random-character event with the given index.
        CallEvent(new ZS_HostRoomEvent_OnRandomCharacter(index));
    }

    /// <summary>
    /// As with the level, only the host saves the difficulty, so CreateServer reuses it.
    /// </summary>
    private void OnServerEvent_OnDifficultyChanged(ZS_LevelInformation.Difficulty difficulty)
    {
        if (PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            UserData userData = SimpleSingleton<UserDataManager>.Instance.UserData;
            userData.lastSelectedDifficulty = difficulty;
            SimpleSingleton<UserDataManager>.Instance.UpdateSaveData(userData);
        }

        CallEvent(new ZS_HostRoomEvent_OnDifficultyChanged(difficulty));
    }

    //these methods are intended to be sent from the UI

    #region Methods

    public void Disconnect()
    {
        // The restart event is raised even when no server exists; the `server` field is left set
        // after disconnecting.
        RestartState();
        if (server != null)
        {
            server.ClientDisconnect();
        }
    }

    public bool IsConnected()
    {
        // Reports the matchmaking layer's connection state, independent of the `server` field.
        return PlatformIntegrationBase.Matchmaking.IsConnected;
    }

    public void RestartState()
    {
        CallEvent(new ZS_HostRoomEvent_StateRestart());
    }

    public void CreateHostRoom(string serverName, string serverPassword, EServerPermission permissions)
    {
        // Resets listeners' state before a new server is built.
        RestartState();
        CreateServer(serverName, serverPassword, permissions);
    }

    public static string GetDefaultServerName()
    {
        // Appends " server" to the platform player name, e.g. "Player" gives "Player server".
        return ((PlatformIntegration.Instance.GetPlayerName()) + " server");
    }

    public void CreateHostRoom_offline()
    {
        // Offline rooms use the default name and an empty password.
        CreateHostRoom(GetDefaultServerName(), "", EServerPermission.OFFLINE);
    }

    public void CreateHostRoom_friends(string serverName, string serverPassword)
    {
        CreateHostRoom(serverName, serverPassword, EServerPermission.FRIENDS);
    }

    public void CreateHostRoom_public(string serverName, string serverPassword)
    {
        CreateHostRoom(serverName, serverPassword, EServerPermission.PUBLIC);
    }

    public void QuickJoin()
    {
        QuickJoinServer();
    }

    #endregion
}
