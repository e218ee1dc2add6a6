/*
 * Wraps an A* agent on the same object. SetTarget stores a destination and registers for external
 * updates, and the next update writes it to the agent and unregisters. Any number of SetTarget
 * calls between updates therefore lead to a single destination write. The other members pass
 * through to the agent and do nothing when it is missing.
 */
using Pathfinding;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class ZS_SeekerInterface : ZS_MonoBehaviour, IOnExternalUpdate
{
    IAstarAI ai;
    ZS_Vector3 target;
    bool _targetSet;
    bool targetSet
    {
        get { return _targetSet; }
        set
        {
            // The update callback is switched only when the flag actually changes, so it is never
            // registered twice.
            if (value != _targetSet)
            {
                _targetSet = value;
                externalUpdate.SetCallback(this, value);
            }
        }
    }

    [SerializeField] private ExternalUpdate externalUpdate;

    protected override void OnValidate()
    {
        base.OnValidate();
        if (externalUpdate == null)
        {
            // Ensures the external update component exists when the object is edited, so targetSet
            // can register with it.
            externalUpdate = GetOrAddComponent<ExternalUpdate>();
        }
    }

    protected void OnEnable()
    {
        GetComponent(out ai);
        if (ai == null)
        {
            // Without an agent the component disables itself, and the other members check for a
            // null agent.
            enabled = false;
        }
    }

    void IOnExternalUpdate.OnExternalUpdate()
    {
        if (targetSet)
        {
            ai.destination = target;
            targetSet = false;
        }
    }

    public void SetTarget(ZS_Vector3 target)
    {
        // The same target as last time is ignored, even if the agent's destination has since been
        // changed elsewhere.
        if (this.target == target)
        {
            return;
        }
        this.target = target;
        targetSet = true;
    }

    public bool HasPath()
    {
        return ai != null && ai.hasPath;
    }

    public bool IsStopped
    {
        get { return ai == null || ai.isStopped; }
        set { if (ai != null) ai.isStopped = value; }
    }

    public ZS_Vector3 SteeringTarget()
    {
        if (ai != null)
        {
            return ai.steeringTarget;
        }
        return ZS_Vector3.zero;
    }

    public void MoveTo(Vector3 position)
    {
        if (ai != null)
        {
            // Teleports without clearing the current path.
            ai.Teleport(position, false);
        }
    }

    public void MovePosition(Vector3 position, Quaternion rotation)
    {
        if (ai != null)
        {
            // Hands the position and rotation to the agent as the result of this frame's movement.
            ai.FinalizeMovement(position, rotation);
        }
    }
}
