using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One state of a zombie's AI, run by the ZS_AIBehaviourManager in its parents. While current, it
/// gets BehaviourUpdate each frame and, unless finished, CheckOtherStates, which switches to the
/// target of the first switch condition that is met.
/// </summary>
public class ZS_AIBehaviour : ZS_MonoBehaviour
{
	/// <summary>
	/// A condition and the behaviour to switch to when it is met.
	/// </summary>
	[Serializable]
	public struct SwitchCondition
	{
		public ZS_AIBehaviour_Condition condition;
		public ZS_AIBehaviour targetBehaviour;
	}

	[SerializeField]
	private SwitchCondition[] switchConditions = new SwitchCondition[0];
	public SwitchCondition[] SwitchConditions => switchConditions;

	protected ZS_AIBehaviourManager aiManager;

	private bool isBehaviourEnabled;

	/// <summary>
	/// Values handed over by the condition that switched to this behaviour, by key.
	/// </summary>
	private Dictionary<string, object> parameters = new Dictionary<string, object>();

	protected virtual void Awake()
	{
		GetComponentInParent(out aiManager);
	}

	/// <summary>
	/// restored is true when the behaviour becomes current again because the ones above it were
	/// popped.
	/// </summary>
	public void SetBehaviourEnabled(bool isEnabled, bool restored = false)
	{
		isBehaviourEnabled = isEnabled;
		if (!isEnabled)
		{
			OnBehaviourDisable();
		}
		else if (restored)
		{
			OnBehaviourRestored();
		}
		else
		{
			OnBehaviourEnable();
		}
	}

	public void SetParameter(string key, object value)
	{
		parameters[key] = value;
	}

	/// <summary>
	/// Conditions are tested in order; the first met one switches, so earlier entries take
	/// priority.
	/// </summary>
	public void CheckOtherStates()
	{
		foreach (SwitchCondition switchCondition in switchConditions)
		{
			if (switchCondition.condition != null && switchCondition.targetBehaviour != null
				&& switchCondition.condition.DoesConditionMeet())
			{
				aiManager.SwitchBehaviour(switchCondition.targetBehaviour, switchCondition.condition);
				return;
			}
		}
	}

	public virtual void BehaviourUpdate()
	{
	}

	/// <summary>
	/// A finished behaviour is popped by the manager, returning to the one below it.
	/// </summary>
	public virtual bool IsFinished()
	{
		return false;
	}

	protected virtual void OnBehaviourEnable()
	{
	}

	protected virtual void OnBehaviourRestored()
	{
	}

	protected virtual void OnBehaviourDisable()
	{
	}

	/// <summary>
	/// Overridden by behaviours that pop themselves, to say what they wait for.
	/// </summary>
	public virtual string GetPopDescription()
	{
		return "";
	}

	public virtual string GetDebugDescription()
	{
		return isBehaviourEnabled ? "" : "(disabled)";
	}
}
