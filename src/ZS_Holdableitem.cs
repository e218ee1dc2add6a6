/*
 * Abstract base for items a character holds. It supplies localized name and description, a
 * database-driven price, preview sprites, and the gun transform and animator override used when
 * the item is shown. AssignCharacterController stores the owner, character, selector and animator
 * events that subclasses rely on, and OnEquipped and OnUnequip keep the equipped flag up to date.
 */
using System;
using UnityEngine;


public abstract class ZS_Holdableitem : ZS_MonoBehaviour, ZS_IItem
{
    [SerializeField] private LocalisedString _itemName = "ITEM", _itemDescription = "DESCRIPTION";
    [SerializeField] private DatabaseValueInt holdableItemPrice;
    /// <summary>
    /// Kept only for serialization; ItemPrice reads holdableItemPrice instead.
    /// </summary>
    [SerializeField][ReadOnly][Obsolete] protected int itemPrice = 100;
    [SerializeField] protected Sprite itemPreviewFull, itemPreviewSolid;

    [Tooltip("The local transformation will be applied to the models transform to match up")]
    [SerializeField] protected Transform gunTransform;
    [Tooltip("This controller will be used for the gun")]
    [SerializeField] protected AnimatorOverrideController overrideController;

    private ZS_ConnectedPlayerObject owningPlayer;

    public Transform GunTransform => gunTransform;

    public AnimatorOverrideController OverrideController => overrideController;

    public AnimatorEvents AnimatorEvents { get; private set; }

    public ZS_CharacterControl CharacterControl { get; private set; }

    public ZS_ItemSelector ItemSelector { get; private set; }

    public ZS_ConnectedPlayerObject OwningPlayer
    {
        get { return owningPlayer; }
        // OnOwnerSet runs only when the owner actually changes, so assigning the same player again
        // does not run the hook a second time.
        set
        {
            if (owningPlayer != value)
            {
                owningPlayer = value;
                OnOwnerSet(owningPlayer);
            }
        }
    }

    public string ItemName()
    {
        return _itemName;
    }

    public string ItemNameRaw()
    {
        // Returns the localization key, while ItemName returns the localized text.
        return _itemName.Key;
    }

    public string ItemDescription()
    {
        return _itemDescription;
    }

    public int ItemPrice()
    {
        return holdableItemPrice;
    }

    public Sprite ItemPreviewFull()
    {
        return itemPreviewFull;
    }

    public Sprite ItemPreviewSolid()
    {
        return itemPreviewSolid;
    }

    bool isEquipped;
    public bool IsEquipped => isEquipped;

    protected virtual void Awake()
    {
    }

    public abstract bool IsAvailable(ZS_PlayerControl activePlayer);

    public virtual void AssignCharacterController(ZS_ConnectedPlayerObject player, ZS_CharacterControl controller, ZS_ItemSelector itemSelector, AnimatorEvents animatorEvents)
    {
        // The owner is set first, so OnOwnerSet runs before the character, animator events and
        // selector are assigned and cannot rely on them holding the new values.
        OwningPlayer = player;
        CharacterControl = controller;
        AnimatorEvents = animatorEvents;
        ItemSelector = itemSelector;
    }

    public virtual void OnEquipped()
    {
        isEquipped = true;
    }

    public virtual void OnUnequip()
    {
        isEquipped = false;
    }

    protected virtual void OnOwnerSet(ZS_ConnectedPlayerObject owningPlayer) { }

    public virtual void UpdateItem(ZS_Vector3 worldLocationFrom, ZS_Vector3 worldLocationTo) { }

    /// <summary>
    /// Holdable items can reload by default, and the default Reload does nothing.
    /// </summary>
    public virtual bool CanReload()
    {
        return true;
    }

    public virtual void Reload() { }
}
