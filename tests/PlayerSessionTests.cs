using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>The player, its weapons and its equipment in a running game: the local player spawned in a solo session, driven by the input.</summary>
public class PlayerSessionTests
{
    [TearDown]
    public void TearDown() => Input.ResetInputState();

    /// <summary>The spawned player with its rifle drawn by the draw animation.</summary>
    static ZS_PlayerControl StartWithRifleDrawn(out ZS_WeaponBase rifle)
    {
        ZS_PlayerControl player = TestGame.StartSession();
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() != null && player.ItemSelection.GetCurrentWeapon().gameObject.activeInHierarchy, "the rifle drawn");
        EngineLoop.Step();
        rifle = player.ItemSelection.GetCurrentWeapon();
        return player;
    }

    static string Shown(ZS_DisplayNumbers numbers) => string.Concat(HudTests.Digits((RectTransform)numbers.transform).Select(t => t.text));

    /// <summary>The ammo counter on the level's HUD: the magazine's and the stored ammo's digits.</summary>
    static void AmmoCounter(out ZS_DisplayNumbers current, out ZS_DisplayNumbers stored)
    {
        current = HudTests.Hud("PlayerUI/Ammo/MinMax/Current").GetComponent<ZS_DisplayNumbers>();
        stored = HudTests.Hud("PlayerUI/Ammo/MinMax/Max").GetComponent<ZS_DisplayNumbers>();
    }

    /// <summary>A zombie spawned as the wave system spawns one, with the given health.</summary>
    static ZS_ZombieController SpawnZombie(Vector3 position, int health)
    {
        return ZombiesTests.SpawnInSession(EZombieType.ZombieWalking, position, health);
    }

    /// <summary>The shop's armour bought with its key, its equipment tab and the armour's buy button, then the shop closed.</summary>
    internal static void BuyArmour()
    {
        BuildModeTests.ToBuildPhase();
        TestGame.Press(ControlsSettings.ControlType.ShowShop);
        ShopSessionTests.Tab("Equipment");
        ShopSessionTests.Click(ShopSessionTests.Buy(ZS_GlobalList.GetAllEquimentUpgrades().Single(e => e is ZS_BuyableEquipmentArmour)));
        ShopSessionTests.Click(ShopSessionTests.Screen.transform.Find("Close"));
        EngineLoop.RunFrames(30);
    }

    [Test]
    public void PlayerWalksWithTheMoveKeysTheCameraFollowsAndDeathStopsTheInput()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        var camera = Object.FindObjectOfType<ZS_CameraController>();
        Vector3 start = player.transform.position;

        Input.SetKey(KeyCode.W, true);
        EngineLoop.RunFrames(30);
        Assert.That(player.transform.position.z - start.z, Is.GreaterThan(1f), "half a second forward");
        Assert.That(Vector3.Distance(camera.transform.position, player.transform.position), Is.LessThan(0.01f), "the camera rig is on the player");

        player.Health.TakeDamage(null, 10000, ZS_Vector3.zero, EDamageType.Unknown);
        EngineLoop.RunFrames(2);
        Vector3 dead = player.transform.position;
        EngineLoop.RunFrames(30);
        Assert.That(player.Health.IsDead, Is.True);
        Assert.That(player.transform.position, Is.EqualTo(dead), "a dead player no longer walks");
    }

    [Test]
    public void RifleFiresWhileTheTriggerIsHeldHitsWhatTheMouseAimsAtAndReloadsByItsAnimation()
    {
        ZS_PlayerControl player = StartWithRifleDrawn(out ZS_WeaponBase rifle);
        AmmoCounter(out var current, out var stored);
        // A zombie kept where it stands, its walk toward the player held back, with the mouse on its chest.
        Vector3 spot = player.transform.position + new Vector3(0, 0, 8);
        ZS_ZombieController target = SpawnZombie(spot, 1000);
        ZS_Health zombie = target.Health;
        void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                target.transform.position = spot;
                Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(spot + Vector3.up));
                EngineLoop.Step();
            }
        }
        // The camera settles first.
        Frames(30);
        Assert.That(Shown(current) + "/" + Shown(stored), Is.EqualTo("30/090"));

        Input.SetKey(KeyCode.Mouse0, true);
        Frames(30);
        Input.SetKey(KeyCode.Mouse0, false);
        Frames(1);
        int fired = 30 - rifle.Magazine.CurrentAmmo;
        Assert.That(fired, Is.InRange(4, 6), "half a second at ten shots a second");
        Assert.That(zombie.Health, Is.EqualTo(1000 - 25 * fired), "every shot hits");
        EngineLoop.RunFrames(10);
        Assert.That(rifle.Magazine.CurrentAmmo, Is.EqualTo(30 - fired), "releasing the trigger stops the fire");
        Assert.That(Shown(current), Is.EqualTo((30 - fired).ToString("00")));

        TestGame.Press(KeyCode.R);
        Assert.That(rifle.Magazine.IsReloading, Is.True);
        EngineLoop.RunFrames(60);
        Assert.That(rifle.Magazine.CurrentAmmo, Is.EqualTo(30 - fired), "the magazine goes in late in the animation");
        EngineLoop.RunFrames(60);
        Assert.That(rifle.Magazine.IsReloading, Is.False);
        Assert.That(rifle.Magazine.CurrentAmmo, Is.EqualTo(30));
        Assert.That(rifle.Magazine.StoredAmmo, Is.EqualTo(90 - fired));
        Assert.That(Shown(current) + "/" + Shown(stored), Is.EqualTo("30/" + (90 - fired).ToString("000")));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
    [Test]
    public void ArmourBoughtInTheShopsEquipmentTabTakesThreeQuartersOfEachHitUntilItIsGone()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        BuyArmour();
        var armour = HudTests.Hud("PlayerUI/Health/ArmourDigits").GetComponent<ZS_DisplayNumbers>();
        Assert.That(Shown(armour), Is.EqualTo("050"));
        Assert.That(ShopSessionTests.Cash, Is.EqualTo(300), "600 less the armour's price");
        player.Health.TakeDamage(null, 40, ZS_Vector3.zero, EDamageType.Unknown);
        Assert.That(player.Health.Health, Is.EqualTo(90));
        Assert.That(Shown(armour), Is.EqualTo("020"));
        // The last 20 of the armour takes 20 of the hit, the rest comes off health; then hits take full health.
        player.Health.TakeDamage(null, 40, ZS_Vector3.zero, EDamageType.Unknown);
        Assert.That(player.Health.Health, Is.EqualTo(70));
        Assert.That(Shown(armour), Is.EqualTo("000"));
        player.Health.TakeDamage(null, 10, ZS_Vector3.zero, EDamageType.Unknown);
        Assert.That(player.Health.Health, Is.EqualTo(60));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void InvulnerabilitySavesFromAFatalHitForItsTimeThenBerserkTakesOverAtLowHealth()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        var skills = ZS_ServerManagment.Instance.GetSkillContainer(player.CharacterControl.Owner).Container;
        skills.Upgrade(player.InvulnerabilitySkill);
        skills.Upgrade(player.BerserkSkill);
        try
        {
            // Down to 28, above berserk's limit of 25, then, with armour, a fatal hit: the health only hands hits to the
            // player's modifier while the player wears armour.
            player.Health.TakeDamage(null, 72, ZS_Vector3.zero, EDamageType.Unknown);
            BuyArmour();
            player.Health.TakeDamage(null, 10000, ZS_Vector3.zero, EDamageType.Unknown);
            Assert.That(player.Health.IsDead, Is.False);
            Assert.That(player.Health.Health, Is.EqualTo(player.InvulnerabilitySkill.LifeLimit), "healed to the life limit");
            Assert.That(player.InvulnerableCooldown.CurrentState, Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.Enabled));
            player.Health.TakeDamage(null, 10, ZS_Vector3.zero, EDamageType.Unknown);
            Assert.That(player.Health.Health, Is.EqualTo(player.InvulnerabilitySkill.LifeLimit), "no damage while invulnerable");
            Assert.That(player.BerserkCooldown.CurrentState, Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.None));

            TestGame.RunUntil(() => player.InvulnerableCooldown.CurrentState == ZS_PlayerControl.SkillCooldown.EState.Cooldown, "the invulnerable time over");
            // Berserk starts once a hit brings health to its limit (30 - 5 <= 25, the armour taking 15 of the 20).
            player.Health.TakeDamage(null, 20, ZS_Vector3.zero, EDamageType.Unknown);
            Assert.That(player.Health.Health, Is.EqualTo(player.InvulnerabilitySkill.LifeLimit - 5));
            Assert.That(player.BerserkCooldown.CurrentState, Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.Enabled));
            EngineLoop.Step();
            Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
        }
        finally
        {
            ZS_SkillManager.Reset();
        }
    }
}
