using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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
    public void TearDown()
    {
        // Build mode left as the player leaves it: the next test's reset would drop it without its exit.
        if (buildMode != null && buildMode.IsTop) Press(ControlsSettings.ControlType.ToggleBuildMode);
        Input.ResetInputState();
    }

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

    /// <summary>Build mode opened with its key and the wall chosen as its icon does.</summary>
    void OpenWithWall()
    {
        Press(ControlsSettings.ControlType.ToggleBuildMode);
        ZS_IOnBuildingIconPressedHelper.Call(wall);
        // The camera moves over to the build rig.
        EngineLoop.RunFrames(30);
    }

    /// <summary>The mouse on a ground point, then the interact key.</summary>
    static void ClickAt(Vector3 ground)
    {
        Aim(ground);
        EngineLoop.Step();
        Press(ControlsSettings.ControlType.InteractBuildingMode);
    }

    [Test]
    public void BuildModeOpensOnlyInTheBuildPhaseAndShutsWhenTheCountdownStarts()
    {
        TestGame.RunUntil(() => ZS_GameManagerClient.Instance.IsGameStarted, "the game started");
        Press(ControlsSettings.ControlType.ToggleBuildMode);
        Assert.That(buildMode.IsTop, Is.False, "not while the starting zombies are about");

        ToBuildPhase();
        OpenWithWall();
        Assert.That(buildMode.IsTop, Is.True);
        Press(ControlsSettings.ControlType.ToggleBuildMode);
        Assert.That(buildMode.IsTop, Is.False, "the key closes it again");

        OpenWithWall();
        var preview = Object.FindObjectsOfType<ZS_Placement>().Single(p => p.gameObject.activeInHierarchy);
        Press(ControlsSettings.ControlType.ReadyPlayer);
        Assert.That(ZS_WaveSystemClient.Instance.CurrentWaveState, Is.EqualTo(EWaveState.StartingWavePhase));
        Assert.That(buildMode.IsTop, Is.False, "the countdown ends build mode");
        Assert.That(preview.gameObject.activeInHierarchy, Is.False, "and puts its preview away");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void AWallNeedsCashForItsPriceAFreeCellAndRoomUnderItsLimit()
    {
        ToBuildPhase();
        OpenWithWall();
        var manager = ZS_BuildingManager.Instance;
        var local = ZS_ServerManagment.Instance.GetCurrentPlayer(true);
        ZS_GameManagerClient.Instance.CashRemove(local, ZS_GameManagerClient.Instance.CurrentPlayer.cash - new ZS_ResourceCash(50));
        ClickAt(new Vector3(2.5f, 0, 2.5f));
        Assert.That(manager.BuildingCount(), Is.EqualTo(0), "50 does not cover the list price of 100");

        ZS_GameManagerClient.Instance.CashAdd(local, new ZS_ResourceCash(50));
        ClickAt(new Vector3(2.5f, 0, 2.5f));
        Assert.That(manager.BuildingCount(), Is.EqualTo(1), "exactly the price is enough");
        ClickAt(new Vector3(2.5f, 0, 2.5f));
        Assert.That(manager.BuildingCount(), Is.EqualTo(1), "the cell is taken");
        ZS_GameManagerClient.Instance.CashAdd(local, new ZS_ResourceCash(200));
        ClickAt(new Vector3(6.5f, 0, 2.5f));
        ClickAt(new Vector3(10.5f, 0, 2.5f));
        Assert.That(manager.BuildingCount(), Is.EqualTo(2), "two walls at most");
        Assert.That(ZS_BuildingManager.GetBuildingAtPosition(new ZS_Vector3(10.5f, 0, 2.5f)), Is.Null);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void RepairAllShowsWhatTheLevelsDamagedBuildingsCostAndRepairsThem()
    {
        ToBuildPhase();
        OpenWithWall();
        var position = new Vector3(2.5f, 0, 2.5f);
        ClickAt(position);
        var building = ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)position);
        building.Health.Unheal(50);

        var repairAll = Object.FindObjectOfType<ZS_BuildModeExtraRepair>();
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(repairAll.gameObject, data, ExecuteEvents.pointerEnterHandler);
        var tooltip = Object.FindObjectOfType<ZS_TooltipManager>().GetComponentInChildren<Text>(true);
        Assert.That(tooltip.text, Is.EqualTo("Repair all: $25"));

        float cash = ZS_GameManagerClient.Instance.CurrentPlayer.cash;
        ExecuteEvents.Execute(repairAll.gameObject, data, ExecuteEvents.pointerClickHandler);
        EngineLoop.Step();
        Assert.That(building.Health.Health, Is.EqualTo(200));
        Assert.That((float)ZS_GameManagerClient.Instance.CurrentPlayer.cash, Is.EqualTo(cash - 25));
        ExecuteEvents.Execute(repairAll.gameObject, data, ExecuteEvents.pointerExitHandler);
        ExecuteEvents.Execute(repairAll.gameObject, data, ExecuteEvents.pointerEnterHandler);
        Assert.That(tooltip.text, Is.EqualTo("Repair all: $0"));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
