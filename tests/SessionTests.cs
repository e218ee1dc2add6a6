/*
 * Drives lobbies through the main menu and checks what the platform matchmaking lists, what the
 * room records and loads, and how lobby messages serialise. SetUp boots the game and waits for the
 * menu and its background level; Host presses the menu's buttons and waits for the room's
 * connected player, keeping the room in the server field so TearDown can disconnect it. List asks
 * matchmaking for servers and reads the callback's result after one frame. Filter builds the
 * filters the server list uses, and the last test writes and reads messages without a session.
 */
using System.Collections.Generic;
using ZS_Messaging;
using NUnit.Framework;
using UnityEngine;

/// <summary>Lobbies, the host room and the game session, reached through the main menu's buttons.</summary>
public class SessionTests
{
    /// <summary>
    /// Set only by Host; TearDown disconnects the room it holds.
    /// </summary>
    ZS_ServerManagment server;

    [SetUp]
    public void SetUp()
    {
        TestGame.Boot();
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_MenuManager>() != null && ZS_GameManagerClient.Instance != null, "the main menu with its background level");
    }

    [TearDown]
    public void TearDown()
    {
        // NUnit reuses one fixture instance for all its tests, so the field is cleared to keep a
        // later test that never hosts from disconnecting a room that is already gone.
        if (server != null) server.ClientDisconnect();
        server = null;
    }

    /// <summary>Solo for an offline room, Host game with the typed name for a public one.</summary>
    ZS_ServerManagment Host(EServerPermission permission, string name = "Test server")
    {
        // Only Offline goes through the Solo button; every other permission takes the named
        // hosting path.
        if (permission == EServerPermission.Offline) TestGame.Click("MainMenuGroup/Solo");
        else HostRoomTests.HostGame(Object.FindObjectOfType<ZS_MenuManager>(), name);
        // The room counts as open once an instance exists and it has a connected player.
        TestGame.RunUntil(() => ZS_ServerManagment.Instance != null && ZS_ServerManagment.Instance.GetCurrentConnectedPlayer() != null, "the host room");
        server = ZS_ServerManagment.Instance;
        return server;
    }

    static PlatformIntegration_Matchmaking.ServerEntry[] List(params PlatformIntegration_Matchmaking.MatchmakingFilter[] filters)
    {
        // If the callback has not run within the frame that follows, the result stays null.
        PlatformIntegration_Matchmaking.ServerEntry[] listed = null;
        PlatformIntegrationBase.Matchmaking.RequestServerList(entries => listed = entries, filters);
        EngineLoop.RunFrames(1);
        return listed;
    }

    static PlatformIntegration_Matchmaking.MatchmakingFilter Filter(string key, string value)
    {
        // The third argument is always true here; the test below shows that the same key and value
        // with false no longer exclude a game.
        return new PlatformIntegration_Matchmaking.MatchmakingFilter(key, value, true);
    }

    [Test]
    public void HostedPublicGameIsListedWithItsSettingsUnderTheServerListFilters()
    {
        Host(EServerPermission.Public, "Listed server");

        // The filters of the server list: same version, same special events.
        var listed = List(Filter(ZS_ServerManagment.kServerInfo_Version, Application.version),
            Filter(ZS_ServerManagment.kServerInfo_Special, DynamicContentSpecialEvents.SpecialEventMask.ToString()));

        // Exactly one entry, the game just hosted, passes both filters.
        Assert.That(listed, Has.Length.EqualTo(1));
        Assert.That(listed[0].serverName, Is.EqualTo("Listed server"));
        Assert.That(listed[0].GetData(ZS_ServerManagment.kServerInfo_Map), Is.EqualTo("Level"));
        Assert.That(listed[0].GetData(ZS_ServerManagment.kServerInfo_Difficulty), Is.EqualTo(server.Difficulty.ToString()));
        // The wave reads -1 for a room that has just been hosted.
        Assert.That(listed[0].GetData(ZS_ServerManagment.kServerInfo_Wave), Is.EqualTo("-1"));
        // The host counts as the one active player.
        Assert.That(listed[0].activePlayers, Is.EqualTo(1));
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ServerListLeavesOutOtherVersionsAndGamesNotPublic()
    {
        Host(EServerPermission.Public);
        // With true, a version that differs from the hosted one excludes it; with false, it is
        // listed again.
        Assert.That(List(Filter(ZS_ServerManagment.kServerInfo_Version, "other version")), Is.Empty);
        Assert.That(List(new PlatformIntegration_Matchmaking.MatchmakingFilter(ZS_ServerManagment.kServerInfo_Version, "other version", false)), Has.Length.EqualTo(1));

        // Switching to friends only through the room's buttons takes the game off the list even
        // with no filters.
        TestGame.Click("HostRoomGroup/HostRoom/Menu/Buttons/Permissions");
        TestGame.Click("HostRoomGroup/HostRoom/Menu/PermissionPanel/FriendsOnly");
        Assert.That(List(), Is.Empty);
        Assert.That(server.ServerPermission, Is.EqualTo(EServerPermission.FriendsOnly));
    }

    [Test]
    public void OfflineGameIsNeverListedAndSendsNoLobbyData()
    {
        Host(EServerPermission.Offline);
        // An offline room is neither listed nor online, and it publishes no version entry.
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
        // Back leaves the room, and 60 frames pass before the next room is hosted.
        TestGame.Click("HostRoomGroup/HostRoom/Menu/Back");
        EngineLoop.RunFrames(60);
        Host(EServerPermission.Public);
        Assert.That(UserDataManager.Instance.LastPlayed.playMode, Is.EqualTo(LeaderboardManager.EGamePlayMode.Multi));
    }

    [Test]
    public void LevelSceneLoadsWithItsGameControllers()
    {
        // Hosting offline is enough to load the level without a second player.
        Host(EServerPermission.Offline);
        // The room loads its level behind it.
        TestGame.RunUntil(() => !ZS_CCTVPending.Instance.IsPending && server.CurrentLevel.IsLoaded(), "the room's level");

        Assert.That(server.CurrentLevel.IsLoaded(), Is.True);
        Assert.That(ZS_SceneManager.ActiveGameScene().name, Is.EqualTo("Level"));
        // In a hosted room the client-side singletons are the server subclasses, and the manager
        // lives in the level scene, not the menu's.
        Assert.That(ZS_GameManagerClient.Instance, Is.InstanceOf<ZS_GameManagerServer>());
        Assert.That(ZS_GameManagerClient.Instance.gameObject.scene.name, Is.EqualTo("Level"));
        Assert.That(ZS_PlayerManagerClient.Instance, Is.InstanceOf<ZS_PlayerManagerServer>());
        // The first spawn group must hold at least one spawn point for players to appear.
        Assert.That(ZS_PlayerSpawn.sSpawns[0], Is.Not.Empty);
    }

    [Test]
    public void QuickJoinWithNoGameListedClosesTheRoomWithAnError()
    {
        ZS_MenuManager menu = Object.FindObjectOfType<ZS_MenuManager>();
        // No game is listed, so Quick Play is expected to fail and show an alert.
        TestGame.Click("MainMenuGroup/QuickPlay");
        EngineLoop.RunFrames(60);

        // After 60 frames the player is no longer connected to matchmaking and the main menu is
        // shown again instead of the host room.
        Assert.That(PlatformIntegrationBase.Matchmaking.IsConnected, Is.False);
        Assert.That(SingletonBase<AlertManager>.Instance.CurrentlyShown, Is.True, "the player is told why");
        Assert.That(menu.transform.Find("MainMenuGroup").gameObject.activeSelf && !menu.transform.Find("HostRoomGroup").gameObject.activeSelf, "back on the main menu");
    }

    [Test]
    public void LobbyMessagesComeBackIntactThroughSerialisation()
    {
        var writer = new MessageInterfaceWriter();
        var sent = new ZS_ServerManagment.Data_message();
        sent.Set("Owner", "Some text", new Color(1f, 0f, 0.5f, 1f));
        // Parse writes the message into the writer, and GetMessage reads a new one back from its
        // buffer.
        sent.Parse(writer);
        var chat = NetworkMessage.GetMessage<ZS_ServerManagment.Data_message>(writer.Buffer);
        Assert.That(writer.Buffer.ExternalType, Is.EqualTo(EExternalMessages.ServerMessage));
        Assert.That(chat.owner, Is.EqualTo("Owner"));
        Assert.That(chat.message, Is.EqualTo("Some text"));
        // The blue channel is compared within 0.01 rather than exactly.
        Assert.That(chat.color.b, Is.EqualTo(0.5f).Within(0.01f));

        // The writer is cleared so the second message is read from an empty buffer.
        writer.Clear();
        var ready = new ZS_ServerManagment.Data_ReadyStatus();
        // The identity is larger than any 32-bit value, so a cut-down identity would not read back
        // equal.
        ready.Set(new PlayerIdentity(1234567890123UL), ZS_ServerManagment.CurrentPlayerStatus.Invalid);
        ready.Parse(writer);
        var readBack = NetworkMessage.GetMessage<ZS_ServerManagment.Data_ReadyStatus>(writer.Buffer);
        Assert.That(readBack.player, Is.EqualTo(new PlayerIdentity(1234567890123UL)));
        Assert.That(readBack.ReadyStatus, Is.EqualTo(ZS_ServerManagment.CurrentPlayerStatus.Invalid));
    }
}
