using UnityEngine;

public class ZS_ShopSystemWeaponInventoryUI : ZS_ShopSystemCurrentInventoryUI
{
    protected override void OnInitialse()
    {
        base.OnInitialse();
        this.ListenForEvent<ZS_UIEvent_ShowInventoryType>(this.Event_ShowInventoryType);
    }

    ///
    /// When our Tab broadcasts which type we are looking at, we check if it matches our type so we can enable or disable the tab.
    ///
    private void Event_ShowInventoryType(ZS_UIEvent_ShowInventoryType e)
    {
        // Shows only for the weapon category and hides for every other type.
        var eventMatch = e.inventoryType == ZS_UIEvent_ShowInventoryType.InventoryType.Weapon;
        this.gameObject.SetActive(eventMatch);
    }
}
