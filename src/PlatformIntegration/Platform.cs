/// <summary>
/// Short way to the platform's parts (see PlatformIntegrationBase).
/// </summary>
public static class Platform
{
	public static PlatformIntegration_Matchmaking Matchmaking { get { return PlatformIntegrationBase.Matchmaking; } }
}
