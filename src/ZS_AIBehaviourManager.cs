/*
 * Runs one AI behaviour at a time from a stack kept in currentBehavioursTree, where
 * currentBehaviour is meant to be the last entry. Awake enables the starting behaviour and pushes
 * it. Update ticks the current behaviour each frame and pops it once it reports finished;
 * otherwise it lets the behaviour check for transitions. SwitchBehaviour disables the current
 * behaviour, lets the condition prepare and enable the target, notifies listeners, then pushes the
 * target. PopBehaviour disables the top entry, removes it and re-enables the one beneath with the
 * restore flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_AIBehaviourManager : ZS_MonoBehaviour
{
    private List<ZS_AIBehaviour> currentBehavioursTree = new List<ZS_AIBehaviour>();

    [SerializeField]
    private ZS_AIBehaviour startingBehaviour;

    [SerializeField, ReadOnly]
    private ZS_AIBehaviour currentBehaviour;
    public ZS_AIBehaviour CurrentBehaviour { get => currentBehaviour; }

    public CallbackSystem<ZS_IOnBehaviourChanged> OnBehaviourChangedCallback;

    protected void Awake()
    {
        // Enabled by hand because SwitchBehaviour only enables the target when a condition is
        // passed, and this call passes null.
        startingBehaviour.SetBehaviourEnabled(true);
        SwitchBehaviour(startingBehaviour, null);
    }

    protected void Update()
	{
        if (currentBehaviour != null)
        {
            currentBehaviour.BehaviourUpdate();

            if (currentBehaviour.IsFinished())
            {
                PopBehaviour();
            }
            else
            {
                currentBehaviour.CheckOtherStates();
            }
        }
	}

	/// <summary>
	/// With checkConditions true, the restored behaviour evaluates its transitions in this same
	/// call instead of waiting for the next Update.
	/// </summary>
	public void PopBehaviour(bool checkConditions = false)
	{
        if (currentBehavioursTree.Count > 0)
        {
            currentBehaviour.SetBehaviourEnabled(false);
            currentBehaviour = null;

            currentBehavioursTree.RemoveAt(currentBehavioursTree.Count - 1);
            currentBehaviour = currentBehavioursTree[currentBehavioursTree.Count - 1];

            // The second argument marks this as a restore rather than a fresh enable.
            currentBehaviour.SetBehaviourEnabled(true, true);
        }
        if (checkConditions)
        {
            currentBehaviour.CheckOtherStates();
        }
	}

	public void SwitchBehaviour(ZS_AIBehaviour targetBehaviour, ZS_AIBehaviour_Condition conditionCondition)
	{
        if (currentBehaviour == targetBehaviour)
        {
            return;
        }

        if (currentBehaviour != null)
        {
            currentBehaviour.SetBehaviourEnabled(false);
        }

        // Switching to the behaviour already current returns early above, so it is neither
        // disabled nor pushed again.
        if (conditionCondition != null && currentBehaviour != targetBehaviour)
        {
            // The condition hands its data to the target before the target is enabled, so the
            // behaviour can read it on enable; EnemyExists, for example, sets the "target"
            // parameter.
            conditionCondition.UpdateTargetBehaviour(targetBehaviour);
            targetBehaviour.SetBehaviourEnabled(true);
        }

        // currentBehaviour still holds the old behaviour here, so listeners receive the old and
        // new behaviour as a pair.
        if (OnBehaviourChangedCallback.ShouldCall())
        {
            OnBehaviourChangedCallback.Call((callback) =>
            {
                callback.BehaviourChanged(currentBehaviour, targetBehaviour);
            });
        }

        currentBehaviour = targetBehaviour;
        // Every switch to a new behaviour pushes, so the stack grows by one per switch and shrinks only through
        // PopBehaviour.
        currentBehavioursTree.Add(currentBehaviour);
	}
}
