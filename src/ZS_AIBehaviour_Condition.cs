/*
 * Base type for behaviour transitions: a subclass reports whether it holds and may pass data to
 * the behaviour being switched to.
 */
using UnityEngine;

public abstract class ZS_AIBehaviour_Condition : ZS_MonoBehaviour
{
	public abstract bool DoesConditionMeet();

	public virtual void UpdateTargetBehaviour(ZS_AIBehaviour nextBehaviour) { }

	public virtual string GetDebugDescription() { return ""; }
}
