/*
 * Each frame writes the client's current wave number, its state and the base zombie health derived
 * from that wave number into a title label.
 */
using UnityEngine.UI;

public class ZS_GameServerConsole_ShowCurrentWaveInfo : ZS_MonoBehaviour
{

    [UnityEngine.SerializeField]
    private Text title;


    protected void Update()
    {
        ZS_WaveSystemClient client = SingletonBase<ZS_WaveSystemClient>.Instance;

        int currentWave = client.CurrentWave;
        EWaveState currentWaveState = client.CurrentWaveState;
        // Health comes from the current wave number, so the label changes as soon as the wave
        // does.
        int baseHealth = ZS_WaveSystemClient.GetBaseZombieHealth(currentWave);

        this.title.text = string.Format("CurrentWave: wave-{0}, state-{1}, basehealth-{2}", currentWave, currentWaveState, baseHealth);
    }
}
