/// <summary>
/// Object which should hold all arguments we wish to pass through for return 
/// </summary>

/// <summary>
/// This is an event used to transmit all the items which should be displayed in association with the category of the weapon for the ui
/// </summary>

public class ZS_UIEvent_ShowShopItems : ZS_UIEvent
{
    /// <summary>
    /// Items to list for the chosen category, in the order the tab built them.
    /// </summary>
    public ZS_ShopSystemTabsUI.ShopItem[] itemList;

    /// <summary>
    /// A localisation key for the category heading, not display text.
    /// </summary>
    public string typeString;
    public string buyTextAvailable;
    public string buyTextNotAvailable;

    public ZS_UIEvent_ShowShopItems(ZS_ShopSystemTabsUI.ShopItem[] _itemList, string typeString, string buyTextAvailable, string buyTextNotAvailable)
    {
        this.itemList = _itemList;
        this.typeString = typeString;
        this.buyTextAvailable = buyTextAvailable;
        this.buyTextNotAvailable = buyTextNotAvailable;
    }
}
