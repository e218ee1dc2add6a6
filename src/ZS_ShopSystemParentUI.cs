/// <summary>
/// Parent container type for the shop screens; adds no behaviour.
/// </summary>
public class ZS_ShopSystemParentUI : ZS_UIElement
{
}
