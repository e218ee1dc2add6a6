/*
 * Equipment tab of the shop. It is active only when its base allows it and at least one equipment
 * upgrade exists. Opening it sends the whole upgrade list, unsorted, followed by an empty
 * equipped-item event. Buying goes through the shop system for the local player. An ItemBought UI
 * event is raised after a successful purchase here and for each purchase reported through
 * ZS_IOnEquipmentBought, a callback it hears only while active.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_ShopSystemTabsEquipmentUI : ZS_ShopSystemTabsUI, ZS_IOnEquipmentBought
{
    public override bool IsTabActive()
    {
        if (!base.IsTabActive())
        {
            return false;
        }

        return ZS_GlobalList.GetAllEquimentUpgrades().Length != 0;
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        GlobalCallbackSystem.RegisterCallback<ZS_IOnEquipmentBought>(this);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnEquipmentBought>(this);
    }

    protected override void EnableTheseIcons()
    {
        base.EnableTheseIcons();
        List<ShopItem> shopItems = new List<ShopItem>();
        ZS_BuyableEquipment[] equipment = ZS_GlobalList.GetAllEquimentUpgrades();

        foreach (ZS_BuyableEquipment buyableEquipment in equipment)
        {
            ShopItem shopItem = new ShopItem(buyableEquipment);
            shopItems.Add(shopItem);
        }

        ZS_UIEvent_ShowShopItems shopItemEvent =
            new ZS_UIEvent_ShowShopItems(shopItems.ToArray(), "${{UI.SHOP.BUTTONS.GEARS}}", buyButtonTextAvailable, buyButtonTextNotAvailable);

        CallEvent(shopItemEvent);

        // No equipment counts as equipped, so listeners get null; the stat rows then set their
        // left side to 0.
        ZS_UIEvent_ShowEquippedItem currentEquipped = new ZS_UIEvent_ShowEquippedItem(null);
        CallEvent(currentEquipped);
    }

    protected override void ItemBought(ZS_IItem item)
    {
        base.ItemBought(item);

        // A non-equipment item is logged and ignored. A missing shop system or a failed
        // BuyEquipment raises no event.
        ZS_BuyableEquipment upgrade = item as ZS_BuyableEquipment;

        if (upgrade == null)
        {
            Debug.LogError("The given item should be a equipment upgrade, else we are selling something else here :(");
            return;
        }

        ZS_ShopSystem shopSystem = SingletonBase<ZS_ShopSystem>.Instance;

        if (shopSystem != null)
        {
            bool success = shopSystem.BuyEquipment(SingletonBase<ZS_ServerManagment>.Instance.GetCurrentPlayer(), upgrade);

            if (success)
            {
                ZS_UIEvent_ItemBought buyEvent = new ZS_UIEvent_ItemBought(upgrade);

                CallEvent(buyEvent);
            }
        }
    }

    void ZS_IOnEquipmentBought.OnEquipmentBought(ZS_BuyableEquipment equipment)
    {
        ZS_UIEvent_ItemBought buyEvent = new ZS_UIEvent_ItemBought(equipment);

        CallEvent(buyEvent);
    }
}
