using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Buying with cash in a running solo session, through the shop and the upgrade manager the level holds, as the shop tabs call them.</summary>
public class ShopSessionTests
{
    ZS_PlayerControl player;
    ZS_ConnectedPlayerObject buyer;
    ZS_WeaponBase rifle;
    ZS_UsableItem grenade;
    ZS_BuyableEquipment armour;

    [SetUp]
    public void SetUp()
    {
        player = TestGame.StartSession();
        buyer = ZS_ServerManagment.Instance.GetCurrentPlayer();
        rifle = ZS_GlobalList.GetAllWeapons()[0];
        grenade = ZS_GlobalList.GetAllUsableItems()[0];
        armour = ZS_GlobalList.GetAllEquimentUpgrades()[0];
    }

    static ZS_ShopSystem Shop => ZS_ShopSystem.Instance;
    static float Cash => ZS_GameManagerClient.Instance.CurrentPlayer.cash;

    void SetCash(float cash)
    {
        var manager = ZS_GameManagerClient.Instance;
        manager.CashRemove(buyer, manager.CurrentPlayer.cash);
        manager.CashAdd(buyer, new ZS_ResourceCash(cash));
    }

    [Test]
    public void CashBuysAWeaponAnItemArmourAndAWeaponUpgrade()
    {
        SetCash(1200);
        Assert.That(Shop.BuyWeapon(buyer, ZS_ItemSelector.WeaponSlot.Slot_3, rifle), Is.True);
        var bought = player.ItemSelection.GetWeapon(ZS_ItemSelector.WeaponSlot.Slot_3);
        Assert.That(bought.OrigPrefab, Is.SameAs(rifle));
        Assert.That(player.ItemSelection.GetCurrentWeapon(), Is.SameAs(bought), "a bought weapon is equipped");

        Assert.That(Shop.BuyUsableItem(buyer, grenade), Is.True);
        Assert.That(player.ItemSelection.GetUsableItem().ItemName(), Is.EqualTo(grenade.ItemName()));

        Assert.That(Shop.BuyEquipment(buyer, armour), Is.True);
        Assert.That(player.Health.Armour, Is.EqualTo(player.Health.MaxArmour));
        Assert.That(Cash, Is.EqualTo(1200 - 200 - 150 - 300));

        // The upgrade menu's button: the weapon's next level for its upgrade cost.
        ZS_UpgradeManager.UpgradeLevel(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity, rifle, 1);
        Assert.That(ZS_UpgradeManager.Currentlevel(rifle), Is.EqualTo(1));
        Assert.That(Cash, Is.EqualTo(50));
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void TooLittleCashBuysNothingAndKeepsTheCash()
    {
        SetCash(100);
        Assert.That(Shop.BuyWeapon(buyer, ZS_ItemSelector.WeaponSlot.Slot_3, rifle), Is.False);
        Assert.That(player.ItemSelection.GetWeapon(ZS_ItemSelector.WeaponSlot.Slot_3), Is.Null);
        Assert.That(Shop.BuyUsableItem(buyer, grenade), Is.False);
        Assert.That(player.ItemSelection.GetUsableItem(), Is.Null);
        Assert.That(Shop.BuyEquipment(buyer, armour), Is.False);
        Assert.That(player.Health.Armour, Is.EqualTo(0));
        ZS_UpgradeManager.UpgradeLevel(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity, rifle, 1);
        Assert.That(ZS_UpgradeManager.Currentlevel(rifle), Is.EqualTo(0));
        Assert.That(Cash, Is.EqualTo(100));

        SetCash(150);
        Assert.That(Shop.BuyUsableItem(buyer, grenade), Is.True, "exactly the price is enough");
        Assert.That(Cash, Is.EqualTo(0));
    }

    [Test]
    public void TheWeaponAlreadyInTheSlotAndFullArmourAreNotSoldAgain()
    {
        SetCash(1000);
        Assert.That(Shop.BuyWeapon(buyer, ZS_ItemSelector.WeaponSlot.Slot_1, rifle), Is.False, "slot 1 holds the rifle already");
        Assert.That(Shop.BuyEquipment(buyer, armour), Is.True);
        Assert.That(Shop.BuyEquipment(buyer, armour), Is.False, "armour is full");
        Assert.That(Cash, Is.EqualTo(700));
        Assert.That(TestGame.Errors, Has.Count.EqualTo(1), "buying what is not available is reported");
    }

    [Test]
    public void ASecondUsableItemReplacesTheFirst()
    {
        SetCash(1000);
        Shop.BuyUsableItem(buyer, grenade);
        var first = player.ItemSelection.GetUsableItem();
        Shop.BuyUsableItem(buyer, grenade);
        EngineLoop.Step();
        Assert.That(first == null, Is.True, "only one usable item is held");
        Assert.That(player.ItemSelection.GetUsableItem(), Is.Not.Null);
        Assert.That(Cash, Is.EqualTo(700));
    }

    [Test]
    public void AUsableItemBoughtForAnotherPlayerIsPaidByThatPlayer()
    {
        // A second player who joined the host's game, as the host's request handler buys for them.
        SetCash(1000);
        var other = new GameObject("Other").AddComponent<ZS_NetworkedPlayer>();
        other.PlayerIdentity = new PlayerIdentity(77);
        typeof(ZS_ConnectedPlayerObject).GetProperty("control").SetValue(other, player);
        var joined = new ZS_ServerManagment.ConnectedPlayerInformation { player = other, identity = other.PlayerIdentity };
        typeof(ZS_GameManagerClient).GetMethod("OnPlayerConnected", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(ZS_GameManagerClient.Instance, new object[] { joined });
        var record = ZS_GameManagerClient.Instance.GetConnectedPlayer(other.PlayerIdentity);
        float before = record.cash;

        Assert.That(Shop.BuyUsableItem(other, grenade), Is.True);
        Assert.That(Cash, Is.EqualTo(1000), "the host keeps their cash");
        Assert.That((float)record.cash, Is.EqualTo(before - 150));
    }

    [Test]
    public void AShotgunsStatDamageIsItsPelletsTimesThePelletDamage()
    {
        // A shotgun part with its default pellet count on a weapon, 10 damage a pellet.
        var weapon = Object.Instantiate(rifle);
        weapon.gameObject.SetActive(false);
        var shotgun = weapon.gameObject.AddComponent<ZS_WeaponBalisticsShotgun>();
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        var damages = new DatabaseValuesFloat();
        typeof(DatabaseValues<float>).GetField("values", flags).SetValue(damages, new[] { 10f });
        typeof(ZS_WeaponBalistics).GetField("damages", flags).SetValue(shotgun, damages);
        object noSkills = new ZS_Skill_IncreaseHelper(true, 1f);
        typeof(ZS_Skill_IncreaseHelper).GetField("skills", flags).SetValue(noSkills, new ZS_Skill_Increase[0]);
        typeof(ZS_WeaponBalistics).GetField("skillIncreaseDamage", flags).SetValue(shotgun, noSkills);
        Assert.That(shotgun.TotalDamage(0), Is.EqualTo(80));
    }

    [Test]
    public void UpgradesStopAtTheWeaponsMaxLevelAndAreNotBoughtTwice()
    {
        SetCash(2000);
        var me = PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity;
        ZS_UpgradeManager.UpgradeLevel(me, rifle, 2);
        Assert.That(ZS_UpgradeManager.Currentlevel(rifle), Is.EqualTo(0), "past the max level");
        ZS_UpgradeManager.UpgradeLevel(me, rifle, 1);
        ZS_UpgradeManager.UpgradeLevel(me, rifle, 1);
        Assert.That(ZS_UpgradeManager.Currentlevel(rifle), Is.EqualTo(1));
        Assert.That(Cash, Is.EqualTo(1500), "the same level is paid once");
        Shop.BuyWeapon(buyer, ZS_ItemSelector.WeaponSlot.Slot_3, rifle);
        Assert.That(player.ItemSelection.GetWeapon(ZS_ItemSelector.WeaponSlot.Slot_3).CurrentLevel, Is.EqualTo(1), "a rifle bought later has the level");
    }

    [Test]
    public void AStatRowLabelsTheEquippedValueUntilAShopItemIsCompared()
    {
        var go = new GameObject("Stat");
        go.SetActive(false);
        var row = go.AddComponent<ZS_ShopSystemStatsUI>();
        var bar = go.AddComponent<ZS_ShopSystemStatsBarUI>();
        foreach (var side in new[] { "leftBar", "rightBar" })
        {
            var scrollbar = new GameObject(side).AddComponent<Scrollbar>();
            scrollbar.targetGraphic = scrollbar.gameObject.AddComponent<Image>();
            HudTests.SetField(bar, side, scrollbar);
        }
        var label = new GameObject("Value").AddComponent<Text>();
        label.text = "{0}";
        HudTests.SetField(row, "valueElement", new ZS_TextObjectUI { text = label });
        HudTests.SetField(row, "nameElement", new ZS_TextObjectUI { text = new GameObject("Name").AddComponent<Text>() });
        HudTests.SetField(row, "barElement", bar);
        HudTests.SetField(row, "stateBetter", new GameObject("Better").AddComponent<Image>());
        HudTests.SetField(row, "stateWorse", new GameObject("Worse").AddComponent<Image>());
        go.SetActive(true);

        row.UpdateStat(rifle, ZS_ShopSystemStatsUI.EStatSide.Left, 0);
        Assert.That(label.text, Is.EqualTo(rifle.GetStat_Damage(0).ToString()), "the equipped weapon alone");
        row.UpdateStat(null, ZS_ShopSystemStatsUI.EStatSide.Right, 0);
        row.UpdateStat(rifle, ZS_ShopSystemStatsUI.EStatSide.Left, 0);
        Assert.That(label.text, Is.EqualTo("0"), "the compared shop item's value stays");
    }
}
