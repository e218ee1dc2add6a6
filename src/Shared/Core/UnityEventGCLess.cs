using System;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Listeners of an event, called in the order they were added. Invoking allocates nothing once
/// the listeners stop changing: the array it walks is rebuilt only after a change, so a listener
/// added or removed during Invoke takes effect from the next Invoke.
/// </summary>
internal sealed class UnityEventListeners<TAction> where TAction : Delegate
{
	private readonly List<TAction> listeners = new List<TAction>();
	private TAction[] snapshot;

	public int Count => listeners.Count;

	public void Add(TAction listener)
	{
		listeners.Add(listener);
		snapshot = null;
	}

	public void Remove(TAction listener)
	{
		if (listeners.Remove(listener))
			snapshot = null;
	}

	public TAction[] Snapshot()
	{
		return snapshot ?? (snapshot = listeners.ToArray());
	}
}

/// <summary>
/// An event without arguments. A struct, so a field needs no construction.
/// </summary>
public struct UnityEventGCLess
{
	private UnityEventListeners<UnityAction> listeners;

	public int Count => listeners == null ? 0 : listeners.Count;

	public void AddListener(UnityAction listener)
	{
		(listeners ?? (listeners = new UnityEventListeners<UnityAction>())).Add(listener);
	}

	public void RemoveListener(UnityAction listener)
	{
		listeners?.Remove(listener);
	}

	public void Invoke()
	{
		if (listeners == null)
			return;
		foreach (UnityAction listener in listeners.Snapshot())
			listener();
	}
}

public struct UnityEventGCLess<T0>
{
	private UnityEventListeners<UnityAction<T0>> listeners;

	public int Count => listeners == null ? 0 : listeners.Count;

	public void AddListener(UnityAction<T0> listener)
	{
		(listeners ?? (listeners = new UnityEventListeners<UnityAction<T0>>())).Add(listener);
	}

	public void RemoveListener(UnityAction<T0> listener)
	{
		listeners?.Remove(listener);
	}

	public void Invoke(T0 arg0)
	{
		if (listeners == null)
			return;
		foreach (UnityAction<T0> listener in listeners.Snapshot())
			listener(arg0);
	}
}

public struct UnityEventGCLess<T0, T1>
{
	private UnityEventListeners<UnityAction<T0, T1>> listeners;

	public int Count => listeners == null ? 0 : listeners.Count;

	public void AddListener(UnityAction<T0, T1> listener)
	{
		(listeners ?? (listeners = new UnityEventListeners<UnityAction<T0, T1>>())).Add(listener);
	}

	public void RemoveListener(UnityAction<T0, T1> listener)
	{
		listeners?.Remove(listener);
	}

	public void Invoke(T0 arg0, T1 arg1)
	{
		if (listeners == null)
			return;
		foreach (UnityAction<T0, T1> listener in listeners.Snapshot())
			listener(arg0, arg1);
	}
}

public struct UnityEventGCLess<T0, T1, T2>
{
	private UnityEventListeners<UnityAction<T0, T1, T2>> listeners;

	public int Count => listeners == null ? 0 : listeners.Count;

	public void AddListener(UnityAction<T0, T1, T2> listener)
	{
		(listeners ?? (listeners = new UnityEventListeners<UnityAction<T0, T1, T2>>())).Add(listener);
	}

	public void RemoveListener(UnityAction<T0, T1, T2> listener)
	{
		listeners?.Remove(listener);
	}

	public void Invoke(T0 arg0, T1 arg1, T2 arg2)
	{
		if (listeners == null)
			return;
		foreach (UnityAction<T0, T1, T2> listener in listeners.Snapshot())
			listener(arg0, arg1, arg2);
	}
}
