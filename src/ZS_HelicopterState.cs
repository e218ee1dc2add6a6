/*
 * Asset holding a partial helicopter configuration. Each field pairs a value with an enabled flag,
 * and ZS_HelicopterManager.SetState applies only the flagged fields.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "helicopter_state.asset", menuName = "ZombieSurvival/Helicopter State")]
public class ZS_HelicopterState : ScriptableObject
{
    [System.Serializable]
    public struct StateBool
    {
        public bool enabled;
        public bool target;
    }

    [System.Serializable]
    public struct StateFloat
    {
        public bool enabled;
        public float target;
    }

    public StateFloat rotorSpeed;
    public StateFloat rotorTransitionSpeed;
    public StateBool leftDoorOpen;
    public StateBool rightDoorOpen;
}
