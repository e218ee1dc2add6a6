/*
 * Exercises each building in a running solo game through the same inputs a player uses. SetUp
 * starts a session, moves to the build phase, waits out the clear-up of the wave and adds 10000
 * cash so that price never blocks a build. Helpers open build mode with its key, click the
 * placeable's icon, click or drag on the ground and leave build mode again; tests then spawn
 * zombies, step the engine loop frame by frame and check health, ammo and whether a building was
 * destroyed. Hold pins zombies in place on every frame, and TearDown releases the keys the tests
 * set.
 */
using NUnit.Framework;
using UnityEngine;

/// <summary>The buildings in a running solo game: each placed with the build mode's key, its icon and the mouse, and run by its own logic.</summary>
public class BuildingsTests
{
    ZS_PlayerControl player;

    [SetUp]
    public void SetUp()
    {
        // The player control returned by StartSession is kept as the local player for every test.
        player = TestGame.StartSession();
        BuildModeTests.ToBuildPhase();
        // The build phase clears what is left of the wave two seconds in: the zombies below come after that.
        EngineLoop.RunFrames(125);
        ZS_GameManagerClient.Instance.CashAdd(ZS_ServerManagment.Instance.GetCurrentPlayer(), new ZS_ResourceCash(10000));
    }

    [TearDown]
    public void TearDown()
    {
        // Releases every key set with Input.SetKey, so a key held down when a test ends does not
        // carry into the next one.
        Input.ResetInputState();
    }

    /// <summary>Build mode opened with its key and the placeable's icon clicked, the camera over at the build rig.</summary>
    static void OpenWith(string placement)
    {
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        BuildModeTests.ClickIcon(Resources.Load<ZS_Placement>("Buildings/" + placement));
        // Thirty frames for the camera to reach the build rig before the first click.
        EngineLoop.RunFrames(30);
    }

