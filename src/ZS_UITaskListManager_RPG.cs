/// <summary>
/// Task-list hint component with no behaviour beyond the inherited Manager access.
/// </summary>
public class ZS_UITaskListManager_RPG : ZS_UITaskListManagerInterface
{

}
