using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

///
/// Inherits from ZS_UIElement and holds common functionality for buttons. This is used like an enum where thew children override
/// function calls do decide what each button does.
///

public abstract class ZS_ShopSystemTabsUI : ZS_UIElement
{
    /// <summary>
    /// Snapshot of an item and its price, taken once when the shop list is built; later price
    /// changes are not reflected until the list is rebuilt.
    /// </summary>
    public struct ShopItem
    {
        public ZS_IItem item;
        public int price;

        public ShopItem(ZS_IItem _item)
        {
            this.item = _item;
            this.price = _item.ItemPrice();
        }
    }

    /// <summary>
    /// Only one tab per group should set this, since an initial tab starts non-interactable and so
    /// counts as the selected one.
    /// </summary>
    [SerializeField]
    [Tooltip("Is this tab selected by default. Only 1 should be isInitial")]
    private bool isInitial = false;

    /// <summary>
    /// Indexed 0 for the first visible tab, 1 for middle tabs, 2 for the last visible tab.
    /// </summary>
    [SerializeField]
    private Sprite[] buttonsSelected = new Sprite[3];

    /// <summary>
    /// Indexed 0 for the first sibling, 1 for middle, 2 for the last sibling, by raw sibling index
    /// rather than visibility.
    /// </summary>
    [SerializeField]
    private Sprite[] buttonNotSelected = new Sprite[3];

    //Reference to the UiButton that holds the script/component
    private Button buttonElement = null;

    [SerializeField]
    protected string buyButtonTextAvailable = null;
    [SerializeField]
    protected string buyButtonTextNotAvailable = null;

    [SerializeField]
    private ZS_UIEvent_ShowInventoryType.InventoryType inventoryType;

    [SerializeField]
    private LocalisedString alertTitle;
    [SerializeField]
    private LocalisedString alertBody;

    /// <summary>
    /// Set while a purchase confirmation is open so deactivation can cancel it.
    /// </summary>
    private bool showingAlertPrompt = false;

