/*
 * Runs a per-component AI state machine keyed by an enum T, where each enum value except the
 * invalid one maps to a StateBase object. On Awake every such state is given this manager, and the
 * component's ZS_Faction is cached for faction queries. Enabling the component registers it with
 * ZS_AIMonoBehaviourSingleton, which calls EnterLogic to start in the idle state and then drives
 * UpdateLogic in batches and UpdateLogicNow every frame. Disabling it unregisters it, which calls
 * ExitLogic. States move the machine only through SwitchStates, which exits the current state
 * before entering the next.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public abstract class ZS_AIMonoBehaviourManager<T> : ZS_MonoBehaviour, ZS_IAIMonoBehaviourManager, ZS_IDisableInterface where T : struct, IConvertible
{
	/// <summary>
	/// One state of the machine: it keeps the owning manager given by Initialise and an active flag
	/// that EnterState sets and ExitState clears.
	/// </summary>
	[Serializable]
	protected abstract class StateBase
	{
		/// <summary>
		/// Set in the inspector. Entering a state with this cleared only logs an error: the state
		/// still becomes active.
		/// </summary>
		[SerializeField]
		private bool isStateAllowed = true;

		private ZS_AIMonoBehaviourManager<T> manager;

		private bool isActive;

		public bool IsStateAllowed => isStateAllowed;

		protected ZS_AIMonoBehaviourManager<T> Manager => manager;

		protected ZS_Vector3 Position => Manager.transform.position;

		public bool IsActive => isActive;

		protected bool IsInitialised => manager != null;

		public abstract string GetDebugName();

		protected ZS_EFaction GetEnemyFaction()
		{
			return Manager.GetEnemyFaction();
		}

		protected ZS_EFaction GetCurrentFaction()
		{
			return Manager.GetCurrentFaction();
		}

		public void Initialise(ZS_AIMonoBehaviourManager<T> manager)
		{
			this.manager = manager;
			OnInitialise();
		}

		public virtual void OnDrawGizmos()
		{
		}

		public virtual void OnDrawGizmosSelected()
		{
		}

		protected virtual void OnValidate()
		{
		}

		protected virtual void OnInitialise()
		{
		}

		public virtual void EnterState()
		{
			if (!isStateAllowed)
			{
				Debug.LogError("This state has been disabled '" + ToString() + "'");
			}
			isActive = true;
		}

		public virtual void ExitState()
		{
			isActive = false;
		}

		/// <summary>
		/// Returning true asks the manager for another update pass in the same tick, on whatever
		/// state is current by then (see OnUpdateLogic).
		/// </summary>
		public virtual bool UpdateState()
		{
			return false;
		}

		public virtual void UpdateStateNow()
		{
		}

		protected void SwitchStates(T state)
		{
			Manager.SwitchStates(state);
		}
	}

	private bool _isAIEnabled = true;

	private bool initialised;

	protected abstract T GetInvalidState { get; }

	protected abstract T GetIdleState { get; }

	protected ZS_Faction Faction
	{
		get;
		private set;
	}

	protected T currentState
	{
		get;
		private set;
	}

	public bool IsAIEnabled
	{
		get
		{
			return _isAIEnabled;
		}
		set
		{
			// Also toggles the component itself, so turning the AI off runs OnDisable and
			// unregisters it from the singleton, and turning it on registers it again.
			_isAIEnabled = (base.enabled = value);
		}
	}

	/// <summary>
	/// Subclasses override this to skip both kinds of update without disabling the component.
	/// </summary>
	protected virtual bool ShouldUpdate => true;

	protected abstract System.Collections.Generic.Comparer<T> EnumComparer
	{
		get;
	}

	/// <summary>
	/// Equality goes through the subclass comparer, since a generic struct T cannot use ==.
	/// </summary>
	private bool CompareSame(T lhs, T rhs)
	{
		return EnumComparer.Compare(lhs, rhs) == 0;
	}

	protected void Awake()
	{
		Initialise();
	}

	private void Initialise()
	{
		// Guards against running the setup twice.
		if (!initialised)
		{
			initialised = true;
			OnInitialise();
		}
	}

	protected virtual void OnInitialise()
	{
		Faction = GetComponent<ZS_Faction>();
		T[] values = EnumHelper<T>.GetValues();
		foreach (T value in values)
		{
			// The invalid value has no state object, so it is skipped. Every other value must map
			// to one.
			if (!CompareSame(value, GetInvalidState))
			{
				if (State(value) == null)
				{
					Debug.LogError($"State '{value}' is not assigned");
				}
				State(value).Initialise(this);
			}
		}
	}

	protected virtual void OnEnable()
	{
		ZS_AIMonoBehaviourSingleton.Register(this);
	}

	protected virtual void OnDisable()
	{
		ZS_AIMonoBehaviourSingleton.Unregister(this);
	}

	protected void OnDrawGizmosSelected()
	{
		foreach (T value in EnumHelper<T>.GetValues())
		{
			if (!CompareSame(value, GetInvalidState))
			{
				State(value).OnDrawGizmos();
				// Every state draws its plain gizmos, but only the current state draws its
				// selected ones.
				if (CompareSame(value, currentState))
				{
					State(value).OnDrawGizmosSelected();
				}
			}
		}
	}

	void ZS_IDisableInterface.OnDisable(bool shouldDisable)
	{
		IsAIEnabled = !shouldDisable;
	}

	public void EnterLogic()
	{
		// A state still active from an earlier life (the AI switched off in it, as on a death) is
		// exited before the idle state is set.
		if (State(currentState).IsActive)
		{
			ExitState(currentState);
		}
		OnEnterLogic();
		T idle = (currentState = GetIdleState);
		EnterState(idle);
	}

	public void UpdateLogic()
	{
		// Both the AI flag and the subclass gate must allow it, so a networked subclass can keep a
		// non-host copy registered but idle.
		if (IsAIEnabled && ShouldUpdate)
		{
			OnUpdateLogic();
		}
	}

	public void UpdateLogicNow()
	{
		if (IsAIEnabled && ShouldUpdate)
		{
			OnUpdateLogicNow();
		}
	}

	public void ExitLogic()
	{
		if (IsAIEnabled)
		{
			OnExitLogic();
		}
	}

	protected abstract StateBase State(T key);

	protected virtual void OnEnterLogic()
	{
	}

	protected virtual void OnExitLogic()
	{
	}

	protected virtual void OnUpdateLogic()
	{
		// Counts update passes. UpdateState runs at most five times per call: on the sixth pass
		// the count reaches 6 and the loop breaks before calling it. For example, Idle switching
		// to AttackMove returns true, so the new state updates in the same call.
		int iterations = 0;
		int next;
		do
		{
			next = iterations + 1;
			iterations = next;
			if (next > 5)
			{
				break;
			}
		}
		while (UpdateState(currentState));
	}

	protected virtual void OnUpdateLogicNow()
	{
		UpdateStateNow(currentState);
	}

	/// <summary>
	/// currentState changes between the exit and the enter, so a switch made from inside
	/// UpdateState makes the update loop's next pass run the new state.
	/// </summary>
	protected void SwitchStates(T state)
	{
		ExitState(currentState);
		T newState = (currentState = state);
		EnterState(newState);
	}

	private void EnterState(T state)
	{
		State(state).EnterState();
	}

	private void ExitState(T state)
	{
		State(state).ExitState();
	}

	private bool UpdateState(T state)
	{
		return State(state).UpdateState();
	}

	private void UpdateStateNow(T state)
	{
		State(state).UpdateStateNow();
	}

	/// <summary>
	/// Relies on the ZS_Faction found in OnInitialise.
	/// </summary>
	protected ZS_EFaction GetEnemyFaction()
	{
		return Faction.GetEnemyFaction();
	}

	protected ZS_EFaction GetCurrentFaction()
	{
		return Faction.Faction;
	}
}
