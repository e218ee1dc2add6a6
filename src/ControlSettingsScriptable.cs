/*
 * Wraps a ControlsSettings value in a Unity asset and, whenever the editor validates it, logs one
 * message for each pair of controls that share a valid key.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "ControlsSettings.asset", menuName = "ZombieSurvival/Options/ControlsSettings")]
public class ControlSettingsScriptable : ScriptableObject
{
    public ControlsSettings settings;

    protected void OnValidate()
    {
        foreach(var conflict in settings.GetConficts())
        { 
            Debug.Log(string.Format("Controls are conflicting {0} == {1}",conflict.Key, conflict.Value));
        }
    }
}
