/*
 * Shows a large preview sprite of a shop item in one Image. A selection event stores the item as
 * the selection and shows it. A hover event shows the hovered item, and when the hover ends the
 * preview falls back to the stored selection. A new shop item list clears both the selection and
 * the preview, and deactivation clears them as well.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_ShopSystemCurrentInventoryGunSelectedUI : ZS_UIElement
{
    [SerializeField]
    private Image previewElement;

    private ZS_IItem assignedItem;
    private ZS_IItem selectedItem;

    protected override void OnInitialse()
    {
        base.OnInitialse();
        ListenForEvent<ZS_UIEvent_ShowShopItems>(Process_ShowShopItems);
        ListenForEvent<ZS_UIEvent_ShopItemSelected>(Process_ShowItemSelected);
        ListenForEvent<ZS_UIEvent_ShopItemHovered>(Process_ShowItemHovered);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        previewElement.sprite = null;
        assignedItem = null;
        selectedItem = null;
    }

    /// <summary>
    /// A null item hides the Image and drops its sprite; otherwise the Image is enabled and gets
    /// the item's full preview.
    /// </summary>
    private void AssignPlayerItem(ZS_IItem item)
    {
        assignedItem = item;
        if (assignedItem != null)
        {
            previewElement.enabled = true;
            previewElement.sprite = assignedItem.ItemPreviewFull();
        }
        else
        {
            previewElement.enabled = false;
            previewElement.sprite = null;
        }
    }

    private void Process_ShowItemSelected(ZS_UIEvent_ShopItemSelected uiEvent)
    {
        AssignPlayerItem(selectedItem = uiEvent.item);
    }

    private void Process_ShowItemHovered(ZS_UIEvent_ShopItemHovered uiEvent)
    {
        // Hover is temporary and leaves selectedItem unchanged, so when the hover ends the
        // selected item's preview comes back, or the Image is hidden if nothing is selected.
        if (uiEvent.hovered)
        {
            AssignPlayerItem(uiEvent.item);
        }
        else
        {
            AssignPlayerItem(selectedItem);
        }
    }

    private void Process_ShowShopItems(ZS_UIEvent_ShowShopItems uiEvent)
    {
       // A fresh list drops any earlier selection, so a later hover end shows nothing instead of
       // an item from the previous list.
       selectedItem = null;
       AssignPlayerItem(null);
    }
}
