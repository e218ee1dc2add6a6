/*
 * Checks the player's health, slow effects, skill cooldown, rifle magazine and rifle shots against
 * live objects of a running solo session. Before each test SetUp starts the session and keeps its
 * local player. Zombie places a walking zombie and registers it with the zombie manager, and Rifle
 * waits until the held weapon is drawn. Time passes only through EngineLoop frames and steps, so
 * timing checks depend on how many frames each test runs.
 */
using NUnit.Framework;
using UnityEngine;

/// <summary>The rules under the player's health, speed, skills and rifle, on the local player of a running solo session and the zombies the level spawns.</summary>
public class PlayerTests
{
    /// <summary>
    /// Reassigned before every test by SetUp; the tests reach health, movement and the held weapon
    /// through it.
    /// </summary>
    ZS_PlayerControl player;

    [SetUp]
    public void SetUp()
    {
        player = TestGame.StartSession();
    }

    /// <summary>A zombie spawned as the wave system spawns one, with its health modifier.</summary>
    static ZS_ZombieController Zombie(Vector3 position, float healthModifier = 1f)
    {
        // The zombie is moved before OnZombieSpawned registers it; with the default modifier 1 its
        // health reads 100, and a modifier of 1.5 gives 150.
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(EZombieType.ZombieWalking);
        zombie.transform.position = position;
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, 100, 1, 1f, healthModifier);
        return zombie;
    }

    /// <summary>The player's rifle, drawn by its draw animation.</summary>
    ZS_WeaponBase Rifle()
    {
        // Both a non-null weapon and an active object are required, so a weapon that exists but is
        // not yet shown keeps the loop waiting; one more frame is then stepped before the weapon
        // is returned.
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() != null && player.ItemSelection.GetCurrentWeapon().gameObject.activeInHierarchy, "the rifle drawn");
        EngineLoop.Step();
        return player.ItemSelection.GetCurrentWeapon();
    }

    [Test]
    public void DamageLowersHealthUntilDeathAndHealingIsClamped()
    {
        var health = player.Health;
        Assert.That(health.Health, Is.EqualTo(100));
        // TakeDamage returns whether this hit killed the target: 100 - 30 = 70 is not a kill.
        bool killed = health.TakeDamage(null, 30, ZS_Vector3.zero, EDamageType.Unknown);
        Assert.That(killed, Is.False);
        Assert.That(health.Health, Is.EqualTo(70));

        // 70 + 50 would be 120, so Heal stops at the maximum of 100.
        health.Heal(50);
        Assert.That(health.Health, Is.EqualTo(100), "healing stops at the maximum");

        // 150 damage against 100 health kills, and health ends at 0 rather than -50.
        Assert.That(health.TakeDamage(null, 150, ZS_Vector3.zero, EDamageType.Unknown), Is.True, "the killing hit reports the kill");
        Assert.That(health.IsDead, Is.True);
        Assert.That(health.Health, Is.EqualTo(0));
        // Damage to a target already dead still returns false, so a kill is reported once.
        Assert.That(health.TakeDamage(null, 10, ZS_Vector3.zero, EDamageType.Unknown), Is.False, "a dead target reports no second kill");
        // Every error gathered by TestGame fails the test, with all of them joined into the
        // failure message.
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void MaxHealthChangesKeepTheHealthShareAndModifiersDoNotCompound()
    {
        // Placed 30 units in front of the player; modifier 1.5 on the base 100 gives a maximum of
        // 150.
        var zombie = Zombie(player.transform.position + new Vector3(0, 0, 30), 1.5f);
        var health = zombie.Health;
        Assert.That(health.MaxHealth, Is.EqualTo(150), "the wave's modifier");
        // 75 of 150 leaves the zombie at half health.
        health.TakeDamage(null, 75, ZS_Vector3.zero, EDamageType.Unknown);

        // The new modifier applies to the base, not the current maximum: 100 × 2 = 200, not 150 ×
        // 2 = 300, and 75/150 becomes 100/200.
        zombie.ApplyHealthModifier(2f);
        Assert.That(health.MaxHealth, Is.EqualTo(200), "the second modifier replaces the first");
        Assert.That(health.Health, Is.EqualTo(100), "still half");
    }

    [Test]
    public void SlowEffectsMultiplyAndWearOffWhenTerminated()
    {
        var character = player.CharacterControl;
        // SpeedModifierFromEffect is reached through the ZS_IEffect_SlowDown interface, so the
        // character is used through that view.
        Effects.ZS_IEffect_SlowDown receiver = character;
        var acid = new ZS_CharacterSlownessModifier(0.5f, receiver);
        var wire = new ZS_CharacterSlownessModifier(0.5f, receiver);
        receiver.SpeedModifierFromEffect(acid);
        receiver.SpeedModifierFromEffect(wire);
        // Two effects of 0.5 multiply: 0.5 × 0.5 = 0.25.
        Assert.That(character.SpeedModifier(), Is.EqualTo(0.25f));

        // Terminating one effect removes only its factor, leaving the other's 0.5.
        acid.Terminate();
        Assert.That(character.SpeedModifier(), Is.EqualTo(0.5f));
        wire.Terminate();
        Assert.That(character.SpeedModifier(), Is.EqualTo(1f));
    }

    [Test]
    public void CooldownRunsThenCoolsThenEnds()
    {
        var cooldown = new ZS_PlayerControl.SkillCooldown();
        // Each RunFrames(5) below is expected to outlast one of the two 0.05 spans given here:
        // first the enabled span, then the cooldown.
        cooldown.Enable(true, Time.time, 0.05f, 0.05f);
        Assert.That(cooldown.Update(), Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.Enabled));
        EngineLoop.RunFrames(5);
        Assert.That(cooldown.Update(), Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.Cooldown));
        // An immediate second Update stays in Cooldown, so a state is never skipped within one
        // call.
        Assert.That(cooldown.Update(), Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.Cooldown), "one step per call, and not before the cooldown ends");
        EngineLoop.RunFrames(5);
        Assert.That(cooldown.Update(), Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.None));
    }

    [Test]
    public void ReloadTakesOnlyWhatIsMissingAndStopsWhenTheReserveIsEmpty()
    {
        var magazine = Rifle().Magazine;
        Assert.That(magazine.CurrentAmmo, Is.EqualTo(30));
        Assert.That(magazine.StoredAmmo, Is.EqualTo(90));
        Assert.That(magazine.CanReload(), Is.False, "a full magazine needs no reload");
        for (int i = 0; i < 12; i++) magazine.Fired();
        // Twelve shots leave 18 loaded; the reload takes just the 12 missing rounds, so the
        // reserve goes 90 → 78.
        magazine.ForceReload();
        Assert.That(magazine.CurrentAmmo, Is.EqualTo(30));
        Assert.That(magazine.StoredAmmo, Is.EqualTo(78), "the rounds loaded come out of the reserve");

        // Three full magazines drain the reserve: 78 → 48 → 18, and the third reload can take only
        // the remaining 18, leaving 18 loaded and 0 stored.
        for (int round = 0; round < 3; round++)
        {
            for (int i = 0; i < 30; i++)
            {
                Assert.That(magazine.Loaded(), Is.True);
                magazine.Fired();
            }
            Assert.That(magazine.DoesNeedReloading(), Is.True);
            magazine.ForceReload();
        }
        Assert.That(magazine.StoredAmmo, Is.EqualTo(0));
        Assert.That(magazine.CurrentAmmo, Is.EqualTo(18), "the last reload gets only what is left");
        for (int i = 0; i < 18; i++) magazine.Fired();
        Assert.That(magazine.Loaded(), Is.False);
        // An empty magazine with an empty reserve reports no need to reload.
        Assert.That(magazine.DoesNeedReloading(), Is.False, "nothing left to reload from");
    }

    [Test]
    public void RifleShotStopsAtTheFirstZombieSkipsTheShooterAndEndsAtItsRange()
    {
        var rifle = Rifle();
        // The shot starts one unit above the player's position, which the assert on the player's
        // health shows is inside the shooter's body.
        Vector3 forward = player.transform.forward, from = player.transform.position + Vector3.up;
        var first = Zombie(player.transform.position + forward * 10);
        var behind = Zombie(player.transform.position + forward * 20);
        // Fired from the shooter's object on the human side toward a point 100 units ahead, though
        // the rifle reaches only 50.
        void Fire() => rifle.Ballistics.Fire(null, player.gameObject, ZS_EFaction.Human, (ZS_Vector3)from, (ZS_Vector3)(from + forward * 100), (ZS_Vector3)forward);

        Fire();
        // The zombie starts at 100 and one hit leaves 75.
        Assert.That(first.Health.Health, Is.EqualTo(75), "the rifle's damage");
        Assert.That(behind.Health.Health, Is.EqualTo(100), "no penetration: the first body stops the bullet");
        Assert.That(player.Health.Health, Is.EqualTo(player.Health.MaxHealth), "the shot starts inside the shooter, whose body is skipped");

        // The first zombie is taken away so nothing stands between the shooter and the second.
        first.Health.Remove();
        behind.transform.position = player.transform.position + forward * 60;
        // A frame is stepped after the move, and the position is written again after it so the
        // shot meets the zombie at exactly 60 units.
        EngineLoop.Step();
        behind.transform.position = player.transform.position + forward * 60;
        Fire();
        // 60 is beyond the 50 m range, so the zombie keeps full health.
        Assert.That(behind.Health.Health, Is.EqualTo(100), "beyond the rifle's 50 m range");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
