/*
 * Shows one page of leaderboard rows plus a separate row for the local player, filtered by level,
 * difficulty, build type and play mode. Rows and spacers are built once in Awake. Filters arrive
 * as UI events that only mark the view dirty, so several filter changes in one frame cause a
 * single refresh in the next Update. That refresh saves the filters as last-played data, blanks
 * the rows, and asks the leaderboard manager for the top page and the local entry. Results come
 * back through the two platform download callbacks, which are registered only while the view is
 * active.
 */
using System;
using System.Collections.Generic;
using static GlobalCallbackSystem;
using PlatformIntegration_Stats;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using IPlatformIntegration_OnLeaderboardEntriesDownloaded = PlatformIntegration_Stats.IPlatformIntegration_OnLeaderboardEntriesDownloaded;
using IPlatformIntegration_OnLeaderboardEntryDownloaded = PlatformIntegration_Stats.IPlatformIntegration_OnLeaderboardEntryDownloaded;

public class ZS_LeaderboardManager : ZS_UIElement, IPlatformIntegration_OnLeaderboardEntriesDownloaded, IPlatformIntegration_OnLeaderboardEntryDownloaded
{
    [SerializeField]
    private ZS_LeaderboardEntry entryPrefab;

    [SerializeField]
    private RectTransform entrySpacer;

    [SerializeField]
    private ZS_LeaderboardEntry localPlayer;

    [SerializeField]
    private Sprite trophyGold;

    [SerializeField]
    private Sprite trophySilver;

    [SerializeField]
    private Sprite trophyBronze;

    [SerializeField]
    private int elementsPerPage = 50;

    [SerializeField]
    private ScrollRect scrollRect;

    private List<ZS_LeaderboardEntry> entries;

    private int filterLevelIndex;

    private ZS_LevelInformation.Difficulty filterDifficulty;

    private EBuildType filterBuildType;

    private LeaderboardManager.EGamePlayMode filterPlayMode;

    private bool isDirty = false;

    protected override void Awake()
    {
        base.Awake();

        // elementsPerPage rows are created, with a spacer between neighbours but none after the
        // last, so 50 rows get 49 spacers. The templates are then hidden so only the clones show.
        entries = new List<ZS_LeaderboardEntry>(elementsPerPage);
        for (int i = 0; i < elementsPerPage; ++i)
        {
            var entry = Instantiate(entryPrefab, entryPrefab.transform.parent);
            entries.Add(entry);

            if (i != elementsPerPage - 1)
            {
                Instantiate(entrySpacer, entrySpacer.transform.parent);
            }
        }

        entryPrefab.gameObject.SetActive(false);
        entrySpacer.gameObject.SetActive(false);

        UpdateChildElementList();

        ListenForEvent<ZS_UIEvent_LeaderboardSetLevelIndex>(OnEvent);
        ListenForEvent<ZS_UIEvent_LeaderboardSetDifficulty>(OnEvent);
        ListenForEvent<ZS_UIEvent_LeaderboardSetBuildType>(OnEvent);
        ListenForEvent<ZS_UIEvent_LeaderboardSetPlayMode>(OnEvent);
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        isDirty = false;

        // These restore the last-played level, difficulty and play mode, with build type fixed at
        // maxVR. Their handlers mark the view dirty, and the refresh itself waits for Update.
        CallEvent(new ZS_UIEvent_LeaderboardSetLevelIndex(SimpleSingleton<UserDataManager>.Instance.LastPlayed.map));
        CallEvent(new ZS_UIEvent_LeaderboardSetDifficulty(SimpleSingleton<UserDataManager>.Instance.LastPlayed.difficulty));
        CallEvent(new ZS_UIEvent_LeaderboardSetBuildType(EBuildType.maxVR));
        CallEvent(new ZS_UIEvent_LeaderboardSetPlayMode(SimpleSingleton<UserDataManager>.Instance.LastPlayed.playMode));

        // Registration is paired with the removal in OnDeactivate, so the download callbacks are
        // only hooked up while the view is active.
        CallbackSystemHelperBase<IPlatformIntegration_OnLeaderboardEntriesDownloaded>.Register(this);
        CallbackSystemHelperBase<IPlatformIntegration_OnLeaderboardEntryDownloaded>.Register(this);

        // Rows are blanked now so results from an earlier visit don't show before the refresh.
        ResetEntries();
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        CallbackSystemHelperBase<IPlatformIntegration_OnLeaderboardEntriesDownloaded>.Unregister(this);
        CallbackSystemHelperBase<IPlatformIntegration_OnLeaderboardEntryDownloaded>.Unregister(this);
    }

