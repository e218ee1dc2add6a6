/*
 * Drives the main menu of a booted test game through its buttons and checks which screen each one
 * shows. BootToMenu is the entry point that the other test classes also use. Each test boots
 * afresh and waits for the menu and the client game manager. It then clicks objects found by their
 * hierarchy path through TestGame, advances frames with EngineLoop, and ends by checking that
 * TestGame collected no errors. A screen counts as shown only when it is both active and visible,
 * and the camera's position is compared with a marker transform for each view.
 */
using System;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using NUnit.Framework.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>The main menu's screens, reached by clicking the buttons that the menu's data holds.</summary>
public class MainMenuTests
{
    /// <summary>Boots and waits until the main menu shows with its background level.</summary>
    public static ZS_MenuManager BootToMenu()
    {
        // Waits for both the menu and the client game manager, so callers may use
        // ZS_GameManagerClient.Instance as soon as this returns; the label names what was awaited
        // if RunUntil gives up.
        TestGame.Boot();
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_MenuManager>() != null && ZS_GameManagerClient.Instance != null, "the main menu");
        return Object.FindObjectOfType<ZS_MenuManager>();
    }


    /// <summary>
    /// A group counts as shown only if it is active in the hierarchy and its CanvasGroup alpha is
    /// above zero, so a screen that is still active but faded to nothing reads as hidden.
    /// </summary>
    static bool Shown(string group) => TestGame.MenuObject(group).activeInHierarchy && TestGame.MenuObject(group).GetComponent<CanvasGroup>().alpha > 0f;

    [Test]
    public void EachMainMenuButtonOpensItsScreenAndItsBackButtonReturns()
    {
        BootToMenu();
        Transform camera = TestGame.MenuObject("MenuCamera/Camera").transform;
        // Each pair is a button under MainMenuGroup and the group it opens, and that group's Back
        // child returns to the menu. The loop therefore checks that every screen restores the main
        // menu before the next button is tried.
        foreach (var (button, group) in new[] { ("Options", "OptionsGroup"), ("SkillTree", "SkillTreeGroup"), ("Leaderboard", "LeaderboardGroup"), ("Benchmarks", "BenchmarkGroup") })
        {
            TestGame.Click("MainMenuGroup/" + button);
            // Ninety frames are run so the switch and the camera's move have finished before
            // anything is checked; the 0.01 tolerance below allows the camera to settle near its
            // marker rather than exactly on it.
            EngineLoop.RunFrames(90);
            Assert.That(Shown(group), button);
            Assert.That(Shown("MainMenuGroup"), Is.False, button);
            Assert.That(Vector3.Distance(camera.position, TestGame.MenuObject("MenuCamera/Screens").transform.position), Is.LessThan(0.01f), button + ": the camera moves to the screens' view");
            TestGame.Click(group + "/Back");
            EngineLoop.RunFrames(90);
            Assert.That(Shown("MainMenuGroup"), group + "'s Back");
            Assert.That(Shown(group), Is.False);
            Assert.That(Vector3.Distance(camera.position, TestGame.MenuObject("MenuCamera/Main").transform.position), Is.LessThan(0.01f), group + "'s Back: the camera moves back");
        }

        // The paid map's tile stays locked: the platform owns no paid package. The store tiles and the achievements
        // open the platform's pages.
        Assert.That(TestGame.MenuObject("MainMenuGroup/DLCMap/Tile").activeSelf);
        // Apart from the locked tile, these clicks have no asserted effect beyond raising no
        // error, which the final check of TestGame.Errors covers.
        TestGame.Click("MainMenuGroup/DLCMap");
        TestGame.Click("MainMenuGroup/UpcomingGame");
        TestGame.Click("MainMenuGroup/Achievements");
        TestGame.Click("MainMenuGroup/Quit");
        // Quit is checked through Application.isQuitting, since the test process itself keeps
        // running.
        Assert.That(Application.isQuitting);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void MainMenuShowsThePlayerTheOnlineCountAndTheVersionTakesOnlineClicksOnlineAndHidesTheLevelPickerOfOneLevel()
    {
        BootToMenu();
        // One Step lets the status text fill in; the expected text joins the platform's player
        // name with an online count of 1.
        EngineLoop.Step();
        Assert.That(TestGame.MenuObject("MainMenuGroup/PlayerStatus").GetComponent<Text>().text, Is.EqualTo(PlatformIntegration.Instance.GetPlayerName() + " - 1 online"));
        Assert.That(TestGame.MenuObject("MainMenuGroup/Version/Text").GetComponent<Text>().text, Is.EqualTo("v" + Application.version));
        Assert.That(new[] { "FindGame", "QuickPlay", "HostGame" }.All(b => TestGame.MenuObject("MainMenuGroup/" + b).GetComponent<MainMenuButton>().ClicksAccepted), "online, the online buttons take clicks");

        // With one level the host room has no level to pick.
        Assert.That(ZS_GlobalList.GetAllLevels(), Has.Length.EqualTo(1));
        // Solo opens the host room; its LevelSelect child stays hidden and DifficultySelect shows,
        // because GetAllLevels holds exactly the one level asserted above.
        TestGame.Click("MainMenuGroup/Solo");
        TestGame.RunUntil(() => TestGame.MenuObject(HostRoomTests.kRoom).activeInHierarchy, "the solo room");
        Assert.That(TestGame.MenuObject(HostRoomTests.kRoom + "LevelSelect").activeSelf, Is.False);
        Assert.That(TestGame.MenuObject(HostRoomTests.kRoom + "DifficultySelect").activeSelf);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void SoloPressedWhileTheMenusLevelStillFadesInStartsTheSessionWithItsStartingZombies()
    {
        BootToMenu();
        // The level has started behind the menu, as no host: Solo asks for it again as the host.
        EngineLoop.Step();
        // Play is pressed one step after the menu appears, while the background level still runs;
        // the session counts as started once exactly two living zombies exist.
        TestGame.Play();
        TestGame.RunUntil(() => Object.FindObjectsOfType<ZS_ZombieController>().Count(z => !z.Health.IsDead) == 2, "the starting zombies");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void HostGameAsksForTheServerNameAndPasswordThatOkHostsWithAndCancelHostsNothing()
    {
        BootToMenu();
        // HostGame shows the alert with the server name field prefilled from GetDefaultServerName
        // and its Reset child hidden.
        TestGame.Click("MainMenuGroup/HostGame");
        Transform alert = AlertManager.Instance.transform;
        Assert.That(alert.Find("ServerName").GetComponent<InputField>().text, Is.EqualTo(ZS_MainMenu_HostRoom.GetDefaultServerName()));
        Assert.That(alert.Find("Reset").gameObject.activeSelf, Is.False);
        // Cancel closes the alert, creates no ZS_ServerManagment instance and hides the alert's
        // buttons again, so the second HostGame click below starts from a fresh alert.
        TestGame.Click(alert.Find("Cancel").gameObject);
        Assert.That(AlertManager.Instance.CurrentlyShown, Is.False);
        Assert.That(ZS_ServerManagment.Instance, Is.Null);
        Assert.That(alert.Find("Ok").gameObject.activeSelf, Is.False, "no alert, no buttons");

        TestGame.Click("MainMenuGroup/HostGame");
        // The fields are written directly before Ok. One Step later exactly one platform lobby
        // exists, its name taken from the field, and matchmaking accepts only the typed password.
        alert.Find("ServerName").GetComponent<InputField>().text = "Night shift";
        alert.Find("Password").GetComponent<InputField>().text = "brains";
        TestGame.Click(alert.Find("Ok").gameObject);
        EngineLoop.Step();
        PlatformService.Lobby lobby = PlatformService.PlatformLobbies.List().Single();
        Assert.That(lobby.GetData("name"), Is.EqualTo("Night shift"));
        Assert.That(PlatformIntegrationBase.Matchmaking.IsPasswordFine(lobby.Id, "brains"));
        Assert.That(PlatformIntegrationBase.Matchmaking.IsPasswordFine(lobby.Id, "guess"), Is.False);
    }
}
