/// <summary>
/// Task-list hint component whose enable, disable and build-mode handlers are all empty, so it
/// shows nothing.
/// </summary>
public class ZS_UITaskListManager_BuildSell : ZS_UITaskListManagerInterface, ZS_IOnBuildModeEntered
{
    private bool registered = true;
    private bool performed = false;

    protected void OnEnable()
    {
    }
    protected void OnDisable()
    {
    }

    void ZS_IOnBuildModeEntered.OnBuildModeEntered(ZS_PlayerControl player, bool entered)
    {
    }
}
