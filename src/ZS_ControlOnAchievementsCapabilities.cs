/*
 * Uses achievement support as State, so that support decides whether its GameObject stays active.
 */
using UnityEngine;

public class ZS_ControlOnAchievementsCapabilities : ZS_ControlOnCapability
{
    protected override bool State => PlatformIntegrationBase.Stats.AreAchievementsSupported;
}
