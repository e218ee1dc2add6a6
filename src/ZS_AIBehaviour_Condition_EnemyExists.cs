/*
 * Holds while the helper reports any character of the enemy faction. On a switch it gives the next
 * behaviour the closest such character as its "target" parameter.
 */
using UnityEngine;

public class ZS_AIBehaviour_Condition_EnemyExists : ZS_AIBehaviour_Condition
{
    [SerializeField]
    private ZS_AIBehaviour_Helper_GetTarget target;

    protected void Awake()
    {
    }

    public override bool DoesConditionMeet()
    {
        return target.TargetExists();
    }

    public override void UpdateTargetBehaviour(ZS_AIBehaviour nextBehaviour)
    {
        base.UpdateTargetBehaviour(nextBehaviour);
        nextBehaviour.SetParameter("target", target.GetClosestTarget());
    }
}
