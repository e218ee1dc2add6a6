/*
 * Keeps a text field in sync with the wave server's next-wave number and lets an operator type a
 * new value to overwrite it.
 */
using UnityEngine.UI;

public class ZS_GameServerConsole_ChangeWave : ZS_MonoBehaviour
{

    [UnityEngine.SerializeField]
    private InputField input;


    protected void Awake()
    {
        // Fires when editing ends, not on every keystroke, so a partly typed number is never
        // applied.
        input.onEndEdit.AddListener(this.OnFinishedTyping);
    }

    protected void OnEnable()
    {
        this.SetNextWaveAsText();
    }

    private void OnFinishedTyping(string str)
    {
        int wave;
        // Text that does not parse as an int leaves the server's next wave untouched.
        if (int.TryParse(str, out wave))
        {
            SingletonBase<ZS_WaveSystemServer>.Instance.SetNextWave(wave);
        }

        // Rewriting the field from the server after every edit means invalid input such as "abc"
        // is replaced by the real next wave again.
        this.SetNextWaveAsText();
    }

    private void SetNextWaveAsText()
    {
        ZS_WaveSystemServer server = SingletonBase<ZS_WaveSystemServer>.Instance;
        this.input.text = server.NextWave.ToString();
    }
}
