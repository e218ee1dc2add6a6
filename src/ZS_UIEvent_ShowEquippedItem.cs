/// <summary>
/// Object that contains the holdable item that a shop button has been activated on - call the event and then display what it holds
/// </summary>

/// <summary>
/// This is an event used to transmit the item that the player has in hand at the point of activation.
/// </summary>
public class ZS_UIEvent_ShowEquippedItem : ZS_UIEvent
{
    /// <summary>
    /// Null means nothing held is shown for this category.
    /// </summary>
    public ZS_Holdableitem item;

    public ZS_UIEvent_ShowEquippedItem(ZS_Holdableitem _item)
    {
        this.item = _item;
    }
}
