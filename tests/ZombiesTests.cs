using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>Zombies and waves: the zombie list, the zombie AI and its melee attack, the wave system.</summary>
public class ZombiesTests
{
    /// <summary>The objects of the game scene that zombies and waves need, as the level holds them.</summary>
    static GameObject CreateGameManagers()
    {
        var go = new GameObject("GameManager");
        go.AddComponent<ZS_NetworkedMonoBehaviour>();
        go.AddComponent<ZS_ZombieManagerClient>();
        go.AddComponent<ZS_ZombieManagerServer>();
        return go;
    }

    /// <summary>A plain damageable human the zombie AI accepts as a target.</summary>
    static ZS_Health CreateTarget(Vector3 position)
    {
        var go = new GameObject("Target");
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<Rigidbody>();
        var capsule = go.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0f, 1f, 0f);
        go.AddComponent<ZS_Faction>().Faction = ZS_EFaction.Human;
        var health = go.AddComponent<ZS_Health>();
        go.AddComponent<ZS_PhysicsProperties>();
        go.AddComponent<ZS_CharacterControl>();
        go.SetActive(true);
        health.SetMaxHealth(100f, 100f);
        return health;
    }

    /// <summary>Boots, lets the main menu come up, then puts in what a level's scene holds for zombies:
    /// the game controllers as data prefabs (character manager, navigation with the ground height, zombie manager) and a wave system.</summary>
    static void StartLevel()
    {
        TestGame.Boot(60);
        foreach (string name in new[] { "CharacterManager", "NavMesh", "ZombieManager" })
            Object.Instantiate(Resources.Load("GameControllers/" + name));
        var waves = new GameObject("WaveSystem");
        waves.AddComponent<ZS_NetworkedMonoBehaviour>();
        waves.AddComponent<ZS_WaveSystemClient>();
        EngineLoop.RunFrames(1);
    }

    /// <summary>A zombie spawned as the wave system spawns one: from its type, then handed to the zombie manager.</summary>
    static ZS_ZombieController SpawnZombie(Vector3 position)
    {
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(EZombieType.ZombieWalking);
        zombie.transform.position = position;
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, 100, 1, 1f, 1f);
        return zombie;
    }

    [Test]
    public void ZombieWalksToAHumanEntersMeleeAndDamagesIt()
    {
        StartLevel();
        var target = CreateTarget(new Vector3(0f, 0f, 5f));
        var zombie = SpawnZombie(Vector3.zero);
        EngineLoop.RunFrames(150);
        Assert.That(zombie.transform.position.z, Is.GreaterThan(1.5f), "the walk's root motion carries the zombie toward the human");
        Assert.That(target.Health, Is.EqualTo(100f));
        EngineLoop.RunFrames(120);
        Assert.That(target.Health, Is.LessThan(100f), "the attack clip's DoDamage event lands the melee hit");
    }

    [Test]
    public void ZombieHeadsForTheClosestHumanAndIgnoresZombies()
    {
        StartLevel();
        CreateTarget(new Vector3(0f, 0f, 8f));
        CreateTarget(new Vector3(-8f, 0f, 0f)).GetComponent<ZS_Faction>().Faction = ZS_EFaction.Zombie;
        CreateTarget(new Vector3(6f, 0f, 0f));
        var zombie = SpawnZombie(Vector3.zero);
        EngineLoop.RunFrames(120);
        Vector3 p = zombie.transform.position;
        Assert.That(p.x, Is.GreaterThan(0.5f), "walks toward the nearest human (+x)");
        Assert.That(Mathf.Abs(p.z), Is.LessThan(0.2f));
    }

    [Test]
    public void SpawnedZombieFindsAHumanSteppingIntoItsReach()
    {
        TestGame.Boot();
        CreateGameManagers();
        EngineLoop.RunFrames(1);
        // The zombie list as loaded from Resources now (the global list keeps what an earlier test loaded).
        var zombie = ZS_GlobalPoolingSystem.SpawnPrefab(ZS_GlobalList.GatherAllZombies(false).First(z => z.ZombieType == EZombieType.ZombieWalking));
        zombie.ApplyHealth(100, 1);
        EngineLoop.RunFrames(2);
        // A human steps into the zombie's reach: its melee reach reports it as a valid target.
        var target = CreateTarget(new Vector3(0f, 0f, 1.2f));
        EngineLoop.RunFrames(5);
        var melee = zombie.GetComponent<ZS_ZombieMeleeAttack>();
        Assert.That(melee.GetValidTarget(), Is.Not.Null);
    }

    [Test]
    public void MultiLifeZombieFakesItsFirstDeathGetsUpHealedThenDiesForReal()
    {
        TestGame.StartSession();
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(EZombieType.ZombieSpecialArmoured);
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, 100, 1, 1f, 1f);
        EngineLoop.RunFrames(2);
        var ai = zombie.GetComponent<ZS_AIMonoBehaviourZombieManager>();
        zombie.Health.Remove();
        EngineLoop.RunFrames(2);
        Assert.That(ai.enabled, Is.False, "lying down: its AI is off");
        Assert.That(zombie.Health.IsDead && zombie.gameObject.activeSelf, "lying down, not gone");
        EngineLoop.RunFrames(90);
        Assert.That(ai.enabled, "the get-up clip's event brings it back");
        Assert.That(zombie.Health.Health, Is.EqualTo(zombie.Health.MaxHealth));
        zombie.Health.Remove();
        EngineLoop.RunFrames(2);
        Assert.That(zombie.GetComponent<ZS_AIMonoBehaviourZombieManager>().enabled, Is.False);
        Assert.That(zombie.Health.IsDead, "its last life is a real death");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    /// <summary>A variant spawned through the game's own path, at a position, with the given base health.</summary>
    static ZS_ZombieController SpawnInSession(EZombieType type, Vector3 position, int health = 100)
    {
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(type);
        zombie.transform.position = position;
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, health, 1, 1f, 1f);
        return zombie;
    }

    static ZS_ZombieController[] Living(EZombieType type) =>
        Object.FindObjectsOfType<ZS_ZombieController>().Where(z => z.ZombieType == type && z.gameObject.activeInHierarchy && !z.Health.IsDead).ToArray();

    [Test]
    public void SplitterRagesOnDeathAndSpawnsItsSmallerZombies()
    {
        TestGame.StartSession();
        var splitter = SpawnInSession(EZombieType.ZombieSpecialSoupex, new Vector3(20f, 0f, 20f));
        EngineLoop.RunFrames(2);
        splitter.Health.Remove();
        Assert.That(Living(EZombieType.ZombieSpecialSoupex_Mini), Is.Empty, "nothing spawns before the rage's scream");
        EngineLoop.RunFrames(60);
        var minis = Living(EZombieType.ZombieSpecialSoupex_Mini);
        Assert.That(minis.Length, Is.EqualTo(3));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    /// <summary>A plain target on the aimable physical layer, which explosions and the weapons' rays look for.</summary>
    static ZS_Health CreateAimableTarget(Vector3 position, ZS_EFaction faction = ZS_EFaction.Human)
    {
        var target = CreateTarget(position);
        target.gameObject.layer = 10;
        target.GetComponent<ZS_Faction>().Faction = faction;
        return target;
    }

    [Test]
    public void ExploderBlowsUpOnDeathAndDamagesTheHumanNearIt()
    {
        TestGame.StartSession();
        var target = CreateAimableTarget(new Vector3(21f, 0f, 20f));
        var exploder = SpawnInSession(EZombieType.ZombieSpecialBoomer, new Vector3(20f, 0f, 20f));
        EngineLoop.RunFrames(2);
        exploder.Health.Remove();
        EngineLoop.RunFrames(2);
        Assert.That(target.Health, Is.LessThan(100f));
        Assert.That(exploder == null || !exploder.gameObject.activeInHierarchy, "the exploder is gone after its blast");
    }

    [Test]
    public void ExplosionDamageFallsOffLinearlyToItsRadiusAndSparesTheExplodersFaction()
    {
        TestGame.StartSession();
        var near = CreateAimableTarget(new Vector3(21f, 0f, 20f));
        var far = CreateAimableTarget(new Vector3(20f, 0f, 23f));
        var outside = CreateAimableTarget(new Vector3(14f, 0f, 20f));
        var zombie = CreateAimableTarget(new Vector3(19f, 0f, 20f), ZS_EFaction.Zombie);
        var exploder = SpawnInSession(EZombieType.ZombieSpecialBoomer, new Vector3(20f, 0f, 20f));
        EngineLoop.RunFrames(2);
        exploder.Health.Remove();
        EngineLoop.RunFrames(2);
        float nearDamage = 100f - near.Health, farDamage = 100f - far.Health;
        Assert.That(nearDamage, Is.GreaterThan(0f));
        // Radius 5: 1 - 1/5 at one unit against 1 - 3/5 at three.
        Assert.That(nearDamage / farDamage, Is.EqualTo(2f).Within(0.01f));
        Assert.That(outside.Health, Is.EqualTo(100f), "past the blast radius");
        Assert.That(zombie.Health, Is.EqualTo(100f), "a zombie is friendly to the exploder's faction");
    }

    [Test]
    public void SplitterSpawnsItsSmallerZombiesWhereItDiedWithTheWavesHealthOnlyOnce()
    {
        TestGame.StartSession();
        // In a wave, as the wave system counts its players then.
        TestGame.RunUntil(() => Living(EZombieType.ZombieWalking).Length == 2, "the starting zombies");
        foreach (var z in Living(EZombieType.ZombieWalking)) z.Health.Remove();
        // Ready cuts the build phase short.
        EngineLoop.Step();
        GameSessionTests.Press(ControlsSettings.ControlType.ReadyPlayer);
        TestGame.RunUntil(() => ZS_WaveSystemServer.Instance.CurrentWaveState() == EWaveState.WavePhase, "the first wave");
        var splitter = SpawnInSession(EZombieType.ZombieSpecialSoupex, new Vector3(20f, 0f, 20f), 500);
        EngineLoop.RunFrames(2);
        splitter.Health.Remove();
        EngineLoop.RunFrames(10);
        // A second lethal hit during the rage starts nothing more.
        splitter.Health.TakeDamage(null, 10f, ZS_Vector3.zero, EDamageType.Bullet, null, EAttackType.Direct, false, 1f, 1f, 1f);
        EngineLoop.RunFrames(60);
        var minis = Living(EZombieType.ZombieSpecialSoupex_Mini);
        Assert.That(minis.Length, Is.EqualTo(3));
        float waveHealth = ZS_WaveSystemClient.GetBaseZombieHealth(ZS_WaveSystemServer.Instance.CurrentWave);
        foreach (var mini in minis)
        {
            Assert.That(mini.Health.MaxHealth, Is.EqualTo(waveHealth), "the wave's own health, not the parent's");
            Assert.That((mini.transform.position - new Vector3(20f, 0f, 20f)).magnitude, Is.LessThan(1f));
        }
    }

    static Transform BossPanel() => GameObject.Find("HUD(Clone)").transform.Find("BossHealth/Panel");

    [Test]
    public void BossShowsAHealthBarThatFollowsItsHealthAndGoesWithIt()
    {
        TestGame.StartSession();
        var boss = SpawnInSession(EZombieType.ZombieSpecialButcher, new Vector3(20f, 0f, 20f));
        EngineLoop.RunFrames(2);
        Assert.That(boss.Health.MaxHealth, Is.EqualTo(500f), "five times a zombie's health");
        var bar = BossPanel().Find("Single(Clone)");
        Assert.That(bar != null && bar.gameObject.activeInHierarchy, "the boss bar shows");
        boss.Health.TakeDamage(null, 125f, ZS_Vector3.zero, EDamageType.Bullet, null, EAttackType.Direct, false, 1f, 1f, 1f);
        Assert.That(bar.Find("Bar").GetComponent<UnityEngine.UI.Slider>().value, Is.EqualTo(0.75f).Within(0.001f));
        boss.Health.Remove();
        EngineLoop.RunFrames(30);
        Assert.That(BossPanel().Find("Single(Clone)") == null, "the bar goes with the boss");
        Assert.That(BossPanel().gameObject.activeSelf, Is.False, "no boss left: the panel hides");
    }

    [Test]
    public void SplitBossSharesItsHealthBarWithTheZombiesItSplitsInto()
    {
        TestGame.StartSession();
        var splitter = SpawnInSession(EZombieType.ZombieSpecialSoupex, new Vector3(20f, 0f, 20f));
        EngineLoop.RunFrames(2);
        var element = BossPanel().Find("Split(Clone)");
        Assert.That(element, Is.Not.Null);
        splitter.Health.Remove();
        EngineLoop.RunFrames(60);
        Assert.That(BossPanel().Cast<Transform>().Count(t => t.name == "Split(Clone)"), Is.EqualTo(1), "the parts join the parent's element");
        var bars = element.Cast<Transform>().Where(t => t.name == "Bar(Clone)").Select(t => (RectTransform)t).ToArray();
        Assert.That(bars.Length, Is.EqualTo(4), "the parent's bar, kept while its body lies there, and one per part");
        float parentStart = bars[0].anchorMin.x;
        Assert.That(bars.Skip(1).Select(b => b.anchorMin.x - parentStart), Is.EqualTo(new[] { 0f, 1f / 3f, 2f / 3f }).Within(0.001f), "the parts share the parent's width");
        Assert.That(bars.Skip(1).Select(b => b.anchorMax.x - b.anchorMin.x), Is.All.EqualTo(1f / 3f).Within(0.001f));
    }

    [Test]
    public void RifleShotsThroughTheGamesRaycastHitAWalkerUntilItDies()
    {
        var player = TestGame.StartSession();
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() != null && player.ItemSelection.GetCurrentWeapon().gameObject.activeInHierarchy, "the rifle drawn");
        var rifle = player.ItemSelection.GetCurrentWeapon();
        var walker = SpawnInSession(EZombieType.ZombieWalking, player.transform.position + new Vector3(0f, 0f, 10f));
        try
        {
            for (int i = 0; i < 20; i++)
            {
                Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(walker.transform.position + Vector3.up));
                EngineLoop.Step();
            }
            Assert.That(walker.Health.Health, Is.EqualTo(100f));
            Input.SetKey(KeyCode.Mouse0, true);
            for (int i = 0; i < 3 && !walker.Health.IsDead; i++)
            {
                Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(walker.transform.position + Vector3.up));
                EngineLoop.Step();
            }
            Assert.That(walker.Health.Health, Is.LessThan(100f), "the first shot hits the walker's body");
            TestGame.RunUntil(() => walker.Health.IsDead, "the walker shot dead");
            Input.SetKey(KeyCode.Mouse0, false);
            Assert.That(30 - rifle.Magazine.CurrentAmmo, Is.EqualTo(4), "four shots of 25 for its 100 health");
        }
        finally
        {
            Input.ResetInputState();
        }
    }

    static ZS_BulletOnContactEffectAcid[] Projectiles() =>
        Object.FindObjectsOfType<ZS_BulletOnContactEffectAcid>().Where(b => b.gameObject.activeInHierarchy).ToArray();

    [Test]
    public void SpitterStopsInRangeOfAHumanAndSpitsAtIt()
    {
        TestGame.StartSession();
        var target = CreateAimableTarget(new Vector3(20f, 0f, 28f));
        var spitter = SpawnInSession(EZombieType.ZombieSpecialSpitter, new Vector3(20f, 0f, 20f));
        EngineLoop.RunFrames(60);
        var shots = Projectiles();
        Assert.That(shots, Is.Not.Empty, "the spit clip's event fires a projectile");
        var velocity = shots[0].GetComponent<Rigidbody>().velocity;
        Assert.That(velocity.z, Is.GreaterThan(0f), "toward the human");
        Assert.That(Mathf.Abs(velocity.x), Is.LessThan(0.01f));
        Assert.That(spitter.transform.position.z, Is.LessThan(20.5f), "it stands and spits instead of walking in");
    }

    [Test]
    public void SpitterHoldsItsFireBehindAWallAndOutOfRangeAndWalksOn()
    {
        TestGame.StartSession();
        CreateAimableTarget(new Vector3(20f, 0f, 28f));
        var wall = new GameObject("Wall");
        wall.layer = LayerMask.NameToLayer("NavMeshObstacle");
        wall.transform.position = new Vector3(20f, 1f, 24f);
        wall.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 0.5f);
        var blocked = SpawnInSession(EZombieType.ZombieSpecialSpitter, new Vector3(20f, 0f, 20f));
        CreateAimableTarget(new Vector3(40f, 0f, 34f));
        var far = SpawnInSession(EZombieType.ZombieSpecialSpitter, new Vector3(40f, 0f, 20f));
        EngineLoop.RunFrames(60);
        Assert.That(Projectiles(), Is.Empty, "no line of sight, or the human 14 away past the range of 10");
        Assert.That(blocked.transform.position.z, Is.GreaterThan(20.2f), "walks on instead");
        Assert.That(far.transform.position.z, Is.GreaterThan(20.2f));
        Object.Destroy(wall);
        EngineLoop.RunFrames(60);
        Assert.That(Projectiles(), Is.Not.Empty, "the wall gone, the spitter fires");
    }
}
