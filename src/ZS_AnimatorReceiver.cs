/*
 * Handles behaviour-exit callbacks by state name: a "healing" exit throws an exception, and any
 * other name logs a warning.
 */
using UnityEngine;

public class ZS_AnimatorReceiver : ZS_MonoBehaviour, ZS_IOnBehaviourExit
{
    #region Cached Components
    [SerializeField]
    private ZS_PlayerControl        playerControl;
    #endregion

    #region Initalise
    protected void  Awake()
    {

    }
    #endregion

    void ZS_IOnBehaviourExit.OnBehaviourExit(string state)
    {
        // String equality is ordinal, so the case must match exactly.
        if (state == "healing")
        {
            throw new System.Exception("Not supported anymore");
        }
        else
        {
            Debug.LogWarning("Unknown state exit of " + state);
        }
    }
}
