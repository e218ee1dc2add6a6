/*
 * Holds when the helper's closest enemy is within rangedAttack.AttackRange of this transform,
 * measured as straight 3D distance.
 */
using UnityEngine;

public class ZS_AIBehaviour_Condition_EnemyInRangeForRanged : ZS_AIBehaviour_Condition
{
    [SerializeField]
    private ZS_AIBehaviour_Helper_GetTarget getTarget;

    [SerializeField]
    private ZS_ZombieRangedAttack rangedAttack;

    public ZS_CharacterControl Target()
    {
        return getTarget.GetClosestTarget();
    }

    public override bool DoesConditionMeet()
    {
        ZS_CharacterControl target = Target();

        if (target != null)
        {
            // A distance exactly equal to the range counts as in range; for example, 10 against a
            // range of 10 returns true.
            if ((transform.position - target.transform.position).magnitude <= rangedAttack.AttackRange)
            {
                return true;
            }
        }

        return false;
    }
}
