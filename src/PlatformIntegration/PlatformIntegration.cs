using System.IO;
using UnityEngine;

/// <summary>
/// The online platform the game runs on: who the player is, their language and region, and where
/// their files go. Instance makes the integration (PlatformIntegrationInstance) on first use; it
/// lives for the whole run.
/// </summary>
public abstract class PlatformIntegration : PlatformIntegrationBase
{
	/// <summary>Regions of the platform's download servers, as games are listed by them.</summary>
	public enum ERegion
	{
		k_EAnyRegion,
		k_ENorthAmerica,
		k_ESouthAmerica,
		k_EEurope,
		k_EAsia,
		k_EAfrica,
		k_EOceania,
	}

	/// <summary>What the platform allows the game to show.</summary>
	public class PlatformSettings
	{
		public bool allowFPSCounter = true;
	}

	/// <summary>The number of players online on the platform.</summary>
	public interface IPlatformIntegration_OnPlayersOnline : GlobalCallbackSystem.GlobalCallbackInterface
	{
		void OnPlayersOnline(int count);
	}

	public class OnPlayersOnlineHelper : GlobalCallbackSystem.CallbackSystemHelperBase<IPlatformIntegration_OnPlayersOnline>
	{
		public int count;

		public override void Call(IPlatformIntegration_OnPlayersOnline callback)
		{
			callback.OnPlayersOnline(count);
		}
	}

	private static PlatformIntegration sInstance;

	public static PlatformIntegration Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject gameObject = new GameObject("PlatformIntegration");
				DontDestroyOnLoad(gameObject);
				sInstance = gameObject.AddComponent<PlatformIntegrationInstance>();
			}

			return sInstance;
		}
	}

	public PlatformSettings CurrentPlatformSettings { get; } = new PlatformSettings();

	public abstract bool IsMultiplayerSupported { get; }

	public abstract PlayerIdentity GetPlayerID();

	public abstract string GetPlayerName();

	public abstract Sprite GetPlayerAvatar();

	public abstract LocalisationLanguageTypes.ELanguage GetCurrentLanguage();

	public abstract ERegion GetRegion();

	/// <summary>Asks for the number of players online, which comes through IPlatformIntegration_OnPlayersOnline.</summary>
	public abstract void RequestPlayersOnline();

	/// <summary>The player's own folder, where their saves go.</summary>
	public string GetUserFolderNew()
	{
		return Path.Combine(Application.persistentDataPath, GetPlayerID().ToString());
	}

	/// <summary>Where saves went before each player had a folder; read to move old saves over.</summary>
	public string GetUserFolderOld()
	{
		return Application.persistentDataPath;
	}

	/// <summary>The folder shared by every player of this machine.</summary>
	public static string GetSharedFolder()
	{
		return Application.persistentDataPath;
	}

	/// <summary>The localised name of a region.</summary>
	public static string RegionToLoc(ERegion region)
	{
		return LocalisationManager.GetLocalisationParsed("UI.REGION." + region.ToString().Substring("k_E".Length).ToUpper());
	}
}
