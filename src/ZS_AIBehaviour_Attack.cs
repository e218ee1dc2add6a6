/*
 * Melee attack behaviour. On enable it starts the parent's melee attack with DoneAttack as the
 * completion callback. Each update restarts the attack while enemyInRange holds and ends it
 * otherwise. When the attack reports done, the behaviour pops itself from the manager.
 */
using UnityEngine;

public class ZS_AIBehaviour_Attack : ZS_AIBehaviour
{
    [SerializeField]
    private bool behaviourChecksConditionsAfter;

    [SerializeField]
    private ZS_AIBehaviour_Condition_EnemyInRange enemyInRange;

    private ZS_ZombieMeleeAttack meleeAttack;

    /// <summary>
    /// Only feeds GetPopDescription; it mirrors whether the last call started or ended the attack.
    /// </summary>
    private bool attacking;

    protected override void Awake()
    {
        base.Awake();
        meleeAttack = GetComponentInParent<ZS_ZombieMeleeAttack>();
    }

    protected override void OnBehaviourEnable()
    {
        base.OnBehaviourEnable();
        meleeAttack.AttackStart(DoneAttack);
        attacking = true;
    }

    public override void BehaviourUpdate()
    {
        base.BehaviourUpdate();
        UpdateAttackLogic();
    }

    private void UpdateAttackLogic()
    {
        if (enemyInRange.DoesConditionMeet())
        {
            meleeAttack.AttackStart(this.DoneAttack);
            attacking = true;
            return;
        }

        meleeAttack.AttackEnd();
        attacking = false;
    }

    private void DoneAttack()
    {
        // The serialized flag decides whether the behaviour restored by the pop re-checks its
        // conditions at once.
        aiManager.PopBehaviour(behaviourChecksConditionsAfter);
    }

    public override string GetPopDescription()
    {
        return base.GetPopDescription() + "Waiting for attack to end, attacking = " + attacking.ToString();
    }
}
