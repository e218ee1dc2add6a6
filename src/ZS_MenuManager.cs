/*
 * Runs the main menu by showing at most one of seven canvas groups at a time and passing button
 * presses on to the host-room component. On initialise it hides every group at once and then fades
 * in the main menu. It also loads a background level for the last selected map, reserves the
 * invite sound and wires the achievements and skill-tree back buttons. Each frame, Update polls
 * matchmaking for a pending auto-join lobby. When one is found it raises a join prompt and keeps
 * the lobby id in attemptingToJoinLobby until the Accept or Cancel callback clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class ZS_MenuManager : ZS_UIElement
{
    /// <summary>
    /// The seven panel references are enumerated in a fixed order, and ChangeCanvasGroup walks that
    /// order to switch every panel on or off.
    /// </summary>
    [SerializeField]
    private CanvasGroups canvasGroups;
    [SerializeField]
    private float transitionSpeed = 2f;

    [SerializeField]
    private ZS_MainMenu_HostRoom hostRoom;

    [SerializeField]
    private AudioCollection inviteReceived;
    [SerializeField]
    private AudioMixerGroup inviteReceivedGroup;

    /// <summary>
    /// Lobby id taken from the pending invite in Update and joined by the accept callback; both
    /// callbacks reset it to zero once the alert is answered.
    /// </summary>
    private ulong attemptingToJoinLobby;

    [SerializeField]
    private MainMenuButton achievementsButton;

    [SerializeField, Header("Back buttons")]
    private MainMenuButton skillTreeBackButton;

    protected override void OnInitialse()
    {
        base.OnInitialse();
        // Passing null matches no assigned group, so the loop switches groups off without fading
        // before the main menu is faded in on the next line.
        ChangeCanvasGroup(null, true);
        ChangeCanvasGroup(canvasGroups.mainMenuGroup, false);

        // The backdrop level is taken from the map stored in the user's saved data.
        SingletonBase<ZS_CCTVPending>.Instance.LoadBackgroundLevel(SimpleSingleton<UserDataManager>.Instance.UserData.lastSelectedMap, true, true);
        // Two instances of the invite sound are reserved on its mixer group ahead of Update
        // playing it.
        ZS_UISoundManager.ReserveInstances(inviteReceived, inviteReceivedGroup, 2);
        skillTreeBackButton.ClickEvent.AddListener(SkillTreeBackButtonPressed);
        achievementsButton.ClickEvent.AddListener(AchievementsButtonPressed);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        foreach (var item in canvasGroups)
        {
        }
    }


    protected void Update()
    {
        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
        // The prompt is raised only on frames where matchmaking reports a valid auto-join lobby
        // and no alert is currently shown; both callbacks clear the auto-join lobby.
        if (matchmaking.IsAutoJoinLobbyValid && SingletonBase<AlertManager>.Instance.CurrentlyShown == false)
        {
            ZS_UISoundManager.Play(inviteReceived, this);
            attemptingToJoinLobby = matchmaking.AutoJoinLobbyID.id;
            PlayerIdentity identity = matchmaking.AutoJoinLobbyID.player;
            // When the inviter's identity is valid, a second localised line is appended and the
            // player's name is formatted into it; otherwise only the generic content line is
            // shown.
            string playerInfo = identity.IsValid
                    ? string.Format(LocalisationUIText.UpdateLocalisation("${{UI.ALERT.JOIN_GAME.CONTENT}}\n${{UI.ALERT.JOIN_GAME.CONTENT_PLAYER}}"), PlatformIntegrationBase.PlayerInfo.GetPlayerName(identity))
                    :  LocalisationUIText.UpdateLocalisation("${{UI.ALERT.JOIN_GAME.CONTENT}}");
            // Cancel is routed to FriendInviteCallback_Cancel and OK to
            // FriendInviteCallback_Accept.
            AlertManager.Show(
                LocalisationUIText.UpdateLocalisation("${{UI.ALERT.JOIN_GAME.TITLE}}"),
                playerInfo,
                AlertBase.ButtonsToShow.Cancel_Ok,
                FriendInviteCallback_Cancel,
                null,
                FriendInviteCallback_Accept,
                null
                );
        }
    }

    private void AchievementsButtonPressed()
    {
        PlatformIntegrationBase.Stats.OpenAchievementsOverlay();
    }

    private void FriendInviteCallback_Cancel()
    {
        attemptingToJoinLobby = 0;
        PlatformIntegrationBase.Matchmaking.ClearAutoJoinLobby();
    }
    private void FriendInviteCallback_Accept()
    {
        // The auto-join lobby is cleared first so the next Update does not raise the same prompt
        // again.
        PlatformIntegrationBase.Matchmaking.ClearAutoJoinLobby();
        // Any connected host room is dropped before joining the invited lobby.
        if (hostRoom.IsConnected())
        {
            hostRoom.Disconnect();
        }
        // No password is given for invite joins, and the result of JoinServer is not checked; the
        // stored id is reset either way.
        JoinServer(attemptingToJoinLobby, null);
        attemptingToJoinLobby = 0;
    }
    /// <summary>
    /// Enables only the group equal to the argument and disables the rest; for example, passing
    /// optionsGroup fades options in while the other six fade out, and instant switches to
    /// EnableInstantly with no fade.
    /// </summary>
    private void ChangeCanvasGroup(CanvasGroupTransition canvasGroup, bool instant = false)
    {
        foreach (var item in canvasGroups)
        {
            EnableGroup(item, item == canvasGroup, instant);
        }
    }
    private void EnableGroup(CanvasGroupTransition canvasGroup, bool isEnabled, bool instant)
    {
        if (instant)
        {
            canvasGroup.EnableInstantly(isEnabled);
        }
        else
        {
            canvasGroup.Enable(isEnabled);
        }
    }

    #region Callable from inspector
    public void SoloButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.hostRoomGroup);
        hostRoom.CreateHostRoom_offline();
    }
    /// <summary>
    /// The menu moves to the host-room panel only when hostRoom reports that it is connecting, and
    /// that flag is returned to the caller.
    /// </summary>
    public bool JoinServer(ulong serverId, string password)
    {
        bool connecting = hostRoom.JoinServer(serverId, password);
        if (connecting)
        {
            ChangeCanvasGroup(canvasGroups.hostRoomGroup);
        }
        return connecting;
    }

    public void FindGameButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.joinRoomGroup);
    }
    public void HostGameButtonPressed()
    {
        // Opens the create-server alert prefilled with the default server name; OK passes the
        // chosen name and password to HostGame_OnOk, and Cancel does nothing.
        AlertManager.ShowCreateServer(ZS_MainMenu_HostRoom.GetDefaultServerName(), HostGame_OnCancel, HostGame_OnOk);
            
    }
    private void HostGame_OnCancel()
    {
    }
    private void HostGame_OnOk(string serverName, string serverPassword)
    {
        ChangeCanvasGroup(canvasGroups.hostRoomGroup);
        hostRoom.CreateHostRoom_public(serverName, serverPassword);
    }
    public void QuickPlayButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.hostRoomGroup);
        hostRoom.QuickJoin();
    }
    public void BenchmarksButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.benchmarkGroup);
    }
    public void SkillTreeButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.skillTreeGroup);
    }
    public void AchievmentButtonPressed()
    {
        Debug.LogWarning("AchievmentButtonPressed not implemented", this);
    }
    public void LeaderboardButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.leaderboardGroup);
    }
    public void OptionsButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.optionsGroup);
    }
    public void QuitButtonPressed()
    {
        ApplicationWrapper.Quit();
    }
    public void HostRoomBackButtonPressed()
    {
        // The host room is disconnected before the menu returns to the main panel.
        hostRoom.Disconnect();
        ChangeCanvasGroup(canvasGroups.mainMenuGroup);
    }
    public void JoinRoomBackButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.mainMenuGroup);
    }
    public void BenchmarkBackButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.mainMenuGroup);
    }
    public void OptionsBackButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.mainMenuGroup);
    }
    public void SkillTreeBackButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.mainMenuGroup);
    }
    public void LeaderboardBackButtonPressed()
    {
        ChangeCanvasGroup(canvasGroups.mainMenuGroup);
    }
    #endregion


    /// <summary>
    /// Serializable holder for the seven panels, so they can be assigned in the inspector and
    /// enumerated with foreach.
    /// </summary>
    [Serializable]
    private struct CanvasGroups : IEnumerable<CanvasGroupTransition>
    {
        public CanvasGroupTransition mainMenuGroup;
        public CanvasGroupTransition joinRoomGroup;
        public CanvasGroupTransition optionsGroup;
        public CanvasGroupTransition benchmarkGroup;
        public CanvasGroupTransition hostRoomGroup;
        public CanvasGroupTransition skillTreeGroup;
        public CanvasGroupTransition leaderboardGroup;

        /// <summary>
        /// The non-generic enumerator yields the same seven groups in the same order as the generic
        /// one.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            yield return mainMenuGroup;
            yield return joinRoomGroup;
            yield return optionsGroup;
            yield return benchmarkGroup;
            yield return hostRoomGroup;
            yield return skillTreeGroup;
            yield return leaderboardGroup;
        }

        public IEnumerator<CanvasGroupTransition> GetEnumerator()
        {
            yield return mainMenuGroup;
            yield return joinRoomGroup;
            yield return optionsGroup;
            yield return benchmarkGroup;
            yield return hostRoomGroup;
            yield return skillTreeGroup;
            yield return leaderboardGroup;
        }
    }
}
