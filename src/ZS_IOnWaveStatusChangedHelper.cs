using UnityEngine;

/// <summary>
/// Broadcasts a wave change: the current and next wave numbers, plus the previous and new
/// EWaveState. The static Call fills a pooled helper through Update, dispatches it with
/// GlobalCallbackSystem.CallCallback, and releases it afterwards.
/// </summary>
public class ZS_IOnWaveStatusChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnWaveStatusChanged> {

    private int currentWave;
    private int nextWave;
    private EWaveState previousWaveStatus;
    private EWaveState waveStatus;
    public static void Call (int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus) {
        ZS_IOnWaveStatusChangedHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnWaveStatusChangedHelper> ();
        helper.Update (currentWave, nextWave, previousWaveStatus, waveStatus);
        GlobalCallbackSystem.CallCallback (helper);
        helper.Release ();
    }
    public void Update (int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus) {
        this.currentWave = currentWave;
        this.nextWave = nextWave;
        this.previousWaveStatus = previousWaveStatus;
        this.waveStatus = waveStatus;
    }
    /// <summary>
    /// Passes all four stored values, in the order Update received them, to the callback.
    /// </summary>
    public override void Call (ZS_IOnWaveStatusChanged callback) {
        callback.OnWaveStatusChanged (currentWave, nextWave, previousWaveStatus, waveStatus);
    }
}
