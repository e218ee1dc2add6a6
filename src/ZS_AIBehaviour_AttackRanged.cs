/*
 * Ranged attack behaviour that finds the parent's ranged-attack component in Awake and runs
 * UpdateAttackLogic on every update; its completion callback pops it without a condition re-check.
 */
using UnityEngine;

public partial class ZS_AIBehaviour_AttackRanged : ZS_AIBehaviour
{
    [SerializeField]
    private ZS_AIBehaviour_Condition_EnemyInRangeForRanged enemyInRange;

    private ZS_ZombieRangedAttack rangedAttack;

    protected override void Awake()
    {
        base.Awake();
        rangedAttack = GetComponentInParent<ZS_ZombieRangedAttack>();
    }

    public override void BehaviourUpdate()
    {
        base.BehaviourUpdate();
        UpdateAttackLogic();
    }

    private void DoneAttack()
    {
        aiManager.PopBehaviour(false);
    }
}
