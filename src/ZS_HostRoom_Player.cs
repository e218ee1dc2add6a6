/*
 * Shows one lobby slot in the host room: a connected player's name, character preview, online
 * avatar, class and level, ready tick, and invite or kick buttons. SetPlayer fills or empties the
 * slot, and the list that owns the slots calls it. Each host-room event handler first checks the
 * event against the stored player object, so a slot reacts only to its own player. The bare name
 * is kept in playerNameText so the missing-map suffix can be added or removed without stacking.
 * Avatar callbacks are registered only while the element is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZS_HostRoom_Player : ZS_UIElement, IOnAvatarLoaded
{
    [SerializeField]
    private Image tickBox;
    [SerializeField]
    private Image playerCharacterPreview;
    [SerializeField]
    private Image playerOnlinePreview;
    [SerializeField]
    private Image playerLockedImage;
    [SerializeField]
    private Text playerName;
    [SerializeField]
    private ZS_TextObjectUI playerClassField;
    [SerializeField]
    private Button inviteButton;
    [SerializeField]
    private Button kickButton;

    // ---------------------------------------------------------------
    // Custom
    // ---------------------------------------------------------------

    [SerializeField]
    private Color playerNameColour_empty = Color.gray;
    [SerializeField]
    private Color playerNameColour_notempty = Color.white;
    [SerializeField]
    private LocalisedString missingMapDLC;
    /// <summary>
    /// Null means the slot is empty; Empty(), PlayerObject and most handlers test this field to
    /// decide whether to do anything.
    /// </summary>
    private ZS_ConnectedPlayerObject playerObject;
    private bool host;
    private bool currentPlayer;
    /// <summary>
    /// Name exactly as SetPlayer left it, before any missing-map suffix;
    /// UpdateCurrentPlayerOwnershipStatus rebuilds the label from it each time, so repeated calls
    /// never append " - ..." twice.
    /// </summary>
    private string playerNameText;

    // ---------------------------------------------------------------
    // Accessor
    // ---------------------------------------------------------------

    public ZS_ConnectedPlayerObject PlayerObject
    {
        get
        {
            return playerObject;
        }
    }

    public bool IsHost
    {
        get
        {
            return host;
        }
    }

    public bool IsCurrent
    {
        get
        {
            return currentPlayer;
        }
    }

    /// <summary>
    /// Readiness is not kept in a separate flag: the tick box's enabled state is the only record,
    /// and it changes only through SetReady.
    /// </summary>
    public bool IsReady
    {
        get
        {
            return tickBox.enabled;
        }
    }

    // ---------------------------------------------------------------
    // Implementation
    // ---------------------------------------------------------------

	protected override void OnInitialse()
    {
        base.OnInitialse();

        // Initilaise the level filed
        playerClassField.Start(this);

        // Deferesh the player
        SetPlayer(null, false, false);

        // Players Ready
        this.ListenForEvent<ZS_HostRoomEvent_OnPlayerReadinessChanged>(OnEvent_OnPlayerReadinessChanged);

        // Character change
        this.ListenForEvent<ZS_HostRoomEvent_OnCharacterChange>(OnCharacterChange);

        // On Control permission changed
        this.ListenForEvent<ZS_HostRoomEvent_OnPermissionChanged>(OnPermissionChanged);

        // Skilltree received
        this.ListenForEvent<ZS_HostRoomEvent_OnSkillTreeReceived>(OnSkillTreeReceived);

        // Player owned dlc
        this.ListenForEvent<ZS_HostRoomEvent_OnPlayerOwnershipChanges>(OnEvent_OnPlayerOwnershipChanges);

        // Listen on level change
        this.ListenForEvent<ZS_HostRoomEvent_OnLevelChanged>(OnEvent_OnLevelChanged);

        // Button interactivity
        inviteButton.onClick.AddListener(InvitePlayer);
        kickButton.onClick.AddListener(OnKickPlayer);
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        // An avatar can arrive after SetPlayer has already shown a null sprite, so the callback
        // stays registered while active to fill it in later.
        GlobalCallbackSystem.RegisterCallback<IOnAvatarLoaded>(this);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        GlobalCallbackSystem.UnregisterCallback<IOnAvatarLoaded>(this);
    }

    // ---------------------------------------------------------------
    // Event
    // ---------------------------------------------------------------

    private void OnEvent_OnPlayerOwnershipChanges(ZS_HostRoomEvent_OnPlayerOwnershipChanges onPlayerOwnershipChanges)
    {
        // An empty slot ignores ownership changes, and the identity check limits the update to
        // this slot's own player.
        if (PlayerObject == null)
            return;

        // Only worry about this player
        if (PlayerObject.PlayerIdentity != onPlayerOwnershipChanges.playerIdentity)
            return;

        // Update
        UpdateCurrentPlayerOwnershipStatus();
    }

    private void OnEvent_OnLevelChanged(ZS_HostRoomEvent_OnLevelChanged a)
    {
        // A new level changes which map must be owned, so every occupied slot rechecks, whichever
        // player the event came from.
        if (PlayerObject == null)
            return;

        UpdateCurrentPlayerOwnershipStatus();
    }

    /// <summary>
    /// Needs PlayerObject to be non-null, which every caller checks first. It looks the player up
    /// again in server management by identity and tests the current level. For example, with a
    /// stored name "P1" and the map not owned, the label becomes "P1 - " plus the localised
    /// missing-DLC text; if the map is owned, it goes back to "P1".
    /// </summary>
    private void UpdateCurrentPlayerOwnershipStatus()
    {
        // Get current level
        ZS_LevelInformation currentLevel = SingletonBase<ZS_ServerManagment>.Instance.CurrentLevel;

        if (SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayer(PlayerObject.PlayerIdentity).IsMapOwned(currentLevel))
        {
            playerName.text = playerNameText;
        }
        else
        {
            playerName.text = playerNameText + " - " + missingMapDLC.GetLocalisation();
        }
    }

    private void UpdateLockButton()
    {
        bool empty = PlayerObject == null;
        // An empty slot while matchmaking is offline can't be filled by an invite, so the lock
        // image replaces the invite button.
        if (empty && PlatformIntegrationBase.Matchmaking.IsOffline)
        {
            inviteButton.gameObject.SetActive(false);
            playerLockedImage.gameObject.SetActive(true);
        }
        else
        {
            // In all other cases the lock is hidden and invite shows only for an empty slot; an
            // occupied slot shows neither.
            inviteButton.gameObject.SetActive(empty);
            playerLockedImage.gameObject.SetActive(false);
        }
    }

    private void OnPermissionChanged(ZS_HostRoomEvent_OnPermissionChanged message)
    {
        // The permission change is not read here; the lock and invite buttons are rebuilt from the
        // current offline state and whether the slot is empty.
        UpdateLockButton();
    }

    private void OnEvent_OnPlayerReadinessChanged(ZS_HostRoomEvent_OnPlayerReadinessChanged playerReadinessChanged)
    {
        // Check if this player has been altered
        if (playerObject == playerReadinessChanged.connectedPlayerInformation.player)
        {
            switch (playerReadinessChanged.connectedPlayerInformation.playerStatus)
            {
                case ZS_ServerManagment.CurrentPlayerStatus.NotReady:
                    {
                        // Unready
                        SetReady(false);
                        break;
                    }
                case ZS_ServerManagment.CurrentPlayerStatus.Ready:
                    {
                        // Ready
                        SetReady(true);
                        break;
                    }
                default:
                    // Only Ready and NotReady are handled; any other status throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    private void OnCharacterChange(ZS_HostRoomEvent_OnCharacterChange Character)
    {
        // Check if this player has been altered
        if (Character.player == playerObject)
            UpdateBodyForPlayer();
    }

    private void InvitePlayer()
    {
        CallEvent(new ZS_HostRoomEvent_RequestInvitePlayer());
    }

    private void OnKickPlayer()
    {
        // Kicks by the slot player's owner identity; SetPlayer shows the button only for an
        // occupied slot when we are host and the slot isn't ours.
        SingletonBase<ZS_ServerManagment>.Instance.AdminKick(playerObject.Owner);
    }

    // ---------------------------------------------------------------
    // Implementation
    // ---------------------------------------------------------------
    #region Implementation

    private void SetReady(bool ready)
    {
        tickBox.enabled = ready;
    }

    /// <summary>
    /// Clears the tick first, so a reused or shifted slot never shows the previous player's ready
    /// state; the tick returns only with the next readiness event. Fields are assigned before
    /// UpdateLockButton because it reads PlayerObject.
    /// </summary>
    public void SetPlayer(ZS_ConnectedPlayerObject player, bool currentPlayer, bool isHost)
    {
        // Remove tick
        SetReady(false);

        // Assign
        playerObject = player;
        this.currentPlayer = currentPlayer;
        host = isHost;

        UpdateLockButton();
        if (player == null)
        {
            playerClassField.Enable(false);
            playerCharacterPreview.enabled = false;
            playerOnlinePreview.enabled = false;
            playerName.text = "PLAYER NAME";
            playerName.color = playerNameColour_empty;

            // Remove kick ability
            kickButton.gameObject.SetActive(false);
        }
        else
        {
            playerClassField.Enable(true);

            // Set steam image
            playerOnlinePreview.sprite = playerObject.GetPlayerOnlinePreview();
            // The avatar may not be loaded yet; the image stays hidden until OnAvatarLoaded
            // supplies a sprite.
            playerOnlinePreview.enabled = playerOnlinePreview.sprite != null;

            // Set look
            UpdateBodyForPlayer();
            playerName.text = playerObject.PlayerName;
            playerName.color = playerNameColour_notempty;

            // Kick button appears if we are the data holder and if this isnt us
            kickButton.gameObject.SetActive(PlatformIntegrationBase.Matchmaking.AreWeHost && !player.Owner.IsCurrent);
        }

        // Captured after either branch, so this holds either the placeholder or the bare player
        // name before the ownership suffix is added below.
        playerNameText = playerName.text;

        // Update the player have the map
        if (player != null)
        {
            UpdateCurrentPlayerOwnershipStatus();
        }
    }

    private void UpdateBodyForPlayer()
    {
        // Needs an occupied slot, since it dereferences PlayerObject.
        ZS_PlayerBodyInfo body = PlayerObject.BodyInfo;

        // Set icon
        playerCharacterPreview.sprite = body.Preview;
        playerCharacterPreview.enabled = playerCharacterPreview.sprite != null;

        // Set player level
        SetPlayerLevelField(ref playerClassField, PlayerObject.Owner);
    }

    private void OnSkillTreeReceived(ZS_HostRoomEvent_OnSkillTreeReceived skillTreeReceivedEvent)
    {
        // If this is player we know, update
        if (PlayerObject != null && PlayerObject.PlayerIdentity != skillTreeReceivedEvent.playerIdentity)
            return;

        // Update
        if (PlayerObject != null)
            SetPlayerLevelField(ref playerClassField, PlayerObject.Owner);
        else
            playerClassField.Enable(false);
    }

    public bool Empty()
    {
        return playerObject == null;
    }

    void IOnAvatarLoaded.OnAvatarLoaded(PlayerIdentity player, Sprite sprite)
    {
        // Matches by identity, because the callback reaches every registered slot.
        if (playerObject != null && playerObject.PlayerIdentity == player)
        {
            playerOnlinePreview.sprite = sprite;
            playerOnlinePreview.enabled = playerOnlinePreview.sprite != null;
        }
    }

    #endregion

    // ---------------------------------------------------------------
    // Implementation
    // ---------------------------------------------------------------
    #region Implementation

    public static void SetPlayerLevelField(ref ZS_TextObjectUI textObject, PlayerIdentity player)
    {
        // Ready text object
        textObject.Enable(false);

        // Check server manager
        if (SingletonBase<ZS_ServerManagment>.Instance == null)
        {
            DebugWrapper.LogException("No server managment instance");
            return;
        }

        // Get skill container
        ZS_SkillContainerInterface container = SingletonBase<ZS_ServerManagment>.Instance.GetSkillContainer(player, true);

        // Every early return leaves textObject disabled, because it was disabled at the start, so
        // a missing manager, container, inner container or class hides the field and logs instead
        // of showing stale text.
        if (container == null)
        {
            DebugWrapper.LogException(string.Format("No skill container for player {0}", player));
            return;
        }

        if (container.Container == null)
        {
            DebugWrapper.LogException(string.Format("No internal skill container for player {0}", player));
            return;
        }

        ZS_SkillManager.SkillClass cClass = ZS_SkillManager.GetClass(container.ClassID);

        if (cClass == null)
        {
            DebugWrapper.LogException(string.Format("No valid class for id {0}", container.ClassID));
            return;
        }

        // 0 based value
        textObject.UpdateText(container.Container.GetLevel(container.ClassID) + 1, cClass.ClassLocalisedNameString);
        // The field shows only after the level and localised class name have both been written.
        textObject.Enable(true);
    }

    #endregion
}
