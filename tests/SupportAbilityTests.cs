/*
 * Checks the support abilities in a solo session: they are bought with the shop's buttons in the
 * build phase and used through the support menu's buttons. SetUp starts a session for each test,
 * and the class records quantity changes through its callback; TearDown unregisters it and
 * releases the input. DroneTests learns the drone skill from inside the player-spawned callback so
 * that the drone is made with the player, and it resets the skill manager afterwards. Tests that
 * need zombies to stay in range or in a strip put them back in place each frame.
 */
using System.Linq;
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;

/// <summary>Support abilities of the player in a running solo session, bought in the shop and called in with the support menu's buttons.</summary>
public class SupportAbilityTests : ZS_IOnSupportAbilityQuantityChanged
{
    ZS_PlayerControl player;
    readonly List<string> quantities = new List<string>();

    [SetUp]
    public void SetUp()
    {
        player = TestGame.StartSession();
        quantities.Clear();
    }

    [TearDown]
    public void TearDown()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnSupportAbilityQuantityChanged>(this);
        Input.ResetInputState();
    }

    /// <summary>
    /// Returns the first ability of type T in the global list, matched by its runtime type, or null
    /// when none matches.
    /// </summary>
    static ZS_SupportAbility Prefab<T>() where T : ZS_SupportAbility
    {
        foreach (var ability in ZS_GlobalList.GetAllSupportAbilities())
            if (ability is T) return ability;
        return null;
    }

    public void OnSupportAbilityQuantityChanged(ZS_PlayerControl player, ZS_SupportAbility supportAbility, int oldValue, int newValue)
    {
        // Recorded as name old>new, for example PlaneRun 0>1 after the first buy.
        quantities.Add(supportAbility.ItemName() + " " + oldValue + ">" + newValue);
    }

    static ZS_ZombieController Zombie(Vector3 position)
    {
        // No health is given here; the tests expect such a zombie to start at 100.
        return ZombiesTests.SpawnInSession(EZombieType.ZombieWalking, position);
    }

    /// <summary>Abilities bought with the shop's buttons in the build phase, the shop closed again.</summary>
    static void BuyInShop(ZS_SupportAbility ability, int count)
    {
        // Cash is set to exactly count times the price, so a purse left at 0 shows that each buy
        // was paid. The second ShowShop press closes the shop.
        BuildModeTests.ToBuildPhase();
        ShopSessionTests.SetCash(ability.ItemPrice() * count);
        TestGame.Press(ControlsSettings.ControlType.ShowShop);
        ShopSessionTests.Tab("SupportAbilities");
        for (int i = 0; i < count; i++) ShopSessionTests.Click(ShopSessionTests.Buy(ability));
        TestGame.Press(ControlsSettings.ControlType.ShowShop);
        // Past the build phase's clearing of the zombies left over, two seconds in.
        EngineLoop.RunFrames(150);
    }

    /// <summary>The support menu's button for the ability.</summary>
    static UnityEngine.UI.Button MenuItem(ZS_SupportAbility ability) =>
        Object.FindObjectOfType<ZS_HUDManager>().GetComponentInChildren<ZS_SupportMenuUI>().GetComponentsInChildren<ZS_SupportMenuItemUI>()
            .Single(item => item.supportAbility.ItemName() == ability.ItemName()).GetComponent<UnityEngine.UI.Button>();

    /// <summary>
    /// The ability from the global list serves only to find its button by name.
    /// </summary>
    static void Activate<T>() where T : ZS_SupportAbility => ShopSessionTests.Click(MenuItem(Prefab<T>()));

    [Test]
    public void TheGunshipsPlaneFiresAtTheClosestZombie()
    {
        // One gunship is bought and a zombie placed 6 ahead; the test waits until the zombie's
        // health drops below 100.
        BuyInShop(Prefab<ZS_SupportAbilityGunShip>(), 1);
        var zombie = Zombie(player.transform.position + new Vector3(0, 0, 6));
        Activate<ZS_SupportAbilityGunShip>();
        TestGame.RunUntil(() => zombie.Health.Health < 100f, "the zombie shot from the plane");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void ThePlaneRunShootsTheZombiesInItsStripAtThePlayersAimThenIsGone()
    {
        BuyInShop(Prefab<ZS_SupportAbilityPlaneRun>(), 1);
        // The mouse kept on a point ahead of the player while the aim settles.
        Vector3 aim = player.transform.position + new Vector3(0, 1.4f, 8);
        for (int i = 0; i < 30; i++)
        {
            Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(aim));
            EngineLoop.Step();
        }
        // The plane run object exists right after activation. Its start is compared to the aim on
        // x and z only, within 1.
        Activate<ZS_SupportAbilityPlaneRun>();
        var run = Object.FindObjectOfType<ZS_PlaneRun>();
        Vector3 start = run.transform.position;
        Assert.That(Vector3.Distance(new Vector3(start.x, 0, start.z), new Vector3(aim.x, 0, aim.z)), Is.LessThan(1f), "made at the aim");

        // A line of zombies down the middle of the strip, which runs ahead from the aim, and one beside it.
        Vector3 forward = player.transform.forward, ground = new Vector3(start.x, player.transform.position.y, start.z);
        var inStrip = new List<ZS_ZombieController>();
        // Thirteen zombies 0.8 apart, from 0.4 to 10.0 along the player's forward (12 × 0.8 + 0.4
        // = 10.0).
        for (int d = 0; d < 13; d++) inStrip.Add(Zombie(ground + forward * (d * 0.8f + 0.4f)));
        // Five ahead and six to the side, outside the strip, so its health must stay at 100.
        var beside = Zombie(ground + forward * 5 + Vector3.Cross(forward, Vector3.up) * 6);
        var all = new List<ZS_ZombieController>(inStrip) { beside };
        var positions = all.ConvertAll(z => z.transform.position);
        // Runs up to 900 frames and stops once the plane run is destroyed, since a destroyed Unity
        // object compares equal to null.
        for (int i = 0; i < 900 && run != null; i++)
        {
            // Kept where they stand: their walk toward the player would carry them off.
            for (int z = 0; z < all.Count; z++) all[z].transform.position = positions[z];
            EngineLoop.Step();
        }
        Assert.That(run == null, Is.True, "the plane run is cleaned up once flown, flared and fired");
        Assert.That(inStrip.FindAll(z => z.Health.Health < 100f), Is.Not.Empty, "its shots hit the strip");
        Assert.That(beside.Health.Health, Is.EqualTo(100f));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void EachAbilityIsHeldOnceAndCountsWhatIsBoughtAndUsed()
    {
        // One entry for each ability in the global list, each at quantity 0.
        Assert.That(player.SupportAbilities, Has.Count.EqualTo(ZS_GlobalList.GetAllSupportAbilities().Length), "every ability is held from the start");
        Assert.That(player.SupportAbilities.TrueForAll(ability => ability.Quantity == 0), Is.True);

        GlobalCallbackSystem.RegisterCallback<ZS_IOnSupportAbilityQuantityChanged>(this);
        var planeRun = Prefab<ZS_SupportAbilityPlaneRun>();
        var button = MenuItem(planeRun);
        // At quantity 0 the button cannot be clicked.
        Assert.That(button.interactable, Is.False, "none to use yet");
        // Buying two with cash set to twice the price leaves 0. Using one then takes the quantity
        // from 2 to 1, and the three changes arrive in that order.
        BuyInShop(planeRun, 2);
        Assert.That(ShopSessionTests.Cash, Is.EqualTo(0), "each paid with cash");
        Assert.That(button.interactable, Is.True);
        ShopSessionTests.Click(button);

        // Still one plane run entry after two buys, so the quantity counts them instead of adding
        // entries.
        Assert.That(player.SupportAbilities.FindAll(ability => ability is ZS_SupportAbilityPlaneRun), Has.Count.EqualTo(1));
        Assert.That(quantities, Is.EqualTo(new[] { "PlaneRun 0>1", "PlaneRun 1>2", "PlaneRun 2>1" }));
        // The button's text shows the quantity left.
        Assert.That(button.GetComponentInChildren<UnityEngine.UI.Text>().text, Is.EqualTo("1"));
    }
}

