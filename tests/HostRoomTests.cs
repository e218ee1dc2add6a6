using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The main menu's host room, reached and driven through its shipped buttons and fields.</summary>
public class HostRoomTests
{
    internal const string kRoom = "HostRoomGroup/HostRoom/Menu/";

    static ZS_MenuManager Menu()
    {
        TestGame.Boot();
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_MenuManager>() != null && ZS_GameManagerClient.Instance != null, "the main menu with its background level");
        return Object.FindObjectOfType<ZS_MenuManager>();
    }

    /// <summary>The main menu's Host game: the alert asks for the server's name, the player types it and presses Ok.</summary>
    public static void HostGame(ZS_MenuManager menu, string name)
    {
        TestGame.Click("MainMenuGroup/HostGame");
        AlertManager.Instance.transform.Find("ServerName").GetComponent<InputField>().text = name;
        TestGame.Click(AlertManager.Instance.transform.Find("Ok").gameObject);
    }

    static string Label(string path)
    {
        return TestGame.MenuObject(kRoom + path).GetComponent<Text>().text;
    }

    /// <summary>The shown copies of a list's template (the template itself stays hidden).</summary>
    static GameObject[] Shown(string listPath)
    {
        return TestGame.MenuObject(kRoom + listPath).transform.Cast<Transform>().Select(t => t.gameObject).Where(go => go.activeSelf).ToArray();
    }

    [TearDown]
    public void TearDown()
    {
        if (ZS_ServerManagment.Instance != null) ZS_ServerManagment.Instance.ClientDisconnect();
    }

    [Test]
    public void HostedGameTakesItsNameLevelDifficultyCharacterAndChatThenReadiesAndStarts()
    {
        ZS_MenuManager menu = Menu();
        HostGame(menu, "Typed server");
        TestGame.RunUntil(() => ZS_ServerManagment.Instance != null && !ZS_CCTVPending.Instance.IsPending && TestGame.MenuObject(kRoom).activeInHierarchy, "the host room with its level");
        ZS_ServerManagment server = ZS_ServerManagment.Instance;
        var matchmaking = PlatformIntegrationBase.Matchmaking;
        Assert.That(matchmaking.IsOnline && matchmaking.GetServerInfo("name") == "Typed server");
        Assert.That(Label("PlayerList/Player/Name"), Is.EqualTo(PlatformIntegration.Instance.GetPlayerName()));
        Assert.That(Label("PlayerList/Header"), Is.EqualTo("Public"));

        // The one level is the chosen one, shown with its map (no level to pick: the picker is hidden).
        Assert.That(server.CurrentLevel, Is.EqualTo(ZS_GlobalList.GetAllLevels()[0]));
        Assert.That(Label("MapContent/Name"), Is.EqualTo((string)server.CurrentLevel.levelDisplayName));

        // Difficulty: the host's choice reaches the lobby and is shown.
        ZS_LevelInformation.Difficulty before = server.Difficulty;
        TestGame.Click(kRoom + "DifficultySelect");
        TestGame.Click(Shown("DifficultySelect/Dropdown")[(int)ZS_LevelInformation.Difficulty.Expert]);
        Assert.That(server.Difficulty, Is.EqualTo(ZS_LevelInformation.Difficulty.Expert));
        Assert.That(matchmaking.GetServerInfo(ZS_ServerManagment.kServerInfo_Difficulty), Is.EqualTo("Expert"));
        Assert.That(Label("DifficultySelect/Name"), Is.EqualTo("${{DIFFICULTY.EXPERT}}"));
        Assert.That(TestGame.MenuObject(kRoom + "DifficultySelect/Dropdown").activeSelf, Is.False, "a choice closes the list");

        // Character: the change screen lists every character; the chosen one is the player's and can't be chosen again.
        TestGame.Click(kRoom + "Buttons/ChangeCharacter");
        EngineLoop.RunFrames(30);
        GameObject[] characters = Shown("ChangeCharacter/Entries");
        Assert.That(characters.Select(c => c.transform.Find("Name").GetComponent<Text>().text), Is.EqualTo(ZS_GlobalList.GetAllPlayerChars().Select(c => c.CharacterName)));
        TestGame.Click(characters[1]);
        Assert.That(server.GetCurrentPlayer(false).BodyInfo, Is.EqualTo(ZS_GlobalList.GetAllPlayerChars()[1]));
        Assert.That(UserDataManager.Instance.UserData.lastSelectedCharacter, Is.EqualTo(1));
        Assert.That(matchmaking.GetPlayersInfo(matchmaking.CurrentPlayerIdentity, ZS_ServerManagment.kPlayerInfo_Body), Is.EqualTo("1"));
        Assert.That(characters[1].GetComponent<Button>().interactable, Is.False);
        TestGame.Click(characters[0]); // user data outlives the test in this process: the first character again
        TestGame.Click(kRoom + "ChangeCharacter/Close");
        EngineLoop.RunFrames(30);
        Assert.That(TestGame.MenuObject(kRoom + "ChangeCharacter").activeSelf, Is.False);

        // Chat: a typed line is sent when editing ends and shown to everyone; an empty one is not sent.
        InputField chat = TestGame.MenuObject(kRoom + "Chat/Input").GetComponent<InputField>();
        chat.ActivateInputField();
        chat.text = "hello";
        chat.DeactivateInputField();
        EngineLoop.RunFrames(1);
        GameObject[] lines = Shown("ChatWindow");
        Assert.That(lines, Has.Length.EqualTo(1));
        Assert.That(lines[0].transform.Find("Text").GetComponent<Text>().text, Is.EqualTo("hello"));
        Assert.That(lines[0].transform.Find("Name").GetComponent<Text>().text, Is.EqualTo(PlatformIntegration.Instance.GetPlayerName()));
        Assert.That(chat.text, Is.Empty);
        chat.DeactivateInputField();
        EngineLoop.RunFrames(1);
        Assert.That(Shown("ChatWindow"), Has.Length.EqualTo(1), "nothing typed, nothing sent");

        // The user data keeps the host's choice: the first difficulty again for the tests after this one.
        TestGame.Click(kRoom + "DifficultySelect");
        TestGame.Click(Shown("DifficultySelect/Dropdown")[(int)before]);

        // Ready, then start: the level loads with the player in it.
        Text ready = TestGame.MenuObject(TestGame.kReadyButton + "/Text").GetComponent<Text>();
        Assert.That(ready.text, Is.EqualTo("Ready"));
        TestGame.Click(TestGame.kReadyButton);
        TestGame.RunUntil(() => server.AllPlayersReady(), "the host ready");
        EngineLoop.Step();
        Assert.That(ready.text, Is.EqualTo("Start game"));
        TestGame.Click(TestGame.kReadyButton);
        TestGame.RunUntil(() => ZS_GameManagerClient.Instance.CurrentPlayer?.connectedPlayer.player.control != null, "the local player spawned");
        Assert.That(ZS_GameManagerClient.Instance.IsGameStarted);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    /// <summary>The host room's shown body of the character at the index.</summary>
    static Transform Body(int index) => TestGame.MenuObject("HostRoomGroup/HostRoom/CharacterSelection").transform.GetChild(index);

    /// <summary>The look editor's rows (its templates aside).</summary>
    static GameObject[] Rows() => TestGame.MenuObject(kRoom + "ChangeCharacter/Customizator").transform.Cast<Transform>()
        .Where(t => t.gameObject.activeSelf && t.GetComponent<ZS_UICustomizatorElement>() != null).Select(t => t.gameObject).ToArray();

    static GameObject Row(string text) => Rows().Single(row => row.transform.Find("Text").GetComponent<Text>().text == text);

    /// <summary>A click on the character's entry in the change screen; the screen is redrawn in the next frame.</summary>
    static void Choose(int character)
    {
        TestGame.Click(Shown("ChangeCharacter/Entries")[character]);
        EngineLoop.Step();
    }

    static void SoloRoom()
    {
        TestGame.Click("MainMenuGroup/Solo");
        TestGame.RunUntil(() => TestGame.MenuObject(kRoom).activeInHierarchy, "the solo room");
    }

    [Test]
    public void TheChosenCharacterShowsWithItsLookRowsWhoseChangesShowOnItsBodyAndTheChoiceIsReadBackAfterARestart()
    {
        Menu();
        SoloRoom();
        int first = UserDataManager.Instance.UserData.lastSelectedCharacter, worker = 1;
        Assert.That(ZS_GlobalList.GetAllPlayerChars()[worker].CharacterName, Is.EqualTo("Worker"));
        Assert.That(Body(first).gameObject.activeSelf && !Body(1 - first).gameObject.activeSelf, "the chosen character shows");
        try
        {
            TestGame.Click(kRoom + "Buttons/ChangeCharacter");
            EngineLoop.RunFrames(30);
            Choose(worker);
            Transform outfit = Body(worker).Find("Outfit");
            Assert.That(Body(worker).gameObject.activeSelf && !Body(0).gameObject.activeSelf);
            // The worker's outfit in rows: a toggle for each of the helmet and its lamp, a range for the hair, a texture for the shirt.
            Assert.That(Rows().Select(row => row.transform.Find("Text").GetComponent<Text>().text), Is.EquivalentTo(new[] { "Helmet", "Lamp", "Hair", "Shirt" }));
            Assert.That(Row("Helmet").GetComponent<Toggle>().isOn, Is.False);
            Assert.That(Row("Hair").GetComponent<Slider>().maxValue, Is.EqualTo(2));
            Assert.That(Row("Shirt").GetComponent<Slider>().maxValue, Is.EqualTo(1));
            TestGame.Click(Row("Helmet"));
            Assert.That(outfit.Find("Helmet").gameObject.activeSelf, "the toggle puts the helmet on");
            Row("Hair").GetComponent<Slider>().value = 2;
            Assert.That(outfit.Find("Beard").gameObject.activeSelf && !outfit.Find("ShortHair").gameObject.activeSelf, "the range picks the beard");
            Row("Shirt").GetComponent<Slider>().value = 1;
            Assert.That(outfit.Find("Shirt").GetComponent<SkinnedMeshRenderer>().sharedMaterials[0].name, Does.StartWith("ShirtRed"));

            // Another character and back: the look stays with the worker, and its rows show it.
            Choose(0);
            Assert.That(Rows(), Is.Empty, "the survivor has no outfit parts");
            Choose(worker);
            Assert.That(outfit.Find("Helmet").gameObject.activeSelf && outfit.Find("Beard").gameObject.activeSelf);
            Assert.That(Row("Helmet").GetComponent<Toggle>().isOn && Row("Hair").GetComponent<Slider>().value == 2);

            // The next start of the program reads the choice back.
            string folder = Application.persistentDataPath;
            TestGame.Reset();
            Application.SetDataFolder(folder);
            typeof(SimpleSingleton<UserDataManager>).GetProperty("Instance").SetValue(null, null);
            BootScene.Create();
            TestGame.RunUntil(() => Object.FindObjectOfType<ZS_MenuManager>() != null && ZS_GameManagerClient.Instance != null, "the main menu");
            SoloRoom();
            Assert.That(Body(worker).gameObject.activeSelf && !Body(0).gameObject.activeSelf, "the worker again");
            Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
        }
        finally
        {
            // User data outlives the test in this process: the first character again.
            ZS_ServerManagment.Instance.ClientChangeCharacter(first);
        }
    }

    [Test]
    public void ReadyAndStartPressedWhileTheLevelReloadsStartTheGameOnceItIsLoaded()
    {
        Menu();
        // The menu's background level is in: the solo room loads it anew.
        EngineLoop.RunFrames(120);
        TestGame.Click("MainMenuGroup/Solo");
        EngineLoop.RunFrames(1);
        Assert.That(ZS_CCTVPending.Instance.IsPending);
        TestGame.Click(TestGame.kReadyButton);
        EngineLoop.RunFrames(2);
        TestGame.Click(TestGame.kReadyButton);
        Assert.That(ZS_CCTVPending.Instance.IsPending, "pressed while the level reloads");
        TestGame.RunUntil(() => ZS_GameManagerClient.Instance?.CurrentPlayer?.connectedPlayer.player.control != null, "the local player spawned");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void TheStartingZombiesThatWalkBehindTheRoomStayForTheGameStartedAfterThem()
    {
        Menu();
        TestGame.Click("MainMenuGroup/Solo");
        TestGame.RunUntil(() => Object.FindObjectsOfType<ZS_ZombieController>().Length == 2, "the starting zombies behind the room");
        TestGame.Click(TestGame.kReadyButton);
        EngineLoop.Step();
        TestGame.Click(TestGame.kReadyButton);
        TestGame.RunUntil(() => ZS_GameManagerClient.Instance.CurrentPlayer?.connectedPlayer.player.control != null, "the local player spawned");
        EngineLoop.RunFrames(60);
        Assert.That(Object.FindObjectsOfType<ZS_ZombieController>().Count(z => !z.Health.IsDead), Is.EqualTo(2));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void BackLeavesTheRoomForTheMainMenu()
    {
        Menu();
        TestGame.Click("MainMenuGroup/Solo");
        TestGame.RunUntil(() => TestGame.MenuObject(kRoom).activeInHierarchy, "the solo room");
        Assert.That(PlatformIntegrationBase.Matchmaking.IsConnected);

        TestGame.Click(kRoom + "Back");
        EngineLoop.RunFrames(60);
        Assert.That(PlatformIntegrationBase.Matchmaking.IsConnected, Is.False);
        Assert.That(TestGame.MenuObject("HostRoomGroup").activeSelf, Is.False);
        Assert.That(TestGame.MenuObject("MainMenuGroup").activeSelf);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
