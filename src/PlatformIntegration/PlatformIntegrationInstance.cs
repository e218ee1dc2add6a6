/*
 * Answers the platform queries from PlatformAccount, taking the avatar from the shared playerInfo
 * service and the language through StringToLanguage.
 */
using PlatformService;
using UnityEngine;

/// <summary>
/// The platform integration over the platform's client service (PlatformService).
/// </summary>
public class PlatformIntegrationInstance : PlatformIntegration
{
	protected void Awake()
	{
		// A failed initialisation is only broadcast; nothing here disables the component.
		if (!PlatformAccount.Initialise())
		{
			OnPlatformFailedToInitialiseHelper.Call();
		}
	}

	public override bool IsMultiplayerSupported { get { return true; } }

	public override PlayerIdentity GetPlayerID()
	{
		return new PlayerIdentity(PlatformAccount.PlayerId);
	}

	public override string GetPlayerName()
	{
		return PlatformAccount.PlayerName;
	}

	public override Sprite GetPlayerAvatar()
	{
		return playerInfo.GetPlayerAvatar(GetPlayerID());
	}

	public override LocalisationLanguageTypes.ELanguage GetCurrentLanguage()
	{
		return LocalisationLanguageTypes.StringToLanguage(PlatformAccount.Language);
	}

	/// <summary>The platform tells no region for the player.</summary>
	public override ERegion GetRegion()
	{
		return ERegion.k_EAnyRegion;
	}

	public override void RequestPlayersOnline()
	{
		// The count comes back as a callback rather than a return value, through a pooled helper
		// that is released straight after the call.
		OnPlayersOnlineHelper helper = ObjectPoolingSystem.GetInstance<OnPlayersOnlineHelper>();
		helper.count = PlatformAccount.PlayersOnline;
		GlobalCallbackSystem.CallCallback(helper);
		helper.Release();
	}
}
