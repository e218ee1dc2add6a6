/*
 * Sends an analytics event when a wave phase starts, only from the host, with the wave number and
 * total zombies killed; it listens for wave status callbacks only while enabled.
 */
using System;
using System.Collections.Generic;

using UnityEngine.Scripting;


public class ZS_IngameAnalytics : ZS_MonoBehaviour, ZS_IOnWaveStatusChanged
{
	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnWaveStatusChanged>(this);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnWaveStatusChanged>(this);
	}

	void ZS_IOnWaveStatusChanged.OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
	{
		switch (waveStatus)
		{
			case EWaveState.StartingWavePhase:
				try
				{
					if (PlatformIntegrationBase.Matchmaking.AreWeHost)
					{
						var data = new Dictionary<string, object>();


						var killedZombies = SingletonBase<ZS_GameManagerClient>.Instance.TotalKilledZombies;

						// The combined value joins wave and kills; for example, wave 4 with 120
						// kills gives "4_120".
						data.Add("full", $"{currentWave}_{killedZombies}");
						data.Add("wave", currentWave);
						data.Add("player_kills", killedZombies);

						AnalyticsManager.SendEvent("WaveStarting", data);
					}
				}
				catch (Exception exception)
				{
					// Failures while gathering or sending data are logged, so they do not escape
					// the callback.
					DebugWrapper.LogException(exception);
				}
				return;
			case EWaveState.StartOfTheGame:
			case EWaveState.BuildPhase:
			case EWaveState.WavePhase:
			{
				return;
			}
		}

		// Any wave state not handled above throws.
		throw new NotImplementedException(waveStatus.ToString());
	}
}
