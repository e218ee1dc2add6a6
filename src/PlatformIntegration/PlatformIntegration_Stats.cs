/*
 * Passes stat and achievement calls straight to PlatformStats and reports results through pooled
 * callback helpers. Leaderboards must be registered with CreateLeaderboards first; scores and row
 * requests for other ids are ignored. Row requests are queued as closures and run from Update,
 * which the platform integration calls each frame. The first Update also sends OnStatsReceived.
 */
using System;
using System.Collections.Generic;
using PlatformService;

/// <summary>A leaderboard of the platform, by its id.</summary>
public class LeaderboardEntry
{
	/// <summary>
	/// PlatformStats and the registered set are both keyed on this id.
	/// </summary>
	public string id;
}

/// <summary>One row of a leaderboard: rank from 0, the player, and the score's detail values.</summary>
public class LeaderboardEntryDetails
{
	public int rank;
	public PlayerIdentity player;
	public int score;
	public List<int> values;
}

namespace PlatformIntegration_Stats
{
	public interface IPlatformIntegration_OnStatsReceived : GlobalCallbackSystem.GlobalCallbackInterface
	{
		void OnStatsReceived();
	}

	public interface IPlatformIntegration_OnAchievementUnlocked : GlobalCallbackSystem.GlobalCallbackInterface
	{
		void OnAchievementUnlocked(string achievement);
	}

	public interface IPlatformIntegration_OnLeaderboardEntriesDownloaded : GlobalCallbackSystem.GlobalCallbackInterface
	{
		void OnLeaderboardEntriesDownloaded(LeaderboardEntry entry, LeaderboardEntryDetails[] list, int count);
	}

	public interface IPlatformIntegration_OnLeaderboardEntryDownloaded : GlobalCallbackSystem.GlobalCallbackInterface
	{
		void OnLeaderboardEntryDownloaded(LeaderboardEntry entry, LeaderboardEntryDetails details);
	}

	public class OnStatsReceivedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<IPlatformIntegration_OnStatsReceived>
	{
		public override void Call(IPlatformIntegration_OnStatsReceived callback)
		{
			callback.OnStatsReceived();
		}
	}

	public class OnAchievementUnlockedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<IPlatformIntegration_OnAchievementUnlocked>
	{
		public string achievement;

		public override void Call(IPlatformIntegration_OnAchievementUnlocked callback)
		{
			callback.OnAchievementUnlocked(achievement);
		}
	}

	public class OnLeaderboardEntriesDownloadedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<IPlatformIntegration_OnLeaderboardEntriesDownloaded>
	{
		public LeaderboardEntry entry;
		public LeaderboardEntryDetails[] list;

		public override void Call(IPlatformIntegration_OnLeaderboardEntriesDownloaded callback)
		{
			// count is always the length of the list.
			callback.OnLeaderboardEntriesDownloaded(entry, list, list.Length);
		}
	}

	public class OnLeaderboardEntryDownloadedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<IPlatformIntegration_OnLeaderboardEntryDownloaded>
	{
		public LeaderboardEntry entry;
		public LeaderboardEntryDetails details;

		public override void Call(IPlatformIntegration_OnLeaderboardEntryDownloaded callback)
		{
			callback.OnLeaderboardEntryDownloaded(entry, details);
		}
	}

	/// <summary>
	/// The player's stats and achievements and the game's leaderboards, kept by the platform.
	/// Stats are received once the platform has started (listeners registering later are told at
	/// once); leaderboard downloads arrive in the next frame.
	/// </summary>
	public class Stats
	{
		/// <summary>
		/// Holds the ids registered through CreateLeaderboards; it is a set, so registering the
		/// same id twice keeps only one.
		/// </summary>
		private readonly HashSet<string> leaderboards = new HashSet<string>();
		/// <summary>
		/// Queued row requests; each one runs once, on the next Update.
		/// </summary>
		private readonly List<Action> downloads = new List<Action>();
		/// <summary>
		/// Becomes true on the first Update, so OnStatsReceived is broadcast only once.
		/// </summary>
		private bool statsReceived;

		public bool AreStatsSupported { get { return true; } }

		public bool AreAchievementsSupported { get { return true; } }

		public bool AreLeaderboardsSupported { get { return true; } }

		public int GetStat(string name, int defaultValue)
		{
			return PlatformStats.GetStat(name, defaultValue);
		}

		public void SetStat(string name, int value)
		{
			PlatformStats.SetStat(name, value);
		}

		public void IncrementStat(string name, int value)
		{
			// Reads then writes, counting a missing stat as 0: adding 5 to an unset stat stores 5.
			PlatformStats.SetStat(name, PlatformStats.GetStat(name, 0) + value);
		}

