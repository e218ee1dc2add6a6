/*
 * Play-mode tests that drive a whole game session through its keys and menus to check each zombie
 * kind's wave rules and its attack on the player. Most tests go through Meet. It starts a session
 * and kills the two starting zombies to reach the build phase. It then fills the kind's row in the
 * server console's custom wave, starts the wave with the ready key, and moves the spawned zombie
 * to a fixed offset from the player. The helpers share no fields, only scene state found by object
 * name and FindObjectsOfType, so the pause menu, game manager and pooled objects of the running
 * session must exist. Most tests end by asserting that TestGame recorded no errors, with the
 * errors themselves as the failure message.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The zombie kinds of the shipped data: the level's wave categories, and each kind met in a wave that the server console queues.</summary>
public class ZombieKindsTests
{
    /// <summary>
    /// Keeps only zombies that are both active in the hierarchy and not dead. A killed body still
    /// waiting to go back to the pool, or one already deactivated there, drops out of every count
    /// below.
    /// </summary>
    static ZS_ZombieController[] Alive() => Object.FindObjectsOfType<ZS_ZombieController>().Where(z => z.gameObject.activeInHierarchy && !z.Health.IsDead).ToArray();

    /// <summary>
    /// The pause menu must already be open, as InConsole leaves it. Otherwise GameObject.Find finds
    /// no "Pause(Clone)" and reading its transform throws.
    /// </summary>
    static Transform Console(string path) => GameObject.Find("Pause(Clone)").transform.Find("Menu/Window/ServerControls/" + path);

    /// <summary>The server console opened from the pause menu (Escape, Server), the action done in it, the pause menu closed.</summary>
    static void InConsole(System.Action action)
    {
        TestGame.Press(ControlsSettings.ControlType.PauseGame);
        TestGame.Click(GameObject.Find("Pause(Clone)").transform.Find("Menu/Window/Pause/Server").gameObject);
        // One step after the click lets the server controls appear before the action looks up
        // their fields.
        EngineLoop.Step();
        action();
        // The same pause key closes the menu, so the session runs on after the action.
        TestGame.Press(ControlsSettings.ControlType.PauseGame);
    }

    /// <summary>The starting zombies killed: the build phase.</summary>
    static void ToBuildPhase()
    {
        // Both starting zombies must be alive before any is removed. Otherwise a second one
        // spawning late would survive the loop and keep the phase from ending.
        TestGame.RunUntil(() => Alive().Length == 2, "the starting zombies");
        foreach (var z in Alive()) z.Health.Remove();
        // One step gives the game a frame to react to the removals before the console is used.
        EngineLoop.Step();
    }

    /// <summary>The next wave started with the ready key.</summary>
    static void PlayNextWave()
    {
        TestGame.Press(ControlsSettings.ControlType.ReadyPlayer);
        // Later waits count zombies of the new wave, so this returns only once the wave system
        // reports the wave phase.
        TestGame.RunUntil(() => ZS_WaveSystemServer.Instance.CurrentWaveState() == EWaveState.WavePhase, "the wave");
    }

    /// <summary>A session whose first wave the server console makes one zombie of the kind, met in that wave: it stands at the offset from the player.</summary>
    static ZS_ZombieController Meet(EZombieType type, Vector3 offset, out ZS_PlayerControl player, int count = 1)
    {
        player = TestGame.StartSession();
        ToBuildPhase();
        InConsole(() =>
        {
            // Single takes the one active row whose Name label equals the enum's name. A missing
            // or doubled row for the kind throws here.
            var row = Console("CustomWave/Zombies").Cast<Transform>().Single(r => r.gameObject.activeSelf && r.Find("Name").GetComponent<Text>().text == type.ToString());
            row.Find("Amount").GetComponent<InputField>().text = count.ToString();
            TestGame.Click(Console("CustomWave/Add").gameObject);
        });
        PlayNextWave();
        // Waits for exactly count zombies of the kind, so the caller gets the full custom wave,
        // not just its first spawn.
        TestGame.RunUntil(() => Alive().Count(z => z.ZombieType == type) == count, "the " + type + " spawned");
        var zombie = Alive().First(z => z.ZombieType == type);
        // The offset is applied after spawning, so each test's distance is exact: for example (0,
        // 0, 6) puts the suicider 6 units along z from the player.
        zombie.transform.position = player.transform.position + offset;
        return zombie;
    }

    [Test]
    public void TheNinthWaveBringsExplodersAndSpecialsOfTheLevelsCategories()
    {
        TestGame.StartSession();
        ToBuildPhase();
        // Invoking onEndEdit with "9" acts as if the number were typed and confirmed, so the wave
        // started next is the ninth.
        InConsole(() => Console("ChangeWave").GetComponent<InputField>().onEndEdit.Invoke("9"));
        PlayNextWave();
        var waves = ZS_WaveSystemServer.Instance;
        // Waiting until the live count equals the wave's total means every zombie of the wave has
        // spawned before the kinds are counted.
        TestGame.RunUntil(() => Alive().Length == waves.TotalZombieCount, "the wave's zombies");
        var kinds = Alive().Select(z => z.ZombieType).ToArray();
        // The listed specials leave out the boomer, which is counted apart, and the two bosses
        // checked after.
        EZombieType[] special = { EZombieType.ZombieSpecialArmoured, EZombieType.ZombieSpecialButcher, EZombieType.ZombieSpecialNun, EZombieType.ZombieSpecialPrisoner,
            EZombieType.ZombieSpecialSpitter, EZombieType.ZombieSpecialSuicider, EZombieType.ZombieSpecialTentacle };
        Assert.That(kinds.Count(k => k == EZombieType.ZombieSpecialBoomer), Is.EqualTo(2), "a twentieth explodes");
        Assert.That(kinds.Count(k => special.Contains(k)), Is.EqualTo(3), "the specials on top");
        Assert.That(kinds.Count(k => k == EZombieType.ZombieSpecialBerserker || k == EZombieType.ZombieSpecialSoupex), Is.EqualTo(0), "bosses come every tenth wave");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void AWaveThatBringsTheBerserkerBringsItAlone()
    {
        TestGame.StartSession();
        ToBuildPhase();
        // The twentieth wave's two bosses: the splitter, then the berserker.
        InConsole(() => Console("ChangeWave").GetComponent<InputField>().onEndEdit.Invoke("20"));
        PlayNextWave();
        TestGame.RunUntil(() => Alive().Length > 0, "the wave's zombies");
        // Thirty frames after the first spawn give a second boss time to appear if the wave would
        // send one, so the next assert can see it.
        EngineLoop.RunFrames(30);
        Assert.That(Alive().Select(z => z.ZombieType), Is.EqualTo(new[] { EZombieType.ZombieSpecialBerserker }));
        Assert.That(ZS_WaveSystemServer.Instance.TotalZombieCount, Is.EqualTo(1));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void SuiciderExplodesOnReachingThePlayer()
    {
        var suicider = Meet(EZombieType.ZombieSpecialSuicider, new Vector3(0f, 0f, 6f), out var player);
        var health = player.GetComponent<ZS_Health>();
        // Two frames in, the suicider is still 6 units off, and the player must still be at full
        // health.
        EngineLoop.RunFrames(2);
        Assert.That(health.Health, Is.EqualTo(100f));
        // The blast is awaited as the suicider's body leaving the scene or its death, whichever
        // the explosion brings.
        TestGame.RunUntil(() => !suicider.gameObject.activeInHierarchy || suicider.Health.IsDead, "the suicider's blast");
        Assert.That(health.Health, Is.LessThan(90f), "more than a melee hit: its blast");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void NunsScreamSlowsAndHurtsThePlayerNearHerAndNotOneFarOff()
    {
        // At 12 units the nun stands past the range of 8 named in the next assert, so neither
        // slowing nor damage may happen yet.
        var nun = Meet(EZombieType.ZombieSpecialNun, new Vector3(0f, 0f, 12f), out var player);
        var health = player.GetComponent<ZS_Health>();
        EngineLoop.RunFrames(10);
        Assert.That(player.CharacterControl.SpeedModifier(), Is.EqualTo(1f), "past her range of 8");
        Assert.That(health.Health, Is.EqualTo(100f));
        // Moved to 4 units, inside that range, and close enough that the scream reaches him while
        // her melee does not yet.
        nun.transform.position = player.transform.position + new Vector3(0f, 0f, 4f);
        EngineLoop.RunFrames(30);
        Assert.That(player.CharacterControl.SpeedModifier(), Is.LessThan(1f), "slowed");
        Assert.That(health.Health, Is.LessThan(100f), "hurt by the scream before her melee reaches him");
        Assert.That(player.transform.Find("ScreamSound").GetComponent<AudioSource>().volume, Is.GreaterThan(0f), "he hears it");
        nun.Health.Remove();
        // Two frames after her removal the slow must already be gone.
        EngineLoop.RunFrames(2);
        Assert.That(player.CharacterControl.SpeedModifier(), Is.EqualTo(1f), "her death ends the scream");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void PrisonerPinsAndBitesThePlayerAndThePinEndsWhenHeDies()
    {
        var prisoner = Meet(EZombieType.ZombieSpecialPrisoner, new Vector3(0f, 0f, 4f), out var player);
        var animator = player.CharacterControl.CharacterReceiver.Animator;
        TestGame.RunUntil(() => player.HasActiveDisabler(), "the pin");
        Assert.That(animator.GetBool("IsPrisonerDisable"), "the pinned animation");
        // Passes whether the weapon was cleared or only deactivated.
        Assert.That(player.ItemSelection.GetCurrentWeapon() == null || !player.ItemSelection.GetCurrentWeapon().gameObject.activeInHierarchy, "pinned, his weapon put away");
        float health = player.Health.Health;
        TestGame.RunUntil(() => player.Health.Health < health, "the bite");
        player.Health.Remove();
        EngineLoop.RunFrames(2);
        // Both the disabler and the animator flag must be cleared, so one left set fails the test.
        Assert.That(player.HasActiveDisabler() || animator.GetBool("IsPrisonerDisable"), Is.False, "his death ends the pin");
        Assert.That(prisoner.CharacterController.CharacterReceiver.Animator.GetBool("SpecialState"), Is.False, "the prisoner lets go");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void PrisonerKilledWhilePinningThePlayerAndSpawnedAgainFromThePoolPinsHimAgain()
    {
        var prisoner = Meet(EZombieType.ZombieSpecialPrisoner, new Vector3(0f, 0f, 4f), out var player);
        TestGame.RunUntil(() => player.HasActiveDisabler(), "the pin");
        prisoner.Health.Remove();
        // Waiting for activeSelf to turn false means the body has gone back to the pool before it
        // is spawned again.
        TestGame.RunUntil(() => !prisoner.gameObject.activeSelf, "its body back in the pool");
        Assert.That(player.HasActiveDisabler(), Is.False, "its death lets him go");
        // SpawnInSession must hand back this very instance. The pin that follows then shows the
        // pooled body's pin state was reset between lives.
        Assert.That(ZombiesTests.SpawnInSession(EZombieType.ZombieSpecialPrisoner, player.transform.position + new Vector3(0f, 0f, 4f)), Is.SameAs(prisoner), "the same body again");
        TestGame.RunUntil(() => player.HasActiveDisabler(), "the pin in its next life");
    }

    [Test]
    public void BarkrexOpensPortalsAndSummonsDogsThatAttack()
    {
        // At 20 units the barkrex stays far from the player, so the dog's bite, not the barkrex,
        // hurts him below.
        var barkrex = Meet(EZombieType.ZombieSpecialBarkrex, new Vector3(0f, 0f, 20f), out var player);
        Assert.That(Object.FindObjectsOfType<ZS_RFX4EffectSettings>().Count(p => p.gameObject.activeInHierarchy && p.IsVisible), Is.EqualTo(2), "the level's spawn points' two portals");
        TestGame.RunUntil(() => Alive().Any(z => z.ZombieType == EZombieType.ZombieSpecialHellDog), "a dog summoned");
        var dog = Alive().First(z => z.ZombieType == EZombieType.ZombieSpecialHellDog);
        // Two in the wave's total: the barkrex and the summoned dog.
        Assert.That(ZS_WaveSystemServer.Instance.TotalZombieCount, Is.EqualTo(2), "the wave counts it");
        // The player is put 4 units behind the dog along z, so its attack reaches him.
        player.transform.position = dog.transform.position + new Vector3(0f, 0f, -4f);
        float health = player.Health.Health;
        TestGame.RunUntil(() => player.Health.Health < health, "the dog's bite");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void BerserkersSlamHurtsAndItsSwingThrowsThePlayerWhoLandsAgain()
    {
        var berserker = Meet(EZombieType.ZombieSpecialBerserker, new Vector3(0f, 0f, 4f), out var player);
        Vector3 start = player.transform.position;
        TestGame.RunUntil(() => player.HasActiveDisabler(), "the throw");
        // Below 80 after a single throw means both the slam and the swing landed.
        Assert.That(player.Health.Health, Is.LessThan(80f), "the slam and the swing");
        Assert.That(player.CharacterControl.CharacterReceiver.Animator.GetBool("IsBerserkerThrow"), "thrown");
        EngineLoop.RunFrames(5);
        Assert.That(player.transform.position.y, Is.GreaterThan(start.y), "in the air");
        TestGame.RunUntil(() => !player.HasActiveDisabler(), "the landing");
        // The berserker stood at +z, so a throw away from it lowers z. More than 1 unit rules out
        // a mere shove.
        Assert.That(player.transform.position.z, Is.LessThan(start.z - 1f), "thrown away from the berserker");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void TentacleGrabsAndDragsThePlayerInAndLetsGoWhenHeGetsOutOfItsReach()
    {
        var tentacle = Meet(EZombieType.ZombieSpecialTentacle, new Vector3(0f, 0f, 8f), out var player);
        // A local function, so each call measures the current positions while the tentacle drags
        // him.
        float Distance() => (tentacle.transform.position - player.transform.position).magnitude;
        TestGame.RunUntil(() => player.HasActiveDisabler(), "the grab");
        // The search includes inactive children, because the mesh is hidden between reaches and
        // this must find it either way.
        var mesh = tentacle.GetComponentsInChildren<MeshRenderer>(true).Single(r => r.name == "Mesh").gameObject;
        Assert.That(mesh.activeInHierarchy, "the tentacle drawn to him");
        Assert.That(player.CharacterControl.CharacterReceiver.Animator.GetBool("IsTentacleDisable"));
        Assert.That(player.Health.Health, Is.LessThan(100f), "the grab's damage");
        float grabbed = Distance();
        EngineLoop.RunFrames(30);
        // Dragged in means at least 1 unit closer within 30 frames of the grab.
        Assert.That(Distance(), Is.LessThan(grabbed - 1f), "dragged in");
        TestGame.RunUntil(() => !player.HasActiveDisabler(), "let go once he is pulled in");
        // Its next reach, with him standing in its range: he runs off past its reach before it gets him.
        player.transform.position = tentacle.transform.position + new Vector3(0f, 0f, -9.5f);
        TestGame.RunUntil(() => mesh.activeInHierarchy, "the next reach");
        // Moved to 14 units once the reach shows, he is past its reach. Five frames later the mesh
        // must be drawn back with no grab.
        player.transform.position = tentacle.transform.position + new Vector3(0f, 0f, -14f);
        EngineLoop.RunFrames(5);
        Assert.That(mesh.activeInHierarchy || player.HasActiveDisabler(), Is.False, "the tentacle drawn back");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    /// <summary>
    /// Only active acid pools count, so a dried pool back in the pool of objects is not found.
    /// </summary>
    static ZS_AcidEffect2[] AcidPools() => Object.FindObjectsOfType<ZS_AcidEffect2>().Where(a => a.gameObject.activeInHierarchy).ToArray();

    [Test]
    public void SpitterLeavesAnAcidPoolWhereItDiesThatHurtsThePlayerInIt()
    {
        var spitter = Meet(EZombieType.ZombieSpecialSpitter, new Vector3(0f, 0f, 2f), out var player);
        Vector3 at = spitter.transform.position;
        spitter.Health.Remove();
        EngineLoop.Step();
        // The acid must lie within 0.1 of where the spitter stood when it died.
        Assert.That(AcidPools().Select(a => (a.transform.position - at).magnitude), Has.Some.LessThan(0.1f), "acid where it died");
        TestGame.RunUntil(() => player.Health.Health < 100f, "the acid's damage");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void AcidPoolTakenAgainAsItDriesUpHurtsThePlayerInIt()
    {
        var first = Meet(EZombieType.ZombieSpecialSpitter, new Vector3(0f, 0f, 1f), out var player, 2);
        var second = Alive().Single(z => z.ZombieType == EZombieType.ZombieSpecialSpitter && z != first);
        // The second spitter is kept 30 units off, so only the first one's acid is near the
        // player.
        second.transform.position = player.transform.position + new Vector3(0f, 0f, 30f);
        first.Health.Remove();
        EngineLoop.Step();
        // Single means exactly one acid pool is active after the first death.
        var pool = AcidPools().Single();
        TestGame.RunUntil(() => !pool.gameObject.activeInHierarchy, "the acid dried up");
        // The second dies at the player in the same frame: its acid is the same pooled object again.
        second.transform.position = player.transform.position + new Vector3(0f, 0f, 1f);
        // No step runs between the removal and the next assert, so the dried pool must be taken
        // again within the same frame.
        second.Health.Remove();
        Assert.That(pool.gameObject.activeInHierarchy, "the pool taken again");
        float health = player.Health.Health;
        TestGame.RunUntil(() => player.Health.Health < health, "the new acid's damage");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void PlayerSlowsWithAZombieClose()
    {
        var walker = Meet(EZombieType.ZombieWalking, new Vector3(0f, 0f, 8f), out var player);
        EngineLoop.Step();
        Assert.That(player.CharacterControl.SpeedModifier(), Is.EqualTo(1f));
        // Exact equality: a zombie close makes the modifier exactly 0.5, and the next assert
        // checks the walker is within 3 units.
        TestGame.RunUntil(() => player.CharacterControl.SpeedModifier() == 0.5f, "the walker close");
        Assert.That((walker.transform.position - player.transform.position).magnitude, Is.LessThanOrEqualTo(3f));
        walker.Health.Remove();
        EngineLoop.RunFrames(2);
        Assert.That(player.CharacterControl.SpeedModifier(), Is.EqualTo(1f));
    }

    [Test]
    public void ThreeQuickKillsPlayTheCalloutAndSlowTimeOffline()
    {
        // Three walkers at 20 units, too far to touch the player while they are killed.
        Meet(EZombieType.ZombieWalking, new Vector3(0f, 0f, 20f), out var player, 3);
        var callout = GameObject.Find("GameManager(Clone)").transform.Find("KillTracker").GetComponent<AudioSource>();
        // Killed as the player's gun kills: the damage's owner is the player.
        var walkers = Alive();
        for (int i = 0; i < 3; i++)
        {
            // Before each kill, neither the callout nor slow motion may have started, so both need
            // the third kill.
            Assert.That(callout.isPlaying || Time.timeScale < 1f, Is.False, "not after " + i + " kills");
            // Damage of 1000 per walker, owned by the current player's connected player, so the
            // kills are credited to him.
            walkers[i].Health.TakeDamage(ZS_GameManagerClient.Instance.CurrentPlayer.connectedPlayer.player, 1000f, ZS_Vector3.zero, EDamageType.Physical, player.gameObject, EAttackType.Direct, false, 1f, 1f, 1f);
            // Ten frames between kills keep the three close together while letting each death be
            // handled.
            EngineLoop.RunFrames(10);
        }
        Assert.That(callout.isPlaying, "the callout");
        Assert.That(Time.timeScale, Is.LessThan(1f), "slow motion");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