    protected void Update()
    {
        if (isDirty)
        {
            isDirty = false;

            // The filters are written back into the last-played data so the next activation starts
            // from them; build type is not stored there.
            UserDataLast lastPlayed = SimpleSingleton<UserDataManager>.Instance.LastPlayed;
            lastPlayed.difficulty = filterDifficulty;
            lastPlayed.map = filterLevelIndex;
            lastPlayed.playMode = filterPlayMode;
            SimpleSingleton<UserDataManager>.Instance.UpdateLastPlayedData(lastPlayed);

            UpdateEntries();
        }
    }

    private void ResetEntries()
    {
        // Rows are numbered from 1. The local-player row gets rank 0, and the scroll view goes
        // back to the top, where verticalNormalizedPosition is 1.
        for (int i = 0; i < elementsPerPage; ++i)
        {
            entries[i].ResetEntry(i+1, null);
        }

        localPlayer.ResetEntry(0, null);

        //Reset the scroll rect
        scrollRect.verticalNormalizedPosition = 1;
    }

    private void OnEvent(ZS_UIEvent_LeaderboardSetLevelIndex e)
    {
        filterLevelIndex = e.levelIndex;
        isDirty = true;
    }

    private void OnEvent(ZS_UIEvent_LeaderboardSetDifficulty e)
    {
        filterDifficulty = e.difficulty;
        isDirty = true;
    }

    private void OnEvent(ZS_UIEvent_LeaderboardSetBuildType e)
    {
        filterBuildType = e.buildType;
        isDirty = true;
    }

    private void OnEvent(ZS_UIEvent_LeaderboardSetPlayMode e)
    {
        filterPlayMode = e.playMode;
        isDirty = true;
    }

    /// <summary>
    /// Ranks here are zero-based, as delivered in the details: 0 gets gold, 1 silver, 2 bronze, and
    /// any other rank no trophy.
    /// </summary>
    private Sprite GetTrophy(int rank)
    {
        switch (rank)
        {
            case 0:
                return trophyGold;
            case 1:
                return trophySilver;
            case 2:
                return trophyBronze;
            default:
                return null;
        }
    }

    void IPlatformIntegration_OnLeaderboardEntriesDownloaded.OnLeaderboardEntriesDownloaded(LeaderboardEntry entry, LeaderboardEntryDetails[] list, int count)
    {
        // Caps the count at the page size, so a longer result list can't index past the pre-built
        // rows.
        count = Mathf.Min(count, elementsPerPage);

        // Positions of the score, objectives-completed and completion-time values in each entry's
        // values list; index 1 is not read.
        int scoreIndex = 0;
        int objCompletedIndex = 2;
        int completionTimeIndex = 3;

        for (int i = 0; i < count; ++i)
        {
            LeaderboardEntryDetails details = list[i];

            string playerName = PlatformIntegrationBase.PlayerInfo.GetPlayerName(details.player);
            // A value whose index is negative or past the end of the list becomes -1. With a
            // values list of length 3, score and objectives are read, but completion time is -1.
            int objCompleted = objCompletedIndex < 0 || details.values.Count <= objCompletedIndex ? -1 : details.values[objCompletedIndex];
            int score = scoreIndex < 0 || details.values.Count <= scoreIndex ? -1 : details.values[scoreIndex];
            int completionTime = completionTimeIndex < 0 || details.values.Count <= completionTimeIndex ? -1 : details.values[completionTimeIndex];
            Sprite trophy = GetTrophy(details.rank);

            // The displayed rank is the zero-based rank plus one, so rank 0 shows as 1.
            entries[i].Set(details.rank + 1, playerName, completionTime, objCompleted, score, trophy);
        }

        // Rows past the downloaded count are blanked with their own positional rank.
        for (int i = count; i < elementsPerPage; ++i)
        {
            entries[i].ResetEntry(i + 1, null);
        }
    }

