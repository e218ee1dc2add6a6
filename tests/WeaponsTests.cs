using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>The shop's weapons in a running solo session: bought with their tab's button, fired at zombies with the mouse.</summary>
public class WeaponsTests
{
    ZS_PlayerControl player;

    [SetUp]
    public void SetUp()
    {
        player = Aim(TestGame.StartSession());
    }

    /// <summary>The rifle drawn, the mouse kept on a point ahead of the player while the camera settles.</summary>
    public static ZS_PlayerControl Aim(ZS_PlayerControl player)
    {
        TestGame.RunUntil(() => player.ItemSelection.IsCurrentWeaponEquipped(), "the rifle drawn");
        for (int i = 0; i < 30; i++)
        {
            Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(player.transform.position + new Vector3(0, 1.4f, 8)));
            EngineLoop.Step();
        }
        return player;
    }

    [TearDown]
    public void TearDown() => Input.ResetInputState();

    /// <summary>The weapon bought with its tab's button in the build phase, once refused for too little cash, then bought in place of the one held there and drawn.</summary>
    ZS_WeaponBase Buy(string name, string tab)
    {
        var prefab = ZS_GlobalList.GetAllWeapons().First(w => w.name == name);
        Assert.That(prefab.ItemName(), Is.EqualTo(System.Text.RegularExpressions.Regex.Replace(name, "(?<=.)([A-Z])", " $1")), "its English name");
        var slot = tab == "Slot1" ? ZS_ItemSelector.WeaponSlot.Slot_1 : ZS_ItemSelector.WeaponSlot.Slot_2;
        void Click()
        {
            // The tab shown again offers what the cash now covers.
            ShopSessionTests.Tab("UsableItems");
            ShopSessionTests.Tab(tab);
            ShopSessionTests.Click(ShopSessionTests.Buy(prefab));
        }
        PlayerItemsTests.InShop(() =>
        {
            ShopSessionTests.SetCash(prefab.ItemPrice() - 1);
            Click();
            Assert.That(player.ItemSelection.GetWeapon(slot).name, Does.Not.StartWith(name), "too little cash");
            ShopSessionTests.SetCash(prefab.ItemPrice());
            Click();
            // The alert asks first, the bought weapon taking the place of the one held there.
            ShopSessionTests.Click(AlertManager.Instance.transform.Find("Ok"));
            Assert.That(ShopSessionTests.Cash, Is.EqualTo(0));
        });
        var bought = player.ItemSelection.GetWeapon(slot);
        Assert.That(bought.name, Does.StartWith(name));
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() == bought && player.ItemSelection.IsCurrentWeaponEquipped(), name + " drawn");
        // The draw animation plays to its end before the fire.
        EngineLoop.RunFrames(30);
        return bought;
    }

    [Test]
    public void TheMinigunsFireRateRisesWhileTheTriggerIsHeld()
    {
        ZS_WeaponBase minigun = Buy("Minigun", "Slot1");
        // The frames between shots while the trigger is held, until it overheats.
        var gaps = new System.Collections.Generic.List<int>();
        Input.SetKey(KeyCode.Mouse0, true);
        for (int frame = 0, ammo = minigun.Magazine.CurrentAmmo; frame < 90; frame++, EngineLoop.Step())
            if (minigun.Magazine.CurrentAmmo < ammo)
            {
                gaps.Add(frame);
                ammo = minigun.Magazine.CurrentAmmo;
                frame = 0;
            }
        Assert.That(gaps.Count, Is.EqualTo(5));
        Assert.That(gaps[1], Is.GreaterThan(2 * gaps[4]), "it spins up: " + string.Join(", ", gaps));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    /// <summary>A zombie of the given health at the offset from the player.</summary>
    ZS_ZombieController Zombie(Vector3 offset, int health = 100)
    {
        return ZombiesTests.SpawnInSession(EZombieType.ZombieWalking, player.transform.position + offset, health);
    }

    [Test]
    public void TheShotgunsSpreadHitsSeveralZombiesAndItReloadsShellByShell()
    {
        ZS_WeaponBase shotgun = Buy("Shotgun", "Slot1");
        var zombies = new[] { -0.8f, 0f, 0.8f }.Select(x => Zombie(new Vector3(x, 0, 6), 1000)).ToArray();
        PlayerItemsTests.HoldFire();
        Assert.That(zombies.Count(z => z.Health.Health < 1000f), Is.GreaterThan(1), "one shot's pellets spread");
        // They fall, not to end the player while it reloads.
        foreach (var zombie in zombies) zombie.Health.TakeDamage(null, 10000, ZS_Vector3.zero, EDamageType.Unknown);
        var magazine = shotgun.Magazine;
        for (int i = 0; i < 5; i++)
        {
            EngineLoop.RunFrames(50);
            PlayerItemsTests.HoldFire();
        }
        Assert.That(magazine.CurrentAmmo, Is.EqualTo(0));
        int stored = magazine.StoredAmmo;

        // A shell a half second: broken off by drawing the other weapon once two are in, it keeps the two.
        TestGame.Press(ControlsSettings.ControlType.Reload);
        TestGame.RunUntil(() => magazine.CurrentAmmo == 1, "the first shell in");
        EngineLoop.RunFrames(15);
        Assert.That(magazine.CurrentAmmo, Is.EqualTo(1), "one shell at a time");
        TestGame.RunUntil(() => magazine.CurrentAmmo == 2, "the second shell in");
        TestGame.Press(KeyCode.Alpha3);
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeaponSlot() == ZS_ItemSelector.WeaponSlot.Slot_2 && player.ItemSelection.IsCurrentWeaponEquipped(), "the rifle drawn");
        TestGame.Press(KeyCode.Alpha1);
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() == shotgun && player.ItemSelection.IsCurrentWeaponEquipped(), "the shotgun drawn again");
        EngineLoop.RunFrames(60);
        Assert.That(magazine.CurrentAmmo, Is.EqualTo(2));
        Assert.That(magazine.StoredAmmo, Is.EqualTo(stored - 2));
        Assert.That(magazine.IsReloading, Is.False);
        // Reloaded again, it fills up and stops.
        TestGame.Press(ControlsSettings.ControlType.Reload);
        TestGame.RunUntil(() => magazine.CurrentAmmo == 6, "the magazine full");
        EngineLoop.RunFrames(60);
        Assert.That(magazine.IsReloading, Is.False);
        Assert.That(magazine.StoredAmmo, Is.EqualTo(stored - 6));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [TestCase("GrenadeLauncher")]
    [TestCase("RocketLauncher")]
    public void ALaunchersShotExplodesWhereItLandsHurtingAZombieNearItAndNotOneFarOff(string name)
    {
        Buy(name, "Slot1");
        ZS_ZombieController near = Zombie(new Vector3(0, 0, 30)), far = Zombie(new Vector3(0, 0, 60));
        PlayerItemsTests.HoldFire();
        ZS_BulletOnContact shot = null;
        TestGame.RunUntil(() => (shot = Object.FindObjectsOfType<ZS_BulletOnContact>().FirstOrDefault(b => b.gameObject.activeInHierarchy)) != null, "the shot");
        TestGame.RunUntil(() => shot.GetComponent<Rigidbody>().velocity == Vector3.zero, "the shot landing");
        Vector3 landed = shot.transform.position;
        Assert.That(landed.z - player.transform.position.z, Is.GreaterThan(2f), "ahead, where the player aims");
        // Zombies beside where it lies, within its blast radius, and beyond it, held there until it goes off.
        bool Held(bool until)
        {
            near.transform.position = landed + new Vector3(1.5f, 0f, 0f);
            far.transform.position = landed + new Vector3(20f, 0f, 0f);
            return until;
        }
        TestGame.RunUntil(() => Held(near.Health.Health < 100f), "the zombie beside the blast hurt by it");
        Assert.That(shot.gameObject.activeInHierarchy, Is.False, "gone off");
        Assert.That(far.Health.Health, Is.EqualTo(100f), "out of the blast's reach");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void TheFlamethrowerBurnsTheZombiesInFrontAndNotOneBehind()
    {
        Buy("Flamethrower", "Slot2");
        ZS_ZombieController front = Zombie(new Vector3(0, 0, 3), 1000), behind = Zombie(new Vector3(0, 0, -3), 1000);
        // The front zombie's loss over half a second of fire, once the flame is on it.
        float Burn()
        {
            Input.SetKey(KeyCode.Mouse0, true);
            EngineLoop.RunFrames(10);
            float before = front.Health.Health;
            EngineLoop.RunFrames(30);
            Input.SetKey(KeyCode.Mouse0, false);
            EngineLoop.Step();
            return before - front.Health.Health;
        }
        float held = Burn();
        Assert.That(front.Health.Health, Is.LessThan(1000f));
        Assert.That(behind.Health.Health, Is.EqualTo(1000f));
        // Tap-fired at it while it stays in the flame, the burn per second stays that of the one hold.
        for (int i = 0; i < 3; i++) PlayerItemsTests.HoldFire(5);
        Assert.That(Burn(), Is.EqualTo(held).Within(10).Percent, "no contact damage stacked by the taps");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}

/// <summary>The skills that act on the player's weapons: learned in the main menu's skill tree, then played.</summary>
public class WeaponSkillTests
{
    [TearDown]
    public void TearDown() => Input.ResetInputState();

    /// <summary>The skill shown in the skill tree, learned there with the point of the XP given, then a game started; the local player.</summary>
    static ZS_PlayerControl LearnAndPlay(string skill)
    {
        MainMenuTests.BootToMenu();
        TestGame.Click("MainMenuGroup/SkillTree");
        EngineLoop.Step();
        var element = TestGame.MenuObject("SkillTreeGroup/Section/Grid").GetComponentsInChildren<ZS_SkillTreeGridElement>().Single(e => e.Skill.name == skill);
        TestGame.Click(element.gameObject);
        TestGame.Click("SkillTreeGroup/Section/GiveXP");
        TestGame.Click("SkillTreeGroup/Description/BuyActive/Buy");
        Assert.That(ZS_SkillManager.GetPlayerSkillContainer().GetLevel(element.Skill), Is.EqualTo(1));
        TestGame.Click("SkillTreeGroup/Back");
        return WeaponsTests.Aim(TestGame.Play());
    }

    [Test]
    public void AutoReloadRefillsTheMagazineOfAWeaponPutAwayForItsTime()
    {
        var player = LearnAndPlay("AutoReload");
        ZS_WeaponBase rifle = player.ItemSelection.GetCurrentWeapon();
        Input.SetKey(KeyCode.Mouse0, true);
        EngineLoop.RunFrames(20);
        Input.SetKey(KeyCode.Mouse0, false);
        int left = rifle.Magazine.CurrentAmmo;
        Assert.That(left, Is.LessThan(30));
        // Put away for the five seconds of its first level, then drawn again.
        TestGame.Press(KeyCode.Alpha1);
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() != rifle && player.ItemSelection.IsCurrentWeaponEquipped(), "the other weapon drawn");
        EngineLoop.RunFrames(330);
        TestGame.Press(KeyCode.Alpha3);
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() == rifle && player.ItemSelection.IsCurrentWeaponEquipped(), "the rifle drawn again");
        Assert.That(rifle.Magazine.CurrentAmmo, Is.EqualTo(30));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void ACriticalHitDoesMoreDamage()
    {
        var player = LearnAndPlay("Critical");
        var zombie = ZombiesTests.SpawnInSession(EZombieType.ZombieWalking, player.transform.position + new Vector3(0, 0, 3), 1000);
        // The rifle's hits, 25 each, one in ten of them critical at the skill's first level.
        var hits = new System.Collections.Generic.List<float>();
        Input.SetKey(KeyCode.Mouse0, true);
        for (int i = 0; i < 120; i++)
        {
            float before = zombie.Health.Health;
            EngineLoop.Step();
            if (zombie.Health.Health < before) hits.Add(before - zombie.Health.Health);
        }
        Assert.That(hits.Count(hit => hit == 25f), Is.GreaterThan(5));
        Assert.That(hits, Has.Some.EqualTo(37.5f), "half again as much");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
