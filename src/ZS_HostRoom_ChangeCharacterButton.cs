/*
 * Turns a click on the attached MainMenuButton into a request to show the character-change screen,
 * raised as an event rather than opening the panel directly.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_HostRoom_ChangeCharacterButton : ZS_UIElement
{
    protected override void OnInitialse()
    {
        base.OnInitialse();
        GetComponent<MainMenuButton>().ClickEvent.AddListener(ButtonPressed);
    }

    private void ButtonPressed()
    {
        CallEvent(new ZS_HostRoomEvent_ShowCharacterChangeScreen(true));
    }
}
