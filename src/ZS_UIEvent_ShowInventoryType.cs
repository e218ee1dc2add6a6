/// <summary>
/// This is an event used to transmit what sort of category we should be looking at
/// </summary>
public class ZS_UIEvent_ShowInventoryType : ZS_UIEvent
{
    /// <summary>
    /// Tabs broadcast this so inventory panels can show the matching one.
    /// </summary>
    public enum InventoryType { Weapon, Item }
    public ZS_UIEvent_ShowInventoryType.InventoryType inventoryType;

    public ZS_UIEvent_ShowInventoryType(ZS_UIEvent_ShowInventoryType.InventoryType inventoryType)
    {
        this.inventoryType = inventoryType;
    }
}
