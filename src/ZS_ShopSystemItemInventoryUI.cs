/// <summary>
/// Shows its GameObject only while the inventory type being shown is Item; every other type hides
/// it.
/// </summary>
public class ZS_ShopSystemItemInventoryUI : ZS_ShopSystemCurrentInventoryUI
{
    protected override void OnInitialse()
    {
        base.OnInitialse();
        ListenForEvent<ZS_UIEvent_ShowInventoryType>(Event_ShowInventoryType);
    }

    private void Event_ShowInventoryType(ZS_UIEvent_ShowInventoryType e)
    {
        bool active = e.inventoryType == ZS_UIEvent_ShowInventoryType.InventoryType.Item;
        gameObject.SetActive(active);
    }
}
