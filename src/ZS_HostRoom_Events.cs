/*
 * Message types passed between host-room UI elements through CallEvent and ListenForEvent.
 * Difficulty, level and permission each come as a pair: the selectors raise the Request type, and
 * their displays update on the On type carrying the applied value. Classes without fields carry no
 * data beyond their type.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Raised when the server is created; the host-only toggles and the permission panel act on it.
/// </summary>
public class ZS_HostRoomEvent_OnCreatedServer : ZS_UIEvent
{

}

/// <summary>
/// Reports the permission now in force; each permission entry compares it with its own value to
/// decide its colour.
/// </summary>
public class ZS_HostRoomEvent_OnPermissionChanged : ZS_UIEvent
{
    public EServerPermission permission;

    public ZS_HostRoomEvent_OnPermissionChanged(EServerPermission permission)
    {
        this.permission = permission;
    }
}

/// <summary>
/// Raised by a permission entry click; the permission panel also listens to it to close itself.
/// </summary>
public class ZS_HostRoomEvent_RequestPermissionChanged : ZS_UIEvent
{
    public EServerPermission permission;

    public ZS_HostRoomEvent_RequestPermissionChanged(EServerPermission permission)
    {
        this.permission = permission;
    }
}

public class ZS_HostRoomEvent_OnPlayerJoined : ZS_UIEvent
{
    public ZS_ConnectedPlayerObject player;
    public bool host;
    public bool currentPlayer;

    /// <summary>
    /// Argument order is player, currentPlayer, host, which differs from the field order. Both
    /// booleans are positional, so swapping them still compiles.
    /// </summary>
    public ZS_HostRoomEvent_OnPlayerJoined(ZS_ConnectedPlayerObject player, bool currentPlayer, bool host)
    {
        this.player = player;
        this.currentPlayer = currentPlayer;
        this.host = host;
    }
}

public class ZS_HostRoomEvent_OnPlayerLeft : ZS_UIEvent
{
    public ZS_ConnectedPlayerObject player;
    public ZS_HostRoomEvent_OnPlayerLeft(ZS_ConnectedPlayerObject player)
    {
        this.player = player;
    }
}

/// <summary>
/// Either constructor leaves level holding a caller-supplied object or one entry of ZS_GlobalList.
/// The int form looks the list up each time it is built.
/// </summary>
public class ZS_HostRoomEvent_RequestLevelChanged : ZS_UIEvent
{
    public ZS_LevelInformation level;

    public ZS_HostRoomEvent_RequestLevelChanged(ZS_LevelInformation level)
    {
        this.level = level;
    }

    /// <summary>
    /// Turns an index into a level from ZS_GlobalList, clamped to the list. With three levels, 5
    /// becomes 2 and -1 becomes 0.
    /// </summary>
    public ZS_HostRoomEvent_RequestLevelChanged(int level)
    {
        ZS_LevelInformation[] levels = ZS_GlobalList.GetAllLevels();
        level = Mathf.Clamp(level, 0, levels.Length - 1);
        this.level = levels[level];
    }
}

/// <summary>
/// Both the level dropdown header and the map content panel refresh from this event.
/// </summary>
public class ZS_HostRoomEvent_OnLevelChanged : ZS_UIEvent
{
    public ZS_LevelInformation level;
    public ZS_HostRoomEvent_OnLevelChanged(ZS_LevelInformation level)
    {
        this.level = level;
    }
}

public class ZS_HostRoomEvent_StateRestart : ZS_UIEvent
{

}

/// <summary>
/// Carries the raw text to send; nothing here limits or trims it.
/// </summary>
public class ZS_HostRoomEvent_RequestMessageSend : ZS_UIEvent
{
    public string message;

    public ZS_HostRoomEvent_RequestMessageSend(string message)
    {
        this.message = message;
    }
}

public class ZS_HostRoomEvent_ChatBoxFocusChanged : ZS_UIEvent
{
    public bool isFocused;
    public ZS_HostRoomEvent_ChatBoxFocusChanged(bool isFocused)
    {
        this.isFocused = isFocused;
    }
}

public class ZS_HostRoomEvent_ForceChatFocus : ZS_UIEvent
{
    public bool isFocused;
    public ZS_HostRoomEvent_ForceChatFocus(bool isFocused)
    {
        this.isFocused = isFocused;
    }
}

public class ZS_HostRoomEvent_PostChatMessage : ZS_UIEvent
{

}


public class ZS_HostRoomEvent_OnMessageReceived : ZS_UIEvent
{
    public string owner;

    public string message;

    public Color color;

    /// <summary>
    /// Carries the sender name, text and display colour of one chat line.
    /// </summary>
    public ZS_HostRoomEvent_OnMessageReceived(string owner, string message, Color color)
    {
        this.owner = owner;
        this.message = message;
        this.color = color;
    }
}

public class ZS_HostRoomEvent_OnReadyButtonPressed : ZS_UIEvent
{

}

public class ZS_HostRoomEvent_ReadyButtonPressed : ZS_UIEvent
{
}

public class ZS_HostRoomEvent_RequestStartGame : ZS_UIEvent
{

}

public class ZS_HostRoomEvent_CreationValidy : ZS_UIEvent
{
    public bool CreationValid;
    public ZS_HostRoomEvent_CreationValidy(bool creationValid)
    {
        CreationValid = creationValid;
    }
}

/// <summary>
/// Pairs one player's updated information with the allPlayersReady flag, so listeners get both the
/// per-player and the aggregate state in one event.
/// </summary>
public class ZS_HostRoomEvent_OnPlayerReadinessChanged : ZS_UIEvent
{
    public ZS_ServerManagment.ConnectedPlayerInformation connectedPlayerInformation;
    public bool allPlayersReady;

    public ZS_HostRoomEvent_OnPlayerReadinessChanged(ZS_ServerManagment.ConnectedPlayerInformation connectedPlayerInformation, bool allPlayersReady)
    {
        this.connectedPlayerInformation = connectedPlayerInformation;
        this.allPlayersReady = allPlayersReady;
    }
}

public class ZS_HostRoomEvent_ShowCharacterChangeScreen : ZS_UIEvent
{
    public bool show;

    public ZS_HostRoomEvent_ShowCharacterChangeScreen(bool show)
    {
        this.show = show;
    }
}

public class ZS_HostRoomEvent_RequestCharacterChange : ZS_UIEvent
{
    public int characterIndex;

    public ZS_HostRoomEvent_RequestCharacterChange(int characterIndex)
    {
        this.characterIndex = characterIndex;
    }
}

/// <summary>
/// Unlike the request, the applied change names the player it affected.
/// </summary>
public class ZS_HostRoomEvent_OnCharacterChange : ZS_UIEvent
{
    public ZS_ConnectedPlayerObject player;
    public int characterIndex;

    public ZS_HostRoomEvent_OnCharacterChange(ZS_ConnectedPlayerObject player, int characterIndex)
    {
        this.player = player;
        this.characterIndex = characterIndex;
    }
}
public class ZS_HostRoomEvent_OnRandomCharacter : ZS_UIEvent
{
    public int index;
    public ZS_HostRoomEvent_OnRandomCharacter(int index)
    {
        this.index = index;
    }
}

public class ZS_HostRoomEvent_ServerClosed : ZS_UIEvent
{

}

/// <summary>
/// Raised by the difficulty dropdown's LevelSelected.
/// </summary>
public class ZS_HostRoomEvent_RequestDifficultyChanged : ZS_UIEvent
{
    public ZS_LevelInformation.Difficulty difficulty;
    public ZS_HostRoomEvent_RequestDifficultyChanged(ZS_LevelInformation.Difficulty difficulty)
    {
        this.difficulty = difficulty;
    }
}

/// <summary>
/// Listened to by the difficulty dropdown to refresh its header icon and name.
/// </summary>
public class ZS_HostRoomEvent_OnDifficultyChanged : ZS_UIEvent
{
    public ZS_LevelInformation.Difficulty difficulty;

    public ZS_HostRoomEvent_OnDifficultyChanged(ZS_LevelInformation.Difficulty difficulty)
    {
        this.difficulty = difficulty;
    }
}
public class ZS_HostRoomEvent_RequestInvitePlayer : ZS_UIEvent
{

}

public class ZS_HostRoomEvent_ClearChatHistory : ZS_UIEvent
{

}




public class ZS_HostRoomEvent_OnSkillTreeReceived : ZS_UIEvent
{
    public PlayerIdentity playerIdentity;
    public ZS_HostRoomEvent_OnSkillTreeReceived(PlayerIdentity playerIdentity)
    {
        this.playerIdentity = playerIdentity;
    }
}
public class ZS_HostRoomEvent_OnPlayerOwnershipChanges : ZS_UIEvent
{
    public PlayerIdentity playerIdentity;
    public ZS_ServerManagment.ConnectedPlayerInformation connectedPlayer;
    public ZS_HostRoomEvent_OnPlayerOwnershipChanges(PlayerIdentity playerIdentity, ZS_ServerManagment.ConnectedPlayerInformation connectedPlayer)
    {
        this.playerIdentity = playerIdentity;
        this.connectedPlayer = connectedPlayer;
    }
}
