/*
 * Chase behaviour. The path finder is kept disabled except while this behaviour runs. Each update
 * enables it and steers toward the closest enemy; disabling the behaviour stops it.
 */
using UnityEngine;

public class ZS_AIBehaviour_Move : ZS_AIBehaviour
{
    [SerializeField]
    private ZS_AIBehaviour_Helper_GetTarget getTarget;

    private ZS_AIPathFinder pathFinder;

    protected override void Awake()
    {
        base.Awake();
        GetComponentInParent(out pathFinder);
        // Overrides the serialized getTarget with the helper on this same object.
        GetComponent(out getTarget);
        // Disabled at start so the path finder does nothing until this behaviour is enabled or
        // updated.
        pathFinder.enabled = false;
    }

    public override void BehaviourUpdate()
    {
        base.BehaviourUpdate();
        pathFinder.enabled = true;

        var target = getTarget.GetClosestTarget();

        // With no enemy, no new destination is given this frame.
        if (target != null)
        {
            pathFinder.GoTowards(target.transform.position);
        }
    }

    protected override void OnBehaviourRestored()
    {
        base.OnBehaviourRestored();
        pathFinder.enabled = true;
    }

    protected override void OnBehaviourEnable()
    {
        base.OnBehaviourEnable();
        pathFinder.enabled = true;
    }

    protected override void OnBehaviourDisable()
    {
        base.OnBehaviourDisable();
        // Stop comes before disabling the component.
        pathFinder.Stop();
        pathFinder.enabled = false;
    }
}