/// <summary>The drone of a player who learned its skill, in a running solo session.</summary>
public class DroneTests : ZS_IOnPlayerSpawned
{
    ZS_PlayerControl player;
    /// <summary>
    /// Read by OnPlayerSpawned to decide whether to learn the drone skill.
    /// </summary>
    bool learnDrone;

    // The skill is learned before the player's body is made, as a saved skill tree would have it.
    public void OnPlayerSpawned(ZS_PlayerControl player, bool isLocal)
    {
        // Acts only for the local player, and only while Start has the callback registered; the
        // skill asset is loaded from Resources by its path.
        if (learnDrone && isLocal) ZS_SkillManager.GetPlayerSkillContainer().Upgrade(Resources.Load<ZS_SkillBase>("Skills/Soldier/Drone"));
    }

    /// <summary>
    /// The spawn callback is registered only around StartSession, so only that spawn learns the
    /// skill. A second call starts a new session, as the death test does.
    /// </summary>
    void Start(bool drone)
    {
        learnDrone = drone;
        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerSpawned>(this);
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
        // Given health 100 through OnZombieSpawned, then placed.
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, 100, 1, 1f, 1f);
        zombie.transform.position = position;
        return zombie;
    }

    [Test]
    public void ADroneComesWithThePlayerWhoLearnedItFollowsThemAndShootsAZombie()
    {
        Start(true);
        var drone = Object.FindObjectOfType<ZS_AIMonoBehaviourDroneManager>();
        // Made 3 above the player at once. After the player moves 10 along x, 120 frames bring the
        // drone to 2 short on x and still 3 up.
        Assert.That(Vector3.Distance(drone.transform.position, player.transform.position + new Vector3(0, 3, 0)), Is.LessThan(0.01f), "made above the player at its hover height");
        player.transform.position += new Vector3(10, 0, 0);
        EngineLoop.RunFrames(120);
        Assert.That(Vector3.Distance(drone.transform.position, player.transform.position + new Vector3(-2, 3, 0)), Is.LessThan(0.01f), "it follows, stopping within its range");

        var zombie = Zombie(player.transform.position + new Vector3(0, 0, 6));
        var magazine = drone.DroneController.Weapon.Magazine;
        // The ammo is read as soon as the zombie is placed, so any drop within 60 frames is the
        // drone's fire.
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
        // A second session in the same test, this time with the skill learned, has a drone; one
        // step after the fatal hit the drone is gone.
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
        // Spawned second, then given 100000 health by a second OnZombieSpawned call so it survives
        // the whole test.
        var target = Zombie(player.transform.position + new Vector3(0, 0, 3));
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(target, 100000, 1, 1f, 1f);
        EngineLoop.RunFrames(30);
        float health = target.Health.Health;
        Assert.That(health, Is.LessThan(100000f));
        // The other zombie is brought as near as the target, and both are held in place each
        // frame. The drone keeps hitting the target and never hits the other.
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
        // Fourteen ahead; over 60 frames the drone fires no shot and the zombie takes no damage.
        var zombie = Zombie(player.transform.position + new Vector3(0, 0, 14));
        int ammo = drone.DroneController.Weapon.Magazine.CurrentAmmo;
        EngineLoop.RunFrames(60);
        Assert.That(drone.DroneController.Weapon.Magazine.CurrentAmmo, Is.EqualTo(ammo));
        Assert.That(zombie.Health.Health, Is.EqualTo(100f));
    }
}
