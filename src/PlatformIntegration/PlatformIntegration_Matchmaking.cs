using System;
using System.Collections.Generic;
using PlatformService;

/// <summary>
/// The identities given once we are in a lobby: the current player (ourselves).
/// </summary>
public struct AssignCurrentHost
{
	public PlayerIdentity current;
}

/// <summary>
/// Hosting, finding and joining games. A hosted game is a lobby of the platform: the host creates
/// it (an offline game makes a private lobby that nobody else can see), the others join it, and
/// the lobby's data and each member's data carry the game's settings. Every member is given an
/// index: its place in the lobby.
/// </summary>
public class PlatformIntegration_Matchmaking
{
	public const string kReason_Kicked = "UI.SERVER_ERROR.KICKED";
	public const string kReason_HostLeft = "UI.SERVER_ERROR.HOST_LEFT";

	private const string kLobbyData_Name = "name";
	private const string kLobbyData_Password = "password";

	/// <summary>Filter of a lobby list: the lobby's data under key must (or must not) equal value.</summary>
	public struct MatchmakingFilter
	{
		public string key;
		public string value;
		public bool equal;

		public MatchmakingFilter(string key, string value, bool equal)
		{
			this.key = key;
			this.value = value;
			this.equal = equal;
		}
	}

	/// <summary>A listed lobby.</summary>
	public class ServerEntry
	{
		public ulong serverId;
		public string serverName;
		public string password;
		public int activePlayers;
		private readonly Dictionary<string, string> data;

		public ServerEntry(Lobby lobby)
		{
			serverId = lobby.Id;
			serverName = lobby.GetData(kLobbyData_Name);
			password = lobby.GetData(kLobbyData_Password);
			activePlayers = lobby.Members.Count;
			data = new Dictionary<string, string>(lobby.Data);
		}

		public string GetData(string key)
		{
			string value;
			return data.TryGetValue(key, out value) ? value : string.Empty;
		}
	}

	public struct PingInfo
	{
		/// <summary>Seconds of the last round trip.</summary>
		public float lastPing;
	}

	/// <summary>A member of our lobby.</summary>
	public class ConnectedPlayerContainer
	{
		public PlayerIdentity playerIdentity;
		/// <summary>Members on this machine answer at once.</summary>
		public PingInfo pingInfo;

		public bool IsCurrent { get { return playerIdentity.IsCurrent; } }
	}

	/// <summary>A lobby we were invited to, waiting for the player's answer.</summary>
	public struct AutoJoinLobby
	{
		public ulong id;
		public PlayerIdentity player;
	}

	public UnityEventGCLess<AssignCurrentHost> OnAssignCurrentHost = new UnityEventGCLess<AssignCurrentHost>();
	public UnityEventGCLess<PlayerIdentity, int> OnPlayerConnected = new UnityEventGCLess<PlayerIdentity, int>();
	public UnityEventGCLess<PlayerIdentity> OnPlayerDisconnected = new UnityEventGCLess<PlayerIdentity>();
	public UnityEventGCLess<PlayerIdentity> OnPlayerDataChanged = new UnityEventGCLess<PlayerIdentity>();
	public UnityEventGCLess OnLobbyDataChanged = new UnityEventGCLess();
	/// <summary>Reason (a localisation key) and an optional detail.</summary>
	public UnityEventGCLess<string, string> OnForcedDisconnect = new UnityEventGCLess<string, string>();
	public UnityEventGCLess OnServerCreated = new UnityEventGCLess();
	public UnityEventGCLess OnServerJoined = new UnityEventGCLess();

	private ulong lobbyId;
	private bool offline;
	private readonly List<ConnectedPlayerContainer> members = new List<ConnectedPlayerContainer>();
	private readonly List<ConnectedPlayerContainer> connectedPlayers = new List<ConnectedPlayerContainer>();
	private readonly List<KeyValuePair<Action<ServerEntry[]>, MatchmakingFilter[]>> serverListRequests = new List<KeyValuePair<Action<ServerEntry[]>, MatchmakingFilter[]>>();
	private AutoJoinLobby autoJoinLobby;

	public PlatformIntegration_Matchmaking()
	{
		PlatformLobbies.MemberJoined += OnMemberJoined;
		PlatformLobbies.MemberLeft += OnMemberLeft;
		PlatformLobbies.DataChanged += changedLobby => { if (changedLobby == lobbyId) OnLobbyDataChanged.Invoke(); };
		PlatformLobbies.MemberDataChanged += (changedLobby, member) => { if (changedLobby == lobbyId) OnPlayerDataChanged.Invoke(new PlayerIdentity(member)); };
	}

	private Lobby CurrentLobby { get { return PlatformLobbies.Get(lobbyId); } }

