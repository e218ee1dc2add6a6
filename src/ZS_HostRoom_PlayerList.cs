/*
 * Keeps a fixed set of player slots: the prefab instance already in the scene is the first slot,
 * and the rest are clones placed under the same parent. A joining player fills the first empty
 * slot. When a player leaves, that slot is cleared and each later occupant moves down one, so
 * occupied slots stay packed at the front. The header text follows the server permission.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player list, shows the list of players
/// </summary>
public class ZS_HostRoom_PlayerList : ZS_UIElement
{
    [SerializeField]
    private int playersToGenerate = 4;
    [SerializeField]
    private ZS_HostRoom_Player playerPrefab;
    [SerializeField]
    private ZS_TextObjectUI playerHeaderField;
    /// <summary>
    /// List order is display order, and index 0 is the prefab instance itself.
    /// </summary>
    private List<ZS_HostRoom_Player> playerList = new List<ZS_HostRoom_Player>();

    // ---------------------------------------------------------------
    // Implementation (ZS_UIElement)
    // ---------------------------------------------------------------
    #region Implementation (ZS_UIElement)

    protected override void OnInitialse()
    {
        base.OnInitialse();

        playerHeaderField.Start(this);
        playerList.Add(playerPrefab);

        // Starts at 1 because the prefab already counts as a slot; playersToGenerate 4 gives the
        // prefab plus three clones, and a value of 1 or less gives only the prefab.
        for (int i = 1; i < playersToGenerate; ++i)
        {
            ZS_HostRoom_Player player = Instantiate(playerPrefab, playerPrefab.transform.parent);
            playerList.Add(player);
        }

        UpdateChildElementList();

        // Events
        this.ListenForEvent<ZS_HostRoomEvent_OnPlayerJoined>(OnEvent_PlayerJoined);
        this.ListenForEvent<ZS_HostRoomEvent_OnPlayerLeft>(OnEvent_PlayerLeft);
        this.ListenForEvent<ZS_HostRoomEvent_OnPermissionChanged>(OnEvent_PermissionChanged);
    }

    private void OnEvent_PermissionChanged(ZS_HostRoomEvent_OnPermissionChanged onPermissionChangedEvent)
    {
        playerHeaderField.UpdateText(ConvertPermissionToString(onPermissionChangedEvent.permission));
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        // Make all empty
        foreach (ZS_HostRoom_Player player in playerList)
        {
            // Every slot is emptied on activation, so filled slots come only from join events
            // received afterwards.
            player.SetPlayer(null, false, false);
        }
    }

    #endregion

    // ---------------------------------------------------------------
    // Event
    // ---------------------------------------------------------------
    #region Implementation

    private void OnEvent_PlayerJoined(ZS_HostRoomEvent_OnPlayerJoined playerJoined)
    {
        // Find the first avaliable
        foreach (ZS_HostRoom_Player player in playerList)
        {
            // If every slot is full, the joining player is not shown anywhere.
            if (player.PlayerObject == null)
            {
                player.SetPlayer(playerJoined.player, playerJoined.currentPlayer, playerJoined.host);
                break;
            }
        }
    }

    private void OnEvent_PlayerLeft(ZS_HostRoomEvent_OnPlayerLeft playerLeft)
    {
        // Find
        for (var i = 0; i < playerList.Count; i++)
        {
            ZS_HostRoom_Player player = playerList[i];
            // Matched by reference; if no slot holds the player, nothing changes.
            if (player.PlayerObject == playerLeft.player)
            {
                // Empty this player and move all players above back one
                player.SetPlayer(null, false, false);

                // Example: slots [A, B, C, empty] and B leaves, so slot 1 is cleared, C is copied
                // into slot 1 and slot 2 is cleared, giving [A, C, empty, empty]. Copying goes
                // through SetPlayer, so a moved player's ready tick resets.
                for (int j = i + 1; j < playerList.Count; j++)
                {
                    ZS_HostRoom_Player j_Player = playerList[j];
                    if (j_Player.PlayerObject != null)
                    {
                        playerList[j - 1].SetPlayer(j_Player.PlayerObject, j_Player.IsCurrent, j_Player.IsHost);
                        j_Player.SetPlayer(null, false, false);
                    }
                }

                break;
            }
        }
    }

    private static string ConvertPermissionToString(EServerPermission permission)
    {
        switch (permission)
        {
            case EServerPermission.Offline:
                return LocalisationManager.GetLocalisationParsed("UI.HOST_ROOM.PERMISSIONS.OFFLINE");
                case EServerPermission.Private:
                    return LocalisationManager.GetLocalisationParsed("UI.HOST_ROOM.PERMISSIONS.PRIVATE");
                case EServerPermission.Public:
                    return LocalisationManager.GetLocalisationParsed("UI.HOST_ROOM.PERMISSIONS.PUBLIC");
                case EServerPermission.FriendsOnly:
                    return LocalisationManager.GetLocalisationParsed("UI.HOST_ROOM.PERMISSIONS.FRIENDS");
                case EServerPermission.Max:
                    // Max is a count marker rather than a real permission, so it gets a fixed
                    // label; any value not listed throws.
                    return "UNKNOWN";
                default:
                    throw new Exception();
        }
    }

    #endregion
}
