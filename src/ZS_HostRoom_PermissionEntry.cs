/*
 * One clickable permission option: a click raises a permission change request. Its text colour
 * shows active while hovered or while its permission matches the last permission-changed event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ZS_HostRoom_PermissionEntry : ZS_UIElement, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private EServerPermission permission;

    [SerializeField]
    private UnityEngine.Color permissionActive = UnityEngine.Color.red;

    [SerializeField]
    private UnityEngine.Color permissionInactive = UnityEngine.Color.white;

    [SerializeField]
    private UnityEngine.UI.Text text = null;

    private bool hover = false;

    private bool active = false;

    protected override void OnInitialse()
    {
        base.OnInitialse();
        this.ListenForEvent<ZS_HostRoomEvent_OnPermissionChanged>(OnEvent_PermissionChanged);
    }

    private void OnEvent_PermissionChanged(ZS_HostRoomEvent_OnPermissionChanged permissionEvent)
    {
        // The click alone does not mark this entry active. It waits for the confirmed change,
        // after which each listening entry recomputes, so only matching ones stay highlighted.
        active = permissionEvent.permission == permission;
        UpdateBackground();
    }

    private void UpdateBackground()
    {
        if (hover || active)
        {
            text.color = permissionActive;
        }
        else
        {
            text.color = permissionInactive;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        CallEvent(new ZS_HostRoomEvent_RequestPermissionChanged(permission));
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hover = true;
        UpdateBackground();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hover = false;
        UpdateBackground();
    }
}
