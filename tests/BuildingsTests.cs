using NUnit.Framework;
using UnityEngine;

/// <summary>The buildings in a running solo game: each placed through the level's building manager and run by its own logic.</summary>
public class BuildingsTests
{
    ZS_PlayerControl player;

    [SetUp]
    public void SetUp()
    {
        player = TestGame.StartSession();
    }

    /// <summary>Builds as the build mode does, for the local player, and returns the building at the spot.</summary>
    static ZS_BuildingBase Build(string placement, Vector3 position)
    {
        var prefab = Resources.Load<ZS_Placement>("Buildings/" + placement);
        ZS_BuildingManager.Instance.UserBuildBuilding(ZS_ServerManagment.Instance.GetCurrentPlayer(true), prefab, (ZS_Vector3)position, ZS_Vector3.zero, 0, 0);
        var building = ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)position);
        Assert.That(building, Is.Not.Null, placement + " built");
        return building;
    }

    /// <summary>A zombie spawned as the wave system spawns one.</summary>
    static ZS_ZombieController SpawnZombie(Vector3 position, int health = 100)
    {
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(EZombieType.ZombieWalking);
        zombie.transform.position = position;
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, health, 1, 1f, 1f);
        return zombie;
    }

    [Test]
    public void AMineGoesOffUnderAZombieAndBlastsIt()
    {
        var mine = Build("MinePlacement", new Vector3(20.5f, 0, 20.5f));
        var zombie = SpawnZombie(new Vector3(25f, 0, 20.5f));
        EngineLoop.RunFrames(2);
        Assert.That(zombie.Health.Health, Is.EqualTo(100f));
        zombie.transform.position = new Vector3(20.5f, 0, 20.5f);
        EngineLoop.RunFrames(3);
        Assert.That(mine == null, Is.True, "the mine is spent");
        Assert.That(zombie.Health.IsDead, Is.True, "150 at the centre kills a 100 zombie");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ATurretTurnsToAZombieInRangeAndShootsIt()
    {
        var turret = (ZS_BuildingAutomatedTurret)Build("TurretPlacement", new Vector3(20.5f, 0, 20.5f));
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
            spiked.transform.position = new Vector3(20.5f, 0, 20.5f);
            wired.transform.position = new Vector3(-20.5f, 0, 20.5f);
            EngineLoop.Step();
        }
        Assert.That(spiked.Health.Health, Is.EqualTo(70f).Within(1f), "30 a second");
        Assert.That(wired.Health.Health, Is.EqualTo(90f).Within(1f), "10 a second");
        Assert.That(wired.CharacterController.SpeedModifier(), Is.EqualTo(0.5f), "half speed in the wire");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ALaserFenceSpendsItsHealthOnAZombieCrossingIt()
    {
        var prefab = Resources.Load<ZS_Placement>("Buildings/LaserPlacement");
        // Dragged over five cells, as the build mode places a special building.
        ZS_BuildingManager.Instance.UserBuildSpecial(ZS_ServerManagment.Instance.GetCurrentPlayer(true), prefab, ZS_Vector3.zero, new ZS_Vector3(18.5f, 0, 20.5f), new ZS_Vector3(22.5f, 0, 20.5f), 5, 0, 0);
        var laser = ZS_BuildingManager.GetBuildingAtPosition(new ZS_Vector3(20.5f, 0, 20.5f));
        Assert.That(laser, Is.Not.Null);
        var zombie = SpawnZombie(new Vector3(21.5f, 0, 20.5f));
        EngineLoop.RunFrames(2);
        Assert.That(zombie.Health.IsDead, Is.True, "the fence's 5 x 200 damage kills at once");
        Assert.That(laser.Health.Health, Is.EqualTo(180f).Within(0.01f), "it pays 100 damage / 5 in health");
        Assert.That(TestGame.Errors, Is.Empty);
    }
}
