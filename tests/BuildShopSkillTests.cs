using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

public class SkillTests
{
    [SetUp]
    public void SetUp()
    {
        TestGame.Boot();
    }

    static ZS_SkillBase Base => ZS_SkillManager.GetSkill(0, 0);
    static ZS_SkillBase Health => ZS_SkillManager.GetSkill(0, 1);

    [Test]
    public void TheSkillTreeScreenShowsEverySkillAndLearnsOneWithXPThatIsSavedOnBack()
    {
        MainMenuTests.BootToMenu();
        MainMenuTests.Click("MainMenuGroup/SkillTree");
        EngineLoop.Step();
        Transform grid = MainMenuTests.Menu("SkillTreeGroup/Section/Grid").transform;
        var shown = grid.GetComponentsInChildren<ZS_SkillTreeGridElement>().Select(e => e.Skill).ToArray();
        Assert.That(shown, Is.EquivalentTo(ZS_SkillManager.GetClassSkills(0)));
        Assert.That(shown.Select(skill => skill.name), Is.EquivalentTo(new[] { "Base", "Health", "Berserk", "Drone", "Invulnerability" }));

        // Rows count from the top: Health, at (1, 1), is the element one row under the base skill's.
        MainMenuTests.Click(grid.Find("element_1_4").gameObject);
        Assert.That(MainMenuTests.Menu("SkillTreeGroup/Description/BuyActive").activeSelf, Is.False, "no points without XP");
        MainMenuTests.Click("SkillTreeGroup/Section/GiveXP");
        Assert.That(MainMenuTests.Menu("SkillTreeGroup/Section/Points").GetComponent<Text>().text, Is.EqualTo("1"));
        MainMenuTests.Click("SkillTreeGroup/Description/BuyActive/Buy");
        Assert.That(ZS_SkillManager.GetPlayerSkillContainer().GetLevel(Health), Is.EqualTo(1));
        Assert.That(grid.Find("element_1_4/Level/Text").GetComponent<Text>().text, Is.EqualTo("1/3"));
        MainMenuTests.Click("SkillTreeGroup/Back");

        var loaded = new ZS_SkillContainer();
        Assert.That(loaded.Load(), Is.True);
        Assert.That(loaded.GetLevel(Health), Is.EqualTo(1));
        Assert.That(loaded.GetTotalXP(0), Is.EqualTo(100));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void LevelsFollowTheXPTableAndXPStopsAtWhatTheTreeCanSpend()
    {
        // Table 100, 200, 300...: level 1 at 100, level 2 at 300, level 3 at 600.
        Assert.That(ZS_SkillContainer.GetLevelForXP(99), Is.EqualTo(0));
        Assert.That(ZS_SkillContainer.GetLevelForXP(300), Is.EqualTo(2));
        Assert.That(ZS_SkillContainer.GetXPLeft(350), Is.EqualTo(50));

        // Base skill: 1 buyable level, Health 3, Berserk 2, Drone 1, Invulnerability 2, so 9 levels = 4500 XP at most.
        var container = ZS_SkillManager.InitDefault();
        container.XPGained(0, 5000);
        Assert.That(container.GetTotalXP(0), Is.EqualTo(4500));
        container.XPGained(10, 50);
        Assert.That(container.GetTotalXP(), Is.EqualTo(4500), "an out-of-range class gains nothing");
    }

    [Test]
    public void SkillsNeedTheirDependencyAndStopAtMaxLevel()
    {
        var container = new ZS_SkillContainer();
        container.XPGained(0, 1000);
        Assert.That(Health.CanBeUpgraded(container), Is.False, "the base skill is not unlocked");
        container.Upgrade(Base);
        for (int i = 0; i < 3; i++)
        {
            Assert.That(Health.CanBeUpgraded(container), Is.True);
            container.Upgrade(Health);
        }
        Assert.That(Health.IsMaxLevel(container), Is.True);
        Assert.That(Health.CanBeUpgraded(container), Is.False);
    }

    [Test]
    public void LoadingMoreSpentPointsThanEarnedResetsTheClass()
    {
        var container = ZS_SkillManager.InitDefault();
        container.XPGained(0, 100);
        container.Upgrade(Health);
        container.Upgrade(Health);
        container.Save();

        var loaded = new ZS_SkillContainer();
        Assert.That(loaded.Load(), Is.True);
        Assert.That(loaded.GetLevel(Health), Is.EqualTo(0));
        Assert.That(loaded.GetLevel(Base), Is.EqualTo(1), "the default skill comes back after the reset");
    }

    [Test]
    public void AnIncreaseSkillAddsTheValueOfItsLearnedLevel()
    {
        TestGame.StartSession();
        var owner = ZS_GameManagerClient.Instance.CurrentPlayer.connectedPlayer.identity;
        // Max health as the player's body reads it: base 100, Health adds 10, 20, 30 by level.
        object helper = new ZS_Skill_IncreaseHelper(true, 100f);
        typeof(ZS_Skill_IncreaseHelper).GetField("skills", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(helper, new[] { (ZS_Skill_Increase)Health });
        Assert.That(((ZS_Skill_IncreaseHelper)helper).Value(owner), Is.EqualTo(100f), "nothing while the skill is not learned");
        ZS_ServerManagment.Instance.GetSkillContainer(owner).Container.Upgrade(Health);
        Assert.That(((ZS_Skill_IncreaseHelper)helper).Value(owner), Is.EqualTo(110f), "level 1 adds the first entry");
        ZS_SkillManager.Reset();
    }

    [Test]
    public void TheEndOfGameXPBarMeasuresTheCurrentLevel()
    {
        // 150 XP: level 2 shown (100 for the first), 50 of the 200 the second level needs.
        var go = new GameObject("XPGained");
        go.SetActive(false);
        var panel = go.AddComponent<ZS_UIXPGainedFromGame>();
        var bar = new GameObject("Bar").AddComponent<UnityEngine.UI.Scrollbar>();
        var text = new GameObject("XP").AddComponent<UnityEngine.UI.Text>();
        HudTests.SetField(panel, "xpBar", bar);
        HudTests.SetField(panel, "xpText", new ZS_TextObjectUI { format = "{0}/{1}", text = text });
        HudTests.SetField(panel, "levelTextPrefab", new GameObject("Level").AddComponent<UnityEngine.UI.Text>());
        HudTests.SetField(panel, "xpStarted", 150f);
        HudTests.SetField(panel, "activeLevel", int.MinValue);
        typeof(ZS_UIXPGainedFromGame).GetMethod("UpdateStuff", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(panel, new object[] { 0f });
        Assert.That(text.text, Is.EqualTo("50/200"));
        Assert.That(bar.size, Is.EqualTo(0.25f).Within(1e-5f));
    }
}

public class BuildingTests
{
    ZS_BuildingManager manager;
    ZS_Placement wall;
    ZS_ConnectedPlayerObject player;

    [SetUp]
    public void SetUp()
    {
        // The level's own building manager (networked, host side), its area -50..50.
        TestGame.StartSession();
        manager = ZS_BuildingManager.Instance;
        // The local player, as the build mode hands it on.
        player = ZS_ServerManagment.Instance.GetCurrentPlayer(true);
        wall = Resources.Load<ZS_Placement>("Buildings/WallPlacement");
    }

    [Test]
    public void NoBuildingWithinTheRadiusOfAPlayer()
    {
        ZS_GameManagerClient.Instance.CurrentPlayer.connectedPlayer.player.control.transform.position = new Vector3(3, 0, 6);
        var manager = ZS_PlayerManagerClient.Instance;
        Assert.That(manager.CanBuild(new ZS_Vector3(4, 0, 6)), Is.False, "within 2 of the player on the ground");
        Assert.That(manager.CanBuild(new ZS_Vector3(3, 0, 9)), Is.True);
    }

    [Test]
    public void AWallIsPlacedRepairedAndSold()
    {
        var position = new ZS_Vector3(2, 0, 2);
        Assert.That(ZS_BuildingManager.GetPlacementStatus(wall, position, ZS_Vector3.zero), Is.EqualTo(EBuildableStatus.CanBuild));
        manager.UserBuildBuilding(player, wall, position, ZS_Vector3.zero, 0, 0);
        EngineLoop.Step();
        var building = ZS_BuildingManager.GetBuildingAtPosition(position);
        Assert.That(building, Is.Not.Null);
        Assert.That(ZS_BuildingManager.GetPlacementStatus(wall, position, ZS_Vector3.zero), Is.EqualTo(EBuildableStatus.CantBuild));

        // The list price of 100 is charged.
        Assert.That((float)building.MoneySpent, Is.EqualTo(100));
        building.Health.Unheal(50);
        Assert.That(building.Health.Health, Is.EqualTo(150));
        building.Repair(0.5f);
        Assert.That(building.Health.Health, Is.EqualTo(175), "repair heals a share of the missing health");

        building.SellBuilding();
        Assert.That(building.Health.Health, Is.EqualTo(0), "a sold building goes down through its death");
        EngineLoop.Step();
        Assert.That(building == null, Is.True, "a building out of health is removed");
        Assert.That(ZS_BuildingManager.GetPlacementStatus(wall, position, ZS_Vector3.zero), Is.EqualTo(EBuildableStatus.CanBuild));
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void AWallIsUpgradedIntoACornerOnlyAcrossIt()
    {
        // A cell centre: a point on a cell edge snaps to one side or the other with the turn.
        var position = new ZS_Vector3(2.5f, 0, 2.5f);
        manager.UserBuildBuilding(player, wall, position, ZS_Vector3.zero, 0, 0);
        EngineLoop.Step();
        var old = ZS_BuildingManager.GetBuildingAtPosition(position);
        Assert.That(ZS_BuildingManager.GetPlacementStatus(wall, position, new ZS_Vector3(0, 180, 0)), Is.EqualTo(EBuildableStatus.CantBuild), "a parallel wall makes no corner");
        Assert.That(ZS_BuildingManager.GetPlacementStatus(wall, position, new ZS_Vector3(0, 95, 0)), Is.EqualTo(EBuildableStatus.CanUpgradeIntoCorner), "the angle snaps to 90");

        manager.UserBuildBuilding(player, wall, position, new ZS_Vector3(0, 90, 0), 0, 0);
        Assert.That(TestGame.Errors, Is.Empty, "a corner asked through a plain build is refused quietly");
        manager.UserBuildBuildingCorner(player, wall, position, new ZS_Vector3(0, 90, 0), 0, 0);
        EngineLoop.Step();
        var corner = ZS_BuildingManager.GetBuildingAtPosition(position);
        Assert.That(old == null, Is.True);
        Assert.That(corner, Is.Not.Null);
        Assert.That(corner.name, Does.StartWith("WallCorner"));
        Assert.That(corner.transform.eulerAngles.y, Is.EqualTo(90).Within(0.01f));
        Assert.That(corner.Health.Health, Is.EqualTo(300));
        Assert.That(manager.BuildingCount(), Is.EqualTo(1));
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void AGateStartsClosedAndOpensAndClosesWhenUsed()
    {
        var position = new ZS_Vector3(4.5f, 0, 4.5f);
        manager.UserBuildBuilding(player, Resources.Load<ZS_Placement>("Buildings/GatePlacement"), position, ZS_Vector3.zero, 0, 0);
        EngineLoop.Step();
        var gate = (ZS_BuildingGate)ZS_BuildingManager.GetBuildingAtPosition(position);
        var open = gate.transform.Find("Open").gameObject;
        var closed = gate.transform.Find("Closed").gameObject;
        Assert.That(open.activeSelf || !closed.activeSelf, Is.False, "a new gate is closed");
        Assert.That(gate.GetBuildingStatus(), Is.EqualTo("Closed"));

        gate.Interactible.Interact(null);
        Assert.That(open.activeSelf && !closed.activeSelf, Is.True);
        Assert.That(gate.GetBuildingStatus(), Is.EqualTo("Open"));
        gate.Interactible.Interact(null);
        Assert.That(open.activeSelf || !closed.activeSelf, Is.False);
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void SellingRefundsTheHealthShareOfTheSpendInFullOnlyOnTheWaveBuilt()
    {
        var position = new ZS_Vector3(2.5f, 0, 2.5f);
        manager.UserBuildBuilding(player, wall, position, ZS_Vector3.zero, 0, 0);
        var building = ZS_BuildingManager.GetBuildingAtPosition(position);
        building.Health.Unheal(50);
        Assert.That(building.CalculateSellCost(), Is.EqualTo(75));
        Assert.That(building.CalculateRepairCost(), Is.EqualTo(25));
        typeof(ZS_PlaceableObject).GetProperty("WaveBuiltOn").SetValue(building, 5);
        Assert.That(building.CalculateSellCost(), Is.EqualTo(57), "three quarters, rounded up, after the wave it was built on");
    }

    [Test]
    public void PlacementIsRefusedOutsideTheAreaAndPastTheTypeLimit()
    {
        Assert.That(ZS_BuildingManager.GetPlacementStatus(wall, new ZS_Vector3(-53, 0, 2), ZS_Vector3.zero), Is.EqualTo(EBuildableStatus.CantBuild));
        Assert.That(ZS_BuildingManager.GetPlacementStatus(wall, new ZS_Vector3(52, 0, 2), ZS_Vector3.zero), Is.EqualTo(EBuildableStatus.CantBuild));

        manager.UserBuildBuilding(player, wall, new ZS_Vector3(1, 0, 1), ZS_Vector3.zero, 0, 0);
        Assert.That(manager.GetRemainingPlacementLimits(wall.BuildingLimit), Is.EqualTo(1));
        manager.UserBuildBuilding(player, wall, new ZS_Vector3(3, 0, 3), ZS_Vector3.zero, 0, 0);
        Assert.That(manager.IsPlacementLimited(wall), Is.True);
        Assert.That(ZS_BuildingManager.GetPlacementStatus(wall, new ZS_Vector3(5, 0, 5), ZS_Vector3.zero), Is.EqualTo(EBuildableStatus.CantBuild));
        manager.UserBuildBuilding(player, wall, new ZS_Vector3(5, 0, 5), ZS_Vector3.zero, 0, 0);
        Assert.That(manager.BuildingCount(), Is.EqualTo(2));
    }
}

public class ShopTests
{
    [Test]
    public void CashChecksTakeEqualCashAndRefuseLess()
    {
        TestGame.Reset();
        var player = new ZS_GameManagerClient.ConnectedPlayer { cash = new ZS_ResourceCash(100) };
        Assert.That(ZS_ShopSystem.CanBuy(player, 100), Is.True);
        Assert.That(ZS_ShopSystem.CanBuy(player, 101), Is.False);
    }
}
