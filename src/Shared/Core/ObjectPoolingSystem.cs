using System;
using System.Collections.Generic;

/// <summary>
/// Pools of plain objects, one per type. GetInstance takes a free instance (or makes one) and
/// Release gives it back, so frequent events and messages allocate nothing once warmed up.
/// </summary>
public static class ObjectPoolingSystem
{
	private static readonly Dictionary<Type, Stack<PooledObject>> pools = new Dictionary<Type, Stack<PooledObject>>();

	public static T GetInstance<T>() where T : PooledObject, new()
	{
		T instance = Take(typeof(T)) as T ?? new T();
		instance.OnTaken();
		return instance;
	}

	public static void GetInstance<T>(ref T instance) where T : PooledObject, new()
	{
		instance = GetInstance<T>();
	}

	internal static void Release(PooledObject instance)
	{
		Type type = instance.GetType();
		if (!pools.TryGetValue(type, out Stack<PooledObject> pool))
		{
			pool = new Stack<PooledObject>();
			pools[type] = pool;
		}
		pool.Push(instance);
	}

	private static PooledObject Take(Type type)
	{
		return pools.TryGetValue(type, out Stack<PooledObject> pool) && pool.Count > 0 ? pool.Pop() : null;
	}
}

/// <summary>
/// An object that ObjectPoolingSystem hands out and takes back. Fields keep their values between
/// uses, so whoever takes an instance sets everything it reads.
/// </summary>
[Serializable]
public abstract class PooledObject
{
	[NonSerialized] private bool isReleased;

	internal void OnTaken()
	{
		isReleased = false;
	}

	/// <summary>
	/// Gives the instance back to its pool; a second release before it is taken again is ignored.
	/// </summary>
	public void Release()
	{
		if (isReleased)
			return;

		isReleased = true;
		OnRelease();
		ObjectPoolingSystem.Release(this);
	}

	protected virtual void OnRelease()
	{
	}
}