	public bool IsConnected { get { return lobbyId != 0; } }

	public bool IsOnline { get { return IsConnected && !offline; } }

	public bool IsOffline { get { return !IsOnline; } }

	public PlayerIdentity CurrentPlayerIdentity { get { return new PlayerIdentity(PlatformAccount.PlayerId); } }

	public PlayerIdentity HostPlayerIdentity { get { return IsConnected ? new PlayerIdentity(CurrentLobby.Owner) : PlayerIdentity.kInvalidPlayerIdentity; } }

	public bool AreWeHost { get { return IsConnected && HostPlayerIdentity.IsCurrent; } }

	/// <summary>Messages are worth sending only while somebody else is in the lobby.</summary>
	public bool ShouldSendMessages { get { return IsConnected && members.Count > 1; } }

	public bool AreWeHostAndShouldSendMessages { get { return AreWeHost && ShouldSendMessages; } }

	/// <summary>The members of our lobby but the host.</summary>
	public List<ConnectedPlayerContainer> ConnectedPlayers { get { return connectedPlayers; } }

	/// <summary>Every member of our lobby, in lobby order.</summary>
	public IEnumerable<PlayerIdentity> Members
	{
		get
		{
			foreach (ConnectedPlayerContainer member in members)
			{
				yield return member.playerIdentity;
			}
		}
	}

	public bool IsAutoJoinLobbyValid { get { return autoJoinLobby.id != 0; } }

	public AutoJoinLobby AutoJoinLobbyID { get { return autoJoinLobby; } }

	public void ClearAutoJoinLobby()
	{
		autoJoinLobby = default;
	}

	public ConnectedPlayerContainer GetPlayer(PlayerIdentity player)
	{
		return members.Find(member => member.playerIdentity == player);
	}

	/// <summary>
	/// Makes the lobby; the callback tells whether it worked, after the current player was
	/// assigned.
	/// </summary>
	public void CreateServer(EServerPermission permission, string name, string password, int maxPlayers, Action<bool> callback)
	{
		CloseServer(false);

		offline = permission == EServerPermission.Offline;
		Lobby lobby = PlatformLobbies.Create(PlatformAccount.PlayerId, ToVisibility(permission), maxPlayers);
		lobbyId = lobby.Id;
		PlatformLobbies.SetData(lobbyId, kLobbyData_Name, name);
		PlatformLobbies.SetData(lobbyId, kLobbyData_Password, password ?? string.Empty);

		EnterLobby();
		callback(true);
		OnServerCreated.Invoke();
	}

	/// <summary>
	/// Joins a lobby (0: the first listed one). joined runs once we are in; joinedPost once the
	/// members already there were announced.
	/// </summary>
	public void JoinServer(ulong serverId, string password, Action<bool> joined, Action<bool> joinedPost)
	{
		CloseServer(false);

		if (serverId == 0)
		{
			List<Lobby> lobbies = PlatformLobbies.List();
			serverId = lobbies.Count > 0 ? lobbies[0].Id : 0;
		}

		if (!PlatformLobbies.Join(serverId, PlatformAccount.PlayerId))
		{
			joined(false);
			return;
		}

		offline = false;
		lobbyId = serverId;
		EnterLobby();
		joined(true);
		OnServerJoined.Invoke();

		foreach (ConnectedPlayerContainer member in members.ToArray())
		{
			if (!member.IsCurrent)
			{
				OnPlayerConnected.Invoke(member.playerIdentity, members.IndexOf(member));
			}
		}

		joinedPost(true);
	}

	/// <summary>Leaves the lobby; the host first sends the other members away when kickMembers is set.</summary>
	public void CloseServer(bool kickMembers)
	{
		if (!IsConnected)
		{
			return;
		}

		if (kickMembers && AreWeHost)
		{
			foreach (ConnectedPlayerContainer member in connectedPlayers)
			{
				KickMember(member.playerIdentity);
			}
		}

		ulong leftLobby = lobbyId;
		lobbyId = 0;
		members.Clear();
		connectedPlayers.Clear();
		PlatformLobbies.Leave(leftLobby, PlatformAccount.PlayerId);
	}

	public void KickMember(PlayerIdentity player)
	{
		if (AreWeHost && !player.IsCurrent)
		{
			PlatformIntegrationBase.Networking.SendKick(player);
		}
	}

	/// <summary>Leaves the lobby because of the given reason.</summary>
	internal void Disconnect(string reason)
	{
		CloseServer(false);
		OnForcedDisconnect.Invoke(reason, null);
	}

	public void ChangeServerPermission(EServerPermission permission)
	{
		if (AreWeHost)
		{
			offline = permission == EServerPermission.Offline;
			CurrentLobby.Visibility = ToVisibility(permission);
		}
	}

