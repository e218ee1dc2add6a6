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
        TestGame.Boot();
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_MenuManager>() != null && ZS_GameManagerClient.Instance != null, "the main menu");
        return Object.FindObjectOfType<ZS_MenuManager>();
    }

    /// <summary>The main menu's object at the path under its menu manager.</summary>
    public static GameObject Menu(string path)
    {
        Transform found = Object.FindObjectOfType<ZS_MenuManager>().transform.Find(path);
        Assert.That(found, Is.Not.Null, "the main menu holds " + path);
        return found.gameObject;
    }

    /// <summary>A left click through the event system on whatever handles clicks on the object.</summary>
    public static void Click(GameObject target)
    {
        var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        Assert.That(ExecuteEvents.Execute(target, click, ExecuteEvents.pointerClickHandler), target.name + " takes a click");
    }

    public static void Click(string menuPath) => Click(Menu(menuPath));

    static bool Shown(string group) => Menu(group).activeInHierarchy && Menu(group).GetComponent<CanvasGroup>().alpha > 0f;

    [Test]
    public void EachMainMenuButtonOpensItsScreenAndItsBackButtonReturns()
    {
        BootToMenu();
        Transform camera = Menu("MenuCamera/Camera").transform;
        foreach (var (button, group) in new[] { ("Options", "OptionsGroup"), ("SkillTree", "SkillTreeGroup"), ("Leaderboard", "LeaderboardGroup"), ("Benchmarks", "BenchmarkGroup") })
        {
            Click("MainMenuGroup/" + button);
            EngineLoop.RunFrames(90);
            Assert.That(Shown(group), button);
            Assert.That(Shown("MainMenuGroup"), Is.False, button);
            Assert.That(Vector3.Distance(camera.position, Menu("MenuCamera/Screens").transform.position), Is.LessThan(0.01f), button + ": the camera moves to the screens' view");
            Click(group + "/Back");
            EngineLoop.RunFrames(90);
            Assert.That(Shown("MainMenuGroup"), group + "'s Back");
            Assert.That(Shown(group), Is.False);
            Assert.That(Vector3.Distance(camera.position, Menu("MenuCamera/Main").transform.position), Is.LessThan(0.01f), group + "'s Back: the camera moves back");
        }

        // The paid map's tile stays locked: the platform owns no paid package. The store tiles and the achievements
        // open the platform's pages.
        Assert.That(Menu("MainMenuGroup/DLCMap/Tile").activeSelf);
        Click("MainMenuGroup/DLCMap");
        Click("MainMenuGroup/UpcomingGame");
        Click("MainMenuGroup/Achievements");
        Click("MainMenuGroup/Quit");
        Assert.That(Application.isQuitting);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void HostGameAsksForTheServerNameAndPasswordThatOkHostsWithAndCancelHostsNothing()
    {
        BootToMenu();
        Click("MainMenuGroup/HostGame");
        Transform alert = AlertManager.Instance.transform;
        Assert.That(alert.Find("ServerName").GetComponent<InputField>().text, Is.EqualTo(ZS_MainMenu_HostRoom.GetDefaultServerName()));
        Assert.That(alert.Find("Reset").gameObject.activeSelf, Is.False);
        Click(alert.Find("Cancel").gameObject);
        Assert.That(AlertManager.Instance.CurrentlyShown, Is.False);
        Assert.That(ZS_ServerManagment.Instance, Is.Null);
        Assert.That(alert.Find("Ok").gameObject.activeSelf, Is.False, "no alert, no buttons");

        Click("MainMenuGroup/HostGame");
        alert.Find("ServerName").GetComponent<InputField>().text = "Night shift";
        alert.Find("Password").GetComponent<InputField>().text = "brains";
        Click(alert.Find("Ok").gameObject);
        EngineLoop.Step();
        PlatformService.Lobby lobby = PlatformService.PlatformLobbies.List().Single();
        Assert.That(lobby.GetData("name"), Is.EqualTo("Night shift"));
        Assert.That(PlatformIntegrationBase.Matchmaking.IsPasswordFine(lobby.Id, "brains"));
        Assert.That(PlatformIntegrationBase.Matchmaking.IsPasswordFine(lobby.Id, "guess"), Is.False);
    }
}
