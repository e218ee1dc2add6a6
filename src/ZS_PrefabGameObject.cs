/*
 * Serializable wrapper around a GameObject reference. Its equality compares the wrapped objects
 * rather than the wrappers.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class ZS_PrefabGameObject
{
	public GameObject    prefab;

	public bool IsValid() { return prefab != null; }

	

	public static bool operator == ( [NotNull] ZS_PrefabGameObject lhs, [NotNull] ZS_PrefabGameObject rhs )
	{
		// The first test uses Unity's object equality. When both references are non-null, their
		// instance IDs must also match; two null prefabs count as equal.
		return lhs.prefab == rhs.prefab &&
				( lhs.prefab == null || lhs.prefab.GetInstanceID() == rhs.prefab.GetInstanceID() );
	}
	/// <summary>
	/// Both arguments are marked NotNull and dereferenced without a check.
	/// </summary>
	public static bool operator != ( [NotNull] ZS_PrefabGameObject lhs, [NotNull] ZS_PrefabGameObject rhs ) { return !( lhs == rhs ); }

	public override int GetHashCode() { return base.GetHashCode(); }
}
