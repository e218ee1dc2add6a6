/*
 * Turns control hints into task-list lines. A Control pairs a localised format string with one or
 * two input bindings and owns at most one line. The ready control is shown when the build phase
 * starts and removed at the start of the game or of any wave phase.
 */
using System;

using UnityEngine;

public class ZS_UITaskListManager_ControlInstructions : ZS_UITaskListManagerInterface, ZS_IOnWaveStatusChanged
{
    [Serializable]
    public class Control
    {
        public LocalisedString localisedString;
        public ControlsSettings.ControlType[] keys;

        [ReadOnly]
        public ZS_IUITaskListCallback callback;

        protected void OnValidate()
        {
        }

        public void Add(ZS_UITaskListManager manager)
        {
            // A second Add while a line already exists does nothing, so repeated phase events
            // don't stack duplicate lines.
            if(this.callback == null)
            {
                this.callback = manager.Add();

                string textString = null;
                // Each key is shown as its binding's Fancy() text in square brackets and fills
                // {0}, then {1}, of the format string.
                switch (this.keys.Length)
                {
                    case 1:
                        textString = string.Format(this.localisedString, "[" + GlobalOptionsManager.CurrentOptions.controlsSettings[keys[0]].Fancy() + "]");
                        break;
                    case 2:
                        textString = string.Format(
                            this.localisedString,
                            "[" + GlobalOptionsManager.CurrentOptions.controlsSettings[this.keys[0]].Fancy() + "]",
                            "[" + GlobalOptionsManager.CurrentOptions.controlsSettings[this.keys[1]].Fancy() + "]");
                        break;
                    default:
                        // By this point the line has already been created and stored in callback,
                        // so it stays in the list without any text.
                        throw new NotImplementedException(this.keys.Length.ToString());
                }
                this.callback.SetText(textString);
            }
        }

        public void Remove()
        {
            if(this.callback != null)
            {
                this.callback.Dismiss();
                // Clearing callback lets a later Add create a fresh line.
                this.callback = null;
            }
        }
    }

    [SerializeField]
    private Control ready;

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnWaveStatusChanged>(this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWaveStatusChanged>(this);
    }

    public void OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        switch (waveStatus)
        {
            case EWaveState.BuildPhase:
                this.ready.Add(this.Manager);
                break;
            case EWaveState.StartOfTheGame:
            case EWaveState.StartingWavePhase:
            case EWaveState.WavePhase:
                this.ready.Remove();
                break;

            default:
                // Any unlisted wave state throws NotImplementedException.
                throw new NotImplementedException(waveStatus.ToString());
        }
    }
}
