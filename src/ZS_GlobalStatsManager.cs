/*
 * Keeps platform stats and achievements in step with play. Static helpers map stat and achievement
 * enums to platform names and forward increments and sets to the platform. GamePlayed counts games
 * per map and tracks which maps have been played toward the Explorer achievement. An instance,
 * created on demand, listens for stats-received and achievement-unlocked callbacks, which load the
 * per-map flags and refresh a cached unlock state. It reports whole minutes of play once stats
 * have arrived, and unlocks Complete once every other achievement is unlocked.
 */
using System;

public class ZS_GlobalStatsManager : PersistentSingleton<ZS_GlobalStatsManager>, PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked, PlatformIntegration_Stats.IPlatformIntegration_OnStatsReceived
{
	public enum EAchievement
	{
		Complete,
		FirstBuild,
		Explorer,
		FirstRespawn,
		GotBit,
		KillSpitters,
		KillEnemies,
		KillSoupex,
		KillBoss,
		SpendMoneyBuild,
		SpendTime,
		PlayGame,
	}

	public enum EStat
	{
		BuildingsBuilt,
		Respawns,
		GrabbedByTentacle,
		SpitterKills,
		EnemyKills,
		SoupexKills,
		BossKills,
		MoneySpendInWave,
		MoneySpend,
		PlayTime,
		GamesPlayed,
		GamesPlayedMall,
		GamesPlayedBridge,
		GamesPlayedCity,
	}

	/// <summary>
	/// Unscaled time at Awake; play time is measured from this point.
	/// </summary>
	private float startTime;

	/// <summary>
	/// Whole minutes already reported to the PlayTime stat.
	/// </summary>
	private float lastDelta;


	/// <summary>
	/// Per-map played flags indexed Mall 0, Bridge 1, City 2, matching GamePlayedStatToIndex and
	/// the offsets from GamesPlayedMall in OnStatsReceived.
	/// </summary>
	private StackArray_3<bool> mapsPlayed;
	/// <summary>
	/// Cached unlock flags indexed by EAchievement value: twelve slots for twelve achievements,
	/// refreshed only in the platform callbacks.
	/// </summary>
	private StackArray_12<bool> isUnlocked;

	/// <summary>
	/// Set when platform stats arrive; play time is not reported before that.
	/// </summary>
	private bool haveStatsReceived;

	public static void Initialise()
	{
		// Creates a host object carrying this component only when no instance exists.
		if (Instance == null)
		{
			new UnityEngine.GameObject("GlobalStatsManager", typeof(ZS_GlobalStatsManager));
		}
	}

	private static string StatToString(EStat stat)
	{
		switch (stat)
		{
			case EStat.BuildingsBuilt:			return "buildings_placed";
			case EStat.Respawns:				return "respawn_count";
			case EStat.GrabbedByTentacle:		return "times_grabbed";
			case EStat.SpitterKills:			return "spitters_killed";
			case EStat.EnemyKills:				return "enemies_killed";
			case EStat.SoupexKills:				return "soupex_killed";
			case EStat.BossKills:				return "bosses_killed";
			case EStat.MoneySpendInWave:		return "cash_spend_build";
			case EStat.MoneySpend:				return "cash_spend";
			case EStat.PlayTime:				return "play_time";

			case EStat.GamesPlayed:				return "games_played";

			case EStat.GamesPlayedMall:			return "games_played_mall";
			case EStat.GamesPlayedBridge:		return "games_played_bridge";
			case EStat.GamesPlayedCity:			return "games_played_city";
		}

		// Reached only for an enum value without a mapping; the exception message is the enum
		// name.
		throw new System.Exception(stat.ToString());
	}

	private static string AchievementToString(EAchievement achievement)
	{
		switch (achievement)
		{
			case EAchievement.Complete:			return "complete_achievements";
			case EAchievement.FirstBuild:		return "build_first_item";
			case EAchievement.Explorer:			return "all_maps";
			case EAchievement.FirstRespawn:		return "first_respawn";
			case EAchievement.GotBit:			return "got_bit";
			case EAchievement.KillSpitters:		return "kill_spitters";
			case EAchievement.KillEnemies:		return "kill_enemies";
			case EAchievement.KillSoupex:		return "kill_soupex";
			case EAchievement.KillBoss:			return "kill_boss";
			case EAchievement.SpendMoneyBuild:	return "spend_money_build";
			case EAchievement.SpendTime:		return "spend_time";
			case EAchievement.PlayGame:			return "first_game";
		}

		// As with stats, only an unmapped achievement reaches this throw.
		throw new System.Exception(achievement.ToString());
	}

	public static void IncrementStat(EStat stat, int value = 1)
	{
		if (!PlatformIntegrationBase.Stats.AreStatsSupported)
		{
			return;
		}

		if (value <= 0)
		{
			// Zero or negative increments are logged as minor errors and dropped, so stats only
			// grow through this path.
			DebugWrapper.LogException($"The value shouldn't be anything smaller than 1, but it's {value}", DebugWrapper.ErrorSeverity.Minor);
			return;
		}

		PlatformIntegrationBase.Stats.IncrementStat(StatToString(stat), value);
	}

	public static void SetStat(EStat stat, int value)
	{
		if (!PlatformIntegrationBase.Stats.AreStatsSupported)
		{
			return;
		}

		PlatformIntegrationBase.Stats.SetStat(StatToString(stat), value);
	}

	private static int GamePlayedStatToIndex(EStat stat)
	{
		switch (stat)
		{
			case EStat.GamesPlayedMall:
				return 0;

			case EStat.GamesPlayedBridge:
				return 1;

			case EStat.GamesPlayedCity:
				return 2;
		}

		// Only the three per-map stats have an index; any other stat throws.
		throw new ArgumentException();
	}

