/*
 * Shows a localised zombie count each time the wave status changes, listening only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;


public class ZS_ZombiesThisWave : ZS_MonoBehaviour, ZS_IOnWaveStatusChanged
{
    [SerializeField]
    private Text                textElement                         = null;

    [SerializeField]
    private LocalisedString     content                             = default;


    protected void              OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnWaveStatusChanged>(this);
    }

    protected void              OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWaveStatusChanged>(this);
    }

    void                        ZS_IOnWaveStatusChanged.OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
	{
        // The wave arguments are not used. The count comes from the wave client's ZombieCount, and
        // the text stays as it is until the first status change after enable.
        textElement.text        = string.Format((string)content, SingletonBase<ZS_WaveSystemClient>.Instance.ZombieCount);
	}
}
