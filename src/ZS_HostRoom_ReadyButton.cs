/*
 * Drives the single lobby button whose label and action switch among ready up, unready, countdown
 * and start. Readiness, ownership and level events update cached flags, then UpdateState picks the
 * state. Once all players are ready and others are connected, Update runs a five-second countdown,
 * and when it hits zero only the host requests the game start, as long as no level load is
 * pending. Pressing the button first checks DLC ownership of the current level and offers the
 * store page. A pending level load defers a start request until the load-pending callback reports
 * it finished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZS_HostRoom_ReadyButton : ZS_UIElement, ZS_IOnLevelLoadingPendingChange
{
    private enum ButtonState { Ready, Unready, Countdown, Start}
    [SerializeField]
    private LocalisedString startGameStringLoc = default(LocalisedString);
    [SerializeField]
    private LocalisedString readyUpStringLoc = default(LocalisedString);
    [SerializeField]
    private LocalisedString unreadyStringLoc = default(LocalisedString);
    [SerializeField]
    private LocalisedString countdownStringLoc = default(LocalisedString);
    [SerializeField]
    private Text text = default(Text);
    [SerializeField]
    private MainMenuButton button = default(MainMenuButton);
    [SerializeField]
    private AudioCollection tickDownCollection = default(AudioCollection);
    [SerializeField]
    private UnityEngine.Audio.AudioMixerGroup tickDownGroup = default(UnityEngine.Audio.AudioMixerGroup);
    [SerializeField]
    private LocalisedString buyDLCPopupStringLoc_title = default(LocalisedString);
    [SerializeField]
    private LocalisedString buyDLCPopupStringLoc_body = default(LocalisedString);
    private bool currentPlayerReady;
    private bool allPlayersReady;
    private ButtonState currentButtonState;
    /// <summary>
    /// Countdown length in seconds.
    /// </summary>
    private const float kCountdownTime = 5;
    private float countdownStartedTime;
    /// <summary>
    /// Whole seconds last shown; the tick sound and label change only when this value changes.
    /// </summary>
    private int lastCountdownTimer;
    private bool isLevelLoadingPending;
    /// <summary>
    /// Set when Start is pressed during a level load; the load-pending callback consumes it and
    /// sends the start request.
    /// </summary>
    private bool isStartPending;
    private bool isLevelOwned;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        this.ListenForEvent<ZS_HostRoomEvent_OnPlayerReadinessChanged>(OnEvent_OnPlayerReadinessChanged);
        this.ListenForEvent<ZS_HostRoomEvent_OnPlayerOwnershipChanges>(OnEvent_OnPlayerOwnershipChanges);
        this.ListenForEvent<ZS_HostRoomEvent_OnLevelChanged>(OnEvent_OnLevelChanged);

        button.ClickEvent.AddListener(ReadyButtonPressed);

        // Set button
        UpdateState();

        // Reserves one sound instance for the countdown tick.
        ZS_UISoundManager.ReserveInstances(tickDownCollection, tickDownGroup, 1);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void Update()
    {
        if (currentButtonState == ButtonState.Countdown)
        {
            // Every client shows the countdown, but only the host sends the start request, and
            // only once the timer reads zero and no level load is pending.
            if (UpdateCountdownTimer() && !isLevelLoadingPending && PlatformIntegrationBase.Matchmaking.AreWeHost)
                CallEvent(new ZS_HostRoomEvent_RequestStartGame());
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        GlobalCallbackSystem.RegisterCallback<ZS_IOnLevelLoadingPendingChange>(this);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        GlobalCallbackSystem.UnregisterCallback<ZS_IOnLevelLoadingPendingChange>(this);
    }

    // ---------------------------------------------------------------
    // Event
    // ---------------------------------------------------------------
    #region Event

    private void OnEvent_OnPlayerReadinessChanged(ZS_HostRoomEvent_OnPlayerReadinessChanged playerReadinessChanged)
    {
        // The all-ready flag is taken from every readiness event, while the local ready flag
        // changes only on events for the current player; a status other than Ready or NotReady
        // throws.
        allPlayersReady = playerReadinessChanged.allPlayersReady;

        // Check if this is me, if so set our status as such
        if (playerReadinessChanged.connectedPlayerInformation.current)
        {
            switch (playerReadinessChanged.connectedPlayerInformation.playerStatus)
            {
                case ZS_ServerManagment.CurrentPlayerStatus.NotReady:
                    {
                        currentPlayerReady = false;
                        break;
                    }
                case ZS_ServerManagment.CurrentPlayerStatus.Ready:
                    {
                        currentPlayerReady = true;
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Update
        UpdateState();
    }

    private void OnEvent_OnLevelChanged(ZS_HostRoomEvent_OnLevelChanged onLevelChanged)
    {
        if (SingletonBase<ZS_ServerManagment>.Instance == null)
            return;

        // Get me, check if we own the map
        ZS_ServerManagment.ConnectedPlayerInformation player = SingletonBase<ZS_ServerManagment>.Instance.GetCurrentConnectedPlayer(true);
        if (player == null)
            return;

        // Update
        isLevelOwned = player.IsMapOwned(onLevelChanged.level);

        // Play
        UpdateState();
    }

    private void OnEvent_OnPlayerOwnershipChanges(ZS_HostRoomEvent_OnPlayerOwnershipChanges onPlayerOwnershipChanges)
    {
        // Check if we are the current
        if (!onPlayerOwnershipChanges.playerIdentity.IsCurrent)
            return;

        // Update the state of the level being owned or not
        ZS_LevelInformation currentLevel = SingletonBase<ZS_ServerManagment>.Instance.CurrentLevel;
        // Uses the connected player carried by the event, so the map the player owns is read
        // without another lookup.
        isLevelOwned = onPlayerOwnershipChanges.connectedPlayer.IsMapOwned(currentLevel);

        // Play
        UpdateState();
    }

    #endregion

    // ---------------------------------------------------------------
    // Internal
    // ---------------------------------------------------------------
    #region Internal

    private void UpdateState()
    {
        // All ready takes priority over the local ready state. When offline, or with no connected
        // players, the button becomes Start at once. Otherwise every call restarts the countdown
        // from now, so another readiness event while everyone is ready restarts the full five
        // seconds.
        if (allPlayersReady)
        {
            // if offline, just start
            if (PlatformIntegrationBase.Matchmaking.IsOffline || PlatformIntegrationBase.Matchmaking.ConnectedPlayers.Count == 0)
            {
                text.text = (string) startGameStringLoc;
                currentButtonState = ButtonState.Start;
            }
            else
            {
                countdownStartedTime = Time.time;
                currentButtonState = ButtonState.Countdown;
                // Forced so the label and tick appear at once, even when lastCountdownTimer
                // already holds the same number from an earlier countdown.
                UpdateCountdownTimer(true);
            }

            return;
        }

        if (currentPlayerReady)
        {
            text.text = (string) unreadyStringLoc;
            currentButtonState = ButtonState.Unready;
            return;
        }

        // We are not ready
        if (!currentPlayerReady)
        {
            text.text = (string) readyUpStringLoc;
            currentButtonState = ButtonState.Ready;
        }
    }

    /// <summary>
    /// Example: countdown started at time 10 and now is 12.3, so ceil(15 - 12.3) = 3. At 15.0 or
    /// later the value is 0 and the method returns true. The clamp keeps overrun time at 0 instead
    /// of going negative.
    /// </summary>
    private bool UpdateCountdownTimer(bool isForced = false)
    {
        // Get time left
        int timeLeft = Mathf.CeilToInt((countdownStartedTime + kCountdownTime) - Time.time);
        timeLeft = Mathf.Clamp(timeLeft, 0, int.MaxValue);
        if (isForced || timeLeft != lastCountdownTimer)
        {
            ZS_UISoundManager.Play(tickDownCollection, this);
            lastCountdownTimer = timeLeft;

            var t = string.Format((string) countdownStringLoc, timeLeft);
            text.text = t;
        }

        return timeLeft == 0;
    }

    #endregion

    // ---------------------------------------------------------------
    // Implementation (MonoBehaviour)
    // ---------------------------------------------------------------
    #region Implementation (MonoBehaviour)

    public void ReadyButtonPressed()
    {
        string levelName;
        // An unowned DLC level blocks both readying and starting. The alert names the DLC and
        // wires OK to open its store page.
        if (!CanStartLevel(out levelName))
        {
            var body = string.Format((string) buyDLCPopupStringLoc_body, levelName);
            AlertManager.Show((string) buyDLCPopupStringLoc_title, body, AlertBase.ButtonsToShow.OkCancel, null, OKPressed);
            return;
        }

        if (currentButtonState == ButtonState.Start)
        {
            // Start game; while the level loads, once it is loaded
            if (isLevelLoadingPending)
                isStartPending = true;
            else
                CallEvent(new ZS_HostRoomEvent_RequestStartGame());
        }
        else
        {
            // Every state other than Start, including Countdown, sends the ready-button event.
            CallEvent(new ZS_HostRoomEvent_ReadyButtonPressed());
        }
    }

    /// <summary>
    /// Rechecks the server and level because the current level can change between the alert opening
    /// and OK being pressed.
    /// </summary>
    private void OKPressed()
    {
        // Check server and level
        if (SingletonBase<ZS_ServerManagment>.Instance == null)
        {
            DebugWrapper.LogException("No server instance");
            return;
        }
            
        ZS_LevelInformation currentLevel = SingletonBase<ZS_ServerManagment>.Instance.CurrentLevel;
        if (currentLevel == null)
        {
            DebugWrapper.LogException("No current level");
            return;
        }

        // its dlc, show it
        if (!currentLevel.IsDLC)
        {
            DebugWrapper.LogException("The current level is not a DLC " + currentLevel.level);
            return;
        }

        // Open store page
        PlatformIntegrationBase.DLC.OpenToPackagePage(currentLevel.DlcInfo, true);
    }

    /// <summary>
    /// Missing server or level data is logged and treated as startable, so only a DLC level the
    /// player doesn't own returns false; levelName is filled only for DLC levels.
    /// </summary>
    private bool CanStartLevel(out string levelName)
    {
        levelName = null;
        if (SingletonBase<ZS_ServerManagment>.Instance == null)
        {
            DebugWrapper.LogException("No server instance");
            return true;
        }

        ZS_LevelInformation currentLevel = SingletonBase<ZS_ServerManagment>.Instance.CurrentLevel;
        if (currentLevel == null)
        {
            DebugWrapper.LogException("No current level");
            return true;
        }

        // its dlc, show it
        if (!currentLevel.IsDLC)
            return true;

        levelName = PlatformIntegrationBase.DLC.GetDLCName(currentLevel.DlcInfo);
        return PlatformIntegrationBase.DLC.DoOwnDLC(currentLevel.DlcInfo);
    }

    #endregion

    // ---------------------------------------------------------------
    // Implementation (ZS_IOnLevelLoadingPendingChange)
    // ---------------------------------------------------------------
    #region Implementation (ZS_IOnLevelLoadingPendingChange)

    void ZS_IOnLevelLoadingPendingChange.OnLevelLoadingPendingChange(bool isPending)
    {
        isLevelLoadingPending = isPending;
        // A start queued during the load fires once, when loading stops.
        if (!isPending && isStartPending)
        {
            isStartPending = false;
            CallEvent(new ZS_HostRoomEvent_RequestStartGame());
        }
    }

    #endregion
}
