/*
 * Represents a remote participant as a connected-player object whose display name and avatar
 * sprite come from the platform player-info service, looked up by its PlayerIdentity.
 */
using System;
using UnityEngine;

public class ZS_NetworkedPlayer : ZS_ConnectedPlayerObject
{
	public override string PlayerName
	{
		get
		{
			return PlatformIntegrationBase.PlayerInfo.GetPlayerName(base.PlayerIdentity);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Runs after base.Awake, so this body type replaces whatever the base class set.
		this.BodyType = ClothingType.MALE;
	}

	public override Sprite GetPlayerOnlinePreview()
	{
		return PlatformIntegrationBase.PlayerInfo.GetPlayerAvatar(base.PlayerIdentity);
	}

	/// <summary>
	/// AddComponent runs Awake at once on the new active object, so PlayerIdentity is still
	/// unassigned during Awake. DontDestroyOnLoad keeps the object alive across scene loads.
	/// </summary>
	public static ZS_NetworkedPlayer Create(PlayerIdentity identity)
	{
		GameObject gameObject = new GameObject("NetworkedPlayer");
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		ZS_NetworkedPlayer zs_NetworkedPlayer = gameObject.AddComponent<ZS_NetworkedPlayer>();
		zs_NetworkedPlayer.PlayerIdentity = identity;
		return zs_NetworkedPlayer;
	}
}
