/*
 * Support ability tab of the shop, active only when its base allows it and at least one support
 * ability exists. Opening it sends every ability, unsorted, followed by an empty equipped-item
 * event. Buying removes the item's price from the local player's cash. Only when that succeeds
 * does the active player get one more of the ability and an ItemBought event get raised.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_ShopSystemTabsSupportAbilitiesUI : ZS_ShopSystemTabsUI
{
    public override bool IsTabActive()
    {
        if (!base.IsTabActive())
        {
            return false;
        }

        return ZS_GlobalList.GetAllSupportAbilities().Length != 0;
    }

    protected override void EnableTheseIcons()
    {
        base.EnableTheseIcons();
        List<ShopItem> shopItems = new List<ShopItem>();
        ZS_SupportAbility[] supportAbilities = ZS_GlobalList.GetAllSupportAbilities();

        foreach (ZS_SupportAbility ability in supportAbilities)
        {
            ShopItem shopItem = new ShopItem(ability);
            shopItems.Add(shopItem);
        }

        ZS_UIEvent_ShowShopItems shopItemEvent =
            new ZS_UIEvent_ShowShopItems(shopItems.ToArray(), "${{UI.SHOP.BUTTONS.SUPPORT_ABILITIES}}", buyButtonTextAvailable, buyButtonTextNotAvailable);

        CallEvent(shopItemEvent);

        ZS_UIEvent_ShowEquippedItem currentEquipped = new ZS_UIEvent_ShowEquippedItem(null);
        CallEvent(currentEquipped);
    }

    /// <summary>
    /// Paid from the local player's cash, then added to that player's count of the ability.
    /// </summary>
    protected override void ItemBought(ZS_IItem item)
    {
        base.ItemBought(item);
        // The result of CashRemove gates the whole purchase, so a player who cannot pay gets
        // nothing and no event is raised.
        if (SingletonBase<ZS_GameManagerClient>.Instance.CashRemove(SingletonBase<ZS_ServerManagment>.Instance.GetCurrentPlayer(), new ZS_ResourceCash(item.ItemPrice())))
        {
            ActivePlayer.SupportAbilityBought((ZS_SupportAbility)item, 1);
            CallEvent(new ZS_UIEvent_ItemBought(item));
        }
    }
}
