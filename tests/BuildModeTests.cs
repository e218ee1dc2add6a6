/*
 * Drives build mode as a player would, through simulated keys, a simulated mouse position and UI
 * events. It then checks the results on the building manager, the HUD's build screen and the
 * player's cash. SetUp starts a fresh session and finds the level's build requester and the wall
 * placement. Most tests then call ToBuildPhase, open build mode and pick an icon, and place by
 * aiming at a ground point and pressing the interact key through ClickAt. TearDown closes build
 * mode if a test left it open, then resets the input.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>Build mode through the level's requester: its key, the mouse aiming onto the ground, the interact and cancel keys.</summary>
public class BuildModeTests
{
    /// <summary>
    /// All three are looked up again by SetUp before every test, so nothing carries over between
    /// tests.
    /// </summary>
    ZS_PlayerControl player;
    ZS_NewInputSystemRequesterBuilding buildMode;
    ZS_Placement wall;

    [SetUp]
    public void SetUp()
    {
        player = TestGame.StartSession();
        // IsTop on this requester is what the tests read as build mode holding the input.
        buildMode = Object.FindObjectOfType<ZS_NewInputSystemRequesterBuilding>();
        wall = Resources.Load<ZS_Placement>("Buildings/WallPlacement");
    }

    [TearDown]
    public void TearDown()
    {
        // Build mode left as the player leaves it: the next test's reset would drop it without its exit.
        if (buildMode != null && buildMode.IsTop) TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        // Runs after the closing key press above, so no simulated key or mouse state from this
        // test reaches the next one.
        Input.ResetInputState();
    }

    /// <summary>The level's starting zombies killed: the build phase follows.</summary>
    public static void ToBuildPhase()
    {
        // Waits for exactly two living zombies, the level's starting ones, then calls Remove on
        // every zombie found, including any already dead.
        TestGame.RunUntil(() => Object.FindObjectsOfType<ZS_ZombieController>().Count(z => !z.Health.IsDead) == 2, "the starting zombies");
        foreach (var z in Object.FindObjectsOfType<ZS_ZombieController>()) z.Health.Remove();
        // The wave system must reach BuildPhase by itself once no zombie is left. The extra Step
        // gives callers one frame already run in that phase.
        TestGame.RunUntil(() => ZS_WaveSystemClient.Instance.CurrentWaveState == EWaveState.BuildPhase, "the build phase");
        EngineLoop.Step();
    }

    /// <summary>The build mode's screen in the HUD's player UI.</summary>
    public static Transform Screen => Object.FindObjectOfType<ZS_HUDManager>().GetComponentInChildren<ZS_BuildModeManagerUI>(true).transform;

    /// <summary>A click on the placeable's icon in the build mode's list.</summary>
    public static void ClickIcon(ZS_Placement placement)
    {
        // The icons are made in the screen's first frame.
        EngineLoop.Step();
        // Transform.Find gives null if no child is named Item_ plus the placement's name, so the
        // lookup only works once the icons exist.
        ShopSessionTests.Click(Screen.Find("Build/Items/Item_" + placement.PlacementName));
    }

    /// <summary>The mouse on the screen point where the build camera sees the given ground point.</summary>
    public static void Aim(Vector3 ground)
    {
        // WorldToScreenPoint maps through the build camera, so the camera must already sit over
        // the build rig. That is why callers run frames after opening build mode and before
        // aiming.
        Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(ground));
    }

    [Test]
    public void TheKeyOpensBuildModeItsIconAndTheMousePlaceWallsAndTheUpgradeMenuRepairsAndSellsOne()
    {
        ToBuildPhase();
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        Assert.That(buildMode.IsTop, Is.True, "build mode takes the input");
        ClickIcon(wall);
        // One icon per entry of ZS_GlobalList.GetAllPlaceables, so each placeable in that list
        // needs an icon.
        Assert.That(Screen.Find("Build/Items").GetComponentsInChildren<ZS_BuildModeItemListElementUI>(), Has.Length.EqualTo(ZS_GlobalList.GetAllPlaceables().Length), "an icon for each placeable");
        // The pointer-enter event goes straight to the icon rather than through a raycast, so only
        // the icon's own handlers run.
        ExecuteEvents.Execute(Screen.Find("Build/Items/Item_" + wall.PlacementName).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        Assert.That(Screen.Find("Build/Tooltip/Price").GetComponent<Text>().text, Is.EqualTo("$100"), "the hovered icon's tooltip");
        EngineLoop.RunFrames(30);
        var first = new Vector3(4.5f, 0, 6.5f);
        ClickAt(first);
        // The first recorded error is the failure message, so a refused placement shows its cause.
        Assert.That(ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)first), Is.Not.Null, TestGame.Errors.FirstOrDefault());
        // The rotate key turns the held wall a quarter before the second is placed.
        Aim(new Vector3(10.5f, 0, 6.5f));
        EngineLoop.Step();
        TestGame.Press(ControlsSettings.ControlType.RotateBuilding);
        EngineLoop.RunFrames(30);
        ClickAt(new Vector3(10.5f, 0, 6.5f));
        var second = ZS_BuildingManager.GetBuildingAtPosition(new ZS_Vector3(10.5f, 0, 6.5f));
        // eulerAngles.y lies in 0 to 360, so a quarter turn reads as 90 (for example 0 then 90) or
        // as -270 (270 then 0); both are accepted within 0.01.
        Assert.That(second.transform.eulerAngles.y - ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)first).transform.eulerAngles.y, Is.EqualTo(90).Within(0.01f).Or.EqualTo(-270).Within(0.01f));

        // The cancel mouse button puts the wall away; a click then picks a building for the upgrade menu.
        TestGame.Press(ControlsSettings.ControlType.CancelBuildingMode);
        ClickAt(new Vector3(10.5f, 0, 6.5f));
        var menu = Screen.Find("Build/UpgradeMenu/Panel");
        Assert.That(menu.gameObject.activeInHierarchy, Is.True, "the upgrade menu shows the building");
        // The || is false only when both buttons are non-interactable.
        Assert.That(menu.Find("Move").GetComponent<Button>().interactable || menu.Find("Rotate").GetComponent<Button>().interactable, Is.False, "its move and rotate buttons stay off, as their code sets");
        second.Health.TakeDamage(null, 50, ZS_Vector3.zero, EDamageType.Unknown);
        Assert.That(Screen.Find("Build/UpgradeMenu/Health").GetComponent<Scrollbar>().size, Is.EqualTo(0.75f), "the menu's health bar follows the hit: 150 of the wall's 200");
        // Cash is read before each click, so the repair and the sale are each judged on their own
        // change.
        float cash = ZS_GameManagerClient.Instance.CurrentPlayer.cash;
        ShopSessionTests.Click(menu.Find("Repair"));
        Assert.That(second.Health.Health, Is.EqualTo(second.Health.MaxHealth));
        Assert.That((float)ZS_GameManagerClient.Instance.CurrentPlayer.cash, Is.LessThan(cash));
        cash = ZS_GameManagerClient.Instance.CurrentPlayer.cash;
        ShopSessionTests.Click(menu.Find("Sell"));
        EngineLoop.Step();
        // The test uses == rather than Is.Null because UnityEngine.Object's overloaded equality
        // reports a destroyed object as null while the C# reference is still set.
        Assert.That(second == null, Is.True, "the sold wall is gone");
        Assert.That((float)ZS_GameManagerClient.Instance.CurrentPlayer.cash, Is.GreaterThan(cash));

        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        Assert.That(buildMode.IsTop, Is.False, "the key leaves build mode");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void TheDragBuiltLaserFenceCanBeChosen()
    {
        ToBuildPhase();
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        // Only that choosing the laser fence and aiming with it raise no error is checked; nothing
        // is placed.
        ClickIcon(Resources.Load<ZS_Placement>("Buildings/LaserPlacement"));
        Aim(new Vector3(4.5f, 0, 6.5f));
        EngineLoop.RunFrames(30);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void PlacingATurretShowsItsRangeAndTheBuildGridWhichGoWithBuildMode()
    {
        ToBuildPhase();
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        ClickIcon(Resources.Load<ZS_Placement>("Buildings/TurretPlacement"));
        Aim(new Vector3(4.5f, 0, 6.5f));
        EngineLoop.RunFrames(70);
        // Single throws unless exactly one placement building is active, so this also checks that
        // only the held turret is out.
        var held = Object.FindObjectsOfType<ZS_PlacementBuilding>().Single(p => p.gameObject.activeInHierarchy);
        var range = Object.FindObjectsOfType<ZS_SphereMesh>().Single(r => r.gameObject.activeInHierarchy);
        Mesh wedge = range.GetComponent<MeshFilter>().sharedMesh;
        // The farthest range-mesh vertex from the centre in the XZ plane gives the drawn radius.
        Assert.That(wedge.vertices.Max(v => new Vector2(v.x, v.z).magnitude), Is.EqualTo(12f).Within(0.01f), "its 12 m search distance");
        Assert.That(range.transform.position, Is.EqualTo(held.transform.position), "on the held turret");
        var grid = Object.FindObjectOfType<ZS_BuildingManagerGrid>();
        // A local function, so the chunks are read afresh at each call; chunks whose mesh is null
        // are left out.
        MeshFilter[] chunks() => grid.GetComponentsInChildren<MeshFilter>().Where(c => c.sharedMesh != null).ToArray();
        // A 100 x 100 grid of one-metre cells has 101 x 101 = 10201 corners. A 4 x 4 no-build
        // block removes only its 3 x 3 = 9 inner corners, since its edge corners still touch
        // buildable cells, which leaves 10192. Distinct merges corners that neighbouring chunks
        // share.
        Assert.That(chunks().SelectMany(c => c.sharedMesh.vertices).Distinct().Count(), Is.EqualTo(101 * 101 - 3 * 3), "the corners of the level's 100 x 100 one-metre cells but the no-build zone's 4 x 4");

        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        EngineLoop.RunFrames(70);
        Assert.That(range.gameObject.activeInHierarchy, Is.False, "the range goes with the held turret");
        // Without includeInactive, GetComponentsInChildren counts only active children, so empty
        // means no active chunk remains.
        Assert.That(grid.GetComponentsInChildren<MeshFilter>(), Is.Empty, "the grid faded out");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void NoWallGoesUpInTheLevelsNoBuildZone()
    {
        ToBuildPhase();
        OpenWithWall();
        // Cell centres lie on half metres: (-10.5, 10.5) is inside the zone and (-6.5, 10.5), four
        // cells over, is outside it.
        ClickAt(new Vector3(-10.5f, 0, 10.5f));
        Assert.That(ZS_BuildingManager.GetBuildingAtPosition(new ZS_Vector3(-10.5f, 0, 10.5f)), Is.Null, "inside the zone");
        ClickAt(new Vector3(-6.5f, 0, 10.5f));
        Assert.That(ZS_BuildingManager.GetBuildingAtPosition(new ZS_Vector3(-6.5f, 0, 10.5f)), Is.Not.Null, "beside it");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void TheLevelsInitialBuildingStandsWhenTheGameStarts()
    {
        // No ToBuildPhase here: the building must already stand once SetUp's session has started.
        var spikes = ZS_BuildingManager.GetBuildingAtPosition(new ZS_Vector3(-14.5f, 0, -14.5f));
        Assert.That(spikes, Is.InstanceOf<ZS_BuildingDamaging>());
        Assert.That(spikes.PlacementPrefab.PlacementName, Is.EqualTo(Resources.Load<ZS_Placement>("Buildings/SpikesPlacement").PlacementName));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void APropGivesWayToAWallBuiltOnIt()
    {
        ToBuildPhase();
        GameObject bench = Object.FindObjectOfType<ZS_ReplaceableProps>().gameObject;
        OpenWithWall();
        // The prop's own position picks the cell, so the wall must go up on the cell the prop
        // occupies.
        ClickAt(bench.transform.position);
        Assert.That(ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)bench.transform.position), Is.Not.Null);
        // The prop is checked as deactivated, not destroyed, so the object is still found through
        // its reference.
        Assert.That(bench.activeSelf, Is.False, "the bench is cleared away");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    /// <summary>Build mode opened with its key and the wall's icon clicked.</summary>
    void OpenWithWall()
    {
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        ClickIcon(wall);
        // The camera moves over to the build rig.
        EngineLoop.RunFrames(30);
    }

    /// <summary>The mouse on a ground point, then the interact key.</summary>
    public static void ClickAt(Vector3 ground)
    {
        Aim(ground);
        // One Step lets a frame read the new mouse position before the interact key is pressed.
        EngineLoop.Step();
        TestGame.Press(ControlsSettings.ControlType.InteractBuildingMode);
    }

    [Test]
    public void BuildModeOpensOnlyInTheBuildPhaseAndShutsWhenTheCountdownStarts()
    {
        TestGame.RunUntil(() => ZS_GameManagerClient.Instance.IsGameStarted, "the game started");
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        // The key is pressed while the starting zombies still live, and build mode must stay shut.
        Assert.That(buildMode.IsTop, Is.False, "not while the starting zombies are about");

        ToBuildPhase();
        OpenWithWall();
        Assert.That(buildMode.IsTop, Is.True);
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        Assert.That(buildMode.IsTop, Is.False, "the key closes it again");

        OpenWithWall();
        // Single also checks that exactly one placement preview is active while build mode holds
        // the wall.
        var preview = Object.FindObjectsOfType<ZS_Placement>().Single(p => p.gameObject.activeInHierarchy);
        TestGame.Press(ControlsSettings.ControlType.ReadyPlayer);
        // The wave state is read straight after the key press, with no frame run in between.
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
        // The level's initial building stands already.
        int initial = manager.BuildingCount();
        // Removing the balance minus 50 leaves exactly 50, whatever the session started with.
        ZS_GameManagerClient.Instance.CashRemove(local, ZS_GameManagerClient.Instance.CurrentPlayer.cash - new ZS_ResourceCash(50));
        ClickAt(new Vector3(2.5f, 0, 2.5f));
        Assert.That(manager.BuildingCount(), Is.EqualTo(initial + 0), "50 does not cover the list price of 100");

        // 50 plus 50 makes 100, the wall's price, so the next click must succeed and spend all of
        // it.
        ZS_GameManagerClient.Instance.CashAdd(local, new ZS_ResourceCash(50));
        ClickAt(new Vector3(2.5f, 0, 2.5f));
        Assert.That(manager.BuildingCount(), Is.EqualTo(initial + 1), "exactly the price is enough");
        // The same cell again: refused because it is occupied.
        ClickAt(new Vector3(2.5f, 0, 2.5f));
        Assert.That(manager.BuildingCount(), Is.EqualTo(initial + 1), "the cell is taken");
        // 200 covers two more walls at 100 each. So when the wall at 10.5 is refused, the cause is
        // the limit and not cash: the wall at 6.5 makes two, and a third is not allowed.
        ZS_GameManagerClient.Instance.CashAdd(local, new ZS_ResourceCash(200));
        ClickAt(new Vector3(6.5f, 0, 2.5f));
        ClickAt(new Vector3(10.5f, 0, 2.5f));
        Assert.That(manager.BuildingCount(), Is.EqualTo(initial + 2), "two walls at most");
        Assert.That(ZS_BuildingManager.GetBuildingAtPosition(new ZS_Vector3(10.5f, 0, 2.5f)), Is.Null);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    /// <summary>A wall placed in the build phase with the build mode's icon and the mouse, 50 of its health taken.</summary>
    ZS_BuildingBase DamagedWall(Vector3 position)
    {
        ToBuildPhase();
        OpenWithWall();
        ClickAt(position);
        var building = ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)position);
        // Unheal takes 50 of the wall's 200, leaving 150, which the repair and sell prices below
        // are worked from.
        building.Health.Unheal(50);
        return building;
    }

    [Test]
    public void RepairAllShowsWhatTheLevelsDamagedBuildingsCostAndRepairsThem()
    {
        var position = new Vector3(2.5f, 0, 2.5f);
        var building = DamagedWall(position);

        var repairAll = Screen.Find("Build/RepairAll").GetComponent<ZS_BuildModeExtraRepair>();
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(repairAll.gameObject, data, ExecuteEvents.pointerEnterHandler);
        var tooltip = Object.FindObjectOfType<ZS_TooltipManager>().GetComponentInChildren<Text>(true);
        // A quarter of the health is missing, 50 of 200, and a quarter of the 100 price is 25.
        Assert.That(tooltip.text, Is.EqualTo("Repair all: $25"));

        float cash = ZS_GameManagerClient.Instance.CurrentPlayer.cash;
        ExecuteEvents.Execute(repairAll.gameObject, data, ExecuteEvents.pointerClickHandler);
        EngineLoop.Step();
        Assert.That(building.Health.Health, Is.EqualTo(200));
        Assert.That((float)ZS_GameManagerClient.Instance.CurrentPlayer.cash, Is.EqualTo(cash - 25));
        // Leaving and re-entering makes the tooltip be written again; it then reads $0 because
        // nothing is damaged any more.
        ExecuteEvents.Execute(repairAll.gameObject, data, ExecuteEvents.pointerExitHandler);
        ExecuteEvents.Execute(repairAll.gameObject, data, ExecuteEvents.pointerEnterHandler);
        Assert.That(tooltip.text, Is.EqualTo("Repair all: $0"));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void TheSellButtonShowsTheHealthShareOfTheSpendInFullOnlyOnTheWaveBuiltAndAClickSells()
    {
        var position = new Vector3(2.5f, 0, 2.5f);
        var building = DamagedWall(position);

        // After the Sell button, aiming at the wall shows its sale price in the build mode's
        // floating tooltip.
        ShopSessionTests.Click(Screen.Find("Build/Sell"));
        Aim(position);
        EngineLoop.Step();
        var tooltip = buildMode.GetComponentInChildren<ZS_FloatingTooltip>(true).GetComponentInChildren<Text>(true);
        Assert.That(tooltip.text, Is.EqualTo("$75"), "the health's share of the 100 spent");
        // As if it had stood since wave 5: three quarters, rounded up.
        typeof(ZS_PlaceableObject).GetProperty("WaveBuiltOn").SetValue(building, 5);
        EngineLoop.Step();
        // 75 x 0.75 = 56.25, rounded up to 57.
        Assert.That(tooltip.text, Is.EqualTo("$57"));
        float cash = ZS_GameManagerClient.Instance.CurrentPlayer.cash;
        TestGame.Press(ControlsSettings.ControlType.InteractBuildingMode);
        EngineLoop.Step();
        Assert.That(building == null, Is.True, "the sold wall is gone");
        Assert.That((float)ZS_GameManagerClient.Instance.CurrentPlayer.cash, Is.EqualTo(cash + 57));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void AWallTurnedAcrossAnotherUpgradesItIntoACorner()
    {
        ToBuildPhase();
        OpenWithWall();
        var position = new Vector3(2.5f, 0, 2.5f);
        ClickAt(position);
        var old = ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)position);
        // The second click, at the same spot and rotation, must leave the very same object in
        // place; SameAs compares references.
        ClickAt(position);
        Assert.That(ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)position), Is.SameAs(old), "a parallel wall makes no corner");

        // Turned a quarter, the third wall crosses the first, which is replaced by a corner.
        TestGame.Press(ControlsSettings.ControlType.RotateBuilding);
        EngineLoop.RunFrames(30);
        ClickAt(position);
        EngineLoop.Step();
        var corner = ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)position);
        Assert.That(old == null, Is.True);
        Assert.That(corner.name, Does.StartWith("WallCorner"));
        Assert.That(corner.Health.Health, Is.EqualTo(300));
        // The two walls became one building.
        Assert.That(ZS_BuildingManager.Instance.BuildingCount(), Is.EqualTo(2), "the corner and the level's initial building");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void AGateStartsClosedAndOpensAndClosesWhenUsed()
    {
        ToBuildPhase();
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        ClickIcon(Resources.Load<ZS_Placement>("Buildings/GatePlacement"));
        EngineLoop.RunFrames(30);
        var position = new Vector3(1.5f, 0, 2.5f);
        ClickAt(position);
        var gate = (ZS_BuildingGate)ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)position);
        var open = gate.transform.Find("Open").gameObject;
        var closed = gate.transform.Find("Closed").gameObject;
        // The expression is false only when Open is inactive and Closed is active.
        Assert.That(open.activeSelf || !closed.activeSelf, Is.False, "a new gate is closed");
        Assert.That(gate.GetBuildingStatus(), Is.EqualTo("Closed"));

        // The toggle key closes build mode, so the interactions below act on the gate itself.
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        BuildingsTests.AimAndInteract(position + Vector3.up);
        Assert.That(open.activeSelf && !closed.activeSelf, Is.True);
        Assert.That(gate.GetBuildingStatus(), Is.EqualTo("Open"));
        BuildingsTests.AimAndInteract(position + Vector3.up);
        Assert.That(open.activeSelf || !closed.activeSelf, Is.False);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
