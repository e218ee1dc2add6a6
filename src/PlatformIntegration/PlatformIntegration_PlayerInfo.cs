using PlatformService;
using UnityEngine;

/// <summary>
/// Names and avatars of the platform's players.
/// </summary>
public class PlatformIntegration_PlayerInfo
{
	public string GetPlayerName(PlayerIdentity player)
	{
		return PlatformAccount.GetPlayerName(player.id);
	}

	/// <summary>The platform's players have no avatar images, so there is none to load (IOnAvatarLoaded never comes).</summary>
	public Sprite GetPlayerAvatar(PlayerIdentity player)
	{
		return null;
	}
}