	public void UpdateServerInfo(string key, string value)
	{
		if (AreWeHost)
		{
			PlatformLobbies.SetData(lobbyId, key, value);
		}
	}

	public string GetServerInfo(string key)
	{
		return IsConnected ? CurrentLobby.GetData(key) : string.Empty;
	}

	/// <summary>Sets our own data in the lobby.</summary>
	public void UpdatePlayersInfo(string key, string value)
	{
		if (IsConnected)
		{
			PlatformLobbies.SetMemberData(lobbyId, PlatformAccount.PlayerId, key, value);
		}
	}

	public string GetPlayersInfo(PlayerIdentity player, string key)
	{
		return IsConnected ? CurrentLobby.GetMemberData(player.id, key) : string.Empty;
	}

	public int GetLobbyMemberCount(ulong serverId)
	{
		Lobby lobby = PlatformLobbies.Get(serverId);
		return lobby != null ? lobby.Members.Count : 0;
	}

	public int GetLobbyMemberMaxCount(ulong serverId)
	{
		Lobby lobby = PlatformLobbies.Get(serverId);
		return lobby != null ? lobby.MaxMembers : 0;
	}

	public bool IsPasswordFine(ulong serverId, string password)
	{
		Lobby lobby = PlatformLobbies.Get(serverId);
		return lobby != null && lobby.GetData(kLobbyData_Password) == (password ?? string.Empty);
	}

	/// <summary>The list comes in the next frame, unless cancelled before.</summary>
	public void RequestServerList(Action<ServerEntry[]> callback, params MatchmakingFilter[] filters)
	{
		serverListRequests.Add(new KeyValuePair<Action<ServerEntry[]>, MatchmakingFilter[]>(callback, filters));
	}

	public void CancelServerList(Action<ServerEntry[]> callback)
	{
		serverListRequests.RemoveAll(request => request.Key == callback);
	}

	/// <summary>The platform's invite screen: the player has no friends to invite.</summary>
	public void ExternalInviteFriend()
	{
		UnityEngine.Debug.Log("Invite: no friends to invite");
	}

	internal void Update()
	{
		if (serverListRequests.Count == 0)
		{
			return;
		}

		KeyValuePair<Action<ServerEntry[]>, MatchmakingFilter[]>[] requests = serverListRequests.ToArray();
		serverListRequests.Clear();
		foreach (KeyValuePair<Action<ServerEntry[]>, MatchmakingFilter[]> request in requests)
		{
			List<ServerEntry> entries = new List<ServerEntry>();
			foreach (Lobby lobby in PlatformLobbies.List())
			{
				bool matches = true;
				foreach (MatchmakingFilter filter in request.Value)
				{
					matches &= (lobby.GetData(filter.key) == filter.value) == filter.equal;
				}

				if (matches)
				{
					entries.Add(new ServerEntry(lobby));
				}
			}

			request.Key(entries.ToArray());
		}
	}

	private static LobbyVisibility ToVisibility(EServerPermission permission)
	{
		switch (permission)
		{
		case EServerPermission.Public:
			return LobbyVisibility.Public;
		case EServerPermission.FriendsOnly:
			return LobbyVisibility.FriendsOnly;
		default:
			return LobbyVisibility.Private;
		}
	}

	private void EnterLobby()
	{
		foreach (ulong member in CurrentLobby.Members)
		{
			AddMember(new PlayerIdentity(member));
		}

		AssignCurrentHost assign;
		assign.current = CurrentPlayerIdentity;
		OnAssignCurrentHost.Invoke(assign);
	}

	private void AddMember(PlayerIdentity player)
	{
		ConnectedPlayerContainer container = new ConnectedPlayerContainer { playerIdentity = player };
		members.Add(container);
		if (player.id != CurrentLobby.Owner)
		{
			connectedPlayers.Add(container);
		}
	}

	private void OnMemberJoined(ulong joinedLobby, ulong member)
	{
		if (joinedLobby != lobbyId || member == PlatformAccount.PlayerId)
		{
			return;
		}

		PlayerIdentity player = new PlayerIdentity(member);
		AddMember(player);
		OnPlayerConnected.Invoke(player, members.Count - 1);
	}

	private void OnMemberLeft(ulong leftLobby, ulong member)
	{
		if (leftLobby != lobbyId)
		{
			return;
		}

		PlayerIdentity player = new PlayerIdentity(member);
		ConnectedPlayerContainer container = GetPlayer(player);
		bool wasHost = container != null && !connectedPlayers.Contains(container);
		members.Remove(container);
		connectedPlayers.Remove(container);
		OnPlayerDisconnected.Invoke(player);

		if (wasHost)
		{
			Disconnect(kReason_HostLeft);
		}
	}
}
