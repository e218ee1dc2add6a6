using System;

/// <summary>
/// An event's data, handed to each listener of T in turn.
/// </summary>
public interface ICallbackSystemStruct<T>
{
	void Call(T callback);
}

/// <summary>
/// The listeners registered on one object for one callback interface. A struct, so a field needs
/// no construction; the list is made on first registration.
/// </summary>
public struct CallbackSystem<T> where T : class
{
	/// <summary>
	/// Gives a newly registered listener the current state.
	/// </summary>
	public delegate void InitialCallback(T callback);

	private CallbackListeners<T> listeners;
	private InitialCallback initialState;

	public void Register(T callback)
	{
		if (listeners == null)
			listeners = new CallbackListeners<T>();

		if (listeners.Add(callback) && initialState != null)
			initialState(callback);
	}

	public void Unregister(T callback)
	{
		if (listeners != null)
			listeners.Remove(callback);
	}

	public void Clear()
	{
		if (listeners != null)
			listeners.Clear();
	}

	public bool ShouldCall()
	{
		return listeners != null && listeners.Count > 0;
	}

	public bool AnyActiveCallbacks()
	{
		return ShouldCall();
	}

	/// <summary>
	/// Given to every listener that registers from now on.
	/// </summary>
	public void SetInitialState(InitialCallback initialState)
	{
		this.initialState = initialState;
	}

	public void Call(ICallbackSystemStruct<T> callbackStruct)
	{
		if (listeners != null)
			listeners.Call(callbackStruct.Call);
	}

	public void Call(Action<T> callback)
	{
		if (listeners != null)
			listeners.Call(callback);
	}
}

/// <summary>
/// The listeners registered on one object, then every global listener of the same interface.
/// </summary>
public struct GlobalLocalCallbackSystem<T> where T : class
{
	private CallbackSystem<T> local;

	public void Register(T callback)
	{
		local.Register(callback);
	}

	public void Unregister(T callback)
	{
		local.Unregister(callback);
	}

	public bool ShouldCall()
	{
		return local.ShouldCall() || GlobalCallbackSystem.CallbackSystemHelper<T>.ShouldCall();
	}

	public void Call(ICallbackSystemStruct<T> callbackStruct)
	{
		local.Call(callbackStruct);
		GlobalCallbackSystem.CallbackSystemHelper<T>.Call(callbackStruct);
	}

	public void Call(Action<T> callback)
	{
		local.Call(callback);
		GlobalCallbackSystem.CallbackSystemHelper<T>.Call(callback);
	}
}
