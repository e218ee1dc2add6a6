/*
 * Hands a friend-invite request to the platform matchmaking's external invite call, keeping no
 * state.
 */
using UnityEngine;
using static PlatformIntegrationBase;

public class ZS_HostRoom_InviteFriend : ZS_UIElement
{
    public void RequestFriendInvite()
    {
        Matchmaking.ExternalInviteFriend();
    }
}
