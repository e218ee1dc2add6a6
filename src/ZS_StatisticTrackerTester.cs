/*
 * Creates a GameObject holding a ZS_StatisticTracker, then adds 0, 1 and 1 to "test_stat" both
 * globally and for the invalid player identity. Nothing is asserted, so the test passes unless a
 * call throws.
 */
using NUnit.Framework;
using UnityEngine;

public class ZS_StatisticTrackerTester
{
	[Test]
	public void TestStats() {
		new GameObject("singleton", typeof(ZS_StatisticTracker));

		PlayerIdentity invalidPlayer = PlayerIdentity.kInvalidPlayerIdentity;

		ZS_StatisticTracker.Instance.AddStatistic("test_stat", 0);
		ZS_StatisticTracker.Instance.AddStatistic("test_stat", 1);
		ZS_StatisticTracker.Instance.AddStatistic("test_stat", 1);
		ZS_StatisticTracker.Instance.AddStatistic(invalidPlayer, "test_stat", 0);
		ZS_StatisticTracker.Instance.AddStatistic(invalidPlayer, "test_stat", 1);
		ZS_StatisticTracker.Instance.AddStatistic(invalidPlayer, "test_stat", 1);
	}
}
