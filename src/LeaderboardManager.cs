/*
 * Keeps one platform leaderboard for each combination of level, difficulty, build type and play
 * mode, and sends score uploads and queries to the platform stats service. On initialisation it
 * builds every combination and gets each leaderboard id from that combination's name. It keeps the
 * mapping in a dictionary and registers the whole list with the platform in one call. Uploads pack
 * wave and kills into one ranked score and send kills, cash, class and wave as extra data. Queries
 * look up the entry, then ask the platform for a range of entries or for one player's entry.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;

public class LeaderboardManager : SimpleSingleton<LeaderboardManager>
{
	public enum EGamePlayMode
	{
		Single,
		Multi,
	}

	/// <summary>
	/// Dictionary key for one leaderboard; two keys whose fields are all equal map to the same
	/// entry through the struct's default field equality.
	/// </summary>
	public struct LeaderboardEntryType
	{
		public ZS_LevelInformation level;
		public ZS_LevelInformation.Difficulty difficulty;
		public EBuildType buildType;
		public EGamePlayMode playMode;

		public LeaderboardEntryType(ZS_LevelInformation level, ZS_LevelInformation.Difficulty difficulty, EBuildType buildType, EGamePlayMode playMode)
		{
			this.level = level;
			this.difficulty = difficulty;
			this.buildType = buildType;
			this.playMode = playMode;
		}

		public string GetName()
		{
			// The id includes the enum names through ToString, so renaming an enum value changes
			// the leaderboard id sent to the platform.
			return $"leaderboard-{level.levelDisplayName.Key}-{difficulty}-{buildType}-{playMode}_2";
		}
	}

	public class TestClass
	{
		/// <summary>
		/// Walks waves in ascending order and kills in steps of 1,600,000 (0 through 14,400,000),
		/// and logs an exception if a packed score ever drops, which checks that Compress keeps the
		/// ordering.
		/// </summary>
		[Test]
		public void TestCompression()
		{
			int value = -1;
			for (int wave = 0; wave < kMaxWaves; wave++)
			{
				for (int kills = 0; kills < kMaxKills; kills += 1600000)
				{
					int compressedValue = Compress(wave, kills);
					Debug.Log($"Compression {compressedValue}:{wave}:{kills}");
					if (value > compressedValue)
					{
						DebugWrapper.LogException("Doesn't work correctly");
						return;
					}
					value = compressedValue;
				}
			}
		}
	}

	private Dictionary<LeaderboardEntryType, LeaderboardEntry> leaderboardEntries;

	private const int kMinWaves = 0;
	private const int kMaxWaves = 127;

	private const int kMinKills = 0;
	private const int kMaxKills = 16_000_000;

	protected override void OnInitialise()
	{
		base.OnInitialise();

		// Without a stats service or leaderboard support the dictionary is never created, so
		// leaderboardEntries stays unassigned.
		if (PlatformIntegrationBase.Stats == null)
		{
			return;
		}

		if (!PlatformIntegrationBase.Stats.AreLeaderboardsSupported)
		{
			Debug.LogWarning("Leaderboards are not supported");
			return;
		}

		// The entry count is levels × difficulties × build types × two play modes; each entry is
		// stored both for key lookup and in the list handed to the platform.
		leaderboardEntries = new Dictionary<LeaderboardEntryType, LeaderboardEntry>();
		List<LeaderboardEntry> leaderboards = new List<LeaderboardEntry>();

		var allLevels = ZS_GlobalList.GetAllLevels();
		var difficulties = EnumHelper<ZS_LevelInformation.Difficulty>.GetValues();
		var buildTypes = EnumHelper<EBuildType>.GetValues();
		var playModes = EnumHelper<EGamePlayMode>.GetValues();

		foreach (ZS_LevelInformation level in allLevels)
		{
			foreach (ZS_LevelInformation.Difficulty difficulty in difficulties)
			{
				foreach (EBuildType buildType in buildTypes)
				{
					foreach (EGamePlayMode playMode in playModes)
					{
						LeaderboardEntryType leaderboardEntry = new LeaderboardEntryType(level, difficulty, buildType, playMode);
						LeaderboardEntry entry = new LeaderboardEntry();
						entry.id = leaderboardEntry.GetName();

						leaderboardEntries[leaderboardEntry] = entry;
						leaderboards.Add(entry);
					}
				}
			}
		}

		PlatformIntegrationBase.Stats.CreateLeaderboards(leaderboards.ToArray());
	}

	public void SetLeaderboard(ZS_LevelInformation level, ZS_LevelInformation.Difficulty difficulty, EBuildType buildType, EGamePlayMode playMode, int waveValue, int killsValue, int cashValue, int classValue)
	{
		if (!PlatformIntegrationBase.Stats.AreLeaderboardsSupported)
		{
			Debug.LogWarning("Leaderboards are not supported");
			return;
		}

		LeaderboardEntryType leaderboardEntry = new LeaderboardEntryType(level, difficulty, buildType, playMode);
		// Uses the indexer, so a combination that was never registered throws KeyNotFoundException
		// instead of logging a warning as the query methods do.
		LeaderboardEntry entry = leaderboardEntries[leaderboardEntry];
		// The order of the extra data is kills, cash, class, wave; the ranked value itself comes
		// from Compress.
		var data = new int[]
		{
			killsValue, cashValue, classValue, waveValue
		};
		PlatformIntegrationBase.Stats.SetLeaderboard(entry, Compress(waveValue, killsValue), data);
	}

	public void GetLeaderboardEntries(ZS_LevelInformation level, ZS_LevelInformation.Difficulty difficulty, EBuildType buildType, EGamePlayMode playMode, int startIndex, int endIndex)
	{
		LeaderboardEntryType leaderboardEntry = new LeaderboardEntryType(level, difficulty, buildType, playMode);

		LeaderboardEntry entry = GetLeaderboardEntry(leaderboardEntry);
		// A missing entry and a false platform result both count as failure; this method only
		// starts the request and returns nothing.
		bool success = entry != null && PlatformIntegrationBase.Stats.GetLeaderboardEntries(entry, startIndex, endIndex);
		if (!success)
		{
			DebugWrapper.LogException("Failed to get leaderboard entries for leaderboard " + leaderboardEntry.GetName());
		}
	}

	public void GetLeaderboardEntry(ZS_LevelInformation level, ZS_LevelInformation.Difficulty difficulty, EBuildType buildType, EGamePlayMode playMode, PlayerIdentity player)
	{
		LeaderboardEntryType leaderboardEntry = new LeaderboardEntryType(level, difficulty, buildType, playMode);

		LeaderboardEntry entry = GetLeaderboardEntry(leaderboardEntry);
		if (entry == null)
		{
			return;
		}

		PlatformIntegrationBase.Stats.GetLeaderboardEntry(entry, player);
	}

	private LeaderboardEntry GetLeaderboardEntry(LeaderboardEntryType leaderboardEntry)
	{
		if (leaderboardEntries.TryGetValue(leaderboardEntry, out LeaderboardEntry entry))
		{
			return entry;
		}

		Debug.LogWarning($"Unknown leaderboard list {leaderboardEntries}");
		return null;
	}

	private static int Compress(int wave, int kills)
	{
		// Out-of-range inputs are logged and clamped rather than rejected, so the score can always
		// be packed.
		if (wave < 0)
		{
			DebugWrapper.LogException($"The wave should be between {0} and {kMaxWaves}, values is at {wave}:{kills}");
			wave = 0;
		}

		if (wave > kMaxWaves)
		{
			DebugWrapper.LogException($"The wave should be between {0} and {kMaxWaves}, values is at {wave}:{kills}");
			wave = kMaxWaves;
		}

		if (kills < 0)
		{
			DebugWrapper.LogException($"The kills should be between {0} and {kMaxKills}, values is at {wave}:{kills}");
			kills = 0;
		}

		if (kills > kMaxKills)
		{
			DebugWrapper.LogException($"The kills should be between {0} and {kMaxKills}, values is at {wave}:{kills}");
			kills = kMaxKills;
		}

		// Kills take the low 24 bits (16,000,000 < 16,777,216) and wave the bits above, so any
		// higher wave outranks any kill count. For example, wave 3 with 500 kills gives 3 ×
		// 16,777,216 + 500 = 50,332,148. The largest value, wave 127 with 16,000,000 kills, is
		// 2,146,706,432, which stays below 2^31 and is positive.
		return (wave << 24) | kills;
	}
}
