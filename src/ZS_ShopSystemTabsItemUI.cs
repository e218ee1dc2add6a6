/*
 * Defines the preview-weapon UI event and the weapon tab for one weapon slot. The tab lists the
 * weapons whose item mask overlaps the slot's mask, sorted by price. On opening it also announces
 * and previews the weapon currently in the slot. While active it turns shop selection and hover
 * into preview events, falling back to the stored selection when a hover ends. It hears weapon
 * changes on the player's item selector only while active.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carries a weapon prefab, or null, to preview together with the slot to show it in.
/// </summary>
public class ZS_UIEvent_SetPreviewWeapon : ZS_UIEvent
{
    public ZS_WeaponBase prefab;
    public ZS_ItemSelector.WeaponSlot weaponSlot;

    public ZS_UIEvent_SetPreviewWeapon(ZS_WeaponBase prefab, ZS_ItemSelector.WeaponSlot weaponSlot)
    {
        this.prefab = prefab;
        this.weaponSlot = weaponSlot;
    }
}

public class ZS_ShopSystemTabsItemUI : ZS_ShopSystemTabsUI, ZS_IOnWeaponChanged
{
    [SerializeField]
    private ZS_ItemSelector.WeaponSlot itemSlot;

    private ZS_WeaponBase selectedWeapon;

    protected override void OnInitialse()
    {
        base.OnInitialse();
        ListenForEvent<ZS_UIEvent_ShopItemSelected>(OnEvent_shopItemSelected);
        ListenForEvent<ZS_UIEvent_ShopItemHovered>(OnEvent_shopItemHovered);
    }

    public override bool IsTabActive()
    {
        if (!base.IsTabActive())
        {
            return false;
        }

        ZS_WeaponBase[] weapons = ZS_GlobalList.GetAllWeapons();

        bool found = false;
        
        foreach (ZS_WeaponBase weapon in weapons)
        {
            // A weapon belongs to the slot when its mask shares at least one bit with the slot
            // mask. For example, masks 0b0110 and 0b0010 give 0b0010, which is above 0.
            if ((weapon.ItemMask & ZS_ItemSelector.GetWeaponMask(itemSlot)) > 0)
            {
                found = true;
                break;
            }
        }

        return found;
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        GlobalCallbackSystem.RegisterCallback<ZS_IOnWeaponChanged>(this);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWeaponChanged>(this);

        selectedWeapon = null;
    }

    private void OnEvent_shopItemSelected(ZS_UIEvent_ShopItemSelected shopItemSelected)
    {
        // Ignored while this tab is inactive, so an inactive tab raises no preview events.
        if (IsActive())
        {
            ZS_WeaponBase weaponBase = selectedWeapon = shopItemSelected.item as ZS_WeaponBase;
            // The preview slot comes from the weapon's own mask, not from this tab's slot.
            ZS_ItemSelector.WeaponSlot firstFoundSlot = ZS_ItemSelector.GetWeaponSlot(weaponBase.ItemMask);
            ZS_UIEvent_SetPreviewWeapon setPreviewEvent = new ZS_UIEvent_SetPreviewWeapon(weaponBase, firstFoundSlot);
            CallEvent(setPreviewEvent);
        }

    }

    private void OnEvent_shopItemHovered(ZS_UIEvent_ShopItemHovered uiEvent)
    {
        if (IsActive())
        {
            ZS_WeaponBase weaponBase = null;

            if (uiEvent.hovered)
            {
                weaponBase = uiEvent.item as ZS_WeaponBase;
            }
            else
            {
                weaponBase = selectedWeapon;
            }

            ZS_UIEvent_SetPreviewWeapon setPreviewEvent;
            // Unity's object check is false for null and for destroyed objects. With no weapon,
            // the preview is cleared with a null prefab in Slot_1.
            if (weaponBase)
            {
                ZS_ItemSelector.WeaponSlot firstFoundSlot = ZS_ItemSelector.GetWeaponSlot(weaponBase.ItemMask);
                setPreviewEvent = new ZS_UIEvent_SetPreviewWeapon(weaponBase, firstFoundSlot);
            }
            else
            {
                setPreviewEvent = new ZS_UIEvent_SetPreviewWeapon(weaponBase, ZS_ItemSelector.WeaponSlot.Slot_1);
            }
            CallEvent(setPreviewEvent);
        }
    }

    protected override void EnableTheseIcons()
    {
        base.EnableTheseIcons();
        List<ShopItem> shopItems = new List<ShopItem>();
        ZS_WeaponBase[] weapons = ZS_GlobalList.GetAllWeapons();
        foreach (ZS_WeaponBase weapon in weapons)
        {
            if ((weapon.ItemMask & ZS_ItemSelector.GetWeaponMask(itemSlot)) > 0)
            {
                ShopItem shopItem = new ShopItem(weapon);
                shopItems.Add(shopItem);
            }
        }

        // Compares by price difference: a at 300 and b at 150 gives 150, a positive result meaning
        // a costs more.
        SortingAlgorithms.SortList(shopItems, (a, b) => { return a.price- b.price ; });

        ZS_UIEvent_ShowShopItems shopItemEvent =
            new ZS_UIEvent_ShowShopItems(shopItems.ToArray(), GetTypeString(), buyButtonTextAvailable, buyButtonTextNotAvailable);

        CallEvent(shopItemEvent);
        

        // The equipped event gets the weapon instance in the slot, possibly null. The preview
        // below uses that weapon's OrigPrefab, or null when the slot is empty.
        ZS_UIEvent_ShowEquippedItem currentEquipped = new ZS_UIEvent_ShowEquippedItem(ActivePlayer.ItemSelection.GetWeapon(itemSlot));

        CallEvent(currentEquipped);
        {
            var w = ActivePlayer.ItemSelection.GetWeapon(itemSlot);
            ZS_UIEvent_SetPreviewWeapon setPreviewEvent = new ZS_UIEvent_SetPreviewWeapon(w!=null?w.OrigPrefab:null, itemSlot);
            CallEvent(setPreviewEvent);
        }
        
    }

    private string GetTypeString()
    {
        switch (itemSlot)
        {
            case ZS_ItemSelector.WeaponSlot.Slot_1:
                return "${{UI.SHOP.BUTTONS.SLOT_1}}";
            case ZS_ItemSelector.WeaponSlot.Slot_2:
                return "${{UI.SHOP.BUTTONS.SLOT_2}}";
            case ZS_ItemSelector.WeaponSlot.Slot_3:
                return "${{UI.SHOP.BUTTONS.SLOT_3}}";
            default:
                throw new System.NotImplementedException(itemSlot.ToString());
        }
    }

    protected override bool ShouldDisplayPopup()
    {
        return ActivePlayer.ItemSelection.GetWeapon(itemSlot)!=null;
    }

    protected override void ItemBought(ZS_IItem item)
    {
        base.ItemBought(item);

        // A non-weapon is reported through LogException and ignored. The BuyWeapon result is not
        // checked and no ItemBought event is raised here; in this class that event comes from
        // OnWeaponChanged.
        ZS_WeaponBase weaponBase = item as ZS_WeaponBase;

        if (weaponBase == null)
        {
            string errorString = "The given item should be a weapon, else we are selling a non weapon as part of category " + itemSlot;
            DebugWrapper.LogException(errorString);
            return;
        }

        ZS_ShopSystem shopSystem = SingletonBase<ZS_ShopSystem>.Instance;

        if (shopSystem != null)
        {
            shopSystem.BuyWeapon(SingletonBase<ZS_ServerManagment>.Instance.GetCurrentPlayer(), itemSlot, weaponBase);
        }
    }

    /// <summary>
    /// Reacts only to changes on the active player's own item selector for this tab's slot. The
    /// parameter itemSlot shadows the field, hence the this.itemSlot below.
    /// </summary>
    void ZS_IOnWeaponChanged.OnWeaponChanged(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemSlot, ZS_WeaponBase newWeapon)
    {
        ZS_PlayerControl activePlayer = ActivePlayer;
        if (activePlayer == null)
        {
            return;
        }

        if (activePlayer.ItemSelection != owner)
        {
            // This is not the thing we're listening to.
            return;
        }

        if (this.itemSlot != itemSlot)
        {
            // This is not the slot we're listening to.
            return;
        }

        // Let the UI Elements know.
        ZS_UIEvent_ShowEquippedItem showEquippedItem = new ZS_UIEvent_ShowEquippedItem(newWeapon.OrigPrefab);
        CallEvent(showEquippedItem);

        ZS_UIEvent_ItemBought boughtItem = new ZS_UIEvent_ItemBought(newWeapon.OrigPrefab);
        CallEvent(boughtItem);
    }
}
