using System;
using System.Collections.Generic;

/// <summary>
/// Process-wide listeners, one list per callback interface. A listener registers itself for an
/// interface it implements, and a sender calls every registered listener through a pooled helper
/// (ICallbackSystemStruct) or a delegate. An unregistered listener is never called.
/// </summary>
public static partial class GlobalCallbackSystem
{
	/// <summary>
	/// Root of every callback interface.
	/// </summary>
	public interface IBase
	{
	}

	/// <summary>
	/// Callbacks sent to every registered listener in the process.
	/// </summary>
	public interface GlobalCallbackInterface : IBase
	{
	}

	/// <summary>
	/// Callbacks sent by one object to the listeners registered on it (a CallbackSystem field).
	/// </summary>
	public interface LocalCallbackInterface : IBase
	{
	}

	/// <summary>
	/// Callbacks that a component relays from the engine (collisions, triggers).
	/// </summary>
	public interface CallbackInterface : IBase
	{
	}

	/// <summary>
	/// The global listeners of one callback interface, and the initial states that newly
	/// registered listeners are given at once.
	/// </summary>
	public static class CallbackSystemHelper<T> where T : class
	{
		private static readonly CallbackListeners<T> listeners = new CallbackListeners<T>();
		private static readonly List<CallbackSystem<T>.InitialCallback> initialStates = new List<CallbackSystem<T>.InitialCallback>();

		public static void Register(T callback)
		{
			if (!listeners.Add(callback))
				return;

			for (int i = 0; i < initialStates.Count; ++i)
				initialStates[i](callback);
		}

		public static void Unregister(T callback)
		{
			listeners.Remove(callback);
		}

		public static bool ShouldCall()
		{
			return listeners.Count > 0;
		}

		public static void Call(ICallbackSystemStruct<T> callbackStruct)
		{
			listeners.Call(callbackStruct.Call);
		}

		public static void Call(Action<T> callback)
		{
			listeners.Call(callback);
		}

		public static void AddInitialState(CallbackSystem<T>.InitialCallback initialState)
		{
			initialStates.Add(initialState);
		}

		public static void RemoveInitialState(CallbackSystem<T>.InitialCallback initialState)
		{
			initialStates.Remove(initialState);
		}
	}

	/// <summary>
	/// Pooled carrier of one event: a sender takes it from ObjectPoolingSystem, fills it, passes it
	/// to CallCallback, which runs Call once per listener, and releases it.
	/// </summary>
	public abstract class CallbackSystemHelperBase<T> : PooledObject, ICallbackSystemStruct<T> where T : class
	{
		public static void Register(T callback)
		{
			CallbackSystemHelper<T>.Register(callback);
		}

		public static void Unregister(T callback)
		{
			CallbackSystemHelper<T>.Unregister(callback);
		}

		public static bool ShouldCall()
		{
			return CallbackSystemHelper<T>.ShouldCall();
		}

		public static void AddInitialState(CallbackSystem<T>.InitialCallback initialState)
		{
			CallbackSystemHelper<T>.AddInitialState(initialState);
		}

		public static void RemoveInitialState(CallbackSystem<T>.InitialCallback initialState)
		{
			CallbackSystemHelper<T>.RemoveInitialState(initialState);
		}

		public abstract void Call(T callback);
	}

	/// <summary>
	/// A named handle on the global listeners of one interface.
	/// </summary>
	public sealed class GlobalCallback<T> where T : class
	{
		public void Register(T callback)
		{
			CallbackSystemHelper<T>.Register(callback);
		}

		public void Unregister(T callback)
		{
			CallbackSystemHelper<T>.Unregister(callback);
		}

		public bool ShouldCall()
		{
			return CallbackSystemHelper<T>.ShouldCall();
		}
	}

	public static void RegisterCallback<T>(T callback) where T : class
	{
		CallbackSystemHelper<T>.Register(callback);
	}

	public static void UnregisterCallback<T>(T callback) where T : class
	{
		CallbackSystemHelper<T>.Unregister(callback);
	}

	public static bool ShouldCall<T>() where T : class
	{
		return CallbackSystemHelper<T>.ShouldCall();
	}

	public static void CallCallback<T>(ICallbackSystemStruct<T> callbackStruct) where T : class
	{
		CallbackSystemHelper<T>.Call(callbackStruct);
	}

	public static void CallCallback<T>(Action<T> callback) where T : class
	{
		CallbackSystemHelper<T>.Call(callback);
	}

	/// <summary>
	/// The state is given to every listener that registers from now on, so a late listener gets
	/// the current values without waiting for the next change.
	/// </summary>
	public static void AddInitialState<T>(CallbackSystem<T>.InitialCallback initialState) where T : class
	{
		CallbackSystemHelper<T>.AddInitialState(initialState);
	}

	public static void RemoveInitialState<T>(CallbackSystem<T>.InitialCallback initialState) where T : class
	{
		CallbackSystemHelper<T>.RemoveInitialState(initialState);
	}
}

/// <summary>
/// An ordered list of listeners that may change while it is being called: a listener removed
/// during a call is not called afterwards, one added during a call waits for the next call.
/// Listeners are compared by reference.
/// </summary>
internal sealed class CallbackListeners<T> where T : class
{
	private readonly List<T> listeners = new List<T>();
	private int count;
	private int callDepth;
	private bool hasRemoved;

	public int Count => count;

	public bool Add(T callback)
	{
		if (IndexOf(callback) >= 0)
			return false;

		listeners.Add(callback);
		++count;
		return true;
	}

	public void Remove(T callback)
	{
		int index = IndexOf(callback);
		if (index < 0)
			return;

		--count;
		if (callDepth > 0)
		{
			listeners[index] = null;
			hasRemoved = true;
		}
		else
		{
			listeners.RemoveAt(index);
		}
	}

	public void Clear()
	{
		if (callDepth > 0)
		{
			for (int i = 0; i < listeners.Count; ++i)
				listeners[i] = null;
			hasRemoved = true;
		}
		else
		{
			listeners.Clear();
		}
		count = 0;
	}

	public void Call(Action<T> call)
	{
		++callDepth;
		try
		{
			int length = listeners.Count;
			for (int i = 0; i < length; ++i)
			{
				T listener = listeners[i];
				if (listener != null)
					call(listener);
			}
		}
		finally
		{
			if (--callDepth == 0 && hasRemoved)
			{
				listeners.RemoveAll(listener => listener == null);
				hasRemoved = false;
			}
		}
	}

	private int IndexOf(T callback)
	{
		for (int i = 0; i < listeners.Count; ++i)
		{
			if (ReferenceEquals(listeners[i], callback))
				return i;
		}
		return -1;
	}
}
