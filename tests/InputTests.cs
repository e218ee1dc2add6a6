/*
 * Checks that an alert opened from the main menu takes input priority over the menu, and that the
 * configured cancel key closes it without hosting a game. Each test boots the game first, and
 * TearDown resets input state so that a key still held does not carry into the next test.
 */
using NUnit.Framework;
using UnityEngine;

public class InputTests
{
    [SetUp]
    public void SetUp() { TestGame.Boot(1); }

    [TearDown]
    public void TearDown() { Input.ResetInputState(); }

    [Test]
    public void AnAlertTakesTheInputFromTheMainMenuAndItsCancelKeyClosesIt()
    {
        MainMenuTests.BootToMenu();
        var menu = Object.FindObjectOfType<ZS_NewInputSystemRequesterMainMenu>();
        Assert.That(menu.IsTop);

        // Host game asks for the server's name in an alert.
        TestGame.Click("MainMenuGroup/HostGame");
        EngineLoop.Step();
        Assert.That(menu.IsTop, Is.False, "the alert ranks above the main menu");

        // The cancel key is read from the current options, so the test follows whatever binding is
        // configured rather than a fixed key.
        var cancel = GlobalOptionsManager.CurrentOptions.controlsSettings[ControlsSettings.ControlType.CancelUI].primary.key;
        Input.SetKey((KeyCode)cancel, true);
        EngineLoop.Step();
        EngineLoop.Step();
        Assert.That(AlertManager.Instance.CurrentlyShown, Is.False);
        Assert.That(ZS_ServerManagment.Instance, Is.Null, "cancelled: no game hosted");
        Assert.That(menu.IsTop, "back to the main menu once the alert is gone");
        Assert.That(TestGame.Errors, Is.Empty);
    }
}
