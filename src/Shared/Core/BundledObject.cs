using System;
using UnityEngine;

/// <summary>
/// A reference to an asset that a build may move into a bundle. MustBeBundled marks the ones that
/// go into the bundle; Object is the asset.
/// </summary>
[Serializable]
public class BundledObject<T> where T : UnityEngine.Object
{
	[SerializeField] private T @object;
	[SerializeField] private bool mustBeBundled;

	public T Object => @object;

	public bool MustBeBundled
	{
		get => mustBeBundled;
		set => mustBeBundled = value;
	}
}

/// <summary>
/// Concrete non-generic type so material bundle fields can be serialized.
/// </summary>
[Serializable]
public class BundledObject_Material : BundledObject<Material>
{
}

/// <summary>
/// Concrete non-generic type so audio clip bundle fields can be serialized.
/// </summary>
[Serializable]
public class BundledObject_AudioClip : BundledObject<AudioClip>
{
}
