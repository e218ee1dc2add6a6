/// <summary>
/// The attack logic of the ranged attack behaviour, as the melee attack behaviour runs it.
/// </summary>
public partial class ZS_AIBehaviour_AttackRanged
{
	/// <summary>
	/// Keeps the attack going while an enemy stays in range; once none is, the attack is ended and
	/// the attack's done callback pops this behaviour.
	/// </summary>
	private void UpdateAttackLogic()
	{
		if (enemyInRange.DoesConditionMeet())
		{
			rangedAttack.AttackStart(DoneAttack);
			return;
		}

		rangedAttack.AttackEnd();
	}
}
