/*
 * Tests the skill tree screen, the XP-to-level table, skill dependencies and save and load, then
 * the build checks for a spot next to a player or outside the level's area. SkillTests boots a
 * fresh game before each test and works on class 0's skills through the static ZS_SkillManager.
 * Each test either drives the menus with clicks or calls a ZS_SkillContainer directly, and the
 * save written by one container is read back by a new one. BuildingTests starts a networked
 * session as host and asks the client player manager and ZS_BuildingManager whether a spot can
 * take a building.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

public class SkillTests
{
    [SetUp]
    public void SetUp()
    {
        // Runs before every test, so each one starts from a newly booted game.
        TestGame.Boot();
    }

    /// <summary>
    /// Base and Health are class 0's skills at indices 0 and 1, looked up through the manager on
    /// every read.
    /// </summary>
    static ZS_SkillBase Base => ZS_SkillManager.GetSkill(0, 0);
    static ZS_SkillBase Health => ZS_SkillManager.GetSkill(0, 1);

    [Test]
    public void TheSkillTreeScreenShowsEverySkillAndLearnsOneWithXPThatIsSavedOnBack()
    {
        MainMenuTests.BootToMenu();
        TestGame.Click("MainMenuGroup/SkillTree");
        EngineLoop.Step();
        Transform grid = TestGame.MenuObject("SkillTreeGroup/Section/Grid").transform;
        // The skills are read off the grid elements the screen actually created, so a skill
        // missing from the screen fails the comparison with the class list.
        var shown = grid.GetComponentsInChildren<ZS_SkillTreeGridElement>().Select(e => e.Skill).ToArray();
        Assert.That(shown, Is.EquivalentTo(ZS_SkillManager.GetClassSkills(0)));
        Assert.That(shown.Select(skill => skill.name), Is.EquivalentTo(new[] { "Base", "Health", "Berserk", "Drone", "Invulnerability", "AutoReload", "Critical" }));

        // Rows count from the top: Health, at (1, 1), is the element one row under the base skill's.
        TestGame.Click(grid.Find("element_1_4").gameObject);
        Assert.That(TestGame.MenuObject("SkillTreeGroup/Description/BuyActive").activeSelf, Is.False, "no points without XP");
        // After this click the Points label reads 1, and the reloaded save holds 100 XP, which is
        // exactly level 1 on the table.
        TestGame.Click("SkillTreeGroup/Section/GiveXP");
        Assert.That(TestGame.MenuObject("SkillTreeGroup/Section/Points").GetComponent<Text>().text, Is.EqualTo("1"));
        TestGame.Click("SkillTreeGroup/Description/BuyActive/Buy");
        Assert.That(ZS_SkillManager.GetPlayerSkillContainer().GetLevel(Health), Is.EqualTo(1));
        // The element's label shows the learned level over Health's maximum of 3.
        Assert.That(grid.Find("element_1_4/Level/Text").GetComponent<Text>().text, Is.EqualTo("1/3"));
        // Leaving the screen is what writes the save that the new container loads below.
        TestGame.Click("SkillTreeGroup/Back");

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
        // 300 is 100 + 200, so it lands exactly on level 2.
        Assert.That(ZS_SkillContainer.GetLevelForXP(300), Is.EqualTo(2));
        // 350 is level 2, reached at 300, with 50 XP carried toward level 3.
        Assert.That(ZS_SkillContainer.GetXPLeft(350), Is.EqualTo(50));

        // Base skill: 1 buyable level, Health 3, Berserk 2, Drone 1, Invulnerability 2, AutoReload 2, Critical 3, so 14 levels
        // = 9000 XP at most (past the table's end each level takes its last step, 900).
        var container = ZS_SkillManager.InitDefault();
        container.XPGained(0, 20000);
        Assert.That(container.GetTotalXP(0), Is.EqualTo(9000));
        // Class index 10 is out of range, so the total across all classes stays at 9000.
        container.XPGained(10, 50);
        Assert.That(container.GetTotalXP(), Is.EqualTo(9000), "an out-of-range class gains nothing");
    }

    [Test]
    public void SkillsNeedTheirDependencyAndStopAtMaxLevel()
    {
        var container = new ZS_SkillContainer();
        // 1000 XP covers several levels, so only the missing dependency can block Health.
        container.XPGained(0, 1000);
        Assert.That(Health.CanBeUpgraded(container), Is.False, "the base skill is not unlocked");
        // Learning the base skill is what unlocks Health.
        container.Upgrade(Base);
        // Three upgrades take Health to its maximum level of 3.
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
        // Two Health upgrades against 100 XP, which the table makes worth one level, so the save
        // records more levels spent than earned.
        container.Upgrade(Health);
        container.Upgrade(Health);
        container.Save();

        var loaded = new ZS_SkillContainer();
        // Load still returns true when it resets the class.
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
        // Reflection writes the helper's private skills field so that Health is the only skill it
        // sums.
        typeof(ZS_Skill_IncreaseHelper).GetField("skills", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(helper, new[] { (ZS_Skill_Increase)Health });
        Assert.That(((ZS_Skill_IncreaseHelper)helper).Value(owner), Is.EqualTo(100f), "nothing while the skill is not learned");
        // Value reads the server-side container for this owner, so the upgrade goes there.
        ZS_ServerManagment.Instance.GetSkillContainer(owner).Container.Upgrade(Health);
        Assert.That(((ZS_Skill_IncreaseHelper)helper).Value(owner), Is.EqualTo(110f), "level 1 adds the first entry");
        // Clears the skill manager state changed by the upgrade above.
        ZS_SkillManager.Reset();
    }
}

public class BuildingTests
{
    /// <summary>
    /// The wall placement used by the area checks, loaded again for each test.
    /// </summary>
    ZS_Placement wall;

    [SetUp]
    public void SetUp()
    {
        // The level's own building manager (networked, host side), its area -50..50.
        TestGame.StartSession();
        wall = Resources.Load<ZS_Placement>("Buildings/WallPlacement");
    }

    [Test]
    public void NoBuildingWithinTheRadiusOfAPlayer()
    {
        // Only the player's control transform is moved, and that is the position CanBuild measures
        // from.
        ZS_GameManagerClient.Instance.CurrentPlayer.connectedPlayer.player.control.transform.position = new Vector3(3, 0, 6);
        var manager = ZS_PlayerManagerClient.Instance;
        // (4, 0, 6) is 1 away from the player; (3, 0, 9) is 3 away, which is outside the radius of
        // 2.
        Assert.That(manager.CanBuild(new ZS_Vector3(4, 0, 6)), Is.False, "within 2 of the player on the ground");
        Assert.That(manager.CanBuild(new ZS_Vector3(3, 0, 9)), Is.True);
    }

    [Test]
    public void PlacementIsRefusedOutsideTheArea()
    {
        // An x of -53 or 52 lies beyond the -50..50 area, while (2.5, 2.5) lies inside it; every
        // check uses zero rotation.
        Assert.That(ZS_BuildingManager.GetPlacementStatus(wall, new ZS_Vector3(-53, 0, 2), ZS_Vector3.zero), Is.EqualTo(EBuildableStatus.CantBuild));
        Assert.That(ZS_BuildingManager.GetPlacementStatus(wall, new ZS_Vector3(52, 0, 2), ZS_Vector3.zero), Is.EqualTo(EBuildableStatus.CantBuild));
        Assert.That(ZS_BuildingManager.GetPlacementStatus(wall, new ZS_Vector3(2.5f, 0, 2.5f), ZS_Vector3.zero), Is.EqualTo(EBuildableStatus.CanBuild));
    }
}
