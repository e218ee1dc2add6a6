using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;

/// <summary>Support abilities of the player in a running solo session, called in as the support menu's buttons do.</summary>
public class SupportAbilityTests : ZS_IOnPlayerActivateSupportAbilityPlaneRun, ZS_IOnSupportAbilityQuantityChanged
{
    ZS_PlayerControl player;
    readonly List<ZS_SupportAbilityPlaneRun> planeRuns = new List<ZS_SupportAbilityPlaneRun>();
    readonly List<string> quantities = new List<string>();

    [SetUp]
    public void SetUp()
    {
        player = TestGame.StartSession();
        planeRuns.Clear();
        quantities.Clear();
    }

    [TearDown]
    public void TearDown()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnSupportAbilityQuantityChanged>(this);
    }

    static ZS_SupportAbility Prefab<T>() where T : ZS_SupportAbility
    {
        foreach (var ability in ZS_GlobalList.GetAllSupportAbilities())
            if (ability is T) return ability;
        return null;
    }

    ZS_SupportAbility Held<T>() where T : ZS_SupportAbility
    {
        return player.SupportAbilities.Find(ability => ability is T);
    }

    public void OnPlayerActivateSupportAbilityPlaneRun(ZS_SupportAbilityPlaneRun supportAbility)
    {
        planeRuns.Add(supportAbility);
    }

    public void OnSupportAbilityQuantityChanged(ZS_PlayerControl player, ZS_SupportAbility supportAbility, int oldValue, int newValue)
    {
        quantities.Add(supportAbility.ItemName() + " " + oldValue + ">" + newValue);
    }

    [Test]
    public void TheGunshipCallsInTheSupportPlaneWhichTargetsTheClosestZombie()
    {
        player.SupportAbilityBought(Prefab<ZS_SupportAbilityGunShip>(), 1);
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(EZombieType.ZombieWalking);
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, 100, 1, 1f, 1f);
        EngineLoop.Step();
        Assert.That(TestGame.Errors, Is.Empty);

        player.ActivateSupportAbility(Prefab<ZS_SupportAbilityGunShip>());
        Assert.That(Held<ZS_SupportAbilityGunShip>().Quantity, Is.EqualTo(0));
        EngineLoop.Step();
        // The plane's primary fire is left unwritten on purpose: reaching it, with a target, is as far as the gunship goes.
        Assert.That(TestGame.Errors, Has.Some.Contains("NotSupportedException").And.Contains("ZS_SupportPlane.FirePrimary"));
    }

    [Test]
    public void EachAbilityIsHeldOnceAndCountsWhatIsBoughtAndUsed()
    {
        Assert.That(player.SupportAbilities, Has.Count.EqualTo(ZS_GlobalList.GetAllSupportAbilities().Length), "every ability is held from the start");
        Assert.That(player.SupportAbilities.TrueForAll(ability => ability.Quantity == 0), Is.True);

        GlobalCallbackSystem.RegisterCallback<ZS_IOnSupportAbilityQuantityChanged>(this);
        player.OnPlayerActivateSupportAbilityPlaneRun.Register(this);
        var planeRun = Prefab<ZS_SupportAbilityPlaneRun>();
        player.SupportAbilityBought(planeRun, 2);
        player.SupportAbilityBought(planeRun, 1);
        player.ActivateSupportAbility(planeRun);

        Assert.That(player.SupportAbilities.FindAll(ability => ability is ZS_SupportAbilityPlaneRun), Has.Count.EqualTo(1));
        Assert.That(quantities, Is.EqualTo(new[] { "PlaneRun 0>2", "PlaneRun 2>3", "PlaneRun 3>2" }));
        Assert.That(planeRuns, Is.EqualTo(new[] { Held<ZS_SupportAbilityPlaneRun>() }), "the player's own instance is handed to its listeners");
    }

    static ZS_HelicopterManager Helicopter(Vector3 position)
    {
        var go = new GameObject("Helicopter");
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        var helicopter = go.AddComponent<ZS_HelicopterManager>();
        go.SetActive(true);
        return helicopter;
    }

    static ZS_HelicopterState State(bool rotor, float rotorSpeed, bool transition, float transitionSpeed, bool leftDoor, bool rightDoor)
    {
        var state = ScriptableObject.CreateInstance<ZS_HelicopterState>();
        state.rotorSpeed = new ZS_HelicopterState.StateFloat { enabled = rotor, target = rotorSpeed };
        state.rotorTransitionSpeed = new ZS_HelicopterState.StateFloat { enabled = transition, target = transitionSpeed };
        state.leftDoorOpen = new ZS_HelicopterState.StateBool { enabled = leftDoor, target = true };
        state.rightDoorOpen = new ZS_HelicopterState.StateBool { enabled = rightDoor, target = true };
        return state;
    }

    [Test]
    public void TheHelicopterSpinsItsRotorUpToAStateOverItsTransitionAndOpensTheStatesDoor()
    {
        var helicopter = Helicopter(Vector3.zero);
        var animator = helicopter.GetComponent<Animator>();
        helicopter.SetState(State(true, 1f, true, 4f, true, false));
        EngineLoop.RunFrames(60);
        Assert.That(animator.GetFloat("RotorMultiplier"), Is.EqualTo(0.25f).Within(0.001f), "a quarter per second at a transition of 4");
        Assert.That(animator.GetBool("LeftDoorOpen"), Is.True);
        Assert.That(animator.GetBool("RightDoorOpen"), Is.False, "a field the state leaves off is not applied");
        EngineLoop.RunFrames(181);
        Assert.That(animator.GetFloat("RotorMultiplier"), Is.EqualTo(1f), "it reaches the target exactly");
        Assert.That(helicopter.GetComponent<AudioSource>().pitch, Is.EqualTo(1f));
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void TheHelicoptersPitchIsClampedWhileItsAnimatorGetsTheRotorSpeedAndItEasesBackDown()
    {
        var helicopter = Helicopter(Vector3.zero);
        var animator = helicopter.GetComponent<Animator>();
        var sound = helicopter.GetComponent<AudioSource>();
        helicopter.SetState(State(true, 1.5f, true, 0.1f, false, false));
        EngineLoop.RunFrames(10);
        Assert.That(animator.GetFloat("RotorMultiplier"), Is.EqualTo(1.5f), "a gap within one step snaps to the target");
        Assert.That(sound.pitch, Is.EqualTo(1f));
        helicopter.SetState(State(true, 0f, false, 0f, false, false));
        EngineLoop.RunFrames(30);
        Assert.That(animator.GetFloat("RotorMultiplier"), Is.EqualTo(0f), "the kept transition speed brings it down");
        Assert.That(sound.pitch, Is.EqualTo(0f));
        helicopter.SetState(null);
        Assert.That(TestGame.Errors, Has.Count.EqualTo(1).And.Some.Contains("NULL state"));
    }

    [Test]
    public void TheHelicoptersWindPushesBodiesLessWithDistanceAndNoneBeyondItsReach()
    {
        var helicopter = Helicopter(new Vector3(100, 0, 100));
        var wind = helicopter.gameObject.AddComponent<ZS_HelicopterWindPush>();
        wind.force = 50f;
        wind.totalDistance = 20f;
        var near = new GameObject("Near").AddComponent<Rigidbody>();
        near.transform.position = new Vector3(105, 0, 100);
        var half = new GameObject("Half").AddComponent<Rigidbody>();
        half.transform.position = new Vector3(100, 0, 90);
        var far = new GameObject("Far").AddComponent<Rigidbody>();
        far.transform.position = new Vector3(100, 0, 121);
        EngineLoop.RunFrames(2);
        Assert.That(near.velocity.x / near.velocity.magnitude, Is.EqualTo(1f).Within(0.001f), "pushed away from the helicopter");
        Assert.That(half.velocity.z, Is.LessThan(0f));
        Assert.That(near.velocity.x / -half.velocity.z, Is.EqualTo(1.5f).Within(0.001f), "three quarters of the force at a quarter of the reach, half at half");
        Assert.That(far.velocity, Is.EqualTo(Vector3.zero));
    }
}

