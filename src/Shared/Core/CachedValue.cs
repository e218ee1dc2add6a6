using System.Collections.Generic;

/// <summary>
/// A scratch object borrowed for the span between OnEnter and OnExit, so a frequent call makes no
/// new one. Value is only valid in that span.
/// </summary>
public struct CachedValue<T> where T : class, new()
{
	private static readonly Stack<T> pool = new Stack<T>();

	private T value;

	public T Value => value;

	public void OnEnter()
	{
		value = pool.Count > 0 ? pool.Pop() : new T();
	}

	public void OnExit()
	{
		pool.Push(value);
		value = null;
	}
}

/// <summary>
/// A scratch list borrowed for the span between OnEnter and OnExit; it starts empty and is
/// cleared when given back.
/// </summary>
public struct CachedValue_Lists<T>
{
	private static readonly Stack<List<T>> pool = new Stack<List<T>>();

	private List<T> list;

	public List<T> List => list;

	public int Count => list.Count;

	public T this[int index]
	{
		get => list[index];
		set => list[index] = value;
	}

	public void OnEnter()
	{
		list = pool.Count > 0 ? pool.Pop() : new List<T>();
	}

	public void OnEnter(int capacity)
	{
		OnEnter();
		if (list.Capacity < capacity)
			list.Capacity = capacity;
	}

	public void OnExit()
	{
		list.Clear();
		pool.Push(list);
		list = null;
	}

	public void Add(T item)
	{
		list.Add(item);
	}

	public bool Remove(T item)
	{
		return list.Remove(item);
	}

	public void RemoveAt(int index)
	{
		list.RemoveAt(index);
	}
}