		public void ResetAllStats()
		{
			PlatformStats.ResetStats();
		}

		public bool IsAchievementUnlocked(string achievement)
		{
			return PlatformStats.IsAchievementUnlocked(achievement);
		}

		public void UnlockAchievement(string achievement)
		{
			// The callback is sent only when PlatformStats.UnlockAchievement returns true.
			if (PlatformStats.UnlockAchievement(achievement))
			{
				OnAchievementUnlockedHelper helper = ObjectPoolingSystem.GetInstance<OnAchievementUnlockedHelper>();
				helper.achievement = achievement;
				GlobalCallbackSystem.CallCallback(helper);
				helper.Release();
			}
		}

		/// <summary>The platform's own achievements screen; nothing is shown by the stand-in platform.</summary>
		public void OpenAchievementsOverlay()
		{
			// This only logs; no screen is opened by this code.
			UnityEngine.Debug.Log("Achievements overlay");
		}

		/// <summary>The leaderboards the game uses; only these take scores.</summary>
		public void CreateLeaderboards(LeaderboardEntry[] entries)
		{
			foreach (LeaderboardEntry entry in entries)
			{
				leaderboards.Add(entry.id);
			}
		}

		/// <summary>Keeps the player's best score with its detail values.</summary>
		public void SetLeaderboard(LeaderboardEntry entry, int score, int[] details)
		{
			// A score for an unregistered id is dropped, with no callback and no error.
			if (leaderboards.Contains(entry.id))
			{
				PlatformStats.SetScore(entry.id, PlatformAccount.PlayerId, score, details);
			}
		}

		/// <summary>Rows from startIndex up to (not including) endIndex, through IPlatformIntegration_OnLeaderboardEntriesDownloaded.</summary>
		public bool GetLeaderboardEntries(LeaderboardEntry entry, int startIndex, int endIndex)
		{
			// false tells the caller that no callback will come for this request.
			if (!leaderboards.Contains(entry.id))
			{
				return false;
			}

			downloads.Add(() =>
			{
				// Rows are read when Update runs the request, not when it was queued, so a score
				// set in between is included.
				LeaderboardRow[] rows = PlatformStats.GetRows(entry.id, startIndex, endIndex);
				OnLeaderboardEntriesDownloadedHelper helper = ObjectPoolingSystem.GetInstance<OnLeaderboardEntriesDownloadedHelper>();
				helper.entry = entry;
				// Array.ConvertAll gives one details object per row, in the order PlatformStats
				// returned them; no rows gives an empty array and a count of 0.
				helper.list = Array.ConvertAll(rows, ToDetails);
				GlobalCallbackSystem.CallCallback(helper);
				helper.Release();
			});
			return true;
		}

		/// <summary>The player's row, through IPlatformIntegration_OnLeaderboardEntryDownloaded; nothing comes for a player without a score.</summary>
		public void GetLeaderboardEntry(LeaderboardEntry entry, PlayerIdentity player)
		{
			// Unlike GetLeaderboardEntries, this does not check the id against the registered set
			// and returns nothing.
			downloads.Add(() =>
			{
				LeaderboardRow row;
				if (!PlatformStats.GetRow(entry.id, player.id, out row))
				{
					return;
				}

				OnLeaderboardEntryDownloadedHelper helper = ObjectPoolingSystem.GetInstance<OnLeaderboardEntryDownloadedHelper>();
				helper.entry = entry;
				helper.details = ToDetails(row);
				GlobalCallbackSystem.CallCallback(helper);
				helper.Release();
			});
		}

		internal void Update()
		{
			// The initial-state hook is added only after the first broadcast, so a listener that
			// registers later is told at registration.
			if (!statsReceived)
			{
				statsReceived = true;
				OnStatsReceivedHelper helper = ObjectPoolingSystem.GetInstance<OnStatsReceivedHelper>();
				GlobalCallbackSystem.CallCallback(helper);
				helper.Release();
				GlobalCallbackSystem.AddInitialState<IPlatformIntegration_OnStatsReceived>(callback => callback.OnStatsReceived());
			}

			// Copying and clearing before running means that a request queued from inside a
			// callback lands in the cleared list and runs next frame, not during this walk.
			Action[] pending = downloads.ToArray();
			downloads.Clear();
			foreach (Action download in pending)
			{
				download();
			}
		}

		private static LeaderboardEntryDetails ToDetails(LeaderboardRow row)
		{
			// Each row becomes a new object, and row.Details is copied into a new list, so the
			// result doesn't share the platform's array.
			return new LeaderboardEntryDetails { rank = row.Rank, player = new PlayerIdentity(row.Player), score = row.Score, values = new List<int>(row.Details) };
		}
	}
}
