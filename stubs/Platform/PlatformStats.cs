// Stand-in for the online platform's stats, achievements and leaderboards: the local player's values and every leaderboard are kept in text files in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PlatformService
{
	public struct LeaderboardRow
	{
		public int Rank;
		public ulong Player;
		public int Score;
		public int[] Details;
	}

	public static class PlatformStats
	{
		private static Dictionary<string, int> s_Stats;
		private static HashSet<string> s_Achievements;
		private static string s_Folder;

		private static string StatsPath { get { return Path.Combine(PlatformAccount.DataFolder, "stats.txt"); } }
		private static string AchievementsPath { get { return Path.Combine(PlatformAccount.DataFolder, "achievements.txt"); } }
		private static string LeaderboardPath(string board) { return Path.Combine(PlatformAccount.DataFolder, "leaderboard_" + board + ".txt"); }

		public static int GetStat(string name, int defaultValue)
		{
			Load();
			int value;
			return s_Stats.TryGetValue(name, out value) ? value : defaultValue;
		}

		public static void SetStat(string name, int value)
		{
			Load();
			s_Stats[name] = value;
			File.WriteAllLines(StatsPath, s_Stats.Select(pair => pair.Key + "=" + pair.Value.ToString(CultureInfo.InvariantCulture)));
		}

		public static bool IsAchievementUnlocked(string name)
		{
			Load();
			return s_Achievements.Contains(name);
		}

		/// <summary>Returns true when the achievement was locked until now.</summary>
		public static bool UnlockAchievement(string name)
		{
			Load();
			if (!s_Achievements.Add(name))
			{
				return false;
			}

			File.WriteAllLines(AchievementsPath, s_Achievements);
			return true;
		}

		public static void ResetStats()
		{
			Load();
			s_Stats.Clear();
			File.Delete(StatsPath);
		}

		/// <summary>Keeps the player's best score on the board, with its details.</summary>
		public static void SetScore(string board, ulong player, int score, int[] details)
		{
			List<LeaderboardRow> rows = ReadBoard(board);
			int index = rows.FindIndex(row => row.Player == player);
			if (index >= 0)
			{
				if (rows[index].Score >= score)
				{
					return;
				}

				rows.RemoveAt(index);
			}

			rows.Add(new LeaderboardRow { Player = player, Score = score, Details = details ?? Array.Empty<int>() });
			File.WriteAllLines(LeaderboardPath(board), rows.Select(row => row.Player.ToString(CultureInfo.InvariantCulture) + ";" + row.Score.ToString(CultureInfo.InvariantCulture) + ";" + string.Join(",", row.Details)));
		}

		/// <summary>Rows ranked from 0 (best score first), from start up to but not including end.</summary>
		public static LeaderboardRow[] GetRows(string board, int start, int end)
		{
			List<LeaderboardRow> rows = Ranked(board);
			start = Math.Max(0, start);
			end = Math.Min(rows.Count, end);
			return start < end ? rows.GetRange(start, end - start).ToArray() : Array.Empty<LeaderboardRow>();
		}

		public static bool GetRow(string board, ulong player, out LeaderboardRow row)
		{
			row = Ranked(board).Find(candidate => candidate.Player == player);
			return row.Player == player && player != 0;
		}

		private static List<LeaderboardRow> Ranked(string board)
		{
			List<LeaderboardRow> rows = ReadBoard(board).OrderByDescending(row => row.Score).ToList();
			for (int i = 0; i < rows.Count; ++i)
			{
				LeaderboardRow row = rows[i];
				row.Rank = i;
				rows[i] = row;
			}

			return rows;
		}

		private static List<LeaderboardRow> ReadBoard(string board)
		{
			List<LeaderboardRow> rows = new List<LeaderboardRow>();
			string path = LeaderboardPath(board);
			if (!File.Exists(path))
			{
				return rows;
			}

			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split(';');
				rows.Add(new LeaderboardRow
				{
					Player = ulong.Parse(parts[0], CultureInfo.InvariantCulture),
					Score = int.Parse(parts[1], CultureInfo.InvariantCulture),
					Details = parts[2].Length == 0 ? Array.Empty<int>() : parts[2].Split(',').Select(value => int.Parse(value, CultureInfo.InvariantCulture)).ToArray(),
				});
			}

			return rows;
		}

		private static void Load()
		{
			// Read again when the engine's data folder changes, as each folder holds its own player's values.
			if (s_Stats != null && s_Folder == PlatformAccount.DataFolder)
			{
				return;
			}

			s_Folder = PlatformAccount.DataFolder;
			s_Stats = new Dictionary<string, int>();
			if (File.Exists(StatsPath))
			{
				foreach (string line in File.ReadAllLines(StatsPath))
				{
					int split = line.LastIndexOf('=');
					s_Stats[line.Substring(0, split)] = int.Parse(line.Substring(split + 1), CultureInfo.InvariantCulture);
				}
			}

			s_Achievements = new HashSet<string>(File.Exists(AchievementsPath) ? File.ReadAllLines(AchievementsPath) : Array.Empty<string>());
		}
	}
}
