/*
 * A clickable column header for the lobby list that cycles its sort direction and broadcasts the
 * choice. A click moves NoSorting or Descending to Ascending and Ascending to Descending, then
 * raises a sort event carrying this header, its column and the new mode. Each header that handles
 * the event resets itself to NoSorting unless it is the source, then redraws its arrows, so only
 * one column keeps a direction. Pointer enter and exit raise hover events, and a header lights its
 * background only while it is the one hovered.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ZS_LobbySorting : ZS_UIElement, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public LobbySorting Sorting { get { return sorting; } }
    
    [SerializeField] private ImageTransition background;
    [SerializeField] private Image sortingUp;
    [SerializeField] private Image sortingDown;
    
    [SerializeField] private LobbySorting sorting;
    /// <summary>
    /// Starts as the serialized value, and OnInitialse draws the arrows from it before any click.
    /// </summary>
    [SerializeField, ReadOnly] private LobbySortingMode sortingMode;

    #region ZS_UIElement

    protected override void OnInitialse()
    {
        base.OnInitialse();

        UpdateSortingMode();
        
        ListenForEvent<ZS_LobbyEvent_Sort>(OnSort);
        ListenForEvent<ZS_LobbyEvent_CategoryHover>(OnCategoryHover);
        SetBackgroundActive(false);
    }

    #endregion

    private void OnSort(ZS_LobbyEvent_Sort sortEvent)
    {
        if (sortEvent.source != this)
        {
            // Disable self
            sortingMode = LobbySortingMode.NoSorting;
        }

        UpdateSortingMode();
    }
    
    private void OnCategoryHover(ZS_LobbyEvent_CategoryHover hover)
    {
        // An exit event from this header, or any hover event from another header, turns the
        // background off.
        bool activateBackground = hover.entry == this && hover.hovered;
        SetBackgroundActive(activateBackground);
    }

    private void SetBackgroundActive(bool isActive)
    {
        background.SetTargetAlpha(isActive ? 1 : 0);
    }

    #region IPointerClickHandler

    public void OnPointerClick(PointerEventData eventData)
    {
        switch (sortingMode)
        {
            case LobbySortingMode.NoSorting:
            case LobbySortingMode.Descending:
                sortingMode = LobbySortingMode.Ascending;
                break;
            case LobbySortingMode.Ascending:
                sortingMode = LobbySortingMode.Descending;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // This method does not redraw the arrows; OnSort does that when the sort event is handled.
        CallEvent(new ZS_LobbyEvent_Sort(this, sorting, sortingMode));
    }

    #endregion
    
    private void UpdateSortingMode()
    {
        // NoSorting shows both arrows, Ascending only the up arrow and Descending only the down
        // arrow.
        sortingUp.gameObject.SetActive(sortingMode == LobbySortingMode.Ascending || sortingMode == LobbySortingMode.NoSorting);
        sortingDown.gameObject.SetActive(sortingMode == LobbySortingMode.Descending || sortingMode == LobbySortingMode.NoSorting);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        var hoverEvent = new ZS_LobbyEvent_CategoryHover(this, true);
        CallEvent(hoverEvent);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        var hoverEvent = new ZS_LobbyEvent_CategoryHover(this, false);
        CallEvent(hoverEvent);
    }
}

/// <summary>
/// Payload of a sort event: the header that raised it, the column to sort by and the direction.
/// </summary>
public class ZS_LobbyEvent_Sort : ZS_UIEvent
{
    public ZS_LobbySorting source;
    public LobbySorting sorting;
    public LobbySortingMode sortingMode;

    public ZS_LobbyEvent_Sort(ZS_LobbySorting source, LobbySorting sorting, LobbySortingMode sortingMode)
    {
        this.source = source;
        this.sorting = sorting;
        this.sortingMode = sortingMode;
    }
}

public class ZS_LobbyEvent_CategoryHover : ZS_UIEvent
{
    public ZS_LobbySorting entry;
    public bool hovered;

    public ZS_LobbyEvent_CategoryHover(ZS_LobbySorting entry, bool hovered)
    {
        this.entry = entry;
        this.hovered = hovered;
    }
}