    /// <summary>
    /// Extracts the values the same way as the page callback, but writes them into the dedicated
    /// local-player row.
    /// </summary>
    void IPlatformIntegration_OnLeaderboardEntryDownloaded.OnLeaderboardEntryDownloaded(LeaderboardEntry entry, LeaderboardEntryDetails details)
    {
        int scoreIndex = 0;
        int objCompletedIndex = 2;
        int completionTimeIndex = 3;

        string playerName = PlatformIntegrationBase.PlayerInfo.GetPlayerName(details.player);
        int objCompleted = objCompletedIndex < 0 || details.values.Count <= objCompletedIndex ? -1 : details.values[objCompletedIndex];
        int score = scoreIndex < 0 || details.values.Count <= scoreIndex ? -1 : details.values[scoreIndex];
        int completionTime = completionTimeIndex < 0 || details.values.Count <= completionTimeIndex ? -1 : details.values[completionTimeIndex];
        Sprite trophy = GetTrophy(details.rank);

        localPlayer.Set(details.rank + 1, playerName, completionTime, objCompleted, score, trophy);
    }

    private void UpdateEntries()
    {
        ResetEntries();

        // An unknown level index is logged and both requests are skipped, leaving the rows blank.
        ZS_LevelInformation levelInformation = ZS_ServerManagment.GetLevelByIndex(filterLevelIndex);
        if (levelInformation == null)
        {
            DebugWrapper.LogException($"Unknown level index {filterLevelIndex}");
            return;
        }

        // Asks for one page starting at rank 0; the results arrive through the download callbacks
        // above.
        SimpleSingleton<LeaderboardManager>.Instance.GetLeaderboardEntries(levelInformation, filterDifficulty, filterBuildType, filterPlayMode, 0, elementsPerPage);

        var playerIndex = PlatformIntegration.Instance.GetPlayerID();

        SimpleSingleton<LeaderboardManager>.Instance.GetLeaderboardEntry(levelInformation, filterDifficulty, filterBuildType, filterPlayMode, playerIndex);
    }
}

/// <summary>
/// Filter events: each carries one new filter value to the leaderboard view, which stores it and
/// marks itself dirty.
/// </summary>
public class ZS_UIEvent_LeaderboardSetLevelIndex : ZS_UIEvent
{
    public int levelIndex;

    public ZS_UIEvent_LeaderboardSetLevelIndex(int levelIndex)
    {
        this.levelIndex = levelIndex;
    }
}

public class ZS_UIEvent_LeaderboardSetDifficulty : ZS_UIEvent
{
    public ZS_LevelInformation.Difficulty difficulty;

    public ZS_UIEvent_LeaderboardSetDifficulty(ZS_LevelInformation.Difficulty difficulty)
    {
        this.difficulty = difficulty;
    }
}

public class ZS_UIEvent_LeaderboardSetBuildType : ZS_UIEvent
{
    public EBuildType buildType;

    public ZS_UIEvent_LeaderboardSetBuildType(EBuildType buildType)
    {
        this.buildType = buildType;
    }
}

public class ZS_UIEvent_LeaderboardSetPlayMode : ZS_UIEvent
{
    public LeaderboardManager.EGamePlayMode playMode;

    public ZS_UIEvent_LeaderboardSetPlayMode(LeaderboardManager.EGamePlayMode playMode)
    {
        this.playMode = playMode;
    }
}
