using System.Collections.Generic;
using ZS_Messaging;
using NUnit.Framework;
using UnityEngine;

/// <summary>Lobbies, the host room and the game session, through the server management as the host room drives it.</summary>
public class SessionTests
{
    ZS_ServerManagment server;

    [SetUp]
    public void SetUp()
    {
        TestGame.Boot(2);
    }

    [TearDown]
    public void TearDown()
    {
        if (server != null) server.ClientDisconnect();
        server = null;
    }

    ZS_ServerManagment Host(EServerPermission permission, string name = "Test server", string password = "")
    {
        // As the host room makes it: a fresh ServerManager object for each server.
        server = new GameObject("ServerManager").AddComponent<ZS_ServerManagment>();
        server.CreateServer(name, password, permission, 0, ZS_LevelInformation.Difficulty.Hard);
        EngineLoop.RunFrames(2);
        return server;
    }

    static PlatformIntegration_Matchmaking.ServerEntry[] List(params PlatformIntegration_Matchmaking.MatchmakingFilter[] filters)
    {
        PlatformIntegration_Matchmaking.ServerEntry[] listed = null;
        PlatformIntegrationBase.Matchmaking.RequestServerList(entries => listed = entries, filters);
        EngineLoop.RunFrames(1);
        return listed;
    }

    static PlatformIntegration_Matchmaking.MatchmakingFilter Filter(string key, string value)
    {
        return new PlatformIntegration_Matchmaking.MatchmakingFilter(key, value, true);
    }

