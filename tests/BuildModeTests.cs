using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>Build mode through the level's requester: its key, the mouse aiming onto the ground, the interact and cancel keys.</summary>
public class BuildModeTests
{
    ZS_PlayerControl player;
    ZS_NewInputSystemRequesterBuilding buildMode;
    ZS_Placement wall;

    [SetUp]
    public void SetUp()
    {
        player = TestGame.StartSession();
        buildMode = Object.FindObjectOfType<ZS_NewInputSystemRequesterBuilding>();
        wall = Resources.Load<ZS_Placement>("Buildings/WallPlacement");
    }

    [TearDown]
    public void TearDown() { Input.ResetInputState(); }

    static KeyCode Key(ControlsSettings.ControlType control) => (KeyCode)GlobalOptionsManager.CurrentOptions.controlsSettings[control].primary.key;

    /// <summary>A key pressed for a frame and released in the next.</summary>
    static void Press(ControlsSettings.ControlType control)
    {
        Input.SetKey(Key(control), true);
        EngineLoop.Step();
        Input.SetKey(Key(control), false);
        EngineLoop.Step();
    }

    /// <summary>The level's starting zombies killed: the build phase follows.</summary>
    static void ToBuildPhase()
    {
        TestGame.RunUntil(() => Object.FindObjectsOfType<ZS_ZombieController>().Count(z => !z.Health.IsDead) == 2, "the starting zombies");
        foreach (var z in Object.FindObjectsOfType<ZS_ZombieController>()) z.Health.Remove();
        TestGame.RunUntil(() => ZS_WaveSystemClient.Instance.CurrentWaveState == EWaveState.BuildPhase, "the build phase");
        EngineLoop.Step();
    }

    /// <summary>The mouse on the screen point where the build camera sees the given ground point.</summary>
    static void Aim(Vector3 ground)
    {
        Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(ground));
    }

    [Test]
    public void TheKeyOpensBuildModeTheMousePlacesTheChosenWallAndCancelLeaves()
    {
        ToBuildPhase();
        Press(ControlsSettings.ControlType.ToggleBuildMode);
        Assert.That(buildMode.IsTop, Is.True, "build mode takes the input");
        ZS_IOnBuildingIconPressedHelper.Call(wall);
        EngineLoop.RunFrames(30);
        var target = new Vector3(4.5f, 0, 6.5f);
        Aim(target);
        EngineLoop.Step();
        Press(ControlsSettings.ControlType.InteractBuildingMode);
        var building = ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)target);
        Assert.That(building, Is.Not.Null, TestGame.Errors.FirstOrDefault());
        Press(ControlsSettings.ControlType.CancelUI);
        Assert.That(buildMode.IsTop, Is.False);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
