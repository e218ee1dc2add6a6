/// <summary>
/// First field of every network message: internal messages are handled by the platform layer
/// itself, external ones by the game.
/// </summary>
public enum EBaseMessages : byte
{
	Internal,
	External,
}

/// <summary>
/// Messages of the platform layer (PlatformIntegration_Networking.ProcessMessage).
/// </summary>
public enum EInternalMessages : byte
{
	KickMember,
}

/// <summary>
/// Messages of the game. Game messages go to the game manager (ZS_GameManagerClient.CallMessage),
/// which is why NetworkMessage names the same value.
/// </summary>
public enum EExternalMessages : byte
{
	GameMessage,
	ServerMessage,
	StartGame,
	GameAlreadyStarted,
	ReadyStatus,
	UpdateSkillTree,

	NetworkMessage = GameMessage,
}
