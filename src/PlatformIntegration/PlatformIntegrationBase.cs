/*
 * Owns one object per platform service and exposes each through a static property that goes via
 * PlatformIntegration.Instance, so callers never hold the component. As a MonoBehaviour it pumps
 * four of the services each frame and closes the matchmaking server when the application quits.
 */
using UnityEngine;

/// <summary>
/// The parts of the online platform, reached from anywhere through the running platform
/// integration (PlatformIntegration.Instance, made on first use).
/// </summary>
public abstract class PlatformIntegrationBase : MonoBehaviour
{
	/// <summary>
	/// These are created with the component and are readonly, so each static property keeps
	/// returning the same object for the component's lifetime.
	/// </summary>
	protected readonly PlatformIntegration_Friends.Friends friends = new PlatformIntegration_Friends.Friends();
	protected readonly PlatformIntegration_Matchmaking matchmaking = new PlatformIntegration_Matchmaking();
	protected readonly PlatformIntegration_PlayerInfo playerInfo = new PlatformIntegration_PlayerInfo();
	protected readonly PlatformIntegration_Stats.Stats stats = new PlatformIntegration_Stats.Stats();
	protected readonly PlatformIntegration_Internet.Internet internet = new PlatformIntegration_Internet.Internet();
	protected readonly PlatformIntegration_Networking networking = new PlatformIntegration_Networking();
	protected readonly PlatformIntegration_DLC dlc = new PlatformIntegration_DLC();

	public static PlatformIntegration_Friends.Friends Friends { get { return PlatformIntegration.Instance.friends; } }

	public static PlatformIntegration_Matchmaking Matchmaking { get { return PlatformIntegration.Instance.matchmaking; } }

	public static PlatformIntegration_PlayerInfo PlayerInfo { get { return PlatformIntegration.Instance.playerInfo; } }

	public static PlatformIntegration_Stats.Stats Stats { get { return PlatformIntegration.Instance.stats; } }

	public static PlatformIntegration_Internet.Internet Internet { get { return PlatformIntegration.Instance.internet; } }

	public static PlatformIntegration_Networking Networking { get { return PlatformIntegration.Instance.networking; } }

	public static PlatformIntegration_DLC DLC { get { return PlatformIntegration.Instance.dlc; } }

	/// <summary>The platform's callbacks and messages are taken in once a frame.</summary>
	protected void Update()
	{
		// These are called in this order every frame; friends, playerInfo and dlc get no per-frame
		// call here.
		internet.Update();
		stats.Update();
		matchmaking.Update();
		networking.Update();
	}

	protected void OnApplicationQuit()
	{
		// Unity calls this as the application quits.
		matchmaking.CloseServer(true);
	}
}
