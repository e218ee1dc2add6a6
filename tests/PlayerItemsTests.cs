/*
 * Runs a solo session for each test, with 5000 cash added and the rifle drawn, then drives the
 * player through input: keys, the mouse wheel, the fire button and shop clicks made in the build
 * phase. The helpers build on one another. InShop reaches the build phase, opens and closes the
 * shop around a set of clicks and lets the phase settle, and BuyInShop, BuyFlashlight and
 * BuyMinigun all go through it. HoldFire and Landed time the firing and the thrown bodies. Private
 * state such as isItemBeingUsed and currentRecoil is read by name through WorldTests.Get. The
 * mouse is aimed ahead of the player, so shots and throws go forward along z.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The player's equipment, item switching, the usable item, burning, recoil, overheating and the crosshair's ammo fill
/// in a running solo session, driven by the input as the player drives them.
/// </summary>
public class PlayerItemsTests
{
    ZS_PlayerControl player;
    /// <summary>
    /// The connected player that the session's cash is credited to.
    /// </summary>
    ZS_ConnectedPlayerObject buyer;
    /// <summary>The character's rifle, drawn at the start from the second slot; the first holds another.</summary>
    ZS_WeaponBase rifle;

    [SetUp]
    public void SetUp()
    {
        player = TestGame.StartSession();
        buyer = ZS_ServerManagment.Instance.GetCurrentPlayer();
        var manager = ZS_GameManagerClient.Instance;
        // Cash is added before any shop visit, for the purchases that the tests make.
        manager.CashAdd(buyer, new ZS_ResourceCash(5000));
        // Waits until the selector has a current weapon that is also active and equipped, not
        // merely selected.
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() != null && Drawn(player.ItemSelection.GetCurrentWeapon()), "the rifle drawn");
        rifle = player.ItemSelection.GetCurrentWeapon();
        // The mouse kept on a point ahead of the player while the camera settles.
        for (int i = 0; i < 30; i++)
        {
            // The point is re-aimed on each of 30 frames while the camera still moves. It lies 8
            // ahead in z and 1.4 up, which is where later shots and throws go.
            Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(player.transform.position + new Vector3(0, 1.4f, 8)));
            EngineLoop.Step();
        }
    }

    /// <summary>
    /// Resets every simulated key, the mouse and the wheel, so input held by a failing test does
    /// not carry over.
    /// </summary>
    [TearDown]
    public void TearDown() => Input.ResetInputState();

    ZS_WeaponBase Weapon(ZS_ItemSelector.WeaponSlot slot) => player.ItemSelection.GetWeapon(slot);

    /// <summary>
    /// A weapon counts as drawn only when it is the current one, its object is active and the
    /// selector reports it equipped; selecting it alone is not enough.
    /// </summary>
    bool Drawn(ZS_WeaponBase weapon) => player.ItemSelection.GetCurrentWeapon() == weapon && weapon.gameObject.activeInHierarchy && player.ItemSelection.IsCurrentWeaponEquipped();

    /// <summary>
    /// Reads a member by name through WorldTests.Get; the cast throws if the member's value is not
    /// of type T.
    /// </summary>
    static T Get<T>(object target, string name) => (T)WorldTests.Get(target, name);

    /// <summary>
    /// Inactive children are searched too, since the flashlight and laser start inactive; First
    /// throws if no child has that name.
    /// </summary>
    GameObject Child(string name) => player.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

    /// <summary>The shop opened with its key in the build phase; what <paramref name="buy"/> clicks there, then the shop closed again.</summary>
    public static void InShop(System.Action buy)
    {
        BuildModeTests.ToBuildPhase();
        TestGame.Press(ControlsSettings.ControlType.ShowShop);
        buy();
        // The same control closes the shop, hence the second press.
        TestGame.Press(ControlsSettings.ControlType.ShowShop);
        // Past the build phase's clearing of the zombies left over, two seconds in.
        EngineLoop.RunFrames(150);
    }

    /// <summary>A usable item bought with the shop's button in the build phase, the shop closed again.</summary>
    static void BuyInShop(ZS_IItem item) => InShop(() =>
    {
        ShopSessionTests.Tab("UsableItems");
        ShopSessionTests.Click(ShopSessionTests.Buy(item));
    });

    /// <summary>
    /// Single throws unless exactly one unique equipment upgrade unlocks the given name.
    /// </summary>
    static ZS_BuyableEquipment Equipment(string unlocks) => ZS_GlobalList.GetAllEquimentUpgrades().OfType<ZS_BuyableEquipmentUnique>().Single(e => e.Unlocks == unlocks);

    static ZS_BuyableEquipment Flashlight => Equipment("Flashlight");

    /// <summary>The flashlight bought with the gear tab's button.</summary>
    static void BuyFlashlight() => InShop(() =>
    {
        ShopSessionTests.Tab("Equipment");
        ShopSessionTests.Click(ShopSessionTests.Buy(Flashlight));
    });

    /// <summary>The minigun bought with the first slot's tab in place of the weapon held there (the alert's Ok), drawn.</summary>
    ZS_WeaponBase BuyMinigun()
    {
        // First throws if no weapon is named Minigun; the alert's Ok accepts replacing the weapon
        // held in slot 1.
        var minigun = ZS_GlobalList.GetAllWeapons().First(w => w.name == "Minigun");
        InShop(() =>
        {
            ShopSessionTests.Tab("Slot1");
            ShopSessionTests.Click(ShopSessionTests.Buy(minigun));
            ShopSessionTests.Click(AlertManager.Instance.transform.Find("Ok"));
        });
        var bought = Weapon(ZS_ItemSelector.WeaponSlot.Slot_1);
        Assert.That(bought.name, Does.StartWith("Minigun"));
        TestGame.RunUntil(() => Drawn(bought), "the minigun drawn");
        // The draw animation plays to its end before the fire.
        EngineLoop.RunFrames(30);
        return bought;
    }

    /// <summary>The trigger held for the frames (one pull by default), then released.</summary>
    internal static void HoldFire(int frames = 1)
    {
        // Mouse0 is held for the given frames, then one more Step runs with it released, so the
        // release has been seen before the caller checks anything.
        Input.SetKey(KeyCode.Mouse0, true);
        EngineLoop.RunFrames(frames);
        Input.SetKey(KeyCode.Mouse0, false);
        EngineLoop.Step();
    }

    [Test]
    public void TheFlashlightBoughtWithTheGearTabTogglesByItsKeyAndIsSoldOnce()
    {
        GameObject flashlight = Child("Flashlight"), laser = Child("Laser");
        // Before any purchase, pressing the equipment keys leaves both children inactive and night
        // vision off.
        TestGame.Press(KeyCode.F);
        TestGame.Press(KeyCode.L);
        TestGame.Press(KeyCode.N);
        Assert.That(flashlight.activeSelf, Is.False, "not bought");
        Assert.That(laser.activeSelf, Is.False, "not bought");
        Assert.That(player.EquipmentSelector.NightVisionState, Is.False);

        BuyFlashlight();
        // IsAvailable turns false once the flashlight has been bought, so the shop offers it only
        // once.
        Assert.That(Flashlight.IsAvailable(player), Is.False, "bought once");
        TestGame.Press(KeyCode.F);
        Assert.That(flashlight.activeSelf, Is.True);
        TestGame.Press(KeyCode.F);
        Assert.That(flashlight.activeSelf, Is.False, "a second press turns it off");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void TheLaserAndTheNightVisionBoughtWithTheGearTabToggleByTheirKeys()
    {
        GameObject laser = Child("Laser"), overlay = HudTests.Hud("NightVision/Overlay").gameObject;
        // Night vision is checked in two places: the effect component on the player camera and the
        // HUD overlay.
        var nightVision = ZS_PlayerCamera.TargetCamera.GetComponent<DeferredNightVisionEffect>();
        InShop(() =>
        {
            ShopSessionTests.Tab("Equipment");
            ShopSessionTests.Click(ShopSessionTests.Buy(Equipment("Laser")));
            ShopSessionTests.Click(ShopSessionTests.Buy(Equipment("Nightvision")));
        });
        TestGame.Press(ControlsSettings.ControlType.UseLaser);
        TestGame.Press(ControlsSettings.ControlType.UseNightvision);
        Assert.That(laser.activeSelf, Is.True);
        Assert.That(nightVision.enabled && overlay.activeSelf, Is.True, "the camera's effect and the HUD's overlay");
        TestGame.Press(ControlsSettings.ControlType.UseLaser);
        TestGame.Press(ControlsSettings.ControlType.UseNightvision);
        Assert.That(laser.activeSelf || nightVision.enabled || overlay.activeSelf, Is.False, "a second press turns them off");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void DeathTurnsTheEquipmentOffAndResumingBringsBackWhatWasOn()
    {
        GameObject flashlight = Child("Flashlight");
        BuyFlashlight();
        TestGame.Press(KeyCode.F);
        // 10000 damage with no attacker kills the player, and one Step lets the death turn the
        // equipment off.
        player.Health.TakeDamage(null, 10000, ZS_Vector3.zero, EDamageType.Unknown);
        EngineLoop.Step();
        Assert.That(flashlight.activeSelf, Is.False);
        // ResumeEquipment brings back the state that the equipment had before the death.
        player.EquipmentSelector.ResumeEquipment();
        Assert.That(flashlight.activeSelf, Is.True, "it was on");
    }

    [Test]
    public void TheNextWeaponKeyGoesToTheNextSlotAndThePreviousKeyBack()
    {
        // Slots 1 (the minigun, drawn), 2 (the rifle) and 3 (empty): next goes to slot 2, previous from there back to slot 1.
        BuyMinigun();
        // Q steps to the next weapon and X to the previous one in these tests.
        TestGame.Press(KeyCode.Q);
        Assert.That(player.ItemSelection.GetCurrentWeaponSlot(), Is.EqualTo(ZS_ItemSelector.WeaponSlot.Slot_2));
        TestGame.RunUntil(() => Drawn(rifle), "the rifle drawn");
        TestGame.Press(KeyCode.X);
        Assert.That(player.ItemSelection.GetCurrentWeaponSlot(), Is.EqualTo(ZS_ItemSelector.WeaponSlot.Slot_1));
    }

    [Test]
    public void TheMouseWheelStepsToTheNextAndThePreviousWeapon()
    {
        BuyMinigun();
        // A positive wheel delta steps to the next slot and a negative one to the previous; each
        // delta is read on the single Step after it is set.
        Input.SetMouseScrollDelta(new Vector2(0f, 1f));
        EngineLoop.Step();
        Assert.That(player.ItemSelection.GetCurrentWeaponSlot(), Is.EqualTo(ZS_ItemSelector.WeaponSlot.Slot_2));
        TestGame.RunUntil(() => Drawn(rifle), "the rifle drawn");
        Input.SetMouseScrollDelta(new Vector2(0f, -1f));
        EngineLoop.Step();
        Assert.That(player.ItemSelection.GetCurrentWeaponSlot(), Is.EqualTo(ZS_ItemSelector.WeaponSlot.Slot_1));
    }

    [Test]
    public void TheShopOffersTheMinigunBesideTheHeldRifleButNotTheRifleAgain()
    {
        var weapons = ZS_GlobalList.GetAllWeapons();
        // The minigun can be bought beside the rifle, while the rifle itself is refused because
        // the player already holds it.
        Assert.That(weapons.First(w => w.name == "Minigun").IsAvailable(player), Is.True);
        Assert.That(weapons.First(w => w.name == "Rifle").IsAvailable(player), Is.False, "held already");
    }

    [Test]
    public void TheWeaponKeysSwitchBetweenTheRifleAndABoughtSecondWeapon()
    {
        ZS_WeaponBase minigun = BuyMinigun();

        TestGame.Press(KeyCode.Alpha3);
        TestGame.RunUntil(() => Drawn(rifle), "the rifle drawn again");
        // Switching puts the other weapon away: only the drawn weapon's object stays active.
        Assert.That(minigun.gameObject.activeSelf, Is.False, "the minigun is put away");
        TestGame.Press(KeyCode.Alpha1);
        TestGame.RunUntil(() => Drawn(minigun), "the minigun drawn again");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void TheKeyOfAnEmptySlotAndThePreviousWeaponKeyPassOverIt()
    {
        ZS_WeaponBase first = Weapon(ZS_ItemSelector.WeaponSlot.Slot_1);
        // Alpha1 reaches the empty third slot here. The selector passes over it to the first
        // slot's weapon, and X then goes back to the rifle, skipping the third slot again.
        TestGame.Press(KeyCode.Alpha1);
        TestGame.RunUntil(() => Drawn(first), "the empty third slot passes on to the first");
        TestGame.Press(KeyCode.X);
        TestGame.RunUntil(() => Drawn(rifle), "the previous weapon, past the empty third slot");
        Assert.That(first.gameObject.activeSelf, Is.False);
    }

    [Test]
    public void TheRifleDrawnAgainAfterTenSwitchesSitsInTheHandAsAtFirstAndHitsAWalker()
    {
        ZS_WeaponBase other = Weapon(ZS_ItemSelector.WeaponSlot.Slot_1);
        Transform barrelEnd = rifle.transform.Find("BarrelEnd");
        Vector3 first = barrelEnd.position - player.transform.position;
        // The wheel's delta holds for one frame.
        void Scroll(float delta)
        {
            Input.SetMouseScrollDelta(new Vector2(0f, delta));
            EngineLoop.Step();
        }
        // The first and second slots' keys, next and previous, the wheel up and down: each draws the other weapon, then the rifle.
        var draws = new System.Action[] { () => TestGame.Press(ControlsSettings.ControlType.EquipPrimary), () => TestGame.Press(ControlsSettings.ControlType.EquipSecondary),
            () => TestGame.Press(ControlsSettings.ControlType.NextWeapon), () => TestGame.Press(ControlsSettings.ControlType.PreviousWeapon), () => Scroll(1f), () => Scroll(-1f) };
        // draws[i % 6] alternates which weapon comes out: i=0 primary draws the other, i=1
        // secondary the rifle, i=2 next passes the empty third slot to the other, i=3 previous the
        // rifle, i=4 and 5 the wheel, and i=6 to 9 repeat the first four, so the rifle is drawn at
        // the end.
        for (int i = 0; i < 10; i++)
        {
            draws[i % draws.Length]();
            TestGame.RunUntil(() => Drawn(i % 2 == 0 ? other : rifle), "draw " + (i + 1));
        }
        EngineLoop.RunFrames(30);
        // Thirty frames let the draw animation finish; the barrel end is measured relative to the
        // player, so only the weapon's pose is compared.
        Assert.That(Vector3.Distance(barrelEnd.position - player.transform.position, first), Is.LessThan(0.1f), "the barrel end where it stood at the first draw");

        // The walker stands 8 ahead, on the line to the point the mouse aims at.
        var walker = ZombiesTests.SpawnInSession(EZombieType.ZombieWalking, player.transform.position + new Vector3(0, 0, 8));
        HoldFire();
        Assert.That(walker.Health.Health, Is.LessThan(100f), "the shot at the mouse hurts the walker");
    }

    /// <summary>Where the thrown body comes to lie, ahead of the player on the floor, still unexploded.</summary>
    Vector3 Landed()
    {
        ZS_BulletOnContact thrown = null;
        // The assignment inside the lambda keeps the first active thrown body for the second wait,
        // which ends when the body either goes inactive or comes to rest.
        TestGame.RunUntil(() => (thrown = Object.FindObjectsOfType<ZS_BulletOnContact>().FirstOrDefault(b => b.gameObject.activeInHierarchy)) != null, "the thrown body");
        TestGame.RunUntil(() => !thrown.gameObject.activeInHierarchy || thrown.GetComponent<Rigidbody>().velocity == Vector3.zero, "the thrown body landing");
        // Ending the wait by going inactive fails here, so the body must have come to rest before
        // it exploded; y of 0 means it lies on the floor.
        Assert.That(thrown.gameObject.activeInHierarchy, "it lands before it goes off");
        Vector3 at = thrown.transform.position;
        Assert.That(at.y, Is.EqualTo(0f));
        Assert.That(at.z - player.transform.position.z, Is.GreaterThan(2f), "thrown ahead, where the player aims");
        return at;
    }

    [Test]
    public void TheGrenadeIsThrownByItsAnimationExplodesAndTheWeaponComesBack()
    {
        // The first usable item in the global list is taken to be the grenade.
        var grenade = ZS_GlobalList.GetAllUsableItems()[0];
        BuyInShop(grenade);
        // Both zombies are spawned before the throw and are moved beside the landing point only
        // once it is known.
        var near = ZombiesTests.SpawnInSession(EZombieType.ZombieWalking, player.transform.position + new Vector3(0, 0, 2));
        var far = ZombiesTests.SpawnInSession(EZombieType.ZombieWalking, player.transform.position + new Vector3(0, 0, 30));

        // Alpha4 uses the bought item; the throw plays through an animation, during which weapon
        // switches are refused.
        TestGame.Press(KeyCode.Alpha4);
        Assert.That(rifle.gameObject.activeSelf, Is.False, "the rifle put away for the throw");
        Assert.That(Get<bool>(player.ItemSelection, "isItemBeingUsed"), Is.True, "the throw animation still runs");
        TestGame.Press(KeyCode.Alpha2);
        Assert.That(player.ItemSelection.GetCurrentWeaponSlot(), Is.EqualTo(ZS_ItemSelector.WeaponSlot.Slot_2), "no switching during the throw");
        // The refused switch logs exactly one error containing Failed to equip; clearing the
        // errors lets the final check see only what happens later.
        Assert.That(TestGame.Errors.Single(), Does.Contain("Failed to equip"), "the refused switch is reported");
        TestGame.Errors.Clear();
        TestGame.RunUntil(() => Drawn(rifle), "the rifle back after the throw");
        Assert.That(Get<bool>(player.ItemSelection, "isItemBeingUsed"), Is.False);
        // Zombies beside where it lands, within its blast radius of 5, and beyond it.
        Vector3 landed = Landed();
        // The zombies are moved 1.5 and 20 to the side of the landing point, inside and outside
        // the blast.
        near.transform.position = landed + new Vector3(1.5f, 0f, 0f);
        far.transform.position = landed + new Vector3(20f, 0f, 0f);
        TestGame.RunUntil(() => near.Health.Health < 100f, "the zombie beside the blast hurt by it");
        Assert.That(far.Health.Health, Is.EqualTo(100f), "out of the blast's reach");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void TheIncendiaryBurnsTheZombiesInItsAreaForItsDuration()
    {
        var incendiary = ZS_GlobalList.GetAllUsableItems().First(item => item is ZS_AreaOfEffectItem);
        BuyInShop(incendiary);
        // Both are spawned with 1000 health, so the burning over the whole duration hurts them
        // without killing them.
        var zombie = ZombiesTests.SpawnInSession(EZombieType.ZombieWalking, player.transform.position + new Vector3(0, 0, 2), 1000);
        var dog = ZombiesTests.SpawnInSession(EZombieType.ZombieSpecialBarkrex, player.transform.position + new Vector3(0, 0, 3), 1000);

        TestGame.Press(KeyCode.Alpha4);
        // The fire stays where the bomb lands: the zombies, whose walk would take them to the player, are held in its area.
        Vector3 fire = Landed();
        // Puts both zombies back beside the fire before every check, because their walk toward the
        // player would take them out of its area. It returns its argument so it can wrap
        // RunUntil's condition.
        bool Held(bool until)
        {
            zombie.transform.position = fire + new Vector3(1.5f, 0f, 0f);
            dog.transform.position = fire + new Vector3(-1.5f, 0f, 0f);
            return until;
        }
        TestGame.RunUntil(() => Held(zombie.Health.Health < 1000f), "the zombie in the fire's area burning");
        Assert.That(dog.Health.Health, Is.LessThan(dog.Health.MaxHealth), "the dog burns too");
        // Kept in the area for 120 frames more, so the damage must keep coming rather than come as
        // a single hit.
        for (int i = 0; i < 120; i++)
        {
            Held(true);
            EngineLoop.Step();
        }
        Assert.That(zombie.Health.Health, Is.LessThan(990f), "it keeps burning");
        TestGame.RunUntil(() => Held(Object.FindObjectOfType<ZS_IncendaryEffect>() == null), "the fire out after its duration");
        // After the fire object is gone, 150 frames let the after-burn end, and 60 further frames
        // with no change in health show that no damage remains.
        EngineLoop.RunFrames(150);
        float burnt = zombie.Health.Health;
        EngineLoop.RunFrames(60);
        Assert.That(zombie.Health.Health, Is.EqualTo(burnt), "the after-burn worn off");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void RecoilGrowsWithEveryShotAndRecoversAfterwards()
    {
        ZS_WeaponBase minigun = BuyMinigun();
        var recoil = minigun.GetComponent<ZS_WeaponRecoilIncreasing>();
        // Recoil starts at zero on a freshly drawn minigun.
        Assert.That(Get<float>(recoil, "currentRecoil"), Is.EqualTo(0));
        // Past its spin-up, five shots before it overheats.
        HoldFire(60);
        float grown = Get<float>(recoil, "currentRecoil");
        Assert.That(grown, Is.GreaterThan(0.005f));
        EngineLoop.RunFrames(30);
        // Thirty idle frames recover part of the recoil but not all of it; 180 more bring it back
        // to zero.
        Assert.That(Get<float>(recoil, "currentRecoil"), Is.LessThan(grown).And.GreaterThan(0));
        EngineLoop.RunFrames(180);
        Assert.That(Get<float>(recoil, "currentRecoil"), Is.EqualTo(0), "back at the minimum");
    }

    [Test]
    public void TheFireAnimationPlaysAtThePaceOfTheShotDelay()
    {
        // The rifle's fire clip lasts 0.1 s and it shoots every 0.1 s: the clip plays at its own speed.
        var animator = player.ItemSelection.WeaponAnimator.GetComponent<Animator>();
        // A multiplier of 1 means the fire clip is neither sped up nor slowed to match the shot
        // delay.
        Assert.That(animator.GetFloat("FireSpeedMultiplier"), Is.EqualTo(1f).Within(0.001f));
    }

    [Test]
    public void AnOverheatedWeaponStopsFiringUntilItHasCooledDownFully()
    {
        ZS_WeaponBase minigun = BuyMinigun();
        HoldFire(60);
        // The magazine holds 100 here, so 100 minus CurrentAmmo counts the shots fired.
        int fired = 100 - minigun.Magazine.CurrentAmmo;
        Assert.That(fired, Is.EqualTo(5), "a quarter of the limit a shot, less what cools between shots; ten a second otherwise");
        // A second hold straight after the first fires nothing. After 180 idle frames, a short
        // 5-frame hold fires again, which shows the weapon waits for a full cool-down.
        HoldFire(60);
        Assert.That(100 - minigun.Magazine.CurrentAmmo, Is.EqualTo(fired), "part cooled is still overheated");
        EngineLoop.RunFrames(180);
        HoldFire(5);
        Assert.That(100 - minigun.Magazine.CurrentAmmo, Is.GreaterThan(fired), "cooled down");
    }
}
