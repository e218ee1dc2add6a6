using UnityEngine;

/// <summary>
/// An Event which is used to proccess when a category has been signifed to be disabled. Used for disabling disabled categories.
/// </summary>

/// <summary>
/// Event for turning off a category from displaying if it is empty.
/// </summary>

public class ZS_UIEvent_CategoryDisabled : ZS_UIEvent
{
    /// <summary>
    /// The tab that hid itself; it ignores its own event.
    /// </summary>
    public ZS_ShopSystemTabsUI element = null;

    ///
    /// Constructor
    ///
    public ZS_UIEvent_CategoryDisabled(ZS_ShopSystemTabsUI element)
    {
        this.element = element;
    }
}
