/*
 * Drives the weather system's time of day from the level's per-wave time table: wave 0 at Start,
 * then the current wave whenever the wave state becomes the build phase. It registers for wave
 * changes at Start and unregisters on destroy. Starting and running wave phases leave the time
 * alone, while any other state throws.
 */
using System;
using UnityEngine;

[Obsolete]
public class ZS_SetTime_WaveBased : ZS_SetTime, ZS_IOnWaveStatusChanged
{
    private ZS_LevelInformationObject levelObject = null;

    protected void Start()
    {
        // A level information object must exist before Start, because SetTime reads wave times
        // from it.
        levelObject = FindObjectOfType<ZS_LevelInformationObject>();

        SetTime(0);

        GlobalCallbackSystem.RegisterCallback((ZS_IOnWaveStatusChanged)this);
    }

    protected void OnDestroy()
    {
        GlobalCallbackSystem.UnregisterCallback((ZS_IOnWaveStatusChanged)this);
    }

    private void SetTime(int wave)
    {
        SingletonBase<ZS_WeatherSystem>.Instance.SetTime(levelObject.GetTimeForWave(wave), false);
    }

    void ZS_IOnWaveStatusChanged.OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        switch (waveStatus)
        {
            case EWaveState.BuildPhase:
                SetTime(currentWave);
                break;
            case EWaveState.StartingWavePhase:
            case EWaveState.WavePhase:
                break;
            default:
                throw new NotImplementedException();
        }
    }
}
