/*
 * Drives a whole solo game session through TestGame.StartSession and the frame stepper EngineLoop,
 * then checks what happened by reading the client and server singletons, the HUD and pause-menu
 * objects found by path, the platform's leaderboard and the matchmaking state. Each test starts
 * its own session and follows it through one story: death and game over, the server console,
 * message routing, spawning, pausing, or spectating. Find and Click are the shared helpers for the
 * spawned UI; Click also runs frames so fades and menu changes settle before the next check. Most
 * tests end by asserting that TestGame.Errors is empty, so a logged error fails the test.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The game session and the game server console, from the host room's start to the return to the main menu.</summary>
public class GameSessionTests
{
    /// <summary>
    /// The root is found by its instantiated name with "(Clone)" appended, so only objects spawned
    /// from a prefab of that name match. GameObject.Find returns only active objects, and a missing
    /// root throws a NullReferenceException here instead of returning null.
    /// </summary>
    static Transform Find(string root, string path) => GameObject.Find(root + "(Clone)").transform.Find(path);

    /// <summary>A pointer click on a shipped button, through the event system.</summary>
    static void Click(Transform button)
    {
        // The check comes before the click, so a hidden button fails with its own name instead of
        // taking a click it could never get on screen.
        Assert.That(button.gameObject.activeInHierarchy, button.name + " is on the screen");
        TestGame.Click(button.gameObject);
        // Thirty frames let the click's effect and any fade finish before the caller asserts on
        // the result.
        EngineLoop.RunFrames(30);
    }

    [Test]
    public void StartedGameSpawnsThePlayerAndItsDeathEndsTheGameBackInTheMainMenu()
    {
        var player = TestGame.StartSession();
        Assert.That(ZS_GameManagerClient.Instance.IsGameStarted);
        // Exactly one player exists, and it is the one StartSession returned.
        Assert.That(ZS_PlayerManagerClient.GetAllPlayers(), Is.EqualTo(new[] { player }));
        Assert.That(player.CharacterControl.Owner.IsCurrent, "the host's own player");
        Assert.That(SceneManager.GetSceneByName(BootScene.kMainMenu).isLoaded, Is.False, "the host room's scene is gone");

        // Alone, the death is the game over: its screen with the waves survived and the XP, and an entry on the level's
        // leaderboard.
        string board = new LeaderboardManager.LeaderboardEntryType(ZS_LevelInformationObject.Instance.LevelInformation,
            ZS_LevelInformationObject.Instance.Difficulty, UnityUtilities.BuildType(), LeaderboardManager.EGamePlayMode.Single).GetName();
        // The board must be empty before the death so that the single row found afterwards can
        // only come from this game.
        Assert.That(PlatformService.PlatformStats.GetRows(board, 0, 10), Is.Empty);
        // The cash is read before the death because the leaderboard row stores it floored, as
        // checked below.
        float cash = ZS_GameManagerClient.Instance.CurrentPlayer.cash.Value;
        // A score of 1100 is what the game-over screen later shows as "+1100 XP".
        ZS_GameManagerClient.Instance.ScoreAdd(ZS_GameManagerClient.Instance.CurrentPlayer.connectedPlayer.player, new ZS_Score(1100f));
        player.Health.Remove();
        EngineLoop.RunFrames(60);
        // Sixty frames after the death the lobby singleton still exists, so the game-over screen
        // has not yet given way to the menu.
        Assert.That(ZS_ServerManagment.Instance, Is.Not.Null, "the game over shows for a while");
        Transform gameOver = Find("HUD", "GameOver/Panel");
        Assert.That(gameOver.gameObject.activeInHierarchy && gameOver.GetComponent<CanvasGroup>().alpha == 1f, "the game over screen shows");
        Assert.That(gameOver.Find("SurvivedFor").GetComponent<Text>().text, Is.EqualTo("You survived 0 waves"));
        Assert.That(gameOver.Find("XP/Gained").GetComponent<Text>().text, Is.EqualTo("+1100 XP"));
        var rows = PlatformService.PlatformStats.GetRows(board, 0, 10);
        Assert.That(rows.Length, Is.EqualTo(1));
        // The row's details are kills 0, the floored cash from before the death, class 0 and wave
        // 0.
        Assert.That(rows[0].Details, Is.EqualTo(new[] { 0, Mathf.FloorToInt(cash), 0, 0 }), "kills, cash, class and wave");
        // The XP panel counts the score's XP up to its end (level 5 and 100 of its 500) before the return to the menu.
        Text xp = gameOver.Find("XP/XP").GetComponent<Text>();
        string shown = null;
        // The predicate records the XP text on every frame the panel is active and only returns
        // true once the menu scene loads, so shown ends up holding the last value the panel showed
        // before it went away.
        TestGame.RunUntil(() => { if (gameOver.gameObject.activeInHierarchy) shown = xp.text; return SceneManager.GetSceneByName(BootScene.kMainMenu).isLoaded; }, "the main menu");
        Assert.That(shown, Is.EqualTo("100/500"));

        Assert.That(ZS_ServerManagment.Instance, Is.Null, "the game's lobby is left");
        // Leaving the lobby also disconnects matchmaking.
        Assert.That(PlatformIntegrationBase.Matchmaking.IsConnected, Is.False);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    /// <summary>
    /// The path is looked up again on every access, so each read sees the object as it is at that
    /// moment.
    /// </summary>
    static Transform ServerConsole => Find("Pause", "Menu/Window/ServerControls");

    static T Console<T>(string path) where T : Component
    {
        // A wrong path throws here, because Transform.Find returns null and GetComponent is then
        // called on it.
        return ServerConsole.Find(path).GetComponent<T>();
    }

    [Test]
    public void ServerConsoleChangesTheWaveSetsACustomWaveAndActsOnZombiesAndPlayers()
    {
        TestGame.StartSession();
        var waves = ZS_WaveSystemServer.Instance;
        // The console is the pause menu's server controls: the pause key, then its button.
        Assert.That(ServerConsole.gameObject.activeInHierarchy, Is.False);
        // The server controls are reached by opening the pause menu and then pressing its Server
        // button.
        TestGame.Press(ControlsSettings.ControlType.PauseGame);
        Click(Find("Pause", "Menu/Window/Pause/Server"));
        Assert.That(ServerConsole.gameObject.activeInHierarchy);

        // Change wave: a number typed in sets the next wave; anything else is put back.
        var wave = Console<InputField>("ChangeWave");
        // Calling onEndEdit directly stands in for typing the value and leaving the field.
        wave.onEndEdit.Invoke("2");
        Assert.That(waves.NextWave, Is.EqualTo(2));
        wave.onEndEdit.Invoke("seven");
        // The rejected text is replaced by the last accepted value, "2".
        Assert.That(wave.text, Is.EqualTo("2"));
        // The wave panels: the current wave's state and health each frame, the next wave's groups on the change.
        EngineLoop.Step();
        Assert.That(Console<Text>("CurrentWave").text, Is.EqualTo("CurrentWave: wave-0, state-StartOfTheGame, basehealth-150"));
        Assert.That(Console<Text>("NextWave").text, Is.EqualTo("NextWave: wave-2, basehealth-350"));
        var groups = waves.GetWaveInformation(2).toSpawn;
        // Only active rows are counted, so inactive rows under Entries are not mistaken for wave
        // groups.
        var rows = Console<RectTransform>("NextWave/Entries").GetComponentsInChildren<Text>().Where(t => t.gameObject.activeSelf).ToArray();
        Assert.That(rows.Length, Is.EqualTo(groups.Length));
        // Each row reads "amount x [type, type]", built from the wave's first spawn group.
        Assert.That(rows[0].text, Is.EqualTo(groups[0].amount + " x [" + string.Join(", ", groups[0].types) + "]"));

        // Custom wave: the amounts typed in for the zombie types go to the wave system; clear drops them.
        Console<InputField>("CustomWave/Zombies/Zombie(Clone)/Amount").text = "3";
        Console<Button>("CustomWave/Add").onClick.Invoke();
        Assert.That(waves.IsCustomWave);
        Assert.That(waves.CustomWaveSpawn[0].zombies[0].Value, Is.EqualTo(3));
        Console<Button>("CustomWave/Clear").onClick.Invoke();
        Assert.That(waves.IsCustomWave, Is.False);

        // Zombie list: a row for each live zombie; kill all empties it.
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(EZombieType.ZombieWalking);
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, 100, 1, 1f, 1f);
        // Two frames give the zombie list time to build its row.
        EngineLoop.RunFrames(2);
        var row = Object.FindObjectsOfType<ZS_GameServerConsole_ZombieListEntry>().Single(e => e.gameObject.activeSelf && e.Zombie == zombie);
        Assert.That(row.transform.Find("Health").GetComponent<Text>().text, Is.EqualTo("100/100"));
        Console<Button>("ZombieList/KillAll").onClick.Invoke();
        EngineLoop.RunFrames(2);
        Assert.That(zombie.Health.IsDead);
        // Unity's overloaded == makes a destroyed component compare equal to null, which is how
        // the removed row is detected.
        Assert.That(row == null, "the dead zombie's row is gone");

        // Connected players: the host's own row gives cash and kills the player.
        var player = ZS_GameManagerClient.Instance.CurrentPlayer;
        // The host is alone in the game, so exactly one active player entry exists.
        var entry = Object.FindObjectsOfType<ZS_GameServerConsole_ConnectedPlayerEntry>().Single(e => e.gameObject.activeSelf);
        Assert.That(entry.transform.Find("Name").GetComponent<Text>().text, Does.Contain(", me, host"));
        float cash = player.cash.Value;
        entry.transform.Find("Cash").GetComponent<Button>().onClick.Invoke();
        // The Cash button adds 100 to the player's cash.
        Assert.That(player.cash.Value, Is.EqualTo(cash + 100f));
        entry.transform.Find("Kill").GetComponent<Button>().onClick.Invoke();
        Assert.That(player.connectedPlayer.player.control.Health.IsDead);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void HostReceivesItsOwnMessageToEveryoneOnceAndNoneOfItsMessagesToTheOthers()
    {
        TestGame.StartSession();
        int received = 0;
        // The callback counts only this one instanced message type, so other traffic during the
        // frames does not change the count.
        ZS_GameManagerClient.Instance.RegisterNetworkedMessageCallback(EGameMessages.InstancedMessage, buffer =>
        {
            InstancedGameMessage.GetInstanceTypeAndID(buffer, out EInstancedGameMessages type, out ZS_InstanceID id);
            if (type == EInstancedGameMessages.PlayerManager_OnSpawnDeadPlayers) received++;
        });
        var sender = ZS_PlayerManagerClient.Instance.NetworkedMonoBehaviour;
        // One pooled message instance is reused for all three sends.
        var message = ObjectPoolingSystem.GetInstance<ZS_PlayerManagerServer.OnSpawnDeadPlayersMessage>();

        sender.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.OtherPlayers, message);
        EngineLoop.Step();
        // With nobody else in the game, a message sent to the other players reaches no one.
        Assert.That(received, Is.Zero, "nobody else plays");
        sender.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Everyone, message);
        EngineLoop.Step();
        Assert.That(received, Is.EqualTo(1));
        sender.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.HostOnly, message, true);
        EngineLoop.Step();
        // A host-only send made with the extra true argument also reaches the host, adding the
        // second receipt.
        Assert.That(received, Is.EqualTo(2));
    }

    [Test]
    public void PlayerSpawnsAtTheLevelsSpawnPointInsideThePlayArea()
    {
        var player = TestGame.StartSession();
        // The first spawn point of the first group is where a solo player appears.
        var spawn = ZS_PlayerSpawn.sSpawns[0][0].transform.position;
        // The player stands within one unit of that spawn point.
        Assert.That(Vector3.Distance(player.transform.position, spawn), Is.LessThan(1f));
        var manager = ZS_PlayerManagerClient.Instance;
        Assert.That(manager.IsInPlayArea(new Vector3(40f, 0f, -40f)), "within the barriers");
        Assert.That(manager.IsInPlayArea(new Vector3(60f, 0f, 0f)), Is.False, "beyond the barriers");
        // Any error logged while the spawn position was chosen would fail this check.
        Assert.That(TestGame.Errors, Is.Empty, "a valid position was found without searching");
    }


    [Test]
    public void PauseKeyPausesTheSoloGameItsMenuResumesAndLeavesIt()
    {
        TestGame.StartSession();
        var mixer = SoundMixerContainer.Instance().Pausing[0].audioMixer;
        // WorldTests.Get reads the controller's cameraParent field, the transform that the camera
        // stack should hold while paused.
        var pauseCamera = (Transform)WorldTests.Get(ZS_PauseCameraController.Instance, "cameraParent");
        // The finally block restores the input state and the time scale, so a failed assertion
        // cannot leave later tests with time stopped.
        try
        {
            TestGame.Press(ControlsSettings.ControlType.PauseGame);
            Assert.That(ZS_GameManagerClient.Instance.IsPaused);
            Assert.That(Time.timeScale, Is.Zero, "offline, time stops");
            // GetFloat returns false when the parameter cannot be read, so the && also fails the
            // check in that case.
            Assert.That(mixer.GetFloat("PausedPitch", out float pitch) && pitch == 0f, "the pausing mixer groups' pitch drops");
            Assert.That(PlayerCameraObject.sStack.Last().Key, Is.SameAs(pauseCamera), "the pause camera holds the player camera");
            EngineLoop.RunFrames(30);
            // The menu is expected to reach full alpha even though the time scale is zero.
            Assert.That(Find("Pause", "Menu/Window/Pause").GetComponent<CanvasGroup>().alpha, Is.EqualTo(1f), "the pause menu shows, time stopped or not");

            TestGame.Press(ControlsSettings.ControlType.PauseGame);
            Assert.That(ZS_GameManagerClient.Instance.IsPaused, Is.False);
            Assert.That(Time.timeScale, Is.EqualTo(1f));
            Assert.That(mixer.GetFloat("PausedPitch", out pitch) && pitch == 1f);
            Assert.That(PlayerCameraObject.sStack.Any(l => l.Key == pauseCamera), Is.False, "the pause camera lets go");
            EngineLoop.RunFrames(30);
            Assert.That(Find("Pause", "Menu/Window").gameObject.activeSelf, Is.False, "the pause menu is put away");

            // Its resume button unpauses as the key does; its leave button ends the game back in the main menu.
            TestGame.Press(ControlsSettings.ControlType.PauseGame);
            // The pause key opens the menu again so that Resume can be clicked.
            Click(Find("Pause", "Menu/Window/Pause/Resume"));
            Assert.That(ZS_GameManagerClient.Instance.IsPaused, Is.False);
            Assert.That(Time.timeScale, Is.EqualTo(1f));
            TestGame.Press(ControlsSettings.ControlType.PauseGame);
            // The menu is reopened once more to reach Leave.
            Click(Find("Pause", "Menu/Window/Pause/Leave"));
            TestGame.RunUntil(() => SceneManager.GetSceneByName(BootScene.kMainMenu).isLoaded, "the main menu");
            Assert.That(ZS_ServerManagment.Instance, Is.Null, "the game's lobby is left");
            // Leaving a paused game must not bring the main menu up with time stopped.
            Assert.That(Time.timeScale, Is.EqualTo(1f), "the menu runs in time");
            Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
        }
        finally
        {
            Input.ResetInputState();
            Time.timeScale = 1f;
        }
    }

    [Test]
    public void SpectatorFollowsTheLivingPlayerFramesTheBodyOnDeathAndStopsAtGameOver()
    {
        var player = TestGame.StartSession();
        var spectator = Object.FindObjectOfType<ZS_NewInputSystemRequesterSpectator>();
        // The spectator's cameraController field is read through WorldTests.Get.
        var camera = (ZS_BasicCameraController)WorldTests.Get(spectator, "cameraController");

        // The helper forces spectating onto the local player, which the next frame acts on.
        ZS_IForcePlayerSpectatorHelper.Call();
        EngineLoop.Step();
        Assert.That(spectator.IsRequesterActive);
        Assert.That(spectator.IsTop, "spectating takes the input");
        Assert.That(camera.TargetTransform, Is.SameAs(player.transform));
        Assert.That(camera.gameObject.activeInHierarchy, "the spectator camera holds the player camera");
        Assert.That(Find("HUD", "Spectating/Text").GetComponent<Text>().text, Is.EqualTo("Spectating"), "the HUD tells of the spectating");
        Assert.That(Find("HUD", "Spectating/Text").gameObject.activeSelf);
        player.transform.position = new Vector3(5f, 0f, 5f);
        EngineLoop.Step();
        // The camera's position matches the player's exactly after a single frame, so it follows
        // its target with no smoothing.
        Assert.That(camera.transform.position, Is.EqualTo(player.transform.position), "the camera follows its target");

        // Alone, the death is also the game over: the body is framed and the spectating ends.
        player.Health.Remove();
        EngineLoop.Step();
        // After the death the camera still targets the same transform, now the body.
        Assert.That(camera.TargetTransform, Is.SameAs(player.transform), "the local player's body is framed");
        Assert.That(spectator.IsRequesterActive, Is.False, "the game over ends the spectating");
        Assert.That(camera.gameObject.activeInHierarchy, Is.False, "the camera is let go");
    }
}