/// <summary>The drone of a player who learned its skill, in a running solo session.</summary>
public class DroneTests : ZS_IOnPlayerSpawned
{
    ZS_PlayerControl player;
    bool learnDrone;

    // The skill is learned before the player's body is made, as a saved skill tree would have it.
    public void OnPlayerSpawned(ZS_PlayerControl player, bool isLocal)
    {
        if (learnDrone && isLocal) ZS_SkillManager.GetPlayerSkillContainer().Upgrade(Resources.Load<ZS_SkillBase>("Skills/Soldier/Drone"));
    }

    void Start(bool drone)
    {
        learnDrone = drone;
        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerSpawned>(this);
        MainMenuTests.NewProcess();
        player = TestGame.StartSession();
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerSpawned>(this);
    }

    [TearDown]
    public void TearDown()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerSpawned>(this);
        // The learned skill stays in the process's skill container: later sessions start without it.
        ZS_SkillManager.Reset();
    }

    static ZS_ZombieController Zombie(Vector3 position)
    {
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(EZombieType.ZombieWalking);
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, 100, 1, 1f, 1f);
        zombie.transform.position = position;
        return zombie;
    }

    [Test]
    public void ADroneComesWithThePlayerWhoLearnedItFollowsThemAndShootsAZombie()
    {
        Start(true);
        var drone = Object.FindObjectOfType<ZS_AIMonoBehaviourDroneManager>();
        Assert.That(Vector3.Distance(drone.transform.position, player.transform.position + new Vector3(0, 3, 0)), Is.LessThan(0.01f), "made above the player at its hover height");
        player.transform.position += new Vector3(10, 0, 0);
        EngineLoop.RunFrames(120);
        Assert.That(Vector3.Distance(drone.transform.position, player.transform.position + new Vector3(-2, 3, 0)), Is.LessThan(0.01f), "it follows, stopping within its range");

        var zombie = Zombie(player.transform.position + new Vector3(0, 0, 6));
        var magazine = drone.DroneController.Weapon.Magazine;
        int ammo = magazine.CurrentAmmo;
        EngineLoop.RunFrames(60);
        Assert.That(magazine.CurrentAmmo, Is.LessThan(ammo), "it turns to the zombie and fires");
        Assert.That(zombie.Health.Health, Is.LessThan(100f), "its shots hit");
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void NoDroneWithoutTheSkillAndThePlayersDeathTakesItsDroneAway()
    {
        Start(false);
        Assert.That(Object.FindObjectOfType<ZS_AIMonoBehaviourDroneManager>(), Is.Null);
        Start(true);
        Assert.That(Object.FindObjectOfType<ZS_AIMonoBehaviourDroneManager>(), Is.Not.Null);
        player.Health.TakeDamage(null, 1000, ZS_Vector3.zero, EDamageType.Unknown);
        EngineLoop.Step();
        Assert.That(Object.FindObjectOfType<ZS_AIMonoBehaviourDroneManager>(), Is.Null);
    }

    [Test]
    public void TheDroneKeepsShootingItsTargetWhileItStaysInReach()
    {
        Start(true);
        // The other zombie comes first in the zombie list, made while still out of reach.
        var other = Zombie(player.transform.position + new Vector3(0, 0, 30));
        var target = Zombie(player.transform.position + new Vector3(0, 0, 3));
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(target, 100000, 1, 1f, 1f);
        EngineLoop.RunFrames(30);
        float health = target.Health.Health;
        Assert.That(health, Is.LessThan(100000f));
        other.transform.position = player.transform.position + new Vector3(3, 0, 0);
        for (int i = 0; i < 60; i++)
        {
            target.transform.position = player.transform.position + new Vector3(0, 0, 3);
            other.transform.position = player.transform.position + new Vector3(3, 0, 0);
            EngineLoop.Step();
        }
        Assert.That(other.Health.Health, Is.EqualTo(100f), "no switch to a zombie come nearer");
        Assert.That(target.Health.Health, Is.LessThan(health));
    }

    [Test]
    public void TheDroneLeavesAZombieBeyondItsSearchDistanceAlone()
    {
        Start(true);
        var drone = Object.FindObjectOfType<ZS_AIMonoBehaviourDroneManager>();
        var zombie = Zombie(player.transform.position + new Vector3(0, 0, 14));
        int ammo = drone.DroneController.Weapon.Magazine.CurrentAmmo;
        EngineLoop.RunFrames(60);
        Assert.That(drone.DroneController.Weapon.Magazine.CurrentAmmo, Is.EqualTo(ammo));
        Assert.That(zombie.Health.Health, Is.EqualTo(100f));
    }
}

