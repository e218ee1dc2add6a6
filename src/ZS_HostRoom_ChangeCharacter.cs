/*
 * Builds the character-change panel. At initialisation it clones a hidden template entry once per
 * player character, in list order, so entry i carries character index i. It then refreshes the
 * parent's child-element list so the new entries are included. The panel is shown and hidden
 * through a CanvasGroupTransition, driven by ShowCharacterChangeScreen events, and server creation
 * hides it. The close button only raises a hide event instead of hiding the panel directly, so
 * every listener gets the same request.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_HostRoom_ChangeCharacter : ZS_UIElement
{
    [SerializeField]
    private ZS_HostRoom_ChangeCharacterEntry prefab;

    [SerializeField]
    private CanvasGroupTransition parent;

    [SerializeField]
    private Button closeButton;

    #region Initialisation
    protected override void OnInitialse()
    {
        base.OnInitialse();

        // The template stays inactive so it never appears as an entry itself; each clone is
        // switched on after it is filled.
        prefab.gameObject.SetActive(false);

        var chars = ZS_GlobalList.GetAllPlayerChars();
        for (int i = 0; i < chars.Length; ++i)
        {
            var charData = chars[i];

            ZS_HostRoom_ChangeCharacterEntry entry = Instantiate(prefab, prefab.transform.parent);
            entry.Initialise(i, charData.Preview, charData.CharacterName, charData.ClassID);
            entry.gameObject.SetActive(true);
        }

        prefab.transform.parent.gameObject.GetComponent<ZS_UIElement>().UpdateChildElementList();

        closeButton.onClick.AddListener(ClosePressed);
        ListenForEvent<ZS_HostRoomEvent_OnCreatedServer>(OnCreatedServer);
        ListenForEvent<ZS_HostRoomEvent_ShowCharacterChangeScreen>(ShowCharacterChangeScreen);
    }
    protected override void OnValidate()
    {
        base.OnValidate();
    }
    #endregion

    #region (Un)Register
    private void OnCreatedServer(ZS_HostRoomEvent_OnCreatedServer arg0)
    {
        DisablePanel();
    }

    private void ShowCharacterChangeScreen(ZS_HostRoomEvent_ShowCharacterChangeScreen showEvent)
    {
        if (showEvent.show)
        {
            EnablePanel();
        }
        else
        {
            DisablePanel();
        }
    }

    #endregion

    #region Enabling/Disabling Panels
    public void TogglePanel()
    {
        // Decides by whether this component's own GameObject is active, not by the state of the
        // transition it drives.
        if (gameObject.activeSelf)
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
        parent.Enable();
    }

    public void DisablePanel()
    {
        parent.Disable();
    }
    #endregion

    public void ClosePressed()
    {
        CallEvent(new ZS_HostRoomEvent_ShowCharacterChangeScreen(false));
    }
}
