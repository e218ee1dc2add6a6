/*
 * Offline shop logic: it checks a player's cash against a price and, for weapons, usable items and
 * equipment, charges the player through ZS_GameManagerClient.CashRemove before granting the item.
 * Each Buy method checks that the price is affordable, then charges, then grants. A failed check
 * or a failed charge therefore leaves the player's inventory unchanged. The Buy methods are
 * virtual so a subclass can route them elsewhere, and all CanBuy overloads end in the same
 * comparison.
 */
using UnityEngine;

public class ZS_ShopSystem : Singleton<ZS_ShopSystem>
{
    public static ZS_WeaponBase[] GetWeaponList(ZS_PlayerControl player)
    {
        return ZS_GlobalList.GetAllWeapons();
    }

    /// <summary>
    /// Rounds the price up before comparing, so a price of 9.2 is treated as 10 and a fractional
    /// price cannot slip under the player's cash.
    /// </summary>
    public static bool CanBuy(float price)
    {
        return CanBuy(Mathf.CeilToInt(price));
    }

    /// <summary>
    /// Checks against the cash of the local client's CurrentPlayer.
    /// </summary>
    public static bool CanBuy(int price)
    {
        return CanBuy(
            SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer,
            price);
    }

    public static bool CanBuy(ZS_GameManagerClient.ConnectedPlayer player, int price)
    {
        // Starts at float.MaxValue, so a null player passes for every price.
        float coins = float.MaxValue;
        if (player != null)
        {
            // Make sure we have enough money
            coins = player.cash;
        }

        // A price equal to the cash is allowed; for example, cash of 100 buys a price of 100 but
        // not 101.
        if (price > coins)
        {
            // We don't have enough money
            return false;
        }

        return true;
    }

    public virtual bool BuyWeapon(
        ZS_ConnectedPlayerObject assignedPlayer,
        ZS_ItemSelector.WeaponSlot itemSlot,
        ZS_WeaponBase weapon)
    {
        ZS_ItemSelector itemSelector = assignedPlayer.control.ItemSelection;

        ZS_WeaponBase alreadySelectedWeapon = itemSelector.GetWeapon(itemSlot);
        // Compares the slot weapon's OrigPrefab with the requested prefab, so buying the weapon
        // already in this slot again returns false before anything is charged.
        if (alreadySelectedWeapon && alreadySelectedWeapon.OrigPrefab == weapon)
        {
            // We already have this weapon. Ignore
            return false;
        }

        int price = weapon.ItemPrice();
        if (!CanBuy(SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(assignedPlayer.PlayerIdentity), price))
        {
            return false;
        }

        // CashRemove can still refuse after CanBuy passed; returning here keeps the weapon from
        // being granted unpaid.
        if (!SingletonBase<ZS_GameManagerClient>.Instance.CashRemove(assignedPlayer, new ZS_ResourceCash(price), EAttackType.Direct))
        {
            return false;
        }

        // The prefab is stored in the slot before EquipWeaponIndex selects that slot.
        itemSelector.SetWeaponPrefab(itemSlot, weapon);
        itemSelector.EquipWeaponIndex(itemSlot, false);

        // Buy-weapon listeners are notified only after the slot holds and equips the new weapon.
        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuyWeapon>.ShouldCall())
        {
            ZS_IOnBuyWeaponHelper.Call(
                assignedPlayer.control,
                itemSlot,
                weapon);
        }

        return true;
    }

    public virtual bool BuyUsableItem(
        ZS_ConnectedPlayerObject assignedPlayer,
        ZS_UsableItem item)
    {
        int price = item.ItemPrice();
        if (!CanBuy(SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(assignedPlayer.PlayerIdentity), price))
        {
            return false;
        }

        if (!SingletonBase<ZS_GameManagerClient>.Instance.CashRemove(assignedPlayer, new ZS_ResourceCash(price), EAttackType.Direct))
        {
            return false;
        }

        ZS_ItemSelector itemSelector = assignedPlayer.control.ItemSelection;
        // A new instance of the item is created under the selector's item parent transform, and
        // that instance, not the prefab, is handed to SetUsableItem.
        ZS_UsableItem usableItem = Instantiate(item, itemSelector.ItemParentTransform);
        itemSelector.SetUsableItem(usableItem);

        return true;
    }

    public virtual bool BuyEquipment(
        ZS_ConnectedPlayerObject assignedPlayer,
        ZS_BuyableEquipment item)
    {
        int price = item.ItemPrice();
        // Make sure we CAN actually buy this
        if (!CanBuy(SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(assignedPlayer.PlayerIdentity), price))
        {
            return false;
        }

        // Availability is checked before cash is taken, so an unavailable item costs nothing;
        // reaching this branch is logged as a high-severity exception instead of being thrown.
        if (!item.IsAvailable(assignedPlayer.control))
        {
            DebugWrapper.LogException(
                $"The player is trying to buy an equipment, but it's not actually available, item={item}",
                DebugWrapper.ErrorSeverity.High);

            // Soft crash, this is not something a normal player should see
            return false;
        }

        if (!SingletonBase<ZS_GameManagerClient>.Instance.CashRemove(assignedPlayer, new ZS_ResourceCash(price), EAttackType.Direct))
        {
            return false;
        }

        // Granting is left to the equipment itself, and it happens only after the cash has been
        // removed.
        item.Buy(assignedPlayer.control);
        return true;
    }
}