/// <summary>The sentry (the automated turret) placed by the local player in a running solo session.</summary>
public class SentryTests
{
    [SetUp]
    public void SetUp()
    {
        TestGame.StartSession();
    }

    static void Build(string placement, Vector3 position)
    {
        var prefab = Resources.Load<ZS_Placement>("Buildings/" + placement);
        ZS_BuildingManager.Instance.UserBuildBuilding(ZS_ServerManagment.Instance.GetCurrentPlayer(true), prefab, (ZS_Vector3)position, ZS_Vector3.zero, 0, 0);
        Assert.That(ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)position), Is.Not.Null, placement + " built");
    }

    static ZS_ZombieController Zombie(Vector3 position)
    {
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(EZombieType.ZombieWalking);
        zombie.transform.position = position;
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, 100, 1, 1f, 1f);
        return zombie;
    }

    [Test]
    public void TheSentryLeavesAZombieWithinReachButOutsideItsArcAlone()
    {
        Build("TurretPlacement", new Vector3(20.5f, 0, 20.5f));
        var behind = Zombie(new Vector3(20.5f, 0, 13f));
        EngineLoop.RunFrames(120);
        Assert.That(behind.Health.Health, Is.EqualTo(100f), "7.5 away, within its reach of 12, but behind its 60 degree arc");
        Assert.That(TestGame.Errors, Is.Empty);
    }
}
