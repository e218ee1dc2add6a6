/*
 * Fills a scrollable lobby list with servers from the platform's matchmaking and reorders it when
 * a column header asks. Each activation clears the list and requests servers whose version matches
 * Application.version and whose special-event value matches the current mask. The reply callback
 * clones a hidden template entry once per server. Deactivation destroys the entries and cancels
 * the request made with the same callback. Sorting reorders lobbyList and then copies that order
 * into the sibling order of the entry objects, which is the order the layout shows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ZS_LobbyView : ZS_UIElement
{
    [SerializeField] private ScrollRect content;
    [SerializeField] private ZS_LobbyEntry entryPrefab;

    /// <summary>
    /// Holds only the clones made by AddServer and never the template, so DeleteEntries destroys
    /// just those.
    /// </summary>
    private List<ZS_LobbyEntry> lobbyList = new List<ZS_LobbyEntry>();

    #region ZS_UIElement

    protected override void OnInitialse()
    {
        base.OnInitialse();

        // The template stays inactive so it never shows as a server; AddServer activates each
        // copy.
        entryPrefab.gameObject.SetActive(false);

        ListenForEvent<ZS_LobbyEvent_Sort>(EventSorting);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        Refresh();
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        DeleteEntries();
        // Passes the callback registered in Refresh, so that request is the one cancelled.
        PlatformIntegrationBase.Matchmaking.CancelServerList(OnLobbyRequestCallback);
    }

    #endregion

    public void Refresh()
    {
        // Rows from the previous listing are removed before the new request is sent.
        DeleteEntries();
        
        var filter1 = new PlatformIntegration_Matchmaking.MatchmakingFilter("server_version", Application.version, true);
        var filter2 = new PlatformIntegration_Matchmaking.MatchmakingFilter("server_special", DynamicContentSpecialEvents.SpecialEventMask.ToString(), true);
        
        PlatformIntegrationBase.Matchmaking.RequestServerList(OnLobbyRequestCallback, filter1, filter2);

        content.verticalScrollbar.value = 1;
    }

    private void OnLobbyRequestCallback(PlatformIntegration_Matchmaking.ServerEntry[] entries)
    {
        foreach (var entry in entries)
        {
            var waveString = entry.GetData("server_wave");
            // A missing or non-numeric server_wave leaves the wave at -1, so "abc" gives -1 and
            // "7" gives 7.
            int wave = -1;
            if (!int.TryParse(waveString, out wave))
            {
                wave = -1;
            }
            
            var difficultyString = entry.GetData("server_difficulty");
            ZS_LevelInformation.Difficulty difficulty;
            // A bad difficulty falls back to Unkown and a bad region to k_EAnyRegion; both are
            // logged and the server is still listed.
            if (!EnumHelper<ZS_LevelInformation.Difficulty>.Parse(out difficulty, difficultyString))
            {
                difficulty = ZS_LevelInformation.Difficulty.Unkown;
                // The Debug message Unity with throw has stack tract in it, is useful when this info is picked up.
                DebugWrapper.LogException("Failed to parse/get a valid difficulty string [" + difficultyString + "]");
            }
            
            var regionString = entry.GetData("server_region");
            PlatformIntegration.ERegion region;
            if (!EnumHelper<PlatformIntegration.ERegion>.Parse(out region, regionString))
            {
                region = PlatformIntegration.ERegion.k_EAnyRegion;
                // The Debug message Unity will throw has stack tract in it, is useful when this info is picked up.
                DebugWrapper.LogException(
                    $"Failed to parse/get a valid region string [{regionString}]");
            }
            
            // A server counts as protected whenever its password is anything other than the empty
            // string.
            AddServer(entry.password != "", entry.serverName, entry.GetData("server_map"), difficulty,
                wave, entry.activePlayers, region, entry.serverId);
        }
        
        // Refreshes the parent element's child list once, after all clones are added, rather than
        // once per server.
        entryPrefab.ParentElement.UpdateChildElementList();
    }

    private void AddServer(bool isProtected, string serverName, string mapName, ZS_LevelInformation.Difficulty difficulty, int currentWave, int playerCount, PlatformIntegration.ERegion region, ulong serverId)
    {
        ZS_LobbyEntry newEntry = Instantiate(entryPrefab, entryPrefab.transform.parent);
        newEntry.gameObject.SetActive(true);
        newEntry.Initialise(isProtected, serverName, mapName, difficulty, currentWave, playerCount, region, serverId);
        
        lobbyList.Add(newEntry);
    }

    private void DeleteEntries()
    {
        foreach (var entry in lobbyList)
        {
            // DestroyImmediate removes the objects at once, so the UpdateChildElementList call
            // below already sees them gone.
            DestroyImmediate(entry.gameObject);
        }
        
        lobbyList.Clear();
        
        entryPrefab.ParentElement.UpdateChildElementList();
    }

    #region Sorting

    private void EventSorting(ZS_LobbyEvent_Sort sortEvent)
    {
        // Ascending gives 1 and every other mode gives -1, so NoSorting sorts the same way as
        // Descending.
        int sortingMode = (sortEvent.sortingMode == LobbySortingMode.Ascending) ? 1 : -1;
        switch (sortEvent.sorting)
        {
            case LobbySorting.Protection:
                throw new Exception("Unimplemented");
            case LobbySorting.ServerName:
                lobbyList.Sort((lhs, rhs) =>
                {
                    var stringCompare = string.Compare(lhs.ServerName, rhs.ServerName);
                    // Equal names return 0 directly; otherwise the sign is flipped when
                    // descending, so "Alpha" against "Beta" is negative ascending and positive
                    // descending.
                    if (stringCompare == 0)
                        return 0;

                    return stringCompare * sortingMode;
                });
                break;
            case LobbySorting.Difficulty:
                // Numeric columns compare by subtraction: values 2 and 5 give -3 ascending, which
                // puts the first ahead, and 3 descending.
                lobbyList.Sort((lhs, rhs) => (lhs.Difficulty - rhs.Difficulty) * sortingMode);
                break;
            case LobbySorting.MapName:
                lobbyList.Sort((lhs, rhs) =>
                {
                    var stringCompare = string.Compare(lhs.MapName, rhs.MapName);
                    if (stringCompare == 0)
                        return 0;

                    return stringCompare * sortingMode;
                });
                break;
            case LobbySorting.Wave:
                lobbyList.Sort((lhs, rhs) => (lhs.Wave - rhs.Wave) * sortingMode);
                break;
            case LobbySorting.PlayerCount:
                lobbyList.Sort((lhs, rhs) => (lhs.PlayerCount - rhs.PlayerCount) * sortingMode);
                break;
            case LobbySorting.Region:
                lobbyList.Sort((lhs, rhs) => (lhs.Region - rhs.Region) * sortingMode);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        for (int i = 0; i < lobbyList.Count; ++i)
        {
            // Sibling indices start at 1, so the first child slot under the parent is not taken by
            // a lobby entry, and the rows follow lobbyList order.
            lobbyList[i].transform.SetSiblingIndex(i + 1);
        }
    }

    #endregion
}
