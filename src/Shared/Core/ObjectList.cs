using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An asset listing objects (assets or prefabs) to be reached together.
/// </summary>
public class ObjectList : SharedScriptableObject
{
	[SerializeField] private Object[] objects = new Object[0];

	/// <summary>
	/// Each listed object that is a T, or for a prefab its T component, in list order.
	/// </summary>
	public IEnumerable<T> Iterate<T>() where T : class
	{
		foreach (Object listed in objects)
		{
			if (listed is T item)
				yield return item;
			else if (listed is GameObject gameObject && gameObject != null)
			{
				T component = gameObject.GetComponent<T>();
				if (component != null)
					yield return component;
			}
		}
	}
}
