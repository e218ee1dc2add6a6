/*
 * Shows the configured rotate-building control line while the player is in build mode and removes
 * it when build mode is left. It listens only while enabled, and the Control guards against being
 * added or removed twice.
 */
using UnityEngine;

public class ZS_UITaskListManager_BuildingControl : ZS_UITaskListManagerInterface, ZS_IOnBuildModeEntered
{
    [UnityEngine.SerializeField]
    private ZS_UITaskListManager_ControlInstructions.Control rotateBuilding;

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildModeEntered>(this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildModeEntered>(this);
    }

    void ZS_IOnBuildModeEntered.OnBuildModeEntered(ZS_PlayerControl player, bool entered)
    {
        if(entered)
        {
            this.rotateBuilding.Add(this.Manager);
        }
        else
        {
            this.rotateBuilding.Remove();
        }
    }
}
