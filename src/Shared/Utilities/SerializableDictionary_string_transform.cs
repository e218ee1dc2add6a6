using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Transforms looked up by name. Kept as two serialized lists, keys and values at the same
/// index; the lookup table is built from them on first use.
/// </summary>
[Serializable]
public class SerializableDictionary_string_transform
{
	[SerializeField]
	private List<string> keys = new List<string>();

	[SerializeField]
	private List<Transform> values = new List<Transform>();

	[NonSerialized]
	private Dictionary<string, Transform> lookup;

	public bool TryGetValue(string key, out Transform value)
	{
		if (lookup == null)
		{
			lookup = new Dictionary<string, Transform>(keys.Count);
			for (int i = 0; i < keys.Count; i++)
			{
				lookup[keys[i]] = values[i];
			}
		}
		return lookup.TryGetValue(key, out value);
	}
}
