// Stand-in for the online platform's lobby and peer-message service: lobbies live in this process (created, listed, joined, left), their data is plain key/value text, and a message sent to a member is queued for it on this machine.
using System;
using System.Collections.Generic;

namespace PlatformService
{
	public enum LobbyVisibility
	{
		Private,
		FriendsOnly,
		Public,
	}

	public sealed class Lobby
	{
		public ulong Id { get; internal set; }
		public ulong Owner { get; internal set; }
		public LobbyVisibility Visibility { get; set; }
		public int MaxMembers { get; internal set; }
		public readonly List<ulong> Members = new List<ulong>();
		public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
		public readonly Dictionary<ulong, Dictionary<string, string>> MemberData = new Dictionary<ulong, Dictionary<string, string>>();

		public string GetData(string key)
		{
			string value;
			return Data.TryGetValue(key, out value) ? value : string.Empty;
		}

		public string GetMemberData(ulong member, string key)
		{
			Dictionary<string, string> data;
			string value;
			return MemberData.TryGetValue(member, out data) && data.TryGetValue(key, out value) ? value : string.Empty;
		}
	}

	public struct LobbyPacket
	{
		public ulong From;
		public byte[] Data;
	}

	/// <summary>
	/// Lobby events (member joined or left, data changed) are raised at once to the subscribers of
	/// this process.
	/// </summary>
	public static class PlatformLobbies
	{
		private static readonly Dictionary<ulong, Lobby> s_Lobbies = new Dictionary<ulong, Lobby>();
		private static readonly Dictionary<ulong, Queue<LobbyPacket>> s_Inboxes = new Dictionary<ulong, Queue<LobbyPacket>>();
		private static ulong s_NextLobbyId = 1;

		public static event Action<ulong, ulong> MemberJoined;
		public static event Action<ulong, ulong> MemberLeft;
		public static event Action<ulong> DataChanged;
		public static event Action<ulong, ulong> MemberDataChanged;

		public static Lobby Create(ulong owner, LobbyVisibility visibility, int maxMembers)
		{
			Lobby lobby = new Lobby { Id = s_NextLobbyId++, Owner = owner, Visibility = visibility, MaxMembers = maxMembers };
			s_Lobbies.Add(lobby.Id, lobby);
			lobby.Members.Add(owner);
			return lobby;
		}

		public static Lobby Get(ulong lobbyId)
		{
			Lobby lobby;
			return s_Lobbies.TryGetValue(lobbyId, out lobby) ? lobby : null;
		}

		/// <summary>Public lobbies with room left.</summary>
		public static List<Lobby> List()
		{
			List<Lobby> result = new List<Lobby>();
			foreach (Lobby lobby in s_Lobbies.Values)
			{
				if (lobby.Visibility == LobbyVisibility.Public && lobby.Members.Count < lobby.MaxMembers)
				{
					result.Add(lobby);
				}
			}

			return result;
		}

		/// <summary>The lobby a player is a member of, 0 when none.</summary>
		public static ulong GetLobbyOf(ulong player)
		{
			foreach (Lobby lobby in s_Lobbies.Values)
			{
				if (lobby.Members.Contains(player))
				{
					return lobby.Id;
				}
			}

			return 0;
		}

		public static bool Join(ulong lobbyId, ulong player)
		{
			Lobby lobby = Get(lobbyId);
			if (lobby == null || lobby.Members.Count >= lobby.MaxMembers)
			{
				return false;
			}

			if (!lobby.Members.Contains(player))
			{
				lobby.Members.Add(player);
				MemberJoined?.Invoke(lobbyId, player);
			}

			return true;
		}

		/// <summary>A member leaves; the lobby goes when its last member has left, else the next member owns it.</summary>
		public static void Leave(ulong lobbyId, ulong player)
		{
			Lobby lobby = Get(lobbyId);
			if (lobby == null || !lobby.Members.Remove(player))
			{
				return;
			}

			lobby.MemberData.Remove(player);
			s_Inboxes.Remove(player);
			if (lobby.Members.Count == 0)
			{
				s_Lobbies.Remove(lobbyId);
				return;
			}

			if (lobby.Owner == player)
			{
				lobby.Owner = lobby.Members[0];
			}

			MemberLeft?.Invoke(lobbyId, player);
		}

		public static void SetData(ulong lobbyId, string key, string value)
		{
			Lobby lobby = Get(lobbyId);
			if (lobby != null && lobby.GetData(key) != value)
			{
				lobby.Data[key] = value;
				DataChanged?.Invoke(lobbyId);
			}
		}

		public static void SetMemberData(ulong lobbyId, ulong member, string key, string value)
		{
			Lobby lobby = Get(lobbyId);
			if (lobby == null || lobby.GetMemberData(member, key) == value)
			{
				return;
			}

			Dictionary<string, string> data;
			if (!lobby.MemberData.TryGetValue(member, out data))
			{
				data = new Dictionary<string, string>();
				lobby.MemberData.Add(member, data);
			}

			data[key] = value;
			MemberDataChanged?.Invoke(lobbyId, member);
		}

		/// <summary>
		/// Queues a copy of the bytes for the receiver. Delivery on this machine never drops or
		/// reorders, so reliable and unreliable sends behave alike.
		/// </summary>
		public static void Send(ulong from, ulong to, byte[] data, int length)
		{
			Queue<LobbyPacket> inbox;
			if (!s_Inboxes.TryGetValue(to, out inbox))
			{
				inbox = new Queue<LobbyPacket>();
				s_Inboxes.Add(to, inbox);
			}

			byte[] copy = new byte[length];
			Array.Copy(data, copy, length);
			inbox.Enqueue(new LobbyPacket { From = from, Data = copy });
		}

		public static bool Receive(ulong to, out LobbyPacket packet)
		{
			Queue<LobbyPacket> inbox;
			if (s_Inboxes.TryGetValue(to, out inbox) && inbox.Count > 0)
			{
				packet = inbox.Dequeue();
				return true;
			}

			packet = default;
			return false;
		}
	}
}
