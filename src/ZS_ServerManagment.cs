/*
 * Runs the lobby side of a multiplayer session. It creates or joins a server through
 * PlatformIntegrationBase.Matchmaking, keeps a ConnectedPlayerInformation entry for everyone in
 * the lobby, and mirrors level, difficulty and permission between the host's lobby data and each
 * client's local serverInfo. Matchmaking callbacks drive most state changes: server created or
 * joined, player connected, disconnected or changed, lobby data changed, and host assigned.
 * PlatformIntegration_OnMessage sends incoming chat, ready-status, start-game and skill-tree
 * messages to the matching handler. The Admin methods write lobby data and then apply each change
 * locally through the same On* handlers that joiners run when that data arrives, and every pooled
 * message is taken from ObjectPoolingSystem, set, sent or handled, then released.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Everything related to creating and joining servers
/// </summary>
public class ZS_ServerManagment : PersistentSingleton<ZS_ServerManagment>
{
    /// <summary>
    /// Chat line carrying the owner's name, the text and a colour. The colour is split into four
    /// compressed channels for the wire and rebuilt by the color property.
    /// </summary>
    public class Data_message : NetworkMessage
    {
        public Data_message() : base(EExternalMessages.ServerMessage) { }

        public string   owner;
        public string   message;

        /// <summary>
        /// Reads build a new Color from the four channel values. Writes store each component in its
        /// own channel, so a read after a write returns whatever each channel holds.
        /// </summary>
        public Color    color
        {
            get { return new Color( colorR.Value, colorG.Value, colorB.Value, colorA.Value ); }
            set
            {
                colorR.Value = value.r;
                colorG.Value = value.g;
                colorB.Value = value.b;
                colorA.Value = value.a;
            }
        }

        /// <summary>
        /// One compressed float per colour channel, all built with the same arguments. They hold
        /// the colour between Set and OnParse.
        /// </summary>
        private CompressedFloatRanged   colorR = new CompressedFloatRanged( 1, 0, 1 );
        private CompressedFloatRanged   colorG = new CompressedFloatRanged( 1, 0, 1 );
        private CompressedFloatRanged   colorB = new CompressedFloatRanged( 1, 0, 1 );
        private CompressedFloatRanged   colorA = new CompressedFloatRanged( 1, 0, 1 );

        public void                     Set( string owner, string message, Color color )
        {
            this.owner      = owner;
            this.message    = message;
            this.color      = color;
        }

        /// <summary>
        /// Field order here is the wire format. Reading and writing run the same sequence, so
        /// owner, message and the R, G, B, A channels must stay in this order on both ends.
        /// </summary>
        protected override void         OnParse( IMessageInterface parser )
        {
            base.OnParse( parser );

            parser.Serialize( ref owner, "Owner" );
            parser.Serialize( ref message, "Message" );
            colorR.Parse( parser, "ColourR" );
            colorG.Parse( parser, "ColourG" );
            colorB.Parse( parser, "ColourB" );
            colorA.Parse( parser, "ColourA" );
        }
    }

    /// <summary>
    /// Carries no payload. Receiving this message type is itself the signal handled by the
    /// StartGame case in PlatformIntegration_OnMessage.
    /// </summary>
    public class Data_startGame : NetworkMessage
    {
        public Data_startGame() : base( EExternalMessages.StartGame ) { }

        public void Set()
        {
        }
    }

    /// <summary>
    /// Sent by SyncPlayer to a player only when the game manager reports the game already started.
    /// The receiver goes straight to GameGoingToStart with fromStart false.
    /// </summary>
    public class GameAlreadyStartedMessage : NetworkMessage
    {
        public GameAlreadyStartedMessage() : base( EExternalMessages.GameAlreadyStarted ) { }
        public void Set()
        {
        }
    }

    /// <summary>
    /// Tells receivers which CurrentPlayerStatus a given player has. The status travels as a byte,
    /// and the identity is parsed ahead of it.
    /// </summary>
    public class Data_ReadyStatus : NetworkMessage
    {
        public Data_ReadyStatus() : base( EExternalMessages.ReadyStatus ) { }

        public PlayerIdentity player;

        /// <summary>
        /// Backing byte for the status. The ReadyStatus property casts to and from
        /// CurrentPlayerStatus, so only enum values that fit in a byte survive.
        /// </summary>
        private byte readyStatus;
        public CurrentPlayerStatus ReadyStatus
        {
            get { return (CurrentPlayerStatus)readyStatus; }
            set { readyStatus = (byte)value; }
        }

        public void Set( PlayerIdentity player, CurrentPlayerStatus readyStatus )
        {
            this.player = player;
            ReadyStatus = readyStatus;
        }

        /// <summary>
        /// Identity first, then status, in the same order when reading and writing.
        /// </summary>
        protected override void OnParse( IMessageInterface parser )
        {
            base.OnParse( parser );

            player.Parse( parser );
            parser.Serialize( ref readyStatus, (byte)2, "ReadyStatus" );
        }
    }

    /// <summary>
    /// Carries one player's class ID and full skill container. The host sends one per existing
    /// player to a newcomer, and clients send their own to the host or to the other players.
    /// </summary>
    public class UpdateSkillTreeMessage : NetworkMessage
    {
        public const EExternalMessages  kInstanceType = EExternalMessages.UpdateSkillTree;
        public UpdateSkillTreeMessage() : base( kInstanceType ) { }

        public int                      ClassID;

        public PlayerIdentity           Player;
        public ZS_SkillContainer        SkillContainer;

        public void Set( int classID, PlayerIdentity player, ZS_SkillContainer skillContainer )
        {
            ClassID = classID;
            Player = player;
            SkillContainer = skillContainer;
        }

        protected override void OnParse( IMessageInterface parser )
        {
            base.OnParse( parser );

            parser.Serialize( ref ClassID, 4, "ClassID" );
            Player.Parse( parser );

            // A reader builds a fresh container here because OnMessage hands the parsed one to
            // skillContainerInterfaces and nulls this field before the pooled message is released.
            // Without this step, a reused message would try to parse into null.
            if( parser.IsReading == true )
            {
                SkillContainer = new ZS_SkillContainer();
            }

            SkillContainer.Parse( parser );
        }
    }

    /// <summary>
    /// Container representing the current player status
    /// </summary>
    public enum CurrentPlayerStatus
    {
        NotReady = 0,                                                   //Player is in the lobby but doesn't want to play
        Ready,
        Invalid,                                                        //This player was just created, hasn't clicked either button yet
    }

    /// <summary>
    /// Represents a player with their current state
    /// </summary>
    [System.Serializable]
    public class ConnectedPlayerInformation
    {
        /// <summary>
        /// Scene object for this player. It is created in PlatformIntegration_OnPlayerConnected or
        /// PlatformIntegration_OnAssignCurrentHost and destroyed on disconnect, on a new
        /// CreateServer, or in ClientDisconnect.
        /// </summary>
        public ZS_ConnectedPlayerObject player;
        public PlayerIdentity identity;
        public CurrentPlayerStatus playerStatus;

        /// <summary>
        /// Marks a player with no slot yet. On the host, PlatformIntegration_OnPlayerConnected
        /// replaces it with the lowest free index.
        /// </summary>
        public const int kInvalidIndex = -1;
        public int index = kInvalidIndex;

        /// <summary>
        /// Set by PlayerLoaded once the player reports the active game scene, and cleared for
        /// everyone by AdminChangeLevel. The host forwards instance messages only to players with
        /// this flag set.
        /// </summary>
        public bool isLoaded = false;
        /// <summary>
        /// Fixed palette read by PlayerColour. Slot 0 is the local player's colour and slot 4 the
        /// index-0 and fallback colour.
        /// </summary>
        private static readonly StackArray_5< Color > kColours
            = new StackArray_5<Color>(
                Color.white,
                Color.yellow,
                new Color32( 24, 123, 205, 255 ),
                Color.green,
                new Color32( 125, 0, 255, 255 )
        );
        /// <summary>
        /// The local player always gets kColours[0]. Otherwise index 0 gets kColours[4], and
        /// indices 1 to 3 use their own slot, e.g. index 2 gives Color32(24, 123, 205, 255). Any
        /// other index, including kInvalidIndex, logs a crash-severity exception and falls back to
        /// kColours[4].
        /// </summary>
        public Color PlayerColour
        {
            get
            {
                if( current == true )
                {
                    return kColours[ 0 ];
                }

                if( index == 0 )
                {
                    return kColours[ 4 ];
                }

                if( index > 3 || index < 0 )
                {
                    DebugWrapper.LogException( string.Format( "The index is higher than expected '{0}'", index ), DebugWrapper.ErrorSeverity.Crash );
                    return kColours[ 4 ];
                }

                return kColours[ index ];
            }
        }

        /// <summary>
        /// Read straight from identity each time, so host and current change whenever
        /// PlayerIdentity reports differently.
        /// </summary>
        public bool                                     host { get { return identity.IsHost; } }

        public bool                                     current { get { return identity.IsCurrent; } }

        /// <summary>
        /// Per-level ownership cache, filled by PlatformIntegration_OnPlayerDataChanged and
        /// PlatformIntegration_OnAssignCurrentHost. New player data is compared against it to
        /// decide whether to raise event_OnPlayerOwnershipChanges.
        /// </summary>
        public Dictionary< ZS_LevelInformation, bool >  isMapOwned = new Dictionary<ZS_LevelInformation, bool>();

        public override string                          ToString()
        {
            string s = "";
            s += "player:" + ( player == null ? "NULL" : player.GetFullName() );
            s += ", ";
            s += "host:" + host;
            s += ", ";
            s += "current:" + current;
            s += ", ";
            s += "playerStatus:" + playerStatus;
            return "{ " + s + " }";
        }

        /// <summary>
        /// A null level, or a level not yet in the cache, counts as not owned.
        /// </summary>
        public bool                                     IsMapOwned( ZS_LevelInformation level )
        {
            bool result;
            if( level != null && isMapOwned.TryGetValue( level, out result ) )
            {
                return result;
            }

            return false;
        }
    }

    /// <summary>
    /// Data represeting the current server
    /// </summary>
    [System.Serializable]
    struct ServerInfo
    {
        public string                           name;                   //Name of the server
        public EServerPermission                permission;             //Is in quick play option, or is in private lobby
        public ServerState                      state;                  //The current network state
        public ZS_LevelInformation              currentLevel;           //Currently to be played on
        public ConnectedPlayerInformation       current;                //All information about the current player
        /// <summary>
        /// Set to Unkown when joining until lobby data supplies the host's value.
        /// </summary>
        public ZS_LevelInformation.Difficulty   difficulty;
        public bool                             started;                //We have told people to start the game, but did not receive the actual message yet

        /// <summary>
        /// Leaves out current, difficulty and started. Its only use is in verbose log lines.
        /// </summary>
        public override string                  ToString()
        {
            string s = "";
            s += "name:" + name;
            s += ", ";
            s += "permission:" + permission;
            s += ", ";
            s += "state:" + state;
            s += ", ";
            s += "currentLevel:" + currentLevel;
            return "{ " + s + " }";
        }
    }

    /// <summary>
    /// Represents the current network state
    /// </summary>
    public enum ServerState
    {
        Empty = 0,
        Creating,                                                           //We are currently making the game
        Hosted,                                                             //We are the host
        Joined,                                                             //We are joined to a server
    }

    /// <summary>
    /// Together with the profiler check in VerboseOutput, this gates every "SERVER OUTPUT" log.
    /// </summary>
    [TooltipAttribute( "Determines if the server outputs lot of stuff" )]
    public bool                                                         verbose = true;

    /// <summary>
    /// Lobby data keys written by the host and read by joiners. Map, Difficulty and Permission are
    /// re-read on every lobby data change, while Version and Special are checked once, when the
    /// join succeeds.
    /// </summary>
    public const string                                                 kServerInfo_Map         = "server_map";
    public const string                                                 kServerInfo_Difficulty  = "server_difficulty";
    public const string                                                 kServerInfo_Region      = "server_region";
    public const string                                                 kServerInfo_Special     = "server_special";
    public const string                                                 kServerInfo_Permission  = "server_permission";//lower case for Steam
    public const string                                                 kServerInfo_Version     = "server_version";
    public const string                                                 kServerInfo_Wave        = "server_wave";

    /// <summary>
    /// Per-player data keys. GetMapOwnershipString combines map_owned with each DLC level's name.
    /// </summary>
    public const string                                                 kPlayerInfo_Body        = "player_body";
    public const string                                                 kPlayerInfo_MapOwned    = "map_owned";

    /// <summary>
    /// Held by value as a struct, so its fields are assigned through serverInfo directly. The
    /// current entry is the same object stored in connectedPlayers, so changes to it show in both.
    /// </summary>
    private ServerInfo                                                   serverInfo;

    /// <summary>
    /// Listeners for lobby changes. The On* handlers assign serverInfo before invoking, while
    /// event_OnPlayerDisconnected fires before the player's object is destroyed and removed.
    /// </summary>
    public UnityEventGCLess                                                                             event_OnServerCreated;
    public UnityEventGCLess                                                                             event_OnServerClose;
    public UnityEventGCLess                                                                             event_OnServerForceClose;
    public UnityEventGCLess< ZS_LevelInformation.Difficulty >                                           event_OnDifficultyChanged;
    public UnityEventGCLess< EServerPermission >                                                        event_OnPermissionChanged;
    public UnityEventGCLess< ZS_LevelInformation >                                                      event_OnLevelChanged;
    public UnityEventGCLess< ConnectedPlayerInformation >                                               event_OnPlayerConnected;
    public UnityEventGCLess< ConnectedPlayerInformation >                                               event_OnPlayerDisconnected;
    public UnityEventGCLess< ConnectedPlayerInformation >                                               event_OnPlayerReadinessChanged;
    public UnityEventGCLess< PlayerIdentity >                                                           event_OnSkillTreeReceived;
    public UnityEventGCLess< PlayerIdentity >                                                           event_OnPlayerOwnershipChanges;
    public UnityEventGCLess< ZS_LevelInformation, ZS_LevelInformation.Difficulty, bool >               event_GonnaStartGame;
    public UnityEventGCLess< ConnectedPlayerInformation, int >                                          event_OnCharacterChanged;
    public UnityEventGCLess< string, string, Color >                                                    event_OnMessageReceived;

    /// <summary>
    /// Every player in the lobby, the local one included, in the order they were added. It is
    /// emptied by CreateServer, JoinServer and ClientDisconnect.
    /// </summary>
    private List< ConnectedPlayerInformation >                          connectedPlayers
                                                                        = new List<ConnectedPlayerInformation>();

    /// <summary>
    /// Skill data per player, filled lazily by GetSkillContainer or from incoming
    /// UpdateSkillTreeMessage. An entry is removed when its player disconnects.
    /// </summary>
    private Dictionary< PlayerIdentity, ZS_SkillContainerInterface >    skillContainerInterfaces 
                                                                        = new Dictionary<PlayerIdentity, ZS_SkillContainerInterface>( kComparison );

    /// <summary>
    /// Localised templates passed to string.Format with the player's name to build the join and
    /// leave chat lines.
    /// </summary>
    private static readonly LocalisedString                              messageOnPlayerConnected = "UI.SERVER.PLAYER_CONNECTED";
    private static readonly LocalisedString                              messageOnPlayerDisconnected = "UI.SERVER.PLAYER_DISCONNECTED";
    /// <summary>
    /// Owner name shown on system chat lines raised by this manager.
    /// </summary>
    private static readonly LocalisedString                              serverOwnerName = "UI.SERVER.NAME";
    private static readonly Comparison                                  kComparison = new Comparison();
    /// <summary>
    /// Matches identities with PlayerIdentity's == operator and its GetHashCode. Dictionary lookups
    /// therefore follow the same equality as the list searches in GetConnectedPlayer.
    /// </summary>
    private class Comparison                                            : IEqualityComparer<PlayerIdentity>
    {
        public bool Equals(PlayerIdentity x, PlayerIdentity y)
        {
            return x == y;
        }

        public int GetHashCode( PlayerIdentity obj )
        {
            return obj.GetHashCode();
        }
    }

    /// <summary>
    /// Shared fallback that GetSkillContainer returns for invalid or unknown players. It has no
    /// container and class ID 0.
    /// </summary>
    private static readonly ZS_SkillContainerInterface                  kInvalidSkillContainerInterface = new ZS_SkillContainerInterface( null, 0 );

    /// <summary>
    /// System lines raised here use red, and chat typed by players uses white.
    /// </summary>
    public static Color                                                 kServerMessageColour { get { return Color.red; } }  
    public static Color                                                 kPlayerMessageColour { get { return Color.white; } }

    #region Unity_Stuff
    /// <summary>
    /// Tags crash reports with whether this manager is enabled, and OnDisable resets the tag.
    /// </summary>
    protected void OnEnable()
    {
        CrashManager.SetMetaData( "ServerManagmentActive", "true" );
    }

    protected void OnDisable()
    {
        CrashManager.SetMetaData( "ServerManagmentActive", "" );
    }

    #endregion

    #region SimpleAccess

    /// <summary>
    /// Set by OnStartGame and reset by CreateServer and JoinServer. AdminStartGame will not send
    /// again while it is true.
    /// </summary>
    public bool                                     HasServerStarted { get { return serverInfo.started; } }

    public string                                   ServerName { get { return serverInfo.name; } }

    public EServerPermission                        ServerPermission { get { return serverInfo.permission; } }

    public ServerState                              CurrentServerState { get { return serverInfo.state; } }
    #endregion

    public ZS_LevelInformation                      CurrentLevel
    {
        get { return serverInfo.currentLevel; }
    }

    public ZS_LevelInformation.Difficulty           Difficulty { get { return serverInfo.difficulty; } }

    /// <summary>
    /// Marks a player as loaded once it reports the scene named levelName. It returns false,
    /// changing nothing, if the player is unknown, already loaded, or the active game scene has a
    /// different name. When the reporting player is the host, SyncPlayer then runs for every other
    /// loaded non-local player, so a client that loaded first is synced only once the host
    /// finishes.
    /// </summary>
    public bool                                     PlayerLoaded( PlayerIdentity player, string levelName )
    {
        ConnectedPlayerInformation containerStatus = GetConnectedPlayer( player );
        if( containerStatus == null )
        {
            Debug.LogWarning( "Failed to find a player" );
            return false;
        }

        if( containerStatus.isLoaded == true )
        {
            Debug.LogWarning( "Player already loaded fine" );
            return false;
        }

        UnityEngine.SceneManagement.Scene activeScene = ZS_SceneManager.ActiveGameScene();
        if( activeScene.name != levelName )
        {
            Debug.LogWarning( "The current active game scene is not the same " + activeScene.name + " != " + levelName );
            return false;
        }

        containerStatus.isLoaded = true;
        if( (player.IsHost == true ) )
        {
            foreach( ConnectedPlayerInformation playerInformation in connectedPlayers )
            {
                if( playerInformation.isLoaded == true && playerInformation.identity.IsCurrent == false )
                {
                    SyncPlayer( playerInformation.identity );
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Syncs a given player
    /// </summary>
    /// <param name="player"></param>
    public static void                              SyncPlayer( PlayerIdentity player )
    {
        // Pushes the full game state to one player. If the game is already running,
        // GameAlreadyStartedMessage goes out first. Then the game, wave, building, zombie, player
        // and upgrade managers each sync that player in turn, and finally any IOnRequestSync
        // implementers are called.
        ZS_GameManagerClient gameManager = SingletonBase< ZS_GameManagerClient >.Instance;
        if( gameManager != null )
        {
            if( gameManager.IsGameStarted == true )
            {
                GameAlreadyStartedMessage alreadyStartedMessage = ObjectPoolingSystem.GetInstance< GameAlreadyStartedMessage >();
                alreadyStartedMessage.Set();
                PlatformIntegrationBase.Networking.SendMessage( player, alreadyStartedMessage );
                alreadyStartedMessage.Release();
            }
        }

        ( SingletonBase< ZS_GameManagerClient >.Instance as ZS_GameManagerServer ).SyncGivenPlayer( player );
        ZS_WaveSystemServer.Instance.SyncGivenPlayer( player );
        ( ZS_BuildingManager.Instance as ZS_BuildingManagerNetworked ).SyncGivenPlayer( player );
        ZS_ZombieManagerServer.Instance.SyncGivenPlayer( player );
        ( ZS_PlayerManagerClient.Instance as ZS_PlayerManagerServer ).SyncGivenPlayer( player );
        ZS_UpgradeManager.Instance.SyncGivenPlayer( player );

        if( ZS_IOnRequestSyncHelper.           ShouldCall() == true )
        {
            ZS_IOnRequestSyncHelper.           Call( player );
        }

    }

    /// <summary>
    /// Retriever for the current player (Can be null if one isn't present, game is just starting)
    /// </summary>
    /// <returns></returns>
    public ZS_ConnectedPlayerObject                 GetCurrentPlayer( bool canFail = false )
    {
        // canFail is passed through, so a missing local player is logged only when canFail is
        // false.
        ZS_ServerManagment.ConnectedPlayerInformation info = GetCurrentConnectedPlayer( canFail );
        if( info == null )
        {
            return null;
        }

        return info.player;
    }

    /// <summary>
    /// Linear search for the entry whose identity reports IsCurrent. With canFail false, a miss is
    /// logged at crash severity before returning null.
    /// </summary>
    public ConnectedPlayerInformation              GetCurrentConnectedPlayer( bool canFail = false )
    {
        foreach( ConnectedPlayerInformation connectedPlayer in connectedPlayers )
        {
            if( connectedPlayer.current == true )
            {
                return connectedPlayer;
            }
        }

        //didn't return at all
        if( canFail == false )
        {
            DebugWrapper.LogException( "Failed to find a current player, would be great to find out when does this happen", DebugWrapper.ErrorSeverity.Crash );
        }

        return null;
    }

    /// <summary>
    /// Compares identities with ==. Returns null when the player is not in the list.
    /// </summary>
    public ConnectedPlayerInformation              GetConnectedPlayer( PlayerIdentity playerIdentity )
    {
        foreach( ConnectedPlayerInformation connectedPlayer in connectedPlayers )
        {
            if( connectedPlayer.identity == playerIdentity )
            {
                return connectedPlayer;
            }
        }

        return null;
    }

    /// <summary>
    /// Looks up whichever player matchmaking reports as host. Returns null if that player has not
    /// been added yet.
    /// </summary>
    public ConnectedPlayerInformation              GetConnectedPlayerHost()
    {
        return GetConnectedPlayer( PlatformIntegrationBase.Matchmaking.HostPlayerIdentity );
    }

    /// <summary>
    /// Returns the live list itself, so any change a caller makes affects this manager directly.
    /// </summary>
    public List< ConnectedPlayerInformation >       GetConnectedPlayers()
    {
        return connectedPlayers;
    }

    public int                                      GetConnectedPlayerCount()
    {
        return connectedPlayers.Count;
    }

    /// <summary>
    /// Logs only when verbose is on and the profiler is off.
    /// </summary>
    private void                                    VerboseOutput( string message )
    {
        if( verbose == true && ZS_Utilities.IsProfilerEnabled() == false )
        {
            Debug.Log( "SERVER OUTPUT: " + message );
        }
    }

    /// <summary>
    /// Checks if all players are ready
    /// </summary>
    /// <returns></returns>
    public bool                                     AllPlayersReady()
    {
        // Only NotReady blocks the result. Players still Invalid count as ready, and an empty list
        // returns true.
        bool result = true;
        foreach( ConnectedPlayerInformation player in connectedPlayers )
        {
            if( player.playerStatus == CurrentPlayerStatus.NotReady )
            {
                result = false;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Retriever for the player's status
    /// Useful for network communcation
    /// </summary>
    /// <param name="playerObject"></param>
    /// <returns></returns>
    public CurrentPlayerStatus                      GetPlayerReadyStatus( ZS_ConnectedPlayerObject playerObject )
    {
        // Matches by object reference, and returns Invalid when no entry holds playerObject.
        foreach( ConnectedPlayerInformation connectedPlayer in connectedPlayers )
        {
            if( connectedPlayer.player == playerObject )
            {
                return connectedPlayer.playerStatus;
            }
        }

        return CurrentPlayerStatus.Invalid;
    }

    /// <summary>
    /// Sets the server to be running
    /// </summary>
    /// <param name="name"></param>
    public void                                     CreateServer( string name, string password, EServerPermission permission, int level, ZS_LevelInformation.Difficulty difficulty )
    {
        // This overload resolves the level through GetLevel(int), which falls back to the first
        // level when the index is out of range.
        CreateServer( name, password, permission, GetLevel( level ), difficulty );
    }

    /// <summary>
    /// Sets the server to be running
    /// </summary>
    /// <param name="name"></param>
    public void                                     CreateServer( string name, string password, EServerPermission permission, string level, ZS_LevelInformation.Difficulty difficulty )
    {
        // This overload resolves the level through GetLevel(string), which throws
        // ArgumentException for an unknown name before any state is touched.
        CreateServer( name, password, permission, GetLevel( level ), difficulty );
    }



    /// <summary>
    /// Sets the server to be running
    /// </summary>
    /// <param name="name"></param>
    public void                                     CreateServer( string name, string password, EServerPermission permission, ZS_LevelInformation level, ZS_LevelInformation.Difficulty difficulty )
    {
        // A server made again on this object (the benchmark list's, over the solo room's) drops the first one's listeners and players.
        PlatformIntegrationBase.Networking.     UnegisterOnMessages( PlatformIntegration_OnMessage );
        PlatformIntegrationBase.Matchmaking.    OnAssignCurrentHost.RemoveListener( PlatformIntegration_OnAssignCurrentHost );
        foreach( ConnectedPlayerInformation info in connectedPlayers )
        {
            // Old player objects are destroyed immediately, before connectedPlayers.Clear below
            // drops the references.
            DestroyImmediate( info.player.gameObject );
        }
        PlatformIntegrationBase.Networking.     RegisterOnMessages( PlatformIntegration_OnMessage );
        PlatformIntegrationBase.Matchmaking.    OnAssignCurrentHost.AddListener( PlatformIntegration_OnAssignCurrentHost );

        serverInfo.name             = name;
        serverInfo.permission       = permission;
        serverInfo.state            = ServerState.Creating;
        serverInfo.difficulty       = difficulty;
        serverInfo.currentLevel     = level;
        // Cleared so AdminStartGame can send again in the new session.
        serverInfo.started          = false;

        connectedPlayers.Clear();

        VerboseOutput( "Creating a server: " + serverInfo.ToString() );
        // Requests a lobby with room for 4 players. The result arrives in
        // PlatformIntegration_ServerCreated.
        PlatformIntegrationBase.        Matchmaking.CreateServer( serverInfo.permission, serverInfo.name, password, 4, PlatformIntegration_ServerCreated );
    }

    /// <summary>
    /// Searcher of level information
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static ZS_LevelInformation               GetLevel( string name )
    {
        // Linear search by level name across all levels. A miss throws ArgumentException rather
        // than returning null.
        foreach( ZS_LevelInformation info in ZS_GlobalList.GetAllLevels() )
        {
            if( info.level == name )
            {
                return info;
            }
        }

        throw new ArgumentException( "No valid map with name of name " + name );
    }

    /// <summary>
    /// Searcher of level information
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static ZS_LevelInformation               GetLevel( int index )
    {
        // Lookup by array position. Out-of-range input warns and returns the first level, e.g.
        // index 7 with 5 levels gives allLevels[0].
        ZS_LevelInformation[] allLevels = ZS_GlobalList.GetAllLevels();
        if( index >= allLevels.Length || index < 0 )
        {
            Debug.LogWarning( string.Format( "The given index is out of bounds 0 < {0} < {1}", index, allLevels.Length ) );
            return allLevels[ 0 ];
        }

        return allLevels[ index ];
    }

    /// <summary>
    /// Searcher of level information
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static ZS_LevelInformation               GetLevelByIndex( int index )
    {
        // Matches each level's own index field rather than its array position. No match warns and
        // returns the first level.
        ZS_LevelInformation[] allLevels = ZS_GlobalList.GetAllLevels();
        foreach( ZS_LevelInformation info in allLevels )
        {
            if( info.index == index )
            {
                return info;
            }
        }

        Debug.LogWarning( string.Format( "The given index is out of bounds {0}", index ) );
        return allLevels[ 0 ];
    }

    /// <summary>
    /// Joins any random server
    /// </summary>
    public void                                     QuickJoin()
    {
        // Server 0 and a null password go straight to matchmaking.JoinServer, and the password
        // check is skipped.
        JoinServer( 0, null );
    }

    /// <summary>
    /// Joins a given server
    /// </summary>
    /// <param name="serverId"></param>
    public bool                                     JoinServer( ulong serverId, string password )
    {
        // A non-null password is checked first; a mismatch shows an alert and returns false
        // without touching any state. Otherwise listeners are registered, serverInfo gets
        // placeholders until lobby data arrives, and the join result comes back through
        // PlatformIntegration_ServerJoined.
        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
        if( password != null )
        {
            if( matchmaking.IsPasswordFine( serverId, password ) == false )
            {
                AlertManager.Show( 
                    LocalisationManager.GetLocalisationParsed( "UI.ERROR" ),
                    LocalisationManager.GetLocalisationParsed( "UI.ERROR.INCORRECT_PASSWORD" ),
                    AlertBase.ButtonsToShow.Ok 
                );
                return false;
            }
        }

        // The message and host-assignment listeners go on before JoinServer is called. The player
        // and lobby listeners wait until PlatformIntegration_ServerJoined reports success.
        PlatformIntegrationBase.        Networking.RegisterOnMessages( PlatformIntegration_OnMessage );
        matchmaking.                    OnAssignCurrentHost.AddListener( PlatformIntegration_OnAssignCurrentHost );

        serverInfo.name             = "UNKOWN";                                         //We will be receiving this info shortly
        serverInfo.permission       = EServerPermission.FriendsOfFriends;               //We will be receiving this info shortly
        serverInfo.state            = ServerState.Creating;
        serverInfo.difficulty       = ZS_LevelInformation.Difficulty.Unkown;            //We will be receiving this info shortly
        serverInfo.started          = false;

        // Emptied so that PlatformIntegration_OnAssignCurrentHost and
        // PlatformIntegration_OnPlayerConnected rebuild the list for this server.
        connectedPlayers.Clear();

        VerboseOutput( "Joining a server: " + serverInfo.ToString() );
        matchmaking.                    JoinServer( serverId, password, PlatformIntegration_ServerJoined, PlatformIntegration_ServerJoinedPost );

        return true;
    }

    /// <summary>
    /// Asserts no players are ready.
    /// Happens when we switch the maps
    /// </summary>
    private void                                    UnreadyAllPlayers()
    {
        // Does nothing when the list is empty or we are not the host. The host's own NotReady goes
        // out through ClientReadyPlayer. Then, only if messages should be sent, one
        // Data_ReadyStatus per remote player is broadcast so every client resets that player too.
        if( connectedPlayers.Count == 0 )
        {
            return;
        }

        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
        if( matchmaking.AreWeHost == false )
        {
            return;
        }

        //fake invoke for the host
        ClientReadyPlayer( CurrentPlayerStatus.NotReady );

        if( matchmaking.ShouldSendMessages == false )
        {
            return;
        }

        //Send this shit to everyone else
        foreach( ConnectedPlayerInformation info in connectedPlayers )
        {
            if( info.current == true )
            {
                continue;
            }

            Data_ReadyStatus message = ObjectPoolingSystem.GetInstance< Data_ReadyStatus >();
            message.Set( info.identity, CurrentPlayerStatus.NotReady );
            PlatformIntegrationBase.Networking.SendMessage( PlatformIntegration_Networking.ESendTo.Everyone, message );
            message.Release();
        }

    }

    #region PlatformIntegration_Callbacks

    /// <summary>
    /// A successful join must pass the version and special-mask checks before listeners are added
    /// and event_OnServerCreated fires. A failure force-disconnects with the failed-to-join
    /// message.
    /// </summary>
    private void                                    PlatformIntegration_ServerJoined( bool success )
    {
        if( success == true )
        {
            PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;

            //validate version
            string hostVersion  = matchmaking.GetServerInfo( kServerInfo_Version );
            string clientVersion = Application.version;
            // Any difference between the two version strings rejects the join through
            // PlatformIntegration_OnForceDisconnect, and nothing else is registered.
            if( hostVersion != clientVersion )
            {
                Debug.LogWarning( "Cant join the server, version mismatched. server = " + hostVersion + ", my = " + clientVersion, this );
                PlatformIntegration_OnForceDisconnect( "UI.SERVER_ERROR.DIFFERENT_VERSION" );
                return;
            }

            //validate candy mask
            string hostSpecial = matchmaking.GetServerInfo( kServerInfo_Special );
            // The special-event mask must also match as text. Both mismatches show the same
            // DIFFERENT_VERSION message.
            string clientSpecial = DynamicContentSpecialEvents.SpecialEventMask.ToString();
            if( hostSpecial != clientSpecial )
            {
                Debug.LogWarning( "Cant join the server, mismatched special mask. server = " + hostSpecial + ", my = " + clientSpecial, this );
                PlatformIntegration_OnForceDisconnect( "UI.SERVER_ERROR.DIFFERENT_VERSION" );
                return;
            }

            // The lobby data listener is added only on this joiner path, because joiners learn
            // level, difficulty and permission from lobby data. The host path applies these
            // through the Admin methods instead.
            matchmaking.OnPlayerConnected.AddListener( PlatformIntegration_OnPlayerConnected );
            matchmaking.OnPlayerDisconnected.AddListener( PlatformIntegration_OnPlayerDisconnected );
            matchmaking.OnPlayerDataChanged.AddListener( PlatformIntegration_OnPlayerDataChanged );
            matchmaking.OnLobbyDataChanged.AddListener( PlatformIntegration_OnLobbyDataChanged );
            matchmaking.OnForcedDisconnect.AddListener( PlatformIntegration_OnForceDisconnect );
            
            event_OnServerCreated.Invoke();
            
            // Joiners always record Multi as the last play mode.
            UserDataLast last = UserDataManager.Instance.LastPlayed;
            last.playMode = LeaderboardManager.EGamePlayMode.Multi;
            UserDataManager.Instance.UpdateLastPlayedData( last );
        }
        else
        {
            PlatformIntegration_OnForceDisconnect( "UI.SERVER_ERROR.FAILED_TO_JOIN_SERVER" );
        }
    }

    /// <summary>
    /// Passed to JoinServer as the post-join callback, and does nothing.
    /// </summary>
    private void                                    PlatformIntegration_ServerJoinedPost( bool success )
    {
    }

    /// <summary>
    /// Host-side result of CreateServer. On success it adds player listeners, raises
    /// event_OnServerCreated, publishes lobby data, and applies the stored settings. On failure it
    /// force-disconnects.
    /// </summary>
    private void                                    PlatformIntegration_ServerCreated( bool success )
    {
        if( success == true )
        {
            PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;

            matchmaking.        OnPlayerConnected.      AddListener( PlatformIntegration_OnPlayerConnected );
            matchmaking.        OnPlayerDisconnected.   AddListener( PlatformIntegration_OnPlayerDisconnected );
            matchmaking.        OnPlayerDataChanged.    AddListener( PlatformIntegration_OnPlayerDataChanged );
            matchmaking.        OnForcedDisconnect.     AddListener( PlatformIntegration_OnForceDisconnect );
            event_OnServerCreated.Invoke();

            PlatformIntegration_Matchmaking matchmakingMatchmaking = PlatformIntegrationBase.Matchmaking;
            // Lobby data is published only when online. It includes the version and special mask
            // that joiners check, the region name, and the wave key set to -1.
            if( matchmakingMatchmaking.IsOnline == true )
            {
                matchmakingMatchmaking.UpdateServerInfo( ZS_ServerManagment.kServerInfo_Version, Application.version );
                matchmakingMatchmaking.UpdateServerInfo( ZS_ServerManagment.kServerInfo_Region, EnumHelper< PlatformIntegration.ERegion >.GetName( PlatformIntegration.Instance.GetRegion() ) );
                matchmakingMatchmaking.UpdateServerInfo( ZS_ServerManagment.kServerInfo_Special, DynamicContentSpecialEvents.SpecialEventMask.ToString() );
                ZS_ServerManagment.UpdateServerWaveInfo( -1 );
            }

            // Pushes the values stored by CreateServer through the Admin methods, so lobby data,
            // local state and events all see them. AdminChangeLevel also clears loaded flags and
            // unreadies any players.
            AdminChangePermissions( serverInfo.permission );
            AdminChangeDifficulty( serverInfo.difficulty );
            AdminChangeLevel( serverInfo.currentLevel );

            UserDataLast last = UserDataManager.Instance.LastPlayed;
            // Offline permission counts as Single play, and every other permission as Multi.
            last.playMode = ( serverInfo.permission == EServerPermission.Offline ? LeaderboardManager.EGamePlayMode.Single : LeaderboardManager.EGamePlayMode.Multi );
            UserDataManager.Instance.UpdateLastPlayedData( last );
        }
        else
        {
            PlatformIntegration_OnForceDisconnect( "UI.SERVER_ERROR.FAILED_TO_CREATE_SERVER" );
        }
    }

    /// <summary>
    /// Writes the wave number as text under kServerInfo_Wave in lobby data.
    /// </summary>
    public static void                              UpdateServerWaveInfo( int wave )
    {
        PlatformIntegrationBase.Matchmaking.UpdateServerInfo( ZS_ServerManagment.kServerInfo_Wave, wave.ToString() );
    }

    /// <summary>
    /// Shows a localised error alert, with the additional text on a new line when it is given, then
    /// raises event_OnServerForceClose. No listeners are removed here.
    /// </summary>
    private void                                    PlatformIntegration_OnForceDisconnect( string reason, string additional = null )
    {
        string uiString = LocalisationManager.GetLocalisationParsed( reason );
        if( additional != null )
        {
            uiString = uiString + "\n" + additional;
        }

        AlertManager.Show( 
            LocalisationManager.GetLocalisationParsed( "UI.ERROR" ),
            uiString,
            AlertBase.ButtonsToShow.Ok 
            );

        event_OnServerForceClose.Invoke();
    }

    /// <summary>
    /// Internal messages are handed back to the networking layer. External ones are parsed from the
    /// buffer into a pooled message, handled, then released. The NetworkMessage type returns the
    /// game manager's result, or false when no game manager exists. Every other handled type
    /// returns true, and an unknown external type logs an error and still returns true.
    /// </summary>
    public bool                                     PlatformIntegration_OnMessage( PlayerIdentity player, PlatformIntegration_Networking.NetworkDataBuffer buffer )
    {
        EBaseMessages baseMessage = buffer.DataType;
        switch( baseMessage )
        {
        case EBaseMessages.Internal:
            return PlatformIntegrationBase.Networking.ProcessMessage( player, buffer.InternalType, buffer );
        case EBaseMessages.External:
            EExternalMessages externalMessage = buffer.ExternalType;
            switch( externalMessage )
            {
            case EExternalMessages.ServerMessage:
                ZS_ServerManagment.Data_message serverMessage = NetworkMessage.GetMessage< ZS_ServerManagment.Data_message >( buffer );
                OnSendMessage( serverMessage );
                serverMessage.Release();
                return true;
            case EExternalMessages.ReadyStatus: //Only sent from the host to executors, all of them shall execute this
                ZS_ServerManagment.Data_ReadyStatus readyStatus_Message = NetworkMessage.GetMessage< ZS_ServerManagment.Data_ReadyStatus >( buffer );
                OnReadyPlayer( readyStatus_Message );
                readyStatus_Message.Release();
                return true;
            case EExternalMessages.NetworkMessage:
                ZS_GameManagerClient gameManager = ZS_GameManagerClient.Instance;
                return gameManager != null ? gameManager.CallMessage( player, buffer ) : false;

            case EExternalMessages.StartGame:
                ZS_ServerManagment.Data_startGame startGame_Message = NetworkMessage.GetMessage< ZS_ServerManagment.Data_startGame >( buffer );

                // Owning the level starts the game. Otherwise a DLC level opens its store page,
                // and the player is disconnected with the DLC name appended to the error.
                if( serverInfo.currentLevel.IsOwned == true )
                {
                    OnStartGame( startGame_Message );
                }
                else
                {
                    if( serverInfo.currentLevel.IsDLC == true )
                    {
                        PlatformIntegrationBase.DLC.OpenToPackagePage( serverInfo.currentLevel.DlcInfo, true );
                    }

                    PlatformIntegration_OnForceDisconnect( "UI.SERVER_ERROR.MISSING_DLC", PlatformIntegrationBase.DLC.GetDLCName( serverInfo.currentLevel.DlcInfo ) );
                }

                startGame_Message.Release();
                return true;

            case EExternalMessages.GameAlreadyStarted:
                GameAlreadyStartedMessage alreadyStarted = NetworkMessage.GetMessage< GameAlreadyStartedMessage >( buffer );
                // Same ownership check as StartGame, but this skips OnStartGame and calls
                // GameGoingToStart with fromStart false, so started stays false.
                if( serverInfo.currentLevel.IsOwned == true )
                {
                    GameGoingToStart( serverInfo.currentLevel, serverInfo.difficulty, false );
                }
                else
                {
                    if( serverInfo.currentLevel.IsDLC == true )
                    {
                        PlatformIntegrationBase.DLC.OpenToPackagePage( serverInfo.currentLevel.DlcInfo, true );
                    }

                    PlatformIntegration_OnForceDisconnect( "UI.SERVER_ERROR.MISSING_DLC", PlatformIntegrationBase.DLC.GetDLCName( serverInfo.currentLevel.DlcInfo ) );
                }
                alreadyStarted.Release();
                return true;

            case EExternalMessages.UpdateSkillTree:
                {
                    ZS_ServerManagment.UpdateSkillTreeMessage skillTree_Message = NetworkMessage.GetMessage< ZS_ServerManagment.UpdateSkillTreeMessage >( buffer );
                    // OnMessage takes the parsed container before Release returns the message to
                    // the pool.
                    OnMessage( skillTree_Message );
                    skillTree_Message.Release();
                }
                return true;
            }

            Debug.LogError( string.Format( "Unkown message type of {0} with value of {1}", baseMessage, (int)baseMessage ) );
            break;
        }

        return true;
    }

    /// <summary>
    /// Runs for every player matchmaking reports, including the local one already added by
    /// PlatformIntegration_OnAssignCurrentHost, in which case the existing entry is reused. A new
    /// player gets a local or networked object, a NotReady status and a list entry, and both kinds
    /// then get the reported index applied.
    /// </summary>
    private void                                    PlatformIntegration_OnPlayerConnected( PlayerIdentity playerConnected, int index )
    {
        ConnectedPlayerInformation playerInformation;

        if( serverInfo.current.identity != playerConnected )
        {
            //Create the player
            playerInformation = new ConnectedPlayerInformation();
            playerInformation.identity = playerConnected;

            if( playerInformation.identity.IsCurrent == true )
            {
                playerInformation.player = ZS_LocalPlayerObject.Create( playerInformation.identity );
            }
            else
            {
                playerInformation.player = ZS_NetworkedPlayer.Create( playerInformation.identity );
            }

            playerInformation.playerStatus = CurrentPlayerStatus.NotReady;
            connectedPlayers.Add( playerInformation );
        }
        else
        {
            playerInformation = GetConnectedPlayer( playerConnected );
        }

        //so what if its us again, its easier to write it without ifs
        OnUpdateIndex( playerInformation, index );

        // When the reported player is a remote host, the local player sends its own skill tree to
        // the host only.
        if( playerConnected.IsCurrent == false )
        {
            if( playerConnected.IsHost == true )
            {
                ZS_SkillContainerInterface skillContainer = GetSkillContainer( serverInfo.current.identity );

                ZS_ServerManagment.UpdateSkillTreeMessage skillTree = ObjectPoolingSystem.GetInstance< ZS_ServerManagment.UpdateSkillTreeMessage >();
                skillTree.Set( skillContainer.ClassID, serverInfo.current.identity, skillContainer.Container );
                PlatformIntegrationBase.Networking.SendMessage( PlatformIntegration_Networking.ESendTo.HostOnly, skillTree );
                skillTree.Release();
            }
        }

        // Host only. Every entry still at kInvalidIndex takes the lowest index from 0 to 15 that
        // no other entry holds, e.g. with players at 0 and 1 a newcomer gets 2. If all 16 are
        // taken, it stays invalid. The local repeated flag is true when the index is free.
        if( PlatformIntegrationBase.Matchmaking.AreWeHost == true )
        {
            foreach( var connectedPlayer in connectedPlayers )
            {
                if( connectedPlayer.index == ZS_ServerManagment.ConnectedPlayerInformation.kInvalidIndex )
                {
                    for( int indexIter = 0; indexIter < 16; ++indexIter )
                    {
                        bool repeated = true;
                        foreach( var leIndex in connectedPlayers )
                        {
                            if( leIndex != connectedPlayer && leIndex.index == indexIter )
                            {
                                repeated = false;
                                break;
                            }
                        }

                        if( repeated == true )
                        {
                            connectedPlayer.index = indexIter;
                            break;
                        }
                    }
                }
            }
            // The newcomer then receives each other player's ready status and skill tree, sent
            // directly to that player.
            foreach( var connectedPlayer in connectedPlayers )
            {
                if( connectedPlayer.identity != playerConnected )
                {
                    //Send the remaining players to the third musketeer
                    Data_ReadyStatus message = ObjectPoolingSystem.GetInstance< Data_ReadyStatus >();
                    message.Set( connectedPlayer.identity, connectedPlayer.playerStatus );
                    PlatformIntegrationBase.Networking.SendMessage( playerConnected, message );
                    message.Release();

                    //Send the skill tree of this player
                    ZS_SkillContainerInterface skillContainer = GetSkillContainer( connectedPlayer.identity );

                    ZS_ServerManagment.UpdateSkillTreeMessage skillTree = ObjectPoolingSystem.GetInstance< ZS_ServerManagment.UpdateSkillTreeMessage >();
                    skillTree.Set( skillContainer.ClassID, connectedPlayer.identity, skillContainer.Container );
                    PlatformIntegrationBase.Networking.SendMessage( playerConnected, skillTree );
                    skillTree.Release();
                }
            }
        }

        // The local player was already announced in PlatformIntegration_OnAssignCurrentHost, so
        // this event fires only for others.
        if( serverInfo.current.identity != playerConnected )
        {
            event_OnPlayerConnected.Invoke( GetConnectedPlayer( playerConnected ) );
        }

        //Send the new player message
        string message_ = string.Format( messageOnPlayerConnected, playerInformation.player.PlayerName );
        // A red system chat line announces every connection, the local player's included.
        OnSendMessage( serverOwnerName, message_, kServerMessageColour );

        //Update the data right away
        PlatformIntegration_OnPlayerDataChanged( playerConnected );
    }

    /// <summary>
    /// Announces the departure and raises the event while the player's object still exists, then
    /// destroys it and drops the player from both the list and the skill dictionary. The break is
    /// required, because removing from connectedPlayers inside the foreach would make the next
    /// iteration throw.
    /// </summary>
    private void                                    PlatformIntegration_OnPlayerDisconnected( PlayerIdentity playerDisconnected )
    {
        foreach( ConnectedPlayerInformation info in connectedPlayers )
        {
            if( info.identity == playerDisconnected )
            {
                string message = string.Format( messageOnPlayerDisconnected, info.player.PlayerName );
                OnSendMessage( serverOwnerName, message, kServerMessageColour );

                event_OnPlayerDisconnected.Invoke( info );

                Destroy( info.player.gameObject );
                connectedPlayers.Remove( info );
                skillContainerInterfaces.Remove( info.identity );

                break;
            }
        }
    }

    /// <summary>
    /// Re-reads one player's published data. A body type that parses as an int goes to
    /// OnChangeCharacter, and each level's ownership is compared with the cache. A level missing
    /// from the cache counts as a change, so the first call for a player raises
    /// event_OnPlayerOwnershipChanges whenever any levels exist.
    /// </summary>
    private void                                    PlatformIntegration_OnPlayerDataChanged( PlayerIdentity playerIdentity )
    {
        foreach( ConnectedPlayerInformation info in connectedPlayers )
        {
            if( info.identity == playerIdentity )
            {
                int bodyType;
                if( int.TryParse( PlatformIntegrationBase.Matchmaking.GetPlayersInfo( info.identity, ZS_ServerManagment.kPlayerInfo_Body ), out bodyType ) == true )
                {
                    OnChangeCharacter( info, bodyType );
                }

                bool changedAnything = false;
                foreach( ZS_LevelInformation level in ZS_GlobalList.GetAllLevels() )
                {
                    bool hasKey = info.isMapOwned.ContainsKey( level );
                    // Non-DLC levels always come back as owned; see GetPlayerInfoMap.
                    bool ownedIt = GetPlayerInfoMap( info.identity, level );
                    if( hasKey == true )
                    {
                        bool oldOwnership = info.isMapOwned[ level ];
                        if( ownedIt != oldOwnership )
                        {
                            changedAnything = true;
                        }
                    }
                    else
                    {
                        changedAnything = true;
                    }

                    info.isMapOwned[ level ] = ownedIt;
                }

                if( changedAnything == true )
                {
                    event_OnPlayerOwnershipChanges.Invoke( info.identity );
                }

                break;
            }
        }
    }

    /// <summary>
    /// Joiner-side mirror of the host's lobby data. Difficulty, permission and map are each parsed
    /// and passed to their On* handler only when they differ from serverInfo, so unchanged values
    /// raise no events. A difficulty or permission that fails to parse is logged, and the old value
    /// is kept.
    /// </summary>
    private void                                    PlatformIntegration_OnLobbyDataChanged()
    {
        string difficulty = PlatformIntegrationBase.Matchmaking.GetServerInfo( ZS_ServerManagment.kServerInfo_Difficulty );
        ZS_LevelInformation.Difficulty targetDifficulty;
        if( EnumHelper<ZS_LevelInformation.Difficulty>.Parse( out targetDifficulty, difficulty ) == true )
        {
            if( serverInfo.difficulty != targetDifficulty )
            {
                OnChangeDifficulty( targetDifficulty );
            }
        }
        else
        {
            DebugWrapper.LogException( "The given difficulty of " + difficulty + " is not a valid difficulty enum" );
        }

        string permissionName = PlatformIntegrationBase.Matchmaking.GetServerInfo( ZS_ServerManagment.kServerInfo_Permission );
        EServerPermission targetPermission;
        if( EnumHelper< EServerPermission >.Parse( out targetPermission, permissionName ) == true )
        {
            if( serverInfo.permission != targetPermission )
            {
                OnPermissionChanged( targetPermission );
            }
        }
        else
        {
            DebugWrapper.LogException( "The given permission of " + permissionName + " is not a valid permission enum" );
        }

        string level = PlatformIntegrationBase.Matchmaking.GetServerInfo( ZS_ServerManagment.kServerInfo_Map );
        ZS_LevelInformation levelInformation = GetLevel( level );
        if( levelInformation != null )
        {
            if( serverInfo.currentLevel != levelInformation )
            {
                OnChangeLevel( levelInformation );
            }
        }
        else
        {
            DebugWrapper.LogException( "The given level of " + level + " is not a valid level name" );
        }
    }

    /// <summary>
    /// Builds the local entry in serverInfo.current once matchmaking names the current player, and
    /// adds it to connectedPlayers. The host takes index 0, and anyone else takes
    /// kRandomReserved.max until PlatformIntegration_OnPlayerConnected applies the reported index.
    /// The entry starts loaded and NotReady, and the body type and DLC ownership are then published
    /// as player data.
    /// </summary>
    private void                                    PlatformIntegration_OnAssignCurrentHost( AssignCurrentHost assignCurrentHost )
    {
        serverInfo.current                  = new ConnectedPlayerInformation();
        serverInfo.current.identity         = assignCurrentHost.current;
        if( serverInfo.current.identity.IsCurrent == true )
        {
            serverInfo.current.player       = ZS_LocalPlayerObject.Create( serverInfo.current.identity );
        }
        else
        {
            serverInfo.current.player       = ZS_NetworkedPlayer.Create( serverInfo.current.identity );
        }
        serverInfo.current.playerStatus     = CurrentPlayerStatus.NotReady;
        serverInfo.current.isLoaded         = true;
        OnUpdateIndex( serverInfo.current, serverInfo.current.identity.IsHost == true ? 0 : ZS_InstanceID.kRandomReserved.max );
        connectedPlayers.Add( serverInfo.current );

        event_OnPlayerConnected.Invoke( serverInfo.current);

        PlatformIntegrationBase.Matchmaking.UpdatePlayersInfo( ZS_ServerManagment.kPlayerInfo_Body, serverInfo.current.player.BodyType.ToString() );

        // Only DLC levels are published, because GetPlayerInfoMap treats non-DLC levels as owned
        // without a lookup.
        foreach( ZS_LevelInformation info in ZS_GlobalList.GetAllLevels() )
        {
            if( info.IsDLC == true )
            {
                UpdatePlayerInfoMap( info );
            }
        }

        // The local cache is filled directly from IsOwned for every level, instead of reading the
        // published player data back.
        foreach( ZS_LevelInformation info in ZS_GlobalList.GetAllLevels() )
        {
            serverInfo.current.isMapOwned[ info ] = info.IsOwned;
        }

        event_OnPlayerOwnershipChanges.Invoke( serverInfo.current.identity );
    }

    #endregion

    #region ServerManagment_Events
    /// <summary>
    /// Like every Admin method, this is refused only when a current player exists and is not the
    /// host. Before host assignment serverInfo.current is null, so the call goes through.
    /// </summary>
    public void                         AdminKick( PlayerIdentity player )
    {
        if( serverInfo.current != null && serverInfo.current.host == false )
        {
            DebugWrapper.LogException( "We are not the host, we can't change the level" );
            return;
        }

        PlatformIntegrationBase.Matchmaking.KickMember( player );
    }

    /// <summary>
    /// Resolves the name with GetLevel(string), which throws for unknown names, then repeats the
    /// host check in the overload below.
    /// </summary>
    public void                         AdminChangeLevel( string level )
    {
        if( serverInfo.current != null && serverInfo.current.host == false )
        {
            DebugWrapper.LogException( "We are not the host, we can't change the level" );
            return;
        }

        AdminChangeLevel( GetLevel( level ) );
    }

    /// <summary>
    /// Clears every loaded flag, since players must report the new scene through PlayerLoaded
    /// again. It then writes the map key for joiners, applies the level locally, and resets
    /// readiness.
    /// </summary>
    public void                         AdminChangeLevel( ZS_LevelInformation level )
    {
        if( serverInfo.current != null && serverInfo.current.host == false )
        {
            DebugWrapper.LogException( "We are not the host, we can't change the level" );
            return;
        }

        foreach( ConnectedPlayerInformation info in connectedPlayers )
        {
            info.isLoaded = false;
        }

        PlatformIntegrationBase.Matchmaking.UpdateServerInfo( kServerInfo_Map, level.level );
        OnChangeLevel( level );
        UnreadyAllPlayers();
    }

    /// <summary>
    /// Sends StartGame to everyone unless started is already set. The flag itself is set in
    /// OnStartGame when the message is handled.
    /// </summary>
    public void                         AdminStartGame()
    {
        if( serverInfo.current != null && serverInfo.current.host == false )
        {
            DebugWrapper.LogException( "We are not the host, we can't start the game" );
            return;
        }

        if( serverInfo.started == false )
        {
            Data_startGame message = ObjectPoolingSystem.GetInstance< Data_startGame >();
            message.Set();
            PlatformIntegrationBase.Networking.SendMessage( PlatformIntegration_Networking.ESendTo.Everyone, message );
            message.Release();
        }
        else
        {
            VerboseOutput( "Can't start the game as the game is starting" );
        }
    }


    /// <summary>
    /// Lobby data and the platform permission are updated only when online. The local value and the
    /// event change in every case.
    /// </summary>
    public void                         AdminChangePermissions( EServerPermission permission )
    {
        if( serverInfo.current != null && serverInfo.current.host == false )
        {
            DebugWrapper.LogException( "We are not the host, we can't start the game" );
            return;
        }

        if( PlatformIntegrationBase.Matchmaking.IsOnline == true )
        {
            PlatformIntegrationBase.Matchmaking.UpdateServerInfo( kServerInfo_Permission, EnumHelper< EServerPermission >.GetName( permission ) );
            PlatformIntegrationBase.Matchmaking.ChangeServerPermission( permission );
        }

        OnPermissionChanged( permission );
    }

    /// <summary>
    /// Writes the difficulty name to lobby data, applies it locally and, through UnreadyAllPlayers,
    /// resets everyone's readiness.
    /// </summary>
    public void                         AdminChangeDifficulty( ZS_LevelInformation.Difficulty difficulty )
    {
        if( serverInfo.current != null && serverInfo.current.host == false )
        {
            DebugWrapper.LogException( "We are not the host, we can't start the game" );
            return;
        }

        PlatformIntegrationBase.Matchmaking.UpdateServerInfo( kServerInfo_Difficulty, EnumHelper< ZS_LevelInformation.Difficulty >.GetName( difficulty ) );
        OnChangeDifficulty( difficulty );
        UnreadyAllPlayers();
    }

    /// <summary>
    /// Gives the player object an instance ID offset from kRandomReserved.min, e.g. index 2 yields
    /// min + 2, then stores the index. player.player must already exist.
    /// </summary>
    private void                        OnUpdateIndex( ConnectedPlayerInformation player, int index )
    {
        VerboseOutput( "Updating index: " + serverInfo.ToString() );

        player.player.Setup( NetworkedPrefabID.Invalid, new ZS_InstanceID( ZS_InstanceID.kRandomReserved.min + index ), player.identity );
        player.index = index;
    }

    /// <summary>
    /// Marks started, sends analytics, then raises the start. Analytics failures are caught and
    /// logged, so they never stop GameGoingToStart from running.
    /// </summary>
    private void                        OnStartGame( Data_startGame message )
    {
        serverInfo.started = true;

        VerboseOutput( "Starting game: " + serverInfo.ToString() );
        try
        {
            Dictionary< string, object > eventData = new Dictionary<string, object>();
            eventData.Add( "level", serverInfo.currentLevel.levelDisplayName.Key );
            eventData.Add( "difficulty", serverInfo.difficulty );
            eventData.Add( "permissions", serverInfo.permission );
            AnalyticsManager.SendEvent( "game_started", eventData );
            foreach( var p in connectedPlayers )
            {
                eventData = new Dictionary<string, object>();
                eventData.Add( "character", p.player.BodyInfo.CharacterName );
                AnalyticsManager.SendEvent( "character_selected", eventData );
            }
        }
		catch ( Exception e )
		{
            DebugWrapper.LogException( e );
        }

        GameGoingToStart( serverInfo.currentLevel, serverInfo.difficulty, true );
    }

    /// <summary>
    /// Unpacks a received chat message into the string overload below.
    /// </summary>
    private void                        OnSendMessage( Data_message message )
    {
        VerboseOutput( "Received message: " + message.message + "\n" +
                            string.Format( "Color:            {0}\n", message.color ) +
                            "Server info:      " + serverInfo.ToString() );

        OnSendMessage( message.owner, message.message, message.color );
    }

    //Semantics
    private void                        OnSendMessage( string owner, string message, Color color )
    {
        // Every chat line, including system lines raised locally, reaches listeners through the
        // event and then any IOnNetworkMessageReceived implementers.
        event_OnMessageReceived.Invoke( owner, message, color );

        if( ZS_IOnNetworkMessageReceivedHelper.ShouldCall() == true )
        {
            ZS_IOnNetworkMessageReceivedHelper.Call( owner, message, color );
        }
    }

    /// <summary>
    /// The log runs before the assignment, so it shows the previous permission.
    /// </summary>
    private void                        OnPermissionChanged( EServerPermission permission )
    {
        VerboseOutput( "Permission changed: " + serverInfo.ToString() );

        serverInfo.permission = permission;
        event_OnPermissionChanged.Invoke( permission );
    }

    private void                        OnReadyPlayer( Data_ReadyStatus message )
    {
        OnReadyPlayer( message.player, message.ReadyStatus );
    }

    /// <summary>
    /// Unknown players are ignored without a log or event.
    /// </summary>
    private void                        OnReadyPlayer( PlayerIdentity player, CurrentPlayerStatus status )
    {
        VerboseOutput( string.Format( "PlayerReadiness changed: {0}, {1}", player, status ) );

        ConnectedPlayerInformation containerStatus = GetConnectedPlayer( player );
        if( containerStatus != null )
        {
            containerStatus.playerStatus = status;
            event_OnPlayerReadinessChanged.Invoke( containerStatus );
        }
    }

    /// <summary>
    /// Also saved as the last played difficulty.
    /// </summary>
    private void                        OnChangeDifficulty( ZS_LevelInformation.Difficulty difficulty )
    {
        VerboseOutput( string.Format( "Changing difficulty: {0}", difficulty ) );

        serverInfo.difficulty = difficulty;
        event_OnDifficultyChanged.Invoke( difficulty );

        UserDataLast last = UserDataManager.Instance.LastPlayed;
        last.difficulty = difficulty;
        UserDataManager.Instance.UpdateLastPlayedData( last );
    }

    /// <summary>
    /// Sets the body, then refreshes the stored class ID from it. GetSkillContainer is called with
    /// the body-change check off, because the stored class ID is about to be overwritten.
    /// </summary>
    private void                        OnChangeCharacter( ConnectedPlayerInformation player, int bodyIndex )
    {
        VerboseOutput( string.Format( "Changing character: {0}, {1}", player, bodyIndex ) );

        player.player.BodyType = bodyIndex;

        GetSkillContainer( player.identity, false ).ClassID = player.player.ClassID();

        event_OnCharacterChanged.Invoke( player, bodyIndex );
    }

    /// <summary>
    /// Stores the level's index as the last played map.
    /// </summary>
    private void                        OnChangeLevel( ZS_LevelInformation level )
    {
        serverInfo.currentLevel = level;

        VerboseOutput( "Current level changed: " + serverInfo.ToString() );

        event_OnLevelChanged.Invoke( level );

        UserDataLast last = UserDataManager.Instance.LastPlayed;
        last.map = level.index;
        UserDataManager.Instance.UpdateLastPlayedData( last );
    }
    #endregion

    #region ClientCalls
    /// <summary>
    /// Sends the message the current player wants to display
    /// </summary>
    /// <param name="message"></param>
    public void                         ClientSendMessage( string message )
    {
        // GetCurrentPlayer has already logged at crash severity when the player is missing, before
        // this null check.
        ZS_ConnectedPlayerObject currentPlayer = GetCurrentPlayer();
        if( currentPlayer == null )
        {
            DebugWrapper.LogException( "No current player" );
            return;
        }

        Data_message msg = ObjectPoolingSystem.GetInstance< Data_message >();
        // Sent with the local name and white colour. Nothing is shown locally here; the line
        // appears only when PlatformIntegration_OnMessage handles the message.
        msg.Set( currentPlayer.PlayerName, message, kPlayerMessageColour );
        PlatformIntegrationBase.        Networking.SendMessage( PlatformIntegration_Networking.ESendTo.Everyone, msg );
        msg.Release();
    }

    /// <summary>
    /// Sets the current user status
    /// </summary>
    /// <param name="status"></param>
    public void                         ClientReadyPlayer( CurrentPlayerStatus status )
    {
        // Only broadcasts. The local playerStatus changes only when the resulting Data_ReadyStatus
        // is handled in PlatformIntegration_OnMessage.
        ConnectedPlayerInformation receiver = GetCurrentConnectedPlayer();

        Data_ReadyStatus message = ObjectPoolingSystem.GetInstance<Data_ReadyStatus>();
        message.Set( receiver.identity, status );
        PlatformIntegrationBase.Networking.SendMessage( PlatformIntegration_Networking.ESendTo.Everyone, message );
        message.Release();
    }

    /// <summary>
    /// Publishes the body as player data for others, and applies it locally right away without
    /// waiting for the data-changed callback.
    /// </summary>
    public void                         ClientChangeCharacter( int value )
    {
        ConnectedPlayerInformation receiver = GetCurrentConnectedPlayer();
        PlatformIntegrationBase.Matchmaking.UpdatePlayersInfo( ZS_ServerManagment.kPlayerInfo_Body, value.ToString() );
        OnChangeCharacter( receiver, value );
    }

    /// <summary>
    /// Raises event_OnServerClose first, while state is intact. It then removes every listener,
    /// closes the server, destroys all player objects immediately, and finally destroys this
    /// manager's own object.
    /// </summary>
    public void                         ClientDisconnect()
    {
        VerboseOutput( "Server closing" );
        event_OnServerClose.Invoke();

        //Clean our stuff up
        PlatformIntegrationBase.Matchmaking.    OnForcedDisconnect.RemoveListener( PlatformIntegration_OnForceDisconnect );
        PlatformIntegrationBase.Matchmaking.    OnAssignCurrentHost.RemoveListener( PlatformIntegration_OnAssignCurrentHost );
        PlatformIntegrationBase.Matchmaking.    OnPlayerConnected.RemoveListener( PlatformIntegration_OnPlayerConnected );
        PlatformIntegrationBase.Matchmaking.    OnPlayerDisconnected.RemoveListener( PlatformIntegration_OnPlayerDisconnected );
        PlatformIntegrationBase.Matchmaking.    OnPlayerDataChanged.RemoveListener( PlatformIntegration_OnPlayerDataChanged );
        PlatformIntegrationBase.Matchmaking.    OnLobbyDataChanged.RemoveListener( PlatformIntegration_OnLobbyDataChanged );
        PlatformIntegrationBase.Networking.     UnegisterOnMessages( PlatformIntegration_OnMessage );

        //removal might have destroyed some player's objects
        PlatformIntegrationBase.Matchmaking.CloseServer( false );
        foreach( ConnectedPlayerInformation info in connectedPlayers )
        {
            //this would look fucked if it got despawned
            DestroyImmediate( info.player.gameObject );
        }

        connectedPlayers.Clear();
        DestroyImmediate( gameObject );
    }
    #endregion

    /// <summary>
    /// Sends only when ShouldSendMessages is true. It goes through GetSkillContainer, so the local
    /// entry is created if needed.
    /// </summary>
    public void                         SendSkillTreeToEveryone()
    {
        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
        if( matchmaking.ShouldSendMessages == false )
        {
            return;
        }

        PlayerIdentity player = matchmaking.CurrentPlayerIdentity;

        ZS_SkillContainerInterface skillContainer = GetSkillContainer( player );

        ZS_ServerManagment.UpdateSkillTreeMessage skillTree = ObjectPoolingSystem.GetInstance< ZS_ServerManagment.UpdateSkillTreeMessage >();
        skillTree.Set( skillContainer.ClassID, player, skillContainer.Container );
        PlatformIntegrationBase.Networking.SendMessage( PlatformIntegration_Networking.ESendTo.OtherPlayers, skillTree );
        skillTree.Release();
    }

    /// <summary>
    /// Writes bool.ToString of the local ownership under the level's per-map key.
    /// </summary>
    private static void                 UpdatePlayerInfoMap( ZS_LevelInformation level )
    {
        PlatformIntegrationBase.Matchmaking.UpdatePlayersInfo( GetMapOwnershipString( level ), level.IsOwned.ToString() );
    }

    /// <summary>
    /// For example, a level named Farm gives "map_owned_farm".
    /// </summary>
    private static string               GetMapOwnershipString( ZS_LevelInformation level )
    {
        return ( kPlayerInfo_MapOwned + "_" + level.level ).ToLower();
    }

    /// <summary>
    /// Non-DLC levels are owned by everyone. For DLC, a missing or unparseable value counts as not
    /// owned.
    /// </summary>
    private static bool                  GetPlayerInfoMap( PlayerIdentity player, ZS_LevelInformation level )
    {
        if( level.IsDLC == false )
        {
            return true;
        }

        bool ownedIt;
        if( bool.TryParse( PlatformIntegrationBase.Matchmaking.GetPlayersInfo( player, GetMapOwnershipString( level ) ), out ownedIt ) == true )
        {
            return ownedIt;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Sends a player message
    /// Player message will be sent to the host if its us, if its somebody else and we are the host, send it to the other guy
    /// If the player isn't alive
    /// </summary>
    /// <param name="player"></param>
    /// <param name="message"></param>
    /// <param name="reliability"></param>
    public void                         SendInstanceMessage( PlayerIdentity player, NetworkMessage message, EMessageReliability reliability )
    {
        // As host, messages go only to known players marked loaded, and anyone else is silently
        // skipped. A client always sends.
        if( PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity.IsHost == true )
        {
            ConnectedPlayerInformation containerStatus = GetConnectedPlayer( player );
            if( containerStatus != null )
            {
                if( containerStatus.isLoaded == true )
                {
                    PlatformIntegrationBase.Networking.SendMessage( player, message, reliability );
                    return;
                }
            }
        }
        else
        {
            PlatformIntegrationBase.Networking.SendMessage( player, message, reliability );
        }
    }

    public void                         SendInstanceMessage(
        PlatformIntegration_Networking.ESendTo sendTo, 
        NetworkMessage message, 
        EMessageReliability reliability 
    )
    {
        // Clients pass sendTo straight through. The host expands it into per-player calls so the
        // loaded filter applies: Self and HostOnly target one player, Everyone sends to each
        // connected player and then the host, and OtherPlayers skips the current one. Any other
        // ESendTo value sends nothing.
        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;

        if( matchmaking.CurrentPlayerIdentity.IsHost == false )
        {
            PlatformIntegrationBase.Networking.SendMessage( sendTo, message, reliability );
            return;
        }

        //we are host, we want to deal with ourselves specifically
        switch( sendTo )
        {
        case PlatformIntegration_Networking.ESendTo.Self:
            {
                SendInstanceMessage( matchmaking.CurrentPlayerIdentity, message, reliability );
                break;
            }

        case PlatformIntegration_Networking.ESendTo.HostOnly:
            {
                SendInstanceMessage( matchmaking.HostPlayerIdentity, message, reliability );
                break;
            }
        case PlatformIntegration_Networking.ESendTo.Everyone:
            {
                PlayerIdentity hostPlayer = matchmaking.HostPlayerIdentity;

                if( hostPlayer.IsCurrent == true )
                {
                    foreach( PlatformIntegration_Matchmaking.ConnectedPlayerContainer connectedPlayerContainer in matchmaking.ConnectedPlayers )
                    {
                        SendInstanceMessage( connectedPlayerContainer.playerIdentity, message, reliability );
                    }

                    SendInstanceMessage( hostPlayer, message, reliability );
                }
                else
                {
                    SendInstanceMessage( hostPlayer, message, reliability );
                    return;
                }
            }
            break;
        case PlatformIntegration_Networking.ESendTo.OtherPlayers:
            {
                PlayerIdentity hostPlayer = matchmaking.HostPlayerIdentity;

                if( hostPlayer.IsCurrent == true )
                {
                    foreach( PlatformIntegration_Matchmaking.ConnectedPlayerContainer connectedPlayerContainer in matchmaking.ConnectedPlayers )
                    {
                        if( connectedPlayerContainer.IsCurrent == false )
                        {
                            SendInstanceMessage( connectedPlayerContainer.playerIdentity, message, reliability );
                        }
                    }
                }
                else
                {
                    SendInstanceMessage( hostPlayer, message, reliability );
                }
            }
            break;
        }
    }

    /// <summary>
    /// fromStart is true from OnStartGame, and false when a player joins a game that is already
    /// running.
    /// </summary>
    private void                        GameGoingToStart( ZS_LevelInformation levelInformation, ZS_LevelInformation.Difficulty difficulty, bool fromStart )
    {
        event_GonnaStartGame.Invoke( levelInformation, difficulty, fromStart );

        if( ZS_IOnGameGoingToStartHelper.ShouldCall() == true )
        {
            ZS_IOnGameGoingToStartHelper.Call();
        }
    }

    /// <summary>
    /// Replaces any stored entry for the player and takes the container from the message, nulling
    /// it so the pooled message no longer refers to it.
    /// </summary>
    protected void                      OnMessage( ZS_ServerManagment.UpdateSkillTreeMessage message )
    {
        skillContainerInterfaces[ message.Player ] = new ZS_SkillContainerInterface( message.SkillContainer, message.ClassID );
        message.SkillContainer = null;

        event_OnSkillTreeReceived.Invoke( message.Player );
    }

    /// <summary>
    /// Returns the stored skill data for a player, creating it on first use. The local player gets
    /// the skill manager's container, and a remote player gets an empty one until its
    /// UpdateSkillTreeMessage arrives. Invalid or unknown identities get the shared fallback. With
    /// performBodyChangeCheck on, a class ID that no longer matches the body is logged at crash
    /// severity and corrected.
    /// </summary>
    public ZS_SkillContainerInterface   GetSkillContainer( PlayerIdentity player, bool performBodyChangeCheck = true )
    {
        ZS_SkillContainerInterface result;
        if( player.IsInvalid == true )
        {
            DebugWrapper.LogException( "The given player identity is invalid", DebugWrapper.ErrorSeverity.Ignore );
            result = kInvalidSkillContainerInterface;
        }
        else
        {
            ConnectedPlayerInformation information = GetConnectedPlayer( player );
            if( information == null )
            {
                result = kInvalidSkillContainerInterface;
                DebugWrapper.LogException( "The given player identity has no connected object", DebugWrapper.ErrorSeverity.Ignore );
            }
            else if( skillContainerInterfaces.TryGetValue( player, out result ) == false )
            {
                if( player.IsCurrent == true )
                {
                    result = new ZS_SkillContainerInterface( ZS_SkillManager.GetPlayerSkillContainer(), information.player.ClassID() );
                    skillContainerInterfaces[ player ] = result;
                }
                else
                {
                    result = new ZS_SkillContainerInterface( new ZS_SkillContainer(), information.player.ClassID() );
                    skillContainerInterfaces[ player ] = result;
                }
            }
            else
            {
                int classID = information.player.ClassID();
                if( performBodyChangeCheck == true && result.ClassID != classID )
                {
                    DebugWrapper.LogException( "ClassID changed for this person", this, DebugWrapper.ErrorSeverity.Crash );
                    result.ClassID = classID;
                }
            }
        }

        return result;
    }
}
