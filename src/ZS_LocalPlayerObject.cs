/*
 * Local player's connected-player object: name and avatar come from the platform integration, the
 * body type from saved user data at Awake, and Create builds it on a new GameObject kept across
 * scene loads.
 */
using UnityEngine;

public class ZS_LocalPlayerObject : ZS_ConnectedPlayerObject 
{
	bool hasSpawnedBefore = false;

	public override string PlayerName { get { return PlatformIntegration.Instance.GetPlayerName(); } }

	protected override void Awake()
	{
		base.Awake();
		this.BodyType = SimpleSingleton<UserDataManager>.Instance.UserData.lastSelectedCharacter;
	}

	public override Sprite GetPlayerOnlinePreview()
	{
		return PlatformIntegration.Instance.GetPlayerAvatar();
	}

	/// <summary>
	/// Every spawn rebinds the HUD to the new control; the first spawn only sets the flag, and each
	/// later one adds a respawn to the global stats.
	/// </summary>
	protected override void OnSpawnPlayer(ZS_PlayerControl playerControl)
	{
		base.OnSpawnPlayer(playerControl);
		this.playerUI = SingletonBase<ZS_HUDManager>.Instance.AssignPlayer(playerControl);
		if (hasSpawnedBefore)
		{
			ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.Respawns, 1);
		}
		else
		{
			hasSpawnedBefore = true;
		}
	}

	public static ZS_ConnectedPlayerObject Create(PlayerIdentity identity)
	{
		var newGameObject = new GameObject("LocalPlayer");
		GameObject.DontDestroyOnLoad(newGameObject);
		var component = newGameObject.AddComponent<ZS_LocalPlayerObject>();
		component.PlayerIdentity = identity;
		return component;
	}
}
