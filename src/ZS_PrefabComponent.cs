/*
 * Serializable wrapper around a single component reference.
 */
using System;
using UnityEngine;

[Serializable]
public class ZS_PrefabComponent<T> where T : MonoBehaviour
{
	public T prefab;

	/// <summary>
	/// The cast throws for an object of another type, and with no == operator on this class, the
	/// comparison is by reference.
	/// </summary>
	public override bool Equals( object obj) { return this == ( ZS_PrefabComponent<T> ) obj; }
    public override int GetHashCode() { return base.GetHashCode(); }

}
