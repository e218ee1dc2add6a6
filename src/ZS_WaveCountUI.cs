/*
 * Shows a wave number in nameElement, updated through wave status callbacks while enabled. It
 * shows the upcoming wave during the build and starting phases, and the current wave at the start
 * of the game and during a wave.
 */
using System;
using UnityEngine;

public class ZS_WaveCountUI : ZS_MonoBehaviour, ZS_IOnWaveStatusChanged
{
    [SerializeField]
    private ZS_TextObjectUI nameElement = default;

    protected void Awake()
    {
        nameElement.Start(this, 0);
    }
    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback((ZS_IOnWaveStatusChanged)this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback((ZS_IOnWaveStatusChanged)this);
    }


    public void OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        switch (waveStatus)
        {
            case EWaveState.BuildPhase:
            case EWaveState.StartingWavePhase:
                nameElement.UpdateText(nextWave);
                break;
            case EWaveState.StartOfTheGame:
            case EWaveState.WavePhase:
                nameElement.UpdateText(currentWave);
                break;
            default:
                // Unlisted states throw instead of leaving a stale number on screen.
                throw new NotImplementedException();
        };
    }
}
