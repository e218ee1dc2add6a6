using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Player, weapons and items, character choice and customisation, through the game's own components built from the shipped prefabs.</summary>
public class PlayerTests
{
    [SetUp]
    public void SetUp()
    {
        TestGame.Boot();
    }

    static ZS_Health NewHealth(float max)
    {
        var go = new GameObject("Target");
        go.SetActive(false);
        var health = go.AddComponent<ZS_Health>();
        health.SetMaxHealth(max, max);
        go.SetActive(true);
        return health;
    }

    static ZS_WeaponMagazine NewRifleMagazine()
    {
        var prefab = Resources.Load<ZS_WeaponBase>("Weapons/Rifle");
        var weapon = ZS_WeaponBase.InstantiateWeapon(prefab);
        EngineLoop.Step();
        return weapon.Magazine;
    }

    static void SetField(object target, string name, object value) => HudTests.SetField(target, name, value);

    /// <summary>A scene object holding one component, made inactive so its fields can be set before it wakes.</summary>
    static T NewInactive<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    [Test]
    public void CharacterChosenInTheHostRoomIsSavedAndPreviewedWithItsOutfit()
    {
        // The solo room's character screen, and its look editor's character slider.
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_MenuManager>() != null, "the main menu");
        TestGame.Click("MainMenuGroup/Solo");
        TestGame.RunUntil(() => ZS_ServerManagment.Instance?.GetCurrentConnectedPlayer() != null, "the solo room");
        TestGame.Click("HostRoomGroup/HostRoom/Menu/Buttons/ChangeCharacter");
        var selector = TestGame.MenuObject("HostRoomGroup/HostRoom/Menu/ChangeCharacter/Customizator/Character").GetComponent<Slider>();

