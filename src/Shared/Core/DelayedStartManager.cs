using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How a delayed start went. Each ends the registration: the callback runs once.
/// </summary>
public enum EDelayedStartStatus
{
	Success,
	DontRunAgain,
	UnRegister,
}

/// <summary>
/// Runs start-up callbacks on the frame after they were registered, once every object of the
/// frame has woken, lowest order first (equal orders in registration order). The callback is
/// given its order.
/// </summary>
public static class DelayedStartManager
{
	private struct Entry
	{
		public Func<int, EDelayedStartStatus> callback;
		public int order;
	}

	private static List<Entry> pending = new List<Entry>();
	private static List<Entry> running = new List<Entry>();
	private static Runner runner;

	public static void Register(Func<int, EDelayedStartStatus> callback, int order)
	{
		int index = pending.Count;
		while (index > 0 && pending[index - 1].order > order)
			--index;
		pending.Insert(index, new Entry { callback = callback, order = order });

		if (runner == null)
		{
			var gameObject = new GameObject("DelayedStartManager");
			gameObject.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			runner = gameObject.AddComponent<Runner>();
		}
	}

	public static void Unregister(Func<int, EDelayedStartStatus> callback)
	{
		int index = pending.FindIndex(entry => entry.callback == callback);
		if (index >= 0)
			pending.RemoveAt(index);

		index = running.FindIndex(entry => entry.callback == callback);
		if (index >= 0)
			running[index] = default;
	}

	/// <summary>
	/// Runs the callbacks registered before this frame; ones registered while they run wait for
	/// the next frame, and ones unregistered while they run are skipped.
	/// </summary>
	private static void RunPending()
	{
		List<Entry> due = pending;
		pending = running;
		running = due;

		for (int i = 0; i < running.Count; ++i)
		{
			Entry entry = running[i];
			if (entry.callback == null)
				continue;

			try
			{
				entry.callback(entry.order);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}
		running.Clear();
	}

	private sealed class Runner : MonoBehaviour
	{
		private void Update()
		{
			RunPending();
		}
	}
}
