/*
 * Responds to the host room's server-created event by deciding whether the local player may use
 * the room's buttons. Only an online host gets the permissions button with clicks, hover animation
 * and white colour; anyone else sees it unclickable and tinted with notInteractibleColour. The
 * change-character parent is always shown, and the invite-friends parent only when online.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_HostRoom_ButtonListController : ZS_UIElement
{
    [SerializeField]
    private MainMenuButton parentPermissions;

    [SerializeField]
    private RectTransform parentChangeChar;

    [SerializeField]
    private RectTransform parentInviteFriends;

    [SerializeField]
    private Color notInteractibleColour;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        ListenForEvent<ZS_HostRoomEvent_OnCreatedServer>(OnEvent_OnCreatedServer);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    private void OnEvent_OnCreatedServer(ZS_HostRoomEvent_OnCreatedServer eventOnCreatedServer)
    {
        var matchMaking = PlatformIntegrationBase.Matchmaking;

        bool online = matchMaking.IsOnline;
        bool host = matchMaking.AreWeHost;

        // Being online is not enough on its own: a client that has joined someone else's room is
        // online but not the host.
        bool canInteractWithButtons = online && host;

        parentPermissions.ClicksAccepted = canInteractWithButtons;
        parentPermissions.AnimatedOnHover = canInteractWithButtons;
        parentPermissions.SetTargetColour(canInteractWithButtons ? Color.white : notInteractibleColour);
        parentChangeChar.gameObject.SetActive(true);
        parentInviteFriends.gameObject.SetActive(online);
    }
}