        Assert.That(selector.maxValue, Is.EqualTo(ZS_GlobalList.GetAllPlayerChars().Length - 1));
        selector.value = 1;
        Assert.That(UserDataManager.Instance.UserData.lastSelectedCharacter, Is.EqualTo(1));
        string saved = (string)typeof(UserDataManager).GetProperty("SavePathFullNew", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
        Assert.That(System.IO.File.ReadAllText(saved), Does.Contain("\"lastSelectedCharacter\": 1"), "the choice is written to the user data file");

        // The character preview builds the chosen body, outfit parts and all, as the shop's preview has it do.
        var player = Object.FindObjectOfType<ZS_ServerManagment>().GetCurrentPlayer(false);
        Assert.That(player.BodyInfo.CharacterName, Is.EqualTo("Worker"));
        var preview = TestGame.MenuObject("HostRoomGroup/HostRoom/CharacterPreview").GetComponent<ZS_CharacterPreview>();
        preview.Initialise(player.BodyInfo);
        preview.gameObject.SetActive(true);
        var outfit = preview.GetComponentInChildren<ZS_CustomizatorParent>(true);
        Assert.That(outfit.GetElements().Keys, Is.EquivalentTo(new[] { "helmet", "lamp", "hair" }));
        outfit.ChangeValue("hair", 1);
        Assert.That(outfit.transform.Find("LongHair").gameObject.activeSelf, Is.True);
        Assert.That(outfit.transform.Find("ShortHair").gameObject.activeSelf, Is.False);
        Assert.That(preview.ItemSelection.GunHolderTransform.parent.name, Is.EqualTo("RightHand"));
        selector.value = 0; // user data outlives the test in this process: the first character again
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void DamageLowersHealthUntilDeathAndHealingIsClamped()
    {
        var health = NewHealth(100);
        bool killed = health.TakeDamage(null, 30, ZS_Vector3.zero, EDamageType.Unknown);
        Assert.That(killed, Is.False);
        Assert.That(health.Health, Is.EqualTo(70));

        health.Heal(50);
        Assert.That(health.Health, Is.EqualTo(100), "healing stops at the maximum");

        Assert.That(health.TakeDamage(null, 150, ZS_Vector3.zero, EDamageType.Unknown), Is.True, "the killing hit reports the kill");
        Assert.That(health.IsDead, Is.True);
        Assert.That(health.Health, Is.EqualTo(0));
        Assert.That(health.TakeDamage(null, 10, ZS_Vector3.zero, EDamageType.Unknown), Is.False, "a dead target reports no second kill");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void MaxHealthChangesKeepTheHealthShareAndModifiersDoNotCompound()
    {
        var health = NewHealth(100);
        health.TakeDamage(null, 50, ZS_Vector3.zero, EDamageType.Unknown);
        health.SetMaxHealth(200);
        Assert.That(health.Health, Is.EqualTo(100));

        health.ApplyHealthModifier(1.5f);
        health.ApplyHealthModifier(2f);
        Assert.That(health.MaxHealth, Is.EqualTo(400), "the second modifier replaces the first");
    }

    [Test]
    public void SlowEffectsMultiplyAndWearOffWhenTerminated()
    {
        var go = new GameObject("Character", typeof(ZS_StaticNetworkedMonoBehaviour));
        var character = go.AddComponent<ZS_CharacterControl>();
        Effects.ZS_IEffect_SlowDown receiver = character;
        var acid = new ZS_CharacterSlownessModifier(0.5f, receiver);
        var wire = new ZS_CharacterSlownessModifier(0.5f, receiver);
        receiver.SpeedModifierFromEffect(acid);
        receiver.SpeedModifierFromEffect(wire);
        Assert.That(character.SpeedModifier(), Is.EqualTo(0.25f));

        acid.Terminate();
        Assert.That(character.SpeedModifier(), Is.EqualTo(0.5f));
        wire.Terminate();
        Assert.That(character.SpeedModifier(), Is.EqualTo(1f));
    }

    [Test]
    public void CooldownRunsThenCoolsThenEnds()
    {
        var cooldown = new ZS_PlayerControl.SkillCooldown();
        cooldown.Enable(true, Time.time, 0.05f, 0.05f);
        Assert.That(cooldown.Update(), Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.Enabled));
        EngineLoop.RunFrames(5);
        Assert.That(cooldown.Update(), Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.Cooldown));
        Assert.That(cooldown.Update(), Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.Cooldown), "one step per call, and not before the cooldown ends");
        EngineLoop.RunFrames(5);
        Assert.That(cooldown.Update(), Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.None));
    }

    [Test]
    public void RifleFiresItsMagazineDryThenReloadsFromItsReserve()
    {
        var magazine = NewRifleMagazine();
        Assert.That(magazine.CurrentAmmo, Is.EqualTo(30));
        Assert.That(magazine.StoredAmmo, Is.EqualTo(90));
        Assert.That(magazine.IsInfinite, Is.False);

        for (int i = 0; i < 30; i++)
        {
            Assert.That(magazine.Loaded(), Is.True);
            magazine.Fired();
        }
        Assert.That(magazine.Loaded(), Is.False);
        Assert.That(magazine.DoesNeedReloading(), Is.True);

        magazine.ForceReload();
        Assert.That(magazine.CurrentAmmo, Is.EqualTo(30));
        Assert.That(magazine.StoredAmmo, Is.EqualTo(60), "the rounds loaded come out of the reserve");
        Assert.That(magazine.CanReload(), Is.False, "a full magazine needs no reload");
    }

    [Test]
    public void AnUnlimitedReserveReloadsAFullMagazine()
    {
        var magazine = NewRifleMagazine();
        var unlimited = new DatabaseValuesInt();
        SetField(unlimited, "values", new[] { 0 });
        SetField(magazine, "storedAmmoMaxs", unlimited);
        Assert.That(magazine.IsInfinite, Is.True);
        for (int i = 0; i < 30; i++) magazine.Fired();
        Assert.That(magazine.DoesNeedReloading(), Is.True);
        magazine.ForceReload();
        Assert.That(magazine.CurrentAmmo, Is.EqualTo(30), "the magazine's own size");
    }

    [Test]
    public void ReloadTakesOnlyWhatIsMissingAndStopsWhenTheReserveIsEmpty()
    {
        var magazine = NewRifleMagazine();
        for (int i = 0; i < 12; i++) magazine.Fired();
        magazine.ForceReload();
        Assert.That(magazine.StoredAmmo, Is.EqualTo(78));

        for (int round = 0; round < 3; round++)
        {
            for (int i = 0; i < 30; i++) magazine.Fired();
            magazine.ForceReload();
        }
        Assert.That(magazine.StoredAmmo, Is.EqualTo(0));
        Assert.That(magazine.CurrentAmmo, Is.EqualTo(18), "the last reload gets only what is left");
        for (int i = 0; i < 18; i++) magazine.Fired();
        Assert.That(magazine.DoesNeedReloading(), Is.False, "nothing left to reload from");
    }
    /// <summary>A shootable body on a physical layer: collider, faction, health and hit properties, as the characters carry them.</summary>
    static ZS_Health NewShootable(string name, ZS_EFaction faction, Vector3 position, params System.Type[] more)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.layer = LayerMask.NameToLayer("AimablePhysicalSurface");
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        go.AddComponent<ZS_Faction>().Faction = faction;
        var health = go.AddComponent<ZS_Health>();
        var hitProperties = go.AddComponent<ZS_PhysicsProperties>();
        hitProperties.hitSmall.canBeHit = true;
        SetField(hitProperties, "surfaceType", ZS_HitReactionManager.ESurfaceType.Flesh);
        foreach (var type in more) go.AddComponent(type);
        go.SetActive(true);
        health.SetMaxHealth(100, 100);
        return health;
    }

    static void FireRifleForward(ZS_WeaponBase rifle, GameObject shooter)
    {
        rifle.Ballistics.Fire(null, shooter, ZS_EFaction.Human, ZS_Vector3.zero, new ZS_Vector3(0, 0, 100), new ZS_Vector3(0, 0, 1));
    }

    [Test]
    public void RifleRaycastDamagesTheFirstEnemyInRangeAndStopsThere()
    {
        var rifle = NewRifleMagazine().GetComponent<ZS_WeaponBase>();
        var shooter = NewShootable("Shooter", ZS_EFaction.Human, Vector3.zero).gameObject;
        var first = NewShootable("Zombie", ZS_EFaction.Zombie, new Vector3(0, 0, 10));
        var behind = NewShootable("Zombie behind", ZS_EFaction.Zombie, new Vector3(0, 0, 20));

        FireRifleForward(rifle, shooter);
        Assert.That(first.Health, Is.EqualTo(75), "the rifle's damage");
        Assert.That(behind.Health, Is.EqualTo(100), "no penetration: the first body stops the bullet");
        Assert.That(shooter.GetComponent<ZS_Health>().Health, Is.EqualTo(100), "the shooter's own collider is skipped");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void RifleRaycastSparesFriendsAndWhatIsOutOfRange()
    {
        var rifle = NewRifleMagazine().GetComponent<ZS_WeaponBase>();
        var shooter = new GameObject("Shooter");
        var friend = NewShootable("Friend", ZS_EFaction.Human, new Vector3(0, 0, 5));
        var zombie = NewShootable("Zombie", ZS_EFaction.Zombie, new Vector3(0, 0, 10));
        FireRifleForward(rifle, shooter);
        Assert.That(friend.Health, Is.EqualTo(100), "no friendly fire");
        Assert.That(zombie.Health, Is.EqualTo(100), "a friend still stops the bullet");

        Object.DestroyImmediate(friend.gameObject);
        zombie.transform.position = new Vector3(0, 0, 60);
        FireRifleForward(rifle, shooter);
        Assert.That(zombie.Health, Is.EqualTo(100), "beyond the rifle's 50 m range");
    }
    [Test]
    public void AcidFromOverlappingAreasIsOneEffectThatWearsOffWhenTheLastAreaIsLeft()
    {
        // The level's wave system: acid grows with the wave.
        var waves = NewInactive<ZS_StaticNetworkedMonoBehaviour>("WaveSystem").gameObject;
        SetField(waves.AddComponent<ZS_WaveSystemClient>(), "waveClearedSource", waves.AddComponent<AudioSource>());
        waves.SetActive(true);
        var target = NewShootable("Target", ZS_EFaction.Human, Vector3.zero, typeof(ZS_EffectsManager), typeof(ZS_AcidEffectDamage));
        var collider = target.GetComponent<Collider>();
        var pool = new ZS_AcidEffect2.ZS_AcidContainer();
        var puddle = new ZS_AcidEffect2.ZS_AcidContainer();
        pool.Initialise(null, 100, new GameObject("Pool"));
        puddle.Initialise(null, 100, new GameObject("Puddle"));

        pool.CollisionDetection_OnTriggerEnter(null, collider);
        puddle.CollisionDetection_OnTriggerEnter(null, collider);
        EngineLoop.RunFrames(5);
        float burnt = 100 - target.Health;
        Assert.That(burnt, Is.GreaterThan(0).And.LessThanOrEqualTo(100 * Time.time + 0.01f), "one effect: damage per second, not per area");

        pool.CollisionDetection_OnTriggerExit(null, collider);
        EngineLoop.RunFrames(3);
        Assert.That(100 - target.Health, Is.GreaterThan(burnt), "still in the puddle");

        puddle.ResetRefs();
        EngineLoop.RunFrames(1);
        float left = target.Health;
        EngineLoop.RunFrames(3);
        Assert.That(target.Health, Is.EqualTo(left), "out of every area, the acid has worn off");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
    [Test]
    public void OutfitPartsFollowTheirChoiceAndTheirDependencies()
    {
        var body = Object.Instantiate(Resources.Load<ZS_PlayerBodyInfo>("PlayerCharacters/Worker"));
        var outfit = body.GetComponentInChildren<ZS_CustomizatorParent>();
        GameObject Part(string name) => outfit.transform.Find(name).gameObject;
        var elements = outfit.GetElements();
        Assert.That(elements["hair"].max, Is.EqualTo(2), "three hair parts: choices 0 to 2");
        Assert.That(elements["helmet"].value, Is.EqualTo(0));

        outfit.ChangeValue("hair", 2);
        Assert.That(new[] { Part("ShortHair").activeSelf, Part("LongHair").activeSelf, Part("Beard").activeSelf }, Is.EqualTo(new[] { false, false, true }));
        Assert.That(outfit.GetElements()["hair"].value, Is.EqualTo(2));

        outfit.ChangeValue("lamp", 1);
        Assert.That(Part("HelmetLamp").activeSelf, Is.False, "no lamp without its helmet");
        outfit.ChangeValue("helmet", 1);
        outfit.ChangeValue("lamp", 1);
        Assert.That(Part("HelmetLamp").activeSelf, Is.True);
        outfit.ChangeValue("helmet", 0);
        Assert.That(Part("HelmetLamp").activeSelf, Is.False, "taking the helmet off hides its lamp");
        outfit.ChangeValue("helmet", 1);
        Assert.That(Part("HelmetLamp").activeSelf, Is.True, "putting it back on brings the lamp back");
    }
}
