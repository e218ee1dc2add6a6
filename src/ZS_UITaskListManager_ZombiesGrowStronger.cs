/// <summary>
/// Adds no members beyond those of ZS_UITaskListManagerInterface.
/// </summary>
public class ZS_UITaskListManager_ZombiesGrowStronger : ZS_UITaskListManagerInterface
{
}
