/*
 * Lists friends who are in a game, with a join button for each. ZS_FriendsListGames polls the
 * platform friends list once a second from a coroutine. It adds a row for each friend newly in a
 * game and removes rows for friends who left a game or the list, and each row keeps its friend's
 * identity. Every frame, each row re-queries that friend's lobby to enable its join button and
 * refresh the member count. Joining looks up the lobby and passes its id to the menu manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlatformIntegration_Friends;
using UnityEngine.UI;

public class ZS_FriendsListGamesEntry : ZS_MonoBehaviour
{
    [SerializeField]
    private Text playerName;

    [SerializeField]
    private Text playerCount;

    [SerializeField]
    private Button joinButton;

    private PlayerIdentity currentPlayer;

    /// <summary>
    /// The -1 starting values make the first count comparison in Update differ for any non-negative
    /// count, so the text is written at least once.
    /// </summary>
    private int previousCurrentPlayerCount = -1;

    private int previousMaxCount = -1;

    protected void Start()
    {
        joinButton.onClick.AddListener(JoinGame);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    private void JoinGame()
    {
        ulong serverIndex;
        if (!PlatformIntegrationBase.Friends.GetPlayersLobby(currentPlayer, out serverIndex))
        {
            Debug.LogWarning("We're not in game");
            return;
        }

        // A lookup that succeeds but returns lobby id 0 is treated as having no lobby to join.
        if (serverIndex == 0)
        {
            Debug.LogWarning("The given player lobby id is invalid");
            return;
        }

        ZS_MenuManager mManager = FindObjectOfType<ZS_MenuManager>();
        if (mManager == null)
        {
            Debug.LogWarning("Thre is no menu manager object");
            return;
        }

        mManager.JoinServer(serverIndex, null);
    }

    public PlayerIdentity CurrentPlayer()
    {
        return currentPlayer;
    }

    public void SetPlayer(PlayerIdentity player)
    {
        currentPlayer = player;
        playerName.text = PlatformIntegrationBase.PlayerInfo.GetPlayerName(currentPlayer);
        // Calls Update at once, so the join button and count match the new player before the next
        // frame.
        Update();
    }

    private void Update()
    {
        bool joinable;
        ulong serverNumber;
        joinable = PlatformIntegrationBase.Friends.GetPlayersLobby(currentPlayer, out serverNumber);
        joinButton.interactable = joinable;

        if (joinable)
        {
            int currentPlayerCount = PlatformIntegrationBase.Matchmaking.GetLobbyMemberCount(serverNumber);
            int maxCount = PlatformIntegrationBase.Matchmaking.GetLobbyMemberMaxCount(serverNumber);

            // The text is rebuilt only when either count changes, for example going from 3/8 to
            // 4/8.
            if (previousCurrentPlayerCount != currentPlayerCount ||
                previousMaxCount != maxCount)
            {
                previousCurrentPlayerCount = currentPlayerCount;
                previousMaxCount = maxCount;
                playerCount.text = $"{currentPlayerCount}/{maxCount}";
            }
        }
    }
}

public class ZS_FriendsListGames : ZS_MonoBehaviour
{
    [SerializeField]
    private ZS_FriendsListGamesEntry entryPrefab;

    private List<ZS_FriendsListGamesEntry> entries = new List<ZS_FriendsListGamesEntry>();

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void Start()
    {
        entryPrefab.gameObject.SetActive(false);
        StartCoroutine(UpdatePlayers());
    }

    /// <summary>
    /// Cached so the loop doesn't allocate a new wait object every second.
    /// </summary>
    private static readonly WaitForSeconds kWaitForSecond = new WaitForSeconds(1);

    private IEnumerator UpdatePlayers()
    {
        while (true)
        {
            var friendsInGame = PlatformIntegrationBase.Friends.GetFriendsList();

            // First pass: friends in the current list are matched to rows by identity. A matched
            // friend who is no longer in a game loses their row, and an unmatched friend who is in
            // a game gets a new one.
            foreach (FriendsEntry playerInfo in friendsInGame)
            {
                bool found = false;
                for (int i = 0; i < entries.Count; ++i)
                {
                    var entry = entries[i];
                    if (entry.CurrentPlayer() == playerInfo.playerID)
                    {
                        found = true;

                        if (!playerInfo.isInGame)
                        {
                            Destroy(entry.gameObject);
                            entries.RemoveAt(i);
                        }

                        break;
                    }
                }

                if (!found && playerInfo.isInGame)
                {
                    var entry = Instantiate(entryPrefab, entryPrefab.transform.parent);
                    entry.SetPlayer(playerInfo.playerID);
                    entry.gameObject.SetActive(true);
                    entries.Add(entry);
                }
            }

            // Second pass: rows whose friend is missing from the list entirely are destroyed.
            for (int i = 0; i < entries.Count; ++i)
            {
                var entry = entries[i];

                bool found = false;
                foreach (FriendsEntry playerInfo in friendsInGame)
                {
                    if (entry.CurrentPlayer() == playerInfo.playerID)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    Destroy(entry.gameObject);
                    entries.RemoveAt(i);
                }
            }

            yield return kWaitForSecond;
        }
    }
}
