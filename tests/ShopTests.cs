/*
 * Checks the level's shop in a solo session put into the build phase: the shop key, tab buttons,
 * buy and upgrade buttons, and the character preview. The public static helpers read and set the
 * player's cash, find the shop's screen even while hidden, and click UI objects through the event
 * system, stepping one frame so that the effects show. Buy locates an item's row by the name and
 * price its labels show, so a test fails if the listing shows neither or shows both twice.
 * TearDown resets Unity's input state so pressed keys do not carry into the next test.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>The level's shop in a running solo session: its key, its tabs and buy buttons clicked with the mouse.</summary>
public class ShopSessionTests
{
    ZS_PlayerControl player;

    [SetUp]
    public void SetUp()
    {
        player = TestGame.StartSession();
        // Every test starts from the build phase that BuildModeTests.ToBuildPhase brings the
        // session to.
        BuildModeTests.ToBuildPhase();
    }

    [TearDown]
    public void TearDown()
    {
        Input.ResetInputState();
    }

    /// <summary>
    /// Read from the client's current player, so it shows what the shop's buttons spent.
    /// </summary>
    public static float Cash => ZS_GameManagerClient.Instance.CurrentPlayer.cash;

    public static void SetCash(float cash)
    {
        var manager = ZS_GameManagerClient.Instance;
        var buyer = ZS_ServerManagment.Instance.GetCurrentPlayer();
        // All current cash is removed before the new amount is added, so the result is exact: 450
        // - 450 + 1000 = 1000.
        manager.CashRemove(buyer, manager.CurrentPlayer.cash);
        manager.CashAdd(buyer, new ZS_ResourceCash(cash));
    }

    /// <summary>
    /// Inactive objects are searched as well, so the screen is found while the shop is closed.
    /// </summary>
    public static GameObject Screen => Object.FindObjectOfType<ZS_HUDManager>().GetComponentInChildren<ZS_ShopSystemManagerUI>(true).gameObject;

    /// <summary>A left click through the event system, as the mouse gives it.</summary>
    public static void Click(Component target)
    {
        TestGame.Click(target.gameObject);
        // One step lets the click's effects show before the next check.
        EngineLoop.Step();
    }

    public static void Tab(string name) => Click(Screen.transform.Find("Tabs/" + name));

    /// <summary>
    /// Reads the text of the row's named child label.
    /// </summary>
    static string Label(ZS_ShopSystemBuyInventoryElementUI row, string name) => row.transform.Find(name).GetComponent<Text>().text;

    /// <summary>The buy button of the listed row that shows the item's name and price.</summary>
    public static Button Buy(ZS_IItem item) => Screen.GetComponentsInChildren<ZS_ShopSystemBuyInventoryElementUI>()
        .Single(row => Label(row, "Name") == item.ItemName() && Label(row, "Price") == item.ItemPrice().ToString()).transform.Find("Buy").GetComponent<Button>();

    /// <summary>
    /// The ability is matched by item name, not by reference to the prefab.
    /// </summary>
    static ZS_SupportAbility Held(ZS_PlayerControl player, ZS_SupportAbility prefab) => player.SupportAbilities.Find(a => a.ItemName() == prefab.ItemName());

    [Test]
    public void TheKeyOpensTheShopWhoseButtonsBuyWhatTheCashCovers()
    {
        // The first usable item and the first plane-run ability in the global lists are the items
        // bought.
        var grenade = ZS_GlobalList.GetAllUsableItems()[0];
        var planeRun = ZS_GlobalList.GetAllSupportAbilities().First(a => a is ZS_SupportAbilityPlaneRun);
        Assert.That(Cash, Is.EqualTo(600), "the starting zombies' reward");
        TestGame.Press(ControlsSettings.ControlType.ShowShop);
        Assert.That(Screen.activeInHierarchy, Is.True, "the shop shows");

        Tab("UsableItems");
        // The usable item costs 150: cash goes from 600 to 450.
        Click(Buy(grenade));
        Assert.That(player.ItemSelection.GetUsableItem().ItemName(), Is.EqualTo(grenade.ItemName()));
        Assert.That(Cash, Is.EqualTo(450));

        Tab("SupportAbilities");
        Click(Buy(planeRun));
        // Its 800 exceeds the 450 held, so the click buys nothing and leaves the cash unchanged.
        Assert.That(Held(player, planeRun).Quantity, Is.EqualTo(0), "800 is more than the cash");
        Assert.That(Cash, Is.EqualTo(450));

        // A later reward covers it: the tab shown again offers it.
        SetCash(1000);
        // Showing another tab and then this one again rebuilds its rows for the new cash.
        Tab("UsableItems");
        Tab("SupportAbilities");
        // 1000 - 800 leaves 200.
        Click(Buy(planeRun));
        Assert.That(Held(player, planeRun).Quantity, Is.EqualTo(1));
        Assert.That(Cash, Is.EqualTo(200));

        // After 30 frames the shop is hidden and its input requester is no longer the top one.
        Click(Screen.transform.Find("Close"));
        EngineLoop.RunFrames(30);
        Assert.That(Screen.activeInHierarchy, Is.False, "its close button hides it");
        Assert.That(Object.FindObjectOfType<ZS_NewInputSystemRequesterShop>().IsTop, Is.False);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void TheShopsPreviewShowsThePlayersCharacterHoldingTheHoveredWeaponAgainEachTimeTheShopOpens()
    {
        var weapons = ZS_GlobalList.GetAllWeapons();
        ZS_WeaponBase rifle = weapons.First(w => w.name == "Rifle"), minigun = weapons.First(w => w.name == "Minigun");
        var preview = Screen.GetComponentInChildren<ZS_CharacterPreview>(true);
        // Two passes check that the preview is set up again each time the shop opens, not only the
        // first time.
        for (int open = 0; open < 2; open++)
        {
            TestGame.Press(ControlsSettings.ControlType.ShowShop);
            Assert.That(preview.gameObject.activeInHierarchy, "shown with the shop");
            // Before any hover the preview holds the rifle, the weapon of the first slot's tab.
            Assert.That(preview.ItemSelection.GetCurrentWeapon().OrigPrefab, Is.SameAs(rifle), "the held weapon of the first slot's tab");
            var row = Screen.GetComponentsInChildren<ZS_ShopSystemBuyInventoryElementUI>().Single(r => r.transform.Find("Name").GetComponent<Text>().text == minigun.ItemName());
            // A pointer-enter event sent straight to the minigun's row stands in for the mouse
            // hovering it.
            ExecuteEvents.Execute(row.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Assert.That(preview.ItemSelection.GetCurrentWeapon().OrigPrefab, Is.SameAs(minigun), "the hovered one");
            Assert.That(preview.ItemSelection.GetCurrentWeapon().transform.IsChildOf(preview.transform), "in the preview's hands");
            // The same key that opened the shop closes it.
            TestGame.Press(ControlsSettings.ControlType.ShowShop);
            EngineLoop.RunFrames(30);
            Assert.That(preview.gameObject.activeInHierarchy, Is.False, "hidden with the shop");
        }
        // The body must have children, showing the player's character was built into the preview.
        Assert.That(preview.transform.Find("Body").childCount, Is.GreaterThan(0), "the player's character's body");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void AHeldWeaponsRowOpensTheUpgradeMenuWhoseButtonBuysItsNextLevel()
    {
        var rifle = ZS_GlobalList.GetAllWeapons()[0];
        TestGame.Press(ControlsSettings.ControlType.ShowShop);
        // The first slot's tab shows first, its stats those of the rifle it holds, which is offered as an upgrade.
        var damage = Screen.transform.Find("Stats").GetComponentsInChildren<ZS_ShopSystemStatsUI>().Single().transform.Find("Value").GetComponent<Text>();
        // The single stat row shows the rifle's damage at level 0, prefixed with a plus.
        Assert.That(damage.text, Is.EqualTo("+" + rifle.GetStat_Damage(0)));
        // Buying a weapon already held opens the upgrade menu.
        Click(Buy(rifle));
        var menu = Screen.transform.Find("UpgradeMenu/Panel");
        Assert.That(menu.gameObject.activeInHierarchy, Is.True, "the upgrade menu shows");
        var upgrade = menu.Find("Upgrade").GetComponent<Button>();
        // The next level costs 500, so 600 becomes 100.
        Assert.That(menu.Find("Upgrade/Cost").GetComponent<Text>().text, Is.EqualTo("500"));
        Click(upgrade);
        Assert.That(ZS_UpgradeManager.Currentlevel(rifle), Is.EqualTo(1));
        Assert.That(Cash, Is.EqualTo(100));
        // Level 1 is the last, so the upgrade button turns off.
        Assert.That(upgrade.interactable, Is.False, "the last level is reached");

        // Back closes only the upgrade menu; the shop stays open.
        Click(menu.Find("Back"));
        EngineLoop.RunFrames(30);
        Assert.That(menu.gameObject.activeInHierarchy, Is.False, "the back button closes the upgrade menu");
        Assert.That(Screen.activeInHierarchy, Is.True);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
