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
        // The main menu's requester, as the main menu scene holds it.
        var menu = new GameObject("MainMenu").AddComponent<ZS_NewInputSystemRequesterMainMenu>();
        EngineLoop.Step();
        Assert.That(menu.IsTop);

        bool cancelled = false;
        AlertManager.Show("Title", "Body", AlertBase.ButtonsToShow.OkCancel, () => cancelled = true);
        EngineLoop.Step();
        Assert.That(menu.IsTop, Is.False, "the alert ranks above the main menu");

        var cancel = GlobalOptionsManager.CurrentOptions.controlsSettings[ControlsSettings.ControlType.CancelUI].primary.key;
        Input.SetKey((KeyCode)cancel, true);
        EngineLoop.Step();
        EngineLoop.Step();
        Assert.That(cancelled);
        Assert.That(AlertManager.Instance.CurrentlyShown, Is.False);
        Assert.That(menu.IsTop, "back to the main menu once the alert is gone");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ARequesterWithoutAPriorityIsLoggedAsAnError()
    {
        new GameObject("Unlisted").AddComponent<ZS_NewInputSystemRequester>();
        Assert.That(TestGame.Errors, Has.Some.Contains("Failed to find a priority for [ZS_NewInputSystemRequester]"));
        EngineLoop.Step(); // the boot's error reporting takes the error now, not in a later test
    }
}
