/*
 * Keeps one static list of registered AI managers and updates them on two clocks. Update calls
 * UpdateLogicNow on every manager each frame. A coroutine started in OnAwake calls UpdateLogic on
 * one slice of the list at a time, waiting 0.05 s of real time between slices. Unregister only
 * nulls a manager's entry, and both loops remove null entries when they reach them, so indexes
 * stay stable while a pass is under way. Both loops pause while Time.timeScale is zero or less.
 * Register creates the singleton object on first use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using NUnit.Framework;

public class ZS_AIMonoBehaviourSingleton : PersistentSingleton<ZS_AIMonoBehaviourSingleton>
{
	public struct UpdateJob : Unity.Jobs.IJobParallelFor
	{
		[ReadOnly]
		private Unity.Collections.NativeArray<Data> data;

		void Unity.Jobs.IJobParallelFor.Execute(int index)
		{
			data[index].manager.UpdateLogic();
		}
	}

	internal struct Data
	{
		public ZS_IAIMonoBehaviourManager manager;

		public Data(ZS_IAIMonoBehaviourManager manager)
		{
			this.manager = manager;
		}
	}

	/// <summary>
	/// Runs CalculateStarEnd for 1 to 9 batches and 0 to 99 items and logs an error if any index is
	/// visited twice. It checks only for repeats, not for indexes left out.
	/// </summary>
	public class TestClass
	{
		private HashSet<int> uniqueIndexes = new HashSet<int>();

		private void Check(int count, int batches)
		{
			uniqueIndexes.Clear();
			for (int batch = 0; batch < batches; batch++)
			{
				CalculateStarEnd(out var start, out var end, batch, batches, count);
				for (int index = start; index < end && index < count; index++)
				{
					if (uniqueIndexes.Contains(index))
					{
						Debug.LogError($"The given index of '{index}' already is has been iterated");
					}
					else
					{
						uniqueIndexes.Add(index);
					}
				}
			}
		}

		[Test]
		public void TestIfAIManagerIteratesCorrectly()
		{
			for (int batches = 1; batches < 10; batches++)
			{
				for (int count = 0; count < 100; count++)
				{
					Check(count, batches);
				}
			}
		}
	}

	#region Static
	/// <summary>
	/// Static, so registrations made before the singleton object exists are kept. Entries are null
	/// where a manager has unregistered.
	/// </summary>
	private static List<ZS_IAIMonoBehaviourManager> sList = new List<ZS_IAIMonoBehaviourManager>();
	#endregion

	protected override void OnAwake()
	{
		base.OnAwake();
		StartCoroutine(UpdateLogic());
	}

	protected void Update()
	{
		if (Time.timeScale <= 0.0f)
		{
			return;
		}
		int i = 0;
		int count = sList.Count;
		while (i < count)
		{
			ZS_IAIMonoBehaviourManager manager = sList[i];
			if (manager == null)
			{
				// Steps back after the removal so the element that moved into this slot is not
				// skipped.
				sList.RemoveAt(i);
				i--;
				count--;
			}
			else
			{
				manager.UpdateLogicNow();
			}
			i++;
		}
	}

	private IEnumerator UpdateLogic()
	{
		while (true)
		{
			if (Time.timeScale <= 0.0f)
			{
				// Waits one frame at a time while paused.
				yield return null;
				continue;
			}
			int batch = 0;
			while (batch < 4)
			{
				// Read again for each slice, because registrations can change during the wait.
				int count = sList.Count;
				CalculateStarEnd(out var start, out var end, batch, 4, count);
				int i;
				// Also bounded by count, because a slice's end can pass the list length after
				// removals.
				for (i = start; i < end && i < count; i++)
				{
					ZS_IAIMonoBehaviourManager manager = sList[i];
					if (manager == null)
					{
						sList.RemoveAt(i);
						i--;
						count--;
						continue;
					}
					try
					{
						// An exception from one manager is logged, and the rest of the slice still
						// updates.
						manager.UpdateLogic();
					}
					catch (System.Exception exception)
					{
						DebugWrapper.LogException(exception);
					}
				}
				// Real-time wait, so the pause between slices does not depend on timeScale.
				yield return new WaitForSecondsRealtime(0.05f);
				// Once a slice reaches the end of the list, the cycle restarts at batch 0.
				if (end >= sList.Count)
				{
					break;
				}
				int nextBatch = batch + 1;
				batch = nextBatch;
			}
		}
	}

	/// <summary>
	/// Splits count items into slices by a float step. When count is at least maxIterations, the
	/// step is count/(maxIterations-1). Example with count 9 and 4 slices: step is 3, giving 0-3,
	/// 3-6 and 6-9, so the coroutine restarts after three slices. When count is below
	/// maxIterations, the step equals count, so slice 0 covers everything. With count 0, start and
	/// end are both 0.
	/// </summary>
	private static void CalculateStarEnd(out int start, out int end, int iteration, int maxIterations, int count)
	{
		float step = ((count < maxIterations) ? ((float)count) : ((float)count / (float)(maxIterations - 1)));
		start = Mathf.FloorToInt(step * (float)iteration);
		end = Mathf.FloorToInt(step * (float)(iteration + 1));
	}

	private static void Init()
	{
		if (SingletonBase<ZS_AIMonoBehaviourSingleton>.Instance == null)
		{
			// Creates a GameObject that carries this component, to serve as the singleton.
			new GameObject("Monolithic behaviour manager", typeof(ZS_AIMonoBehaviourSingleton));
		}
	}

	public static void Register(ZS_IAIMonoBehaviourManager manager)
	{
		Init();
		sList.Add(manager);
		// Added before EnterLogic, so the manager is in the list once its logic starts.
		manager.EnterLogic();
	}

	public static void Unregister(ZS_IAIMonoBehaviourManager manager)
	{
		// Logic is exited first. Only the first matching entry is nulled, and the update loops
		// remove it later.
		manager.ExitLogic();
		int i = 0;
		int count = sList.Count;
		while (i < count)
		{
			if (sList[i] == manager)
			{
				sList[i] = null;
				break;
			}
			i++;
		}
	}
}