    //MonoBehaviour called on initial setup to ze particular UiButtonChild
    protected override void OnInitialse()
    {
        base.OnInitialse();
        //Cache compenents
        this.buttonElement = this.GetComponent<Button>();

        //If this is initially assigned, then set interactable to false so we cannot interact with this button firstly
        this.buttonElement.interactable = !this.isInitial;

        //Register event 
        this.buttonElement.onClick.AddListener(this.OnClick);

        // Order matters only in that all three must be registered before any tab calls SetPressed,
        // which broadcasts a switch-tab event.
        this.ListenForEvent<ZS_UIEvent_SwitchTab>(this.OnEvent_SwitchTab);
        this.ListenForEvent<ZS_UIEvent_BuyItem>(this.ProcessEvent_BuyItem);
        this.ListenForEvent<ZS_UIEvent_CategoryDisabled>(this.OnEvent_CategoryDisabled);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    ///
    /// Method which returns if this button is selected as "interactable" is false/off
    ///
    ///True if interactable is set to false on button comp
    protected bool IsActive()
    {
        // Selection is encoded as the button being non-interactable; there is no separate selected
        // flag.
        return !this.buttonElement.interactable;
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        // A tab that reports itself inactive hides itself and tells the other tabs so they
        // recompute their edge sprites.
        if (!IsTabActive())
        {
            this.DisableThisCategory();
            return;
        }

        // Only the selected tab pushes its contents when the panel opens.
        if (this.IsActive())
        {
            this.SetPressed(true);
            this.EnableTheseIcons();
        }
    }

    ///
    /// Check if we should enable the tab.
    ///
    public virtual bool IsTabActive()
    {
        return true;
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        // Closing the panel while a prompt is open would otherwise leave a prompt whose callbacks
        // act on a hidden shop.
        if (this.showingAlertPrompt)
        {
            this.showingAlertPrompt = false;
            SingletonBase<AlertManager>.Instance.CancelAlert();
        }
    }

    ///
    /// Listen for disabled categories, update image state in case we are interacting with them
    ///
    /// event
    private void OnEvent_CategoryDisabled(ZS_UIEvent_CategoryDisabled eventCategoryDisabled)
    {
        // Another tab disappeared, so first/last positions may have shifted.
        if (eventCategoryDisabled.element != this)
        {
            UpdateImage();
        }
    }

    ///
    /// Classes which override this class should call this method to enable the sprites of the children
    /// Not yet sure on a better design for this but works for time being.
    ///
    protected virtual void EnableTheseIcons()
    {
        ZS_UIEvent_ShowInventoryType eventTypeToShow = new ZS_UIEvent_ShowInventoryType(this.inventoryType);
        this.CallEvent(eventTypeToShow);
    }

    ///
    /// Disable this button if empty
    ///
    private void DisableThisCategory()
    {
        //Turn off this gameObject.
        this.gameObject.SetActive(false);

        //Send a event informing we have been disabled.
        ZS_UIEvent_CategoryDisabled swicthTabEvent = new ZS_UIEvent_CategoryDisabled(this);
        // Sent after hiding so that listeners see this tab as inactive when they recalculate first
        // and last.
        this.CallEvent(swicthTabEvent);
    }

    ///
    /// Method which wraps the interactable property for a cleaner resolve and also the fact that a button isnt always selected in a higher scope
    ///
    /// sets the toogle state for this button. If we are selected, false
    private void SetPressed(bool pressed)
    {
        //If we are selected, then we are not interactable
        this.buttonElement.interactable = !pressed;

        //Set the image based on toggled state
        this.UpdateImage();
    }

    ///
    /// Get the image and set it according to the state of this button IE, interactiable or not
    ///
    private void UpdateImage()
    {
        // A selected tab rebroadcasts switch-tab; the others deselect themselves and never
        // rebroadcast because they are interactable, so this does not recurse.
        if (!this.buttonElement.interactable)
        {
            //Call switch tab event here so every other UIButton updates except me.
            ZS_UIEvent_SwitchTab eventArgs = new ZS_UIEvent_SwitchTab(this);
            this.CallEvent(eventArgs);

            //Set the sprite to be the pressed button sprite.
            ((Image)this.buttonElement.targetGraphic).sprite = this.GetSelectedSprite();
        }
        else
        {
            ((Image)this.buttonElement.targetGraphic).sprite = this.GetNotSelectedSprite();
        }
    }

    ///
    /// Callback for button click
    ///
    private void OnClick()
    {
        this.SetPressed(true);
        this.EnableTheseIcons();
    }

    ///
    /// When a alternative tab is pressed....
    ///
    ///what tab was pressed
    private void OnEvent_SwitchTab(ZS_UIEvent_SwitchTab switchTabEvent)
    {
        //If the tab pressed doesn't match this tab then we should be activatable and the icons are removed as we are not active.
        if (this != switchTabEvent.element)
        {
            this.SetPressed(false);
        }
    }

    /// <summary>
    /// True when this is the first active sibling; with no active siblings it returns true.
    /// </summary>
    private bool IsFirstObject()
    {
        int i;
        // Scans from the top and stops at the first active child, so inactive leading tabs are
        // skipped.
        for (i = 0; i < this.transform.parent.childCount; i++)
        {
            var t = this.transform.parent.GetChild(i);

            if (t.gameObject.activeInHierarchy)
            {
                return t == this.transform;
            }
        }

        return true;
    }

    /// <summary>
    /// True when this is the last active sibling, scanning from the end down to index 1 only.
    /// </summary>
    private bool IsLastObject()
    {
        var i = this.transform.parent.childCount - 1;
        for (; i > 0; i--)
        {
            var t = this.transform.parent.GetChild(i);

            if (t.gameObject.activeInHierarchy)
            {
                return t == this.transform;
            }
        }

        return true;
    }

    private Sprite GetSelectedSprite()
    {
        if (this.IsFirstObject())
        {
            return this.buttonsSelected[0];
        }
        else if (this.IsLastObject())
        {
            return this.buttonsSelected[2];
        }
        else
        {
            return this.buttonsSelected[1];
        }
    }

    /// <summary>
    /// Uses raw sibling positions, so hidden tabs still count toward first and last here, unlike
    /// the selected sprite.
    /// </summary>
    private Sprite GetNotSelectedSprite()
    {
        if (this.transform.GetSiblingIndex() == 0)
        {
            return this.buttonNotSelected[0];
        }
        else if (this.transform.GetSiblingIndex() == this.transform.parent.childCount - 1)
        {
            return this.buttonNotSelected[2];
        }
        else
        {
            return this.buttonNotSelected[1];
        }
    }

    private void ProcessEvent_BuyItem(ZS_UIEvent_BuyItem uiEvent)
    {
        // Every tab receives the buy event; only the selected tab handles it, so a purchase is
        // processed once.
        if (this.IsActive())
        {
            if (this.ShouldDisplayPopup())
            {
                // Set before Show so that a synchronous callback still leaves the flag consistent.
                this.showingAlertPrompt = true;
                AlertManager.Show(
                    (string)this.alertTitle,
                    (string)this.alertBody,
                    AlertBase.ButtonsToShow.YesNo,
                    () =>
                    {
                        //No
                        this.showingAlertPrompt = false;
                    },
                    null,
                    () =>
                    {
                        //Yes
                        this.AlertCallback_accept(uiEvent.item);
                    });
            }
            else
            {
                this.ItemBought(uiEvent.item);
            }
        }
    }

    void AlertCallback_accept(ZS_IItem item)
    {
        this.showingAlertPrompt = false;
        this.ItemBought(item);
    }

    /// <summary>
    /// Subclasses return true when the purchase should be confirmed first.
    /// </summary>
    protected virtual bool ShouldDisplayPopup()
    {
        return false;
    }

    /// <summary>
    /// Subclasses perform the purchase; the base does nothing.
    /// </summary>
    protected virtual void ItemBought(ZS_IItem item)
    {

    }
}

///
/// Event used for triggering other buttons to disable the enabled button as we are enabled
///
public class ZS_UIEvent_SwitchTab : ZS_UIEvent
{
    /// <summary>
    /// The tab that became selected; every other tab deselects in response.
    /// </summary>
    public ZS_ShopSystemTabsUI element = null;
    public ZS_UIEvent_SwitchTab(ZS_ShopSystemTabsUI _element)
    {
        this.element = _element;
    }
}
