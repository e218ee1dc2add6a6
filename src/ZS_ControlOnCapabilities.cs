/*
 * Supplies the base class's State from two capability checks: leaderboard support from platform
 * stats, and multiplayer support from the platform integration.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_ControlOnLeaderboardCapabilities : ZS_ControlOnCapability
{
    protected override bool State => PlatformIntegrationBase.Stats.AreLeaderboardsSupported;
}

public class ZS_ControlOnMultiplayerCapabilities : ZS_ControlOnCapability
{
    protected override bool State => PlatformIntegration.Instance.IsMultiplayerSupported;
}
