/// <summary>
/// Lets these AI updates run only on the match host while a matchmaking session is connected, and
/// always when none is.
/// </summary>
public class ZS_AIMonoBehaviourAutoSentryManagerNetworked : ZS_AIMonoBehaviourAutoSentryManager
{
	protected override bool ShouldUpdate
	{
		get
		{
			PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
			return !matchmaking.IsConnected || matchmaking.AreWeHost;
		}
	}
}
