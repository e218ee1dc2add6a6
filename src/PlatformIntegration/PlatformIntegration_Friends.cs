using System.Collections.Generic;
using PlatformService;

namespace PlatformIntegration_Friends
{
	/// <summary>A friend of the player and whether they are in a game.</summary>
	public struct FriendsEntry
	{
		public PlayerIdentity playerID;
		public bool isInGame;
	}

	/// <summary>The player's friends and the lobbies they are in.</summary>
	public class Friends
	{
		public List<FriendsEntry> GetFriendsList()
		{
			List<FriendsEntry> friends = new List<FriendsEntry>();
			foreach (ulong friend in PlatformAccount.Friends)
			{
				friends.Add(new FriendsEntry { playerID = new PlayerIdentity(friend), isInGame = PlatformLobbies.GetLobbyOf(friend) != 0 });
			}

			return friends;
		}

		/// <summary>False when the player is in no lobby.</summary>
		public bool GetPlayersLobby(PlayerIdentity player, out ulong lobbyId)
		{
			lobbyId = PlatformLobbies.GetLobbyOf(player.id);
			return lobbyId != 0;
		}
	}
}