    /// <summary>Builds with the mouse on the spot and the interact key, then leaves build mode; returns the building there.</summary>
    static ZS_BuildingBase Build(string placement, Vector3 position)
    {
        OpenWith(placement);
        // A click on the spot places the building; pressing the toggle key afterwards leaves build
        // mode.
        BuildModeTests.ClickAt(position);
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        // The building is looked up at the same position the click used, cast to ZS_Vector3, and a
        // null result fails the test here.
        var building = ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)position);
        Assert.That(building, Is.Not.Null, placement + " built");
        return building;
    }

    /// <summary>A laser fence dragged with the interact key held from one ground point to another, then build mode left.</summary>
    static ZS_BuildingBase BuildLaser(Vector3 from, Vector3 to)
    {
        OpenWith("LaserPlacement");
        // The interact key is the primary binding of InteractBuildingMode in the current options,
        // cast to KeyCode.
        var interact = (KeyCode)GlobalOptionsManager.CurrentOptions.controlsSettings[ControlsSettings.ControlType.InteractBuildingMode].primary.key;
        BuildModeTests.Aim(from);
        // Each step lets input register in order: aim at the start point, press, move to the end
        // point over two frames, release.
        EngineLoop.Step();
        Input.SetKey(interact, true);
        EngineLoop.Step();
        BuildModeTests.Aim(to);
        EngineLoop.RunFrames(2);
        Input.SetKey(interact, false);
        EngineLoop.Step();
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        // The fence is looked up at the midpoint of the drag; this can be null, so callers assert
        // on it.
        return ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)((from + to) / 2));
    }

    /// <summary>An ammo box built in the player's reach, the camera back on the player.</summary>
    ZS_BuildingBase BuildAmmoBoxByThePlayer()
    {
        // An offset of (1.5, 0, 1), about 1.8 m from the player, puts the box within interact
        // reach.
        var box = Build("AmmoBoxPlacement", player.transform.position + new Vector3(1.5f, 0, 1f));
        // Thirty frames for the camera to return to the player after build mode closes.
        EngineLoop.RunFrames(30);
        return box;
    }

    /// <summary>The mouse on the box and the interact key.</summary>
    static void UseAmmoBox(ZS_BuildingBase box) => AimAndInteract(box.transform.position + new Vector3(0, 0.5f, 0));

    /// <summary>The mouse on a point of a building in reach and the interact key.</summary>
    internal static void AimAndInteract(Vector3 point)
    {
        BuildModeTests.Aim(point);
        // One step after aiming, so that the cursor target is current when the key is pressed.
        EngineLoop.Step();
        TestGame.Press(ControlsSettings.ControlType.Interact);
    }

    /// <summary>A zombie spawned as the wave system spawns one.</summary>
    static ZS_ZombieController SpawnZombie(Vector3 position, int health = 100)
    {
        return ZombiesTests.SpawnInSession(EZombieType.ZombieWalking, position, health);
    }

    /// <summary>Frames with the zombies kept where they stand: their walk toward the player would carry them off.</summary>
    static void Hold(int frames, params ZS_ZombieController[] zombies)
    {
        // Positions are read once, before the loop, and written back before every step, so any
        // drift within a frame is undone.
        var positions = System.Array.ConvertAll(zombies, z => z.transform.position);
        for (int i = 0; i < frames; i++)
        {
            for (int z = 0; z < zombies.Length; z++) zombies[z].transform.position = positions[z];
            EngineLoop.Step();
        }
    }

    [Test]
    public void AMineGoesOffUnderAZombieAndBlastsIt()
    {
        var mine = Build("MinePlacement", new Vector3(20.5f, 0, 20.5f));
        // The zombie starts 4.5 m from the mine, and the two frames that follow show that the mine
        // does not react at that distance.
        var zombie = SpawnZombie(new Vector3(25f, 0, 20.5f));
        EngineLoop.RunFrames(2);
        Assert.That(zombie.Health.Health, Is.EqualTo(100f));
        // The zombie is moved onto the mine's centre, where the full 150 applies.
        zombie.transform.position = new Vector3(20.5f, 0, 20.5f);
        EngineLoop.RunFrames(3);
        // Unity's == null is true for a destroyed object, which is how a spent building is
        // detected.
        Assert.That(mine == null, Is.True, "the mine is spent");
        Assert.That(zombie.Health.IsDead, Is.True, "150 at the centre kills a 100 zombie");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ATurretTurnsToAZombieInRangeAndShootsIt()
    {
        var turret = (ZS_BuildingAutomatedTurret)Build("TurretPlacement", new Vector3(20.5f, 0, 20.5f));
        // 7.5 m straight ahead along +z, inside the turret's 12 m search distance.
        var zombie = SpawnZombie(new Vector3(20.5f, 0, 28f));
        int ammo = turret.Weapon.Magazine.CurrentAmmo;
        EngineLoop.RunFrames(120);
        Assert.That(turret.Weapon.Magazine.CurrentAmmo, Is.LessThan(ammo), "the turret fires");
        Assert.That(zombie.Health.Health, Is.LessThan(100f), "its shots hit the zombie");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ATeslaChargesForItsChargingTimeThenStrikesZombiesInRange()
    {
        Build("TeslaPlacement", new Vector3(20.5f, 0, 20.5f));
        var near = SpawnZombie(new Vector3(20.5f, 0, 24f));
        // One frame for the zombie manager to list it, then the charge starts.
        EngineLoop.RunFrames(2);
        Assert.That(near.Health.Health, Is.EqualTo(100f), "nothing before the charge completes");
        // 72 frames in all, past the one-second charge.
        EngineLoop.RunFrames(70);
        Assert.That(near.Health.Health, Is.EqualTo(60f), "one strike of 40 after a second's charge");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void SpikesHurtAZombieStandingInThemAndBarbedWireSlowsAndHurtsIt()
    {
        Build("SpikesPlacement", new Vector3(20.5f, 0, 20.5f));
        Build("BarbedWirePlacement", new Vector3(-20.5f, 0, 20.5f));
        var spiked = SpawnZombie(new Vector3(20.5f, 0, 20.5f));
        var wired = SpawnZombie(new Vector3(-20.5f, 0, 20.5f));
        // Kept in place: the walk would carry them out of the traps.
        for (int i = 0; i < 60; i++)
        {
            // Both zombies are reset to the trap centres before every frame for 60 frames, one
            // second.
            spiked.transform.position = new Vector3(20.5f, 0, 20.5f);
            wired.transform.position = new Vector3(-20.5f, 0, 20.5f);
            EngineLoop.Step();
        }
        // 100 - 30 = 70; Within(1) allows a frame's worth either way.
        Assert.That(spiked.Health.Health, Is.EqualTo(70f).Within(1f), "30 a second");
        Assert.That(wired.Health.Health, Is.EqualTo(90f).Within(1f), "10 a second");
        Assert.That(wired.CharacterController.SpeedModifier(), Is.EqualTo(0.5f), "half speed in the wire");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ALaserFenceSpendsItsHealthOnAZombieCrossingIt()
    {
        // Dragged over five cells.
        var laser = BuildLaser(new Vector3(18.5f, 0, 20.5f), new Vector3(22.5f, 0, 20.5f));
        Assert.That(laser, Is.Not.Null);
        // 21.5 lies on the fence's line between 18.5 and 22.5.
        var zombie = SpawnZombie(new Vector3(21.5f, 0, 20.5f));
        EngineLoop.RunFrames(2);
        Assert.That(zombie.Health.IsDead, Is.True, "the fence's 5 x 200 damage kills at once");
        // 200 starting health (see the last test) less 100 / 5 = 20 gives 180.
        Assert.That(laser.Health.Health, Is.EqualTo(180f).Within(0.01f), "it pays 100 damage / 5 in health");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void AnAmmoBoxRefillsThePlayersStoredAmmoWhenAimedAtWithTheInteractKey()
    {
        // A magazine fired off at the ground ahead and the reload key: the reserve is a magazine short.
        var rifle = player.ItemSelection.GetCurrentWeapon();
        // The rifle is aimed at the ground 6 m ahead and fired until its magazine is empty.
        BuildModeTests.Aim(player.transform.position + new Vector3(0, 0, 6));
        Input.SetKey(KeyCode.Mouse0, true);
        TestGame.RunUntil(() => rifle.Magazine.CurrentAmmo == 0, "the magazine fired off");
        Input.SetKey(KeyCode.Mouse0, false);
        TestGame.Press(ControlsSettings.ControlType.Reload);
        TestGame.RunUntil(() => !rifle.Magazine.IsReloading, "the reload");
        // The reload takes one 30-round magazine from the reserve.
        Assert.That(rifle.Magazine.StoredAmmo, Is.EqualTo(rifle.Magazine.StoredAmmoMax - 30));

        var box = BuildAmmoBoxByThePlayer();
        UseAmmoBox(box);
        Assert.That(rifle.Magazine.StoredAmmo, Is.EqualTo(rifle.Magazine.StoredAmmoMax));
        // OnVerify is false once the reserve is full again.
        Assert.That(box.Interactible.OnVerify(player), Is.False, "nothing to refill on a full reserve");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void AHealingStationHealsAHurtPlayerNearIt()
    {
        // The station stands 2 m from the player, inside its 4 m radius.
        Build("HealingStationPlacement", player.transform.position + new Vector3(2f, 0, 0));
        // Fifty lost is more than 60 frames can heal, so full health does not cap the expected
        // gain of 10.
        player.Health.Unheal(50);
        float hurt = player.Health.Health;
        EngineLoop.RunFrames(60);
        Assert.That(player.Health.Health, Is.EqualTo(hurt + 10f).Within(0.5f), "10 a second");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void APlayerEntersAMannedTurretWithTheInteractKeyAimsItKillsAZombieAndLeaves()
    {
        var turret = (ZS_BuildingUsableTurret)Build("MannedTurretPlacement", player.transform.position + new Vector3(1.5f, 0, 1f));
        EngineLoop.RunFrames(30);
        // Aiming 0.75 m up puts the cursor on the turret's body.
        AimAndInteract(turret.transform.position + new Vector3(0, 0.75f, 0));
        Assert.That(turret.Player, Is.EqualTo(player), "seated");
        Assert.That(player.ItemSelection.IsCurrentWeaponEquipped(), Is.False, "the weapon holstered on the turret");
        var zombie = SpawnZombie(turret.transform.position + new Vector3(0, 0, 8));
        // Up to 240 frames, stopping as soon as the zombie dies; the first 30 frames aim without
        // firing.
        for (int i = 0; i < 240 && !zombie.Health.IsDead; i++)
        {
            BuildModeTests.Aim(zombie.transform.position + Vector3.up);
            Input.SetKey(KeyCode.Mouse0, i >= 30);
            // Hold(1) pins the zombie and steps one frame.
            Hold(1, zombie);
        }
        Input.SetKey(KeyCode.Mouse0, false);
        Assert.That(zombie.Health.IsDead, Is.True, "shot dead from the turret");
        // A second interact press while seated leaves the turret.
        TestGame.Press(ControlsSettings.ControlType.Interact);
        Assert.That(turret.Player, Is.Null, "the interact key leaves it");
        Assert.That(player.IsOnTurret, Is.False);
        Assert.That(player.ItemSelection.IsCurrentWeaponEquipped(), Is.True, "drawn again off it");
        // Entering a second time checks that the weapon is holstered again, not only on the first
        // entry.
        AimAndInteract(turret.transform.position + new Vector3(0, 0.75f, 0));
        Assert.That(turret.Player, Is.EqualTo(player), "seated again");
        Assert.That(player.ItemSelection.IsCurrentWeaponEquipped(), Is.False, "holstered the second time too");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void AnElectricFenceShocksAZombieTouchingIt()
    {
        Build("ElectricFencePlacement", new Vector3(20.5f, 0, 20.5f));
        var zombie = SpawnZombie(new Vector3(20.5f, 0, 20.5f));
        Hold(60, zombie);
        Assert.That(zombie.Health.Health, Is.EqualTo(60f).Within(1f), "40 a second");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void ABarrelIsRefusedWithoutItsPriceAndOnceBuiltAndShotExplodesOnZombiesNearItAndNotFarOff()
    {
        var local = ZS_ServerManagment.Instance.GetCurrentPlayer();
        // Removes the current cash less 100, which leaves exactly 100.
        ZS_GameManagerClient.Instance.CashRemove(local, ZS_GameManagerClient.Instance.CurrentPlayer.cash - new ZS_ResourceCash(100));
        OpenWith("BarrelPlacement");
        BuildModeTests.ClickAt(new Vector3(20.5f, 0, 20.5f));
        Assert.That(ZS_BuildingManager.GetBuildingAtPosition(new ZS_Vector3(20.5f, 0, 20.5f)), Is.Null, "$100 is short of its $150");
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        // 100 more brings the total to 200, enough for the barrel's 150.
        ZS_GameManagerClient.Instance.CashAdd(local, new ZS_ResourceCash(100));
        var barrel = Build("BarrelPlacement", new Vector3(20.5f, 0, 20.5f));
        // 200 - 150 = 50 left after the build.
        Assert.That((int)ZS_GameManagerClient.Instance.CurrentPlayer.cash, Is.EqualTo(50));
        var near = SpawnZombie(new Vector3(22f, 0, 20.5f));
        // The zombies are 1.5 m and 5.5 m from the barrel.
        var far = SpawnZombie(new Vector3(26f, 0, 20.5f));
        // Shot with the cursor on it once the camera is back on the player.
        for (int i = 0; i < 90 && barrel != null; i++)
        {
            BuildModeTests.Aim(barrel.transform.position + new Vector3(0, 0.5f, 0));
            Input.SetKey(KeyCode.Mouse0, i >= 30);
            Hold(1, near, far);
        }
        Input.SetKey(KeyCode.Mouse0, false);
        // Two more frames for the blast to reach the zombies' health.
        Hold(2, near, far);
        Assert.That(barrel == null, Is.True, "blown up");
        Assert.That(near.Health.Health, Is.LessThan(100f), "1.5 m off is in its 4 m");
        Assert.That(far.Health.Health, Is.EqualTo(100f), "5.5 m off is not");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void ALampsLightsAreOn()
    {
        var lamp = Build("LampPlacement", new Vector3(20.5f, 0, 20.5f));
        EngineLoop.RunFrames(30);
        Light light = lamp.GetComponentInChildren<Light>();
        Assert.That(light.enabled && light.gameObject.activeInHierarchy, Is.True);
        Assert.That(light.intensity, Is.EqualTo(1f).Within(0.01f));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    // Rules the buildings rest on.

    [Test]
    public void AMineIgnoresThePlayerAndItsBlastFallsOffLinearlyToItsRadius()
    {
        var mine = Build("MinePlacement", new Vector3(20.5f, 0, 20.5f));
        // The player stands on the mine's centre for three frames.
        player.transform.position = new Vector3(20.5f, 0, 20.5f);
        EngineLoop.RunFrames(3);
        Assert.That(mine == null, Is.False, "a human does not set it off");

        var near = SpawnZombie(new Vector3(22f, 0, 20.5f));
        var far = SpawnZombie(new Vector3(24f, 0, 20.5f));
        // A 1000-health trigger survives the blast, so the full 150 at the centre can be read off.
        var trigger = SpawnZombie(new Vector3(20.5f, 0, 20.5f), 1000);
        Hold(3, near, far, trigger);
        Assert.That(mine == null, Is.True);
        Assert.That(trigger.Health.Health, Is.EqualTo(850f).Within(0.01f), "full damage at the centre");
        // At 1.5 m of the 3 m radius: 150 × (1 - 1.5 / 3) = 75, and 100 - 75 = 25; the far zombie
        // at 3.5 m is outside.
        Assert.That(near.Health.Health, Is.EqualTo(25f).Within(0.01f), "150 x (1 - 1.5 / 3)");
        Assert.That(far.Health.Health, Is.EqualTo(100f), "outside the 3 m radius");
    }

    [Test]
    public void ATurretLetsGoOfItsTargetOnceAWallComesBetween()
    {
        var turret = (ZS_BuildingAutomatedTurret)Build("TurretPlacement", new Vector3(20.5f, 0, 20.5f));
        var spot = new Vector3(20.5f, 0, 28f);
        // 100000 health keeps the zombie alive through the first volley.
        var zombie = SpawnZombie(spot, 100000);
        Hold(120, zombie);
        Assert.That(zombie.Health.Health, Is.LessThan(100000f), "shot at first");
        // The wall at z 24.5 stands between the turret at 20.5 and the zombie at 28.
        Build("WallPlacement", new Vector3(20.5f, 0, 24.5f));
        // Back where it stood: the walk toward the player went on while the wall was built.
        zombie.transform.position = spot;
        // Thirty frames for the turret to drop its target before the ammo count is taken.
        Hold(30, zombie);
        int ammo = turret.Weapon.Magazine.CurrentAmmo;
        Hold(60, zombie);
        Assert.That(turret.Weapon.Magazine.CurrentAmmo, Is.EqualTo(ammo), "no more shots into the wall");
    }

    [Test]
    public void ATurretIgnoresZombiesBehindItOrBeyondItsSearchDistance()
    {
        var turret = (ZS_BuildingAutomatedTurret)Build("TurretPlacement", new Vector3(20.5f, 0, 20.5f));
        // It faces +z, searching 12 m within 60 degrees either side.
        var behind = SpawnZombie(new Vector3(20.5f, 0, 15f));
        var beyond = SpawnZombie(new Vector3(20.5f, 0, 33.5f));
        Hold(90, behind, beyond);
        // A full magazine means not a single shot was fired.
        Assert.That(turret.Weapon.Magazine.CurrentAmmo, Is.EqualTo(turret.Weapon.Magazine.MagazineSize));
        Assert.That(behind.Health.Health + beyond.Health.Health, Is.EqualTo(200f));

        // z 31 is 10.5 m ahead, inside the 12 m search distance.
        beyond.transform.position = new Vector3(20.5f, 0, 31f);
        Hold(90, behind, beyond);
        Assert.That(beyond.Health.Health, Is.LessThan(100f), "10.5 m ahead is in reach");
    }

    [Test]
    public void ATeslaStrikesOnlyAfterItsChargeAndAtMostItsAttackCountInRange()
    {
        Build("TeslaPlacement", new Vector3(20.5f, 0, 20.5f));
        // The coil's top is 2 m up: 3 m out is 3.6 m away, 6 m out is 6.3 m, past its 6 m range.
        var a = SpawnZombie(new Vector3(23.5f, 0, 20.5f));
        var b = SpawnZombie(new Vector3(17.5f, 0, 20.5f));
        var c = SpawnZombie(new Vector3(20.5f, 0, 23.5f));
        var outside = SpawnZombie(new Vector3(20.5f, 0, 14.5f));
        // 55 frames, just short of the one-second charge.
        Hold(55, a, b, c, outside);
        Assert.That(a.Health.Health + b.Health.Health + c.Health.Health, Is.EqualTo(300f), "still charging");
        Hold(10, a, b, c, outside);
        // 300 - 2 × 40 = 220.
        Assert.That(a.Health.Health + b.Health.Health + c.Health.Health, Is.EqualTo(220f), "two strikes of 40 for an attack count of 2");
        Assert.That(outside.Health.Health, Is.EqualTo(100f));
    }

    [Test]
    public void AnAmmoBoxGivesAtMostItsMagazinesThenBreaks()
    {
        var box = BuildAmmoBoxByThePlayer();
        // Only the weapon slots that are filled are counted, by taking their magazines.
        var magazines = System.Array.ConvertAll(System.Array.FindAll(player.ItemSelection.GetWeaponList(), w => w != null), w => w.Magazine);
        Assert.That(magazines.Length, Is.EqualTo(2), "the player carries two rifles");
        // StoredAmmo is written through reflection to empty each reserve.
        var stored = typeof(ZS_WeaponMagazine).GetProperty("StoredAmmo");
        // 10 magazines in the box; each rifle misses 3 (90 of 30 a magazine) with its reserve spent.
        foreach (var m in magazines) stored.SetValue(m, 0);
        UseAmmoBox(box);
        // Each rifle takes 3 magazines of 30: 6 × 30 = 180, which leaves 4 of the box's 10.
        Assert.That(magazines[0].StoredAmmo + magazines[1].StoredAmmo, Is.EqualTo(180), "6 of 10 given in full");
        foreach (var m in magazines) stored.SetValue(m, 0);
        UseAmmoBox(box);
        // The 4 left are split 2 and 2: 4 × 30 = 120.
        Assert.That(magazines[0].StoredAmmo + magazines[1].StoredAmmo, Is.EqualTo(120), "the 4 left shared out: 2 each");
        // One step for the box's destruction to take effect before the null check.
        EngineLoop.Step();
        Assert.That(box == null, Is.True, "an overdrawn box is gone");
    }

    [Test]
    public void AHealingStationHealsUpToFullHealthAndOnlyWithinItsRadius()
    {
        Vector3 station = new Vector3(20.5f, 0, 20.5f);
        Build("HealingStationPlacement", station);
        // 4.5 m east of the station, outside its 4 m radius.
        player.transform.position = station + new Vector3(4.5f, 0, 0);
        player.Health.Unheal(20);
        float hurt = player.Health.Health;
        EngineLoop.RunFrames(30);
        Assert.That(player.Health.Health, Is.EqualTo(hurt), "4.5 m is outside its 4 m");

        player.transform.position = station + new Vector3(3.5f, 0, 0);
        // Three seconds at 10 a second would heal 30, more than the 20 lost, so health stopping at
        // MaxHealth shows the cap.
        EngineLoop.RunFrames(180);
        Assert.That(player.Health.Health, Is.EqualTo(player.Health.MaxHealth), "healed to full and no further");
    }

    [Test]
    public void TrapsLetGoOfAZombieThatLeavesThem()
    {
        Build("SpikesPlacement", new Vector3(20.5f, 0, 20.5f));
        Build("BarbedWirePlacement", new Vector3(-20.5f, 0, 20.5f));
        var spiked = SpawnZombie(new Vector3(20.5f, 0, 20.5f));
        var wired = SpawnZombie(new Vector3(-20.5f, 0, 20.5f));
        // Ten frames in the traps, enough for the wire's slowdown to show.
        Hold(10, spiked, wired);
        Assert.That(wired.CharacterController.SpeedModifier(), Is.EqualTo(0.5f));
        // Both zombies are moved 4.5 m from their traps.
        spiked.transform.position = new Vector3(20.5f, 0, 25f);
        wired.transform.position = new Vector3(-20.5f, 0, 25f);
        // Two frames for the traps to register the exit before the health values are recorded.
        Hold(2, spiked, wired);
        float spikedHealth = spiked.Health.Health, wiredHealth = wired.Health.Health;
        Hold(30, spiked, wired);
        Assert.That(spiked.Health.Health, Is.EqualTo(spikedHealth), "no spike damage outside");
        Assert.That(wired.Health.Health, Is.EqualTo(wiredHealth), "no wire damage outside");
        Assert.That(wired.CharacterController.SpeedModifier(), Is.EqualTo(1f), "full speed again");
    }

    [Test]
    public void ALaserFenceOutOfHealthGoesDownHavingDealtAllItHad()
    {
        var laser = BuildLaser(new Vector3(18.5f, 0, 20.5f), new Vector3(22.5f, 0, 20.5f));
        // 1500 health outlasts the fence's 1000 damage, so the full amount can be measured.
        var zombie = SpawnZombie(new Vector3(21.5f, 0, 20.5f), 1500);
        Hold(2, zombie);
        Assert.That(zombie.Health.Health, Is.EqualTo(500f).Within(0.01f), "200 health x 5 cells");
        Assert.That(laser == null, Is.True);
    }
}
