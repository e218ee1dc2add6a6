/*
 * Base for task-list hint components. Manager gives subclasses the ZS_UITaskListManager held in a
 * CachedComponent built with ESourceOfCachedComponent.Self.
 */
using UnityEngine;

public class ZS_UITaskListManagerInterface : ZS_MonoBehaviour
{
    [SerializeField]
    [HideInInspector]
    private CachedComponent<ZS_UITaskListManager> manager;

    protected ZS_UITaskListManager Manager
    {
        get { return this.manager.GetComponent; }
    }

    public ZS_UITaskListManagerInterface()
    {
        this.manager = new CachedComponent<ZS_UITaskListManager>(this, ESourceOfCachedComponent.Self);
    }
}
