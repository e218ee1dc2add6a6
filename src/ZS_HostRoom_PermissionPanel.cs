/*
 * Popup panel holding the permission choices: TogglePanel, EnablePanel and DisablePanel switch its
 * GameObject, and pointer enter and exit track hovering. It closes on a mouse release away from
 * it, after any permission request, and when the server is created.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ZS_HostRoom_PermissionPanel : ZS_UIElement, IPointerEnterHandler, IPointerExitHandler
{
    private bool isMouseOver = false;
    public void OnPointerExit(PointerEventData eventData)
    {
        isMouseOver = false;
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        isMouseOver = true;
    }

    protected override void OnInitialse()
    {
        base.OnInitialse();
        this.ListenForEvent<ZS_HostRoomEvent_RequestPermissionChanged>(OnEvent_RequestPermissionChanged);
        this.ListenForEvent<ZS_HostRoomEvent_OnCreatedServer>(OnEvent_OnCreatedServer);
    }

    private void OnEvent_RequestPermissionChanged(ZS_HostRoomEvent_RequestPermissionChanged arg0)
    {
        DisablePanel();
    }

    private void OnEvent_OnCreatedServer(ZS_HostRoomEvent_OnCreatedServer message)
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity calls Update only while the GameObject is active, so this close-on-outside-release
    /// check runs only when the panel is open.
    /// </summary>
    protected void Update()
    {
        if (Input.GetKeyUp(KeyCode.Mouse0) ||
            Input.GetKeyUp(KeyCode.Mouse1))
        {
            if (!isMouseOver)
            {
                DisablePanel();
            }
        }
    }

    public void TogglePanel()
    {
        if (this.gameObject.activeSelf)
        {
            DisablePanel();
        }
        else
        {
            EnablePanel();
        }
    }

    public void EnablePanel()
    {
        this.gameObject.SetActive(true);
    }

    public void DisablePanel()
    {
        this.gameObject.SetActive(false);
    }
}
