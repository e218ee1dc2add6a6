/*
 * One row of the server browser list, plus the two events rows use to talk to each other.
 * Initialise fills the row's server record and writes each column's text, and the read-only
 * properties read back from that record. Rows hold no references to one another. Each row
 * broadcasts hover and selection events on pointer input, and every row handles them by comparing
 * the event's entry with itself, so one row's input can clear another row's state. Column
 * backgrounds fade in while the row is hovered or selected. A double click either joins directly
 * or, for a protected server, opens a password prompt first.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A list row; each column has a text element and an ImageTransition background that fades with
/// hover, selection and column-header hover.
/// </summary>
public class ZS_LobbyEntry : ZS_UIElement, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// The lock image is switched on only for password-protected servers.
    /// </summary>
    [SerializeField] private Image protectedImageElement = null;
    [SerializeField] private ImageTransition protectedBackground = null;

    [SerializeField] private ZS_TextObjectUI serverNameElement = default;
    [SerializeField] private ImageTransition serverNameBackground = null;

    [SerializeField] private ZS_TextObjectUI mapNameElement = default;
    [SerializeField] private ImageTransition mapNameBackground = null;

    [SerializeField] private ZS_TextObjectUI difficultyElement = default;
    [SerializeField] private ImageTransition difficultyBackground = null;

    [SerializeField] private ZS_TextObjectUI waveElement = default;
    [SerializeField] private ImageTransition waveBackground = null;

    [SerializeField] private ZS_TextObjectUI playerCountElement = default;
    [SerializeField] private ImageTransition playerCountBackground = null;

    [SerializeField] private ZS_TextObjectUI regionElement = default;
    [SerializeField] private ImageTransition regionBackground = null;

    /// <summary>
    /// OnInitialse keeps the medium ping threshold at or below the high one.
    /// </summary>
    [SerializeField] private Color pingColour_Low = Color.white;
    [SerializeField] private float pingThreshold_Medium = 75;
    [SerializeField] private Color pingColour_Medium = Color.yellow;
    [SerializeField] private float pingThreshold_High = 150;
    [SerializeField] private Color pingColour_Hight = Color.red;

    /// <summary>
    /// Filled field by field in Initialise; everything the properties below return comes from here.
    /// </summary>
    private ServerInformation serverInformation;

    public string ServerName => serverInformation.serverName;
    public string MapName => serverInformation.mapName;
    public ZS_LevelInformation.Difficulty Difficulty => serverInformation.difficulty;
    public int Wave => serverInformation.currentWave;
    public int PlayerCount => serverInformation.playerCount;
    public PlatformIntegration.ERegion Region => serverInformation.region;
    public bool IsProtected => serverInformation.isProtected;
    public ulong ServerId => serverInformation.serverId;

    /// <summary>
    /// If either flag is true, every column background is lit; UpdateBackground applies this.
    /// </summary>
    private bool hovered;
    private bool selected;

    /// <summary>
    /// Assigned in the inspector and used for both the direct join and the password join.
    /// </summary>
    [SerializeField] private ZS_MenuManager mainMenuController;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        // Each text element is started with this row as owner; format "{0}" makes UpdateText show
        // its single argument unchanged.
        serverNameElement.Start(this);
        serverNameElement.format = "{0}";
        mapNameElement.Start(this);
        mapNameElement.format = "{0}";
        difficultyElement.Start(this);
        difficultyElement.format = "{0}";
        waveElement.Start(this);
        waveElement.format = "{0}";
        playerCountElement.Start(this);
        playerCountElement.format = "{0}";
        regionElement.Start(this);
        regionElement.format = "{0}";

        // Raises the high threshold when it is below the medium one; for example, medium 200 and
        // high 150 gives high 250.
        if (pingThreshold_Medium > pingThreshold_High)
        {
            Debug.LogError("Medium threshold can't be bigger than high, ensuring high is bigger than medium");
            pingThreshold_High = pingThreshold_Medium + 50;
        }

        // These events come from every row, this one included, so the handlers must check whether
        // the event is about this row.
        ListenForEvent<ZS_LobbyEvent_EntryHovered>(OnLobbyEntryHovered);
        ListenForEvent<ZS_LobbyEvent_CategoryHover>(OnCategoryHover);
        ListenForEvent<ZS_LobbyEvent_EntrySelected>(OnEntrySelected);

        // Both flags start false, so all columns fade to transparent.
        UpdateBackground();
    }

    /// <summary>
    /// An enter event makes every row set hovered to whether it is the entered row, which clears
    /// hover on whichever row had it. An exit event affects only the row that was left. The
    /// background is redrawn only when the flag actually changes.
    /// </summary>
    void OnLobbyEntryHovered(ZS_LobbyEvent_EntryHovered entryHovered)
    {
        if (entryHovered.hovered)
        {
            bool isMe = entryHovered.entry == this;
            if (hovered != isMe)
            {
                hovered = isMe;
                UpdateBackground();
            }
        }
        else
        {
            if (entryHovered.entry == this)
            {
                if (hovered)
                {
                    hovered = false;
                    UpdateBackground();
                }
            }
        }
    }

    /// <summary>
    /// When a column header is hovered, that column's background lights on every row. When the
    /// hover ends, the column stays lit only on the selected row. Sorting values without a case
    /// here are ignored.
    /// </summary>
    void OnCategoryHover(ZS_LobbyEvent_CategoryHover hover)
    {
        float t = hover.hovered || selected ? 1 : 0;

        switch (hover.entry.Sorting)
        {
            case LobbySorting.Protection:
                protectedBackground.SetTargetAlpha(t);
                break;

            case LobbySorting.ServerName:
                serverNameBackground.SetTargetAlpha(t);
                break;

            case LobbySorting.MapName:
                mapNameBackground.SetTargetAlpha(t);
                break;

            case LobbySorting.Difficulty:
                difficultyBackground.SetTargetAlpha(t);
                break;

            case LobbySorting.Wave:
                waveBackground.SetTargetAlpha(t);
                break;

            case LobbySorting.PlayerCount:
                playerCountBackground.SetTargetAlpha(t);
                break;

            case LobbySorting.Region:
                regionBackground.SetTargetAlpha(t);
                break;
        }
    }

    /// <summary>
    /// Every row receives this, so the clicked row becomes selected and any previously selected row
    /// is deselected.
    /// </summary>
    private void OnEntrySelected(ZS_LobbyEvent_EntrySelected entrySelected)
    {
        bool isMe = entrySelected.entry == this;
        if(selected != isMe)
        {
            selected = isMe;
            UpdateBackground();
        }
    }

    /// <summary>
    /// Broadcasts instead of setting hovered directly, so the same handler also clears hover on
    /// other rows.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        ZS_LobbyEvent_EntryHovered entryHovered = new ZS_LobbyEvent_EntryHovered(this, true);
        CallEvent(entryHovered);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ZS_LobbyEvent_EntryHovered entryHovered = new ZS_LobbyEvent_EntryHovered(this, false);
        CallEvent(entryHovered);
    }

    /// <summary>
    /// The first click only selects the row. Unity's clickCount reaches 2 on a quick second click,
    /// and that double click starts the join.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        ZS_LobbyEvent_EntrySelected entryHovered = new ZS_LobbyEvent_EntrySelected(this);
        CallEvent(entryHovered);

        if (eventData.clickCount >= 2 )
        {
            if (!IsProtected)
            {
                // Open servers are joined with an empty password.
                mainMenuController.JoinServer(ServerId, "");
            }
            else
            {
                // Protected servers ask for the password; only the OK callback joins.
                AlertManager.ShowInternalJoinServer(ServerName, JoinOnCancel, JoinOnOk);
            }
        }
    }

    /// <summary>
    /// Cancelling the prompt needs no action; the row simply stays selected.
    /// </summary>
    private void JoinOnCancel()
    {

    }

    /// <summary>
    /// Receives the password the player entered and joins with it.
    /// </summary>
    private void JoinOnOk(string password = "")
    {
        mainMenuController.JoinServer(ServerId, password);
    }

    /// <summary>
    /// Sets all seven column backgrounds to the same target, lit or transparent, from the combined
    /// hover and selection state.
    /// </summary>
    private void UpdateBackground()
    {
        if(hovered || selected)
        {
            protectedBackground.SetTargetAlpha(1);
            serverNameBackground.SetTargetAlpha(1);
            mapNameBackground.SetTargetAlpha(1);
            difficultyBackground.SetTargetAlpha(1);
            waveBackground.SetTargetAlpha(1);
            playerCountBackground.SetTargetAlpha(1);
            regionBackground.SetTargetAlpha(1);
        }
        else
        {
            protectedBackground.SetTargetAlpha(0);
            serverNameBackground.SetTargetAlpha(0);
            mapNameBackground.SetTargetAlpha(0);
            difficultyBackground.SetTargetAlpha(0);
            waveBackground.SetTargetAlpha(0);
            playerCountBackground.SetTargetAlpha(0);
            regionBackground.SetTargetAlpha(0);
        }
    }

    /// <summary>
    /// The record must be filled before the text updates below, because they read from it.
    /// </summary>
    public void Initialise(bool isProtected, string serverName, string mapName, ZS_LevelInformation.Difficulty difficulty, int currentWave, int playerCount, PlatformIntegration.ERegion region, ulong serverId)
    {
        serverInformation.isProtected = isProtected;
        serverInformation.serverName = serverName;
        serverInformation.difficulty = difficulty;
        serverInformation.mapName = mapName;
        serverInformation.currentWave = currentWave;
        serverInformation.playerCount = playerCount;
        serverInformation.region = region;
        serverInformation.serverId = serverId;

        protectedImageElement.gameObject.SetActive(serverInformation.isProtected);

        serverNameElement.UpdateText(new object[] { serverInformation.serverName });

        // Linear search for the first level whose id equals mapName. If none matches, info stays
        // null and the raw map name is shown instead of the localised one.
        ZS_LevelInformation[] levels = ZS_GlobalList.GetAllLevels();
        ZS_LevelInformation info = null;

        foreach (var levelInformation in levels)
        {
            if (levelInformation.level == mapName)
            {
                info = levelInformation;
                break;
            }
        }

        mapNameElement.UpdateText(new object[] { info != null ? info.levelDisplayName.GetLocalisation() : serverInformation.mapName });
        difficultyElement.UpdateText(new object[] { ZS_HostRoom_DifficultySelect.DifficultyToLoc(serverInformation.difficulty) });
        // A negative wave is shown as "lobby" instead of a number.
        if (serverInformation.currentWave < 0)
        {
            waveElement.UpdateText(new object[] { "lobby" });
        }
        else
        {
            waveElement.UpdateText(new object[] { serverInformation.currentWave });
        }
        // The player count is shown against a fixed 4; for example, 3 players shows "3/4".
        playerCountElement.UpdateText(new object[] { $"{serverInformation.playerCount}/{4}" });
        regionElement.UpdateText(new object[] { PlatformIntegration.RegionToLoc(serverInformation.region) });
    }
}

/// <summary>
/// Raised with hovered true on pointer enter and false on pointer exit, naming the row that raised
/// it.
/// </summary>
public class ZS_LobbyEvent_EntryHovered : ZS_UIEvent
{
    public ZS_LobbyEntry entry;
    public bool hovered;

    public ZS_LobbyEvent_EntryHovered(ZS_LobbyEntry entry, bool hovered)
    {
        this.entry = entry;
        this.hovered = hovered;
    }
}

/// <summary>
/// Raised by a clicked row; every row compares entry with itself to update its selected flag.
/// </summary>
public class ZS_LobbyEvent_EntrySelected : ZS_UIEvent
{
    public ZS_LobbyEntry entry;

    public ZS_LobbyEvent_EntrySelected(ZS_LobbyEntry entry)
    {
        this.entry = entry;
    }
}
