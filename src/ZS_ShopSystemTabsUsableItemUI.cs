/*
 * Shop tab for usable items. It is offered only when the global list holds usable items. When
 * opened, it sends every usable item with its price to the shop display and clears the
 * equipped-item view. Purchases go through the base tab's buy handling, which asks for
 * confirmation when a usable item is already selected and then calls ItemBought.
 */
using System.Collections.Generic;

public class ZS_ShopSystemTabsUsableItemUI : ZS_ShopSystemTabsUI
{
    public override bool IsTabActive()
    {
        // An empty list makes the base tab hide itself and raise a category-disabled event when it
        // activates.
        return base.IsTabActive() && ZS_GlobalList.GetAllUsableItems().Length != 0;
    }

    protected override void EnableTheseIcons()
    {
        // The base call broadcasts the inventory type before the item list and the equipped-item
        // event are raised.
        base.EnableTheseIcons();

        var playerShopItems = new List<ShopItem>();
        foreach (var item in ZS_GlobalList.GetAllUsableItems())
        {
            var shopItem = new ShopItem(item);
            playerShopItems.Add(shopItem);
        }

        var eventShopItems = new ZS_UIEvent_ShowShopItems(playerShopItems.ToArray(), "${{UI.SHOP.BUTTONS.GRENADES}}", this.buyButtonTextAvailable, this.buyButtonTextNotAvailable);
        this.CallEvent(eventShopItems);

        var itemHeld = new ZS_UIEvent_ShowEquippedItem(null);
        this.CallEvent(itemHeld);
    }

    protected override bool ShouldDisplayPopup()
    {
        return ActivePlayer.ItemSelection.GetUsableItem() != null;
    }

    protected override void ItemBought(ZS_IItem item)
    {
        base.ItemBought(item);
        var shopItem = item as ZS_UsableItem;
        if (shopItem == null)
        {
            DebugWrapper.LogException(
                "The given item should be a usable item, else we are selling something else here :(",
                DebugWrapper.ErrorSeverity.AssetValidation);
            return;
        }

        var shopManager = SingletonBase<ZS_ShopSystem>.Instance;
        if (shopManager != null)
        {
            // The ItemBought event is raised only when BuyUsableItem reports success. If there is
            // no shop system instance, nothing happens.
            if (shopManager.BuyUsableItem(SingletonBase<ZS_ServerManagment>.Instance.GetCurrentPlayer(false),
                shopItem))
            {
                var itemBoughtEvent = new ZS_UIEvent_ItemBought(shopItem);
                this.CallEvent(itemBoughtEvent);
            }
        }
    }
}
