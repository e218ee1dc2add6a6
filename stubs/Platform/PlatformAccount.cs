// Stand-in for the online platform's account service: one local player with a name and an id (kept in the data folder), no friends, always online, owns no paid package.
using System;
using System.Globalization;
using System.IO;

namespace PlatformService
{
	public static class PlatformAccount
	{
		private static ulong s_PlayerId;
		private static string s_PlayerName;

		public static ulong PlayerId { get { Load(); return s_PlayerId; } }

		public static string PlayerName { get { Load(); return s_PlayerName; } }

		/// <summary>Starts the service: false when the player's account can't be kept in the data folder.</summary>
		public static bool Initialise()
		{
			try
			{
				Load();
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		/// <summary>The platform's language name for the player, e.g. "english".</summary>
		public static string Language { get { return CultureInfo.CurrentUICulture.Parent.EnglishName.ToLowerInvariant(); } }

		public static bool IsOnline { get { return true; } }

		/// <summary>Players online on the platform: the local player alone.</summary>
		public static int PlayersOnline { get { return IsOnline ? 1 : 0; } }

		/// <summary>Ids of the player's friends: the stand-in player has none.</summary>
		public static ulong[] Friends { get { return Array.Empty<ulong>(); } }

		/// <summary>Purchases are never made through the stand-in, so no paid package is owned.</summary>
		public static bool OwnsPackage(uint packageId)
		{
			return false;
		}

		public static string GetPlayerName(ulong playerId)
		{
			return playerId == PlayerId ? PlayerName : string.Empty;
		}

		/// <summary>Folder of the platform's data inside the engine's data folder.</summary>
		public static string DataFolder
		{
			get
			{
				string folder = Path.Combine(UnityEngine.Application.persistentDataPath, "platform");
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		/// <summary>
		/// The account is made once (an id drawn at random and the machine's user name) and read back
		/// from the data folder after that.
		/// </summary>
		private static void Load()
		{
			if (s_PlayerId != 0)
			{
				return;
			}

			string path = Path.Combine(DataFolder, "account.txt");
			if (File.Exists(path))
			{
				string[] lines = File.ReadAllLines(path);
				if (lines.Length >= 2 && ulong.TryParse(lines[0], out s_PlayerId) && s_PlayerId != 0)
				{
					s_PlayerName = lines[1];
					return;
				}
			}

			s_PlayerId = ((ulong)(uint)Random.Shared.Next(1, int.MaxValue) << 32) | (uint)Random.Shared.Next();
			s_PlayerName = Environment.UserName;
			File.WriteAllLines(path, new[] { s_PlayerId.ToString(CultureInfo.InvariantCulture), s_PlayerName });
		}
	}
}
