/*
 * Base for shop items. Subclasses decide in IsAvailable whether a player may buy and apply the
 * purchase in Buy, while the base exposes a localised name and description, two preview sprites
 * and a price for display.
 */
using UnityEngine;

public abstract class ZS_BuyableEquipment : ZS_MonoBehaviour, ZS_IItem
{
    [SerializeField] private LocalisedString _itemName;
    [SerializeField] private LocalisedString _itemDescription;
    [SerializeField] private Sprite itemPreviewFull;
    [SerializeField] private Sprite itemPreviewSolid;
    [SerializeField] private int itemPrice;
    [SerializeField] private DatabaseValueInt _itemPrice;

    public abstract bool IsAvailable(ZS_PlayerControl activePlayer);

    public abstract void Buy(ZS_PlayerControl activePlayer);

    public string ItemName()
    {
        return (string) _itemName;
    }

    public string ItemDescription()
    {
        return (string) _itemDescription;
    }

    public Sprite ItemPreviewFull()
    {
        return itemPreviewFull;
    }

    public Sprite ItemPreviewSolid()
    {
        return itemPreviewSolid;
    }

    public int ItemPrice()
    {
        // The price comes from the database-backed value through its conversion to int.
        return _itemPrice;
    }
}
