/*
 * Each test fakes other players' public games as platform lobbies carrying the keys the server
 * list reads, opens Find Game on the booted main menu, and checks the rows the list builds from
 * them. It covers the values shown, the sort each column header applies and shows with its arrows,
 * password refusal, joining, and the friends panel. Every lobby made is kept in lobbies, so
 * TearDown can make all of its members leave and no game stays listed for the next test. The tests
 * reach the menu only through clicks on named child paths and a fixed number of engine frames for
 * each screen change.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using PlatformService;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The main menu's server list: hosted games listed, sorted by its column headers, joined; friends' games.</summary>
public class LobbyTests
{
    /// <summary>
    /// Kept in creation order, so a test can index it by the order of its Hosted calls, as the
    /// password test does.
    /// </summary>
    readonly List<Lobby> lobbies = new List<Lobby>();
    ZS_MenuManager menu;

    [SetUp]
    public void SetUp()
    {
        TestGame.Boot();
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_MenuManager>() != null, "the main menu");
        menu = Object.FindObjectOfType<ZS_MenuManager>();
    }

    [TearDown]
    public void TearDown()
    {
        foreach (Lobby lobby in lobbies)
            foreach (ulong member in lobby.Members.ToArray()) PlatformLobbies.Leave(lobby.Id, member);
        lobbies.Clear();
    }

    /// <summary>A public lobby as another player's host room leaves it: its settings in the lobby's data, extra players joined.</summary>
    void Hosted(string name, string map = "Level", string difficulty = "Hard", int wave = -1, int players = 1, string region = "k_EEurope", string password = "")
    {
        // Owners are spaced ten apart: the first lobby's owner is 1000, the second 1010, and extra
        // players take owner + 1 upward, so with at most three joiners in a four-slot lobby no two
        // ids collide.
        ulong owner = 1000UL + (ulong)lobbies.Count * 10;
        // Capacity 4 is the denominator the player count column shows, as in 3/4.
        Lobby lobby = PlatformLobbies.Create(owner, LobbyVisibility.Public, 4);
        // Version and special events are copied from the running game itself, and wave -1 is the
        // default for a game that has not started.
        foreach (var data in new Dictionary<string, string> {
            { "name", name }, { "password", password }, { ZS_ServerManagment.kServerInfo_Version, Application.version },
            { ZS_ServerManagment.kServerInfo_Special, DynamicContentSpecialEvents.SpecialEventMask.ToString() },
            { ZS_ServerManagment.kServerInfo_Map, map }, { ZS_ServerManagment.kServerInfo_Difficulty, difficulty },
            { ZS_ServerManagment.kServerInfo_Wave, wave.ToString() }, { ZS_ServerManagment.kServerInfo_Region, region } })
            PlatformLobbies.SetData(lobby.Id, data.Key, data.Value);
        // Starts at 1 because the owner is already the first member: players 3 adds owner + 1 and
        // owner + 2.
        for (int i = 1; i < players; i++) PlatformLobbies.Join(lobby.Id, owner + (ulong)i);
        lobbies.Add(lobby);
    }

    /// <summary>
    /// Looked up fresh on each use, so it always reflects the menu's current hierarchy.
    /// </summary>
    Transform List { get { return menu.transform.Find("JoinRoomGroup/ServerList"); } }

    /// <summary>The menu's Find Game screen, once the requested list has come in.</summary>
    void OpenServerList()
    {
        TestGame.Click("MainMenuGroup/FindGame");
        EngineLoop.RunFrames(2);
    }

    /// <summary>The shown rows in display (sibling) order, the hidden template left out.</summary>
    ZS_LobbyEntry[] Rows()
    {
        // Direct children come in sibling order, which is the on-screen order the sort assertions
        // compare, and inactive children such as the template are dropped.
        return List.Find("Entries").Cast<Transform>().Where(row => row.gameObject.activeSelf)
            .Select(row => row.GetComponent<ZS_LobbyEntry>()).ToArray();
    }

    ZS_LobbySorting Header(string column)
    {
        return List.Find(column).GetComponent<ZS_LobbySorting>();
    }

    void Click(string column)
    {
        TestGame.Click(List.Find(column).gameObject);
    }

    /// <summary>The shown alert's Ok button, with the password typed in first when it asks for one.</summary>
    static void AlertOk(string password = null)
    {
        // With no password given the field is left untouched, which suits alerts that have none,
        // such as the error alert.
        if (password != null) AlertManager.Instance.transform.Find("Password").GetComponent<InputField>().text = password;
        TestGame.Click(AlertManager.Instance.transform.Find("Ok").gameObject);
    }

    static bool ShowsArrows(ZS_LobbySorting header, bool up, bool down)
    {
        // Both arrows shown means the column does not sort, only Up means ascending, and only Down
        // means descending.
        return header.transform.Find("Up").gameObject.activeSelf == up && header.transform.Find("Down").gameObject.activeSelf == down;
    }

    [Test]
    public void FindGameListsTheHostedGamesAndTheNameHeaderSortsThem()
    {
        Hosted("Charlie", wave: 4, players: 3);
        Hosted("Alpha");
        Hosted("Bravo");

        OpenServerList();
        ZS_LobbyEntry[] rows = Rows();
        // Order is not asserted before any header click, so the names are compared as a set.
        Assert.That(rows.Select(row => row.ServerName), Is.EquivalentTo(new[] { "Alpha", "Bravo", "Charlie" }));
        var charlie = rows.Single(row => row.ServerName == "Charlie");
        Assert.That(charlie.transform.Find("Wave").GetComponent<UnityEngine.UI.Text>().text, Is.EqualTo("4"));
        // Charlie has three members out of the capacity of 4.
        Assert.That(charlie.transform.Find("PlayerCount").GetComponent<UnityEngine.UI.Text>().text, Is.EqualTo("3/4"));
        // All three games use the default difficulty, so any row will do.
        Assert.That(rows[0].transform.Find("Difficulty").GetComponent<UnityEngine.UI.Text>().text, Is.EqualTo("${{DIFFICULTY.HARD}}"));

        Click("ServerName");
        Assert.That(Rows().Select(row => row.ServerName), Is.EqualTo(new[] { "Alpha", "Bravo", "Charlie" }));
        // A second click on the same header reverses the order.
        Click("ServerName");
        Assert.That(Rows().Select(row => row.ServerName), Is.EqualTo(new[] { "Charlie", "Bravo", "Alpha" }));

        // Opening the list again asks anew: the old rows go, nothing is listed twice.
        TestGame.Click("JoinRoomGroup/Back");
        EngineLoop.RunFrames(60);
        Assert.That(menu.transform.Find("MainMenuGroup").gameObject.activeSelf && !menu.transform.Find("JoinRoomGroup").gameObject.activeSelf);
        OpenServerList();
        // Three rows, not six, shows the earlier rows were removed before the new list filled in.
        Assert.That(Rows(), Has.Length.EqualTo(3));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void EachColumnSortsByItsOwnValueAscendingThenDescending()
    {
        // Each column gets distinct values, so descending is exactly the reverse of ascending.
        Hosted("Bravo", map: "Farm", difficulty: "Expert", wave: 2, players: 1, region: "k_EAsia");
        Hosted("Alpha", map: "Town", difficulty: "Easy", wave: -1, players: 3, region: "k_EEurope");
        Hosted("Charlie", map: "Docks", difficulty: "Medium", wave: 12, players: 2, region: "k_ENorthAmerica");
        OpenServerList();

        // By map name, difficulty in its enum order (not by its name), wave (a lobby not started is -1, first)
        // as a number (12 after 2), player count, region in its enum order.
        var expected = new Dictionary<string, string[]>
        {
            { "MapName", new[] { "Charlie", "Bravo", "Alpha" } },
            { "Difficulty", new[] { "Alpha", "Charlie", "Bravo" } },
            { "Wave", new[] { "Alpha", "Bravo", "Charlie" } },
            { "PlayerCount", new[] { "Bravo", "Charlie", "Alpha" } },
            { "Region", new[] { "Charlie", "Alpha", "Bravo" } },
        };
        // Columns are clicked in turn, and each first click sorts ascending even right after
        // another column was left descending, which this loop depends on.
        foreach (var column in expected)
        {
            Click(column.Key);
            Assert.That(Rows().Select(row => row.ServerName), Is.EqualTo(column.Value), column.Key + " ascending");
            Click(column.Key);
            Assert.That(Rows().Select(row => row.ServerName), Is.EqualTo(column.Value.Reverse()), column.Key + " descending");
        }
    }

    [Test]
    public void HeaderClicksToggleTheDirectionAndSortingByAnotherColumnResetsTheOthers()
    {
        Hosted("Alpha", wave: 3);
        Hosted("Bravo", wave: 1);
        OpenServerList();
        ZS_LobbySorting name = Header("ServerName"), wave = Header("Wave");
        // Both arrows showing on both headers marks the unsorted start.
        Assert.That(ShowsArrows(name, true, true) && ShowsArrows(wave, true, true), "no column sorts at first");

        Click("ServerName");
        Assert.That(ShowsArrows(name, true, false));
        Click("ServerName");
        Assert.That(ShowsArrows(name, false, true));
        Click("ServerName");
        // A third click cycles back to ascending rather than to unsorted.
        Assert.That(ShowsArrows(name, true, false), "descending goes back to ascending");
        Assert.That(Rows().Select(row => row.ServerName), Is.EqualTo(new[] { "Alpha", "Bravo" }));

        // Another column starts ascending, whatever the last one was, and the name header drops its sorting.
        Click("Wave");
        // Wave sorts ascending with Bravo at wave 1 ahead of Alpha at wave 3, and the name header
        // shows both arrows again.
        Assert.That(ShowsArrows(wave, true, false) && ShowsArrows(name, true, true));
        Assert.That(Rows().Select(row => row.ServerName), Is.EqualTo(new[] { "Bravo", "Alpha" }));
        Click("ServerName");
        Assert.That(ShowsArrows(name, true, false), "a reset header sorts ascending again");
        Assert.That(Rows().Select(row => row.ServerName), Is.EqualTo(new[] { "Alpha", "Bravo" }));
    }

    [Test]
    public void EqualNamesAndMapsCompareAsTiesAndStayTogetherInBothDirections()
    {
        // Two games share name and map and a third shares only map B, so both columns hold ties
        // that must stay adjacent in either direction.
        Hosted("Same", map: "B");
        Hosted("Alpha", map: "A");
        Hosted("Zulu", map: "C");
        Hosted("Same", map: "B");
        Hosted("Mike", map: "B");
        OpenServerList();

        Click("ServerName");
        Assert.That(Rows().Select(row => row.ServerName), Is.EqualTo(new[] { "Alpha", "Mike", "Same", "Same", "Zulu" }));
        Click("ServerName");
        Assert.That(Rows().Select(row => row.ServerName), Is.EqualTo(new[] { "Zulu", "Same", "Same", "Mike", "Alpha" }));
        Click("MapName");
        Assert.That(Rows().Select(row => row.MapName), Is.EqualTo(new[] { "A", "B", "B", "B", "C" }));
        Click("MapName");
        Assert.That(Rows().Select(row => row.MapName), Is.EqualTo(new[] { "C", "B", "B", "B", "A" }));
        // Server ids stay distinct across all five rows, so ties are neither merged nor duplicated
        // by sorting.
        Assert.That(Rows().Select(row => row.ServerId).Distinct().Count(), Is.EqualTo(5), "every game still listed once");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ALockedGameIsRefusedOnAWrongPasswordAndAnotherIsJoined()
    {
        // Created first, so this is lobbies[0], and the open game is lobbies[1].
        Hosted("Locked", password: "secret");
        Hosted("Open");
        OpenServerList();
        var matchmaking = PlatformIntegrationBase.Matchmaking;

        // Select the locked game, Join, and a wrong password: an error, and still on the list.
        ZS_LobbyEntry locked = Rows().Single(row => row.ServerName == "Locked");
        Assert.That(locked.IsProtected);
        TestGame.Click(locked.gameObject);
        TestGame.Click(List.Find("Join").gameObject);
        // Joining a protected game first opens the join alert that asks for the password.
        Assert.That(AlertManager.Instance.Current, Is.InstanceOf<AlertJoinServer>());
        AlertOk("wrong");
        Assert.That(AlertManager.Instance.Current.Body, Is.EqualTo(LocalisationManager.GetLocalisationParsed("UI.ERROR.INCORRECT_PASSWORD")));
        // The second Ok dismisses the incorrect password alert, with no field to fill.
        AlertOk();
        Assert.That(matchmaking.IsConnected, Is.False);
        // The locked lobby still holds only its owner, so the refused join added no member.
        Assert.That(lobbies[0].Members, Has.Count.EqualTo(1));
        Assert.That(menu.transform.Find("JoinRoomGroup").gameObject.activeSelf);

        // A double click on the open game joins it: its host room shows.
        TestGame.Click(Rows().Single(row => row.ServerName == "Open").gameObject, 2);
        EngineLoop.RunFrames(2);
        Assert.That(matchmaking.IsConnected);
        // The local player's own identity is now among the open lobby's members.
        Assert.That(lobbies[1].Members, Does.Contain(matchmaking.CurrentPlayerIdentity.id));
        Assert.That(menu.transform.Find("HostRoomGroup").gameObject.activeSelf);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void FriendsGamesRunWithNoFriendsAndListNothing()
    {
        // Stranger is hosted by no friend, and the friends list is empty, so the friends panel
        // must show nothing even though the server list shows the game.
        Hosted("Stranger");
        OpenServerList();
        EngineLoop.RunFrames(70);

        Transform friends = menu.transform.Find("JoinRoomGroup/FriendsGames");
        Assert.That(PlatformIntegrationBase.Friends.GetFriendsList(), Is.Empty);
        Assert.That(friends.Cast<Transform>().Count(entry => entry.gameObject.activeSelf), Is.Zero);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void AfterLeavingAJoinedGameANewHostedGameKeepsItsOwnLevel()
    {
        Hosted("Other");
        OpenServerList();
        TestGame.Click(Rows()[0].gameObject, 2);
        EngineLoop.RunFrames(60);
        // Not being host confirms the double click joined the listed game before the test leaves
        // it.
        Assert.That(PlatformIntegrationBase.Matchmaking.AreWeHost, Is.False, "joined the listed game");
        TestGame.Click(HostRoomTests.kRoom + "Back");
        EngineLoop.RunFrames(60);
        TestGame.Click("MainMenuGroup/Solo");
        EngineLoop.RunFrames(60);
        Assert.That(ZS_ServerManagment.Instance.CurrentLevel.level, Is.EqualTo("Level"));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