	public static void GamePlayed(string level)
	{
		// Runs first because the instance call below needs Instance.
		Initialise();
		IncrementStat(EStat.GamesPlayed, 1);

		// Level names other than these three count only toward GamesPlayed and never toward
		// Explorer.
		switch (level)
		{
			case "Level_bridge":
				Instance.GamePlayed(GamePlayedStatToIndex(EStat.GamesPlayedBridge));
				IncrementStat(EStat.GamesPlayedBridge, 1);
				break;

			case "Level_city":
				Instance.GamePlayed(GamePlayedStatToIndex(EStat.GamesPlayedCity));
				IncrementStat(EStat.GamesPlayedCity, 1);
				break;

			case "Level_mall":
				Instance.GamePlayed(GamePlayedStatToIndex(EStat.GamesPlayedMall));
				IncrementStat(EStat.GamesPlayedMall, 1);
				break;
		}
	}

	

	protected override void OnAwake()
	{
		base.OnAwake();

		startTime = UnityEngine.Time.unscaledTime;
		lastDelta = 0f;
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked>(this);
		GlobalCallbackSystem.RegisterCallback<PlatformIntegration_Stats.IPlatformIntegration_OnStatsReceived>(this);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked>(this);
		GlobalCallbackSystem.UnregisterCallback<PlatformIntegration_Stats.IPlatformIntegration_OnStatsReceived>(this);
	}

	protected void Update()
	{
		// Play time stops being reported once SpendTime shows as unlocked, and is held back until
		// stats have arrived.
		if (isUnlocked[(int)EAchievement.SpendTime] || !haveStatsReceived)
		{
			return;
		}

		// Minutes since Awake. Because the count starts from startTime, minutes that passed before
		// stats arrived are reported in the first update afterwards. For example, at 150 s
		// floor(2.5) = 2; with lastDelta 0, PlayTime grows by 2 and lastDelta becomes 2.
		int currentDelta = UnityEngine.Mathf.FloorToInt((UnityEngine.Time.unscaledTime - startTime) / 60f);
		if (currentDelta != lastDelta)
		{
			int minutesSinceLastReport = currentDelta - (int)lastDelta;
			lastDelta = currentDelta;
			// The minutes passed since the last report are added to the stored value on the
			// platform.
			IncrementStat(EStat.PlayTime, minutesSinceLastReport);
		}
	}

	private void GamePlayed(int index)
	{
		// Checks the cached unlock state; before the first callback the flag is false, so maps are
		// still tracked.
		if (isUnlocked[(int)EAchievement.Explorer])
		{
			return;
		}

		// Only a newly played map triggers the check; Explorer unlocks when all three flags are
		// set.
		if (!mapsPlayed[index])
		{
			mapsPlayed[index] = true;
			bool complete = true;
			for (int i = 0, iMax = mapsPlayed.Length; i < iMax; i++)
			{
				if (!mapsPlayed[i])
				{
					complete = false;
					break;
				}
			}

			if (complete)
			{
				PlatformIntegrationBase.Stats.UnlockAchievement(AchievementToString(EAchievement.Explorer));
			}
		}
	}

	void PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked.OnAchievementUnlocked(string achievement)
	{
		// The unlock cache is read again from the platform on every unlock, so isUnlocked follows
		// the platform rather than local bookkeeping.
		UpdateAchievementsUnlockState();

		// Complete is itself unset here, so a count of Length - 1 means all eleven other
		// achievements are unlocked; the first check stops Complete being requested when it is
		// already unlocked.
		if (!isUnlocked[(int)EAchievement.Complete] && CountUnlocked() == isUnlocked.Length - 1)
		{
			PlatformIntegrationBase.Stats.UnlockAchievement(AchievementToString(EAchievement.Complete));
		}
	}

	void PlatformIntegration_Stats.IPlatformIntegration_OnStatsReceived.OnStatsReceived()
	{
		var stats = PlatformIntegrationBase.Stats;
		// Each map's flag is set when its games-played stat is above zero, at its offset from
		// GamesPlayedMall: Bridge 1, City 2, Mall 0.
		mapsPlayed[(int)EStat.GamesPlayedBridge - (int)EStat.GamesPlayedMall] = stats.GetStat(StatToString(EStat.GamesPlayedBridge), 0) > 0;
		mapsPlayed[(int)EStat.GamesPlayedCity - (int)EStat.GamesPlayedMall] = stats.GetStat(StatToString(EStat.GamesPlayedCity), 0) > 0;
		mapsPlayed[(int)EStat.GamesPlayedMall - (int)EStat.GamesPlayedMall] = stats.GetStat(StatToString(EStat.GamesPlayedMall), 0) > 0;

		haveStatsReceived = true;

		UpdateAchievementsUnlockState();
		// Same Complete check as on unlock, so a pending Complete is granted as soon as stats
		// load.
		if (!isUnlocked[(int)EAchievement.Complete] && CountUnlocked() == isUnlocked.Length - 1)
		{
			stats.UnlockAchievement(AchievementToString(EAchievement.Complete));
		}
	}

	private void UpdateAchievementsUnlockState()
	{
		var stats = PlatformIntegrationBase.Stats;
		foreach (EAchievement achievement in EnumHelper<EAchievement>.GetValues())
		{
			string achievementName = AchievementToString(achievement);
			isUnlocked[(int) achievement] = stats.IsAchievementUnlocked(achievementName);
		}
	}

	private int CountUnlocked()
	{
		int unlockedCount = 0;
		for (int i = 0, iMax = isUnlocked.Length; i < iMax; i++)
		{
			if (isUnlocked[i])
			{
				unlockedCount++;
			}
		}

		return unlockedCount;
	}
}