    [Test]
    public void HostedPublicGameIsListedWithItsSettingsUnderTheServerListFilters()
    {
        Host(EServerPermission.Public, "Listed server");

        // The filters of the server list: same version, same special events.
        var listed = List(Filter(ZS_ServerManagment.kServerInfo_Version, Application.version),
            Filter(ZS_ServerManagment.kServerInfo_Special, DynamicContentSpecialEvents.SpecialEventMask.ToString()));

        Assert.That(listed, Has.Length.EqualTo(1));
        Assert.That(listed[0].serverName, Is.EqualTo("Listed server"));
        Assert.That(listed[0].GetData(ZS_ServerManagment.kServerInfo_Map), Is.EqualTo("Level"));
        Assert.That(listed[0].GetData(ZS_ServerManagment.kServerInfo_Difficulty), Is.EqualTo("Hard"));
        Assert.That(listed[0].GetData(ZS_ServerManagment.kServerInfo_Wave), Is.EqualTo("-1"));
        Assert.That(listed[0].activePlayers, Is.EqualTo(1));
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ServerListLeavesOutOtherVersionsAndGamesNotPublic()
    {
        Host(EServerPermission.Public);
        Assert.That(List(Filter(ZS_ServerManagment.kServerInfo_Version, "other version")), Is.Empty);
        Assert.That(List(new PlatformIntegration_Matchmaking.MatchmakingFilter(ZS_ServerManagment.kServerInfo_Version, "other version", false)), Has.Length.EqualTo(1));

        server.AdminChangePermissions(EServerPermission.FriendsOnly);
        Assert.That(List(), Is.Empty);
        Assert.That(server.ServerPermission, Is.EqualTo(EServerPermission.FriendsOnly));
    }

    [Test]
    public void OfflineGameIsNeverListedAndSendsNoLobbyData()
    {
        Host(EServerPermission.Offline);
        Assert.That(List(), Is.Empty);
        Assert.That(PlatformIntegrationBase.Matchmaking.IsOnline, Is.False);
        Assert.That(PlatformIntegrationBase.Matchmaking.GetServerInfo(ZS_ServerManagment.kServerInfo_Version), Is.Empty);
        Assert.That(server.GetCurrentConnectedPlayer().host, Is.True);
    }

    [Test]
    public void HostingRecordsTheLastPlayedModeOfflineAsSoloAndOnlineAsMultiplayer()
    {
        Host(EServerPermission.Offline);
        Assert.That(UserDataManager.Instance.LastPlayed.playMode, Is.EqualTo(LeaderboardManager.EGamePlayMode.Single));
        server.ClientDisconnect();
        Host(EServerPermission.Public);
        Assert.That(UserDataManager.Instance.LastPlayed.playMode, Is.EqualTo(LeaderboardManager.EGamePlayMode.Multi));
    }

    [Test]
    public void JoiningWithAWrongPasswordIsRefusedBeforeJoining()
    {
        Host(EServerPermission.Public, "Locked", "secret");
        ulong lobby = List()[0].serverId;
        Assert.That(List()[0].password, Is.EqualTo("secret"));

        Assert.That(PlatformIntegrationBase.Matchmaking.IsPasswordFine(lobby, "wrong"), Is.False);
        Assert.That(PlatformIntegrationBase.Matchmaking.IsPasswordFine(lobby, "secret"), Is.True);
        Assert.That(server.JoinServer(lobby, "wrong"), Is.False);
        Assert.That(PlatformIntegrationBase.Matchmaking.IsConnected, Is.True, "a refused join leaves the lobby we are in");
    }

    [Test]
    public void HostRoomChoicesReachTheLobbyAndTheRoomsEvents()
    {
        Host(EServerPermission.Public);
        var difficulties = new List<ZS_LevelInformation.Difficulty>();
        var characters = new List<int>();
        server.event_OnDifficultyChanged.AddListener(difficulties.Add);
        server.event_OnCharacterChanged.AddListener((player, body) => characters.Add(body));

        server.AdminChangeDifficulty(ZS_LevelInformation.Difficulty.Expert);
        server.ClientChangeCharacter(0);
        server.AdminChangeLevel("Level");

        var matchmaking = PlatformIntegrationBase.Matchmaking;
        Assert.That(difficulties, Is.EqualTo(new[] { ZS_LevelInformation.Difficulty.Expert }));
        Assert.That(server.Difficulty, Is.EqualTo(ZS_LevelInformation.Difficulty.Expert));
        Assert.That(matchmaking.GetServerInfo(ZS_ServerManagment.kServerInfo_Difficulty), Is.EqualTo("Expert"));
        Assert.That(characters, Is.EqualTo(new[] { 0 }));
        Assert.That(matchmaking.GetPlayersInfo(matchmaking.CurrentPlayerIdentity, ZS_ServerManagment.kPlayerInfo_Body), Is.EqualTo("0"));
        Assert.That(server.CurrentLevel.level, Is.EqualTo("Level"));
    }

    [Test]
    public void ChatAndReadinessGoThroughTheHostsOwnMessagesAndChangingTheLevelUnreadiesEveryone()
    {
        Host(EServerPermission.Public);
        var chat = new List<string>();
        server.event_OnMessageReceived.AddListener((owner, message, colour) => chat.Add(owner + ": " + message));

        server.ClientSendMessage("hello");
        server.ClientReadyPlayer(ZS_ServerManagment.CurrentPlayerStatus.Ready);
        Assert.That(chat, Is.Empty, "messages arrive in the next frame");
        EngineLoop.RunFrames(1);

        Assert.That(chat, Is.EqualTo(new[] { PlatformIntegration.Instance.GetPlayerName() + ": hello" }));
        Assert.That(server.GetCurrentConnectedPlayer().playerStatus, Is.EqualTo(ZS_ServerManagment.CurrentPlayerStatus.Ready));
        Assert.That(server.AllPlayersReady(), Is.True);

        server.AdminChangeLevel("Level");
        EngineLoop.RunFrames(1);
        Assert.That(server.AllPlayersReady(), Is.False);
    }

    [Test]
    public void StartingTheGameLoadsNothingUntilTheStartMessageComesBackThenStartsOnce()
    {
        Host(EServerPermission.Public);
        int starts = 0;
        server.event_GonnaStartGame.AddListener((level, difficulty, fromStart) =>
        {
            starts++;
            Assert.That(level.level, Is.EqualTo("Level"));
            Assert.That(difficulty, Is.EqualTo(ZS_LevelInformation.Difficulty.Hard));
            Assert.That(fromStart, Is.True);
        });

        server.AdminStartGame();
        Assert.That(server.HasServerStarted, Is.False);
        EngineLoop.RunFrames(1);
        Assert.That(server.HasServerStarted, Is.True);
        server.AdminStartGame();
        EngineLoop.RunFrames(1);
        Assert.That(starts, Is.EqualTo(1));
    }

    [Test]
    public void LevelSceneLoadsWithItsGameControllers()
    {
        Host(EServerPermission.Public);
        // As the host room's background level load does.
        ZS_SceneManager.Instance.StartCoroutine(ZS_SceneManager.LoadGameSceneCoroutine(server.CurrentLevel.level));
        EngineLoop.RunFrames(4);

        Assert.That(server.CurrentLevel.IsLoaded(), Is.True);
        Assert.That(ZS_SceneManager.ActiveGameScene().name, Is.EqualTo("Level"));
        Assert.That(ZS_GameManagerClient.Instance, Is.InstanceOf<ZS_GameManagerServer>());
        Assert.That(ZS_GameManagerClient.Instance.gameObject.scene.name, Is.EqualTo("Level"));
        Assert.That(ZS_PlayerManagerClient.Instance, Is.InstanceOf<ZS_PlayerManagerServer>());
        Assert.That(ZS_PlayerSpawn.sSpawns[0], Is.Not.Empty);
    }

    [Test]
    public void QuickJoinWithNoGameListedClosesTheRoomWithAnError()
    {
        server = new GameObject("ServerManager").AddComponent<ZS_ServerManagment>();
        int forcedCloses = 0;
        server.event_OnServerForceClose.AddListener(() => forcedCloses++);

        server.QuickJoin();

        Assert.That(forcedCloses, Is.EqualTo(1));
        Assert.That(PlatformIntegrationBase.Matchmaking.IsConnected, Is.False);
        Assert.That(SingletonBase<AlertManager>.Instance.CurrentlyShown, Is.True, "the player is told why");
    }

    [Test]
    public void LobbyMessagesComeBackIntactThroughSerialisation()
    {
        var writer = new MessageInterfaceWriter();
        var sent = new ZS_ServerManagment.Data_message();
        sent.Set("Owner", "Some text", new Color(1f, 0f, 0.5f, 1f));
        sent.Parse(writer);
        var chat = NetworkMessage.GetMessage<ZS_ServerManagment.Data_message>(writer.Buffer);
        Assert.That(writer.Buffer.ExternalType, Is.EqualTo(EExternalMessages.ServerMessage));
        Assert.That(chat.owner, Is.EqualTo("Owner"));
        Assert.That(chat.message, Is.EqualTo("Some text"));
        Assert.That(chat.color.b, Is.EqualTo(0.5f).Within(0.01f));

        writer.Clear();
        var ready = new ZS_ServerManagment.Data_ReadyStatus();
        ready.Set(new PlayerIdentity(1234567890123UL), ZS_ServerManagment.CurrentPlayerStatus.Invalid);
        ready.Parse(writer);
        var readBack = NetworkMessage.GetMessage<ZS_ServerManagment.Data_ReadyStatus>(writer.Buffer);
        Assert.That(readBack.player, Is.EqualTo(new PlayerIdentity(1234567890123UL)));
        Assert.That(readBack.ReadyStatus, Is.EqualTo(ZS_ServerManagment.CurrentPlayerStatus.Invalid));
    }
}
