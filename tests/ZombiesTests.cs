/*
 * NUnit tests that start a full game session through TestGame, step its frames with EngineLoop,
 * and assert on what the zombies and the wave system do. They cover melee and walking, pooled
 * bodies coming back, multi-life and splitting deaths, blast falloff, boss health bars, rifle
 * kills, and a spitter's range and line of sight. Spawns go through SpawnInSession, so a zombie is
 * registered the way the wave system registers one. Living, Projectiles and BossPanel read the
 * live scene by type or by name, and BuildWall drives the build mode's real input. Each test waits
 * either with RunUntil on a condition or with a fixed frame count, then checks the result.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>Zombies and waves: the zombie list, the zombie AI and its melee attack, the wave system.</summary>
public class ZombiesTests
{
    /// <summary>A zombie spawned as the wave system spawns one: from its type, at a position, handed to the zombie manager with the given base health.</summary>
    internal static ZS_ZombieController SpawnInSession(EZombieType type, Vector3 position, int health = 100)
    {
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(type);
        // The position is set before the manager is told of the zombie, so its spawn handling
        // starts from this spot.
        zombie.transform.position = position;
        // The trailing 1, 1f and 1f are the same for every spawn here. The boss test shows the
        // resulting max health can still differ from the base given (500 for a base of 100).
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, health, 1, 1f, 1f);
        return zombie;
    }

    [Test]
    public void WalkerWalksToTheSpawnedPlayerAndItsMeleeHurtsItToDeath()
    {
        var player = TestGame.StartSession();
        var health = player.GetComponent<ZS_Health>();
        // Five units ahead on z. The check after the first hit needs the gap under four, so the
        // zombie covered at least one unit before it could strike.
        var zombie = SpawnInSession(EZombieType.ZombieWalking, player.transform.position + new Vector3(0f, 0f, 5f));
        // RunUntil steps frames until the condition holds. The string names what is being waited
        // for.
        TestGame.RunUntil(() => health.Health < 100f, "the first melee hit");
        Assert.That(zombie.transform.position.z - player.transform.position.z, Is.LessThan(4f), "the walk's root motion carries the zombie toward the player");
        TestGame.RunUntil(() => health.IsDead, "the player dead");
        // The joined errors become the failure message, so a failing run lists every error
        // collected in the session.
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void WalkerKilledAndSpawnedAgainFromThePoolWalksToThePlayerAndHits()
    {
        var player = TestGame.StartSession();
        var health = player.GetComponent<ZS_Health>();
        // A session begins with two walking zombies, so the test waits until both are alive before
        // killing them.
        TestGame.RunUntil(() => Living(EZombieType.ZombieWalking).Length == 2, "the starting zombies");
        // The array is kept because Living stops listing these zombies once they are dead.
        var killed = Living(EZombieType.ZombieWalking);
        foreach (var z in killed) z.Health.Remove();
        // An inactive game object is how a body shows it is back in the pool; that happens only
        // after its death clip.
        TestGame.RunUntil(() => killed.All(z => !z.gameObject.activeSelf), "the dead back in the pool after their death clip");
        var zombie = SpawnInSession(EZombieType.ZombieWalking, player.transform.position + new Vector3(0f, 0f, 5f));
        // Containment in the killed set proves SpawnZombieFromType handed back a pooled body
        // rather than a new one.
        Assert.That(killed, Does.Contain(zombie), "one of them again");
        TestGame.RunUntil(() => health.Health < 100f, "its first melee hit");
        Assert.That(zombie.transform.position.z - player.transform.position.z, Is.LessThan(4f), "it walked to the player");
    }

    [Test]
    public void ZombieHeadsForThePlayerAndIgnoresAZombieBesideIt()
    {
        var player = TestGame.StartSession();
        // The player is eight units away on +x. The other zombie sits two units off on -z, so any
        // drift toward it shows up in z.
        Vector3 start = player.transform.position + new Vector3(-8f, 0f, 0f);
        SpawnInSession(EZombieType.ZombieWalking, start + new Vector3(0f, 0f, -2f));
        var zombie = SpawnInSession(EZombieType.ZombieWalking, start);
        // A fixed 120 frames, not a condition, so the check measures how far and which way the
        // zombie went in that time.
        EngineLoop.RunFrames(120);
        Vector3 moved = zombie.transform.position - start;
        Assert.That(moved.x, Is.GreaterThan(0.5f), "walks toward the player (+x)");
        Assert.That(Mathf.Abs(moved.z), Is.LessThan(0.2f), "not toward the zombie beside it");
    }

    [Test]
    public void MultiLifeZombieFakesItsFirstDeathGetsUpHealedThenDiesForReal()
    {
        TestGame.StartSession();
        // Spawned without setting a position, so it stays wherever SpawnZombieFromType leaves it.
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(EZombieType.ZombieSpecialArmoured);
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, 100, 1, 1f, 1f);
        // Two frames let the new zombie's components run before it is killed.
        EngineLoop.RunFrames(2);
        var ai = zombie.GetComponent<ZS_AIMonoBehaviourZombieManager>();
        // The first lethal removal is expected to be a fake death: AI off, health dead, body still
        // active.
        zombie.Health.Remove();
        EngineLoop.RunFrames(2);
        Assert.That(ai.enabled, Is.False, "lying down: its AI is off");
        Assert.That(zombie.Health.IsDead && zombie.gameObject.activeSelf, "lying down, not gone");
        // Ninety frames give the get-up clip time to reach the event that re-enables the AI and
        // restores full health.
        EngineLoop.RunFrames(90);
        Assert.That(ai.enabled, "the get-up clip's event brings it back");
        Assert.That(zombie.Health.Health, Is.EqualTo(zombie.Health.MaxHealth));
        // The second removal on the same body must now be a real death.
        zombie.Health.Remove();
        EngineLoop.RunFrames(2);
        Assert.That(zombie.GetComponent<ZS_AIMonoBehaviourZombieManager>().enabled, Is.False);
        Assert.That(zombie.Health.IsDead, "its last life is a real death");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    /// <summary>
    /// Dead bodies still lying in the scene are excluded by IsDead, so only zombies able to act are
    /// counted.
    /// </summary>
    static ZS_ZombieController[] Living(EZombieType type) =>
        Object.FindObjectsOfType<ZS_ZombieController>().Where(z => z.ZombieType == type && z.gameObject.activeInHierarchy && !z.Health.IsDead).ToArray();

    [Test]
    public void SplitterRagesOnDeathAndSpawnsItsSmallerZombies()
    {
        TestGame.StartSession();
        // Spawned at a fixed point away from the player's start, so it is not fighting while it
        // dies.
        var splitter = SpawnInSession(EZombieType.ZombieSpecialSoupex, new Vector3(20f, 0f, 20f));
        EngineLoop.RunFrames(2);
        splitter.Health.Remove();
        // Checked right after Remove, with no frame stepped, so any mini spawned in the kill call
        // itself would fail the test.
        Assert.That(Living(EZombieType.ZombieSpecialSoupex_Mini), Is.Empty, "nothing spawns before the rage's scream");
        EngineLoop.RunFrames(60);
        var minis = Living(EZombieType.ZombieSpecialSoupex_Mini);
        // Exactly three minis after the scream, none fewer and none extra.
        Assert.That(minis.Length, Is.EqualTo(3));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void ExplosionHurtsThePlayerFallingOffToItsRadiusAndSparesZombies()
    {
        var player = TestGame.StartSession();
        var health = player.GetComponent<ZS_Health>();
        Vector3 p = player.transform.position;
        // Returns the player's damage divided by the linear falloff 1 - distance/5. For example, a
        // hit of 8 at distance 1 (divisor 0.8) and 4 at distance 3 (divisor 0.4) both normalise to
        // 10. At distance 6 the divisor is -0.2, so the result is zero only when no damage landed.
        float Blast(Vector3 offset)
        {
            var exploder = SpawnInSession(EZombieType.ZombieSpecialBoomer, p + offset);
            EngineLoop.RunFrames(2);
            // Distance is taken from the exploder's actual position after its two frames of
            // movement, not from the spawn offset.
            float before = health.Health, distance = (exploder.transform.position - p).magnitude;
            exploder.Health.Remove();
            EngineLoop.RunFrames(2);
            // The null comparison also covers an exploder destroyed outright rather than pooled.
            Assert.That(exploder == null || !exploder.gameObject.activeInHierarchy, "the exploder is gone after its blast");
            return (before - health.Health) / (1f - distance / 5f);
        }
        Assert.That(Blast(new Vector3(-6f, 0f, 0f)), Is.EqualTo(0f), "past the blast radius");
        // Two units on +x puts the walker one unit from the next blast and about 3.6 units from
        // the blast at (0, 0, 3), both inside radius 5.
        var walker = SpawnInSession(EZombieType.ZombieWalking, p + new Vector3(2f, 0f, 0f));
        float near = Blast(new Vector3(1f, 0f, 0f));
        Assert.That(near, Is.GreaterThan(0f));
        // Radius 5: the damage over 1 - distance/5 is the same at one unit and at three.
        Assert.That(Blast(new Vector3(0f, 0f, 3f)), Is.EqualTo(near).Within(0.01f * near));
        Assert.That(walker.Health.Health, Is.EqualTo(100f), "a zombie is friendly to the exploder's faction");
        // Compared with the position taken before the first blast, so any knockback from the three
        // blasts would show here.
        Assert.That(player.transform.position, Is.EqualTo(p), "moved by its controller, not set drifting by the blasts");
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
        TestGame.Press(ControlsSettings.ControlType.ReadyPlayer);
        TestGame.RunUntil(() => ZS_WaveSystemServer.Instance.CurrentWaveState() == EWaveState.WavePhase, "the first wave");
        // A base health of 500, so minis that copied their parent's health would fail the
        // wave-health check below.
        var splitter = SpawnInSession(EZombieType.ZombieSpecialSoupex, new Vector3(20f, 0f, 20f), 500);
        EngineLoop.RunFrames(2);
        splitter.Health.Remove();
        EngineLoop.RunFrames(10);
        // A second lethal hit during the rage starts nothing more.
        splitter.Health.TakeDamage(null, 10f, ZS_Vector3.zero, EDamageType.Bullet, null, EAttackType.Direct, false, 1f, 1f, 1f);
        EngineLoop.RunFrames(60);
        var minis = Living(EZombieType.ZombieSpecialSoupex_Mini);
        Assert.That(minis.Length, Is.EqualTo(3));
        // The base health the client computes for the wave the server is now on.
        float waveHealth = ZS_WaveSystemClient.GetBaseZombieHealth(ZS_WaveSystemServer.Instance.CurrentWave);
        foreach (var mini in minis)
        {
            Assert.That(mini.Health.MaxHealth, Is.EqualTo(waveHealth), "the wave's own health, not the parent's");
            // Each mini must appear within one unit of (20, 0, 20), where the splitter was spawned
            // and died.
            Assert.That((mini.transform.position - new Vector3(20f, 0f, 20f)).magnitude, Is.LessThan(1f));
        }
    }

    /// <summary>
    /// GameObject.Find sees only active objects, but transform.Find also reaches inactive children,
    /// so this still returns the panel once it is hidden.
    /// </summary>
    static Transform BossPanel() => GameObject.Find("HUD(Clone)").transform.Find("BossHealth/Panel");

    [Test]
    public void BossShowsAHealthBarThatFollowsItsHealthAndGoesWithIt()
    {
        TestGame.StartSession();
        var boss = SpawnInSession(EZombieType.ZombieSpecialButcher, new Vector3(20f, 0f, 20f));
        EngineLoop.RunFrames(2);
        // A base of 100 from SpawnInSession becomes 500 for this type.
        Assert.That(boss.Health.MaxHealth, Is.EqualTo(500f), "five times a zombie's health");
        var bar = BossPanel().Find("Single(Clone)");
        Assert.That(bar != null && bar.gameObject.activeInHierarchy, "the boss bar shows");
        // Damage of 125 out of 500 leaves 375, which is a slider value of 0.75. No frame is
        // stepped first, so the bar must update within the damage call.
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
        // A splitting boss gets a Split element instead of the Single one a plain boss gets.
        var element = BossPanel().Find("Split(Clone)");
        Assert.That(element, Is.Not.Null);
        splitter.Health.Remove();
        EngineLoop.RunFrames(60);
        Assert.That(BossPanel().Cast<Transform>().Count(t => t.name == "Split(Clone)"), Is.EqualTo(1), "the parts join the parent's element");
        var bars = element.Cast<Transform>().Where(t => t.name == "Bar(Clone)").Select(t => (RectTransform)t).ToArray();
        // The order is taken as the parent's bar first, then one bar per mini.
        Assert.That(bars.Length, Is.EqualTo(4), "the parent's bar, kept while its body lies there, and one per part");
        float parentStart = bars[0].anchorMin.x;
        // Offsets are measured from the parent bar's left anchor. The three parts sit at 0, 1/3
        // and 2/3 and are each 1/3 wide, so together they span one unit from that start.
        Assert.That(bars.Skip(1).Select(b => b.anchorMin.x - parentStart), Is.EqualTo(new[] { 0f, 1f / 3f, 2f / 3f }).Within(0.001f), "the parts share the parent's width");
        Assert.That(bars.Skip(1).Select(b => b.anchorMax.x - b.anchorMin.x), Is.All.EqualTo(1f / 3f).Within(0.001f));
        // The body is put away as a walker's is; with its parts gone the next boss's death hides the panel.
        var minis = Living(EZombieType.ZombieSpecialSoupex_Mini);
        foreach (var mini in minis) mini.Health.Remove();
        // Waiting for every body to be inactive means the split element has had its chance to be
        // torn down.
        TestGame.RunUntil(() => !splitter.gameObject.activeSelf && minis.All(m => !m.gameObject.activeSelf), "the bodies back in the pool");
        // If the split element were left behind, the panel would still count a boss and would not
        // hide after this butcher dies.
        var boss = SpawnInSession(EZombieType.ZombieSpecialButcher, new Vector3(20f, 0f, 20f));
        EngineLoop.RunFrames(2);
        boss.Health.Remove();
        EngineLoop.RunFrames(30);
        Assert.That(BossPanel().gameObject.activeSelf, Is.False, "no boss left: the panel hides");
    }

    [Test]
    public void RifleShotsThroughTheGamesRaycastHitAWalkerUntilItDiesAndTheKillGainsXPAndLeavesBlood()
    {
        var player = TestGame.StartSession();
        // Shooting needs the drawn rifle object to be active, not merely selected.
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() != null && player.ItemSelection.GetCurrentWeapon().gameObject.activeInHierarchy, "the rifle drawn");
        var rifle = player.ItemSelection.GetCurrentWeapon();
        var walker = SpawnInSession(EZombieType.ZombieWalking, player.transform.position + new Vector3(0f, 0f, 10f));
        try
        {
            for (int i = 0; i < 20; i++)
            {
                // Twenty frames of aiming at the walker's body height, one unit above its feet,
                // with the trigger up. The check after proves aiming alone does no damage.
                Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(walker.transform.position + Vector3.up));
                EngineLoop.Step();
            }
            Assert.That(walker.Health.Health, Is.EqualTo(100f));
            // The button is held for up to three frames, stopping early if the walker dies, so at
            // least one shot fires.
            Input.SetKey(KeyCode.Mouse0, true);
            for (int i = 0; i < 3 && !walker.Health.IsDead; i++)
            {
                Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(walker.transform.position + Vector3.up));
                EngineLoop.Step();
            }
            Assert.That(walker.Health.Health, Is.LessThan(100f), "the first shot hits the walker's body");
            TestGame.RunUntil(() => walker.Health.IsDead, "the walker shot dead");
            Input.SetKey(KeyCode.Mouse0, false);
            // Assumes the magazine started full at 30. Four rounds spent at 25 damage each matches
            // the walker's health of 100.
            Assert.That(30 - rifle.Magazine.CurrentAmmo, Is.EqualTo(4), "four shots of 25 for its 100 health");
            Assert.That(ZS_GameManagerClient.Instance.CurrentPlayer.xp, Is.GreaterThan(0f), "the kill's score gains XP");
            Assert.That(Object.FindObjectsOfType<ZS_BloodSplatDecal>().Any(d => d.gameObject.activeInHierarchy), "the kill leaves blood");
        }
        finally
        {
            // Releasing the held button and mouse position here keeps them from carrying into
            // later tests, even when an assert fails.
            Input.ResetInputState();
        }
    }

    /// <summary>
    /// Only active projectiles count, because pooled ones stay in the scene inactive.
    /// </summary>
    static ZS_BulletOnContactEffectAcid[] Projectiles() =>
        Object.FindObjectsOfType<ZS_BulletOnContactEffectAcid>().Where(b => b.gameObject.activeInHierarchy).ToArray();

    [Test]
    public void SpitterStopsInRangeOfThePlayerAndItsAcidHurtsIt()
    {
        var player = TestGame.StartSession();
        var health = player.GetComponent<ZS_Health>();
        // Out of its range of 10: it walks in first.
        var spitter = SpawnInSession(EZombieType.ZombieSpecialSpitter, player.transform.position + new Vector3(0f, 0f, -14f));
        TestGame.RunUntil(() => Projectiles().Length > 0, "the spit clip's event firing a projectile");
        var shots = Projectiles();
        // The spitter is straight behind the player on z, so a shot aimed at the player should
        // have almost no x velocity.
        var velocity = shots[0].GetComponent<Rigidbody>().velocity;
        Assert.That(velocity.z, Is.GreaterThan(0f), "toward the player");
        Assert.That(Mathf.Abs(velocity.x), Is.LessThan(0.01f));
        // Started at -14, it must stop between -10 and -9.5: inside its range of 10, but not past
        // it.
        Assert.That(spitter.transform.position.z - player.transform.position.z, Is.InRange(-10f, -9.5f), "it stops at its range and spits instead of walking in");
        TestGame.RunUntil(() => health.Health < 100f, "the acid pool the spit leaves on the player");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void SpitterKilledWhileItSpitsAndSpawnedAgainFromThePoolSpitsAgain()
    {
        var player = TestGame.StartSession();
        BuildModeTests.ToBuildPhase();
        Vector3 at = player.transform.position + new Vector3(0f, 0f, -10f);
        // Placed exactly at its range of 10, so it can spit without walking first.
        var spitter = SpawnInSession(EZombieType.ZombieSpecialSpitter, at);
        TestGame.RunUntil(() => Projectiles().Length > 0, "its spit");
        spitter.Health.Remove();
        // All projectiles gone as well, so the next spit seen must come from the body's next life.
        TestGame.RunUntil(() => !spitter.gameObject.activeSelf && Projectiles().Length == 0, "its body back in the pool");
        // SameAs checks reference identity: the pool returns this very body.
        Assert.That(SpawnInSession(EZombieType.ZombieSpecialSpitter, at), Is.SameAs(spitter), "the same body again");
        TestGame.RunUntil(() => Projectiles().Length > 0, "a spit in its next life");
    }

    [Test]
    public void SpitterKeepsHittingAPlayerStandingStillThroughAZombieUntilAWallComesBetween()
    {
        var player = TestGame.StartSession();
        BuildModeTests.ToBuildPhase();
        EngineLoop.RunFrames(125);
        Vector3 p = player.transform.position;
        // A walker halfway between player and spitter. Watch pins it back to this spot every
        // frame, so it stays in the line of fire.
        var walker = SpawnInSession(EZombieType.ZombieWalking, p + new Vector3(0f, 0f, -5f));
        SpawnInSession(EZombieType.ZombieSpecialSpitter, p + new Vector3(0f, 0f, -10f));
        // Where each spit bursts: the acid pool it leaves.
        var bursts = new List<Vector3>();
        // Tracks pools seen while active. Add is true only the first time, so each activation is
        // recorded once. A pool that goes inactive is dropped, so a reused pool counts again.
        var active = new HashSet<ZS_AcidEffect2>();
        void Watch(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                walker.transform.position = p + new Vector3(0f, 0f, -5f);
                EngineLoop.Step();
                foreach (var pool in Object.FindObjectsOfType<ZS_AcidEffect2>().Where(a => a.gameObject.activeInHierarchy && active.Add(a))) bursts.Add(pool.transform.position - p);
                active.RemoveWhere(a => !a.gameObject.activeInHierarchy);
            }
        }
        Watch(360);
        // At least three acid pools within 0.6 on z of the player over 360 frames, despite the
        // walker in between.
        Assert.That(bursts.Count(b => Mathf.Abs(b.z) < 0.6f), Is.GreaterThanOrEqualTo(3), "spit after spit on the player: " + string.Join(", ", bursts));
        // Floor plus 0.5 snaps to a build-grid cell centre. For example, with p.z at 3.7 the
        // wall's z is Floor(1.7) + 0.5 = 1.5, between the player and the walker.
        var wall = BuildWall(new Vector3(Mathf.Floor(p.x) + 0.5f, 0f, Mathf.Floor(p.z - 2f) + 0.5f));
        // A spit already on its way as the wall went up lands first.
        Watch(60);
        // Bursts from the first 60 frames after building are discarded, so only spits fired once
        // the wall stood are judged.
        bursts.Clear();
        Watch(240);
        // Every burst must land short of the wall on the spitter's side, so none reach the player.
        Assert.That(bursts, Is.Not.Empty.And.All.Matches<Vector3>(b => b.z < wall.transform.position.z - p.z), "on the wall's near side: " + string.Join(", ", bursts));
    }

    /// <summary>A wall built as the player builds one in the build phase: the build mode's key, its icon, the mouse on the spot and the interact key.</summary>
    static ZS_BuildingBase BuildWall(Vector3 position)
    {
        // Build mode on, then the wall's placement icon, then 30 frames for the ghost to follow
        // before the click places it, then build mode off.
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        BuildModeTests.ClickIcon(Resources.Load<ZS_Placement>("Buildings/WallPlacement"));
        EngineLoop.RunFrames(30);
        BuildModeTests.ClickAt(position);
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        // The building is looked up by the same position it was clicked at, converted to the
        // game's vector type.
        var wall = ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)position);
        Assert.That(wall, Is.Not.Null, "the wall built");
        return wall;
    }

    [Test]
    public void SpitterHoldsItsFireBehindAWallAndOutOfRangeAndWalksOn()
    {
        var player = TestGame.StartSession();
        BuildModeTests.ToBuildPhase();
        // Past the build phase's clearing of the zombies left over, two seconds in.
        EngineLoop.RunFrames(125);
        Vector3 p = player.transform.position;
        // A wall on the build grid four metres behind the player, the spitter four metres behind it.
        var wall = BuildWall(new Vector3(Mathf.Floor(p.x) + 0.5f, 0f, Mathf.Floor(p.z - 4f) + 0.5f));
        EngineLoop.RunFrames(30);
        // Read again after building, so the far spitter is placed relative to where the player now
        // stands.
        p = player.transform.position;
        Vector3 behind = wall.transform.position + new Vector3(0f, 0f, -4f);
        var blocked = SpawnInSession(EZombieType.ZombieSpecialSpitter, behind);
        // Fourteen units away on x, beyond the range of 10, with nothing in the way.
        var far = SpawnInSession(EZombieType.ZombieSpecialSpitter, p + new Vector3(14f, 0f, 0f));
        bool fired = false;
        for (int i = 0; i < 60; i++)
        {
            EngineLoop.Step();
            // Any projectile seen in any of the 60 frames counts as a shot.
            fired |= Projectiles().Length > 0;
        }
        Assert.That(fired, Is.False, "no line of sight, or the player 14 away past the range of 10");
        // The blocked spitter is expected to close in on +z toward the wall rather than stand
        // still.
        Assert.That(blocked.transform.position.z - behind.z, Is.GreaterThan(0.2f), "walks on instead");
        // Moving from 14 to under 13.8 shows the out-of-range spitter walks in as well.
        Assert.That(far.transform.position.x - p.x, Is.LessThan(13.8f));
        // Sold with the build mode's upgrade menu: the building clicked, then its sell button.
        Vector3 at = wall.transform.position;
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        EngineLoop.RunFrames(30);
        BuildModeTests.ClickAt(at);
        // Clicking the building opens its upgrade menu, and the Sell button there removes it.
        ShopSessionTests.Click(BuildModeTests.Screen.Find("Build/UpgradeMenu/Panel/Sell"));
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        Assert.That(ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)at), Is.Null, "the wall sold");
        // With the wall gone the blocked spitter has a line of sight again, so a projectile must
        // eventually appear.
        TestGame.RunUntil(() => Projectiles().Length > 0, "the wall gone, the spitter firing");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
