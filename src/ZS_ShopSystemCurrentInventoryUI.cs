/// <summary>
/// Empty ZS_UIElement subclass; it serves as the base of ZS_ShopSystemItemInventoryUI.
/// </summary>
public class ZS_ShopSystemCurrentInventoryUI : ZS_UIElement
{
}
