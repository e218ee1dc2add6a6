/// <summary>
/// Who may find and join a hosted game. Offline games make no lobby on the platform; Max counts the
/// permissions.
/// </summary>
public enum EServerPermission
{
	Offline,
	Private,
	FriendsOnly,
	Public,
	Max,

	OFFLINE = Offline,
	FRIENDS = FriendsOnly,
	FriendsOfFriends = FriendsOnly,
	PUBLIC = Public,
}
